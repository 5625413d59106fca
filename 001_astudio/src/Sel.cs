/*
 * Holds a time selection (a start and an end) that is set in one of three units (ticks,
 * milliseconds or samples) and can be read back in any of them. Each Set call stores the pair in
 * its own unit and resets the other two to the UNSPECIFIED sentinel, so the unit set last is the
 * source. A getter for another unit converts lazily through the SeqMgr functions in a Validate
 * method and keeps the result in the fields, so later getters and SetPos may read these cached
 * values. End values of Int32.MaxValue and -1 are carried across units unchanged rather than
 * converted.
 */
using System;

namespace astudio {
	public sealed class Sel
	{
        /// <summary>
        /// Sentinel meaning a field has not been set or computed yet; the msec fields are doubles,
        /// so they compare against it as -2.0.
        /// </summary>
        static int UNSPECIFIED = -2;

        const int kUnitsTicks =   0;
        const int kUnitsSamples = 1;
        const int kUnitsMsec =    2;

		/// <summary>
		/// Records which Set method ran last; a new Sel never assigns it, so Units() returns
		/// kUnitsTicks (0) until a Set method is called.
		/// </summary>
		int	    m_iUnits;
		int		m_ticksStart;
		int		m_ticksEnd;
        double  m_dmsecStart;
        double  m_dmsecEnd;
        int     m_sampleStart;
        int     m_sampleEnd;

        public int Units() {
			return m_iUnits;
		}

		public Sel()
		{
            m_ticksStart =  UNSPECIFIED;
            m_ticksEnd =    UNSPECIFIED;
            m_dmsecStart =  UNSPECIFIED;
            m_dmsecEnd =    UNSPECIFIED;
            m_sampleStart = UNSPECIFIED;
            m_sampleEnd =   UNSPECIFIED;
        }

        /// <summary>
        /// Clearing the other units matters because the Validate methods pick their source by which
        /// fields are not UNSPECIFIED. For example, ValidateMsec prefers samples over ticks, so
        /// stale sample values left by an earlier SetSamples would win over these ticks.
        /// </summary>
        public void SetTicks(int ticksStart, int ticksEnd)
        {
            m_dmsecStart =  UNSPECIFIED;
            m_dmsecEnd =    UNSPECIFIED;
            m_sampleStart = UNSPECIFIED;
            m_sampleEnd =   UNSPECIFIED;

            m_ticksStart =  ticksStart;
            m_ticksEnd =    ticksEnd;
            m_iUnits =      kUnitsTicks;
        }
        /// <summary>
        /// Whole milliseconds are stored in doubles here; values that ValidateMsec later caches
        /// from SeqMgr may carry a fraction.
        /// </summary>
        public void SetMsec(int msecStart, int msecEnd)
        {
            m_ticksStart =  UNSPECIFIED;
            m_ticksEnd =    UNSPECIFIED;
            m_sampleStart = UNSPECIFIED;
            m_sampleEnd =   UNSPECIFIED;

            m_dmsecStart =  msecStart;
            m_dmsecEnd =    msecEnd;
            m_iUnits =      kUnitsMsec;
        }
        public void SetSamples(int sampleStart, int sampleEnd)
        {
            m_ticksStart =  UNSPECIFIED;
            m_ticksEnd =    UNSPECIFIED;
            m_dmsecStart =  UNSPECIFIED;
            m_dmsecEnd =    UNSPECIFIED;

            m_sampleStart = sampleStart;
            m_sampleEnd =   sampleEnd;
            m_iUnits =      kUnitsSamples;
        }

        /// <summary>
        /// If ticks were never set, ValidateTicks fills both tick fields from samples or msec and
        /// caches them, so the conversion runs once after each Set call.
        /// </summary>
        public int TicksStart()
        {
            if (m_ticksStart == UNSPECIFIED)
            {
                ValidateTicks();
            }
            
            return m_ticksStart;
        }
        public int TicksEnd()
        {
            if (m_ticksEnd == UNSPECIFIED)
            {
                ValidateTicks();
            }
            
            return m_ticksEnd;
        }
        /// <summary>
        /// Returns -1 for an end of -1, Int32.MaxValue for an end-of-song selection, and otherwise
        /// end minus start; for example, SetTicks(100, 400) gives 300. The first ValidateTicks call
        /// fills start and end together, so the later UNSPECIFIED checks find both already set.
        /// </summary>
        public int TicksSelected()
        {
            if (m_ticksEnd == UNSPECIFIED)
            {
                ValidateTicks();
            }
            if (m_ticksEnd == -1)
            {
                return -1;
            }

            if (m_ticksEnd == UNSPECIFIED)
            {
                ValidateTicks();
            }
            if (m_ticksEnd == Int32.MaxValue)
            {
                return Int32.MaxValue;
            }
            if (m_ticksEnd == UNSPECIFIED)
            {
                ValidateTicks();
            }
            if (m_ticksStart == UNSPECIFIED)
            {
                ValidateTicks();
            }
            return m_ticksEnd - m_ticksStart;
        }

