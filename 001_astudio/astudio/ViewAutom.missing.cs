using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;

namespace astudio
{
    public partial class ViewAutom
    {
        /// <summary>
        /// iEvent 0, 1 and 2 (down, move, up) come from the form in its coordinates: a press on a
        /// draw tool picks the pencil (tool 0) or the line (tool 1, graph flag 2), and tool 2 sets
        /// the control back to a constant. -1, -2 and -3 come from the graph picture: the graph is
        /// drawn with the mouse, and the stroke is written to the track when the button goes up.
        /// </summary>
        public void MouseEvent(int iEvent, MouseEventArgs e)
        {
            // Only controls up to 127 have tools and a graph that can be drawn on.
            if ((this.m_iParam == -1) || (this.m_iParam > 0x7f) || (this.m_graph == null))
            {
                return;
            }
            if (iEvent == 0)
            {
                for (int iTool = 0; iTool <= 2; iTool++)
                {
                    int left = (iTool * 0x11) + (this.m_rcFrame.Left + this.m_leftCtrlBox) + 3;
                    int top = this.m_rcFrame.Top + this.m_topDrawTools;
                    if ((e.X < left) || (e.X >= left + 0x11) || (e.Y < top) || (e.Y >= top + 0x11))
                    {
                        continue;
                    }
                    if (iTool == 2)
                    {
                        this.ResetTrackToConst();
                    }
                    else
                    {
                        int flags = this.m_graph.GetFlags() & -3;
                        if (iTool == 1)
                        {
                            flags |= 2;
                        }
                        this.m_graph.SetFlags(flags);
                        this.ToolDraw(0, null);
                        this.ToolDraw(1, null);
                    }
                    return;
                }
            }
            else if (iEvent < 0)
            {
                if (this.m_graph.Mouse(-1 - iEvent, e))
                {
                    this.InvalidateTrackAndWfxData();
                    if (iEvent == -3)
                    {
                        this.CopyDataToTrack();
                        this.InvalidateGraph();
                        AutomationUtil.UpdateSlidersBasedOnSongPosition();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the curve into the picture's image; InvalidateGraph then shows it.
        /// </summary>
        public void PaintGraph(Graphics canvas)
        {
            if (this.m_iParam != -1)
            {
                this.m_graph.Draw(canvas);
            }
        }

        /// <summary>
        /// Drops the control's automation data, so it keeps the constant value it has without any
        /// (what UndoWfx restores when no data was there before an edit); the edit can be undone.
        /// </summary>
        public void ResetTrackToConst()
        {
            if ((this.m_iTrackSave < 1) || (this.m_iParam == -1) || (this.m_iParam > 0x7f))
            {
                return;
            }
            this.MyCaptureUndo();
            if ((this.m_trkkind != 2) && ((this.m_iTrackSave != 1) || (this.m_iEffp == -1)))
            {
                if (this.m_fWriteToAllTracksChecked)
                {
                    CtrlUtl.EraseAllTracksCtrlData(this.m_iParam, 0, int.MaxValue);
                }
                else if (this.m_trk != null)
                {
                    CtrlUtl.EraseTrackCtrlData1(this.m_trk, this.m_iEffp, this.m_iParam, 0, int.MaxValue);
                    LoopMgr.InvalidateTrack(this.m_iTrackSave, false);
                }
                TrkStaff.InvalidateIfVisible();
            }
            else if (AddinMgr.g_handlerPmix != null)
            {
                AddinMgr.g_handlerPmix.SetToConstant(this.m_iTrackSave, this.m_iEffp, this.m_iParam, AutomationUtil.GetDefaultWfxValue(this.m_iTrackSave, this.m_iEffp, this.m_iParam));
            }
            SeqMgr.SetSeqModified();
            // Edits still in the graph are dropped with the data.
            this.m_fTrackIsUpToDate = true;
            this.CopyDataFromTrack();
            AutomationUtil.UpdateSlidersBasedOnSongPosition();
        }
    }
}
