/*
 * Connects a MIDI control surface to the sequencer. US428Init finds the output and input devices
 * named "US-428 Control", opens them and lights the LEDs for the current song.
 * US428HandleMidiEvent decodes each incoming message into transport, locator, bank, mute, solo and
 * track-select actions. Fader, pan and data-wheel moves are only accumulated in static fields,
 * with timer hook 64 set, and US428Timer later applies them to track volume, pan and song
 * position. Every LED change is a system-exclusive message sent by SetLED through m_port, whose
 * being non-null also marks the surface as active; US428Term turns LEDs off and releases both
 * ports.
 */
namespace astudio
{
	using System;
	using AsNative;

	/// <summary>
	/// Drives the US-428 control surface over MIDI
	/// </summary>
	public sealed class US428
	{
		/// <summary>
		/// Bit values equal the masks UpdateLeds tests: 1 play, 2 record, 4 solo, 8 bank, 0x10
		/// null, and 0x20, 0x40, 0x80 for the three per-strip LED rows; All (-1) sets every bit.
		/// </summary>
		public static int US428Flag_Play;
		public static int US428Flag_Rec;
		public static int US428Flag_Solo;
		public static int US428Flag_Bank;
		public static int US428Flag_Null;
		public static int US428Flag_TrkSel;
		public static int US428Flag_TrkMute;
		public static int US428Flag_TrkRec;
		public static int US428Flag_All;
		/// <summary>
		/// Values equal the low byte of evkind handled in US428HandleMidiEvent; Mute0, Select0 and
		/// Fader0 each start a run of eight consecutive codes, one per strip.
		/// </summary>
		public static int CTRL_Mute0;
		public static int CTRL_Select0;
		public static int CTRL_Aux0;
		public static int CTRL_F1;
		public static int CTRL_BankLeft;
		public static int CTRL_BankRight;
		public static int CTRL_Rew;
		public static int CTRL_FFwd;
		public static int CTRL_Stop;
		public static int CTRL_Play;
		public static int CTRL_Record;
		public static int CTRL_LocateLeft;
		public static int CTRL_LocateRight;
		public static int CTRL_LocateSet;
		public static int CTRL_Null;
		public static int CTRL_Rec;
		public static int CTRL_Solo;
		public static int CTRL_High;
		public static int CTRL_HiMid;
		public static int CTRL_LowMid;
		public static int CTRL_Low;
		public static int CTRL_ASGN;
		public static int CTRL_Fader0;
		public static int CTRL_Gain;
		public static int CTRL_Freq;
		public static int CTRL_Q;
		public static int CTRL_MasterFader;
		public static int CTRL_Pan;
		public static int CTRL_DataWheel;
		/// <summary>
		/// Group numbers passed to SetLED; groups below 5 also carry an LED index, groups 5 and up
		/// address a single LED.
		/// </summary>
		private static int GROUP_Global;
		private static int GROUP_Mute;
		private static int GROUP_SEL;
		private static int GROUP_REC;
		private static int GROUP_NULL;
		private static int Group_SOLO;
		private static int GROUP_BankLeft;
		private static int GROUP_BankRight;
		private static int GROUP_EQ_HI;
		private static int GROUP_EQ_HIMID;
		private static int GROUP_EQ_LOMID;
		private static int GROUP_EQ_LO;
		private static int GLOB_LED_REW;
		private static int GLOB_LED_FFWD;
		private static int GLOB_LED_STOP;
		private static int GLOB_LED_PLAY;
		private static int GLOB_LED_REC;
		private static int GLOB_LED_LOCATE_LEFT;
		private static int GLOB_LED_LOCATE_RIGHT;
		private static int GLOB_LED_LOCATE_SET;
		/// <summary>
		/// Bits kept per strip in m_rgNullFader while null mode is on: Rec when the fader is at or
		/// above the track volume, Sel when at or below, both when equal.
		/// </summary>
		private static int NULLFADER_Rec;
		private static int NULLFADER_Sel;
		public static MidiInPort m_midiIn;
		public static MidiOutPort m_port;
		/// <summary>
		/// Latest fader value per strip, or -1 when none is pending; the timer applies a value only
		/// after two ticks in a row see it unchanged in m_rgFaderPrev.
		/// </summary>
		public static int[] m_rgFaderCur;
		public static int[] m_rgFaderPrev;
		public static sbyte[] m_rgNullFader;
		/// <summary>
		/// Automation handler index per fader, -1 meaning none.
		/// </summary>
		public static int[] m_rgFaderAutomation;
		/// <summary>
		/// Stays -1 until the input device is found; events from any other device id are rejected.
		/// </summary>
		public static int m_idevidIn;
		public static int m_iPort;
		/// <summary>
		/// Track shown on strip 0; strip i shows track m_iTrackBase + i, and banks move it by 8.
		/// </summary>
		public static int m_iTrackBase;
		/// <summary>
		/// Held state of the Rec and Set buttons, true while pressed.
		/// </summary>
		public static bool m_fRecBtn;
		public static bool m_fSetBtn;
		/// <summary>
		/// Pending pan delta (clamped to ±127) and position delta in ticks (clamped to ±268435456);
		/// the timer consumes them and resets them to zero.
		/// </summary>
		public static int m_panChange;
		public static int m_posChange;
		/// <summary>
		/// Guards US428Timer against re-entry and makes the data wheel ignore turns while the timer
		/// runs.
		/// </summary>
		public static bool m_fInUS428Timer;
		/// <summary>
		/// When on, faders no longer set volume but only light LEDs showing where they sit relative
		/// to the track volume.
		/// </summary>
		public static bool m_fNull;
		static US428()
		{
			NULLFADER_Sel = 2;
			NULLFADER_Rec = 1;
			GLOB_LED_LOCATE_SET = 26;
			GLOB_LED_LOCATE_RIGHT = 25;
			GLOB_LED_LOCATE_LEFT = 24;
			GLOB_LED_REC = 23;
			GLOB_LED_PLAY = 22;
			GLOB_LED_STOP = 21;
			GLOB_LED_FFWD = 20;
			GLOB_LED_REW = 19;
			GROUP_EQ_LO = 12;
			GROUP_EQ_LOMID = 11;
			GROUP_EQ_HIMID = 10;
			GROUP_EQ_HI = 9;
			GROUP_BankRight = 8;
			GROUP_BankLeft = 7;
			Group_SOLO = 6;
			GROUP_NULL = 5;
			GROUP_REC = 4;
			GROUP_SEL = 3;
			GROUP_Mute = 2;
			GROUP_Global = 1;
			CTRL_DataWheel = 96;
			CTRL_Pan = 77;
			CTRL_MasterFader = 75;
			CTRL_Q = 74;
			CTRL_Freq = 73;
			CTRL_Gain = 72;
			CTRL_Fader0 = 0x40;
			CTRL_ASGN = 52;
			CTRL_Low = 47;
			CTRL_LowMid = 46;
			CTRL_HiMid = 45;
			CTRL_High = 44;
			CTRL_Solo = 42;
			CTRL_Rec = 41;
			CTRL_Null = 40;
			CTRL_LocateSet = 26;
			CTRL_LocateRight = 25;
			CTRL_LocateLeft = 24;
			CTRL_Record = 23;
			CTRL_Play = 22;
			CTRL_Stop = 21;
			CTRL_FFwd = 20;
			CTRL_Rew = 19;
			CTRL_BankRight = 17;
			CTRL_BankLeft = 16;
			CTRL_F1 = 53;
			CTRL_Aux0 = 0x30;
			CTRL_Select0 = 0x20;
			CTRL_Mute0 = 0;
			US428Flag_All = -1;
			US428Flag_TrkRec = 0x80;
			US428Flag_TrkMute = 0x40;
			US428Flag_TrkSel = 0x20;
			US428Flag_Null = 0x10;
			US428Flag_Bank = 0x8;
			US428Flag_Solo = 0x4;
			US428Flag_Rec = 0x2;
			US428Flag_Play = 0x1;
			// Eight entries each, one per fader strip.
			m_rgFaderCur = new int[8];
			m_rgFaderPrev = new int[8];
			m_rgNullFader = new sbyte[8];
			m_rgFaderAutomation = new int[8];
			m_idevidIn = -1;
		}
		/// <summary>
		/// May be called with nonexistent device. No effect in this case.
		/// </summary>
		public static void US428Init()
		{
			int iret;
			// Marks every fader as having no pending value and no automation handler.
			for (int i = 0; i <= 7; i += 1)
			{
				m_rgFaderCur[i] = -1;
				m_rgFaderAutomation[i] = -1;
			}
			int idDevOut = SynthMgr.DevIdOfName("US-428 Control", false, true);
			if (idDevOut != -1)
			{
				m_iPort = SynthMgr.PortOfDevice(idDevOut);
				// If the device has no port yet, one is added and looked up again; failing either
				// step leaves m_port null, so the surface stays inactive.
				if (m_iPort == -1)
				{
					if (!SynthMgr.PortAdd(idDevOut))
					{
						return;
					}

					m_iPort = SynthMgr.PortOfDevice(idDevOut);
					if (m_iPort == -1)
					{
						return;
					}
				}

				SynthMgr.SetPortFlag(m_iPort, 128, true);
				m_port = SynthMgr.GetMidiOutPort(m_iPort);
				if (m_iPort != -1 && m_port != null)
				{
					// fStarted turns true only if every input step returns 0; any failure ends in
					// US428Term, which undoes the output setup.
					bool fStarted = false;
					m_idevidIn = SynthMgr.DevIdOfName("US-428 Control", true, true);
					if (m_idevidIn != -1)
					{
						m_midiIn = g.Midi.GetMidiInPort(out iret);
						if (iret == 0)
						{
							iret = m_midiIn.SetDevIdIn((short)m_idevidIn);
							if (iret == 0)
							{
								iret = m_midiIn.SetInStart((sbyte)1);
								if (iret == 0)
								{
									fStarted = true;
								}
								else
								{
									ErrMgr.DebugAssertFalseUlc(1274);
									LogUtil1.LogEntryCoded(0xb8, 0x2533, iret);
								}
							}
						}
					}
					if (!fStarted)
					{
						LogUtil1.LogEntryCoded(0x4f);
						US428Term();
						return;
					}
					// US428NewSong sets the bank and refreshes every LED group; groups 9 to 12 are
					// then switched off.
					US428NewSong();
					SetLED(9, 0, false);
					SetLED(10, 0, false);
					SetLED(11, 0, false);
					SetLED(12, 0, false);
				}
			}
		}
		public static void US428NewSong()
		{
			// Strips start one past g_fHideTrack1; for example, if it is 1, strip 0 shows track 2.
			m_iTrackBase = SeqMgr.g_fHideTrack1 + 1;
			UpdateLeds(-1);
		}
		/// <summary>
		/// flags uses the same masks as UpdateLeds; for example, 0x1 | 0x2 refreshes only the play
		/// and record LEDs.
		/// </summary>
		public static void US428Alert(int flags)
		{
			UpdateLeds(flags);
		}
		public static void US428Term()
		{
			int i;
			// LEDs are switched off before m_port is cleared because SetLED does nothing once it
			// is null; the input port is released only when the output port was set.
			if (m_port != null)
			{
				MidiOutPort mp;
				mp = m_port;
				if (mp != null)
				{
					for (i = 0; i <= 7; i += 1)
					{
						SetLED(3, i, false);
						SetLED(2, i, false);
						SetLED(4, i, false);
					}

					SetLED(5, 0, false);
					SetLED(6, 0, false);
					SetLED(7, 0, false);
					SetLED(8, 0, false);
					m_port = null;
				}

				if (m_midiIn != null)
				{
					m_midiIn.SetInStart((sbyte)0);
					m_midiIn = null;
				}
			}
		}
		public static void US428HandleMidiEvent(int evkind, int iParm1, int iParm2, int idevidIn)
		{
			string strCueName;
			int idLed;
			int iTrack;
			int curTrack;
			bool fUiEnabled;
			bool fOpen;
			int numTracks;
			// Only events from the opened input device whose evkind has 0xB in bits 12 to 15 are
			// handled; the low byte is the control code and iParm2 the value, nonzero meaning a
			// press for buttons.
			if (idevidIn != m_idevidIn || m_midiIn == null)
			{
				ErrMgr.DebugAssertFalseUlc(1275);
			}
			else if (((uint)evkind & 61440u) != 45056u)
			{
				ErrMgr.DebugAssertFalseUlc(1276);
			}
			else
			{
				switch (evkind & 255)
				{
					// Track mute
					case 0:
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						// For example, base 9 and code 3 give track 12. The action runs only if
						// that track exists and iParm2 has its low bit set, as 127 does and 0 does
						// not.
						iTrack = m_iTrackBase + (evkind & 255);
						if ((((iTrack <= g.Tracks.Count()) ? 1 : 0) & iParm2) != 0)
						{
							fUiEnabled = TrkUtil.TrackUiEnabled(iTrack) == false;
							// UI enabled is flipped with playback paused, and resumed only if
							// DynPause(true) returned true; row 64 is then refreshed.
							fOpen = RecPlay.DynPause(true);
							TrkUtil.SetTrackUiEnabled(iTrack, fUiEnabled);
							UpdateLeds(64);
							if (fOpen)
							{
								RecPlay.DynPause(false);
							}
						}

						break;
					// Select track by pressing Rec (on mixer console)
					case 32:
					case 33:
					case 34:
					case 35:
					case 36:
					case 37:
					case 38:
					case 39:
						// Makes the track UI-enabled and active, passing whether Rec is held.
						curTrack = (evkind & 255) + m_iTrackBase - 32;
						if ((((curTrack <= g.Tracks.Count()) ? 1 : 0) & iParm2) != 0)
						{
							TrkUtil.SetTrackUiEnabled(curTrack, true);
							g.Core.SetTrackActive1(curTrack, m_fRecBtn);
							UpdateLeds(32);
						}

						break;
					// Change volume
					case 64:
					case 65:
					case 66:
					case 67:
					case 68:
					case 69:
					case 70:
					case 71:
						// A value not consumed by realtime capture is stored for US428Timer, which
						// the hook set here will run.
						if (SynthMgr.Us428FaderRealtimeCapture(iParm1 - 64, iParm2) == false)
						{
							m_rgFaderCur[(evkind & 255) - 64] = iParm2;
							Core.SetTimerHook(64);
						}

						break;
					// Aux knobs and codes 53 to 55 are ignored.
					case 48:
					case 49:
					case 50:
					case 51:
					case 53:
					case 54:
					case 55:
						break;
					// Rewind
					case 19:
						// Transport buttons act on press, and their LED follows the button, lit
						// only while held.
						if (iParm2 != 0)
						{
							g.Core.RewindSong();
						}

						idLed = 19;
						SetLED(1, idLed, iParm2 != 0);
						break;
					// Forward
					case 20:
						if (iParm2 != 0)
						{
							// Fast forward jumps to the end of the song.
							PosMgr.SetPosTicksFlags(SeqMgr.TicksDuration(), 1);
						}

						idLed = 20;
						SetLED(1, idLed, iParm2 != 0);
						break;
					// Stop
					case 21:
						if (iParm2 != 0)
						{
							RecPlay.StopButton();
						}

						idLed = 21;
						SetLED(1, idLed, iParm2 != 0);
						break;
					// Play
					case 22:
						// The Play and Record LEDs are not set here; UpdateLeds bits 1 and 2 read
						// them from RecPlay.
						if (iParm2 != 0)
						{
							RecPlay.StartPlaying();
						}

						break;
					// Rec
					case 23:
						if (iParm2 != 0)
						{
							RecPlay.StartRecording(0);
						}

						break;
					// Go to Left loc
					case 24:
						// Go to right loc
					case 25:
						strCueName = "Left";
						if ((evkind & 255) == 25)
						{
							strCueName = "Right";
						}

						// Holding Set stores the locator at the current position, and without it
						// the position jumps to the locator. Either way this acts only on a
						// press.
						if (iParm2 != 0 && m_fSetBtn)
						{
							g.Core.InsertCue(strCueName);
						}
						else if (iParm2 != 0)
						{
							g.Core.SetPosOfCue(strCueName);
						}

						break;
					case 26:
						m_fSetBtn = iParm2 != 0;
						break;
					// Bank Left
					case 16:
						if (iParm2 != 0)
						{
							int numHdTracks;
							// Moves only while base exceeds g_fHideTrack1 + 8, so it never drops
							// below the first visible track; with 0 hidden, base 9 becomes 1 and
							// base 1 stays.
							numHdTracks = SeqMgr.g_fHideTrack1 + 8;
							if (m_iTrackBase > numHdTracks)
							{
								m_iTrackBase -= 8;
								UpdateLeds(-1);
							}
						}

						break;
					// Bank Right
					case 17:
						if (iParm2 != 0)
						{
							numTracks = g.Tracks.Count();
							// Moves only if the next bank's first track exists; with 20 tracks,
							// base 9 becomes 17, but base 17 stays because 25 exceeds 20.
							if (m_iTrackBase + 8 <= numTracks)
							{
								m_iTrackBase += 8;
								UpdateLeds(-1);
							}
						}

						break;
					// Null
					case 40:
						if (iParm2 != 0)
						{
							m_fNull = !m_fNull;
						}

						// While null mode is on, every Null event, release included, clears the
						// null bits; 0xf0 refreshes the null LED and all three strip rows.
						if (m_fNull)
						{
							TestNullFaderSettings();
						}

						UpdateLeds(0xf0);
						break;
					// Rec mode button
					case 41:
						m_fRecBtn = iParm2 != 0;
						break;
					// Solo active track button
					case 42:
						if (iParm2 != 0)
						{
							curTrack = Core.TrackActive();
							fUiEnabled = !TrkUtil.TrackUiSolo(curTrack);
							TrkUtil.SetTrackUiSolo(curTrack, fUiEnabled);
							UpdateLeds(4);
						}

						break;
					case 44:
					case 45:
					case 46:
					case 47:
					case 52:
					case 72:
					case 73:
					case 74:
					case 75:
						break;
					// Pan
					case 77:
						// Values below 64 are steps one way, and 64 and above count down from 128,
						// so 126 adds -2; the total is applied on the next timer tick.
						if (iParm2 < 64)
						{
							m_panChange += iParm2;
							if (m_panChange > 127)
							{
								m_panChange = 127;
							}
						}
						else
						{
							m_panChange = iParm2 + m_panChange - 128;
							if (m_panChange < -127)
							{
								m_panChange = -127;
							}
						}

						Core.SetTimerHook(64);
						break;
					// Data wheel
					case 96:
						// Each event moves one quarter note whatever its step size, and turns
						// arriving while the timer runs are dropped.
						if (m_fInUS428Timer == false)
						{
							if (iParm2 < 64)
							{
								m_posChange = SeqMgr.TicksPerQNote() + m_posChange;
								if (m_posChange > 268435456)
								{
									m_posChange = 268435456;
								}
							}
							else
							{
								m_posChange = m_posChange - SeqMgr.TicksPerQNote();
								if (m_posChange < -268435456)
								{
									m_posChange = -268435456;
								}
							}

							Core.SetTimerHook(64);
						}

						break;
				}
			}
		}
		/// <summary>
		/// Clears every strip's null bits, so their LEDs stay off until the timer recomputes them
		/// from a pending fader value.
		/// </summary>
		public static void TestNullFaderSettings()
		{
			int i;
			for (i = 0; i <= 7; i += 1)
			{
				m_rgNullFader[i] = 0;
			}
		}

