/*
 * Holds five public fields as a plain record, with no behavior of its own.
 */
using Microsoft.Win32;
using System.Windows.Forms;

using AsBase;


namespace astudio
{
	public class LoopInfo
	{
		public bool		fIsLoop;
		public int		iTrackSave;
		public short	iTrackLoop;
		public string	strViewInfo;
		public short	iTagPersist;
	}
}
