/*
 * Loop tool variant that starts with rhythm mode switched on.
 */
namespace astudio
{
    public class PtoolRhythm : PtoolSeq
    {
        public PtoolRhythm()
        {
            m_fRhythm = true;
        }
    }
}
