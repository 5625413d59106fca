using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AsBase;
using AsNative;
using addUtil;
using asUiCtrls;
namespace astudio
{
    public sealed class SkMgr
    {
        static public void Init()
        {
            m_rgActionKybd[0] = "Note Stem Up";
            m_rgActionKybd[1] = "Note Stem Down";
            m_rgActionKybd[2] = "Create Instrument Track";
            m_rgActionKybd[6] = "Record";
            m_rgActionKybd[5] = "Play";
            m_rgActionKybd[4] = "Stop";
            m_rgActionKybd[3] = "Rewind";
            m_rgActionKybd[7] = "View Mixer";
            m_rgActionKybd[8] = "View Composer";
            m_rgActionKybd[9] = "View Events";
            m_rgActionKybd[10] = "View Synthesizers";
            m_rgActionKybd[11] = "View Options";
            m_rgActionKybd[12] = "File New";
            m_rgActionKybd[40] = "File Open";
            m_rgActionKybd[13] = "File Save";
            m_rgActionKybd[41] = "File Print";
            m_rgActionKybd[14] = "Note Popup";
            m_rgActionKybd[15] = "Note Properties";
            m_rgActionKybd[16] = "Toggle Dotted Note";
            m_rgActionKybd[17] = "Insert Rest";
            m_rgActionKybd[18] = "Whole Note";
            m_rgActionKybd[19] = "Half Note";
            m_rgActionKybd[20] = "Quarter Note";
            m_rgActionKybd[21] = "8th Note";
            m_rgActionKybd[22] = "16th Note";
            m_rgActionKybd[23] = "32nd Note";
            m_rgActionKybd[24] = "Move note to other clef";
            m_rgActionKybd[35] = "Lock Score";
            m_rgActionKybd[36] = "Move to the end of song";
            m_rgActionKybd[37] = "Lengthen note(s)";
            m_rgActionKybd[38] = "Shorten note(s)";
            m_rgActionKybd[39] = "Toggle Insert Mode";
            m_rgActionKybd[42] = "Make selected note(s) quieter";
            m_rgActionKybd[43] = "Make selected note(s) louder";
            m_rgActionKybd[44] = "Stretch to start of measure";
            m_rgActionKybd[45] = "Stretch to start of measure (all tracks)";
            m_rgActionKybd[46] = "Compress to start of measure";
            m_rgActionKybd[47] = "Compress to start of measure (all tracks)";
            m_rgActionKybd[48] = "Step forward in song";
            m_rgActionKybd[49] = "Toggle Beam to next";
            m_rgActionKybd[50] = "Toggle Tie to next";
            m_rgActionKybd[51] = "Set Record+Play Start+End times";
            m_rgActionKybd[52] = "Edit Paste Insert";
            m_rgActionKybd[53] = "Edit Paste Over";
            m_rgActionKybd[54] = "Edit Paste Mix";
            m_rgActionKybd[55] = "Edit Paste Special";

            if(!RegUtilAs.TestRegBit(90))
            {
                RegUtilAs.SetRegSetting(
                    SZ_CRN+Convert.ToString(0), "Erase and re-record current track");
                RegUtilAs.SetRegSettingLong(
                    SZ_CRA+Convert.ToString(0), CTRLREC_ACTION_Rewind |
                    CTRLREC_ACTION_Erase);

                int j;
                for(j=0;j<m_rgKeyOfShortcut.Length;j++)
                {
                    if(22 == m_rgKeyOfShortcut[j])
                    {
                        break;
                    }
                }

                // remove shortcut "s" from previous key here if found
                if(j == m_rgKeyOfShortcut.Length)
                {
                    int i;
                    for(i=0;i<m_rgKeyOfShortcut.Length;i++)
                    {
                        if(22 == m_rgKeyOfShortcut[i]) { break; }
                    }
                    if(i != m_rgKeyOfShortcut.Length)
                    {
                        Set(i, -1);
                    }

                    // add shortcut "s" for this new name 'recordmetronome'
                    const int iShortcut_ = 25;

                    m_rgKeyOfShortcut[iShortcut_] = 22;
                    RegUtilAs.SetRegSettingLong(
                        SZ_Shortcut+Convert.ToString(iShortcut_), 22);
                }

                RegUtilAs.SetRegSetting(
                    SZ_CRN+Convert.ToString(1), "New audio track in new song");
                RegUtilAs.SetRegSettingLong(
                    SZ_CRA+Convert.ToString(1), CTRLREC_ACTION_NewFile
                    |CTRLREC_ACTION_NewTrack| 2 /* wave track kind */);
                
                for(j=0;j<m_rgKeyOfShortcut.Length;j++)
                {
                    if(17 == m_rgKeyOfShortcut[j])
                    {
                        break;
                    }
                }

                // remove shortcut "r" from previous key here if found
                if(j == m_rgKeyOfShortcut.Length)
                {
                    int i;
                    for(i=0;i<m_rgKeyOfShortcut.Length;i++)
                    {
                        if(17 == m_rgKeyOfShortcut[i]) { break; }
                    }
                    if(i != m_rgKeyOfShortcut.Length)
                    {
                        Set(i, -1);
                    }

                    // add shortcut "r" for this new name 'newaudionewsong'
                    const int iShortcut_ = 26;

                    m_rgKeyOfShortcut[iShortcut_] = 17;
                    RegUtilAs.SetRegSettingLong(
                        SZ_Shortcut+Convert.ToString(iShortcut_), 17);
                }

                RegUtilAs.SetRegSetting(
                    SZ_CRN+Convert.ToString(2), "New audio track in current song");
                RegUtilAs.SetRegSettingLong(
                    SZ_CRA+Convert.ToString(2), CTRLREC_ACTION_NewTrack
                    | 2 /* wave track kind */);
                
                for(j=0;j<m_rgKeyOfShortcut.Length;j++)
                {
                    if(18 == m_rgKeyOfShortcut[j])
                    {
                        break;
                    }
                }

                // remove shortcut "t" from previous key here if found
                if(j == m_rgKeyOfShortcut.Length)
                {
                    int i;
                    for(i=0;i<m_rgKeyOfShortcut.Length;i++)
                    {
                        if(18 == m_rgKeyOfShortcut[i]) { break; }
                    }
                    if(i != m_rgKeyOfShortcut.Length)
                    {
                        Set(i, -1);
                    }

                    // add shortcut "t" for this new name 'newaudiotrack'
                    const int iShortcut_ = 27;

                    m_rgKeyOfShortcut[iShortcut_] = 18;
                    RegUtilAs.SetRegSettingLong(
                        SZ_Shortcut+Convert.ToString(iShortcut_), 18);
                }

                // Play on the release of the space bar, as a settings reset leaves it
                // (RegUtilAs1.DeleteRegSettings)
                Set(5, 38);

                RegUtilAs.SetRegBit(90);
            }

            int iShortcut;
            for(iShortcut=0; iShortcut<m_rgKeyOfShortcut.Length; iShortcut++)
            {
                m_rgKeyOfShortcut[iShortcut] = RegUtilAs.GetRegSettingLong(
                    SZ_Shortcut+Convert.ToString(iShortcut), -1);
            }
        }
        
