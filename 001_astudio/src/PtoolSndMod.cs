using System;
using System.Drawing;
using IAddins;

namespace astudio
{
    // PtoolSndMod -- the sound module has program on the out port,
    // and exactly one in port for note events.

    public class PtoolSndMod : IPtool
    {
        //// Member variables

        static int C_fileVersion = 1;                   // file format subchunk version
        static string SZ_DefaultSynth = "defsynth";     // token saved for the default synth

        int[] m_rgSampRef;          // sample file ref nums parallel to note #
        int m_cSampRef;             // count of sample reference numbers
        int m_iChan;                // MIDI channel, or -1 to respect incoming
        int m_cChannels;            // if (iChan>=0) # of channels to respond to
        int m_iNoteLow;             // lowest note to respond to
        int m_cNotes;               // count of consecutive notes to respond to
        int[] m_rghChan;            // incoming hChan for each outChan

        short m_iSynth;             // synth id (synth #)
        short m_iBankProg;          // Bank & Prog #
        bool m_fVstI;               // true -> synth is VSTi
        short m_iPort1st;           // first synth port used
        short m_iPortLast;          // 1+last synth port used
        short m_iChanPrev;          // last outChan allocated in range
        int m_hTool;                // tool handle passed on state change

        // Creation and Management operations

        //-------------------------------------------------------
        public unsafe virtual void SaveProg(ref object[] rgValues, ref int cValues, int * flagsSaveInOut) {

            // DecodeBankProg splits the packed m_iBankProg so program and bank are saved as
            // separate fields, at indexes 2 and 5.
            int iProg = 0, iBank = 0;

            // decode bank and program
            TrkUtil.DecodeBankProg(m_iBankProg, ref iBank, ref iProg);

            // Saved layout: 0 version, 1 synth token, 2 program, 3 channel, 4 channel count, 5
            // bank, 6 lowest note, 7 note count. In sample mode, 8 and 9 are zero and indexes from
            // 10 hold one entry per note. LoadProg depends on this exact order.
            rgValues[0] = 1;    // file format subchunk version
            // A default-synth module (a synth with bank/program -1) is saved as the default-synth
            // token instead of by name, so loading picks whatever synth is default at that time.
            if (m_iBankProg == -1 && m_iSynth != -1) {
                rgValues[1] = AsBase.StrUtl.Quote(SZ_DefaultSynth);
            } else {
                rgValues[1] = AsBase.StrUtl.Quote(SynthMgr.GetSynthName(m_iSynth));
            }
            // A channel count of 0 is what LoadProg uses to recognise sample mode, so it must be
            // zeroed here whenever samples exist.
            if (m_rgSampRef != null && m_cChannels > 0) {
                // Sound Module with samples takes just 1 out chan.
                m_cChannels = 0;
            }
            rgValues[2] = iProg;
            rgValues[3] = m_iChan;
            rgValues[4] = m_cChannels;
            rgValues[5] = iBank;
            rgValues[6] = m_iNoteLow;
            rgValues[7] = m_cNotes;
            cValues = 8;

            if (m_rgSampRef != null) {

                // Sound Module has fewer saved values, but more appended to list
                rgValues[8] = 0;
                rgValues[9] = 0;    // taken up by editing rectangle
                // LoadProg checks that the total is exactly note count + 10. For example, 128
                // notes saves 138 values.
                cValues = 10;       // have eight default values, plus audioseq rect

                for (int iNote=0; iNote < m_cNotes; iNote++) {
                    // rgValues is passed by ref, so the caller sees the enlarged array. Growing by
                    // 10 leaves room for several more notes before the next resize.
                    if ((cValues+10) > rgValues.Length) {
                        Array.Resize(ref rgValues, cValues + 10);
                    }
                    int sr = (iNote < m_rgSampRef.Length) ? m_rgSampRef[iNote] : -1;
                    if (sr == -1) {
                        // represent no-sample by this token
                        rgValues[cValues] = AsBase.StrUtl.Quote(PageMgr.g_szNone);
                        cValues += 1;
                        continue;
                    }
                    int iPrev;
                    // Finds the first earlier note that uses the same sample reference, so each
                    // sample link is written only once.
                    for (iPrev=0; iPrev < iNote; iPrev++) {
                        if (m_rgSampRef[iPrev] == sr) {
                            break;
                        }
                    }
                    if (iPrev < iNote) {
                        // earlier note is same sample: just use earlier note
                        rgValues[cValues] = iPrev;
                        cValues += 1;
                        continue;
                    }
                    AsSample asSamp = SampleMgr.Sample(sr);
                    // Braces mark a full sample link. LoadProg passes any field it cannot read as
                    // a back reference to LoadSampleFromLinkCst.
                    rgValues[cValues] = ("{" + asSamp.SaveSampleLink(flagsSaveInOut, 2) + "}");
                    cValues += 1;
                } // for each note
            }
        }

