using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using AsBase;
using AsNative;
using IAddins;
using IAddins2;

namespace astudio
{
    // library of functions that operate on synths and midi ports

    // There are 16 'rgPort' entries. Externally, a port is an int (0-15). Internally, it's a PortClass, a non-COM class created by AS
    // each PortClass has its own vst for MIDI input (optional)
    // each PortClass has its own IMidiOutPort for MIDI output

    // There are 0-15 'rgSynth' entries. Externally, a synth is an ISynth COM interface object created by a 'provider' 
    // each ISynth interface object was created with knowledge of an IMidiOutPort, which is then responsible for output

    public partial class SynthMgr
    {
        private const int c_cAddSynths = 5;

        //////////////////////////////////////////////////////////
        //
        //  Synths and Midi Port encapsulation section
        //
        //////////////////////////////////////////////////////////

        // this function creates a single instance of a given class of synth
        // it's called by startup code to create the required synths
        // fails if the Midi engine hasn't been initialized i.e. there aren't
        // any midi ouput ports.
        public static bool SynthEnableSingleInstance(int iClass)
        {
            if (-1 == SynthInstanceOfClassIndex(iClass))
            {
                return (-1 != SynthAddInstance(iClass, (iClass >= 0) ? m_rgSynthClass[iClass].strClassname : null, 0, ""));
            }
            return true;
        }

        //based on work done in SynthRegister
        public static int SynthAddInstance(int iClass, string strSynthName, int iPort, string strPathPatchlib)
        {
            int iSynth = 0;
            bool fReuseSynth = false;
            LogUtil1.LogEntryCoded(19, iClass, iPort, strSynthName, strPathPatchlib);
            if (string.IsNullOrEmpty(strSynthName))
            {
                strSynthName = "";
            }
            string strClassname = "";

            if (iClass >= 0 && iClass < m_cSynthClasses)
            {
                // A new synth needs the MIDI manager add-in, except for the very first synth.
                if (AddinMgr.g_handlerMidiMgr != null || m_cSynths <= 0)
                {
                    // The instance table grows by c_cAddSynths slots at a time, for example from 5
                    // to 10 when a sixth synth is added.
                    if (m_cSynths >= m_ubSynths)
                    {
                        Array.Resize(ref m_rgSynthInst, m_ubSynths + c_cAddSynths);
                        m_ubSynths += c_cAddSynths;
                    }

                    strClassname = m_rgSynthClass[iClass].strClassname;
                    string strNameActual;
                    // When a custom name differs from the class name, the label becomes "<name> of
                    // type <class>", for example "Lead of type GM2". This label is passed to
                    // InitSynth and shown in errors.
                    strNameActual = ((strSynthName ?? "") == "") ? strClassname : strSynthName;
                    if ((strNameActual ?? "") != (strClassname ?? ""))
                        strClassname = strNameActual + " of type " + strClassname;

                    iSynth = m_cSynths;

                    bool fSaved = true;
                    // An internal-synth port holds one synth. Its existing synth slot is reused
                    // and replaced instead of appending a new one.
                    if (PortIsInternalSynth(iPort))
                    {
                        iSynth = ISynthFirstOfPort(iPort);
                        if (iSynth == -1)
                        {
                            iSynth = m_cSynths;
                        }
                        else
                        {
                            RegUtilAs1.DelRegSynthEntry(GetSynthName(iSynth));

                            // if we are reusing an SF2 synth and we have SF2 to load then don't ask if we want to save yet
                            fReuseSynth = (PortIsSfont(iPort) && StrUtl.StrEqualInvCulture(StrUtl.Right(strPathPatchlib, 4), ".SF2"));
                            if (!fReuseSynth)
                            {
                                // ask if it's ok to unload the current instance
                                if (iClass == IClassOfGenMidi2() && string.IsNullOrEmpty(strPathPatchlib))
                                {
                                    strPathPatchlib = ShellUtil.AppPathNoDebug() + "GM2.mlb";
                                }
                                // If the user cancels the save prompt, no synth is created and -1
                                // is returned.
                                fSaved = SynthQuerySave(SynthOfIndex(iSynth));
                            }
                        }
                    }

                    if (fSaved)
                    {
                        LogUtil1.LogEntryCoded(164, iSynth, iPort, strClassname, strPathPatchlib, fReuseSynth);

                        //create or reuse the synth
                        ISynth synth;
                        if (fReuseSynth)
                        {
                            if (iSynth < m_cSynths)
                            {
                                UnbindTracksFromSynth(iSynth);
                            }
                            synth = m_rgSynthInst[iSynth].synth;
                        }
                        else
                        {
                            synth = CreateSynth(iClass, strClassname, iPort, ref strPathPatchlib);
                        }

                        //finish the synth or exit with error
                        if (synth != null)
                        {
                            PageMgr.HourGlass(true);
                            bool fOk;
                            // m_rgPortOut[iPort] is indexed here before the port range test below,
                            // so iPort has to be valid before this call.
                            fOk = synth.InitSynth((IStudio)AddinMgr.g_studio, strClassname, m_rgPortOut[iPort].port, strPathPatchlib);

                            PageMgr.HourGlass(false);
                            if (fOk)
                            {
                                if ((iPort >= 0) && (iPort < m_cPortsOut))
                                {
                                    if (!string.IsNullOrEmpty(strNameActual))
                                    {
                                        synth.SynthName = strNameActual;
                                    }

                                    // Tracks bound to a slot that is being replaced are unbound
                                    // before the new synth takes the slot.
                                    if (iSynth < m_cSynths)
                                    {
                                        UnbindTracksFromSynth(iSynth);
                                    }

                                    // store the synth in a table & create a corresponding port
                                    m_rgSynthInst[iSynth].iClass = (short)iClass;
                                    m_rgSynthInst[iSynth].iPort = (short)iPort;
                                    m_rgSynthInst[iSynth].flags = 0;

                                    // free old synth object if reusing resident synthesizer (e.g. SF2)
                                    if (!fReuseSynth && m_rgSynthInst[iSynth].synth != null)
                                    {
                                        m_rgSynthInst[iSynth].synth = null;
                                    }
                                    m_rgSynthInst[iSynth].synth = synth;
                                    // The count grows only when the synth went into the first free
                                    // slot, not when an existing slot was reused.
                                    if (iSynth == m_cSynths)
                                    {
                                        m_cSynths++;
                                    }

                                    return iSynth;
                                }
                                ErrMgr.MsgWarning1(428, strClassname);
                            }
                        }
                    }
                }
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc((int)UlcDebug.SynthMgr0);
                // strClassname is still empty here, because it is set only after the class index
                // check, so this comparison always passes.
                if (strClassname != "Patch Lib")
                {
                    ErrMgr.MsgAlert1(207, strClassname);
                }
            }

            // release the slot reserved for a new synth
            if (!fReuseSynth && iSynth == m_cSynths)
            {
                m_rgSynthInst[m_cSynths].synth = null;
            }
            return -1;
        }

