/*
 * Runs a modal "Add Sounds" dialog for one track, with tabs for MIDI notes, loops, audio samples
 * and riffs. ShowDlg stores the track settings, adds the optional tabs, sizes the form and blocks
 * in ShowDialog until CloseDialog closes it. Each tab change commits the tab being left through
 * ApplyChanges, then UpdateSize and RefillList rebuild the list, buttons and help text for the new
 * tab. OK commits the current tab, Cancel skips that, and the return value says whether anything
 * was applied.
 */
using System;
using System.Drawing;
using AsBase;
using System.ComponentModel;
using System.Windows.Forms;

namespace astudio
{
	public partial class DlgAddSound:Form
	{

		#region Fields

		/// <summary>
		/// Set by Cancel so that CloseDialog closes without applying the current tab.
		/// </summary>
		bool m_fCancel;
		/// <summary>
		/// Stays true while ShowDlg builds the tabs, so selecting the first tab does not commit
		/// changes for a tab that was never shown.
		/// </summary>
		bool m_fIgnoreEvents;
		/// <summary>
		/// ShowDlg resets this to false and CloseDialog sets it from ApplyChanges, so a cancelled
		/// dialog returns false.
		/// </summary>
		bool m_fShowDlgResult;
		int m_iTrack;
		int m_trkkind;
		int m_iNote1;
		int m_cMidiNotes;
		int m_cInstShow;
		/// <summary>
		/// The tab now shown and the one just left; ts_SelectedIndexChanged commits the left tab
		/// using m_iTabPrev.
		/// </summary>
		int m_iTabCur, m_iTabPrev;
		int m_cLoopsPrev;
		/// <summary>
		/// These indexes match the order the tabs are added to ts: notes and loops always, then
		/// samples, then riffs.
		/// </summary>
		static int TAB_Riffs = 3;
		static int TAB_Samples = 2;
		static int TAB_Loops = 1;
		static int TAB_MidiNotes = 0;
		Button ClearAll;
		Button SelectAll;
		CheckBox CheckGenMidiDrums;
		TextBox TextNumNotesToScroll;
		TextBox TextNumNotesToShow;
		ComboBox ComboLowestNote;
		Button CreateLoop;
		Button CmdDlgSamples;
		CheckedListBox ProgList;
		TabControl ts;
		TabPage tsMidiNotes;
		TabPage tsLoops;
		TabPage tsSamples;
		TabPage tsRiffs;
		Button CmdOK;
		Button CmdCancel;
		Label LabelHelp;
		Label LabelLowestNote;
		Label LabelNumNotesToScroll;
		Label LabelNumNotesToShow;
		ToolTip toolTip1;

		#endregion
		/// <summary>
		/// IContainer mapped to System::ComponentModel::IContainer
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Constructors

		/// <summary>
		/// If InitializeComponent or localization throws, the finally block disposes the half-built
		/// form before the exception propagates.
		/// </summary>
		public DlgAddSound()
		{
			bool fInitDone = false;
			try
			{
				this.InitializeComponent();

				AfterConstructed();
				fInitDone = true;
			}
			finally
			{
				if (fInitDone == false)
					base.Dispose(true);
			}
		}

		#endregion

		private void DisposeComponents()
		{
		   if (this.components != null)
		   {
			  components.Dispose();
		   }
		}