        //-------------------------------------------------------
        public virtual bool LoadProg(object[] rgValues, int cValues) {
            int thisFileVer = 0;
            if (!AsBase.Conv.ToInt32(rgValues[0], ref thisFileVer)) {
                return false;
            } else if (thisFileVer == C_fileVersion && cValues >= 5) {

                // get synth
                string szSynth = rgValues[1].ToString();
                if (szSynth == SZ_DefaultSynth) {
                    SetSynth(SynthMgr.GetDefaultSynth());
                } else {
                    SetSynth(SynthMgr.SynthOfName(szSynth));
                }

                int iProg = 0;   // bank/prog where external program used to dwell
                if (!AsBase.Conv.ToInt32(rgValues[2], ref iProg))
                    return false;

                if (!AsBase.Conv.ToInt32(rgValues[3], ref m_iChan))
                    return false;
                if (!AsBase.Conv.ToInt32(rgValues[4], ref m_cChannels))
                    return false;

                int iBank = 0;      // bank/prog where internal program used to dwell
                if (cValues > 5) {
                    if (!AsBase.Conv.ToInt32(rgValues[5], ref iBank))
                        return false;
                    if (cValues > 6) {
                        if (!AsBase.Conv.ToInt32(rgValues[6], ref m_iNoteLow))
                            return false;
                        if (!AsBase.Conv.ToInt32(rgValues[7], ref m_cNotes))
                            return false;
                    }
                }
                // A channel count of 0 means sample mode, matching what SaveProg writes.
                if (m_cChannels == 0) {
                    int cNotes = m_cNotes;

                    // for sound module w/samples, determine  how many sample references
                    if (cNotes < 0 || (cNotes+10) != cValues) {
                        return false;
                    }
                    m_cSampRef = cNotes;
                    m_rgSampRef = new int[cNotes];
                    for (int i=0; i<cNotes; i++) {
                        int iToken = 0;
                        string szField = AsBase.Conv.ToStr(rgValues[i+10]);
                        if (szField == PageMgr.g_szNone) {
                            // Copying the earlier slot makes several notes share one sample
                            // reference instead of loading the sample again.
                            m_rgSampRef[i] = -1;
                        } else if (szField.Length < 4 && AsBase.Conv.ToInt32(rgValues[i+10], ref iToken)) {     // it's a back reference
                            if (iToken<0 || iToken >= i) {
                                return false;   // not defined earlier
                            }
                            m_rgSampRef[i] = m_rgSampRef[iToken];
                        } else {
                            // get reference number for a new instance of sample
                            m_rgSampRef[i] = SampleMgr.AddSample("");
                            if (m_rgSampRef[i] == -1) {
                                // AddSample() failed because out of slots?
                                return false;   // Load method call failed
                            }
                            // This loads both the sample params and sample audio.
                            if (!SampleMgr.Sample(m_rgSampRef[i]).LoadSampleFromLinkCst(szField)) {
                                return false;   // Load method call failed.
                            }
                        }
                    } // for each note
                } else {
                    // not an RIFF sample-oriented audio sequencer file, just a regular one
                    if (m_iChan < -1 || m_iChan >= 16 || m_cChannels < 0) {
                        return false;
                    }
                    m_cSampRef = 0;
                    m_rgSampRef = null;
                    int iChanLast = m_iChan;
                    // Clamps the range to the 16 MIDI channels. For example, channel 14 with 4
                    // channels becomes 2 channels, 14 and 15.
                    if ((iChanLast+m_cChannels) > 16) {
                        m_cChannels = 16 - iChanLast;
                    }
                    m_iBankProg = (short)TrkUtil.BankProg(iBank, iProg);
                    // Synth -1 means the default synth. The bank/program is then set to -1, and
                    // StateChange skips channel assignment.
                    if (m_iSynth == -1) {
                        // Sound module set to use default synth
                        m_iBankProg = -1;
                    }
                }
                return true;
            }
            return false;
        }