        // this function calls synth save methods on all modified patch lib banks and waits for completion
        // if fForce is true, the function doesn't make the semantic checks modeled on the standard
        public static bool SaveModifiedPatchLibs(bool fForce)
        {
            int iSynth;
            for (iSynth = 0; iSynth < m_cSynths; iSynth++)
            {
                ISynth synth = SynthOfIndex(iSynth);
                // With fForce every save is skipped, so modified libraries are discarded.
                if (!fForce)
                {
                    // if synth exists and is modified
                    if (synth != null && synth.Modified)
                    {
                        LogUtil1.LogEntryCoded(139, 23725, synth.SynthName);
                        if (!synth.Save())
                            // this call can itself call UI to determine if the lib should be saved (depending on the param)
                            return false;
                    }
                }
            }
            return true;
        }

        // terminate all synths & clear all data.  
        // if fForce is true, this function terminates synths and clears all ui even if data is modified (no semantic checks)
        public static bool SynthsTerm(bool fForce)
        {
            if (!SaveModifiedPatchLibs(fForce))
            {
                return false;
            }

            // close the output log file
            Rtas.CloseMix();

            // Without fForce, libraries are saved but synths and ports stay alive. Only the
            // MIDI-in device name is written to the registry.
            if (fForce)
            {
                if (g.Midi != null)
                {
                    g.Midi.SetStatus((short)midiStatus.Stop);
                }
                Rtas.Term();

                // after saving modified libs, clear the 'modified' bit of all of them
                for (int iSynth = 0; iSynth < m_cSynths; iSynth++)
                {
                    ISynth synth = SynthOfIndex(iSynth);
                    synth.Modified = false;
                }

                // close all synths - this must be done from high synth # to low, since it's the high ones that might disable/delete lower ones
                if (m_cSynths > 0)
                {
                    do
                    {
                        RemoveSynth(m_cSynths - 1, false);
                    }
                    while (m_cSynths > 0);
                }

                // set the midi handler to default per registry
                SetMidiHandler1((int)AsNative.MidiHandler.AppDefined, (int)SetMidiHandlerFlags.CheckMidiInState);

                // remove midi devices from service
                Met.Stop(); // make sure we don't try to output in the middle of closing

                if (g.Midi != null && g.Midi.GetStatus() > 0)
                {
                    Profile.FuncEnter((int)UlcProfMidi0.Active, 0);

                    // stop the midi eng - don't call Met.State, because we're trying to close all synths
                    midiStatus iMidiStatePrev = m_iMidiStatePrev;
                    SetMidiStatus1(midiStatus.Stop);

                    // set the status & button states
                    Core.UpdateTapeButtons();
                    // Only a state past Pause, meaning play or record, needs the wait for pending
                    // output to drain.
                    if (iMidiStatePrev > midiStatus.Pause)
                    {
                        // wait, so stuff stops
                        PageMgr.WaitIgnoreEvents(5);
                    }

                    // initialize the channel map
                    InitChanMap();
                    Profile.FuncExit((int)UlcProfMidi0.Active);
                }

                // remove all ports
                if (m_cPortsOut > 0)
                {
                    do
                    {
                        int iPort;
                        iPort = m_cPortsOut - 1;

                        //stop the port and wait
                        if (IsMidiOutStarted(iPort))
                        {
                            // Stopping is repeated until the port reports stopped, since one stop
                            // call may not close it.
                            do
                            {
                                MidiOutStop(iPort);
                            } while (IsMidiOutStarted(iPort));
                        }

                        //remove all tracks from the current session
                        UnbindTracksFromPort(iPort);

                        //release port com objects
                        if (m_rgPortOut[iPort].port != null)
                        {
                            ((IMidiOutPort)m_rgPortOut[iPort].port).SetDevIdOut(-1);
                        }

                        PageMgr.ReleaseComObject(m_rgPortOut[iPort].pvst);
                        m_rgPortOut[iPort].pvst = null;

                        PageMgr.ReleaseComObject(m_rgPortOut[iPort].port);
                        m_rgPortOut[iPort].port = null;

                        m_cPortsOut = m_cPortsOut - 1;

                    } while (m_cPortsOut > 0);
                }
            }

            // save config info
            RegUtilAs.SetRegSetting(SynthMgr.SZ_R1MidiIn, m_strDevNameMidiInUse);

            return true;
        }

        public static bool AreAllTracksBoundToSynths()
        {
            // Tracks at or below g_fHideTrack1 are not checked. An audio track never needs a port.
            for (int itrk = SeqMgr.g_fHideTrack1 + 1; itrk <= g.Tracks.Count(); itrk++)
            {
                // instrument tracks must be bound to either a port or a synth
                if (TrkUtil.TrackKind(itrk) != TrkTypes.TrkAudio && TrkUtil.TrackPort(itrk) == -1)
                {
                    return false;
                }
            }
            return true;
        }

