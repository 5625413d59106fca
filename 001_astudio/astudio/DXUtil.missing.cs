using System;
using System.IO;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
{
	partial class DXUtil
	{
		// The effects the song's tracks name (SaveEffToTrack: header 0x13, then its properties as
		// chunks 20 or a link 0x27 to a props file) replace those of the previous song.
		public static void EffLoadSong()
		{
			EffUnload();
			string strNotLoaded = "";
			for (int iTrack = 1; iTrack <= g.Tracks.Count(); iTrack++)
			{
				AsNative.MidiEvent evHdr = null;
				TrkUtil.NextSeqSpecificEvent(iTrack, ref evHdr, 0x13);
				while (evHdr != null)
				{
					string strClsid, strName;
					int xEditor, yEditor, iEffpTag, flagsPersist;
					DecodeEffClsidEvent(TrkUtil.EvStringParm(evHdr), out strClsid, out strName, out xEditor, out yEditor, out iEffpTag, out flagsPersist);
					// the property events after the header, up to the next header
					byte[] rgbProps = null;
					string strProps = "", strPathFxProps = null;
					AsNative.MidiEvent ev = evHdr;
					for (bool f = TrkUtil.EvAdvanceToNext(ref ev, 0xFF7F); f && !TrkUtil.IsSeqSpecificEvent(ev, 0x13); f = TrkUtil.EvAdvanceToNext(ref ev, 0xFF7F))
					{
						if (TrkUtil.IsSeqSpecificEvent(ev, 20))
							strProps += TrkUtil.EvStringParm(ev).Substring(3);
						else if (TrkUtil.IsSeqSpecificEvent(ev, 0x27))
						{
							DecodeEffLink(TrkUtil.EvStringParm(ev), out strPathFxProps);
							if (!LoadFxPropFile(strPathFxProps, ref rgbProps))
								rgbProps = null;
						}
					}
					if (rgbProps == null && strProps.Length > 0)
						rgbProps = StrUtl.RgbOfStr(strProps);
					TrkUtil.NextSeqSpecificEvent(iTrack, ref evHdr, 0x13);

					CEffHolder eff = new CEffHolder();
					eff.iTrack = iTrack;
					eff.EffSetXEditor(xEditor);
					eff.EffSetYEditor(yEditor);
					eff.SetFlagsPersist(flagsPersist);
					eff.SetFxPropsPath(strPathFxProps);
					bool fLoaded = false;
					string strErr;
					if (strClsid.Length < 8)
					{
						// native effect "00" + (index + 1)
						AsNative.IEff peff = null;
						int iNative = Convert.ToInt32(strClsid) - 1;
						if (WOut.PlayWave() != null && WOut.PlayWave().CreateEff(iNative, out peff) == 0 && peff != null)
						{
							eff.SetEff(peff);
							eff.INative = iNative;
							fLoaded = true;
						}
					}
					else if (StrUtl.Left(strClsid, 3) == SZ_VST && !AddinMgr.RequiresVstEffects())
						fLoaded = eff.LoadVst(strClsid, rgbProps, out strErr);
					if (fLoaded && EffAddToGraph(eff, iEffpTag) != -1)
					{
						if (rgbProps != null && eff.PVst() == null)
							eff.LoadProps(rgbProps);
					}
					else
						strNotLoaded += "\r\n" + strName;
				}
			}
			if (strNotLoaded.Length > 0)
				ErrMgr.MsgWarning0("These effects of the song could not be loaded:" + strNotLoaded);
		}

		// The VST at strPathVst (no VST host here: VstLoadCatch finds none); with fAddToVstRegistry it
		// joins the lists of available VSTs (SZ_VstAvail, SZ_VstIAvail) under its name.
		public static AsNative.IVstEffect LoadVst(string strPathVst, bool fAddToVstRegistry)
		{
			int hr;
			AsNative.IVstEffect pvst = VstLoadCatch(strPathVst, out hr);
			if (pvst == null)
			{
				if (ErrMgr.IsHresultFileNotFound(hr))
					ErrMgr.MsgWarning0("The plugin cannot be found at:\r\n" + strPathVst);
				else
					ErrMgr.MsgIfHresult(hr);
				return null;
			}
			if (fAddToVstRegistry)
			{
				Microsoft.Win32.RegistryKey key = RegUtilAs.GetRegSettingSubkey(IsVsti(pvst) ? SZ_VstIAvail : SZ_VstAvail, true, false);
				if (key != null)
				{
					Microsoft.Win32.RegistryKey key2 = RegUtil.RegOpenOrCreateKey(key, pvst.Name, true, true);
					if (key2 != null)
					{
						key2.SetValue("path", strPathVst);
						key2.Close();
					}
					key.Close();
				}
			}
			return pvst;
		}

		// A VST plug-in DLL is not loaded here (no VST host): hr tells a missing file from a file
		// that cannot be loaded.
		public static AsNative.IVstEffect VstLoadCatch(string strPathVst, out int hr)
		{
			hr = File.Exists(strPathVst) ? Midi.E_NOTSUPPORTED : unchecked((int)0x80070002);
			return null;
		}
	}
}
