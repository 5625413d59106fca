/*
 * Provides a chord-building control in two layouts. A simple layout picks a root note and a chord
 * kind with radio buttons. An advanced layout uses key, kind and degree pickers, a note range and
 * per-note combos. Each constraint handler stores its value in a field, saves it as a registry
 * setting, then calls ConstraintsChanged, which clears m_fFetchFromCache and reruns
 * CmdNextChord_Click. The shared m_fIgnoreEvents flag lets handlers skip their work while code
 * itself is changing control values. ScaleForMdiFontAutoscale lays out whichever layout the
 * Advanced box selects and swaps visibility between the two.
 */
#pragma warning disable 108
#pragma warning disable 114
#pragma warning disable 162
#pragma warning disable 219

namespace astudio {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using AsBase;
	using AsNative;

	public partial class ChordBuilder:Control {
		UiFrame1 FrameChord;
		UiFrame1 FrameEasy;
		UiFrame1 FrameEasyNotes;
		UiFrame1 FrameEasyKind;
		UiFrame1 FrameLimit;
		UiFrame1 FrameNotes;
		UiFrame1 FrameNoteRange;
		ComboBox ComboDegree;
		ComboBox ComboKind;
		CheckBox CheckOpenPosition;
		CheckBox CheckMoreThan4NotesOK;
		CheckBox CheckInsertLabel;
		CheckBox CheckAdvanced;
		Button CmdKey;
		Button CmdHelp;
		Button CmdNextChord;
		Button CmdPlay;
		Button CmdInsert;
		Label label1;
		Label label2;
		Label label3;
		Label labelNoteMax;
		Label labelNoteMin;
		ComboBox ComboNoteMax;
		ComboBox ComboNoteMin;
		ToolTip ToolTip1;
		IContainer components;

		/// <summary>
		/// The static constructor sets this to 4.
		/// </summary>
		public static int MAX_NOTES;
		static String SZ_CHBKd;
		static String SZ_CHBD;
		static String SZ_CHBMx;
		static String SZ_CHBMn;
		static String SZ_CHBcn;
		static String SZ_CHBck;
		/// <summary>
		/// Indexed by m_iCmdKind, the index of the checked kind radio button; its 20 entries cover
		/// kind buttons 0 through 19, and each value is compared against ChordUtil.CiOfKindDegree
		/// results in MapEasyNoteKindToKindKeyDegree.
		/// </summary>
		static byte[] m_mpCmdToCi;
		/// <summary>
		/// Read by Active and IsEditFormVisible; the static constructor starts it as null.
		/// </summary>
		static ChordBuilder m_pformActive;

		ComboBox[] m_rgComboNote;
		CheckBox[] m_rgCheckLock;
		RadioButton[] m_rgCmdNote;
		RadioButton[] m_rgCmdKind;

		ITrack m_trk;
		String m_strLabelCur;
		Chord m_chord;
		int m_iKey;
		int m_iChordKind;
		int m_iDegree;
		int m_iNoteMax;
		int m_iNoteMin;
		short m_iCmdNote;
		short m_iCmdKind;
		/// <summary>
		/// While true, most handlers return before storing values or regenerating, so programmatic
		/// updates to controls do not cascade.
		/// </summary>
		bool m_fIgnoreEvents;
		bool m_fFetchFromCache;

		/// <summary>
		/// If InitializeComponent or AfterConstructed throws, fSucceeded stays false and the
		/// finally disposes the base control before the exception propagates.
		/// </summary>
		public ChordBuilder() {
			bool fSucceeded = false;

			try {
				InitializeComponent();
				AfterConstructed();
				fSucceeded = true;
			} finally {
				if ( !fSucceeded ) base.Dispose(true);
			}
		}