		#region Design Timer maintained code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// Define the container and instantiate an object for each component
			this.components = new System.ComponentModel.Container();
			this.ClearAll = new System.Windows.Forms.Button();
			this.SelectAll = new System.Windows.Forms.Button();
			this.CheckGenMidiDrums = new System.Windows.Forms.CheckBox();
			this.TextNumNotesToScroll = new System.Windows.Forms.TextBox();
			this.TextNumNotesToShow = new System.Windows.Forms.TextBox();
			this.ComboLowestNote = new System.Windows.Forms.ComboBox();
			this.CreateLoop = new System.Windows.Forms.Button();
			this.CmdDlgSamples = new System.Windows.Forms.Button();
			this.ProgList = new System.Windows.Forms.CheckedListBox();
			this.ts = new System.Windows.Forms.TabControl();
			this.tsMidiNotes = new System.Windows.Forms.TabPage();
			this.tsLoops = new System.Windows.Forms.TabPage();
			this.tsSamples = new System.Windows.Forms.TabPage();
			this.tsRiffs = new System.Windows.Forms.TabPage();
			this.CmdOK = new System.Windows.Forms.Button();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.LabelHelp = new System.Windows.Forms.Label();
			this.LabelLowestNote = new System.Windows.Forms.Label();
			this.LabelNumNotesToScroll = new System.Windows.Forms.Label();
			this.LabelNumNotesToShow = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.ts.SuspendLayout();
			this.SuspendLayout();
			// 
			// ClearAll
			// 
			this.ClearAll.Location = new System.Drawing.Point(89, 202);
			this.ClearAll.Size = new System.Drawing.Size(67, 25);
			this.ClearAll.TabIndex = 8;
			this.ClearAll.Text = "Clear All";
			this.ClearAll.Visible = false;
			this.ClearAll.Click += new System.EventHandler(this.ClearAll_Click);
			// 
			// SelectAll
			// 
			this.SelectAll.Location = new System.Drawing.Point(16, 202);
			this.SelectAll.Size = new System.Drawing.Size(67, 25);
			this.SelectAll.TabIndex = 7;
			this.SelectAll.Text = "Select All";
			this.SelectAll.Visible = false;
			this.SelectAll.Click += new System.EventHandler(this.SelectAll_Click);
			// 
			// CheckGenMidiDrums
			// 
			this.CheckGenMidiDrums.Location = new System.Drawing.Point(16, 202);
			this.CheckGenMidiDrums.Size = new System.Drawing.Size(125, 25);
			this.CheckGenMidiDrums.TabIndex = 7;
			this.CheckGenMidiDrums.Text = "General MIDI Drums";
			this.CheckGenMidiDrums.Visible = false;
			this.CheckGenMidiDrums.Click += new System.EventHandler(this.CheckGenMidiDrums_Click);
			// 
			// LabelLowestNote
			// 
			this.LabelLowestNote.Location = new System.Drawing.Point(307, 57);
			this.LabelLowestNote.Size = new System.Drawing.Size(122, 25);
			this.LabelLowestNote.TabIndex = 3;
			this.LabelLowestNote.Text = "Lowest Note:";
			// 
			// ComboLowestNote
			// 
			this.ComboLowestNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboLowestNote.Location = new System.Drawing.Point(316, 97);
			this.ComboLowestNote.Size = new System.Drawing.Size(130, 21);
			this.ComboLowestNote.TabIndex = 4;
			this.ComboLowestNote.Text = "";
			// 
			// LabelNumNotesToScroll
			// 
			this.LabelNumNotesToScroll.Location = new System.Drawing.Point(307, 40);
			this.LabelNumNotesToScroll.Size = new System.Drawing.Size(147, 25);
			this.LabelNumNotesToScroll.TabIndex = 2;
			this.LabelNumNotesToScroll.Text = "Number of notes to scroll:";
			// 
			// TextNumNotesToScroll
			// 
			this.TextNumNotesToScroll.Location = new System.Drawing.Point(316, 129);
			this.TextNumNotesToScroll.Size = new System.Drawing.Size(130, 20);
			this.TextNumNotesToScroll.TabIndex = 5;
			this.toolTip1.SetToolTip(this.TextNumNotesToScroll, "Number of MIDI Notes you can scroll through with a bar at the right edge of the w"+
					"indow");
			// 
			// LabelNumNotesToShow
			// 
			this.LabelNumNotesToShow.Location = new System.Drawing.Point(307, 40);
			this.LabelNumNotesToShow.Size = new System.Drawing.Size(147, 25);
			this.LabelNumNotesToShow.TabIndex = 2;
			this.LabelNumNotesToShow.Text = "Number of notes to show:";
			// 
			// TextNumNotesToShow
			// 
			this.TextNumNotesToShow.Location = new System.Drawing.Point(316, 129);
			this.TextNumNotesToShow.Size = new System.Drawing.Size(130, 20);
			this.TextNumNotesToShow.TabIndex = 6;
			this.toolTip1.SetToolTip(this.TextNumNotesToShow, "Number of notes visible at one time. If less than the number above, a scroll bar "+
					"appears.");
			// 
			// CreateLoop
			// 
			this.CreateLoop.Location = new System.Drawing.Point(162, 202);
			this.CreateLoop.Size = new System.Drawing.Size(90, 25);
			this.CreateLoop.TabIndex = 9;
			this.CreateLoop.Text = "Create Loop";
			this.CreateLoop.Visible = false;
			this.CreateLoop.Click += new System.EventHandler(this.CreateLoop_Click);
			// 
			// CmdDlgSamples
			// 
			this.CmdDlgSamples.Location = new System.Drawing.Point(259, 202);
			this.CmdDlgSamples.Size = new System.Drawing.Size(106, 25);
			this.CmdDlgSamples.TabIndex = 10;
			this.CmdDlgSamples.Text = "Edit Samples...";
			this.CmdDlgSamples.Visible = false;
			this.CmdDlgSamples.Click += new System.EventHandler(this.CmdDlgSamples_Click);
			// 
			// ProgList
			// 
			this.ProgList.CheckOnClick = true;
			this.ProgList.Location = new System.Drawing.Point(0, 32);
			this.ProgList.Size = new System.Drawing.Size(308, 109);
			this.ProgList.TabIndex = 1;
			this.ProgList.Click += new System.EventHandler(this.ProgList_Click);
			this.ProgList.DragOver += new System.Windows.Forms.DragEventHandler(this.ProgList_DragOver);
			this.ProgList.DragDrop += new System.Windows.Forms.DragEventHandler(this.ProgList_DragDrop);
			this.ProgList.AllowDrop = true;
			// 
			// ts
			// 
			this.ts.Controls.Add(this.tsMidiNotes);
			this.ts.Controls.Add(this.tsLoops);
			this.ts.Location = new System.Drawing.Point(0, 0);
			this.ts.SelectedIndex = 0;
			this.ts.Size = new System.Drawing.Size(317, 24);
			this.ts.TabIndex = 0;
			this.toolTip1.SetToolTip(this.ts, "A sound can be a simple MIDI note, an entire loop, an audio sample or Riff");
			this.ts.SelectedIndexChanged += new System.EventHandler(this.ts_SelectedIndexChanged);
			// 
			// tsMidiNotes
			// 
			this.tsMidiNotes.Location = new System.Drawing.Point(4, 22);
			this.tsMidiNotes.Size = new System.Drawing.Size(309, 0);
			this.tsMidiNotes.TabIndex = 0;
			this.tsMidiNotes.Text = "MIDI Notes";
			// 
			// tsLoops
			// 
			this.tsLoops.Location = new System.Drawing.Point(4, 22);
			this.tsLoops.Size = new System.Drawing.Size(309, 0);
			this.tsLoops.TabIndex = 1;
			this.tsLoops.Text = "Loops";
			// 
			// tsSamples
			// 
			this.tsSamples.Location = new System.Drawing.Point(4, 22);
			this.tsSamples.Size = new System.Drawing.Size(309, 0);
			this.tsSamples.TabIndex = 2;
			this.tsSamples.Text = "Audio Samples";
			// 
			// tsRiffs
			// 
			this.tsRiffs.Location = new System.Drawing.Point(4, 22);
			this.tsRiffs.Size = new System.Drawing.Size(309, 0);
			this.tsRiffs.TabIndex = 3;
			this.tsRiffs.Text = "Riffs";
			// 
			// CmdOK
			// 
			this.CmdOK.Location = new System.Drawing.Point(372, 202);
			this.CmdOK.Size = new System.Drawing.Size(74, 25);
			this.CmdOK.TabIndex = 11;
			this.CmdOK.Text = "OK";
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			// 
			// CmdCancel
			// 
			this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CmdCancel.Location = new System.Drawing.Point(453, 202);
			this.CmdCancel.Size = new System.Drawing.Size(74, 25);
			this.CmdCancel.TabIndex = 12;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			// 
			// LabelHelp
			// 
			this.LabelHelp.Location = new System.Drawing.Point(8, 170);
			this.LabelHelp.Size = new System.Drawing.Size(800, 25);
			this.LabelHelp.TabIndex = 6;
			// 
			// DlgAddSound
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.CmdOK;
			this.CancelButton = this.CmdCancel;
			this.ControlBox = false;
			this.Controls.Add(this.ClearAll);
			this.Controls.Add(this.SelectAll);
			this.Controls.Add(this.CheckGenMidiDrums);
			this.Controls.Add(this.TextNumNotesToScroll);
			this.Controls.Add(this.TextNumNotesToShow);
			this.Controls.Add(this.ComboLowestNote);
			this.Controls.Add(this.CreateLoop);
			this.Controls.Add(this.CmdDlgSamples);
			this.Controls.Add(this.ProgList);
			this.Controls.Add(this.ts);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.LabelHelp);
			this.Controls.Add(this.LabelLowestNote);
			this.Controls.Add(this.LabelNumNotesToScroll);
			this.Controls.Add(this.LabelNumNotesToShow);
			this.AllowDrop = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgAddSound";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Add Sounds";
			this.ClientSize = new System.Drawing.Size(676, 239);
			this.ts.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Members

