/*
 * Keeps a fixed pool of sample objects, one for each wave-table slot reserved for samples, and
 * treats the first m_cSamples entries as in use. Init builds the pool once. AddSample claims the
 * next free slot, and UnloadSample removes a slot by shifting the later samples and waves down one
 * place, which keeps the used entries contiguous. Song load and save carry sample links as
 * sequencer-specific events of kind 12 on track 1, and a sample set file holds one link per line
 * after a header line. SamplesModified and the m_fIgnoreModified guard tie edits to the wave mix
 * and the song's modified flag. TrackSampleVolumeUnits and SeqSampleVolumeUnits cache the peak
 * volume of overlapping sample references for mixing.
 */
using System;
using AsBase;
using AsNative;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;


namespace astudio
{
    public sealed partial class SampleMgr
    {
        /// <summary>
        /// Bit tested in the flags passed to FillSamples; the static constructor sets it to 1.
        /// </summary>
        public static int FLAG_FILL_SAMPLES_IncludeNone;
        /// <summary>
        /// Lowest note number that ISampleOfINote maps to a sample; the static constructor sets it
        /// to 0x62 (98).
        /// </summary>
        public static int INOTE_SAMPLE_MIN;
        public static int NULL_WAVE;
        /// <summary>
        /// First-line headers of a sample set file; LoadSampleSet accepts a file only when its
        /// first line equals STR_MAGIC_ASL_2.
        /// </summary>
        public static string STR_MAGIC_ASL_1;
        public static string STR_MAGIC_ASL_2;
        /// <summary>
        /// Sized to Wvm.g_cWaveSample; entry i is paired with wave Wvm.g_iwaveSample0 + i, and only
        /// indices below m_cSamples are in use.
        /// </summary>
        private static AsSample[] m_rgSamples;
        /// <summary>
        /// Per-sample mix handles read by DynMixSample; the static constructor sets it to null, and
        /// DynMixSample does nothing while it is null.
        /// </summary>
        private static int[] m_rghMixWavDyn;
        /// <summary>
        /// Number of leading pool entries in use; AddSample raises it and UnloadSample lowers it.
        /// </summary>
        private static int m_cSamples;
        /// <summary>
        /// While true, SamplesModified does nothing, so bulk loads and unloads don't mark the song
        /// as changed.
        /// </summary>
        private static bool m_fIgnoreModified;
        /// <summary>
        /// While false, SeqSampleVolumeUnits recomputes its total instead of returning the cached
        /// sum; InvalidateSamples clears it.
        /// </summary>
        private static bool m_fMixedSamplesUpToDate;
        /// <summary>
        /// Set by SamplesModified and cleared by SaveSongSamples; it makes a save rewrite the
        /// sample events even when no save flags are passed.
        /// </summary>
        private static bool m_fSamplesModified;
        private static bool m_fMixedAtLeastOneSample;
        /// <summary>
        /// Set when SamplePlay starts playback and cleared by SampleDonePlaying.
        /// </summary>
        private static bool m_fPlayingSample;
        /// <summary>
        /// Track whose result is held in m_cVolUnitsCache; 0 means no track is cached, because
        /// tracks are numbered from 1.
        /// </summary>
        private static int m_iTrackVolUnitsCache;
        private static int m_cVolUnitsCache;
        /// <summary>
        /// Sum over the enabled tracks, cached by SeqSampleVolumeUnits.
        /// </summary>
        private static int m_cVolUnitsCacheAllSamples;

        public static int SampleCount()
        {
            return m_cSamples;
        }

        /// <summary>
        /// Must run before any other method indexes m_rgSamples. It creates and binds a sample for
        /// every slot but leaves the count at zero, so no slot is in use yet.
        /// </summary>
        public static void Init()
        {
            Profile.FuncEnter(21);
            m_fPlayingSample = false;
            m_fSamplesModified = false;
            m_rgSamples = new AsSample[Wvm.g_cWaveSample];
            m_cSamples = 0;
            for (int i = 0; i < Wvm.g_cWaveSample; i++)
            {
                m_rgSamples[i] = new AsSample();
                m_rgSamples[i].Init();
                m_rgSamples[i].SetWave(Wvm.g_rgWave[Wvm.g_iwaveSample0 + i]);
            }
            Profile.FuncExit(21);
        }

