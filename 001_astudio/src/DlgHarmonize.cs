/*
 * Modal dialog that edits harmonization options, packed as bits in a short, plus a lowest and
 * highest note for each of four voices. ShowDlg copies the caller's note arrays into private
 * working copies, unpacks bits 0, 3, 4 and 5 into checkboxes, fills the combos and shows the form
 * modally. The voice combo decides which array slot the two range combos read and write.
 * CmdOK_Click packs the checkboxes into m_flags, and ShowDlg then writes the flags and arrays back
 * through its ref parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace astudio
{
	public class DlgHarmonize : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox CheckLimitVoices;
		private UiFrame1 FrameRange;
		private System.Windows.Forms.ComboBox ComboLowest;
		private System.Windows.Forms.ComboBox ComboHighest;
		private System.Windows.Forms.ComboBox ComboVoice;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.CheckBox CheckAllow1Accidental;
		private System.Windows.Forms.CheckBox CheckHarmonize;
		private System.Windows.Forms.CheckBox CheckOpenPosition;

		private Container components;

		/// <summary>
		/// Indexed by voice slot, where slot 3 is Soprano and slot 0 is Bass (see the 3 -
		/// SelectedIndex mapping).
		/// </summary>
		int[]			m_rgiVoiceLowNote;
		int[]			m_rgiVoiceHighNote;
		/// <summary>
		/// True while ShowDlg fills the controls, so the range handlers store values without
		/// playing a preview note.
		/// </summary>
		bool		m_fIgnoreEvents;
		/// <summary>
		/// Bits set by CmdOK_Click: 1 open position, 8 harmonize, 16 allow accidental, 32 limit
		/// voices.
		/// </summary>
		int			m_flags;

		public DlgHarmonize()
		{
			bool fOk = false;

			try {
				//
				// Required for Win Form Designer support
				//
				InitializeComponent();

				// post initialization
				LocalizeGen.LocalizeForm(this);

				// If InitializeComponent or localization throws, fOk stays false and the finally
				// disposes the half-built form before the exception propagates.
				fOk = true;
			} finally {
				if (!fOk)
					base.Dispose(true);
			}
		}

		// hack to make component cleanup work
		private void DisposeComponents() {
			if (components != null)
				components.Dispose();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CheckLimitVoices = new System.Windows.Forms.CheckBox();
			this.FrameRange = new UiFrame1();
			this.ComboLowest = new System.Windows.Forms.ComboBox();
			this.ComboHighest = new System.Windows.Forms.ComboBox();
			this.ComboVoice = new System.Windows.Forms.ComboBox();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.CmdOK = new System.Windows.Forms.Button();
			this.CheckAllow1Accidental = new System.Windows.Forms.CheckBox();
			this.CheckHarmonize = new System.Windows.Forms.CheckBox();
			this.CheckOpenPosition = new System.Windows.Forms.CheckBox();
			this.FrameRange.SuspendLayout();
			this.SuspendLayout();
			// 
			// CheckLimitVoices
			// 
			this.CheckLimitVoices.Location = new System.Drawing.Point(8, 57);
			this.CheckLimitVoices.Name = "CheckLimitVoices";
			this.CheckLimitVoices.Size = new System.Drawing.Size(114, 17);
			this.CheckLimitVoices.TabIndex = 3;
			this.CheckLimitVoices.Text = "Limit voice ranges";
			this.CheckLimitVoices.Visible = false;
			this.CheckLimitVoices.Click += new System.EventHandler(this.CheckLimitVoices_Click);
			// 
			// FrameRange
			// 
			this.FrameRange.Controls.Add(this.ComboLowest);
			this.FrameRange.Controls.Add(this.ComboHighest);
			this.FrameRange.Controls.Add(this.ComboVoice);
			this.FrameRange.Controls.Add(this.Label3);
			this.FrameRange.Controls.Add(this.Label2);
			this.FrameRange.Controls.Add(this.Label1);
			this.FrameRange.Location = new System.Drawing.Point(243, 8);
			this.FrameRange.Name = "FrameRange";
			this.FrameRange.Size = new System.Drawing.Size(179, 106);
			this.FrameRange.TabIndex = 4;
			this.FrameRange.TabStop = false;
			this.FrameRange.Text = "Voice Range";
			// 
			// ComboLowest
			// 
			this.ComboLowest.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboLowest.Location = new System.Drawing.Point(81, 73);
			this.ComboLowest.Name = "ComboLowest";
			this.ComboLowest.Size = new System.Drawing.Size(90, 21);
			this.ComboLowest.TabIndex = 2;
			this.ComboLowest.SelectedIndexChanged += new System.EventHandler(this.ComboLowest_SelectedIndexChanged);
			// 
			// ComboHighest
			// 
			this.ComboHighest.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboHighest.Location = new System.Drawing.Point(81, 49);
			this.ComboHighest.Name = "ComboHighest";
			this.ComboHighest.Size = new System.Drawing.Size(90, 21);
			this.ComboHighest.TabIndex = 1;
			this.ComboHighest.SelectedIndexChanged += new System.EventHandler(this.ComboHighest_SelectedIndexChanged);
			// 
			// ComboVoice
			// 
			this.ComboVoice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboVoice.Location = new System.Drawing.Point(81, 24);
			this.ComboVoice.Name = "ComboVoice";
			this.ComboVoice.Size = new System.Drawing.Size(90, 21);
			this.ComboVoice.TabIndex = 0;
			this.ComboVoice.SelectedIndexChanged += new System.EventHandler(this.ComboVoice_SelectedIndexChanged);
			// 
			// Label3
			// 
			this.Label3.Location = new System.Drawing.Point(8, 76);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(66, 17);
			this.Label3.TabIndex = 9;
			this.Label3.Text = "Lowest note:";
			this.Label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(8, 51);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(66, 17);
			this.Label2.TabIndex = 8;
			this.Label2.Text = "Highest note:";
			this.Label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// Label1
			// 
			this.Label1.Location = new System.Drawing.Point(8, 27);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(66, 17);
			this.Label1.TabIndex = 7;
			this.Label1.Text = "Voice:";
			this.Label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// CmdOK
			// 
			this.CmdOK.Location = new System.Drawing.Point(138, 121);
			this.CmdOK.Name = "CmdOK";
			this.CmdOK.Size = new System.Drawing.Size(82, 25);
			this.CmdOK.TabIndex = 4;
			this.CmdOK.Text = "OK";
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			// 
			// CheckAllow1Accidental
			// 
			this.CheckAllow1Accidental.Location = new System.Drawing.Point(8, 24);
			this.CheckAllow1Accidental.Name = "CheckAllow1Accidental";
			this.CheckAllow1Accidental.Size = new System.Drawing.Size(228, 17);
			this.CheckAllow1Accidental.TabIndex = 1;
			this.CheckAllow1Accidental.Text = "Include chords that have an accidental";
			this.CheckAllow1Accidental.Visible = false;
			// 
			// CheckHarmonize
			// 
			this.CheckHarmonize.Location = new System.Drawing.Point(8, 8);
			this.CheckHarmonize.Name = "CheckHarmonize";
			this.CheckHarmonize.Size = new System.Drawing.Size(163, 17);
			this.CheckHarmonize.TabIndex = 0;
			this.CheckHarmonize.Text = "Harmonize inserted notes";
			this.CheckHarmonize.Click += new System.EventHandler(this.CheckHarmonize_Click);
			// 
			// CheckOpenPosition
			// 
			this.CheckOpenPosition.Location = new System.Drawing.Point(8, 40);
			this.CheckOpenPosition.Name = "CheckOpenPosition";
			this.CheckOpenPosition.Size = new System.Drawing.Size(114, 17);
			this.CheckOpenPosition.TabIndex = 2;
			this.CheckOpenPosition.Text = "Open Position";
			this.CheckOpenPosition.Visible = false;
			// 
			// DlgHarmonize
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(226, 175);
			this.ControlBox = false;
			this.Controls.Add(this.CheckLimitVoices);
			this.Controls.Add(this.FrameRange);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.CheckAllow1Accidental);
			this.Controls.Add(this.CheckHarmonize);
			this.Controls.Add(this.CheckOpenPosition);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgHarmonize";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Harmonize Properties";
			this.FrameRange.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public void ShowDlg
			(ref short flags, ref int[] rgiVoiceLowNote, ref int[] rgiVoiceHighNote)
		{
			m_fIgnoreEvents = true;

			// Edits go to these copies and reach the caller only after the dialog closes; the
			// caller's arrays need at least four elements.
			m_rgiVoiceLowNote = new int[4];
			m_rgiVoiceHighNote = new int[4];
			int iVoice;
			for (iVoice = 0; iVoice < 4; iVoice++) {
				m_rgiVoiceLowNote[iVoice] = rgiVoiceLowNote[iVoice];
				m_rgiVoiceHighNote[iVoice] = rgiVoiceHighNote[iVoice];
			}

			// Example: flags = 41 (binary 101001) checks Harmonize, Open Position and Limit
			// Voices, and leaves the accidental box clear.
			byte fHarmony = (byte)((((ushort)flags) >>  3) & 0x1);
			AsBase.UiCtrl.SetCheckBox(CheckHarmonize, fHarmony != 0);

			byte fOpenPosition = (byte)((((ushort)flags) >>  0) & 0x1);
			AsBase.UiCtrl.SetCheckBox(CheckOpenPosition, fOpenPosition != 0);

			byte fAllow1Accidental = (byte)((((ushort)flags) >>  4) & 0x1);
			AsBase.UiCtrl.SetCheckBox(CheckAllow1Accidental, fAllow1Accidental != 0);

			byte fLimitVoices = (byte)((((ushort)flags) >>  5) & 0x1);
			AsBase.UiCtrl.SetCheckBox(CheckLimitVoices, fLimitVoices != 0);


			// build voice combo's
			ChordUtil.FillNoteNames(ComboLowest);
			ChordUtil.FillNoteNames(ComboHighest);

			ComboVoice.Items.Add("Soprano");
			ComboVoice.Items.Add("Alto");
			ComboVoice.Items.Add("Tenor");
			ComboVoice.Items.Add("Bass");

			// Fires ComboVoice_SelectedIndexChanged, which loads Soprano's stored range into the
			// range combos while events are still ignored.
			ComboVoice.SelectedIndex = 0;
			m_fIgnoreEvents = false;

			EnableCtrls();
			// Blocks until CmdOK_Click calls Close.
			ShowDialog();

			// set for this and other dlg invocations
			flags = (short)m_flags;

			for (iVoice = 0; iVoice < 4; iVoice++) {
				rgiVoiceLowNote[iVoice] = m_rgiVoiceLowNote[iVoice];
				rgiVoiceHighNote[iVoice] = m_rgiVoiceHighNote[iVoice];
			}
		}

		private void CheckHarmonize_Click(object sender, System.EventArgs e)
		{
			EnableCtrls();
		}

		private void CheckLimitVoices_Click(object sender, System.EventArgs e)
		{
			EnableCtrls();
		}

		private void EnableCtrls()
		{
			if (AsBase.UiCtrl.TestCheckBox(CheckLimitVoices) && AsBase.UiCtrl.TestCheckBox(CheckHarmonize)) {
				FrameRange.Visible = true;
				// Moves OK right to make room for the range frame; the client size below then
				// follows the button.
				CmdOK.Left = MDI.ScaleX(341);
			}
			else {
				FrameRange.Visible = false;
				CmdOK.Left = MDI.ScaleX(141);
			}

			// Fits the form to the OK button plus a 5-pixel margin.
			ClientSize = new System.Drawing.Size(CmdOK.Right + 5, CmdOK.Bottom + 5);

			bool fVisible;
			fVisible = AsBase.UiCtrl.TestCheckBox(CheckHarmonize);
			CheckAllow1Accidental.Visible = fVisible;
			CheckLimitVoices.Visible = fVisible;
			CheckOpenPosition.Visible = fVisible;
		}

		private void CmdOK_Click(object sender, System.EventArgs e)
		{
			m_flags = 0;
			if (AsBase.UiCtrl.TestCheckBox(CheckHarmonize))
				m_flags = m_flags | 8;
			if (AsBase.UiCtrl.TestCheckBox(CheckOpenPosition))
				m_flags = m_flags | 1;
			if (AsBase.UiCtrl.TestCheckBox(CheckAllow1Accidental))
				m_flags = m_flags | 16;
			if (AsBase.UiCtrl.TestCheckBox(CheckLimitVoices))
				m_flags = m_flags | 32;

			Close();
		}

		private void ComboHighest_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The list runs Soprano to Bass, so index 0 (Soprano) maps to slot 3 and index 3
			// (Bass) to slot 0.
			int iVoice = 3 - ComboVoice.SelectedIndex;
			m_rgiVoiceHighNote[iVoice] = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboHighest);

			if (!m_fIgnoreEvents)
				SynthMgr.PlayNote(m_rgiVoiceHighNote[iVoice], 0, Core.TrackActive(), 64, 250);
		}

		private void ComboLowest_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int iVoice = 3 - ComboVoice.SelectedIndex;
			m_rgiVoiceLowNote[iVoice] = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboLowest);

			if (!m_fIgnoreEvents)
				SynthMgr.PlayNote(m_rgiVoiceLowNote[iVoice], 0, Core.TrackActive(), 64, 250);
		}

		private void ComboVoice_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int iVoice = 3 - ComboVoice.SelectedIndex;
			// Reloads both range combos from the stored notes of the newly chosen voice.
			AsBase.UiCtrl.SetListIndexOfItemData(ComboHighest, m_rgiVoiceHighNote[iVoice]);
			AsBase.UiCtrl.SetListIndexOfItemData(ComboLowest, m_rgiVoiceLowNote[iVoice]);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released first, and the finally still runs base disposal if that
			// throws.
			if (disposing) {
				try {
					DisposeComponents();
				} finally {
					base.Dispose( true );
				}
			}
			else {
				base.Dispose( false );
			}
		}
	}
}
