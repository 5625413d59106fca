/*
 * Edits paste options packed as bits of one int: bit 0 lyrics, bit 1 notes, bit 2 control changes,
 * bit 3 program changes, and bit 7 choosing insert over merge. ShowDlg unpacks the caller's flags
 * into the check boxes and radio buttons, then shows the form modally. OK_Click repacks the
 * controls into m_flags. ShowDlg writes that value back only when OK closed the dialog. Because
 * OK_Click starts from zero, any other bits of the input come back cleared.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsNative;
using AsBase;

namespace astudio
{
#pragma warning disable 414 // unreferenced private field

public class DlgPaste : Form
{
	private CheckBox CheckProgChg;
	private RadioButton Option_PasteInsert;
	private RadioButton Option_PasteMerge;
	private CheckBox CheckCtrls;
	private CheckBox CheckLyrics;
	private CheckBox CheckNotes;
	private Button Cancel;
	private Button OK;
	private ToolTip ToolTip1;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private Container components;
	/// <summary>
	/// ShowDlg presets this to true; only OK_Click clears it.
	/// </summary>
	private bool m_fCancel;
	/// <summary>
	/// Flags rebuilt from the controls by OK_Click and copied out by ShowDlg.
	/// </summary>
	private int m_flags;
	public DlgPaste () :
		base ()
	{
		bool fSuccess = false;

		try
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent ();

			//
			// Additional constructor code after InitializeComponent goes here.
			// 
			AfterConstructed ();
			fSuccess = true;
		}
		finally
		{
			if (! fSuccess)
				base.Dispose (true);
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose (bool disposing)
	{
		if (disposing)
		{
			if (components != null)
				components.Dispose ();
		}

		base.Dispose (disposing);
	}

#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent ()
	{
		// Owns ToolTip1, so Dispose releases the tooltip through components.
		this.components = new System.ComponentModel.Container ();
		this.CheckProgChg = new System.Windows.Forms.CheckBox ();
		this.Option_PasteInsert = new System.Windows.Forms.RadioButton ();
		this.Option_PasteMerge = new System.Windows.Forms.RadioButton ();
		this.CheckCtrls = new System.Windows.Forms.CheckBox ();
		this.CheckLyrics = new System.Windows.Forms.CheckBox ();
		this.CheckNotes = new System.Windows.Forms.CheckBox ();
		this.Cancel = new System.Windows.Forms.Button ();
		this.OK = new System.Windows.Forms.Button ();
		this.ToolTip1 = new System.Windows.Forms.ToolTip (this.components);
		this.SuspendLayout ();
	
		//
		// CheckProgChg
		//
		this.CheckProgChg.Name = "CheckProgChg";
		this.CheckProgChg.TabIndex = 5;
		// Only the control-change and program-change boxes carry tooltips.
		this.ToolTip1.SetToolTip (this.CheckProgChg, "When checked, Program Change MIDI events are pasted");
		this.CheckProgChg.Location = new System.Drawing.Point (8, 97);
		this.CheckProgChg.Size = new System.Drawing.Size (171, 17);
		this.CheckProgChg.Text = "Include Instrument Changes";

		//
		// Option_PasteInsert
		//
		this.Option_PasteInsert.Name = "Option_PasteInsert";
		this.Option_PasteInsert.TabIndex = 1;
		this.Option_PasteInsert.Location = new System.Drawing.Point (8, 24);
		this.Option_PasteInsert.Size = new System.Drawing.Size (139, 17);
		this.Option_PasteInsert.Text = "Paste Insert";

		//
		// Option_PasteMerge
		//
		this.Option_PasteMerge.Name = "Option_PasteMerge";
		this.Option_PasteMerge.TabIndex = 0;
		this.Option_PasteMerge.Location = new System.Drawing.Point (8, 8);
		this.Option_PasteMerge.Size = new System.Drawing.Size (139, 17);
		this.Option_PasteMerge.Text = "Paste Merge";

		//
		// CheckCtrls
		//
		this.CheckCtrls.Name = "CheckCtrls";
		this.CheckCtrls.TabIndex = 4;
		this.ToolTip1.SetToolTip (this.CheckCtrls, "When checked, MIDI events that control Modulation, Channel volume, etc. are pasted");
		this.CheckCtrls.Location = new System.Drawing.Point (8, 81);
		this.CheckCtrls.Size = new System.Drawing.Size (171, 17);
		this.CheckCtrls.Text = "Include Control changes";

		//
		// CheckLyrics
		//
		this.CheckLyrics.Name = "CheckLyrics";
		this.CheckLyrics.TabIndex = 3;
		this.CheckLyrics.Location = new System.Drawing.Point (8, 65);
		this.CheckLyrics.Size = new System.Drawing.Size (130, 17);
		this.CheckLyrics.Text = "Include Lyrics";

		//
		// CheckNotes
		//
		this.CheckNotes.Name = "CheckNotes";
		this.CheckNotes.TabIndex = 2;
		this.CheckNotes.Location = new System.Drawing.Point (8, 49);
		this.CheckNotes.Size = new System.Drawing.Size (130, 17);
		this.CheckNotes.Text = "Include Notes";

		//
		// Cancel
		//
		this.Cancel.Name = "Cancel";
		this.Cancel.TabIndex = 7;
		this.Cancel.Location = new System.Drawing.Point (162, 138);
		this.Cancel.Size = new System.Drawing.Size (66, 25);
		this.Cancel.Text = "Cancel";
		this.Cancel.Click += new System.EventHandler (Cancel_Click);

		//
		// OK
		//
		this.OK.Name = "OK";
		this.OK.TabIndex = 6;
		this.OK.Location = new System.Drawing.Point (89, 138);
		this.OK.Size = new System.Drawing.Size (66, 25);
		this.OK.Text = "OK";
		this.OK.Click += new System.EventHandler (OK_Click);

		this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add (this.CheckProgChg);
		this.Controls.Add (this.Option_PasteInsert);
		this.Controls.Add (this.Option_PasteMerge);
		this.Controls.Add (this.CheckCtrls);
		this.Controls.Add (this.CheckLyrics);
		this.Controls.Add (this.CheckNotes);
		this.Controls.Add (this.Cancel);
		this.Controls.Add (this.OK);
		this.AcceptButton = this.OK;
		this.CancelButton = this.Cancel;
		this.Name = "DlgPaste";
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.ShowInTaskbar = false;
		this.MinimizeBox = false;
		this.MaximizeBox = false;
		this.Text = "Paste options";
		this.ClientSize = new System.Drawing.Size (236, 169);
		this.StartPosition = FormStartPosition.Manual;
		this.ResumeLayout (false);
		this.PerformLayout ();
	}
#endregion

	#region post-creation debugger generated code
	private void AfterConstructed ()
	{
		LocalizeGen.LocalizeForm (this);
	} // AfterConstructed
	#endregion

	public bool ShowDlg (ref int lFlags)
	{
		UInt32 ff;

		byte fControl;
		byte fLyric;
		byte fNote;
		byte fProgChg;
		// Each flag is isolated by shifting its bit down to position 0 and masking with 1.
		// Example: 0x83 checks Lyrics and Notes, clears Control changes and Instrument changes,
		// and selects Paste Insert.
		ff = (UInt32) lFlags;
		fControl = (byte) ((ff >> 2) & 1);
		UiCtrl.SetCheckBox (CheckCtrls, fControl != 0);
		fLyric = (byte) (ff & 1);
		UiCtrl.SetCheckBox (CheckLyrics, fLyric != 0);
		fNote = (byte) ((ff >> 1) & 1);
		UiCtrl.SetCheckBox (CheckNotes, fNote != 0);
		fProgChg = (byte) ((ff >> 3) & 1);
		UiCtrl.SetCheckBox (CheckProgChg, fProgChg != 0);
		// Merge is the default; checking Insert afterwards unchecks Merge, because both radio
		// buttons share the form as their container.
		Option_PasteMerge.Checked = true;
		if ((ff & (1 << 7)) != 0)
			Option_PasteInsert.Checked = true;

		MDI.CenterWindowInMDI (this);
		// Preset so that closing through the title bar or with Escape counts as a cancel and
		// leaves lFlags untouched.
		m_fCancel = true;
		this.ShowDialog ();

		if (! m_fCancel)
			lFlags = m_flags;
		return ! m_fCancel;
	} // ShowDlg

	private void Cancel_Click (object sender, EventArgs e)
	{
		m_fCancel = true;
		this.Close ();
	} // Cancel_Click

	private void OK_Click (object sender, EventArgs e)
	{
		// Starting from 0 drops every bit except bits 0 to 3 and 7. Example: input 0x93 with the
		// controls left unchanged returns 0x83.
		m_flags = 0;
		if (UiCtrl.TestCheckBox (CheckCtrls))
			m_flags |= (1 << 2);
		if (UiCtrl.TestCheckBox (CheckLyrics))
			m_flags |= (1 << 0);
		if (UiCtrl.TestCheckBox (CheckNotes))
			m_flags |= (1 << 1);
		if (UiCtrl.TestCheckBox (CheckProgChg))
			m_flags |= 1 << 3;
		// Merge has no bit of its own; a clear bit 7 means merge.
		if (Option_PasteInsert.Checked)
			m_flags |= 1 << 7;
		m_fCancel = false;
		this.Close ();
	} // OK_Click
} // class DlgPaste
} // namespace astudio