        /// <summary>
        /// The int cast truncates any fraction that a conversion left in the cached value.
        /// </summary>
        public int MsecStart()
        {
            if (m_dmsecStart == UNSPECIFIED)
            {
                ValidateMsec();
            }
            
            return (int)m_dmsecStart;
        }
        public int MsecEnd()
        {
            if (m_dmsecEnd == UNSPECIFIED)
            {
                ValidateMsec();
            }
            
            return (int)m_dmsecEnd;
        }
        /// <summary>
        /// Start and end are each truncated to int before subtracting, so a cached range of 1000.7
        /// to 200.2 msec gives 1000 - 200 = 800, not 800.5.
        /// </summary>
        public int MsecSelected()
        {
            if (m_dmsecEnd == UNSPECIFIED)
            {
                ValidateMsec();
            }
            if ((int)m_dmsecEnd == -1)
            {
                return -1;
            }

            if (m_dmsecEnd == UNSPECIFIED)
            {
                ValidateMsec();
            }
            if ((int)m_dmsecEnd == Int32.MaxValue)
            {
                return Int32.MaxValue;
            }
            if (m_dmsecEnd == UNSPECIFIED)
            {
                ValidateMsec();
            }
            if (m_dmsecStart == UNSPECIFIED)
            {
                ValidateMsec();
            }
            return (int)m_dmsecEnd - (int)m_dmsecStart;
        }

        public int SampleStart()
        {
            if (m_sampleStart == UNSPECIFIED)
            {
                ValidateSamples();
            }
            
            return m_sampleStart;
        }
        public int SampleEnd()
        {
            if (m_sampleEnd == UNSPECIFIED)
            {
                ValidateSamples();
            }
            
            return m_sampleEnd;
        }
        public int SamplesSelected()
        {
            if (m_sampleEnd == UNSPECIFIED)
            {
                ValidateSamples();
            }
            if (m_sampleEnd == -1)
            {
                return -1;
            }

            if (m_sampleEnd == UNSPECIFIED)
            {
                ValidateSamples();
            }
            if (m_sampleEnd == Int32.MaxValue)
            {
                return Int32.MaxValue;
            }
            if (m_sampleEnd == UNSPECIFIED)
            {
                ValidateSamples();
            }
            if (m_sampleStart == UNSPECIFIED)
            {
                ValidateSamples();
            }
            return m_sampleEnd - m_sampleStart;
        }

