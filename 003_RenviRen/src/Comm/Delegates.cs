using System;

namespace RenviRen.Comm
{
    /// <summary>
    /// nextState is the state the button should move to within the given conversation.
    /// </summary>
    public delegate void ButtonRequested(object sender, string buttonID, int nextState, CommConversation conversation);
    /// <summary>
    /// Same as ButtonRequested with an extra tag string.
    /// </summary>
    public delegate void ButtonRequestedWithTag(object sender, string buttonID, int nextState, CommConversation conversation, String tag);

    /// <summary>
    /// Signals a message in a conversation.
    /// </summary>
    /// <param name="channel">The channel that is conversing.</param>
    /// <param name="sender">Who sent the message.</param>
    /// <param name="text">The contents of the message.</param>
    public delegate void ConversationBitFloated(String channel,String sender, String text);

    /// <summary>
    /// Requests the end of a conversation.
    /// </summary>
    /// <param name="conversation">The conversation to end.</param>
    public delegate void TerminateConversation(CommConversation conversation);

    /// <summary>
    /// Takes no arguments; handlers read the state themselves.
    /// </summary>
    public delegate void UpdateState();
}
