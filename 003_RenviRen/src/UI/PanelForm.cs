/*
 * An MDI child window that shows a panel image on a black canvas inside a docked, auto-scrolling
 * panel. Setting Image resizes the canvas to the image and recomputes the form's MaximumSize
 * through FixScroll, so the window cannot grow beyond the image plus its frame. The form turns on
 * its own scrolling only when it sits at that maximum size.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using MethodInvoker=System.Windows.Forms.MethodInvoker;
using RenviRen.Simulation;
using RenviRen.UI.Sounds;
using Common.Debug;

namespace RenviRen.UI
{
	public class PanelForm : System.Windows.Forms.Form
	{
		#region controls
		private System.Windows.Forms.Panel scrollPanel;
		public CanvasBox canvas;
		private DebugConsole console;
		#endregion

		private System.ComponentModel.IContainer components;

        /// <summary>
        /// FixScroll runs after InitializeComponent because it reads the canvas size.
        /// </summary>
        public PanelForm(Form parent, DebugConsole console)
		{								
			this.InitializeComponent();
			this.Visible = false;
			this.MdiParent = parent;
			this.console = console;
            this.FixScroll();
        }

		private void PanelForm_Resize(object sender, EventArgs e)
		{
			this.AutoScroll = (this.Bounds.Size == this.MaximumSize);
		}

        public Image Image
        {
            get
            {
                return this.canvas.Image;
            }
            set
            {
                this.canvas.Image = value;
                this.canvas.Size = value.Size;
                
                this.FixScroll();

                this.canvas.Invalidate();
            }
        }

        /// <summary>
        /// Calling Update after Invalidate repaints at once instead of waiting for the next paint
        /// message.
        /// </summary>
        public void ForceInvalidate()
        {
            this.canvas.Invalidate();
            this.canvas.Update();
        }

	    /// <summary>
	    /// The maximum width is the canvas width plus two resize borders. The maximum height is the
	    /// canvas height plus two borders, the tool window caption and, when shown, the horizontal
	    /// scroll bar. With a border thickness of 4 and a caption height of 16, the 530 by 362
	    /// canvas gives 538 by 386.
	    /// </summary>
	    private void FixScroll()
	    {
		    int barHeight = 0;
		    if (this.HorizontalScroll.Visible)
		    {
			    barHeight = SystemInformation.HorizontalScrollBarHeight;
		    }
            this.MaximumSize = new Size(
                this.canvas.Width + SystemInformation.HorizontalResizeBorderThickness * 2,
                this.canvas.Height + SystemInformation.HorizontalResizeBorderThickness * 2 + barHeight + SystemInformation.ToolWindowCaptionHeight);
            this.AutoScroll = (this.Bounds.Size == this.MaximumSize);
        }

        private void PanelForm_MouseMove(object sender, MouseEventArgs e)
        {
        }

	    #region Windows Form Designer generated code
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

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.scrollPanel = new System.Windows.Forms.Panel();
            this.canvas = new System.Windows.Forms.CanvasBox();
			this.scrollPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.canvas)).BeginInit();
			this.SuspendLayout();
            this.scrollPanel.AutoScroll = true;
            this.scrollPanel.AutoSize = true;
            this.scrollPanel.Controls.Add(this.canvas);
			this.scrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scrollPanel.Location = new System.Drawing.Point(0, 0);
			this.scrollPanel.Name = "scrollPanel";
			this.scrollPanel.Size = new System.Drawing.Size(162, 128);
			this.scrollPanel.TabIndex = 1;
			// 
			// canvas
			// 
			this.canvas.BackColor = System.Drawing.Color.Black;
			this.canvas.Location = new System.Drawing.Point(0, 0);
			this.canvas.Name = "canvas";
			this.canvas.Size = new System.Drawing.Size(530, 362);
			this.canvas.TabIndex = 99;
			this.canvas.TabStop = false;
			// 
			// PanelForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(162, 128);
			this.ControlBox = false;
			this.Controls.Add(this.scrollPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "PanelForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Panel";
			this.Resize += new System.EventHandler(this.PanelForm_Resize);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PanelForm_MouseMove);
			((System.ComponentModel.ISupportInitialize)(this.canvas)).EndInit();
			this.scrollPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
    }
}
