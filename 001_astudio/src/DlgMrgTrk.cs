/*
 * Asks which track to merge with the active track and which events to include, filtered by note
 * length. ShowDlg fills the track list with tracks whose kind passes a bitmask, fills the filter
 * list with entries whose item data are length values, preselects both, and shows the form
 * modally. CmdOK_Click copies the chosen item data into fields. ShowDlg hands them to the caller
 * only if CmdCancel_Click has not marked a cancel. The filter choice is static, so it carries over
 * to the next time any instance is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsNative;
using addUtil;
using AsBase;

namespace astudio
{
public partial class DlgMrgTrk : Form
{
	private Button CmdOK;
	private ComboBox ComboMrgTrack;
	private Button CmdCancel;
	private Button CmdHelp;
	private Label Label2;
	private Label Label3;
	private ComboBox ComboInclude;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private Container components;
	/// <summary>
	/// Set only by CmdCancel_Click; ShowDlg clears it before showing the form.
	/// </summary>
	private bool m_fCancel;
	/// <summary>
	/// Item data of the chosen track entry, written by CmdOK_Click.
	/// </summary>
	private int m_iTrackMerge;
	/// <summary>
	/// Static so the last filter choice survives between dialogs; ShowDlg also uses it to preselect
	/// the Include list.
	/// </summary>
	private static int m_nlenInclude = gp.nlenA;
	public DlgMrgTrk () :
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
		this.CmdOK = new Button ();
		this.ComboMrgTrack = new ComboBox ();
		this.CmdCancel = new Button ();
		this.CmdHelp = new Button ();
		this.Label2 = new Label ();
		this.Label3 = new Label ();
		this.ComboInclude = new ComboBox ();
		this.SuspendLayout ();
	
		//
		// CmdOK
		//
		this.CmdOK.Location = new Point (187, 80);
		this.CmdOK.Name = "CmdOK";
		this.CmdOK.Size = new Size (58, 24);
		this.CmdOK.TabIndex = 2;
		this.CmdOK.Text = "OK";
		this.CmdOK.Click += new EventHandler (CmdOK_Click);

		//
		// ComboMrgTrack
		//
		this.ComboMrgTrack.DropDownStyle = ComboBoxStyle.DropDownList;
		this.ComboMrgTrack.Location = new Point (185, 8);
		this.ComboMrgTrack.Name = "ComboMrgTrack";
		this.ComboMrgTrack.Size = new Size (188, 21);
		this.ComboMrgTrack.TabIndex = 0;

		//
		// CmdCancel
		//
		this.CmdCancel.DialogResult = DialogResult.Cancel;
		this.CmdCancel.Location = new Point (251, 80);
		this.CmdCancel.Name = "CmdCancel";
		this.CmdCancel.Size = new Size (58, 24);
		this.CmdCancel.TabIndex = 4;
		this.CmdCancel.Text = "Cancel";
		this.CmdCancel.Click += new EventHandler (CmdCancel_Click);

		//
		// CmdHelp
		//
		this.CmdHelp.Location = new Point (315, 80);
		this.CmdHelp.Name = "CmdHelp";
		this.CmdHelp.Size = new Size (58, 24);
		this.CmdHelp.TabIndex = 3;
		this.CmdHelp.Text = "Help";
		this.CmdHelp.Click += new EventHandler (CmdHelp_Click);

		//
		// Label2
		//
		this.Label2.Location = new Point (8, 11);
		this.Label2.Name = "Label2";
		this.Label2.Size = new Size (171, 22);
		this.Label2.TabIndex = 5;
		this.Label2.Text = "Track to merge with current track:";
		this.Label2.TextAlign = ContentAlignment.MiddleRight;

		//
		// Label3
		//
		this.Label3.Location = new Point (8, 35);
		this.Label3.Name = "Label3";
		this.Label3.Size = new Size (171, 22);
		this.Label3.TabIndex = 5;
		this.Label3.Text = "Include:";
		this.Label3.TextAlign = ContentAlignment.MiddleRight;

		//
		// ComboInclude
		//
		this.ComboInclude.DropDownStyle = ComboBoxStyle.DropDownList;
		this.ComboInclude.Location = new Point (187, 35);
		this.ComboInclude.Name = "ComboInclude";
		this.ComboInclude.Size = new Size (186, 21);
		this.ComboInclude.TabIndex = 6;

		this.AcceptButton = this.CmdOK;
		this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.CancelButton = this.CmdCancel;
		// The title bar has no close box, so the buttons are the way out, and m_fCancel reflects
		// which one was used.
		this.ControlBox = false;
		this.Controls.Add (this.ComboInclude);
		this.Controls.Add (this.CmdOK);
		this.Controls.Add (this.ComboMrgTrack);
		this.Controls.Add (this.CmdCancel);
		this.Controls.Add (this.CmdHelp);
		this.Controls.Add (this.Label2);
		this.Controls.Add (this.Label3);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "DlgMrgTrk";
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.Manual;
		this.Text = "Merge Track";
		this.ClientSize = new Size (385, 116);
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

	public bool ShowDlg (ref int iTrackMerge, ref int nlenInclude)
	{
		int ftMrgOk;
		m_fCancel = false;

		// The mask has one bit per allowed track kind: the active track's own kind plus kinds 10
		// and 13. Example: a kind of 2 gives 0x4 | 0x400 | 0x2000 = 0x2404.
		ftMrgOk = (1 << TrkUtil.TrackKind (Core.TrackActive ())) |
				(1 << 10) | (1 << 13);
		TrkUtil.FillTrackCombo (ComboMrgTrack, ftMrgOk);
		// Above SeqMgr.g_fHideTrack1 + 1 the first listed track is preselected; otherwise the
		// second is chosen if there are at least two. Example: with g_fHideTrack1 equal to 0 and
		// active track 1, the second entry is chosen. With fewer than two entries, the selection
		// is left as FillTrackCombo set it.
		if (Core.TrackActive () > SeqMgr.g_fHideTrack1 + 1)
			UiCtrl.SetCtrlListIndex (ComboMrgTrack, 0);
		else if (ComboMrgTrack.Items.Count >= 2)
			UiCtrl.SetCtrlListIndex (ComboMrgTrack, 1);

		// Cleared first so that repeated calls do not stack duplicate entries.
		UiCtrl.ListClear (ComboInclude);
		UiCtrl.CtrlAddItem (ComboInclude, "All Events", gp.nlenZ);
		UiCtrl.CtrlAddItem (ComboInclude, "All Note Events", gp.nlenA);
		UiCtrl.CtrlAddItem (ComboInclude, "1/64th notes and longer", gp.nlenO);
		UiCtrl.CtrlAddItem (ComboInclude, "1/32nd notes and longer", gp.nlenT);
		UiCtrl.CtrlAddItem (ComboInclude, "1/16th notes and longer", gp.nlenS);
		UiCtrl.CtrlAddItem (ComboInclude, "1/8th notes and longer", gp.nlenE);
		UiCtrl.CtrlAddItem (ComboInclude, "Quarter notes and longer", gp.nlenQ);
		// Restores the previous choice by matching item data rather than list position.
		UiCtrl.SetListIndexOfItemData (ComboInclude, m_nlenInclude);

		MDI.CenterWindowInMDI (this);
		m_fCancel = false;
		this.ShowDialog ();

		// On cancel, the ref arguments keep the caller's values.
		if (! m_fCancel)
		{
			iTrackMerge = m_iTrackMerge;
			nlenInclude = m_nlenInclude;
		}
		return ! m_fCancel;
	} // ShowDlg

	private void CmdOK_Click (object sender, EventArgs e)
	{
		// Reads item data rather than list positions, so the caller gets the track index and
		// length value directly.
		m_iTrackMerge = UiCtrl.ItemDataOfSelectedIndex (ComboMrgTrack);
		m_nlenInclude = UiCtrl.ItemDataOfSelectedIndex (ComboInclude);
		this.Close ();
	} // CmdOK_Click

	private void CmdCancel_Click (object sender, EventArgs e)
	{
		m_fCancel = true;
		this.Close ();
	} // CmdCancel_Click

	private void CmdHelp_Click (object sender, EventArgs e)
	{
		// Opens the help topic in a separate window and leaves this dialog open.
		PageMgr.ShowHtmlHelpInNewWindow ("HMrgTrk");
	} // CmdHelp_Click

} // DlgMrgTrk

} // namespace astudio
