/*
 * Lets the user pick a frame rate from six fixed choices in a modal dialog. ShowDlg takes the
 * current rate by reference, checks the radio button whose label parses to that number, shows the
 * form, then writes back the number of the checked button. Both passes parse each button's Text as
 * an integer, so every label must stay a plain integer. If no label matches and the user checks
 * nothing, the rate comes back unchanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace astudio 
{
	public class DlgPromptFps : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button CmdOk;
		private System.Windows.Forms.RadioButton OptionFps0;
        private System.Windows.Forms.RadioButton OptionFps1;
        private System.Windows.Forms.RadioButton OptionFps2;
        private System.Windows.Forms.RadioButton OptionFps3;
        private System.Windows.Forms.RadioButton OptionFps4;
        private System.Windows.Forms.RadioButton OptionFps5;
		private System.ComponentModel.Container components = null;

        public DlgPromptFps()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CmdOk = new System.Windows.Forms.Button();
            this.OptionFps0 = new System.Windows.Forms.RadioButton();
            this.OptionFps1 = new System.Windows.Forms.RadioButton();
            this.OptionFps2 = new System.Windows.Forms.RadioButton();
            this.OptionFps3 = new System.Windows.Forms.RadioButton();
            this.OptionFps4 = new System.Windows.Forms.RadioButton();
            this.OptionFps5 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // CmdOk
            // 
            this.CmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CmdOk.Location = new System.Drawing.Point(64, 149);
            this.CmdOk.Name = "CmdOk";
            this.CmdOk.Size = new System.Drawing.Size(87, 30);
            this.CmdOk.TabIndex = 1;
            this.CmdOk.Text = "OK";
            this.CmdOk.UseVisualStyleBackColor = true;
            this.CmdOk.Click += new System.EventHandler(this.CmdOk_Click);
            // 
            // OptionFps0
            // 
            this.OptionFps0.AutoSize = true;
            this.OptionFps0.Location = new System.Drawing.Point(12, 12);
            this.OptionFps0.Name = "OptionFps0";
            this.OptionFps0.Size = new System.Drawing.Size(37, 17);
            this.OptionFps0.TabIndex = 0;
            this.OptionFps0.TabStop = true;
            this.OptionFps0.Tag = "";
            this.OptionFps0.Text = "24";
            this.OptionFps0.UseVisualStyleBackColor = true;
            // 
            // OptionFps1
            // 
            this.OptionFps1.AutoSize = true;
            this.OptionFps1.Location = new System.Drawing.Point(12, 35);
            this.OptionFps1.Name = "OptionFps1";
            this.OptionFps1.Size = new System.Drawing.Size(37, 17);
            this.OptionFps1.TabIndex = 2;
            this.OptionFps1.TabStop = true;
            this.OptionFps1.Tag = "";
            this.OptionFps1.Text = "25";
            this.OptionFps1.UseVisualStyleBackColor = true;
            // 
            // OptionFps2
            // 
            this.OptionFps2.AutoSize = true;
            this.OptionFps2.Location = new System.Drawing.Point(12, 58);
            this.OptionFps2.Name = "OptionFps2";
            this.OptionFps2.Size = new System.Drawing.Size(37, 17);
            this.OptionFps2.TabIndex = 3;
            this.OptionFps2.TabStop = true;
            this.OptionFps2.Text = "30";
            this.OptionFps2.UseVisualStyleBackColor = true;
            // 
            // OptionFps3
            // 
            this.OptionFps3.AutoSize = true;
            this.OptionFps3.Location = new System.Drawing.Point(12, 81);
            this.OptionFps3.Name = "OptionFps3";
            this.OptionFps3.Size = new System.Drawing.Size(37, 17);
            this.OptionFps3.TabIndex = 4;
            this.OptionFps3.TabStop = true;
            this.OptionFps3.Text = "50";
            this.OptionFps3.UseVisualStyleBackColor = true;
            // 
            // OptionFps4
            // 
            this.OptionFps4.AutoSize = true;
            this.OptionFps4.Location = new System.Drawing.Point(12, 104);
            this.OptionFps4.Name = "OptionFps4";
            this.OptionFps4.Size = new System.Drawing.Size(37, 17);
            this.OptionFps4.TabIndex = 5;
            this.OptionFps4.TabStop = true;
            this.OptionFps4.Text = "60";
            this.OptionFps4.UseVisualStyleBackColor = true;
            // 
            // OptionFps5
            // 
            this.OptionFps5.AutoSize = true;
            this.OptionFps5.Location = new System.Drawing.Point(12, 127);
            this.OptionFps5.Name = "OptionFps5";
            this.OptionFps5.Size = new System.Drawing.Size(37, 17);
            this.OptionFps5.TabIndex = 6;
            this.OptionFps5.TabStop = true;
            this.OptionFps5.Text = "72";
            this.OptionFps5.UseVisualStyleBackColor = true;
            // 
            // DlgPromptFps
            // 
            this.AcceptButton = this.CmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(163, 191);
            this.ControlBox = false;
            this.Controls.Add(this.OptionFps5);
            this.Controls.Add(this.OptionFps4);
            this.Controls.Add(this.OptionFps3);
            this.Controls.Add(this.OptionFps2);
            this.Controls.Add(this.OptionFps1);
            this.Controls.Add(this.CmdOk);
            this.Controls.Add(this.OptionFps0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DlgPromptFps";
            this.Text = "Select Frames Per Second";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //
        // Displays the dialog to allow user to select frame rate
        //
        public void ShowDlg(ref int iFps)
        {
            //
            // Check which button user wants
            // Preselect old value
            //
            RadioButton[] Options = new RadioButton[6];

            // Array order sets the scan order; all six buttons sit directly on the form, so they
            // act as one group and at most one is checked.
            Options[0] = OptionFps0;
            Options[1] = OptionFps1;
            Options[2] = OptionFps2;
            Options[3] = OptionFps3;
            Options[4] = OptionFps4;
            Options[5] = OptionFps5;

            for (int i = 0; i < Options.Length; ++i)
            {
                RadioButton Button = Options[i];

                // For example, an iFps of 30 matches OptionFps2 ("30"), while 29 matches none and
                // leaves every button unchecked.
                if (Convert.ToInt32(Button.Text) == iFps)
                {
                    Button.Checked = true;
                    break;
                }
            }

            //
            // Show it
            //
            this.ShowDialog();

            for (int i = 0; i < Options.Length; ++i)
            {
                RadioButton Button = Options[i];

                if (Button.Checked)
                {
                    iFps = Convert.ToInt32(Button.Text);
                    break;
                }
            }
        }

        protected override void Dispose( bool disposing ) {
            if(disposing) {
                // The finally block makes base.Dispose run even if disposing the components
                // throws.
                try {
                    if(components != null) {
                        components.Dispose();
                    }
                }
                finally {
                    base.Dispose( disposing );
                }
            }
            else {
                base.Dispose( disposing );
            }
        }

        private void CmdOk_Click(object sender, EventArgs e) {
            Hide();
        }
	}
}
