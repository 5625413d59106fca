/*
 * Records, as a staff is drawn, the horizontal view position of each note event and measure and
 * the tick it stands for. It then answers lookups between the two. RecordInit allocates the tables
 * and must come first. RecordXvOfTicks and RecordMeasureXvOfTicks append pairs only while both
 * ticks and x strictly increase, so every lookup can scan in order from the start. Up to 200
 * events and 15 measures are kept, and later ones are dropped. RecordRollback saves and restores
 * the event count, so a batch of recordings can be undone.
 */
namespace astudio {
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class StaffTime {
        private static int PIXELS_10;
        private static int EV_MAX;
        private static int EV_MEASURE_MAX;
        private Control m_form;
        /// <summary>
        /// Parallel arrays: entry i holds the x and the tick of the i-th recorded event. Only the
        /// first m_iEvMax entries are valid.
        /// </summary>
        private int[] m_xvOfEv;
        private int[] m_ticksOfEv;
        private int[] m_xvOfEvMeasure;
        private int[] m_ticksOfEvMeasure;
        private float m_zoomX;
        private int m_xvMax;
        private int m_iEvMax;
        /// <summary>
        /// Event count saved by RecordRollback(false) and restored by RecordRollback(true).
        /// </summary>
        private int m_iEvMaxRollback;
        private int m_iEvMeasureMax;
        /// <summary>
        /// Set by the (-1, -1) marker; it changes what XvOfTicks1 returns past the last event.
        /// </summary>
        private bool m_fReachedEndOfTrack;
        private bool m_fUpdateAutom;

        public void RecordInit(Control formOrControl, int xvMax, float zoomX, [MarshalAs(UnmanagedType.U1)] bool fUpdateAutom)
        {
            this.m_xvOfEvMeasure = new int[0x10];
            this.m_ticksOfEvMeasure = new int[0x10];
            this.m_xvOfEv = new int[0xc9];
            this.m_ticksOfEv = new int[0xc9];
            this.m_zoomX = zoomX;
            this.m_xvMax = xvMax;
            this.m_iEvMax = 0;
            this.m_iEvMeasureMax = 0;
            this.m_fReachedEndOfTrack = false;
            this.m_form = formOrControl;
            this.m_fUpdateAutom = fUpdateAutom;
        }

        /// <summary>
        /// Passing false takes the checkpoint, and passing true drops any events recorded since
        /// then.
        /// </summary>
        public void RecordRollback([MarshalAs(UnmanagedType.U1)] bool fRecord)
        {
            if (fRecord)
            {
                this.m_iEvMax = this.m_iEvMaxRollback;
            }
            else
            {
                this.m_iEvMaxRollback = this.m_iEvMax;
            }
        }

        /// <summary>
        /// Returns the tick of the first event at or right of xv. Past the last event it gives that
        /// event's tick, and an empty table gives 0. Example with x 10, 30, 50 and ticks 0, 480,
        /// 960: xv 40 gives 960.
        /// </summary>
        public int TicksOfXv(int xv)
        {
            int iEvBefore;
            int iEvMax;
            int[] xvOfEv;
            iEvBefore = 0;
            iEvMax = this.m_iEvMax;
            xvOfEv = this.m_xvOfEv;
            while (iEvBefore < iEvMax)
            {
                if ((xvOfEv[iEvBefore] >= xv))
                {
                    return this.m_ticksOfEv[iEvBefore];
                }
                iEvBefore += 1;
            }
            if ((iEvBefore > 0))
            {
                return this.m_ticksOfEv[iEvBefore - 1];
            }
            return 0;
        }

        /// <summary>
        /// Returns the tick of the last event at or left of xv, or the first event's tick if xv
        /// lies left of all of them. In the same example, xv 40 gives 480 and xv 5 gives 0.
        /// </summary>
        public int TicksOfXv1(int xv)
        {
            int iEvBefore;
            int iEvMax;
            int[] xvOfEv;
            iEvBefore = 0;
            iEvMax = this.m_iEvMax;
            xvOfEv = this.m_xvOfEv;
            while (iEvBefore < iEvMax)
            {
                if ((xvOfEv[iEvBefore] > xv))
                {
                    if ((iEvBefore > 0))
                    {
                        iEvBefore -= 1;
                    }
                    return this.m_ticksOfEv[iEvBefore];
                }
                iEvBefore += 1;
            }
            if ((iEvBefore > 0))
            {
                return this.m_ticksOfEv[iEvBefore - 1];
            }
            return 0;
        }

        /// <summary>
        /// Returns the x of the first event whose tick is at or after ticks. Past the last event it
        /// returns 10 pixels beyond that event, and an empty table gives 0. In the same example,
        /// ticks 500 gives 50 and ticks 1000 gives 60.
        /// </summary>
        public int XvOfTicks(int ticks)
        {
            int iEvBefore;
            int iEvMax;
            int[] ticksOfEv;
            iEvBefore = 0;
            iEvMax = this.m_iEvMax;
            ticksOfEv = this.m_ticksOfEv;
            while (iEvBefore < iEvMax)
            {
                if ((ticksOfEv[iEvBefore] >= ticks))
                {
                    return this.m_xvOfEv[iEvBefore];
                }
                iEvBefore += 1;
            }
            if ((iEvBefore > 0))
            {
                return (this.m_xvOfEv[iEvBefore - 1] + 10);
            }
            return 0;
        }

        /// <summary>
        /// Returns the x of the last event at or before ticks. Past the last event it gives 10
        /// pixels beyond it if the end of track was recorded. Otherwise it gives 10 pixels inside
        /// xvMax, or 0 if xvMax is 10 or less, and an empty table takes this path too.
        /// </summary>
        public int XvOfTicks1(int ticks)
        {
            int iEvBefore;
            int iEvMax;
            int xvMax;
            int[] ticksOfEv;
            iEvBefore = 0;
            iEvMax = this.m_iEvMax;
            ticksOfEv = this.m_ticksOfEv;
            while (iEvBefore < iEvMax)
            {
                if ((ticksOfEv[iEvBefore] > ticks))
                {
                    if ((iEvBefore > 0))
                    {
                        iEvBefore -= 1;
                    }
                    return this.m_xvOfEv[iEvBefore];
                }
                iEvBefore += 1;
            }
            if (((iEvBefore > 0) && this.m_fReachedEndOfTrack))
            {
                return (this.m_xvOfEv[iEvBefore - 1] + 10);
            }
            xvMax = this.m_xvMax;
            if ((xvMax > 10))
            {
                return (xvMax - 10);
            }
            return 0;
        }

        /// <summary>
        /// (-1, -1) marks the end of the track instead of adding a point. Points beyond 200, or not
        /// strictly after the last one in both tick and x, are dropped. When m_fUpdateAutom is set,
        /// the active automation also receives the tick with x scaled by the zoom.
        /// </summary>
        public void RecordXvOfTicks(int xNote, int ticksNote)
        {
            int iEvMax;
            if (((xNote == -1) && (ticksNote == -1)))
            {
                this.m_fReachedEndOfTrack = true;
            }
            else
            {
                iEvMax = this.m_iEvMax;
                if ((iEvMax < 200))
                {
                    if ((iEvMax > 0))
                    {
                        int iEvLast = iEvMax - 1;
                        if (((this.m_ticksOfEv[iEvLast] >= ticksNote) || (this.m_xvOfEv[iEvLast] >= xNote)))
                        {
                            return;
                        }
                    }
                    if ((this.m_fUpdateAutom && (Autom.Active() != null)))
                    {
                        Autom.Active().SetTimeOfX(ticksNote, ((int)((double)(this.m_zoomX * xNote))));
                    }
                    this.m_xvOfEv[this.m_iEvMax] = xNote;
                    this.m_ticksOfEv[this.m_iEvMax] = ticksNote;
                    this.m_iEvMax = this.m_iEvMax + 1;
                }
            }
        }

        /// <summary>
        /// Measures follow the same increasing-only rule, capped at 15.
        /// </summary>
        public void RecordMeasureXvOfTicks(int xMeasure, int ticks)
        {
            int iEvMeasureMax;
            iEvMeasureMax = this.m_iEvMeasureMax;
            if ((iEvMeasureMax < 15))
            {
                if ((iEvMeasureMax > 0))
                {
                    int iEvLast = iEvMeasureMax - 1;
                    if (((this.m_ticksOfEvMeasure[iEvLast] >= ticks) || (this.m_xvOfEvMeasure[iEvLast] >= xMeasure)))
                    {
                        return;
                    }
                }
                this.m_xvOfEvMeasure[iEvMeasureMax] = xMeasure;
                this.m_ticksOfEvMeasure[this.m_iEvMeasureMax] = ticks;
                this.m_iEvMeasureMax = this.m_iEvMeasureMax + 1;
            }
        }

        /// <summary>
        /// Returns the x of the first measure at or after ticks, or 0 when there is none.
        /// </summary>
        public int XvOfTicksMeasure(int ticks)
        {
            int iEvMeasureBefore;
            int iEvMeasureMax;
            int[] ticksOfEvMeasure;
            iEvMeasureBefore = 0;
            iEvMeasureMax = this.m_iEvMeasureMax;
            ticksOfEvMeasure = this.m_ticksOfEvMeasure;
            while (iEvMeasureBefore < iEvMeasureMax)
            {
                if ((ticksOfEvMeasure[iEvMeasureBefore] >= ticks))
                {
                    return this.m_xvOfEvMeasure[iEvMeasureBefore];
                }
                iEvMeasureBefore += 1;
            }
            return 0;
        }

        /// <summary>
        /// Reports the last event's tick. It returns false and leaves the ref unchanged when
        /// nothing has been recorded.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetTicksMax(ref int ticksBeyondLastNote)
        {
            int iEvMax;
            iEvMax = this.m_iEvMax;
            if ((iEvMax > 0))
            {
                ticksBeyondLastNote = this.m_ticksOfEv[iEvMax - 1];
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetXvMax(ref int xvBeyondLastNote)
        {
            int iEvMax;
            iEvMax = this.m_iEvMax;
            if ((iEvMax > 0))
            {
                xvBeyondLastNote = this.m_xvOfEv[iEvMax - 1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Steps to the next recorded tick strictly after ticksCur, or, scanning backward, to the
        /// previous one strictly before it. Returns ticksCur when no such tick exists.
        /// </summary>
        public int TicksNextPrev(int ticksCur, [MarshalAs(UnmanagedType.U1)] bool fNext)
        {
            int iEvTarget;
            int iEvTargetMax;
            int iEv;
            int[] ticksOfEv = this.m_ticksOfEv;
            if (fNext)
            {
                iEvTarget = 0;
                iEvTargetMax = this.m_iEvMax;
                while (iEvTarget < iEvTargetMax)
                {
                    if ((ticksOfEv[iEvTarget] > ticksCur))
                    {
                        return ticksOfEv[iEvTarget];
                    }
                    iEvTarget += 1;
                }
            }
            else
            {
                iEv = this.m_iEvMax;
                while (iEv > 0)
                {
                    iEv -= 1;
                    if ((ticksOfEv[iEv] < ticksCur))
                    {
                        return ticksOfEv[iEv];
                    }
                }
            }
            return ticksCur;
        }

        static StaffTime()
        {
            EV_MEASURE_MAX = 15;
            EV_MAX = 200;
            PIXELS_10 = 10;
        }
    }

}