		/// <summary>
		/// Runs while hook 64 is set; the guard flag makes nested calls return at once.
		/// </summary>
		public static void US428Timer()
		{
			int val;
			int posTicks = 0;
			if (!m_fInUS428Timer)
			{
				int trackActive;
				int i;
				sbyte bNewFader;
				int curTrack;
				bool fOpenedSong;
				bool fChangedFader;
				bool fSetVolume;
				fSetVolume = false;
				fChangedFader = false;
				fOpenedSong = false;
				m_fInUS428Timer = true;
				if (m_posChange != 0)
				{
					// The new position is clamped at 0, and playback is paused for the move.
					posTicks = PosMgr.GetPosTicks() + m_posChange;
					fOpenedSong= RecPlay.DynPause(true);
					if (posTicks < 0)
					{
						posTicks = 0;
					}
					PosMgr.SetPosTicks(posTicks);
					m_posChange = 0;
				}
				   
				for (i = 0; i <= 7; i += 1)
				{
					if (m_rgFaderCur[i] >= 0)
					{
						fChangedFader = true;
						// A value that changed since the last tick is only copied to m_rgFaderPrev
						// below, so it is applied on the next tick if no newer value arrives.
						if (m_rgFaderCur[i] == m_rgFaderPrev[i])
						{
							// track or fader did not change
							curTrack = m_iTrackBase + i;
							if (curTrack <= g.Tracks.Count())
							{
								// fader still exists
								if (m_fNull)
								{
									// For example, fader 90 against volume 100 gives -10, Sel only
									// (2); 100 gives both (3); 110 gives Rec only (1). LEDs
									// refresh only when the bits change.
									val = m_rgFaderCur[i] - TrkUtil.TrackVol(curTrack);
									bNewFader = 0;
									if (val <= 0)
									{
										bNewFader = (sbyte)NULLFADER_Sel;
									}

									if (val >= 0)
									{
										bNewFader = (sbyte)(bNewFader | NULLFADER_Rec);
									}

									sbyte prev = m_rgNullFader[i];
									m_rgNullFader[i] = bNewFader;
									if (bNewFader != prev)
									{
										UpdateLeds(-1);
									}
								}
								else
								{
									TrkUtil.SetTrackVol(curTrack, m_rgFaderCur[i]);
									fSetVolume = true;
								}

								// Resetting to -1 ends the pending value; the copy below then sets
								// prev to -1 too.
								m_rgFaderCur[i] = -1;
							}
						}
					}

					m_rgFaderPrev[i] = m_rgFaderCur[i];
				}

				if (m_panChange != 0)
				{
					trackActive = Core.TrackActive();
					// curTrack here holds the new pan value, clamped to 0 to 127.
					curTrack = TrkUtil.TrackPan(trackActive) + m_panChange;
					if (curTrack < 0)
					{
						curTrack = 0;
					}
					else if (curTrack > 127)
					{
						curTrack = 127;
					}

					m_panChange = 0;
					TrkUtil.SetTrackPan(trackActive, curTrack);
					Core.InvalidateMixrPict();
				}
				else if (fSetVolume)
				{
					Core.InvalidateMixrPict();
				}
				else if (!fChangedFader)
				{
					Core.ClearTimerHook(64);
				}

				// Playback resumes only if this tick paused it and the new position is before
				// TicksDuration1(7).
				if (fOpenedSong && posTicks < SeqMgr.TicksDuration1(7))
				{
					RecPlay.DynPause(false);
				}

				m_fInUS428Timer = false;
			}
		}
		/// <summary>
		/// irgHandler == -1 (to disable)
		/// </summary>
		public static void Us428AssignFaderAutomation(int iFader, int irgHandler)
		{
			// Fader numbers outside 0 to 7 are ignored here, while Us428GetFaderAutomation indexes
			// the array directly and throws IndexOutOfRangeException for them.
			if (iFader >= 0 && iFader <= 7)
			{
				m_rgFaderAutomation[iFader] = irgHandler;
			}
		}
		public static int Us428GetFaderAutomation(int iFader)
		{
			return m_rgFaderAutomation[iFader];
		}
		public static int DevMidiIn()
		{
			return m_idevidIn;
		}
		public static bool IsUS428Active()
		{
			return m_port != null;
		}
		private static void UpdateLeds(int flags)
		{
			int i;
			int curTrack;
			bool fClruiState;
			bool fEdLock;
			bool fSelected;
			bool fFlagRec;
			bool fFlagSelect;
			bool fFlagClrUi;
			if (m_port != null)
			{
				// Each set bit refreshes one LED group, and nothing is sent while m_port is null.
				if ((flags & 0x1) != 0)
				{
					bool fPlay = RecPlay.IsPlaying();
					SetLED(1, 22, fPlay);
				}

				if ((flags & 0x2) != 0)
				{
					bool fRec = RecPlay.IsRecordingMoreThanVu();
					SetLED(1, 23, fRec);
				}

				if ((flags & 0x4) != 0)
				{
					SetLED(6, 0, TrkUtil.TrackUiSolo(Core.TrackActive()));
				}

				if ((flags & 0x8) != 0)
				{
					int numHdTracks;
					sbyte bLeft;
					sbyte bRight;
					int numTracks;
					numHdTracks = SeqMgr.g_fHideTrack1 + 8;
					// Each bank LED is lit exactly when its button would move the bank, using the
					// same limits as cases 16 and 17.
					bLeft = (sbyte)((m_iTrackBase <= numHdTracks) ? 0 : 1);
					SetLED(7, 0, bLeft != 0);
					numTracks = g.Tracks.Count();
					bRight = (sbyte)((m_iTrackBase + 8 > numTracks) ? 0 : 1);
					SetLED(8, 0, bRight != 0);
				}

				if ((flags & 0x10) != 0)
				{
					SetLED(5, 0, m_fNull);
				}

				// Bits 0x20, 0x40 and 0x80 refresh rows 3, 2 and 4. Strips past the last track are
				// turned off, and in null mode rows 4 and 3 show the Rec and Sel null bits instead
				// of track state.
				if ((flags & 224) != 0)
				{
					fFlagRec = (flags & 32) != 0;
					fFlagSelect = (flags & 64) != 0;
					fFlagClrUi = (flags & 128) != 0;
					for (i = 0; i <= 7; i += 1)
					{
						curTrack = m_iTrackBase + i;
						fEdLock = false;
						fClruiState = false;
						fSelected = false;
						if (curTrack <= g.Tracks.Count())
						{
							fEdLock = TrkUtil.TrackFlag(curTrack, 8);
							fClruiState = TrkUtil.TrackUiEnabled(curTrack) == false;
							fSelected = curTrack == Core.TrackActive();
						}

						if (m_fNull)
						{
							fEdLock = (m_rgNullFader[i] & 0x1) != 0;
							fSelected = ((uint)(m_rgNullFader[i] & 0x2) >> 1) != 0;
						}

						if (fFlagRec != false)
						{
							SetLED(3, i, fSelected);
						}

						if (fFlagSelect != false)
						{
							SetLED(2, i, fClruiState);
						}

						if (fFlagClrUi != false)
						{
							SetLED(4, i, fEdLock);
						}
					}
				}
			}
		}
		private static void SetGlobalLED(int idLed, bool fOn)
		{
			SetLED(1, idLed, fOn);
		}
		private static void SetLED(int idGroup, int idLed, bool fOn)
		{
			Exception exc = null;
			if (m_port != null)
			{
				try
				{
					sbyte bLedOn;
					// 0 == off, 127 == on
					bLedOn = (sbyte)((!fOn) ? 0 : 127);
					// Builds one system-exclusive message framed by 240 and 247, with the LED
					// index sent only for groups below 5. If sysex output cannot be started the
					// message is dropped, and exceptions are logged rather than thrown.
					if (m_port.SetSysexOutStart((sbyte)1) == 0 && m_port.GetSysexOutStart() != 0)
					{
						m_port.SysexOutInit();
						m_port.SysexOutByte((short)240);
						m_port.SysexOutByte((short)78);
						m_port.SysexOutByte((short)0);
						m_port.SysexOutByte((short)18);
						m_port.SysexOutByte((short)idGroup);
						if (idGroup < 5)
						{
							m_port.SysexOutByte((short)idLed);
						}

						m_port.SysexOutByte((short)bLedOn);
						m_port.SysexOutByte((short)247);
						m_port.SysexOutPut();
						m_port.SysexOutWait();
						m_port.SetSysexOutStart((sbyte)0);
						return;
					}
				}

				catch (Exception ex2)
				{
					exc = ex2;
					LogUtil.LogExceptionUlc(8325, exc);
				}
			}
		}
	}
}
