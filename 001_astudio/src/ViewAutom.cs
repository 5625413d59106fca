/*
 * Drives one automation lane on an Autom form, tying a track or loop and one controller or effect
 * parameter to that form's picture box, slider and control button. The form picks which controls
 * belong to the lane through the lane index that SetExtent stores. SetTrackOrLoop and SetSoundCtrl
 * choose the target and its value range. SetGraphScale sizes the picture and reinitialises the
 * GraphCtrl, and Show loads the track data into it through CopyDataFromTrack. CopyDataToTrack
 * writes graph data back to the track only after m_fTrackIsUpToDate has been cleared. Slider moves
 * and playback callbacks reach AutomationUtil.AutoWrite under the handler index returned when the
 * lane registers.
 */
using Microsoft.VisualC;
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;

namespace astudio
{
    public partial class ViewAutom : IAutomationHandler
    {
        /// <summary>
        /// Prefix for the registry keys that hold a control's chosen display range; the static
        /// constructor sets it to "Ctrl".
        /// </summary>
        private static string SZ_Ctrl;
        private static int LISTBOX_NONE;
        private static int LISTBOX_TRACK;
        private static int LISTBOX_CONTROLLER;
        /// <summary>
        /// Tool index constants; pencil, line and horizontal line take the values 0, 1 and 2, the
        /// same indices ToolDraw receives from Draw2.
        /// </summary>
        private static int TOOL_PENCIL;
        private static int TOOL_LINE;
        private static int TOOL_LINEHORZ;
        private static int TOOL_WRITEALLTRACKS;
        /// <summary>
        /// Owning form; it supplies this lane's picture box, slider and control button by
        /// m_iViewAutom, and converts between x and time.
        /// </summary>
        private Autom m_pformAutom;
        /// <summary>
        /// Read from the form once at construction. It switches the label layout in Draw2 and
        /// ShowValue, enables the main range controls, and turns off the slider clamp in
        /// SetGraphScale.
        /// </summary>
        private bool m_fMixerAutomation;
        /// <summary>
        /// When set, erasing and writing MIDI controller data cover all tracks, and the label reads
        /// "All Tracks".
        /// </summary>
        private bool m_fWriteToAllTracksChecked;
        private GraphCtrl m_graph;
        private string m_nameCtrl;
        /// <summary>
        /// Track index behind the lane. The guards treat values of 1 and up as a usable track, and
        /// track 1 always gets timebase 1 and channel 0.
        /// </summary>
        private int m_iTrackSave;
        private int m_iLoop;
        private AsNative.ITrack m_trk;
        /// <summary>
        /// Value last given to SetTrackOrLoop: -1 means none, 0 and above is a track index, and
        /// below -1 is a loop reference decoded by LoopMgr.
        /// </summary>
        private int m_iTrackOrLoop;
        /// <summary>
        /// Effect index, or -1 for a plain controller or mixer parameter. SetSoundCtrl also treats
        /// -2 like -1 when it picks the value range.
        /// </summary>
        private int m_iEffp;
        /// <summary>
        /// Selected parameter: -1 means none, and -2 together with effect -1 is tempo. Only values
        /// up to 127 are drawn and copied to or from the graph.
        /// </summary>
        private int m_iParam;
        private short m_iMidiAutomation;
        /// <summary>
        /// Handler index returned by AutomationUtil.RegisterHandler, or -1 when the lane is
        /// unregistered; every AutoWrite call passes it.
        /// </summary>
        private short m_irgHandler;
        /// <summary>
        /// Track kind; kind 2 uses sample positions and mixer data through AddinMgr.g_handlerPmix,
        /// and other kinds use tick positions and MIDI controller events.
        /// </summary>
        private int m_trkkind;
        /// <summary>
        /// Timebase, 0 or 1, passed to the form's TimeOfX and XofTime; it is set to 1 for kind 2
        /// tracks and for track 1.
        /// </summary>
        private int m_timebase;
        /// <summary>
        /// Track version captured after the last load; SetGraphScale forces a redraw when
        /// m_trk.Version no longer matches it.
        /// </summary>
        private int m_verTrack;
        /// <summary>
        /// MIDI channel for writes. A channel of -1 from TrkUtil.TrackChan is stored as 0, and both
        /// copy methods do nothing while it is -2.
        /// </summary>
        private int m_iChan;
        private int m_iViewAutom;
        /// <summary>
        /// Graph edges in pixels relative to the frame. m_rightGraph starts at -1, so the first
        /// SetGraphScale always sees a change, and negative means no scale yet.
        /// </summary>
        private int m_leftGraph;
        private int m_rightGraph;
        private Rectangle m_rcFrame;
        /// <summary>
        /// Absolute bounds come from the control type; the Cur pair is the sub-range on display,
        /// saved per control in the registry. An absolute maximum of 1 marks an on/off control.
        /// </summary>
        private int m_minDataAbsolute;
        private int m_maxDataAbsolute;
        private int m_minDataCur;
        private int m_maxDataCur;
        /// <summary>
        /// Both are set to the graph width in SetGraphScale, so there is exactly one data value per
        /// pixel column.
        /// </summary>
        private int m_cData;
        private int m_cPixels;
        /// <summary>
        /// Lane flags: bit 1 selects the taller layout in SetFlags, and bit 2 is mirrored to and
        /// from the graph's own flags.
        /// </summary>
        private int m_flags;
        private int m_leftCtrlBox;
        private int m_topCtrlBox;
        private int m_topDrawTools;
        private int m_topAllTracksBox;
        private int m_rightCtrlBox;
        /// <summary>
        /// Last value pushed to the slider during playback tracking; changes of 4 or less are
        /// skipped, so the slider does not jitter.
        /// </summary>
        private int m_lValPrev;
        /// <summary>
        /// True while SliderScroll is writing, or while the user touches the slider;
        /// UpdateSlidersBasedOnSongPosition stays idle meanwhile.
        /// </summary>
        private bool m_fTouchModeOn;
        /// <summary>
        /// Set while code moves the slider itself, so that a SliderScroll raised by that move
        /// returns without writing automation.
        /// </summary>
        private bool m_fIgnoreEvents;
        /// <summary>
        /// False means the graph holds edits not yet written to the track; CopyDataToTrack does its
        /// work only in that state.
        /// </summary>
        private bool m_fTrackIsUpToDate;

        /// <summary>
        /// Moves the lane's slider to the incoming value, then runs SliderScroll so the value is
        /// displayed and written just as if the user had dragged the slider.
        /// </summary>
        public virtual void OnMidiRemoteAutomation(int iParam, int iVal)
        {
            UiCtrl.SetCtrlValue(m_pformAutom.GetSlider(m_iViewAutom), iVal);
            SliderScroll(false);
        }