        static public void SetActionName(int iShortcut, string sVal)
        {
            if(25<=iShortcut && iShortcut<=34)
            {
                RegUtilAs.SetRegSetting(SZ_CRN+Convert.ToString(
                    iShortcut-25), sVal);
            }
        }
        static public string GetActionName(int iShortcut)
        {
            if(25<=iShortcut && iShortcut<=34)
            {
                return RegUtilAs.GetRegSetting(SZ_CRN+Convert.ToString(
                    iShortcut-25));
            }
            return m_rgActionKybd[iShortcut];
        }

        [return: MarshalAs(UnmanagedType.U1)]
        static public bool Set(int iShortcut, int iKey)
        {
            switch(iKey)
            {
            case 0:
            case 2:
            case 23:
            case 25:
            {
                ErrMgr.MsgWarning(202);
                return false;
            }
            }

            if(-1 != iKey)
            {
                int iSk = SkOfKey(iKey);
                if(-1 != iSk) { Set(iSk, -1); }
            }
            m_rgKeyOfShortcut[iShortcut] = iKey;
            RegUtilAs.SetRegSettingLong(SZ_Shortcut+Convert.ToString(
                iShortcut), iKey);

            return true;
        }
        static public int Get(int iShortcut)
        {
			if (0<=iShortcut && iShortcut<m_rgKeyOfShortcut.Length)
					return m_rgKeyOfShortcut[iShortcut];
				else
					return -1;
			
        }
        static public int SkOfKey(int iShortcutKey)
        {
            if(-1 == iShortcutKey) { return -1; }

            // space on key-up is left to a focused text box
            if(38 == iShortcutKey && CtrlOfTypeHasFocus(FLAG_TextBox)) { return -1; }

            for(int iKyShortcut=0; iKyShortcut<m_rgKeyOfShortcut.Length; iKyShortcut++)
            {
                if(iShortcutKey == m_rgKeyOfShortcut[iKyShortcut])
                {
                    return iKyShortcut;
                }
            }

            return -1;
        }
        static public int SkOfKey(int keyCode, int iShiftAltCtrl)
        {
            return SkOfKey(KeyOfKeycode(keyCode, iShiftAltCtrl));
        }
        static public int SkOfKey(KeyEventArgs e, [MarshalAs(UnmanagedType.U1)]bool fKeyup)
        {
            int iShiftAltCtrl = UiCtrl.ShiftAltCtrlOf(e, fKeyup);
            return SkOfKey(KeyOfKeycode((int)e.KeyCode, iShiftAltCtrl));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool TextBoxHasFocus()
        {
            return CtrlOfTypeHasFocus(FLAG_TextBox);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool CtrlOfTypeHasFocus(int mask)
        {
            Form form = Form.ActiveForm;
            if(null == form) { return false; }

            if(form.IsMdiContainer)
            {
                Form[] aChildForms = form.MdiChildren;
                bool fChildFound = false;
                for(int i=0; i<aChildForms.Length; i++)
                {
                    if(aChildForms[i].ContainsFocus)
                    {
                        form = aChildForms[i];
                        fChildFound = true;
                        break;
                    }
                }

                if(!fChildFound)
                {
                    return false;
                }
            }

            if(!form.ContainsFocus) { return false; }

            Control control = form.ActiveControl;
            if(null != control)
            {
                if(0 != (mask & FLAG_TextBox))
                {
                    if(AsBase.CastUtil.DerivesFrom(control, typeof(TextBox)))
                    {
                        return true;
                    }
                }
                if(0 != (mask & FLAG_ComboBox))
                {
                    if(AsBase.CastUtil.DerivesFrom(control, typeof(ComboBox)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        static public int KeyOfKeycode(int keyCode, int iShiftAltCtrl)
        {
            int iKy = -1;

            if((AsBase.KMASK.Ctrl|AsBase.KMASK.KeyUp) == 
                (iShiftAltCtrl & (AsBase.KMASK.Ctrl|AsBase.KMASK.KeyUp)))
            {
                if(97<=keyCode && keyCode<=122)
                {
                    iKy = keyCode-97;
                }
                else if(65<=keyCode && keyCode<=90)
                {
                    iKy = keyCode-65;
                }
                else if(190 == keyCode)
                {
                    iKy = 26;
                }
                else if(32 == keyCode)
                {
                    iKy = 27;
                }
                else if(48<=keyCode && keyCode<=57)
                {
                    iKy = keyCode-20;
                }
            }
            else if(AsBase.KMASK.KeyUp == (
                iShiftAltCtrl & (AsBase.KMASK.Ctrl|AsBase.KMASK.KeyUp)))
            {
                if(32 == keyCode)
                {
                    iKy = 38;
                }
            }

            return iKy;
        }
        static public int KeyOfKeycode(KeyEventArgs e, [MarshalAs(UnmanagedType.U1)]bool fKeyup)
        {
            int iShiftAltCtrl = UiCtrl.ShiftAltCtrlOf(e, fKeyup);
            return KeyOfKeycode((int)e.KeyCode, iShiftAltCtrl);
        }
        static public void FillKeyCombo(System.Windows.Forms.ComboBox KeyCombo)
        {
            KeyCombo.Items.Clear();

            UiCtrl.CtrlAddItem(KeyCombo, PageMgr.g_szNone);
            int c;
            for(c='A'; c<='Z'; c++)
            {
                UiCtrl.CtrlAddItem(KeyCombo, "Ctrl+"+StrUtl.Str(c));
            }
            UiCtrl.CtrlAddItem(KeyCombo, "Ctrl+ . (period / full-stop)");
            Localize1.CtrlAddItemIds(KeyCombo, 350);
            for(c='0'; c<='9'; c++)
            {
                UiCtrl.CtrlAddItem(KeyCombo, "Ctrl+"+StrUtl.Str(c));
            }
            Localize1.CtrlAddItemIds(KeyCombo, 351);
        }
        static public void SetCtrlRecAction(int iCtrlRec, int lVal)
        {
            RegUtilAs.SetRegSettingLong(SZ_CRA+Convert.ToString(iCtrlRec), lVal);
        }
        static public int GetCtrlRecAction(int iCtrlRec)
        {
            return RegUtilAs.GetRegSettingLong(
                SZ_CRA+Convert.ToString(iCtrlRec), 0);
        }
        static public void DeleteCtrlRecAction(int iCtrlRecDel)
        {
            if(8>=iCtrlRecDel)
            {
                for(int iCtrlRec=iCtrlRecDel; true; )
                {
                    int iCtrlRecOld = iCtrlRec+1;

                    string sOldName;
                    if(0<=iCtrlRecOld && 9>=iCtrlRecOld)
                    {
                        sOldName = RegUtilAs.GetRegSetting(
                            SZ_CRN+Convert.ToString(iCtrlRecOld));
                    }
                    else
                    {
                        sOldName = m_rgActionKybd[iCtrlRecOld+25];
                    }
                    if(0<=iCtrlRec && 9>=iCtrlRec)
                    {
                        RegUtilAs.SetRegSetting(
                            SZ_CRN+Convert.ToString(iCtrlRec), sOldName);
                    }

                    int iNewAction = RegUtilAs.GetRegSettingLong(
                        SZ_CRA+Convert.ToString(iCtrlRecOld), 0);
                    RegUtilAs.SetRegSettingLong(
                        SZ_CRA+Convert.ToString(iCtrlRec), iNewAction);

                    int iKyOld;
                    int iSk = iCtrlRecOld+25;
                    if(0<=iSk && m_rgKeyOfShortcut.Length > iSk)
                    {
                        iKyOld = m_rgKeyOfShortcut[iSk];
                    }
                    else
                    {
                        iKyOld = -1;
                    }
                    Set(iCtrlRec+25, iKyOld);

                    iCtrlRec = iCtrlRecOld;
                    if(8>=iCtrlRec) { continue; }
                    break;
                }
            }

            // erase and delete the 9-th item
            string sBlank = "";
            RegUtilAs.SetRegSetting(SZ_CRN+Convert.ToString(9), sBlank);
            m_rgKeyOfShortcut[25+9] = -1;
            RegUtilAs.SetRegSettingLong(SZ_Shortcut+Convert.ToString(
                25+9), -1);
        }
        static public void CtrlRecDispatch(int iCtrlRec)
        {
            if(RecPlay.IsRecordingMoreThanVu())
            {
                RecPlay.StopButton();
                return;
            }

            int lAction = RegUtilAs.GetRegSettingLong(
                SZ_CRA+Convert.ToString(iCtrlRec), 0);

            int iTrack;
            int iTKind;
            if(0 != (lAction & SkMgr.CTRLREC_ACTION_NewTrack))
            {
                iTKind = (lAction & SkMgr.CTRLREC_ACTION_TrackKindMask);

                if(0 != (lAction & SkMgr.CTRLREC_ACTION_NewFile))
                {
                    if(0 != (lAction & SkMgr.CTRLREC_ACTION_SaveIfModified)
                        && SeqMgr.IsSeqModified())
                    {

                        if(String.IsNullOrEmpty(SeqMgr.SongFilename()))
                        {
                            RegUtilAs.SetRegBit(6);   // save as
                            SeqMgr.SongFileNeedsAName();
                        }
                        else if(SeqMgr.IsUntitledPath(SeqMgr.SongFilename()))
                        {
                            RegUtilAs.SetRegBit(6);   // save as
                        }
                        if(!SeqMgr.FileSaveMenu(false)) { return; }

                        SeqMgr.SetSeqModifiedTo(false);
                    }
                    
                    if(!SeqMgr.FileNew()) { return; }

                    iTrack = SeqMgr.g_fHideTrack1+1;

                    if(0 != iTKind)
                    {
                        TrkUtil.SetTrackKind(iTrack, iTKind);
                    }
                }
                else
                {
                    RegUtilAs.SetRegBit(0);   // fAdd
                    SeqMgr.InsertTrack(iTKind);
                    iTrack = g.Tracks.Count();
                }
                if(iTKind == 1) { TrkUtil.EnsureTrackHasDrums(iTrack); }   // rhythm track

                if(iTKind == 2)   // wave track
                {
                    if(0 != (lAction & SkMgr.CTRLREC_ACTION_StereoTrack))
                    {
                        TrkUtil.SetTrackWaveChan(iTrack, 1);
                    }
                    else
                    {
                        TrkUtil.SetTrackWaveChan(iTrack, 0);
                    }
                }
            }
            else
            {
                iTrack = Core.TrackActive();
                if(1>iTrack || iTrack>g.Tracks.Count())
                {
                    return;
                }

                iTKind = TrkUtil.TrackKind(iTrack);

                if(0 != (lAction & SkMgr.CTRLREC_ACTION_Erase))
                {
                    TrkUtil.EraseTrack(Core.TrackActive(), -1);
                }
                else if(0 != (lAction & SkMgr.CTRLREC_ACTION_Rewind))
                {
                    g.Core.RewindSong();
                }
            }

            if(iTKind == 2)   // wave track
            {
                if(String.IsNullOrEmpty(SeqMgr.SongFilename()))
                {
                    RegUtilAs.SetRegBit(6);   // fSaveAs
                    SeqMgr.SongFileNeedsAName();
                }
                else if(SeqMgr.IsUntitledPath(SeqMgr.SongFilename()))
                {
                    RegUtilAs.SetRegBit(6);   // fSaveAs
                }
                if(SeqMgr.IsSeqModified()
                    && 0 != (lAction & SkMgr.CTRLREC_ACTION_NewFile)
                    && 0 != (lAction & SkMgr.CTRLREC_ACTION_SaveIfModified))
                {
                    if(!SeqMgr.FileSaveMenu(false)) { return; }

                    SeqMgr.SetSeqModifiedTo(false);
                }
            }

            RegUtilAs.SetRegBit(83);   // fRecordTimer

            if(0 != (lAction & SkMgr.CTRLREC_ACTION_StartMetronome))
            {
                if(!Met.IsOn())
                {
                    Met.Start();
                    Met.SetSilentWhenNoPlayRec(true);
                }
            }
            else
            {
                if(Met.IsOn())
                {
                    Met.Stop();
                }
            }

            g.Core.Refresh();
            RecPlay.StartRecording(0);   // pass zero so StartRecording gets 
                // iTrackStart from read REG-KEY allowing auto-record-repeat
                // to work as expected with this feature (record-nth-bar)

        }
        static public void FillComboActionKybd(System.Windows.Forms.ComboBox cb)
        {
            cb.Items.Clear();
            string szAction;
            int iKy;
            szAction = m_rgActionKybd[3];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 3);
            }
            szAction = m_rgActionKybd[36];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 36);
            }
            szAction = m_rgActionKybd[4];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 4);
            }
            szAction = m_rgActionKybd[5];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 5);
            }
            szAction = m_rgActionKybd[6];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 6);
            }
            szAction = m_rgActionKybd[51];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 51);
            }
            szAction = m_rgActionKybd[48];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 48);
            }
			
            for(iKy=25; iKy<=34; iKy++)
            {
                AddActionKybdEntry(cb, iKy);
            }
            szAction = m_rgActionKybd[12];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 12);
            }
            szAction = m_rgActionKybd[40];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 40);
            }
            szAction = m_rgActionKybd[13];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 13);
            }
            szAction = m_rgActionKybd[41];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 41);
            }
            for(iKy=52; iKy<=55; iKy++)
            {
                AddActionKybdEntry(cb, iKy);
            }
            for(iKy=7; iKy<=11; iKy++)
            {
                AddActionKybdEntry(cb, iKy);
            }
            szAction = m_rgActionKybd[2];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 2);
            }
            szAction = m_rgActionKybd[0];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 0);
            }
            szAction = m_rgActionKybd[1];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 1);
            }
            for(iKy=14; iKy<=24; iKy++)
            {
                AddActionKybdEntry(cb, iKy);
            }
            szAction = m_rgActionKybd[35];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 35);
            }
            szAction = m_rgActionKybd[37];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 37);
            }
            szAction = m_rgActionKybd[38];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 38);
            }
            szAction = m_rgActionKybd[42];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 42);
            }
            szAction = m_rgActionKybd[43];
            if(!String.IsNullOrEmpty(szAction))
            {
                UiCtrl.CtrlAddItem(cb, szAction, 43);
            }
            AddActionKybdEntry(cb, 39);
            AddActionKybdEntry(cb, 49);
            AddActionKybdEntry(cb, 50);
            AddActionKybdEntry(cb, 44);
            AddActionKybdEntry(cb, 45);
            AddActionKybdEntry(cb, 46);
            AddActionKybdEntry(cb, 47);
        }
        static void AddActionKybdEntry(
            System.Windows.Forms.ComboBox cb, int iShortcut)
        {
            string sAction;
            if(25<=iShortcut
                && iShortcut<=(25+9))
            {
                sAction = RegUtilAs.GetRegSetting(SZ_CRN+Convert.ToString(
                    iShortcut-25));
            }
            else
            {
                sAction = m_rgActionKybd[iShortcut];
            }
            if(!String.IsNullOrEmpty(sAction))
            {
                UiCtrl.CtrlAddItem(cb, sAction, iShortcut);
            }
        }

        

        static public string SZ_Shortcut = "sk";
        static public string SZ_CRN = "CRN";
        static public string SZ_CRA = "CRA";

        static public string[] m_rgActionKybd = new string[56];
        static public int[] m_rgKeyOfShortcut = 
            new int[56];

        static public int CTRLREC_ACTION_TrackKindMask = 0x00000007;
        static public int CTRLREC_ACTION_NewTrack = 0x00000008;
        static public int CTRLREC_ACTION_NewFile = 0x00000010;
        static public int CTRLREC_ACTION_StartMetronome = 0x00000020;
        static public int CTRLREC_ACTION_Rewind = 0x00000040;
        static public int CTRLREC_ACTION_Erase = 0x00000080;
        static public int CTRLREC_ACTION_StereoTrack = 0x00000100;
        static public int CTRLREC_ACTION_SaveIfModified = 0x00000200;

        static public int FLAG_TextBox = 0x01;
        static public int FLAG_ComboBox = 0x02;

    }
}
