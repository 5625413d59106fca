/*
 * Detects SoundFont-capable sound devices through a COM manager, matches MIDI output ports to
 * them, and writes device, bank and program details to the log. SFontInit must run first: it
 * creates m_sfmgr, stores the device count in m_cSfDevs, and clears the manager on failure, so a
 * null manager means the feature is off. SfontDev pairs an output port with a device by name and
 * hands the caller a COM object, which NewSynthSfont wraps for playback. One registry bit lets the
 * user turn the feature off, and another records that the one-time detection notice was shown.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Microsoft.VisualC;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
    public sealed class SFontUtil
    {
        public static ushort SF_PERCUSSION_BANK = 0x8000; // percussion device bank id
        /// <summary>
        /// Null when the feature is turned off, initialization failed or SFontTerm ran; SfontDev
        /// and LogSfontDevs check it before use.
        /// </summary>
        public static Sfmgr   m_sfmgr;
        public static int     m_cSfDevs = 0; // # of suitable sf devices. Do not reference any public or
                                         // public member of m_sfmgr or its dev's
                                         // interface if this is 0.

        const int IRB_NOTIFY_MOVED = 24;
        /// <summary>
        /// Registry bit set when the user declines SoundFont use; while it is set, SFontInit does
        /// nothing.
        /// </summary>
        const int IRB_SFONT_NOUSE = 25;

        public static void SFontInit()
        {
            int hr;
            Exception excep = null;

            // return if user has elected not to use them.

            if (!RegUtilAs.TestRegBit(IRB_SFONT_NOUSE))
            {
                try
                {
                    m_sfmgr = new SfmgrClass();
                    if (m_sfmgr != null)
                    {
                        LogUtil1.LogEntryCoded(27); // SFONTLOG_ASREF

                        hr = ((ISfmgr) m_sfmgr).Init();
                        // A non-zero HRESULT from Init means no manager is kept. The no-drivers
                        // code offers to turn the feature off, the no-software-device code stays
                        // silent, and any other code is shown to the user.
                        if (hr != 0)
                        {
                            LogUtil1.LogEntryCoded(78, hr); // Could not init sf drivers, HR: 0x%x

                            if (hr == -2147217381) // no supported drivers
                            {
                                if (ErrMgr.MsgPromptStr("Windows was unable to detect any SoundFont-compatible cards on your system.\r\n" +
                                    "Do you want to turn off Anvil Studio's SoundFont feature?\r\n" +
                                    "You can turn it on later with the View / Options menu.", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    RegUtilAs.SetRegBit(IRB_SFONT_NOUSE);
                                }
                            }
                            else if (hr != -2147217383) // no software device
                            {
                                ErrMgr.MsgIfHresult(hr);
                            }
                            m_sfmgr = null;
                        }
                    }

                    if (m_sfmgr != null)
                    {
                        int t;

                        // let's do a quick look at the devices, let the user know.
                        m_cSfDevs = ((ISfmgr) m_sfmgr).AttrInt((short) SfdevAttrIndex.DEVSF_CDEVS, out t);

                        // The detection notice is shown once; the bit then suppresses it on later
                        // runs.
                        if (!RegUtilAs.TestRegBit(IRB_NOTIFY_MOVED))
                        {
                            ErrMgr.MsgWarning0(AsK. G_STR_APP_TITLE + " detected your SoundFont-compatible SoundCard.\r\n" +
                                "You can assign instruments to tracks on the View / Mixer screen.");
                            RegUtilAs.SetRegBit(IRB_NOTIFY_MOVED);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception during creation or the first queries is logged, and the manager
                    // is dropped so the feature stays off.
                    excep = e;
                    LogUtil.LogExceptionUlc(152, excep);
                    m_sfmgr = null;
                }
            }
        }


        public static void SFontTerm()
        {
            // Dropping the manager makes IsSfontInstalled report false and SfontDev return null.
            m_sfmgr = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSfontInstalled()
        {
            return m_sfmgr != null;
        }


        ////////////////////////////////////////////////////////////////////////////////////////////
        //                                    SF PLAY
        ////////////////////////////////////////////////////////////////////////////////////////////


        public static SynthSfont NewSynthSfont(int iDevMidiOut)
        {
            // Null when the port matches no SoundFont device; a match is logged with the port's
            // name before it is wrapped.
            Sfdev sfdev = SfontDev(iDevMidiOut);
            if (sfdev != null)
            {
                LogUtil1.LogEntryCoded(28, SynthMgr.MidiNameOut(iDevMidiOut)); // LOGSYNTH_OPENSEQ, iDevMidiOut
                return new SynthSfont(sfdev);
            }
            return null;
        }


        /// <summary>
        /// Returns the first device whose exports string occurs inside the port's name. The search
        /// ends with null at the first failing HRESULT, whether from the name lookup, GetDevice or
        /// the attribute query. Devices that don't match are released before the next one is
        /// fetched.
        /// </summary>
        public static Sfdev SfontDev(int iDevMidiOut)
        { // caller must release result with PageMgr.ReleaseComObject() after use.
            Sfdev pdevResult = null;
            int hr = 0;

            if (m_sfmgr != null)
            {
                string szSfExports;
                string szMidiNameOut = SynthMgr.MidiDevPropOutStr(iDevMidiOut, midiDeviceProp.MDP_NAME, ref hr);
                if (hr == 0)
                {
                    for (int index = 0; index < m_cSfDevs; index++)
                    {
                        hr = ((ISfmgr) m_sfmgr).GetDevice((short) index, out pdevResult);
                        if (hr != 0)
                        {
                            break;
                        }

                        szSfExports = ((ISfdev) pdevResult).AttrStr((short) SfdevAttrIndex.DEVSF_SEXPORTS, out hr);
                        if (hr != 0)
                        {
                            break;
                        }
                        if (szMidiNameOut.IndexOf(szSfExports) >= 0)
                        { // MidiOut name contains sf's port alias string.
                            return pdevResult;
                        }
                        PageMgr.ReleaseComObject(pdevResult);
                    }
                }
            }
            return null;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSfontDev(int iDevMidiOut)
        {
            return SfontDev(iDevMidiOut) != null;
        }


        /// <summary>
        /// Works only while logging is active, creating the manager on demand; the loop stops at
        /// the first device that GetDevice fails to return.
        /// </summary>
        public static void LogSfontDevs()
        {
            Sfdev pdevResult = null;

            if (LogUtil.IsLoggingActive())
            {
                if (m_sfmgr == null)
                {
                    SFontInit();
                }
                if (m_sfmgr != null)
                {
                    for (int iDev = 0; iDev < m_cSfDevs; iDev++)
                    {
                        if (((ISfmgr) m_sfmgr).GetDevice((short) iDev, out pdevResult) != 0)
                        {
                            break;
                        }

                        LogDev(pdevResult);
                    }
                }
            }
        }


        /// <summary>
        /// Builds comma-separated "index:value" pairs for attributes 0 through 13, using the
        /// integer form when it succeeds, else the string form, else "hr=" with the failing
        /// HRESULT. It then logs each of the 128 banks.
        /// </summary>
        public static void LogDev(Sfdev sfdev)
        {
            if (LogUtil.IsLoggingActive())
            {
                string szInfo = null;
                for (int index = 0; index <= 13; index++)
                {
                    if (StrUtl.IsEmpty(szInfo))
                    {
                        szInfo = "sfont: ";
                    }
                    else
                    {
                        szInfo += ", ";
                    }

                    int hr;
                    short index2 = (short) index;
                    string strValue;
                    int intValue = ((ISfdev) sfdev).AttrInt(index2, out hr);
                    if (hr == 0)
                    {
                        szInfo += index + ":" + intValue;
                    }
                    else
                    {
                        strValue = ((ISfdev) sfdev).AttrStr(index2, out hr);
                        szInfo += index + ":";
                        if (hr == 0)
                        {
                            szInfo += strValue;
                        }
                        else
                        {
                            szInfo += "hr=" + hr;
                        }
                    }

                    // Once a line passes 60 characters, it is logged and cleared, so the next pair
                    // starts a fresh line with the "sfont: " prefix.
                    if (szInfo.Length > 60)
                    {
                        LogUtil.LogEntry(szInfo);
                        szInfo = "";
                    }
                }
                if (!StrUtl.IsEmpty(szInfo))
                {
                    LogUtil.LogEntry(szInfo);
                }
                for (int iBank = 0; iBank < 128; iBank++)
                {
                    LogBank(sfdev, iBank);
                }
            }
        }


        /// <summary>
        /// Logs a bank's two patch-data strings, each with its HRESULT, plus its type, then its
        /// program names; the whole bank is skipped when the type query returns one particular
        /// HRESULT.
        /// </summary>
        public static void LogBank(Sfdev sfdev, int iBank)
        {
            int hr;

            short index2 = (short) iBank;
            string strInfo, strBank;

            string strValue = ((ISfdev) sfdev).GetBankAttrStr(index2, (short) SfBankAttrIndex.SF_BANKATTR_TYPE, out hr);
            if (hr != -2147213206)
            {
                strBank = ((ISfdev) sfdev).GetBankAttrStr(index2, (short) SfBankAttrIndex.SF_BANKATTR_PATDATAA, out hr);
                strInfo = "sbank(" + iBank + "): " + strBank + "," + hr + ", ";
                strBank = ((ISfdev) sfdev).GetBankAttrStr(index2, (short) SfBankAttrIndex.SF_BANKATTR_PATDATAB, out hr);
                strInfo += strBank + "," + hr + ", " + strValue;
                LogUtil.LogEntry(strInfo);

                strInfo = "";
                for (int index = 0; index < 128; index++)
                {
                    string str = ((ISfdev) sfdev).ProgName(index2, (short) index, out hr);
                    // Programs that return either of these two codes are left out; any other
                    // failure appears as "hr=" and its value in place of the name.
                    if ((hr != -2147213203) && (hr != -2147212412))
                    {
                        if (hr != 0)
                        {
                            str = "hr=" + hr;
                        }
                        if (StrUtl.IsEmpty(strInfo))
                        {
                            strInfo = "sbank(" + iBank + "): ";
                        }
                        else
                        {
                            strInfo += ", ";
                        }
                        strInfo += index + ":" + str;
                        // Lines are flushed past 60 characters, as in LogDev, and each new line
                        // restarts with the bank prefix.
                        if (strInfo.Length > 60)
                        {
                            LogUtil.LogEntry(strInfo);
                            strInfo = "";
                        }
                    }
                }
                if (!StrUtl.IsEmpty(strInfo))
                {
                    LogUtil.LogEntry(strInfo);
                }
            }
        }
    }
}