        //-------------------------------------------------------
        public virtual bool StateChange(int iStateNew, int hTool) {

            bool ok = true;

            if (iStateNew == (int)EToolState.TOS_playing) {
                // transport state entering play state
                if (m_rgSampRef == null) {
                    // MIDI events are ignored while ports are opened and channels assigned. The
                    // previous setting is restored afterwards rather than forced off.
                    bool fOldIgnoreMidiEvents = SynthMgr.IgnoreMidiEvents;
                    SynthMgr.IgnoreMidiEvents = true;

                    // regular mode
                    m_rghChan = new int[16];
                    if (!m_fVstI) {
                        // open everything, for now
                        for (int port=m_iPort1st; port <= m_iPortLast; port ++) {
                            SynthMgr.MidiOutStart(port);
                        }
                    }
                    int iChan = m_iChan;
                    m_iChanPrev = (short)(iChan);
                    if (m_iBankProg != -1 && iChan != -1) {
                        for (int i=iChan; i < m_cChannels+iChan; i++) {
                            // use synth parameters to specify new module,
                            // which may be shared with other SoundMod tools.
                            if (Performer.AssignSndMod(m_iSynth, i, m_iBankProg, ref m_iPort1st)){
                                // alloc succeeded
                                m_iPortLast = m_iPort1st;
                            } else {
                                // failed: out of resource
                                ok = false;
                                // Stops at the first channel that cannot be assigned. Channels
                                // assigned before it stay assigned, and false is returned.
                                break;  // break out of for-loop
                            }
                        }
                    }
                    SynthMgr.IgnoreMidiEvents = fOldIgnoreMidiEvents;
                }
            } else if (iStateNew == (int)EToolState.TOS_paused) {
                if (m_rgSampRef != null) {
                    // start sample-oriented mixing
                    if (! Wvm.EnableDynMixing(sbyte.MaxValue)) {
                        return false;
                    }
                }
            }
            else {
                // transport state exiting play state
                if (m_rgSampRef != null) {
                    Wvm.EnableDynMixing(0);
                } else {
                    // regular mode
                    for (int port=m_iPort1st; port <= m_iPortLast; port++) {
                        SynthMgr.MidiOutStop(port);
                    }
                    // all off
                    this.InEvent(0, 0, 0, 0, 0);
                    this.InEvent(0, 0, 0xB07B, 0, 0);
                    m_rghChan = null;
                }
            }
            m_hTool = hTool;
            return ok;
        }

        // Property operations