        public static void RemoveAllSynths()
        {
            // close all synths - this must be done from high synth # to low, since it's the high ones that might disable/delete lower ones
            if (m_cSynths > 0)
            {
                do
                {
                    RemoveSynth(m_cSynths - 1, false);
                } while (m_cSynths > 0);
            }
        }

        public static int SynthIndex(ISynth synth)
        {
            for (int i = 0; i < m_cSynths; i++)
            {
                if (m_rgSynthInst[i].synth == synth)
                {
                    return i;
                }
            }
            // should never happen
            return -1;
        }

        public static int SynthBankNew(ISynth synth, string strName)
        {
            int fdwStatus;
            // A null synth gives a null patchLib, and the next line then throws.
            IPatchLib patchLib = (synth == null) ? null : (IPatchLib)CastUtilAs.PatchLibOfObj(synth.GetPatchLib());

            return patchLib.BankNew(strName, out fdwStatus);
        }
        public static int SynthInstanceOfClassIndex(int iClass)
        {
            // find first instance of that class
            for (int i = 0; i < m_cSynths; i++)
            {
                if (m_rgSynthInst[i].iClass == iClass)
                {
                    return i;
                }
            }
            // class not found
            return -1;
        }

        // to avoid stepping on the effects of modal dialogs, we want to be able to
        // turn to the catalog page after some event processing (related to OnClick) completes
        // hence this function, which sets a flag that is checked from TrkCompose::SelectionChanged
        public static void TurnToCatalogAfterDialog()
        {
            m_fTurnToCatalog = true;
        }

        // send the stored bank/program of each channel to the ports that haven't been synced yet
        public static void SyncPortChanProgs()
        {
            int iMidiPort;
            int iChan, bankprog;
            bool fDidOut = false;
            int iMidiPortOut;

            // This runs once until m_fSynced is cleared. The per-port flag and channel mask then
            // keep each port and channel from being sent twice.
            if (!m_fSynced)
            {
                bool fInhibitSave = m_fIgnoreMidiEvents;
                m_fIgnoreMidiEvents = true;

                // set inhibit saving so we don't save patch changes after this function which would be an error since it could be an early load
                for (iMidiPort = 0; iMidiPort < m_cPortsOut; iMidiPort++)
                {
                    if ((m_rgPortOut[iMidiPort].flags & fMidiOutSynced) == 0)
                    {
                        iMidiPortOut = -1;

                        // for VSTi's cause the FX to synch; 
                        //they independently remember their patches, unlike AS synths
                        if (!DXUtil.PortIsVstiFX(iMidiPort))
                        {
                            for (iChan = 0; iChan < 16; iChan++)
                            {
                                int iChanMask = 1 << iChan;
                                // A channel is marked synced even when it has no stored program
                                // (-1) or no synth, so it isn't checked again.
                                if ((m_rgPortOut[iMidiPort].chanMaskSynced & iChanMask) == 0)
                                {
                                    bankprog = m_rgPortOut[iMidiPort].rgChanBankProg[iChan];
                                    if (bankprog != -1)
                                    {
                                        // if there is a synth for the port, program it (mapper doesn't have one)
                                        if (ISynthFirstOfPort(iMidiPort) != -1 && !IsPortDevDisabled(iMidiPort))
                                        {
                                            MidiOutBankProg(iMidiPort, iChan, bankprog, 0, ref iMidiPortOut);
                                            if (iMidiPortOut != -1 && PortIsExtMidi(iMidiPortOut))
                                            {
                                                fDidOut = true;
                                            }
                                        }
                                    }
                                    m_rgPortOut[iMidiPort].chanMaskSynced |= (short)iChanMask;
                                }
                            }

                            // for output immediately, we want to be able to hear it
                            if (iMidiPortOut != -1)
                            {
                                MidiOutStop(iMidiPortOut);
                            }
                        }
                        m_rgPortOut[iMidiPort].flags |= (short)fMidiOutSynced;
                    }
                }
                m_fSynced = true;
                // After output to external MIDI, events are ignored for a short wait so that
                // devices can apply the program changes.
                if (fDidOut)
                {
                    PageMgr.WaitIgnoreEvents(10);
                }
                m_fIgnoreMidiEvents = fInhibitSave;
            }
        }

        // initialize the midi channel map 
        public static void InitChanMap()
        {
            int i, j;

            bool isModified = SeqMgr.IsSeqModified();

            // From record state upward the stored programs are kept, so a running recording keeps
            // its channel setup.
            if (g.State() < (int)SEQ_STATE.SEQM_RECORD)
            {
                // leave track states the same

                // init the soundprograms
                for (j = 0; j < m_cPortsOut; j++)
                {
                    for (i = 0; i < 16; i++)
                    {
                        m_rgPortOut[j].rgChanBankProg[i] = -1;
                    }
                }
                // Resetting programs is not a user edit, so the document's modified state is
                // restored.
                SeqMgr.SetSeqModifiedTo(isModified);
            }
        }

