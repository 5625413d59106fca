/*
 * Moves audio between .wav files and audio tracks. It creates an empty audio track, imports a file
 * into a new or existing track, exports a wave or the mix of the tracks in a chosen PCM format,
 * converts a file, and splits a stereo track into two mono ones. Sample data and file creation go
 * through Wvm, and track attributes through TrkUtil. A track is linked to its file only after the
 * file exists, by Wvm.StoreLinkToWaveCtl. Both export routes start from a default format and pass
 * it through ExportFormat, which applies the dialog's choice and the accessory gates before any
 * file is written.
 */
using System;
using System.IO;
using AsBase;
using AsNative;

namespace astudio
{
	partial class WaveConv
	{
		const int SHOWEXP_SrcFile = 2;		// DlgExportMixedAudio: show the source file frame

		// Inserts an audio track with an empty wave file; returns the track or -1.
		public static int InsertAudioTrack(int fStereo, int cBitsPerSample, ref Wave wave)
			{
			// The new track's index is not returned by the insert; it is read from the active
			// track right after it.
			if (!SeqMgr.InsertTrack(TrackKind.Audio))
				return -1;
			int iTrack = Core.TrackActive();
			wave = new Wave();
			// Creates a generated, zero-length file in the song folder, in the song's sample rate.
			// If that fails, the track just inserted is removed again, so no audio track is left
			// without a file.
			if (!Wvm.NewWaveFile(wave, new double[0], (fStereo != 0) ? 2 : 1, cBitsPerSample, Wvm.SamplesPerSec())) {
				TrkUtil.RemoveTrack(iTrack);
				return -1;
				}
			TrkUtil.SetTrackWaveChan(iTrack, fStereo);
			TrkUtil.SetTrackAudioBitsPerSample(iTrack, cBitsPerSample);
			Wvm.StoreLinkToWaveCtl(iTrack, wave);
			return iTrack;
			}


		// Copies the .wav file into a new wave file of the track, at the song's sample rate.
		// Whole file: the track gets the file; otherwise the file is inserted into the track's
		// wave at the song position.
		public static bool WaveImportNewPathToTrack(int iTrack, string fullpath, bool fWholeFile,
				bool fReportErrors, ref bool fHasChanged)
			{
			int ob = 0, cb = 0, cBits = 0, cRate = 0, cChannels = 0, iFormat = 0;
			// The header gives the file's own bit depth and channel count. Only the bit depth is
			// checked against the accessory before any samples are read.
			if (!ReadWavHeader(fullpath, ref ob, ref cb, ref cBits, ref cRate, ref cChannels, ref iFormat, true))
				return false;
			if (cBits > 16 && AddinMgr.RequiresMaudio24BitTracks())
				return false;
			// For a whole-file import the track's current wave is ignored and the file becomes a
			// new wave. Otherwise the imported samples are converted to the existing wave's
			// channels and bit depth so they can be spliced into it.
			Wave waveTrack = fWholeFile ? null : Wvm.GetWaveOfTrack(iTrack);
			if (waveTrack != null) {
				cChannels = waveTrack.Channels;
				cBits = waveTrack.BitsPerSample;
				}
			// Resamples to the song rate and converts to cChannels, giving interleaved doubles;
			// rgd.Length / cChannels is then the frame count.
			double[] rgd = Wvm.ReadSamplesAs(fullpath, cChannels, Wvm.SamplesPerSec());
			if (rgd == null)
				return false;
			Wave wave = new Wave();
			wave.Channels = (short) cChannels;
			wave.BitsPerSample = (short) cBits;
			wave.SamplesPerSecond = Wvm.SamplesPerSec();
			int cSamples = rgd.Length / cChannels;
			// Room left in the track, in frames. For example, in the free version at 44100 Hz,
			// 16-bit stereo: 60 s × 44100 × 4 bytes / 4 = 2,646,000 frames, minus the frames
			// already in waveTrack (none when waveTrack is null).
			int cSamplesMax = (int) (Wvm.CbMaxAudioTrack(wave) / Wvm.BytesPerSample(wave))
				- Wvm.CSamplesInWave(waveTrack);
			if (cSamples > cSamplesMax) {
				// The warning gets the import length and the limit in milliseconds. If the user
				// agrees, the data is cut to the frames that fit; Math.Max stops a full track from
				// giving a negative size.
				if (!WarnWavTooBig((int) (1000.0 * cSamples / Wvm.SamplesPerSec()),
						Wvm.SecsMaxAudioRecordTime(wave) * 1000, true))
					return false;
				Array.Resize(ref rgd, Math.Max(0, cSamplesMax) * cChannels);
				}
			if (waveTrack != null) {
				// The song position made relative to the track's start shift. A position before
				// the track starts gives a negative value, which is clamped to 0 so the insert
				// goes at the start.
				int iSample = PosMgr.GetPosSample() - SeqMgr.SamplesOfMsec(TrkUtil.TrackMsecShift(iTrack));
				if (!Wvm.InsertSamples(waveTrack, Math.Max(0, iSample), rgd))
					return false;
				wave = waveTrack;
				}
			else {
				// A new generated file takes the samples. The track's channel and bit attributes
				// are set from it, and whatever was loaded in the track's mixin slot is unloaded
				// so the slot reloads from the new link.
				if (!Wvm.NewWaveFile(wave, rgd, cChannels, cBits, Wvm.SamplesPerSec()))
					return false;
				TrkUtil.SetTrackWaveChan(iTrack, (cChannels == 2) ? 1 : 0);
				TrkUtil.SetTrackAudioBitsPerSample(iTrack, cBits);
				int iWave = Wvm.IWaveOfTrack(iTrack);
				if (iWave >= 0)
					Wvm.WaveUnload(Wvm.g_rgWave[iWave]);
				}
			Wvm.StoreLinkToWaveCtl(iTrack, wave);
			// Importing stereo audio switches the output to stereo; a mono import never switches
			// it back to mono.
			if (cChannels == 2)
				Wvm.SetWaveOutChannels(2);
			fHasChanged = true;
			return true;
			}


