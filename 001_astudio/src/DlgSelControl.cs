/*
 * Lets the user pick a track, a component on that track (the track's MIDI or audio effects
 * summary, a VSTi synth, or an insert effect) and one of its parameters to automate, and
 * optionally bind a MIDI controller to that parameter. ShowDlg copies the caller's selection into
 * the m_ fields, fills the track combo, then cascades FillComponentList into FillParamList, runs
 * the form modally and writes the fields back through its ref parameters. The combo handlers keep
 * the m_ fields and the dependent lists in step, and m_fIgnoreEvents stops them from reacting
 * while the code changes selections itself. Active() returns the instance only while ShowDlg is
 * running.
 */
using System;




using System.Drawing;




using System.Windows.Forms;

using AsBase;




using addUtil;


using IAddins;

using IAddins2;







namespace astudio
{
	public partial class DlgSelControl : Form
	{
		/// <summary>
		/// Set while code fills or reselects combos, so the SelectedIndexChanged handlers don't
		/// overwrite m_iTrack, m_iEffp or m_iParam or refill lists halfway through.
		/// </summary>
		private bool m_fIgnoreEvents;
		private int m_iTrack;
		private int m_iLoop;
		private int m_iEffp;
		private int m_iParam;
		private int m_iMidiAutomation;

		/// <summary>
		/// Set in ShowDlg before ShowDialog and cleared after it returns, so Active() gives null
		/// whenever no dialog is open.
		/// </summary>
		private static DlgSelControl m_pformActive = null;

		/// <summary>
		/// If InitializeComponent or localization throws, the finally block disposes the half-built
		/// form before the exception propagates.
		/// </summary>
		public DlgSelControl()
		{
			bool fSuccessful = false;

			try
			{
				InitializeComponent();
				AfterConstructed();
				fSuccessful = true;
			}
			finally
			{
				if (!fSuccessful)
					base.Dispose(true);
			}
		}

		public static DlgSelControl Active()
		{
			return m_pformActive;
		}

