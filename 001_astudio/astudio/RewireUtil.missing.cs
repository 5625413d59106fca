using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class RewireUtil
	{
		// A new ReWire track (kind 3) playing the device audio channel chosen in DlgSelRewire. With no
		// ReWire mixer (none here) the user is told why and nothing is made.
		public static unsafe void CreateRewireTrack()
		{
			if (ShowMsgIfWeAreNotRewireMixer())
				return;
			int iDevBus = -1;
			if (!new DlgSelRewire().ShowDlg(STYLE_AudioChannel, &iDevBus) || iDevBus == -1)
				return;
			if (!SeqMgr.InsertTrack(3))
				return;
			SetTrackRewireDevAudioChan(g.Tracks.Count(), iDevBus);
			Core.FileTrackListChanged();
		}

		// The device audio channel a ReWire track plays, chosen in DlgSelRewire; as above without a
		// ReWire mixer.
		public static unsafe void PromptAudioChanDevBus(int iTrack)
		{
			if (ShowMsgIfWeAreNotRewireMixer())
				return;
			int iDevBus = GetTrackRewireDevAudioChan(iTrack);
			if (new DlgSelRewire().ShowDlg(STYLE_AudioChannel, &iDevBus) && iDevBus != -1)
				SetTrackRewireDevAudioChan(iTrack, iDevBus);
		}
	}
}
