/*
 * Manages the bank/program state and properties of synths and MIDI output ports. Two parallel
 * tables hold the state: m_rgSynthInst (each synth's port index and flag word) and m_rgPortOut
 * (each port's per-channel bank/program, flags, device, VST and rewire bus). A synth index reaches
 * port data through its iPort, and bank/program changes flow from a port channel out to the
 * matching tracks and back into the port table before the port is resynced. Most accessors check
 * the index against m_cSynths or m_cPortsOut and return a neutral value (0, "", -1 or
 * PageMgr.g_szNone) when it is out of range.
 */
using AsBase;
using AsNative;
using System;
namespace astudio
{
    public partial class SynthMgr
    {
        /// <summary>
        /// Opens the patch editor for a synth: a VSTi shows its own properties dialog, any other
        /// synth shows its patch library form modally.
        /// </summary>
        public static void SynthShowPatchlibDialog(int iSynth)
        {
            // An invalid synth index opens nothing and also skips the catalog check at the end.
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return;
            }
            SynthVsti synthVsti = DXUtil.SynthVstiOfIndex(iSynth);
            if (synthVsti != null)
            {
                // The flag is cleared only on the VSTi path; on the patch-library path it keeps
                // whatever value it has when the form closes.
                SynthMgr.m_fTurnToCatalog = false;
                synthVsti.ShowPropertiesDialog();
            }
            else
            {
                System.Windows.Forms.Form synthPatchLibForm = SynthMgr.SynthGetPatchLibForm(iSynth);
                if (synthPatchLibForm == null)
                {
                    return;
                }
                MDI.SetTopLeftWithinMDI(synthPatchLibForm);
                // ShowDialog blocks, so the steps below run only after the form is closed.
                synthPatchLibForm.ShowDialog();
                // An empty song gets a new file first, so the bind step below has tracks to act
                // on.
                if (g.Tracks.Count() == 0)
                {
                    SeqMgr.FileNew();
                }
                SynthMgr.BindUnboundTracksToSynths(iSynth);
            }
            // If the flag is set once the dialog returns, the catalog help page opens in a new
            // window.
            if (SynthMgr.m_fTurnToCatalog)
            {
                PageMgr.ShowHtmlHelpInNewWindow("Catalog");
            }
        }
        /// <summary>
        /// Returns 0 for an out-of-range synth; otherwise the synth object works out the family of
        /// the patch.
        /// </summary>
        public static int GetPatchFamily(int iSynth, int iPatch)
        {
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return 0;
            }
            return SynthMgr.m_rgSynthInst[iSynth].synth.GetPatchFamily(iPatch);
        }
        public static string GetPatchName(int iSynth, int iPatch)
        {
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return "";
            }
            return SynthMgr.m_rgSynthInst[iSynth].synth.GetPatchName(iPatch);
        }
        /// <summary>
        /// Looks the name up by index in the General MIDI name table; the table itself bounds the
        /// index.
        /// </summary>
        public static string PatchNameGenMidi(int iPatch)
        {
            return SynthMgr.m_rgGmPatchName[iPatch];
        }
        /// <summary>
        /// Families come in blocks of eight patches (iPatch &gt;&gt; 3), with four patches
        /// overridden. For example, patch 42 gives table entry 5, patch 104 gives 4, patch 109
        /// gives 9 and patch 110 gives 3.
        /// </summary>
        public static int PatchFamilyGenMidi(int iPatch)
        {
            switch (iPatch)
            {
                case 104:
                case 105:
                    return 4;
                default:
                    switch (iPatch)
                    {
                        case 109:
                            return 9;
                        case 110:
                            return 3;
                        default:
                            return (int)SynthMgr.m_rgGmPatchFamily[iPatch >> 3];
                    }
            }
        }
        /// <summary>
        /// Resolves the synth to its port and delegates. An invalid synth becomes port -1, which
        /// fails the port range check, so the call returns false.
        /// </summary>
        public static bool SetSynthChanBankProg(int iSynth, int iChan, int iBankProgNew, bool fEvenIfNoChange)
        {
            int iPort;
            if (iSynth != -1 && iSynth < SynthMgr.m_cSynths)
            {
                iPort = SynthMgr.m_rgSynthInst[iSynth].iPort;
            }
            else
            {
                iPort = -1;
            }
            return SynthMgr.SetPortChanBankProg(iPort, iChan, iBankProgNew, fEvenIfNoChange);
        }
        /// <summary>
        /// Same synth-to-port resolution as the setter; an invalid synth ends up returning -1.
        /// </summary>
        public static int GetSynthChanBankProg(int iSynth, int iChan)
        {
            int iPort;
            if (iSynth != -1 && iSynth < SynthMgr.m_cSynths)
            {
                iPort = SynthMgr.m_rgSynthInst[iSynth].iPort;
            }
            else
            {
                iPort = -1;
            }
            return SynthMgr.GetPortChanBankProg(iPort, iChan);
        }
        /// <summary>
        /// Sets a port channel's bank/program and pushes it to every track on that channel. It
        /// returns false when no track could take the value. Tracks with port -1 count as being on
        /// every port.
        /// </summary>
        public static bool SetPortChanBankProg(int iPort, int iChan, int iBankProgNew, bool fEvenIfNoChange)
        {
            if (iChan >= 0 && iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                // Alerts below are shown only when no error is already being reported once, so
                // nested failures do not stack message boxes.
                bool fUlc = !ErrMgr.ReportingErrOnce();
                // Bit n is set for track n when the VSTi pass cleared that track's bank/program;
                // only tracks 0 to 31 fit in the mask.
                int trkMaskCleared = 0;
                int iBankProgOld = SynthMgr.m_rgPortOut[iPort].rgChanBankProg[iChan];
                bool fVsti = DXUtil.PortIsVstI(iPort);
                LogUtil1.LogEntryCoded(201, 1, iPort, iChan, iBankProgNew, iPort, iBankProgOld);
                LogUtil1.LogEntryCoded(201, 2, fUlc);
                // A plain port whose value is unchanged returns true without touching any track,
                // unless the caller forces the update. A VSTi port is always processed.
                if (!fEvenIfNoChange && !fVsti && iBankProgOld == iBankProgNew)
                {
                    return true;
                }
                // On a VSTi port, tracks on this channel with a different, set bank/program are
                // reset to -1 so they can take the new value below.
                if (fVsti)
                {
                    for (int iTrk = SeqMgr.g_fHideTrack1 + 1; iTrk <= g.Tracks.Count(); iTrk++)
                    {
                        int iPortTrk = TrkUtil.TrackPort(iTrk);
                        if (((ITrack)g.Tracks[iTrk]).Chan == iChan && (iPortTrk == iPort || iPortTrk == -1))
                        {
                            int iBankProgTrk = TrkUtil.TrackBankProg(iTrk);
                            if (iBankProgTrk != iBankProgNew && iBankProgTrk != -1)
                            {
                                LogUtil1.LogEntryCoded(201, 3);
                                TrkUtil.SetTrackBankProg(iTrk, -1);
                                if (iTrk < 32)
                                {
                                    trkMaskCleared = (trkMaskCleared | 1 << iTrk);
                                }
                            }
                        }
                    }
                }
                bool fTrackSet = false;
                int iTrkNoChan = -1;
                // Second pass skips tracks of kind 2. It writes the new value to each track on
                // this port and channel and remembers the last track whose channel is -2.
                for (int iTrk = SeqMgr.g_fHideTrack1 + 1; iTrk <= g.Tracks.Count(); iTrk++)
                {
                    if (TrkUtil.TrackKind(iTrk) != 2)
                    {
                        int iPortTrk = TrkUtil.TrackPort(iTrk);
                        int iChanTrk = TrkUtil.TrackChan(iTrk);
                        // A track with channel -1 counts as being on iChan when the VSTi pass
                        // cleared it, or when its index is 32 or more, since the mask cannot
                        // record those.
                        if (iChanTrk == -1 && (iTrk >= 32 || ((1 << iTrk) & trkMaskCleared) != 0))
                        {
                            iChanTrk = iChan;
                        }
                        if (iChanTrk == iChan && (iPortTrk == iPort || iPortTrk == -1))
                        {
                            LogUtil1.LogEntryCoded(201, 7, iTrk, iBankProgNew);
                            TrkUtil.SetTrackBankProgAt(iTrk, iBankProgNew, -1, iChanTrk);
                            fTrackSet = true;
                        }
                        if (((ITrack)g.Tracks[iTrk]).Chan == -2)
                        {
                            iTrkNoChan = iTrk;
                        }
                    }
                }
                // Names the track with channel -2 in the alert as the user sees it: with
                // g_fHideTrack1 = 1, track index 3 is shown as 2.
                if (iTrkNoChan != -1 && fUlc)
                {
                    ErrMgr.MsgAlert2(264, Convert.ToString(iTrkNoChan - SeqMgr.g_fHideTrack1), Convert.ToString(iChan + 1));
                }
                // If no track took the value, the call fails unless the value is -2. The alert is
                // left out for rewire ports and for channel 0 of a VSTi effect port.
                if (iBankProgNew != -2 && !fTrackSet)
                {
                    if (!RewireUtil.PortIsRewireDev(iPort) && (!DXUtil.PortIsVstiFX(iPort) || iChan != 0))
                    {
                        if (fUlc)
                        {
                            ErrMgr.MsgAlert(265);
                        }
                    }
                    LogUtil1.LogEntryCoded(201, 8);
                    return false;
                }
                LogUtil1.LogEntryCoded(201, 9, iChan);
                // The port table is updated only after at least one track accepted the value (or
                // the value is -2). The port is then resynced for this channel.
                SynthMgr.m_rgPortOut[iPort].rgChanBankProg[iChan] = iBankProgNew;
                SynthMgr.ResyncPort(iPort, iChan);
                // Tracks that were treated as being on iChan while their channel was -1 now get
                // iChan stored, so the assignment made above sticks.
                for (int iTrk = SeqMgr.g_fHideTrack1 + 1; iTrk <= g.Tracks.Count(); iTrk++)
                {
                    if (TrkUtil.TrackKind(iTrk) != 2 && TrkUtil.TrackChan(iTrk) == -1 && (iTrk >= 32 || ((1 << iTrk) & trkMaskCleared) != 0))
                    {
                        TrkUtil.SetTrackChan(iTrk, iChan);
                    }
                }
                return true;
            }
            // Reached for a negative channel or an out-of-range port, including the -1 port passed
            // in for an invalid synth.
            ErrMgr.DebugAssertFalseUlc(5861);
            return false;
        }
        public static int GetPortChanBankProg(int iPort, int iChan)
        {
            int result = -1;
            // The unsigned cast rejects negative channels as well, so only channels 0 to 15 are
            // read.
            if ((uint)iChan <= 15u && iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                result = SynthMgr.m_rgPortOut[iPort].rgChanBankProg[iChan];
            }
            return result;
        }
        public static string GetSynthName(int iSynth)
        {
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return PageMgr.g_szNone;
            }
            return SynthMgr.m_rgSynthInst[iSynth].synth.SynthName.Trim();
        }
        public static string GetSynthPath(int iSynth)
        {
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return "";
            }
            return SynthMgr.m_rgSynthInst[iSynth].synth.Path;
        }
        /// <summary>
        /// Splits the packed bank/program and maps it through the synth's patch library to a patch
        /// name.
        /// </summary>
        public static string GetBankProgName(int iSynth, int iBankProg)
        {
            int iProg = 0;
            int iBank = 0;
            TrkUtil.DecodeBankProg(iBankProg, ref iBank, ref iProg);
            // A program of -2 means the bank/program is set but not known, and it gets its own
            // label instead of a lookup.
            if (iProg == -2)
            {
                return "<On - Unknown>";
            }
            // A missing synth, a bank of -1 or a bank/program with no patch mapped all give
            // PageMgr.g_szNone.
            if (iSynth != -1 && iBank != -1)
            {
                int bankProgToPatch = SynthMgr.GetBankProgToPatch(iSynth, iBank, iProg);
                if (bankProgToPatch != -1)
                {
                    return SynthMgr.GetPatchName(iSynth, bankProgToPatch);
                }
            }
            return PageMgr.g_szNone;
        }
        public static int BankCount(int iSynth)
        {
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return 0;
            }
            return SynthMgr.m_rgSynthInst[iSynth].synth.BankCount();
        }
        public static int PatchCount(int iSynth)
        {
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return 0;
            }
            return SynthMgr.m_rgSynthInst[iSynth].synth.PatchCount();
        }
        /// <summary>
        /// Bank names come from the synth's patch library; a null synth or a bank outside 0 to
        /// BankCount()-1 gives an empty string.
        /// </summary>
        public static string GetBankName(IAddins.ISynth synth, int iBank)
        {
            if (synth == null || iBank < 0 || iBank >= synth.BankCount())
            {
                return "";
            }
            PatchLib patchLib = CastUtilAs.PatchLibOfObj(synth.GetPatchLib());
            int iBankNum;
            return ((IPatchLib)patchLib).GetBankName((short)iBank, out iBankNum);
        }
        public static string GetBankName(int iSynth, int iBank)
        {
            IAddins.ISynth synth;
            if (iSynth >= 0 && iSynth < SynthMgr.m_cSynths)
            {
                synth = SynthMgr.m_rgSynthInst[iSynth].synth;
            }
            else
            {
                synth = null;
            }
            return SynthMgr.GetBankName(synth, iBank);
        }
        /// <summary>
        /// Maps a bank and program to a patch in the synth's patch library; all three indices are
        /// narrowed to short for the library call.
        /// </summary>
        public static int SetBankProgToPatch(IAddins.ISynth synth, int iBank, int iProg, int iPatch)
        {
            PatchLib patchLib;
            if (synth == null)
            {
                patchLib = null;
            }
            else
            {
                patchLib = CastUtilAs.PatchLibOfObj(synth.GetPatchLib());
            }
            return ((IPatchLib)patchLib).SetBankProgToPatch((short)iBank, (short)iProg, (short)iPatch);
        }
        /// <summary>
        /// Returns -1 for a negative program or a bank at or beyond the library's bank count;
        /// otherwise the library does the lookup.
        /// </summary>
        public static int GetBankProgToPatch(IAddins.ISynth synth, int iBank, int iProg)
        {
            PatchLib patchLib;
            if (synth == null)
            {
                patchLib = null;
            }
            else
            {
                patchLib = CastUtilAs.PatchLibOfObj(synth.GetPatchLib());
            }
            if (iProg >= 0 && ((IPatchLib)patchLib).BankCount > iBank)
            {
                int result;
                return ((IPatchLib)patchLib).GetBankProgToPatch((short)iBank, (short)iProg, out result);
            }
            return -1;
        }
        /// <summary>
        /// An out-of-range synth gives -1 here, and callers such as GetBankProgName read -1 as no
        /// patch.
        /// </summary>
        public static int GetBankProgToPatch(int iSynth, int iBank, int iProg)
        {
            if (iSynth >= 0 && iSynth < SynthMgr.m_cSynths)
            {
                return SynthMgr.GetBankProgToPatch(SynthMgr.m_rgSynthInst[iSynth].synth, iBank, iProg);
            }
            return -1;
        }
        /// <summary>
        /// Linear search for the synth bank whose MIDI bank number equals the argument. It returns
        /// -1 when none matches; for an out-of-range synth the bank count is 0, so the loop does
        /// not run.
        /// </summary>
        public static int SynthBankOfBankNum(int iSynth, int iBankMidiMsbLsb)
        {
            int cBanks;
            if (iSynth >= 0 && iSynth < SynthMgr.m_cSynths)
            {
                cBanks = SynthMgr.m_rgSynthInst[iSynth].synth.BankCount();
            }
            else
            {
                cBanks = 0;
            }
            for (int iBank = 0; iBank < cBanks; iBank++)
            {
                if (SynthMgr.m_rgSynthInst[iSynth].synth.BankNum(iBank) == iBankMidiMsbLsb)
                {
                    return iBank;
                }
            }
            return -1;
        }
        public static string SynthProps(int iSynth)
        {
            if (iSynth < 0 || iSynth >= SynthMgr.m_cSynths)
            {
                return "";
            }
            return SynthMgr.m_rgSynthInst[iSynth].synth.SynthProps();
        }
        /// <summary>
        /// Saves the synth only when it is modified, and returns the save result. A null or
        /// unmodified synth counts as success.
        /// </summary>
        public static bool SynthQuerySave(IAddins.ISynth synth)
        {
            if (synth != null && synth.Modified)
            {
                LogUtil1.LogEntryCoded(139, 23725, synth.SynthName);
                return synth.Save();
            }
            return true;
        }
        /// <summary>
        /// Renames a bank in the synth's patch library and returns the library's result code.
        /// </summary>
        public static int SetBankName(IAddins.ISynth synth, int iBank, string strNewValue)
        {
            PatchLib patchLib;
            if (synth == null)
            {
                patchLib = null;
            }
            else
            {
                patchLib = CastUtilAs.PatchLibOfObj(synth.GetPatchLib());
            }
            return ((IPatchLib)patchLib).SetBankName((short)iBank, strNewValue);
        }
        /// <summary>
        /// Resets every output port in index order; the count is read again on each pass.
        /// </summary>
        public static void PortResetAll()
        {
            int iPort = 0;
            if (0 < SynthMgr.m_cPortsOut)
            {
                do
                {
                    SynthMgr.PortReset(iPort);
                    iPort++;
                }
                while (iPort < SynthMgr.m_cPortsOut);
            }
        }
        /// <summary>
        /// A name that matches no port is cleared through the ref parameter before it is stored, so
        /// the caller and the registry both end up with an empty name instead of the unmatched one.
        /// </summary>
        public static void SetEchoMidiOutPort(ref string strPortName)
        {
            SynthMgr.m_iMidiOutPortEcho = SynthMgr.PortOfName(strPortName, true);
            if (SynthMgr.m_iMidiOutPortEcho < 0)
            {
                strPortName = "";
            }
            RegUtilAs.SetRegSetting(SynthMgr.SZ_PortEcho, strPortName);
        }
        /// <summary>
        /// Stops the port, tears down its device, COM port and VST references, and resets its table
        /// entry. Only the last slot shrinks m_cPortsOut; a middle slot stays in the table in its
        /// reset state.
        /// </summary>
        public static void RemovePort(int iPort, bool fRemoveSynthsOnThisPort)
        {
            // Output start may be nested, so stop is repeated until the port reports it is no
            // longer started.
            if (SynthMgr.IsMidiOutStarted(iPort))
            {
                do
                {
                    SynthMgr.MidiOutStop(iPort);
                }
                while (SynthMgr.IsMidiOutStarted(iPort));
            }
            bool fShowingStatus = false;
            if (SynthMgr.m_rgPortOut[iPort].pvst != null)
            {
                DXUtil.ShowStatusWaitingForVst("to unload...");
                fShowingStatus = true;
            }
            // Walks synths from the highest index down, so indices still to be visited stay below
            // any synth already removed.
            if (fRemoveSynthsOnThisPort)
            {
                int iSynth = SynthMgr.m_cSynths;
                iSynth--;
                if (iSynth >= 0)
                {
                    do
                    {
                        int iPortSynth;
                        if (iSynth != -1 && iSynth < SynthMgr.m_cSynths)
                        {
                            iPortSynth = SynthMgr.m_rgSynthInst[iSynth].iPort;
                        }
                        else
                        {
                            iPortSynth = -1;
                        }
                        if (iPortSynth == iPort)
                        {
                            SynthMgr.RemoveSynth(iSynth, false);
                        }
                        iSynth--;
                    }
                    while (iSynth >= 0);
                }
            }
            SynthMgr.m_rgPortOut[iPort].iDevMidiOut = -1;
            if (SynthMgr.m_rgPortOut[iPort].port != null)
            {
                ((IMidiOutPort)SynthMgr.m_rgPortOut[iPort].port).SetDevIdOut(-1);
                ((IMidiOutPort)SynthMgr.m_rgPortOut[iPort].port).Flags = ((IMidiOutPort)SynthMgr.m_rgPortOut[iPort].port).Flags & -2;
                PageMgr.ReleaseComObject(SynthMgr.m_rgPortOut[iPort].port);
                SynthMgr.m_rgPortOut[iPort].port = null;
            }
            PageMgr.ReleaseComObject(SynthMgr.m_rgPortOut[iPort].pvst);
            SynthMgr.m_rgPortOut[iPort].pvst = null;
            SynthMgr.m_rgPortOut[iPort].iDevBusRewire = -1;
            SynthMgr.m_rgPortOut[iPort].iPortChain = -1;
            SynthMgr.m_rgPortOut[iPort].flags = 0;
            SynthMgr.m_rgPortOut[iPort].chanMaskSynced = 0;
            // Only removing the last port shortens the table; in that case m_cPortsOut drops by
            // one.
            if (iPort == SynthMgr.m_cPortsOut - 1)
            {
                SynthMgr.m_cPortsOut--;
            }
            RewireUtil.UpdateTrackProps();
            if (fShowingStatus)
            {
                DXUtil.HideStatusWaitingForVst();
            }
        }
        /// <summary>
        /// Opens the port and sends four MIDI control-change messages on each of the 16 channels,
        /// then closes it. It returns true only if the port opened (start returned 0).
        /// </summary>
        public static bool PortReset(int iPort)
        {
            bool result = false;
            // Incoming MIDI events are ignored during the reset. Afterwards the earlier setting is
            // restored instead of being forced to false, so an outer caller's suppression
            // survives.
            bool fIgnoreMidiEvents = SynthMgr.m_fIgnoreMidiEvents;
            SynthMgr.m_fIgnoreMidiEvents = true;
            if (SynthMgr.HrMidiOutStart(iPort) == 0)
            {
                int iChan = 0;
                do
                {
                    // The port object is read again before each message, and each send happens
                    // only while the port reports it is started.
                    MidiOutPort midiOutPort = SynthMgr.m_rgPortOut[iPort].port;
                    if (midiOutPort != null && iChan >= 0)
                    {
                        if (((IMidiOutPort)midiOutPort).GetOutStart() != 0)
                        {
                            ((IMidiOutPort)midiOutPort).OutEvent((short)(iChan | 176), 123, 0);
                        }
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1940);
                    }
                    midiOutPort = SynthMgr.m_rgPortOut[iPort].port;
                    if (midiOutPort != null && iChan >= 0)
                    {
                        if (((IMidiOutPort)midiOutPort).GetOutStart() != 0)
                        {
                            ((IMidiOutPort)midiOutPort).OutEvent((short)(iChan | 176), 120, 0);
                        }
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1940);
                    }
                    midiOutPort = SynthMgr.m_rgPortOut[iPort].port;
                    if (midiOutPort != null && iChan >= 0)
                    {
                        if (((IMidiOutPort)midiOutPort).GetOutStart() != 0)
                        {
                            ((IMidiOutPort)midiOutPort).OutEvent((short)(iChan | 176), 121, 0);
                        }
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1940);
                    }
                    midiOutPort = SynthMgr.m_rgPortOut[iPort].port;
                    if (midiOutPort != null && iChan >= 0)
                    {
                        if (((IMidiOutPort)midiOutPort).GetOutStart() != 0)
                        {
                            ((IMidiOutPort)midiOutPort).OutEvent((short)(iChan | 176), 7, 127);
                        }
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1940);
                    }
                    iChan++;
                }
                while (iChan < 16);
                SynthMgr.MidiOutStop(iPort);
                result = true;
            }
            SynthMgr.m_fIgnoreMidiEvents = fIgnoreMidiEvents;
            return result;
        }
        /// <summary>
        /// Returns the device's technology property. The device index passed on is one less than
        /// iDevMidiOut. A negative device or a failed query gives 0.
        /// </summary>
        public static int DevTechnology(int iDevMidiOut)
        {
            int result = 0;
            if (iDevMidiOut >= 0)
            {
                int iTech = 0;
                int iDev = iDevMidiOut - 1;
                int hr = ((IMidi)g.Midi).DevPropOutInt((short)iDev, 4, out iTech);
                result = iTech;
                if (hr != 0)
                {
                    result = 0;
                }
                else
                {
                    // A technology of 2 is reported as 1 when property 1 reads 37 and the
                    // local-control property reads 4; otherwise the raw technology value is kept.
                    if (iTech == 2)
                    {
                        hr = 0;
                        int iMid;
                        ((IMidi)g.Midi).DevPropOutInt((short)iDev, 1, out iMid);
                        if (iMid == 37 && SynthMgr.MidiDevPropOutInt(iDevMidiOut, EnumDefs.midiDeviceProp.MPOD_LOCALCONTROL, ref hr) == 4)
                        {
                            result = 1;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// An out-of-range port becomes device -1, which DevTechnology turns into 0.
        /// </summary>
        public static int PortTechnology(int iPort)
        {
            int iDevMidiOut;
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                iDevMidiOut = SynthMgr.m_rgPortOut[iPort].iDevMidiOut;
            }
            else
            {
                iDevMidiOut = -1;
            }
            return SynthMgr.DevTechnology(iDevMidiOut);
        }
        public static int GetPortFlags(int iPort)
        {
            return SynthMgr.m_rgPortOut[iPort].flags;
        }
        /// <summary>
        /// Stores the new flag word but saves port properties only when a bit inside mask 3152
        /// changed. For example, going from 16 to 0 gives (16 ^ 0) &amp; 3152 = 16, which is saved;
        /// toggling the value 2 alone gives 2 &amp; 3152 = 0, which is not.
        /// </summary>
        public static void SetPortFlags(int iPort, int iFlags)
        {
            int fChanged;
            if (((SynthMgr.m_rgPortOut[iPort].flags ^ iFlags) & 3152) == 0)
            {
                fChanged = 0;
            }
            else
            {
                fChanged = 1;
            }
            SynthMgr.m_rgPortOut[iPort].flags = iFlags;
            if (fChanged != 0)
            {
                RegUtilAs1.SaveMidiOutPortProps(iPort);
            }
        }
        public static bool GetPortFlag(int iPort, int iFlag)
        {
            return iPort >= 0 && iPort < SynthMgr.m_cPortsOut && (SynthMgr.m_rgPortOut[iPort].flags & iFlag) != 0;
        }
        /// <summary>
        /// Sets or clears one port flag. The write and log happen only when the flag word actually
        /// changes, and an invalid port does nothing.
        /// </summary>
        public static void SetPortFlag(int iPort, int iFlag, bool fOn)
        {
            if (iPort == -1 || iPort >= SynthMgr.m_cPortsOut)
            {
                return;
            }
            // Turning on the MIDI-thru flag (16) is refused while the half-duplex test passes; the
            // user is told and the request becomes a clear.
            if (fOn && iFlag == 16 && SynthMgr.DuplexTest(64))
            {
                SynthMgr.ReportFeatureDisabledMidiHalfDuplex(RsrcUtl.StringRsrc0(240));
                fOn = false;
            }
            int iFlagsNew = SynthMgr.m_rgPortOut[iPort].flags;
            if (fOn)
            {
                iFlagsNew |= iFlag;
            }
            else
            {
                iFlagsNew &= ~iFlag;
            }
            if (iFlagsNew != SynthMgr.m_rgPortOut[iPort].flags)
            {
                LogUtil1.LogEntryCoded(32, iPort, iFlag, fOn);
                SynthMgr.SetPortFlags(iPort, iFlagsNew);
            }
        }
        /// <summary>
        /// Bit 2 of a synth's flags marks that bit 1 has been worked out. The first read sets bit 1
        /// when the synth's port technology is 7 and caches the result. For example, flags 0 with
        /// technology 7 become 3.
        /// </summary>
        public static int GetSynthFlags(int iSynth)
        {
            int iFlags = 0;
            if (iSynth >= 0 && iSynth < SynthMgr.m_cSynths)
            {
                iFlags = (int)SynthMgr.m_rgSynthInst[iSynth].flags;
                if ((iFlags & 2) == 0)
                {
                    if (SynthMgr.PortTechnology(SynthMgr.PortOfSynth(iSynth)) == 7)
                    {
                        iFlags |= 1;
                    }
                    else
                    {
                        iFlags &= -2;
                    }
                    iFlags |= 2;
                    SynthMgr.m_rgSynthInst[iSynth].flags = (short)iFlags;
                }
            }
            return iFlags;
        }
        public static void SetSynthFlags(int iSynth, int iFlags)
        {
            if (iSynth >= 0 && iSynth < SynthMgr.m_cSynths)
            {
                SynthMgr.m_rgSynthInst[iSynth].flags = (short)iFlags;
            }
        }
        public static bool GetSynthFlag(int iSynth, int iFlag)
        {
            return (SynthMgr.GetSynthFlags(iSynth) & iFlag) != 0;
        }
        /// <summary>
        /// Reads through GetSynthFlags, so the cached bits are filled in before the change is
        /// compared and written.
        /// </summary>
        public static void SetSynthFlag(int iSynth, int iFlag, bool fOn)
        {
            int iFlagsOld = SynthMgr.GetSynthFlags(iSynth);
            int iFlagsNew;
            if (fOn)
            {
                iFlagsNew = (iFlagsOld | iFlag);
            }
            else
            {
                iFlagsNew = (~iFlag & iFlagsOld);
            }
            if (iFlagsNew != iFlagsOld)
            {
                if (iSynth >= 0 && iSynth < SynthMgr.m_cSynths)
                {
                    SynthMgr.m_rgSynthInst[iSynth].flags = (short)iFlagsNew;
                }
                // A change to flag 1 refreshes echo to the active tracks, and then either picks a
                // default MIDI handler or reapplies the current one.
                if (iFlag == 1)
                {
                    SynthMgr.CanEchoToActiveTracksSynth();
                    if (SynthMgr.GetMidiHandler() == -1)
                    {
                        SynthMgr.UpdateDefaultMidiHandler();
                    }
                    else
                    {
                        SynthMgr.SetMidiHandler1(SynthMgr.m_iMidiHandler, 1);
                    }
                }
            }
        }
        public static void SetPortMidiThru(int iPort, bool fOn)
        {
            SynthMgr.SetPortFlag(iPort, 16, fOn);
        }
        /// <summary>
        /// Thru is reported only when the port's flag 16 is set and no MIDI routings exist.
        /// </summary>
        public static bool PortMidiThru(int iPort)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                byte fEcho = (byte)(SynthMgr.m_rgPortOut[iPort].flags >> 4 & 1);
                if (fEcho != 0 && !MidiRoute.HasMidiRoutings())
                {
                    return true;
                }
            }
            return false;
        }
        public static bool PortIsMapper(int iPort)
        {
            byte b;
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                // Bit value 4 of the port flags marks a mapper port.
                b = (byte)(SynthMgr.m_rgPortOut[iPort].flags >> 2 & 1);
            }
            else
            {
                b = 0;
            }
            return b != 0;
        }
        /// <summary>
        /// A port counts as an internal synth when it has neither the mapper flag (4) nor the
        /// external flag (2) (mask 6), and has no VST and no rewire bus.
        /// </summary>
        public static bool PortIsInternalSynth(int iPort)
        {
            return iPort >= 0 && iPort < SynthMgr.m_cPortsOut && (SynthMgr.m_rgPortOut[iPort].flags & 6) == 0 && SynthMgr.m_rgPortOut[iPort].pvst == null && SynthMgr.m_rgPortOut[iPort].iDevBusRewire == -1;
        }
        public static bool PortIsExtMidi(int iPort)
        {
            byte b;
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                // Bit value 2 of the port flags marks an external MIDI port.
                b = (byte)(SynthMgr.m_rgPortOut[iPort].flags >> 1 & 1);
            }
            else
            {
                b = 0;
            }
            return b != 0;
        }
        /// <summary>
        /// True for any non-VSTi port without a rewire bus; an out-of-range index that is not a
        /// VSTi also counts as true.
        /// </summary>
        public static bool PortIsIntOrExtMidiPort(int iPort)
        {
            return !DXUtil.PortIsVstI(iPort) && (iPort < 0 || iPort >= SynthMgr.m_cPortsOut || SynthMgr.m_rgPortOut[iPort].iDevBusRewire == -1);
        }
        public static bool PortIsSfont(int iPort)
        {
            byte b;
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                // Bit value 16384 (bit 14) of the port flags marks a soundfont port.
                b = (byte)(SynthMgr.m_rgPortOut[iPort].flags >> 14 & 1);
            }
            else
            {
                b = 0;
            }
            return b != 0;
        }
        /// <summary>
        /// Returns the lowest port with the external flag set, or -1.
        /// </summary>
        public static int PortFirstExtMidi()
        {
            for (int iPort = 0; iPort < SynthMgr.m_cPortsOut; iPort++)
            {
                if ((SynthMgr.m_rgPortOut[iPort].flags >> 1 & 1) != 0)
                {
                    return iPort;
                }
            }
            return -1;
        }
        public static int PortFirstInternal()
        {
            for (int iPort = 0; iPort < SynthMgr.m_cPortsOut; iPort++)
            {
                if (SynthMgr.PortIsInternalSynth(iPort))
                {
                    return iPort;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the lowest synth whose port is an internal synth, or -1.
        /// </summary>
        public static int SynthFirstInternal()
        {
            for (int iSynth = 0; iSynth < SynthMgr.m_cSynths; iSynth++)
            {
                if (SynthMgr.PortIsInternalSynth(SynthMgr.m_rgSynthInst[iSynth].iPort))
                {
                    return iSynth;
                }
            }
            return -1;
        }
        public static bool GetPortHasCycle(int iPort)
        {
            byte b;
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                // Bit value 1 of the port flags is the cycle flag, which SetPortHasCycle sets
                // through SetPortFlag.
                b = (byte)(SynthMgr.m_rgPortOut[iPort].flags & 1);
            }
            else
            {
                b = 0;
            }
            return b != 0;
        }
        public static void SetPortHasCycle(int iPort, bool fCycle)
        {
            SynthMgr.SetPortFlag(iPort, 1, fCycle);
        }
        public static MidiOutPort GetMidiOutPort(int iPort)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                return SynthMgr.m_rgPortOut[iPort].port;
            }
            return null;
        }
        public static MidiInPort GetMidiInPort(int iDevMidiIn)
        {
            if (SynthMgr.m_rgPortIn != null && iDevMidiIn >= 0 && iDevMidiIn < SynthMgr.m_cMidiInDevices)
            {
                return SynthMgr.m_rgPortIn[iDevMidiIn];
            }
            return null;
        }
        public static void SetPortISrcWave(int iPort, int iSrcWave)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                SynthMgr.m_rgPortOut[iPort].iSrcWave = (short)iSrcWave;
            }
        }
        public static int GetPortISrcWave(int iPort)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                return (int)SynthMgr.m_rgPortOut[iPort].iSrcWave;
            }
            return -1;
        }
        /// <summary>
        /// Lists, in display numbering, the tracks that use a port or a synth. A value of 0 or more
        /// is a port index; a negative value encodes synth -2 - value, so -2 is synth 0 and -5 is
        /// synth 3.
        /// </summary>
        public static string MsgTracksOfPortOrSynth(int iPortOrSynth)
        {
            string text = "";
            for (int iTrk = SeqMgr.g_fHideTrack1 + 1; iTrk <= g.Tracks.Count(); iTrk++)
            {
                bool fMatch;
                if (iPortOrSynth >= 0)
                {
                    fMatch = TrkUtil.TrackPort(iTrk) == iPortOrSynth;
                }
                else
                {
                    fMatch = TrkUtil.TrackSynth(iTrk) == -2 - iPortOrSynth;
                }
                if (fMatch)
                {
                    // Each match adds its display number and ", ". For tracks 2 and 5 the text
                    // becomes "2, 5, " and is cut to "2, 5" below.
                    text = text + Convert.ToString(iTrk - SeqMgr.g_fHideTrack1) + ", ";
                }
            }
            // With no matches a fixed resource message is used instead of a list.
            if (string.IsNullOrEmpty(text))
            {
                text = RsrcUtl.StringRsrc0(247);
            }
            else
            {
                text = RsrcUtl.StringRsrc0(248) + "\r\n  " + StrUtl.Left(text, text.Length - 2);
            }
            return RsrcUtl.StringRsrc0(286) + " " + text;
        }
        public static int PortDevice(int iPort)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                return SynthMgr.m_rgPortOut[iPort].iDevMidiOut;
            }
            return -1;
        }
        /// <summary>
        /// A VSTi port takes its name from the VST, a rewire port from its bus channel, and any
        /// other port from its stored device name.
        /// </summary>
        public static string PortName(int iPort)
        {
            if (iPort < 0 || iPort >= SynthMgr.m_cPortsOut)
            {
                return PageMgr.g_szNone;
            }
            if (DXUtil.PortIsVstI(iPort))
            {
                return SynthMgr.VstOfPort(iPort).Name;
            }
            if (SynthMgr.m_rgPortOut[iPort].iDevBusRewire != -1)
            {
                return RewireUtil.MidiChanName(SynthMgr.m_rgPortOut[iPort].iDevBusRewire);
            }
            return SynthMgr.m_rgPortOut[iPort].strDevName;
        }
        /// <summary>
        /// Returns true when the port already has a synth. Otherwise it adds an instance of the
        /// given class, unless the class is -1. Port -1 always fails.
        /// </summary>
        public static bool EnsurePortHasSynth(int iPort, int iClass, string strSynthName, string strPathPatchlib)
        {
            if (iPort == -1)
            {
                return false;
            }
            if (SynthMgr.SynthsOfPort(iPort) == 0)
            {
                if (iClass == -1)
                {
                    return false;
                }
                return SynthMgr.SynthAddInstance(iClass, strSynthName, iPort, strPathPatchlib) != -1;
            }
            return true;
        }
        /// <summary>
        /// Counts the synths whose port equals iPort; passing -1 counts none, since valid synth
        /// entries are read directly.
        /// </summary>
        public static int SynthsOfPort(int iPort)
        {
            int cSynths = 0;
            int iSynth = 0;
            if (0 < SynthMgr.m_cSynths)
            {
                do
                {
                    int iPortSynth;
                    if (iSynth != -1 && iSynth < SynthMgr.m_cSynths)
                    {
                        iPortSynth = SynthMgr.m_rgSynthInst[iSynth].iPort;
                    }
                    else
                    {
                        iPortSynth = -1;
                    }
                    if (iPortSynth == iPort)
                    {
                        cSynths++;
                    }
                    iSynth++;
                }
                while (iSynth < SynthMgr.m_cSynths);
            }
            return cSynths;
        }
        /// <summary>
        /// Returns the lowest synth index bound to the port, or -1.
        /// </summary>
        public static int ISynthFirstOfPort(int iPort)
        {
            for (int iSynth = 0; iSynth < SynthMgr.m_cSynths; iSynth++)
            {
                if (SynthMgr.m_rgSynthInst[iSynth].iPort == iPort)
                {
                    return iSynth;
                }
            }
            return -1;
        }
        public static MidiOutPort MidiOutPortOfIndex(int iPort)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                return SynthMgr.m_rgPortOut[iPort].port;
            }
            return null;
        }
        /// <summary>
        /// Records the port this port is chained to; an out-of-range port is ignored.
        /// </summary>
        public static void SetPortChain(int iPort, int iPortChain)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                SynthMgr.m_rgPortOut[iPort].iPortChain = (short)iPortChain;
            }
        }
        public static int PortChainOfPort(int iPort)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                return (int)SynthMgr.m_rgPortOut[iPort].iPortChain;
            }
            return -1;
        }
        public static int DevBusChanOfPort(int iPort)
        {
            if (iPort >= 0 && iPort < SynthMgr.m_cPortsOut)
            {
                return SynthMgr.m_rgPortOut[iPort].iDevBusRewire;
            }
            return -1;
        }
    }
}