        public virtual void EditProperties() {

            int hSynth = m_iSynth;
            int iBank = m_iBankProg;

            int iOutChanBase = m_iChan;
            int cOutChan = m_cChannels;
            // m_rgSampRef is passed by ref, so the dialog may replace or null it. The count is
            // recomputed from the result.
            bool ok = new DlgSndModProps().ShowDlg(ref hSynth, ref iBank, ref iOutChanBase, ref cOutChan, ref m_iNoteLow, ref m_cNotes, ref m_rgSampRef);
            if (ok) {
                Performer.Modified();
                int[] r = m_rgSampRef;
                m_cSampRef = (r == null) ? 0 : r.Length;
                SetSynth(hSynth);
                m_iBankProg = (short)iBank;
                m_iChan = iOutChanBase;
                m_cChannels = cOutChan;
                // Same 16-channel clamp as in LoadProg.
                if ((cOutChan + iOutChanBase) > 16) {
                    // avoid overrun at end of 16-chan range
                    m_cChannels = 16 - iOutChanBase;
                }
            }
        }

        // Canvas operations

        //-------------------------------------------------------
        public virtual string ToolTipText() {
            return "Sound Module";
        }

        //-------------------------------------------------------
        public virtual void Draw(Graphics canvas, int x, int y) {
            ImgUtil.ImageDraw(canvas, 32, x, y, 1f);
        }

        // Event Triggered operations

        static int IPROP_Chan = 0;  // rw: in channel, or -1 to respond to input
        static int IPROP_cChan = 1; // rw: count of in channel

        static int IPROP_Prog = 2;  // rw: program number

        //-------------------------------------------------------
        public virtual void InEvent(int hChan, int ticks, int evkind , int iParm1,  int iParm2) {
            if (evkind == (int)RmidEvent.rmidiNoteOn || evkind == (int)RmidEvent.rmidiNoteOff) {
                // sound module only reacts to notes it covers
                if (iParm1 < m_iNoteLow || iParm1 >= (m_iNoteLow + m_cNotes)) {
                    // note out of range for this module
                    return;
                }
            }
            // redirect input to a channel allocated to this sound module
            int[] r = m_rgSampRef;
            if (r != null) {
                // sample playback mode
                if (evkind == (int)RmidEvent.rmidiNoteOn) {
                    // The sample array can be shorter than m_cNotes, so its length guards the
                    // index.
                    if (iParm1 < (m_iNoteLow + r.Length)) {
                        Wvm.DynMixSample(r[iParm1 - m_iNoteLow]);
                    }
                }
            } else {
                // regular MIDI playback mode
                // build entries in m_rghChan each time an in channel appears
                //  if we don't block this when module is assigned to chan set,
                //  we scramble the performance of the group of sound modules.
                int outChan=0;
                // Event kind 0 and kinds from control change upward keep out channel 0 and skip
                // the mapping.
                if (evkind < (int)RmidEvent.rmidiControlChange && evkind != 0) {
                    int iChanLoop = m_iChan;
                    if (iChanLoop == -1) {
                        // respond to event regardless of input chan
                        outChan = (evkind >> 8) & 0xF;
                    } else {
                        int cChannels = m_cChannels;
                        if (cChannels > 1) {
                            // find whether the incoming channel is already mapped
                            bool fMapped = false;
                            // m_rghChan is indexed by absolute channel, so the loop runs from
                            // m_iChan up to m_iChan + m_cChannels, never beyond 15 after clamping.
                            for (outChan=iChanLoop; outChan < iChanLoop+m_cChannels; outChan++) {
                                if (m_rghChan[outChan] == hChan) {
                                    fMapped = true;
                                    break; // break out of for-loop
                                }
                            }
                            if (!fMapped) {
                                if (evkind == (int)RmidEvent.rmidiNoteOff) {
                                    ErrMgr.DebugAssertFalseUlc((int)UlcAssert.AStudio_ToolSndMod_c);
                                }
                                // advance to next outChan
                                m_iChanPrev = (short)(m_iChanPrev + 1);
                                if (m_iChanPrev >= m_cChannels + m_iChan) {
                                    m_iChanPrev = (short)m_iChan;
                                }
                                // Overwrites whatever input previously held that out channel.
                                m_rghChan[m_iChanPrev] = hChan;
                                outChan = m_iChanPrev;
                            }
                        } else {
                            // Everything goes on the module's channel, no bank select
                            outChan = m_iChanPrev;        // leave outChan at value assigned earlier
                        }
                    }
                }

                int msec = 0;
                // Ticks of 0 or less mean no delay.
                if (ticks > 0)
                    msec = SeqMgr.MsecOfTicksInt(ticks);

                for (int port=m_iPort1st; port <= m_iPortLast; port++) {
                    // Event kind 0 is always queued through MidiOutEventLater, even with no delay.
                    if (msec == 0 && evkind!=0) {
                        // output now
                        SynthMgr.MidiOutEvent(port, evkind, outChan, iParm1, iParm2, 0);
                    } else {
                        // output later
                        SynthMgr.MidiOutEventLater(port, msec, evkind, outChan, iParm1, iParm2);
                    }
                }
            }
        }