		public static void WaveImportToTrack(int iTrack, string fullpath, bool fWholeFile)
			{
			bool fHasChanged = false;
			Wave waveOld = Wvm.GetWaveOfTrack(iTrack);
			// The hourglass is set on and then off around the import, including when the import
			// fails.
			PageMgr.HourGlass(true);
			if (WaveImportNewPathToTrack(iTrack, fullpath, fWholeFile, true, ref fHasChanged)) {
				// Only a successful import marks the song modified and refreshes the track list
				// and the wave editor.
				SeqMgr.SetSeqModifiedTo(true);
				Core.FileTrackListChanged();
				TrkWave trkwave = TrkWave.Active();
				if (trkwave != null)
					trkwave.TrackListChanged();
				// The editor may show the track from before it had wave data: it loads it now.
				if (trkwave != null && (waveOld == null || waveOld == Wvm.GetWaveOfTrack(iTrack)))
					trkwave.InvalidateWaveTrack();
				}
			PageMgr.HourGlass(false);
			}


		// Decodes the chosen format, zeros taken from cChannels/cBits/cRate; keeps the
		// accessory gates for 24-bit and rates over 48 kHz.
		static bool ExportFormat(byte[] rgbWfxFormat, ref int cChannels, ref int cBits, ref int cRate)
			{
			int cChannelsFmt = 0, cBitsFmt = 0, cRateFmt = 0;
			int iFormat = DecodeWfxFormatZeroIfDefault(rgbWfxFormat, ref cChannelsFmt, ref cBitsFmt, ref cRateFmt);
			// Anything but PCM is refused with a warning before the caller's defaults are touched.
			if (iFormat != (int) WaveFormatValues.WFORMAT_TAG_PCM) {
				ErrMgr.MsgWarning0("Only uncompressed PCM .WAV files can be written.");
				return false;
				}
			// Zero fields keep the caller's values. For example, a wave of 2 channels, 16 bits and
			// 44100 Hz with a format decoding to 0, 24 and 0 gives 2 channels, 24 bits and 44100
			// Hz, which then meets the 24-bit gate.
			if (cChannelsFmt != 0) cChannels = cChannelsFmt;
			if (cBitsFmt != 0) cBits = cBitsFmt;
			if (cRateFmt != 0) cRate = cRateFmt;
			if (cBits > 16 && AddinMgr.RequiresMaudio24BitTracks())
				return false;
			if (cRate > 48000 && AddinMgr.RequiresMaudio48SampleRate())
				return false;
			return true;
			}


		public static bool ExportWaveInFormat(Wave wave, string fullpathExport, byte[] rgbWfxFormat, bool fReportErrors)
			{
			// Nothing to export: a missing wave or one with no data gives a warning only when
			// fReportErrors is set.
			if (wave == null || wave.CbData == 0) {
				if (fReportErrors)
					ErrMgr.MsgWarning(410);
				return false;
				}
			// The wave's own format is the default, so a format that decodes to zeros exports it
			// unchanged apart from the accessory gates.
			int cChannels = wave.Channels, cBits = wave.BitsPerSample, cRate = wave.SamplesPerSecond;
			if (!ExportFormat(rgbWfxFormat, ref cChannels, ref cBits, ref cRate))
				return false;
			return Wvm.ConvertWave(wave, fullpathExport, cChannels, cBits, cRate);
			}


