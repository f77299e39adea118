/*
 * A Windows Forms button tied to one conversation step. It holds the state number the conversation
 * should move to when the button is chosen, and ProceedToNext writes that number into the
 * conversation. UnWrappedText keeps a text apart from the button's own Text.
 */
using System.Windows.Forms;
using RenviRen.Comm;

namespace RenviRen.UI
{
	public class CommButton : Button
	{
        private int next;
        private CommConversation conversation;
        private string unWrappedText;
        public CommConversation Conversation
        {
            get
            {
                return conversation;
            }
            set
            {
                conversation = value;
            }
        }
        public string UnWrappedText
        {
            get
            {
                return unWrappedText;
            }
            set
            {
                unWrappedText = value;
            }
        }
        public int NextState
        {
            get
            {
                return next;
            }
            set
            {
                next = value;
            }
        }
        /// <summary>
        /// Needs Conversation to be set first.
        /// </summary>
        public void ProceedToNext()
        {
            conversation.State = NextState;
        }
	}
}
