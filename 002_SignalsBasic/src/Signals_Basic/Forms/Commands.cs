/*
 * A small always-on-top tool window whose text box works as a command line for the running
 * simulation. Pressing Enter passes the whole box text to ProcessLine. ProcessLine tests the text
 * against three prefixes ("reverse", "couple", "set speed") and splits it on single spaces. It
 * acts on the shared Sim only when the tokens are present and any named consists exist, and clears
 * the box afterwards. Lines that match no prefix, or that are malformed, are dropped without any
 * message.
 */
using System;
using System.Windows.Forms;
using Common.Debug;
using RenviRen.Simulation;
using RenviRen.Vehicles;

namespace Signals_Basic.Forms
{
    public class Commands : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox textBox1;
        /// <summary>
        /// Inside this class the name Console means this field, not System.Console.
        /// </summary>
        private DebugConsole Console = null;
        private Sim simulation = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.textBox1.BackColor = System.Drawing.Color.Black;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.ForeColor = System.Drawing.Color.White;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(503, 142);
            this.textBox1.TabIndex = 0;
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // Commands
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(503, 142);
            this.Controls.Add(this.textBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Commands";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Console";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        public Commands(DebugConsole Console, Sim simulation)
        {
            InitializeComponent();
            this.Console = Console;
            this.simulation = simulation;
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // The whole box text is run as a single command.
            if (e.KeyCode == Keys.Enter)
            {
                ProcessLine();
                // Suppressing the key stops Enter from adding a line break to the multiline box
                // once it has been cleared.
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// The prefix tests are case-sensitive. Splitting on a single space means doubled spaces
        /// produce empty tokens: "reverse  A1" gives {"reverse", "", "A1"}, so components[1] is
        /// empty and nothing happens.
        /// </summary>
        private void ProcessLine()
        {
            string lineOfText = textBox1.Text;

            #region Head Code Reversal

            if (lineOfText.StartsWith("reverse"))
            {
                char[] splitter = { ' ' };
                string[] components = lineOfText.Split(splitter);

                // Example: "reverse A1" gives {"reverse", "A1"}. Trim strips surrounding
                // whitespace, such as a pasted newline, before the consist is looked up.
                if (components.Length > 1 && simulation.consistList.Contains(components[1].Trim()))
                {
                    Consist toReverse = simulation.consistList.WithID(components[1].Trim());
                    toReverse.InitiateReversal();
                }

            }

            #endregion

            #region Coupling

            if (lineOfText.StartsWith("couple"))
            {
                char[] splitter = { ' ' };
                string[] components = lineOfText.Split(splitter);

                // At least five tokens are needed, for example "couple A1 B2 x left" gives alpha
                // A1, beta B2, smallerAlphaHalf x and side left. Any extra tokens are ignored.
                if (components.Length > 4)
                {
                    string alpha = components[1].Trim();
                    string beta = components[2].Trim();
                    string smallerAlphaHalf = components[3].Trim();
                    string sideOfAlpha = components[4].Trim();

                    if (simulation.consistList.Contains(alpha) && simulation.consistList.Contains(beta))
                    {
                        Consist alphaConsist = simulation.consistList.WithID(alpha);
                        Consist betaConsist = simulation.consistList.WithID(beta);

                        // Any side other than "left", in any case, is taken as Right.
                        simulation.consistList.Couple(alphaConsist, betaConsist, smallerAlphaHalf, sideOfAlpha.ToLower() == "left" ? Direction.Left : Direction.Right);
                    }
                }


            }

            #endregion

            #region Speed up game

            if (lineOfText.StartsWith("set speed"))
            {
                char[] splitter = { ' ' };
                string[] components = lineOfText.Split(splitter);

                if (components.Length > 2)
                {
                    string speedMultiplierString = components[2].Trim();

                    try
                    {
                        simulation.timer.SpeedMultiplier = Convert.ToDouble(speedMultiplierString);
                    }
                    catch (Exception)
                    {
                        // No need to crash or do anything, just discard
                    }
                }
            }



            #endregion



            // The box is cleared whether or not any command ran.
            textBox1.Text = "";
        }
    }
}
