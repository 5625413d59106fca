/*
 * Shows a dialog that sets SP-MIDI voice priorities for a song. The user orders MIDI channels by
 * priority, the song is analyzed for how many simultaneous notes each needs, and the counts are
 * written back through SPMidi. The counts can also be edited by hand, and a GM or DLS sysex can be
 * added or removed. ShowDlg first checks that each track has one channel of its own, then fills
 * the shared priority and note-count arrays and shows the form modally. Reordering channels or
 * changing the dynamic-polyphony box clears m_fAnalyze, which disables Apply until the counts are
 * analyzed or edited again.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using astudio;
using AsBase;
using AsNative;
using asUiCtrls;

#endregion

namespace astudio
{
	public partial class DlgSpMid : System.Windows.Forms.Form
	{
		/// <summary>
		/// If InitializeComponent or AfterConstructed throws, fSucceeded stays false, so the
		/// finally block disposes the half-built form before the exception propagates.
		/// </summary>
		public DlgSpMid()
		{
			bool fSucceeded = false;
			try
			{
				InitializeComponent();
				AfterConstructed();
				fSucceeded = true;
			}
			finally
			{
				if (fSucceeded == false)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Set while code changes selections or check states itself, so the Click and
		/// SelectedIndexChanged handlers skip work meant for user input.
		/// </summary>
		private bool m_fIgnoreEvents = false;
		/// <summary>
		/// True once the counts have been analyzed or edited; EnableButtons copies it to
		/// CmdApply.Enabled.
		/// </summary>
		private bool m_fAnalyze = false;
		/// <summary>
		/// Index is the priority position, 0 at the top; the value is a zero-based channel, and
		/// entries below zero are skipped.
		/// </summary>
		private int[] m_rgChanPri;
		private int[] m_rgChanSimNotes;	// channel's maximum simultaneous notes
		/// <summary>
		/// Filled by ShowDlg; -1 means no track claimed that channel.
		/// </summary>
		private int[] m_mpChanToTrack;	// which tracks are on each channel
		/// <summary>
		/// Work buffer handed to SPMidi.SPMidiAnalyze each time Analyze is pressed.
		/// </summary>
		private int[] m_rgTicksDemand;

		public void ShowDlg()
		{
			bool fBizarreMultiChannel = false;
			// Make sure all tracks are assigned a unique channel number
			m_fAnalyze = false;
			int iChan;
			for (iChan = 0; iChan <= 15; iChan++ )
				m_mpChanToTrack[iChan] = -1;	// To track none

			int iSearchTrack;
			for (iSearchTrack = (SeqMgr.g_fHideTrack1 + 1); iSearchTrack <= g.Tracks.Count(); iSearchTrack++)
			{
				iChan = TrkUtil.TrackChan(iSearchTrack);
				// -2 marks a track without a single channel; the dialog closes before anything is
				// analyzed.
				if (iChan == -2)
				{
					ErrMgr.MsgWarning0("Before you can do this, track " +
						TrkUtil.TrackNameNoTrackPrefix(iSearchTrack) +
						" needs to be assigned a single MIDI channel number.");
					Close();
					return;
				}
				// Other negative values are tracks with no channel and are ignored.
				if (iChan >= 0)
				{
					if (m_mpChanToTrack[iChan] == -1)
						m_mpChanToTrack[iChan] = iSearchTrack;
					else
					{
						// For a duplicate channel, a free channel is suggested; if ChanFree finds
						// none, the duplicate is let through and the first track keeps the
						// mapping.
						iChan = SeqMgr.ChanFree();
						if (iChan >= 0)
						{
							ErrMgr.MsgWarning0("Before you can do this, track " +
								TrkUtil.TrackNameNoTrackPrefix(iSearchTrack) +
								" needs to be assigned a unique MIDI channel number.\r\nChannel " +
								System.Convert.ToString(iChan + 1) + " is available.");
							Close();
							return;
						}
					}
				}
			}

			#region Do the polyphony consistency analysis
			// Fills m_rgChanPri and m_rgChanSimNotes and may set fBizarreMultiChannel.
			SPMidi.InitSpMidi(m_rgChanPri, m_rgChanSimNotes, ref fBizarreMultiChannel);

			m_fIgnoreEvents = true;
			// Fill numbers into my track list control
			FillMyTrackList();

			ListSimNotes.Visible = false;
			if (fBizarreMultiChannel)
			{	// can't support this so analyze
				ShowListSimNotes();
				ListSimNotes.Visible = true;
				LabelManualEdit.Visible = true;
			}

			// Registry bit 85 holds the dynamic-polyphony choice.
			UiCtrl.SetCheckBox(CheckDynPolyphony, RegUtilAs.TestRegBit(85));
			// fFound is 1 when a GM or DLS sysex event is found, so the box is checked only when
			// the song already has one.
			byte fFound = (byte)((null != SPMidi.FindGmOrDlsSysex()) ? 1 : 0);
			// Convert.ToByte(true) is 1, so this tests fFound == 1.
			UiCtrl.SetCheckBox(CheckGmSysex, fFound == System.Convert.ToByte(true));
			m_fIgnoreEvents = false;
			#endregion

			EnableButtons();

			MDI.CenterWindowInMDI(this);
			this.ShowDialog();
			Close();
		}

		private void Cancel_Click(System.Object sender, System.EventArgs e)
		{
			Close();
		}

		private void CheckDynPolyphony_Click(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				// The bit is written at once, so it stays changed even if the dialog is cancelled.
				RegUtilAs.SetRegBitTo(85, UiCtrl.TestCheckBox(CheckDynPolyphony));

				// Needs analyzing
				ListSimNotes.Visible = false;
				LabelManualEdit.Visible = false;
				m_fAnalyze = false;
				EnableButtons();
			}
		}

		private void CheckGmSysex_Click(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				// A GM sysex change enables Apply only when a count table is already on screen.
				if (ListSimNotes.Visible)
				{
					m_fAnalyze = true;
					EnableButtons();
				}
			}
		}

		private void CmdAnalyze_Click(System.Object sender, System.EventArgs e)
		{
			bool fBizarreMultiChannel = false;

			SPMidi.SPMidiAnalyze(m_rgChanPri, m_rgChanSimNotes, m_rgTicksDemand, ref fBizarreMultiChannel);

			ShowListSimNotes();

			// After analysis, this flag means notes were started and never ended.
			if (fBizarreMultiChannel)
			{
			    ErrMgr.MsgWarning0("This song has Note-On events that are not ended by Note-Off events.\r\n" +
					"This can be repaired by selecting Repair Song from the File menu.");
			}

			ListSimNotes.Visible = true;
			LabelManualEdit.Visible = true;

			m_fAnalyze = true;
			EnableButtons();
		}

		/// <summary>
		/// Row 0 is the localized header (id 386), so row k+1 shows priority k;
		/// ListSimNotes_SelectedIndexChanged subtracts 1 to match.
		/// </summary>
		private void ShowListSimNotes()
		{
			int iPri;
			string sChanPri;

			ListSimNotes.Items.Clear();
			Localize1.CtrlAddItemIds(ListSimNotes, 386);
			for (iPri = 0; iPri <= 15; iPri++)
			{
				int iChanPri = m_rgChanPri[iPri];
				if (iChanPri >= 0)
				{
					sChanPri = "";
					if (iPri > 0)
						sChanPri = " (and all tracks above)";
					UiCtrl.CtrlAddItem(ListSimNotes,
						"  " + m_rgChanSimNotes[iPri] +
						" for track " +
						TrkUtil.TrackNameNoTrackPrefix(m_mpChanToTrack[m_rgChanPri[iPri]]) +
						" on channel " +
						System.Convert.ToString(iChanPri + 1) + sChanPri);
				}
			}

		}

		private void CmdMoveDown_Click(System.Object sender, System.EventArgs e)
		{
			SwapEntries(1);
		}

		private void CmdMoveUp_Click(System.Object sender, System.EventArgs e)
		{
			SwapEntries(-1);
		}


		#region Write the entries to the file
		private void CmdApply_Click(System.Object sender, System.EventArgs e)
		{
			int i;

			// Counts must not decrease down the table; -1 entries are skipped. Example: counts 2,
			// 5, 4 fail at i=2, row 3 is selected, and nothing is saved.
			for (i = 1; i <= 15; i++)
			{
				if (m_rgChanSimNotes[i] != -1)
				{
					if (m_rgChanSimNotes[i] < m_rgChanSimNotes[i - 1])
					{
						// Guarded so that selecting the bad row does not open the edit prompt.
						m_fIgnoreEvents = true;
						if (i >= (ListSimNotes.Items.Count - 1))
							ListSimNotes.SelectedIndex = ListSimNotes.Items.Count - 1;
						else
							ListSimNotes.SelectedIndex = (i + 1);
						m_fIgnoreEvents = false;

						ErrMgr.MsgWarning0(
							"Each entry in the table must be at least as large than the one above it.\r\n" +
							"Either press the Analyze button or\r\n click the table entry to manually change it.");

						return;
					}
				}
			}

			#region Save MIP changes to the song
			SPMidi.SPMidiSetMip(m_rgChanPri, m_rgChanSimNotes);

			MidiEvent pev;
			if (UiCtrl.TestCheckBox(CheckGmSysex))
				SPMidi.InsertGmOrDlsSysex(false);
			else
			{
				pev = SPMidi.FindGmOrDlsSysex();
				if (pev != null)
				{
					// Deletes every matching sysex, searching again after each delete until none
					// is found.
					do
					{
						TrkUtil.EventDelete(pev);
						pev = SPMidi.FindGmOrDlsSysex();
					} while (pev != null);
				}
			}
			#endregion
			// Registry bit 84 records the user's choice not to see this notice again.
			if (!RegUtilAs.TestRegBit(84))
			{
				DlgMsg dlgMsg = new DlgMsg(2);
				dlgMsg.AddLine("The next time this file is saved, it will be as a " +
					"SP-MIDI compatible file.");
				dlgMsg.ShowFormCentered();
				if (dlgMsg.DontShowAgainPressed())
					RegUtilAs.SetRegBit(84);
			}

			Close();
		}
		#endregion

		/// <summary>
		/// Adds one row per used priority, naming the first track on that channel whose kind is not
		/// 2; SwapEntries treats the row index as the priority index.
		/// </summary>
		private void FillMyTrackList()
		{
			int iPri;
			int iChanPri, iTrack;
			ListTracks.Items.Clear();
			for (iPri = 0; iPri <= 15; iPri++)
			{
				// for each priority
				// search to see which track is on that channel
				iChanPri = m_rgChanPri[iPri];
				if (iChanPri >= 0)
				{
					for (iTrack = SeqMgr.g_fHideTrack1 + 1; iTrack <= g.Tracks.Count(); iTrack++)
					{
						if (TrkUtil.TrackKind(iTrack) != 2)
						{
							if (TrkUtil.TrackChan(iTrack) == iChanPri)
							{
								UiCtrl.CtrlAddItem(ListTracks, System.Convert.ToString(iChanPri + 1) + ": " +
									TrkUtil.TrackName(iTrack));
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// i is +1 or -1. Example: with row 3 selected and i=-1, priorities 3 and 2 swap and row 2
		/// is reselected. EnableButtons hides the button that would step past either end.
		/// </summary>
		private void SwapEntries(int i)
		{
			int iTrack, iChan;
			iTrack = ListTracks.SelectedIndex;
			iChan = m_rgChanPri[iTrack];
			m_rgChanPri[iTrack] = m_rgChanPri[iTrack + i];
			m_rgChanPri[iTrack + i] = iChan;
			FillMyTrackList();
			m_fIgnoreEvents = true;
			ListTracks.SelectedIndex = iTrack + i;
			m_fIgnoreEvents = false;

			ListSimNotes.Visible = false;
			LabelManualEdit.Visible = false;
			m_fAnalyze = false;
			EnableButtons();
		}

		/// <summary>
		/// Selects the first row if none is chosen. With an empty list iSel is -1, so -1 &lt; -1 is
		/// false and both move buttons are hidden.
		/// </summary>
		private void EnableButtons()
		{
			m_fIgnoreEvents = true;
			if ((ListTracks.Items.Count > 0) && (ListTracks.SelectedIndex < 0))
				UiCtrl.SetCtrlListIndex(ListTracks, 0);

			int iSel = ListTracks.SelectedIndex;
			byte fMoveUp = (byte)((iSel > 0) ? 1 : 0);
			CmdMoveUp.Visible = (fMoveUp == System.Convert.ToByte(true));

			byte fMoveDown = (byte)((iSel < (ListTracks.Items.Count - 1)) ? 1 : 0);
			CmdMoveDown.Visible = (fMoveDown == System.Convert.ToByte(true));

			CmdApply.Enabled = m_fAnalyze;
			m_fIgnoreEvents = false;
		}

		private void ListSimNotes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int iSel;
			short iNew = 0;
			string strNew;
			string strSel;

			if (!m_fIgnoreEvents)
			{
				// Subtracting 1 skips the header row; the uint cast turns -1 or -2 into a large
				// value, so only 0 to 15 pass.
				iSel = (ListSimNotes.SelectedIndex - 1);
				if (((uint)iSel) <= 15)
				{
					strSel = Conv.ToStr(m_rgChanSimNotes[iSel]);
					strNew = DlgMsg.InputBox("Enter new value", strSel);

					// An empty reply or a cancelled prompt abandons the edit.
					if (String.IsNullOrEmpty(strNew))
						return;
					// Prompts again until the text parses as a 16-bit integer.
					while (!Conv.ToInt16(strNew, ref iNew))
					{
						strSel = Conv.ToStr(m_rgChanSimNotes[iSel]);
						strNew = DlgMsg.InputBox("Enter new value", strSel);

						if (String.IsNullOrEmpty(strNew))
							return;
					}

					if (iNew != m_rgChanSimNotes[iSel])
					{
						m_rgChanSimNotes[iSel] = iNew;
						ShowListSimNotes();
						m_fAnalyze = true;
						EnableButtons();
					}
				}
			}
		}

		private void ListTracks_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
				EnableButtons();
		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool boolDisposing)
		{
			if (boolDisposing)
			{
				try
				{
					if (!(components == null))
					{
						components.Dispose();
					}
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

		/// <summary>
		/// Sizes each array to 16, one slot per MIDI channel or priority position.
		/// </summary>
		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
			m_rgChanPri = new int[16];
			m_rgChanSimNotes = new int[16];
			m_mpChanToTrack = new int[16];
			m_rgTicksDemand = new int[16];
		}

		#endregion
	}
}
