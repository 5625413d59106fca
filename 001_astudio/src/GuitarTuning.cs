/*
 * Holds a string-and-fret tuning. A style picks the highest string index and a default open note
 * per string, an array stores each string's actual open note, and a capo fret is kept alongside.
 * LoadProps builds the state from a packed character string given as an argument, or from a hex
 * registry value, or from per-string registry values. SaveProps packs the state the same way and
 * writes it to the registry. The static helpers keep one such string in a track's
 * sequencer-specific event 38. MapNoteToStringAndFret assigns notes using a per-string usage array
 * prepared by InitStrings.
 */
namespace astudio
{
	using System;
	
	public class GuitarTuning
	{
		/// <summary>
		/// Open note per string index; six slots cover the largest string index of 5.
		/// </summary>
		private int[] m_mpStringToNote0;
		private const string SZ_GtStr = "GtStr";
		private int m_iStyle;
		private int m_iStringMax;
		private int m_iFretCapo;
		
		/// <summary>
		/// Deleting every existing event before inserting leaves exactly one fret-property event at
		/// the top of the track; tracks below 1 are ignored.
		/// </summary>
		public static void TrkSaveFretProps(int iTrack, string strProps)
		{
			if (iTrack >= 1)
			{
				// Delete all existing fret property events
				TrkUtil.DeleteAllSeqSpecificEvents(iTrack, 38);
				// Place the new one at top of track
				TrkUtil.InsertMetaEventStartOfTrack(iTrack, 0xff7f, TrkUtil.SeqSpecific(38) + strProps);
			}
		}
		