        /// <summary>
        /// Moves the slider to the stored automation value at the current song position. It does
        /// this only in UI mode 2 or higher, with a track and a parameter chosen, and when the user
        /// is not touching the slider.
        /// </summary>
        public virtual void UpdateSlidersBasedOnSongPosition()
        {
            if ((AutomationUtil.ModeUI() >= 2) && (m_iTrackSave >= 1) && (m_iParam != -1) && !m_fTouchModeOn)
            {
                int iVal;
                int sliderValue;
                int iEff;
                int iPos;
                if (m_trkkind != 2)
                {
                    // Non-kind-2 tracks read the MIDI controller value at the current tick
                    // position.
                    int pos = PosMgr.GetPosTicks();
                    sliderValue = CtrlUtl.GetMidiCtrlValAt(m_iTrackSave, m_iEffp, m_iParam, m_iChan, pos);
                    // Small changes are skipped only while playing: a previous value of 60 and a
                    // new value of 63 are ignored during playback, but always applied when
                    // stopped.
                    if ((Math.Abs(sliderValue - m_lValPrev) > 4) || !RecPlay.IsPlaying())
                    {
                        m_lValPrev = sliderValue;
                        m_fIgnoreEvents = true;
                        iEff = m_iEffp;
                        // Values for effect parameters and negative parameters are converted from
                        // file units to slider units before display.
                        if ((iEff != -1) || (m_iParam < 0))
                        {
                            sliderValue = AutomationUtil.ConvertCtrlFromFileToSliderUnits(iEff, m_iParam, sliderValue);
                        }
                        UiCtrl.SetCtrlValue(m_pformAutom.GetSlider(m_iViewAutom), sliderValue);
                        m_fIgnoreEvents = false;
                    }
                }
                else
                {
                    // Kind 2 tracks read mixer data at the current sample position instead.
                    iPos = PosMgr.GetPosSample();
                    iVal = CtrlUtl.GetWfxValAt(m_iTrackSave, m_iEffp, m_iParam, iPos);
                    if (m_iEffp != -1)
                    {
                        // Effect values are converted with VstParamValI2toI1 here, while
                        // SliderScroll applies VstParamValI1toI2 before it writes.
                        iVal = Convert.ToInt32(DXUtil.VstParamValI2toI1(iVal));
                    }
                    // Unlike the MIDI path, this path applies the change threshold of 4 even when
                    // playback is stopped.
                    if (Math.Abs(iVal - m_lValPrev) > 4)
                    {
                        m_lValPrev = iVal;
                        m_fIgnoreEvents = true;
                        UiCtrl.SetCtrlValue(m_pformAutom.GetSlider(m_iViewAutom), iVal);
                        m_fIgnoreEvents = false;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// In automation mode 2, pushes the slider's current value as a write of type 1 when
        /// playback starts.
        /// </summary>
        public virtual void StartPlaying()
        {
            if (AutomationUtil.Mode() == 2)
            {
                SliderScroll(false);
            }
            return;
        }

        /// <summary>
        /// In mode 2, commits the slider value with write type 3. It then leaves touch mode and
        /// sends -1000000, the same value ShowValue treats as "no value", with type 3.
        /// </summary>
        public virtual void DonePlaying()
        {
            if (AutomationUtil.Mode() == 2)
            {
                SliderScroll(true);
            }
            m_fTouchModeOn = false;
            AutomationUtil.AutoWrite(m_irgHandler, -1000000, 3);
            return;
        }

        public int GetTrackSave()
        {
            return m_iTrackSave;
        }

        public int GetTrackOrLoop()
        {
            return m_iTrackOrLoop;
        }

        public int GetEffp()
        {
            return m_iEffp;
        }

        public int GetParam()
        {
            return m_iParam;
        }

        public bool FWriteToAllTracks()
        {
            return m_fWriteToAllTracksChecked;
        }

        /// <summary>
        /// Starts the lane with no control (m_iParam -1) and no handler (-1), and sets m_rightGraph
        /// to -1 so the first SetGraphScale sees a change. It also sets the default layout offsets
        /// and creates an empty GraphCtrl.
        /// </summary>
        public ViewAutom(Autom pformAutom)
        {
            this.m_pformAutom = pformAutom;
            this.m_fMixerAutomation = pformAutom.FMixerAutomation();
            this.m_fWriteToAllTracksChecked = false;
            this.m_iParam = -1;
            this.m_fTrackIsUpToDate = true;
            this.m_rightGraph = -1;
            this.m_nameCtrl = "None";
            this.m_leftCtrlBox = 1;
            this.m_topCtrlBox = 3;
            this.m_topDrawTools = 28;
            this.m_topAllTracksBox = 54;
            this.m_rightCtrlBox = pformAutom.CtrlBtn_0.Right;
            this.m_fTouchModeOn = false;
            this.m_fIgnoreEvents = false;
            this.m_graph = new GraphCtrl();
            this.m_irgHandler = -1;
            return;
        }

        /// <summary>
        /// Stores the lane index and its frame in form coordinates; for example, left 0, top 100,
        /// right 500 and bottom 160 give a 500 by 60 frame. It moves no controls itself;
        /// SetGraphScale and the drawing code read these values later.
        /// </summary>
        public void SetExtent(int iViewAutom, int left, int top, int right, int bottom)
        {
            this.m_iViewAutom = iViewAutom;
            this.m_rcFrame.X = left;
            this.m_rcFrame.Y = top;
            this.m_rcFrame.Width = right - left;
            this.m_rcFrame.Height = bottom - top;
            return;
        }

        /// <summary>
        /// Builds the lane caption from the control name and its target, such as "None for All
        /// Tracks". A loop's own name is used when the track belongs to a loop; otherwise the text
        /// is "track" plus the track name.
        /// </summary>
        public string StrCtrlAndTrackName()
        {
            string str;
            if (!this.m_fWriteToAllTracksChecked && (this.m_iTrackSave > SeqMgr.g_fHideTrack1))
            {
                if ((this.m_iTrackSave > SeqMgr.g_fHideTrack1) && LoopMgr.IsLoop(this.m_iLoop))
                {
                    str = LoopMgr.LoopName(this.m_iLoop);
                }
                else
                {
                    str = $"track {TrkUtil.TrackNameNoTrackPrefix(this.m_iTrackSave)}";
                }
            }
            else
            {
                str = "All Tracks";
            }
            return (this.m_nameCtrl + " for " + str);
        }

        /// <summary>
        /// One data point per pixel, so the count is the width: left 100 and right 400 give 300.
        /// </summary>
        public int GetDataPoints(int left, int right)
        {
            int num;
            num = right - left;
            return num;
        }

        /// <summary>
        /// Applies new graph edges and a new value range, repositioning the picture box and
        /// reinitialising the graph when any of them changed or a redraw is forced. Passing -1 for
        /// both range values keeps the current range.
        /// </summary>
        public void SetGraphScale(int left, int right, int iMinNew, int iMaxNew, bool fForceRedraw)
        {
            GraphCtrl graph;
            PictureBox pb;
            float max;
            float min;
            int cx;
            bool fLeftOrRightChanged;
            bool fRangeOfValuesChanged;
            int fLeftOrRightDiffer;
            int fRangeDiffer;
            Point point;
            Size size;
            Profile.FuncEnter(0x49, this.m_iViewAutom);
            // Outside mixer automation, when the slider is shown the graph is pulled in so the
            // slider still fits: a client width of 800, a slider width of 20 and right 790 give
            // right 780.
            if (!this.m_fMixerAutomation && (AutomationUtil.ModeUI() >= 2) && ((right + this.m_pformAutom.Slider_0.Width) > UiCtrl.ClientWidth(this.m_pformAutom)))
            {
                right = UiCtrl.ClientWidth(this.m_pformAutom) - this.m_pformAutom.Slider_0.Width;
            }
            // A track edited elsewhere has a new version number, so the graph is refreshed even
            // when its geometry is unchanged.
            if ((this.m_iTrackSave >= 1) && ((this.m_trk != null) && (this.m_trk.Version != this.m_verTrack)))
            {
                fForceRedraw = true;
            }
            if ((iMinNew == -1) && (iMaxNew == -1))
            {
                iMinNew = this.m_minDataCur;
                iMaxNew = this.m_maxDataCur;
            }
            if ((left == this.m_leftGraph) && (right == this.m_rightGraph))
            {
                fLeftOrRightDiffer = 0;
            }
            else
            {
                fLeftOrRightDiffer = 1;
            }
            if (fLeftOrRightDiffer != 0)
            {
                fLeftOrRightChanged = true;
            }
            else
            {
                fLeftOrRightChanged = false;
            }
            if ((this.m_minDataCur == iMinNew) && (this.m_maxDataCur == iMaxNew))
            {
                fRangeDiffer = 0;
            }
            else
            {
                fRangeDiffer = 1;
            }
            if (fRangeDiffer != 0)
            {
                fRangeOfValuesChanged = true;
            }
            else
            {
                fRangeOfValuesChanged = false;
            }
            // Nothing is touched unless the edges or range changed, or a redraw is forced.
            if (fForceRedraw || (fLeftOrRightChanged || fRangeOfValuesChanged))
            {
                this.m_leftGraph = left;
                this.m_rightGraph = right;
                this.m_minDataCur = iMinNew;
                this.m_maxDataCur = iMaxNew;
                // The data count equals the pixel width, which keeps one value per column for
                // CopyDataFromTrack and CopyDataToTrack.
                cx = right - left;
                this.m_cPixels = cx;
                this.m_cData = cx;
                pb = this.m_pformAutom.GetPict(this.m_iViewAutom);
                // The picture sits inside the frame at the graph's left edge, 2 pixels below the
                // top and 4 pixels shorter than the frame.
                point = new Point(this.m_rcFrame.Left + this.m_leftGraph, this.m_rcFrame.Top + 2);
                pb.Location = point;
                size = new Size(this.m_cPixels, this.m_rcFrame.Height - 4);
                pb.Size = size;
                graph = this.m_graph;
                // The graph is reinitialised only for a real geometry or range change, and only
                // once a right edge exists; bit 2 of its flags carries over.
                if ((graph != null) && ((fLeftOrRightChanged || fRangeOfValuesChanged) && (this.m_rightGraph >= 0)))
                {
                    min = this.m_minDataCur;
                    max = this.m_maxDataCur;
                    int flagsGraph = graph.GetFlags() & 2;
                    // For on/off controls the graph's range becomes 0.9 to 1.1 instead of the
                    // stored bounds, and flag bits 1 and 4 are added.
                    if (this.m_maxDataAbsolute == 1)
                    {
                        min = 0.9f;
                        max = 1.1f;
                        flagsGraph |= 5;
                    }
                    graph.Init(pb, this.m_cData, min, max);
                    this.m_graph.SetFlags(flagsGraph);
                    Color regColor = RegUtilAs1.GetRegColor(6);
                    Color colorFg = RegUtilAs1.GetRegColor(5);
                    this.m_graph.SetColors(colorFg, regColor);
                    // Forcing the redraw makes Show refill the newly initialised graph from the
                    // track.
                    fForceRedraw = true;
                }
                // Reapplying the flags also repositions the control button, because the frame
                // layout may have moved.
                this.SetFlags(this.m_flags);
                this.SetCtrlBtnExtent();
                if (fForceRedraw)
                {
                    this.Show();
                }
            }
            Profile.FuncExit(0x49);
            return;
        }

        /// <summary>
        /// Selects the track or loop and the control for the lane. It returns false only when
        /// SetSoundCtrl refuses the selection, as it does for tempo inside a loop.
        /// </summary>
        public bool SetTrackOrLoop(int iTrackOrLoop, int iEffp, int iParam, int iMidiAutomation, bool fAllTracks)
        {
            bool flag;
            Profile.FuncEnter(0x4a, this.m_iViewAutom, iTrackOrLoop);
            flag = true;
            if ((((iTrackOrLoop != this.m_iTrackOrLoop) || (iEffp != this.m_iEffp)) || ((iParam != this.m_iParam) || (iMidiAutomation != this.m_iMidiAutomation))) || (fAllTracks != this.m_fWriteToAllTracksChecked))
            {
                int param;
                int iTrack;
                int iChan;
                // Clears the current control first. With -1 arguments SetSoundCtrl unregisters the
                // handler, writes pending edits back while the old parameter is still set, and
                // hides the picture and slider. It also sets m_iParam to -1, so the call at the
                // end reselects the control whenever the new parameter is not -1.
                this.SetSoundCtrl(-1, -1, -1, false);
                // Tempo (effect -1, parameter -2) is always taken from track 1, whatever target
                // was passed in.
                if ((iEffp == -1) && (iParam == -2))
                {
                    iTrackOrLoop = 1;
                }
                if (iTrackOrLoop != this.m_iTrackOrLoop)
                {
                    this.m_iTrackOrLoop = iTrackOrLoop;
                    if (iTrackOrLoop != -1)
                    {
                        // Reaching here with a value of -1 or more means it is 0 or above: a plain
                        // track index whose main loop LoopMgr supplies.
                        if (iTrackOrLoop >= -1)
                        {
                            this.m_iTrackSave = iTrackOrLoop;
                            this.m_iLoop = LoopMgr.ILoopMain(iTrackOrLoop);
                        }
                        else
                        {
                            // Values below -1 are loop references; both the loop and its owning
                            // track come from LoopMgr.
                            param = LoopMgr.ILoopOfITrackOrLoop(iTrackOrLoop);
                            this.m_iLoop = param;
                            this.m_iTrackSave = LoopMgr.ITrackSaveOfLoop(param);
                        }
                        this.m_trk = LoopMgr.TrackOfLoop(this.m_iLoop);
                    }
                    else
                    {
                        // Clearing the target drops the track and loop but leaves m_iTrackSave at
                        // its old value.
                        this.m_trk = null;
                        this.m_iLoop = -1;
                    }
                    iTrack = this.m_iTrackSave;
                    // Kind, timebase and channel are worked out only for positive track indices.
                    if (iTrack > 0)
                    {
                        this.m_trkkind = TrkUtil.TrackKind(iTrack);
                        this.m_timebase = 0;
                        if ((this.m_trkkind == 2) || (this.m_iTrackSave == 1))
                        {
                            this.m_timebase = 1;
                            this.m_iChan = 0;
                        }
                        else
                        {
                            iTrack = this.m_iTrackSave;
                            iChan = TrkUtil.TrackChan(iTrack);
                            this.m_iChan = iChan;
                            if (iChan == -1)
                            {
                                this.m_iChan = 0;
                            }
                        }
                    }
                }
                // Reselects the control only when a target is set and the parameter differs from
                // m_iParam, which the clearing call above set to -1.
                if (((iTrackOrLoop != -1) && (iParam != this.m_iParam)) && !this.SetSoundCtrl(iEffp, iParam, iMidiAutomation, fAllTracks))
                {
                    flag = false;
                }
            }
            Profile.FuncExit(0x4a);
            return flag;
        }

        /// <summary>
        /// Registry key prefix for this control's display range. The parameter is offset by 5 so
        /// small negative values stay non-negative: parameter 7 gives "Ctrl12", and -3 gives
        /// "Ctrl2".
        /// </summary>
        public string StrRegCtrlPrefix()
        {
            return (SZ_Ctrl + Convert.ToString(this.m_iParam + 5).Trim());
        }

        /// <summary>
        /// Places the control button at the frame's control-box offset and makes it visible. It
        /// sets the tooltip caption only when a control is selected.
        /// </summary>
        private void SetCtrlBtnExtent()
        {
            Button btn;
            Point point;
            Profile.FuncEnter(0x4c, this.m_iViewAutom);
            btn = this.m_pformAutom.GetCtrlBtn(this.m_iViewAutom);
            point = new Point(this.m_rcFrame.Left + this.m_leftCtrlBox, (this.m_topCtrlBox + this.m_rcFrame.Top) + 1);
            btn.Location = point;
            if (this.m_iParam != -1)
            {
                this.m_pformAutom.ToolTip1.SetToolTip(btn, $"{this.StrCtrlAndTrackName()}.  Click to select the sound control to be edited in the window to the right");
            }
            btn.Visible = true;
            Profile.FuncExit(0x4c);
            return;
        }

        /// <summary>
        /// Stores the lane flags. Bit 1 moves the control box and tools lower, to the offsets 3, 40
        /// and 65. The graph receives bit 2 from the flags, plus bit 4 for on/off controls.
        /// </summary>
        public void SetFlags(int flags)
        {
            int flagsGraph;
            this.m_flags = flags;
            if ((flags & 1) != 0)
            {
                this.m_leftCtrlBox = 3;
                this.m_topCtrlBox = 40;
                this.m_topDrawTools = 0x41;
            }
            flagsGraph = 0;
            if (this.m_graph != null)
            {
                if ((flags & 2) != 0)
                {
                    flagsGraph = flagsGraph | 2;
                }
                if (this.m_maxDataAbsolute == 1)
                {
                    flagsGraph = flagsGraph | 4;
                }
                this.m_graph.SetFlags(flagsGraph);
            }
            this.SetCtrlBtnExtent();
            return;
        }

        /// <summary>
        /// Reports bit 2 as the graph currently holds it, since the graph's state can differ from
        /// m_flags; for example, m_flags 3 with bit 2 clear in the graph gives 1.
        /// </summary>
        public int GetFlags()
        {
            if (this.m_graph == null)
            {
                return this.m_flags;
            }
            if ((this.m_graph.GetFlags() & 2) == 0)
            {
                return (this.m_flags & -3);
            }
            return (this.m_flags | 2);
        }

        /// <summary>
        /// Loads and shows the graph only when a track and a control are set and one of the two
        /// forms checked here is visible. The slider also needs UI mode 2 or higher and a mixer
        /// handler.
        /// </summary>
        public void Show()
        {
            if (((this.m_iTrackSave > 0) && (this.m_iParam != -1)) && (PageMgr.IsFormVisible(0x12) || PageMgr.IsFormVisible(0x13)))
            {
                this.CopyDataFromTrack();
                this.m_pformAutom.GetPict(this.m_iViewAutom).Visible = true;
                if ((AutomationUtil.ModeUI() >= 2) && (AddinMgr.g_handlerPmix != null))
                {
                    this.m_pformAutom.GetSlider(this.m_iViewAutom).Visible = true;
                }
                PageMgr.InvalidateWinIfVisible(0x13);
            }
            return;
        }

        public int XofTime(int timeCur)
        {
            return this.m_pformAutom.XofTime(timeCur, this.m_timebase);
        }

        public int TimeOfX(int x)
        {
            return this.m_pformAutom.TimeOfX(x, this.m_timebase);
        }

        /// <summary>
        /// Skips all drawing when the paint region does not cover this lane's frame.
        /// </summary>
        public void Draw1(PaintEventArgs epaint)
        {
            if (PageMgr.DoesPaintUpdateInclude(epaint, this.m_rcFrame))
            {
                this.Draw2(epaint.Graphics);
            }
            return;
        }

        /// <summary>
        /// Paints the lane's non-graph parts: the top divider, the label area left of the graph,
        /// the tool buttons and the bottom divider.
        /// </summary>
        public void Draw2(Graphics canvas)
        {
            RectangleF frame;
            RectangleF bounds;
            frame = this.m_rcFrame;
            bounds = canvas.VisibleClipBounds;
            if (bounds.IntersectsWith(frame) && (g.State() <= g.GSTATE_Running))
            {
                canvas.DrawLine(Pens.White, this.m_rcFrame.Left, this.m_rcFrame.Top, this.m_rcFrame.Right, this.m_rcFrame.Top);
                // Right margin for right-aligned text. It defaults to the first control button's
                // right edge, and becomes just left of the graph when the slider sits lower than
                // the control box.
                int right = this.m_pformAutom.GetCtrlBtn(0).Right;
                if (((AutomationUtil.ModeUI() >= 2) && (AddinMgr.g_handlerPmix != null)) && (this.m_pformAutom.GetSlider(this.m_iViewAutom).Top > (this.m_rcFrame.Top + this.m_topCtrlBox)))
                {
                    right = this.m_leftGraph - 3;
                }
                // Clears the label area before new text is drawn over it.
                canvas.FillRectangle(Autom.BrushBackColor, this.m_rcFrame.Left, this.m_rcFrame.Top + 1, (this.m_leftGraph - 2), this.m_topCtrlBox - 2);
                int y = 7;
                if (this.m_fMixerAutomation)
                {
                    // Mixer lanes read "Not Assigned" when the track is below the g_fHideTrack1
                    // threshold or no control is selected.
                    if ((this.m_iTrackSave < SeqMgr.g_fHideTrack1) || (this.m_iParam == -1))
                    {
                        TextAt(canvas, 6, 7, "Not", false);
                        TextAt(canvas, 6, 0x12, "Assigned", false);
                    }
                    else
                    {
                        // With the bit 1 layout, and for anything other than tempo, the first line
                        // shows the track name, or "Master Mix" for a track at or below
                        // g_fHideTrack1. The control name then moves down to y 18.
                        if (((this.m_flags & 1) != 0) && (this.m_iParam != -2))
                        {
                            string str;
                            if (this.m_iTrackSave <= SeqMgr.g_fHideTrack1)
                            {
                                str = "Master Mix";
                            }
                            else
                            {
                                str = TrkUtil.TrackName(this.m_iTrackSave);
                            }
                            TextAt(canvas, 6, 7, str, false);
                            y = 0x12;
                        }
                        string strCtrl = this.m_nameCtrl;
                        if (strCtrl == "ChannelVolume")
                        {
                            strCtrl = "Volume";
                        }
                        strCtrl = UiText.RightAlign(strCtrl, this.m_pformAutom, right - 6);
                        TextAt(canvas, 6, y, strCtrl, false);
                    }
                }
                int iParam = this.m_iParam;
                // Tools and the divider are drawn for parameters up to 127 except -1, so negative
                // selections such as -2 and -3 get them too.
                if ((iParam <= 0x7f) && (iParam != -1))
                {
                    this.ToolDraw(0, canvas);
                    this.ToolDraw(1, canvas);
                    this.ToolDraw(2, canvas);
                    this.m_pformAutom.GetCtrlBtn(this.m_iViewAutom).Visible = true;
                    canvas.DrawLine(Pens.DarkGray, this.m_rcFrame.Left, this.m_rcFrame.Bottom - 1, this.m_rcFrame.Right, this.m_rcFrame.Bottom - 1);
                }
            }
            return;
        }

        /// <summary>
        /// Returns 0 when the point lies in the frame, right and bottom edges included, and -1
        /// otherwise. For a frame at (10,20) that is 100 by 50, the point (110,70) hits, and (9,30)
        /// misses because x minus 10 is negative.
        /// </summary>
        public int HitTest(int x, int y)
        {
            if (((x <= this.m_rcFrame.Right) && (y <= this.m_rcFrame.Bottom)) && (((x = x - this.m_rcFrame.Left) >= 0) && ((y = y - this.m_rcFrame.Top) >= 0)))
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Shows the min/max range boxes for non-on/off controls that are not effect parameters,
        /// when the control box is wider than 28 pixels. The main enable also needs a width over 94
        /// and mixer automation. In every other case the controls are hidden by passing lane -1.
        /// </summary>
        public void ShowRangeCtrls(bool fMouseIsInsidePict)
        {
            int rightCtrlBox;
            bool ctrlRangesEnableMain;
            if ((this.m_maxDataAbsolute != 1) && (this.m_iParam != -1))
            {
                rightCtrlBox = this.m_rightCtrlBox;
                if ((rightCtrlBox > 0x1c) && (this.m_iEffp == -1))
                {
                    ctrlRangesEnableMain = (rightCtrlBox > 0x5e) && this.m_fMixerAutomation;
                    if (this.m_pformAutom.SetRangeCtrls(this.m_iViewAutom, this.m_rcFrame.Left + 3, this.m_rcFrame.Top + 0x40, ctrlRangesEnableMain, fMouseIsInsidePict))
                    {
                        // The boxes are filled with the current range only when the form reports
                        // that it placed them.
                        this.m_pformAutom.RangeMinText.Text = Convert.ToString(this.m_minDataCur);
                        this.m_pformAutom.RangeMaxText.Text = Convert.ToString(this.m_maxDataCur);
                    }
                    return;
                }
            }
            this.m_pformAutom.SetRangeCtrls(-1, 0, 0, false, false);
        }

        /// <summary>
        /// Converts a y position in the graph into a data value and shows it in the readout.
        /// </summary>
        public void ShowValueY(int y)
        {
            if (this.m_graph != null)
            {
                this.ShowValue(this.m_graph.GetDisplayValue(y));
            }
            return;
        }

        /// <summary>
        /// Draws the value readout beside the tools, at positions that differ between mixer and
        /// normal lanes. The value -1000000 instead clears the readout, hides the range boxes and
        /// redraws tool 2.
        /// </summary>
        public void ShowValue(int lVal)
        {
            if ((this.m_iParam <= 0x7f) && (this.m_graph != null))
            {
                int left;
                int iProper;
                string str;
                int num;
                int top;
                Graphics graphics = this.m_pformAutom.CreateGraphics();
                if (this.m_fMixerAutomation)
                {
                    left = (this.m_leftCtrlBox + this.m_rcFrame.Left) + 0x38;
                    iProper = left + 0x1a;
                    num = this.m_topDrawTools;
                    top = 15;
                }
                else
                {
                    left = 3;
                    iProper = 0x1b;
                    num = this.m_topDrawTools + 0x13;
                    top = 13;
                }
                if (lVal != -1000000)
                {
                    this.ShowRangeCtrls(true);
                    int iEff = this.m_iEffp;
                    if (iEff != -1)
                    {
                        // Effect parameters are shown in user units. On/off controls show "on "
                        // for 1 and "off" for anything else; other values are shown as they are.
                        str = Convert.ToString(CtrlUtl.ConvertEffParmFromFileToUserUnits(iEff, this.m_iParam, lVal));
                    }
                    else if (this.m_maxDataAbsolute == 1)
                    {
                        str = (lVal != 1) ? "off" : "on ";
                    }
                    else
                    {
                        str = Convert.ToString(lVal);
                    }
                    UiDraw.RectFill3D(graphics, left, this.m_rcFrame.Top + num, iProper, this.m_rcFrame.Top + top + num);
                    // Cut to four characters and padded with spaces, so 1234567 is shown as "1234
                    // ".
                    str = StrUtl.Left(str, 4) + "   ";
                    this.TextAt(graphics, left + 1, num + 1, str, true);
                }
                else
                {
                    this.ShowRangeCtrls(false);
                    graphics.FillRectangle(Autom.BrushBackColor, left, this.m_rcFrame.Top + num, ((iProper - left) + 2), (top + 2));
                    this.ToolDraw(2, graphics);
                }
                // The Graphics object from CreateGraphics is disposed through PageMgr on both
                // paths.
                PageMgr.Dispose(graphics);
            }
            return;
        }

        /// <summary>
        /// Handles a slider move: it shows the value and, in automation mode 2 or higher, writes it
        /// through the registered handler. Touch mode stays on during the write so song-position
        /// tracking does not move the slider meanwhile, and the earlier touch state is restored
        /// afterwards.
        /// </summary>
        public void SliderScroll(bool fDonePlaying)
        {
            int num;
            int wty;
            asUiCtrls.Slider vbar;
            bool fTouchModeOn;
            if (!this.m_fIgnoreEvents)
            {
                Autom autom = this.m_pformAutom;
                if (autom != null)
                {
                    vbar = autom.GetSlider(this.m_iViewAutom);
                    if (vbar != null)
                    {
                        fTouchModeOn = this.m_fTouchModeOn;
                        this.m_fTouchModeOn = true;
                        num = vbar.Value;
                        this.ShowValue(num);
                        if (AutomationUtil.Mode() >= 2)
                        {
                            if (this.m_iEffp != -1)
                            {
                                // Effect values are converted from slider units before writing,
                                // the reverse of the read path in
                                // UpdateSlidersBasedOnSongPosition.
                                num = DXUtil.VstParamValI1toI2(num);
                            }
                            wty = 1;
                            if (fDonePlaying)
                            {
                                wty = 3;
                            }
                            AutomationUtil.AutoWrite(this.m_irgHandler, num, wty);
                        }
                        this.m_fTouchModeOn = fTouchModeOn;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Ends touch mode by sending the -1000000 no-value to the handler, with write type 3 after
        /// playback and type 1 otherwise.
        /// </summary>
        public void TouchOff(bool fDonePlaying)
        {
            this.m_fTouchModeOn = false;
            int num = 1;
            if (fDonePlaying)
            {
                num = 3;
            }
            AutomationUtil.AutoWrite(this.m_irgHandler, -1000000, num);
            return;
        }

        /// <summary>
        /// Applies the range typed into the min and max boxes. It cuts each text at its first
        /// carriage return, so "50\r\n" becomes "50", and keeps both bounds within the absolute
        /// range. If min is not below max, min is capped at the absolute maximum minus 1 and max
        /// becomes min plus 1: with bounds 0 to 127, min 127 and max 100 give 126 and 127.
        /// </summary>
        public void RangeChange(TextBox txtMin, TextBox txtMax)
        {
            string strMax;
            int newMax;
            int max;
            string str;
            string strReg;
            int minLimit;
            int min;
            strReg = null;
            str = txtMin.Text;
            strMax = txtMax.Text;
            int index = str.IndexOf("\r");
            if (index >= 0)
            {
                str = StrUtl.Left(str, index);
                txtMin.Text = str;
            }
            int indexMax = strMax.IndexOf("\r");
            if (indexMax >= 0)
            {
                strMax = StrUtl.Left(strMax, indexMax);
                txtMax.Text = strMax;
            }
            min = (int) UiPrompt.ValidNumber(str, this.m_minDataAbsolute, this.m_maxDataAbsolute);
            if (min < this.m_minDataAbsolute)
            {
                txtMin.Text = Convert.ToString(this.m_minDataAbsolute);
                min = this.m_minDataAbsolute;
            }
            newMax = (int) UiPrompt.ValidNumber(strMax, this.m_minDataAbsolute, this.m_maxDataAbsolute);
            // A maximum below the absolute minimum is reset to the absolute maximum, not to the
            // minimum.
            if (newMax < this.m_minDataAbsolute)
            {
                txtMax.Text = Convert.ToString(this.m_maxDataAbsolute);
                newMax = this.m_maxDataAbsolute;
            }
            if (min >= newMax)
            {
                minLimit = this.m_maxDataAbsolute - 1;
                if (min >= minLimit)
                {
                    min = minLimit;
                }
                newMax = min + 1;
                txtMin.Text = Convert.ToString(min);
                txtMax.Text = Convert.ToString(newMax);
            }
            if ((min != this.m_minDataCur) || (newMax != this.m_maxDataCur))
            {
                // Pending graph edits are written to the track before SetGraphScale calls
                // graph.Init with the new range, then the display is reloaded by Show.
                this.CopyDataToTrack();
                this.SetGraphScale(this.m_leftGraph, this.m_rightGraph, min, newMax, false);
                min = this.m_minDataCur;
                // Only bounds that differ from the absolute ones are stored. A default minimum
                // passes null and a default maximum passes an empty string to keys such as
                // "Ctrl12Min".
                if (min != this.m_minDataAbsolute)
                {
                    strReg = Convert.ToString(min);
                }
                RegUtilAs.SetRegSetting(((SZ_Ctrl + Convert.ToString(this.m_iParam + 5).Trim()) + "Min"), strReg);
                strReg = "";
                max = this.m_maxDataCur;
                if (max != this.m_maxDataAbsolute)
                {
                    strReg = Convert.ToString(max);
                }
                RegUtilAs.SetRegSetting(((SZ_Ctrl + Convert.ToString(this.m_iParam + 5).Trim()) + "Max"), strReg);
                this.Show();
            }
            return;
        }

        /// <summary>
        /// Repaints the graph into the picture box's image through PaintGraph, then invalidates the
        /// box; nothing happens when the box has no image.
        /// </summary>
        public void InvalidateGraph()
        {
            PictureBox pb;
            Graphics graphics;
            pb = this.m_pformAutom.GetPict(this.m_iViewAutom);
            if (pb.Image != null)
            {
                graphics = Graphics.FromImage(pb.Image);
                this.PaintGraph(graphics);
                pb.Invalidate();
            }
            return;
        }

        /// <summary>
        /// Fills the graph with the track's values over the time span of pixel columns 0 to
        /// m_cData-1. It needs a track, a control, a valid channel and a non-zero width, and it
        /// skips loading when the last column maps to time 0.
        /// </summary>
        public void CopyDataFromTrack()
        {
            int[] dataArray;
            int sample;
            int sampleLast;
            int i;
            int iParam;
            AsNative.ITrack track;
            dataArray = null;
            Profile.FuncEnter(0x4d, this.m_iViewAutom);
            if (((this.m_iTrackSave >= 1) && (this.m_iParam != -1)) && ((this.m_iChan != -2) && (this.m_cData != 0)))
            {
                sample = this.m_pformAutom.TimeOfX(0, this.m_timebase);
                sampleLast = this.m_pformAutom.TimeOfX(this.m_cData - 1, this.m_timebase);
                if (sampleLast != 0)
                {
                    dataArray = new int[this.m_cData];
                    iParam = this.m_iParam;
                    // Parameters of 128 and above load no data, but the graph is still repainted
                    // and the version is still recorded.
                    if (iParam < 0x80)
                    {
                        // MIDI path: any non-kind-2 track, except track 1 with an effect selected,
                        // which takes the mixer path instead.
                        if ((this.m_trkkind != 2) && ((this.m_iTrackSave != 1) || (this.m_iEffp == -1)))
                        {
                            track = this.m_trk;
                            if (track != null)
                            {
                                CtrlUtl.CopyMidiCtrlDataFromTrack(track, this.m_iEffp, iParam, sample, sampleLast, this.m_minDataAbsolute, this.m_maxDataAbsolute, dataArray, this);
                            }
                        }
                        else if (AddinMgr.g_handlerPmix != null)
                        {
                            // Mixer path: stored data is read when it exists; otherwise every
                            // column gets the parameter's default value.
                            if (AddinMgr.g_handlerPmix.DoesWfxDataExist(this.m_iTrackSave, this.m_iEffp, this.m_iParam))
                            {
                                AddinMgr.g_handlerPmix.ReadLinearWfxData(this.m_iTrackSave, this.m_iEffp, this.m_iParam, sample, sampleLast, this.m_cData, ref dataArray);
                            }
                            else
                            {
                                int iDefault = AutomationUtil.GetDefaultWfxValue(this.m_iTrackSave, this.m_iEffp, this.m_iParam);
                                for (i = 0; i < this.m_cData; i += 1)
                                {
                                    dataArray[i] = iDefault;
                                }
                            }
                            // Unless registry bit 53 is set, kind 2 volume (0) and balance (1)
                            // values are converted with VolUserOfVol127; CopyDataToTrack applies
                            // Vol127OfVolUser on the way back.
                            if (!RegUtilAs.TestRegBit(53) && (this.m_trkkind == 2) && (this.m_iEffp == -1))
                            {
                                iParam = this.m_iParam;
                                if ((iParam == 0) || (iParam == 1))
                                {
                                    for (i = 0; i < this.m_cData; i += 1)
                                    {
                                        dataArray[i] = PageMgr.VolUserOfVol127(dataArray[i]);
                                    }
                                }
                            }
                        }
                        this.m_graph.SetDataArray(dataArray, 0, this.m_cData - 1);
                    }
                    this.InvalidateGraph();
                    track = this.m_trk;
                    if (track != null)
                    {
                        // Recording the version lets SetGraphScale detect later edits made outside
                        // this lane.
                        this.m_verTrack = track.Version;
                    }
                    this.m_fTrackIsUpToDate = true;
                }
            }
            Profile.FuncExit(0x4d);
            return;
        }

        /// <summary>
        /// Writes the graph's values back over the visible time span, but only when edits are
        /// pending and the channel is valid. The lane counts as up to date afterwards, even for
        /// parameters of 128 and above, which write nothing.
        /// </summary>
        public void CopyDataToTrack()
        {
            int[] dataArray;
            int sample;
            int sampleLast;
            AsNative.ITrack track;
            int i;
            int iParam;
            Profile.FuncEnter(0x4e, this.m_iViewAutom);
            if ((this.m_iChan != -2) && !this.m_fTrackIsUpToDate)
            {
                if (this.m_iParam < 0x80)
                {
                    sample = this.m_pformAutom.TimeOfX(0, this.m_timebase);
                    sampleLast = this.m_pformAutom.TimeOfX(this.m_cData - 1, this.m_timebase);
                    dataArray = new int[this.m_cData];
                    this.m_graph.GetDataArray(dataArray, 0, this.m_cData - 1);
                    if ((this.m_trkkind != 2) && ((this.m_iTrackSave != 1) || (this.m_iEffp == -1)))
                    {
                        // Order matters: the undo snapshot is taken before the erase so it holds
                        // the old data, and the erase clears old events in the span before the new
                        // values are written.
                        this.MyCaptureUndo();
                        this.EraseTrackMidiCtrlData();
                        track = this.m_trk;
                        if (this.m_fWriteToAllTracksChecked)
                        {
                            CtrlUtl.CopyMidiCtrlDataToAllTracks(this.m_iParam, sample, sampleLast, this.m_minDataAbsolute, this.m_maxDataAbsolute, dataArray, this);
                        }
                        else if (track != null)
                        {
                            CtrlUtl.CopyMidiCtrlDataToTrack(track, this.m_iEffp, this.m_iParam, this.m_iChan, sample, sampleLast, this.m_minDataAbsolute, this.m_maxDataAbsolute, dataArray, this);
                            LoopMgr.InvalidateTrack(this.m_iTrackSave, false);
                        }
                        TrkStaff.InvalidateIfVisible();
                    }
                    else
                    {
                        if (AddinMgr.g_handlerPmix != null)
                        {
                            // Volume and balance go back through Vol127OfVolUser, the reverse of
                            // the conversion in CopyDataFromTrack.
                            if (!RegUtilAs.TestRegBit(53) && (this.m_trkkind == 2) && (this.m_iEffp == -1))
                            {
                                iParam = this.m_iParam;
                                if ((iParam == 0) || (iParam == 1))
                                {
                                    for (i = 0; i < this.m_cData; i += 1)
                                    {
                                        dataArray[i] = PageMgr.Vol127OfVolUser(dataArray[i]);
                                    }
                                }
                            }
                            AddinMgr.g_handlerPmix.WriteLinearWfxData(this.m_iTrackSave, this.m_iEffp, this.m_iParam, sample, sampleLast, this.m_cData, dataArray);
                            if (this.m_iEffp == -1)
                            {
                                // After writing non-effect mixer data, the track volume is set to
                                // 64.
                                TrkUtil.SetTrackVol(this.m_iTrackSave, 0x40);
                            }
                        }
                        // The sequence is marked modified on the mixer path whether or not a mixer
                        // handler exists.
                        SeqMgr.SetSeqModified();
                    }
                }
                this.m_fTrackIsUpToDate = true;
            }
            Profile.FuncExit(0x4e);
            return;
        }

        /// <summary>
        /// Marks the graph as holding edits, so the next CopyDataToTrack writes them to the track.
        /// </summary>
        private void InvalidateTrackAndWfxData()
        {
            this.m_fTrackIsUpToDate = false;
            return;
        }

        /// <summary>
        /// Draws one 17-pixel tool button; tool 2 with frame left 0 and control-box offset 1 starts
        /// at 2*17+0+1+3 = 38. It creates and later disposes its own Graphics when it gets none.
        /// With no control selected it only blanks an 18 by 18 square.
        /// </summary>
        private void ToolDraw(int iTool, Graphics canvas)
        {
            int top;
            int left;
            byte background;
            bool fSetToWriteToAllTracks;
            GraphCtrl graph;
            bool fGraphCanvasLocal;
            fGraphCanvasLocal = canvas == null;
            if (fGraphCanvasLocal)
            {
                canvas = this.m_pformAutom.CreateGraphics();
            }
            left = (iTool * 0x11) + (this.m_rcFrame.Left + this.m_leftCtrlBox) + 3;
            top = this.m_rcFrame.Top + this.m_topDrawTools;
            if (this.m_iParam == -1)
            {
                canvas.FillRectangle(Autom.BrushButtonFace, left, top, 0x11 + 1, 0x11 + 1);
            }
            else
            {
                fSetToWriteToAllTracks = false;
                graph = this.m_graph;
                if ((graph != null) && ((graph.GetFlags() & 2) != 0))
                {
                    fSetToWriteToAllTracks = true;
                }
                // Tool 2 always gets state 1. Tools 0 and 1 get opposite states depending on the
                // graph's bit 2, so exactly one of them differs from the other.
                if (iTool == 2)
                {
                    background = 1;
                }
                else if (iTool == 0)
                {
                    background = fSetToWriteToAllTracks ? (byte) 1 : (byte) 0;
                }
                else
                {
                    background = fSetToWriteToAllTracks ? (byte) 0 : (byte) 1;
                }
                UiDraw.RectFrame3D(canvas, left, top, left + 0x11, top + 0x11, (background != 0), 1, Pens.White, Pens.DarkGray);
                // Each tool's image index is the tool number plus 8.
                ImgUtil.ImageDraw(canvas, iTool + 8, left + 4, top + 1, 1f);
            }
            if (fGraphCanvasLocal)
            {
                PageMgr.Dispose(canvas);
            }
            return;
        }

        /// <summary>
        /// Switches the lane to a new effect, parameter and automation mode. It registers the
        /// handler, flushes edits for the old control, stores the new selection, sets its name,
        /// value range and timebase, and then rescales the graph. An unchanged selection only hides
        /// the controls when the parameter is -1.
        /// </summary>
        private bool SetSoundCtrl(int iEffp, int iParam, int iMidiAutomation, bool fAllTracks)
        {
            int ctrlDefault;
            bool flag;
            flag = true;
            Profile.FuncEnter(0x4b, this.m_iViewAutom, iParam);
            if ((iEffp == this.m_iEffp) && (iParam == this.m_iParam) && (iMidiAutomation == this.m_iMidiAutomation) && (fAllTracks == this.m_fWriteToAllTracksChecked))
            {
                if (iParam == -1)
                {
                    this.m_pformAutom.GetPict(this.m_iViewAutom).Visible = false;
                    this.m_pformAutom.GetSlider(this.m_iViewAutom).Visible = false;
                }
            }
            else if (((this.m_iTrackOrLoop < -1) && (iEffp == -1)) && (iParam == -2))
            {
                ErrMgr.MsgWarning0("Tempo can only be edited from within a track, not a loop");
                flag = false;
                Profile.FuncExit(0x4b);
                return flag;
            }
            else
            {
                if ((iEffp != -1) || (iParam != -1))
                {
                    this.m_irgHandler = (short) AutomationUtil.RegisterHandler(this, this.m_iTrackOrLoop, iEffp, iParam, iMidiAutomation);
                }
                else
                {
                    AutomationUtil.UnRegisterHandler(this);
                    this.m_irgHandler = -1;
                }
                this.m_pformAutom.SetRangeCtrls(-1, 0, 0, false, false);
                // Edits still belong to the old control, so they are flushed before m_iParam
                // changes; the flush is skipped when no scale exists yet.
                if ((this.m_iParam != -1) && (this.m_rightGraph >= 0))
                {
                    this.CopyDataToTrack();
                }
                this.m_pformAutom.NotifyCtrlChange(this.m_iViewAutom, this.m_iTrackSave, iEffp, iParam);
                this.m_iEffp = iEffp;
                this.m_iParam = iParam;
                this.m_iMidiAutomation = (short) iMidiAutomation;
                this.m_fWriteToAllTracksChecked = fAllTracks;
                if (iParam == -1)
                {
                    this.m_nameCtrl = "None";
                    this.m_pformAutom.GetPict(this.m_iViewAutom).Visible = false;
                    this.m_pformAutom.GetSlider(this.m_iViewAutom).Visible = false;
                }
                else
                {
                    // Default range is 0 to 127; effect parameters then widen it to -16383 to
                    // 16383, and MIDI controllers take their standard bounds.
                    this.m_minDataAbsolute = 0;
                    this.m_minDataCur = 0;
                    this.m_maxDataAbsolute = 0x7f;
                    this.m_maxDataCur = 0x7f;
                    if ((iEffp != -1) && (iEffp != -2))
                    {
                        if ((this.m_trkkind != 2) && (this.m_iTrackSave != 1))
                        {
                            this.m_timebase = 0;
                        }
                        else
                        {
                            this.m_timebase = 1;
                        }
                        this.m_minDataAbsolute = -0x3fff;
                        this.m_minDataCur = -0x3fff;
                        this.m_maxDataAbsolute = 0x3fff;
                        this.m_maxDataCur = 0x3fff;
                        this.m_nameCtrl = DXUtil.NameOfEffect(this.m_iEffp, this.m_iParam, g.Tracks[this.m_iTrackSave], 1);
                    }
                    else if (this.m_trkkind != 2)
                    {
                        this.m_timebase = 0;
                        ctrlDefault = 0;
                        CtrlUtl.StdMidiControllerMinMaxDefault(iParam, ref this.m_minDataAbsolute, ref this.m_maxDataAbsolute, ref ctrlDefault);
                        // Parameter -3 is given a fixed range of -100 to 100 instead of its
                        // standard bounds.
                        if (this.m_iParam == -3)
                        {
                            this.m_minDataAbsolute = -100;
                            this.m_maxDataAbsolute = 100;
                        }
                        // The current display range comes from the registry, and defaults to the
                        // absolute bounds when no value is stored.
                        this.m_minDataCur = RegUtilAs.GetRegSettingLong(this.StrRegCtrlPrefix() + "Min", this.m_minDataAbsolute);
                        this.m_maxDataCur = RegUtilAs.GetRegSettingLong(this.StrRegCtrlPrefix() + "Max", this.m_maxDataAbsolute);
                        int iHandler = TrkUtil.TrackSynth(this.m_iTrackSave);
                        // A track with no synth of its own uses synth 0 for controller names, as
                        // long as any synth exists.
                        if ((iHandler == -1) && (SynthMgr.SynthCount() > 0))
                        {
                            iHandler = 0;
                        }
                        this.m_nameCtrl = CtrlUtl.SynthControllerName(iHandler, this.m_iParam);
                    }
                    else
                    {
                        this.m_timebase = 1;
                        // On kind 2 tracks, volume and balance both get their maximum from
                        // VolUserOfVol127(127); other parameters keep 0 to 127.
                        if (iParam == 0)
                        {
                            this.m_nameCtrl = TrkUtil.SZ_Volume;
                            int maxVol = PageMgr.VolUserOfVol127(0x7f);
                            this.m_maxDataAbsolute = maxVol;
                            this.m_maxDataCur = maxVol;
                        }
                        if (this.m_iParam == 1)
                        {
                            this.m_nameCtrl = "L/R Balance";
                            int maxPan = PageMgr.VolUserOfVol127(0x7f);
                            this.m_maxDataAbsolute = maxPan;
                            this.m_maxDataCur = maxPan;
                        }
                    }
                    // Setting m_rightGraph to 0 makes SetGraphScale see a changed edge and
                    // reinitialise the graph with the new range. This happens only when a positive
                    // right edge already exists.
                    int iRight = this.m_rightGraph;
                    if (iRight > 0)
                    {
                        this.m_rightGraph = 0;
                        this.SetGraphScale(this.m_leftGraph, iRight, this.m_minDataCur, this.m_maxDataCur, true);
                    }
                }
            }
            this.SetCtrlBtnExtent();
            this.ShowRangeCtrls(false);
            Profile.FuncExit(0x4b);
            return flag;
        }

        /// <summary>
        /// Removes the controller data in the visible time span, from one track or from all tracks.
        /// It marks the lane up to date, and CopyDataToTrack then writes the new values.
        /// </summary>
        private void EraseTrackMidiCtrlData()
        {
            AsNative.ITrack track;
            Profile.FuncEnter(0x4f, this.m_iViewAutom);
            track = this.m_trk;
            if (this.m_fWriteToAllTracksChecked)
            {
                CtrlUtl.EraseAllTracksCtrlData(this.m_iParam, this.m_pformAutom.TimeOfX(0, this.m_timebase), this.m_pformAutom.TimeOfX(this.m_cData - 1, this.m_timebase));
            }
            else if (track != null)
            {
                CtrlUtl.EraseTrackCtrlData1(track, this.m_iEffp, this.m_iParam, this.m_pformAutom.TimeOfX(0, this.m_timebase), this.m_pformAutom.TimeOfX(this.m_cData - 1, this.m_timebase));
            }
            TrkStaff.InvalidateIfVisible();
            this.m_fTrackIsUpToDate = true;
            Profile.FuncExit(0x4f);
            return;
        }

        /// <summary>
        /// Draws text at a position relative to the lane's frame, in the form's font or its
        /// small-text font.
        /// </summary>
        private void TextAt(Graphics canvas, int x, int y, string v, bool fSmallText)
        {
            Point pt;
            PointF fpt;
            pt = new Point(this.m_rcFrame.Left + x, this.m_rcFrame.Top + y);
            fpt = pt;
            if (fSmallText)
            {
                canvas.DrawString(v, this.m_pformAutom.FontSmallText(), Autom.BrushForeColor, fpt);
            }
            else
            {
                canvas.DrawString(v, this.m_pformAutom.Font, Autom.BrushForeColor, fpt);
            }
            return;
        }

        /// <summary>
        /// Kind 2 tracks take a mixer-data snapshot that is recorded only when the capture
        /// succeeds; other tracks record a whole-track undo and invalidate the track.
        /// </summary>
        private void MyCaptureUndo()
        {
            UndoWfx wfx;
            string sz;
            sz = "Draw Automation";
            if (this.m_trkkind == 2)
            {
                wfx = new UndoWfx(sz);
                if (wfx.CaptureBeforeEdit(this.m_iTrackSave, this.m_iEffp, this.m_iParam))
                {
                    Undo.UndoRecord(wfx);
                }
                this.CopyDataToTrack();
            }
            else
            {
                Undo.CaptureUndoTrack(this.m_iTrackSave, sz);
                LoopMgr.InvalidateTrack(this.m_iTrackSave, false);
            }
            return;
        }

        /// <summary>
        /// Sets the control-key prefix and the list-box and tool index constants.
        /// </summary>
        static ViewAutom()
        {
            SZ_Ctrl = "Ctrl";
            LISTBOX_NONE = 0;
            LISTBOX_TRACK = 1;
            LISTBOX_CONTROLLER = 2;
            TOOL_PENCIL = 0;
            TOOL_LINE = 1;
            TOOL_LINEHORZ = 2;
            TOOL_WRITEALLTRACKS = 3;
            return;
        }
    }
}
