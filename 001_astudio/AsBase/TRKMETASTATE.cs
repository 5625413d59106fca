using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum TRKMETASTATE
	{
		PMSG_Lyric = 0,
		PMSG_RgbViewInfoNtvsRgb = 1,
		PMSG_RgbViewInfoNtvsStr = 2,
		PMSG_SampleRef = 3,
		PMSG_TrackEnd = 4,
		PMSG_TrackLoop = 5,
		PMSG_TrackLoopBack = 6,
		TMSG_RiffRef = 7,
	}
}