		/// <summary>
		/// The ref values come in as the starting selection and go out as the final one after the
		/// modal loop ends; iLoop is input only and just names the single track entry.
		/// </summary>
		public void ShowDlg(ref int iTrack, int iLoop, ref int iEffp, ref int iParam, ref int iMidiAutomation)
		{
			// Member State initialization
			m_iTrack = iTrack;
			m_iLoop = iLoop;
			m_iEffp = iEffp;
			m_iParam = iParam;
			m_iMidiAutomation = iMidiAutomation;
			m_pformActive = this;

			if (AddinMgr.g_handlerPmix != null)
			{
				Text = "Select MIDI, Audio, or Effect parameter you want to control";
			}

			// The trigger checkbox starts checked only when the caller passes an existing
			// controller binding and the handler is present.
			if (iMidiAutomation != (int)AUTOMATION.NONE && AddinMgr.g_handlerPmix != null)
			{
				UiCtrl.SetCheckBox(CheckMidiTrigger, true);
			}
			else
			{
				UiCtrl.SetCheckBox(CheckMidiTrigger, false);
			}

			CheckMidiTrigger.Visible = (AddinMgr.g_handlerPmix != null);

			// MIDI input goes to the automation handler only while the dialog is shown;
			// SetMidiHandlerDefault after ShowDialog restores it.
			SynthMgr.SetMidiHandler((int)SynthMgr.MIDI_HANDLER.UIMIDI_AUTOMATION);

			// Suppresses the handlers while the checkbox and track combo are set up; otherwise
			// CheckFullList_Click would write the registry and the track handler would refill
			// components before the state is ready.
			m_fIgnoreEvents = true;

			UiCtrl.SetCheckBox(CheckFullList, RegUtilAs.TestRegBit((int)REG.BI.SHOW_ALL_CC));
			if (Autom.IsViewMixerAutomationActive())
			{
				int iHideTrack = Core.EIHIDETRACK_Rearrange;

				if (AddinMgr.g_handlerPmix != null)
				{
					iHideTrack = Core.EIHIDETRACK_PMIX;
					if ((int)AddinMgr.g_handlerPmix.Tracks.Count() > (SeqMgr.g_fHideTrack1 + 1))
						iHideTrack = Core.EIHIDETRACK_PMIX_ALLAUTO;
				}

				TrkUtil.FillTrackCombo(ComboTrackList, iHideTrack);
				UiCtrl.SetListIndexOfItemData(ComboTrackList, iTrack);
			}
			else
			{
				String sLoopName;

				// Outside mixer automation view the combo offers only the caller's track and "<All
				// Tracks>". The label counts past the hidden tracks, so iTrack 5 with
				// g_fHideTrack1 2 shows "3", followed by ": name" when the name is not empty.
				ComboTrackList.Items.Clear();

				String sPrefix = System.Convert.ToString(iTrack - SeqMgr.g_fHideTrack1);
				if (m_iLoop >= 0)
					sLoopName = LoopMgr.LoopName(m_iLoop);
				else
					sLoopName = TrkUtil.TrackName(iTrack);

				if (!String.IsNullOrEmpty(sLoopName))
					sPrefix += ": " + sLoopName;

				UiCtrl.CtrlAddItem(ComboTrackList, sPrefix, iTrack);
				UiCtrl.CtrlAddItem(ComboTrackList, "<All Tracks>", GLOBALS.TRACKALL);
				UiCtrl.SetCtrlListIndex(ComboTrackList, 0); // Default selection
			}

			m_fIgnoreEvents = false;     

			FillComponentList();
			UpdateAutomationCtrls();
			UpdateCtrls();

			ShowDialog();

			SynthMgr.SetMidiHandlerDefault();

			m_pformActive = null;

			// Copies the possibly edited selection back to the caller; iLoop is not returned.
			iTrack = m_iTrack;
			iEffp = m_iEffp;
			iParam = m_iParam;
			iMidiAutomation = m_iMidiAutomation;

			// Show Tip only when doing MIDI automation
			if (iMidiAutomation >= 0 && AutomationUtil.ModeUI() < AUTOMATION.MODE.UNHIDDEN)
			{
				Size pointOffset = MDI.ScaleSize(400, 80);
				DlgShowTip.ShowTip(RsrcUtl.StringRsrc0((int)RsrcString.RKEY.DlgAutoTipLowLatency), "help2#Auto",
								   Core.g_Core.ComboAutomation, (int)PageSelect.WHICH.ANY, pointOffset, false);
			}
		}

		/// <summary>
		/// Ignored unless the trigger checkbox is checked. Only an evkind of exactly 0xE000 maps to
		/// the pitch bend entry. Any other evkind must have 0xB0 in its high byte (the low byte is
		/// masked off), and its iParm1 becomes the binding unless it is 122; for example, evkind
		/// 0xB003 with iParm1 7 stores 7.
		/// </summary>
		public void HandleMidiEvent(int evkind, int iParm1)
		{
			if (UiCtrl.TestCheckBox(CheckMidiTrigger))
			{
				int evNew = iParm1;

				if (evkind == 0xE000)
					evNew = (int) AUTOMATION.PITCH_BEND_WHEEL;
				else if (((evkind & 0xff00) != 0xB000) || (iParm1 == 122))
					return;

				m_iMidiAutomation = evNew;
				UpdateAutomationCtrls();
			}
		}

		void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}

