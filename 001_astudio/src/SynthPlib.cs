/*
 * Adapts a synth whose patches live in a native patch library, obtained from the MIDI output port,
 * to the SynthBase interface. Three in-memory name-set trees hold the editable data: banks of
 * patch names, controller names and note-name sets. Next to them sits a byte buffer of global
 * state that is stored inside the library. InitSynth creates, imports or loads the library, and
 * ReadGlobals parses that buffer into controller names and note-name sets. For editing,
 * CopyNamesetsFromPatchLib fills the trees from the library, and WriteNamesetsToPatchLib rebuilds
 * the library from the trees and re-encodes the buffer through WriteGlobals. Every global read or
 * write moves one shared cursor, m_irgbNext, so the Get/Add calls must follow the buffer layout in
 * order.
 */
using AsBase;
using System;
using System.IO;
using System.Windows.Forms;

namespace astudio
{
    public partial class SynthPlib : SynthBase
    {
        /// <summary>
        /// Source of every patch library object this synth creates. ReleaseRefs clears it, and
        /// after that WriteNamesetsToPatchLib returns false at once.
        /// </summary>
        private AsNative.MidiOutPort m_port;
        private int m_cbPatch;
        private int m_cbBank;

        /// <summary>
        /// Length in bytes of each native bank record. Bytes 0 and 1 hold the MIDI bank number low
        /// byte first, and byte 2 holds bank flags.
        /// </summary>
        public static int CB_BANK = 10;
        public static int BANKFL_BankHasNoDrums = 1;
        /// <summary>
        /// Length in bytes of each native patch record. Byte 0 is the drum flag, and bytes 2 and 3
        /// hold a one-based index into m_nsetSet, where 0 means no note-name set.
        /// </summary>
        public static int CB_PATCH = 10;
        public static int PATCHFLAG_Drum = 1;
        /// <summary>
        /// BANK_ATTR_BankMidi is both the BankAttr selector and the byte offset of the bank number
        /// inside the bank record.
        /// </summary>
        public static int BANK_ATTR_BankMidi = 0;
        public static int BANK_ATTR_f1 = 1;
        /// <summary>
        /// PATCH_ATTR_Drum also serves as the byte offset of the drum flag in the patch record.
        /// PATCH_ATTR_PatchFamily equals the literal 2 tested in GetPsetProgAttrInt.
        /// </summary>
        public static int PATCH_ATTR_Drum = 0;
        public static int PATCH_ATTR_NoteNames = 1;
        public static int PATCH_ATTR_PatchFamily = 2;

        /// <summary>
        /// Property slots read and written on NameSet objects. The root patch set holds latency,
        /// transpose and drum channel, bank sets hold BankMidi, Drums, Family and BasedOn, and note
        /// sets hold BasedOn and their serialization index.
        /// </summary>
        public static int IPROP_Default = 0;
        public static int IPROP_BasedOn = 1;
        public static int IPROP_INamesetNotes = 2;
        public static int IPROP_BankMidi = 3;
        public static int IPROP_Drums = 4;
        public static int IPROP_Family = 5;
        public static int IPROP_MsecLatency = 6;
        public static int IPROP_Transpose = 7;
        public static int IPROP_DrumChan = 8;
        public static int IPROP_USER = 8;

        /// <summary>
        /// BankMidi value of a bank that WriteNamesetsToPatchLib skips when called with
        /// fOnlyRefdProps.
        /// </summary>
        public static int BANKMIDI_Unreferenced = -2;

        /// <summary>
        /// Refreshed from Profile on each InitSynth call and shared by all instances.
        /// </summary>
        public static bool g_fLoggingActive = false;

        /// <summary>
        /// The accessors return the live trees, so changes made through them are what
        /// WriteNamesetsToPatchLib later writes. Between an import and the following InitNamesets
        /// they return null.
        /// </summary>
        public NameSet GetPset()
        {
            return m_psetSet;
        }

        public NameSet GetCset()
        {
            return m_csetSet;
        }

        public NameSet GetNset()
        {
            return m_nsetSet;
        }

