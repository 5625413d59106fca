using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class WOut
	{
		// Opens the audio output of the play-wave object (its IsOpen property); OPENWAVEOUT_NoBufs
		// goes to the engine, OPENWAVEOUT_DontReportErrors keeps a failure silent.
		public static bool Open(int flags)
		{
			m_errLastOpen = 0;
			if (m_piPlayWave == null)
				return false;
			if (m_piPlayWave.IsOpen == 0)
			{
				try
				{
					m_piPlayWave.IsOpen = 1 | (flags & OPENWAVEOUT_NoBufs);
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					m_errLastOpen = ex.ErrorCode;
				}
				if (m_errLastOpen != 0 && (flags & OPENWAVEOUT_DontReportErrors) == 0)
					ErrMgr.MsgIfHresult(m_errLastOpen);
			}
			return IsOpen();
		}
	}
}