		private void DisposeComponents() {
			if ( components != null ) 
				components.Dispose();
		}

		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			FrameChord = new UiFrame1();
			FrameLimit = new UiFrame1();
			FrameEasy = new UiFrame1();
			FrameEasyNotes = new UiFrame1();
			FrameEasyKind = new UiFrame1();
			FrameNotes = new UiFrame1();
			FrameNoteRange = new UiFrame1();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			ComboDegree = new System.Windows.Forms.ComboBox();
			label3 = new System.Windows.Forms.Label();
			ComboKind = new System.Windows.Forms.ComboBox();
			CheckInsertLabel = new System.Windows.Forms.CheckBox();
			CheckAdvanced = new System.Windows.Forms.CheckBox();
			CheckOpenPosition = new System.Windows.Forms.CheckBox();
			CheckMoreThan4NotesOK = new System.Windows.Forms.CheckBox();
			CmdKey = new System.Windows.Forms.Button();
			CmdHelp = new System.Windows.Forms.Button();
			CmdNextChord = new System.Windows.Forms.Button();
			CmdPlay = new System.Windows.Forms.Button();
			CmdInsert = new System.Windows.Forms.Button();
			ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			ComboNoteMax = new System.Windows.Forms.ComboBox();
			ComboNoteMin = new System.Windows.Forms.ComboBox();
			labelNoteMax = new System.Windows.Forms.Label();
			labelNoteMin = new System.Windows.Forms.Label();
			FrameChord.SuspendLayout();
			FrameLimit.SuspendLayout();
			FrameNotes.SuspendLayout();
			FrameNoteRange.SuspendLayout();
			this.SuspendLayout();
			// 
			// CmdHelp
			// 
			this.CmdHelp.TabIndex = 0;
			this.CmdHelp.Text = "Help...";
			this.CmdHelp.UseVisualStyleBackColor = true;
			this.CmdHelp.Click += new System.EventHandler(this.CmdHelp_Click);
			// 
			// CmdPlay
			// 
			this.CmdPlay.TabIndex = 1;
			this.CmdPlay.Text = "Play Chord";
			this.CmdPlay.UseVisualStyleBackColor = true;
			this.CmdPlay.Click += new System.EventHandler(this.CmdPlay_Click);
			this.ToolTip1.SetToolTip(this.CmdPlay, "Play current chord.");
			// 
			// CmdInsert
			// 
			this.CmdInsert.TabIndex = 2;
			this.CmdInsert.Text = "Insert Chord";
			this.CmdInsert.UseVisualStyleBackColor = true;
			this.CmdInsert.Click += new System.EventHandler(this.CmdInsert_Click);
			this.ToolTip1.SetToolTip(this.CmdInsert, "Insert this chord at the current insertion point.");
			// 
			// CmdNextChord
			// 
			this.CmdNextChord.TabIndex = 3;
			this.CmdNextChord.Text = "Next Chord";
			this.CmdNextChord.UseVisualStyleBackColor = true;
			this.CmdNextChord.Click += new System.EventHandler(this.CmdNextChord_Click);
			this.ToolTip1.SetToolTip(this.CmdNextChord, "Generate another chord that satisifies the conditions described by the controls " +
					"to the right.");
			// 
			// CheckInsertLabel
			// 
			this.CheckInsertLabel.TabIndex = 8;
			this.CheckInsertLabel.Text = "Insert Label";
			// 
			// CheckAdvanced
			// 
			this.CheckAdvanced.TabIndex = 9;
			this.CheckAdvanced.Text = "Advanced";
			this.CheckAdvanced.CheckedChanged += new System.EventHandler(this.CheckAdvanced_CheckedChanged);
			// 
			// FrameChord
			// 
			this.FrameChord.Controls.Add(this.CmdHelp);
			this.FrameChord.Controls.Add(this.CmdPlay);
			this.FrameChord.Controls.Add(this.CmdInsert);
			this.FrameChord.Controls.Add(this.CmdNextChord);
			this.FrameChord.Controls.Add(this.CheckInsertLabel);
			this.FrameChord.Controls.Add(this.CheckAdvanced);
			this.FrameChord.TabIndex = 0;
			this.FrameChord.TabStop = false;
			this.FrameChord.Text = "Chord Builder";
			// 
			// FrameEasyNotes
			// 
			this.FrameEasyNotes.Text = "Root Note of Chord";
			this.FrameEasyNotes.TabIndex = 0;
			this.FrameEasyNotes.TabStop = false;
			// 
			// FrameEasyKind
			// 
			this.FrameEasyKind.Text = "Chord Kind";
			this.FrameEasyKind.TabIndex = 1;
			this.FrameEasyKind.TabStop = false;
			// 
			// FrameEasy
			// 
			this.FrameEasy.Controls.Add(this.FrameEasyNotes);
			this.FrameEasy.Controls.Add(this.FrameEasyKind);
			this.FrameEasy.TabIndex = 1;
			this.FrameEasy.TabStop = false;
			// 
			// label1
			// 
			this.label1.TabIndex = 0;
			this.label1.Text = "Key:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.TabIndex = 3;
			this.label2.Text = "Kind:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.TabIndex = 5;
			this.label3.Text = "Degree:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// CmdKey
			// 
			this.CmdKey.TabIndex = 2;
			this.CmdKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.CmdKey.UseVisualStyleBackColor = true;
			this.CmdKey.Click += new System.EventHandler(this.CmdKey_Click);
			this.ToolTip1.SetToolTip(this.CmdKey, "Generated chord will be in this key. Press to change keys or to generate chords i" +
					"n any key.");
			// 
			// ComboKind
			// 
			this.ComboKind.TabIndex = 4;
			this.ComboKind.SelectedIndexChanged += new System.EventHandler(this.ComboKind_SelectedIndexChanged);
			this.ComboKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// ComboDegree
			// 
			this.ComboDegree.TabIndex = 6;
			this.ComboDegree.SelectedIndexChanged += new System.EventHandler(this.ComboDegree_SelectedIndexChanged);
			this.ComboDegree.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// CheckOpenPosition
			// 
			this.CheckOpenPosition.TabIndex = 7;
			this.CheckOpenPosition.Text = "Open Position";
			this.ToolTip1.SetToolTip(this.CheckOpenPosition, "Controls whether notes are spread out or close together in pitch.");
			this.CheckOpenPosition.CheckedChanged += new System.EventHandler(this.CheckOpenPosition_CheckedChanged);
			// 
			// CheckMoreThan4NotesOK
			// 
			this.CheckMoreThan4NotesOK.TabIndex = 8;
			this.CheckMoreThan4NotesOK.Text = "More than 4 notes";
			this.ToolTip1.SetToolTip(this.CheckMoreThan4NotesOK, "When not set, generated chords always have 4 or fewer notes. When set, chords can" +
					" have 5 or more notes.");
			this.CheckMoreThan4NotesOK.CheckedChanged += new System.EventHandler(this.CheckMoreThan4NotesOK_CheckedChanged);
			// 
			// FrameLimit
			// 
			this.FrameLimit.Controls.Add(this.label1);
			this.FrameLimit.Controls.Add(this.CmdKey);
			this.FrameLimit.Controls.Add(this.label3);
			this.FrameLimit.Controls.Add(this.ComboKind);
			this.FrameLimit.Controls.Add(this.label2);
			this.FrameLimit.Controls.Add(this.ComboDegree);
			this.FrameLimit.Controls.Add(this.CheckOpenPosition);
			this.FrameLimit.Controls.Add(this.CheckMoreThan4NotesOK);
			this.FrameLimit.TabIndex = 1;
			this.FrameLimit.TabStop = false;
			// 
			// FrameNoteRange
			// 
			this.FrameNoteRange.Controls.Add(this.labelNoteMax);
			this.FrameNoteRange.Controls.Add(this.labelNoteMin);
			this.FrameNoteRange.Controls.Add(this.ComboNoteMax);
			this.FrameNoteRange.Controls.Add(this.ComboNoteMin);
			this.FrameNoteRange.TabIndex = 2;
			this.FrameNoteRange.TabStop = false;
			// 
			// labelNoteMax
			// 
			this.labelNoteMax.AutoSize = true;
			this.labelNoteMax.TabIndex = 1;
			this.labelNoteMax.Text = "High:";
			this.labelNoteMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelNoteMin
			// 
			this.labelNoteMin.AutoSize = true;
			this.labelNoteMin.TabIndex = 3;
			this.labelNoteMin.Text = "Low:";
			this.labelNoteMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ComboNoteMax
			// 
			this.ComboNoteMax.TabIndex = 2;
			this.ComboNoteMax.SelectedIndexChanged += new System.EventHandler(this.ComboNoteMax_SelectedIndexChanged);
			this.ComboNoteMax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ToolTip1.SetToolTip(this.ComboNoteMax, "Notes in generated chord will never be higher than this note.");
			// 
			// ComboNoteMin
			// 
			this.ComboNoteMin.TabIndex = 4;
			this.ComboNoteMin.SelectedIndexChanged += new System.EventHandler(this.ComboNoteMin_SelectedIndexChanged);
			this.ComboNoteMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ToolTip1.SetToolTip(this.ComboNoteMin, "Notes in generated chord will never be lower than this note.");
			// 
			// FrameNotes
			// 
			this.FrameNotes.TabIndex = 3;
			this.FrameNotes.TabStop = false;
			this.FrameNotes.Text = "Notes in Chord";
			// 
			// ChordBuilder
			// 
			this.ClientSize = new System.Drawing.Size(684, 158);
			this.Controls.Add(this.FrameChord);
			this.Controls.Add(this.FrameEasy);
			this.Controls.Add(this.FrameLimit);
			this.Controls.Add(this.FrameNoteRange);
			this.Controls.Add(this.FrameNotes);
			this.Name = "ChordBuilder";
			FrameChord.ResumeLayout(false);
			FrameChord.PerformLayout();
			FrameLimit.ResumeLayout(false);
			FrameLimit.PerformLayout();
			FrameNotes.ResumeLayout(false);
			FrameNotes.PerformLayout();
			FrameNoteRange.ResumeLayout(false);
			FrameNoteRange.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsEditFormVisible() {
			bool fVisible;
			
			// With no active instance this reports false instead of dereferencing null.
			if ( m_pformActive != null ) fVisible = m_pformActive.Visible; else fVisible = false;
			return fVisible;
		}

