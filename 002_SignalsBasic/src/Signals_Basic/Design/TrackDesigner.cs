/*
 * An empty Windows Forms window that sets its size and caption, and disposes itself and its
 * components once it has been closed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic.Design
{
	public class TrackDesigner : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
       		
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // TrackDesigner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 296);
            this.Name = "TrackDesigner";
            this.Text = "TrackDesigner";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TrackDesigner_FormClosed);
            this.ResumeLayout(false);
		}
		#endregion

		public TrackDesigner()
		{
			InitializeComponent();
		}

        private void TrackDesigner_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing here runs the Dispose override, which releases the components container
            // only when it has been set.
            Dispose();
        }

    }
}