        // restores the midi channel map from the seq file (io)
        // this call must be made after the seq file is fully digested, so that the track synth references will have been fully
        // resolved.  We use a table of pointers to instantiate references to instruments.
        public static void LoadChanMap()
        {
            int iSynth;
            string strData;
            MidiEvent evChanMap = null;

            int chanSubtype, ichan;
            string strNameSynth;
            int bankprog;
            bool fOldFormat = false;
            int cbEvPar;
            string strNameBank;
            int ibank;
            bool fWarning = false;
            int ireg;
            int iBankMsb, iBankLsb;
            int iZone;
            int cZone;
            int chanZone;
            int pitchMin, pitchMax;
            int transpose;
            ISynth synth;
            bool fRestart;
            bool fRestarted = false;

            bool isModified = SeqMgr.IsSeqModified();

            // Events are read from the first one each pass. A channel map event without the
            // snapshot flag ends the first pass and starts it again once; the second pass
            // reads to the end.
            do
            {
                fRestart = false;
                evChanMap = null;
                while (true)
                {
                    TrkUtil.NextSeqSpecificEvent((int)chunkKind.chSynths, ref evChanMap, (int)chunkKind.chChanMap);
                    if (evChanMap == null)
                        break;
                    // parse the channel map event (could be from an older or newer version)
                    strData = TrkUtil.EvStringParm(evChanMap);

                    // if the length is not what we expect, we might have picked up an event from a newer version of AS
                    cbEvPar = strData.Length;
                    // The synth name is a 15-character field at offset 4, and the bank name is a
                    // 16-character field at offset 19. The expected record length is 66.
                    strNameSynth = StrUtl.Mid(strData, 4, 15).Trim();
                    strNameBank = StrUtl.Mid(strData, 19, 16).Trim();
                    if (cbEvPar != 66)
                    {
                        // Records longer than 67 carry a format flag at offset 66. A value of 1
                        // selects the old layout, which has an explicit bank MSB and LSB for each
                        // channel.
                        if (cbEvPar > 67)
                        {
                            fOldFormat = (StrUtl.IffIn(strData, 66) == 1);
                        }
                    }

                    iSynth = SynthOfName(strNameSynth);
                    if (iSynth == -1)
                    {
                        // Only the first missing synth is reported, and nothing is reported while
                        // a playlist is playing.
                        if (!fWarning && !SeqMgr.IsPlaylistActive())
                        {
                            fWarning = true;
                            if (!SeqMgr.IsPlaylistActive())
                            {
                                ErrMgr.MsgAlert1(268, strNameSynth);
                            }
                        }
                        // For a missing synth whose bank is General MIDI, the first loaded synth
                        // with a General MIDI bank is used instead. Without one, the record is
                        // skipped.
                        if (StrUtl.StrEqualInvCulture(StrUtl.Left(strNameBank, 8), AsK.SZ_GenMidi))
                        {
                            // if the missing synth is gen midi, then use a synth that has a gen midi bank
                            for (ireg = 0; ireg < m_cSynths && iSynth == -1; ireg++)
                            {
                                synth = SynthOfIndex(ireg);
                                for (ibank = 0; ibank < ((synth != null) ? synth.BankCount() : 0); ibank++)
                                {
                                    if (StrUtl.StrEqualInvCulture(StrUtl.Left(GetBankName(ireg, ibank), 8), AsK.SZ_GenMidi))
                                    {
                                        iSynth = ireg;
                                        if (synth != null && ibank >= 0 && ibank < synth.BankCount())
                                        {
                                            ((IPatchLib)CastUtilAs.PatchLibOfObj(synth.GetPatchLib())).GetBankName((short)ibank, out iBankLsb);
                                        }
                                        break;
                                    }
                                }
                            }
                            if (iSynth == -1)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // set the bank/chan info on the synth & track
                    ichan = 0;
                    // Offsets step by 2 from 67 to 97, so 16 channels are read. The program byte
                    // is at offset-33, for example 34 for channel 0.
                    chanSubtype = 67;
                    do
                    {
                        bankprog = StrUtl.IffIn(strData, chanSubtype - 33);
                        // Legacy byte values map to sentinels: 255 becomes -1 (default) and 253
                        // becomes -2 (unused).
                        if (bankprog == 255)
                        {
                            // old style 0xFF for default
                            bankprog = -1;
                        }
                        else if (bankprog == 253)
                        {
                            // old style 0xfd for unused
                            bankprog = -2;
                        }

                        StrUtl.IffIn(strData, chanSubtype - 32);
                        int bank = 0;
                        // Without the old format, bank 0 is used. A bank that is read is built as
                        // MSB*128+LSB and then mapped to the synth's bank index.
                        if (fOldFormat)
                        {
                            // every 4 bytes describes a chan (old format)
                            iBankMsb = StrUtl.IffIn(strData, chanSubtype);
                            iBankLsb = StrUtl.IffIn(strData, chanSubtype + 1);
                            bank = SynthBankOfBankNum(iSynth, iBankMsb << 7 | iBankLsb);
                        }
                        bankprog = TrkUtil.BankProg(bank, bankprog);
                        SetSynthChanBankProg(iSynth, ichan, bankprog, false);
                        ichan = ichan + 1;
                        chanSubtype = chanSubtype + 2;
                    } while (chanSubtype < 67 + 16 * 2);

                    if (!fRestarted && (evChanMap.State & (int)EventState.flSnapshot) == 0)
                    {
                        // start over from the first channel map event
                        fRestart = true;
                        fRestarted = true;
                        break;
                    }
                }
            } while (fRestart);

            evChanMap = null;
            TrkUtil.NextSeqSpecificEvent((int)chunkKind.chSynths, ref evChanMap, (int)chunkKind.chZoneMap);
            if (evChanMap != null)
            {
                do
                {
                    strData = TrkUtil.EvStringParm(evChanMap);

                    // Zone records put the synth name at offset 3 and the zone count at offset 18.
                    // Each zone takes 4 bytes from offset 19: channel, low note, high note and
                    // transpose.
                    strNameSynth = StrUtl.Mid(strData, 3, 15).Trim();
                    cZone = StrUtl.IffIn(strData, 18);

                    // load data into synths/tracks
                    iSynth = SynthOfName(strNameSynth);
                    if (iSynth == -1)
                    {
                        if (!fWarning && !SeqMgr.IsPlaylistActive())
                        {
                            fWarning = true;
                            if (!SeqMgr.IsPlaylistActive())
                            {
                                ErrMgr.MsgAlert1(268, strNameSynth);
                            }
                        }
                    }
                    else
                    {
                        synth = m_rgSynthInst[iSynth].synth;
                        iZone = 0;
                        if (0 < cZone)
                        {
                            cbEvPar = 21;
                            do
                            {
                                chanZone = StrUtl.IffIn(strData, cbEvPar - 2);
                                // Channel 255 means the zone is not bound to any channel (-1).
                                if (chanZone == 255)
                                {
                                    chanZone = -1;
                                }
                                pitchMin = StrUtl.IffIn(strData, cbEvPar - 1);
                                pitchMax = StrUtl.IffIn(strData, cbEvPar);
                                transpose = StrUtl.IffIn(strData, cbEvPar + 1);

                                synth.SetZoneChan(iZone, chanZone);
                                synth.SetZoneNoteLow(iZone, pitchMin);
                                synth.SetZoneNoteHigh(iZone, pitchMax);
                                synth.SetZoneTranspose(iZone, transpose);
                                iZone = iZone + 1;
                                cbEvPar = cbEvPar + 4;
                            } while (iZone < cZone);
                        }
                    }

                    TrkUtil.NextSeqSpecificEvent((int)chunkKind.chSynths, ref evChanMap, (int)chunkKind.chZoneMap);
                } while (evChanMap != null);
            }
            // Loading the map is not a user edit, so the modified state is restored.
            SeqMgr.SetSeqModifiedTo(isModified);
        }

        // saves the midi channel map to the seq file (io)
        public static void SaveChanMap()
        {
            int iSynthT;
            Profile.FuncEnter((int)UlcProfSynth.SaveChanMap);

            // delete all existing midi channel map data
            TrkUtil.DeleteAllSeqSpecificEvents((int)chunkKind.chSynths, (int)chunkKind.chChanMap);

            TrkUtil.DeleteAllSeqSpecificEvents((int)chunkKind.chSynths, (int)chunkKind.chZoneMap);

            for (iSynthT = 0; iSynthT < m_cSynths; iSynthT++)
            {
                string strNameSynth = (iSynthT >= 0 && iSynthT < m_cSynths) ? m_rgSynthInst[iSynthT].synth.SynthName.Trim() : PageMgr.g_szNone;
            }
            Profile.FuncExit((int)UlcProfSynth.SaveChanMap);
        }

        public static bool IsGenMidiBank(string BankName)
        {
            return StrUtl.StrEqualInvCulture(StrUtl.Left(BankName, 8), AsK.SZ_GenMidi);
        }

        // implied recompute on all state related to input & output
        // must be called whenever something has changed 
        // -- mm devices added/removed/enabled/disabled ---- in or out
        // -- this app started/stopped recording
        // -- the current window path changed (requiring some data to become live / not live)
        // -- the active track changed (see CanEchoToActiveTracksSynth)
        // -- a synth was added/removed, or its enabled state changed
        // -- the routings have been changed
        public static void UpdateDefaultMidiHandler()
        {
            bool fSetMidiHandler;

            // The handler is applied again only when none has been set yet (-1). Otherwise the new
            // default takes effect at the next AppDefined request.
            fSetMidiHandler = (GetMidiHandler() == -1);

            // form m_iMidiHandlerDefault
            // determine which default state we should be in
            if (SyncMode.RespondToSlaveStartStop())
            {
                // in this state, we just respond to slave time, we don't send out anything
                m_iMidiHandlerDefault = (int)AsNative.MidiHandler.SyncInput_MidiOut;
            }
            else if (CanEchoToActiveTracksSynth())
            {
                // in this state, keyboard input is echoed to the active track's synth
                m_iMidiHandlerDefault = (int)AsNative.MidiHandler.RtInput_ActiveTracksSynth;
            }
            else if (MidiMacroEnabled())
            {
                m_iMidiHandlerDefault = (int)AsNative.MidiHandler.MacroKeyPad;
            }
            else if ((SeqMgr.SeqSummary() & SeqMgr.MIDI_FEEDBACK_PROBLEM) == 0)
            {
                // no feedback is the default, it is also the mode we use when nobody needs the midi input (e.g. background track capture)
                if (DuplexTest((int)MidiDuplexRequest.DuplexInputRequest | (int)MidiDuplexRequest.DuplexOutputRequest))
                {
                    m_iMidiHandlerDefault = (int)AsNative.MidiHandler.MidiClock;
                }
                else
                {
                    m_iMidiHandlerDefault = (int)AsNative.MidiHandler.MidiClock_MidiOut;
                }
            }
            else
            {
                m_iMidiHandlerDefault = (int)AsNative.MidiHandler.MidiClock;
            }

            if (fSetMidiHandler)
            {
                SetMidiHandler1((int)AsNative.MidiHandler.AppDefined, (int)SetMidiHandlerFlags.CheckMidiInState);
            }
        }

        public static void SetMidiHandler(int iMidiHandlerNew)
        {
            SetMidiHandler1(iMidiHandlerNew, (int)SetMidiHandlerFlags.CheckMidiInState);
        }

        // revert to the default - call after something has changed or an app message has changed
        public static void SetMidiHandlerDefault()
        {
            SetMidiHandler1((int)AsNative.MidiHandler.AppDefined, (int)SetMidiHandlerFlags.CheckMidiInState);
        }

        // call if the midi handler has been set somewhere else - just recheck the MIDI In state
        public static void RefreshMidiHandler()
        {
            SetMidiHandler1(m_iMidiHandler, (int)SetMidiHandlerFlags.RecomputeMidiInState);
        }

        // based on the last state, compute our new state & take appropriate action
        public static void SetMidiHandler1(int iMidiHandlerNew, int flags)
        {
            // Below the stop state nothing is changed, not even m_iMidiHandler.
            if (g.State() >= (int)SEQ_STATE.SEQM_STOP)
            {
                bool fCanEchoToActiveTracksSynthPrev;
                Profile.FuncEnter((int)UlcProfMidi0.SetMidiHandler, iMidiHandlerNew, flags);

                fCanEchoToActiveTracksSynthPrev = m_fCanEchoToActiveTracksSynthPrev;
                string strErrorMsg = null;
                bool fInhibitSave = m_fIgnoreMidiEvents;
                // Reentry only asserts and then skips the recompute; the state fields below are
                // still written with the caller's handler, and the outer call clears
                // m_fInSetMidiHandler before it returns.
                if (m_fInSetMidiHandler)
                {
                    // this means this function was re-entered
                    ErrMgr.DebugAssertFalseUlc((int)UlcDebug.SynthMgr4);
                }
                else
                {
                    m_fInSetMidiHandler = true;

                    // compute what handler we should be in
                    if (iMidiHandlerNew == (int)AsNative.MidiHandler.AppDefined)
                    {
                        if (Performer.IsActive())
                        {
                            iMidiHandlerNew = (int)AsNative.MidiHandler.Performer;
                        }
                        else if (TrkCompose.IsEditFormVisible() || TrkRoll.Active() != null)
                        {
                            iMidiHandlerNew = (int)AsNative.MidiHandler.PianoRollWindow;
                        }
                        else if (Autom.IsViewMixerAutomationActive() || TrkWave.Active() != null)
                        {
                            if (AutomationUtil.ModeUI() >= (int)AutomationMode.Overdubbing &&
                                AutomationUtil.AnyCtrlsAssignedToMidiEvents())
                            {
                                iMidiHandlerNew = (int)AsNative.MidiHandler.PianoRollWindow;
                            }
                        }
                        else
                        {
                            iMidiHandlerNew = m_iMidiHandlerDefault;
                        }
                    }

                    // the midi clock alone never echoes to the active track's synth
                    fCanEchoToActiveTracksSynthPrev = (iMidiHandlerNew != (int)AsNative.MidiHandler.MidiClock) && CanEchoToActiveTracksSynth();

                    // move to new state & invalidate what's required if changed
                    if (iMidiHandlerNew != m_iMidiHandler ||
                        fCanEchoToActiveTracksSynthPrev != m_fCanEchoToActiveTracksSynthPrev ||
                        m_fInvalidateMidiHandler || (flags & (int)SetMidiHandlerFlags.RecomputeMidiInState) != 0)
                    {
                        // compute whether or not we are/aren't ignoring midi in port messages
                        bool fEnableMidiIn;
                        bool fMidiOutRecEnabled = false;
                        bool fIsSoundOutputDataValid;
                        fEnableMidiIn = !(iMidiHandlerNew == (int)AsNative.MidiHandler.MidiClock || iMidiHandlerNew == (int)AsNative.MidiHandler.MidiOutput);
                        if (iMidiHandlerNew == (int)AsNative.MidiHandler.MidiOutput)
                        {
                            if (fCanEchoToActiveTracksSynthPrev || SyncMode.IsSlave() || PageMgr.GetKeyHandler() == (int)PageMgr.KeyHandler.PianoRoll || MidiMacroEnabled())
                            {
                                fEnableMidiIn = true;
                            }
                            if (AutomationUtil.ModeUI() >= (int)AutomationMode.Overdubbing &&
                                AutomationUtil.AnyCtrlsAssignedToMidiEvents())
                            {
                                fEnableMidiIn = true;
                            }
                        }
                        else if (iMidiHandlerNew == (int)AsNative.MidiHandler.MidiClock_MidiOut
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.Performer
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.AppDefinedMidiInPortsRoutOut
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.MidiMgr
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.RtInput_ActiveTracksSynth)
                        {
                            fMidiOutRecEnabled = true;
                        }
                        if (fCanEchoToActiveTracksSynthPrev
                            && (iMidiHandlerNew == (int)AsNative.MidiHandler.PianoRollWindow || iMidiHandlerNew == (int)AsNative.MidiHandler.AutomationWavesEdit || iMidiHandlerNew == (int)AsNative.MidiHandler.SyncInput_MidiOut || iMidiHandlerNew == (int)AsNative.MidiHandler.SyncInput_MidiThru || iMidiHandlerNew == (int)AsNative.MidiHandler.RtInput_MidiOut || iMidiHandlerNew == (int)AsNative.MidiHandler.MidiOutput))
                        {
                            fMidiOutRecEnabled = true;
                        }

                        fIsSoundOutputDataValid = (iMidiHandlerNew == (int)AsNative.MidiHandler.MidiClock_MidiOut
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.Performer
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.AppDefinedMidiInPortsRoutOut
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.MidiMgr
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.RtInput_ActiveTracksSynth
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.AutomationWavesEdit
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.SyncInput_MidiOut
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.SyncInput_MidiThru
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.RtInput_MidiOut
                            || iMidiHandlerNew == (int)AsNative.MidiHandler.MidiOutput);

                        // While recording, all three flags are forced off, so ports opened for
                        // input handling are closed and only the record path drives MIDI.
                        if (g.State() >= (int)SEQ_STATE.SEQM_RECORD)
                        {
                            // no need to play audio or recalc etc b/c recording will start midi eventually
                            fEnableMidiIn = false;
                            fMidiOutRecEnabled = false;
                            fIsSoundOutputDataValid = false;
                        }
                        else
                        {
                            if (MidiRoute.HasMidiRoutings())
                            {
                                fEnableMidiIn = true;
                            }
                            if (fEnableMidiIn)
                            {
                                fIsSoundOutputDataValid = true;
                            }
                        }

                        // This registry bit keeps output enabled for every handler except
                        // MidiClock.
                        if (iMidiHandlerNew != (int)AsNative.MidiHandler.MidiClock && RegUtilAs.TestRegBit(RegUtilAs.RKeyDisableMidiInStates))
                        {
                            fMidiOutRecEnabled = true;
                            fIsSoundOutputDataValid = true;
                        }

                        // The array only grows, so entries for devices that were removed stay
                        // allocated but lie beyond m_cMidiInDevices.
                        if ((flags & (int)SetMidiHandlerFlags.InitChanCountsAndPortInList) != 0)
                        {
                            // init the status of the midi in ports (new devices etc)
                            m_cMidiInDevices = g.HSnd.GetPropInt((int)HOSTSND_PROP.HSP_conInputs);

                            if (m_cMidiInDevices > 0)
                            {
                                if ((m_rgPortIn == null) ||
                                     ((m_rgPortIn.GetUpperBound(0) + 1) < m_cMidiInDevices))
                                {
                                    Array.Resize(ref m_rgPortIn, m_cMidiInDevices);
                                }
                            }
                        }

                        // declare tmp variables to access the structure more efficiently
                        int jDevMidiIn;
                        int hr;
                        MidiInPort port;
                        bool fMidiInError = false;

                        // The loop stops at the first MIDI In device that fails to start or stop,
                        // so later devices keep their previous state until the next recompute.
                        for (jDevMidiIn = 0; jDevMidiIn < m_cMidiInDevices && !fMidiInError; jDevMidiIn++)
                        {
                            port = m_rgPortIn[jDevMidiIn];

                            if (port != null)
                            {
                                bool fMidiInMyDevAndMyMode = fEnableMidiIn;
                                // Without a MIDI manager add-in, only the default input device
                                // listens, unless the handler is MidiMgr.
                                if (AddinMgr.g_handlerMidiMgr == null)
                                {
                                    // tombstones only, no devices
                                    if (jDevMidiIn != m_iDevMidiInDefault && iMidiHandlerNew != (int)AsNative.MidiHandler.MidiMgr)
                                        fMidiInMyDevAndMyMode = false;
                                }
                                else
                                {
                                    // if the user has this turned off we have no way to turn midi in ports on, 
                                    // unless MidiRoute wants this device as a source
                                    if (!IsMidiInDevIdEnabled(jDevMidiIn))
                                        fMidiInMyDevAndMyMode = false;

                                    // override 'off' if there are routings
                                    if (MidiRoute.HasMidiRoutings())
                                    {
                                        if (MidiRoute.MidiInDevIsSourceOfMidiRoute(jDevMidiIn))
                                            fMidiInMyDevAndMyMode = true;
                                    }
                                }

                                if ((port.GetInStart() != 0) != fMidiInMyDevAndMyMode)
                                {
                                    hr = port.SetInStart((sbyte)(fMidiInMyDevAndMyMode ? 1 : 0));
                                    if (hr != 0)
                                    {
                                        fMidiInError = true;
                                        string midiInName = MidiNameIn(jDevMidiIn);
                                        // another app may have stolen it
                                        if (hr == unchecked((int)0x8004101E))
                                        {
                                            ReportDeviceInUse((int)SynthErrorDeviceInUse.InDev, midiInName);
                                        }
                                        else // only display if different from previous or first time
                                            if (m_strDevNameMidiInUse != midiInName)
                                            {
                                                strErrorMsg = RsrcUtl.StringRsrc1((int)UlcSynth.MsgCannotOpenMidiInDevice, midiInName) +
                                                    RsrcUtl.StringRsrc0((int)UlcSynth.ReleaseStudioHints) + "\r\n\r\n" +
                                                    "Error code: " + StrUtl.HexStr(hr);
                                                m_strDevNameMidiInUse = midiInName;
                                            }
                                    }
                                }
                            }
                        }

                        if (!fMidiInError)
                        {
                            // An empty device name means the next failure on any device will be
                            // reported again, even on a device that failed before.
                            m_strDevNameMidiInUse = "";

                            // enable/disable the midi output ports
                            m_fIgnoreMidiEvents = true;
                            // MIDI events are ignored while ports start and stop, so patch changes
                            // produced here are not saved; the previous value is restored at the
                            // end.
                            for (int iPortOut = 0; iPortOut < m_cPortsOut; iPortOut++)
                            {
                                bool fOutputMine = false;
                                bool fInputMine = false; // input mainly means echo
                                if (MidiRoute.PortOutIsTargetOfMidiRoute(iPortOut))
                                {
                                    fOutputMine = true;
                                }
                                else if (!PortIsMapper(iPortOut) &&
                                    !(ISynthFirstOfPort(iPortOut) == -1 && iMidiHandlerNew != (int)AsNative.MidiHandler.MidiMgr && (m_iMidiHandler != (int)AsNative.MidiHandler.MidiMgr || fMidiOutRecEnabled)))
                                {
                                    if (PortMidiThru(iPortOut))
                                    {
                                        if (fIsSoundOutputDataValid)
                                        {
                                            fOutputMine = true;
                                        }
                                        else
                                        {
                                            fInputMine = true;
                                        }
                                    }
                                    else if (fMidiOutRecEnabled)
                                    {
                                        fOutputMine = true;
                                    }
                                    else
                                    {
                                        fInputMine = true;
                                    }

                                    // put back, now that routing by tracks needs it
                                    if (iMidiHandlerNew != (int)AsNative.MidiHandler.MidiClock && (SyncMode.Mode() & 0x10F) == 0x102
                                            && PortIsExtMidi(iPortOut))
                                    {
                                        fOutputMine = true;
                                        fInputMine = false;
                                    }

                                    // we could also here enable/disable based on whether tracks are bound to the ports, since nothing is played otherwise
                                    if (IsPortDevDisabled(iPortOut))
                                    {
                                        fOutputMine = false;
                                    }
                                }

                                if (fOutputMine)
                                {
                                    if (!GetPortFlag(iPortOut, fMidiOutInput) && MidiOutStart(iPortOut))
                                    {
                                        m_rgPortOut[iPortOut].flags |= fMidiOutInput;
                                    }
                                }

                                // for MIDI output devices, we want to control whether to send
                                // what's played on the keyboard by sending the proper controller
                                if (PortIsExtMidi(iPortOut))
                                {
                                    // If the keyboard is not echoed to a synth, local control is
                                    // turned on for external devices so the instrument sounds
                                    // itself. Otherwise it is on only when the port is used for
                                    // input echo.
                                    if (!fCanEchoToActiveTracksSynthPrev)
                                    {
                                        if (IsMidiOutStarted(iPortOut))
                                        {
                                            SetPortLocalControl(iPortOut, -1, true);
                                        }
                                    }
                                    else if (fInputMine || fOutputMine)
                                    {
                                        if (IsMidiOutStarted(iPortOut))
                                        {
                                            SetPortLocalControl(iPortOut, -1, fInputMine);
                                        }
                                    }
                                }

                                // close the port again if it was opened for output before
                                if (fInputMine && iPortOut >= 0 && iPortOut < m_cPortsOut)
                                {
                                    // Bit 5 of the port flags marks a port started here for MIDI
                                    // input handling; only such ports are stopped again, so ports
                                    // opened for playback are left running.
                                    if (((m_rgPortOut[iPortOut].flags >> 5) & 0x01) != 0)
                                    {
                                        if (IsMidiOutStarted(iPortOut))
                                        {
                                            MidiOutStop(iPortOut);
                                        }
                                        else
                                        {
                                            ErrMgr.DebugAssertFalseUlc((int)UlcSynth.MidiInAlreadyClosed);
                                        }
                                        m_rgPortOut[iPortOut].flags &= ~fMidiOutInput;
                                    }
                                }
                            }
                        }
                    }
                }

                m_fIgnoreMidiEvents = fInhibitSave;
                m_iMidiHandler = iMidiHandlerNew;
                m_fCanEchoToActiveTracksSynthPrev = fCanEchoToActiveTracksSynthPrev;
                m_fInvalidateMidiHandler = false;
                m_fInSetMidiHandler = false;
                Profile.FuncExit((int)UlcProfMidi0.SetMidiHandler);
                // The warning is shown only after the reentrancy flag and handler state are reset,
                // so a dialog that pumps messages and calls back in finds a consistent state.
                if (!string.IsNullOrEmpty(strErrorMsg))
                {
                    ErrMgr.MsgWarning0(strErrorMsg);
                }
            }
        }

        // set the current overall channel
        public static void SetChanActiveTrack(int iChan)
        {
            m_iChanActiveTrack = iChan;
        }

        // this is called to determine where to send the active channel MIDI input, when the port & MIDI handler permits
        public static int ChanActiveTrack()
        {
            // Temporary sequences always use channel 0.
            return SeqMgr.InTempSequence() ? 0 : m_iChanActiveTrack;
        }

        // compute whether we are in a mode where we are supposed to 
        // i.e. echo keyboard input to the active tracks synth
        // this function doesn't take the midi handler into effect, SetMidiHandler does that
        public static bool CanEchoToActiveTracksSynth()
        {
            int itrk, iSynth;

            itrk = Core.TrackActive();

            iSynth = TrkUtil.TrackSynth(itrk);
            // This also updates the active track's port. An unbound track or a synth index out of
            // range gives -1.
            m_iPortActiveTrack = (iSynth == -1 || iSynth >= m_cSynths) ? -1 : m_rgSynthInst[iSynth].iPort;
            m_iChanActiveTrack = -1;
            // Echo is blocked when the synth has fSynthEchoNotify set or the track has no specific
            // channel.
            if (m_iPortActiveTrack != -1 && (GetSynthFlags(iSynth) & fSynthEchoNotify) == 0)
            {
                int chan = TrkUtil.TrackChan(itrk);
                if (chan != (int)ChanNotSpecified.kUntargeted)
                {
                    m_iChanActiveTrack = chan;
                }
            }

            return (m_iChanActiveTrack != -1);
        }

        // set whether we should route the active track internal synth to keyboard
        public static void SetCanEchoToActiveTracksSynth(bool fEcho)
        {
            int iSynth;

            iSynth = TrkUtil.TrackSynth(Core.TrackActive());
            // The flag is stored inverted: setting fSynthEchoNotify turns echo off.
            SetSynthFlag(iSynth, fSynthEchoNotify, !fEcho);
        }

        // make sure there's a midi in port to record from, or tell the user how to get one
        // returns true if the caller should not go on recording
        public static bool WarnIfNoMidiIn(int iFunction)
        {
            if (!MidiInEnabled())
            {
                // With exactly one MIDI In device it is turned on silently and recording goes on.
                if (m_cMidiInDevices == 1)
                {
                    // only one device, so just use it
                    if (AddinMgr.g_handlerMidiMgr == null)
                    {
                        Profile.FuncEnter((int)UlcProfMidi0.MidiInDefault, 0);
                        m_iDevMidiInDefault = 0;
                        m_fInvalidateMidiHandler = true;
                        Profile.FuncExit((int)UlcProfMidi0.MidiInDefault);
                    }
                    else
                    {
                        SetMidiDevIdInEnabled(0, true);
                    }
                }
                else if (m_cMidiInDevices > 1)
                {
                    // With several devices the user must pick one, so recording is stopped.
                    DlgMsg.ShowDlgMsg("You need to select the menu View / Synthesizers and enable a MIDI In port to record from.", 0);
                    return true;
                }
                else if (!RegUtilAs.TestRegBit(RegUtilAs.RKeyNoMidiInWarning))
                {
                    DlgMsg dlg = new DlgMsg(130);
                    dlg.AddLine("This computer does not appear to have a soundcard that has a MIDI In port.\r\n" +
                        "This means you cannot record from an external MIDI keyboard.\r\n" +
                        "You can still record the active Instrument track by pressing keys on your\r\n" +
                        "computer keyboard as if they were keys on a piano.\r\n" +
                        "If you want to record an Audio track instead, please change the track type from Instrument to Audio and try again.\r\n\r\n" +
                        "Do you want to record the active track using this computer keys?");
                    bool fCancel = (dlg.ShowFormCentered() == DialogResult.No);
                    if (dlg.DontShowAgainPressed())
                    {
                        RegUtilAs.SetRegBit(RegUtilAs.RKeyNoMidiInWarning);
                    }
                    if (fCancel)
                    {
                        return true;
                    }
                    if (PageMgr.PageActive() != 1)
                    {
                        PageMgr.ShowPageIfNotActive(1);
                    }
                }
            }
            return false;
        }
    }
}
