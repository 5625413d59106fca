/*
 * Holds one sample's wave, name, path, volume, pan, echo settings and flag bits, and turns them to
 * and from the text links saved with a song. LoadSampleFromLink splits a link, registers the
 * sample with SampleMgr and hands the rest of the link to the instance loader. SaveSampleLink
 * writes the same fields back out. Path setters keep m_flags in step with the stored relative
 * path. Changed and SetDelay refresh the cached sample count and tell SampleMgr, and the Dur*
 * methods build on that cached count.
 */
using AsBase;
using AsNative;

using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace astudio
{
	public partial class AsSample
	{
		public static int SAMPFLAG_RelativePath = 1;	// sample references relative path for the file
		public static int SAMPFLAG_GeneratedName = 2;	// do not record file path to SONG file
		public static int SAMPFLAG_ReadOnly = 4;		// do not delete the wave file
		public static int LINK_FORMAT_FLAG_Binary = 1;
		public static int LINK_FORMAT_FLAG_CommaSeparatedList = 2;

		public static int MAX_SECS_PER_SAMPLE = 10;
		private Wave m_wave;
		private string m_name;
		private string m_pathRelative;
		private short m_iVol;//Available values 0 to 15
		private short m_iPan;//Available values 0 to 15
		private int m_durSamples;
		private short m_iEchoRepeatCount;
		private short m_iEchoTime;
		private short m_flags;
		
		public Wave Wave() { return m_wave; }
		public string Name() { return m_name; }
		public void SetName(string name) {
			m_name = name;
	}
		public int Volume() { return m_iVol; }
		public void SetVolume(int iVol) {
			m_iVol = (short)iVol;
	}
		public int Pan() { return m_iPan; }
		public void SetPan(int iPan) {
			m_iPan = (short)iPan;
	}
		public int EchoTime() { return m_iEchoTime; }
		public int EchoRepeatCount() { return m_iEchoRepeatCount; }
		/// <summary>
		/// Masks bit 4 and shifts it down, so the test sees 1 or 0.
		/// </summary>
		public bool IsReadOnly() { return (0 != ((m_flags & SAMPFLAG_ReadOnly) >> 2)); }
		public bool IsRelativePath() { return 0 != (m_flags & SAMPFLAG_RelativePath); }

		public static void LoadSampleFromLink(string strSampleLink) { //(static)
			int ich;
			int cch;
			cch = strSampleLink.Length;
			// The text before ich names the sample, and everything after it is the per-sample link
			// data.
			ich = StrUtl.IffIn(strSampleLink, 0); //Comma - to end of string
			AsSample samp;
			samp = SampleMgr.Sample(
				SampleMgr.AddSample(StrUtl.Mid(strSampleLink, 1, ich)));
			// The remaining length is cch - ich - 1, which skips the character at ich itself.
			samp.LoadSampleFromLink1(StrUtl.Mid(strSampleLink, ich + 1, cch - ich - 1));
		}

		/// <summary>
		/// Defaults are volume 10, pan 5 and no echo. Play treats pan 5 as the single-channel case.
		/// </summary>
		public void Init() {
			m_wave = null;
			m_durSamples = 0;
			m_flags = 0;
			m_iEchoRepeatCount = 0;
			m_iEchoTime = 0;
			m_iVol = 10;
			m_iPan = 5;
		}

		public void SetWave(Wave wave) {
			m_wave = wave;
		}

		/// <summary>
		/// The binary format writes each string's length before its text. The other format joins
		/// seven values in order: quoted name, quoted path, volume, pan, echo repeat count, echo
		/// time and flags.
		/// </summary>
		unsafe public string SaveSampleLink(int* flagsSaveInOut, int flagsLinkFormat) {
			string path;
			short us;

			// flagsSaveInOut goes straight to PathLink, which builds the path text that is
			// written.
			path = PathLink(flagsSaveInOut);
			if (0 != (flagsLinkFormat & LINK_FORMAT_FLAG_Binary)) {
				us = m_iEchoTime;
				return StrUtl.Str(m_name.Length) + m_name +
					StrUtl.Str(path.Length) + path +
					StrUtl.Str(m_iVol, //Available values 0 to 15
						m_iPan, //Available values 0 to 15
						(byte)((m_iEchoTime > 0 &&
						m_iEchoRepeatCount > 0)
						? 1
						: 0)) +
					StrUtl.Str(m_iEchoRepeatCount / 18, //Max value is 63
						us / 10, //Max value is 57
						m_iEchoRepeatCount, //Max value is 255
						us, //Max value is 567			
						m_flags);
			} else {
				return
					StrUtl.Join7(
					StrUtl.Quote(m_name),
					StrUtl.Quote(path),
					Convert.ToString(m_iVol),
					Convert.ToString(m_iPan),
					Convert.ToString(m_iEchoRepeatCount),
					Convert.ToString(m_iEchoTime),
					Convert.ToString(m_flags));
			}
		}

		/// <summary>
		/// Call after the wave data changes, so DurSamples works from the new sample count.
		/// </summary>
		public void Changed() {
			m_durSamples = Wvm.CSamplesInWave(m_wave);
			SampleMgr.SamplesModified();
		}

		/// <summary>
		/// The wave must be closed when this runs, because the result rests on the count cached by
		/// Changed or SetDelay.
		/// </summary>
		public int DurSamples() {
			int durSamples;
			Debug.Assert(!m_wave.IsOpen);
			durSamples = m_durSamples;
			if (m_iEchoTime > 0 && m_iEchoRepeatCount > 0 &&
				durSamples > 0) {
				// The echo adds SamplesPerSec * bits * echoTime * repeatCount / 32000, computed in
				// long to avoid overflow. For example, 44100 samples/sec, 16 bits, time 10 and 3
				// repeats add 21168000/32000 = 661 samples.
				durSamples += (int)(
					(long)Wvm.SamplesPerSec() * Wvm.WaveOutBitsPerSample() *
					m_iEchoTime * m_iEchoRepeatCount / 32000);
			}
			return durSamples;
		}

		public int DurTicks() {
			return SeqMgr.TicksOfSamplesMap(DurSamples());
		}

		public int DurMsecs() {
			return (int)SeqMgr.MsecOfSamples(DurSamples());
		}

		public bool HasDelay() {
			return m_iEchoTime > 0 && m_iEchoRepeatCount > 0;
		}

		/// <summary>
		/// Both values are always stored, but the sample count is refreshed and SampleMgr notified
		/// only when either value differs.
		/// </summary>
		public void SetDelay(int iEchoTime, int iEchoRepeatCount) {
			int fDiffer;
			if (m_iEchoTime != iEchoTime ||
				m_iEchoRepeatCount != iEchoRepeatCount) {
				fDiffer = 1;
		} else {
				fDiffer = 0;
		}
			m_iEchoTime = (short)iEchoTime;
			m_iEchoRepeatCount = (short)iEchoRepeatCount;
			if (0 != fDiffer) {
				m_durSamples = Wvm.CSamplesInWave(m_wave);
				SampleMgr.SamplesModified();
			}			

		}

		public string GetPathRelative() {
			if (0 != (m_flags & SAMPFLAG_RelativePath)) {
				return m_pathRelative;
		} else {
				return m_wave.Path;
		}
	}

		public string GetPath() {
			if (0 != (m_flags & SAMPFLAG_RelativePath)) {
				// A relative path is resolved against the folder for created wave files, the same
				// folder SetPath measures against.
				return BaseFileUtil.MakeFullPath(m_pathRelative, Wvm.FolderForCreatedWavFiles());
			} else {
				return m_wave.Path;
			}
		}

		/// <summary>
		/// The RelativePath and GeneratedName bits are set only when the path lies relative to the
		/// created-files folder. The else branch clears just the RelativePath bit.
		/// </summary>
		public void SetPath(string pathParm) {
			string pathRel;
			m_wave.Path = pathParm;
			pathRel = BaseFileUtil.RelativePath(pathParm,
				Wvm.FolderForCreatedWavFiles());
			if (BaseFileUtil.IsRelativePath(pathRel)) {
				m_flags = (short)(m_flags | SAMPFLAG_RelativePath);
				m_pathRelative = pathRel;
				if (Wvm.IsGeneratedPath(pathRel)) {
					m_flags = (short)(m_flags | SAMPFLAG_GeneratedName);
				}
			} else {
				m_flags = (short)(m_flags & ~SAMPFLAG_RelativePath);
				m_pathRelative = "";
			}
		}

		public void SetReadOnly(bool fReadOnly) {
			if (fReadOnly)
				m_flags = (short)(m_flags | SAMPFLAG_ReadOnly);
			else
				m_flags = (short)(m_flags & ~SAMPFLAG_ReadOnly);
		}

		/// <summary>
		/// The wave file is deleted only when the read-only bit is clear and a path exists. The
		/// wave is unloaded in every case.
		/// </summary>
		public void DeleteSample() {
			string path;
			if (0 == ((m_flags & SAMPFLAG_ReadOnly) >> 2)) {
				path = GetPath();
				if (!string.IsNullOrEmpty(path)) {
					PageMgr.KillIfFileExists1(path);
				}
			}
			Wvm.WaveUnload(m_wave);
		}

		public bool AskToBreakLink() { //Returns false if break cancelled.
			string path;
			DialogResult res;
			short flags;

			path = GetPath();
			flags = m_flags;
			// The user is asked only when the sample is absolute or read-only and has a path. Yes
			// copies the wave to a relative file, No keeps the link, and Cancel returns false.
			if (0 == (flags & SAMPFLAG_RelativePath) ||
				0 != ((flags & SAMPFLAG_ReadOnly) >> 2)) {
				if (!string.IsNullOrEmpty(path)) {
					res = ErrMgr.MsgPrompt1(304, path, MessageBoxButtons.YesNoCancel);
					if (res == DialogResult.Yes) {
						CopyToRelativeFile("");
					} else if (res == DialogResult.Cancel) {
						return false;
					}
				}
			}
			return true;
		}

		public bool Play() {
			IEff eff;
			int hr;
			int cChan;
			ISrcWave srcWave;
			byte[] rgbProps;

			eff = null;
			// Playback is refused while recording or playback is running, and any open output is
			// closed first, with a 10-unit wait.
			if (RecPlay.IsPlaying()) {
				return false;
			}
			if (WOut.IsOpen()) {
				WOut.Close();
				PageMgr.WaitWithEvents(10);
			}
			try {
				if (m_wave != null && 0 < m_wave.CbData) {
					srcWave = (ISrcWave)m_wave;
					// With an echo set, a reverb effect wraps the wave. Its 7-byte property block
					// is encoded from the repeat count and echo time, and the effect becomes the
					// source that is played.
					if (HasDelay()) {
						//Apply reverb to sample
						WOut.PlayWave().CreateEff(0, out eff);
						if (null != eff) {
							hr = 0;
							rgbProps = new byte[7];
							DXUtil.EffReverbEncodeProps1(rgbProps, m_iEchoRepeatCount, m_iEchoTime);
							IntPtr rgb = InteropUtil.HandleOfRgb(rgbProps);
							hr = eff.LoadProps((int)rgb);
							hr = eff.SetSrcWave(srcWave);
							if (ErrMgr.MsgIfHresult(hr)) {
								return false;
							}
							srcWave = eff;//play through the reverb effect
						}
					}
					// Any pan other than 5 plays in two channels. Pan and volume are scaled by
					// 127/10, so the default volume 10 gives 127 and pan 5 gives 63.
					cChan = 1;
					if (5 != m_iPan) {
						cChan = 2;
					}
					RecPlay.StartPlayingMixedWave(srcWave, cChan,
						m_iPan * 127 / 10,
						m_iVol * 127 / 10);
					return true;
				}
			} catch (Exception e) {
				// Any exception is logged and Play returns false.
				LogUtil.LogExceptionUlc(1603, e);
			}
			return false;
		}

		public void UnloadSample() {
			Wvm.WaveUnload(m_wave);
		}
	}
}
