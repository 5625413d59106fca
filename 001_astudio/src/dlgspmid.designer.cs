namespace astudio
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.Windows.Forms;

	#endregion


	partial class DlgSpMid {
		private System.Windows.Forms.CheckBox CheckDynPolyphony;
		private System.Windows.Forms.CheckBox CheckGmSysex;
		private System.Windows.Forms.ListBox ListSimNotes;
		private System.Windows.Forms.Button CmdAnalyze;
		private System.Windows.Forms.Button CmdMoveDown;
		private System.Windows.Forms.Button CmdMoveUp;
		private System.Windows.Forms.ListBox ListTracks;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button CmdApply;
		private System.Windows.Forms.Label Line2;
		private System.Windows.Forms.Label Line1;
		private System.Windows.Forms.Label LabelManualEdit;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label LabelStep1;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.ToolTip ToolTip1;
		private System.ComponentModel.Container components;

		#region Windows Forms Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.CheckDynPolyphony = new System.Windows.Forms.CheckBox();
			this.CheckGmSysex = new System.Windows.Forms.CheckBox();
			this.ListSimNotes = new System.Windows.Forms.ListBox();
			this.CmdAnalyze = new System.Windows.Forms.Button();
			this.CmdMoveDown = new System.Windows.Forms.Button();
			this.CmdMoveUp = new System.Windows.Forms.Button();
			this.ListTracks = new System.Windows.Forms.ListBox();
			this.Cancel = new System.Windows.Forms.Button();
			this.CmdApply = new System.Windows.Forms.Button();
			this.Line2 = new System.Windows.Forms.Label();
			this.Line1 = new System.Windows.Forms.Label();
			this.LabelManualEdit = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.LabelStep1 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// CheckDynPolyphony
			// 
			this.CheckDynPolyphony.Location = new System.Drawing.Point(210, 404);
			this.CheckDynPolyphony.Name = "CheckDynPolyphony";
			this.CheckDynPolyphony.Size = new System.Drawing.Size(284, 17);
			this.CheckDynPolyphony.TabIndex = 13;
			this.CheckDynPolyphony.Text = "Allocate voices dynamically";
			this.ToolTip1.SetToolTip(this.CheckDynPolyphony, "Device does not require voices to be dedicated to channel, but allocates them to " +
					"channels as needed");
			this.CheckDynPolyphony.Click += new System.EventHandler(this.CheckDynPolyphony_Click);
			// 
			// CheckGmSysex
			// 
			this.CheckGmSysex.Location = new System.Drawing.Point(210, 388);
			this.CheckGmSysex.Name = "CheckGmSysex";
			this.CheckGmSysex.Size = new System.Drawing.Size(333, 17);
			this.CheckGmSysex.TabIndex = 12;
			this.CheckGmSysex.Text = "Insert Sysex event to put device in General MIDI mode";
			this.ToolTip1.SetToolTip(this.CheckGmSysex, "Inserts a System Exclusive MIDI event telling the device to use its General MIDI " +
					"instruments");
			this.CheckGmSysex.Click += new System.EventHandler(this.CheckGmSysex_Click);
			// 
			// ListSimNotes
			// 
			this.ListSimNotes.Location = new System.Drawing.Point(210, 138);
			this.ListSimNotes.Name = "ListSimNotes";
			this.ListSimNotes.Size = new System.Drawing.Size(341, 228);
			this.ListSimNotes.TabIndex = 10;
			this.ListSimNotes.SelectedIndexChanged += new System.EventHandler(this.ListSimNotes_SelectedIndexChanged);
			// 
			// CmdAnalyze
			// 
			this.CmdAnalyze.Location = new System.Drawing.Point(210, 113);
			this.CmdAnalyze.Name = "CmdAnalyze";
			this.CmdAnalyze.Size = new System.Drawing.Size(82, 25);
			this.CmdAnalyze.TabIndex = 9;
			this.CmdAnalyze.Text = "Analyze";
			this.ToolTip1.SetToolTip(this.CmdAnalyze, "Examine the song to see how many voices each channel needs");
			this.CmdAnalyze.Click += new System.EventHandler(this.CmdAnalyze_Click);
			// 
			// CmdMoveDown
			// 
			this.CmdMoveDown.Location = new System.Drawing.Point(97, 372);
			this.CmdMoveDown.Name = "CmdMoveDown";
			this.CmdMoveDown.Size = new System.Drawing.Size(74, 25);
			this.CmdMoveDown.TabIndex = 5;
			this.CmdMoveDown.Text = "Move Down";
			this.ToolTip1.SetToolTip(this.CmdMoveDown, "Make the active channel lower priority");
			this.CmdMoveDown.Click += new System.EventHandler(this.CmdMoveDown_Click);
			// 
			// CmdMoveUp
			// 
			this.CmdMoveUp.Location = new System.Drawing.Point(16, 372);
			this.CmdMoveUp.Name = "CmdMoveUp";
			this.CmdMoveUp.Size = new System.Drawing.Size(74, 25);
			this.CmdMoveUp.TabIndex = 4;
			this.CmdMoveUp.Text = "Move Up";
			this.ToolTip1.SetToolTip(this.CmdMoveUp, "Make the active channel higher priority");
			this.CmdMoveUp.Click += new System.EventHandler(this.CmdMoveUp_Click);
			// 
			// ListTracks
			// 
			this.ListTracks.Location = new System.Drawing.Point(16, 138);
			this.ListTracks.Name = "ListTracks";
			this.ListTracks.Size = new System.Drawing.Size(155, 228);
			this.ListTracks.TabIndex = 3;
			this.ListTracks.SelectedIndexChanged += new System.EventHandler(this.ListTracks_SelectedIndexChanged);
			// 
			// Cancel
			// 
			this.Cancel.Location = new System.Drawing.Point(469, 429);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(82, 25);
			this.Cancel.TabIndex = 1;
			this.Cancel.Text = "Cancel";
			this.ToolTip1.SetToolTip(this.Cancel, "Close this window without saving changes");
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// CmdApply
			// 
			this.CmdApply.Location = new System.Drawing.Point(380, 429);
			this.CmdApply.Name = "CmdApply";
			this.CmdApply.Size = new System.Drawing.Size(82, 25);
			this.CmdApply.TabIndex = 0;
			this.CmdApply.Text = "Apply";
			this.ToolTip1.SetToolTip(this.CmdApply, "Save the channel voice map to the song file");
			this.CmdApply.Click += new System.EventHandler(this.CmdApply_Click);
			// 
			// Line2
			// 
			this.Line2.Location = new System.Drawing.Point(0, 63);
			this.Line2.Name = "Line2";
			this.Line2.Size = new System.Drawing.Size(674, 1);
			// 
			// Line1
			// 
			this.Line1.BackColor = System.Drawing.SystemColors.InactiveCaption;
			this.Line1.Location = new System.Drawing.Point(0, 62);
			this.Line1.Name = "Line1";
			this.Line1.Size = new System.Drawing.Size(674, 1);
			// 
			// LabelManualEdit
			// 
			this.LabelManualEdit.Location = new System.Drawing.Point(210, 364);
			this.LabelManualEdit.Name = "LabelManualEdit";
			this.LabelManualEdit.Size = new System.Drawing.Size(341, 25);
			this.LabelManualEdit.TabIndex = 11;
			this.LabelManualEdit.Text = "Click any entry to change its value";
			// 
			// Label3
			// 
			this.Label3.Location = new System.Drawing.Point(380, 73);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(163, 50);
			this.Label3.TabIndex = 8;
			this.Label3.Text = "Step 3:  Press the Apply or Cancel button";
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(210, 73);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(130, 50);
			this.Label2.TabIndex = 7;
			this.Label2.Text = "Step 2:  Press the Analyze button";
			// 
			// LabelStep1
			// 
			this.LabelStep1.Location = new System.Drawing.Point(8, 73);
			this.LabelStep1.Name = "LabelStep1";
			this.LabelStep1.Size = new System.Drawing.Size(179, 58);
			this.LabelStep1.TabIndex = 6;
			this.LabelStep1.Text = "Step 1:  Move the most important MIDI Channels to the top of the list";
			// 
			// Label1
			// 
			this.Label1.Location = new System.Drawing.Point(8, 16);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(543, 41);
			this.Label1.TabIndex = 2;
			this.Label1.Text = "This causes the song to be saved in SP-MIDI format so that it can be played as a p" +
					"olyphonic Ring Tone on a mobile phone.";
			// 
			// DlgSpMid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(554, 460);
			this.Controls.Add(this.CheckDynPolyphony);
			this.Controls.Add(this.CheckGmSysex);
			this.Controls.Add(this.ListSimNotes);
			this.Controls.Add(this.CmdAnalyze);
			this.Controls.Add(this.CmdMoveDown);
			this.Controls.Add(this.CmdMoveUp);
			this.Controls.Add(this.ListTracks);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.CmdApply);
			this.Controls.Add(this.Line2);
			this.Controls.Add(this.Line1);
			this.Controls.Add(this.LabelManualEdit);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.LabelStep1);
			this.Controls.Add(this.Label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSpMid";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SP-MIDI Maximum Instantaneouse Polyphony";
			this.CancelButton = this.Cancel;
			this.LabelManualEdit.ResumeLayout(false);
			this.Label3.ResumeLayout(false);
			this.Label2.ResumeLayout(false);
			this.LabelStep1.ResumeLayout(false);
			this.Label1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