		void CheckFullList_Click(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				// Persists the checkbox under the SHOW_ALL_CC registry bit before refilling, so
				// the choice is reused next time.
				RegUtilAs.SetRegBitTo((int)REG.BI.SHOW_ALL_CC, UiCtrl.TestCheckBox(CheckFullList));
				FillParamList();
			}
		}

		/// <summary>
		/// Each item's data is a component id that m_iEffp is matched against. Tracks at or below
		/// g_fHideTrack1 get no summary entry. Effects are enumerated by index until IEfftOfTrack
		/// returns a negative value, and each is stored under its persistent tag.
		/// </summary>
		private void FillComponentList()
		{
			int iComp, iComp1, efft;

			ComboComponent.Items.Clear();

			if (m_iTrack == GLOBALS.TRACKALL)
			{
				UiCtrl.CtrlAddItem(ComboComponent, "MIDI Effects", Core.EIEFFP_TRACK_SUMMARY);
			}
			else
			{
				if (m_iTrack > SeqMgr.g_fHideTrack1)
				{
					if (TrkUtil.TrackKind(m_iTrack) == (int) PMix.TRACKTYPE.AUDIO)
						UiCtrl.CtrlAddItem(ComboComponent, "Audio Effects", Core.EIEFFP_TRACK_SUMMARY);
					else
						UiCtrl.CtrlAddItem(ComboComponent, "MIDI Effects", Core.EIEFFP_TRACK_SUMMARY);
				}

				if (AddinMgr.g_handlerPmix != null)
				{
					int port = TrkUtil.TrackPort(m_iTrack);
					if (DXUtil.PortIsVstiSynth(port))
					{
						UiCtrl.CtrlAddItem(ComboComponent, SynthMgr.PortName(port), Core.EIEFFP_VSTI);
					}
			
					// Fill effects
					for (iComp = 0,
						efft = DXUtil.IEfftOfTrack(m_iTrack, iComp);
						 efft >= 0;
						 iComp++,
						 efft = DXUtil.IEfftOfTrack(m_iTrack, iComp))
					{
						CEffHolder pEff = DXUtil.EffOfIefft(efft);

						iComp1 = pEff.IEffpTagPersistent();
						UiCtrl.CtrlAddItem(ComboComponent, DXUtil.EffOfIeffp(iComp1).Name(), iComp1);
					}
				}
			}

			// if only one component, set to Track Summary
			if (m_iTrack != -1)
			{
				// A single entry forces m_iEffp to the summary id before the selection is applied.
				if (ComboComponent.Items.Count == 1)
					m_iEffp = Core.EIEFFP_TRACK_SUMMARY;
			}

			// With no components there is nothing to automate, so both combos are disabled and
			// m_iParam goes back to -1.
			if (ComboComponent.Items.Count == 0)
			{
				ComboComponent.Enabled = false;
				ComboParam.Items.Clear();
				ComboParam.Enabled = false;
				CheckFullList.Visible = false;
				m_iEffp = Core.EIEFFP_TRACK_SUMMARY;
				m_iParam = -1; // "not there"
			}
			else
			{
				ComboComponent.Enabled = true;
				UiCtrl.SetListIndexOfItemData(ComboComponent, m_iEffp);
				FillParamList();
			}
		}

		/// <summary>
		/// For the summary, CtrlUtl first lists the track's MIDI controllers. Parameters with empty
		/// names are skipped, so item data is the parameter index, not the list position; if
		/// parameters 0 to 3 exist and 1 is unnamed, the items carry 0, 2 and 3.
		/// </summary>
		private void FillParamList()
		{
			ComboParam.Items.Clear();

			if (m_iEffp == Core.EIEFFP_TRACK_SUMMARY)
			{
				CtrlUtl.FillTrackMidiCtrlList(m_iTrack, ComboParam, 0);
			}

			string sName = "";
			AsNative.IVstEffect iVST = null;
			CEffHolder pEff = null;
			int cParams = 0;

			if (m_iEffp == Core.EIEFFP_VSTI)
			{
				iVST = SynthMgr.VstOfPort(TrkUtil.TrackPort(m_iTrack));
				if (iVST != null)
				{
					cParams = DXUtil.VstFilterInfoInt(iVST, Api.FINF_Params);
				}
			}
			else
			{
				pEff = DXUtil.EffOfIeffp(m_iEffp);
				if (pEff != null)
				{
					cParams = pEff.NumParams();
				}
			}

			for (int iPar = 0; iPar < cParams; iPar++)
			{
				if (iVST != null)
				{
					sName = DXUtil.VstFilterInfoStr(iVST, Api.FINF_ParamName, iPar);
				}
				else
				{
					sName = pEff.ParameterName(iPar);
				}

				if (!String.IsNullOrEmpty(sName))
				{
					UiCtrl.CtrlAddItem(ComboParam, sName, iPar);
				}
			}

			// -1 means no parameter is chosen yet, so the active automation view supplies a
			// default for this track and component.
			if (m_iParam == -1)
			{
				m_iParam = Autom.Active().IParamDefault(m_iTrack, m_iEffp); 
			}

			// The full controller list only matters for All Tracks or for the summary of a
			// non-audio track.
			CheckFullList.Visible = (m_iTrack == GLOBALS.TRACKALL) || (m_iEffp == Core.EIEFFP_TRACK_SUMMARY && TrkUtil.TrackKind(m_iTrack) != (int)PMix.TRACKTYPE.AUDIO);

			// Check for at least one parameter
			if (ComboParam.Items.Count > 0)
			{
				UiCtrl.SetListIndexOfItemData(ComboParam, m_iParam);
				ComboParam.Enabled = true;
			}
		}

		void CheckMidiTrigger_Click(System.Object sender, System.EventArgs e)
		{
			UpdateAutomationCtrls();
		}
		
		void CmdClose_Click(System.Object sender, System.EventArgs e)
		{
			this.Close();
		}

		void ComboTrackList_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			// If controls in analysis in progress -- use the ignore event logic
			if (m_fIgnoreEvents != true)
			{
				m_iTrack = UiCtrl.ItemDataOfSelectedIndex(ComboTrackList);

				FillComponentList();
				UpdateCtrls();
			}

			// The refresh runs even when the selection change itself is being ignored.
			Autom.Active().Refresh();
		}

		void ComboComponent_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				// Ignoring events while ComboParam is repopulated keeps its handler from
				// overwriting m_iParam; UpdateCtrls runs after the flag is cleared.
				m_fIgnoreEvents = true;
				m_iEffp = UiCtrl.ItemDataOfSelectedIndex(ComboComponent);
				FillParamList();
				m_fIgnoreEvents = false;
				UpdateCtrls();
			}
		}

		void ComboParam_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				m_iParam = UiCtrl.ItemDataOfSelectedIndex(ComboParam);
				UpdateCtrls();
			}
		}

		void UpdateCtrls()
		{
			// True only for parameter index 7 of the track summary, the one case in which All
			// Tracks stays selected.
			bool fOnlyMidiControllers = (m_iEffp == Core.EIEFFP_TRACK_SUMMARY && m_iParam == 7);

			if (m_iTrack == GLOBALS.TRACKALL && false == fOnlyMidiControllers)
			{
				// The saved flag is restored rather than cleared, so a caller that had already set
				// it keeps ignoring events after the active track is reselected.
				bool fSaveIgnore = m_fIgnoreEvents;
				m_fIgnoreEvents = true;

				int iTrack = Core.TrackActive();
				m_iTrack = iTrack;
				UiCtrl.SetListIndexOfItemData(ComboTrackList, iTrack);

				m_fIgnoreEvents = fSaveIgnore;
			}

			// Reenable track combo only if valid
			bool fTrackComboEnable = false;
			if (Autom.IsViewMixerAutomationActive())
			{
				fTrackComboEnable = true;
			}
			else if (m_iTrack == GLOBALS.TRACKALL)
			{
				fTrackComboEnable = true;
			}
			else if ((m_iTrack > SeqMgr.g_fHideTrack1 &&  // Not Tempo=1 or TimeSignature=2 Tracks
			          TrkUtil.TrackKind(m_iTrack) != (int) PMix.TRACKTYPE.AUDIO && // No Audio Tracks
			          fOnlyMidiControllers))  // which don't have Track/MIDI_Effects among the modes
			{
				fTrackComboEnable = true;
			}

			ComboTrackList.Enabled = fTrackComboEnable;

			// Enable "add next parameter" button only for tracks (e.g. not for Tempo/TimeSig)
			bool fTrackSelected = (m_iTrack >= 1);
			CmdNextCtrlParm.Enabled = fTrackSelected;

			// Enable "midi automation" checkbox only for tracks (e.g. not for Tempo/TimeSig)
			CheckMidiTrigger.Visible = fTrackSelected;
		}

		private void UpdateAutomationCtrls()
		{
			// Check for both checkbox and MIDI Effects plugin valid
			bool fMidiAutomation = (UiCtrl.TestCheckBox(CheckMidiTrigger) && (AddinMgr.g_handlerPmix != null));

			LabelMidiTrigger.Visible = fMidiAutomation;
			LabelMidiControllerName.Visible = fMidiAutomation;

			// With the checkbox off or no handler, the binding resets to NONE, and that is the
			// value returned when the dialog closes.
			if (!fMidiAutomation)
			{
				m_iMidiAutomation = (int)AUTOMATION.NONE;
			}
			
			switch (m_iMidiAutomation)
			{
				case (int)AUTOMATION.U428FADER1:	// Fader 1
				case (int)AUTOMATION.U428FADER2:	// Fader 2
				case (int)AUTOMATION.U428FADER3:	// Fader 3
				case (int)AUTOMATION.U428FADER4:	// Fader 4
				case (int)AUTOMATION.U428FADER5:	// Fader 5
				case (int)AUTOMATION.U428FADER6:	// Fader 6
				case (int)AUTOMATION.U428FADER7:	// Fader 7
				case (int)AUTOMATION.U428FADER8:	// Fader 8
				case (int)AUTOMATION.U428FADER9:	// Fader 9
					// The number is U428FADER1 + 1 - value, giving 1 for U428FADER1 and 2 for a
					// value one below it.
					LabelMidiControllerName.Text = "US-428 Fader " + System.Convert.ToString((int)AUTOMATION.U428FADER1 + 1 - m_iMidiAutomation);
					break;

				case (int)AUTOMATION.NONE:
					LabelMidiControllerName.Text = PageMgr.g_szNone;
					break;

				case (int)AUTOMATION.PITCH_BEND_WHEEL:
					LabelMidiControllerName.Text = "Pitch Bend wheel";
					break;

				default:
					LabelMidiControllerName.Text = CtrlUtl.SynthControllerNameFull(-1, m_iMidiAutomation, true); // true -> internal control OK
					break;
			}
		}

		/// <summary>
		/// All four reset buttons share this handler, and -1 at a level means every item at that
		/// level. When All Tracks is selected the whole song is reset whichever button was pressed.
		/// CmdResetControl passes the current track, component and parameter unchanged.
		/// </summary>
		void CmdResetAuto_Click(System.Object sender, System.EventArgs e)
		{
			int iTrack = m_iTrack;
			int iEffp = m_iEffp;
			int iParam = m_iParam;

			if (sender == CmdResetSong)
			{
				iTrack = -1;
				iEffp = -1;
				iParam = -1;
			}

			if (m_iTrack == GLOBALS.TRACKALL)
			{
				// Optimization to prevent N dialogs asking for per-track reset
				iTrack = -1;
				iEffp = -1;
				iParam = -1;
			}
			else if (sender == CmdResetTrack)
			{
				iEffp = -1;
				iParam = -1;
			}
			else if (sender == CmdResetComponent)
			{
				iParam = -1;
			}

			CtrlUtl.ResetAutoStreamForTrack(iTrack, iEffp, iParam);

			// Repaints the mixer so the reset streams show at once.
			Core.InvalidateMixrPict();
		}

		void CmdNextCtrlParm_Click(System.Object sender, System.EventArgs e)
		{
			// Trade the current automation info for the next
			bool fFound = CtrlUtl.NextCtrlParm(m_iTrack, ref m_iEffp, ref m_iParam);

			if (fFound)
			{
				UiCtrl.SetListIndexOfItemData(ComboComponent, m_iEffp);
				UiCtrl.SetListIndexOfItemData(ComboParam, m_iParam);

				// Make sure the data in the EffName EffParam combo boxes matches the dialog
				Autom.Active().CopyDataFromTrack();
			}
			else
			{
				m_iEffp = Core.EIEFFP_TRACK_SUMMARY;
				m_iParam = -1;

				// Check for database MIDI controller without any visible controls array
				if (ComboParam.Items.Count > 0)
				{
					UiCtrl.SetListIndexOfItemData(ComboParam, m_iParam);
				}
			}

			UpdateCtrls();
		}
	}
}
