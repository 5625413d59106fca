/*
 * Keeps the song's effect chain in a static array of holders. It adds, removes and reorders
 * effects, stores their settings in track events or linked files, and wires them into the playback
 * source. Holders without a DirectX filter stay ahead of those with one, and EffAddToGraph and
 * EffSwap keep that order. EffConnectChain walks one track's holders in array order. Native and
 * VST effects wrap the source wave, while DirectX filters are joined pin to pin through TryDX. The
 * source filter that TryDX saves marks a live connection, and every later teardown uses it.
 * SyncPortsAndSynthsWithVstis gives each VST instrument in the chain a MIDI port and synth, then
 * matches each MIDI track's synth to them.
 */
namespace astudio
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Runtime;
    using System.Windows.Forms;
    using Microsoft.Win32;

    public sealed partial class DXUtil
    {
        /// <summary>
        /// Header that CreateFxPropFile writes at the start of every props file; LoadFxPropFile
        /// compares the first 8 bytes it reads against it.
        /// </summary>
        public static string SZ_AsProps0 = "AsProps0";
        public static int TAG_VST = -1;
        public static int TAG_VSTI = -2;
        public static string SZ_VST = "VST";
        public static string SZ_msecLat = "msecLat";
        /// <summary>
        /// Number of live holders; slots 0 to m_cEff - 1 of m_rgEff form the chain, and slot order
        /// is chain order.
        /// </summary>
        public static int m_cEff;
        /// <summary>
        /// Highest index the array is sized for; MakeRoomInRgEff gives it a length of m_ubEff + 1,
        /// so slot m_cEff exists as a spare that EffAddToGraph and EffConnectChain fill before
        /// counting or using it.
        /// </summary>
        public static int m_ubEff;
        public static CEffHolder[] m_rgEff;
        /// <summary>
        /// First byte EffReverbEncodeProps writes; EffReverbDecodeProps accepts only blocks
        /// starting with 60.
        /// </summary>
        public static int MAGIC_REVERB_PROP = 60;
        public static int CB_REVERB_PROPS = 7;
        /// <summary>
        /// Upper bound index, so a reverb block has at least 7 bytes, the CB_REVERB_PROPS count.
        /// </summary>
        public static int UB_REVERB_PROPS = 6;
        public static int MAGIC_PROP_EQ = 61;
        /// <summary>
        /// Bits for EffConnectChain's flags. The literal 11 passed by the teardown callers is
        /// IncludeOutput | IncludeFX | FinalAttempt, without Connect, so it runs a disconnect pass.
        /// </summary>
        public static int DXCON_IncludeOutput = 1;
        public static int DXCON_IncludeFX = 2;
        public static int DXCON_Connect = 4;
        public static int DXCON_FinalAttempt = 8;
        public static int ERROR_DLL_INIT_FAILED = -2147023782;
        /// <summary>
        /// Output device filter that DXDevOutInit creates and that DXDevOutRel terminates and
        /// clears.
        /// </summary>
        public static AsNative.DXFilter m_dxDev = null;
        /// <summary>
        /// Rendering mode m_dxDev was made for; DXDevOutInit rebuilds the device when
        /// Wvm.IsRenderingMixedAudio no longer matches it.
        /// </summary>
        public static bool m_fDxDevIsRendFile;
        /// <summary>
        /// Wave and DirectX source filter that TryDX saves on a connect pass. A non-null filter
        /// means a DirectX chain is connected (IsDxConnected), and the disconnect pass reuses both
        /// before EffConnectChain releases the filter.
        /// </summary>
        public static AsNative.ISrcWave m_pSrcWaveLastDXConnect;
        public static AsNative.DXFilter m_dxFiltSrcLastDXConnect;
        /// <summary>
        /// Set by SetVstiLatency when a latency changes; FlushVstis rewrites VSTi tracks and clears
        /// it.
        /// </summary>
        public static bool m_fVstiModified;
        public static int HRESULT_DxNotConnected = -2147220983;
        public static string SZ_VstAvail = "VstAvail";
        public static string SZ_VstIAvail = "VstIAvail";
        public static string SZ_VstPluginsPath = "VstPluginsPath";
        public static string SZ_VstPath = "VstPath";
        /// <summary>
        /// Bits EffScanTrack ORs into its result: 1 for native, 2 for DirectX and 4 for VST clsids.
        /// </summary>
        public static int FLEFF_Native = 1;
        public static int FLEFF_DX = 2;
        public static int FLEFF_VST = 4;
        public static int FLEFF_ReWire = 8;
        public static int effFlagHasEditor = 1;
        public static int effFlagsHasClip = 2;
        public static int effFlagsHasVu = 4;
        public static int effFlagsCanMono = 8;
        public static int effFlagsCanReplacing = 16;
        public static int effFlagsProgramChunks = 32;
        /// <summary>
        /// Values for NameOfEffect's flags; FEffName_AndParm appends "/" and the parameter name.
        /// </summary>
        public static int FEffName_Short = 0;
        public static int FEffName_AndParm = 1;
        /// <summary>
        /// Reentrancy guard that SyncPortsAndSynthsWithVstis sets for the length of its run.
        /// </summary>
        public static bool m_fSyncPortsAndSynthsWithVstisActive;

        public static AsNative.DXFilter DirectXDevice()
        {
            return m_dxDev;
        }

        public static int EffCount()
        {
            return m_cEff;
        }

        /// <summary>
        /// Rewrites track 1's effect events first without changing the modified state, then lets
        /// FlushVstis rewrite VSTi tracks if a latency changed, and only then writes linked props
        /// files.
        /// </summary>
        public static void SaveSongEffs()
        {
            byte[] rgbProps;
            UpdateEffInTrack(1, true);
            FlushVstis();
            for (int i = 0; i < m_cEff; i++)
            {
                CEffHolder holder = m_rgEff[i];
                if (holder != null)
                {
                    // Only holders that already hold a linked path get a file here; the path is
                    // chosen earlier by SaveEffPropsToLinkedFile when the link event was written.
                    string strPathFxProps = holder.FxPropsPath();
                    if (!string.IsNullOrEmpty(strPathFxProps))
                    {
                        if (m_rgEff[i] != null)
                        {
                            rgbProps = m_rgEff[i].SaveProps();
                        }
                        else
                        {
                            rgbProps = null;
                        }
                        // A holder that returns no props writes nothing, and paths that resolve
                        // outside the song folder are never written.
                        if ((rgbProps != null) && IsPathInSongDir(strPathFxProps))
                        {
                            CreateFxPropFile(strPathFxProps, rgbProps);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces every effect event of kinds 19, 0x27 and 20 on the track with fresh ones from
        /// the chain. Holders are visited from last to first, and each SaveEffToTrack inserts at
        /// the track start, so the events end up in chain order.
        /// </summary>
        public static void UpdateEffInTrack(int iTrack, bool fPreserveModified)
        {
            AsNative.IVstEffect pvst;
            // Taken before the events are deleted and reinserted, so that with fPreserveModified
            // the caller sees the same modified state as before.
            bool fIsSeqModified = SeqMgr.IsSeqModified();
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 19);
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 0x27);
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 20);
            int iEfft = m_cEff - 1;
            if (iEfft >= 0)
            {
				do 
				{
					if (m_rgEff[iEfft].iTrack == iTrack)
					{
						pvst = m_rgEff[iEfft].PVst();
						// Skips a holder whose VST reports bit 4 of info 13 (the test IsVsti
						// makes) unless its port is flagged as VSTi FX, so plain VSTi synths write
						// no events here.
						if (!((pvst != null) && (((VstFilterInfoInt(pvst, 13, 0) >> 4) & 1) != 0) && !IsVstiFX(pvst)))
						{
							SaveEffToTrack(iEfft, iTrack);
						}
					}
					iEfft--;
				}
				while (iEfft >= 0);
			}
            if (fPreserveModified)
            {
                SeqMgr.SetSeqModifiedTo(fIsSeqModified);
            }
        }

        /// <summary>
        /// Writes one effect as track events: the property block first, then the kind 19 header,
        /// each inserted at the track start so the header ends up before its properties. A holder
        /// that returns no props writes nothing at all.
        /// </summary>
        public static void SaveEffToTrack(int iEfft, int iTrack)
        {
            string strFlags;
            string strTag;
            int num2;
            int xEditor;
            byte[] rgbProps;
            string str;
            if (m_rgEff[iEfft] != null)
            {
                if (m_rgEff[iEfft] != null)
                {
                    rgbProps = m_rgEff[iEfft].SaveProps();
                }
                else
                {
                    rgbProps = null;
                }
                if (rgbProps != null)
                {
                    // num is the upper bound, one less than the byte count; blocks of more than
                    // 101 bytes go to a linked file and only a link event is written.
                    int num = rgbProps.GetUpperBound(0);
                    if (num > 100)
                    {
                        SaveEffPropsToLinkedFile(iTrack, rgbProps, iEfft);
                    }
                    else
                    {
                        // Walks 120-byte chunks from the last to the first, inserting each at the
                        // track start so they end in forward order. With num at most 100, num2
                        // starts at 0 and one chunk is written: a 50-byte block gives num 49 and a
                        // single 50-byte event.
                        for (num2 = (num / 120) * 120; num2 >= 0; num2 -= 120)
                        {
                            string strEv;
                            string strChunk = AsBase.StrUtl.StrOfRgb(rgbProps, num2, (num - num2) + 1);
							// The next, earlier chunk ends just before the one just written.
							num = num2 - 1;
                            strEv = TrkUtil.SeqSpecific((short)20) + strChunk;
                            TrkUtil.InsertSeqSpecificEventStartOfTrack(iTrack, strEv);
                        }
                    }
                    // Header layout: clsid length and clsid, name length and name, then editor x,
                    // editor y, persistent tag and persist flags; DecodeEffClsidEvent reads the
                    // fields back in this order.
                    string key = EffClsid(iEfft);
                    str = TrkUtil.SeqSpecific((short)0x13) + AsBase.StrUtl.Str(key.Length) + key;
                    string strName = EffName(iEfft);
                    xEditor = m_rgEff[iEfft].EffXEditor();
                    num2 = m_rgEff[iEfft].EffYEditor();
                    // Negative editor positions are stored as 0.
                    if (xEditor < 0)
                    {
                        xEditor = 0;
                    }
                    if (num2 < 0)
                    {
                        num2 = 0;
                    }
                    strTag = AsBase.StrUtl.StrOfLong(m_rgEff[iEfft].IEffpTagPersistent());
                    strFlags = AsBase.StrUtl.StrOfLong(m_rgEff[iEfft].FlagsPersist());
                    str = str + AsBase.StrUtl.Str(strName.Length) + strName + AsBase.StrUtl.StrOfLong(xEditor) + AsBase.StrUtl.StrOfLong(num2) + strTag + strFlags;
                    TrkUtil.InsertSeqSpecificEventStartOfTrack(iTrack, str);
                }
            }
        }

        /// <summary>
        /// For each link event (kind 0x27) it reads the path the way DecodeEffLink does: the field
        /// at 3 is skipped, the length sits at 4 and the path starts at 5. A file is deleted only
        /// when its path resolves inside the song folder. The events themselves stay on the track.
        /// </summary>
        public static void EffDeleteFilesLinkedToByTrack(int iTrack)
        {
            string fileName;
            int cchPath;
            AsNative.MidiEvent ev = null;
            TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 0x27);
            if (ev != null)
            {
				do 
				{
					fileName = TrkUtil.EvStringParm(ev);
					AsBase.StrUtl.IffIn(fileName, 3);
					int length = AsBase.StrUtl.IffIn(fileName, 4);
					cchPath = length;
					fileName = AsBase.StrUtl.Mid(fileName, 5, length);
					if (IsPathInSongDir(fileName))
					{
						PageMgr.KillIfFileExists1(fileName);
					}
					TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 0x27);
				}
				while (ev != null);
			}
        }

        public static void EffDeleteEffRefsFromTrack(int iTrack)
        {
            // Only events are removed; EffDeleteFilesLinkedToByTrack reads the 0x27 events to find
            // files, so it has to run before this if the files are to go too.
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 19);
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 0x27);
            TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 20);
        }

        /// <summary>
        /// Tracks are numbered from 1; the result ORs every track's EffScanTrack bits.
        /// </summary>
        public static int EffScanSong()
        {
            int count;
            int fleff = 0;
            for (count = 1; count <= g.Tracks.Count(); count++)
            {
                fleff |= EffScanTrack(count);
            }
            return fleff;
        }

        /// <summary>
        /// Classifies each kind 19 header by its clsid length at position 3. Eight or more
        /// characters count as VST (4) when the text starts with "VST" and as DirectX (2)
        /// otherwise; shorter clsids count as native (1). A track holding one native and one VST
        /// effect returns 5; a track past Count() returns 0.
        /// </summary>
        public static int EffScanTrack(int iTrack)
        {
			int num = 0;
            if (iTrack <= g.Tracks.Count())
            {
                AsNative.MidiEvent ev = null;
                TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 0x13);
                if (ev != null)
                {
                    do
                    {
                        string strEvParms = TrkUtil.EvStringParm(ev);
                        if (AsBase.StrUtl.IffIn(strEvParms, 3) >= 8)
                        {
                            if (AsBase.StrUtl.Mid(strEvParms, 4, 3) == SZ_VST)
                            {
                                num |= 4;
                            }
                            else
                            {
                                num |= 2;
                            }
                        }
                        else
                        {
                            num |= 1;
                        }
                        TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 0x13);
                    }
                    while (ev != null);
                }
            }
            return num;
        }

        public static CEffHolder EffOfIefft(int iEfft)
        {
            // Out-of-range indexes give null instead of reading beyond the live slots.
            if ((iEfft >= 0) && (iEfft < m_cEff))
            {
                return m_rgEff[iEfft];
            }
            return null;
        }

        /// <summary>
        /// Linear search by persistent tag, returning the first match or null;
        /// IEffpUniquePersistentTagWithinSong hands out tags that no live holder already uses.
        /// </summary>
        public static CEffHolder EffOfIeffp(int iEffp)
        {
			for (int i = 0; i < m_cEff; i++)
			{
                        if (m_rgEff[i].IEffpTagPersistent() == iEffp)
                        {
                            return m_rgEff[i];
                        }
			}
			return null;
        }

        /// <summary>
        /// Matches by reference to the VST object, giving null when no holder holds it.
        /// </summary>
        public static CEffHolder EffOfVst(AsNative.IVstEffect pvst)
        {
			for (int i = 0; i < m_cEff; i++)
			{
						if (m_rgEff[i].PVst() == pvst)
						{
							return m_rgEff[i];
						}
			}
			return null;
		}

        /// <summary>
        /// Slot of the first VSTi holder on the track, or -1; SyncPortsAndSynthsWithVstis uses it
        /// to choose a MIDI track's synth.
        /// </summary>
        public static int IEfftVstiOfTrack(int iTrack)
        {
 			for (int i = 0; i < m_cEff; i++)
			{
						if (((m_rgEff[i] != null) && m_rgEff[i].IsVsti()) && (m_rgEff[i].iTrack == iTrack))
						{
							return i;
						}
			}
			return -1;
        }

        /// <summary>
        /// Index is zero-based: the result is the slot of the (Index + 1)-th holder on the track,
        /// or -1. With holders on tracks [2, 3, 2], IEfftOfTrack(2, 1) counts 1 at slot 0 and 2 at
        /// slot 2, so it returns 2.
        /// </summary>
        public static int IEfftOfTrack(int iTrack, int Index)
        {
            int cEffOfTrack = 0;
 			for (int i = 0; i < m_cEff; i++)
			{
						if (((m_rgEff[i] != null) && (m_rgEff[i].iTrack == iTrack)) && (++cEffOfTrack > Index))
						{
							return i;
						}
			}
			return -1;
        }

        /// <summary>
        /// Inverse of IEfftOfTrack: the counter starts at -1 and grows for each holder on the same
        /// track up to and including iEfft. With tracks [2, 3, 2], slot 2 gives 1.
        /// </summary>
        public static int IndexOfIefftWithinTrack(int iEfft)
        {
            if (m_rgEff[iEfft] != null)
            {
                int count;
                int iTrack = -1;
                int iTrackEff = m_rgEff[iEfft].iTrack;
                for (count = 0; count <= iEfft; count++)
                {
                    if (m_rgEff[count].iTrack == iTrackEff)
                    {
                        iTrack++;
                    }
                }
                return iTrack;
            }
            return -1;
        }

        /// <summary>
        /// Gives "" for an empty slot; the index is not range checked.
        /// </summary>
        public static string EffClsid(int iEfft)
        {
            if (m_rgEff[iEfft] != null)
            {
                return m_rgEff[iEfft].GetClassID();
            }
            return "";
        }

        public static string EffName(int iEfft)
        {
            if (m_rgEff[iEfft] != null)
            {
                return m_rgEff[iEfft].Name();
            }
            return "";
        }

        public static byte[] EffProps(int iEfft)
        {
            if (m_rgEff[iEfft] != null)
            {
                return m_rgEff[iEfft].SaveProps();
            }
            return null;
        }

        /// <summary>
        /// Places the holder in the spare slot before Init, but the count grows only when Init
        /// succeeds. Returns the holder's final slot, or -1 when Init fails.
        /// </summary>
        public static int EffAddToGraph(CEffHolder eff, int iEffpTagPersistent)
        {
            Profile.FuncEnter(0x5c);
            int num = -1;
            if (MakeRoomInRgEff())
            {
                m_rgEff[m_cEff] = eff;
                if (eff.Init())
                {
                    m_cEff++;
                    int iEfft = m_cEff - 1;
                    // A holder without a DirectX filter moves down past the DirectX holders at the
                    // end. For [native, dx1, dx2] plus a VST at slot 3, it swaps to 2, then to 1,
                    // and stops because slot 0 has no filter; the result is 1.
                    if ((m_rgEff[iEfft].Dxfilt() == null) && (iEfft > 0))
                    {
                        int iEfft2 = iEfft - 1;
                        while (m_rgEff[iEfft2].Dxfilt() != null)
                        {
                            EffSwap(iEfft, iEfft2);
                            iEfft--;
                            iEfft2--;
                            if (iEfft <= 0)
                            {
                                break;
                            }
                        }
                    }
                    num = iEfft;
                }
                else
                {
                    string strF_MSG = "DirectX plugin: ";
                    if (eff.IsNative())
                    {
                        strF_MSG = "Native effect: ";
                    }
                    ErrMgr.MsgWarning0(strF_MSG + eff.Name() + " does not appear to be properly installed on your system.");
                }
                // -1 asks for the smallest unused tag; other values are kept as given.
                if (iEffpTagPersistent == -1)
                {
                    iEffpTagPersistent = IEffpUniquePersistentTagWithinSong();
                }
                eff.SetIeffpTagPersistent(iEffpTagPersistent);
                // Every live holder's Tag is refreshed from its persistent tag after each add.
                for (int i = 0; i < m_cEff; i++)
                {
                    if (m_rgEff[i] != null)
                    {
                        m_rgEff[i].SetTag(m_rgEff[i].IEffpTagPersistent());
                    }
                }
            }
            Profile.FuncExit(0x5c);
            return num;
        }

        /// <summary>
        /// Returns the smallest non-negative tag not held by any live holder: tags {0, 1, 3} give
        /// 2, and an empty chain gives 0.
        /// </summary>
        public static int IEffpUniquePersistentTagWithinSong()
        {
            int iEfft;
            int num = 0;
            while (true)
            {
                iEfft = 0;
                while ((iEfft < m_cEff) && (m_rgEff[iEfft].IEffpTagPersistent() != num))
                {
                    iEfft++;
                }
                if (iEfft >= m_cEff)
                {
                    return num;
                }
                num++;
            }
        }


        public static bool EffClsidValidWithCurrentState(string strClsid)
        {
            // Clsids longer than 3 characters that do not start with "VST" are rejected while
            // AudSubsys.State() is 1 or lower; VST clsids and clsids of 3 or fewer characters
            // always pass.
            if (((strClsid.Length > 3) && (AsBase.StrUtl.Left(strClsid, 3) != SZ_VST)) && (AudSubsys.State() <= 1))
            {
                return false;
            }
            return true;
        }

        public static bool EffRemoveFromGraph(int iEfftParam)
        {
            int iEfft2;
            // An index outside the live range triggers a debug assertion and removes nothing.
            Profile.FuncEnter(0x59, iEfftParam);
            CEffHolder eff = null;
            bool flag = false;
            if ((iEfftParam >= 0) && (iEfftParam < m_cEff))
            {
                eff = m_rgEff[iEfftParam];
			}

			if (eff == null)
			{
				ErrMgr.DebugAssertFalseUlc(0x4ad);
			}
			else
			{
	            // Automation and the mixer add-in are told before Term; when Term fails, the
	            // holder stays in the chain and false is returned.
	            Autom.NotifyEffRemoved(eff.IEffpTagPersistent());
	            if (AddinMgr.g_handlerPmix != null)
	            {
	                AddinMgr.g_handlerPmix.RemovedEffect(eff.iTrack, eff.IEffpTagPersistent());
	            }
	            if (!eff.Term())
	            {
	                Profile.FuncExit(0x59);
	                return flag;
	            }
	            // Drops the holder's plugin references so it no longer points at filter, VST or
	            // effect objects.
	            eff.SetDX(null);
	            eff.SetVst(null);
	            eff.SetEff(null);
	            // Later holders shift down one slot, which keeps their relative order and the rule
	            // that DirectX holders come last; the freed tail slot is then nulled.
	            int iEfft1 = iEfftParam;
	            if (iEfftParam < (m_cEff - 1))
	            {
	                do
	                {
	                    iEfft2 = iEfft1 + 1;
	                    CEffHolder holder1 = m_rgEff[iEfft2];
	                    m_rgEff[iEfft1] = holder1;
	                    iEfft1 = iEfft2;
	                }
	                while (iEfft1 < (m_cEff - 1));
	            }
	            m_cEff--;
	            m_rgEff[m_cEff] = null;
			}
            flag = true;
            Profile.FuncExit(0x59);
            return flag;
        }

        /// <summary>
        /// Refuses any swap that would put a holder with a DirectX filter ahead of one without;
        /// swaps between two holders of the same kind, or ones that bring a non-DirectX holder
        /// forward, go through. A refusal warns and returns false.
        /// </summary>
        public static bool EffSwap(int iEfft1, int iEfft2)
        {
            bool fSwapAllowed;
            if (iEfft1 > iEfft2)
            {
                fSwapAllowed = !((m_rgEff[iEfft1].Dxfilt() != null) && (m_rgEff[iEfft2].Dxfilt() == null));
            }
            else
            {
                fSwapAllowed = !((m_rgEff[iEfft2].Dxfilt() != null) && (m_rgEff[iEfft1].Dxfilt() == null));
            }
            if (!fSwapAllowed)
            {
                ErrMgr.MsgWarning0(AsK.G_STR_APP_TITLE + "'s native effects and VST effects must come before DirectX effects");
                return false;
            }
            CEffHolder holder1 = m_rgEff[iEfft1];
            CEffHolder holder2 = m_rgEff[iEfft2];
            m_rgEff[iEfft1] = holder2;
            m_rgEff[iEfft2] = holder1;
            return true;
        }

        public static bool EffUnload()
        {
            int count;
            bool flag = false;
            Profile.FuncEnter(90);
            AsNative.ISrcWave pSrcWave = null;
            // A DirectX connection still up at unload is unexpected and asserts, but it is still
            // torn down with flags 11 before any holder is removed.
            if (m_dxFiltSrcLastDXConnect != null)
            {
                ErrMgr.DebugAssertFalseUlc(1198);
                if (m_dxFiltSrcLastDXConnect != null)
                {
                    EffConnectChain(11, 1, null, ref pSrcWave);
                }
            }
            // Runs from last to first, so the shift after each removal never moves a holder not
            // yet visited; the first failed removal returns false and leaves the remaining holders
            // loaded.
            for (count = m_cEff - 1; count >= 0; count--)
            {
                if (m_rgEff[count] != null)
                {
                    Rtas.CloseMix();
                    if (!EffRemoveFromGraph(count))
                    {
                        Profile.FuncExit(90);
                        return flag;
                    }
                }
            }
            m_cEff = 0;
            flag = true;
            Profile.FuncExit(90);
            return flag;
        }

        // THIS IS THE ROUTING CODE

        /// <summary>
        /// Note that the caller's own source-track song wave object is put to use (to play his track)
        /// only if this is called to transport playback.  Otherwise it is nulled at various
        /// returns below.
        /// </summary>
        /// <returns>Result code.  Sets psrcWaveResult to the resulting source wave when connecting
        /// succeeded, otherwise null.</returns>
        public static int EffConnectChain(int flags, int iTrack, AsNative.ISrcWave pSrcWaveParm, ref AsNative.ISrcWave psrcWaveResult)
        {
            // num carries the latest result code and is returned. psrcWaveResult is set only by a
            // connect pass (flag 4) that ends with num 0; otherwise it stays null.
            int iEffpWfx = 0;
            int iTrackWfx = 0;
            int iParamWfx = 0;
            psrcWaveResult = null;
            int num = 0;
            AsNative.ISrcWave pSrcWave = pSrcWaveParm;
            // After a VU-only open the routing is skipped unless registry bit 102 is set; num
            // stays 0, so a connect call then gets the caller's wave back unchanged.
            if (!Wvm.LastOpenWasVuOnly() || RegUtilAs.TestRegBit(102))
            {
                int state = AudSubsys.State();
                int cOutHolder = 0;
                bool fAbort = false;
                // Output is included only when the audio subsystem is in state 3. The DX output
                // device is then wrapped in a temporary holder at slot m_cEff, and cOutHolder = 1 makes
                // the loop below visit it as the last link of the chain.
                if (((flags & 1) != 0) && (state == 3))
                {
                    if ((flags & 4) != 0)
                    {
                        // A connect while an earlier DirectX connection is still up asserts and
                        // tears that connection down first.
                        if (m_dxFiltSrcLastDXConnect != null)
                        {
                            ErrMgr.DebugAssertFalseUlc(0x4af);
                            DxDisconnect();
                        }
                    }
                    if (!DXDevOutInit())
                    {
                        DxDisconnect();
                        fAbort = true;
                    }
                    else if (m_dxDev == null)
                    {
                        ErrMgr.MsgWarning0("Unable to create AsDirectX");
                        DxDisconnect();
                        fAbort = true;
                    }
                    else if (!MakeRoomInRgEff())
                    {
                        fAbort = true;
                    }
                    else
                    {
                        m_rgEff[m_cEff] = new CEffHolder();
                        m_rgEff[m_cEff].iTrack = iTrack;
                        m_rgEff[m_cEff].SetDX(m_dxDev);
                        cOutHolder = 1;
                    }
                }
                if (!fAbort)
                {
                    AsNative.DXFilter origFilter = null;
                    int iInputPinOrig = 0;
                    int iFirst = 0;
                    // Without flag 2 the loop starts at m_cEff, so it visits only the output
                    // holder, if one was added.
                    if ((flags & 2) == 0)
                    {
                        iFirst = m_cEff;
                    }
                    bool fTrackIsMidi = TrkUtil.IsTrackMidi(iTrack);
                    // A MIDI track whose port carries a VSTi also has its VSTi chain connected
                    // through CtrlUtl, before this loop runs.
                    if (fTrackIsMidi && (SynthMgr.VstOfPort(TrkUtil.TrackPort(iTrack)) != null))
                    {
                        CtrlUtl.EffConnectChainForVsti(iTrack);
                    }

                    for (int i = iFirst; (i < (m_cEff + cOutHolder)) && !fAbort; i++)
					{
						CEffHolder holder1 = m_rgEff[i];
						// Only holders on this track that are neither disabled nor VSTi take part.
						if ((holder1.iTrack == iTrack) && ((!holder1.IsDisabled() && !holder1.IsVsti())))
						{
							// A holder that is neither native nor VST has a DirectX filter. It is
							// linked through TryDX only in state 3, and a false return from TryDX
							// stops the loop.
							if (!holder1.IsNative() && (holder1.PVst() == null))
							{
								if (state == 3)
								{
									fAbort = !TryDX(flags, i, ref origFilter, ref pSrcWave, ref num, ref iInputPinOrig, holder1);
								}
								else
								{
									ErrMgr.DebugAssertFalseUlc(0x4b1);
								}
							}
							else if (((flags & 4) != 0) && (AutomationUtil.ModeUI() > 0))
							{
								// Native and VST holders are chained only on a connect pass while
								// the automation UI mode is above 0. The effect is given the
								// current source wave, so it reads from the previous link.
								num = holder1.iEff().SetSrcWave(pSrcWave);
								// For audio tracks with the mixer add-in, the effect's automation
								// stream is rebuilt by registering each parameter that NextWfx
								// reports for this track and effect tag; a failing result stops
								// the chain.
								if (!fTrackIsMidi && (AddinMgr.g_handlerPmix != null))
								{
									holder1.ResetAutoStream();
									int iEffpTag = holder1.IEffpTagPersistent();
									int iWfx = 0;
									bool fMore = AddinMgr.g_handlerPmix.NextWfx(ref iWfx, ref iTrackWfx, ref iEffpWfx, ref iParamWfx);
									while (fMore)
									{
										if ((iTrackWfx == iTrack) && (iEffpWfx == iEffpTag))
										{
											num = holder1.SetAutoStream(iParamWfx, -1000000);
											if (ErrMgr.MsgIfHresult(num))
											{
												fAbort = true;
												break;
											}
										}
										fMore = AddinMgr.g_handlerPmix.NextWfx(ref iWfx, ref iTrackWfx, ref iEffpWfx, ref iParamWfx);
									}
								}
								if (!fAbort)
								{
									// This effect becomes the source that the next holder wraps.
									pSrcWave = holder1.iEff();
								}
							}
						}
					}
                    if (!fAbort)
                    {
                        // Clears the temporary output holder from the spare slot so it never
                        // counts as a chain member.
                        if (cOutHolder == 1)
                        {
                            m_rgEff[m_cEff] = null;
                        }
                        EffLog();
                        // On a disconnect pass, the saved source filter is terminated and
                        // released, after which IsDxConnected reports false.
                        if ((flags & 4) == 0 && m_dxFiltSrcLastDXConnect != null)
                        {
                            num = m_dxFiltSrcLastDXConnect.Term();
                            PageMgr.ReleaseComObject(m_dxFiltSrcLastDXConnect);
                            m_dxFiltSrcLastDXConnect = null;
                        }
                    }
                }
            }
            if ((flags & 4) != 0 && num == 0)
            {
                psrcWaveResult = pSrcWave;
            }
            return num;
        }

        /// <summary>
        /// Joins one DirectX filter after the previous link. A null origFilter marks the first
        /// DirectX holder: a connect pass gets the source wave's DirectX filter and saves it, while
        /// a disconnect pass reuses the saved wave and filter and clears the saved wave.
        /// iInputPinOrig is the upstream pin: 0 on the source filter, then the previous filter's
        /// output pin.
        /// </summary>
        private static bool TryDX(int flags, int iEfft, ref AsNative.DXFilter origFilter, ref AsNative.ISrcWave pSrcWave, ref int hr, ref int iInputPinOrig, CEffHolder pEffDX)
        {
            string strPin;
                if (origFilter == null)
                {
                    if ((flags & 4) != 0)
                    {
                        m_pSrcWaveLastDXConnect = pSrcWave;
                        m_dxFiltSrcLastDXConnect = Wvm.g_PlayDirShow.DXFilterOfSrcWave(pSrcWave, out hr);
                        if ((m_dxFiltSrcLastDXConnect == null) || (hr != 0))
                        {
                            return false;
                        }
                        origFilter = m_dxFiltSrcLastDXConnect;
                    }
                    else
                    {
                        pSrcWave = m_pSrcWaveLastDXConnect;
                        origFilter = m_dxFiltSrcLastDXConnect;
                                        m_pSrcWaveLastDXConnect = null;
                    }
                    iInputPinOrig = 0;
                }
                int iInputPinNew = -1;
                int iOutputPinNew = -1;
                // Pins are enumerated until both are found, an empty name ends the list, or a
                // result code fails. A name containing INPUT or OUTPUT decides; otherwise
                // direction 0 means input and 1 means output. A pin never found keeps index -1.
                for (int e = 0; ((iInputPinNew == -1) || (iOutputPinNew == -1)) && hr == 0; e++)
                {
                    short pin = (short)e;
					strPin = pEffDX.Dxfilt().PinInfoStr(pin, 0, out hr);
					if (ErrMgr.MsgIfHresult(hr))
					{
						return false;
					}
					if ((strPin == null) || (strPin.Length == 0))
					{
						break;
					}
                    strPin = strPin.ToUpper();
                    int iPinDir = pEffDX.Dxfilt().PinInfoInt(pin, 1, out hr);
                    if (ErrMgr.MsgIfHresult(hr))
                    {
                        return false;
                    }
                    if (strPin.IndexOf("INPUT") >= 0)
                    {
                        iInputPinNew = e;
                    }
                    else if (strPin.IndexOf("OUTPUT") >= 0)
                    {
                        iOutputPinNew = e;
                    }
                    else if (iPinDir == 0)
                    {
                        iInputPinNew = e;
                    }
                    else if (iPinDir == 1)
                    {
                        iOutputPinNew = e;
                    }
                }
                if ((flags & 4) != 0)
                {
                    // Joins the upstream pin to this filter's input pin.
                    hr = Wvm.g_PlayDirShow.Connect(origFilter, (short)iInputPinOrig, pEffDX.Dxfilt(), (short)iInputPinNew);
                    if (hr != 0)
                    {
                        string msg;
                        bool fWarnConnect = true;
                        // For this result code no message appears unless flag 8 (final attempt) is
                        // set; with flag 8 at slot 0, a format message replaces the generic one.
                        if (hr == -2147220969)
                        {
                            if ((flags & 8) == 0)
                            {
                                fWarnConnect = false;
                            }
                            else if (iEfft == 0)
                            {
                                msg = "Unable to find audio format that works for DirectX effect: \"" + pEffDX.Name() + "\"";
                                ErrMgr.MsgWarning0(msg);
                                fWarnConnect = false;
                            }
                        }
                        if (fWarnConnect)
                        {
                            msg = "Unable to connect DirectX plugin \"" + origFilter.Name + "\" to \"" + pEffDX.Name() + "\"";
                            ErrMgr.MsgWarning0(msg);
                        }
                        // Tears down what was linked so far. The saved source filter is set, so
                        // DxDisconnect reenters EffConnectChain for a disconnect pass.
                        DxDisconnect();
                        return false;
                    }
                }
                else
                {
                    // On a disconnect pass, both ends are released; errors are shown, but the walk
                    // goes on.
                    hr = Wvm.g_PlayDirShow.Disconnect(origFilter, (short)iInputPinOrig);
                    ErrMgr.MsgIfHresult(hr);
                    hr = Wvm.g_PlayDirShow.Disconnect(pEffDX.Dxfilt(), (short)iInputPinNew);
                    ErrMgr.MsgIfHresult(hr);
                }
                // Moves forward: this filter's output pin becomes the upstream pin for the next
                // DirectX holder.
                origFilter = pEffDX.Dxfilt();
                iInputPinOrig = iOutputPinNew;
                return true;
        }

        public static void EffDisconnect()
        {
            AsNative.ISrcWave pSrcWave = null;
            // Playback is stopped before the chain is torn down with the same disconnect pass
            // DxDisconnect uses.
            if (RecPlay.IsPlaying())
            {
                RecPlay.StopPlaying(false);
            }
            if (m_dxFiltSrcLastDXConnect != null)
            {
                EffConnectChain(11, 1, null, ref pSrcWave);
            }
        }

        /// <summary>
        /// Walks the track's holders from last to first, looking only at VSTis that have a port. A
        /// pending MIDI-filter VST found later in the array sends its MIDI out to the port of the
        /// next VSTi found before it. The port chain of the last VSTi in array order is followed to
        /// its end. That end port is returned (-1 if none) and also receives the output of any
        /// filter still pending.
        /// </summary>
        public static int ConnectMidiFilterChain(int iTrack)
        {
            int iGraph;
            AsNative.IVstEffect pvstOutside = null;
            int iPortChainEnd = -1;
            for (int i = m_cEff - 1; i >= 0; i--)
            {
                CEffHolder holder1 = m_rgEff[i];
                if (holder1.iTrack == iTrack)
                {
                    AsNative.IVstEffect pvst = holder1.PVst();
                    if (pvst != null)
                    {
                        int flagsVst = VstFilterInfoInt(pvst, 13, 0) >> 4;
                        if ((flagsVst & 1) != 0)
                        {
                            iGraph = SynthMgr.PortOfVst(pvst);
                            if (iGraph != -1)
                            {
                                if (pvstOutside != null)
                                {
                                    pvstOutside.SetMidiOutPort(SynthMgr.MidiOutPortOfIndex(iGraph));
                                }
                                if (holder1.IsVstMidiFilter())
                                {
                                    pvstOutside = pvst;
                                }
                                else
                                {
                                    pvstOutside = null;
                                }
                                // Follows the port chain links until it reaches a port with no
                                // successor.
                                while (SynthMgr.PortChainOfPort(iGraph) >= 0)
                                {
                                    iGraph = SynthMgr.PortChainOfPort(iGraph);
                                }
                                if (iPortChainEnd == -1)
                                {
                                    iPortChainEnd = iGraph;
                                }
                            }
                        }
                    }
                }
            }
            if (pvstOutside != null)
            {
                pvstOutside.SetMidiOutPort(SynthMgr.MidiOutPortOfIndex(iPortChainEnd));
            }
            return iPortChainEnd;
        }

        public static void EffLog()
        {
            // Writes nothing while logging is off. Otherwise it logs each holder, VST details, the
            // output device, and then each DirectX filter's info and pins.
            if (Profile.IsLoggingActive())
            {
                string str;
                string strF_MSG;
                string str3;
                int num;
                int hr;
                int num3;
                short iPin;
                string strPin;
                int hrPin;
                string strClsid;
                for (int i = 0; i < m_cEff; i++)
                {
                    CEffHolder eff = m_rgEff[i];
                    if (m_rgEff[i] != null)
                    {
                        strClsid = m_rgEff[i].GetClassID();
                    }
                    else
                    {
                        strClsid = "";
                    }
                    LogUtil1.LogEntryCoded(0xb2, i, eff.Name(), (int)eff.IEffpTagPersistent(), strClsid);
                    if (eff.PVst() != null)
                    {
                        LogVst(eff.PVst(), false, 4, false);
                    }
                }
                if (m_dxDev != null)
                {
                    int hrDev;
                    str = m_dxDev.GetClassID(out hrDev);
                    LogUtil1.LogEntryCoded(0xb3, m_dxDev.Name, str);
                }
                for (int j = 0; j < m_cEff; j++)
                {
                    AsNative.DXFilter dxfilt;
                    if (m_rgEff[j].Dxfilt() != null)
                    {
                        dxfilt = m_rgEff[j].Dxfilt();
                        num3 = dxfilt.FilterInfoInt(2, out hr);
                        num = dxfilt.FilterInfoInt(1, out hr);
                        str3 = dxfilt.FilterInfoStr(0, out hr);
                        LogUtil1.LogEntryCoded(180, j, dxfilt.Name, str3, num, num3);
                        iPin = 0;
                        strPin = dxfilt.PinInfoStr(0, 0, out hrPin);
                        if ((strPin != null) && (strPin.Length != 0))
                        {
                            iPin = 0;
                            while (true)
                            {
                                dxfilt.PinInfoStr(iPin, 3, out hrPin);
                                strF_MSG = "(disconnected)";
                                // Arrow text: " > --" when pin info 1 is 1, else " < --", then
                                // "-->" when pin info 4 is 0, else "--<".
                                str = " < --";
                                if (dxfilt.PinInfoInt(iPin, 1, out hrPin) == 1)
                                {
                                    str = " > --";
                                }
                                if (dxfilt.PinInfoInt(iPin, 4, out hrPin) == 0)
                                {
                                    str = str + "-->";
                                }
                                else
                                {
                                    str = str + "--<";
                                }
                                LogUtil1.LogEntryCoded(0xb5, strPin, str, strF_MSG, hrPin);
                                iPin = (short)(iPin + 1);
                                strPin = dxfilt.PinInfoStr(iPin, 0, out hrPin);
                                if ((strPin == null) || (strPin.Length == 0))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        public static void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
        {
            // Each holder's track number is remapped by TrkUtil.TrackIndexUpdate with the same
            // flags, so effects follow tracks that move or are removed.
            for (int i = 0; i < m_cEff; i++)
            {
                int iTrackEff = m_rgEff[i].iTrack;
                TrkUtil.TrackIndexUpdate(flags, iTrack, iTrackNew, ref iTrackEff);
                m_rgEff[i].iTrack = iTrackEff;
            }
        }

        public static void EffUnloadTrack(int iTrackDel)
        {
            // Linked files are deleted first, while the 0x27 events that name them still exist.
            EffDeleteFilesLinkedToByTrack(iTrackDel);
            for (int i = 0; i < m_cEff; i++)
            {
                if ((m_rgEff[i].iTrack == iTrackDel) && (m_rgEff[i] != null))
                {
                    AsNative.IVstEffect holder1 = m_rgEff[i].PVst();
                    // The Rtas track view is closed when it is open on a VSTi about to be removed.
                    if ((holder1 != null) && Rtas.IsOpenToVsti(holder1))
                    {
                        Rtas.CloseTrack();
                    }
                    if (EffRemoveFromGraph(i))
                    {
                        // A successful removal shifts later holders down, so i steps back to look
                        // at the same slot again.
                        i--;
                    }
                }
            }
        }

        public static bool EffReverbDecodeProps(byte[] rgbProps, ref sbyte iWet, ref sbyte iDry, ref int iDelay)
        {
            // A one-byte array triggers a debug assertion and returns false. Otherwise the block
            // needs first byte 60 and at least 7 bytes: byte 1 is wet, byte 2 is dry and the delay
            // is read as a long from byte 3.
            int upperBound = rgbProps.GetUpperBound(0);
            if (upperBound == 0)
            {
                ErrMgr.DebugAssertFalseUlc(0x4b2);
                return false;
            }
            if ((rgbProps[0] == 60) && (upperBound >= UB_REVERB_PROPS))
            {
                iWet = (sbyte)rgbProps[1];
                iDry = (sbyte)rgbProps[2];
                iDelay = AsBase.StrUtl.LongInRgb(rgbProps, 3);
                return true;
            }
            return false;
        }

        public static void EffReverbEncodeProps1(byte[] rgbProps, int iRepeatCount, int iDelay)
        {
            // Dry is 100 minus the repeat count: a repeat count of 30 stores wet 30 and dry 70.
            EffReverbEncodeProps(rgbProps, (sbyte)iRepeatCount, (sbyte)(100 - iRepeatCount), iDelay);
        }

        public static void EffReverbEncodeProps(byte[] rgbProps, sbyte iWet, sbyte iDry, int iDelay)
        {
            // The buffer must hold at least 7 bytes; a smaller one triggers a debug assertion and
            // is left untouched.
            if (rgbProps.GetUpperBound(0) >= UB_REVERB_PROPS)
            {
                rgbProps[0] = 60;
                rgbProps[1] = (byte)iWet;
                rgbProps[2] = (byte)iDry;
                AsBase.StrUtl.RgbOfLong(iDelay, 3, rgbProps);
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(0x4b3);
            }
        }

        /// <summary>
        /// Reads the kind 19 header that SaveEffToTrack writes, at the positions the StrUtl helpers
        /// are given. With a clsid of length 5, the clsid starts at 4, the name length sits at 9
        /// and the name starts at 10. With a 3-character name, iStart becomes 12, editor x is at
        /// 13, y at 17, the tag at 21 and the flags at 25. Events too short for the trailing fields
        /// keep their defaults: tag -1, the rest 0.
        /// </summary>
        public static void DecodeEffClsidEvent(string strEvParms, out string strClsid, out string strName, out int xEditor, out int yEditor, out int iEffpTagPersistent, out int flagsPersist)
        {
            strClsid = strName = null;
            iEffpTagPersistent = -1;
            xEditor = 0;
            yEditor = 0;
            flagsPersist = 0;
            int startIndex = strEvParms.Length;
            int iEff = AsBase.StrUtl.IffIn(strEvParms, 3);
            strClsid = AsBase.StrUtl.Mid(strEvParms, 4, iEff);
            int iStart = iEff + 4;
            iEff = AsBase.StrUtl.IffIn(strEvParms, iStart);
            strName = AsBase.StrUtl.Mid(strEvParms, iStart + 1, iEff);
            iStart = iEff + iStart;
            if (((startIndex > iStart) && (startIndex >= (iStart + 8))))
            {
                xEditor = AsBase.StrUtl.LongIn(strEvParms, iStart + 1);
                yEditor = AsBase.StrUtl.LongIn(strEvParms, iStart + 5);
                iStart += 8;
                if (startIndex >= (iStart + 4))
                {
                    iEffpTagPersistent = AsBase.StrUtl.LongIn(strEvParms, iStart + 1);
                    iStart += 4;
                    if (startIndex >= (iStart + 2))
                    {
                        flagsPersist = AsBase.StrUtl.LongIn(strEvParms, iStart + 1);
                    }
                }
            }
        }

        public static void DecodeEffLink(string strEvParms, out string strPathFxProps)
        {
            // The field at 3 is read but unused; the path length sits at 4 and the path starts at
            // 5, matching the event SaveEffPropsToLinkedFile writes.
            int iEff = AsBase.StrUtl.IffIn(strEvParms, 3);
            int cchPath = AsBase.StrUtl.IffIn(strEvParms, 4);
            strPathFxProps = AsBase.StrUtl.Mid(strEvParms, 5, cchPath);
        }

        public static bool SaveEffPropsToLinkedFile(int iTrack, byte[] rgbProps, int iEfft)
        {
            CEffHolder eff;
            // A fresh unique .afx name inside the song folder is built on every call, even when an
            // existing path ends up being reused.
            string strPathFN = AsBase.BaseFileUtil.MakeFullPath(Wvm.MakeUniqueFilename(PageMgr.SZ_afx), SeqMgr.SongDir());
            if (iEfft < 0)
            {
                // With a negative iEfft, the block is written to the new file right away; for a
                // chain holder, only the path is recorded, and SaveSongEffs writes the file.
                if (!CreateFxPropFile(strPathFN, rgbProps))
                {
                    return false;
                }
            }
            else
            {
                if (iEfft < m_cEff)
                {
                    eff = m_rgEff[iEfft];
                }
                else
                {
                    eff = null;
                }
                // A new path is taken when saving to a different file or folder, or when the
                // holder has none yet; otherwise the holder keeps its existing path.
                if (SeqMgr.IsSavingToDifferentFileOrFolder() || string.IsNullOrEmpty(eff.FxPropsPath()))
                {
                    eff.SetFxPropsPath(strPathFN);
                }
                else
                {
                    strPathFN = eff.FxPropsPath();
                }
                eff.SetFxPropsPath(strPathFN);
            }
            // The link event holds a 0 field, the path length and the path, in the layout
            // DecodeEffLink and EffDeleteFilesLinkedToByTrack read.
            string strEv = TrkUtil.SeqSpecific(0x27) + AsBase.StrUtl.Str(0) + AsBase.StrUtl.Str(strPathFN.Length) + strPathFN;
            TrkUtil.InsertSeqSpecificEventStartOfTrack(iTrack, strEv);
            return true;
        }

        public static string MakeAfxFilename()
        {
            return Wvm.MakeUniqueFilename(PageMgr.SZ_afx);
        }

        /// <summary>
        /// Returns false when any live holder's props path equals strPath exactly (a case-sensitive
        /// match); empty paths never match.
        /// </summary>
        public static bool IsAfxPathUnique(string strPath)
        {
            string str;
            for (int i = 0; i < m_cEff; i++)
            {
                CEffHolder eff = m_rgEff[i];
                if (eff != null)
                {
                    str = eff.FxPropsPath();
                    if (((str != null) && (str.Length != 0)) && (str == strPath))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Any existing file at the path is removed first, and false is returned if that fails. The
        /// file holds the 8-character header followed by the props. Exceptions are logged, the
        /// writer is closed and false is returned.
        /// </summary>
        public static bool CreateFxPropFile(string strPathFxProps, byte[] rgbProps)
        {
            BinaryWriter writer = null;
            try
            {
                if (!PageMgr.KillIfFileExists1(strPathFxProps))
                {
                    return false;
                }
                writer = new BinaryWriter(File.Open(strPathFxProps, FileMode.Create, FileAccess.Write));
                FileUtil.BinWriteRgb(writer, AsBase.StrUtl.RgbOfStr(SZ_AsProps0));
                FileUtil.BinWriteRgb(writer, rgbProps);
                writer.Close();
                PageMgr.Dispose(writer);
                return true;
            }
            catch (Exception exception)
            {
                LogUtil.LogExceptionUlc(0x78d, exception);
                if (writer != null)
                {
                    writer.Close();
                    PageMgr.Dispose(writer);
                }
                return false;
            }
        }

        /// <summary>
        /// A missing file returns false without a message. Files shorter than 9 bytes, or with a
        /// wrong header, return false. On success rgbProps holds every byte after the 8-byte
        /// header.
        /// </summary>
        public static bool LoadFxPropFile(string strPathFxProps, ref byte[] rgbProps)
        {
            if (!AsBase.BaseFileUtil.FileExists(strPathFxProps))
            {
                return false;
            }
            BinaryReader reader = null;
            try
            {
                bool flag = false;
                reader = new BinaryReader(File.Open(strPathFxProps, FileMode.Open, FileAccess.Read));
                int num = (int)reader.BaseStream.Length;
                if (num >= 9)
                {
                    rgbProps = reader.ReadBytes(8);
                    if (string.Compare(AsBase.StrUtl.StrOfRgb(rgbProps), SZ_AsProps0) != 0)
                    {
                        reader.Close();
                        PageMgr.Dispose(reader);
                        return false;
                    }
                    rgbProps = reader.ReadBytes(num - 8);
                    flag = true;
                }
                reader.Close();
                PageMgr.Dispose(reader);
                return flag;
            }
            catch (FileNotFoundException)
            {
                ErrMgr.MsgWarningFileNotFound(strPathFxProps);
                return false;
            }
            catch (Exception)
            {
                if (reader != null)
                {
                    reader.Close();
                    PageMgr.Dispose(reader);
                }
                return false;
            }
        }

        public static bool DXDevOutInit()
        {
            // A device made for the other rendering mode is terminated and rebuilt: device code -2
            // when rendering mixed audio, -3 otherwise.
            if ((Wvm.IsRenderingMixedAudio() != m_fDxDevIsRendFile) && (m_dxDev != null))
            {
                ErrMgr.MsgIfHresult(m_dxDev.Term());
                m_dxDev = null;
            }
            if (m_dxDev == null)
            {
                int num;
                m_fDxDevIsRendFile = Wvm.IsRenderingMixedAudio();
                if (m_fDxDevIsRendFile)
                {
                    m_dxDev = Wvm.g_PlayDirShow.DXFilter((short)(-2), 0, out num);
                }
                else
                {
                    m_dxDev = Wvm.g_PlayDirShow.DXFilter((short)(-3), 0, out num);
                }
                if (!ErrMgr.MsgIfHresult(num))
                {
                    // A null device with a success code still returns true; EffConnectChain checks
                    // m_dxDev afterwards and warns.
                    if (m_dxDev == null)
                    {
                        return true;
                    }
                    num = m_dxDev.Init();
                    if (num >= 0)
                    {
                        return true;
                    }
                    // The Init failure code is shown in hex; the device is then terminated and
                    // cleared, and false is returned.
                    ErrMgr.MsgWarning0("Unable to open DirectX Audio Output device. Error " + Convert.ToString(num, 0x10));
                }
                if (m_dxDev != null)
                {
                    m_dxDev.Term();
                    m_dxDev = null;
                }
                return false;
            }
            return true;
        }

        public static void DXDevOutRel()
        {
            // Later DXDevOutInit calls build a new device, because m_dxDev is cleared here.
            if (m_dxDev != null)
            {
                ErrMgr.MsgIfHresult(m_dxDev.Term());
                m_dxDev = null;
            }
        }

        public static bool IsDxConnected()
        {
            if (m_dxFiltSrcLastDXConnect != null)
            {
                return true;
            }
            return false;
        }

        public static void DxDisconnect()
        {
            AsNative.ISrcWave pSrcWave = null;
            // Does nothing unless a DirectX source filter was saved by a connect pass.
            if (m_dxFiltSrcLastDXConnect != null)
            {
                EffConnectChain(11, 1, null, ref pSrcWave);
            }
        }

        public static bool DxScanSong()
        {
            int num;
            // Looks only at track 1 and reports whether any DirectX header (bit 2) is there.
            num = EffScanTrack(1);
            return (((num >> 1) & 1) != 0);
        }

        public static bool DxDeleteAllFromSong()
        {
			int num;

            // The first non-native slot is looked up again after each removal, because removals
            // shift the slots; a failed removal returns false at once.
            num = DxFirstNonNativeLoaded();
            if (num >= 0)
            {
				do 
				{
					if (EffRemoveFromGraph(num))
					{
						num = DxFirstNonNativeLoaded();
					}
					else
					{
						return false;
					}
				}
				while (num >= 0);
			}
            // Track 1's effect events are rewritten to match the reduced chain, keeping the
            // modified state.
            UpdateEffInTrack(1, true);
            return true;
        }

        public static int DxFirstNonNativeLoaded()
        {
            for (int i = 0; i < m_cEff; i++)
            {
                if (!m_rgEff[i].IsNative())
                {
                    return i;
                }
            }
            return -1;
        }

        public static int DxLatency()
        {
            // Reports latency only in state 3 with a DirectX connection; a negative value from
            // info 5, like every other case, gives 0.
            if (AudSubsys.State() == 3)
            {
                int num;
                if (m_dxFiltSrcLastDXConnect != null)
                {
                    num = m_dxFiltSrcLastDXConnect.FilterInfoInt(5, out int hr);
                    if (num >= 0)
                    {
                        return num;
                    }
                }
            }
            return 0;
        }

        public static int PortOfiEfftVsti(int iEfft)
        {
            return SynthMgr.PortOfVst(m_rgEff[iEfft].PVst());
        }

        public static int SynthOfiEfftVsti(int iEfft)
        {
            // Gives -1 when the VST has no port; otherwise it gives the first synth on that port.
            int iPort = SynthMgr.PortOfVst(m_rgEff[iEfft].PVst());
            if (iPort < 0)
            {
                return -1;
            }
            return SynthMgr.ISynthFirstOfPort(iPort);
        }

        public static void LogVst(AsNative.IVstEffect pvst, bool fIncludeName, int cIndent, bool fFull)
        {
            if (Profile.IsLoggingActive())
            {
                string[] strCanDo = {
                    "sendVstEvents", "sendVstMidiEvent", "sendVstTimeInfo", "receiveVstEvents", "receiveVstMidiEvent", "receiveVstTimeInfo", "offline", "plugAsChannelInsert", "plugAsSend", "mixDryWet",
                    "noRealTime", "multipass", "metapass", "1in1out", "1in2out", "2in1out", "2in2out", "2in4out", "4in2out", "4in4out",
                    "4in8out", "8in4out", "8in8out", "midiProgramNames", "conformsToWindowRules", "bypass"
                 };
                bool flag = false;
                int iParm1;
                int num3;
                int num4;
                int cProg;
                int num10;
                int eiLast;
                // Program names are exposed only when the plugin has at least 2 programs and
                // answers 1 to CanDo("midiProgramNames").
                int cPrograms = VstFilterInfoInt(pvst, 2, 0);
                if (cPrograms >= 2)
                {
                    flag = pvst.CanDo("midiProgramNames") == 1;
                }
                bool fExposePrograms = flag;
                if (fExposePrograms)
                {
                    // When names are exposed, fHasPrograms is true if bit 16 of info 0x37 is
                    // clear; when they are not, it is true.
                    num10 = ~(VstFilterInfoInt(pvst, 0x37, 0) >> 0x10) & 1;
                }
                else
                {
                    num10 = 1;
                }
                bool fHasPrograms = (num10) != 0;
                string strCanDos = "";
                for (int i = 0; i < strCanDo.Length; i++)
                {
                    if (pvst.CanDo(strCanDo[i]) == 1)
                    {
                        strCanDos = strCanDos + strCanDo[i] + ",";
                    }
                }
                int iStart = 0;
                // Info id 0 is logged only with fIncludeName; the last id is 12, or 0x35 with
                // fFull.
                if (!fIncludeName)
                {
                    iStart = 1;
                }
                if (fFull)
                {
                    eiLast = 0x35;
                }
                else
                {
                    eiLast = 12;
                }
                int iProgCur = VstFilterInfoInt(pvst, 40, 0);
                num3 = VstFilterInfoInt(pvst, 8, 0);
                num4 = VstFilterInfoInt(pvst, 9, 0);
                cProg = VstFilterInfoInt(pvst, 6, 0);
                int cParameters = VstFilterInfoInt(pvst, 7);
                LogUtil1.LogEntryCoded(0xc2, pvst.Name, strCanDos, num3, num4, cProg, cParameters, cPrograms);
                for (int strParm = iStart; strParm <= eiLast; strParm++)
                {
                    string strValue;
                    int num;
                    // Ids 16 to 19, 24 to 29, 34 to 39 and 42 to 44 are skipped, so of 41 to 44
                    // only 41 is logged.
                    if (((strParm <= 0xf) || (strParm >= 20)) && ((strParm <= 0x17) || (strParm >= 30)) && ((strParm <= 0x21) || (strParm >= 40)) && ((strParm < 0x2a) || (strParm > 0x2c)))
                    {
                        int iLast = 0;
                        num10 = 0;
                        iParm1 = 0;
                        // Each id's index range: ids from 20 use info 8's count, ids from 30 use
                        // info 9's, id 40 uses one entry, ids from 41 use the program count, ids
                        // from 45 use the parameter count, ids 51 and 52 use 16 entries and id 14
                        // uses 3.
                        if (strParm >= 20)
                        {
                            iLast = num3 - 1;
                        }
                        if (strParm >= 30)
                        {
                            iLast = num4 - 1;
                        }
                        if (strParm == 40)
                        {
                            iLast = 0;
                        }
                        else
                        {
                            if (strParm >= 0x29)
                            {
                                iLast = cProg - 1;
                            }
                            if (strParm >= 0x2d)
                            {
                                iLast = cParameters - 1;
                            }
                            if ((strParm == 0x34) || (strParm == 0x33))
                            {
                                iLast = 15;
                            }
                            if (strParm == 14)
                            {
                                iLast = 2;
                            }
                        }
                        // With fHasPrograms, ids 49, 50, 53 and 55 repeat for programs 0 to 15,
                        // and id 53 adds a third index running 0 to 127.
                        if (fHasPrograms)
                        {
                            if (((strParm == 0x35) || (strParm == 50)) || ((strParm == 0x31) || (strParm == 0x37)))
                            {
                                num10 = 15;
                            }
                        }
                        if (strParm == 0x35)
                        {
                            iParm1 = 0x7f;
                        }
                        for (int iProg = 0; iProg <= num10; iProg++)
                        {
                            if (fExposePrograms)
                            {
                                if ((strParm == 0x31) || (strParm == 50) || (strParm == 0x35))
                                {
                                    // With exposed names, ids 49, 50 and 53 take their per-program
                                    // entry count from info 0x39.
                                    iLast = VstFilterInfoInt(pvst, 0x39, iProg) - 1;
                                }
                            }
                            for (int i2 = 0; i2 <= iLast; i2++)
                            {
                                // The composite index packs the program at bit 20 and the third
                                // index at bit 24: program 2, entry 5 and third index 3 give (3 <<
                                // 24) | (2 << 20) | 5 = 52428805.
                                int param = (iProg << 20) | i2;
                                for (num = 0; num <= iParm1; num++)
                                {
                                    int iParm2 = (num << 0x18) | param;
                                    if ((((((((strParm <= 1) || (strParm == 0x16)) || (strParm == 0x17)) || (strParm == 0x20)) || (strParm == 0x21)) || (strParm == 0x29)) || (strParm == 0x31)) || (strParm == 0x33))
                                    {
                                        strValue = VstFilterInfoStr(pvst, strParm, iParm2);
                                    }
                                    else if (((strParm >= 0x2e) && (strParm <= 0x30)) || (strParm == 0x35))
                                    {
                                        strValue = VstFilterInfoStr(pvst, strParm, iParm2);
                                    }
                                    else if (strParm == 0x2d)
                                    {
                                        strValue = StrVstParm(pvst, param);
                                    }
                                    else
                                    {
                                        // Ids 41..44 are read per program by switching the current
                                        // program through info 40. The original program saved in
                                        // iProgCur is restored after each id.
                                        if ((strParm >= 0x29) && (strParm <= 0x2c))
                                        {
                                            pvst.SetFilterInfoInt(40, 0, i2);
                                        }
                                        strValue = Convert.ToString(VstFilterInfoInt(pvst, strParm, param));
                                    }
                                    // " - 1" is blanked for ids 49 to 55, and empty or "0" values
                                    // are not logged; the first entry of program 0 is logged
                                    // without indexes.
                                    if (((strValue == " - 1") && (strParm >= 0x31)) && (strParm <= 0x37))
                                    {
                                        strValue = "";
                                    }
                                    if (((strValue != null) && (strValue.Length != 0)) && (strValue != "0"))
                                    {
                                        if ((i2 == 0) && (iProg == 0))
                                        {
                                            LogUtil1.LogEntryCoded(0xdf, strParm, strValue);
                                        }
                                        else
                                        {
                                            LogUtil1.LogEntryCoded(0xdf, strParm, strValue, i2, iProg);
                                        }
                                    }
                                }
                            }
                        }
                        if ((strParm >= 0x29) && (strParm <= 0x2c))
                        {
                            pvst.SetFilterInfoInt(40, 0, iProgCur);
                        }
                        // After id 48 the loop ends early, with strParm set to eiLast, unless the
                        // plugin has at least 2 programs and supports program names.
                        if (strParm == 0x30)
                        {
                            if (cPrograms >= 2)
                            {
                                if (pvst.CanDo("midiProgramNames") != 1)
                                {
                                    strParm = eiLast;
                                }
                            }
                            else
                            {
                                strParm = eiLast;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds "name:label = value [text]" from info 46, 47, 45 and 48, leaving out ":label"
        /// when it is empty. Name "Gain", label "dB", value 0.5 and text "-6.0" give "Gain:dB = 0.5
        /// [-6.0]".
        /// </summary>
        public static string StrVstParm(AsNative.IVstEffect pvst, int iParam)
        {
            string str = VstFilterInfoStr(pvst, 0x2e, iParam);
            string str2 = VstFilterInfoStr(pvst, 0x2f, iParam);
            if ((str2 != null) && (str2.Length > 0))
            {
                str = str + ":" + str2;
            }
            str = str + " = " + VstFilterInfoR4(pvst, 0x2d, iParam);
            string str3 = VstFilterInfoStr(pvst, 0x30, iParam);
            return str + " [" + str3 + "]";
        }

        public static RegistryKey VstOpenAvailKey(bool fVsti)
        {
            string strSubkeyName = fVsti ? SZ_VstIAvail : SZ_VstAvail;
            return RegUtilAs.GetRegSettingSubkey(strSubkeyName, true, false);
        }

        /// <summary>
        /// The clsid is "VST", then info 4, then the flags, then info 1's text. The "VST" prefix is
        /// what EffScanTrack and EffClsidValidWithCurrentState test, and VstFlagsOfClsid and
        /// VstDllPathOfClsid read fields back from positions 8 and 12.
        /// </summary>
        public static string VstClsid(AsNative.IVstEffect pvst, int lVstFlags)
        {
            string str = VstFilterInfoStr(pvst, 1, 0);
            int lVal = VstFilterInfoInt(pvst, 4, 0);
            string strClsid = SZ_VST + AsBase.StrUtl.StrOfLong1(lVal);
            strClsid = strClsid + AsBase.StrUtl.StrOfLong(lVstFlags);
            strClsid = strClsid + str;
            return strClsid;
        }

        public static string VstDllPathOfClsid(string strClsid)
        {
            return strClsid.Substring(12);
        }

        public static int VstFlagsOfClsid(string strClsid)
        {
            return AsBase.StrUtl.LongIn(strClsid, 8);
        }

        public static string VstProgName(AsNative.IVstEffect pvst)
        {
            try
            {
                // Any exception gives "", the same value VstFilterInfoStr returns after logging
                // its own exceptions.
                return VstFilterInfoStr(pvst, 0x29);
            }
            catch (Exception)
            {
            }
            return "";
        }

        public static bool IsVstModified(AsNative.IVstEffect pvst)
        {
            // Bit 3 of info 13, the same bit SaveUnsavedEffectsProperties tests before rewriting a
            // track.
            int num = VstFilterInfoInt(pvst, 13, 0) >> 3;
            return ((num & 1) != 0);
        }

        public static bool EnsureVstPropertiesAreValid(AsNative.IVstEffect pvst, string strErr)
        {
            // Reports valid in every case without looking at the plugin or strErr.
            return true;
        }

        public static bool AreAnyVstPluginsActive()
        {
            // Looks at chain holders first, then at the VST on each synth's port.
            for (int i = 0; i < m_cEff; i++)
            {
                if (m_rgEff[i].PVst() != null)
                {
                    return true;
                }
            }
            for (int i = 0; i < SynthMgr.SynthCount(); i++)
            {
                if (SynthMgr.VstOfPort(SynthMgr.PortOfSynth(i)) != null)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool AreAnyDxFiltersFloat(bool fOnlyCheck1st)
        {
            int count;
            AsNative.DXFilter dxfilt;
            // For each DirectX filter it finds the first of pins 0 and 1 whose pin info 1 is 0.
            // When that pin's info 5 is 0, a nonzero info 7 logs and returns true; with
            // fOnlyCheck1st, a zero info 7 returns false at the first filter that gets that far.
            for (int i = 0; i < m_cEff; i++)
            {
                dxfilt = m_rgEff[i].Dxfilt();
                if (dxfilt != null)
                {
                    int hr;
                    count = 0;
                    while ((count <= 1) && (dxfilt.PinInfoInt((short)count, 1, out hr) != 0))
                    {
                        count++;
                    }
                    if (count <= 1)
                    {
                        short iPin = (short)count;
                        if (0 == dxfilt.PinInfoInt(iPin, 5, out hr))
                        {
                            if (dxfilt.PinInfoInt(iPin, 7, out hr) != 0)
                            {
                                LogUtil1.LogEntryCoded(0x92);
                                return true;
                            }
                            if (fOnlyCheck1st)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static bool IsVsti(AsNative.IVstEffect pvst)
        {
            if (pvst != null)
            {
                // Bit 4 of info 13; a null pvst is not a VSTi.
                int num = VstFilterInfoInt(pvst, 13, 0) >> 4;
                return ((num & 1) != 0);
            }
            return false;
        }

        /// <summary>
        /// A port counts as VSTi FX when it carries a VST and has port flag 0x200, which
        /// SyncPortsAndSynthsWithVstis sets on ports it creates for chain VSTis; IsVstiSynth is the
        /// same test with the flag clear.
        /// </summary>
        public static bool IsVstiFX(AsNative.IVstEffect pvst)
        {
            bool flag;
            int iPort = SynthMgr.PortOfVst(pvst);
            if ((SynthMgr.VstOfPort(iPort) != null) && SynthMgr.GetPortFlag(iPort, 0x200))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public static bool IsVstiSynth(AsNative.IVstEffect pvst)
        {
            bool flag;
            int iPort = SynthMgr.PortOfVst(pvst);
            if ((SynthMgr.VstOfPort(iPort) != null) && !SynthMgr.GetPortFlag(iPort, 0x200))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public static bool PortIsVstI(int iPort)
        {
            if (SynthMgr.VstOfPort(iPort) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same FX and synth tests as IsVstiFX and IsVstiSynth, taking the port directly, or a
        /// synth index mapped through PortOfSynth in the Synth variants.
        /// </summary>
        public static bool PortIsVstiFX(int iPort)
        {
            bool flag;
            if ((SynthMgr.VstOfPort(iPort) != null) && SynthMgr.GetPortFlag(iPort, 0x200))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public static bool PortIsVstiSynth(int iPort)
        {
            bool flag;
            if ((SynthMgr.VstOfPort(iPort) != null) && !SynthMgr.GetPortFlag(iPort, 0x200))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public static bool SynthIsVsti(int iSynth)
        {
            if (SynthMgr.VstOfPort(SynthMgr.PortOfSynth(iSynth)) != null)
            {
                return true;
            }
            return false;
        }

        public static bool SynthIsVstiFX(int iSynth)
        {
            bool flag;
            int iPort = SynthMgr.PortOfSynth(iSynth);
            if ((SynthMgr.VstOfPort(iPort) != null) && SynthMgr.GetPortFlag(iPort, 0x200))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public static bool SynthIsVstiSynth(int iPort)
        {
            bool flag;
            // iPort is passed to PortOfSynth, so it is used as a synth index.
            int iPort2 = SynthMgr.PortOfSynth(iPort);
            if ((SynthMgr.VstOfPort(iPort2) != null) && !SynthMgr.GetPortFlag(iPort2, 0x200))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Exceptions are logged and give 0, which callers cannot tell apart from a real 0; the
        /// plugin's result code is discarded.
        /// </summary>
        public static int VstFilterInfoInt(AsNative.IVstEffect pvst, int iParm, int iParm1)
        {
            try
            {
                return pvst.FilterInfoInt(iParm, iParm1, out int hr);
            }
            catch (Exception exception)
            {
                LogUtil.LogExceptionUlc(0x562, exception);
            }
            return 0;
        }

        public static int VstFilterInfoInt(AsNative.IVstEffect pvst, int iParm)
        {
            return VstFilterInfoInt(pvst, iParm, 0);
        }

        /// <summary>
        /// Unlike the VST wrappers, the DirectX wrappers catch nothing and discard the result code.
        /// </summary>
        public static int DxFilterInfoInt(AsNative.DXFilter dxfilt, int iParm)
        {
            int hr;
            return dxfilt.FilterInfoInt((short)iParm, out hr);
        }

        public static string VstFilterInfoStr(AsNative.IVstEffect pvst, int iParm, int iParm1)
        {
            try
            {
                return pvst.FilterInfoStr(iParm, iParm1, out int hr);
            }
            catch (Exception exception)
            {
                LogUtil.LogExceptionUlc(0xd32, exception);
            }
            return "";
        }

        public static string VstFilterInfoStr(AsNative.IVstEffect pvst, int iParm)
        {
            return VstFilterInfoStr(pvst, iParm, 0);
        }

        public static float VstFilterInfoR4(AsNative.IVstEffect pvst, int iParm, int iParm1)
        {
            try
            {
                float num = pvst.FilterInfoR4(iParm, iParm1, out int hr);
                return num;
            }
            catch (Exception exception)
            {
                LogUtil.LogExceptionUlc(0x4fe, exception);
            }
            return 0f;
        }

        public static string DxFilterInfoStr(AsNative.DXFilter dxfilt, int iParm)
        {
            int hr;
            return dxfilt.FilterInfoStr((short)iParm, out hr);
        }

        public static CEffHolder EffOfPort(int iPort)
        {
            // Gives null for ports out of range or without a VST; otherwise it finds the holder of
            // the port's VST.
            if ((iPort >= 0) && ((iPort < SynthMgr.PortCount()) && (SynthMgr.VstOfPort(iPort) != null)))
            {
                return EffOfVst(SynthMgr.VstOfPort(iPort));
            }
            return null;
        }

        public static AsNative.IVstEffect VstOfISynth(int iSynth)
        {
            return SynthMgr.VstOfPort(SynthMgr.PortOfSynth(iSynth));
        }

        public static int VstSaveProps(AsNative.IVstEffect pvst, ref byte[] rgbProps)
        {
            // rgbProps stays null unless the call succeeds with a positive size; then that many
            // bytes are copied from the returned handle. An exception is logged and mapped to a
            // fixed failure code.
            rgbProps = null;
            int hr = 0;
            int iByteCount = 0;
            if (pvst != null)
            {
                IntPtr zero = IntPtr.Zero;
                try
                {
                    zero = (IntPtr)pvst.SaveProps(out iByteCount, out hr);
                }
                catch (Exception exception)
                {
                    LogUtil.LogExceptionUlc(0x792, exception);
                    hr = -2147217396;
                }
                if ((hr == 0) && (iByteCount > 0))
                {
                    rgbProps = AsBase.InteropUtil.RgbOfHandle(zero, iByteCount);
                }
            }
            return hr;
        }

        public static int VstLoadProps(AsNative.IVstEffect pvst, byte[] rgbProps)
        {
            int lParam = 0;
            // An empty array skips the call and returns 0. The handle is freed after the call,
            // even when the call throws.
            int cb = rgbProps.GetUpperBound(0) + 1;
            if ((pvst != null) && (cb > 0))
            {
                IntPtr handle = AsBase.InteropUtil.HandleOfRgb(rgbProps, cb);
                IntPtr ptr = handle;
                try
                {
                    lParam = pvst.LoadProps((int)handle);
                }
                catch (Exception exception)
                {
                    LogUtil.LogExceptionUlc(0x793, exception);
                    lParam = -2147217396;
                }
                AsBase.InteropUtil.FreeHandleOfRgb(ptr);
            }
            return lParam;
        }

        public static void LogExceptionState()
        {
            int i;
            for (i = 0; i < m_cEff; i++)
            {
                AsNative.IVstEffect pvst = null;
                CEffHolder holder = m_rgEff[i];
                if (holder != null)
                {
                    pvst = holder.PVst();
                    if (pvst != null)
                    {
                        int flagsVst = VstFilterInfoInt(pvst, 13, 0);
                        LogUtil1.LogEntryCoded(0xdd, i, pvst.Name, flagsVst);
                    }
                }
            }
            i = 0;
            if (0 < SynthMgr.SynthCount())
            {
                // Synth VSTs are logged with indexes 0, -1, -2 and so on, which sets them apart
                // from chain slots logged with 0 and up.
                int iLog = 0;
                do
                {
                    AsNative.IVstEffect effect2 = SynthMgr.VstOfPort(SynthMgr.PortOfSynth(i));
                    if (effect2 != null)
                    {
                        int flagsVst = VstFilterInfoInt(effect2, 13, 0);
                        LogUtil1.LogEntryCoded(0xdd, iLog, effect2.Name, flagsVst);
                    }
                    i++;
                    iLog--;
                }
                while (i < SynthMgr.SynthCount());
            }
        }

        /// <summary>
        /// Lists every chain VST (" f:") and synth VST (" s:") with its info 13 flags in hex. The
        /// last one whose flags share a bit with 0x3e0 is named as actively running; with none at
        /// all, the text is "No VSTs active.".
        /// </summary>
        public static string StrExceptionState()
        {
            string strF_MSG = "";
            string strName = strF_MSG;
            int i = 0;
            while (i < m_cEff)
            {
                AsNative.IVstEffect effect1 = null;
                CEffHolder holder = m_rgEff[i];
                if (holder != null)
                {
                    effect1 = holder.PVst();
                    if (effect1 != null)
                    {
                        int flagsVst = VstFilterInfoInt(effect1, 13, 0);
                        if ((flagsVst & 0x3e0) != 0)
                        {
                            strName = effect1.Name;
                        }
                        strF_MSG = strF_MSG + effect1.Name + " f:" + Convert.ToString(flagsVst, 0x10) + "\r\n";
                    }
                }
                i++;
            }
            i = 0;
            if (0 < SynthMgr.SynthCount())
            {
                AsNative.IVstEffect effect2;
                do
                {
                    effect2 = SynthMgr.VstOfPort(SynthMgr.PortOfSynth(i));
                    if (effect2 != null)
                    {
                        int num = VstFilterInfoInt(effect2, 13, 0);
                        if ((num & 0x3e0) != 0)
                        {
                            strName = effect2.Name;
                        }
                        strF_MSG = strF_MSG + effect2.Name + " s:" + Convert.ToString(num, 0x10) + "\r\n";
                    }
                    i++;
                }
                while (i < SynthMgr.SynthCount());
            }
            if ((strF_MSG != null) && (strF_MSG.Length != 0))
            {
                strF_MSG = "while these VSTs were connected:\r\n" + strF_MSG;
                if ((strName != null) && (strName.Length > 0))
                {
                    strF_MSG = strF_MSG + "and " + strName + " was actively running.\r\n";
                }
            }
            else
            {
                strF_MSG = "No VSTs active.";
            }
            return strF_MSG;
        }

        public static void SyncPortsAndSynthsWithVstis()
        {
            // Runs only when not already running and when a sequence and tracks exist; otherwise,
            // including on reentry, it asserts. The mix is closed for the run and reopened at the
            // end.
            if (!m_fSyncPortsAndSynthsWithVstisActive && ((g.Seq != null) && (g.Tracks != null)))
            {
                bool flag = false;
                bool fWasModified;
                AsNative.IVstEffect effect;
                int iPortVsti;
                int iEfft;
                int wfx;
                int wfx2;
                int synth;
                int fRemovePort;
                if (((AsNative.ISequence)g.Seq).Modified != 0)
                {
                    fWasModified = true;
                }
                else
                {
                    fWasModified = false;
                }
                m_fSyncPortsAndSynthsWithVstisActive = true;
                Rtas.CloseMix();
                int num = 0;
                // First pass: every VSTi in the chain gets a port. Ports created here get flag
                // 0x200, and a MIDI-filter VSTi's new port is chained to its track's port. Ports 0
                // to 30 in use are recorded as bits in num.
                for (iEfft = 0; iEfft < m_cEff; iEfft++)
                {
                    if (m_rgEff == null)
                    {
                        ErrMgr.DebugAssertFalseUlc(0x4ab, iEfft);
                    }
                    else
                    {
                        CEffHolder holder = m_rgEff[iEfft];
                        if (holder == null)
                        {
                            ErrMgr.DebugAssertFalseUlc(0x4ae, iEfft);
                        }
                        else
                        {
                            effect = holder.PVst();
                            if (IsVsti(effect))
                            {
                                wfx2 = SynthMgr.PortOfVst(effect);
                                if (wfx2 == -1)
                                {
                                    wfx2 = CreatePortAndSynthForVSTi(effect, effect.Name);
                                    if (wfx2 != -1)
                                    {
                                        SynthMgr.SetPortFlag(wfx2, 0x200, true);
                                        int iTrack = holder.iTrack;
                                        if (holder.IsVstMidiFilter())
                                        {
                                            SynthMgr.SetPortChain(wfx2, TrkUtil.TrackPort(iTrack));
                                        }
                                    }
                                }
                                if ((wfx2 >= 0) && (wfx2 <= 30))
                                {
                                    num |= 1 << wfx2;
                                }
                            }
                        }
                    }
                }
                // Second pass over MIDI tracks after the hidden first track: pVstOut is a VSTi FX
                // on the track's port, and wfx is the chain VSTi on the track.
                int iTrk = SeqMgr.g_fHideTrack1 + 1;
                if (iTrk <= g.Tracks.Count())
                {
                    do
                    {
                        if (TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrk)))
                        {
                            int portParam = TrkUtil.TrackPort(iTrk);
                            AsNative.IVstEffect pVstOut = null;
                            if ((portParam >= 0) && (portParam < SynthMgr.PortCount()))
                            {
                                pVstOut = SynthMgr.VstOfPort(portParam);
                                if (!IsVstiFX(pVstOut))
                                {
                                    pVstOut = null;
                                }
                            }
                            wfx = IEfftVstiOfTrack(iTrk);
                            bool fCheckFx = true;
                            synth = -1;
                            // Exactly one of the two exists. A VSTi FX port with no chain VSTi
                            // sends the track to the default synth. A chain VSTi whose port is not
                            // VSTi FX switches the track to that VSTi's first synth, using channel
                            // 0 when that synth is VSTi FX.
                            if ((wfx == -1) != (pVstOut == null))
                            {
                                if (wfx == -1)
                                {
                                    synth = SynthMgr.GetDefaultSynth();
                                }
                                else
                                {
                                    iPortVsti = SynthMgr.PortOfVst(m_rgEff[wfx].PVst());
                                    if (iPortVsti < 0)
                                    {
                                        fCheckFx = false;
                                    }
                                    else
                                    {
                                        synth = SynthMgr.ISynthFirstOfPort(iPortVsti);
                                    }
                                }
                                if (fCheckFx && (synth >= 0))
                                {
                                    TrkUtil.SetTrackSynthNoUpdate(iTrk, synth);
                                    if (SynthIsVstiFX(synth))
                                    {
                                        TrkUtil.SetTrackChan(iTrk, 0);
                                    }
                                    flag = true;
                                }
                            }
                            else if (wfx != -1)
                            {
                                // Both exist: only the synth is brought in line with the chain
                                // VSTi's synth.
                                fCheckFx = false;
                                int iSynth = SynthOfiEfftVsti(wfx);
                                if ((iSynth >= 0) && (TrkUtil.TrackSynth(iTrk) != iSynth))
                                {
                                    TrkUtil.SetTrackSynthNoUpdate(iTrk, iSynth);
                                    flag = true;
                                }
                            }
                            else
                            {
                                synth = SynthMgr.ISynthFirstOfPort(portParam);
                            }
                            if (fCheckFx && (synth != -1))
                            {
                                AsNative.IVstEffect pvsti = SynthMgr.VstOfPort(SynthMgr.PortOfSynth(synth));
                                if ((pvsti != null) && IsVstiFX(pvsti))
                                {
                                    // When the chosen synth is a VSTi FX, the track's bank and
                                    // program are sent to its port on channel 0.
                                    SynthMgr.SetPortChanBankProg(portParam, 0, TrkUtil.TrackBankProg(iTrk, false), false);
                                }
                            }
                        }
                        iTrk++;
                    }
                    while (iTrk <= g.Tracks.Count());
                }
                // Third pass: flagged VST ports from 0 to 30 whose bit was not recorded in num are
                // removed; ports above 30 have no bit and are never removed here.
                wfx = SynthMgr.PortCount() - 1;
                if (wfx > 30)
                {
                    wfx = 30;
                }
                for (synth = 0; synth <= wfx; synth++)
                {
                    if ((1 << synth & num) == 0)
                    {
                        if ((SynthMgr.VstOfPort(synth) != null) && SynthMgr.GetPortFlag(synth, 0x200))
                        {
                            fRemovePort = 1;
                        }
                        else
                        {
                            fRemovePort = 0;
                        }
                        if (fRemovePort != 0)
                        {
                                    SynthMgr.RemovePort(synth, true);
                        }
                    }
                }
                // Only when some track's synth changed is the modified state restored and the
                // mixer picture and default MIDI handler refreshed.
                if (flag)
                {
                    SeqMgr.SetSeqModifiedTo(fWasModified);
                    Core.InvalidateMixrPict();
                    SynthMgr.UpdateDefaultMidiHandler();
                }
                Rtas.OpenMix();
                m_fSyncPortsAndSynthsWithVstisActive = false;
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(0x4aa);
            }
        }

        public static int CreatePortAndSynthForVSTi(AsNative.IVstEffect pvst, string strSynthName)
        {
            // Returns the new port, or -1 when no port could be added; the synth gets the VST's
            // latency only when its instance was created.
            int iPort = SynthMgr.PortAdd1(-1, pvst, -1, false);
            if (-1 != iPort)
            {
                int iSynth = SynthMgr.SynthAddInstance(SynthMgr.IClassOfProgId(AsK.STR_PROGID_VSTi), strSynthName, iPort, "");
                if (iSynth != -1)
                {
                    SynthMgr.SynthOfIndex(iSynth).MsecLatency = pvst.MsecLatency;
                }
            }
            return iPort;
        }

        public static bool IsPvstMidiFilter(AsNative.IVstEffect pvst)
        {
            // Compares info 0's text and info 4's number against fixed values; both must match.
            if ((VstFilterInfoStr(pvst, 0) == "tonespace" + "\r\n" + "mucoder") && (VstFilterInfoInt(pvst, 4, 0) == 0x6d753031))
            {
                return true;
            }
            return false;
        }

        public static void SetVstiLatency(AsNative.IVstEffect pvst, int MsecLatency)
        {
            // The latency is stored as a string under the plugin's name in the VstIAvail settings.
            // When it differs from the plugin's current value, the new value is applied,
            // m_fVstiModified is set and MIDI status waits for the VSTi change.
            RegistryKey key = RegUtilAs.GetRegSettingSubkey(SZ_VstIAvail, true, false);
            if (key != null)
            {
                RegistryKey key2 = RegUtil.RegOpenOrCreateKey(key, pvst.Name, true, false);
                if (key2 != null)
                {
                    key2.SetValue(SZ_msecLat, Convert.ToString(MsecLatency));
                    key2.Close();
                    PageMgr.Dispose(key2);
                }
                key.Close();
                PageMgr.Dispose(key);
            }
            if (pvst.MsecLatency != MsecLatency)
            {
                pvst.MsecLatency = MsecLatency;
                m_fVstiModified = true;
                SynthMgr.SetMidiStatus(midiStatus.MS_WaitVstiChange);
            }
        }

        public static void SetDefaultVstLatency(AsNative.IVstEffect pvsti)
        {
            RegistryKey key = RegUtilAs.GetRegSettingSubkey(SZ_VstIAvail, true, false);
            if (key != null)
            {
                RegistryKey key2 = RegUtil.RegOpenOrCreateKey(key, pvsti.Name, false, false);
                if (key2 != null)
                {
                    // Reads the stored latency for the plugin's name, using 0 when none is stored.
                    int msec = RegUtil.RegGetPropValueLong(key2, SZ_msecLat, 0);
                    pvsti.MsecLatency = msec;
                    key2.Close();
                    PageMgr.Dispose(key2);
                }
                key.Close();
                PageMgr.Dispose(key);
            }
        }

        public static void FlushVstis()
        {
            if (m_fVstiModified)
            {
                // Rewrites effect events on every visible track whose synth is a VSTi, keeping the
                // modified state, then clears the flag.
                for (int i = SeqMgr.g_fHideTrack1 + 1; i <= g.Tracks.Count(); i++)
                {
                    if (TrkUtil.TrackSynthIsVsti(i))
                    {
                        UpdateEffInTrack(i, true);
                    }
                }
                m_fVstiModified = false;
            }
        }

        /// <summary>
        /// Rewrites a holder's track when its VST reports the modified bit, when saving to a
        /// different file or folder, or when a native effect is modified. A track holding several
        /// such effects is rewritten once for each, and each rewrite replaces all of that track's
        /// effect events.
        /// </summary>
        public static void SaveUnsavedEffectsProperties()
        {
            for (int i = 0; i < m_cEff; i++)
            {
                AsNative.IVstEffect holder1 = m_rgEff[i].PVst();
                if (holder1 != null)
                {
                    if ((((VstFilterInfoInt(holder1, 13, 0) >> 3) & 1) != 0) || SeqMgr.IsSavingToDifferentFileOrFolder())
                    {
                        UpdateEffInTrack(m_rgEff[i].iTrack, false);
                    }
                }
                else if (m_rgEff[i].IsNative() && m_rgEff[i].IsNativeModified())
                {
                    UpdateEffInTrack(m_rgEff[i].iTrack, false);
                }
            }
        }

        public static bool MapEffToTag(int iTrack, int iEffp, int iParam, ref string strTag)
        {
            // Track-level parameters (iEffp -1) give "param,track,__": parameter 3 on track 2
            // gives "3,2,__". Effect parameters give "param,tag,clsid", and false is returned when
            // no holder has the tag.
            if (iEffp == -1)
            {
                strTag = Convert.ToString(iParam) + "," + Convert.ToString(iTrack) + ",__";
            }
            else
            {
                CEffHolder holder = EffOfIeffp(iEffp);
                if (holder == null)
                {
                    return false;
                }
                strTag = Convert.ToString(iParam) + "," + Convert.ToString(holder.IEffpTagPersistent()) + "," + holder.GetClassID();
            }
            return true;
        }

        /// <summary>
        /// Reverses MapEffToTag with the zero-based Mid. For "3,2,__" the commas are at 1 and 3,
        /// the text at 4 is "__" and the track is read as 2. Otherwise a holder must match both the
        /// tag and the clsid, or false is returned.
        /// </summary>
        public static bool MapTagToEff(string strTag, ref int iTrack, ref int iEffp, ref int iParam)
        {
            int index = strTag.IndexOf(",");
            // The first comma must leave at least one digit in front, and the second must fall at
            // 3 or later.
            if (index < 1)
            {
                return false;
            }
            iParam = (int)AsBase.Conv.Val(AsBase.StrUtl.Mid(strTag, 0, index));
            int index2 = strTag.IndexOf(",", index + 1);
            if (index2 < 3)
            {
                return false;
            }
            if (AsBase.StrUtl.Mid(strTag, index2 + 1, 2) == "__")
            {
                iTrack = (int)AsBase.Conv.Val(AsBase.StrUtl.Mid(strTag, index + 1, (index2 - index) - 1));
                iEffp = -1;
                return true;
            }
            int iEffpTag = (int)AsBase.Conv.Val(AsBase.StrUtl.Mid(strTag, index + 1, (index2 - index) - 1));
            string strClsid = strTag.Substring(index2 + 1);
            for (int i = 0; i < m_cEff; i++)
            {
                                if ((m_rgEff[i].IEffpTagPersistent() == iEffpTag) && (m_rgEff[i].GetClassID() == strClsid))
                {
                    iTrack = m_rgEff[i].iTrack;
                    iEffp = iEffpTag;
                    return true;
                }
            }
            return false;
        }

        public static void EditEffectsPopup(int iTrack, Point ptTopLeft)
        {
            // Counts the track's holders, stopping at 2. Exactly one opens its own editor, while
            // none or several open the effects dialog for the track.
            int iEfft = 0;
            int cEffOfTrack = 0;
            for (int i = 0; i < m_cEff; i++)
            {
                if (m_rgEff[i].iTrack == iTrack)
                {
                    iEfft = i;
                    if (++cEffOfTrack > 1)
                    {
                        break;
                    }
                }
            }
            if (cEffOfTrack == 1)
            {
                CEffHolder holder = m_rgEff[iEfft];
                if (holder != null)
                {
                    holder.ShowFxEditor(ptTopLeft, false);
                }
            }
            else
            {
                DlgDXFilter filter = new DlgDXFilter();
                MDI.SetTopLeftWithinMDI(filter, g.Core);
                filter.ShowDlg(iTrack);
            }
        }

        public static int VstParamValR4toI4(float fltVal)
        {
            // Clamps to 0 through 1, then scales to 0 through 16383 and truncates: 0.5 gives 8191.
            if (fltVal < 0f)
            {
                fltVal = 0f;
            }
            else if (fltVal > 1f)
            {
                fltVal = 1f;
            }
            return (int)(double)(fltVal * 16383f);
        }

        public static float VstParamValI4toR4(int iVal)
        {
            // Clamps to -16383 through 16383, then scales by about 1/16383, so 16383 gives about
            // 1.0.
            if (iVal < -16383)
            {
                iVal = -16383;
            }
            else if (iVal > 0x3fff)
            {
                iVal = 0x3fff;
            }
            return ((float)iVal) * 6.103888E-05f;
        }

        public static int VstParamValI1toI2(int lVal)
        {
            // Maps 0 to 127 onto -16383 to 16383 with 64 at 0: 0 gives -16383, 63 gives -1, and
            // 127 gives (127 - 64) * 260.0476, about 16383.
            if (lVal < 0x40)
            {
                lVal = (int)((Convert.ToDouble(lVal) * 260.03174603174602) - 16383.0);
                return lVal;
            }
            lVal = (int)(Convert.ToDouble((int)(lVal - 0x40)) * 260.04761904761904);
            return lVal;
        }

        public static int VstParamValI2toI1(int lVal)
        {
            // Reverse of VstParamValI1toI2 with truncation: -16383 gives 0, 0 gives 64, and 8192
            // gives 31.5 + 64, truncated to 95.
            if (lVal < 0)
            {
                lVal = (int)(Convert.ToDouble(lVal + 0x3fff) * 0.0038454495513642187);
                return lVal;
            }
            lVal = (int)((Convert.ToDouble(lVal) * 0.0038454495513642187) + 64.0);
            return lVal;
        }

        public static string NameOfEffect(int iEffp, int iParm, AsNative.ITrack trk, int flags)
        {
            string strSynth = null;
            // -3 names the VST on the track's port, using info 0x2e for the parameter name; other
            // values look the holder up by tag. The result is null when neither exists.
            if (iEffp == -3)
            {
                AsNative.IVstEffect pvst = SynthMgr.VstOfPort(TrkUtil.TrackPort(trk.Index));
                if (pvst != null)
                {
                    strSynth = pvst.Name;
                    if (flags == FEffName_AndParm)
                    {
                        strSynth = strSynth + "/" + VstFilterInfoStr(pvst, 0x2e, iParm);
                    }
                }
            }
            else
            {
                CEffHolder holder = EffOfIeffp(iEffp);
                if (holder != null)
                {
                    strSynth = holder.Name();
                    if (flags == FEffName_AndParm)
                    {
                        strSynth = strSynth + "/" + holder.ParameterName(iParm);
                    }
                }
            }
            return strSynth;
        }

        public static void ShowDlgDXFilter(int iTrack)
        {
            DlgDXFilter filter = new DlgDXFilter();
            MDI.SetTopLeftWithinMDI(filter, g.Core);
            filter.ShowDlg(iTrack);
        }

        public static void ShowFxEditor(int iEfft, Point ptTopLeft, bool fModal)
        {
            CEffHolder holder = m_rgEff[iEfft];
            if (holder != null)
            {
                holder.ShowFxEditor(ptTopLeft, fModal);
            }
        }

        public static void ShowVstProperties(AsNative.IVstEffect pvst, Point ptTopLeft, string strCaption, bool fModal)
        {
            Exception e = null;
            if (fModal)
            {
                // A modal call first points Rtas at this VSTi; every path ends by reopening the
                // active track view.
                Rtas.OpenVsti(pvst);
            }
            // When bit 0 of info 3 is set, the plugin's own page is shown under the main window;
            // otherwise DlgVstEdit shows it.
            if ((VstFilterInfoInt(pvst, 3, 0) & 1) != 0)
            {
                try
                {
                    IntPtr handle = g.MDI.Handle;
                    pvst.ShowPropPage1(handle.ToInt32(), ptTopLeft.X, ptTopLeft.Y, strCaption);
                    if (fModal)
                    {
                        // A modal call disables the main window and pumps events while bit 0 of
                        // info 13 stays set. The restore below also runs after an exception,
                        // because it depends only on InModalDialog.
                        MDI.InModalDialog = true;
                        PageMgr.HourGlass(true);
                        g.MDI.Enabled = false;
                        while ((VstFilterInfoInt(pvst, 13) & 1) != 0)
                        {
                            PageMgr.MyDoEvents();
                        }
                    }
                }
                catch (Exception exception)
                {
                    e = exception;
                    LogUtil.LogExceptionUlc(0xa38, e);
                }
                if (fModal && MDI.InModalDialog)
                {
                    g.MDI.Enabled = true;
                    PageMgr.HourGlass(false);
                    MDI.InModalDialog = false;
                    g.MDI.Activate();
                }
            }
            else
            {
                new DlgVstEdit().ShowDlg(pvst, ptTopLeft);
            }
            Rtas.OpenTrackActive();
        }

        public static void NotifyPropertyWindowClosed(Form pformProperties)
        {
            // Every live holder is told, so the one that owns the closed window can react.
            for (int i = 0; i < m_cEff; i++)
            {
                CEffHolder holder = m_rgEff[i];
                if (holder != null)
                {
                    holder.NotifyPropertyWindowClosed(pformProperties);
                }
            }
        }

        public static int VstiSynthCount()
        {
            int iSynth;
            int num = 0;
            for (iSynth = 0; iSynth < SynthMgr.SynthCount(); iSynth++)
            {
                // Counts synths whose port carries a VST, whether FX or not.
                if (SynthMgr.VstOfPort(SynthMgr.PortOfSynth(iSynth)) != null)
                {
                    num++;
                }
            }
            return num;
        }

        public static SynthVsti SynthVstiOfIndex(int iSynth)
        {
            // Casts only when the synth's port carries a VST; otherwise it gives null.
            if (SynthMgr.VstOfPort(SynthMgr.PortOfSynth(iSynth)) != null)
            {
                return (SynthVsti)SynthMgr.SynthOfIndex(iSynth);
            }
            return null;
        }

        /// <summary>
        /// Order of sources: the user's setting (skipped when fInitialDefault is true), then
        /// VstPluginsPath under the machine's software\vst key, then the My Music folder. A path
        /// terminator is added to the result.
        /// </summary>
        public static string VstPluginsFolder(bool fInitialDefault)
        {
            string path = null;
            if (!fInitialDefault)
            {
                path = RegUtilAs.GetRegSetting(SZ_VstPath);
            }
            if ((path == null) || (path.Length == 0))
            {
                RegistryKey key = RegUtil.RegOpenOrCreateKey(Registry.LocalMachine, "software\\vst", false, false);
                if (key != null)
                {
                    path = RegUtil.RegGetPropValueString(key, SZ_VstPluginsPath);
                    key.Close();
                }
            }
            if ((path == null) || (path.Length == 0))
            {
                path = ShellUtil.GetMyMusicPath();
            }
            return AsBase.BaseFileUtil.AddTerminator(path);
        }

        public static AsNative.IVstEffect BrowseForVST(bool fAddToVstRegistry)
        {
            string strPathVst = "";
            // Gives null when the add-in requires VST effects or the path prompt is cancelled;
            // otherwise it loads the chosen file.
            return (((!AddinMgr.RequiresVstEffects() && PageMgr.PromptPathVst(ref strPathVst, 0x101)) ? LoadVst(strPathVst, fAddToVstRegistry) : null));
        }

        /// <summary>
        /// Each registry entry counts as an instrument when bit 2 of "f2" is set, overridden by bit
        /// 4 of "f3" when f3 is present. Matching entries are added with item data -2 for
        /// instruments and -1 for effects, and iSelect is set when a name equals strNameDefault.
        /// </summary>
        public static void AddVstsToList(ListBox lb, bool fVstInstruments, string strNameDefault, ref int iSelect)
        {
            string subkeyPath;
            if (fVstInstruments)
            {
                subkeyPath = SZ_VstIAvail;
            }
            else
            {
                subkeyPath = SZ_VstAvail;
            }
            RegistryKey key2 = RegUtilAs.GetRegSettingSubkey(subkeyPath, true, false);
            string[] subKeyNames = key2.GetSubKeyNames();
            int upperBound = subKeyNames.GetUpperBound(0);
            if (upperBound >= 0)
            {
                RegistryKey key;
                int itemData;
                for (int i = 0; i <= upperBound; i++)
                {
                    key = RegUtil.RegOpenOrCreateKey(key2, subKeyNames[i], true, false);
                    if (key != null)
                    {
                        bool flag = ((RegUtil.RegGetPropValueLong(key, "f2", 0) >> 2) & 1) != 0;
                        if (!string.IsNullOrEmpty(RegUtil.RegGetPropValueString(key, "f3")))
                        {
                            flag = ((RegUtil.RegGetPropValueLong(key, "f3", 0) >> 4) & 1) != 0;
                        }
                        if (flag == fVstInstruments)
                        {
                            if (flag)
                            {
                                itemData = -2;
                            }
                            else
                            {
                                itemData = -1;
                            }
                            AsBase.UiCtrl.CtrlAddItem(lb, subKeyNames[i], itemData);
                            int iItem = lb.Items.Count - 1;
                            if (subKeyNames[i] == strNameDefault)
                            {
                                iSelect = iItem;
                            }
                        }
                    }
                    key.Close();
                    PageMgr.Dispose(key);
                }
            }
            key2.Close();
            PageMgr.Dispose(key2);
        }

        public static AsNative.IVstEffect PvstOfSelectedListBoxEntry(ListBox lb, ref int hr)
        {
            AsNative.IVstEffect effect = null;
            int selectedIndex = lb.SelectedIndex;
            if (selectedIndex >= 0)
            {
                string strVstName = lb.Items[selectedIndex].ToString();
                int itemData = AsBase.UiCtrl.ItemDataOfSelectedIndex(lb);
                PageMgr.HourGlass(true);
                // Item data -2, set by AddVstsToList for instruments, makes PvstOfName read from
                // the VSTi list.
                bool fVst = (itemData == -2L);
                effect = PvstOfName(strVstName, fVst, out hr);
                PageMgr.HourGlass(false);
            }
            return effect;
        }

        /// <summary>
        /// Loads the plugin from the "path" value stored under its name. For a missing file, a
        /// warning is shown and the entry is deleted from the registry. Other failures except one
        /// silent code are shown, and any object loaded on failure is released, so the result is
        /// null.
        /// </summary>
        public static AsNative.IVstEffect PvstOfName(string strVstName, bool fVst, out int hr)
        {
            string subkeyPath;
            RegistryKey key;
            AsNative.IVstEffect pvst = null;
            hr = 0;
            if (fVst)
            {
                subkeyPath = SZ_VstIAvail;
            }
            else
            {
                subkeyPath = SZ_VstAvail;
            }
            key = RegUtilAs.GetRegSettingSubkey(subkeyPath, true, false);
            if (key != null)
            {
                RegistryKey key2 = RegUtil.RegOpenOrCreateKey(key, strVstName, true, false);
                if (key2 != null)
                {
                    string str = RegUtil.RegGetPropValueString(key2, "path");
                    if ((str != null) && (str.Length > 0))
                    {
                        pvst = VstLoadCatch(str, out hr);
                        if (hr != 0)
                        {
                            if (hr != -2147217365)
                            {
                                if (ErrMgr.IsHresultFileNotFound(hr))
                                {
                                    ErrMgr.MsgWarning0("The plugin \"" + strVstName + "\" cannot be found at:\r\n" + str);
                                    RegUtil.RegDeleteKeyTree(key, strVstName);
                                }
                                else
                                {
                                    ErrMgr.MsgIfHresult(hr);
                                }
                            }
                            if (pvst != null)
                            {
                                PageMgr.ReleaseComObject(pvst);
                                pvst = null;
                            }
                        }
                    }
                    key2.Close();
                    PageMgr.Dispose(key2);
                }
                key.Close();
                PageMgr.Dispose(key);
            }
            return pvst;
        }

        /// <summary>
        /// Shows a yellow status line and the hourglass; HideStatusWaitingForVst reverses both.
        /// </summary>
        public static void ShowStatusWaitingForVst(string strNameVst)
        {
            Color color = Color.Yellow;
            g.Core.ShowStatus("Waiting for VST " + strNameVst, color, false);
            PageMgr.HourGlass(true);
        }

        public static void HideStatusWaitingForVst()
        {
            g.Core.HideStatus();
            PageMgr.HourGlass(false);
        }

        /// <summary>
        /// Resolves strPath against the song folder, or the current folder when none is set, and
        /// requires the result to start with that folder plus a separator, ignoring case. With base
        /// C:\Songs\A\, "x.afx" is inside, while "..\B\x.afx" resolves to C:\Songs\B\x.afx and is
        /// outside. A rooted strPath is checked as given, and any exception gives false.
        /// </summary>
        private static bool IsPathInSongDir(string strPath)
        {
            try
            {
                string strDir = SeqMgr.SongDir();
                string strBase = Path.GetFullPath(string.IsNullOrEmpty(strDir) ? "." : strDir);
                strBase = strBase.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string strFull = Path.GetFullPath(Path.Combine(strBase, strPath));
                return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Grows by 10 when the spare slot is taken: m_ubEff 0 and m_cEff 0 give m_ubEff 10 and an
        /// array of 11 slots. It returns true in every case.
        /// </summary>
        private static bool MakeRoomInRgEff()
        {
            if (m_cEff >= m_ubEff)
            {
                m_ubEff += 10;
                Array.Resize<CEffHolder>(ref m_rgEff, m_ubEff + 1);
            }
            return true;
        }
    }
}
