/*
 * Gives add-ins access to the host program through the IAddins2.IStudio2 interface, mostly by
 * forwarding each call to a static manager such as SynthMgr, PageMgr, SeqMgr, TrkUtil, Wvm,
 * ChordUtil or RegUtilAs. Along the way it converts between add-in types and internal ones: chords
 * travel as packed ints through Chord.ToInt and FromInt, waves, patch libraries and tools arrive
 * as plain objects cast by CastUtilAs, and MIDI events go out wrapped in MidiEvWrap. Handler
 * setters store add-in callbacks in AddinMgr fields that the rest of the host reads. SetStaffType
 * and AddWin share m_flagsTypePrev, so a staff type chosen while no staff form is visible is
 * applied once one is created. While MakeTempSequence has a temporary sequence active, TrackCount,
 * GetSequenceCur and InsertMidiEventInMainSeq can still reach the saved sequence until
 * RestoreOriginalSequence is called.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using AsNative;

namespace astudio {
	public partial class Studio : IAddins2.IStudio2{
	protected DialogResult m_iReplyAddinFileOpen;

	protected Form m_formAddinModalDialog = null;

	protected int m_iPageForC = 0;
	protected int m_iPageExer1First;
	/// <summary>
	/// Last staff type passed to SetStaffType, kept even when no staff form is visible, so that
	/// AddWin can apply it to a staff form it creates.
	/// </summary>
	protected int m_flagsTypePrev;
    public virtual void SetMAudio1Handler(IAddins.IMAudio1 handler)
    {
        AddinMgr.g_handlerMAudio1 = handler;
    }

    public virtual void SetMAudio2Handler(IAddins.IMAudio2 handler)
    {
        // An IMAudio2 handler also fills the IMAudio1 slot; a null handler therefore clears both
        // slots.
        AddinMgr.g_handlerMAudio1 = handler;
        AddinMgr.g_handlerMAudio2 = handler;
    }

    public virtual void SetPmixHandler(IAddins.IProMix handler)
    {
        AddinMgr.g_handlerPmix = handler;
    }

    public virtual void SetSheetHandler(object handler)
    {
        AddinMgr.g_handlerSheet = handler;
    }

    public virtual void SetMultiViewHandler(object handler)
    {
        AddinMgr.g_handlerMultiView = handler;
    }

    public virtual void SetSpMidiHandler(object handler)
    {
    }

    public virtual void SetMidiMgrHandler(object handler)
    {
        AddinMgr.g_handlerMidiMgr = handler;
    }

    public virtual void SetCopyMeHandler(object handler)
    {
        AddinMgr.g_handlerCopyMe = handler;
    }

    public virtual void SetMidiHandler(IAddins.IAddinMidiEventHandler handler)
    {
        AddinMgr.g_handlerMidiEvent = handler;
        // A non-null handler selects focus value 5 and null selects -1; the enum cast and
        // Convert.ToInt32 pass that same number on to SynthMgr.
        int c;
        if (handler != null)
            c = 5;
        else
            c = -1;
        MIDI_FOCUS midiFOCUS = (MIDI_FOCUS)c;
        SynthMgr.SetMidiHandler(Convert.ToInt32(midiFOCUS));
    }

    public virtual bool IsLoggingActive()
    {
        // Convert.ToBoolean maps any nonzero int to true, so -1 reports logging as on and 0 as
        // off.
        int b;
        if (Profile.IsLoggingActive())
            b = -1;
        else
            b = 0;
        return Convert.ToBoolean(b);
    }

    public virtual void LogException(Exception ex, int ulc)
    {
        LogUtil.LogExceptionUlc(ulc, ex);
    }

    public virtual void LogEntry(string Msg)
    {
        LogUtil.LogEntry(Msg);
    }

    public virtual void LogControlClick(Control ctrl)
    {
        LogUtil1.LogControlClick(ctrl);
    }

    public virtual void LogAsNativeEntries()
    {
        g.Core.LogAsNativeEntries();
    }

    public virtual void ShowException(string strPrefix, Exception ex, int ulc)
    {
        ErrMgr.ShowExceptionUlc(ulc, ex, strPrefix);
    }

    public virtual void LogEntryCoded(int iCode, object vParm1, object vParm2, object vParm3, object vParm4, object vParm5)
    {
        LogUtil1.LogEntryCoded(iCode, vParm1, vParm2, vParm3, vParm4, vParm5);
    }

    public virtual void LogEntryCoded(int iCode, object vParm1, object vParm2, object vParm3, object vParm4)
    {
        LogUtil1.LogEntryCoded(iCode, vParm1, vParm2, vParm3, vParm4);
    }

    public virtual void LogEntryCoded(int iCode, object vParm1, object vParm2, object vParm3)
    {
        LogUtil1.LogEntryCoded(iCode, vParm1, vParm2, vParm3);
    }

    public virtual void LogEntryCoded(int iCode, object vParm1, object vParm2)
    {
        LogUtil1.LogEntryCoded(iCode, vParm1, vParm2);
    }

    public virtual void LogEntryCoded(int iCode, object vParm1)
    {
        LogUtil1.LogEntryCoded(iCode, vParm1);
    }

    public virtual void LogEntryCoded(int iCode)
    {
        LogUtil1.LogEntryCoded(iCode);
    }

    public virtual void SetMidiStatus(int iStatusNew)
    {
        SynthMgr.SetMidiStatus1((midiStatus)iStatusNew);
    }

    public virtual int GetMidiStatus()
    {
        return (int)SynthMgr.GetMidiStatus();
    }

    public virtual void PortAdd(int iDev)
    {
        SynthMgr.PortAdd(iDev);
    }

    public virtual bool SynthAddInstance(int iClass,
        string strSynthName,
        int iPort,
        string strPathPatchlib)
    {
        // SynthMgr reports failure with -1, which maps to false; any other return value maps to
        // true.
        int b;
        if (-1 == SynthMgr.SynthAddInstance(iClass, strSynthName, iPort, strPathPatchlib))
            b = 0;
        else
            b = -1;
        return Convert.ToBoolean(b);
    }

    public virtual int IClassOfGenMidi()
    {
        return SynthMgr.IClassOfGenMidi();
    }

    public virtual void MoveRectWithinScreens(ref Rectangle rc)
    {
        MDI.MoveRectWithinScreens(ref rc);
    }

    public virtual void WaitIgnoreEvents(int msec)
    {
        PageMgr.WaitIgnoreEvents(msec);
    }

    public virtual int PortOfDevice(int iDev)
    {
        return SynthMgr.PortOfDevice(iDev);
    }

    public virtual int PortDevice(int iPort)
    {
        return SynthMgr.PortDevice(iPort);
    }

    public virtual bool PortIsInternalSynth(int iPort)
    {
        return SynthMgr.PortIsInternalSynth(iPort);
    }

    // Returns count of applicable synths for a given port
    public virtual int SynthsOfPort(int iPort)
    {
        return SynthMgr.SynthsOfPort(iPort);
    }

    // Returns the User-friendly name for this Class Of SYnth
    public virtual string SynthClassName(int iClass)
    {
        return SynthMgr.SynthClassName(iClass);
    }

    public virtual void HandleKeyEvent(KeyEventArgs e, bool fKeyup)
    {
        PageMgr.HandleKeyEvent(e, fKeyup);
    }

    public virtual void SetMenuTag(int iMenuBarAndItem, int iTag)
    {
        AddinMgr.SetMenuTag(iMenuBarAndItem, iTag);
    }

    public virtual int AddPage(string caption)
    {
        return PageMgr.AddPage(caption);
    }

    public virtual void ActivatePage(int iPage)
    {
        PageMgr.ShowPageIfNotActive(iPage);
    }

    public virtual void ActivateNextPage()
    {
        // The target index is the active page plus one; this method neither wraps nor bounds it
        // before passing it on.
        PageMgr.ShowPageIfNotActive(PageMgr.PageActive() + 1);
    }

    public virtual void AddForm(IAddins.IAsEditForm f)
    {
        ((Form)f).MdiParent = (Form)g.MDI;
        MDI.AddForm(f);
    }

    public virtual void AddWin(int iWin)
    {
        // b records whether a staff form already existed before MDI.AddWin; the block after the
        // call uses it to act only on a staff form that AddWin has just created.
        bool b = false;
        if (iWin == 12)
        {
            int c;
            if (TrkStaff.Active() == null)
                c = 0;
            else
                c = 1;
            b = Convert.ToBoolean(c);
            // Inside a temporary sequence the existing staff form is left alone; otherwise
            // SetTrackShow is called with false for the active track.
            if (!SeqMgr.InTempSequence() && b)
                TrkStaff.Active().SetTrackShow(Core.TrackActive(), false);
        }
        else if (iWin == 20)
            if (CopyMePage.IsActiveOrInitializing() && TrkUtil.TrackShownWithPercEditor(Core.TrackActive()))
                iWin = 12;
        MDI.AddWin(iWin);
        // Applies the active track and the staff type remembered by SetStaffType, because a newly
        // created staff form has not yet received either.
        if (iWin == 12 && !b && TrkStaff.Active() != null)
        {
            TrkStaff.Active().SetTrackShow(Core.TrackActive(), false);
            TrkStaff.Active().SetStaffType(m_flagsTypePrev);
        }
    }

    public virtual bool IsFormVisible(int iWin)
    {
        return PageMgr.IsFormVisible(iWin);
    }

    public virtual void ShowUrl(string url)
    {
        int flags;
        // Flag 4 is passed only while the MDI is in the middle of adding its child forms.
        if (!MDI.IsAddingMdiChildForms())
            flags = 0;
        else
            flags = 4;
        PageMgr.BookShowUrl(url, flags);
    }

    public virtual void SetMainHeight(int iSize)
    {
        g.Core.ShowFields(iSize);
        int b;
        // A size of 0 hands -1 to SetMixrHeight. Any other size hands it the pixels left after the
        // help view takes its screen fraction.
        if (iSize == 0)
            b = -1;
        else
            b = PageMgr.YPixelsLeftAfterHelp(PageMgr.SCREEN_FRACTION_FOR_HELP_VIEW_MIXER);
        g.Core.SetMixrHeight(b);
    }

    public virtual int RepeatDrill(string Msg)
    {
        DlgRepeatDrill d = new DlgRepeatDrill();
        d.SetMsg(Msg);

        // With a visible staff form, the dialog is placed near that form's top right corner: 16
        // pixels below its top and 6 pixels inside its right edge. For example, with MDI left 100,
        // staff left 50, staff width 600 and dialog width 200, l is 750 and Left becomes 544.
        // Without a staff form, the dialog keeps the position it was created with.
        d.StartPosition = FormStartPosition.Manual;
        if (TrkStaff.IsEditFormVisible())
        {
            d.Top = g.MDI.Top + ((Control)TrkStaff.Active()).Top + 16;
            int l = AsBase.UiCtrl.GetCtrlWidth((Control)TrkStaff.Active()) +
                ((Control)TrkStaff.Active()).Left + g.MDI.Left;
            d.Left = l - AsBase.UiCtrl.GetCtrlWidth(d) - 6;
        }
        return d.ShowDlg();
    }

    public virtual Object MakeTempSequence()
    {
        // After the switch, g.Seq refers to the temporary sequence, so that is the object the
        // caller gets back.
        SeqMgr.MakeTempSequence();
        return g.Seq;
    }

    public virtual void RestoreOriginalSequence()
    {
        SeqMgr.RestoreOriginalSequence();
    }

    public virtual Object GetSequenceCur(bool fTemp)
    {
        // fTemp selects g.Seq, which is the temporary sequence while one is active; otherwise the
        // result comes from GetSavedSequenceIfTempActive.
        if (fTemp)
            return g.Seq;
        else
            return SeqMgr.GetSavedSequenceIfTempActive();
    }

    public virtual void SetPosition(int ticksPos, bool fForceTop)
    {
        int flags;
        // Flag value 1 asks PosMgr to force the position to the top.
        if (!fForceTop)
            flags = 0;
        else
            flags = 1;
        PosMgr.SetPosTicksFlags(ticksPos, flags);
    }

    public virtual void SetStaffType(int fType)
    {
        if (TrkStaff.IsEditFormVisible())
            TrkStaff.Active().SetStaffType(fType);
        // Stored even when no staff form is visible, so that AddWin can apply it later.
        m_flagsTypePrev = fType;
    }

    public virtual void SetKey(int iKey)
    {
        if (TrkStaff.IsEditFormVisible())
            TrkStaff.Active().UpdateKey(iKey, 0);
    }

    public virtual void SetStaffDensity(int iDensity)
    {
        if (TrkStaff.IsEditFormVisible())
            TrkStaff.Active().ViewMain().SetDensity(iDensity);
    }

    public virtual int StaffXOfTicks(int ticks)
    {
        if (TrkStaff.IsEditFormVisible())
            return TrkStaff.Active().XvOfTicks(ticks);
        else
            return 0;
    }

    public virtual void BouncingBall(int x, bool fUp)
    {
        if (TrkStaff.IsEditFormVisible())
            TrkStaff.Active().BouncingBall(x, fUp);
    }

    public virtual void InvalidateWinIfVisible(int iWin)
    {
        PageMgr.InvalidateWinIfVisible(iWin);
    }

    public virtual void DoUpdates()
    {
        g.Core.DoUpdates();
    }

    public virtual bool GetMetronomeSilent()
    {
        bool fSilent = Met.SilentWhenNoPlayRec();
        return fSilent;
    }

    public virtual void SetMetronomeSilent(bool fSilent)
    {
        Met.SetSilentWhenNoPlayRec(fSilent);
    }

    public virtual void SetTimeSig1(int iNumerator, int iDenominator)
    {
        SeqMgr.SetTimeSig1(null, 0, iNumerator, iDenominator);
    }

    public virtual int TimeSigNumerator ()
    {
        return SeqMgr.g_tsNumerator;
    }

    public virtual int TimeSigDenominator()
    {
        return SeqMgr.g_tsDenominator;
    }

    public virtual void FileContentChanged()
    {
        g.Core.FileContentChanged();
    }

    public virtual void MetronomeStart()
    {
        // The mix is closed while the metronome starts and is reopened afterwards; EraseTrack
        // follows the same close, act, reopen order.
        Rtas.CloseMix();
        Met.Start();
        Rtas.OpenMix();
    }

    public virtual void MetronomeStop()
    {
        Met.Stop();
    }

    public virtual int MaxNotes()
    {
        // Capacity is the width of window 12 minus a 130 pixel margin, divided into 40 pixel slots
        // with integer division. For example, a width of 930 gives 800 / 40 = 20 notes, and a
        // width of 150 gives 0.
        int cx = AsBase.UiCtrl.GetCtrlWidth
            ((Control)PageMgr.FormOf(12)) - 130;
        return cx / 40;
    }

    public virtual int TrackCount(bool fNeverTempSeq)
    {
        // When the caller must not see the temporary sequence and one is active, the count comes
        // from the saved sequence. Otherwise it comes from g.Seq, and a null g.Seq gives 0.
        if (fNeverTempSeq && SeqMgr.InTempSequence())
            return SeqMgr.GetSavedSequenceIfTempActive().Tracks.Count();

        if (g.Seq != null)
            return g.Seq.Tracks.Count();
        return 0;
    }

    public virtual int GetSeqDuration()
    {
        return SeqMgr.TicksDuration1(6);
    }

    // May return null
    public virtual IAddins.IMidiEvWrap TrackFirstEvent(int iTrack)
    {
        // A null event from TrkUtil is passed through as null; any other event is wrapped so the
        // add-in sees it only through IMidiEvWrap.
        MidiEvent p = TrkUtil.TrackFirstEvent(iTrack);
        if (p == null)
            return null;
        else
            return (IAddins.IMidiEvWrap)(new MidiEvWrap(p));
    }

    // May return null
    public virtual IAddins.IMidiEvWrap TrackFirstEventOf(int iTrack, int evkind)
    {
        MidiEvent p = TrkUtil.TrackFirstEventOf(iTrack, evkind);
        if (p == null)
            return null;
        else
            return (IAddins.IMidiEvWrap)(new MidiEvWrap(p));
    }

    public virtual void InsertMidiEvent(int iTrack,
        int ticks,
        int evkind,
        int iChan,
        int iParm1,
        int iParm2)
    {
        TrkUtil.InsertMidiEvent(iTrack, ticks, evkind,
            iChan, iParm1, iParm2);
    }

    public virtual void InsertMidiEventInMainSeq(
        int iTrack,
        int ticks,
        int evkind,
        int iChan,
        int iParm1,
        int iParm2)
    {
        MidiSequence seq = SeqMgr.GetSavedSequenceIfTempActive();
        // Kinds below 0xF000 have bits 8 to 11 cleared before insertion, so 0x1390 becomes 0x1090;
        // kinds from 0xF000 upward pass through unchanged.
        if (evkind < 0xF000)
            evkind = evkind & 0xF0FF;
        // Unlike InsertMidiEvent, this indexes the track list of the sequence returned by
        // GetSavedSequenceIfTempActive directly, so iTrack must be a valid index into that list.
        TrkUtil.InsertMidiEvent1(seq.Tracks[iTrack], ticks, evkind,
            iChan, iParm1, iParm2);
    }

    public virtual int TicksPerQNote()
    {
        return SeqMgr.TicksPerQNote();
    }

    public virtual int MsecOfTicks(int ticks)
    {
        return SeqMgr.MsecOfTicksInt(ticks);
    }

    public virtual int MajorStep(int iStep)
    {
        return ChordUtil.WholeHalfStep(0, iStep);
    }

    public virtual int MinorStep(int iStep)
    {
        return ChordUtil.WholeHalfStep(1, iStep);
    }

    public virtual DialogResult ShowDlgMsg(string strPrompt,
        int buttons)
    {
        return DlgMsg.ShowDlgMsg(strPrompt, buttons);
    }

    public virtual void KybdMouseUpToReleaseKey(bool fTrue)
    {
        Kybd.MouseUpToReleaseKey(fTrue);
    }

    public virtual bool KybdResetKeyState()
    {
        return Kybd.ResetKeyState();
    }

    public virtual void KybdToggleKey(int iNote)
    {
        Kybd.ToggleKey(iNote);
    }

    public virtual int ParallelMinor(int iKeyMajor)
    {
        return ChordUtil.ParallelMinor(iKeyMajor);
    }

    public virtual int ParallelMajor(int iKeyMinor)
    {
        return ChordUtil.ParallelMajor(iKeyMinor);
    }

    public virtual int RelativeMinor(int iKeyMajor)
    {
        return ChordUtil.RelativeMinor(iKeyMajor);
    }

    public virtual int RelativeMajor(int iKeyMinor)
    {
        return ChordUtil.RelativeMajor(iKeyMinor);
    }

    public virtual int NoteOfDegree(int iDegree, int iKey)
    {
        return ChordUtil.NoteOfDegree(iDegree, iKey);
    }

    public virtual int ChordMake(int iKind, int iDegree,
        int iKey, int iOctave, int inversion)
    {
        // The chord is built with a trailing 0 argument and handed back in the packed int form
        // that NoteOfChord, ChordDraw, ChordPlay1 and ChordHarmonize unpack with FromInt.
        Chord c = new Chord(iKind, iDegree, iKey, iOctave, inversion, 0);
        return c.ToInt();
    }

    public virtual int NoteOfChord(int Chord, int iVoiceGet)
    {
        Chord c;
        c = new Chord();
        c.FromInt(Chord);
        // Callers number voices from 1, while Chord.NoteOfChord counts from 0, so voice 1 becomes
        // index 0.
        return c.NoteOfChord(iVoiceGet - 1);
    }

    public virtual void ChordDraw(int Chord)
    {
        Chord c;
        c = new Chord();
        c.FromInt(Chord);
        ChordUtil.ChordDraw(c);
    }

    public virtual void ChordOpen(int Chord)
    {
        Chord c;
        c = new Chord();
        c.FromInt(Chord);
        c.OpenPosition(0, 127);
    }

    public virtual int KeynoteOfKey(int iKey)
    {
        return ChordUtil.KeynoteOfKey(iKey);
    }

    public virtual void StaffTryAgain(bool fShow)
    {
        if (TrkStaff.IsEditFormVisible())
            TrkStaff.Active().TryAgain(fShow);
    }

    public virtual double FreqOfNote(int iNote)
    {
        return SeqMgr.FreqOfNote(iNote);
    }
    public virtual int NoteOfFreq(double f)
    {
        return SeqMgr.NoteOfFreq(f);
    }

    public virtual bool SetTrackKind(int iTrack, int iKind)
    {
        bool c = TrkUtil.SetTrackKind(iTrack, iKind);
        // The default MIDI handler is refreshed after the kind changes, and the result of
        // SetTrackKind is returned whatever that refresh does.
        SynthMgr.UpdateDefaultMidiHandler();
        return c;
    }

    public virtual int CSamplesInWave(Object wave)
    {
        // When the cast yields null, the result is 0 samples and Wvm is never called.
        Wave w = CastUtilAs.WaveOfObj(wave);
        if (w != null)
            return Wvm.CSamplesInWave(w);
        return 0;
    }

    public virtual void MetronomeClickTimes(ref int msecClickPrev, ref int msecClickNext)
    {
        Met.ClickTimes(ref msecClickPrev, ref msecClickNext);
    }

    public virtual void StepThroughSong()
    {
        PosMgr.AdvanceOneStep(1);
    }

    public virtual void EraseTrack(int iTrack, int retainFlags)
    {
        Rtas.CloseMix();
        TrkUtil.EraseTrack(iTrack, retainFlags);
        Rtas.OpenMix();
    }

    public virtual DialogResult AddinMsgBox(string Msg,
        MessageBoxButtons buttons)
    {
        return ErrMgr.AddinMsgBox(Msg, buttons);
    }

    public virtual IAddins.IDlgPtoolProp GetDlgPtool()
    {
        return new DlgPtoolProp();
    }

    public virtual void PtoolOutEvent(int iWidSrc, int hChan, int ticks, int evkind, int iParm1, int iParm2)
    {
        // When the Performer is not active, the event is dropped without any error.
        if (Performer.IsActive())
            Performer.OutEvent(iWidSrc, hChan, ticks, evkind, iParm1, iParm2);
    }

    public virtual void PtoolModified()
    {
        if (Performer.IsActive())
            Performer.Modified();
    }

    public virtual int TicksOfMsec(int msec)
    {
        return SeqMgr.TicksOfMsec(msec);
    }

    public virtual int ChordHarmonize(int iNoteSoprano, int chordPrev,
        int flags, int iKey)
    {
        Chord cp;
        cp = new Chord();
        // The previous chord is unpacked from its int form, harmonized under the soprano note, and
        // repacked for the caller.
        cp.FromInt(chordPrev);
        Chord cs = ChordUtil.Harmonize(iNoteSoprano, cp, flags, iKey);
        return cs.ToInt();
    }

    public virtual string GetRegSetting(string strPropName)
    {
        return RegUtilAs.GetRegSetting(strPropName);
    }

    public virtual void SetRegSetting(string strPropName, string strPropValue)
    {
        RegUtilAs.SetRegSetting(strPropName, strPropValue);
    }

    public virtual string Version()
    {
        return MDI.AppVersion();
    }

    public virtual void WaveClose(Object wave)
    {
        Wave w = CastUtilAs.WaveOfObj(wave);
        if (w != null)
            Wvm.WaveCloseIn(w);
    }

    public virtual IAddins.IViewStaffPrint NewViewStaff()
    {
        // When window 20 is visible, a ViewTab is returned; otherwise a ViewStaff set up for
        // printing a sheet.
        if (PageMgr.IsFormVisible(20))
            return new ViewTab();

        ViewStaff pv = new ViewStaff();
        pv.SetForPrintSheet();
        return pv;
    }

    public virtual bool WaveOpen(Object wave, int flags)
    {
        Wave w = CastUtilAs.WaveOfObj(wave);
        if (w != null)
            return Wvm.WaveOpenIn(w, flags);
        return false;
    }

    public virtual void EchoNotes(bool f)
    {
        Kybd.EchoNotes(f);
    }

    public virtual int TrackKind(int iTrack)
    {
        return TrkUtil.TrackKind(iTrack);
    }

    public virtual void FillFamilyList(ComboBox c)
    {
        SynthMgr.FillFamilyList1(c, true);
    }

    public virtual void FillProgList(ComboBox cb, int iSynth, int flags,
        int iFamilyFilter)
    {
        SynthMgr.FillProgList(cb, iSynth, -1, flags, iFamilyFilter);
    }

    public virtual void SetTopLeftWithinMDI(Form f,
        int leftOffset, int topOffset)
    {
        MDI.SetTopLeftWithinMDI(f, leftOffset, topOffset);
    }

    public virtual Rectangle MdiRect()
    {
        return g.MDI.Bounds;
    }

    public virtual Form GetMdi()
    {
        return g.MDI;
    }

    public virtual Form GetCoreForm()
    {
        return g.Core;
    }

    public virtual void DragDropSrc_MouseDown(object sender, MouseEventArgs e)
    {
        PageMgr.DragDropSrc_MouseDown(e);
    }

    public virtual void DragDropSrc_MouseMove(object sender, MouseEventArgs e,
        string strDataDrag)
    {
        PageMgr.DragDropSrc_MouseMove(sender, e, strDataDrag);
    }

    public virtual void DragDropSrc_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
    {
        PageMgr.DragDropSrc_QueryContinueDrag(e);
    }

    public virtual void DragDropSrc_MouseUp(object sender, MouseEventArgs e)
    {
        PageMgr.DragDropSrc_MouseUp();
    }

    public virtual string WavePathOfTrack(int iTrack)
    {
        return Wvm.WavePathOfTrack(iTrack);
    }

    public virtual void SetTrackStaffStyle(int iTrack, int iStaffStyle)
    {
        TrkUtil.SetTrackStaffStyleEntireTrackNoPrompt(iTrack, iStaffStyle);
    }

    public virtual void StartPlaying(bool fStart)
    {
        if (fStart)
            g.Core.TapeBtnClick(2);
        else
            g.Core.TapeBtnClick(1);
    }

    public virtual void SetKybdRange(int iNoteMin, int iNoteMax)
    {
        SynthMgr.SetKybdRange(iNoteMin, iNoteMax);
    }

    public virtual void SetTrackKey(int iTrack, int iKey)
    {
        TrkUtil.SetTrackKey(iTrack, 0, iKey);
    }

    public virtual bool MsgIfHresult(int hr)
    {
        return ErrMgr.MsgIfHresult(hr);
    }

    public virtual string MsgOfHresult(int hr)
    {
        return ErrMgr.MsgOfHresult(hr);
    }

    public virtual bool IsPlaying()
    {
        return RecPlay.IsPlaying();
    }

    public virtual int IClassOfSynthMapper()
    {
        return SynthMgr.IClassOfGenMidi();
    }

    public virtual void MsgWarningEx(Exception ex, string strPrefix, string strSuffix)
    {
        ErrMgr.MsgWarningEx(ex, strPrefix, strSuffix);
    }

    public virtual int AllocWaveIndexForRecording(
        int iDevIn,
        int bitsPerSampleDesired, ref int cWaveRecActive,
        ref int bitsPerSampleResult)
    {
        return Wvm.AllocWaveIndexForRecording(iDevIn, bitsPerSampleDesired,
            ref cWaveRecActive, ref bitsPerSampleResult);
    }

    public virtual void SetWaveRecChannels(int iWaveRec, int cChannels)
    {
        // Recording indexes are relative to g_iwaveRec0 in the wave table; an index outside 0 to
        // g_cWaveRec - 1 is ignored.
        if (iWaveRec >= 0 && iWaveRec < Wvm.g_cWaveRec)
            ((iWave)Wvm.g_rgWave[Wvm.g_iwaveRec0 + iWaveRec]).Channels = (short)cChannels;
    }

    public virtual bool StartRecordingWave(int iWaveRec, int lTag,
        int iDevBusRewire, bool fVuOnly)
    {
        return Wvm.StartRecordingWave(iWaveRec, lTag, iDevBusRewire, fVuOnly);
    }

    public virtual void WaveRecUnload(int iWaveRec)
    {
        // The recording index is offset by g_iwaveRec0 into the wave table, as in
        // SetWaveRecChannels, whereas WaveMixinUnload uses its index directly.
        Wvm.WaveUnload(Wvm.g_rgWave[Wvm.g_iwaveRec0 + iWaveRec]);
    }

    public virtual void WaveMixinUnload(int iWaveMix)
    {
        Wvm.WaveUnload(Wvm.g_rgWave[iWaveMix]);
    }

    public virtual void PlayAudioPitch(int iFreq, double Seconds)
    {
        bool fDirty = g.Seq.Modified != 0;
        WaveLab pW = (WaveLab)PageMgr.FormOf(15);
        pW.SetWaveKindCosine();
        pW.SetDuration(Seconds);
        pW.SetPitch(iFreq);
        pW.StartPlaying();
    }

    public virtual bool MicrophoneOpen()
    {
        // When RequiresAudioDev(false) returns true, the microphone is not opened and false is
        // returned.
        if (ErrMgr.RequiresAudioDev(false))
            return false;
        return Wvm.MicrophoneOpen();
    }

    public virtual int MicrophoneListenToPitch(int msec)
    {
        return Wvm.MicrophoneListenToPitch(msec);
    }

    public virtual void MicrophoneClose()
    {
        Wvm.MicrophoneClose();
    }

    public virtual void VUDraw3(int iTrack, int iChan, int lVal,
        bool fPreserveSpike, int vuWarn, int BRUSH_VU)
    {
        Core.VUDraw(null, iTrack, iChan, lVal, fPreserveSpike, vuWarn, BRUSH_VU);
    }

    public virtual void StopRecordingWave(int iTrack, int iChan,
        ref string pathToKill, ref string pathToKillAlt, ref bool fForceSave, int msecClipStart)
    {
        Wvm.StopRecordingWave(iTrack, iChan, ref pathToKill,
            ref pathToKillAlt, ref fForceSave, msecClipStart);
    }

    public virtual void InvalidateWaveMix()
    {
        Wvm.InvalidateWaveMix();
    }

    // Fill a combobox in the manner used for key sig purposes
    public virtual void KeySigComboFill(ComboBox KeySigCombo, int flags)
    {
        ChordUtil.FillKeySigCombo(KeySigCombo, flags);
    }

    public virtual int NoteOfIStaff(int iStaff, int iKey)
    {
        return ChordUtil.NoteOfIStaff(iStaff, iKey);
    }

    public virtual int TrackSynth(int iTrack)
    {
        return TrkUtil.TrackSynth(iTrack);
    }

    public virtual int TrackProg(int iTrack)
    {
        int iBank = 0, iProg = 0;
        // The program number of the track's bank and program value (-1 when it has none), as
        // SetTrackProg stores it.
        TrkUtil.DecodeBankProg(TrkUtil.TrackBankProg(iTrack), ref iBank, ref iProg);
        return iProg;
    }

    public virtual void SetTrackProg(int iTrack, int iProg, int iChan)
    {
        TrkUtil.SetTrackBankProg(iTrack, TrkUtil.BankProg(0, iProg));
    }

    public virtual void SetProgListIndex(ComboBox cb, int iProg)
    {
        AsBase.UiCtrl.SetListIndexOfItemData(cb, TrkUtil.BankProg(0, iProg));
    }

    public virtual int GetTempo()
    {
        return SeqMgr.TempoUsecPerQnote();
    }

    public virtual void SetTempo(int usecPerQuarterNoteNew)
    {
        g.Core.SetTempo(usecPerQuarterNoteNew, false);
    }

    public virtual void IntervalPlay1(int iNote1, int iNote2,
        int flags, int iVol, int msecDur)
    {
        ChordUtil.IntervalPlay(iNote1, iNote2, flags,
            iVol, msecDur);
    }

    public virtual void ChordPlay1(int Chord,
        int flags, int iVol, int iVolBassNote, int msecDur)
    {
        Chord c;
        c = new Chord();
        c.FromInt(Chord);
        ChordUtil.ChordPlay(c, flags, iVol, iVolBassNote, msecDur);
    }

    public virtual bool MidiDeviceIsWaveMapper(int iDev)
    {
        return SynthMgr.MidiDeviceIsWaveMapper(iDev);
    }

    public virtual void ShowHtmlHelpInNewWindow(string url)
    {
        PageMgr.ShowHtmlHelpInNewWindow(url);
    }

    public virtual string GetPrintAttrStr(int iTrack, int iAttr)
    {
        byte[] rgbParm;
        string s;
        // An attribute is stored as a sequencer-specific event of kind 25 on the track, found by
        // EvPrintAttrFind.
        MidiEvent ve = EvPrintAttrFind(iTrack, iAttr);
        if (ve == null)
        {
            // With no stored event and track 1 hidden, track 1 falls back to other data: attribute
            // 0 gives the song file name or "Untitled", attribute 1 gives track 1 attribute 3
            // trimmed, and attribute 2 gives the first time-zero comment. Every other case returns
            // "".
            if (iTrack == 1 && SeqMgr.g_fHideTrack1 == 1)
            {
                if (iAttr == 0)
                {
                    if (!string.IsNullOrEmpty(SeqMgr.SongFilename()))
                        return SeqMgr.SongFilename();
                    return "Untitled";
                }
                else
                    if (iAttr == 1)
                    return GetTrackAttr(1, 3).Trim();
                else
                    if (iAttr == 2)
                {
					s = TrkUtil.Track1stTime0Comment(1);
					// When track 1 has no time-zero comment and the song has more than one track,
					// track 2's comment is used.
					if (string.IsNullOrEmpty(s) && g.Tracks.Count() > 1)
						s = TrkUtil.Track1stTime0Comment(2);
					return s;
                }
            }
            return "";
        }
        // The 4 bytes dropped here match the 4-byte header that SetPrintAttrStr places in front of
        // the text.
        rgbParm = TrkUtil.RgbParmOfEvent(ve);
        int cLen = rgbParm.Length;
        rgbParm = AsBase.StrUtl.RgbMid(rgbParm, 4, cLen - 4); // strip off smf header in aux buffer
        return SeqMgr.CodepageGetString(rgbParm);
    }

    public virtual void SetPrintAttrStr(int iTrack, int iAttr, string strVal)
    {
        byte[] rgb;
        MidiEvent ve = null;
        // An unchanged value leaves the track untouched, with no deletion and no insertion.
        if (strVal != GetPrintAttrStr(iTrack, iAttr))
        {
            for (; ; )
            {
                // Each pass restarts the search from the start of the track and deletes the first
                // matching event, so the loop ends only after every duplicate for this attribute
                // is gone.
                ve = null;
                TrkUtil.NextSeqSpecificEvent(iTrack, ref ve, 25);
                if (ve == null)
                    break;
                while (AsBase.StrUtl.IffIn(TrkUtil.EvStringParm(ve), 3) != iAttr)
                {
                    TrkUtil.NextSeqSpecificEvent(iTrack, ref ve, 25);
                    if (ve == null)
                        break;
                }
                if (ve == null)
                    break;
                TrkUtil.EventDelete(ve);
            }
            // A null or empty value only removes the attribute, so GetPrintAttrStr then falls back
            // or returns "".
            if (!string.IsNullOrEmpty(strVal))
            {
                byte[] rgbText = SeqMgr.CodepageGetBytes(strVal);
                // A four-byte header ending in the attribute number goes before the codepage bytes
                // of the text; the cast keeps only the low 8 bits of iAttr.
                rgb = new byte[] { 5, 15,
								25,  (byte)iAttr };
                rgb = AsBase.StrUtl.RgbJoin(rgb, rgbText);
                TrkUtil.InsertMetaEventRgb(iTrack, 2, 0, 65407, rgb);
            }
        }
    }

    public virtual bool EnsureValidPatchlibPath1(ref string path,
        string strSynthName,
        bool fPrompt)
    {
        // The call is logged with the path and synth name before the path is checked.
        LogUtil1.LogEntryCoded(139, 23726,
            path, strSynthName);
        // A path counts as missing when it is empty or ends in a backslash or colon, that is, when
        // it names only a folder or a drive.
        if (string.IsNullOrEmpty(path) || AsBase.StrUtl.Right(path, 1) == "\\" || AsBase.StrUtl.Right(path, 1) == ":")
        {
            string s = StripBadFileChars(strSynthName);
            // The "GENERAL MIDI - " prefix is compared case-insensitively and removed only when
            // the name is longer than 15 characters. For example, "General MIDI - Piano.Set" is
            // first stripped to "General MIDI - PianoSet", then shortened to "PianoSet", and gives
            // a My Music path ending in "PianoSet.mlb".
            if (s.Length > 15 &&
                string.Compare(s.Substring(0, 15), "GENERAL MIDI - ", true) == 0)
                s = s.Substring(15);
            string strPath = ShellUtil.GetMyMusicPath() + "\\" + s;
            path = strPath;
            // The default extension is added only when the file name has no dot;
            // StripBadFileChars removed dots from the name, so the extension is always added.
            if (s.IndexOf('.') < 0)
                path += ".mlb";
            // If the user declines the prompt, false is returned, but path already holds the
            // default built above. A usable path, or a declined prompt request, returns true.
            if (fPrompt && !PageMgr.PromptPathSynth(ref path, 513, strSynthName))
                return false;
        }
        return true;
    }

    public virtual bool DuplexTest(int flag)
    {
        return SynthMgr.DuplexTest(flag);
    }

    public virtual void ProgressDraw(PictureBox Pict, int percent,
        Brush brush1, Brush brush2)
    {
        UiDraw.ProgressDraw(Pict, percent, brush1, brush2);
    }

    public virtual bool TrackUiEnabled(int iTrack)
    {
        // g_fHideTrack1 is compared as 0 or 1, so track 1 is reported disabled when it is hidden,
        // and indexes at or below 0 are always reported disabled.
        if (iTrack <= SeqMgr.g_fHideTrack1)
            return false;
        return TrkUtil.TrackUiEnabled(iTrack);
    }

    public virtual void SetMsecRecordingStarted()
    {
        // Environment.TickCount counts milliseconds since system start as an int, which wraps to
        // negative values after about 24.9 days of uptime.
        g.HSnd.ClockSetParam(15,
            System.Environment.TickCount);
    }

    public virtual void InsertMidiEventAndFlags(int iTrack,
        int ticks, int evkind, int iChan, int iParm1,
        int iParm2, int flagsEv)
    {
        TrkUtil.InsertMidiEventAndFlags(iTrack, ticks, evkind, iChan, iParm1, iParm2, flagsEv);
    }

    public virtual bool TestRegBit(int iBit)
    {
        return RegUtilAs.TestRegBit(iBit);
    }

    public virtual void SetRegBitTo(int iBit, bool f)
    {
        RegUtilAs.SetRegBitTo(iBit, f);
    }

    /// <summary>
    /// Holds whatever object an add-in stores, backed by the acph field; it is neither typed nor
    /// checked here.
    /// </summary>
    public virtual object ExportWMA
    {
        get
        {
            return acph;
        }
        set
        {
            acph = value;
        }
    }

    public virtual int SamplesDurationWaveTrack(int iTrack)
    {
        // Kind 2 tracks report their wave sample count. VSTi synth tracks report MsecTrackDur's
        // value instead. Any other track reports 0.
        if (TrkUtil.TrackKind(iTrack) == 2)
            return Wvm.SamplesDurationWaveTrack(iTrack);
        if (TrkUtil.TrackSynthIsVsti(iTrack))
            return TrkUtil.MsecTrackDur(iTrack);
        return 0;
    }
    public virtual void ReshowCurPage()
    {
        PageMgr.ReshowCurPage();
    }

    public virtual void LayoutForms()
    {
        MDI.LayoutForms();
    }

    // Returns the complete foo.xxx path currently open. If never saved
    // it returns ""
    public virtual string PathOfSong(int flags)
    {
        string sDir, sName, sExt;
        sDir = SeqMgr.SongDir();
        sName = SeqMgr.SongFilename();
        sExt = SeqMgr.SongExt();
        // Bit 1 of flags selects the names from the last loaded file, but only when a loaded
        // directory exists; without a file name the result is "".
        if ((flags & 1) != 0
            && SeqMgr.SongDirLoaded() != null)
        {
            sDir = SeqMgr.SongDirLoaded();
            sName = SeqMgr.SongFilenameLoaded();
            sExt = SeqMgr.SongExtLoaded();
        }
        if (!string.IsNullOrEmpty(sName))
            return AsBase.BaseFileUtil.MakePath(sDir, sName, sExt);
        return "";
    }

    public virtual bool MapEffToTag(int iTrack, int iEffp, int iParam, ref string strTag)
    {
        return DXUtil.MapEffToTag(iTrack, iEffp, iParam, ref strTag);
    }

    public virtual bool MapTagToEff(string strTag, ref int iTrack, ref int iEffp, ref int iParam)
    {
        return DXUtil.MapTagToEff(strTag, ref iTrack, ref iEffp, ref iParam);
    }

    public virtual int GetDefaultWfxValue(int iTrack, int iEffp, int iParam)
    {
        return AutomationUtil.GetDefaultWfxValue(iTrack, iEffp, iParam);
    }

    public virtual void TrackRange(ref int iTrackMin, ref int iTrackMax)
    {
        // When track 1 is hidden the range starts at 2, otherwise at 1, and it ends at the track
        // count.
        iTrackMin = SeqMgr.g_fHideTrack1 + 1;
        iTrackMax = g.Tracks.Count();
    }

    public virtual int SamplesDurationSong()
    {
        return SeqMgr.SamplesDuration();
    }

    public virtual int TrackActive()
    {
        return Core.TrackActive();
    }

    public virtual void AddTool(Object ptool)
    {
        // An object that is not a tool triggers a debug assertion and is not added.
        IAddins.IPtool pt = CastUtilAs.PtoolOfObj(ptool);
        if (pt != null)
            Performer.AddTool(pt);
        else
            ErrMgr.DebugAssertFalseUlc(1199);
    }

    public virtual void ShowViewMixerAutomation()
    {
        PageMgr.ShowViewMixerAutomation();
    }

    public virtual int GetRegSettingLong(string strPropName, int lDefault)
    {
        return RegUtilAs.GetRegSettingLong(strPropName, lDefault);
    }

    public virtual void GetRegFontAttrs(int iFontClass, ref IAddins.IFontAttrs fa, float zoom)
    {
        RegUtilAs1.GetRegFontAttrs(iFontClass, ref fa, zoom);
    }

    public virtual void GetRegFontAttrs(int iFontClass, ref IAddins.IFontAttrs fa)
    {
        RegUtilAs1.GetRegFontAttrs(iFontClass, ref fa);
    }

    public virtual void SetRegFontAttrs(int iFontClass, IAddins.IFontAttrs fa)
    {
        RegUtilAs1.SetRegFontAttrs(iFontClass, fa);
    }

    public virtual Color GetRegColor(int iClr)
    {
        return RegUtilAs1.GetRegColor(iClr);
    }

    public virtual void LogPrinter(System.Drawing.Printing.PrintDocument pd)
    {
        // Printer details are written only while logging is active and the settings and printer
        // name are present: first the name, then one "X,Y" line per supported resolution.
        if (pd != null && pd.PrinterSettings != null
            && pd.PrinterSettings.PrinterName != null && IsLoggingActive())
        {
            try
            {
                LogEntry("Printer " + pd.PrinterSettings.PrinterName);
                int iRez;
                System.Drawing.Printing.PrinterResolution rez;
                System.Drawing.Printing.PrinterSettings.PrinterResolutionCollection rezs
                    = pd.PrinterSettings.PrinterResolutions;
                int cRez = rezs.Count;
                for (iRez = 0; iRez < cRez; iRez++)
                {
                    rez = rezs[iRez];
                    LogEntry(Convert.ToString(rez.X) + "," + Convert.ToString(rez.Y));
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the printer settings is only logged and never reaches
                // the caller.
                LogUtil.LogExceptionUlc(6727, ex);
            }
        }
    }

    public virtual IAddins.ISynth CreateSynthBaseImplementation(Object patchlib)
    {
        PatchLib patch = CastUtilAs.PatchLibOfObj(patchlib);
        // An object that is not a patch library yields null, and no synth is created.
        if (patch != null)
            return (IAddins.ISynth)(new SynthBase(patch));
        return null;
    }

    public virtual string GetTrackAttr(int iTrack, int iAttr)
    {
        return TrkUtil.GetTrackAttr(iTrack, iAttr);
    }

    public virtual void NewMethodInV2()
    {
    }
    #region DropPrivateGuys
    /// <summary>
    /// Removes every backslash, slash, colon and dot, one character at a time, so "A.B:C" becomes
    /// "ABC".
    /// </summary>
    private string StripBadFileChars(string s)
    {
        int i;
        string ret = "";
        string Ch;
        string strTrimChars = "\\/:.";
        for (i = 0; i < s.Length; i++)
        {
            Ch = AsBase.StrUtl.Mid(s, i, 1);
            if (strTrimChars.IndexOf(Ch) < 0)
                ret = ret + Ch;
        }
        return ret;
    }

    private MidiEvent EvPrintAttrFind(int iTrack, int iAttr)
    {
        // Starting from null makes NextSeqSpecificEvent search from the start of the track. Events
        // of kind 25 are then skipped until one carries iAttr, and null is returned when none
        // does.
        MidiEvent ve = null;
        TrkUtil.NextSeqSpecificEvent(iTrack, ref ve, 25);
        if (ve != null)
        {
            while (AsBase.StrUtl.IffIn(TrkUtil.EvStringParm(ve), 3) != iAttr)
            {
                TrkUtil.NextSeqSpecificEvent(iTrack, ref ve, 25);
                if (ve == null)
                    break;
            }
        }
        return ve;
    }

    private void SetSequenceCur(MidiSequence seq)
    {
        SeqMgr.SetSequenceCur(seq);
    }
	private object acph;
    #endregion
	public Studio()
	{
		m_formAddinModalDialog = null;
		m_flagsTypePrev = 0;
	}
}
}
