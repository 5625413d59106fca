/*
 * Shows a modal dialog that asks which note to change in a track and whether to replace it with
 * another note, delete it, or change its volume, then hands the choice back through ref
 * parameters. ShowDlg fills both note lists with drum names or note names depending on the track,
 * sets the slider range and default, and blocks in ShowDialog. The OK handler packs the choice
 * into three fields, and ShowDlg copies them out only when Cancel was not pressed. The radio
 * handlers show or hide the new-note list and the volume group, and switch the slider between an
 * absolute volume range and a percentage range.
 */
namespace astudio
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using AsBase;
	using AsNative;
	using asUiCtrls;

	//
	// change, delete or set the volume of a note in the selected notes or all notes
	//
	public class DlgChangeNotes : System.Windows.Forms.Form
	{
		Button CmdOK;
		Button CmdCancel;
		ComboBox ComboNewNote;
		ComboBox ComboOldNote;
		Label Label1;
		ToolTip ToolTip1;
		private Label label2;
		private Label label3;
		private IContainer components;
		private GroupBox FrameVol;
		private RadioButton radioChange;
		private RadioButton radioDel;
		private RadioButton radioSetVol;
		private RadioButton radioVolConst;
		private RadioButton radioVolPercent;
		private Slider SliderVol;
		private TextBox TextTmp;
		/// <summary>
		/// Set only by the Cancel handler and cleared at the start of ShowDlg; when set, ShowDlg
		/// leaves the caller's ref values untouched and returns false.
		/// </summary>
		bool m_fCancel;
		int m_iNoteExisting;				// MIDI number of note in score to be changed
		int m_iNoteNew;						// new MIDI number
		/// <summary>
		/// A percentage change is stored offset by 300, so the slider range -50..50 becomes
		/// 250..350; for example -20 is stored as 280. The OK handler stores 0 when the change or
		/// delete option is chosen.
		/// </summary>
		int m_iVol127New;					// volume (1..127), or percent change + 300

		//ÊÊ=======================================================================================
		//  DlgChangeNotes::DlgChangeNotes
		//

		public DlgChangeNotes ()
		{
			// LocalizeForm receives the form only after every control has been created and added.
			InitializeComponent();
			AfterConstructed();
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::Dispose
		//
		protected override void Dispose (bool fDisposing)
		{
			// Disposing the container also disposes the tooltip, which was created inside it.
			if (fDisposing && components != null)
				components.Dispose();
			base.Dispose(fDisposing);
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::InitializeComponent
		//
		private void InitializeComponent ()
		{
			// Lays out the controls and wires their events. The slider settings made here are
			// replaced at the start of ShowDlg, and TextTmp stays hidden because it only serves as
			// the text box passed to PageMgr.VolTrack.
			this.components = new System.ComponentModel.Container();
			this.ComboOldNote = new System.Windows.Forms.ComboBox();
			this.ComboNewNote = new System.Windows.Forms.ComboBox();
			this.CmdOK = new System.Windows.Forms.Button();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.Label1 = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.radioChange = new System.Windows.Forms.RadioButton();
			this.radioDel = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.radioSetVol = new System.Windows.Forms.RadioButton();
			this.FrameVol = new System.Windows.Forms.GroupBox();
			this.radioVolConst = new System.Windows.Forms.RadioButton();
			this.SliderVol = new asUiCtrls.Slider();
			this.TextTmp = new System.Windows.Forms.TextBox();
			this.radioVolPercent = new System.Windows.Forms.RadioButton();
			this.FrameVol.SuspendLayout();
			this.SuspendLayout();
			// 
			// ComboOldNote
			// 
			this.ComboOldNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboOldNote.Location = new System.Drawing.Point(215, 8);
			this.ComboOldNote.Name = "ComboOldNote";
			this.ComboOldNote.Size = new System.Drawing.Size(300, 21);
			this.ComboOldNote.TabIndex = 20;
			this.ToolTip1.SetToolTip(this.ComboOldNote, "Existing notes to be changed");
			// 
			// ComboNewNote
			// 
			this.ComboNewNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboNewNote.Location = new System.Drawing.Point(215, 38);
			this.ComboNewNote.Name = "ComboNewNote";
			this.ComboNewNote.Size = new System.Drawing.Size(300, 21);
			this.ComboNewNote.TabIndex = 20;
			this.ToolTip1.SetToolTip(this.ComboNewNote, "Change notes to this");
			// 
			// CmdOK
			// 
			this.CmdOK.Location = new System.Drawing.Point(317, 222);
			this.CmdOK.Name = "CmdOK";
			this.CmdOK.Size = new System.Drawing.Size(96, 25);
			this.CmdOK.TabIndex = 2;
			this.CmdOK.Text = "OK";
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			// 
			// CmdCancel
			// 
			this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CmdCancel.Location = new System.Drawing.Point(419, 222);
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.Size = new System.Drawing.Size(96, 25);
			this.CmdCancel.TabIndex = 3;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			// 
			// Label1
			// 
			this.Label1.Location = new System.Drawing.Point(9, 8);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(227, 25);
			this.Label1.TabIndex = 4;
			this.Label1.Text = "MIDI number of note to change:";
			// 
			// radioChange
			// 
			this.radioChange.AutoSize = true;
			this.radioChange.Location = new System.Drawing.Point(12, 38);
			this.radioChange.Name = "radioChange";
			this.radioChange.Size = new System.Drawing.Size(120, 17);
			this.radioChange.TabIndex = 21;
			this.radioChange.TabStop = true;
			this.radioChange.Text = "Change to this note:";
			this.radioChange.UseVisualStyleBackColor = true;
			// The same handler is attached to all three action radios: change, delete and volume.
			this.radioChange.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// radioDel
			// 
			this.radioDel.AutoSize = true;
			this.radioDel.Location = new System.Drawing.Point(14, 74);
			this.radioDel.Name = "radioDel";
			this.radioDel.Size = new System.Drawing.Size(225, 17);
			this.radioDel.TabIndex = 22;
			this.radioDel.TabStop = true;
			this.radioDel.Text = "Delete all occurances of the selected note";
			this.radioDel.UseVisualStyleBackColor = true;
			this.radioDel.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(55, 58);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(16, 13);
			this.label2.TabIndex = 23;
			this.label2.Text = "or";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(55, 94);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(16, 13);
			this.label3.TabIndex = 24;
			this.label3.Text = "or";
			// 
			// radioSetVol
			// 
			this.radioSetVol.AutoSize = true;
			this.radioSetVol.Location = new System.Drawing.Point(14, 110);
			this.radioSetVol.Name = "radioSetVol";
			this.radioSetVol.Size = new System.Drawing.Size(227, 17);
			this.radioSetVol.TabIndex = 25;
			this.radioSetVol.TabStop = true;
			this.radioSetVol.Text = "Change volume of all instances of this note";
			this.radioSetVol.UseVisualStyleBackColor = true;
			this.radioSetVol.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// FrameVol
			// 
			this.FrameVol.Controls.Add(this.radioVolPercent);
			this.FrameVol.Controls.Add(this.SliderVol);
			this.FrameVol.Controls.Add(this.TextTmp);
			this.FrameVol.Controls.Add(this.radioVolConst);
			this.FrameVol.Location = new System.Drawing.Point(30, 133);
			this.FrameVol.Name = "FrameVol";
			this.FrameVol.Size = new System.Drawing.Size(485, 73);
			this.FrameVol.TabIndex = 28;
			this.FrameVol.TabStop = false;
			// 
			// radioVolConst
			// 
			this.radioVolConst.AutoSize = true;
			this.radioVolConst.Location = new System.Drawing.Point(6, 19);
			this.radioVolConst.Name = "radioVolConst";
			this.radioVolConst.Size = new System.Drawing.Size(185, 17);
			this.radioVolConst.TabIndex = 22;
			this.radioVolConst.TabStop = true;
			this.radioVolConst.Text = "Set all notes to a constant volume";
			this.radioVolConst.UseVisualStyleBackColor = true;
			// 
			// SliderVol
			// 
			this.SliderVol.AutoScale = false;
			this.SliderVol.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVol.Location = new System.Drawing.Point(287, 32);
			this.SliderVol.Name = "SliderVol";
			this.SliderVol.Sensitivity = 0;
			this.SliderVol.Size = new System.Drawing.Size(144, 14);
			this.SliderVol.Style = asUiCtrls.Slider.Type.Horiz;
			this.SliderVol.TabIndex = 28;
			this.SliderVol.Image = asUiCtrls.Slider.Pict.NotePict;
			this.SliderVol.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderVol_Scroll);
			this.SliderVol.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderVol_MouseUp);
			// 
			// TextTmp
			// 
			this.TextTmp.Location = new System.Drawing.Point(437, 26);
			this.TextTmp.Name = "TextTmp";
			this.TextTmp.Size = new System.Drawing.Size(45, 20);
			this.TextTmp.TabIndex = 29;
			this.TextTmp.Visible = false;
			// 
			// radioVolPercent
			// 
			this.radioVolPercent.AutoSize = true;
			this.radioVolPercent.Location = new System.Drawing.Point(6, 42);
			this.radioVolPercent.Name = "radioVolPercent";
			this.radioVolPercent.Size = new System.Drawing.Size(224, 17);
			this.radioVolPercent.TabIndex = 30;
			this.radioVolPercent.TabStop = true;
			this.radioVolPercent.Text = "Increase / decrease volume of notes by %";
			this.radioVolPercent.UseVisualStyleBackColor = true;
			// Only the percent radio raises this event; it fires when that radio gains or loses
			// its check, which covers a switch in either direction between the two volume modes.
			this.radioVolPercent.CheckedChanged += new System.EventHandler(this.radio_CheckedVolChanged);
			// 
			// DlgChangeNotes
			// 
			this.AcceptButton = this.CmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CmdCancel;
			this.ClientSize = new System.Drawing.Size(522, 259);
			// With no control box the window has no close button, so OK and Cancel are the
			// on-screen ways to close it.
			this.ControlBox = false;
			this.Controls.Add(this.FrameVol);
			this.Controls.Add(this.radioSetVol);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.radioDel);
			this.Controls.Add(this.radioChange);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.ComboOldNote);
			this.Controls.Add(this.ComboNewNote);
			this.Controls.Add(this.Label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgChangeNotes";
			this.ShowInTaskbar = false;
			// Manual placement lets ShowDlg center the window inside the MDI frame before showing
			// it.
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Change Notes";
			this.FrameVol.ResumeLayout(false);
			this.FrameVol.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::ShowDlg
		//

		public bool ShowDlg (ITrack trk, bool fAllNotes, ref int iNoteExisting, ref int iNoteNew,
			ref int iVol127New)
		{
			int cTrackKind;
			int iStaffStyle;
			bool fDrumTrack;

			// Cleared on each call so the result reflects only this showing of the dialog.
			m_fCancel = false;

			SliderVol.Style = Slider.Type.Horiz;
			SliderVol.Image = Slider.Pict.Dynamic;
			SliderVol.Sensitivity = 50;
			SliderVol.AutoScale = false;
			SliderVol.Minimum = 1;
			// When RegUtilAs.TestRegBit(RA.HeliumVol) is true the absolute range is 1..127 with
			// default 64, otherwise 1..100 with default 50; radio_CheckedVolChanged restores the
			// same values.
			SliderVol.Maximum = RegUtilAs.TestRegBit(RA.HeliumVol) ? 127 : 100;
			SliderVol.Value = RegUtilAs.TestRegBit(RA.HeliumVol) ? 64 : 50;

			cTrackKind = TrkUtil.TrackKind1(trk);
			iStaffStyle = TrkUtil.TrackStaffStyle1(trk);

			// Track kind 1, or kind 0 with staff style 25 or 26, is handled as a drum track and
			// gets drum names in both lists; every other track gets plain note names.
			fDrumTrack = (cTrackKind == 1) ||
				(cTrackKind == 0 && (iStaffStyle == 25 || iStaffStyle == 26));

			if (fDrumTrack)
			{
				SynthMgr.FillDrumNames(ComboOldNote, trk, fAllNotes);
				SynthMgr.FillDrumNames(ComboNewNote, trk, fAllNotes);
			}
			else
			{
				ChordUtil.FillNoteNames(ComboOldNote);
				ChordUtil.FillNoteNames(ComboNewNote);
			}

			// Both lists start on the existing note's entry, matched by item data rather than by
			// list position.
			UiCtrl.SetListIndexOfItemData(ComboOldNote, iNoteExisting);
			UiCtrl.SetListIndexOfItemData(ComboNewNote, iNoteExisting);
			// Checking radioChange raises radio_CheckedChanged, which shows the new-note list and
			// hides the volume group; radioVolConst has no handler of its own.
			radioChange.Checked = true;
			radioVolConst.Checked = true;
			MDI.CenterWindowInMDI(this);

			// Blocks until OK or Cancel calls Close; the fields read below are filled by
			// CmdOK_Click.
			ShowDialog();

			if (!m_fCancel)
			{
				iNoteExisting = m_iNoteExisting;
				iNoteNew = m_iNoteNew;
				iVol127New = m_iVol127New;
			}
			return !m_fCancel;
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::AfterConstructed
		//
		private void AfterConstructed ()
		{
			LocalizeGen.LocalizeForm(this);
		}

 
		//ÊÊ=======================================================================================
		//  DlgChangeNotes::CmdCancel_Click
		//
		private void CmdCancel_Click (System.Object sender, System.EventArgs e)
		{
			m_fCancel = true;
			Close();
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::CmdOK_Click
		//
		private void CmdOK_Click (System.Object sender, System.EventArgs e)
		{
			// The existing note is read in every mode. A volume edit stores either the slider
			// value mapped through PageMgr.Vol127OfVolUser or the percentage plus 300 (+15 gives
			// 315), and it leaves m_iNoteNew as it was.
			m_iNoteExisting = UiCtrl.ItemDataOfSelectedIndex(ComboOldNote);
			if (radioSetVol.Checked)
			{
				if (radioVolConst.Checked)
					m_iVol127New = PageMgr.Vol127OfVolUser(SliderVol.Value);
				else
					m_iVol127New = SliderVol.Value + 300;
			}
			else
			{
				m_iVol127New = 0;
				// -1 marks a delete; m_iNoteNew takes the new list's item data only for a change.
				m_iNoteNew = (radioChange.Checked) ? UiCtrl.ItemDataOfSelectedIndex(ComboNewNote) : -1;
			}
			Close();
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::radio_CheckedChanged
		//
		private void radio_CheckedChanged (System.Object sender, System.EventArgs e)
		{
			// Visibility follows the sender rather than the Checked state, so when one radio is
			// unchecked and another checked, the last event raised decides the result. Delete mode
			// hides both controls.
			ComboNewNote.Visible = (sender == radioChange);
			FrameVol.Visible = (sender == radioSetVol);
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::radio_CheckedVolChanged
		//
		private void radio_CheckedVolChanged(object sender, EventArgs e)
		{
			// Switching to constant volume restores the absolute range and default; switching to
			// percent gives -50..50 starting at 0, which CmdOK_Click then offsets by 300.
			if (radioVolConst.Checked)
			{
				SliderVol.Minimum = 1;
				SliderVol.Maximum = RegUtilAs.TestRegBit(RA.HeliumVol) ? 127 : 100;
				SliderVol.Value = RegUtilAs.TestRegBit(RA.HeliumVol) ? 64 : 50;
			}
			else
			{
				SliderVol.Minimum = -50;
				SliderVol.Maximum = 50;
				SliderVol.Value = 0;
			
			}
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::SliderVol_MouseUp
		//
		private void SliderVol_MouseUp (object sender, MouseEventArgs e)
		{
			// On release, m_iVol127New, the value last stored by the scroll handler, goes to
			// PageMgr.VolTrack together with the hidden text box and no slider.
			PageMgr.VolTrack(null, m_iVol127New, TextTmp, 0);
		}


		//ÊÊ=======================================================================================
		//  DlgChangeNotes::SliderVol_Scroll
		//
		private void SliderVol_Scroll (object sender, ScrollEventArgs e)
		{
			// m_iVol127New first takes the raw slider value, which percent mode keeps. In constant
			// mode it is then converted with PageMgr.Vol127OfVolUser. CmdOK_Click recomputes the
			// value from the slider, so this copy only feeds the MouseUp handler.
			int iValue = SliderVol.Value;

			m_iVol127New = iValue;

			PageMgr.VolTrack(SliderVol, iValue, TextTmp, 0);
			if (radioVolConst.Checked)
			{
					m_iVol127New = PageMgr.Vol127OfVolUser(m_iVol127New);
			}
		}	
	}
}