		/// <summary>
		/// cTabs controls the optional tabs: 2 gives notes and loops, 3 adds samples, and 4 or more
		/// adds riffs. The call blocks until the dialog closes and returns whether changes were
		/// applied.
		/// </summary>
		public bool ShowDlg(int iTrack, int cTabs,
			int iNote1, int cMidiNotes, int cInstShow)
		{
			m_fCancel = false;
			m_iTrack = iTrack;
			m_trkkind  = TrkUtil.TrackKind(iTrack);
			m_cMidiNotes = cMidiNotes;
			m_cInstShow = cInstShow;
			m_iNote1 = iNote1;
			m_iTabPrev = 0;
			m_iTabCur = 0;

            byte fGM;
            // The GM drums box starts checked when the "DefRollGmd" setting is 1, which is also
            // its default.
            fGM = (RegUtilAs.GetRegSettingLong("DefRollGmd", 1) == 1) ? (byte)1 : (byte)0;
            AsBase.UiCtrl.SetCheckBox(CheckGenMidiDrums, fGM != 0);

			MDI.SetTopLeftWithinMDI(this);
			UpdateSize();
			m_fIgnoreEvents = true;
			m_fShowDlgResult = false;
			this.tsMidiNotes.Visible = true;
			this.tsLoops.Visible = true;
			if (cTabs > TAB_Samples)
			{
				this.ts.Controls.Add(this.tsSamples);
				if (cTabs > TAB_Riffs)
					this.ts.Controls.Add(this.tsRiffs);
			}
			ts.SelectedIndex = m_iTabCur;
			// With events ignored, this only runs UpdateSize and RefillList for the first tab and
			// commits nothing.
			ts_Click(ref m_iTabCur);
			m_fIgnoreEvents = false;
			// The samples tab is never current at this point, since m_iTabCur was just set to 0.
			if (ts.SelectedIndex == TAB_Samples && ProgList.Items.Count > 0)
				AsBase.UiCtrl.SetCtrlListIndex(ProgList, ProgList.Items.Count - 1);
			Color clrSave = Color.Cyan;
			CmdOK.BackColor = clrSave;
			this.ShowDialog();
			Close();

			return m_fShowDlgResult;
		}