        // Cursor operations

        //-------------------------------------------------------
        public virtual int HitTest(int x, int y) {
            // The icon is 32x32. 0 means outside, 1 means the top bar (x 11..19, y below 10), and
            // 100 means the body.
            if ((x >= 32) || (y >= 32)) {
                return 0;
            } else if (((11 <= x) && (x <= 19)) && (y < 10)) {
                return 1;   // top bar
            } else {
                return 100;// middle
            }
        }


        // Plug operations

        //-------------------------------------------------------
        public virtual void PlugXY(int iPlug, ref int x, ref int y) {
            // Only plug 1, the input, exists. -1, -1 reports a missing plug.
            if (iPlug == 1) {
                // input plug
                x = 15;
                y = 8;
            } else {
                x = -1; // no such plug
                y = -1;
            }
        }

        // Clone operations

        //-------------------------------------------------------
        public virtual IPtool NewRuntimeInstance() {
            return new PtoolSndMod();
        }

        // Miscellaneous operations

        //-------------------------------------------------------
        public virtual int GetFlags() {
            return 0;
        }

        //-------------------------------------------------------
        public virtual void TimerHook() {
        }

        //-------------------------------------------------------
        public PtoolSndMod() {
            m_rghChan = null;
            m_rgSampRef = null;
            m_cSampRef = 0;
            SetSynth(SynthMgr.GetDefaultSynth());
            // Starts with program 0 in the synth's active bank.
            m_iBankProg = (short)TrkUtil.BankProg(SynthMgr.SynthBankActive(m_iSynth), 0);
            m_iChan = Performer.AllocChan();
            m_cChannels = 1;
            m_iNoteLow = 0;
            // 128 notes from note 0 cover the full MIDI note range 0..127.
            m_cNotes = 128;
        }


        //-------------------------------------------------------
        public virtual void DisposeTool() {
            if (m_rgSampRef != null) {
                // free each sample reference by this tool
                for (int i = m_rgSampRef.Length-1; i>=0; i--) {
                    int n = m_rgSampRef[i];
                    if (n != -1) {
                        SampleMgr.DeleteIfUntitled(n);
                        SampleMgr.UnloadSample(n);
                    }
                }
            }
        }

        //
        // Implementation helpers.
        //

        private void SetSynth(int iSynth) {
            m_iSynth = (short)iSynth;
            m_fVstI = DXUtil.SynthIsVsti(iSynth);

            // For simplicity, udpates m_iPort1st and m_iPortLast each time synth
            // assignment is changed.  Port indexing is always somewhat in flux.
            m_iPort1st = 0;
            // Synth -1 spans every port, 0..PortCount-1. A specific synth narrows the range to its
            // single port.
            m_iPortLast = (short)(SynthMgr.PortCount()-1);
            if (iSynth != -1) {
                // A specific synth is being used in this SM.
                short p = (short)SynthMgr.PortOfSynth(iSynth);
                m_iPort1st = p;
                m_iPortLast = p;
            }
        }
    }
}
