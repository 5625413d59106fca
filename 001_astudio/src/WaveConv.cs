/*
 * Moves audio between the song and WAV files. It parses and writes PCM WAV headers, encodes and
 * decodes the byte layout of a wave format block, and exports the mixed song in one of two ways:
 * an offline mix, or recording the soundcard output into a temporary audio track while the song
 * plays. The recording route spans two calls. StartRecSoundcardMix stores the target path, the
 * format, the inserted track index and the saved mixer source state in static fields.
 * FinishRecSoundcardMix later reads those fields to export the file, remove the track and restore
 * the sources. The Is... queries expose that shared state to other code while a recording runs,
 * and the chosen export format persists as a hex string setting between runs.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32;

using AsNative;
using AsBase;

namespace astudio {
	public sealed partial class WaveConv {
	#region Globals

		/// <summary>
		/// Name of the setting that holds the last chosen export format as a hex string;
		/// SaveDefaultExportWfxFormat and MenuCreateAudioTrackFromMix write it and
		/// DefaultExportWfxFormat reads it.
		/// </summary>
		public static string SZ_ExpFmt = "ExpFmt";

		public static int DOWNLOAD_CONVERTER_No = 0;
		public static int DOWNLOAD_CONVERTER_Started = 1;
		public static int DOWNLOAD_CONVERTER_Installed = 2;

		static int AUDIO_CONVERTER_WMA = 0;


		/// <summary>
		/// True from the moment StartRecSoundcardMix sets up a recording until
		/// FinishRecSoundcardMix1 ends it; FinishRecSoundcardMix does nothing while this is false.
		/// </summary>
		static bool m_fRecSndCardMixActive = false;
		static bool m_fRecSndCardMixMidiOnly = false;
		static bool m_fExportSndCardMix = false; // Set if MenuExportMixedAudio() wants to export a file, not just produce a new Audio track
		/// <summary>
		/// Target handed to StartRecSoundcardMix; it is used only when m_fExportSndCardMix is set.
		/// </summary>
		static string m_fullpathExport = null; // .wav file name
		/// <summary>
		/// Format block the recorded track is converted to on export; stored as given, so it may be
		/// null.
		/// </summary>
		static byte[] m_rgbWfxFormat = null;
		/// <summary>
		/// Index of the track inserted to receive the recording; -1 when there is none or after
		/// FinishRecSoundcardMix1 removes it.
		/// </summary>
		static int m_iTrackRecordForExport = -1;
		/// <summary>
		/// Track that was active before the recording track was inserted; it becomes active again
		/// once the export track is removed.
		/// </summary>
		static int m_iTrackActivePrev = 0;
		/// <summary>
		/// Set just before recording starts and cleared by RecSndCardMixFailed, by a failed start,
		/// or when an error stopped recording; while it is false no file is exported.
		/// </summary>
		static bool m_fRecSndCardMixSucceeded = false;
		/// <summary>
		/// Recording-control values saved before the source is switched, paired with the second
		/// array; each holds 201 entries and m_cCtrlVals says how many are in use.
		/// </summary>
		static int[] m_rgiAudioSrcSaveState1 = null;
		static int[] m_rgiAudioSrcSaveState2 = null;
		static int m_cCtrlVals = 0;
	#endregion

		/*************************************************************************
			IMPORT/EXPORT
		*************************************************************************/

		public static bool IsRecSndCardMixActive()
			{
			return m_fRecSndCardMixActive;
			}


		public static bool IsRecSndCardMixMidiOnly()
			{
			// The MIDI-only flag counts only while a recording is active.
			return m_fRecSndCardMixActive && m_fRecSndCardMixMidiOnly;
			}


		public static bool IsExportSndCardMix()
			{
			return m_fExportSndCardMix;
			}


		public static bool IsTrackRecordExport(int iTrack)
			{
			// Lets other code tell apart the temporary track that holds a recording made for file
			// export from one that is meant to stay as an audio track.
			return m_fExportSndCardMix && iTrack == m_iTrackRecordForExport;
			}


		public static int CCtrlsSoundcardMix()
			{
			// Number of saved mixer control values; 0 when nothing was saved, as under core audio
			// playback or with a zero source index.
			return m_cCtrlVals;
			}


		public static void RecSndCardMixFailed()
			{
			// Makes FinishRecSoundcardMix1 skip the export while still removing the temporary
			// track.
			m_fRecSndCardMixSucceeded = false;
			}


		// Asks the user to select several settings using the
		// Export Mixed Audio dialog, and then starts playing and recording
		// the song.
		public static void MenuExportMixedAudio()
			{
			int iDlgResult;
			byte[] rgbWfxFormat = null;
			string fullpathExport = null;
			int cBitsPerSampleOut = 0;
			string fullpathWavSrc;
			
			PageMgr.ShowMixer();
			// For an untitled song this continues only when SongFileNeedsAName returns true, the
			// same call that guards the other commands here.
			if (SeqMgr.IsUntitledSong() && !SeqMgr.SongFileNeedsAName())
				return;
			// Once the audio track count reaches the mixin limit, the accessory check can stop the
			// export.
			if (TrkUtil.TrackCount(TrackKind.Audio) >= Wvm.g_cWaveMixin
				&& AddinMgr.RequiresAccessory(AddinFuncs.MultiAudio1, "Exporting Mixed Audio"))
				return;

			fullpathExport = SeqMgr.SongDir();
			if (!MxlineUtil.IsDisabled() &&	Profile.IsLoggingActive()) {
				LogUtil1.LogEntryCoded(99, Wvm.IsStereoMix(),
					MxlineUtil.GetNameOfMixerInputSource(),
					MxlineUtil.GetNameOfSynthInputSource());
				}
			rgbWfxFormat = null;
			fullpathWavSrc = "";
			// The dialog result picks the route. 0 mixes the audio tracks offline straight into
			// the file. A positive mixer source index records the soundcard output while the song
			// plays, and the file is written when FinishRecSoundcardMix runs.
			iDlgResult = ShowExportAudioDialog((SHOWEXP.MixSrc | SHOWEXP.Wav | SHOWEXP.Format),
				ref fullpathWavSrc, ref fullpathExport, ref rgbWfxFormat, ref cBitsPerSampleOut);
			if (iDlgResult < 0) // user canceled?
				return;
			if (iDlgResult == 0) // Just convert the audio mix
				ExportAudioMix(fullpathExport, rgbWfxFormat, cBitsPerSampleOut);
			else
				StartRecSoundcardMix(iDlgResult, false, fullpathExport, rgbWfxFormat,
					-1, cBitsPerSampleOut);
			}


		public static void MenuCreateAudioTrackFromMix(bool fIncludeMidiTracks, bool fIncludeAudioTracks)
			{
			int n;
			byte[] rgbWfxFormat = null;
			string fullpathWavSrc = null;
			string fullpathExport = null;
			int cChannels = 0, cBitsPerSample = 0, cSamplesPerSec = 0; // for mix
			bool fHasChanged = false;

			Wave wave = null;

			n = SeqMgr.SeqSummary();
			const int MixMidiOn = 1;
			const int MixInputOn = 2;
			// Despite its name, msMixTime holds the mix route: 0 for an offline mix, MixMidiOn to
			// record the mixer input, MixInputOn when only the synth input is available. It stays
			// 0 unless MIDI tracks are included and the song has audio.
			int msMixTime = 0;
			if (fIncludeMidiTracks) {
				// With only MIDI requested and no MIDI notes in the song, there is nothing to mix.
				if ((n & SSMASK.HasMidiNotes) == 0 && !fIncludeAudioTracks){
					ErrMgr.MsgWarning(447);
					return;
				}
				if ((n & SSMASK.HasAudio) != 0) {
					msMixTime = MixMidiOn;
					if (Wvm.g_PlayCore == null) {
						string szInput = MxlineUtil.GetNameOfMixerInputSource();
						// With no named mixer input it falls back to the synth input; with
						// neither, the command cannot record and stops with a warning.
						if (string.IsNullOrEmpty(szInput) || szInput == PageMgr.g_szNone) {
							msMixTime = MixInputOn;
							string szSynth = MxlineUtil.GetNameOfSynthInputSource();
							if (string.IsNullOrEmpty(szSynth) || szSynth == PageMgr.g_szNone) {
								ErrMgr.MsgWarning0(RsrcUtl.StringRsrc0(329));
								return;
								}
					   }
				   }
				}
			}
			if (SeqMgr.SongFileNeedsAName()) {
				PageMgr.ShowMixer();
				fullpathWavSrc = "";
				// Encoding with zeros fills in the device defaults, so the decode and the zero
				// checks below end with the output channels, bits and rate.
				rgbWfxFormat = EncodePcmWfxFormat(0, 0, 0);
				DecodeWfxFormatZeroIfDefault(rgbWfxFormat, ref cChannels,
					ref cBitsPerSample, ref cSamplesPerSec);
				if (cChannels == 0)
					cChannels = Wvm.WaveOutChannels();
				if (cBitsPerSample == 0)
					cBitsPerSample = Wvm.WaveOutBitsPerSample();
				if (cSamplesPerSec == 0)
					cSamplesPerSec = Wvm.SamplesPerSec();
				if (msMixTime == 0) {
					PageMgr.HourGlass(true); // Audio mix may be slow!
					string fullpathWav = Wvm.MakeWaveFullPath();
					if (ExportAudioMix(fullpathWav, rgbWfxFormat, 0)) {
						// The first argument is 1 for a stereo track and 0 for mono; cTracks is
						// the new track index, or negative on failure.
						int cTracks = InsertAudioTrack((cChannels == 2) ? 1 : 0, cBitsPerSample,
							ref wave);
						if (cTracks >= 0) {
							// The inserted track starts with a placeholder wave. Its file is
							// unloaded and deleted once the mixed file has been imported into the
							// track, and the temporary mix file is deleted after the import too.
							string szPathOld = wave.Path;
							Wvm.WaveUnload(wave);
							WaveImportNewPathToTrack(cTracks, fullpathWav, true, false, ref fHasChanged);
							PageMgr.KillIfFileExists1(fullpathWav);
							PageMgr.KillIfFileExists1(szPathOld);
							Core.FileTrackListChanged();
							TrkUtil.SetTrackUiEnabled(cTracks, true);
							}
						}
					PageMgr.HourGlass(false);
					}
				else {
					DlgExportMixedAudio dlgExportMixedAudio = new DlgExportMixedAudio();
					MDI.SetTopLeftWithinMDI(dlgExportMixedAudio);
					fullpathExport = "";
					int cBitsPerSampleOut2 = 0;
					if (dlgExportMixedAudio.ShowDlg(SHOWEXP.MixSynth, ref fullpathWavSrc, ref fullpathExport, ref rgbWfxFormat,
							ref cBitsPerSampleOut2)) {
						string s = StrUtl.HexStrOfRgb(rgbWfxFormat);
						// The chosen format becomes the default for later exports.
						RegUtilAs.SetRegSetting(SZ_ExpFmt, s);
						// An empty export path makes the recording stay as a real audio track
						// rather than a file; when audio tracks are excluded the recording is
						// MIDI-only.
						StartRecSoundcardMix(msMixTime, !fIncludeAudioTracks,
							"", rgbWfxFormat, -1, cBitsPerSampleOut2);
						}
					}
				}
			}


		public static void MenuExportActiveTrack()
			{
			// FuncEnter and FuncExit bracket the whole body, so any early return added here would
			// leave the profile entry open.
			Profile.FuncEnter(ProfFunc.MenuExportActiveTrack);
	
			int iTrack = Core.TrackActive();
			if (TrkUtil.TrackKind(iTrack) != TrackKind.Audio) {
				ErrMgr.DebugAssertFalseUlc(1135);
				}
			else {
				string fullpathExport = SeqMgr.SongDir();
				byte[] rgbWfxFormat = null;
				string szPath = "";
				int cBitsPerSampleOut = 0;
				// Any non-negative dialog result means the user accepted; the mixer source value
				// plays no part for a single track.
				if (ShowExportAudioDialog(SHOWEXP.Wav | SHOWEXP.Format | SHOWEXP.Ok,
						ref szPath, ref fullpathExport, ref rgbWfxFormat, ref cBitsPerSampleOut) >= 0)
					ExportWaveInFormat(Wvm.GetWaveOfTrack(iTrack), fullpathExport,
						rgbWfxFormat, true);
				}
			Profile.FuncExit(ProfFunc.MenuExportActiveTrack);
			}


		public static void MenuCreateAudioTrackFromImportedWav()
			{
			// The import runs only if the insertion succeeded, and it targets whichever track is
			// active afterwards.
			if (SeqMgr.InsertTrack(TrackKind.Audio))
				WaveImportToActiveTrack(true);
			}


		// Ends an active soundcard mix recording started by StartRecSoundcardMix().
		public static void FinishRecSoundcardMix()
			{
			// Updates freeze before the hourglass shows and thaw after it hides, so the view is
			// not redrawn while the export and cleanup run.
			if (m_fRecSndCardMixActive) {
				Core.UpdatesFreeze();
				PageMgr.HourGlass(true);
				FinishRecSoundcardMix1();
				PageMgr.HourGlass(false);
				Core.UpdatesThaw();
				}
			}


		public static void WaveImportToActiveTrack(bool fWholeFile)
			{
			int iTrack;
			string szPath = null;

			if (SeqMgr.SongFileNeedsAName()) {
				iTrack = Core.TrackActive();
				// Index 0 is not accepted; only an audio track above it qualifies.
				if (iTrack > 0 && TrkUtil.TrackKind(iTrack) == TrackKind.Audio) {
					// During a script the path comes from the next script argument instead of a
					// prompt.
					if (Script.IsActive())
						szPath = Script.GetNextStrArg();
					else if (!PageMgr.PromptPathSample(ref szPath, SampleFlags.Wave))
						return;
					WaveImportToTrack(iTrack, szPath, fWholeFile);
					}
				else
					ErrMgr.MsgWarning(446); // Please select an Audio track first.
				}
			}


		// Determines whether the file is uncompressed and returns
		// the offset in the file of the start of the data and its length,
		// and also returns the bits per sample (8 or 16).
		public static bool ReadWavHeader(string fullpath, ref int obWaveData, ref int cbWaveData,
				ref int cBitsPerSample, ref int cSamplesPerSec, ref int cChannels,
				ref int iFormat, bool fReportErrors)
			{
			BinaryReader br = null;
			int iTag, cbChunk, i, cbFmtBuf;
			bool fTagRiff;
			bool fIsWavFile = false;
			bool fNoWavData = false; // end of file or too many unknown chunks
			int cUnknownTags = 0;

			// Init in case we return without reporting error
			obWaveData = 0;
			cbWaveData = 0;
			cBitsPerSample = 0;
			cSamplesPerSec = 0;
			cChannels = 0;
			iFormat = -1;

			// The loop runs again only after a sharing violation when the user chooses to retry.
			for (bool fRetry = true; fRetry; ) {
				fRetry = false;
				fTagRiff = false;
				br = null;

				try {
					br = new BinaryReader(File.Open(fullpath, FileMode.Open, FileAccess.Read));
					// Walks the file chunk by chunk. Each pass reads a four-byte tag, then that
					// chunk's size and content, until the data chunk is found or a stop condition
					// is hit.
					while (true) {
						if (br.BaseStream.Position >= br.BaseStream.Length) {
							fNoWavData = true;
							break;
							}
						iTag = br.ReadInt32();
						// For the RIFF header the size is skipped, and the next tag read is the
						// WAVE form type.
						if (iTag == Wavm.FOURCC_RIFF) {
							br.ReadInt32(); // cbChunk
							fTagRiff = true;
							continue;
							}
						if (iTag == Wavm.FOURCC_WAVE)
							continue; // ignore its contents
						if (iTag == Wavm.FOURCC_fmt_) {
							cbFmtBuf = br.ReadInt32();
							// A chunk of fewer than 16 bytes cannot hold the PCM fields read next,
							// so parsing stops and false is returned.
							if (cbFmtBuf < 16)
								break;
							iFormat = br.ReadInt16();
							// A non-PCM tag stops parsing; false is returned with iFormat holding
							// the tag, so the caller can recognise a compressed file.
							if (iFormat != Wavm.WFORMAT_TAG_PCM)
								break;
							cChannels = br.ReadInt16();
							cSamplesPerSec = br.ReadInt32();
							int cBytesPerSec = br.ReadInt32(); // 4 bytes
							// This is the block align (bytes per frame across all channels); only
							// the bits per sample is passed back.
							int cBytesPerSample = br.ReadInt16(); // 2 bytes
							cBitsPerSample = br.ReadInt16(); // 2 bytes
							// Skips the rest of the fmt chunk in two-byte reads, from the PCM
							// format size up to cbFmtBuf.
							for (i = Wavm.WUFORMATSIZE_PCM; i <= cbFmtBuf; i += 2)
								br.ReadInt16();
							continue;
							}
						if (iTag == Wavm.FOURCC_data) {
							cbWaveData = br.ReadInt32();
							// The position right after the data size field is where the samples
							// start.
							obWaveData = (int) br.BaseStream.Position;
							fIsWavFile = true;
							break;
							}
						// Ignore "LIST" chunks
						if (iTag == Wavm.FOURCC_LIST) {
							cbChunk = br.ReadInt32();
							// Consumes cbChunk rounded up to even: for cbChunk 5, i takes 0, 2 and
							// 4, giving three reads and six bytes.
							for (i = 0; i <= cbChunk - 1; i+=2)
								br.ReadInt16();
							continue;
							}
						if (iTag == Wavm.FOURCC_fact) {
							br.ReadInt32(); // cbChunk
							br.ReadInt32(); // sample count
							continue;
							}
						// Any other tag is unexpected. Inside a RIFF file the chunk is skipped;
						// otherwise the tag is checked against other file types.
						ErrMgr.DebugAssertFalseUlc(1141);
						if (fTagRiff) {
							cbChunk = br.ReadInt32();
							// Skips the chunk with its size read as unsigned and rounded up to
							// even, since RIFF chunks are word aligned: a size of 7 skips 8 bytes.
							br.BaseStream.Seek(((long) (uint) cbChunk + 1) & ~1L, SeekOrigin.Current);
							continue;
							}
						if (iTag == 1974609456) { // ASF (.WMA) file
							iFormat = -2;
							break;
							}
						if (iTag == Wavm.FOURCC_FORM) { // .AIF file
							ErrMgr.MsgWarning0("Anvil Studio does not support AIF files. Please use another program to convert it to .WAV format first.");
							iFormat = -3;
							break;
							}
						// Outside a RIFF file, more than ten unrecognised tags make the file count
						// as having no wave data.
						if (++cUnknownTags > 10) {
							fNoWavData = true;
							break;
							}
						} // while not end of file
					} // try
						
				catch (FileNotFoundException) {
					ErrMgr.MsgWarningFileNotFound(fullpath);
					}

				catch (IOException e) {
					// Reading past the end raises EndOfStreamException, which also lands here
					// because it derives from IOException; FileNotFoundException is caught before
					// it.
					int hr = e.HResult;
					const int HR_SHARING_VIOLATION = unchecked((int) 0x80070020);
					if (hr == HR_SHARING_VIOLATION) {
						if (ErrMgr.RetryMsgWarningAccessViolation(fullpath))
							fRetry = true;
						}
					else
						ErrMgr.MsgWarningEx(e, fullpath);
					} // catch IOException

				catch (Exception ex) {
					ErrMgr.MsgWarningEx(ex, fullpath);
					} // catch
				} // for

			// fReportErrors governs only the no-data message; open and read errors are shown
			// regardless.
			if (fNoWavData && fReportErrors)
				ErrMgr.MsgWarning(517);
			if (br != null) {
				br.Close();
				br.Dispose();
				}
			return fIsWavFile;
			}


		public static bool IsWmaEncoderInstalled()
			{
			// The test is whether the class key opens; the key is closed at once.
			RegistryKey wmaRegKey = RegUtil.RegOpenOrCreateKey(Registry.ClassesRoot,
				"WMEncEng.WMEncoder", false, false);
			if (wmaRegKey == null)
				return false;
			wmaRegKey.Close();
			return true;
			}


		// Returns first 18 or 40 bytes of a WAVEFORMAT.
		public static byte[] DefaultExportWfxFormat()
			{
			string szWaveFmt = RegUtilAs.GetRegSetting(SZ_ExpFmt);
			// A saved hex string takes priority; otherwise an 18-byte PCM block is built from the
			// device defaults.
			if (!string.IsNullOrEmpty(szWaveFmt))
				return StrUtl.RgbOfHexStr(szWaveFmt);
			return EncodePcmWfxFormat(0, 0, 0);
			}


		public static void SaveDefaultExportWfxFormat(byte[] rgbWfxFormat)
			{
			string szWaveFmt = StrUtl.HexStrOfRgb(rgbWfxFormat);
			RegUtilAs.SetRegSetting(SZ_ExpFmt, szWaveFmt);
			}


		// cSamplesPerSecond: PCM = 11025, 16000, 22050, or (default) 44100
		// cChannels 1 = mono 2 = stereo
		// cBitsPerSample = PCM = 8 or (default) 16; MSADPCM = 4
		public static byte[] EncodePcmWfxFormat(int cChannels, int cBitsPerSample, int cSamplesPerSecond)
			{
			// 18 bytes: the PCM wave format fields in little-endian order, followed by a zero
			// extra-size field.
			const int cbWfxFormat = 18;
			byte[] rgbWfxFormat = new byte[cbWfxFormat];

			// A zero argument takes the device default.
			if (cChannels == 0)
				cChannels = Wvm.WaveOutChannels();

			if (cBitsPerSample == 0)
				cBitsPerSample = Wvm.WaveOutBitsPerSample();

			if (cSamplesPerSecond == 0)
				cSamplesPerSecond = Wvm.SamplesPerSec();

			// Example: 16 bits, 2 channels and 44100 Hz give (16>>3)*2 = 4 bytes per frame and
			// 4*44100 = 176400 bytes per second.
			int cBytePerSample = (cBitsPerSample >> 3) * cChannels;
			int cBytesPerSecond = cBytePerSample * cSamplesPerSecond;

			// 32 bits selects the float tag; every other depth is tagged PCM.
			WaveFormatValues iFormat = (cBitsPerSample==32)
				? WaveFormatValues.WFORMAT_TAG_PCMFLOAT
				: WaveFormatValues.WFORMAT_TAG_PCM;

			rgbWfxFormat[0] = (byte) iFormat;
			rgbWfxFormat[1] = 0;
			rgbWfxFormat[2] = (byte) cChannels;
			rgbWfxFormat[3] = 0;
			// The rate is stored in three bytes with byte 7 zero: 44100 (0xAC44) becomes 0x44,
			// 0xAC, 0x00.
			rgbWfxFormat[4] = (byte) cSamplesPerSecond;
			rgbWfxFormat[5] = (byte) (cSamplesPerSecond >> 8);
			rgbWfxFormat[6] = (byte) (cSamplesPerSecond >> 16);
			rgbWfxFormat[7] = 0;
			rgbWfxFormat[8] = (byte) cBytesPerSecond;
			rgbWfxFormat[9] = (byte) (cBytesPerSecond >> 8);
			rgbWfxFormat[10] = (byte) (cBytesPerSecond >> 16);
			rgbWfxFormat[11] = (byte)(cBytesPerSecond >> 24);
			// Only the low bytes of channels, block align and bits are stored; their high bytes
			// stay zero.
			rgbWfxFormat[12] = (byte) cBytePerSample;
			rgbWfxFormat[13] = 0;
			rgbWfxFormat[14] = (byte) cBitsPerSample;
			rgbWfxFormat[15] = 0;
			// Bytes 16 and 17 say that no extra format bytes follow.
			rgbWfxFormat[16] = 0;
			rgbWfxFormat[17] = 0;
			return rgbWfxFormat;
			}


		public static int DecodeWfxFormat(byte[] rgbWfxFormat, ref int cChannels,
				ref int cBitsPerSample, ref int cSamplesPerSecond)
			{
			// Same decode, but missing fields take the device defaults; null input gives the PCM
			// tag with all three defaults.
			int iFormat = DecodeWfxFormatZeroIfDefault(
				rgbWfxFormat, ref cChannels, ref cBitsPerSample, ref cSamplesPerSecond);

			if (cChannels == 0)
				cChannels = Wvm.WaveOutChannels();
			if (cBitsPerSample == 0)
				cBitsPerSample = Wvm.WaveOutBitsPerSample();
			if (cSamplesPerSecond == 0)
				cSamplesPerSecond = Wvm.SamplesPerSec();
			return iFormat;
			}


		// NOTE: Unlike public uses of function, this function does NOT
		// use defaults
		public static int DecodeWfxFormatZeroIfDefault(byte[] rgbWfxFormat, ref int cChannels,
				ref int cBitsPerSample, ref int cSamplesPerSecond)
			{
			const int WAVE_FORMAT_EXTENSIBLE = 0xFFFE;

			cChannels = 0;
			cBitsPerSample = 0;
			cSamplesPerSecond = 0;
			int iFormat = (int) WaveFormatValues.WFORMAT_TAG_PCM;
			if (rgbWfxFormat != null) {
				// A one-byte array carries only a format tag, and all three counts stay 0.
				if (rgbWfxFormat.GetLength(0) == 1)
					iFormat = rgbWfxFormat[0];
				else {
					iFormat = rgbWfxFormat[1] * 256 + rgbWfxFormat[0];
					cChannels = rgbWfxFormat[2];
					cBitsPerSample = rgbWfxFormat[14];
					// The rate is read from bytes 4 to 6 and byte 7 is ignored, which matches what
					// EncodePcmWfxFormat writes.
					cSamplesPerSecond = (rgbWfxFormat[6] * 256 + rgbWfxFormat[5]) * 256 + rgbWfxFormat[4];
					// For WAVE_FORMAT_EXTENSIBLE, byte 18 is the valid-bits field, and byte 24 is
					// the first byte of the sub-format GUID, which is used here as the real format
					// tag.
					if ((iFormat == WAVE_FORMAT_EXTENSIBLE) && rgbWfxFormat.Length>=38){
						cBitsPerSample = rgbWfxFormat[18];
						iFormat = rgbWfxFormat[24];
						}
					}
				}
			return iFormat;
			}


		public static string DecodeWfxFormatFriendlyName(byte[] rgbWfxFormat)
			{
			// Decoding goes through the native wave object in the temporary slot; the byte array
			// is passed as a handle that is freed before returning.
			AsNative.Wave wave = Wvm.g_rgWave[Wvm.g_iwaveTmp0];
			IntPtr wfx = InteropUtil.HandleOfRgb(rgbWfxFormat);
			int iYesNoError;
			string echo = wave.DecodeWfxFormat(AsNative.DecodeWfx.GetReceiveString, (int)wfx, out iYesNoError) + " - ";
			// For PCM the name prefix is dropped, leaving only rate, bits and channels.
			bool fIsUncompressed = (echo == "PCM - ");
			if (fIsUncompressed)
				echo = "";

			if (iYesNoError == AsNative.DecodeWfx.Yes) {
				echo += wave.DecodeWfxFormat(DecodeWfx.GetSamplingRateBits, (int)wfx, out iYesNoError);
				// The exact CD-quality text is shown as "Audio CD" instead.
				if (echo == "44.100 kHz, 16 Bit, Stereo")
					echo = "Audio CD";
				}

				// Invalid for non-uncompressed format
			if (iYesNoError != AsNative.DecodeWfx.Yes) {
				// If a native call fails, a compressed format gets an empty name and PCM gets text
				// built from the bytes: rate bytes 0x44, 0xAC, 0x00 with 16 bits and stereo give
				// "44100Hz, 16Bit, Stereo".
				echo = "";
				if (fIsUncompressed) {
					string szChannels;
					if (rgbWfxFormat[2] == AudioProps.Stereo)
						szChannels = "Stereo";
					else
						szChannels = "Mono";
					echo = ((rgbWfxFormat[6] << 16) | (rgbWfxFormat[5] << 8) | rgbWfxFormat[4])
						+ "Hz, " + rgbWfxFormat[14] + "Bit, " + szChannels;
					}
				}
			InteropUtil.FreeHandleOfRgb(wfx);
			return echo;
			}


		// Starts playing the song from the beginning while recording the
		// soundcard mix into a new audio track.  When recording finishes,
		// FinishRecSoundcardMix() exports that track to fullpathExport if
		// a path was given, and restores the recording sources.
		public static bool StartRecSoundcardMix(int imlSrc, bool fMidiOnly, string fullpathExport,
				byte[] rgbWfxFormat, int iVolSrcParm, int cBitsPerSampleOut)
			{
			int cChannelsExport = 0, cBitsPerSampleExport = 0, cSamplesPerSecondExport = 0;
			DlgMsg dlgMsg;
			bool fRecSuccess;
			Wave wave = null;

			int n = SeqMgr.SeqSummary();
			// An empty or null path keeps the recording as a new audio track; otherwise it is
			// exported to that file and the track is removed.
			bool fExportSndCardMix = !string.IsNullOrEmpty(fullpathExport);
			LogUtil1.LogEntryCoded(66, imlSrc, fullpathExport, iVolSrcParm);
			WaveConv.DecodeWfxFormatZeroIfDefault(rgbWfxFormat, ref cChannelsExport,
				ref cBitsPerSampleExport, ref cSamplesPerSecondExport);
			if (cChannelsExport == 0)
				cChannelsExport = Wvm.WaveOutChannels();
			if (cBitsPerSampleExport == 0)
				cBitsPerSampleExport = Wvm.WaveOutBitsPerSample();
			if (cSamplesPerSecondExport == 0)
				cSamplesPerSecondExport = Wvm.SamplesPerSec();

			// A requested output depth applies to the mix output until FinishRecSoundcardMix1
			// resets it to 0.
			if (cBitsPerSampleOut != 0)
				Wvm.SetMixOutBitsPerSampleDesired(cBitsPerSampleOut);

			// Confirmation is skipped when turned off, during latency analysis and during scripts;
			// Cancel returns false before any recording state is set.
			if (!RegUtilAs.TestRegBit(RegBit.NoMonitorMsgs)
					&& !Latency.IsAnalyzeActive()
					&& !Script.IsActive()) {
				dlgMsg = new DlgMsg(MsgKind.OkCancel);
				if (fExportSndCardMix)
					dlgMsg.AddLine("A new .WAV file will now be recorded for export.");
				else
					dlgMsg.AddLine("A new audio track will now be recorded.");
				dlgMsg.AddLine("Please wait until the whole song is finished playing.");
				if (dlgMsg.ShowFormCentered() == DialogResult.Cancel)
					return false;
				if (dlgMsg.DontShowAgainPressed())
					RegUtilAs.SetRegBit(RegBit.NoMonitorMsgs);
				}

			// The mix is closed and frozen for the recording; FinishRecSoundcardMix1 thaws it on
			// both the success and the failure path.
			Rtas.CloseMix();
			Rtas.Freeze();
			m_fRecSndCardMixActive = true;
			m_fRecSndCardMixMidiOnly = fMidiOnly;
			m_iTrackActivePrev = Core.TrackActive();
			int cChannels = 0;
			// Stereo flag for the inserted track, set to 1 when the export has two channels; the
			// zero branch applies only if the defaults themselves were 0.
			if (cChannelsExport == 0) {
				if (Wvm.IsStereoMix())
					cChannels = 1;
				else if ((n & SSMASK.IsStereo) == 0)
					cChannels = 1;
				}
			else if(cChannelsExport == 2)
				cChannels = 1;

			if (cBitsPerSampleExport == 0)
				cBitsPerSampleExport = Wvm.WaveOutBitsPerSample();
			if (cBitsPerSampleOut != 0)
				cBitsPerSampleExport = cBitsPerSampleOut;
			// A nonzero cBitsPerSampleOut overrides the export depth for the recorded track.
			m_iTrackRecordForExport = InsertAudioTrack(cChannels, cBitsPerSampleExport, ref wave);
			if (m_iTrackRecordForExport >= 0) {
				if (fExportSndCardMix)
					TrkUtil.SetTrackAttr(m_iTrackRecordForExport,TrackAttr.FILE_PATH,"[Record export]");
				Core.FileTrackListChanged();
				TrkUtil.SetTrackUiEnabled(m_iTrackRecordForExport, true);
				Wvm.InvalidateWaveMix();
				m_cCtrlVals = 0;
				// Sources are switched only without core audio playback and only for a nonzero
				// source; RestoreAudioSrcSaveState puts the saved values back.
				if (Wvm.g_PlayCore == null) {
					m_rgiAudioSrcSaveState1 = new int[201];
					m_rgiAudioSrcSaveState2 = new int[201];
					if (imlSrc != 0) {
						MxlineUtil.MlSaveAudioSrcState(0, MxlineUtil.RecordingControl(),
							m_rgiAudioSrcSaveState1, m_rgiAudioSrcSaveState2, ref m_cCtrlVals);
						MxlineUtil.MlSetAudioSrc(imlSrc, iVolSrcParm);
						}
					}
				m_fExportSndCardMix = fExportSndCardMix;
				m_fullpathExport = fullpathExport;
				m_rgbWfxFormat = rgbWfxFormat;
				// Recording starts from the beginning of the song.
				PosMgr.SetPosTicks(0);
				Wvm.MonitorDonePlaying();
				fRecSuccess = true;
				// Without core or ASIO playback and outside latency analysis, the VU monitor must
				// start and some wave must be recording; it then waits 250 ms before recording
				// starts.
				if(Wvm.g_PlayCore==null && Wvm.g_PlayAsio == null && !Latency.IsAnalyzeActive()){
					if (RecPlay.VuMonitorStart(false, true) && Wvm.CountOfWavesBeingRecorded() != 0)
						PageMgr.WaitWithEvents(250);
					else
						fRecSuccess = false;
					}
				if (fRecSuccess) {
					m_fRecSndCardMixSucceeded = true;
					// On success the export is finished later, when recording stops, not here.
					fRecSuccess = RecPlay.StartRecording(0);
						// VuMonitorStop() will now finish the export
					if (fRecSuccess)
						return true;
					}
				}
			// Failure path: stops playback and, if the recording state was set, runs
			// FinishRecSoundcardMix1 to remove the track, restore the sources and thaw.
			m_fRecSndCardMixSucceeded = false;
			RecPlay.StopPlaying(false);
			if (m_fRecSndCardMixActive)
				FinishRecSoundcardMix1();
			return false;
			}


		// fullpathSrc and fullpathDst must be fully qualified paths.
		public static bool CopyWavRange(string fullpathSrc, string fullpathDst, int obWaveDataSrc,
				int iSample1st, int cSamples, int cBitsPerSample, int cChannels)
			{
			BinaryWriter bw = null;
			int cBytes, cBytesPerSample, hr, cBytesPerFrame;
			bool fCopySucceeded = false;
			Exception e = null;     
			long lOffset;
			int hibits, lobits;

			// Depths below 8 bits count as one byte: 4 bits gives 0, which becomes 1.
			cBytesPerSample = (cBitsPerSample >> 3);
			if (cBytesPerSample == 0)
				cBytesPerSample = 1;
			cBytesPerFrame = cBytesPerSample * cChannels;
			// Byte offset of the first frame: a 16-bit stereo frame of 4 bytes, iSample1st 1000
			// and obWaveDataSrc 44 give 4044.
			lOffset = cBytesPerFrame * iSample1st + obWaveDataSrc;
			// The offset is split into the part above bit 30 and the low 30 bits for the native
			// copy call.
			hibits = (int) (lOffset >> 30);
			lobits = (int) (lOffset & 0x3fffffff);
			cBytes = cBytesPerFrame * cSamples;
			fCopySucceeded = false;
			// Copies over 5,000,000 bytes show a status message, which is hidden again after both
			// success and exception.
			if (cBytes > 5000000) {
				g.Core.ShowStatusBigCopy();
				}
			bw = null;
			try {
				// Returns false if an existing destination cannot be deleted.
				if (!PageMgr.KillIfFileExists1(fullpathDst))
					return false;
					// Produced version has to be MS WAV uncompressed
				bw = new BinaryWriter(File.Open(fullpathDst, FileMode.Create, FileAccess.Write));
				bw.Write(Wavm.FOURCC_RIFF);
				// RIFF size: the data bytes plus the header fields written after this size field.
				bw.Write(cBytes + 38); // bytes in rest of file
				bw.Write(Wavm.FOURCC_WAVE);
				bw.Write(Wavm.FOURCC_fmt_);
				bw.Write(Wavm.WUFORMATSIZE_PCM);
				bw.Write((short) Wavm.WFORMAT_TAG_PCM);
				bw.Write((short) cChannels); // cChannels
				bw.Write(Wvm.SamplesPerSec());
				bw.Write(Wvm.SamplesPerSec() * cBytesPerFrame);
				bw.Write((short) cBytesPerFrame);
				bw.Write((short) cBitsPerSample);
				bw.Write((short) 0); // cExtWavFmts
				bw.Write(Wavm.FOURCC_data);
				bw.Write(cBytes);
				// Writing one byte past the data region extends the file to its full length before
				// the native copy fills in the samples. Close flushes it so the native call can
				// open the file.
				bw.Seek(cBytes + 38 + 8, SeekOrigin.Begin);
				bw.Write((sbyte) 0);
					// We still need to close so that we can save any buffered data.
				bw.Close();
				// The native call copies cBytes from the source offset into the destination at the
				// data header offset; only S_OK counts as success.
				hr = ((IHostSound)g.HSnd).CopyFileRange(fullpathSrc, fullpathDst, hibits,
					lobits, 0, cBytes,
					0, Wavm.WAV_DATA_HEADER_OFFSET);

				ErrMgr.MsgIfHresult(hr);
				fCopySucceeded = (hr == AsNative.Hresults.S_OK);
				}
			catch (Exception e2) {
				e = e2;
				if (bw != null)
					bw.Close();
				ErrMgr.MsgWarningEx(e, fullpathDst);
				}
			g.Core.HideStatus();
			return fCopySucceeded;
			}


		/// <summary>
		/// Rewrites the header of an existing file in place, so that every byte past the data
		/// header offset is described as PCM samples; returns true when the header was written, or
		/// the deletion result when the file is shorter than the header.
		/// </summary>
		static bool WriteWavHdr(string fullpath, int cBitsPerSampleOut, int cChannelsOut)
			{
			BinaryWriter bw = null;
			int cbWaveData = 0;
			bool fCanceled = false;

			for (bool fRetry = true; fRetry; ) {
				fRetry = false;
				// Wave output is unloaded and any playing wave stopped before the file is opened
				// for writing, on every retry.
				Wvm.WaveOutUnload();
				if (RecPlay.IsPlayingWave())
					RecPlay.StopButton();
				bw = null;
				cbWaveData = 0;
				try {
					bw = new BinaryWriter(File.Open(fullpath, FileMode.Open, FileAccess.ReadWrite));
					// The data size is everything past the fixed header offset; a file shorter
					// than the header is deleted with a warning.
					cbWaveData = (int) bw.BaseStream.Length - Wavm.WAV_DATA_HEADER_OFFSET;
					if(cbWaveData<0){
						bw.Close();
						ErrMgr.MsgWarning(449);
						fCanceled = PageMgr.KillIfFileExists1(fullpath);
						break;
						}
					bw.Write(Wavm.FOURCC_RIFF);
					bw.Write((int) cbWaveData + 38); // bytes in rest of file
					bw.Write(Wavm.FOURCC_WAVE);
					bw.Write(Wavm.FOURCC_fmt_);
					bw.Write(Wavm.WUFORMATSIZE_PCM);
					bw.Write((short) Wavm.WFORMAT_TAG_PCM);
					// Zero channels follows the mix: 2 for a stereo mix, else 1.
					if(cChannelsOut == 0)
						cChannelsOut = (Wvm.IsStereoMix()) ? 2 : 1;
					bw.Write((short) cChannelsOut);
					bw.Write(Wvm.SamplesPerSec());

					int cBitsPerSample, cBytesPerFrame;
					cBitsPerSample = Wvm.WaveOutBitsPerSample();
					cBytesPerFrame = Wvm.WaveOutBytesPerSample();
					if (cBitsPerSampleOut != 0) {
						cBitsPerSample = cBitsPerSampleOut;
						// Multiplication binds tighter than the shift: 24 bits and 2 channels give
						// 48>>3 = 6 bytes per frame.
						cBytesPerFrame = cBitsPerSampleOut * cChannelsOut >> 3;
						}

					int cBytesPerSec = Wvm.SamplesPerSec() * cBytesPerFrame;
					bw.Write(cBytesPerSec);
					bw.Write((short) cBytesPerFrame);
					bw.Write((short) cBitsPerSample);
					bw.Write((short) 0); // just says no more WAV TAGS
					bw.Write(Wavm.FOURCC_data);
					bw.Write(cbWaveData);
					bw.Close();
					LogUtil1.LogEntryCoded(95, cbWaveData, cChannelsOut,
						Wvm.SamplesPerSec(), Wvm.WaveOutBitsPerSample());
					fCanceled = true;
					break;
					} // try
				catch (UnauthorizedAccessException) {
					if (bw != null)
						bw.Close();
					// Access denied: if the user asks to retry, the loop reopens the file after
					// unloading again.
					if (ErrMgr.RetryMsgWarningAccessViolation(fullpath)) {
						fRetry = true;
						continue;
						}
					break;
					}
				catch (Exception e) {
					if (bw != null)
						bw.Close();
					ErrMgr.MsgWarningEx(e, fullpath);
					break;
					} // catch
				} // while fRetry
			if (bw != null)
				bw.Dispose();
			LogUtil1.LogEntryCoded(214, fullpath, cBitsPerSampleOut, cChannelsOut,
				Wvm.IsStereoMix(), Wvm.SamplesPerSec(), cbWaveData);
			// The wave mix is marked invalid after its file changed.
			Wvm.InvalidateWaveMix();
			return fCanceled;
			}


		static bool WarnWavTooBig(int msecsDurAudioFile, int msecsMaxAudioRecord, bool fOkCancel)
			{
			// Duration in minutes truncated to hundredths: 90000 ms / 600 = 150, floor 150 * 0.01
			// = 1.5.
			string szMsg = "This audio file is "
				+ Convert.ToString(System.Math.Floor(msecsDurAudioFile/600.0)*.01) + " minutes long.\r\n";
			if (AddinMgr.g_handlerMAudio1 == null)
				szMsg += "\r\nThe free version of Anvil Studio is limited to 60 second audio tracks."
				+ "\r\nWith Anvil Studio's optional Multi-Audio 1/8 accessory you create audio tracks longer than one hour each."
				+ "\r\n" + PageMgr.SelectCatalogFromView();
			else
				{
				// The maximum uses integer division, so 3,600,000 ms shows as 60 minutes.
				szMsg += "\r\nThe largest audio file Anvil Studio can handle is " + Convert.ToString(msecsMaxAudioRecord / (60 * 1000))
					+ " minutes.";
				if (!RegUtilAs.TestRegBit(RegBit.ExportTooBig))
					szMsg += "\r\n\r\n" +"This can be increased by selecting the menu View / Options, clicking the Audio"
						+ " tab, and changing the option \"Stop recording Audio after...\"";
				}
			bool fIsImported;
			// With OK/Cancel, only OK returns true; otherwise a warning is shown and true is
			// returned.
			if (fOkCancel) {
				szMsg += "\r\n\r\nPress OK to load part of the WAV file.";
				fIsImported = (ErrMgr.MsgPromptStr(szMsg, MessageBoxButtons.OKCancel) == DialogResult.OK);
				}
			else {
				ErrMgr.MsgWarning0(szMsg);
				fIsImported = true;
				}
			return fIsImported;
			}


		// Exports the recorded track if a file was requested, removes that
		// track and restores the recording sources.
		static bool FinishRecSoundcardMix1()
			{
			int trk;
			bool fIsImported = false;

			LogUtil1.LogEntryCoded(67, m_iTrackRecordForExport,
				m_cCtrlVals, m_fullpathExport, StrUtl.HexStrOfRgb(m_rgbWfxFormat));
			// The recording track must still be active; if it is not, nothing is exported or
			// removed, but the mix is still thawed and the flags cleared.
			if (Core.TrackActive() != m_iTrackRecordForExport)
				ErrMgr.DebugAssertFalseUlc(1134);
			else {
				if (m_fExportSndCardMix) {
					// An error that stopped recording cancels the export.
					if (ErrMgr.WasErrRecPlayStoppedCalled())
						m_fRecSndCardMixSucceeded = false;
					if (m_fRecSndCardMixSucceeded) {
						trk = Core.TrackActive();
						if (trk >= 1)
							fIsImported = ExportWaveInFormat(
								Wvm.GetWaveOfTrack(trk),
								m_fullpathExport, m_rgbWfxFormat, false);
						}
					// In file-export mode the temporary track is removed and the earlier active
					// track restored whether or not the export succeeded; otherwise the track
					// stays as the new audio track.
					m_fExportSndCardMix = false;
					TrkUtil.RemoveTrack(m_iTrackRecordForExport);
					m_iTrackRecordForExport = -1;
					g.Core.SetTrackActive(m_iTrackActivePrev);
					}
				// Mixer sources and the output depth are restored in both modes.
				RestoreAudioSrcSaveState();
				Wvm.SetMixOutBitsPerSampleDesired(0);
				}
			// Runs on every path, so the Freeze from StartRecSoundcardMix is undone.
			Rtas.Thaw();
			m_fRecSndCardMixActive = false;
			m_fRecSndCardMixMidiOnly = false;
			return fIsImported;
			}


		// Returns in iDlgResult:
		// <0 if user canceled,
		// 0 if the user wants to just export an AudiMix, 
		// a value >0 [MixSrc_Idx, SynthSrc_Idx, MixSynthSrc_Idx, or MicSrc_Idx]
		// if the user wants to export a Mix via a recording
		static int ShowExportAudioDialog(int flagsShow, ref string fullpathWavSrc,
				ref string fullpathExport, ref byte[] rgbWfxFormat, ref int cBitsPerSampleOut)
			{
			LogUtil1.LogEntryCoded(97, flagsShow);
			// Cleared so that only the dialog can set a depth.
			cBitsPerSampleOut = 0;
			int iDlgResult = -1;
			const int MixSrc_Idx = 1;
			const int SynthSrc_Idx = 2;
			const int MixSynthSrc_Idx = 4;
			const int MicSrc_Idx = 5;
			int imlMixerSrc = 0;
			string szSynth;
			// A null format is replaced by the saved default, which the dialog starts from.
			if (rgbWfxFormat == null)
				rgbWfxFormat = DefaultExportWfxFormat();
			int n = SeqMgr.SeqSummary();
			// When the summary lacks these bits, a warning replaces the dialog and -1 is returned.
			if ((n & 52) == 0) // no waves
				ErrMgr.MsgWarning(410);
			else {
				imlMixerSrc = 0;
				// A recording source is chosen only when the mix-source option is requested and
				// the song has both audio and MIDI notes.
				if ((SHOWEXP.MixSrc & flagsShow) != 0
					&& (n & SSMASK.HasAudio) != 0
					// MidiTracksExist
					&& (n & SSMASK.HasMidiNotes) != 0)
					{
					// With no mixer lines and no core audio, recording cannot work: instructions
					// are shown and -1 is returned.
					if (MxlineUtil.IsDisabled() && Wvm.g_PlayCore == null) {
						if (FileVer.IsWinVistaOrLater())
							ErrMgr.MsgWarning0("To do this, you need to select View / Options / Audio, press the button \"ASIO, VST, ...\" and change the Audio Subsystem to Core Audio.");
						else
							ErrMgr.MsgWarning0("To do this, you need to restart Anvil Studio with the /WM+ command line switch.");
						goto LCancel;
						}
					else {
						// Core audio uses the mixer source. Otherwise, on Vista or later a valid
						// wave-in device for the mixer selects it, and failing that, a named mixer
						// input does.
						if (Wvm.g_PlayCore != null)
							imlMixerSrc = MixSrc_Idx;
						else {
							if (FileVer.IsWinVistaOrLater()) {
								if (MxlineUtil.WaveInDevIdInOfMixer() != AsMixer.INVAL_DEVICE_ID)
									imlMixerSrc = MixSrc_Idx;
								}
							if (imlMixerSrc == 0) {
								string szMixerInput = MxlineUtil.GetNameOfMixerInputSource();
								if (!string.IsNullOrEmpty(szMixerInput) && szMixerInput != PageMgr.g_szNone)
									imlMixerSrc = MixSrc_Idx;
								}
							}
						// Without a mixer source the fallbacks are tried in order: the synth input
						// alone when n has none of the bits in 36, a source combining synth and
						// audio, the synth input after asking which tracks to mix, or a line-in
						// loop-back after asking. Each fallback replaces the MixSrc option with
						// its own.
						if (imlMixerSrc == 0) {
							if (((n & 36) == 0)
								&& !string.IsNullOrEmpty(szSynth = MxlineUtil.GetNameOfSynthInputSource())
								&& (szSynth != PageMgr.g_szNone)) {
								flagsShow &= ~SHOWEXP.MixSrc;
								flagsShow |= SHOWEXP.MixSynth;
								imlMixerSrc = SynthSrc_Idx;
								}
							else if (MxlineUtil.FindSynthAndAudioSrc(MxlineUtil.ChSynth | MxlineUtil.ChAudio)) {
								flagsShow &= ~SHOWEXP.MixSrc;
								flagsShow |= SHOWEXP.MixSynthAndWave;
								imlMixerSrc = MixSynthSrc_Idx;
								}
							else if (!string.IsNullOrEmpty(szSynth = MxlineUtil.GetNameOfSynthInputSource())
								&& szSynth != PageMgr.g_szNone) {
								DialogResult dialogResultAudioQues = ErrMgr.MsgPromptStr(
									  "Your song has MIDI notes and Audio tracks, and your SoundCard does not support mixing these to WAV data.\r\n"
									+ "If you just want to mix MIDI tracks, press the YES button.\r\n\r\n"
									+ "If you just want to mix Audio tracks, press the NO button.\r\n\r\n"
									+ "If you want to mix MIDI and Audio tracks down to a single file, you need to press the CANCEL button\r\n"
									+ "and then select:\r\n  \"Create / Audio Track by mixing enabled MIDI tracks\" from the Track menu.\r\n"
									+ "That will create a new audio track that contains a mixed copy of all of your MIDI tracks.\r\n"
									+ "Then, select \"Export Mixed Audio\" again, but this time, just mix audio tracks."
									, MessageBoxButtons.YesNoCancel);
								switch (dialogResultAudioQues) {
									case DialogResult.Cancel:
										goto LCancel;
									case DialogResult.Yes:
										flagsShow &= ~SHOWEXP.MixSrc;
										flagsShow |= SHOWEXP.MixSynth;
										imlMixerSrc = SynthSrc_Idx;
										break;
									default:  // DialogResult.No:
										// No means audio tracks only: plain WAV and format
										// options, with imlMixerSrc left at 0 so the caller does
										// an offline mix.
										flagsShow = SHOWEXP.Wav | SHOWEXP.Format;
										break;
									}
								}
							else {
								DialogResult dialogResultSoundQues = ErrMgr.MsgPromptStr(
									"Your Soundcard does not support converting MIDI sounds to Audio WAV data.\r\n"
									+ "This can still be done by connecting a stereo jack from your soundcard's Line-Out jack to its Line-In jack.\r\n\r\n"
									+ "If you want to do this, connect the jack and then press the Yes button.\r\n"
									+ "If you would rather just mix your song's Audio tracks, press the No button.\r\n"
									+ "If you want to cancel this operation, press Cancel."
									, MessageBoxButtons.YesNoCancel);
								if (dialogResultSoundQues == DialogResult.Yes) {
									flagsShow &= ~SHOWEXP.MixSrc;
									flagsShow |= SHOWEXP.MixLineIn;
									imlMixerSrc = MicSrc_Idx;
									}
								else if (dialogResultSoundQues == DialogResult.Cancel)
									goto LCancel;
								else
									flagsShow = SHOWEXP.Wav | SHOWEXP.Format;
								}
							}
						}
					}
				else if ((flagsShow & 2) == 0)
					flagsShow = SHOWEXP.Wav | SHOWEXP.Format;
				DlgExportMixedAudio dlgExportMixedAudio = new DlgExportMixedAudio();
				MDI.SetTopLeftWithinMDI(dlgExportMixedAudio);
				// Accepting returns the source index (0 for an offline mix) and saves the format
				// as the new default; any other close leaves -1.
				if (dlgExportMixedAudio.ShowDlg(flagsShow, ref fullpathWavSrc, ref fullpathExport, ref rgbWfxFormat, ref cBitsPerSampleOut)) {
					iDlgResult = imlMixerSrc;
					SaveDefaultExportWfxFormat(rgbWfxFormat);
					}
				}
// Cancel paths jump here, so the view is repainted and the choices logged before -1 is returned.
LCancel:
			MDI.UpdateAllInvalidRegions();
			LogUtil1.LogEntryCoded(97, flagsShow, imlMixerSrc, n, fullpathExport, StrUtl.HexStrOfRgb(rgbWfxFormat), cBitsPerSampleOut);
			return iDlgResult;
			}


		static void RestoreAudioSrcSaveState()
			{
			// Acts only when values were saved; clearing the arrays and the count makes a second
			// call do nothing.
			if (m_cCtrlVals > 0 && m_rgiAudioSrcSaveState1 != null) {
				int cSizeSaved = 0;
				MxlineUtil.MlSetAudioSrcState(0, MxlineUtil.RecordingControl(),
					m_rgiAudioSrcSaveState1, m_rgiAudioSrcSaveState2,
					ref cSizeSaved, m_cCtrlVals, true);
				m_rgiAudioSrcSaveState1 = null;
				m_rgiAudioSrcSaveState2 = null;
				m_cCtrlVals = 0;
				MxlineUtil.LogMxline(MxlineUtil.RecordingControl(), 0);
				Core.FileTrackListChanged();
				}
			}

		}
	}
