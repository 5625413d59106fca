using System;

namespace AsBase
{
	// Sequencer-specific event ids (apart from those the code names by number)
	public enum TRKMETASTATE
	{
		PMSG_Lyric = 60,
		PMSG_RgbViewInfoNtvsRgb = 61,
		PMSG_RgbViewInfoNtvsStr = 62,
		PMSG_SampleRef = 63,
		PMSG_TrackEnd = 64,
		PMSG_TrackLoop = 30,		// RecPlay.RecordInstEvent writes a loop as kind 30, a riff as 32
		PMSG_TrackLoopBack = 66,
		TMSG_RiffRef = 32,
	}
}
