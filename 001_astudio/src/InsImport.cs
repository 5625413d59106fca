/*
 * Imports one synthesizer's definition from a sectioned instrument definition text file into a
 * SynthPlib. ImportInsFile reads the file in up to two passes. The first pass builds patch, note
 * and controller name sets from the name sections and lists every synth header of the instrument
 * definitions section in a DlgSelSynth. After the user picks one, the second pass seeks back to
 * that section and applies only the chosen synth's lines. The helpers share the library and the
 * name-set collections through static fields that ImportInsFile sets at its start and clears at
 * its end.
 */
#pragma warning disable 1591
using System;
using System.IO;

using AsBase;

namespace astudio
{
    public sealed class InsImport
    {
        /// <summary>
        /// These values match the literals iMode takes in ImportInsFile; 0 is the starting mode, in
        /// which any data or header line is a format error.
        /// </summary>
        public static int MODE_Globals = 0;
        public static int MODE_PatchNames = 1;
        public static int MODE_NoteNames = 2;
        public static int MODE_ControllerNames = 3;
        public static int MODE_InstrumentDefinitions = 4;
        public static int MODE_RpnNames = 5;
        public static int MODE_NRpnNames = 6;
        /// <summary>
        /// Valid only during an ImportInsFile call, which assigns them before parsing and nulls the
        /// name-set references afterwards; the helpers below read them instead of taking
        /// parameters.
        /// </summary>
        static SynthPlib m_synthPlib;
        static NameSet m_psetSet, m_csetSet, m_nsetSet;
        /// <summary>
        /// Names of the control, RPN and NRPN name sets chosen by the selected synth; the control
        /// and RPN names are passed to WriteNamesetsToPatchLib.
        /// </summary>
        static string m_strCtrlNameSet, m_strRpnNameSet, m_strNrpnNameSet;