        /// <summary>
        /// Picks one of three setup paths from strPathPatchlib. An empty path gives a fresh library
        /// with default globals. A path ending in .INS, in any case, is imported, saved and reread.
        /// Any other path is loaded directly. Every failure drops m_lib and returns false.
        /// </summary>
        public override bool InitSynth(IAddins.IStudio studio, string strSynthIdForErrs, object port, string strPathPatchlib)
        {
            bool fNoBankSel = false;
            int ihr;
            AsNative.MidiOutPort outPort = (AsNative.MidiOutPort)port;
            m_port = outPort;
            // The library object is created before branching because every path below uses it. The
            // two sizes fix the bank and patch record lengths for its whole life.
            this.m_lib = outPort.GetPatchlibUtil("WillowPatchlib.Plib", (short)SynthPlib.CB_BANK, (short)SynthPlib.CB_PATCH);
            g_fLoggingActive = Profile.IsLoggingActive();
            LogUtil1.LogEntryCoded(185, strSynthIdForErrs, this.m_port.GetDevIdOut(), strPathPatchlib);
            // A minimum of 0xff marks that no controller names exist yet. With the default maximum
            // of 0, ControllerName finds no index in range and returns an empty string.
            this.m_iCtrlMin = 0xff;
            if (string.IsNullOrEmpty(strPathPatchlib))
            {
                InitGlobals();
                // A new library starts with bank-select method 0 instead of the 0xff (unset) that
                // InitGlobals writes.
                this.m_rgbGlobals[1] = 0;
                InitNamesets();
            }
            else
            {
                // Compares only the last four characters, upper-cased, so "x.ins" and "x.INS" both
                // take the import path.
                if (StrUtl.Right(strPathPatchlib, 4).ToUpper() == ".INS")
                {
                    InitGlobals();
                    InitNamesets();
                    string strSynthName = this.SynthName;
                    // The import fills the three fresh trees, may rename the synth through
                    // strSynthName, and reports through fNoBankSel.
                    bool fImported = InsImport.ImportInsFile(this, strPathPatchlib, ref strSynthName, (NameSet)this.m_psetSet, (NameSet)this.m_csetSet, (NameSet)this.m_nsetSet, ref fNoBankSel);
                    // The imported trees are dropped here. InitNamesets recreates them empty after
                    // Save, so afterwards the note-name sets come only from what ReadGlobals
                    // parses out of the saved global state.
                    this.m_psetSet = null;
                    this.m_csetSet = null;
                    this.m_nsetSet = null;
                    if (fImported)
                    {
                        // Swaps the four-character extension, so "synth.ins" is saved as
                        // "synth.mlb".
                        this.Path = StrUtl.Left(strPathPatchlib, strPathPatchlib.Length - 4) + ".mlb";
                        Save();
                        InitNamesets();
                        if (!ReadGlobals())
                        {
                            this.m_lib = null;
                            return false;
                        }
                        // The bank-select method is forced to 0 only for libraries with more than
                        // one bank and no import flag. Otherwise the value read from the globals
                        // stays.
                        if (!fNoBankSel && this.m_lib.BankCount > 1)
                        {
                            this.BankSelMethod = Convert.ToInt32(0);
                        }
                        return true;
                    }
                    this.m_lib = null;
                    return false;
                }
                this.Path = strPathPatchlib;
                // The result is an HRESULT, and any value other than S_OK aborts with the decoded
                // message shown to the user.
                ihr = this.m_lib.Load(this.Path, "");
                if (ihr != OLE.S_OK)
                {
                    string strMsg = ErrMgr.MsgOfHresult(ihr);
                    ErrMgr.AddinMsgBox("Error:  Unable to load patch library for synthesizer " + strSynthIdForErrs + " from file " + this.Path + "\r\n" + strMsg, MessageBoxButtons.OK);
                    this.m_lib = null;
                    return false;
                }
                // The trees must exist before ReadGlobals, because it adds the parsed note-name
                // sets to m_nsetSet.
                InitNamesets();
                if (!ReadGlobals())
                {
                    this.m_lib = null;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an editor dialog only when AddinMgr.RequiresPatchLibraryEditor returns false and
        /// the dialog initializes; otherwise it returns null. The patch and controller trees are
        /// replaced with empty sets so that CopyNamesetsFromPatchLib's precondition holds. The
        /// note-name tree is kept, because PatchAttrNoteNames resolves its indices against it.
        /// </summary>
        public override Form GetPatchLibForm()
        {
            if (!AddinMgr.RequiresPatchLibraryEditor())
            {
                NameSet nset = new NameSet();
                nset.Name = "";
                this.m_psetSet = nset;
                nset = new NameSet();
                nset.Name = "";
                this.m_csetSet = nset;
                this.CopyNamesetsFromPatchLib();
                DlgEditPatchLib dlgEdit = new DlgEditPatchLib();
                if (dlgEdit.InitDialog(this))
                {
                    return dlgEdit;
                }
            }

            return null;
        }

        public override int Attr()
        {
            return 0;
        }

        /// <summary>
        /// Pushes m_rgbGlobals into the library first and runs base.Save only if that call raised
        /// no error. The native handle is freed whatever the result.
        /// </summary>
        public override bool Save()
        {
            Profile.FuncEnter(0x74, this.Path, this.SynthName);
            bool fOk;
            IntPtr hGlob = InteropUtil.HandleOfRgb(this.m_rgbGlobals);
            fOk = !ErrMgr.MsgIfHresult(this.m_lib.SetSynthGlobalState((int)hGlob));
            InteropUtil.FreeHandleOfRgb(hGlob);
            if (fOk)
            {
                fOk = base.Save();
            }
            Profile.FuncExit(0x74);
            return fOk;
        }

        /// <summary>
        /// Gives the MIDI bank number from bytes 0 and 1 of the bank record, or -1 for index -1, an
        /// index past BankCount, or a stored 0xFFFF.
        /// </summary>
        public override int BankNum(int iBankLib)
        {
            return this.BankAttr(iBankLib, BANK_ATTR_BankMidi);
        }

        /// <summary>
        /// Stored in global byte 1. In the getter, 0xff, a null buffer or a buffer too short to
        /// hold byte 1 all read as -1, meaning unset.
        /// </summary>
        public override int BankSelMethod
        {
            get
            {
                byte[] rgb = this.m_rgbGlobals;
                if (rgb != null && rgb.Length > IGLOB_iBankSelectMethod)
                {
                    byte bMethod = rgb[IGLOB_iBankSelectMethod];
                    if (bMethod != 0xff)
                    {
                        return (int)bMethod;
                    }
                }
                return -1;
            }
            set
            {
                // Only the low 8 bits are kept, so setting -1 stores 0xff, which the getter
                // reports as -1 again. Modified is raised only when the byte actually changes.
                int b = value & 0xff;
                if (this.m_rgbGlobals[IGLOB_iBankSelectMethod] != b)
                {
                    base.Modified = true;
                }
                this.m_rgbGlobals[IGLOB_iBankSelectMethod] = (byte)b;
            }
        }

        /// <summary>
        /// Stored plus one in global byte 2, so a stored 0 reads as -1 (no drum channel), and
        /// channel 9 is stored as 10.
        /// </summary>
        public override int DrumChan
        {
            get
            {
                return (this.m_rgbGlobals[IGLOB_DrumChan] - 1);
            }
            set
            {
                int iChan = value + 1;
                bool fChanged = this.m_rgbGlobals[IGLOB_DrumChan] != iChan;
                // Modified is set only on change, so writing the same value keeps a pending
                // modified flag.
                if (fChanged)
                {
                    base.Modified = true;
                }
                this.m_rgbGlobals[IGLOB_DrumChan] = (byte)iChan;
            }
        }

        /// <summary>
        /// Channel enabling is not tracked. Every channel reads as enabled, and SetChanEnabled
        /// ignores its arguments and returns 0.
        /// </summary>
        public override int SetChanEnabled(int iChan, bool fEnabled)
        {
            return 0;
        }

        public override bool GetChanEnabled(int iChan)
        {
            return true;
        }

        /// <summary>
        /// Names exist only for indices in the inclusive range m_iCtrlMin to m_iCtrlMax. An unnamed
        /// index from 64 to 95 borrows the name 32 lower with "Fine " in front. For example,
        /// unnamed 70 with 38 named "X" gives "Fine X". The borrowed index is below 64, so the
        /// recursion goes only one level deep.
        /// </summary>
        public override string ControllerName(int iCtrl)
        {
            string str = "";
            if ((iCtrl >= this.m_iCtrlMin) && (iCtrl <= this.m_iCtrlMax))
            {
                str = this.m_rgCtrlName[iCtrl];
                if (string.IsNullOrEmpty(str))
                {
                    if ((iCtrl >= 64) && (iCtrl <= 95))
                    {
                        string strCourse = this.ControllerName(iCtrl - 32);
                        if (!string.IsNullOrEmpty(strCourse))
                        {
                            str = "Fine " + strCourse;
                        }
                    }
                }
            }

            return str;
        }

        /// <summary>
        /// Returns "" for patch -1. A patch without its own note-name set falls back to General
        /// MIDI drum names, but only for notes 35 to 81 and only while a drum channel is set.
        /// Otherwise the patch's note set is searched, then the sets named by its BasedOn chain,
        /// until a non-empty name appears, the chain ends or a name is not found.
        /// </summary>
        public override string PatchNoteName(int iPatch, int iNote)
        {
            int uDummy = 0;
            int iDrum;
            string strName = "";
            if (iPatch != -1)
            {
                NameSet nsetNotenames = this.PatchAttrNoteNames(iPatch);
                if (nsetNotenames == null)
                {
                    if ((this.DrumChan >= 0) && ((iNote >= 35) && (iNote <= 81)))
                    {
                        iDrum = 0;
                        do
                        {
                            // Drum entries 0 to 45 are scanned. uDummy receives each entry's note
                            // number, and the first entry matching iNote supplies the name.
                            SynthMgr.NoteInfoGmDrum(iDrum, ref uDummy, ref strName);
                            if ((uDummy == iNote))
                            {
                                return strName;
                            }
                            iDrum = (iDrum + 1);
                        }
                        while ((iDrum <= 45));
                        // Cleared because the last loop pass left the name of drum entry 45 in
                        // strName.
                        strName = "";
                    }
                }
                else
                {
                    do
                    {
                        strName = nsetNotenames.GetStrAt(iNote);
                        if (!string.IsNullOrEmpty(strName))
                        {
                            break;
                        }

                        // Each BasedOn value names another set in m_nsetSet. An empty value or an
                        // unknown name ends the walk with an empty result.
                        string strInheritedFrom = nsetNotenames.GetProp(IPROP_BasedOn);
                        if (string.IsNullOrEmpty(strInheritedFrom))
                        {
                            break;
                        }
                        nsetNotenames = this.m_nsetSet.GetObjOfName(strInheritedFrom);
                    }
                    while (nsetNotenames != null);
                }
            }
            
            return strName;
        }

        public override bool PatchIsDrum(int iPatch)
        {
            return this.PatchAttrDrum(iPatch);
        }

        /// <summary>
        /// Called from Dispose(true). With m_port cleared, a later WriteNamesetsToPatchLib returns
        /// false without touching the file.
        /// </summary>
        private void ReleaseRefs()
        {
            this.m_lib = null;
            this.m_port = null;
            this.m_nsetSet = null;
        }

        /// <summary>
        /// With a null container, the new set is returned without being attached to any tree.
        /// </summary>
        public static NameSet AddNewNameSetTo(string strNameOfSet, NameSet nsetContainer)
        {
            NameSet item = new NameSet();
            item.Name = strNameOfSet;
            if (nsetContainer != null)
            {
                nsetContainer.AddObj(item);
            }
            return item;
        }

        /// <summary>
        /// Copies the patch record out of the native handle, using the byte count the library
        /// reports. Patch -1 gives null without a native call.
        /// </summary>
        public byte[] GetPatchData(int iPatch)
        {
            if (iPatch != -1)
            {
                int cb;
                int hr;
                return InteropUtil.RgbOfHandle((IntPtr)this.m_lib.GetPatchData((short)iPatch, out cb, out hr), cb);
            }
            return null;
        }

        /// <summary>
        /// A patch counts as a drum patch when byte 0 of its record is non-zero. Patch -1 or no
        /// record gives false.
        /// </summary>
        public bool PatchAttrDrum(int iPatch)
        {
            byte[] rgb;
            if (iPatch != -1)
            {
                int cb;
                int hr;
                rgb = InteropUtil.RgbOfHandle((IntPtr)this.m_lib.GetPatchData((short)iPatch, out cb, out hr), cb);
            }
            else
            {
                rgb = null;
            }
            if (rgb == null)
            {
                return false;
            }
            return (rgb[PATCH_ATTR_Drum] != 0);
        }

        /// <summary>
        /// Bytes 2 and 3 form a little-endian one-based index into m_nsetSet. For example, byte 2 =
        /// 3 and byte 3 = 0 give index 3, which resolves to GetObjAt(2). This matches
        /// CopyBankFromTreeToLib, which stores UniqueIndexForNamesetNotes plus one, and
        /// ReadGlobals, which adds sets in that same index order.
        /// </summary>
        public NameSet PatchAttrNoteNames(int iPatch)
        {
            byte[] rgb;
            int setIndex;
            if (iPatch != -1)
            {
                int cb;
                int hr;
                rgb = InteropUtil.RgbOfHandle((IntPtr)this.m_lib.GetPatchData((short)iPatch, out cb, out hr), cb);
            }
            else
            {
                rgb = null;
            }
            if (rgb != null)
            {
                setIndex = ((rgb[3] << 8) | rgb[2]);
                if (setIndex > 0)
                {
                    return this.m_nsetSet.GetObjAt(setIndex - 1);
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the library from the trees. The file at Path is deleted and, if needed, a fresh
        /// library is created. Latency, transpose and drum channel are copied from the root set,
        /// then each bank is written. After the last bank, controller names and globals are
        /// serialized and pushed. Returns true only when the global push succeeds. Exceptions are
        /// reported and give false.
        /// </summary>
        public bool WriteNamesetsToPatchLib(string strCtrlNameSet, string strRpnNameSet, bool fOnlyRefdProps)
        {
            LogUtil.LogEntry("Plib.WriteNamesets");
            if (this.m_port == null)
            {
                return false;
            }
            bool fSuccess = false;
            try
            {
                // The existing file is removed before anything is rebuilt.
                BaseFileUtil.Delete(this.Path);
                AsNative.PatchLib lib = this.m_lib;
                // A library that already has banks is replaced, so new banks are not appended to
                // old ones. A library without banks is reused.
                if ((lib != null) && (lib.BankCount > 0))
                {
                    this.m_lib = null;
                }

                if (this.m_lib == null)
                {
                    this.m_lib = this.m_port.GetPatchlibUtil("WillowPatchlib.Plib",
                      (short)SynthPlib.CB_BANK, (short)SynthPlib.CB_PATCH);
                }

                int val = 0;
                string strGlobProp = this.m_psetSet.GetProp(IPROP_MsecLatency);
                if (!string.IsNullOrEmpty(strGlobProp))
                {
                    // A non-numeric property makes Convert.ToInt32 throw, which ends the whole
                    // write through the catch below.
                    val = Convert.ToInt32(strGlobProp);
                }

                this.m_lib.MsecLatency = val;
                val = 0;
                strGlobProp = this.m_psetSet.GetProp(IPROP_Transpose);
                if (!string.IsNullOrEmpty(strGlobProp))
                {
                    val = Convert.ToInt32(strGlobProp);
                }
                this.m_lib.Transpose = (short)val;
                val = -1;
                strGlobProp = this.m_psetSet.GetProp(IPROP_DrumChan);
                if (!string.IsNullOrEmpty(strGlobProp))
                {
                    val = Convert.ToInt32(strGlobProp);
                }

                // The setter stores the channel plus one in global byte 2, and WriteGlobals later
                // keeps that byte, because it rebuilds the buffer from offset 3 onward.
                this.DrumChan = val;
                int iBank = -1;
                NameSet psetBank;
                while (true)
                {
                    // The loop treats iBank returning as -1 as the end of the banks, and only then
                    // writes controllers and globals.
                    psetBank = this.m_psetSet.GetNextObj(ref iBank);
                    if ((iBank == -1))
                    {
                        this.AddControls(strCtrlNameSet, strRpnNameSet);
                        if (this.WriteGlobals())
                        {
                            IntPtr hrGlob = InteropUtil.HandleOfRgb(this.m_rgbGlobals);
                            bool fErr = ErrMgr.MsgIfHresult(this.m_lib.SetSynthGlobalState((int)hrGlob));
                            InteropUtil.FreeHandleOfRgb(hrGlob);
                            if (!fErr)
                            {
                                // Bank 0 becomes active when any bank was written, otherwise -1,
                                // for a library without banks.
                                if (this.m_lib.BankCount > 0)
                                {
                                    this.m_lib.BankActive = 0;
                                }
                                else
                                {
                                    this.m_lib.BankActive = -1;
                                }
                                base.Modified = false;
                                fSuccess = true;
                            }
                        }
                        break;
                    }
                    // Banks are skipped only when fOnlyRefdProps is set and their BankMidi
                    // property equals BANKMIDI_Unreferenced.
                    if (((psetBank != null) &&
                      ((!fOnlyRefdProps || (psetBank.GetPropLong(IPROP_BankMidi) != BANKMIDI_Unreferenced)))))
                    {
                        this.CopyBankFromTreeToLib(ref psetBank);
                        MDI.UpdateAllInvalidRegions();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrMgr.ShowExceptionUlc(5296, ex);
            }
            return fSuccess;
        }

        /// <summary>
        /// Runs only when all three trees exist and the patch and controller trees are empty;
        /// otherwise it raises a debug assertion and changes nothing. It copies latency, transpose
        /// and drum channel into root properties. Each library bank becomes a child set that
        /// carries its MIDI number, with program names, a drum flag string and note sets from the
        /// mapped patches. Named controllers are collected into one "Controllers" set.
        /// </summary>
        public void CopyNamesetsFromPatchLib()
        {
            int iPatch, iProg, iBank;
            NameSet psetBank, nsetNames, nsetNote;
            int hr;
            if (this.m_psetSet != null && this.m_csetSet != null && this.m_nsetSet != null &&
                this.m_psetSet.CountObjs() == 0 && this.m_csetSet.CountObjs() == 0)
            {
                LogUtil.LogEntry("Plib.CopyNamesetsFromPatchLib");
                this.m_psetSet.SetProp(IPROP_MsecLatency, Convert.ToString(this.m_lib.MsecLatency));
                this.m_psetSet.SetProp(IPROP_Transpose, Convert.ToString(this.m_lib.Transpose));
                this.m_psetSet.SetProp(IPROP_DrumChan, Convert.ToString(this.DrumChan));
                int iBankLim = this.m_lib.BankCount;
                for (iBank = 0; (iBank < iBankLim); iBank++)
                {
                    string strBankName;
                    int iBankMidi;
                    short iBankLib = (short)iBank;
                    strBankName = this.m_lib.GetBankName(iBankLib, out hr);
                    // BankNum gives -1 when the stored bank number is 0xFFFF, so the -1 appears as
                    // the BankMidi property.
                    iBankMidi = this.BankNum(iBank);
                    psetBank = AddNewNameSetTo(strBankName, this.m_psetSet);
                    psetBank.SetProp(IPROP_BankMidi, Convert.ToString(iBankMidi));
                    // Programs mapped to no patch, or to a patch without a name, leave no entry in
                    // the bank set.
                    for (iProg = 0; (iProg < 128); iProg++)
                    {
                        iPatch = this.m_lib.GetBankProgToPatch(iBankLib, (short)iProg, out hr);
                        if (iPatch != -1)
                        {
                            string strName = this.m_lib.GetPatchName((short)iPatch, out hr);
                            if (!string.IsNullOrEmpty(strName))
                            {
                                psetBank.AddStrAt(iProg, strName);
                                // Only drum patches are recorded. The first one creates the
                                // 128-character drum string, and the other programs stay '0'.
                                if (this.PatchAttrDrum(iPatch))
                                {
                                    this.SetPsetProgAttrInt(psetBank, iProg, PATCH_ATTR_Drum, 1);
                                }

                                nsetNote = this.PatchAttrNoteNames(iPatch);
                                if (nsetNote != null)
                                {
                                    this.SetPsetProgAttrSet(psetBank, iProg, nsetNote);
                                }
                            }
                        }
                    }
                }

                nsetNames = null;
                // iPatch is reused here as a controller index. The "Controllers" set is created
                // lazily, so no set appears when no controller has a name.
                for (iPatch = this.m_iCtrlMin; (iPatch <= this.m_iCtrlMax); iPatch++)
                {
                    if (!string.IsNullOrEmpty(this.m_rgCtrlName[iPatch]))
                    {
                        if (nsetNames == null)
                        {
                            nsetNames = AddNewNameSetTo("Controllers", this.m_csetSet);
                        }
                        nsetNames.AddStrAt(iPatch, this.m_rgCtrlName[iPatch]);
                    }
                }
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(2536);
            }
        }

        /// <summary>
        /// Packs per-program attributes into bank properties, one character per program. The drum
        /// flag uses '1' or '0', and the family uses the character whose code is val. Program -1
        /// writes all 128 positions. Other attribute selectors are ignored.
        /// </summary>
        public void SetPsetProgAttrInt(NameSet nsetBank, int iProg, int iPatchAttr, int val)
        {
            string str = null;
            string strFamily = null;
            if (iPatchAttr == PATCH_ATTR_Drum)
            {
                char ch = (char)((val != 0) ? 0x31 : 0x30);
                if (iProg == -1)
                {
                    str = new string(ch, 0x80);
                }
                else
                {
                    str = nsetBank.GetProp(IPROP_Drums);
                    if (str == null)
                    {
                        str = new string('0', 0x80);
                    }
                    // Setting '0' past the end of a short string changes nothing, since a missing
                    // character already reads as not drum. Setting '1' pads with '0' first. For
                    // example, length 10, program 12 and val 1 append three zeros to reach length
                    // 13, then set position 12 to '1'.
                    if ((str.Length > iProg) || (ch != '0'))
                    {
                        if (str.Length <= iProg)
                        {
                            str = str + new string('0', (iProg - str.Length) + 1);
                        }

                        StrUtl.ReplaceCharInString(ref str, iProg, ch);
                    }
                }
                nsetBank.SetProp(IPROP_Drums, str);
            }
            else if (iPatchAttr == PATCH_ATTR_PatchFamily)
            {
                if (iProg == -1)
                {
                    nsetBank.SetProp(IPROP_Family, new string((char)val, 0x80));
                }
                else
                {
                    strFamily = nsetBank.GetProp(IPROP_Family);
                    if (string.IsNullOrEmpty(strFamily))
                    {
                        // A missing family string starts as 128 NUL characters, which
                        // GetPsetProgAttrInt reads back as family 0.
                        strFamily = new string('\0', 0x80);
                    }
                    StrUtl.ReplaceCharInString(ref strFamily, iProg, (char)val);
                    nsetBank.SetProp(IPROP_Family, strFamily);
                }
            }
        }

        /// <summary>
        /// Attaches a note-name set to bank programs. Program -1 attaches it to every program whose
        /// position in the Drums string is '1'. Any other value attaches it to that single program.
        /// </summary>
        public void SetPsetProgAttrSet(NameSet nsetBank, int iProg, NameSet val)
        {
            if (iProg == -1)
            {
                for (iProg = 0; (iProg < 128); iProg++)
                {
                    if (iProg >= 0)
                    {
                        string drums = nsetBank.GetProp(IPROP_Drums);
                        if (((drums != null) &&
                          ((drums.Length > iProg) && (StrUtl.IffIn(drums, iProg) == '1'))))
                        {
                            nsetBank.AddObjAt(iProg, val);
                        }
                    }
                }

            }
            else
            {
                nsetBank.AddObjAt(iProg, val);
            }
        }

        /// <summary>
        /// The reverse of SetPsetProgAttrInt. It gives 1 or 0 for the drum flag and the character
        /// code for the family. It returns 0 for a negative program, a missing or too-short string,
        /// or any other selector.
        /// </summary>
        public int GetPsetProgAttrInt(NameSet nsetBank, int iProg, int iPatchAttr)
        {
            if (iProg < 0)
            {
                return 0;
            }

            if (iPatchAttr == PATCH_ATTR_Drum)
            {
                string drums = nsetBank.GetProp(IPROP_Drums);
                if ((((drums != null) && drums.Length > iProg) &&
                  (((char)StrUtl.IffIn(drums, iProg)) == '1')))
                {
                    return 1;
                }

            }
            else if (iPatchAttr == 2)
            {
                string family = nsetBank.GetProp(IPROP_Family);
                if (!(((string.IsNullOrEmpty(family) || (family.Length <= iProg)))))
                {
                    return StrUtl.IffIn(family, iProg);
                }
            }

            return 0;
        }

        public NameSet GetPsetProgAttrSet(NameSet nsetBank, int iProg)
        {
            return nsetBank.GetObjAt(iProg);
        }

        /// <summary>
        /// Scans every bank set and returns the smallest and largest BankMidi. For example, banks
        /// 5, 2 and 9 give 2 and 9. With no banks the result is 0 and -1, an empty range. A maximum
        /// of -1 also serves as the "nothing seen yet" marker.
        /// </summary>
        public void BankMidiRange(ref int iBankMidiMin, ref int iBankMidiMax)
        {
            iBankMidiMin = 0;
            iBankMidiMax = -1;
            int iBank;
            int iBankMidi;
            NameSet psetBank;
            iBank = -1;
            psetBank = this.m_psetSet.GetNextObj(ref iBank);
            if (iBank >= 0)
            {
                do
                {
                    if (psetBank != null)
                    {
                        iBankMidi = psetBank.GetPropLong(IPROP_BankMidi);
                        if (iBankMidiMax == -1)
                        {
                            iBankMidiMin = iBankMidi;
                            iBankMidiMax = iBankMidi;
                        }
                        if (iBankMidi > iBankMidiMax)
                        {
                            iBankMidiMax = iBankMidi;
                        }
                        if (iBankMidi < iBankMidiMin)
                        {
                            iBankMidiMin = iBankMidi;
                        }
                    }
                    psetBank = this.m_psetSet.GetNextObj(ref iBank);
                }
                while (iBank >= 0);
            }
        }

        /// <summary>
        /// Creates one library bank from a bank set and maps programs 0 to 127 onto patches. Names
        /// come from StrPatchFind, which follows BasedOn. Existing patches are reused when
        /// PatchFind matches the name, drum flag and note set. Otherwise a new patch record is
        /// created. psetBank is passed by ref and may be replaced by the bank's base set.
        /// </summary>
        public void CopyBankFromTreeToLib(ref NameSet psetBank)
        {
            bool fBankIsDrum = false;
            int iProg, iBankMidi, hrBuf, cBuf, iPatch, ihr;
            byte[] rgbBankData, rgbPatchData;
            string strNamePatch, strActive;
            NameSet nset = null;
            LogUtil.LogEntry("Plib.CopyBankFromTreeToLib " + psetBank.Name);
            if (psetBank != null)
            {
                iBankMidi = psetBank.GetPropLong(IPROP_BankMidi);
                rgbBankData = new byte[CB_BANK];
                rgbPatchData = new byte[CB_PATCH];
                LogUtil.LogEntry("plibBankNew");
                short iBank = this.m_lib.BankNew(psetBank.Name, out ihr);
                // The bank number is written low byte first. For example, 300 (0x012C) becomes
                // bytes 0x2C and 0x01.
                rgbBankData[0] = (byte)iBankMidi;
                rgbBankData[1] = (byte)(iBankMidi >> 8);
                strActive = psetBank.GetProp(IPROP_Drums);
                // The no-drums flag is set when the bank has no Drums string or the string
                // contains no '1'.
                if (((strActive == null) || (strActive.IndexOf('1') < 0)))
                {
                    rgbBankData[2] = (byte)BANKFL_BankHasNoDrums;
                }

                LogUtil.LogEntry("plibSetBankData");
                IntPtr hgBank = InteropUtil.HandleOfRgb(rgbBankData, CB_BANK);
                ihr = this.m_lib.SetBankData(iBank, (int)hgBank);
                InteropUtil.FreeHandleOfRgb(hgBank);
                // When the bank has a base set, program names and attributes are read from that
                // set instead of the bank itself, although the bank record above was built from
                // the original.
                NameSet nsetCur = psetBank.GetBaseProp();
                if (nsetCur != null)
                {
                    psetBank = nsetCur;
                }
                for (iProg = 0; (iProg < 128); iProg++)
                {
                    strNamePatch = this.StrPatchFind(iProg, psetBank, ref fBankIsDrum, ref nset);
                    if (!string.IsNullOrEmpty(strNamePatch))
                    {
                        iPatch = this.PatchFind(strNamePatch, nset, fBankIsDrum);
                        if (iPatch == -1)
                        {
                            LogUtil.LogEntry("plibPatchNew");
                            iPatch = this.m_lib.PatchNew(strNamePatch, -1, out ihr);
                            // The record buffer is shared across all programs, so it is zeroed
                            // before each new patch so that fields from the previous patch cannot
                            // leak into it.
                            for (cBuf = 0; (cBuf < CB_PATCH); cBuf++)
                            {
                                rgbPatchData[cBuf] = 0;
                            }

                            if (fBankIsDrum)
                            {
                                rgbPatchData[0] = 1;
                            }

                            if (nset != null)
                            {
                                // Stored plus one so that 0 keeps meaning no note set, matching
                                // the decoding in PatchAttrNoteNames.
                                hrBuf = (this.UniqueIndexForNamesetNotes(nset) + 1);
                                rgbPatchData[2] = (byte)hrBuf;
                                rgbPatchData[3] = (byte)(hrBuf >> 8);
                            }
                            LogUtil.LogEntry("plibSetPatchData");
                            IntPtr hgPatch = InteropUtil.HandleOfRgb(rgbPatchData);
                            ihr = this.m_lib.SetPatchData((short)iPatch, (int)hgPatch);
                            InteropUtil.FreeHandleOfRgb(hgPatch);
                        }

                        ihr = this.m_lib.SetBankProgToPatch(iBank, (short)iProg, (short)iPatch);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the controller name table. Controller names occupy indices 0 to 127, and names
        /// from the RPN set are offset by 128. The array is presized, then m_iCtrlMax is reset to 0
        /// so that FillCtrlsFromNameset raises it to the highest name actually filled. m_iCtrlMin
        /// is not reset here, only lowered by FillCtrlsFromNameset. For example, an RPN set with
        /// upper bound 5 presizes the array to 133.
        /// </summary>
        public void AddControls(string strCtrlNameSet, string strRpnNameSet)
        {
            LogUtil.LogEntry("plibAddControls");
            this.m_iCtrlMax = 0x7f;
            if (!string.IsNullOrEmpty(strRpnNameSet))
            {
                NameSet psetCtrl = this.m_csetSet.GetObjOfName(strRpnNameSet);
                this.m_iCtrlMax = psetCtrl.StrUpperBound() + 0x80;
            }

            Array.Resize<string>(ref this.m_rgCtrlName, m_iCtrlMax);
            this.m_iCtrlMax = 0;
            if (!string.IsNullOrEmpty(strCtrlNameSet))
            {
                this.FillCtrlsFromNameset(strCtrlNameSet, 0);
            }

            if (!string.IsNullOrEmpty(strRpnNameSet))
            {
                this.FillCtrlsFromNameset(strRpnNameSet, 0x80);
            }
        }

        /// <summary>
        /// Gives each note-name set a stable serialization index. On first use it takes the next
        /// value of m_cNamesetNotes and stores it as a property; later calls return the stored
        /// value. For example, the first two sets get 0 and 1, leaving the counter at 2. A null set
        /// gives 0.
        /// </summary>
        public int UniqueIndexForNamesetNotes(NameSet nset)
        {
            string strNameIndex;
            int iIndex = 0;
            if (nset != null)
            {
                strNameIndex = nset.GetProp(IPROP_INamesetNotes);
                if (string.IsNullOrEmpty(strNameIndex))
                {
                    strNameIndex = Convert.ToString(this.m_cNamesetNotes);
                    this.m_cNamesetNotes = this.m_cNamesetNotes + 1;
                    nset.SetProp(IPROP_INamesetNotes, strNameIndex);
                }
                Conv.ToInt32(strNameIndex, ref iIndex);
            }
            return iIndex;
        }
        /// <summary>
        /// Global buffer layout: byte 0 is the version, byte 1 the bank-select method, and byte 2
        /// the drum channel plus one. From byte 3 come the controller min and max, (index, string)
        /// pairs ending in 0xff, the note-set count, and then each note set as name, BasedOn name
        /// and (note, string) pairs ending in 0xff. A final 0xff closes the buffer.
        /// </summary>
        private static readonly int IGLOB_min = 5;
        private static readonly int IGLOB_Variable = 3;
        private static readonly int IGLOB_DrumChan = 2;
        private static readonly int IGLOB_iBankSelectMethod = 1;
        private static readonly int GLOB_VERSION = 1;
        private static readonly int IGLOB_version = 0;
        private static readonly int[] m_mpIDrumToNote = new int[47];

        /// <summary>
        /// The buffer is replaced by ReadGlobals even when parsing then fails.
        /// </summary>
        private byte[] m_rgbGlobals;
        /// <summary>
        /// Shared read/write cursor for all Get/Add global calls. Every reader and writer sets it
        /// back to 3 before starting, skipping the fixed header.
        /// </summary>
        private int m_irgbNext;
        /// <summary>
        /// Logical length. Reads stop at it, writes grow it by 200 bytes at a time, and
        /// WriteGlobals trims it to the cursor at the end.
        /// </summary>
        private int m_cbGlobals;
        /// <summary>
        /// Inclusive range of controller indices that may hold names. A minimum of 0xff means none.
        /// </summary>
        private int m_iCtrlMin;
        private int m_iCtrlMax;
        /// <summary>
        /// Indexed directly by controller number, with RPN names at their number plus 128.
        /// </summary>
        private string[] m_rgCtrlName;
        /// <summary>
        /// Next free note-set serialization index, written as the count byte in the globals.
        /// InitNamesets resets it to 0.
        /// </summary>
        private int m_cNamesetNotes;
        private NameSet m_psetSet;
        private NameSet m_csetSet;
        private NameSet m_nsetSet;

        /// <summary>
        /// Builds the 5-byte default header: version 1, bank-select 0xff (unset) and drum channel 0
        /// (none). The cursor starts at 3 for the variable part.
        /// </summary>
        private void InitGlobals()
        {
            Array.Resize<byte>(ref this.m_rgbGlobals, 5);
            this.m_cbGlobals = this.m_rgbGlobals.GetUpperBound(0) + 1;
            this.m_rgbGlobals[0] = 1;
            this.m_rgbGlobals[1] = 0xff;
            this.m_rgbGlobals[2] = 0;
            this.m_irgbNext = 3;
        }

        /// <summary>
        /// Shrinks the buffer to 5 bytes, keeping bytes 0 to 2, which Array.Resize preserves. It
        /// then appends the controller section, the note sets and the closing 0xff. Note sets are
        /// written in the order of their stored index, 0, 1, 2 and so on, stopping at the first
        /// index not found, which is the order ReadGlobals needs.
        /// </summary>
        private bool WriteGlobals()
        {
            LogUtil.LogEntry("Plib.WriteGlobals");
            Array.Resize<byte>(ref this.m_rgbGlobals, 5);
            this.m_cbGlobals = this.m_rgbGlobals.GetUpperBound(0) + 1;
            this.m_irgbNext = 3;
            this.AddGlobalByte(this.m_iCtrlMin);
            this.AddGlobalByte(this.m_iCtrlMax);
            for (int iRpn = this.m_iCtrlMin; (iRpn <= this.m_iCtrlMax); iRpn++)
            {
                if (!string.IsNullOrEmpty(this.m_rgCtrlName[iRpn]))
                {
                    this.AddGlobalByte(iRpn);
                    this.AddGlobalString(this.m_rgCtrlName[iRpn]);
                }
            }
            this.AddGlobalByte(0xff);
            this.AddGlobalByte(this.m_cNamesetNotes);
            int iNameset = 0;
            while (true)
            {
                string strIndex = Convert.ToString(iNameset);
                NameSet nsetCur;
                int iIndex = -1;
                // Each index triggers a fresh scan of m_nsetSet from the start for the set whose
                // stored index text equals strIndex.
                while (true)
                {
                    nsetCur = this.m_nsetSet.GetNextObj(ref iIndex);
                    if ((iIndex == -1))
                    {
                        break;
                    }
                    if ((((nsetCur != null) && (strIndex == nsetCur.GetProp(IPROP_INamesetNotes)))))
                    {
                        break;
                    }
                }
                if (iIndex == -1)
                {
                    break;
                }
                this.AddGlobalString(nsetCur.Name);
                string strBased = nsetCur.GetProp(IPROP_BasedOn);
                this.AddGlobalString(strBased);
                this.AddNameSetToGlobals(nsetCur);
                iNameset++;
            }
            this.AddGlobalByte(0xff);
            // The buffer is trimmed to the bytes actually written, so ReadGlobals' check that the
            // cursor ends exactly at the length holds.
            int cbNeed = this.m_irgbNext;
            this.m_cbGlobals = cbNeed;
            Array.Resize<byte>(ref this.m_rgbGlobals, cbNeed);
            return true;
        }

        /// <summary>
        /// Replaces all three trees with empty, unnamed sets and restarts note-set numbering at 0.
        /// </summary>
        private void InitNamesets()
        {
            NameSet nset = new NameSet();
            nset.Name = "";
            this.m_psetSet = nset;
            nset = new NameSet();
            nset.Name = "";
            this.m_csetSet = nset;
            nset = new NameSet();
            nset.Name = "";
            this.m_nsetSet = nset;
            this.m_cNamesetNotes = 0;
        }

        /// <summary>
        /// Reads and validates the library's global buffer. It requires S_OK, at least 6 bytes and
        /// a version byte equal to GLOB_VERSION; a version mismatch asks the user to upgrade. It
        /// then parses controller names and note sets into the current trees. Any out-of-range
        /// controller index, empty set name, missing terminator or trailing byte fails with a
        /// format error.
        /// </summary>
        private bool ReadGlobals()
        {
            LogUtil.LogEntry("plib.ReadGlobals");
            int iRpn, iNote;
            NameSet nsetCur;
            int iNameset;
            string strName;
            string strBased, strNote;
            int cNamesetNotes, cbSize, hrBuf;

            byte[] rgbGlobals = InteropUtil.RgbOfHandle((IntPtr)this.m_lib.GetSynthGlobalState(out cbSize, out hrBuf), cbSize);
            this.m_rgbGlobals = rgbGlobals;
            if (hrBuf == OLE.S_OK && rgbGlobals.GetUpperBound(0) >= 5)
            {
                if (rgbGlobals[0] != GLOB_VERSION)
                {
                    ErrMgr.AddinMsgBox("Error:  Your Patchlib Anvil Studio accessory needs to be upgraded before you can load this newer version patch library for synthesizer " + this.SynthName.Trim() + " from file " + this.Path, MessageBoxButtons.OK);
                    return false;
                }

                this.m_cbGlobals = rgbGlobals.GetUpperBound(0) + 1;
                this.m_irgbNext = 3;
                this.m_iCtrlMin = this.GetGlobalByte();

                int iCtrlMax = this.GetGlobalByte();
                this.m_iCtrlMax = iCtrlMax;

                // With a minimum of 0xff there are no controller names, and the next byte must be
                // the section terminator. The array is sized to max plus one so that index max is
                // valid.
                if (this.m_iCtrlMin != 0xff)
                {
                    Array.Resize<string>(ref this.m_rgCtrlName, iCtrlMax + 1);
                    
                    for (iRpn = this.GetGlobalByte(); (iRpn != 0xff); iRpn = this.GetGlobalByte())
                    {
                        if ((((iRpn < this.m_iCtrlMin) || (iRpn > this.m_iCtrlMax))))
                        {
                            ErrMgr.AddinMsgBox("Error:  " + this.Path + " is not a properly formatted patch library.");
                            return false;
                        }
                        this.m_rgCtrlName[iRpn] = this.GetGlobalString();
                    }
                }
                else if (this.GetGlobalByte() != 0xff)
                {
                    ErrMgr.AddinMsgBox("Error:  " + this.Path + " is not a properly formatted patch library.");
                    return false;
                }

                // A single count byte limits the number of note sets to 255.
                cNamesetNotes = this.GetGlobalByte();
                for (iNameset = 0; (iNameset < cNamesetNotes); iNameset++)
                {
                    if (((strName = this.GetGlobalString()) == ""))
                    {
                        ErrMgr.AddinMsgBox("Error:  " + this.Path + " is not a properly formatted patch library.");
                        return false;
                    }
                    nsetCur = AddNewNameSetTo(strName, this.m_nsetSet);
                    strBased = this.GetGlobalString();
                    nsetCur.SetProp(IPROP_BasedOn, strBased);
                    while (true)
                    {
                        iNote = this.GetGlobalByte();
                        if ((iNote == 0xff))
                        {
                            break;
                        }
                        strNote = this.GetGlobalString();
                        // Empty note names are skipped rather than stored.
                        if (!string.IsNullOrEmpty(strNote))
                        {
                            nsetCur.AddStrAt(iNote, strNote);
                        }
                    }
                }

                // The buffer is accepted only if the closing 0xff is present and the cursor lands
                // exactly on the end. Any extra bytes count as corruption.
                if (this.GetGlobalByte() == 0xff && this.m_irgbNext == this.m_cbGlobals)
                {
                    return true;
                }
            }

            ErrMgr.AddinMsgBox("Error:  " + this.Path + " is not a properly formatted patch library.");
            return false;
        }

        /// <summary>
        /// Reads a length byte, then that many UTF-16 code units, each as a low byte followed by a
        /// high byte. For example, 02 41 00 42 00 gives "AB". At the end of the buffer it returns
        /// "" without reading.
        /// </summary>
        private string GetGlobalString()
        {
            string strResult = "";
            if (this.m_irgbNext < this.m_cbGlobals)
            {
                int cChars = this.GetGlobalByte();
                if (cChars >= 1)
                {
                    int cLeft = cChars;
                    do
                    {
                        int iChar = this.GetGlobalByte();
                        iChar |= this.GetGlobalByte() << 8;
                        strResult = strResult + new string((char)iChar, 1);
                        cLeft--;
                    }
                    while (cLeft > 0);
                }
            }
            return strResult;
        }

        /// <summary>
        /// Past the logical end it returns 0xff without moving the cursor, so truncated data reads
        /// as section terminators.
        /// </summary>
        private int GetGlobalByte()
        {
            int irgbNext = this.m_irgbNext;
            if (irgbNext < this.m_cbGlobals)
            {
                byte b = this.m_rgbGlobals[irgbNext];
                this.m_irgbNext = irgbNext + 1;
                return b;
            }
            return 0xff;
        }

        /// <summary>
        /// Decodes one field of a bank record. It returns -1 for index -1 or an index past
        /// BankCount. BANK_ATTR_f1 gives bytes 2 and 3 as a little-endian value. Otherwise bytes 0
        /// and 1 give the MIDI bank number, with 0xFFFF mapped to -1. For example, 2C 01 gives 300.
        /// </summary>
        private int BankAttr(int iBankLib, int iAttr)
        {
            if ((iBankLib != -1) && (iBankLib < this.m_lib.BankCount))
            {
                int cb;
                int hr;
                byte[] rgb = InteropUtil.RgbOfHandle((IntPtr)this.m_lib.GetBankData((short)iBankLib, out cb, out hr), cb);
                if (iAttr == BANK_ATTR_f1)
                {
                    return ((rgb[3] << 8) | rgb[2]);
                }
                byte bLow = rgb[BANK_ATTR_BankMidi];
                if ((((bLow == 0xff) && (rgb[BANK_ATTR_BankMidi + 1] == 0xff))))
                {
                    return -1;
                }
                return ((rgb[BANK_ATTR_BankMidi + 1] << 8) | bLow);
            }
            return -1;
        }

        /// <summary>
        /// The program's own name in the bank wins, taking its note set and its character in the
        /// Drums string. If the name is empty, BasedOn decides. "0..127" names the program by its
        /// number, and "1..128" by its number plus one, so program 0 becomes "1". Any other value
        /// repeats the lookup in the named bank of the patch tree. With no name and no BasedOn, the
        /// ref outputs are left as they were.
        /// </summary>
        private string StrPatchFind(int iProg, NameSet psetBank, ref bool fPatchIsDrum, ref NameSet nset)
        {
            string strPatchName = psetBank.GetStrAt(iProg);
            if (string.IsNullOrEmpty(strPatchName))
            {
                string strProgCopiedFrom = psetBank.GetProp(IPROP_BasedOn);
                if (!string.IsNullOrEmpty(strProgCopiedFrom))
                {
                    if (strProgCopiedFrom == "0..127")
                    {
                        nset = null;
                        fPatchIsDrum = false;
                        strPatchName = Convert.ToString(iProg);
                    }
                    else if (strProgCopiedFrom == "1..128")
                    {
                        nset = null;
                        fPatchIsDrum = false;
                        strPatchName = Convert.ToString((iProg + 1));
                    }
                    else
                    {
                        NameSet psetInheritedBank = this.m_psetSet.GetObjOfName(strProgCopiedFrom);
                        strPatchName = this.StrPatchFind(iProg, psetInheritedBank,
                          ref fPatchIsDrum, ref nset);
                    }
                }
            }
            else
            {
                nset = psetBank.GetObjAt(iProg);
                string str = psetBank.GetProp(IPROP_Drums);
                fPatchIsDrum = StrUtl.Mid(str, iProg, 1) == "1";
            }
            return strPatchName;
        }

        /// <summary>
        /// Scans the patches in order and returns the first one with the same name, the same drum
        /// flag and the same note-set object; two null sets also match. It returns -1 when none
        /// matches. Each candidate fetches its patch record twice.
        /// </summary>
        private int PatchFind(string strPatchName, NameSet nset, bool fPatchIsDrum)
        {
            int iCurPatch;
            int hr;
            
            for (iCurPatch = 0; (iCurPatch < this.m_lib.PatchCount); iCurPatch++)
            {
                if (((this.m_lib.GetPatchName((short)iCurPatch, out hr) == strPatchName) &&
                  ((this.PatchAttrDrum(iCurPatch) == fPatchIsDrum))) &&
                    ((object)this.PatchAttrNoteNames(iCurPatch) == (object)nset))
                {
                    break;
                }
            }

            if ((iCurPatch < this.m_lib.PatchCount))
            {
                return iCurPatch;
            }
            return -1;
        }

        /// <summary>
        /// Applies the named set's BasedOn chain first, so the set's own names overwrite inherited
        /// ones at the same index. Each index is shifted by iOffset, so RPN entry 3 with offset 128
        /// lands at 131. The range and the array grow as needed. An unknown set name adds nothing.
        /// </summary>
        private void FillCtrlsFromNameset(string strNameset, int iOffset)
        {
            NameSet psetCtrl = this.m_csetSet.GetObjOfName(strNameset);
            if (psetCtrl != null)
            {
                string strId;
                int iCtrl;
                string strCtrlBasedOn = psetCtrl.GetProp(IPROP_BasedOn);
                if (!string.IsNullOrEmpty(strCtrlBasedOn))
                {
                    this.FillCtrlsFromNameset(strCtrlBasedOn, iOffset);
                }

                iCtrl = -1;
                strId = psetCtrl.GetNextStr(ref iCtrl);
                if (iCtrl >= 0)
                {
                    do
                    {
                        if (!string.IsNullOrEmpty(strId))
                        {
                            int iRpnCur = iCtrl + iOffset;
                            if (iRpnCur < this.m_iCtrlMin)
                            {
                                this.m_iCtrlMin = iRpnCur;
                            }
                            if (iRpnCur > this.m_iCtrlMax)
                            {
                                this.m_iCtrlMax = iRpnCur;
                                Array.Resize<string>(ref this.m_rgCtrlName, iRpnCur + 1);
                            }
                            this.m_rgCtrlName[iRpnCur] = strId;
                        }
                        strId = psetCtrl.GetNextStr(ref iCtrl);
                    }
                    while (iCtrl >= 0);
                }
            }
        }

        /// <summary>
        /// Writes one (note, string) pair for each non-empty name in the set, then the 0xff
        /// terminator that ReadGlobals stops on.
        /// </summary>
        private void AddNameSetToGlobals(NameSet nsetCur)
        {
            int iNote;
            string strNote;
            iNote = -1;
            strNote = nsetCur.GetNextStr(ref iNote);
            if (iNote >= 0)
            {
                do
                {
                    if (!string.IsNullOrEmpty(strNote))
                    {
                        this.AddGlobalByte(iNote);
                        this.AddGlobalString(strNote);
                    }
                    strNote = nsetCur.GetNextStr(ref iNote);
                }
                while (iNote >= 0);
            }
            this.AddGlobalByte(0xff);
        }

        /// <summary>
        /// Writes a length byte, then each character as a low byte followed by a high byte. The
        /// length is masked to 8 bits, so a 300-character string writes length 44 and only its
        /// first 44 characters.
        /// </summary>
        private void AddGlobalString(string strName)
        {
            int i;
            int cLen = strName.Length & 0xff;
            this.AddGlobalByte(cLen);
            for (i = 0; (i < cLen); i++)
            {
                int iChar = StrUtl.IffIn(strName, i);
                this.AddGlobalByte(iChar & 0xff);
                this.AddGlobalByte((iChar >> 8) & 0xff);
            }
        }

        /// <summary>
        /// Grows the buffer by 200 bytes whenever the cursor reaches its length. Only the low 8
        /// bits of b are stored.
        /// </summary>
        private void AddGlobalByte(int b)
        {
            if (this.m_irgbNext >= this.m_cbGlobals)
            {
                int cbOld = this.m_cbGlobals;
                int cbNew = cbOld + 200;
                this.m_cbGlobals = cbNew;
                Array.Resize<byte>(ref this.m_rgbGlobals, cbNew);
            }
            this.m_rgbGlobals[this.m_irgbNext] = (byte)b;
            this.m_irgbNext = this.m_irgbNext + 1;
        }

        /// <summary>
        /// References are released only during explicit disposal. The base class is disposed either
        /// way, and the finally block ensures it runs even if the release throws.
        /// </summary>
        protected override void Dispose(bool b)
        {
            if (b)
            {
                try
                {
                    ReleaseRefs();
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
    }
}
