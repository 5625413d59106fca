/*
 * Runs a modal dialog for the piano keyboard and guitar fretboard display settings. ShowDlg fills
 * each control from the caller's values, the GuitarTuning object and stored setting bits, then
 * shows the form and copies back the keyboard range and Q/Z notes that OK_Click computes. Most
 * checkbox and combo handlers write their setting bit at once. Fret changes go into the shared
 * GuitarTuning and are saved to the active track at OK only if m_fSaveFretProps was set.
 * m_fIgnoreEvents keeps handlers quiet while code fills controls, and CmdTune_Click,
 * CmdChangeInstrument_Click and ResetMidi start and stop open-string tones over MIDI.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;


namespace astudio
{
    public partial class DlgKbdFretProps : System.Windows.Forms.Form
    {
        /// <summary>
        /// The ref note values are copied into fields before ShowDialog and copied back after it
        /// returns. OK_Click is the only method here that changes them, so they come back as they
        /// went in if OK is not clicked.
        /// </summary>
        public void ShowDlg(ref int iNoteQ, ref int iNoteZ, ref int iNoteLow, ref int iNoteHigh, GuitarTuning gtr, ref bool fKybdHeightChanged)
        {
            int iString;
            int i;
            string sz;
            
            this.m_iStringTuneCur = 0;
            this.m_gtr = gtr;
            
            // Fills both octave lists from "C 9" down to "C 1", so list index k stands for octave
            // 9 - k, and note (9 - k) * 12.
            for (i = 9; (i >= 1); i--)
            {
                sz = "C " + i;
                if (5 == i)
                {
                    sz += " <middle>";
                }
                
                UiCtrl.CtrlAddItem((ListControl) (this.QCombo_0), sz);
                UiCtrl.CtrlAddItem((ListControl) (this.QCombo_1), sz);
            }
            
            // Integer division drops the note within the octave. For example, iNoteQ 60 gives
            // index 9 - 5 = 4, the "C 5 <middle>" item, and OK_Click turns index 4 back into (9 -
            // 4) * 12 = 60.
            UiCtrl.SetCtrlListIndex((ListControl) (this.QCombo_0), 9 - iNoteQ / 12);
            UiCtrl.SetCtrlListIndex((ListControl) (this.QCombo_1), 9 - iNoteZ / 12);
            
            UiCtrl.SetCheckBox(this.ShowKeyNamesCheck, RegUtilAs.TestRegBit((RegMiscBitId) 33));
            
            
            // Setting -1 makes SetStyle see a change on this first call, so its body runs. The
            // matching radio button is then checked by index, which assumes Style() returns 0 to
            // 3.
            this.m_iStyle = -1;
            this.SetStyle(this.m_gtr.Style());
            m_rgGuitarStyle[this.m_iStyle].Checked = true;
            
            
            this.m_fIgnoreEvents = true;
            
            
            {
                this.ComboHeight.Items.Clear();
                this.ComboHeight.Items.Add("Hidden");
                this.ComboHeight.Items.Add("Short");
                this.ComboHeight.Items.Add("Medium");
                this.ComboHeight.Items.Add("Tall");
                
                // Starts at index 2 ("Medium"). The later tests win, so if several bits are set,
                // bit 116 ("Hidden") overrides 124, and 124 overrides 133.
                this.m_iHeightOnEntry = 2;
                if (RegUtilAs.TestRegBit((RegMiscBitId) 133))
                {
                    this.m_iHeightOnEntry = 3;
                }
                if (RegUtilAs.TestRegBit((RegMiscBitId) 124))
                {
                    this.m_iHeightOnEntry = 1;
                }
                if (RegUtilAs.TestRegBit((RegMiscBitId) 116))
                {
                    this.m_iHeightOnEntry = 0;
                }
                this.ComboHeight.SelectedIndex = this.m_iHeightOnEntry;
                
                ChordUtil.FillNoteNames(this.VCombo_0);
                ChordUtil.FillNoteNames(this.VCombo_1);
                AsBase.UiCtrl.SetListIndexOfItemData(this.VCombo_0, iNoteLow);
                AsBase.UiCtrl.SetListIndexOfItemData(this.VCombo_1, iNoteHigh);
                
            }
            
            
            // Index 0 is "none" and index i is fret i, so the list index is always one more than
            // the capo fret. A FretCapo() of -1 selects "none".
            UiCtrl.CtrlAddItem((ListControl) (this.CapoList), PageMgr.g_szNone);
            for (i = 1; (i <= 20); i++)
            {
                UiCtrl.CtrlAddItem((ListControl) (this.CapoList), System.Convert.ToString(i));
            }
            
            UiCtrl.SetCtrlListIndex((ListControl) (this.CapoList), 1 + this.m_gtr.FretCapo());
            
            UiCtrl.SetCheckBox(this.CheckShowNeckOnRight, RegUtilAs.TestRegBit((RegMiscBitId) 114));
            
            {
                bool fValNew;
                // The bit is stored inverted. Both checkboxes show as checked only when bit 112 is
                // clear and a copy handler is present.
                fValNew = (!RegUtilAs.TestRegBit((RegMiscBitId) 112) && AddinMgr.g_handlerCopyMe != null);
                UiCtrl.SetCheckBox(this.CheckShowNotesWhilePlaying_0, fValNew);
                UiCtrl.SetCheckBox(this.CheckShowNotesWhilePlaying_1, fValNew);
            }
            
            for (iString = 0; (iString <= this.m_gtr.StringMax()); iString++)
            {
                this.FillStringTuneCombo(iString);
            }
            
            
            UiCtrl.SetCheckBox(this.CheckShowCapo, RegUtilAs.TestRegBit((RegMiscBitId) 122));
            
            
            this.m_fIgnoreEvents = false;
            
            
            // While the track tab form is visible, only the fret tab is usable. The piano tab
            // loses its caption, and SSTab1_SelectedIndexChanged keeps the fret tab selected.
            if (PageMgr.IsFormVisible(PageId.TrkTab))
            {
                this.SSTab11.Text = "";
                
            }
            
            if (RegUtilAs.TestRegBit((RegMiscBitId) 50) || PageMgr.IsFormVisible(PageId.TrkTab))
            {
                this.SSTab1.SelectedIndex = 1;
            }
            else 
            {
                this.SSTab1.SelectedIndex = 0;
            }
            
            // Cleared after setup, because the SetStyle call above always sets it. Only changes
            // the user makes after this point cause OK_Click to save fret properties.
            this.m_fSaveFretProps = false;
            MDI.CenterWindowInMDI(this);
            
            this.m_iNoteLow = iNoteLow;
            this.m_iNoteHigh = iNoteHigh;
            this.m_iNoteQ = iNoteQ;
            this.m_iNoteZ = iNoteZ;
            
            MDI.InModalDialog = true;
            this.ShowDialog();
            MDI.InModalDialog = false;
            
            iNoteQ = this.m_iNoteQ;
            iNoteZ = this.m_iNoteZ;
            iNoteLow = this.m_iNoteLow;
            iNoteHigh = this.m_iNoteHigh;
            
            fKybdHeightChanged = this.m_fKybdHeightChanged;
            
            // The tuning object belongs to the caller, and the dialog drops its reference once it
            // closes.
            this.m_gtr = null;
        }
        
        private static string SZ_TuneProg = "TuneProg";
        
        
        private void AfterConstructed()
        {
            LocalizeGen.LocalizeForm(this);
            
            this.LabelHeight.TextAlign = ContentAlignment.TopRight;
            this.Label5.TextAlign = ContentAlignment.TopRight;
            this.Label4.TextAlign = ContentAlignment.TopRight;
            
            // Loads the tuner's MIDI program, passing 69 as the fallback value.
            this.m_iProgramCur = astudio.RegUtilAs.GetRegSettingLong(SZ_TuneProg, 69);
            
            
            // Each control's Tag holds its array index. The shared handlers read the string or
            // style number from the Tag, so the array order must match these indexes.
            this.m_rgGuitarStyle = new RadioButton[]{this.GuitarStyle_0, this.GuitarStyle_1, this.GuitarStyle_2, this.GuitarStyle_3};
            this.m_rgComboString = new ComboBox[]{this.ComboString_0, this.ComboString_1, this.ComboString_2, this.ComboString_3, this.ComboString_4, this.ComboString_5};
            
            for (int i = 0; (i < 6); i++)
            {
                this.m_rgComboString[i].Tag = i;
                if (i < 4)
                {
                    this.m_rgGuitarStyle[i].Tag = i;
                }
            }
        }
        
        //Form overrides dispose to clean up the component list.
        override protected void Dispose(bool isDisposing)
        {
            // The finally block makes sure the base form is disposed even if disposing the
            // components throws.
            if (isDisposing)
            {
                try
                {
                    this.DisposeComponents();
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
        
        private void ComboHeight_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte bT;
            
            if (!this.m_fIgnoreEvents)
            {
                // The three bits are written so that at most one is set. "Medium" (index 2) clears
                // all three, which ShowDlg reads back as its default.
                bT = (this.ComboHeight.SelectedIndex == 0) ? (byte) (1) : (byte) (0);
                RegUtilAs.SetRegBitTo((RegMiscBitId) 116, (0 != bT));
                
                bT = (this.ComboHeight.SelectedIndex == 1) ? (byte) (1) : (byte) (0);
                RegUtilAs.SetRegBitTo((RegMiscBitId) 124, (0 != bT));
                
                bT = (this.ComboHeight.SelectedIndex == 3) ? (byte) (1) : (byte) (0);
                RegUtilAs.SetRegBitTo((RegMiscBitId) 133, (0 != bT));
            }
        }
        
        private void CheckShowCapo_Click(object sender, EventArgs e)
        {
            if (!this.m_fIgnoreEvents)
            {
                RegUtilAs.SetRegBitTo((RegMiscBitId) 122, UiCtrl.TestCheckBox(this.CheckShowCapo));
            }
        }
        
        private void SetStyle(int iStyleNew)
        {
            int iString;
            
            // Tunings are reset only when the tuning object's style really differs. When ShowDlg
            // calls this with the current style, the string tunes are kept.
            if (iStyleNew != this.m_iStyle)
            {
                this.m_iStyle = iStyleNew;
                GuitarTuning gtr = this.m_gtr;
                if (gtr.Style() != iStyleNew)
                {
                    gtr.SetStyle(iStyleNew);
                    for (iString = 0; (iString <= this.m_gtr.StringMax()); iString++)
                    {
                        this.m_gtr.SetStringTune(iString, -1);
                    }
                }
                
                this.m_fSaveFretProps = true;
                
                if (Kybd.IsEditFormVisible())
                {
                    Kybd.Active().Refresh();
                }
            }
            
            // Only strings 4 and 5 can disappear between styles, so only their combos are refilled
            // and shown or hidden. For example, if StringMax() is 3, both are hidden, and if it is
            // 4, only ComboString_4 is shown.
            for (iString = 4; (iString < 6); iString++)
            {
                if (iString <= this.m_gtr.StringMax())
                {
                    this.FillStringTuneCombo(iString);
                }
                byte bT;
                bT = (iString > this.m_gtr.StringMax()) ? (byte) (0) : (byte) (1);
                this.m_rgComboString[iString].Visible = (0 != bT);
            }
        }
        
        private void CapoList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.m_fIgnoreEvents)
            {
                this.m_fSaveFretProps = true;
                // Subtracts one to undo the offset of the "none" entry, so "none" sets fret -1.
                this.m_gtr.SetFretCapo(this.CapoList.SelectedIndex - 1);
                
                if (Kybd.IsEditFormVisible())
                {
                    Kybd.Active().Refresh();
                }
            }
        }
        
        private void CheckShowNeckOnRight_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(this.CheckShowNeckOnRight);
            if (!this.m_fIgnoreEvents)
            {
                RegUtilAs.SetRegBitTo((RegMiscBitId) 114, UiCtrl.TestCheckBox(this.CheckShowNeckOnRight));
            }
        }
        
        
        private void CheckShowNotesWhilePlaying_Click(object sender, EventArgs e)
        {
            CheckBox ctrl;
            bool fVal;
            ctrl = (CheckBox) sender;
            LogUtil1.LogControlClick(ctrl);
            if (!this.m_fIgnoreEvents)
            {
                byte bT;
                fVal = UiCtrl.TestCheckBox(ctrl);
                // Guards against the handler running again while the checkbox is set from code
                // below.
                this.m_fIgnoreEvents = true;
                // Turning the option on without a copy handler shows a warning and leaves the box
                // unchecked. The setting bit is not changed in that case.
                if (fVal && AddinMgr.g_handlerCopyMe == null)
                {
                    ErrMgr.MsgWarning1(211, PageMgr.SelectCatalogFromView());
                    UiCtrl.SetCheckBox(ctrl, false);
                }
                else 
                {
                    // Stores the inverted value in bit 112: checked clears the bit, and unchecked
                    // sets it.
                    if (fVal)
                    {
                        bT = 0;
                    }
                    else 
                    {
                        bT = 1;
                    }
                    RegUtilAs.SetRegBitTo((RegMiscBitId) 112, (0 != bT));
                    UiCtrl.SetCheckBox(ctrl, fVal);
                }
                this.m_fIgnoreEvents = false;
            }
        }
        
        
        private void CmdChangeInstrument_Click(object sender, EventArgs e)
        {
            int iNotePrev;
            int iProgramCur;
            
            
            // Cycles the program through 69, then 73, then 24, and then up by one to 41. From 41,
            // or any value outside the cycle, it goes back to 69. For example, 40 becomes 41, and
            // 41 becomes 69.
            iProgramCur = this.m_iProgramCur;
            if (69 == iProgramCur)
            {
                this.m_iProgramCur = 73;
            }
            else if (73 == iProgramCur)
            {
                this.m_iProgramCur = 24;
            }
            else if (iProgramCur >= 24 && iProgramCur < (24 + 17))
            {
                this.m_iProgramCur = iProgramCur + 1;
            }
            else 
            {
                this.m_iProgramCur = 69;
            }
            RegUtilAs.SetRegSettingLong(SZ_TuneProg, this.m_iProgramCur);
            
            iNotePrev = this.m_iNotePrev;
            // If a tuner note is still sounding, it is stopped and played again under the new
            // program, so the change can be heard right away. These events go to the port and
            // channel that CmdTune_Click chose.
            if (0 != iNotePrev)
            {
                SynthMgr.MidiOutEvent(this.m_iPort, 0x8000, this.m_iChan, iNotePrev, 0, 0);
                SynthMgr.MidiOutEvent(this.m_iPort, 0xC000, this.m_iChan, this.m_iProgramCur, 0, 0);
                SynthMgr.MidiOutEvent(this.m_iPort, 0x9000, this.m_iChan, this.m_iNotePrev, 127, 0);
            }
        }
        
        
        private void CmdTune_Click(object sender, EventArgs e)
        {
            int iNote;
            int iNotePrev;
            int iString;
            int iTrk;
            
            // m_iStringTuneCur is the string the next press will play. Each press plays the open
            // note (fret 0) of that string and moves on to the next string.
            int iStringTuneCur = this.m_iStringTuneCur;
            
            iNote = this.m_gtr.NoteOfFretString(0, iStringTuneCur);
            
            iString = iStringTuneCur + 1;
            m_iStringTuneCur = iString;
            
            
            // The first press switches the button caption and shows the change-instrument button.
            // When NoteOfFretString returns -1, the cycle ends: the caption is restored, the
            // counter goes back to string 0, and the tone is stopped.
            if (iString == 1)
            {
                Localize1.SetCtrlCaptionIds(this.CmdTune, 508);
                this.CmdChangeInstrument.Visible = true;
            }
            else if (iNote == -1)
            {
                Localize1.SetCtrlCaptionIds(this.CmdTune, 509);
                this.CmdChangeInstrument.Visible = false;
                this.m_iStringTuneCur = 0;
                this.ResetMidi();
                return;
            }
            
            
            // Stops any earlier tone, and stops the MIDI output if this dialog started it, before
            // choosing the port again. The active track may have changed.
            this.ResetMidi();
            
            
            iTrk = Core.TrackActive();
            this.m_iPort = TrkUtil.TrackPort(iTrk);
            // A negative port or channel from the track falls back to 0.
            if (m_iPort < 0)
            {
                this.m_iPort = 0;
            }
            
            this.m_iChan = TrkUtil.TrackChan(iTrk);
            if (m_iChan < 0)
            {
                this.m_iChan = 0;
            }
            
            
            // If the output was not already running, the dialog starts it and records that it must
            // stop it later in ResetMidi. If starting fails, the press ends with no sound, but the
            // counter has already moved on.
            if (!SynthMgr.IsMidiOutStarted(this.m_iPort))
            {
                if (!SynthMgr.MidiOutStart(this.m_iPort))
                {
                    return;
                }
                this.m_fTurnMidiOutOff = true;
            }
            
            // Sends a program change first, so the note-on at full velocity (127) sounds with the
            // chosen tuner program.
            SynthMgr.MidiOutEvent(this.m_iPort, 0xC000, this.m_iChan, this.m_iProgramCur, 0, 0);
            iNotePrev = this.m_iNotePrev;
            if ((0 != iNotePrev))
            {
                SynthMgr.MidiOutEvent(this.m_iPort, 0x8000, this.m_iChan, iNotePrev, 0, 0);
            }
            this.m_iNotePrev = iNote;
            SynthMgr.MidiOutEvent(this.m_iPort, 0x9000, this.m_iChan, iNote, 127, 0);
        }
        
        private void ResetMidi()
        {
            // Turn off the note that was previously played
            int iNotePrev = this.m_iNotePrev;
            // This sends note-off on m_iChan, the channel CmdTune_Click played the note on.
            if (iNotePrev > 0)
            {
                SynthMgr.MidiOutEvent(this.m_iPort, 0x8000, this.m_iChan, iNotePrev, 0, 0);
                this.m_iNotePrev = 0;
            }
            
            // If we turned on midi stream for this, turn it off now
            if (this.m_fTurnMidiOutOff)
            {
                SynthMgr.MidiOutStop(this.m_iPort);
                this.m_fTurnMidiOutOff = false;
            }
        }
        
        private void ComboString_SelectedIndexChanged(object sender, EventArgs e)
        {
            int iString;
            
            ComboBox ctrl = (ComboBox) sender;
            LogUtil1.LogControlClick(ctrl);
            iString = (int) (ctrl.Tag);
            
            if (!this.m_fIgnoreEvents)
            {
                // The list index is turned into an offset from the style's default tune for this
                // string. Index 6 gives the default, and index 4 gives the default + 2.
                this.m_gtr.SetStringTune(iString, GuitarTuning.StringTuneDefault(this.m_iStyle, iString) + (6 - ctrl.SelectedIndex));
                this.m_fSaveFretProps = true;
            }
        }
        
        private void CmdExternalLightedMidiKybd_Click(object sender, EventArgs e)
        {
            DlgKybdLightedEcho dlg = new DlgKybdLightedEcho();
            MDI.SetTopLeftWithinMDI(dlg, (Control) this.CmdExternalLightedMidiKybd);
            dlg.ShowDlg();
        }
        
        private void GuitarStyle_Click(object sender, EventArgs e)
        {
            RadioButton ctrl = (RadioButton) sender;
            LogUtil1.LogControlClick(ctrl);
            int iStyleNew = (int)ctrl.Tag;
            
            SetStyle(iStyleNew);
        }
        
        private void OK_Click(object sender, EventArgs e)
        {
            int iT;
            int iNoteLow;
            int iNoteHigh;
            
            // Reports a height change only if the piano tab is the one selected when OK is
            // clicked.
            this.m_fKybdHeightChanged = this.m_iHeightOnEntry != this.ComboHeight.SelectedIndex && this.SSTab1.SelectedIndex == 0;
            if (this.SSTab1.SelectedIndex == 0)
            {
                // The range is read only from the piano tab. If the two notes are reversed, they
                // are swapped: choosing low 72 and high 48 stores low 48 and high 72.
                this.m_iNoteLow = UiCtrl.ItemDataOfSelectedIndex(this.VCombo_0);
                iNoteHigh = UiCtrl.ItemDataOfSelectedIndex(this.VCombo_1);
                m_iNoteHigh = iNoteHigh;
                
                
                iNoteLow = this.m_iNoteLow;
                if (iNoteHigh < iNoteLow)
                {
                    iT = iNoteLow;
                    this.m_iNoteLow = iNoteHigh;
                    this.m_iNoteHigh = iT;
                }
            }
            
            
            if (this.m_fSaveFretProps)
            {
                // Fret properties are saved to the active track only if something marked them
                // changed. An open track tab is told to update afterwards.
                GuitarTuning.TrkSaveFretProps(Core.TrackActive(), this.m_gtr.SaveProps());
                if (PageMgr.IsFormVisible(PageId.TrkTab))
                {
                    ((TrkTab) PageMgr.FormOf(PageId.TrkTab)).FretPropsChanged();
                }
            }
            
            // Stops any tuner tone still sounding before the dialog closes.
            this.ResetMidi();
            
            this.m_iNoteQ = (9 - this.QCombo_0.SelectedIndex) * 12;
            this.m_iNoteZ = (9 - this.QCombo_1.SelectedIndex) * 12;
            
            this.Close();
        }
        
        private void ShowKeyNamesCheck_Click(object sender, EventArgs e)
        {
            // Writes the setting at once, with no m_fIgnoreEvents check, and redraws an open
            // keyboard editor so the change shows right away.
            RegUtilAs.SetRegBitTo((RegMiscBitId) 33, UiCtrl.TestCheckBox(this.ShowKeyNamesCheck));
            if (Kybd.IsEditFormVisible())
            {
                Kybd.Active().Refresh();
            }
        }
        
        private void SSTab1_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte bT;
            
            // While the track tab form is visible, any switch away from the fret tab is undone,
            // and bit 50 is left unchanged.
            if (PageMgr.IsFormVisible(PageId.TrkTab))
            {
                if (this.SSTab1.SelectedIndex != 1)
                {
                    this.SSTab1.SelectedIndex = 1;
                }
                return;
            }
            
            // Bit 50 remembers whether the fret tab was chosen last. ShowDlg uses it to open on
            // that tab next time.
            bT = (this.SSTab1.SelectedIndex == 1) ? (byte) (1) : (byte) (0);
            RegUtilAs.SetRegBitTo((RegMiscBitId) 50, (0 != bT));
        }
    }
}