		public static ChordBuilder Active() {
			return m_pformActive;
		}

		public void SetTrackOrLoop(int iTrackOrLoop) {
			// Track indices are 1-based: only 1 through Count inclusive select a track, and 0,
			// negatives or values past Count clear m_trk.
			if ( iTrackOrLoop > 0 && iTrackOrLoop <= ((ITracks)g.Tracks).Count() ) 
				m_trk = ((ITracks)g.Tracks)[iTrackOrLoop]; else m_trk = null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool HandleMidiNoteOn(int iNote) {
			int i = 0;
			ComboBox combo;

			do {
				combo = m_rgComboNote[i];
				if ( combo.ContainsFocus ) {
					UiCtrl.SetListIndexOfItemData(combo, iNote);
					return true;
				}
				i = i + 1;
			} while ( i < 4 );
			return false;
		}

		public void ScaleForMdiFontAutoscale() {
			FrameChord.Location =  MDI.ScalePoint(4, 0);
			FrameChord.Size =  MDI.ScaleSize(117, 112);
			CmdHelp.Location =  MDI.ScalePoint(5, 13);
			CmdHelp.Size =  MDI.ScaleSize(107, 20);
			CmdPlay.Location =  MDI.ScalePoint(5, 33);
			CmdPlay.Size =  MDI.ScaleSize(107, 20);
			CmdInsert.Location =  MDI.ScalePoint(5, 53);
			CmdInsert.Size =  MDI.ScaleSize(107, 20);
			CmdNextChord.Location =  MDI.ScalePoint(5, 73);
			CmdNextChord.Size =  MDI.ScaleSize(107, 20);
			CheckInsertLabel.Location =  MDI.ScalePoint(5, 76);
			CheckInsertLabel.Size =  MDI.ScaleSize(107, 17);
			CheckAdvanced.Location =  MDI.ScalePoint(5, 93);
			CheckAdvanced.Size =  MDI.ScaleSize(107, 17);

			int iNoteRange;
			bool fAdvanced = UiCtrl.TestCheckBox(CheckAdvanced);
			// Each layout ends where the note range frame starts: the advanced FrameLimit spans
			// 121 to 121+160=281, and the simple FrameEasy spans 121 to 121+365=486.
			if ( fAdvanced ) {
				FrameNoteRange.Text = "Note Range";
				FrameNoteRange.Size =  MDI.ScaleSize(146, 112);
				labelNoteMin.Location =  MDI.ScalePoint(7, 43);
				ComboNoteMin.Location =  MDI.ScalePoint(37, 40);
				FrameLimit.Location =  MDI.ScalePoint(121, 0);
				FrameLimit.Size =  MDI.ScaleSize(160, 112);
				label1.Location =  MDI.ScalePoint(5, 13);
				label1.Size =  MDI.ScaleSize(43, 13);
				label2.Location =  MDI.ScalePoint(5, 35);
				label2.Size =  MDI.ScaleSize(43, 13);
				label3.Location =  MDI.ScalePoint(5, 57);
				label3.Size =  MDI.ScaleSize(43, 13);
				CmdKey.Location =  MDI.ScalePoint(51, 9);
				CmdKey.Size =  MDI.ScaleSize(105, 21);
				ComboKind.Location =  MDI.ScalePoint(51, 30);
				ComboKind.Size =  MDI.ScaleSize(105, 21);
				ComboDegree.Location =  MDI.ScalePoint(51, 51);
				ComboDegree.Size =  MDI.ScaleSize(105, 21);
				CheckOpenPosition.Location =  MDI.ScalePoint(34, 76);
				CheckOpenPosition.Size =  MDI.ScaleSize(120, 17);
				CheckMoreThan4NotesOK.Location =  MDI.ScalePoint(34, 93);
				CheckMoreThan4NotesOK.Size =  MDI.ScaleSize(120, 17);
				iNoteRange = 281;
			} else {
				FrameNoteRange.Text = "All Notes Above";
				FrameNoteRange.Size =  MDI.ScaleSize(130, 112);
				labelNoteMin.Location =  MDI.ScalePoint(7, 21);
				ComboNoteMin.Location =  MDI.ScalePoint(5, 18);
				FrameEasyNotes.Location =  MDI.ScalePoint(0, 10);
				FrameEasyNotes.Size =  MDI.ScaleSize(170, 102);
				FrameEasyKind.Location =  MDI.ScalePoint(170, 10);
				FrameEasyKind.Size =  MDI.ScaleSize(205, 102);
				FrameEasy.Location =  MDI.ScalePoint(121, 0);
				FrameEasy.Size =  MDI.ScaleSize(365, 112);
				iNoteRange = 486;
				int iNoteCmd;
				RadioButton cmd;
				iNoteCmd = 0;
				do {
					cmd = m_rgCmdNote[iNoteCmd];
					// Note buttons fill columns of four: index 5 gives column 1, row 1, placed at
					// x 60, y 31; twelve buttons make three columns.
					cmd.Location =  MDI.ScalePoint((iNoteCmd / 4) * 55 + 5, (iNoteCmd % 4) * 16 + 15);
					cmd.Size =  MDI.ScaleSize(51, 16);
					iNoteCmd = iNoteCmd + 1;
				} while ( iNoteCmd < 12 );
				int iKindCmd;
				int iRow;
				int iCol;
				int x;
				iKindCmd = 0;
				do {
					cmd = m_rgCmdKind[iKindCmd];
					// Kind buttons fill columns of five. Columns 0 and 1 sit at x 5 and 40, and
					// columns 2 and 3 at x 95 and 150, with the first column only 31 wide. For
					// example, index 13 is column 2, row 3, placed at x 95, y 63.
					iCol = iKindCmd / 5;
					iRow = iKindCmd - iCol * 5;
					if ( iCol < 2 ) {
						x = iCol * 35 + 5;
					} else x = iCol * 55 - 15;
					int cx;
					
					if ( iCol != 0 ) {
						cx = 51;
					} else cx = 31;
					cmd.Location =  MDI.ScalePoint(x, iRow * 16 + 15);
					cmd.Size =  MDI.ScaleSize(cx, 16);
					iKindCmd = iKindCmd + 1;
				} while ( iKindCmd <= 19 );
			}
			FrameLimit.Visible = fAdvanced;
			FrameNotes.Visible = fAdvanced;
			FrameEasy.Visible = !fAdvanced;
			CheckInsertLabel.Visible = !fAdvanced;
			ComboNoteMax.Visible = fAdvanced;
			labelNoteMax.Visible = fAdvanced;
			labelNoteMin.Visible = fAdvanced;
			CmdNextChord.Visible = fAdvanced;
			FrameNoteRange.Location =  MDI.ScalePoint(iNoteRange, 0);
			labelNoteMax.Location =  MDI.ScalePoint(5, 21);
			ComboNoteMax.Location =  MDI.ScalePoint(37, 18);
			ComboNoteMax.Size =  MDI.ScaleSize(105, 21);
			ComboNoteMin.Size =  MDI.ScaleSize(105, 21);
			// FrameNotes starts 146 units right of the note range frame, which equals that frame's
			// advanced width.
			FrameNotes.Location =  MDI.ScalePoint(iNoteRange + 146, 0);
			FrameNotes.Size =  MDI.ScaleSize(170, 112);
			ClientSize =  MDI.ScaleSize(900, 158);
		}

		public void ScriptChordIns(int iNote, int iKind) {
			// Setting Checked on a radio button that was unchecked raises CmdNote_CheckedChanged
			// and CmdKind_CheckedChanged. Those update m_iCmdNote and m_iCmdKind before the insert
			// runs, unless m_fIgnoreEvents is set.
			m_rgCmdNote[iNote].Checked = true;
			m_rgCmdKind[iKind].Checked = true;
			CmdInsert_Click(null, null);
		}

		/// <summary>
		/// Collects up to six notes into rgNotes: a selection from each of the four combos,
		/// skipping negative item data, then chord notes 4 and 5 when they are nonnegative. For
		/// example, combos 60, -1, 64 and 67 with no extra chord notes give [60, 64, 67] and return
		/// 3.
		/// </summary>
		int FillArrayWithNotes(int[] rgNotes) {
			int iRes = 0;
			int iChordNote;
			int iCombo = 0;
			int iNote;
			do {
				iNote = UiCtrl.ItemDataOfSelectedIndex(m_rgComboNote[iCombo]);
				if ( iNote >= 0 ) {
					rgNotes[iRes] = iNote;
					iRes = iRes + 1;
				}
				iCombo = iCombo + 1;
			} while ( iCombo < 4 );
			iChordNote = 4;
			do {
				iNote = m_chord.NoteOfChord(iChordNote);
				if ( iNote >= 0 ) {
					rgNotes[iRes] = iNote;
					iRes = iRes + 1;
				}
				iChordNote = iChordNote + 1;
			} while ( iChordNote <= 5 );
			return iRes;
		}

		void ConstraintsChanged() {
			m_fFetchFromCache = false;
			CmdNextChord_Click(null, null);
		}

		unsafe void MapEasyNoteKindToKindKeyDegree(int* iChordKindResult, int* iKeyResult, int* iDegreeResult, int* iNoteMin, int* flags) {
			// The search order is kind 0–9, then degree 0–6, then key -7 to 7, and the first match
			// wins; a result of 18 is also accepted when 13 is wanted.
			int iCiWanted = m_mpCmdToCi[m_iCmdKind];
			for ( int iKind = 0; iKind <= 9; iKind++ ) {
				for ( int iDegree = 0; iDegree <= 6; iDegree++ ) {
					int iCi = ChordUtil.CiOfKindDegree(iKind, iDegree);
					if ( iCi == iCiWanted || iCi == 18 && iCiWanted == 13 ) {
						for ( int iKey = -7; iKey <= 7; iKey++ ) {
							int iNote = ChordUtil.NoteOfDegree(iDegree, iKey);
							iNote = ChordUtil.KeynoteOfKey(iKey) + iNote;
							// This is the pitch class of the degree note plus the keynote, which
							// must equal the checked root button's index.
							if ( iNote - iNote / 12 * 12 == m_iCmdNote ) {
								*iChordKindResult = iKind;
								*iKeyResult = iKey;
								*iDegreeResult = iDegree;
								*iNoteMin = m_iNoteMin / 12 * 12 + m_iCmdNote;
								*flags = 8;
								if ( iCiWanted == 13 ) *flags = 24;
								return;
							}
						}
					}
				}
			}
			*iChordKindResult = 0;
			*iKeyResult = 0;
			*iDegreeResult = 0;
		}

		void CmdPlay_Click(System.Object sender, System.EventArgs e) {
			int i;
			int cNotes;
			int[] rgNotes;
			// Both arrays are sized six, the most FillArrayWithNotes can return, and each note
			// sounds at velocity 0x40.
			int[] rgVels = new int[0x6];
			rgNotes = new int[0x6];
			cNotes = FillArrayWithNotes(rgNotes);
			i = 0;
			if ( 0 < cNotes ) 
				do {
					rgVels[i] = 0x40;
					i = i + 1;
				} while ( i < cNotes );
			SynthMgr.PlayNotes(rgNotes, rgVels, cNotes, 0, 250);
		}

		void CmdHelp_Click(System.Object sender, System.EventArgs e) {
			PageMgr.ShowHtmlHelpInNewWindow("chordbuild");
		}

		void ComboKind_SelectedIndexChanged(System.Object sender, System.EventArgs e) {
			int iKind;
			if ( m_fIgnoreEvents ) return;
			iKind = UiCtrl.ItemDataOfSelectedIndex(ComboKind);
			m_iChordKind = iKind;
			RegUtilAs.SetRegSettingLong(SZ_CHBKd, iKind);
			// Kinds 8 and 9 switch the More than 4 notes box on, with m_fIgnoreEvents held true
			// while it changes.
			switch(m_iChordKind) {
			case 8:
			case 9:
				m_fIgnoreEvents = true;
				UiCtrl.SetCheckBox(CheckMoreThan4NotesOK, true);
				m_fIgnoreEvents = false;
				break;
			}
			ConstraintsChanged();
		}

		void ComboDegree_SelectedIndexChanged(System.Object sender, System.EventArgs e) {
			if ( !m_fIgnoreEvents ) {
				int degree = UiCtrl.ItemDataOfSelectedIndex(ComboDegree);
				m_iDegree = degree;
				RegUtilAs.SetRegSettingLong(SZ_CHBD, degree);
				ConstraintsChanged();
			}
		}

		void ComboNoteMax_SelectedIndexChanged(System.Object sender, System.EventArgs e) {
			if ( !m_fIgnoreEvents ) {
				int iPitch = UiCtrl.ItemDataOfSelectedIndex(ComboNoteMax);
				m_iNoteMax = iPitch;
				RegUtilAs.SetRegSettingLong(SZ_CHBMx, iPitch);
				ConstraintsChanged();
			}
		}

		void ComboNoteMin_SelectedIndexChanged(System.Object sender, System.EventArgs e) {
			if ( !m_fIgnoreEvents ) {
				int iPitch = UiCtrl.ItemDataOfSelectedIndex(ComboNoteMin);
				m_iNoteMin = iPitch;
				RegUtilAs.SetRegSettingLong(SZ_CHBMn, iPitch);
				ConstraintsChanged();
			}
		}

		void ComboNote_SelectedIndexChanged(System.Object sender, System.EventArgs e) {
			int iNote;
			bool f;
			ComboBox combo = (ComboBox)sender;
			// The Tag holds the combo's position, which selects the matching lock check box; item
			// data -1 means the combo is empty.
			int i = (int)combo.Tag;
			iNote = UiCtrl.ItemDataOfSelectedIndex(combo);
			CheckBox check = m_rgCheckLock[i];
			if ( iNote == -1 ) {
				 f = false;
			} else f = true;
			check.Visible = f;
			if ( f ) {
				CmdPlay.Visible = true;
				CmdInsert.Visible = true;
			}
			if ( !m_fIgnoreEvents ) {
				m_fIgnoreEvents = true;
				// The saved range widens to cover the chosen note: with a min of 48 and a max of
				// 72, picking 76 raises the max to 76. The flag is held true so the range combos'
				// own handlers do not save or regenerate, and ConstraintsChanged runs only once
				// here.
				if ( f && m_iNoteMin > iNote ) {
					m_iNoteMin = iNote;
					UiCtrl.SetListIndexOfItemData(ComboNoteMin, iNote);
				}
				if ( m_iNoteMax < iNote ) {
					m_iNoteMax = iNote;
					UiCtrl.SetListIndexOfItemData(ComboNoteMax, iNote);
				}
				// The lock box is checked when a note is chosen and cleared when the combo is
				// emptied.
				UiCtrl.SetCheckBox(check, f && iNote != -1);
				ConstraintsChanged();
				m_fIgnoreEvents = false;
			}
		}

		void CheckLock_CheckedChanged(System.Object sender, System.EventArgs e) {
			if ( !m_fIgnoreEvents ) ConstraintsChanged();
		}

		void CheckOpenPosition_CheckedChanged(System.Object sender, System.EventArgs e) {
			ConstraintsChanged();
		}

		void CheckAdvanced_CheckedChanged(System.Object sender, System.EventArgs e) {
			if ( m_fIgnoreEvents ) return;
			// Regenerates and re-lays out first, then saves the box state to registry bit 225.
			ConstraintsChanged();
			ScaleForMdiFontAutoscale();
			if ( !m_fIgnoreEvents ) RegUtilAs.SetRegBitTo(225, UiCtrl.TestCheckBox(CheckAdvanced));
		}

		void CheckMoreThan4NotesOK_CheckedChanged(System.Object sender, System.EventArgs e) {
			ConstraintsChanged();
		}

		void CmdNote_CheckedChanged(System.Object sender, System.EventArgs e) {
			short sN;
			if ( m_fIgnoreEvents ) return;
			RadioButton cmd = (RadioButton)sender;
			// Both the newly checked button and the one being unchecked raise this event, and only
			// the checked one is acted on.
			if ( cmd.Checked ) {
				sN = (short)((int)cmd.Tag);
				m_iCmdNote = sN;
				RegUtilAs.SetRegSettingLong(SZ_CHBcn, sN);
				ConstraintsChanged();
			}
		}

		void CmdKind_CheckedChanged(System.Object sender, System.EventArgs e) {
			short sN;
			if ( m_fIgnoreEvents ) return;
			RadioButton cmd = (RadioButton)sender;
			if ( cmd.Checked ) {
				sN = (short)((int)cmd.Tag);
				m_iCmdKind = sN;
				RegUtilAs.SetRegSettingLong(SZ_CHBck, sN);
				ConstraintsChanged();
			}
		}

		/// <summary>
		/// When disposing managed state, the components container, which owns ToolTip1, is released
		/// before the base control.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b) {
			if ( b ) {
				try {
					this.DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		static ChordBuilder() {
			MAX_NOTES = 4;
			// These strings name the registry settings that the handlers write each constraint to.
			SZ_CHBKd = "CHBKd";
			SZ_CHBD = "CHBD";
			SZ_CHBMx = "CHBMx";
			SZ_CHBMn = "CHBMn";
			SZ_CHBcn = "CHBcn";
			SZ_CHBck = "CHBck";
			byte[] rgb;
			rgb = new byte[20];
			rgb[0] = 0x11;
			rgb[1] = 0x12;
			rgb[2] = 0x7;
			rgb[3] = 0x6;
			rgb[4] = 0x1;
			rgb[5] = 0x5;
			rgb[6] = 0x8;
			rgb[7] = 0xC;
			rgb[8] = 0xE;
			rgb[9] = 0x9;
			rgb[10] = 0x2;
			rgb[11] = 0x4;
			rgb[12] = 0x0;
			rgb[13] = 0x3;
			rgb[14] = 0xD;
			rgb[15] = 0x10;
			rgb[16] = 0x13;
			rgb[17] = 0xF;
			rgb[18] = 0xB;
			rgb[19] = 0xA;
			m_mpCmdToCi = rgb;
			m_pformActive = null;
		}

	}

}