		// Mixes the enabled audio tracks to a .wav file; more than g_cWaveMixin tracks need the accessory.
		public static bool ExportAudioMix(string fullpathExport, byte[] rgbWfxFormat, int cBitsPerSampleOut)
			{
			// More audio tracks than there are mixin slots can be mixed only with the accessory,
			// or when that check lets it go ahead.
			if (TrkUtil.TrackCount(TrackKind.Audio) > Wvm.g_cWaveMixin && AddinMgr.RequiresMaudioMixingTooManyAudioTracks())
				return false;
			int cChannels = Wvm.WaveOutChannels(), cBits = Wvm.WaveOutBitsPerSample(), cRate = Wvm.SamplesPerSec();
			// A bit depth from the dialog replaces the output depth, but the chosen format's own
			// nonzero depth still wins in ExportFormat.
			if (cBitsPerSampleOut != 0)
				cBits = cBitsPerSampleOut;
			if (!ExportFormat(rgbWfxFormat, ref cChannels, ref cBits, ref cRate))
				return false;
			return Wvm.MixAudioTracks(fullpathExport, cChannels, cBits, cRate);
			}


		// File / Convert Audio File: a source .wav and a format from the Export dialog.
		public static void MenuConvertWavFile()
			{
			// The dialog fills in the source path; the export path starts at the song folder.
			string fullpathSrc = "";
			string fullpathExport = SeqMgr.SongDir();
			byte[] rgbWfxFormat = DefaultExportWfxFormat();
			int cBitsPerSampleOut = 0;
			DlgExportMixedAudio dlg = new DlgExportMixedAudio();
			MDI.SetTopLeftWithinMDI(dlg);
			if (!dlg.ShowDlg(SHOWEXP_SrcFile | SHOWEXP.Wav | SHOWEXP.Format, ref fullpathSrc, ref fullpathExport,
					ref rgbWfxFormat, ref cBitsPerSampleOut))
				return;
			// The chosen format is saved as soon as the dialog closes with OK, so it is kept even
			// if the source file then fails to load.
			SaveDefaultExportWfxFormat(rgbWfxFormat);
			Wave wave = new Wave();
			if (!Wvm.LoadWavePath(wave, fullpathSrc)) {
				ErrMgr.MsgWarning(517);
				return;
				}
			// The depth override is applied to the loaded wave itself before export, so it becomes
			// the default that ExportFormat starts from.
			if (cBitsPerSampleOut != 0)
				wave.SetBitsPerSample((short) cBitsPerSampleOut);
			ExportWaveInFormat(wave, fullpathExport, rgbWfxFormat, true);
			}


		// Track / Convert: splits the active stereo audio track into two mono audio tracks.
		public static void MenuSplitIntoMonoTracks()
			{
			int iTrack = Core.TrackActive();
			Wave wave = (TrkUtil.TrackKind(iTrack) == TrackKind.Audio) ? Wvm.GetWaveOfTrack(iTrack) : null;
			if (wave == null) {
				ErrMgr.MsgWarning(446); // Please select an Audio track first.
				return;
				}
			if (wave.Channels != 2) {
				ErrMgr.MsgWarning0("The active audio track is already mono.");
				return;
				}
			double[] rgd = Wvm.ReadWave(wave);
			int cBits = wave.BitsPerSample;
			string szName = TrkUtil.GetTrackAttr(iTrack, TrkUtil.ATTR_TRACKNAME);
			PageMgr.HourGlass(true);
			// One pass per channel, 0 for left and 1 for right. A failed track insert or file
			// write stops the loop, and tracks already made stay.
			for (int iChannel = 0; iChannel < 2 && rgd != null; iChannel++) {
				Wave waveNew = null;
				// InsertAudioTrack makes the track with an empty generated file. That path is kept
				// so the file can be deleted once the channel data has its own file.
				int iTrackNew = InsertAudioTrack(0, cBits, ref waveNew);
				if (iTrackNew < 0)
					break;
				string szPathEmpty = waveNew.Path;
				// The empty file still exists, so the new generated name differs from it.
				// ChannelOfSamples takes every second value starting at iChannel, which yields the
				// left or right channel.
				if (!Wvm.NewWaveFile(waveNew, Wvm.ChannelOfSamples(rgd, 2, iChannel), 1, cBits, wave.SamplesPerSecond))
					break;
				PageMgr.KillIfFileExists1(szPathEmpty);
				Wvm.StoreLinkToWaveCtl(iTrackNew, waveNew);
				TrkUtil.SetTrackAttr(iTrackNew, TrkUtil.ATTR_TRACKNAME, szName + ((iChannel == 0) ? " Left" : " Right"));
				TrkUtil.SetTrackUiEnabled(iTrackNew, true);
				}
			PageMgr.HourGlass(false);
			Core.FileTrackListChanged();
			}
	}
}