		/// <summary>
		/// strProps stays empty for an out-of-range track, no event, or a parameter of fewer than 4
		/// characters.
		/// </summary>
		public static void TrkLoadFretProps(int iTrack, ref string strProps)
		{
			AsNative.MidiEvent pevSeqSpec;
			string s;
			
			strProps = "";
			if ((iTrack >= 1) && (iTrack <= g.Tracks.Count()))
			{
				// Fret tunings are located at start of track
				pevSeqSpec = TrkUtil.FirstSeqSpecificEvent(iTrack, 38);
				if (pevSeqSpec != null)
				{
					// skip 3 character prefix
					s = TrkUtil.EvStringParm(pevSeqSpec);
					if (s.Length >= 4)
					{
						strProps = s.Substring(3);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Style 1 gives 3, style 2 gives 4, and any other style gives 5; the value is the highest
		/// string index, not a count.
		/// </summary>
		public static int StringMaxOfStyle(int iStyle)
		{
			if (iStyle == 1)
			{
				return 3;
			}
			else
			{
				return iStyle == 2 ? 4 : 5;
			}
		}
		
		/// <summary>
		/// E.g. style 0: string 0 gives 40, string 4 gives 59, string 5 gives 64; style 1, string 3
		/// gives 43; style 2, string 0 gives 23.
		/// </summary>
		public static int StringTuneDefault(int iStyle, int iString)
		{
			int iTune;
			
			if (iStyle == 0)
			{
				iTune = (iString + 8) * 5;
				if (iString >= 4)
				{
					iTune = iTune - 1;
				}
			}
			else
			{
				iTune = (iString * 5) + 28;
				if (iStyle >= 2)
				{
					iTune = iTune - 5;
				}
			}
			return iTune;
		}
		
		public int FretCapo()
		{
			return m_iFretCapo;
		}
		
		public void SetFretCapo(int iFret)
		{
			m_iFretCapo = iFret;
		}
		
		public int StringMax()
		{
			return m_iStringMax;
		}
		
		public int Style()
		{
			return m_iStyle;
		}
		
		public GuitarTuning()
		{
			m_mpStringToNote0 = new int[6];
			LoadProps(null);
		}
		
		/// <summary>
		/// Only the style and the string limit change; the open notes keep their previous values.
		/// </summary>
		public void SetStyle(int iStyle)
		{
			m_iStyle = iStyle;
			m_iStringMax = iStyle == 1 ? 3 : (iStyle == 2 ? 4 : 5);
		}
		
		/// <summary>
		/// -1 selects the style's default note, computed as in StringTuneDefault.
		/// </summary>
		public void SetStringTune(int iString, int iNote)
		{
			int iEbSoTune;
			
			if (iNote == -1)
			{
				switch (m_iStyle)
				{
					case 0: 
						iEbSoTune = (iString + 8) * 5;
						if (iString >= 4) iEbSoTune = iEbSoTune - 1;
						break;
					default: 
						iEbSoTune = (iString * 5) + 28;
						if (m_iStyle >= 2) iEbSoTune = iEbSoTune - 5;
						break;
				}
				iNote = iEbSoTune;
			}
			m_mpStringToNote0[iString] = iNote;
		}
		
		/// <summary>
		/// The capo is not applied; the fret counts from the open string, and -1 marks an
		/// out-of-range input.
		/// </summary>
		public int NoteOfFretString(int iFret, int iString)
		{
			
			if (iString >= 0 && iFret >= 0 && iString <= m_iStringMax)
			{
				return m_mpStringToNote0[iString] + iFret;
			}
			else
			{
				return -1;
			}
		}
		
		/// <summary>
		/// Every used string is marked -1 (free); MapNoteToStringAndFret requires an array at least
		/// StringMax+1 long.
		/// </summary>
		public void InitStrings(ref int[] rgStringFret)
		{
			short nStr;
			
			Array.Resize(ref rgStringFret, m_iStringMax + 1);
			for (nStr = 0; nStr <= m_iStringMax; nStr++)
			{
				rgStringFret[nStr] = -1;
			}
		}
		
		/// <summary>
		/// Searches from the highest string index downward for the first free string on which the
		/// note lies at least one fret past the capo and at most fret 25. The fret is still counted
		/// from the open string: open 40 with the capo at 2 requires at least 43, and note 45 gives
		/// fret 5. If nothing fits, both outputs are -1; otherwise that string is marked used.
		/// </summary>
		public void MapNoteToStringAndFret(int iNote, ref int iString, ref int iFret, int[] rgStringFret)
		{
			int iCapoFret;
			int iBottomNote;
			
			iCapoFret = 0;
			if (m_iFretCapo >= 0)
			{
				iCapoFret = m_iFretCapo + 1;
			}
			
			for (iString = m_iStringMax; iString >= 0; iString += -1)
			{
				if (iString >= 0 && iString <= m_iStringMax)
				{
					iBottomNote = m_mpStringToNote0[iString];
				}
				else
				{
					iBottomNote = -1;
				}
				if (iNote >= (iBottomNote + iCapoFret))
				{
					iFret = iNote - iBottomNote;
					if (iFret <= 25 && (rgStringFret[iString] == -1))
					{
						break;
					}
				}
			}
			
			if (iString < 0)
			{
				iString = -1;
				iFret = -1;
			}
			else
			{
				rgStringFret[iString] = iFret;
			}
		}
		
		// Converts the tuning to a string
		// Format: style:char, fretCapo:char(127 = none), then per string the note's offset from the default tuning plus 64:char(0-127)
		public string SaveProps()
		{
			int iString;
			string strBuf;
			string strHex;
			int iTuneNote;
			int i2;
			
			// -1 & 127 is 127, which LoadProps reads back as no capo.
			strBuf = AsBase.StrUtl.Str(m_iStyle) + AsBase.StrUtl.Str(m_iFretCapo & 127);
			for (iString = 0; iString <= m_iStringMax; iString++)
			{
				switch (m_iStyle)
				{
					case 0: 
						i2 = -40 - (iString * 5);
						if (iString >= 4) i2 = i2 + 1;
						break;
					default: 
						i2 = -28 - (iString * 5);
						if (m_iStyle >= 2) i2 = i2 + 5;
						break;
				}
				// Stores the offset from the default plus 64, clamped to 0..127, e.g. style 0,
				// string 1 (default 45) tuned to 43 gives 62.
				iTuneNote = i2 + m_mpStringToNote0[iString] + 64;
				if (iTuneNote < 0)
				{
					iTuneNote = 0;
				}
				else if (iTuneNote > 127)
				{
					iTuneNote = 127;
				}
				strBuf = strBuf + AsBase.StrUtl.Str(iTuneNote);
			}
			
			// Save
			strHex = AsBase.StrUtl.HexStrOfRgb(AsBase.StrUtl.RgbOfStr(strBuf));
			if (strHex == "007F404040404040")
			{
				strHex = ""; // equivalent empty prefs string
			}
			RegUtilAs.SetRegSetting(Kybd.SZ_GtrStl1, strHex);
			
			return strBuf;
		}
		
		// strPropsParm can be null, in which case the settings are read from the registry
		public void LoadProps(string strPropsParm)
		{
			int iString;
			int iTuneNote;
			string strPropsT;
			string s;
			int cchProps;
			int iN;
			int iDefault;
			int iPos;
			int iOffset;
			
			strPropsT = strPropsParm;
			// The capo comes from the registry first and is overridden only by a second character
			// in the props string.
			m_iFretCapo = RegUtilAs.GetRegSettingLong(Kybd.SZ_Capo, -1);
			if (string.IsNullOrEmpty(strPropsParm))
			{
				// Read from registry
				s = RegUtilAs.GetRegSetting(Kybd.SZ_GtrStl1);
				if (!string.IsNullOrEmpty(s))
				{
					strPropsT = AsBase.StrUtl.StrOfRgb(AsBase.StrUtl.RgbOfHexStr(s));
				}
			}
			cchProps = 0;
			if (string.IsNullOrEmpty(strPropsT))
			{
				m_iStyle = RegUtilAs.GetRegSettingLong(Kybd.SZ_GtrStl, 0);
			}
			else
			{
				cchProps = strPropsT.Length;
				m_iStyle = AsBase.StrUtl.IffIn(strPropsT, 0);
				if (cchProps > 1)
				{
					iN = AsBase.StrUtl.IffIn(strPropsT, 1);
					m_iFretCapo = iN;
					if (iN == 127)
					{
						m_iFretCapo = -1; // none
					}
				}
			}
			
			m_iStringMax = m_iStyle == 1 ? 3 : (m_iStyle == 2 ? 4 : 5);
			
			// Get Tunes
			for (iString = 0; iString <= m_iStringMax; iString++)
			{
				// Characters from index 2 on hold one string each; strings beyond the string's
				// length fall back to the per-string registry offsets.
				iPos = iString + 2;
				if (cchProps >= (iPos + 1))
				{
					// new format
					iOffset = AsBase.StrUtl.IffIn(strPropsT, iPos) - 64;
					
					switch (m_iStyle)
					{
						case 0: 
							iTuneNote = (iString + 8) * 5;
							if (iString >= 4) iTuneNote = iTuneNote - 1;
							break;
						default: 
							iTuneNote = (iString * 5) + 28;
							if (m_iStyle >= 2) iTuneNote = iTuneNote - 5;
							break;
					}
					m_mpStringToNote0[iString] = iTuneNote + iOffset;
				}
				else
				{
					// Get 'em individually from the registry
					iN = RegUtilAs.GetRegSettingLong(SZ_GtStr + Convert.ToString(iString), 0);
					switch (m_iStyle)
					{
						case 0: 
							iDefault = (iString + 8) * 5;
							if (iString >= 4) iDefault = iDefault - 1;
							break;
						default: 
							iDefault = (iString * 5) + 28;
							if (m_iStyle >= 2) iDefault = iDefault - 5;
							break;
						
					}
					m_mpStringToNote0[iString] = iDefault + iN;
				}
			}
			
			LogThisInstance();
		}
		
		public void LogThisInstance()
		{
			int nString;
			
			// Writes the style and capo, then one coded entry per string, only when logging is
			// active.
			if (Profile.IsLoggingActive())
			{
				LogUtil1.LogEntryCoded(203, 1, m_iStyle, m_iStringMax, m_iFretCapo);
				for (nString = 0; nString <= m_iStringMax; nString++)
				{
					LogUtil1.LogEntryCoded(203, 2, nString, m_mpStringToNote0[nString]);
				}
			}
		}
	}
	
}