        public static bool ImportInsFile(SynthPlib plib, string strPath, ref string SynthName, NameSet psetSet, NameSet csetSet, NameSet nsetSet, ref bool fBankSelMethodSpecified)
        {
            StreamReader reader = null;
            DlgSelSynth dlg;
            NameSet patchSet = null;
            NameSet noteSet = null;
            NameSet ctrlSet = null;
            string strLine;
            string strError = null;
            int iMode = 0;
            int iLineNum = 0;
            // Byte offset just past the last line read, used to remember where the instrument
            // definitions section begins.
            int iReadPos = 0;
            int iSkipToLine = 0;
            int iSkipToPos = 0;
            int iDefsLine = 0;
            int iDefsPos = 0;
            int iSelectedLine = 0;
            int iIter;
            bool fSynthSelected = false;
            bool fAborted = false;
            bool fCancel;
            bool fResult;

            Profile.FuncEnter(115, strPath);
            fResult = false;
            fBankSelMethodSpecified = false;
            fCancel = false;
            dlg = new DlgSelSynth();
            strLine = "";
            m_synthPlib = plib;
            m_psetSet = psetSet;
            m_csetSet = csetSet;
            m_nsetSet = nsetSet;
            m_strCtrlNameSet = "";
            m_strRpnNameSet = "";
            m_strNrpnNameSet = "";
            // A plain numeric note set is created up front so that Key[] lines can refer to it by
            // name; each note 0 to 127 is named by its own number.
            noteSet = SynthPlib.AddNewNameSetTo("0..127", m_nsetSet);
            iIter = 0;
            do
            {
                noteSet.AddStrAt(iIter, Convert.ToString(iIter));
                iIter++;
            }
            while (iIter < 128);

            // Runs once for the scan and once more for the chosen synth; every exit is a break
            // below.
            while (true)
            {
                reader = null;
                try
                {
                    reader = new StreamReader(strPath);

                    iReadPos = 0;
                    // On the second pass, reading resumes right after the instrument definitions
                    // header, and the line counter is restored so messages still report real file
                    // line numbers.
                    if (iSkipToLine > 0)
                    {
                        iLineNum = iSkipToLine;
                        reader.BaseStream.Seek(iSkipToPos, SeekOrigin.Begin);
                        iReadPos = iSkipToPos;
                    }
                    while (strError == null && !reader.EndOfStream)
                    {
                        string strUndefined = null;
                        int iRangeMax = -1;
                        bool fFormatError = false;
                        string lVal = null;
                        string rVal = null;
                        int iIndex = 0;
                        int iIndex2 = 0;
                        int iResult;
                        NameSet nameSet;

                        strLine = reader.ReadLine();
                        // The offset is advanced before trimming and counts two bytes for a CR LF
                        // ending, so a 20-character line moves it by 22.
                        iReadPos = strLine.Length + iReadPos + 2;
                        strLine = strLine.Trim();
                        iLineNum = iLineNum + 1;
                        // Blank lines and lines starting with ';' are skipped and never set an
                        // error.
                        if (string.IsNullOrEmpty(strLine) || (StrUtl.Left(strLine, 1) == ";"))
                        {
                            continue;
                        }
                        if (StrUtl.Left(strLine, 1) == ".")
                        {
                            // Section headers are compared case-insensitively after trimming; an
                            // unknown header is a format error.
                            strLine = strLine.Trim().ToLower();
                            if (strLine == ".patch names")
                            {
                                iMode = 1;
                            }
                            else if (strLine == ".note names")
                            {
                                iMode = 2;
                            }
                            else if (strLine == ".controller names")
                            {
                                iMode = 3;
                            }
                            else if (strLine == ".rpn names")
                            {
                                iMode = 5;
                            }
                            else if (strLine == ".nrpn names")
                            {
                                iMode = 6;
                            }
                            else if (strLine == ".instrument definitions")
                            {
                                iMode = 4;
                                // Remembers the position after this header so that the second pass
                                // can seek straight to the synth entries.
                                iDefsLine = iLineNum;
                                iDefsPos = iReadPos;
                            }
                            else
                            {
                                fFormatError = true;
                            }
                        }
                        else if (StrUtl.Left(strLine, 1) == "[")
                        {
                            // Drops the first and last characters, so "[General MIDI]" becomes
                            // "General MIDI".
                            string strName = StrUtl.Mid(strLine, 1, strLine.Length - 2);
                            switch (iMode)
                            {
                                case 1: //patches
                                    patchSet = SynthPlib.AddNewNameSetTo(strName, m_psetSet);
                                    // A bank value of -2 in property 3 marks a patch set not yet
                                    // bound to any bank; PsetOfBankRef relies on this marker.
                                    patchSet.SetProp(3, Convert.ToString(-2));
                                    break;

                                case 2: //notes
                                    noteSet = SynthPlib.AddNewNameSetTo(strName, m_nsetSet);
                                    break;

                                case 3: //controllers
                                case 5: //rpns
                                case 6: //nrpns
                                    ctrlSet = SynthPlib.AddNewNameSetTo(strName, m_csetSet);
                                    break;

                                case 4: //synths
                                    // In the first pass every synth header is only listed. In the
                                    // second, the header at the chosen line supplies SynthName,
                                    // and a later header ends the read.
                                    if (!fSynthSelected)
                                    {
                                        dlg.AddSynth(strName, iLineNum);
                                    }
                                    else if (string.IsNullOrEmpty(SynthName) && (iLineNum >= iSelectedLine))
                                    {
                                        SynthName = strName;
                                    }
                                    else if (iLineNum > iSelectedLine)
                                    {
                                        // The next synth's header ends the chosen synth's
                                        // definition: the rest of the file is skipped.
                                        reader.ReadToEnd();
                                    }
                                    break;

                                default:
                                    fFormatError = true;
                                    break;
                            }
                        }
                        else
                        {
                            switch (iMode)
                            {
                                case 1: //patches
                                case 2: //notes
                                case 3: //controllers
                                    // Data lines go into the set opened by the most recent header
                                    // of the current section.
                                    if (iMode == 1)
                                        nameSet = patchSet;
                                    else if (iMode == 2)
                                        nameSet = noteSet;
                                    else
                                        nameSet = ctrlSet;
                                    if (!DivideEqual(strLine, ref lVal, ref rVal))
                                    {
                                        fFormatError = true;
                                    }
                                    else if (lVal.ToLower() == "basedon")
                                    {
                                        // A BasedOn line is stored as property 1 of the set
                                        // instead of as a numbered entry.
                                        nameSet.SetProp(1, rVal);
                                    }
                                    else if (!ParseIndex(lVal, ref iIndex))
                                    {
                                        fFormatError = true;
                                    }
                                    else if (iIndex >= 0 && iIndex <= 127)
                                    {
                                        nameSet.AddStrAt(iIndex, rVal);
                                    }
                                    else
                                    {
                                        // Indices outside 0 to 127, including "*" (-1), become a
                                        // range error instead of an entry.
                                        iRangeMax = 127;
                                    }
                                    break;

                                case 4: //synths
                                    // Skips every synth line in the first pass and, in the second,
                                    // the lines before the chosen synth's header.
                                    if (!fSynthSelected || string.IsNullOrEmpty(SynthName))
                                    {
                                        break;
                                    }
                                    // Keys are matched by case-insensitive prefix, so "drum[" and
                                    // "drumchan" do not clash because the fifth character differs.
                                    if (StrUtl.Left(strLine, 13).ToLower() == "bankselmethod")
                                    {
                                        if (!DivideEqual(strLine, ref lVal, ref rVal))
                                        {
                                            fFormatError = true;
                                        }
                                        else
                                        {
                                            // A non-numeric value throws here; the catch below
                                            // reports it as a format error for this line.
                                            iIndex = Convert.ToInt32(rVal);
                                            if (iIndex >= 0 && iIndex <= 3)
                                            {
                                                plib.BankSelMethod = iIndex;
                                                fBankSelMethodSpecified = true;
                                            }
                                            else
                                            {
                                                iRangeMax = 3;
                                            }
                                        }
                                    }
                                    else if (StrUtl.Left(strLine, 6).ToLower() == "patch[")
                                    {
                                        if (!DivideEqual(strLine, ref lVal, ref rVal) || !ParseArrayIndex(lVal, ref iIndex))
                                        {
                                            fFormatError = true;
                                        }
                                        else if (iIndex < -1 || iIndex > 16256)
                                        {
                                            iRangeMax = 16256;
                                        }
                                        else
                                        {
                                            // Binds the named patch set to this bank; an unknown
                                            // name, other than the two numeric names PsetOfBankRef
                                            // creates, is reported as undefined.
                                            patchSet = PsetOfBankRef(rVal, iIndex);
                                            if (patchSet == null)
                                            {
                                                strUndefined = rVal;
                                            }
                                        }
                                    }
                                    else if (StrUtl.Left(strLine, 7).ToLower() == "control")
                                    {
                                        if (!DivideEqual(strLine, ref lVal, ref rVal))
                                        {
                                            fFormatError = true;
                                        }
                                        else if (!string.IsNullOrEmpty(m_strCtrlNameSet))
                                        {
                                            // A second Control line is reported, but the first set
                                            // is kept and the import continues.
                                            ErrMgr.AddinMsgBox("Error in line " + iLineNum + ".  Control set already defined for this synth");
                                        }
                                        else if (m_csetSet.GetObjOfName(rVal) == null)
                                        {
                                            strUndefined = rVal;
                                        }
                                        else
                                        {
                                            m_strCtrlNameSet = rVal;
                                        }
                                    }
                                    else if (StrUtl.Left(strLine, 4).ToLower() == "rpn=" || StrUtl.Left(strLine, 5).ToLower() == "nrpn=")
                                    {
                                        if (!DivideEqual(strLine, ref lVal, ref rVal))
                                        {
                                            fFormatError = true;
                                        }
                                        else if (m_csetSet.GetObjOfName(rVal) == null)
                                        {
                                            strUndefined = rVal;
                                        }
                                        else if (StrUtl.Left(strLine, 4).ToLower() == "rpn=")
                                        {
                                            m_strRpnNameSet = rVal;
                                        }
                                        else
                                        {
                                            m_strNrpnNameSet = rVal;
                                        }
                                    }
                                    else if (StrUtl.Left(strLine, 4).ToLower() == "key[")
                                    {
                                        if (!DivideEqual(strLine, ref lVal, ref rVal))
                                        {
                                            fFormatError = true;
                                            break;
                                        }
                                        // The note set is looked up before the indices are parsed,
                                        // so an undefined name is reported ahead of a malformed
                                        // index.
                                        noteSet = m_nsetSet.GetObjOfName(rVal);
                                        if (noteSet == null)
                                        {
                                            strUndefined = rVal;
                                        }
                                        else if (!ParseArrayIndicies(lVal, ref iIndex, ref iIndex2))
                                        {
                                            fFormatError = true;
                                        }
                                        else if (iIndex < -1 || iIndex > 16256)
                                        {
                                            iRangeMax = 16256;
                                        }
                                        else if (iIndex2 < -1 || iIndex2 > 127)
                                        {
                                            iRangeMax = 127;
                                        }
                                        else
                                        {
                                            // -1 means no patch set matched the bank, and -2 means
                                            // a matched set has no name at that program.
                                            iResult = SetBankPatchAttr(iIndex, iIndex2, false, noteSet);
                                            if (iResult == -1)
                                            {
                                                strUndefined = Convert.ToString(iIndex);
                                            }
                                            else if (iResult != 0)
                                            {
                                                strUndefined = "program " + Convert.ToString(iIndex2) + " within bank";
                                            }
                                        }
                                    }
                                    else if (StrUtl.Left(strLine, 5).ToLower() == "drum[")
                                    {
                                        // Drum lines are accepted only with the value "1"; for
                                        // example "Drum[*,0]=1" gives bank -1 and program 0.
                                        if (!DivideEqual(strLine, ref lVal, ref rVal) || rVal != "1" || !ParseArrayIndicies(lVal, ref iIndex, ref iIndex2))
                                        {
                                            fFormatError = true;
                                        }
                                        else if (iIndex < -1 || iIndex > 16256)
                                        {
                                            iRangeMax = 16256;
                                        }
                                        else if (iIndex2 < -1 || iIndex2 > 127)
                                        {
                                            iRangeMax = 127;
                                        }
                                        else
                                        {
                                            iResult = SetBankPatchAttr(iIndex, iIndex2, true, null);
                                            if (iResult == -1)
                                            {
                                                strUndefined = Convert.ToString(iIndex);
                                            }
                                            else if (iResult != 0)
                                            {
                                                strUndefined = "program " + Convert.ToString(iIndex2) + " within bank";
                                            }
                                        }
                                    }
                                    else if (StrUtl.Left(strLine, 8).ToLower() == "drumchan")
                                    {
                                        if (!DivideEqual(strLine, ref lVal, ref rVal) || !ParseIndex(rVal, ref iIndex))
                                        {
                                            fFormatError = true;
                                        }
                                        else if (iIndex >= 0 && iIndex <= 15)
                                        {
                                            plib.DrumChan = iIndex;
                                        }
                                        else
                                        {
                                            iRangeMax = 15;
                                        }
                                    }
                                    else
                                    {
                                        fFormatError = true;
                                    }
                                    break;

                                case 5: //rpns
                                case 6: //nrpns
                                    if (!DivideEqual(strLine, ref lVal, ref rVal) || !ParseIndex(lVal, ref iIndex))
                                    {
                                        fFormatError = true;
                                    }
                                    else if (iIndex < 127)
                                    {
                                        ctrlSet.AddStrAt(iIndex, rVal);
                                    }
                                    break;

                                default:
                                    fFormatError = true;
                                    break;
                            }
                        }

                        // The checks run in a fixed order: undefined reference, then range, then
                        // format. An undefined reference does not stop parsing, so several can be
                        // reported in one run, but fCancel later stops the final write.
                        if (strUndefined != null)
                        {
                            ErrMgr.AddinMsgBox("Reference to undefined identifier: " + strUndefined + " in line " + iLineNum);
                            fCancel = true;
                        }
                        else if (iRangeMax >= 0)
                        {
                            strError = "Error in line " + iLineNum + @": """ + strLine + @""" value must be from 0 to " + iRangeMax;
                        }
                        else if (fFormatError)
                        {
                            strError = "File format error in line " + iLineNum + @": """ + strLine + @"""";
                        }
                    }
                    // On error the reader is left open and is closed after the loop.
                    if (strError == null)
                    {
                        reader.Close();
                        reader.Dispose();
                        reader = null;
                    }
                }
                catch (Exception)
                {
                    strError = "File format error in line " + iLineNum + @": """ + strLine + @"""";
                }

                // Ends after an error or after the second pass; only a clean first pass goes on to
                // the selection step.
                if (strError != null || fSynthSelected)
                {
                    break;
                }
                // The message is only informational; ShowDlg then returns false for the empty
                // list, and the import is aborted.
                if (dlg.SynthList.Items.Count == 0)
                {
                    ErrMgr.AddinMsgBox("File contains no instrument definitions");
                }
                // With exactly one synth, ShowDlg selects it without showing the form.
                if (!dlg.ShowDlg())
                {
                    fAborted = true;
                    break;
                }
                // The chosen header's line number, or -1 when the user cancelled.
                iSelectedLine = dlg.GetSelectedSynth();
                dlg.Close();
                dlg.Dispose();
                dlg = null;
                if (iSelectedLine < 0)
                {
                    fAborted = true;
                    break;
                }
                fSynthSelected = true;
                // The second pass starts after the instrument definitions header, so the section
                // mode must be set explicitly.
                iMode = 4;
                iSkipToLine = iDefsLine;
                iSkipToPos = iDefsPos;
            }

            if (strError != null)
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
                ErrMgr.AddinMsgBox(strError);
            }
            else if (!fAborted && !fCancel)
            {
                fResult = plib.WriteNamesetsToPatchLib(m_strCtrlNameSet, m_strRpnNameSet, true);
            }
            m_psetSet = null;
            m_csetSet = null;
            m_nsetSet = null;
            m_synthPlib = null;
            Profile.FuncExit(115);
            return fResult;
        }

        /// <summary>
        /// Returns a patch set named strBankName and bound to bank iBankMidi, or null if no set has
        /// that name. The names "0..127" and "1..128" are created on demand with entries numbered
        /// from 0 or 1. If the named set is already bound to a bank, a new set with the same name
        /// is added and linked to it through SetBaseProp, so one list of names can serve several
        /// banks. For example, Patch[0] and Patch[1] naming one set yield two sets bound to 0 and
        /// 1.
        /// </summary>
        static NameSet PsetOfBankRef(string strBankName, int iBankMidi)
        {
            NameSet newNameSetOfOldName;
            int iIter;
            int numberingStart;
            numberingStart = 0;
            newNameSetOfOldName = m_psetSet.GetObjOfName(strBankName);
            if (newNameSetOfOldName == null)
            {
                if ((strBankName == "0..127") || (strBankName == "1..128"))
                {
                    newNameSetOfOldName = SynthPlib.AddNewNameSetTo(strBankName, m_psetSet);
                    newNameSetOfOldName.SetProp(3, Convert.ToString(-2));
                    if (strBankName == "1..128")
                    {
                        numberingStart = 1;
                    }
                    iIter = 0;
                    do
                    {
                        newNameSetOfOldName.AddStrAt(iIter, Convert.ToString(iIter + numberingStart));
                        iIter++;
                    }
                    while (iIter < 0x80);
                }
                if (newNameSetOfOldName == null)
                {
                    return null;
                }
            }
            // Any value other than the -2 marker means an earlier Patch[] line already bound this
            // set.
            if (newNameSetOfOldName.GetPropLong(3) != -2)
            {
                NameSet oldBankSet = newNameSetOfOldName;

                newNameSetOfOldName = SynthPlib.AddNewNameSetTo(strBankName, m_psetSet);
                newNameSetOfOldName.SetBaseProp(oldBankSet);
            }
            newNameSetOfOldName.SetProp(3, Convert.ToString(iBankMidi));
            return newNameSetOfOldName;
        }

        /// <summary>
        /// Applies a drum flag or a note set to program iProg in every patch set bound to bank
        /// iBankMidi. A set matches when iBankMidi is -1, when its bound bank equals iBankMidi, or
        /// when it was bound to bank -1. Returns -1 if no set matched, 0 on success, and -2 as soon
        /// as a matched set has no name at iProg.
        /// </summary>
        static int SetBankPatchAttr(int iBankMidi, int iProg, bool fDrum, NameSet nset)
        {
            NameSet item;
            int position;
            int result = -1;
            m_synthPlib.UniqueIndexForNamesetNotes(nset);
            position = -1;
            item = m_psetSet.GetNextObj(ref position);
            if (position != -1)
            {
                do
                {
                    if ((item != null) && ((iBankMidi == -1) || (item.GetPropLong(3) == iBankMidi) || (item.GetPropLong(3) == -1)))
                    {
                        // Some sets may already have been updated before this early return.
                        if ((iProg != -1) && (string.IsNullOrEmpty(item.GetStrAt(iProg))))
                        {
                            return -2;
                        }
                        result = 0;
                        if (fDrum)
                        {
                            m_synthPlib.SetPsetProgAttrInt(item, iProg, 0, 1);
                        }
                        else
                        {
                            m_synthPlib.SetPsetProgAttrSet(item, iProg, nset);
                        }
                    }
                    item = m_psetSet.GetNextObj(ref position);
                }
                while (position != -1);
            }
            return result;
        }

        /// <summary>
        /// Splits at the first '=' without trimming, so "Patch[0]=General MIDI" gives "Patch[0]"
        /// and "General MIDI"; returns false when there is no '='.
        /// </summary>
        static bool DivideEqual(string strLine, ref string lVal, ref string rval)
        {
            int index = strLine.IndexOf('=');
            if (index >= 0)
            {
                lVal = StrUtl.Mid(strLine, 0, index);
                rval = StrUtl.Mid(strLine, index + 1, strLine.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// "*" (after trimming) becomes -1; any other text must convert to an integer.
        /// </summary>
        private static bool ParseIndex(string strVal, ref int iVal)
        {
            if (strVal.Trim() == "*")
            {
                iVal = -1;
                return true;
            }
            return Conv.ToInt32(strVal, ref iVal);
        }

        /// <summary>
        /// Parses the text between the first '[' and the first ']', so "Patch[*]" gives -1 and
        /// "Patch[2]" gives 2; returns false if either bracket is missing or out of order.
        /// </summary>
        static bool ParseArrayIndex(string strLine, ref int iVal)
        {
            int index = strLine.IndexOf('[');
            if (index >= 0)
            {
                string strVal;
                int endIndex = strLine.IndexOf(']');
                if (endIndex > index)
                {
                    strVal = StrUtl.Mid(strLine, index + 1, endIndex - index - 1);
                    if (strVal.Trim() == "*")
                    {
                        iVal = -1;
                        return true;
                    }
                    return Conv.ToInt32(strVal, ref iVal);
                }
            }
            return false;
        }

        /// <summary>
        /// Parses two comma-separated indices inside brackets, so "Key[0,9]" gives 0 and 9; either
        /// index may be "*" for -1, and the call fails when '[', ',' or ']' is missing or out of
        /// order.
        /// </summary>
        static bool ParseArrayIndicies(string strLine, ref int iVal1, ref int iVal2)
        {
            int index = strLine.IndexOf('[');
            if (index >= 0)
            {
                string strVal1;
                int startIndex = strLine.IndexOf(',');
                if (startIndex > index)
                {
                    strVal1 = StrUtl.Mid(strLine, index + 1, startIndex - index - 1);
                    if (strVal1.Trim() == "*")
                    {
                        iVal1 = -1;
                    }
                    else if (!Conv.ToInt32(strVal1, ref iVal1))
                    {
                        return false;
                    }
                    index = strLine.IndexOf(']');
                    if (index > startIndex)
                    {
                        string strVal = StrUtl.Mid(strLine, startIndex + 1, index - startIndex - 1);
                        if (ParseIndex(strVal, ref iVal2))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
#pragma warning restore 1591