        /// <summary>
        /// For an index outside the used range it raises a debug assertion and returns null, so
        /// callers that dereference the result need a valid index.
        /// </summary>
        public static AsSample Sample(int iSample)
        {
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                return m_rgSamples[iSample];
            }
            ErrMgr.DebugAssertFalseUlc(1922);
            return null;
        }

        /// <summary>
        /// Invalidates the wave mix and marks both the sequence and the samples modified, so the
        /// next save rewrites the sample links.
        /// </summary>
        public static void SamplesModified()
        {
            if (!m_fIgnoreModified)
            {
                Wvm.InvalidateWaveMix();
                SeqMgr.SetSeqModified();
                m_fSamplesModified = true;
            }
        }

        /// <summary>
        /// Resetting the cached track to 0 forces TrackSampleVolumeUnits to recompute on its next
        /// call for any track.
        /// </summary>
        public static void InvalidateSamples()
        {
            m_fMixedSamplesUpToDate = false;
            m_iTrackVolUnitsCache = 0;
        }

        /// <summary>
        /// Converts the sample's length in audio samples to ticks through the sequencer's
        /// sample-to-tick map; returns 0 after an assertion for an invalid index.
        /// </summary>
        public static int SampleDurTicks(int iSample)
        {
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                return SeqMgr.TicksOfSamplesMap(Sample(iSample).DurSamples());
            }
            ErrMgr.DebugAssertFalseUlc(19256, iSample, m_cSamples);
            return 0;
        }

        /// <summary>
        /// The rate may change only if every loaded wave (nonzero data size) already runs at
        /// iQualityNew; empty slots never block. For example, one loaded wave at 44100 with
        /// iQualityNew 22050 returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CanChangeSampleRate(int iQualityNew)
        {
            if (Wvm.g_rgWave != null)
            {
                for (int i = 0; i < Wvm.g_cWaveSample; i++)
                {
                    if (Wvm.g_rgWave[Wvm.g_iwaveSample0 + i].CbData != 0 && Wvm.g_rgWave[Wvm.g_iwaveSample0 + i].SamplesPerSecond != iQualityNew)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only empty slots take the current device rate and loaded waves keep theirs, which is why
        /// CanChangeSampleRate must pass first.
        /// </summary>
        public static void UpdateSampleRate()
        {
            for (int i = 0; i < Wvm.g_cWaveSample; i++)
            {
                if (Wvm.g_rgWave[Wvm.g_iwaveSample0 + i].CbData == 0)
                {
                    Wvm.g_rgWave[Wvm.g_iwaveSample0 + i].SamplesPerSecond = Wvm.SamplesPerSec();
                }
            }
        }

        /// <summary>
        /// Applies to every slot in the pool, used or not, with the device id narrowed to short.
        /// </summary>
        public static void SetSampleWaveDevIdIn(int iDev)
        {
            for (int i = 0; i < Wvm.g_cWaveSample; i++)
            {
                Wvm.g_rgWave[Wvm.g_iwaveSample0 + i].SetDevIdIn((short)iDev);
            }
        }

        /// <summary>
        /// The add-in handler, when present, sets the limit; without it the limit is 2.
        /// </summary>
        public static int SampleMax()
        {
            if (null != AddinMgr.g_handlerMAudio1)
            {
                return (int)AddinMgr.g_handlerMAudio1.SampleMax();
            }
            return 2;
        }

        /// <summary>
        /// Reads each kind-12 sequencer-specific event on track 1 in order and loads its link. The
        /// saved modified flag and m_fIgnoreModified keep the loading from marking the song
        /// changed. It stops at the sample limit after a warning, when the load is cancelled, or
        /// when no events remain.
        /// </summary>
        public static void LoadSongSamples()
        {
            AsNative.MidiEvent ev = null;
            if (g.Tracks.Count() >= 1)
            {
                m_fIgnoreModified = true;
                bool fModified = SeqMgr.IsSeqModified();
                ev = null;
                // The event is passed by ref, so each call advances it to the next matching event,
                // or sets it to null at the end.
                TrkUtil.NextSeqSpecificEvent(1, ref ev, 12);
                if (ev != null)
                {
                    do
                    {
                        // Re-read on every pass, and compared with the count, which grows as each
                        // link is loaded.
                        int cSampleMax = SampleMax();
                        if (m_cSamples >= cSampleMax)
                        {
                            if (null == AddinMgr.g_handlerMAudio1)
                            {
                                ErrMgr.MsgWarning0("This song contains more samples than can be played by Anvil Studio " +
                                    "without the optional Multi-Audio 1/8 Accessory.\r\n\r\n" +
                                    "Multi-Audio 1/8 allows you to add 15 samples.\r\n" +
                                    "Multi-Audio 8/16 allows you to add 30 samples.\r\n\r\n" + PageMgr.SelectCatalogFromView());
                            }
                            else
                            {
                                ErrMgr.MsgWarning0("This song contains more samples than can be played by Anvil Studio " +
                                    "without the optional Multi-Audio 8/16 Accessory.\r\n\r\n" + PageMgr.SelectCatalogFromView());
                            }
                            break;
                        }
                        string szLine = TrkUtil.EvStringParm(ev);
                        // Saved events are TrkUtil.SeqSpecific(12) followed by the link, so only
                        // the part from position 3 on, as StrUtl.Mid takes it, is passed as the
                        // link.
                        AsSample.LoadSampleFromLink(StrUtl.Mid(szLine, 3, szLine.Length - 3));
                        if (SeqMgr.IsLoadSongCancelled())
                        {
                            break;
                        }
                        TrkUtil.NextSeqSpecificEvent(1, ref ev, 12);
                    }
                    while (ev != null);
                }
                // Restores the flag read before loading, so loading alone leaves the song's
                // modified state as it was.
                SeqMgr.SetSeqModifiedTo(fModified);
                m_fIgnoreModified = false;
            }
        }

        /// <summary>
        /// Rewrites the links only if the samples changed or the caller passed nonzero flags. Old
        /// kind-12 events are deleted first unless the performer is active. The samples are then
        /// walked from last to first, and each link is inserted at the start of track 1, so the
        /// track ends up in index order, which LoadSongSamples relies on. For example, with samples
        /// 0, 1 and 2, inserting 2, then 1, then 0 leaves 0, 1, 2. Each sample receives
        /// flagsSaveInOut and may update it.
        /// </summary>
        unsafe public static void SaveSongSamples(int* flagsSaveInOut)
        {
            Profile.FuncEnter(59);
            if (m_fSamplesModified || *flagsSaveInOut != 0)
            {
                bool fModified = SeqMgr.IsSeqModified();
                if (!Performer.IsActive())
                {
                    TrkUtil.DeleteAllSeqSpecificEvents(1, 12);
                }
                int iSample = m_cSamples - 1;
                if (iSample >= 0)
                {
                    do
                    {
                        AsSample sample;
                        if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
                        {
                            sample = m_rgSamples[iSample];
                        }
                        else
                        {
                            ErrMgr.DebugAssertFalseUlc(1922);
                            sample = null;
                        }
                        // An empty link means no event is written for that sample.
                        string linkString = sample.SaveSampleLink(flagsSaveInOut, 1);
                        if (!string.IsNullOrEmpty(linkString) && !Performer.IsActive())
                        {
                            string evg = TrkUtil.SeqSpecific(12) + linkString;
                            TrkUtil.InsertSeqSpecificEventStartOfTrack(1, evg);
                        }
                        iSample--;
                    }
                    while (iSample >= 0);
                }
                // Restores the saved flag, so the event edits made by saving don't by themselves
                // mark the song modified.
                SeqMgr.SetSeqModifiedTo(fModified);
                m_fSamplesModified = false;
            }
            Profile.FuncExit(59);
        }

        /// <summary>
        /// Removes the same kind-12 events on track 1 that SaveSongSamples writes.
        /// </summary>
        public static void DeleteSongSamples()
        {
            TrkUtil.DeleteAllSeqSpecificEvents(1, 12);
        }

        /// <summary>
        /// Always removes the last used sample, so UnloadSample never has used entries above it to
        /// shift. The ignore flag makes any SamplesModified call during the loop a no-op.
        /// </summary>
        public static void UnloadSamples()
        {
            Profile.FuncEnter(26);
            Wvm.InvalidateWaveMix();
            m_fIgnoreModified = true;
            if (m_cSamples > 0)
            {
                do
                {
                    UnloadSample(m_cSamples - 1);
                }
                while (m_cSamples > 0);
            }
            m_fIgnoreModified = false;
            Profile.FuncExit(26);
        }

        /// <summary>
        /// Replaces all samples with those listed in a set file. After the header line, each line
        /// is one link, loaded into a new slot until the end of the file or the sample limit. A
        /// line that fails to load gives back its slot by lowering the count and ends reading. Any
        /// exception shows a warning with the path and closes the reader.
        /// </summary>
        public static void LoadSampleSet(string fullpath)
        {
            StreamReader reader = null;
            Exception e = null;
            try
            {
                reader = new StreamReader(fullpath);
                string szLine = reader.ReadLine();
                if (StrUtl.StrEqualInvCulture(STR_MAGIC_ASL_2, szLine))
                {
                    // Unloading happens only after the header matches, so a wrong file leaves the
                    // current samples in place.
                    SampleMgr.UnloadSamples();
                    while (!reader.EndOfStream )
                    {
                        if (m_cSamples < SampleMax())
                        {
                            int sampleIndex = SampleMgr.AddSample("");
                            szLine = reader.ReadLine();
                            if (!SampleMgr.Sample(sampleIndex).LoadSampleFromLinkCst(szLine))
                            {
                                m_cSamples--;
                                ErrMgr.MsgWarning0("Error: This file was not created by the Save Set button.");
                                break;
                            }
                            continue;
                        }
                        break;
                    }
                }
                else
                {
                    ErrMgr.MsgWarning0("Error: This file was not created by the Save Set button.");
                }
                reader.Close();
            }
            catch (Exception e1)
            {
                e = e1;
                ErrMgr.MsgWarningEx(e, fullpath);
                if (reader != null)
                {
                    reader.Close();
                }
            }
            PageMgr.Dispose(reader);
        }

        /// <summary>
        /// Claims the slot at index m_cSamples, using the same limit as SampleMax, and returns -1
        /// after an assertion when full; for example, with the limit at 2 and two in use it returns
        /// -1. The pooled object is reinitialized and rebound to wave g_iwaveSample0 + iSample,
        /// because UnloadSample moves objects between slots.
        /// </summary>
        public static int AddSample(string name)
        {
            int iSample = m_cSamples;
            int cSampleMax;
            if (null != AddinMgr.g_handlerMAudio1)
            {
                cSampleMax = (int)AddinMgr.g_handlerMAudio1.SampleMax();
            }
            else
            {
                cSampleMax = 2;
            }
            if (iSample < cSampleMax)
            {
                // The count is raised before the lookup, because the lookup accepts only indices
                // below m_cSamples.
                m_cSamples++;
                AsSample sample;
                if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
                {
                    sample = m_rgSamples[iSample];
                }
                else
                {
                    ErrMgr.DebugAssertFalseUlc(1922);
                    sample = null;
                }
                sample.Init();
                sample.SetWave(Wvm.g_rgWave[Wvm.g_iwaveSample0 + iSample]);
                sample.SetName(name);
                return iSample;
            }
            ErrMgr.DebugAssertFalseUlc(1921);
            return -1;
        }

        /// <summary>
        /// If the import fails, the slot just claimed is unloaded again, so the count is unchanged
        /// and -1 is returned.
        /// </summary>
        public static int ImportWavPath(string fullpath)
        {
            int iSample = AddSample("");
            if (iSample >= 0)
            {
                AsSample sample;
                if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
                {
                    sample = m_rgSamples[iSample];
                }
                else
                {
                    ErrMgr.DebugAssertFalseUlc(1922);
                    sample = null;
                }
                if (!sample.ImportWavPath(fullpath))
                {
                    UnloadSample(iSample);
                    iSample = -1;
                }
            }
            return iSample;
        }

        /// <summary>
        /// Every later sample and wave in the whole pool moves down one place, and the removed
        /// sample and its wave go to the last slot, so the pool keeps all its objects. Changed is
        /// called on each moved entry whose new index is below the count, which is read before the
        /// count is lowered. An index of -1 is ignored; other indices are used without a range
        /// check.
        /// </summary>
        public static void UnloadSample(int iSample)
        {
            if (iSample != -1)
            {
                AsSample sampleRemoved = m_rgSamples[iSample];
                Wave wave = Wvm.g_rgWave[Wvm.g_iwaveSample0 + iSample];
                for (int i = iSample; i < (Wvm.g_cWaveSample - 1); i++)
                {
                    AsSample sample = m_rgSamples[i + 1];
                    m_rgSamples[i] = sample;
                    Wave waveNext = Wvm.g_rgWave[(i + Wvm.g_iwaveSample0) + 1];
                    Wvm.g_rgWave[Wvm.g_iwaveSample0 + i] = waveNext;
                    if (i < m_cSamples)
                    {
                        AsSample sampleMoved;
                        if (i >= 0 && i < m_cSamples && i < Wvm.g_cWaveSample)
                        {
                            sampleMoved = m_rgSamples[i];
                        }
                        else
                        {
                            ErrMgr.DebugAssertFalseUlc(1922);
                            sampleMoved = null;
                        }
                        sampleMoved.Changed();
                    }
                }
                m_rgSamples[Wvm.g_cWaveSample - 1] = sampleRemoved;
                // g_cWaveSample + g_iwaveSample0 - 1 is the wave-table index of the last sample
                // slot.
                int iwaveOffset = Wvm.g_iwaveSample0 - 1;
                Wvm.g_rgWave[Wvm.g_cWaveSample + iwaveOffset] = wave;
                Wvm.WaveUnload(wave);
                m_cSamples--;
                // The loop manager is told of the deletion only while the performer is inactive.
                if (!Performer.IsActive())
                {
                    LoopMgr.SampleDeleted(iSample);
                }
            }
        }

        /// <summary>
        /// Returns the wave held by the sample object, which AddSample and Init bind to the
        /// wave-table entry of its slot.
        /// </summary>
        public static Wave WaveOfSample(int iSample)
        {
            AsSample sample;
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                sample = m_rgSamples[iSample];
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1922);
                sample = null;
            }
            return sample.Wave();
        }

        /// <summary>
        /// Indices at or past the count give an empty string instead of an assertion.
        /// </summary>
        public static string SampleName(int iSample)
        {
            if (iSample >= m_cSamples)
            {
                return "";
            }
            AsSample sample;
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                sample = m_rgSamples[iSample];
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1922);
                sample = null;
            }
            return sample.Name();
        }

        /// <summary>
        /// Samples are not removed here, only their untitled waves, so the indices stay valid
        /// through the loop.
        /// </summary>
        public static void DeleteUntitledSamples()
        {
            for (int i = 0; i < m_cSamples; i++)
            {
                DeleteIfUntitled(i);
            }
        }

        /// <summary>
        /// Read-only samples are skipped. For an untitled wave, the wave is unloaded and its file
        /// is deleted, but the sample keeps its slot.
        /// </summary>
        public static void DeleteIfUntitled(int iSample)
        {
            AsSample sample;
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                sample = m_rgSamples[iSample];
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1922);
                sample = null;
            }
            if (!sample.IsReadOnly())
            {
                Wave wave = WaveOfSample(iSample);
                if (Wvm.IsUntitledWav(wave))
                {
                    // The path is read before the wave is unloaded and is then used to delete the
                    // file.
                    string szPath = ((iWave)wave).Path;
                    Wvm.WaveUnload(wave);
                    PageMgr.KillIfFileExists1(szPath);
                }
            }
        }

        public static string SampleGetPath(int iSample)
        {
            AsSample sample;
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                sample = m_rgSamples[iSample];
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1922);
                sample = null;
            }
            return sample.GetPath();
        }

        /// <summary>
        /// The playing flag is set only when Play reports success.
        /// </summary>
        public static void SamplePlay(int iSample)
        {
            AsSample sample;
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                sample = m_rgSamples[iSample];
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1922);
                sample = null;
            }
            if (sample.Play())
            {
                m_fPlayingSample = true;
            }
        }

        /// <summary>
        /// Clears the playing flag and notifies each of the two sample dialogs that is currently
        /// visible.
        /// </summary>
        public static void SampleDonePlaying()
        {
            m_fPlayingSample = false;
            if (DlgSamples.DlgSamplesVisible() != null)
            {
                DlgSamples.DlgSamplesVisible().WaveSample_DonePlaying();
            }
            if (DlgSndModProps.DlgSndModPropsVisible() != null)
            {
                DlgSndModProps.DlgSndModPropsVisible().WaveSample_DonePlaying();
            }
        }

        /// <summary>
        /// Sums TrackSampleVolumeUnits over tracks 1 to the track count, counting only tracks whose
        /// UI is enabled, and reuses the cached sum while m_fMixedSamplesUpToDate is true.
        /// </summary>
        public static int SeqSampleVolumeUnits()
        {
            if (!m_fMixedSamplesUpToDate)
            {
                m_cVolUnitsCacheAllSamples = 0;
                for (int iTrack = 1; iTrack <= g.Tracks.Count(); iTrack++)
                {
                    if (TrkUtil.TrackUiEnabled(iTrack))
                    {
                        int cUnits = TrackSampleVolumeUnits(iTrack);
                        m_cVolUnitsCacheAllSamples += cUnits;
                    }
                }
            }
            return m_cVolUnitsCacheAllSamples;
        }

        /// <summary>
        /// Finds the peak summed volume of sample references that overlap in time on one track. For
        /// each kind-31 event naming a used sample, entries that ended before the event's tick are
        /// dropped, and one ending at tick plus the sample's length in ticks is added with its
        /// volume. The largest sum seen, scaled by track volume / 10, is cached for this track. For
        /// example, A (volume 80, tick 0, 480 ticks long) and then B (volume 60, tick 240) overlap,
        /// giving 140, and a track volume of 100 returns 1400.
        /// </summary>
        public static int TrackSampleVolumeUnits(int iTrack)
        {
            VolInfo[] rgvolInfo;
            int cVol;
            AsNative.MidiEvent ev = null;
            if (iTrack != m_iTrackVolUnitsCache)
            {
                cVol = 0;
                int cVolMax = 0;
                rgvolInfo = new VolInfo[20];
                ev = null;
                TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 31);
                if (ev != null)
                {
                    do
                    {
                        AsNative.MidiEvent evCur = ev;
                        int kindParm;
                        // 0xff7f is the MIDI meta sequencer-specific event kind.
                        if ((ev != null) && (ev.GetKind(out kindParm) == 0xff7f))
                        {
                            string szOut = TrkUtil.EvStringParm(evCur);
                            // The string needs at least 5 characters, and the sample index is read
                            // from position 3 by StrUtl.I3fffIn.
                            if (szOut.Length >= 5)
                            {
                                int iSample = StrUtl.I3fffIn(szOut, 3);
                                if (iSample >= 0 && iSample < m_cSamples)
                                {
                                    int ticksParm;
                                    int ticks = ev.GetTicks(out ticksParm);
                                    int iVolInfo = 0;
                                    if (0 < cVol)
                                    {
                                        int iLastVolInfo = cVol - 1;
                                        do
                                        {
                                            // An entry ending before this event's tick is over; it
                                            // is removed by shifting the later entries down one
                                            // place.
                                            if (rgvolInfo[iVolInfo].ticksEnd < ticks)
                                            {
                                                int iShift = iVolInfo;
                                                if (iVolInfo < iLastVolInfo)
                                                {
                                                    do
                                                    {
                                                        rgvolInfo[iShift] = rgvolInfo[iShift + 1];
                                                        iShift++;
                                                    }
                                                    while (iShift < iLastVolInfo);
                                                }
                                                cVol--;
                                                iLastVolInfo--;
                                            }
                                            iVolInfo++;
                                        }
                                        while (iVolInfo < cVol);
                                    }
                                    AsSample sample;
                                    if (iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
                                    {
                                        sample = m_rgSamples[iSample];
                                    }
                                    else
                                    {
                                        ErrMgr.DebugAssertFalseUlc(1922);
                                        sample = null;
                                    }
                                    if (sample != null)
                                    {
                                        int durSamples = sample.DurSamples();
                                        // Zero-length samples add nothing, and references beyond
                                        // 20 overlapping entries are not counted.
                                        if ((durSamples > 0) && (cVol < 20))
                                        {
                                            SampleDurTicks(iSample);
                                            rgvolInfo[cVol].ticksEnd = SeqMgr.TicksOfSamplesMap(durSamples) + ticks;
                                            rgvolInfo[cVol].iVol = (short)sample.Volume();
                                            cVol++;
                                            int cVolSum = 0;
                                            int iSum = 0;
                                            if (0 < cVol)
                                            {
                                                do
                                                {
                                                    cVolSum = rgvolInfo[iSum].iVol + cVolSum;
                                                    iSum++;
                                                }
                                                while (iSum < cVol);
                                            }
                                            if (cVolSum > cVolMax)
                                            {
                                                cVolMax = cVolSum;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 31);
                    }
                    while (ev != null);
                }
                m_iTrackVolUnitsCache = iTrack;
                // Integer division truncates; for example, track volume 90 and peak 15 give 1350 /
                // 10 = 135.
                m_cVolUnitsCache = (TrkUtil.TrackVol(iTrack) * cVolMax) / 10;
            }
            return m_cVolUnitsCache;
        }

        /// <summary>
        /// Notes 120 and up map to iNote - 120 (120 to 0, 127 to 7). Notes from INOTE_SAMPLE_MIN
        /// (98) to 119 map to 127 - iNote (119 to 8, 98 to 29). Lower notes give -1.
        /// </summary>
        public static int ISampleOfINote(int iNote)
        {
            if (iNote >= INOTE_SAMPLE_MIN)
            {
                if (iNote >= 120)
                {
                    return (iNote - 120);
                }
                return (0x7f - iNote);
            }
            return -1;
        }

        /// <summary>
        /// Inverse of ISampleOfINote: samples 0 to 7 map to notes 120 to 127, and samples 8 to 29
        /// map to notes 119 down to 98. Indices of 30 or more, or not below the pool size, give -1.
        /// </summary>
        public static int INoteOfISample(int iSample)
        {
            if (iSample < Wvm.g_cWaveSample)
            {
                if (iSample < 8)
                {
                    return (iSample + 120);
                }
                if (iSample < 30)
                {
                    return (0x7f - iSample);
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds the sample's wave to the mix as a source and returns the first nonzero result. If
        /// *bitsPerSampleMix is 0, it takes this wave's bit depth, so the first sample added sets
        /// it. A sample with delay is wrapped in an effect whose reverb properties are built from
        /// its echo repeat count and echo time, and the effect replaces the wave as the source. Pan
        /// is scaled by 12.7 and volume by 0.05; for example, pan 10 gives 127 and volume 2000
        /// gives 100.
        /// </summary>
        public static unsafe int AddSampleToMix(int iSample, AsNative.Mix pMix, int iVolSample, int cAudioVolumeUnits, ref int hMixWav, int* bitsPerSampleMix)
        {
            AsSample sample;
            if (iSample >= 0 && iSample < m_cSamples && iSample < Wvm.g_cWaveSample)
            {
                sample = m_rgSamples[iSample];
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1922);
                sample = null;
            }
            IEff eff = null;
            int mmr;
            AsNative.Wave wave = sample.Wave();
            AsNative.ISrcWave iSrcWav = (AsNative.ISrcWave)wave;
            int bitsPer = wave.BitsPerSample;
            if (*bitsPerSampleMix == 0)
            {
                *bitsPerSampleMix = bitsPer;
            }
            if (sample.HasDelay())
            {
                WOut.PlayWave().CreateEff(0, out eff);
                if (eff != null)
                {
                    byte[] rgbEff = new byte[8];
                    DXUtil.EffReverbEncodeProps1(rgbEff, (int)sample.EchoRepeatCount(), (int)sample.EchoTime());
                    IntPtr pbOut = InteropUtil.HandleOfRgb(rgbEff);
                    eff.LoadProps((int)pbOut);
                    mmr = eff.SetSrcWave(iSrcWav);
                    // After showing a message for a failing HRESULT, it returns before the wave is
                    // added to the mix.
                    if (ErrMgr.MsgIfHresult(mmr))
                    {
                        return mmr;
                    }
                    iSrcWav = (ISrcWave)eff;
                }
            }
            int bitsPerSample;
            mmr = pMix.AddWave2(iSrcWav, cAudioVolumeUnits * 50, 0, out hMixWav, out bitsPerSample, 0);
            if (0 == mmr)
            {
                mmr = Wvm.SetMixPanVol(pMix, bitsPerSample, (int)(sample.Pan() * 12.7), (int)(iVolSample * 0.05));
            }
            return mmr;
        }

        /// <summary>
        /// Clears the control, optionally adds the "none" item with data -1, then adds each used
        /// sample's name with its index as item data. A ListBox is used directly; any other control
        /// is treated as a ComboBox.
        /// </summary>
        public static void FillSamples(System.Windows.Forms.ListControl cb, int flags)
        {
            System.Windows.Forms.ListBox lb = CastUtil.ListBoxOfObj(cb);
            System.Windows.Forms.ComboBox cmb = null;
            if (lb == null)
            {
                cmb = CastUtil.ComboBoxOfObj(cb);
            }
            UiCtrl.ListClear(cb);
            if ((flags & FLAG_FILL_SAMPLES_IncludeNone) != 0)
            {
                UiCtrl.CtrlAddItem(cb, PageMgr.g_szNone, -1);
            }
            for (int i = 0; i < m_cSamples; i++)
            {
                if (lb != null)
                {
                    AsSample sample;
                    if (i >= 0 && i < m_cSamples && i < Wvm.g_cWaveSample)
                    {
                        sample = m_rgSamples[i];
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1922);
                        sample = null;
                    }
                    UiCtrl.CtrlAddItem(lb, sample.Name(), i);
                }
                else
                {
                    AsSample sampleCmb;
                    if (i >= 0 && i < m_cSamples && i < Wvm.g_cWaveSample)
                    {
                        sampleCmb = m_rgSamples[i];
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1922);
                        sampleCmb = null;
                    }
                    UiCtrl.CtrlAddItem(cmb, sampleCmb.Name(), i);
                }
            }
        }

        /// <summary>
        /// Passes no flags, so no "none" item is added.
        /// </summary>
        public static void FillSamples(System.Windows.Forms.ListControl cb)
        {
            FillSamples(cb, 0);
        }

        /// <summary>
        /// Parses the same way as TrackSampleVolumeUnits: kind 0xff7f, at least 5 characters, and
        /// the index read from position 3. It returns -1 otherwise, and the index is not checked
        /// against the count.
        /// </summary>
        public static int ISampleOfSampleRefEvent(AsNative.MidiEvent ev)
        {
            if (ev != null && ev.GetKind(out _) == 0xff7f)
            {
                string szOut = TrkUtil.EvStringParm(ev);
                if (szOut.Length >= 5)
                {
                    return StrUtl.I3fffIn(szOut, 3);
                }
            }
            return -1;
        }

        /// <summary>
        /// Does nothing when no handles exist or the index is outside the used range.
        /// </summary>
        public static void DynMixSample(AsNative.Mix pMix, int iSample)
        {
            if (m_rghMixWavDyn != null && iSample >= 0 && iSample < m_cSamples)
            {
                pMix.AddEvent(m_rghMixWavDyn[iSample], 0);
            }
        }

        /// <summary>
        /// Only activation acts here, by unloading all samples; deactivation leaves them unchanged.
        /// </summary>
        public static void PerformerActive([MarshalAs(UnmanagedType.U1)] bool fPerformerActive)
        {
            if (fPerformerActive)
            {
                SampleMgr.UnloadSamples();
            }
        }

        static SampleMgr()
        {
            NULL_WAVE = -1;
            INOTE_SAMPLE_MIN = 0x62;
            FLAG_FILL_SAMPLES_IncludeNone = 1;
            STR_MAGIC_ASL_1 = "AnvilStudio SampleSet 1.0";
            STR_MAGIC_ASL_2 = "AnvilStudio SampleSet 2.0";
            m_rghMixWavDyn = null;
        }

        /// <summary>
        /// One live entry in the overlap table of TrackSampleVolumeUnits: the tick where the sample
        /// ends and its volume.
        /// </summary>
        public struct VolInfo
        {
            public int ticksEnd;
            public short iVol;
        }
    }
}
