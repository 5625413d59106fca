/*
 * Implements the options form's behavior. When the form is shown, ShowHide loads every checkbox,
 * combo and text field from stored setting bits and values. Each control's handler then writes the
 * user's change back, and often calls an audio, MIDI or display manager so the change takes
 * effect. The shared m_fIgnoreEvents flag is raised while the code sets controls itself, so
 * handlers skip writes during loading and during cross-updates between paired controls. Text
 * fields commit on Leave, and the focused one also commits when the form loses visibility. While
 * the MIDI tab is selected, incoming MIDI events are bound to the chosen action, and ten color
 * swatches open a color dialog through index tags set up after construction.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using asUiCtrls;
using AsBase;
using IAddins;
using System.IO;

namespace astudio {
	//*****************************************************
	//     Options - View / Options dialog box
	public partial class Options : IAddins.IAsEditForm {
		/// <summary>
		/// Name of the stored setting that holds the last selected tab index; ShowHide reads it and
		/// ts_SelectedIndexChanged writes it.
		/// </summary>
		private static string SZ_OptT = "OptT";
		/// <summary>
		/// Tab indexes match the order in which the TabPages are added to ts in
		/// InitializeComponent; HandleMidiEvent acts only while TAB_MIDI is selected.
		/// </summary>
		private static int TAB_General = 0;
		private static int TAB_Audio = 1;
		private static int TAB_MIDI = 2;
		private static int TAB_Staff = 3;

		private const int LOGCODE_Options = 70;
		/// <summary>
		/// Durations in milliseconds for the multi-file recording fields: 30 min = 1,800,000, 60
		/// min = 3,600,000, 2 hours = 7,200,000 and 168 hours = 604,800,000, which still fits in an
		/// int.
		/// </summary>
		private const int G_DMS_30MIN = 30*60*1000;
		private const int G_DMS_60MIN = 60*60*1000;
		private const int G_DMS_2HOUR = 2*60*60*1000;
		private const int G_DMS_168HOUR = 168*60*60*1000;
		/// <summary>
		/// Accepted range for the samples-per-buffer field, enforced in
		/// TextSamplesPerBuf_LostFocus.
		/// </summary>
		private const int G_CSA_SAMPLES_PER_BUF_MIN = 128;
		private const int G_CSA_SAMPLES_PER_BUF_MAX = 4096;
		/// <summary>
		/// Range and default for ticks per quarter note; 960 = 3 × 5 × 64, so triplets, quintuplets
		/// and 64th notes divide it evenly.
		/// </summary>
		private const int TICKS_PER_QNOTE_MIN = 24;
		private const int TICKS_PER_QNOTE_MAX = 15360;
		private const int TICKS_PER_QNOTE_DEFAULT = 960;

		/// <summary>
		/// Lets the user assign a shortcut by pressing the key itself while the action list has
		/// focus, instead of picking it from ComboKey.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// A lone Ctrl press is ignored, so the key pressed together with Ctrl is the one that
			// gets mapped.
			if(this.ActiveControl==ComboActionKybd
					&& e.KeyCode!=Keys.ControlKey) {
				// SkMgr.KeyOfKeycode turns the key event into a key index; a negative result, or
				// one at or beyond ComboKey's item count, leaves the mapping untouched.
				int sk=SkMgr.KeyOfKeycode(e, false);
				if(sk>=0 && sk<ComboKey.Items.Count) {
					int skAction = UiCtrl.ItemDataOfSelectedIndex(
						ComboActionKybd);
					// ComboKey is then set from SkMgr.Get rather than from sk, so the list shows
					// what SkMgr actually stored.
					SkMgr.Set(skAction, sk);
					// adjust by 1 to skip <none> setting
					UiCtrl.SetCtrlListIndex(ComboKey,
						SkMgr.Get(skAction)+1);
				}
			}
			base.OnKeyDown(e);
		}
		//*******************************************
		//   Options.ShowHide
		//
		public override Boolean ShowHide(int flags)
		{
			int i;

			// Loading phase: the control updates below fire handlers that must not write settings
			// back, so events are ignored until every control is filled.
			if((flags & (int)SI.SHF_BECOMING_VISIBLE)!=0) {
				m_fIgnoreEvents = true;
				// The list of rejected MIDI events starts empty each time the form is shown.
				m_cEvIgnore = 0;
				LogUtil1.LogEntryCoded(LOGCODE_Options, 1);
				// Restores the last tab, defaulting to General; setting it fires
				// ts_SelectedIndexChanged, which stores the same value again.
				ts.SelectedIndex = RegUtilAs.GetRegSettingLong(SZ_OptT,
					TAB_General);
				// The sliders are initialized while events are ignored, so their ValueChanged
				// handlers do not pass the value to Wvm as a user change.
				Wvm.SliderAudioSlidersInit(
					SliderAudioBuffersIn, SliderAudioBuffersOut);
				// MySetCheckNot is used wherever the stored bit means the opposite of the box; for
				// example, a set bitnoHelp shows CheckHelp unchecked.
				MySetCheckNot(CheckReloadSongOnStartup, RU.bitReload);
				MySetCheckbox(CheckForNewVersionAtStartup,
					RU.bitCheckForNewVersionAtStartup);
				MySetCheckNot(CheckHelp, RU.bitnoHelp);
				MySetCheckbox(CheckCreateLogFile, RU.bitAsLog);
				MySetCheckNot(CheckLimitRecordTime,
					RU.bitNoTimeLimitWarning);
				MySetCheckbox(CheckRecNoRests, (int)RU.bitRecNoRests);
				MySetCheckbox(CheckRecAndPlaySysex, RU.bitRecAndPlaySysex);
				MySetCheckbox(CheckRecProgChg, RU.bitRecProgChg);
				// The swipe setting comes from SynthMgr.UIEnableSwipe, not from a stored bit.
				UiCtrl.SetCheckBox(CheckPlaySwipe, SynthMgr.UIEnableSwipe);
				MySetCheckNot(CheckTrkNotes, RU.bitClipWndTNotes);
				MySetCheckNot(CheckEnableDuplex, RU.bitDisableDuplex);
				MySetCheckNot(CheckEnableBeams, RU.bitDisableBeam);
				MySetCheckNot(CheckAntiAlias, RU.bitNoGraphAliasing);
				MySetCheckNot(CheckClickToInsertNote, RU.bitLitClicksToClefChg);
				MySetCheckbox(CheckAutoTie, RU.bitAutoTie);
				MySetCheckNot(CheckSoundFont, RU.bitSFDisabled);
				MySetCheckbox(CheckEnableRewire, RU.bitUseRewire);
				MySetCheckNot(CheckVuPlayMaster,
					RU.bitVuMeterPlayMasterDisable);
				MySetCheckbox(CheckVol127, RU.bitVol127);
				MySetCheckbox(CheckDoReMi, RU.bitStaffUseDoReMi);
				// The button that makes the program the .MID file player is shown only while it is
				// not already the default.
				byte boolTmp= (byte)(RegUtilAs1.IsAnvilDefaultMediaPlayer()
					? 0 : 1);
				CmdMidFilePlayer.Visible=(boolTmp!=0);
				MySetCheckNot(CheckShowDottedRests, RU.bitDisshowRests);
				MySetCheckNot(CheckEnableBeeps, RU.bitNoSound);
				MySetCheckNot(CheckCloseMidiOutWhenNotInUse,
					RU.bitDoNotUseMidiOutAllowMidiFiles);
				MySetCheckbox(CheckFloatingPointMixing,
					RU.bitFloatingPointMixing);
				MySetCheckbox(CheckDelayRecording,
					RU.bitDelayRecording);
				// Reverse of ComboDefaultAudio_SelectedIndexChanged: bitDefaultAudioStereoOut
				// gives index 2, otherwise bitMonoAudio gives 0, otherwise 1.
				if(RegUtilAs.TestRegBit((int)RU.bitDefaultAudioStereoOut)) {
					i = 2;
				} else {
					i = (RegUtilAs.TestRegBit((int)RU.bitMonoAudio) ? 0 : 1);
				}
				ComboDefaultAudio.SelectedIndex = i;
				// Reverse of ComboRecMidi_SelectedIndexChanged: bitRecNoOverlapRests gives 0, a
				// clear bitRecTracksFromChnnls gives 1, and anything else gives 2.
				if(RegUtilAs.TestRegBit((int)RU.bitRecNoOverlapRests)) {
					i = 0;
				} else if(!RegUtilAs.TestRegBit((int)RU.bitRecTracksFromChnnls)) {
					i = 1;
				} else {
					i = 2;
				}
				ComboRecMidi.SelectedIndex = i;
				MySetCheckNot(CheckSaveWhereLastLoadedSaved,
					RU.bitSongFolderIsLastFolder);
				MySetCheckNot(CheckNoTemplate, RU.bitNoTemplate);
				MySetCheckNot(CheckVuRecPerTrack, RU.bitNoRecordVuTracks);
				MySetCheckNot(CheckVuPlayPerTrack, RU.bitDoPlaybackVuTracks);
				MySetCheckbox(CheckVuMonitorAudioEffects,
					RU.bitMonitorAudioEffects);
				MySetCheckbox(CheckVuMonitorAudioSrc,
					RU.bitMonitorAudioSrc);
				MySetCheckbox(CheckStopSendsAllNotesOff,
					RU.bitStopSendsAllNotesOff);
				// The uninstall button appears only when AddinMgr counts at least one add-in.
				boolTmp = (byte) (AddinMgr.CountAddins() > 0 ? 1 : 0);
				CmdUninstallAcc.Visible=(boolTmp!=0);
				// The mixer source label and combo are hidden when MxlineUtil reports itself
				// disabled; the combo is filled and its current source selected only in the
				// enabled case.
				boolTmp = (byte) (MxlineUtil.IsDisabled() ? 0 : 1);
				ComboMlMixer.Visible=(boolTmp!=0);
				LabelMlMixer.Visible=(boolTmp!=0);
				if(!MxlineUtil.IsDisabled()) {
					MxlineUtil.FillAudioSrcCombo(ComboMlMixer,
						MxlineUtil.RecordingControl(), true);
					MxlineUtil.SetIndexOfAudioSrcCombo(ComboMlMixer,
						MxlineUtil.GetNameOfMixerInputSource());
				}
				UpdateMlMixerAndMlSynth();
				UpdateTextDefaultFolder();
				// The audio diagnostic button is disabled while logging is already active.
				CmdCreateAudioDiagnosticFile.Enabled =
					Profile.IsLoggingActive() ? false : true;
				TextPathTemplate.Text =
					ShellUtil.FriendlyFolderName(
						RegUtilAs.GetRegSetting(SeqMgr.SZ_TemplatePath));
				// The template path and browse button are shown only when CheckNoTemplate is
				// unchecked, the same rule CheckNoTemplate_CheckedChanged applies.
				boolTmp = (byte) (UiCtrl.TestCheckBox(CheckNoTemplate) ?
					0:1);
				CmdBrowseTemplate.Visible=(boolTmp!=0);
				TextPathTemplate.Visible=(boolTmp!=0);
				// Multi-file recording options need AddinMgr.g_handlerMAudio1; without it, both
				// the combo and its frame stay hidden.
				boolTmp = (byte)(AddinMgr.g_handlerMAudio1 != null ? 1:0);
				ComboMultiFileRec.Visible = (boolTmp != 0);
				if(AddinMgr.g_handlerMAudio1==null) {
					FrameMultiFileRec.Visible=false;
				}
				// If this changes the index, ComboMultiFileRec_SelectedIndexChanged runs; its
				// write is skipped while loading, but it still sets the frame's visibility from
				// bitMultiFileRec.
				ComboMultiFileRec.SelectedIndex = Wvm.GetMultiFileRecState();
				// Stored millisecond durations are shown as hours:minutes text, defaulting to 30
				// minutes per file and 2 hours in total.
				TextMultiFileRecPerFile.Text = SeqMgr.FormatTimeOfMsec2(
					RegUtilAs.GetRegSettingLong(Wvm.SZ_MfrPerF, G_DMS_30MIN),
						false, 5);
				TextMultiFileRecTotal.Text = SeqMgr.FormatTimeOfMsec2(
					RegUtilAs.GetRegSettingLong(Wvm.SZ_MfrTot, G_DMS_2HOUR),
						false, 5);
				// The undo count defaults to 40 when nothing is stored; TextUndoCount_LostFocus
				// accepts 0 to 50.
				TextUndoCount.Text =
					System.Convert.ToString(RegUtilAs.GetRegSettingLong(
						Undo.SZ_Undo,
						40));
				TextTicksPerQNoteNew.Text =
					System.Convert.ToString(
						RegUtilAs.GetRegSettingLong(
							SeqMgr.SZ_TicksQNote,
							TICKS_PER_QNOTE_DEFAULT));
				// The loaded song's value is shown read-only next to the value used for new songs.
				TextTicksPerQNoteCur.Text =
					System.Convert.ToString(SeqMgr.TicksPerQNote());
				// The default velocity for new notes falls back to 64, the same value
				// TextVolNoteDefault_LostFocus restores on bad input.
				TextVolNoteDefault.Text =
					System.Convert.ToString(
						RegUtilAs.GetRegSettingLong(
							TrkCompose.SZ_VolNoteDef,	
							64));
				// Makes the options page the MIDI handler so HandleMidiEvent receives incoming
				// events; SetMidiHandlerDefault undoes this when the form loses visibility.
				SynthMgr.SetMidiHandler((int)PageKind.PG_OPT);
				LogUtil1.LogEntryCoded(LOGCODE_Options, 4, SynthMgr.MidiInStarted());
				SynthMgr.MidiMacroFillCombo(ComboActionMidi);
				SkMgr.FillComboActionKybd(ComboActionKybd);
				SkMgr.FillKeyCombo(ComboKey);
				UiCtrl.SetCtrlListIndex(ComboActionKybd, 0);
				UiCtrl.SetCtrlListIndex(ComboKey, 1+SkMgr.Get(3));

				// Shows the audio subsystem's current buffer size rather than a stored value.
				TextSamplesPerBuf.Text = System.Convert.ToString(
					AudSubsys.SamplesPerBuf());
				// Swatches 5 and 6, the automation graph colors, and their labels are shown only
				// when AddinMgr.g_handlerPmix exists.
				bool fPmixHandler=(AddinMgr.g_handlerPmix != null);
				m_rgClrPict[5].Visible=fPmixHandler;
				m_rgClrPict[6].Visible=fPmixHandler;
				m_rgClrLbl[5].Visible=fPmixHandler;
				m_rgClrLbl[6].Visible=fPmixHandler;
				Color c;
				// Indices 0 to 9 match both RegUtilAs1.GetRegColor and the order set by
				// configureColorSwatches, which must already have run.
				for(i=0; i<=9; i++) {
					c = RegUtilAs1.GetRegColor(i);
					m_rgClrPict[i].BackColor = c;
				}
				// Events are re-enabled before action 0 is selected, so if the selection changes,
				// ComboActionMidi_SelectedIndexChanged runs and fills MidiEventLabel2 and
				// CheckOnTriggers.
				m_fIgnoreEvents = false;
				UiCtrl.SetCtrlListIndex(ComboActionMidi, 0);
				LogUtil1.LogEntryCoded(LOGCODE_Options, 2);
				PageMgr.ShowFormFlickerFree(this);
				LogUtil1.LogEntryCoded(LOGCODE_Options, 3);
			}
			// Text fields commit their value on Leave, so the handler of whichever field has focus
			// is called directly as the form goes away.
			if((flags & (int)SI.SHF_LOSING_VISIBILITY)!=0) {
				Control ctrlT = ActiveControl;
				if(ctrlT==TextVolNoteDefault) {
					TextVolNoteDefault_LostFocus(null, null);
				}
				if(ctrlT==TextTicksPerQNoteNew) {
					TextTicksPerQNoteNew_LostFocus(null, null);
				}
				if(ctrlT==TextUndoCount) {
					TextUndoCount_LostFocus(null, null);
				}
				if(ctrlT==TextMultiFileRecPerFile) {
					TextMultiFileRecPerFile_LostFocus(null, null);
				}
				if(ctrlT==TextMultiFileRecTotal) {
					TextMultiFileRecTotal_LostFocus(null, null);
				}
				SynthMgr.SetMidiHandlerDefault();
			}
			// Close tells PageMgr the page is unloaded before the form is hidden and closed.
			if((flags & (int)SI.SHF_CLOSE)!=0) {
				PageMgr.FormIsUnloaded(1);
				Hide();
				Close();
			}
			return true;
		}

		public override void Resized()
		{
			// Keeps the tab control as wide as the form's client area after a resize.
			ts.Width = UiCtrl.ClientWidth(this);
		}

		//*************************************************
		//     Options.HandleMidiEvent
		//
		// <param name=evkind></param>
		// <param name=iParm1></param>
		public void HandleMidiEvent(int evkind, int iParm1)
		{
			LogUtil1.LogEntryCoded(LOGCODE_Options, 5, evkind, iParm1);
			// Events are bound only while the MIDI tab is selected; two specific event codes are
			// always skipped.
			if(ts.SelectedIndex==TAB_MIDI
					&& evkind!=45178
					&& evkind!=45120) {
				int mev=evkind;
				// For this event code, the parameter is folded into the upper 16 bits, so each
				// parameter value becomes its own key; for example, iParm1 = 60 gives 60 × 65536 +
				// 36864 = 3,969,024. Other codes are keyed by evkind alone.
				if(evkind==36864) {
					mev=(iParm1<<16) | 36864;
				}
				// don't record the same event more than once
				for(int i=0; i<m_cEvIgnore; i++) {
					if(mev==m_rgEvIgnore[i])
						return;
				}
				// An event that MidiMacroSetEvent rejects is remembered, so later repeats of it
				// return early at the loop above until the form is shown again.
				if(!SynthMgr.MidiMacroSetEvent(ComboActionMidi.SelectedIndex,
						evkind, iParm1)) {
					Array.Resize(ref m_rgEvIgnore, m_cEvIgnore+1);
					m_rgEvIgnore[m_cEvIgnore]=mev;
					m_cEvIgnore++;
				}
				// Refreshes the event caption and the on/off box for the current action from what
				// is now stored.
				ComboActionMidi_SelectedIndexChanged(null, null);
				// The unsigned cast turns this into a range test: evkind 45120 to 45125 gives 0 to
				// 5, while 45119 wraps to 4,294,967,295 and fails.
				bool fOnOffCapable=((uint)(evkind-45120) <= 5);
				CheckOnTriggers.Visible=fOnOffCapable;
				UiCtrl.SetCheckBox(CheckOnTriggers, true);
			}
		}

		//**************************************************
		//
		//     Options.AfterConstructed
		//
		private void AfterConstructed()
		{
			// The custom frames get a white top-left edge and a black bottom-right edge.
			FrameShortcutKeys.BorderColorBottomRight = Color.Black;
			FrameShortcutKeys.BorderColorTopLeft = Color.White;
			FrameTemplate.BorderColorBottomRight = Color.Black;
			FrameTemplate.BorderColorTopLeft = Color.White;
			FrameSaveFolder.BorderColorBottomRight = Color.Black;
			FrameSaveFolder.BorderColorTopLeft = Color.White;
			FrameAudioBufs.BorderColorBottomRight = Color.Black;
			FrameAudioBufs.BorderColorTopLeft = Color.White;
			FrameMultiFileRec.BorderColorBottomRight = Color.Black;
			FrameMultiFileRec.BorderColorTopLeft = Color.White;
			FrameVU.BorderColorBottomRight = Color.Black;
			FrameVU.BorderColorTopLeft = Color.White;
			// The form and all four tab pages take the main window's background color from g.Core.
			Color clrBg=g.Core.BackColor;
			SetMyBackColor(clrBg);
			// This tooltip is set in code rather than in InitializeComponent because its text is
			// built from a constant.
			ToolTip1.SetToolTip(CheckCreateLogFile,
				"This causes Anvil Studio to produce a diagnostic log file that "
				+"you can send to "+AsK.G_STR_EMAIL
				+" to track down problems.  It also slows Anvil Studio down");
			LocalizeGen.LocalizeForm(this);
			// The swatch arrays are built last; ShowHide indexes them, so they must exist before
			// the form is first shown.
			configureColorSwatches();
		}

		//***************************************************
		//   Option.SetMyBackColor
		//
		// <param name=clrBg></param>
		private void SetMyBackColor(Color clrBg)
		{
			this.BackColor = clrBg;
			ts.BackColor = clrBg;
			tsGeneral.BackColor = clrBg;
			tsAudio.BackColor = clrBg;
			tsMidi.BackColor = clrBg;
			tsStaff.BackColor = clrBg;
		}

		//***************************************************
		//    Options.MySetCheckbox
		//
		// <param name=ctrl></param>
		// <param name=iRegbit></param>
		private void MySetCheckbox(CheckBox ctrl, int iRegbit)
		{
			// The box is checked exactly when the stored bit is set.
			UiCtrl.SetCheckBox(ctrl, RegUtilAs.TestRegBit(iRegbit));
		}
		//************************************************
		//    Options.MySetCheckNot
		//
		// <param name=ctrl></param>
		// <param name=iRegbit></param>
		private void MySetCheckNot(CheckBox ctrl, int iRegbit)
		{
			// The box is checked exactly when the stored bit is clear.
			byte boolTmp = (byte)(RegUtilAs.TestRegBit(iRegbit)? 0:1);
			UiCtrl.SetCheckBox(ctrl, (boolTmp != 0));
		}
		//**************************************************
		//     Options.SetRegbitByCheckbox
		//
		// <param name=iRegbit></param>
		// <param name=cb></param>
		// <param name=fSetBitIfChecked></param>
		// <returns></returns>
		private bool SetRegbitByCheckbox1(int iRegbit, CheckBox cb,
				bool fSetBitIfChecked)
		{
			// Writes only for user actions, and the return value tells callers whether their
			// follow-up work should run. Passing fSetBitIfChecked as false stores the inverse, so
			// a checked box clears the bit.
			if(!m_fIgnoreEvents) {
				PageMgr.SetRegBitByCheckbox(iRegbit, cb, fSetBitIfChecked);
				return true;
			}
			return false;
		}

		//***************************************************
		//    Options.UpdateMlMixerAndMlSynth
		//
		private void UpdateMlMixerAndMlSynth()
		{
			Wvm.UpdateMixerDevIdOut();
		}
		//****************************************
		//  Options.UpdateTextDefaultFolder
		//
		private void UpdateTextDefaultFolder()
		{
			String szDir;
			// When songs do not follow the last-used folder, the fixed default folder is shown and
			// can be browsed; otherwise the current song folder is shown and the browse button is
			// hidden.
			bool fNot=!UiCtrl.TestCheckBox(CheckSaveWhereLastLoadedSaved);
			byte boolTmp = (byte)(fNot ? 1:0);
			CmdBrowseSaveFolder.Visible=(boolTmp!=0);
			if(fNot) {
				szDir=SeqMgr.GetDefaultSongFolder();
			} else {
				szDir=SeqMgr.SongDir();
			}
			TextDefaultFolder.Text=
				ShellUtil.FriendlyFolderName(szDir);
		}
		//********************************************
		//    Options.MultiFileRecLostFocus
		//
		// <param name=tb></param>
		// <param name=szReg></param>
		private void MultiFileRecLostFocus(TextBox tb, String szReg)
		{
			// Empty text leaves the stored value alone. The flag is raised during the work, so any
			// Leave fired by the refocus or the warning returns at once.
			if(!m_fIgnoreEvents && tb.Text.Length>0) {	// otherwise, no change
				m_fIgnoreEvents = true;
				// ParseTime1 yields milliseconds; a negative result counts as unparsable, and
				// focus goes back to the field without saving.
				int dms = (int)SeqMgr.ParseTime1(tb.Text, 2, true, false, 5);
				if(dms<0) {
					UiCtrl.SetCtrlFocus(tb);
				} else {
					// The per-file limit is 60 minutes (3,600,000 ms); an entry over it clears the
					// field and stores the 30-minute default. The total limit is 168 hours, with a
					// fallback of 2 hours.
					if(szReg==Wvm.SZ_MfrPerF) {
						if(dms>G_DMS_60MIN) {
							UiCtrl.SetCtrlFocus(tb);
							ErrMgr.MsgWarning0("Field cannot exceed 60 minutes");
							tb.Text = "";
							dms = G_DMS_30MIN;
						}
					} else {
						if(dms>G_DMS_168HOUR) {
							UiCtrl.SetCtrlFocus(tb);
							ErrMgr.MsgWarning0("Field cannot exceed 168 hours (1 week)");
							tb.Text = "";
							dms = G_DMS_2HOUR;
						}
					}
					// The value is stored only when the stored text differs; for example, entering
					// 0:45 stores 2,700,000 unless that is already the value.
					if(RegUtilAs.GetRegSetting(szReg)
							!=System.Convert.ToString(dms)) {
						RegUtilAs.SetRegSettingLong(szReg, dms);
					}
				}
				m_fIgnoreEvents = false;
			}
		}
		//***************************************
		//   Options.PaintDivider
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void PaintDivider(Object sender, PaintEventArgs e) {
			Graphics g=e.Graphics;
			int y;
			// Only the General and MIDI tabs subscribe to Paint. On General the line sits 5 pixels
			// below the reset button (12 + 25 + 5 = 42 at design size); on MIDI it sits 15 below
			// CheckStopSendsAllNotesOff (70 + 25 + 15 = 110).
			if(sender == tsGeneral) {
				y=CmdResetSettings.Bottom+5;
			} else {
				y=CheckStopSendsAllNotesOff.Bottom+15;
			}
			// A dark gray line with a white line just below forms an etched divider; 2000 pixels
			// is wider than any tab page.
			g.DrawLine(Pens.DarkGray, 0, y, 2000, y);
			y += 1;
			g.DrawLine(Pens.White, 0, y, 2000, y);
		}
		/// <summary>
		/// Source monitoring and effects monitoring exclude each other: checking one clears the
		/// other's bit and box. Returns true only when the change was stored.
		/// </summary>
		private bool ChangeVuMonitorAudio(int iRegbit, CheckBox cb) {
			if(!m_fIgnoreEvents) {
			    // Continues only when AddinMgr.RequiresAccessory returns false for this feature.
			    if(!AddinMgr.RequiresAccessory(130,
					    "VU audio source and effects monitoring")) {
				    if(SetRegbitByCheckbox1(iRegbit, cb, true)) {
					    if(UiCtrl.TestCheckBox(cb)) {
						    int bitOther = (int)RU.bitMonitorAudioSrc;
						    CheckBox cbOther = CheckVuMonitorAudioSrc;
						    if(iRegbit==(int)RU.bitMonitorAudioSrc) {
							    bitOther = (int)RU.bitMonitorAudioEffects;
							    cbOther = CheckVuMonitorAudioEffects;
						    }
						    RegUtilAs.ClearRegBit(bitOther);
						    // The other box is changed while events are ignored, so no handler it
						    // triggers writes settings.
						    m_fIgnoreEvents=true;
						    UiCtrl.SetCheckBox(cbOther, false);
						    m_fIgnoreEvents=false;
					    }
					    RecPlay.StopButton();
						Wvm.InvalidateMonitoringAnyAudioTracksCache();
					    return true;
				    }
			    }
			}
			return false;
		}
			
		//***************************************************
		//   Options.configure color swatches
		//
		private void configureColorSwatches()
		{
			// Index i in both arrays is the color number used by RegUtilAs1.GetRegColor and
			// SetRegColor; 9 is the main background and 8 the inactive track background, which
			// ClrPict_Click keeps equal.
			m_rgClrPict=new PictureBox[10];
			m_rgClrPict[0]=ClrPictGraphFg;
			m_rgClrPict[1]=ClrPictGraphBg;
			m_rgClrPict[2]=ClrPictStaffBg;
			m_rgClrPict[3]=ClrPictPianoRoll;
			m_rgClrPict[4]=ClrPictGraphText;
			m_rgClrPict[5]=ClrPictAutoFg;
			m_rgClrPict[6]=ClrPictAutoBg;
			m_rgClrPict[7]=ClrPictActiveTrkBg;
			m_rgClrPict[8]=ClrPictInactiveTrkBg;
			m_rgClrPict[9]=ClrPictAsBg;
			m_rgClrLbl=new Label[10];
			m_rgClrLbl[0]=ClrLblGraphFg;
			m_rgClrLbl[1]=ClrLblGraphBg;
			m_rgClrLbl[2]=ClrLblStaffBg;
			m_rgClrLbl[3]=ClrLblPianoRoll;
			m_rgClrLbl[4]=ClrLblGraphText;
			m_rgClrLbl[5]=ClrLblAutoFg;
			m_rgClrLbl[6]=ClrLblAutoBg;
			m_rgClrLbl[7]=ClrLblBgActiveTrk;
			m_rgClrLbl[8]=ClrLblBgInactiveTrk;
			m_rgClrLbl[9]=ClrLblAsBg;
			for(int i=0; i<=9; i++) {
				Label ctrlLbl=m_rgClrLbl[i];
				// The Tag carries the index, so one handler serves all ten labels and one serves
				// all ten swatches.
				ctrlLbl.Tag=i;
				ctrlLbl.Click += ClrLbl_Click;

				PictureBox ctrlPict=m_rgClrPict[i];
				ctrlPict.Tag=i;
				// Size and border are forced here whatever InitializeComponent set.
				ctrlPict.Size=new Size(14,14);
				ctrlPict.BorderStyle=BorderStyle.Fixed3D;
				ctrlPict.Click += ClrPict_Click;

				PageMgr.DefaultCtlProperties(SliderAudioBuffersIn, 0);
				PageMgr.DefaultCtlProperties(SliderAudioBuffersOut, 0);
			}
		}
		//******************************************************
		//   Options.ClrLbl_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ClrLbl_Click(Object sender, EventArgs e)
		{
			// Clicking a label does the same as clicking its swatch.
			int Index=(int)((Label)sender).Tag;
			ClrPict_Click(Index);
		}
		//*****************************************************
		//   Options.ClrPict_Click
		//
		// <param name=Index></param>
		private void ClrPict_Click(int Index)
		{
			// The color dialog opens with the stored color; cancelling changes nothing.
			Color clrNow = RegUtilAs1.GetRegColor(Index);
			ColorDialog colordlg = new ColorDialog();
			colordlg.Color = clrNow;
			if(colordlg.ShowDialog()==DialogResult.OK) {
				Color clrNew=colordlg.Color;
				RegUtilAs1.SetRegColor(Index, clrNew);
				m_rgClrPict[Index].BackColor = clrNew;
				// The main background is applied through g.Core and then read back, so whatever
				// color the core keeps is the one shown, applied to this form, and also stored as
				// color 8.
				if(Index==9) {
					g.Core.SetBackgroundColor(clrNew);
					Color clrBg=g.Core.BackColor;
					m_rgClrPict[9].BackColor = clrBg;
					Color clrNoSnap=g.Core.BackColor;
					SetMyBackColor(clrNoSnap);
					RegUtilAs1.SetRegColor(8,
						clrBg);
					m_rgClrPict[8].BackColor = clrBg;
				}
			}
		}

		//*******************************************
		//    Options.ClrPict_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ClrPict_Click(Object sender, EventArgs e)
		{
			int Index=(int)((PictureBox)sender).Tag;
			ClrPict_Click(Index);
		}
		//**************************************
		//   Options.CheckDelayRecording_Click
		//
		private void CheckDelayRecording_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitDelayRecording, CheckDelayRecording, true);
		}
		//**************************************
		//   Options.CheckDoReMi_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckDoReMi_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitStaffUseDoReMi, CheckDoReMi, true);
		}
		private void CheckFloatingPointMixing_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitFloatingPointMixing, CheckFloatingPointMixing, true);
		}

		//********************************
		//   Options.CheckSaveWhereLastLoadedSaved_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckSaveWhereLastLoadedSaved_Click(Object sender,
				EventArgs e) {
			// Stored inverted: checking clears bitSongFolderIsLastFolder. The folder display is
			// refreshed only when the write happened.
			if(SetRegbitByCheckbox1(RU.bitSongFolderIsLastFolder,
					CheckSaveWhereLastLoadedSaved, false)) {
				UpdateTextDefaultFolder();
			}
		}
		//**********************************
		//    Options.ComboActionMidi_SelectedIndexChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ComboActionMidi_SelectedIndexChanged(Object sender,
				EventArgs e)
		{
			// Shows the selected action's event name and on/off mode. CheckOnTriggers is updated
			// while events are ignored, so its handler does not write back.
			if(!m_fIgnoreEvents) {
				LogUtil1.LogControlClick(ComboActionMidi);

				UiCtrl.SetCtrlCaption(MidiEventLabel2,
				SynthMgr.MidiMacroGetName(ComboActionMidi.SelectedIndex));
				bool fOnOff=false;
				int iEv=SynthMgr.MidiMacroGetEvent(ComboActionMidi.SelectedIndex,
					ref fOnOff);
				m_fIgnoreEvents=true;
				// Inverted: the box is checked when fOnOff is false.
				byte boolTmp = (byte)(fOnOff? 0:1);
				UiCtrl.SetCheckBox(CheckOnTriggers, (boolTmp != 0));
				// The same 45120-to-45125 range test as in HandleMidiEvent; for events outside it
				// the on/off box is hidden.
				bool fOnOffCapable=((uint)(iEv-45120) <= 5);
				boolTmp = (byte)(fOnOffCapable ? 1:0);
				CheckOnTriggers.Visible = (boolTmp != 0);
				m_fIgnoreEvents=false;
			}
		}

		//*************************************
		//    Options.ComboActionKybd_SelectedIndexChanged
		//
		// <param name=sender></param>
		// <param name=e></param>

		private void ComboActionKybd_SelectedIndexChanged(Object sender, EventArgs e)
		{
			if(!m_fIgnoreEvents) {
				LogUtil1.LogControlClick(ComboActionKybd);
				// ComboKey is moved while events are ignored, so ComboKey_SelectedIndexChanged
				// does not store the displayed key as a new assignment.
				m_fIgnoreEvents=true;
				// adjust by 1 to skip <none> setting
				UiCtrl.SetCtrlListIndex(ComboKey,
					SkMgr.Get(UiCtrl.ItemDataOfSelectedIndex(
					ComboActionKybd))+1);
				m_fIgnoreEvents=false;
			}
		}

		//*************************************
		//    Options.ComboMlMixer_SelectedIndexChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ComboMlMixer_SelectedIndexChanged(Object sender,
				EventArgs e)
		{
			if(!m_fIgnoreEvents) {
				LogUtil1.LogControlClick(ComboMlMixer);
				if(!MxlineUtil.IsDisabled()) {
					// The selected item's text is passed as the mixer input source name.
					MxlineUtil.SetNameOfMixerInputSource(
						ComboMlMixer.Items[ComboMlMixer.SelectedIndex].ToString());
				}
			}
		}
		//******************************************
		//    Options.CheckCloseMidiOutWhenNotInUse_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckCloseMidiOutWhenNotInUse_Click(Object sender,
				EventArgs e)
		{
			// Stored inverted. When the bit ends up clear, which means the box is checked,
			// play-on-swipe is turned off and its box unchecked.
			SetRegbitByCheckbox1(RU.bitDoNotUseMidiOutAllowMidiFiles,
				CheckCloseMidiOutWhenNotInUse, false);
			if(!RegUtilAs.TestRegBit(RU.bitDoNotUseMidiOutAllowMidiFiles)) {
				SynthMgr.UIEnableSwipe=false;
				UiCtrl.SetCheckBox(CheckPlaySwipe, SynthMgr.UIEnableSwipe);
			}
		}

		//*******************************************
		//     Options.CheckVol127_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckVol127_Click(Object sender, EventArgs e) {
			// Once the bit is stored, the core is told the volume scale changed and refreshes its
			// volume controls.
			if(SetRegbitByCheckbox1(53, CheckVol127, true)) {
				g.Core.Vol127PrefChanged();
				g.Core.UpdateVolCtrls(false);
			}
		}
		//***********************************************
		//  Options.CmdAudioSubsystem_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdAudioSubsystem_Click(Object sender, EventArgs e) {
			LogUtil1.LogControlClick(CmdAudioSubsystem);
			// Opens the audio driver and plugin dialog, placed within the main MDI window.
			DlgDXFilter dlg = new DlgDXFilter();
			MDI.SetTopLeftWithinMDI(dlg, this);
			dlg.ShowDlg((int)DlgDXFilter.dfTAG_DialogInvoker.asAsBaseAudDriver);
		}

		//***********************************
		//   Options.ComboMultiFileRec_SelectedIndexChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ComboMultiFileRec_SelectedIndexChanged(Object sender, 
					EventArgs e) {
			// The frame's visibility follows bitMultiFileRec even while events are ignored, so it
			// is correct after ShowHide sets the index.
			if(!m_fIgnoreEvents) {
				Wvm.SetMultiFileRecState(ComboMultiFileRec.SelectedIndex);
			}
			FrameMultiFileRec.Visible=RegUtilAs.TestRegBit(RU.bitMultiFileRec);
		}
	//********************************
	//    Options.CmdBrowseSaveFolder_Click
	//
	// <param name=sender></param>
	// <param name=e></param>
		private void CmdBrowseSaveFolder_Click(Object sender, EventArgs e)
		{
			// Browsing starts from the stored folder for new songs; a null or empty result is
			// treated as cancel.
			String szFolder=ShellUtil.BrowseForFolder(
				RegUtilAs.GetRegSetting(SeqMgr.SZ_FolderForNewSongs) );
			if(!String.IsNullOrEmpty(szFolder)) {
				SeqMgr.SetSongDir(szFolder);
				RegUtilAs.SetRegSetting(SeqMgr.SZ_FolderForNewSongs, szFolder);
				UpdateTextDefaultFolder();
			}
		}

		//*******************************************
		//   Options.CmdCreateAudioDiagnosticFile_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdCreateAudioDiagnosticFile_Click(Object sender,
				EventArgs e) {
			// Starts logging, writes the synth details, then closes the log.
			Profile.LogStart("The Create Audio Diagnostic button was pressed.");
			SynthMgr.LogSynths();
			LogUtil.LogClose(true);
		}

		//*******************************************
		//   Options.CheckCreateLogFile_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckCreateLogFile_Click(Object sender, EventArgs e) {
			// The warning and prompt-bit changes below run only for user clicks, the same guard
			// SetRegbitByCheckbox1 uses.
			SetRegbitByCheckbox1(RU.bitAsLog, CheckCreateLogFile, true);
			// make sure this takes only if user's request
			if(!m_fIgnoreEvents) {
				if(UiCtrl.TestCheckBox(CheckCreateLogFile)) {
					ErrMgr.MsgWarning0("The next time you start "+
						"Anvil Studio, it will create a diagnostic file");
					RegUtilAs.ClearRegBit(RU.bitHiddenAsLogPrompted);
				} else {
					// Holding Shift while unchecking also sets bitHiddenAsLogPrompted.
					if(UiCtrl.IsShiftKeyPressed()) {
						RegUtilAs.SetRegBit(RU.bitHiddenAsLogPrompted);	// suppress prompt
					}
				}
			}
		}
		//***************************************************
		//    Options.CheckEnableBeeps_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckEnableBeeps_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitNoSound, CheckEnableBeeps, false);
		}

		//****************************************************
		//   Options.CheckEnableBeams_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckEnableBeams_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitDisableBeam, CheckEnableBeams, false);
		}
		//****************************************************
		//   Options.CheckShowDottedRests_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckShowDottedRests_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitDisshowRests,
				CheckShowDottedRests, false);
		}

		//******************************************
		//   Options.CheckEnableDuplex_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckEnableDuplex_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitDisableDuplex, CheckEnableDuplex,
				false);
		}
		//******************************************
		//   Options.ComboKey_SelectedIndexChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ComboKey_SelectedIndexChanged(Object sender, EventArgs e)
		{
			if(!m_fIgnoreEvents) {
				LogUtil1.LogControlClick(ComboKey);
				// A negative item value means no action is selected, so nothing is stored.
				int iData=UiCtrl.ItemDataOfSelectedIndex(ComboActionKybd);
				if(iData>=0) {
					// adjust by 1 to skip <none> setting
					SkMgr.Set(iData, ComboKey.SelectedIndex-1);
				}
			}
		}
		//************************************************
		//   Options.CmdMidiSync_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdMidiSync_Click(Object sender, EventArgs e) {
			LogUtil1.LogControlClick(CmdMidiSync);
			DlgSync dlg = new DlgSync();
			MDI.SetTopLeftWithinMDI(dlg, this);
			dlg.ShowDlg();
		}
		private void CheckRecAndPlaySysex_Click(Object sender, EventArgs e) {
			if(SetRegbitByCheckbox1(RU.bitRecAndPlaySysex,
					CheckRecAndPlaySysex, true)) {
				SynthMgr.SetMidiFlags();
			}
		}
		private void CheckRecProgChg_Click(Object sender, EventArgs e) {
			if(SetRegbitByCheckbox1(RU.bitRecProgChg,
					CheckRecProgChg, true)) {
				SynthMgr.SetMidiFlags();
			}
		}
		//************************************
		//    Options.CheckStopSendsAllNotesOff_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckStopSendsAllNotesOff_Click(Object sender, EventArgs e) {
			if(SetRegbitByCheckbox1(RU.bitStopSendsAllNotesOff,
					CheckStopSendsAllNotesOff, true)) {
				SynthMgr.UpdatePortFlags();
			}
		}
		//**************************************
		//    Options.CmdFont_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdFont_Click(Object sender, EventArgs e) {
			if(MDI.ShowMainFontDialog()) {
				// After a font change, the form is resized to its design size of 855 × 395 scaled
				// by MDI, and MDI realigns its forms.
				ClientSize=MDI.ScaleSize(855,
					395);
				MDI.AlignFormsWithMdiSize(true);
			}
		}

		//****************************************
		//    Options.CmdMoreShortcuts_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdMoreShortcuts_Click(Object sender, EventArgs e) {
			DlgCtrlRec dlg = new DlgCtrlRec();
			// The recording shortcut dialog is placed relative to the button's position.
			MDI.SetTopLeftWithinMDI(dlg, this, CmdMoreShortcuts.Top,
				CmdMoreShortcuts.Left);
			dlg.ShowDlg();
		}

		//************************************
		//    Options.CheckHelp_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckHelp_Click(Object sender, EventArgs e) {
			// PageMgr.BookEnableHelp decides the outcome; if it returns false, the box is
			// unchecked.
			if(!m_fIgnoreEvents) {
				bool fEnableHelp=UiCtrl.TestCheckBox(CheckHelp);
				if(!PageMgr.BookEnableHelp(fEnableHelp)) {
					UiCtrl.SetCheckBox(CheckHelp, false);
				}
			}
		}

		//******************************************
		//    Options.CheckLimitRecordTime_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckLimitRecordTime_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitNoTimeLimitWarning,
				CheckLimitRecordTime,
				false);
		}
		//*************************************
		//   Options.CheckPlaySwipe_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckPlaySwipe_Click(Object sender, EventArgs e) {
			if(!m_fIgnoreEvents) {
				// Reads back SynthMgr.UIEnableSwipe so the box shows the value the setter kept.
				SynthMgr.UIEnableSwipe=UiCtrl.TestCheckBox(CheckPlaySwipe);
				UiCtrl.SetCheckBox(CheckPlaySwipe, SynthMgr.UIEnableSwipe);
			}
		}

		//********************************
		//   Options.CheckRecNoRests_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckRecNoRests_Click(Object sender, EventArgs e) {
			// Record-no-rests and one-track-per-channel recording exclude each other. If both bits
			// end up set, the MIDI record mode moves to index 1, and that handler clears
			// bitRecTracksFromChnnls.
			if(SetRegbitByCheckbox1(RU.bitRecNoRests, CheckRecNoRests, true)) {
				if(RegUtilAs.TestRegBit(RU.bitRecNoRests) 
						&& RegUtilAs.TestRegBit(RU.bitRecTracksFromChnnls)) {
					ComboRecMidi.SelectedIndex = 1;
				}
			}
		}

		//***********************************************
		//    Options.CmdUninstallAcc_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdUninstallAcc_Click(Object sender, EventArgs e) {
			AddinMgr.UnregisterAllAccessories();
		}
		//*************************************************
		//   Options.CmdResetSettings_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdResetSettings_Click(Object sender, EventArgs e) {
			// Any answer other than Cancel deletes all stored settings, reloads the recent-file
			// list and closes the main window, so the next start uses initial settings.
			if(ErrMgr.MsgPromptStr(AsK.G_STR_APP_TITLE+" will now end.\r\n"
					+"Next time it will use initial settings.",
					MessageBoxButtons.OKCancel) != DialogResult.Cancel) {
				RegUtilAs1.DeleteRegSettings();
				MDI.RecentFileListLoad();
				g.SetState((int)MDIUTIL.SO_StartFilterMidiIn);
				g.MDI.Close();
			}
		}
		//*************************************************
		//   Options.CmdMidFilePlayer_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdMidFilePlayer_Click(Object sender, EventArgs e) {
			if(!m_fIgnoreEvents) {
				LogUtil1.LogControlClick(CmdMidFilePlayer);
				// The button hides itself once the program is confirmed as the default player, and
				// stays visible if the change did not take.
				RegUtilAs1.SetAnvilDefaultMediaPlayer();
				byte boolTmp= (byte)(RegUtilAs1.IsAnvilDefaultMediaPlayer()
					? 0 : 1);
				CmdMidFilePlayer.Visible=(boolTmp!=0);
			}
		}
		//******************************************
		//   Options.MidiEventLabel2_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void MidiEventLabel2_Click(Object sender, EventArgs e) {
			bool fOnOff=false;
			// A nonzero event means an assignment exists, and clicking clears it with -1, -1. With
			// nothing assigned, the user is told to trigger the wanted event instead.
			if(SynthMgr.MidiMacroGetEvent(
					ComboActionMidi.SelectedIndex, ref fOnOff)!=0) {
				SynthMgr.MidiMacroSetEvent(
					ComboActionMidi.SelectedIndex,-1,-1);
				ComboActionMidi_SelectedIndexChanged(null, null);
			} else {
				UiCtrl.SetCtrlCaption(MidiEventLabel2,
					SynthMgr.MidiMacroGetName(ComboActionMidi.SelectedIndex));
				ErrMgr.MsgWarning0(
					"To set this field, trigger the MIDI event you want to simluate "
					+ComboActionMidi.Items[ComboActionMidi.SelectedIndex].ToString()
					+"\r\nFor example, step on a MIDI foot-switch, or wiggle a MIDI wheel"
					+", or press the lowest note on the keyboard.");
			}
		}

		//******************************************
		//   Options.CheckOnTriggers_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckOnTriggers_Click(Object sender, EventArgs e) {
			if(!m_fIgnoreEvents) {
				// Sends 1 when checked and 0 when unchecked as the on/off flag for the selected
				// action, with -1 in the event slot.
				int tmp=0;
				if(UiCtrl.TestCheckBox(CheckOnTriggers)) {
					tmp=1;
				}
				if(!m_fIgnoreEvents) {
					SynthMgr.MidiMacroSetEvent(
						ComboActionMidi.SelectedIndex, -1, tmp);
				}
			}
		}

		//***********************************************
		//    Options.CheckReloadSongOnStartup_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckReloadSongOnStartup_Click(Object sender, EventArgs e) {
			// yes, this really is the inverse of the checkbox. It saves flipping
			// the bits in the registry.
			SetRegbitByCheckbox1(RU.bitReload, CheckReloadSongOnStartup, false);
		}

		//***********************************************
		//  Options.CheckForNewVersionAtStartup_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckForNewVersionAtStartup_Click(Object sender,
		EventArgs e) {
			SetRegbitByCheckbox1(RU.bitCheckForNewVersionAtStartup,
				CheckForNewVersionAtStartup, true);
			// The prompted bit is cleared on every click, whether or not the setting was written.
			RegUtilAs.ClearRegBit(RU.bitHiddenCheckedForNewVerAtStartupPrompted);
		}
		//***********************************************
		//    Options.CheckSoundFont_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckSoundFont_Click(Object sender, EventArgs e) {
			// yes, this really is the inverse of the checkbox
			if(SetRegbitByCheckbox1(RU.bitSFDisabled,
					CheckSoundFont, false)) {
				// causes reconfiguration screen to appear when
				// it is safe to do this
				RegUtilAs.SetRegBit(RU.bitChkAudioSubsysChangedSF);
				// Stored inverted (checking clears bitSFDisabled); bitChkAudioSubsysChangedSF is
				// set and the warning shown only when the write happened.
				ErrMgr.MsgWarning0(
					"This change will take effect the next time you start "
					+"Anvil Studio.");
			}
		}

		//****************************************
		//   Options.CmdTestFullDuplex_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdTestFullDuplex_Click(Object sender, EventArgs e) {
			LogUtil1.LogControlClick(CmdTestFullDuplex);
			// When DuplexTest returns true, no message is shown here.
			if(!SynthMgr.DuplexTest(Profile.TFLAG_TestAll)) {
				// successful slow combined test
				ErrMgr.MsgWarning0(
					"Your SoundCard is Full-Duplex,"
					+" which means that it can record and play at the same time.");
			}
		}

		//*******************************************************
		//    Options.TextMultiFileRecPerFile_LostFocus
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void TextMultiFileRecPerFile_LostFocus(Object sender,
				EventArgs e) {
			MultiFileRecLostFocus(TextMultiFileRecPerFile, Wvm.SZ_MfrPerF);
		}

		//**********************************************
		//    Options.TextSamplesPerBuf_LostFocus
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void TextSamplesPerBuf_LostFocus(Object sender,
				EventArgs e) {
			// A result below 128 counts as rejected and the field gets focus again. In both cases
			// the text is rewritten from AudSubsys, so it always shows the live buffer size.
			if(!m_fIgnoreEvents) {
				int cSa = (int)UiPrompt.ValidNumber(TextSamplesPerBuf.Text,
					G_CSA_SAMPLES_PER_BUF_MIN, G_CSA_SAMPLES_PER_BUF_MAX);
				if(cSa>=G_CSA_SAMPLES_PER_BUF_MIN) {
					AudSubsys.SetSamplesPerBuf(cSa);
				} else {
					UiCtrl.SetCtrlFocus(TextSamplesPerBuf);
				}
				TextSamplesPerBuf.Text = System.Convert.ToString(AudSubsys.SamplesPerBuf());
			}
		}

		//****************************************************
		//     Options.TextMultiFileRecTotal_LostFocus
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void TextMultiFileRecTotal_LostFocus(Object sender, EventArgs e) {
			MultiFileRecLostFocus(TextMultiFileRecTotal, Wvm.SZ_MfrTot);
		}

		//***************************************
		//    Options.ts_SelectedIndexChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ts_SelectedIndexChanged(object sender, EventArgs e)
		{
			// remember tab between dialog activations
			RegUtilAs.SetRegSettingLong(SZ_OptT, ts.SelectedIndex);
		}

		//*****************************************************
		//   Options.TextVolNoteDefault_LostFocus
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void TextVolNoteDefault_LostFocus(Object sender, EventArgs e)
		{
			// if field empty, no change
			if(!String.IsNullOrEmpty(TextVolNoteDefault.Text)) {
				// Accepts 0 to 127; a rejected entry resets the text to 64 and refocuses the field
				// without saving.
				int vol = (int)UiPrompt.ValidNumber(TextVolNoteDefault.Text, 0, 127);
				if(vol<0) {
					TextVolNoteDefault.Text = "64";
					UiCtrl.SetCtrlFocus(TextVolNoteDefault);
				} else {
					// Only a changed value is stored, and it is also applied to the selected notes
					// of the active compose track, if there is one.
					if(RegUtilAs.GetRegSetting(TrkCompose.SZ_VolNoteDef)!=
							System.Convert.ToString(vol)) {
						RegUtilAs.SetRegSettingLong(TrkCompose.SZ_VolNoteDef, vol);
						if(TrkCompose.Active()!=null) {
							// change volume for the selected note(s)
							TrkCompose.Active().SetNoteVolume(vol);
						}
					}
				}
			}
		}
		//******************************************
		//   Options.TextTicksPerQNoteNew_LostFocus
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void TextTicksPerQNoteNew_LostFocus(Object sender, EventArgs e) {
			String szFract;
			if(!m_fIgnoreEvents) {
				// Raised for the whole check, so any Leave fired by the warnings or the refocus
				// does nothing.
				m_fIgnoreEvents=true;
				// if field empty, no change
				if(TextTicksPerQNoteNew.Text.Length>0) {
					int ti = (int)UiPrompt.ValidNumber(
						TextTicksPerQNoteNew.Text,
						TICKS_PER_QNOTE_MIN,
						TICKS_PER_QNOTE_MAX);
					// Rejected input restores the stored value (960 if none is stored) and
					// refocuses the field.
					if(ti<TICKS_PER_QNOTE_MIN) {
						TextTicksPerQNoteNew.Text = System.Convert.ToString(
							RegUtilAs.GetRegSettingLong(SeqMgr.SZ_TicksQNote,
								TICKS_PER_QNOTE_DEFAULT));
						UiCtrl.SetCtrlFocus(TextTicksPerQNoteNew);
					} else {
						szFract="";
						// Builds the list of note kinds the value cannot divide evenly. For ti =
						// 100: 100/3 truncates to 33 and 33 × 3 = 99, so "triplet"; 100 divides by
						// 5; 100 % 16 = 4, so "64th"; the warning names "triplet or 64th".
						if(((int)(ti/3))*3!=ti) {
							szFract="triplet ";
						}
						if(((int)(ti/5))*5!=ti) {
							if(szFract.Length>0) {
								szFract += "or ";
							}
							szFract += "quintuplet ";
						}
						if((ti%16)!=0) {
							if(szFract.Length>0) {
								szFract += "or ";
							}
							szFract += "64th ";
						}
						// TICKS_PER_QNOTE_DEFAULT is evenly divisible by 3, and 5, and 64
						if(szFract.Length>0) {
							szFract="To accurately display "+szFract
								+"notes on the staff, a good value is 960"
								+", because it is evenly divisible by 3, 5, and 64.\r\n";
							ErrMgr.MsgWarning0(szFract);
						}
						// The value is stored even after a warning. It affects only the next File
						// / New, so when the loaded song differs, a second warning explains how to
						// convert it.
						RegUtilAs.SetRegSettingLong(SeqMgr.SZ_TicksQNote, ti);
						if(SeqMgr.TicksPerQNote()!=ti) {
							ErrMgr.MsgWarning0(
								"This change will be effective the next time you"
								+" select New from the File menu.\r\n\r\n"
								+ "To change this for the current song file:\r\n"
								+"   o  Select Save from the File menu to save the"
								+" current song, then\r\n"
								+"   o  Select New from the File menu, then\r\n"
								+"   o  Select Merge... from the File menu to"
								+" merge the existing file.\r\n\r\n"
								+"The new song file will have the new"
								+" Ticks per quarter note value.");
						}
					}
				}
				m_fIgnoreEvents=false;
			}
		}

		//*******************************************
		//    Options.CheckTrkNotes_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckTrkNotes_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitClipWndTNotes, CheckTrkNotes, false);
		}

		//******************************************************
		//    Options.TextUndoCount_LostFocus
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void TextUndoCount_LostFocus(Object sender, EventArgs e) {
			if(TextUndoCount.Text.Length>0) {
				// if field empty, no change
				int ti = (int)UiPrompt.ValidNumber(TextUndoCount.Text, 0, 50);
				if(ti<0) {
					UiCtrl.SetCtrlFocus(TextUndoCount);
				} else {
					Undo.UndoSetCount(ti);
					RegUtilAs.SetRegSettingLong(Undo.SZ_Undo, ti);
				}
			}
		}
		//*******************************************************
		//     Options.CheckVuRecPerTrack_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckVuRecPerTrack_Click(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitNoRecordVuTracks, CheckVuRecPerTrack,
				false);
		}
		//*********************************************
		//    Options.CheckVuPlayMaster_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckVuPlayMaster_Click(Object sender, EventArgs e)
		{
			if(SetRegbitByCheckbox1(RU.bitVuMeterPlayMasterDisable,
					CheckVuPlayMaster, false)) {
				Wvm.InvalidateWaveMix();
			}
		}
		//********************************************
		//   Options.CheckVuPlayPerTrack_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckVuPlayPerTrack_Click(Object sender, EventArgs e)
		{
			// Stored inverted: checking clears bitDoPlaybackVuTracks and unchecking sets it, which
			// matches MySetCheckNot in ShowHide. Checking also warns when LogUtil1.MachineSpeed is
			// below 4000.
			if(!m_fIgnoreEvents) {
				if(UiCtrl.TestCheckBox(CheckVuPlayPerTrack)) {
					if(LogUtil1.MachineSpeed()<4000) {
						ErrMgr.MsgWarning0("Your computer may not be fast enough for this option.\r\n"
							+"If you notice audio recording or playback not working properly, "
							+"please turn this option off and try again.");
					}
					RegUtilAs.SetRegBitTo((int)RU.bitDoPlaybackVuTracks, false);
				} else {
					RegUtilAs.SetRegBitTo((int)RU.bitDoPlaybackVuTracks, true);
				}
				Wvm.InvalidateWaveMix();
			}
		}
		//**********************************************
		//   Options.CheckVuMonitorAudioEffects_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckVuMonitorAudioEffects_Click(Object sender, EventArgs e) {
			ChangeVuMonitorAudio((int)RU.bitMonitorAudioEffects,
				CheckVuMonitorAudioEffects);
		}
		//*********************************************
		//    Options.CheckVuMonitorAudioSrc_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckVuMonitorAudioSrc_Click(Object sender, EventArgs e) {
			ChangeVuMonitorAudio((int)RU.bitMonitorAudioSrc, CheckVuMonitorAudioSrc);
		}
		//*******************************************
		//    Options.SliderAudioBuffersIn_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void SliderAudioBuffersIn_Click(Object sender, EventArgs e)
		{
			// Click and MouseUp on either slider call PageMgr.VolTrack with no slider and 0, while
			// Scroll passes the slider and its new value; every call uses the hidden TextTmp box.
			PageMgr.VolTrack(null, 0, TextTmp, 1);
		}

		//***********************************************
		//   Options.SliderAudioBuffersIn_MouseUp
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void SliderAudioBuffersIn_MouseUp(Object sender, MouseEventArgs e)
		{
			PageMgr.VolTrack(null, 0, TextTmp, 1);
		}

		//*************************************************
		//   Options.SliderAudioBuffersIn_Scroll
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void SliderAudioBuffersIn_Scroll(Object sender, ScrollEventArgs e)
		{
			// e->scrollcode = SB_THUMBPOSITION, SB_THUMBTRACK, SB_tttt
			// e->newValue = min..max
			PageMgr.VolTrack(SliderAudioBuffersIn, e.NewValue, TextTmp, 1);
		}
		private void SliderAudioBuffersIn_ValueChanged(Object sender, EventArgs e) {
			// Guarded so the value set by Wvm.SliderAudioSlidersInit during loading is not passed
			// on as a user change.
			if(!m_fIgnoreEvents) {
				Wvm.AudioBuffersInSliderChange(SliderAudioBuffersIn);
			}
		}

		//***********************************************
		//   Options.SliderAudioBuffersOut_Scroll
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void SliderAudioBuffersOut_Scroll(Object sender,
				ScrollEventArgs e)
		{
			// e->scrollcode = SB_THUMBPOSITION, SB_THUMBTRACK, SB_tttt
			// e->newValue = min..max
			PageMgr.VolTrack(SliderAudioBuffersOut, e.NewValue,
				TextTmp, 1);
		}
		//***********************************************
		//   Options.SliderAudioBuffersOut_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void SliderAudioBuffersOut_Click(Object sender, EventArgs e)
		{
			PageMgr.VolTrack(null, 0, TextTmp, 1);
		}
		//*********************************************
		//   Options.SliderAudioBuffersOut_MouseUp
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void SliderAudioBuffersOut_MouseUp(Object sender, MouseEventArgs e)
		{
			PageMgr.VolTrack(null, 0, TextTmp, 1);
		}
		//***********************************************
		//   Options.SliderAudioBuffersOut_ValueChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void SliderAudioBuffersOut_ValueChanged(Object sender, EventArgs e)
		{
			if(!m_fIgnoreEvents) {
				Wvm.AudioBuffersOutSliderChange(SliderAudioBuffersOut);
			}
		}
		private void CheckEnableRewire_Click(object sender, EventArgs e) {
			// Enabling is refused, and the box reverted, when AddinMgr.RequiresRewireTracks
			// returns true. Otherwise the bit is stored, and RewireUtil.Init runs only if both
			// Term(false) and Term(true) return true.
			if(!m_fIgnoreEvents) {
				if(UiCtrl.TestCheckBox(CheckEnableRewire) &&
						AddinMgr.RequiresRewireTracks()) {
					UiCtrl.SetCheckBox(CheckEnableRewire, false);
				} else {
					if(SetRegbitByCheckbox1(RU.bitUseRewire,
							CheckEnableRewire, true)) {
						if(RewireUtil.Term(false) && RewireUtil.Term(true)) {
							RewireUtil.Init();
						}
					}
				}
			}
		}
		private void ComboDefaultAudio_SelectedIndexChanged(object sender, EventArgs e) {
			if(!m_fIgnoreEvents) {
				// Index 0 sets only bitMonoAudio, index 2 sets only bitDefaultAudioStereoOut, and
				// index 1 clears both.
				int i = ComboDefaultAudio.SelectedIndex;
				byte boolTmp = (byte) ((i == 2) ? 1:0);
				RegUtilAs.SetRegBitTo(RU.bitDefaultAudioStereoOut, boolTmp!=0);
				boolTmp=(byte) ((i == 0) ? 1:0);
				RegUtilAs.SetRegBitTo(RU.bitMonoAudio, boolTmp!=0);
			}
		}

		//********************************************
		//   Options.CheckNoTemplate_CheckedChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckNoTemplate_CheckedChanged(object sender, EventArgs e) {
			// Stored inverted. Once stored, the path box and browse button are shown only while
			// the box is unchecked.
			if(SetRegbitByCheckbox1(RU.bitNoTemplate, CheckNoTemplate, false)) {
				bool fNot=UiCtrl.TestCheckBox(CheckNoTemplate);
				byte boolTmp = (byte) (fNot ? 0:1);
				CmdBrowseTemplate.Visible=(boolTmp!=0);
				TextPathTemplate.Visible=(boolTmp!=0);
			}
		}
		//********************************************
		//   Options.CmdBrowseTemplate_Click
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CmdBrowseTemplate_Click(object sender, EventArgs e)
		{
			string szPath = null;
			// Length limit passed to PageMgr.PromptPathSong along with the current template path;
			// a false result or an empty path leaves the setting unchanged.
			int cchPath=257;
			szPath = RegUtilAs.GetRegSetting(SeqMgr.SZ_TemplatePath);
			if(PageMgr.PromptPathSong(ref szPath, cchPath)
					&& !String.IsNullOrEmpty(szPath)) {
				RegUtilAs.SetRegSetting(SeqMgr.SZ_TemplatePath, szPath);
				TextPathTemplate.Text =
					ShellUtil.FriendlyFolderName(szPath);
			}
				
		}
		//*******************************************
		//   Options.CheckAntiAlias_CheckedChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckAntiAlias_CheckedChanged(object sender, EventArgs e) {
			// Stored inverted: checking clears bitNoGraphAliasing.
			SetRegbitByCheckbox1(RU.bitNoGraphAliasing, CheckAntiAlias, false);
		}

		//************************************************
		//   Options.CheckClickToInsertNote_CheckedChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckClickToInsertNote_CheckedChanged(object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitLitClicksToClefChg, CheckClickToInsertNote, false);
		}

		//***********************************************
		//   Options.CheckAutoTie_CheckedChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void CheckAutoTie_CheckedChanged(Object sender, EventArgs e) {
			SetRegbitByCheckbox1(RU.bitAutoTie, CheckAutoTie, true);
		}

		//**********************************************
		//   Options.ComboRecMidi_SelectedIndexChanged
		//
		// <param name=sender></param>
		// <param name=e></param>
		private void ComboRecMidi_SelectedIndexChanged(object sender, EventArgs e) {
			if(!m_fIgnoreEvents) {
				LogUtil1.LogControlClick(ComboRecMidi);
				// Index 0 sets only bitRecNoOverlapRests, index 2 sets only
				// bitRecTracksFromChnnls, and index 1 clears both.
				int i=ComboRecMidi.SelectedIndex;
				byte boolTmp = (byte)((i == 0) ? 1:0);
				RegUtilAs.SetRegBitTo(RU.bitRecNoOverlapRests, boolTmp!=0);
				boolTmp=(byte)((i == 2) ? 1:0);
				RegUtilAs.SetRegBitTo(RU.bitRecTracksFromChnnls, boolTmp!=0);
				// The reverse of CheckRecNoRests_Click: choosing one track per channel unchecks
				// CheckRecNoRests if its bit is set.
				if(RegUtilAs.TestRegBit(RU.bitRecTracksFromChnnls)
						&& RegUtilAs.TestRegBit(RU.bitRecNoRests)) {
					UiCtrl.SetCheckBox(CheckRecNoRests, false);
				}
			}
		}
		//***************************************
		//     Options::Options
		//
		// <remarks>The Options dialog box
		// </remarks>
		/* Options - constructors and destructors */
		public Options() : base() {
			// If InitializeComponent or AfterConstructed throws, the finally block disposes the
			// partly built form before the exception propagates.
			bool fControl=false;
			try {
				InitializeComponent();
				AfterConstructed();
				fControl=true;
			} finally {
				if(fControl == false) {
					base.Dispose(true);
				}
			}
		}	//Options.Options

		//   Options::CL_acrq
		//
		// <remarks>Releases the components container. Called by Dispose.
		// </remarks>
		private void acrq() {
			// Disposes the components container, which owns ToolTip1.
			if(components!=null) {
				components.Dispose();
			}
		}	//CL.acrq

		//   Options::~Options
		//
		// <remarks>The Options destructor.
		// </remarks>
		protected override void Dispose(bool disposing) {
			// The container is released only when disposing is true. base.Dispose runs in both
			// branches, and in the disposing branch it sits in a finally, so it runs even if
			// releasing the container throws.
			if(disposing) {
				try {
					acrq();
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose(disposing);
			}
		}	//Options.~Options

	}	//*****************************************************
}
