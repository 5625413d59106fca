using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
	/// <summary>
	/// A static class that manages musical position during recording and playback.
	/// </summary>
	public sealed partial class PosMgr
	{
		/// <summary> Constant</summary>
        public static int SETPOS_None = 0;
		/// <summary> Constant </summary>
		public static int SETPOS_ForceTop = 1;
		/// <summary> Constant</summary>
		public static int STEPF_NoteOn = 1;
		/// <summary> Constant</summary>
		public static int STEPF_NextNoteOn = 2;

		// largest value used on the position scroll
		private const int Int32Max = 0x3FFFFFFF;

		// internal data
		private static bool m_fPosScrollChangingIsOnStack = false;
		private static bool m_fMouseDownWhenScrollChanging = false;
		private static bool m_fSettingCorePosScroll = false;

		private static int	m_ticksScrollMax = 0; // this is the end of the scroll
        private static double m_dScrollUnitsPerTick = 1;
		private static double m_dScrollUnitsPerMsec = 1;

		private static bool m_fUpdatePositionOnStack = false;

		private static int  m_ticksPos; // in ticks
		private static int 		m_lSamplePos; // in sample words
		private static int		m_lSamplePosForce; // in sample words
		private static double 	m_msecPos; // in milliseconds
		private static double 	m_msecPosForce; // in milliseconds
		private static MidiEvent 	m_evPos;
		private static MidiEvent 	m_evPosForce = null;

		private static bool m_fInStepMode = false;

		// cDelay being greater than zero does not update the track position
		// we do not update the interface track positions, because of terrible performance,
		// but we do not prevent the notes from changing, such as by setting thru port notes off
		// Therefore we flag when PosMgr is in a state where it delays updating the per track position
		// The wave form, though, has to be updated because that doesn't involve any mutation, and it provides
		// some (imperfect) feedback that says recording is going.
		private static int m_cDelayUpdatePos = 0;
		// during this we do not even update the wave or track positions
		private static int m_cDelayUpdatePos1 = 0;
		private static int m_iScrollsPerMeasure = 1;

		private static double m_msecRepositionWhenMouseReleased = -1;
		private static int m_ticksRepositionWhenMouseReleased = -1;

		/// <summary>
		/// Static method Init
		/// Initalize the PosMgr.
		/// This is done once when the file is opened
        /// WARNING: must not use MIDI Core in this call.
		/// </summary>
		public static void Init()
		{
			m_dScrollUnitsPerTick = 1;
			m_msecPosForce = -1;
			m_lSamplePosForce = -1;
			m_evPosForce = null;
		}

		/// <summary>
		/// Static method PosScrollChanging
		/// The user changes the PosScroll ctrl, which means the position has to change.
		/// </summary>
		/// <param name="iValNew"> New Scroll position</param>
		/// <param name="fMouseDown"> True if the mouse is down and the user has dragged the scroll </param>
		public static void PosScrollChanging(int iValNew,
			 [In, MarshalAs(UnmanagedType.U1)] bool fMouseDown)
		{
			m_fMouseDownWhenScrollChanging = fMouseDown;
			if (!m_fUpdatePositionOnStack)
			{
				if (PageMgr.IsFormVisible(PageMgr.FORMID_TrkEventList))
				{
					((TrkEventList)PageMgr.FormOf(PageMgr.FORMID_TrkEventList)).
						PosScrollChanging(iValNew);
				}
				else if (PageMgr.IsFormVisible(PageMgr.FORMID_TrkTempo))
				{
					// Resets the factor if FileContentChanged never set it to a positive value, so
					// the division cannot be by zero or give a negative result.
					if (m_dScrollUnitsPerMsec <= 0)
						m_dScrollUnitsPerMsec = 1;
					// The scroll value is converted to msec and rounded to the nearest whole msec.
					// For example, 1234 units at 2 units per msec gives (int)(617 + 0.5) = 617.
					double msec = (int)(iValNew / m_dScrollUnitsPerMsec + 0.5);

					if (msec >= 0)
					{
						double msecMax = SeqMgr.MsecDuration();
						if (msec > msecMax)
							msec = msecMax;
				
						m_msecPosForce = msec;
						// position scroll changing can always move notes off the screen
						SetPosTicksFlags(SeqMgr.TicksOfMsec(msec), 0);
					}
				}
				else
				{
					if (m_dScrollUnitsPerTick <= 0)
						m_dScrollUnitsPerTick = 1;
					int newTicks = (int)(iValNew / m_dScrollUnitsPerTick + 0.5);

					int track = Core.TrackActive();
					if (TrkStaff.IsEditFormVisible())
					{
						TrkStaff trk = TrkStaff.Active(); 
						int ticksDur = TrkUtil.TrackDur(track);
						// Snaps to the nearer of the two staff columns around the tick, but only
						// within one quarter note past the track end and only after the first
						// column.
						if (newTicks <= SeqMgr.TicksPerQNote() + ticksDur
							  && trk.TicksOfXv(0) < newTicks)
						{
							int _xv = TrkStaff.Active().XvOfTicks1(newTicks);
							int	_ticksBelow = TrkStaff.Active().TicksOfXv(_xv); // truncate tick offset
							int _ticksAbove = TrkStaff.Active().TicksOfXv1(_xv);
							// On a tie the upper column is kept, because the test uses strict
							// less-than.
							if (Math.Abs(newTicks - _ticksBelow) < Math.Abs(newTicks - _ticksAbove))
							{
								_ticksAbove = _ticksBelow;
							}

							newTicks = _ticksAbove;
						}
					}
					else if (track > 0)
					{
						// Need to be snap the the measure top
						// Otherwise we cannot scroll along with showing a measure boundary line
						newTicks = TrkUtil.TrackMeasureStart(track, newTicks);
					}

					// Suppresses SetCorePosScroll while the user drags, so the scroll bar is not
					// written back with the snapped tick value while the user is moving it.
					m_fPosScrollChangingIsOnStack = true;
					SetPosTicksFlags(newTicks, 0);
					m_fPosScrollChangingIsOnStack = false;
				}
			}
		}

		/// <summary>
		/// Static method SetPosMsecPlayPos
		/// Sets the pos to a msec value that is being played according the the sound card
		/// </summary>
		/// <param name="msecPos"> Msec value to set sound to </param>
		public static void SetPosMsecPlayPos(double msecPos)
		{
			// return while mouse is on freeze playback at mouse point
			// Here I do not make sure ther POS ScrollBar has the mouse
			if (!m_fMouseDownWhenScrollChanging)
			{
				double msec = msecPos;
				if (msecPos >= 0) 
				{
					double msecDur = SeqMgr.MsecDuration();
					if (msecPos > msecDur)
						msec = msecDur;
					m_msecPosForce = msec;
					SetPosTicksFlags(SeqMgr.TicksOfMsec(msec), 0);
				}
			}
		}


		/// <summary>
		/// Static method SetPosTicks0
		/// Sets the pos to time zero
		/// </summary>
		public static void SetPosTicks0()
		{
            m_lSamplePos = 0;
            // Assigns the sample value of 0 to the tick as well, so ticks, samples and msec all
            // start at zero.
            m_ticksPos = m_lSamplePos;
			m_msecPos = 0.0;
			m_evPos = null;
		}

		/// <summary>
		/// Static method SetPosTicks
		/// Sets the pos to a tick value, adjusting the sound, time msec, event and position scroll
		/// </summary>
		/// <param name="ticksPos"> Tick value to set </param>
		public static void SetPosTicks(int ticksPos)
		{
			SetPosTicksFlags(ticksPos, SETPOS_None);
		}


		/// <summary>
		/// Static method SetPosTicksFlags
		/// Sets the pos to a tick value, adjusting the sound, time msec, event and position scroll,
		/// with flags
		/// </summary>
		/// <param name="ticksPos"> Tick value to set </param>
		/// <param name="flags"> SETPOS_None or SETPOS_ForceTop</param>
		public static void SetPosTicksFlags(int ticksPos, int flags)
		{
			Profile.FuncEnter(Profile.func_PosMgr_SetPosTicks_INDEX,
				ticksPos, m_fUpdatePositionOnStack);
			// Are we recursing?
			if (!m_fUpdatePositionOnStack)
			{
                // Position changes are ignored once the state is past State_Loaded; the state
                // comparison is ordered.
                if (g.State() <= PosPlay.State_Loaded)
                    // WARNING the pos call can be called before any tracks/ticks are loaded,
                    // such as by LoopMgr as the positions are restored
                    // It'll just mean the end of some ties goes unset, but gotta live with that
                {
                    // A negative tick is a caller error; it is asserted and clamped to 0.
                    if (ticksPos < 0)
                    {
                        ErrMgr.DebugAssertFalseUlc(1464);
                        ticksPos = 0;
                    }

                    int track = Core.TrackActive();

                    if (m_evPos != null && (m_evPos.State & MidiEvent.flagValid) == 0)
                    {
                        m_evPos = null; // make a weak ref
                    }

                    // Forcing the top at tick 0 pins msec to exactly 0 rather than to a value
                    // converted from ticks.
                    if (ticksPos == 0 && (flags & SETPOS_ForceTop) != 0)
                        m_msecPosForce = 0.0;

                    // Work happens only when the tick changes or a msec or sample position was
                    // forced; a forced value must still be applied even when the tick is
                    // unchanged, because two msec values can round to the same tick.
                    if (m_ticksPos != ticksPos || m_msecPosForce != -1 || m_lSamplePosForce != -1)
                    {
                        int ticksPosMax;

                        // Tick positions hereafter stop at the end of the track editor or other windows
                        // if they are out of range
                        if (!PageMgr.IsFormVisible(PageMgr.FORMID_TrkMidiInEntry))
                        {
                            if (!TrkCompose.IsEditFormVisible()
                                 || !TrkCompose.IsEditingLoop()
                                 )
                            {
                                ticksPosMax = SeqMgr.TicksDuration();
                                ticksPosMax = SeqMgr.TicksPerQNote() + ticksPosMax;

                                if (ticksPos > ticksPosMax)
                                    ticksPos = ticksPosMax;
                            }
                        }
                        m_ticksPos = ticksPos;

                        // update the other time dimensions
                        if (m_msecPosForce == -1)
                        {
                            m_msecPos = SeqMgr.MsecOfTicks(ticksPos);
                        }
                        else
                            m_msecPos = m_msecPosForce;
                        if (m_lSamplePosForce == -1)
                            m_lSamplePos = SeqMgr.SamplesOfMsec(m_msecPos);
                        else
                            m_lSamplePos = m_lSamplePosForce;

                        if (m_evPosForce == null)
                            UpdateEvPos();
                        else
                            m_evPos = m_evPosForce;

                        if (RecPlay.IsPlayingOrRecording() && !SeqMgr.InTempSequence())
                        {
                            EnsureValidEvent();
                            // In step mode, reaching tick 0 during playback advances to the first
                            // note. The top-forcing flag is then cleared, because the step has
                            // already set the position.
                            if (m_ticksPos == 0 && m_fInStepMode)
                            {
                                AdvanceOneStep(PosMgr.STEPF_NoteOn);
                                flags &= ~SETPOS_ForceTop;
                            }
                        }

                        // update player position, but do not disturb during playback gracenotes & tied note handling
                        // providing a new pos mid play will update the limits improperly due to badly readjusting for the tempo changes
                        if (m_fMouseDownWhenScrollChanging // dragging the scrollbar
                            && RecPlay.IsPlaying() && !RecPlay.IsRecordingMoreThanVu()
                            // good to be able to see recording thruport, but don't want
                            // to do it to wav files
                            )
                        {
                            // While the scroll bar is dragged during playback, the new position is
                            // only remembered; the player is moved once, after the mouse is
                            // released. The next call with the mouse up takes the branch below.
                            m_msecRepositionWhenMouseReleased = m_msecPosForce;
                            m_ticksRepositionWhenMouseReleased = m_ticksPos;
                        }
                        else if (m_msecRepositionWhenMouseReleased != -1
                            || m_ticksRepositionWhenMouseReleased != -1)
                        {
                            // The player is paused around the jump so the clock is set to the new
                            // sample without the player advancing in between.
                            RecPlay.DynPause(true);
                            
                            if (m_ticksRepositionWhenMouseReleased != -1)
                                m_ticksPos = m_ticksRepositionWhenMouseReleased;
                            if (m_msecRepositionWhenMouseReleased != -1)
                            {
                                m_msecPos = m_msecRepositionWhenMouseReleased;
                                // Keeps the exact msec from the drag instead of re-deriving it
                                // from ticks, since a round trip through ticks would shift it
                                // slightly.
                                m_msecPosForce = m_msecPos; // otherwise there is rounding incorrectness
                            }
                            else
                                m_msecPos = SeqMgr.MsecOfTicks(m_ticksPos);

                            m_lSamplePos = SeqMgr.SamplesOfMsec(m_msecPos);

                            m_msecRepositionWhenMouseReleased = -1;
                            m_ticksRepositionWhenMouseReleased = -1;

                            // force the clock system to move
                            g.HSnd.ClockSetParam(HostSound.WE_CLK_SET_SAMPLE, m_lSamplePos);
                            RecPlay.DynPause(false);
                        }
                        bool fForceTop = ((flags & SETPOS_ForceTop) != 0);
                        UpdatePosition(fForceTop);
                    }
                }
			}
            // The force values are one-shot: they are cleared on every exit, including recursion
            // and early outs, so a force set by a caller never leaks into a later, unrelated
            // position change.
            m_msecPosForce = -1;
            m_lSamplePosForce = -1;
            m_evPosForce = null;
			Profile.FuncExit(Profile.func_PosMgr_SetPosTicks_INDEX);
		}  // SetPosTicks

		/// <summary>
		/// Static method SetPosSample
		/// Sets the pos to a sample value, adjusting the other dims
		/// </summary>
		/// <param name="lSample"> Sample value to set</param>
		/// <param name="fForceTop"> True if the view is to be forced to top </param>
		public static void SetPosSample(int lSample,
			[In, MarshalAs(UnmanagedType.U1)] bool fForceTop)
		{
			int ticksPos;
			double msec;
			int lSampleDur = SeqMgr.SamplesDuration();
			// The stored sample position is clamped to the sample duration, but msec is computed
			// from the unclamped sample and clamped separately to the msec duration.
			if (lSample > lSampleDur)
				m_lSamplePosForce = lSampleDur; // for the zoom out visitor
			else
				m_lSamplePosForce = lSample;
			msec = SeqMgr.MsecOfSamples(lSample);
			// A negative msec means there is no valid conversion; nothing is changed, and the
			// sample force stays set until the next SetPosTicksFlags call clears it.
			if (msec >= 0)
			{
				double msecMax = SeqMgr.MsecDuration();
				if (msec > msecMax)
					msec = msecMax;
				
				m_msecPosForce = msec;
				ticksPos = SeqMgr.TicksOfMsec(msec);
				SetPosTicksFlags(ticksPos, fForceTop ?  SETPOS_ForceTop : SETPOS_None);
			}
		}

		/// <summary>
		/// Static method SetPosMsec
		/// Sets the pos to a msec value, adjusting the other dims
		/// </summary>
		/// <param name="msec"> Msec value to set</param>
		/// <param name="fForceTop"> True if the view is to be forced to top </param>
		public static void SetPosMsec(double msec,
			[In, MarshalAs(UnmanagedType.U1)] bool fForceTop)
		{
			if (msec >= 0)
			{
				double msecMax = SeqMgr.MsecDuration();
				if (msec > msecMax)
					msec = msecMax;
                m_msecPosForce = msec; // for the zoom out visitor
				int ticksPos = SeqMgr.TicksOfMsec(msec);
				SetPosTicksFlags(ticksPos, fForceTop ?  SETPOS_ForceTop : SETPOS_None);
			}
		}  //SetPosMsec




		/// <summary>
		/// Static method SetPosEvent
		/// Sets the pos to an event, adjusting the other dims
		/// </summary>
		/// <param name="ev"> Event value to set</param>
		/// <param name="fForceTop"> True if the view is to be forced to top </param>
		public static void SetPosEvent(MidiEvent ev,
			[In, MarshalAs(UnmanagedType.U1)] bool fForceTop)
		{
			// Unlike the tick setters, this writes the fields directly and skips the
			// end-of-sequence clamp and the playback repositioning.
			if (!m_fUpdatePositionOnStack)
			{
				if (ev == null)
                {
					m_evPos = null;
                    m_ticksPos = 0;
                }
				else
				{
					// Stores a clone, so later changes to the caller's event do not move the
					// position.
					ErrMgr.MsgIfHresult(ev.Clone(out m_evPos));
                    int unused;
                    m_ticksPos = m_evPos.GetTicks(out unused);
				}
				
				m_msecPos = SeqMgr.MsecOfTicks(m_ticksPos);
				m_lSamplePos = SeqMgr.SamplesOfMsec(m_msecPos);

				UpdatePosition(fForceTop);
			}
		}

		/// <summary>
		/// Static method SetPosEventAndTime
		/// Sets the pos to an event with a tick, adjusting the other dims
		/// </summary>
		/// <param name="ev"> Event value to set</param>
		/// <param name="ticksPos"> ticks value to set</param>
		/// <param name="fForceTop"> True if the view is to be forced to top </param>
		public static void SetPosEventAndTime(MidiEvent ev, int ticksPos,
				[In, MarshalAs(UnmanagedType.U1)] bool fForceTop)
		{
			// The event is used as is in SetPosTicksFlags instead of being searched for by tick.
			m_evPosForce = ev;
			SetPosTicksFlags(ticksPos, fForceTop ?
                                PosMgr.SETPOS_ForceTop
                                : PosMgr.SETPOS_None);
		}

		public static void SetPosEvAtOrAfterTicksPos()
		{
			// Clearing the event makes EnsureValidEvent search again for the first event at or
			// after the current tick.
			m_evPos = null; // if its there, this will work, if its not, we want to move to after the event
			EnsureValidEvent();
		}

		/// <summary>
		/// Static method SetPosMouseWheel
		/// Moves the position by the mouse wheel, one small scroll change per wheel notch
		/// </summary>
		/// <param name="e"> The mouse wheel event </param>
		public static void SetPosMouseWheel(MouseEventArgs e)
		{
			// One standard wheel notch of 120 moves one SmallChange. Wheel up, with a positive
			// delta, moves the position back.
			double dChange = g.Core.PosScroll.SmallChange * e.Delta / 120.0;
			double dPos = g.Core.PosScroll.Value - dChange;
			if (dPos < 0)
				dPos = 0;
			else if (dPos > Int32Max)
				dPos = Int32Max;

			if (m_dScrollUnitsPerTick <= 0)
				m_dScrollUnitsPerTick = 1;
			SetPosTicksFlags((int)(dPos / m_dScrollUnitsPerTick + 0.5), SETPOS_None);
		}

		/// <summary>
		/// Static method UpdatePosition
		/// Update the other dimensions after something has been set
		/// </summary>
		/// <param name="fForceTop"> True if the view is to be forced to top </param>
		public static void UpdatePosition(
			[In, MarshalAs(UnmanagedType.U1)] bool fForceTop)
		{
			Profile.FuncEnter(Profile.func_SetActiveTime_INDEX,
				m_cDelayUpdatePos, m_cDelayUpdatePos1);

			// Counter 1 blocks all updates. The plain counter blocks only updates that do not
			// force the view to the top, so ordinary position moves are buffered while updates are
			// delayed.
			if (m_cDelayUpdatePos1 == 0)
			if (m_cDelayUpdatePos == 0
				|| fForceTop
				)
			{
				// Marks the update as in progress so that SetPosTicksFlags, SetPosEvent and
				// PosScrollChanging ignore calls made back into PosMgr by the views.
				m_fUpdatePositionOnStack = true;
				
				if (Core.TrackActive() > 0)
				{
					// ensure the event is valid

					// on playtonote, the event may have been deleted, and then the
					// player tries to do an extra unit, find the time after that, and crashes
					EnsureValidEvent();

					MDI.UpdatePosition(fForceTop);  // for decentralized functionality             
				}

				// force the clock system to move.  Needed for a smoother updating of the position
				if (!RecPlay.IsPlayingOrRecording()
					&& !RecPlay.GetDynPaused()
					)
					g.HSnd.ClockSetParam(HostSound.WE_CLK_SET_SAMPLE, m_lSamplePos);

				// update the scroll bars ( which also sets the scroll factor)
				if (!PageMgr.IsFormVisible(PageMgr.FORMID_TrkEventList))
					{
						// Ticks are scaled to scroll units and capped at Int32Max. For example, at
						// 1000 ticks and 2.5 units per tick the scroll value is 2500.
						double t = m_ticksPos * m_dScrollUnitsPerTick;
						if (t > Int32Max)
							t = Int32Max;

						SetCorePosScroll((int)(t)); // int32 is corrected not to max on assigning to ScrollBar
					}
				
				m_fUpdatePositionOnStack = false;
			}
			
			Profile.FuncExit(Profile.func_SetActiveTime_INDEX);
		}

		/// <summary>
		/// Static method DelayUpdatePos
		/// Increment to delay is used to buffer away position updating, which is annoying on a large score.
		/// Whenever there is a sequence of position changes for what is
		/// effectively just one user event, the delay is used to delay updating the screen.
		/// This is gets Trk doing a lot of offscreen drawing for nothing, and the system,
		/// to write massive amounts of a large bitmap in a second.
		/// </summary>
		public static void DelayUpdatePos()
		{
			m_cDelayUpdatePos++;
			LogUtil1.LogEntryCoded(LogCode.pos_delay_update_pos, m_cDelayUpdatePos);
		}

		/// <summary>
		/// Static method DelayUpdatePos1
		/// Safter cDelayUpdatePos, this also delays the wave form updating
		/// Good for updating a lot of views at once as when loading a file.
		/// </summary>
		public static void DelayUpdatePos1()
		{
			m_cDelayUpdatePos1++;
			LogUtil1.LogEntryCoded(LogCode.pos_delay_update_pos_to_0, m_cDelayUpdatePos1);
		}

		/// <summary>
		/// Static method ResumeUpdatePos
		/// Decrements the update delay counter
		/// </summary>
		public static void ResumeUpdatePos()
		{
			m_cDelayUpdatePos--;
			LogUtil1.LogEntryCoded(LogCode.pos_resume_update_pos, m_cDelayUpdatePos);
		}

		/// <summary>
		/// Static method ResumeUpdatePos1
		/// Decrements the update delay counter for the wave display
		/// </summary>
		public static void ResumeUpdatePos1()
		{
			m_cDelayUpdatePos1--;
			LogUtil1.LogEntryCoded(LogCode.pos_resume_update_pos_to_0, m_cDelayUpdatePos1);
		}

		/// <summary>
		/// Static method AdvanceOneStep
		/// Advance the view to just after the next note
		/// </summary>
		/// <param name="flags"> Advance flags.  One is to include the note at the top</param>
		public static void AdvanceOneStep(int flags)
		{
			// With the staff view, the selection is advanced by a right-arrow key. Otherwise, a
			// note-on after the current tick is stepped to; from a note-on at the current tick, the
			// next note-on with a greater tick is searched for, wrapping to the start of the track
			// once; after a second miss, nothing changes.
			MidiEvent ev = null;
			if (!SeqMgr.InTempSequence())
			{
				ViewStaff viewMain = null;
				if (TrkStaff.Active() != null
					|| TrkTab.Active() != null)
				{
					if (TrkStaff.Active() != null)
					{
						viewMain = TrkStaff.Active().ViewMain();
						if (viewMain == null)
							return; // no point
					}

					{
						int ticks;
						int track = Core.TrackActive();
						
						if ((flags & STEPF_NoteOn) != 0)
						{
							MidiEvent ev1;
							ev1 = TrkUtil.TrackFirstNoteOnAtOrAfter(track, m_ticksPos, false);
							// With STEPF_NoteOn, staying put is enough when a note-on already
							// starts exactly at the current tick.
							if (ev1 != null && ev1.GetTicks(out ticks) == m_ticksPos)
								return; // we're happy with being at the note
						}

						if (viewMain != null)
						{ // Staff view needs to advance selection
							TrkStaff.Active().UpdatePosition(false);
							viewMain.SelectionExtendKeys(VpKeyEv.K_right, 0);
						}
						else
						{
							int	ticksFound;

							ev = TrkUtil.TrackFirstNoteOnAtOrAfter(track, m_ticksPos, false);
							ticksFound = 0;
							if (ev != null)
								ticksFound = ev.GetTicks(out ticks);
							// A note-on after the current tick is the next note itself.
							if (ev != null && ticksFound > m_ticksPos)
							{
								SetPosTicksFlags(ticksFound, 0);
								return;
							}

							// Advance to next event and loop whole track if necessary
							bool fCycled = false;
							int	iTicks;
							while (true)
							{
								if (!TrkUtil.EvAdvanceToNextEvent(ref ev))
								{
									if (fCycled)
										return;
									fCycled = true;
									ticksFound = -1;
									ev = TrkUtil.TrackFirstNoteOnAtOrAfter(track, 0, false);
								}
					
								if (TrkUtil.IsNoteOn(ev))
								{
									iTicks = ev.GetTicks(out ticks);

									// Note-ons at the same tick as the current one, such as chord
									// notes, are skipped. After a wrap, ticksFound of -1 accepts
									// the first note-on.
									if (iTicks > ticksFound)
										break;
								}
							}

							SetPosTicksFlags(iTicks, 0);
						}
					}
				}
			}
		}

		/// <summary>
		/// Static method AdvanceOneStep
		/// Advance the view to just after the next note
		/// </summary>
		public static void AdvanceOneStep()
		{
            if (SeqMgr.IsPlaylistActive())
            {
                RecPlay.StopPlaying(false);
                SeqMgr.PlaylistStartNextSong();
            }
            else
            {
                // Step mode is turned on only for this step and then restored to its earlier
                // value.
                bool fInStepModeOld = m_fInStepMode;
                m_fInStepMode = true;

                AdvanceOneStep(STEPF_NextNoteOn);

                m_fInStepMode = fInStepModeOld;
            }
		}


		/// <summary>
		/// Static method EnsureValidEvent
		/// Make sure event is valid.  If the event is missing, get another one
		/// </summary>
		public static void EnsureValidEvent()
		{
			// Don't keep events around that are invalid
			if (m_evPos != null && (m_evPos.State & MidiEvent.flagValid) == 0)
			{
				m_evPos = null; // make a weak ref
			}

			if (m_evPos == null)
			{
				int track = Core.TrackActive();
				if (track > 0)
				{
					// Falls back to the first event of the track when nothing lies at or after the
					// tick, or when the found event is a null event.
					m_evPos = TrkUtil.TrackFirstEventAtOrAfter(track, m_ticksPos);
					if (m_evPos == null)
					{
						m_evPos = TrkUtil.TrackFirstEvent(track);
					}
                    else
                    {
                        int index;
                        if (m_evPos.GetKind(out index) == ResKindEv.NULL_EV)
                        {
                            m_evPos = TrkUtil.TrackFirstEvent(track);
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Static method SetCorePosScroll
		/// Used to set the position scroll bar
		/// </summary>
		/// <param name="lPos"> Position to set </param>
		public static void SetCorePosScroll(int lPos)
		{
			// The scroll bar is left alone while updates are delayed, while PosScrollChanging is
			// running, or while the mouse holds the bar, so that the bar does not fight the user's
			// drag.
			if (m_cDelayUpdatePos == 0
				&& !m_fPosScrollChangingIsOnStack
				&& !m_fMouseDownWhenScrollChanging
				)

			UiCtrl.SetCtrlValue(g.Core.PosScroll, lPos);
		}

		/// <summary>
		/// Static method GetPosEvent
		/// Get the position event, or null if the position is not an event
		/// </summary>
		/// <returns> Thre returned pos event</returns>
		public static MidiEvent GetPosEvent()
		{
			MidiEvent ev = null;
			if (m_evPos != null)
			{
				if ((m_evPos.State & MidiEvent.flagValid) == 0)
				{
					m_evPos = null; // make a weak ref
				}
				else
				{
					ErrMgr.MsgIfHresult(m_evPos.Clone(out ev));
				}
			}
			return ev;
		}


		/// <summary>
		/// Static method GetPosTicksEv
		/// If the position is an event, get the tick else return 0
		/// </summary>
		/// <returns> Returned position tick value </returns>
		public static int GetPosTicksEv()
		{
			EnsureValidEvent();
			if (m_evPos != null)
			{
                int unused;
				return m_evPos.GetTicks(out unused);
			}
			return 0;
		}

		/// <summary>
		/// Static method GetPosIndexEv
		/// If the position is an event, get the index else return 0
		/// </summary>
		/// <returns> Returned position index value </returns>
		public static int GetPosIndexEv()
		{
			EnsureValidEvent();
			if (m_evPos != null)
			{
                int unused;
				return m_evPos.GetIndex(out unused);
			}
			return 0;
		}


		/// <summary>
		/// Static method SetScrollsPerMeasure
		/// Sets the switch for scrolling the pos a whole measure at zoom 0
		/// </summary>
		/// <param name="iScrollsPerMeasure"> 0 or 1, Sets scrolling pos a whole measure </param>
		public static void SetScrollsPerMeasure(int iScrollsPerMeasure)
		{
			if (m_iScrollsPerMeasure != iScrollsPerMeasure)
			{
				m_iScrollsPerMeasure = iScrollsPerMeasure;
				Core.UpdatePosScroll();
			}
		}

		/// <summary>
		/// Static method FileContentChanged
		/// Converts a file that has changed to the new ticks/msec/sample conversion factor
		/// </summary>
		public static void FileContentChanged()
		{		
			int ticksMax;
			
			int msecMax = 0, ticksDur = 0;
			SeqMgr.GetDuration(SeqMgr.DURF_Forced, ref msecMax, ref ticksDur);

			// make sure not past end
			if (m_ticksPos > ticksDur)
			{
				SetPosTicksFlags(ticksDur, SETPOS_None);
			}
			// The scroll range reaches two 4/4 measures past the end. Ticks are mapped onto 70% of
			// Int32Max, which leaves headroom below the cap.
			ticksMax = SeqMgr.g_iTicksPerMeasure4_4 * 2 + ticksDur;
			m_ticksScrollMax = ticksMax;
			if (ticksMax > 0)
				m_dScrollUnitsPerTick = Int32Max * 0.7 / ticksMax;
			else
				m_dScrollUnitsPerTick = 1;
				
			if (msecMax > 0)
				m_dScrollUnitsPerMsec = Int32Max * 0.7 / msecMax;
			else
				m_dScrollUnitsPerMsec = 1;

			if (m_dScrollUnitsPerTick <= 0)
				m_dScrollUnitsPerTick = 1;

			PosMgr.SetScrollChange1(g.Core.PosScroll, m_dScrollUnitsPerTick);
			Core.UpdatePosScroll();
			
		}

		/// <summary>
		/// Static method SetScrollChange
		/// Sets the small and large changes so that they equal measure divisions
		/// if that is possible, and otherwise halves them until they are less than or equal
		/// to the available scroll
		/// </summary>
		/// <param name="ctrl"> The scroll to set </param>
		public static void SetScrollChange(ScrollBar ctrl)
		{
			SetScrollChange1(ctrl, m_dScrollUnitsPerTick);
		}

		/// <summary>
		/// Static method SetScrollChange1
		/// Sets the small and large changes so that they are the same as an integral number of
		/// factored ticks.  If not, they are halved to a minimum of 1.
		/// Also Forces the scrollbar to redraw and refresh itself (Invalidate)
		/// </summary>
		/// <param name="ctrl">The scroll to set </param>
		/// <param name="dScrollFactor"> The number of ticks per scroll tick </param>
		public static void SetScrollChange1(ScrollBar ctrl, double dScrollFactor)
		{
			int max = ctrl.Maximum;
			double i32;
			double amt, dmax;
			
			double dTicksPerMeasure = SeqMgr.g_iTicksPerMeasure4_4;
			double dScrollUnitsPerTick = m_dScrollUnitsPerTick;
			// The small change starts at one 4/4 measure in scroll units and is halved until it
			// fits within the bar's maximum.
			i32 = dScrollUnitsPerTick * dTicksPerMeasure;
			dmax = max;
			amt = dmax;
			
			if (i32 > amt)
			{
				do 
				{
					i32 *= 0.5;
				} while (i32 > amt);
			}

			if (i32 <= 0)
				i32 = 1;

			ctrl.SmallChange = (int)i32;

			// The large change is four times the small change, but only when twelve small changes
			// still fit within the maximum.
			if (i32 * 12 <= dmax)
				i32 *= 4; // x4 speed scroll

			ctrl.LargeChange = (int)i32;
			ctrl.Invalidate();
		}

		/// <summary>
		/// Static method DonePlayingWave
		/// Called when finished playing.  Get the Msec and use it as the position
		/// </summary>
		public static void DonePlayingWave()
		{
			if (!RecPlay.IsPlayingLocal())
			{
				int lSample;
				lSample = g.HSnd.ClockGetParam(HostSound.WE_CLK_SAMPLE);
				// A clock reading of 0 after a non-zero position is taken to mean the wave ran to
				// its end, so the wave duration is used instead.
				if (m_lSamplePos > 0
					&& lSample == 0)
				{
					lSample = Wvm.SamplesDurationWave();
				}

				// The position only moves forward here, never back.
				if (lSample > m_lSamplePos)
				{
					SetPosSample(lSample, false);
				}
			}
		}
		#region Private Methods
		private static void UpdateEvPos()
		{
			int track = Core.TrackActive();
			if (track > 0)
			{
				bool fIsTempo = TrkUtil.TrackKind(track) == ResKindTrk.TRK_TEMPO;
				if ( ! fIsTempo || ! PageMgr.IsFormVisible(PageMgr.FORMID_TrkTempo))
				{
					if (RecPlay.IsPlayingOrRecording())
					{
						// remove invalids
						if (m_evPos != null)
						{
                            int unused;
                            if (m_evPos.GetKind(out unused) == ResKindEv.NULL_EV
                                || m_evPos.GetTicks(out unused) > m_ticksPos)
							{
								m_evPos = null;
							}
						}
						if (m_evPos == null)
						{
							// A search from one tick earlier, then a walk forward, finds the first
							// event at or after the position. The walk stops at a null event or at
							// the track end.
							m_evPos = TrkUtil.TrackFirstEventAtOrAfter(track, m_ticksPos - 1);
						}
						if (m_evPos != null)
						{
                            int index;
							if (m_evPos.GetTicks(out index) < m_ticksPos)
							{
								do
								{
                                    if (m_evPos.GetKind(out index) == ResKindEv.NULL_EV
										|| ! TrkUtil.EvAdvanceToNextEvent(ref m_evPos))
									{
										break; // break for performance reasons
									}
                                } while (m_evPos.GetTicks(out index) < m_ticksPos);
							}
						}
					}
					else if ( ! SeqMgr.InTempSequence() && ! fIsTempo )
					{
						// search again
						m_evPos = TrkUtil.TrackFirstEventAtOrAfter(track, m_ticksPos);
						if (m_evPos == null)
						{
							ITrack iTrk = null;
							if (track >= 1 && track <= g.Tracks.Count())
								iTrk = g.Tracks[track];
							if (iTrk == null)
							{
								ErrMgr.DebugAssertFalseUlc(1465);
							}
							else
							{
								ErrMgr.MsgIfHresult(iTrk.LastEvent(out m_evPos));
								EnsureValidEvent();
								if (TrkStaff.IsEditFormVisible()
									|| PageMgr.IsFormVisible(PageMgr.FORMID_TrkEntryV)
									|| PageMgr.IsFormVisible(PageMgr.FORMID_TrkEventList)
									// event list positions need to have the nice ticks updated
									)
								{
									// In the staff, entry and event list views, the tick snaps to
									// the last event when the position lies past all events.
									if (m_evPos == null)
										m_ticksPos = 0;
									else
                                    {
                                        int unused;
										m_ticksPos = m_evPos.GetTicks(out unused);
                                    }
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region Accessors
		/// <summary>
		/// Static method GetPosTicks
		/// Access to the private variable m_ticksPos
		/// </summary>
		/// <returns> Position tick </returns>
		public static int GetPosTicks()
		{
			return m_ticksPos;
		}

		/// <summary>
		/// Static method GetPosMsec
		/// Access to the private variable m_msecPos
		/// </summary>
		/// <returns> Position msec </returns>
		public static double GetPosMsec()
		{
			return m_msecPos;
		}

		/// <summary>
		/// Static method GetPosMsecInt
		/// Access to the private variable m_msecPos and casts to nearest long
		/// </summary>
		/// <returns> Position msec, nearest long int</returns>
		public static int GetPosMsecInt()
		{
			return (int)(m_msecPos + 0.5);
		}

		/// <summary>
		/// Static method GetPosSample
		/// Access to the private variable m_lSamplePos
		/// </summary>
		/// <returns> Position sample </returns>
		public static int GetPosSample()
		{
			return m_lSamplePos;
		}

		/// <summary>
		/// Static method ClkPosSamples
		/// Gets the clock position in samples
		/// </summary>
		/// <returns> Returned clock sample position</returns>
		public static int ClkPosSamples()
		{
			return g.HSnd.ClockGetParam(HostSound.WE_CLK_SAMPLE);
		}

		/// <summary>
		/// Static method ClkPosMsec
		/// Gets the clock position in msec
		/// </summary>
		/// <returns> Returned clock msec position</returns>
		public static int ClkPosMsec()
		{
            return g.HSnd.ClockGetParam(HostSound.WE_CLK_MSEC);
		}

		/// <summary>
		/// Static method ClkPosTicks
		/// Gets the clock position in ticks
		/// </summary>
		/// <returns> Returned clock tick position</returns>
		public static int ClkPosTicks()
		{
            return g.HSnd.ClockGetParam(HostSound.WE_CLK_TICKS);
		}

		/// <summary>
		/// Static method ScrollFactor
		/// Access to the private variable m_dScrollUnitsPerTick
		/// </summary>
		/// <returns> TIcks per scroll tick </returns>
		public static double ScrollFactor()
		{
			return m_dScrollUnitsPerTick;
		}

		/// <summary>
		/// Static method GetStepMode
		/// Gets the step mode
		/// </summary>
		/// <returns> True if in step mode </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetStepMode()
		{
			return m_fInStepMode;
		}

		/// <summary>
		/// Static method SetStepMode
		/// Sets the step mode
		/// </summary>
		/// <param name="f"> Step mode </param>
		public static void SetStepMode([In, MarshalAs(UnmanagedType.U1)] bool f)
		{
			m_fInStepMode = f;
		}

		/// <summary>
		/// Static method IsPosScrollChangingIsOnStack
		/// Access to the private variable m_fPosScrollChangingIsOnStack
		/// </summary>
		/// <returns> True if pos scroll changing is on the stack </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsPosScrollChangingIsOnStack()
		{
			return m_fPosScrollChangingIsOnStack;
		}

		/// <summary>
		/// Static method PosScrollOfTicks
		/// Converts ticks to pos scroll position
		/// </summary>
		/// <param name="ticks"> Ticks to convert </param>
		/// <param name="dScrollFactor"> Units per tick</param>
		/// <returns> Converted position scroll </returns>
		public static int PosScrollOfTicks(int ticks, double dScrollFactor)
		{
			double x = ticks * dScrollFactor;
			if (x > Int32Max)
				x = Int32Max;
			// The cast truncates, whereas the scroll handlers round back to ticks. So a round trip
			// can differ from the input by one tick.
			return (int)x;
		}
		
		/// <summary>
		/// Static method PosScrollOfTicks
		/// Converts ticks to pos scroll position at the current scroll factor
		/// </summary>
		/// <param name="ticks"> Ticks to convert </param>
		/// <returns> Converted position scroll </returns>
		public static int PosScrollOfTicks(int ticks)
		{
			double x = ticks * m_dScrollUnitsPerTick;
			if (x > Int32Max)
				x = Int32Max;
			return (int)x;
		}

		/// <summary>
		/// Static method IsUpdatePositionOnStack
		/// Access to the private variable m_fUpdatePositionOnStack
		/// </summary>
		/// <returns> True if update position is on the stack </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsUpdatePositionOnStack()
		{
			return m_fUpdatePositionOnStack;
		}

		/// <summary>
		/// Static method MsecRecStarted
		/// Gets the start position of the ongoing recording
		/// </summary>
		/// <returns> Position of the start of the recording </returns>
		public static int MsecRecStarted()
		{
			return g.HSnd.ClockGetParam(HostSound.WE_CLK_REC_START);
		}
		#endregion
	}
}
