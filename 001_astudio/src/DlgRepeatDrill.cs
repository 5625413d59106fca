/*
 * Shows a prompt with three buttons and reports which one was clicked. Cmd_Click stores the
 * clicked button's TabIndex, which matches the REPLY_ constants (Repeat 0, Advance 1, Cancel 2).
 * ShowDlg returns that value once the modal loop ends. Call SetMsg before ShowDlg to replace the
 * default prompt.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace astudio
{
	public class DlgRepeatDrill : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox TextPrompt;
		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.Button CmdAdvToNext;
		private System.Windows.Forms.Button CmdRepeat;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Starts at 0, which is REPLY_Repeat, and is not reset between shows.
		/// </summary>
		private int m_iResult = 0;

		public static int REPLY_Repeat = 0;
		public static int REPLY_Advance = 1;
		/// <summary>
		/// These values must stay equal to the TabIndex of CmdRepeat, CmdAdvToNext and CmdCancel,
		/// because Cmd_Click returns the TabIndex of the clicked button.
		/// </summary>
		public static int REPLY_Quit = 2;

		public DlgRepeatDrill()
		{
			bool fConstructed = false;

			fConstructed = false;
			try
			{
				// This call is required by the Windows Form Designer.
				InitializeComponent();

				AfterConstructed();
				fConstructed = true;
			}
			finally
			{
				if (!fConstructed) base.Dispose(true);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DisposeComponents()
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.TextPrompt = new System.Windows.Forms.TextBox();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.CmdAdvToNext = new System.Windows.Forms.Button();
			this.CmdRepeat = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// TextPrompt
			// 
			this.TextPrompt.Name = "TextPrompt";
			this.TextPrompt.TabStop = false;
			this.TextPrompt.TabIndex = 3;
			this.TextPrompt.Location = new System.Drawing.Point(2, 3);
			this.TextPrompt.Size = new System.Drawing.Size(422, 19);
			this.TextPrompt.Text = "";
			this.TextPrompt.BackColor = System.Drawing.Color.Silver;
			this.TextPrompt.ReadOnly = true;
			// 
			// CmdRepeat
			// 
			this.CmdRepeat.Name = "CmdRepeat";
			this.CmdRepeat.TabIndex = 0;
			this.CmdRepeat.Location = new System.Drawing.Point(3, 24);
			this.CmdRepeat.Size = new System.Drawing.Size(139, 25);
			this.CmdRepeat.Text = "&Repeat This Exercise";
			this.CmdRepeat.Click += new System.EventHandler(this.Cmd_Click);
			// 
			// CmdAdvToNext
			// 
			this.CmdAdvToNext.Name = "CmdAdvToNext";
			this.CmdAdvToNext.TabIndex = 1;
			this.CmdAdvToNext.Location = new System.Drawing.Point(154, 24);
			this.CmdAdvToNext.Size = new System.Drawing.Size(130, 25);
			this.CmdAdvToNext.Text = "&Advance to Next";
			this.CmdAdvToNext.Click += new System.EventHandler(this.Cmd_Click);
			// 
			// CmdCancel
			// 
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.TabIndex = 2;
			this.CmdCancel.Location = new System.Drawing.Point(291, 24);
			this.CmdCancel.Size = new System.Drawing.Size(130, 25);
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.Click += new System.EventHandler(this.Cmd_Click);
			// 
			// DlgRepeatDrill
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.TextPrompt,
																		  this.CmdCancel,
																		  this.CmdAdvToNext,
																		  this.CmdRepeat});
			this.CancelButton = this.CmdCancel;
			this.Name = "DlgRepeatDrill";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.Text = "";
			this.ClientSize = new System.Drawing.Size(425, 50);
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public void SetMsg(string strPrompt)
		{
			TextPrompt.Text = strPrompt;
		}
		public int ShowDlg()
		{
			ShowDialog();
			return m_iResult;
		}

		private void AfterConstructed()
		{
			TextPrompt.Text = "End of lesson";
		}

		private void Cmd_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Button cmd;

			// All three buttons share this handler. Pressing Escape also reaches it through
			// CancelButton and yields REPLY_Quit.
			cmd = (System.Windows.Forms.Button)sender;

			// The TabIndex property was assigned a unique value.
			// Consider using the Tag property instead.
			m_iResult = cmd.TabIndex;

			Close();
		}
	}
}