        /// <summary>
        /// Reads the raw fields without validating. This still works after any Set call, because
        /// the unit that was set always holds its own end value.
        /// </summary>
        public bool IsSelectionToEndOfSong()
        {
            if (    m_sampleEnd ==  Int32.MaxValue
                ||  m_dmsecEnd ==   Int32.MaxValue
                ||  m_ticksEnd ==   Int32.MaxValue )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the position to the selection start, preferring samples, then msec, then ticks. A
        /// cached conversion counts as well: after SetTicks followed by SampleStart, the sample
        /// value is used. With nothing set, this method does nothing.
        /// </summary>
        public void SetPos()
        {
            if ( m_sampleStart != UNSPECIFIED)
            {
                PosMgr.SetPosSample(m_sampleStart, false);
                return;
            }
            if ( m_dmsecStart != UNSPECIFIED)
            {
                PosMgr.SetPosMsec(m_dmsecStart, false);
                return;
            }
            if ( m_ticksStart != UNSPECIFIED)
            {
                PosMgr.SetPosTicks(m_ticksStart);
            }
        }

        /// <summary>
        /// In each unit that holds a value, swaps start and end when they are reversed; for
        /// example, SetSamples(500, 200) becomes 200 to 500. An end of -1 is left alone so the
        /// marker does not move into the start, and an Int32.MaxValue end can never be below an int
        /// start.
        /// </summary>
        public void EnsureSelEndAfterStart()
        {
            if  (   m_sampleStart != UNSPECIFIED 
                &&  m_sampleStart > m_sampleEnd
                &&  m_sampleEnd != -1 )
            {
                int temp =      m_sampleStart;
                m_sampleStart = m_sampleEnd;
                m_sampleEnd =   temp;
            }

            if  (   m_dmsecStart != UNSPECIFIED 
                &&  m_dmsecStart > m_dmsecEnd
                &&  m_dmsecEnd != -1 )
            {
                double dtemp =  m_dmsecStart;
                m_dmsecStart =  m_dmsecEnd;
                m_dmsecEnd =    dtemp;
            }

            if  (   m_ticksStart != UNSPECIFIED 
                &&  m_ticksStart > m_ticksEnd
                &&  m_ticksEnd != -1 )
            {
                int temp =      m_ticksStart;
                m_ticksStart =  m_ticksEnd;
                m_ticksEnd =    temp;
            }
        }

        #region Private Functions
        /// <summary>
        /// Resets every unit to UNSPECIFIED, the same state a new Sel starts in, but leaves
        /// m_iUnits as it was.
        /// </summary>
        void Invalidate()
        {
            m_ticksStart =      UNSPECIFIED;
            m_ticksEnd =        UNSPECIFIED;
            m_dmsecStart =      UNSPECIFIED;
            m_dmsecEnd =        UNSPECIFIED;
            m_sampleStart =     UNSPECIFIED;
            m_sampleEnd =       UNSPECIFIED;
        }

        /// <summary>
        /// Takes samples as the source first, then msec; with neither set, the result is start 0
        /// and end -1. Int32.MaxValue and -1 ends are copied as markers instead of being passed to
        /// SeqMgr, so they keep their meaning in ticks.
        /// </summary>
        void ValidateTicks()
        {
            if (m_sampleStart != UNSPECIFIED)
            {
                m_ticksStart =  SeqMgr.TicksOfSamplesMap(m_sampleStart);
                if (m_sampleEnd == Int32.MaxValue)
                {
                    m_ticksEnd =    Int32.MaxValue;
                }
                else if (m_sampleEnd == -1)
                {
                    m_ticksEnd =    -1;
                }
                else
                {
                    m_ticksEnd =    SeqMgr.TicksOfSamplesMap(m_sampleEnd);
                }
            }
            else if (m_dmsecStart != UNSPECIFIED)
            {
                m_ticksStart =  SeqMgr.TicksOfMsec(m_dmsecStart);
                if (m_dmsecEnd == Int32.MaxValue)
                {
                    m_ticksEnd =    Int32.MaxValue;
                }
                else if (m_dmsecEnd == -1)
                {
                    m_ticksEnd =    -1;
                }
                else
                {
                    m_ticksEnd =    SeqMgr.TicksOfMsec(m_dmsecEnd);
                }
            }
            else
            {
                m_ticksStart =  0;
                m_ticksEnd =    -1;
            }
        }

        /// <summary>
        /// Takes samples as the source if present, otherwise ticks. For example, after
        /// SetTicks(480, 960) the msec fields become MsecOfTicks(480) and MsecOfTicks(960).
        /// </summary>
        void ValidateMsec()
        {
            if (m_sampleStart != UNSPECIFIED)
            {
                m_dmsecStart =  SeqMgr.MsecOfSamples(m_sampleStart);
                if (m_sampleEnd == Int32.MaxValue)
                {
                    m_dmsecEnd =    Int32.MaxValue;
                }
                else if (m_sampleEnd == -1)
                {
                    m_dmsecEnd =    -1;
                }
                else
                {
                    m_dmsecEnd =    SeqMgr.MsecOfSamples(m_sampleEnd);
                }
            }
            else if (m_ticksStart != UNSPECIFIED)
            {
                m_dmsecStart =  SeqMgr.MsecOfTicks(m_ticksStart);
                if (m_ticksEnd == Int32.MaxValue)
                {
                    m_dmsecEnd =    Int32.MaxValue;
                }
                else if (m_ticksEnd == -1)
                {
                    m_dmsecEnd =    -1;
                }
                else
                {
                    m_dmsecEnd =    SeqMgr.MsecOfTicks(m_ticksEnd);
                }
            }
            else
            {
                m_dmsecStart =  0;
                m_dmsecEnd =    -1;
            }
        }

        /// <summary>
        /// Unlike the other two Validate methods, this one prefers msec over ticks as its source;
        /// with no unit set, it also falls back to 0 to -1.
        /// </summary>
        void ValidateSamples()
        {
            if (m_dmsecStart != UNSPECIFIED)
            {
                m_sampleStart = SeqMgr.SamplesOfMsec(m_dmsecStart);
                if (m_dmsecEnd == Int32.MaxValue)
                {
                    m_sampleEnd = Int32.MaxValue;
                }
                else if (m_dmsecEnd == -1)
                {
                    m_sampleEnd = -1;
                }
                else
                {
                    m_sampleEnd = SeqMgr.SamplesOfMsec(m_dmsecEnd);
                }
            }
            else if (m_ticksStart != UNSPECIFIED)
            {
                m_sampleStart = SeqMgr.SamplesOfTicksMap(m_ticksStart);
                if (m_ticksEnd == Int32.MaxValue)
                {
                    m_sampleEnd = Int32.MaxValue;
                }
                else if (m_ticksEnd == -1)
                {
                    m_sampleEnd = -1;
                }
                else
                {
                    m_sampleEnd = SeqMgr.SamplesOfTicksMap(m_ticksEnd);
                }
            }
            else
            {
                m_sampleStart = 0;
                m_sampleEnd = -1;
            }
        }
        #endregion
	}
}
