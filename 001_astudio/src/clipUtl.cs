using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio {

public sealed class ClipUtl {
	public static String SZ_SeqClip_mid="SeqClip.mid";

	// Clipboard replacement for Sequence copy/paste. (Since Windows won't let
	// us have large clipboards.)
	public static sbyte CLIPSEQ_Uninit=0;
	public static sbyte CLIPSEQ_Cached=1;
	public static sbyte CLIPSEQ_Dirty=2;
	public static int m_iTrackLastCopy;
	public static int m_ticksPerQNoteClipboard;
	public static sbyte m_stateSeqClipboard;
	public static System.DateTime m_datetimeSeqSaved=DateTime.MinValue;

	static AsNative.MidiSequence m_seqClipboard;

	public static AsNative.MidiSequence Seq() {
		return m_seqClipboard;
	}
	public static int ITrackLastCopy() {
		return m_iTrackLastCopy;
	}
	public static int TicksPerQNoteClipboard() {
		return m_ticksPerQNoteClipboard;
	}

	public static void SetTicksPerQNoteClipboard(int ticksPerQNote) {
		m_ticksPerQNoteClipboard=ticksPerQNote;
	}

	public static void Init() {
		m_seqClipboard=null;
		m_stateSeqClipboard=CLIPSEQ_Uninit;
	}
	public static void Term() {
		PageMgr.ReleaseComObject(m_seqClipboard);
		m_seqClipboard=null;
	}

	public static int ClipboardDurationTicks() {
		int duration;
		m_seqClipboard.Duration(1, out duration);
		return duration;
	}

	//! \return Maximum allowable clipboard size, depending on the amount of physical memory.
	public static int WaveCbCopyMax() {
		// 5 MB by default, and 10 MB above 256 MB of physical memory. The size doubles again above
		// 1 GB and above 2 GB, so it reaches 40 MB at most.
		int cb=(5*1024*1024);
		if (MDI.g_memCkbPhys > 256*1024)
			cb=(10*1024*1024);
		if (MDI.g_memCkbPhys > 1024*1024)
			cb*=2;
		if (MDI.g_memCkbPhys > 2*1024*1024)
			cb*=2;
		return cb;
	}


	public static bool WaveClipPaste(AsNative.Wave wave, int obPaste, long cbMax, int flags) {
		if (wave==null)
			return false;
		// The temporary wave must be empty, have no path and differ from the target, because the
		// channel conversion below overwrites it.
		AsNative.Wave waveClp=Wvm.g_rgWave[Wvm.g_iwaveTmp0];
		if (wave==waveClp || waveClp.CbData!=0 || !string.IsNullOrEmpty(waveClp.Path)) {
			ErrMgr.DebugAssertFalseUlc(1164);
			ErrMgr.MsgInternalErr(44);
			return false;
		}
		short wBitsPerSample=0;
		int nSamplesPerSec=0;
		int cb=0;
		short wChannels=0;
		int hr=wave.ClipAttrs(ref wBitsPerSample, ref wChannels, ref nSamplesPerSec, ref cb);
		// On this result only a warning is shown, and the method returns false without pasting.
		if (hr==unchecked((int)0x80041017))	// clipboard still being prepared, probably we've been called recursively. Wait till later.
			ErrMgr.MsgWarning(520);
		else if (!ErrMgr.MsgIfHresult(hr)) {
			if (wave.Channels!=wChannels) {
				// Match the channel count by pasting the clipboard into the temporary wave,
				//  converting it there and copying it back to the clipboard.
				Wvm.WaveUnload(waveClp);
				waveClp.Channels=wChannels;	// convert format of a wave
				int cbClp=WaveClipCb(wave);

				int bitsPerSample=waveClp.BitsPerSample;

				// Scale the clipboard byte count by the ratio of the temporary wave's sample width
				// to the clipboard's. For example, 1000 bytes of 8-bit data become 2000 bytes at
				// 16 bits.
				int cbPaste=cbClp*bitsPerSample/wBitsPerSample;
				Wvm.WaveSetCb(waveClp, cbPaste);
				hr=waveClp.ClipPaste(0);

				if (!Wvm.ConvertWaveStereoMono(waveClp, wave.Channels, true))
					return false;
				// Give the wave back to the clipboard in the new channel count.
				string pathWaveTmp=waveClp.Path;
				// The clipboard's byte count scales with the channel count. For example, 4000
				// bytes of stereo data become 2000 bytes when converted to mono.
				cb=(int)((long)wave.Channels*cbPaste/wChannels);	// new clipboard size
				WaveClipCopy(waveClp, 0, waveClp.CbData);
				Wvm.WaveUnload(waveClp);
				FileUtil.KillIfFileExists(pathWaveTmp);
			}
			if (wave.CbData<=obPaste)  // no old data to overlap
				flags&=~7;  // mixing with empty space is silly
			int cbSetData=obPaste+cb;
			// The wave only grows when flag bit 0 is clear and the paste would reach past the
			// current end.
			if ((flags&1)==0 && wave.CbData<cbSetData)
				hr=wave.SetCbData(cbSetData);
			if (hr==0) {
				hr=wave.SetPosition(obPaste/Wvm.BytesPerSample(wave));
				if (hr==0) {
					hr=wave.ClipPaste(flags);
					if (hr==0)
						return true;
				}
			}
			if (hr==unchecked((int)0x80041023)) {
				if (Wvm.SamplesPerSec()!=nSamplesPerSec)
					ErrMgr.MsgWarning2(493, Wvm.AudioQualityName(nSamplesPerSec, wBitsPerSample, 0), Wvm.AudioQualityName(Wvm.SamplesPerSec(), wave.BitsPerSample, 0));
				else {
					ErrMgr.DebugAssertFalseUlc(1165);
					ErrMgr.MsgIfHresult(hr);
				}
			} else if (ErrMgr.IsHresultOutOfMemory(hr))
				ErrMgr.MsgWarning(333);
			else
				ErrMgr.MsgIfHresult(hr);
			// After a failed paste, the wave is cut back to cbMax if it grew past it.
			if (wave.CbData>cbMax)
				Wvm.WaveSetCb(wave, (int)cbMax);
		}
		return false;
	}

	public static void WaveClipCopy(Wave wave, int ob, int cb) {
		ErrMgr.MsgIfHresult(wave.ClipCopy(ob, cb));
	}

	public static void ClearClipboard(int iTrackActive) {
		int iTrack=iTrackActive;
		
		if (g.HSnd!=null && g.Seq!=null && Wvm.g_rgWave!=null && Wvm.g_rgWave[Wvm.g_iwaveTmp0]!=null) {
			int hr;
			if (m_seqClipboard==null)
				hr=g.HSnd.CreateSequence(out m_seqClipboard);
			// The clipboard sequence is forced to exactly one track before it is erased.
			while (m_seqClipboard.Tracks.Count()<1)
				m_seqClipboard.Tracks.AddAt(-1, out hr);
			while (m_seqClipboard.Tracks.Count()>1)
				m_seqClipboard.Tracks.Remove(1);
			if (m_seqClipboard!=null && m_seqClipboard.Tracks!=null && m_seqClipboard.Tracks.Count()==1) {
				// Copying an empty range from the temporary wave clears any wave clipboard
				// content, so only one kind of clipboard data is present.
				ErrMgr.MsgIfHresult(Wvm.g_rgWave[Wvm.g_iwaveTmp0].ClipCopy(0, 0));
				m_seqClipboard.Tracks[1].EraseTrack();
				// Any active track index other than 1 falls back to 1, since the clipboard has
				// only one track here.
				if (iTrackActive<1 || iTrackActive>1)
					iTrack=1;
				m_iTrackLastCopy=iTrack;
				// Keep the clipboard's time division equal to the sequence's.
				m_seqClipboard.TimeDivision=g.Seq.TimeDivision;
				m_ticksPerQNoteClipboard=g.Seq.TimeDivision;
				m_stateSeqClipboard=CLIPSEQ_Dirty;  // state
			}
		}
	}
	public static void ClearClipboard1(int cTracks, int iTrackActive) {
		if (g.HSnd!=null && g.Seq!=null && Wvm.g_rgWave!=null && Wvm.g_rgWave[Wvm.g_iwaveTmp0]!=null) {
			// MIDI sequence (if copying track.)
			if (cTracks!=0 || iTrackActive==-1) {
			int iTrack, hr;
			if (m_seqClipboard==null)
				hr=g.HSnd.CreateSequence(out m_seqClipboard);
			// Tracks are added or removed until the count equals cTracks, and tracks are removed
			// from index 1 onward.
			while (m_seqClipboard.Tracks.Count()<cTracks)
				m_seqClipboard.Tracks.AddAt(-1, out hr);
			while (m_seqClipboard.Tracks.Count()>cTracks)
				m_seqClipboard.Tracks.Remove(1);
			if (m_seqClipboard!=null && m_seqClipboard.Tracks!=null && m_seqClipboard.Tracks.Count()==cTracks) {
				ErrMgr.MsgIfHresult(Wvm.g_rgWave[Wvm.g_iwaveTmp0].ClipCopy(0, 0));
				for (iTrack=1; iTrack<=cTracks; ++iTrack)
					m_seqClipboard.Tracks[iTrack].EraseTrack();
				if (iTrackActive<1 || iTrackActive>cTracks)
					iTrackActive=1;
				m_iTrackLastCopy=iTrackActive;
				// Keep the clipboard's time division equal to the sequence's.
				m_seqClipboard.TimeDivision=g.Seq.TimeDivision;
				m_ticksPerQNoteClipboard=g.Seq.TimeDivision;
				m_stateSeqClipboard=CLIPSEQ_Dirty;  // state
			}
		}
		}
	}
	
	// returns the active block of the clipboard (after checking that m_iTrackLastCopy is valid)
	public static AsNative.ITrack ClipboardTrackActive() {
		int iTrack=1;
		// With one track, index 1 is always used. With more tracks, an out-of-range last-copy
		// index is reset to 1.
		if (m_seqClipboard.Tracks.Count()>1) {
			if (m_iTrackLastCopy<1 || m_iTrackLastCopy>m_seqClipboard.Tracks.Count())
				m_iTrackLastCopy=1;
			iTrack=m_iTrackLastCopy;
		}
		return m_seqClipboard.Tracks[iTrack];
	}
	
	// \param fActiveTrackOnly Limits the search to the clipboard's current track.
	// \return true if there is any message in the selected region(s).
	public static bool ClipboardHasMidiData([MarshalAs(UnmanagedType.U1)]bool fActiveTrackOnly) {
		if (m_seqClipboard==null)
			return false;
		if (m_seqClipboard.Tracks.Count()<=0)
			return false;

		MidiEvent ev=null;
		int fkind;
		if (fActiveTrackOnly) {
			AsNative.ITrack tr=ClipboardTrackActive();
			if (tr==null)
				return false;	// No track = no data
			int hr=tr.FirstEvent(out ev);
			// An event kind of 65535 counts as no data.
			if (hr==0 && ev.GetKind(out fkind)!=65535)
				return true;	// Found data on current track
		}
		else {
			if (m_seqClipboard.Tracks.Count()>1) {
				int iTrack;
				for (iTrack=SeqMgr.g_fHideTrack1+1; iTrack<=m_seqClipboard.Tracks.Count(); ++iTrack) {
					int hr;
					if ((hr=m_seqClipboard.Tracks[iTrack].FirstEvent(out ev))==0 && ev.GetKind(out fkind)!=65535)
						return true;	// Found it
				}
			}
		}
		return false;
	}

	public static int WaveClipCb(AsNative.Wave wave) {
		int cb=0;
		try {
			cb=wave.ClipCb;
		} catch(SystemException excep) {
			// These exceptions are treated as an empty clipboard, so they report 0 bytes instead
			// of showing an error.
			if (excep is AccessViolationException || excep is UnauthorizedAccessException)
				cb=0;
			else
				ErrMgr.ShowExceptionUlc(9508, excep);
		}
		return cb;
	}

	public static void NotifyAppActivated([MarshalAs(UnmanagedType.U1)]bool fActivated) {
		int erc=0;

		if (g.State()==StateFlags.STATE_EDIT) {   // avoid operations during rude states
			if (m_seqClipboard==null)
				ClearClipboard1(1, Core.TrackActive());
			if (string.IsNullOrEmpty(m_seqClipboard.Path)) {
				m_seqClipboard.Path=ShellUtil.GetAppDataPath(SZ_SeqClip_mid);
			}
			try {
				if (fActivated) {  // Activated: reload the clipboard file if it was saved after our last save
					if (File.Exists(m_seqClipboard.Path)) {  // does file exist?
						DateTime dtm=File.GetLastWriteTime(m_seqClipboard.Path);
						// The file is only reloaded when it was written after this instance last
						// saved or loaded it.
						if (DateTime.Compare(dtm, m_datetimeSeqSaved)>0) {	// file has been modified since we last saved it
							ClearClipboard1(0, -1);
							int retries=10;
							// The file is retried up to nine times, with a 5 ms wait each time,
							// while the load fails with a sharing violation.
							while (--retries>0 && (erc=m_seqClipboard.Load())==unchecked((int)0x80070020))
								PageMgr.WaitIgnoreEvents(5);

							if (erc!=0)
								ClearClipboard1(0, -1);	// problem reading file
							else {
								m_ticksPerQNoteClipboard=m_seqClipboard.TimeDivision;
								m_datetimeSeqSaved=dtm;
							}
						}
					}
					m_stateSeqClipboard=CLIPSEQ_Cached;
				}
				else if (m_stateSeqClipboard == CLIPSEQ_Dirty) {  // Case: Deactivating. Save the clipboard if it's dirty.
					// A clipboard of zero length is saved by deleting the file, so other instances
					// do not load stale content.
					if (ClipboardDurationTicks()<=0)	// client cleared the sequence
						FileUtil.KillIfFileExists(m_seqClipboard.Path);
					else {
						erc=m_seqClipboard.Save();
						// The file's write time is recorded so that this instance does not reload
						// its own save when activated.
						m_datetimeSeqSaved=File.GetLastWriteTime(m_seqClipboard.Path);
						m_stateSeqClipboard=CLIPSEQ_Uninit;
					}
				}
			} catch(System.SystemException excep) {
				LogUtil.LogExceptionUlc(9228, excep);
			}
		}
	}

	public static void CopyTextToClipboard(String s) {
		try {
			// This keeps the data after exit and tries 3 times, 10 ms apart.
			Clipboard.SetDataObject(s, true, 3, 10);
		} catch (Exception e) {   // the clipboard may be held by another application
			ErrMgr.ShowExceptionUlc(9533, e);
		}
	}
}
}
