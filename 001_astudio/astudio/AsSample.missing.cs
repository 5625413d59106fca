using System;
using System.IO;
using AsBase;
using AsNative;

namespace astudio
{
	partial class AsSample
	{
		// Gives the sample its own copy of its wave file in the song folder (breaks a link to a shared file).
		public void CopyToRelativeFile(string name)
		{
			string pathSrc = GetPath();
			string pathDst = string.IsNullOrEmpty(name) ? Wvm.MakeWaveFullPath()
				: Path.Combine(Wvm.FolderForCreatedWavFiles(), name);
			try {
				File.Copy(pathSrc, pathDst, true);
			} catch (Exception e) {
				ErrMgr.MsgWarningEx(e, pathDst);
				return;
			}
			SetReadOnly(false);
			SetPath(pathDst);
			Wvm.LoadWavePath(m_wave, pathDst);
			Changed();
		}

		// Copies a .wav file, at the song's sample rate and at most MAX_SECS_PER_SAMPLE long, into
		// a new wave file of the sample.
		public bool ImportWavPath(string fullpath)
		{
			int ob = 0, cb = 0, cBits = 0, cRate = 0, cChannels = 0, iFormat = 0;
			if (!WaveConv.ReadWavHeader(fullpath, ref ob, ref cb, ref cBits, ref cRate, ref cChannels, ref iFormat, true))
				return false;
			double[] rgd = Wvm.ReadSamplesAs(fullpath, cChannels, Wvm.SamplesPerSec());
			if (rgd == null)
				return false;
			int cMax = MAX_SECS_PER_SAMPLE * Wvm.SamplesPerSec() * cChannels;
			if (rgd.Length > cMax) {
				ErrMgr.MsgWarning(306);
				Array.Resize(ref rgd, cMax);
			}
			if (!Wvm.NewWaveFile(m_wave, rgd, cChannels, cBits, Wvm.SamplesPerSec()))
				return false;
			SetPath(m_wave.Path);
			if (string.IsNullOrEmpty(m_name))
				m_name = Path.GetFileNameWithoutExtension(fullpath);
			Changed();
			return true;
		}

		// The rest of a link SaveSampleLink wrote in binary, after the name: path, vol, pan, echo flag,
		// echo repeat count / 18, echo time / 10, echo repeat count, echo time (low byte), flags.
		public void LoadSampleFromLink1(string strLink)
		{
			int cch = StrUtl.IffIn(strLink, 0), ich = cch + 1;
			if (strLink.Length < ich + 8)
				return;
			int iTime10 = StrUtl.IffIn(strLink, ich + 4) * 10, iTime = iTime10;
			for (int i = iTime10; i < iTime10 + 10; i++)
				if ((i & 0xff) == StrUtl.IffIn(strLink, ich + 6))
					iTime = i;
			LoadLink(StrUtl.Mid(strLink, 1, cch), (short) StrUtl.IffIn(strLink, ich), (short) StrUtl.IffIn(strLink, ich + 1),
				(short) StrUtl.IffIn(strLink, ich + 5), (short) iTime, (short) StrUtl.IffIn(strLink, ich + 7));
		}

		// One line of a sample set: "name","path",vol,pan,echo repeat count,echo time,flags
		public bool LoadSampleFromLinkCst(string szLine)
		{
			var rgsz = new System.Collections.Generic.List<string>();
			bool fQuoted = false;
			var sb = new System.Text.StringBuilder();
			foreach (char ch in szLine ?? "") {
				if (ch == '"')
					fQuoted = !fQuoted;
				else if (ch == ',' && !fQuoted) {
					rgsz.Add(sb.ToString());
					sb.Length = 0;
				} else
					sb.Append(ch);
			}
			rgsz.Add(sb.ToString());
			short iVol, iPan, cRepeat, iTime, flags;
			if (rgsz.Count != 7 || !short.TryParse(rgsz[2], out iVol) || !short.TryParse(rgsz[3], out iPan)
					|| !short.TryParse(rgsz[4], out cRepeat) || !short.TryParse(rgsz[5], out iTime)
					|| !short.TryParse(rgsz[6], out flags))
				return false;
			m_name = rgsz[0];
			LoadLink(rgsz[1], iVol, iPan, cRepeat, iTime, flags);
			return true;
		}

		void LoadLink(string pathLink, short iVol, short iPan, short cRepeat, short iTime, short flags)
		{
			m_iVol = iVol;
			m_iPan = iPan;
			m_iEchoRepeatCount = cRepeat;
			m_iEchoTime = iTime;
			string path = pathLink;
			if ((flags & SAMPFLAG_RelativePath) != 0)
				path = Path.Combine(Wvm.FolderForCreatedWavFiles(), path);
			if (!string.IsNullOrEmpty(path) && !Wvm.LoadWavePath(m_wave, path))
				ErrMgr.MsgWarningFileNotFound(path);
			m_flags = flags;
			m_pathRelative = ((flags & SAMPFLAG_RelativePath) != 0) ? pathLink : "";
			m_wave.Path = path;
			m_durSamples = Wvm.CSamplesInWave(m_wave);
		}

		// The path written into a link: relative to the song folder when the file is in it.
		public unsafe string PathLink(int* flagsSaveInOut)
		{
			return GetPathRelative() ?? "";
		}
	}
}
