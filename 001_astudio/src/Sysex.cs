namespace astudio {
	using System;
	using AsBase;
	using AsNative;
	
	public class Sysex {
		public static int Gm1On = 1;
		public static int GmOff = 2;
		public static int Gm2On = 3;
		
		public static String Symbolic(String strParm) {
			String s;
			s = null;
			// Bytes 0 to 3 are read, so shorter parameters give null.
			if(strParm.Length>=4)
			{
				int iRegLo, iState, iRegHi, iParmOn;

				iRegHi = StrUtl.IffIn(strParm, 0);
				iState = StrUtl.IffIn(strParm, 1);
				iRegLo = StrUtl.IffIn(strParm, 2);
				iParmOn = StrUtl.IffIn(strParm, 3);

				if(iRegHi==0x7e)
				{
					s = "Non-realtime SysEx";
					if(iRegLo==0x09)
					{
						s += " GM";
						if(iParmOn == 0x01)
							s += " 1 On";
						else if(iParmOn == 0x02)
							s += " Off";
						else if(iParmOn == 0x03)
							s += " 2 On";
						// 0x7f in byte 1 means all channels; any other value is shown as a channel
						// number.
						if(iState != 0x7f)
							s += " chan " + Convert.ToString(iState);
					}
				}
				else if(iRegHi == 0x7f)
				{
					s = "Universal Real Time:";
					if(iRegLo == 0x04)
					{
						s += "Device Control:";
						if(iParmOn == 0x03)
							s += "Master Fine Tuning";
						else if(iParmOn == 0x04)
							s += "Master Coarse Tuning";
						else if(iParmOn == 0x05)
							s += "Global Parameter Control";
					}
					else if(iRegLo == 0x09)
					{
						s += "Control Destination Setting:";
						if(iParmOn == 0x01)
							s += "Channel Pressure";
						else if(iParmOn == 0x02)
							s += "Polyphonic Key Pressure";
						else if(iParmOn == 0x03)
							s += "Control Change Message";
					}
					else if(iRegLo == 0x0A)
					{
						s += "Key-Based Instrument Control:";
						if(iParmOn == 0x01)
							s += "Basic Message";
					}
				}
			}
			return s;
		}

		public static bool ParseSysExclusive(String strText, ref String strParm) {
			int lArg;
			int iCol;
			int iCtl;
			bool fBad;
			// Empty or delimiter-only text returns true with an empty strParm.
			strParm = "";
			iCol = 0;
			fBad = false;
			if(NextHexNum(strText, ref iCol, out lArg))
			{
				do
				{
					if(lArg > 127)
					{
						// lArg becomes -1 so the final check fails unless an F0 or a proper F7
						// resets it.
						iCtl = lArg;
						lArg = -1;
						if(iCtl == 0xF0)
						{

							/* SysExStart is OK only first.
							*/

							if(!String.IsNullOrEmpty(strParm))
							{
								fBad = true;
								break;
							}
							// F0 is never added to strParm, so several F0 bytes before any data
							// are all accepted.
							lArg = 0;
						}
						else
						{
							/* SysExEnd -- OK only if there are
							 * no more hex characters. Any other
							 * control value is an error.
							*/
							if(iCtl != 0xF7 || NextHexNum(strText, ref iCol, out lArg))
							{
								fBad = true;
								break;
							}
							// After F7 a false NextHexNum means either end of text (lArg 0,
							// success) or a bad character (-1, failure).
							if(lArg == -1)
							{
								break;
							}
						}
					}
					else
					{
						/* Normal byte value: Append to parameter.
						*/
						strParm = strParm + StrUtl.Str(lArg);
					}

				} while(NextHexNum(strText, ref iCol, out lArg));
			}

			/* Now return value.
			*/
			if(fBad || lArg < 0)
			{
				ErrMgr.MsgWarning(442);
				return false;
			}
			return true;
		}

		public static bool IsEventValidOnInvisibleFirstTrack(MidiEvent ev) {
			int iRegHi;
			int iRegLo;
			String s;
			s = TrkUtil.EvStringParm(ev);
			iRegHi = StrUtl.IffIn(s, 0);
			iRegLo = StrUtl.IffIn(s, 1);
			// Only universal messages whose byte 1 is 0x7f pass.
			if((iRegHi==0x7e)||(iRegHi==0x7f))
			{
				if(iRegLo == 0x7f)
					return true;
			}
			return false;
		}

		/** Create non-realtime SysEx Buffer.
		**/
		public static byte[] RgbNonRealtime(byte[] rgbParm) {
			int iLenRgb;
			byte[] rgb;
			iLenRgb = rgbParm.Length;
			// Layout is F0 7E 7F, the payload, then F7, so a 1-byte payload gives 5 bytes.
			rgb = new byte[iLenRgb + 4];
			rgb[0] = 0xF0;
			rgb[1] = 0x7e;
			rgb[2] = 0x7f;
			Array.Copy(rgbParm, 0, rgb, 3, iLenRgb);
			rgb[iLenRgb+3] = 0xF7;
			return rgb;
		}
		/** Create GM Reset message. iParm can be:
		**	1 = GM On,
		**  2 = GM Off
		**  3 = GM 2 On
		**/
		public static byte[] RgbGmReset(int iParm) {
			byte[] rgbParm;
			// Values whose low two bits are zero, such as 0 or 4, give null.
			if((iParm & 0x03) > 0)
			{
				rgbParm = new byte[2];
				rgbParm[0] = 0x09;	// General MIDI sub-ID
				rgbParm[1] = (byte)iParm;
				return RgbNonRealtime(rgbParm);
			}
			return null;
		}

		/** Create Master Volume message from a 14-bit volume,
		**  low 7 bits first.
		**/
		public static byte[] RgbMasterVol(int iVol) {
			byte[] rgbParm, rgb;
			rgbParm = new byte[4];
			// Device Control sub-IDs 04 01, then the volume: 16383 gives 7F 7F; 8192 gives 00 40.
			rgbParm[0] = 0x04;
			rgbParm[1] = 0x01;
			rgbParm[2] = (byte)(iVol & 0x7f);
			rgbParm[3] = (byte)((iVol>>7) & 0x7f);
			rgb = RgbNonRealtime(rgbParm);
			rgb[1] = 0x7f;	// Universal Real Time
			return rgb;
		}

		/** Get next number in SysEx text: Skip delimiters (space, CR, LF)
		 * and convert the hex chars that follow into a number. Then return number in lArg.
		 * Increments iColNext to after value. lArg is set to -1 if a character
		 * that is neither hex nor delimiter is found.
		**/
		private static bool NextHexNum(String strArgs, ref int iColNext, out int lArg) {
			bool fAny=false;
			int ch;
			bool fCont;
			bool fDone;
			lArg = 0;
			fCont = false;
			fDone = false;
			// At or past the end of text nothing is read and false is returned with lArg 0, so
			// callers can tell the end apart from a bad character (-1).
			if(iColNext < strArgs.Length)
			{
				do
				{
					ch = StrUtl.IffIn(strArgs, iColNext);
					iColNext += 1;
					switch(ch)
					{
						case ' ':
						case '\r':
						case '\n':
							/* A delimiter ends a number already begun.
							*/
							if(fCont)
								fDone = true;
							break;
						default:
							// A digit adds ch-48, folded in as (lArg-3)*16: "53" gives 5, then
							// (2*16)+51 = 83 = 0x53.
							if(ch>='0' && ch <= '9')
							{
								/* Base value of 48 ('0') is nice, but these are hex.
								 * -3 will take this back to the regular hex digits also.
								*/
								lArg = ((lArg-3)*16)+ch;
								fCont = true;
							}
							else if(ch >= 'A' && ch <= 'F')
							{
								// 'C' (67) with lArg 0 gives 67-65+10 = 12; the lowercase branch
								// does the same from 97.
								lArg = ch + (lArg*16) - 65 + 10;
								fCont = true;
							}
							else if(ch >= 'a' && ch <= 'f')
							{
								lArg = ch + (lArg*16) - 97 + 10;
								fCont = true;
							}
							else
							{
								lArg = -1;
								return false;
							}
							break;
					}
				} while(!fDone && iColNext<strArgs.Length);
			}
			// Delimiters alone do not count as a number.
			if(lArg >= 0 && fCont)
				fAny = true;
			return fAny;
		}
	}
}
