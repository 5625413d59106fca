using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Latency
	{
		// The test song: the audio test signal for m_secDurAnalyze seconds and one second of silence,
		// then one slot per synth, each holding a note of m_iProg/m_iNote.
		static int MSEC_SLOT = 1000;
		static int MSEC_NOTE = 250;
		static double LEVEL_MIN = 0.01;		// what is quieter is noise
		static int m_iTrackRecording;

		// Replaces the song by the test song and records the sound card's output while the song
		// plays; TimerHook calls AnalyzeFinish once both have stopped. The settings the test
		// changes are kept for AnalyzeCleanup to restore. False if the test could not start.
		public bool AnalyzeStart()
		{
			if (!SeqMgr.FileNew())
				return false;
			m_flagsAnalyze |= LATFLAG_Analyzing;
			Rtas.Freeze();
			Core.UpdatesFreeze();
			m_flagsAnalyze |= LATFLAG_UpdatesFrozen;

			m_samplesPerSecondSave = Wvm.SamplesPerSec();
			m_bitsPerSampleSave = Wvm.WaveOutBitsPerSample();
			Wvm.SetWaveOutBitsPerSample(8 * cBytesPerSample);
			m_cChanAudio = Wvm.WaveOutChannels();

			// the latencies in force would shift what is played: they are 0 during the test
			int cSynths = SynthMgr.SynthCount();
			m_rgLatencySaveDuringTest = new int[cSynths + 1];
			for (int iSynth = 0; iSynth < cSynths; iSynth++)
			{
				m_rgLatencySaveDuringTest[iSynth] = SynthMgr.SynthOfIndex(iSynth).MsecLatency;
				if ((m_flagsAnalyze & LATFLAG_Midi) != 0)
					SynthMgr.SynthOfIndex(iSynth).MsecLatency = 0;
			}
			m_rgLatencySaveDuringTest[cSynths] = RegGetWaveOutLatency();
			if ((m_flagsAnalyze & LATFLAG_Audio) != 0)
				RegSetWaveOutLatency(0);

			bool fOk = true;
			if ((m_flagsAnalyze & LATFLAG_Audio) != 0)
			{
				Wave wave = null;
				int iTrack = WaveConv.InsertAudioTrack(m_cChanAudio == 2 ? 1 : 0, 8 * cBytesPerSample, ref wave);
				fOk = iTrack >= 0;
				if (fOk)
				{
					short[] rgiBuf = new short[Wvm.SamplesPerSec() * m_cChanAudio];	// one second
					FillBufWithTestSignal(rgiBuf);
					IntPtr hMem = InteropUtil.HandleOfRgs(rgiBuf, rgiBuf.Length);
					int cbWrote, iSec;
					for (iSec = 0; iSec < m_secDurAnalyze; iSec++)
						wave.Write((int)hMem, 0, out cbWrote);	// one second after the other
					InteropUtil.FreeHandleOfRgb(hMem);
					wave.CbData = (m_secDurAnalyze + 1) * rgiBuf.Length * cBytesPerSample;
					fOk = !ErrMgr.MsgIfHresult(wave.Save());
					Wvm.InvalidateWaveMix();
				}
			}
			if ((m_flagsAnalyze & LATFLAG_Midi) != 0)
			{
				for (int iSynth = 0; fOk && iSynth < cSynths; iSynth++)
				{
					if (!(fOk = SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList)))
						break;
					int iTrack = g.Tracks.Count();
					int ticks = TicksOfSynthTest(iSynth);
					TrkUtil.SetTrackSynth(iTrack, iSynth);
					TrkUtil.InsertMidiEvent(iTrack, 0, 0xC000, 0, m_iProg, 0);
					TrkUtil.InsertMidiEvent(iTrack, ticks, 0x9000, 0, m_iNote, 127);
					TrkUtil.InsertMidiEvent(iTrack, ticks + SeqMgr.TicksOfMsec(MSEC_NOTE), 0x8000, 0, m_iNote, 0);
					// all notes off where the slot ends, so that the song lasts to there
					TrkUtil.InsertMidiEvent(iTrack, ticks + SeqMgr.TicksOfMsec(MSEC_SLOT), 0xB07B, 0, 0, 0);
				}
			}

			// The recording source is the sound card's mix where it has one; else what reaches its
			// input is recorded, which needs the output wired to the input.
			int imlSrc = 0;
			string szMixerInput = MxlineUtil.GetNameOfMixerInputSource();
			if (!string.IsNullOrEmpty(szMixerInput) && szMixerInput != PageMgr.g_szNone)
				imlSrc = 1;
			if (fOk && imlSrc == 0 && Wvm.g_PlayCore == null && !m_fAlreadyWarnedSndCardInternalRouting)
			{
				m_fAlreadyWarnedSndCardInternalRouting = true;
				ErrMgr.MsgWarning0("The test records what the sound card plays through its input.\r\n"
					+ "If your sound card cannot record its own output, connect a stereo cable from its Line-Out jack to its Line-In jack.");
			}
			if (fOk && WaveConv.StartRecSoundcardMix(imlSrc, false, "",
					WaveConv.EncodePcmWfxFormat(m_cChanAudio, 8 * cBytesPerSample, Wvm.SamplesPerSec()),
					m_iVolSrcLatency, 8 * cBytesPerSample))
			{
				m_iTrackRecording = Core.TrackActive();
				m_flagsAnalyze |= LATFLAG_Recording;
				return true;
			}
			AnalyzeCleanup(null, false);
			return false;
		}

		// The song has played: the recording is analysed and the report shown.
		public void AnalyzeFinish()
		{
			m_flagsAnalyze &= ~LATFLAG_Recording;
			double[] rgdLatRpt = null;
			Wave wave = m_fCancelled ? null : Wvm.GetWaveOfTrack(m_iTrackRecording);
			if (wave != null)
				rgdLatRpt = LatencyReport(Wvm.ReadWave(wave), wave.Channels);
			AnalyzeCleanup(rgdLatRpt, true);
		}

		// where the note of a synth's slot starts
		static int TicksOfSynthTest(int iSynth)
		{
			int msecMidi = ((m_flagsAnalyze & LATFLAG_Audio) != 0) ? (m_secDurAnalyze * 1000 + MSEC_SLOT) : 0;
			return SeqMgr.TicksOfMsec(msecMidi + iSynth * MSEC_SLOT);
		}

		// The report TestEnded shows (LATRPT_ indices) of the recording rgd (cChan channels
		// interleaved) of the test song: latencies in msec, -1 where no sound was heard.
		static double[] LatencyReport(double[] rgd, int cChan)
		{
			int rate = Wvm.SamplesPerSec();
			int cSynths = SynthMgr.SynthCount();
			double[] rgdMono = new double[rgd.Length / cChan];
			for (int i = 0; i < rgdMono.Length; i++)
				for (int iChan = 0; iChan < cChan; iChan++)
					rgdMono[i] += rgd[i * cChan + iChan] / cChan;

			double[] rgdLatRpt = new double[LATRPT_FirstSynthLatency + cSynths];
			rgdLatRpt[LATRPT_SamplesPerSecond] = rate;
			rgdLatRpt[LATRPT_AudOutLatency] = -1;
			if ((m_flagsAnalyze & LATFLAG_Audio) != 0)
				AnalyzeTestSignal(rgdMono, Math.Min(rgdMono.Length, (m_secDurAnalyze * 1000 + MSEC_SLOT) * rate / 1000), rgdLatRpt);
			for (int iSynth = 0; iSynth < cSynths; iSynth++)
			{
				double msecNote = SeqMgr.MsecOfTicks(TicksOfSynthTest(iSynth));
				int iFirst = (int)(msecNote * rate / 1000), iLim = Math.Min(rgdMono.Length, iFirst + MSEC_SLOT * rate / 1000);
				double level = LevelOfSound(rgdMono, iFirst, iLim);
				int i = iFirst;
				while (i < iLim && Math.Abs(rgdMono[i]) <= level)
					i++;
				rgdLatRpt[LATRPT_FirstSynthLatency + iSynth] = (i < iLim) ? i * 1000.0 / rate - msecNote : -1;
			}
			return rgdLatRpt;
		}

		// The level that counts as sound in rgd[iFirst..iLim): an eighth of the loudest, and no
		// less than LEVEL_MIN.
		static double LevelOfSound(double[] rgd, int iFirst, int iLim)
		{
			double peak = 0;
			for (int i = Math.Max(0, iFirst); i < iLim; i++)
				peak = Math.Max(peak, Math.Abs(rgd[i]));
			return Math.Max(LEVEL_MIN, peak / 8);
		}

		// The test signal (FillBufWithTestSignal) in rgd[0..iLim): each second starts after 30 ms of
		// silence and flips its sign every 10 ms. The first start gives the Audio Out latency; the
		// widths between starts (1.0 second), silences and flips (0.01 second) are counted, with
		// those 1 ms off counted early (short) or late (long).
		static void AnalyzeTestSignal(double[] rgd, int iLim, double[] rgdLatRpt)
		{
			int rate = Wvm.SamplesPerSec();
			int cBlock = rate / 100, cTol = rate / 1000;
			double level = LevelOfSound(rgd, 0, iLim);
			int iSoundPrev = -1, iStartPrev = -1, iFlipPrev = -1, signPrev = 0;
			for (int i = 0; i < iLim; i++)
			{
				int sign = (rgd[i] > level) ? 1 : (rgd[i] < -level) ? -1 : 0;
				if (sign == 0)
					continue;
				if (iSoundPrev < 0 || i - iSoundPrev > 2 * cBlock)
				{
					if (iStartPrev < 0)
						rgdLatRpt[LATRPT_AudOutLatency] = i * 1000.0 / rate;
					else
					{
						CountWidth(rgdLatRpt, i - iStartPrev, rate, cTol, LATRPT_cShortW2);
						CountWidth(rgdLatRpt, i - iSoundPrev, 3 * cBlock, cTol, LATRPT_cShortW1);
						rgdLatRpt[LATRPT_SumSamplesWidthSecond] += i - iStartPrev;
						rgdLatRpt[LATRPT_CCSamplesWidthSecond] += 1;
					}
					iStartPrev = iFlipPrev = i;
				}
				else if (sign != signPrev)
				{
					CountWidth(rgdLatRpt, i - iFlipPrev, cBlock, cTol, LATRPT_cShortW0);
					rgdLatRpt[LATRPT_CCSamplesWidthHsec] += 1;
					iFlipPrev = i;
				}
				signPrev = sign;
				iSoundPrev = i;
			}
		}

		// A width more than cTol off its nominal counts at iRptShort (short) or the index after it (long).
		static void CountWidth(double[] rgdLatRpt, int width, int widthNominal, int cTol, int iRptShort)
		{
			if (width < widthNominal - cTol)
				rgdLatRpt[iRptShort] += 1;
			else if (width > widthNominal + cTol)
				rgdLatRpt[iRptShort + 1] += 1;
		}
	}
}