		/// <summary>
		/// A non-cancel close commits the current tab. If ApplyChanges sets fCancel, the method
		/// returns early and the dialog stays open.
		/// </summary>
		public void CloseDialog()
		{
			bool fCancel=false;

			if (!m_fCancel)
			{
				m_fShowDlgResult = ApplyChanges(ts.SelectedIndex, ref fCancel);
				if (fCancel)
					return;
			}
			if (m_fShowDlgResult)
				TrkRoll.Active().Layout();
			Close();
		}

		/// <summary>
		/// Init calls after constructor but before dialog.
		/// </summary>
		void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}

		/// <summary>
		/// Rebuilds the contents for the selected tab. It hides the optional controls, anchors the
		/// buttons to the bottom-right corner, fills ProgList, sets its height and writes the help
		/// line.
		/// </summary>
		void RefillList()
		{
			ClearAll.Visible = false;
			CmdDlgSamples.Visible = false;
			CreateLoop.Visible = false;
			LabelLowestNote.Visible = false;
			LabelNumNotesToShow.Visible = false;
			TextNumNotesToScroll.Visible = false;
			TextNumNotesToShow.Visible = false;
			ComboLowestNote.Visible = false;
			string s = "";
			int h, tp = 0;
			bool fCtrls = false;
			int cyHelp;
			bool fList = true;
			int cyList, cyMaxList;
			bool fGMCheck = false;

			int dx, dy;
            System.Drawing.Size sz;

            sz = this.ClientSize;
            // Right-aligns the buttons with a 5-pixel margin and a 7-pixel gap. For a 676-wide
            // client with 74-wide buttons, Cancel sits at 597 and OK at 516.
            dx = (-5) - CmdCancel.Width;
            CmdCancel.Left = sz.Width + dx;
            dx = (-7) - CmdOK.Width + CmdCancel.Left;
            CmdOK.Left = dx;

            sz = this.ClientSize;
            // All bottom buttons share one row 5 pixels above the bottom: 239 - 5 - 25 = 214 for
            // the starting size.
            dy = (-5) - CmdOK.Height;
            h = sz.Height + dy;
            CmdOK.Top = h;
            CmdCancel.Top = h;

            SelectAll.Top = h;
            ClearAll.Top = h;
            CheckGenMidiDrums.Top = h;
            CmdDlgSamples.Top = h;
            CreateLoop.Top = h;

			s = "";
			switch (ts.SelectedIndex)
			{
				case 0: // notes
					tp = 0;
					// For track kind 1 the notes tab lists drum names with select buttons, and the
					// buttons are chained leftward from OK in 5-pixel steps. Other kinds show the
					// note-range fields instead of the list.
					if (m_trkkind == 1)
					{
						byte fGM;
                        fGM = AsBase.UiCtrl.TestCheckBox(CheckGenMidiDrums) ? (byte)0 : (byte)1;
                        SynthMgr.FillDrumNames(ProgList, m_iTrack, fGM != 0);
						dx = (-5) - ClearAll.Width;
						ClearAll.Left = CmdOK.Left + dx;
						ClearAll.Visible = true;
						dx = (-5) - SelectAll.Width;
						SelectAll.Left = ClearAll.Left + dx;
						dx = (-5) - CheckGenMidiDrums.Width;
						CheckGenMidiDrums.Left = SelectAll.Left + dx;
						fCtrls = true;
						fGMCheck = true;
						break;
					}

					LabelLowestNote.Left = MDI.ScaleX(63);
					LabelNumNotesToShow.Left = 7;
					LabelNumNotesToScroll.Left = 7;

					ComboLowestNote.Left = MDI.ScaleX(147);
					TextNumNotesToShow.Left = MDI.ScaleX(147);
					TextNumNotesToScroll.Left = MDI.ScaleX(147);

					ComboLowestNote.Top = MDI.ScaleY(33);
					LabelLowestNote.Top = MDI.ScaleY(36);
					LabelNumNotesToScroll.Top = MDI.ScaleY(63);
					TextNumNotesToScroll.Top = MDI.ScaleY(63);
					LabelNumNotesToShow.Top = MDI.ScaleY(90);
					TextNumNotesToShow.Top = MDI.ScaleY(90);
					LabelLowestNote.Visible = true;
					LabelNumNotesToScroll.Visible = true;
					LabelNumNotesToShow.Visible = true;
					ComboLowestNote.Visible = true;
					TextNumNotesToScroll.Visible = true;
					TextNumNotesToShow.Visible = true;
					fList = false;
					ChordUtil.FillNoteNames(ComboLowestNote,
						TrkUtil.TrackKey(m_iTrack, 0));

					if (m_iNote1 < 0)
						m_iNote1 = 4;
					// The combo index is 127 minus the note, so a negative m_iNote1 becomes 4 and
					// selects index 123.
					ComboLowestNote.SelectedIndex = 127 - m_iNote1;
					TextNumNotesToScroll.Text = System.Convert.ToString(m_cMidiNotes);
					TextNumNotesToScroll.SelectionLength = 3;
					TextNumNotesToScroll.SelectionStart = 0;
					TextNumNotesToShow.Text = System.Convert.ToString(m_cInstShow);
					TextNumNotesToShow.SelectionLength = 3; TextNumNotesToShow.SelectionStart = 0;
					break;
				case 1: // loops
					tp = 2;
					LoopMgr.FillLoopNames(ProgList, m_iTrack, 0);
					dx = (-5) - CreateLoop.Width;
					CreateLoop.Left = CmdOK.Left + dx;
					CreateLoop.Visible = true;
					// With no loops, the specific message fills s, so the general help text below
					// is skipped.
					if (0 == ProgList.Items.Count)
                    {
						s = RsrcUtl.StringRsrc0(215);
                    }
					break;
				case 2:	// WAV
					tp = 1;
					if (0 < SampleMgr.SampleCount())
						SampleMgr.FillSamples(ProgList);
					else
					{
						ProgList.Items.Clear();
						s = RsrcUtl.StringRsrc0(227);
					}
					dx = (-5) - CmdDlgSamples.Width;
					CmdDlgSamples.Left = CmdOK.Left + dx;
					CmdDlgSamples.Visible = true;
					dx = (-5) - ClearAll.Width;
					ClearAll.Left = CmdDlgSamples.Left + dx;
					ClearAll.Visible = true;
					dx = (-5) - SelectAll.Width;
					SelectAll.Left = ClearAll.Left + dx;
					fCtrls = true;
					break;
				case 3:	// riffs
					tp = 3;
					RiffMgr.FillCombo(ProgList, false);
					break;
			}
			// The general help is built only when no tab-specific message was set. It mentions the
			// loop wording when the active roll's loop is a loop, then adds button or note-field
			// hints and a closing line.
			if (string.IsNullOrEmpty(s))
			{
				s = RsrcUtl.StringRsrc0(213);
				if (LoopMgr.IsLoop(TrkRoll.Active().ILoopActive()))
					s = RsrcUtl.StringRsrc0(214);
				s = RsrcUtl.StringRsrc0(201) + " " + s + ".";
				if (fCtrls)
					s = s + "  " + RsrcUtl.StringRsrc0(302);
				else if (ts.SelectedIndex == TAB_MidiNotes)
					s = RsrcUtl.StringRsrc0(312);
				if (ts.SelectedIndex == 2)
					s = s + "  You can add a sample by dragging a .WAV file to this window.";
				s = s + "  " + RsrcUtl.StringRsrc0(216);
			}
            if (fList)
            {
                TrkRoll.Active().SetInstCheckboxes(ProgList, tp);
                // The list is 17 pixels per item, at least ScaleY(133), and capped so the help
                // label still fits. For example, 20 items give 340, capped to 239 - 37 - 32 - 25 =
                // 145 at the starting size.
                cyList = ProgList.Items.Count * 17;
                if (cyList < MDI.ScaleY(133))
                    cyList = MDI.ScaleY(133);


                sz = this.ClientSize;
                dx = (-37) - ProgList.Top - LabelHelp.Height;
                cyMaxList = sz.Height + dx;
                if (cyList > cyMaxList)
                    cyList = cyMaxList;
                ProgList.Height = cyList;

                cyHelp = ProgList.Bottom + 3;
                LabelHelp.Top = cyHelp;
            }
            else
            {
                cyHelp = TextNumNotesToShow.Bottom + 10;
                LabelHelp.Top = cyHelp;
            }
			UiCtrl.SetCtrlCaption(LabelHelp, s);
			SelectAll.Visible = fCtrls;
			ProgList.Visible = fList;
			CheckGenMidiDrums.Visible = fGMCheck;
		}

		/// <summary>
		/// Fits the dialog to the MDI client area to the right of and below its current position.
		/// Track kinds other than 1 get a fixed height of ScaleY(187); kind 1 gets at least
		/// ScaleY(267). The notes tab on other kinds is fixed at ScaleX(310) wide; every other case
		/// is at least ScaleX(400).
		/// </summary>
		void UpdateSize()
		{
			int cxAll, cyAll;

            byte fWide;
            int cyFixup;
			int cy;
			int cx;

			System.Drawing.Point loc;
            loc = this.Location;
            cx = -6 - loc.X + g.MDI.Left;
            cxAll = MDI.GetClientWidth() + cx;
            cy = g.MDI.Top - loc.Y - MDI.ScaleY(28);
            cyAll = MDI.GetClientHeight() + cy;

            if (m_trkkind != 1)
            {
                cyAll = MDI.ScaleY(187);
            }
            else if (cyAll < MDI.ScaleY(267))
            {
                cyAll = MDI.ScaleY(267);
            }

            if (ts.SelectedIndex == TAB_MidiNotes && m_trkkind != 1)
            {
                cxAll = MDI.ScaleX(310);
            }
            else if (cxAll < MDI.ScaleX(400))
            {
                cxAll = MDI.ScaleX(400);
            }
            System.Drawing.Size sz;
            sz = new Size(cxAll, cyAll);
            this.ClientSize = sz;
            cxAll = cxAll - 1;
            ts.Width = cxAll;
			// The list switches to multiple columns once it is wider than ScaleX(267).
			fWide = (byte)( (cxAll > MDI.ScaleX(267)) ? 1 : 0);
			ProgList.MultiColumn = fWide != 0;
            // The list gets what remains below its top after the help label and a ScaleY(38)
            // margin, but never less than ScaleY(30).
            cyFixup = cyAll - ProgList.Top - LabelHelp.Height - MDI.ScaleY(38);
            if (cyFixup < MDI.ScaleY(30))
                cyFixup = MDI.ScaleY(30);
            ProgList.Width = cxAll;
            ProgList.Height = cyFixup;

		}

		void CmdOK_Click(object sender, System.EventArgs e)
		{
			this.CloseDialog();
		}

		void CmdCancel_Click(object sender, System.EventArgs e)
		{
			m_fCancel = true;
			this.CloseDialog();
		}

		void ts_Click(ref int PreviousTab)
		{
			ts_SelectedIndexChanged(ts, new System.EventArgs());
		}

		/// <summary>
		/// The tab being left is committed before the list is refilled, so checks made on it are
		/// applied before the list is rebuilt.
		/// </summary>
		void ts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool fCancel = false;

			if (!m_fIgnoreEvents)
			{
				m_iTabPrev = m_iTabCur;
				m_iTabCur = ts.SelectedIndex;
				ApplyChanges(m_iTabPrev, ref fCancel);
			}
			UpdateSize();
			RefillList();
			m_cLoopsPrev = ProgList.Items.Count;
		}

		void ClearAll_Click(object sender, System.EventArgs e)
		{
			int i;
			for (i = 0; i < ProgList.Items.Count; i = i + 1)
            {
				AsBase.UiCtrl.SetItemSelected(ProgList, i, false);
            }
		}

		void SelectAll_Click(object sender, System.EventArgs e)
		{
			int i;
			for (i = 0; i < ProgList.Items.Count; i = i + 1)
            {
				AsBase.UiCtrl.SetItemSelected(ProgList, i, true);
            }
		}

		/// <summary>
		/// Toggling GM drums refills the list, so the drum names are rebuilt for the new setting.
		/// </summary>
		void CheckGenMidiDrums_Click(object sender, System.EventArgs e)
		{
			RefillList();
		}

		void CreateLoop_Click(object sender, System.EventArgs e)
		{
			// A result of -1 means no loop was made. Otherwise the refilled list's last item is
			// checked.
			int iLoop = LoopMgr.CreateNewLoop(m_iTrack, true, -1, true, true, true);

			if (iLoop != -1)
			{
				RefillList();
				AsBase.UiCtrl.SetItemSelected(ProgList, ProgList.Items.Count -1, true);
			}
		}

		void CmdDlgSamples_Click(object sender, System.EventArgs e)
		{
			// OK's cyan highlight is turned off while the samples editor is open and restored
			// afterwards. The list and roll are refreshed, since samples may have changed.
			System.Drawing.Color clrSave, clrDefault;
			clrDefault = SystemColors.ButtonFace;
			CmdOK.BackColor = clrDefault;
			CmdOK.UseVisualStyleBackColor = true;
			DlgSamples.ShowDlgSamples(-1, true);
			RefillList();
			TrkRoll.Active().Layout();
			clrSave = Color.Cyan;
			CmdOK.BackColor = clrSave;
		}

		void ProgList_Click(object sender, System.EventArgs e)
		{
			int iSyn, i;

			// Clicking an item on the notes tab previews it unless registry bit 195 is set. The
			// preview uses the track's synth, if it has one, and channel, the item's data, and the
			// fixed values 64 and 250.
			if (!RegUtilAs.TestRegBit(195) && m_iTabCur == 0)
			{
				iSyn = TrkUtil.TrackSynth(m_iTrack);
				if (iSyn != -1)
				{
					i = UiCtrl.ItemDataOfSelectedIndex(ProgList);
					SynthMgr.PlayNote1(SynthMgr.PortOfSynth(iSyn), -1,
						TrkUtil.TrackChan(m_iTrack),	i, 64, 250);
				}
			}
		}

		private void ProgList_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			DragDropEffects fe;

			fe = DragDropEffects.None;
			// Only a drop of exactly one file on the samples tab is accepted, as a copy;
			// everything else shows no effect.
			if (ts.SelectedIndex == TAB_Samples &&
				e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				if ((((string[])e.Data.GetData(DataFormats.FileDrop)).Length) == 1)
					fe = (DragDropEffects.Copy);
			}
			e.Effect = fe;
		}

		private void ProgList_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (ts.SelectedIndex == TAB_Samples &&
				e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				string[] normalizedFileNames;
				normalizedFileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
				// Only the first path is imported, which matches the single-file rule in DragOver.
				// A negative result means the import failed and the list is left as is.
				int iSam = SampleMgr.ImportWavPath(normalizedFileNames[0]);
				if (iSam >= 0)
				{
					RefillList();
					AsBase.UiCtrl.SetItemSelected(ProgList, ProgList.Items.Count - 1, true);
				}
			}
		}

		/// <summary>
		/// Forwards form-level drag events to the list handlers, so a drop anywhere on the dialog
		/// behaves like a drop on the list.
		/// </summary>
		protected override void OnDragOver( DragEventArgs e )
		{
			this.ProgList_DragOver(null, e);
			base.OnDragOver(e);
		}

		protected override void OnDragDrop( DragEventArgs e )
		{
			this.ProgList_DragDrop(null, e);
			base.OnDragDrop(e);
		}



		/// <summary>
		/// When disposing, the component container goes first, and the base dispose still runs if
		/// that throws.
		/// </summary>
		protected override void Dispose(bool b)
		{
		   if (b == true)
		   {
			  try
			  {
				 this.DisposeComponents();
			  }
			  finally
			  {
				 base.Dispose(true);
			  }
		   }
		   else
		   {
			  base.Dispose(false);
		   }
		}

		#endregion


	}
}
