/*
 * Selection edits for the staff view. Reverse and invert capture undo before changing the track,
 * and invert first takes its settings from a transpose dialog. ForEachSelectedNote walks the
 * track's events from the selection start and sets note flags or volume on each note that
 * qualifies. MyCaptureUndo is the single place that chooses between loop undo and track undo. The
 * nested structs hold per-chord, per-beam, per-clef, per-note, image and lyric values used when
 * the staff is laid out and drawn.
 */
using System;
using System.Drawing;

using AsNative;
using IAddins;
using IAddins2;
using addUtil;


  namespace astudio
  {
		// Class that implements our staff view
    public partial class ViewStaff : IAddins.IViewStaffPrint
    {
        private partial class ChordState {
            public int ina1st;
            public int inaLast;
            public int ina1stTreb;
            public int flagsForceBass;
            public int flagsForceTreb;
            public int xvWidthAccidentalTotal;
            public int inaArpegTop;
            public int inaArpegBottom;
            public float xvArpeg;
        }
        private void ReverseSelection()
        {
            ClefSelected();
            // Undo is captured before TrkReverseEvents so the state before the reversal can be
            // restored.
            MyCaptureUndo("Reverse");
            // m_ticksSelEnd is passed by ref, so the reversal may move the selection end.
            TrkUtil.TrkReverseEvents(m_trk, m_iTrackSave, m_ticksSelStart, ref m_ticksSelEnd);
        }
        private void InvertSelection() {
            DlgTranspose dlg;
            // The defaults apply only while the static flags are still 0. Setting bit 2 makes them
            // nonzero, so later calls keep whatever the dialog last returned, along with its
            // midpoint.
            if (s_dlgTransposeInvertFlags == 0) {
                s_dlgTransposeInvertFlags |= 2;
                s_dlgTransposecInvertMidpoint = 60;
            }
            dlg = new DlgTranspose();
            // Undo is captured and the selection transposed only when ShowDlg returns true, using
            // the midpoint and flags it wrote back through the ref parameters.
            if (dlg.ShowDlg(ref s_dlgTransposecInvertMidpoint, m_iKey, ref s_dlgTransposeInvertFlags)) {
                MyCaptureUndo("Invert");
                TransposeSelection(s_dlgTransposecInvertMidpoint, s_dlgTransposeInvertFlags);
            }
        }

        // Call CaptureUndoTrack with the desired string
        // If track is in a loop, we have to call CaptureUndoLoop INSTEAD,
        // because the layout is manual and will get wiped by CaptureUndo
        private void MyCaptureUndo(string strUndoTip) {
            int nT;
            
            if(m_iLoop == -1)
              nT = 0;
            else
              nT = 1;
              
            // Loop undo and track undo are exclusive. Only the track path also calls
            // LoopMgr.InvalidateTrack, with false.
            if(nT != 0) {
                LoopMgr.CaptureUndoLoop(m_iLoop, strUndoTip);
            } else {
                Undo.CaptureUndoTrack(m_iTrackSave, strUndoTip);
                LoopMgr.InvalidateTrack(m_iTrackSave, false);
            }
        }

        // Apply a shortcut to each selected note (note flags, or volume for -2)
        private void ForEachSelectedNote(int iShortcut, int lParm, bool fCaptureUndo) {
            AsNative.MidiEvent ev;
            int iEvFirst = -1;
            bool fChanged = false;
            int dummy;

            // The walk starts at the first event at or after the raw minimum of the selection
            // start and ends early when there is no such event.
            ev = TrkUtil.TrackFirstEventAtOrAfter1(m_trk, m_ticksSelStartRawMin);
            if (ev == null)
                return;

            // The loop runs until GetKind returns 0xFFFF or EvAdvanceToNextEvent leaves ev null.
            // Only note-on events are acted on.
            while (((AsNative.IMidiEvent)ev).GetKind(out dummy) != 0xFFFF) {
                if (TrkUtil.IsNoteOn(ev)) {
                    // With m_ticksSelEnd at -1 there is no range. Each note's start is quantized
                    // with its duration under the track's note-length flags, and the walk stops at
                    // the first note whose quantized start is past m_ticksSelStart. With a range,
                    // it stops at the first note-on at or after m_ticksSelEndRawMax.
                    if (m_ticksSelEnd == -1) {
                        int ticks = ((AsNative.IMidiEvent)ev).GetTicks(out dummy);
                        int dur = TrkUtil.NoteDuration(ev);
                        m_quant.QuantNote(ref ticks, ref dur, m_flagsNlenForTrack);
                        if (ticks > m_ticksSelStart)
                            break;
                    } else if (((AsNative.IMidiEvent)ev).GetTicks(out dummy) >= m_ticksSelEndRawMax) {
                        break;
                    }
                    int iNote = TrkUtil.NoteOfEvent(ev);
                    // Without a range, every note reached qualifies. With a range, a note
                    // qualifies by its pitch against m_iNoteMidStaff and the selected clef. A note
                    // exactly at m_iNoteMidStaff qualifies if either clef is selected.
                    if (m_ticksSelEnd == -1
                        || (iNote >= m_iNoteMidStaff && (ClefSelected() & CLEFSEL_Top) != 0)
                        || (iNote <= m_iNoteMidStaff && (ClefSelected() & CLEFSEL_Bottom) != 0)) {
                        // Undo is captured at most once, just before the first note is changed.
                        // Callers that capture undo themselves pass false.
                        if (!fChanged) {
                            if (fCaptureUndo)
                                MyCaptureUndo("");
                            fChanged = true;
                        }
                        // Shortcuts 0, 1 and 24 map to flag values 1, 2 and 8. Shortcut -2 sets
                        // volume from lParm instead.
                        int flagsSet = 0;
                        if (iShortcut == 0)
                            flagsSet = 1;
                        else if (iShortcut == 1)
                            flagsSet = 2;
                        else if (iShortcut == 24)
                            flagsSet = 8;

                        if (flagsSet != 0) {
                            // The index is read before the change so that ev can be reloaded from
                            // the track by index afterwards. The walk then continues from the
                            // reloaded event.
                            int iEv = ((AsNative.IMidiEvent)ev).GetIndex(out dummy);
                            int flagsNew = TrkUtil.SetNoteFlagsEv(ev, 11, flagsSet);
                            ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_trk, iEv, ref ev));
                            UpdateRgNoteAttr(iEv, flagsNew);
                        } else if (iShortcut == -2) {
                            int iEv = ((AsNative.IMidiEvent)ev).GetIndex(out dummy);
                            TrkUtil.SetEvNoteVol(ev, iNote, lParm);
                            ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_trk, iEv, ref ev));
                        }
                        // In no-range mode, the index of the first changed note is kept so the
                        // position can be moved to it after the walk.
                        if (m_ticksSelEnd == -1 && iEvFirst == -1)
                            iEvFirst = ((AsNative.IMidiEvent)ev).GetIndex(out dummy);
                    }
                }
                TrkUtil.EvAdvanceToNextEvent(ref ev);
                if (ev == null)
                    break;
            }
            // The file is marked changed only if some note qualified. The position moves only if a
            // first index was kept and still resolves to an event, checked by HrEventOfIndex
            // returning 0.
            if (fChanged) {
                g.Core.FileContentChanged();
                if (iEvFirst != -1 && TrkUtil.HrEventOfIndex(m_trk, iEvFirst, ref ev) == 0)
                    PosMgr.SetPosEvent(ev, false);
            }
        }
    
        partial struct BEAM_ATTR {
            public int ticks0;
            /// <summary>
            /// Each tuplet mask is an sbyte, so it holds at most eight bits.
            /// </summary>
            public sbyte maskDuplets;
            public sbyte maskTriplets;
            public sbyte maskQuintuplets;
            public sbyte maskSeptuplets;
            public sbyte flags;
            public Int16 ina1st;
            public Int16 inaLast;
            public Int16 iStaffMin;
            public Int16 iStaffMax;
        };

        partial struct clefAttr
        {
            public float xvNoteNext;
            public float xvNotePrev;
            public float xvNoteEndPrev;
            public int ticksNotePrev;
            public int ticksOfEndOfNote;
            public bool fPrevUp;
        }

        partial struct NOTEATTR {
            /// <summary>
            /// Raw tick, duration and note fields sit beside separate Q and drawn fields, so one
            /// note keeps several values of the same quantity at once.
            /// </summary>
            public Int32 ticksNoteRaw;
            public Int32 ticksQ;
            public Int32 ticksDrawn;
            public Int32 ticksDurRaw;
            public Int32 ticksDurQ;
            public Int16 iNoteRaw;
            public Int16 iNote;
            public Int16 iStaff;
            public Int16 iStaffOShifted;
            public Int16 iMeasureKind;
            public Int16 accidental;
            public Int16 flagsEv;
            public Int16 flagsForce;
            public Int16 flagsAttr;
            public Int16 flagsNlen; // from accompaniments etc
            public Int16 nlen;   // Quantized, worked out by ScanNotes
            public Int16 iBeam;
            public Single xvStem;
            public Single xvNotehead;
            public Single yvNotehead;        // Y value of note
            public Int32 iTrkEv;             // track index of note
            public Int32 iTrkEvNoteOn;     //track index of note-on, when note is tied note-off
            public Int16 inaTiedToPrev; // if not 0, this tied to note index-1 (makes upstem note with next tied downstem)
            public Int16 xvOffsetAcc;  // extra space needed for accidental
        }

        //****
        // Image save
        partial struct IMG_SAVE {
            public float xj;
            public float yv;
            public float zoomImg;
            public Int16 img;
        }
        struct LYRICATTR
        {
            public bool fLyric;
            public int ticksEvPrev; // previous lyric event ticks
            public int ticksEv;
            public string str;
        }

        partial struct LYRICLINEATTR
        {
            public bool fHyphenBetweenLyrics;
        }
    }
  }
