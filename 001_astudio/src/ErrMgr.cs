/*
 * Central error and message reporting for the application. Most methods build a message string and
 * show it through DlgMsg.ShowDlgMsg, often from a string resource id with one to three arguments.
 * Record/play failures use a two-step handoff: ErrRecPlayStopped stores the first message in the
 * shared static m_strMsg without any UI, and later ShowRecPlayErrDlg or GetAndClearRecPlayErrMsg
 * consumes and clears it. HRESULT values go through MsgIfHresult/MsgIfHresult1, which pick special
 * dialogs for a few codes and otherwise format text with MsgOfHresult1 and report it through
 * ReportErrOnce. Static flags let one-error mode and the file-format warning suppress repeats
 * until they are reset.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AsBase;
using AsNative;

namespace astudio
{
    /// <summary>
    /// All state and members are static; an instance created through the public constructor holds
    /// nothing of its own.
    /// </summary>
    public sealed class ErrMgr
    {
        public ErrMgr()
        {
        }
        /// <summary>
        /// Bit values that ShowRecPlayErrDlg tests in the stored flags: 1 sends the message to the
        /// web prompt, and 2 asks for the dialog flag that MsgOneTimeWarning also uses before
        /// checking DontShowAgainPressed.
        /// </summary>
        public static int FRECPLYERR_PromptToVisitWebsite;
        public static int FRECPLYERR_AskIgnoreCantMixFastEnough;
        /// <summary>
        /// Reason codes 0 through 3 for the iReason argument of ErrRecPlayStopped, which only
        /// writes the reason to the log.
        /// </summary>
        public static int REC_PLAY_STOPPED_REASON_TimerBgErr;
        public static int REC_PLAY_STOPPED_REASON_MidiLedConsumeTooSlow;
        public static int REC_PLAY_STOPPED_REASON_FlushRecBgErr;
        public static int REC_PLAY_STOPPED_REASON_ReachedRecLimit;
        /// <summary>
        /// Pending record/play error text. It is null before any error and the empty string once
        /// consumed, so every reader tests it with IsNullOrEmpty.
        /// </summary>
        private static string m_strMsg;
        /// <summary>
        /// Flags belonging to the pending message; they are written only at the moment m_strMsg is
        /// taken, so they always match it.
        /// </summary>
        private static int m_flags;
        /// <summary>
        /// When true, ReportErrOnce shows only the first error until ReportErrOnlyOnce is called
        /// again.
        /// </summary>
        private static bool m_fReportOnlyOneErr;
        private static bool m_fReportedErr;
        /// <summary>
        /// Set when MsgIfHresult1 receives the code its comment names MMSYSERR_ALLOCATED.
        /// </summary>
        private static bool m_fAlreadyReportedInUse;
        /// <summary>
        /// Gates the file-format warning: once true, MsgWarningFileFormat and MsgIfHresult show
        /// nothing more until ClearFileFormatErr resets it.
        /// </summary>
        private static bool m_fFileFormatErr;
        /// <summary>
        /// Runs before any member is first used, so the public code fields already hold these
        /// values whenever a caller reads them.
        /// </summary>
        static ErrMgr()
        {
            REC_PLAY_STOPPED_REASON_ReachedRecLimit = 3;
            REC_PLAY_STOPPED_REASON_FlushRecBgErr = 2;
            REC_PLAY_STOPPED_REASON_MidiLedConsumeTooSlow = 1;
            REC_PLAY_STOPPED_REASON_TimerBgErr = 0;
            FRECPLYERR_AskIgnoreCantMixFastEnough = 2;
            FRECPLYERR_PromptToVisitWebsite = 1;
        }
	    // Report err, once user dismisses it if m_fReportOnlyOneErr
        private static void ReportErrOnce(string strMsg)
        {
            // The dialog is skipped only when one-error mode is on and an error has already been
            // shown; with the mode off, every call shows and logs.
            if (!(m_fReportOnlyOneErr && m_fReportedErr))
            {
                DlgMsg.ShowDlgMsg(strMsg, MessageBoxButtons.OK);
                LogUtil.LogEntry(strMsg);
                g.Core.LogAsNativeEntries();
                LogUtil1.LogActiveFormAndCtrl();
                // Set even when one-error mode is off, so ReportErrOccurred tells whether anything
                // was shown since the last ReportErrOnlyOnce call.
                m_fReportedErr = true;
            }
        }
        /// <summary>
        /// U1 marshalling hands the bool to native callers as a single byte; the same attribute
        /// appears on the other bool members and parameters.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool WasErrRecPlayStoppedCalled()
        {
            return !string.IsNullOrEmpty(m_strMsg);
        }
	    // return the Err message and clear it.
        public static string GetAndClearRecPlayErrMsg()
        {
            // Returns null if no error was ever stored; after this call WasErrRecPlayStoppedCalled
            // returns false.
            string strMsg = m_strMsg;
            m_strMsg = "";
            return strMsg;
        }
	    // tells whether the current file is noncompliant
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool FileFormatErr()
        {
            return m_fFileFormatErr;
        }
        public static void SetFileFormatErr()
        {
            m_fFileFormatErr = true;
        }
        public static void ClearFileFormatErr()
        {
            m_fFileFormatErr = false;
        }
	    // enable or disable report only one error mode (err of only one report & supress rest)
        public static void ReportErrOnlyOnce([MarshalAs(UnmanagedType.U1)] bool fEnable)
        {
            m_fReportOnlyOneErr = fEnable;
            // Switching the mode either way also forgets any earlier report, so the next error is
            // always shown.
            m_fReportedErr = false;
        }
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool ReportErrOccurred()
        {
            return m_fReportedErr;
        }
	    // Is Report-Only-One-Error mode active?
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool ReportingErrOnce()
        {
            return m_fReportOnlyOneErr;
        }
	    // Play/Record has stopped with an unwanted message.
	    // This can be called from background threads and thus is not allowed to do UI.
        public static void ErrRecPlayStopped(string strMsg, int flags, int iReason)
        {
            // iReason is used only here, for the coded log entry.
            LogUtil1.LogEntryCoded(150, strMsg, flags, iReason);
            // Captured before the message is stored, so the stop decision does not depend on
            // whether a message was already pending.
            bool fStopRecPlay = RecPlay.IsPlaying() || RecPlay.IsRecording();
            // The first error wins: later calls are still logged and can still stop playback, but
            // their text and flags are dropped until the message is consumed.
            if (string.IsNullOrEmpty(m_strMsg))      // if no err already stored
            {
                m_strMsg = strMsg;
                m_flags = flags;
                if (Wvm.IMultiFileRecNext() > 0) // multi-file wav recording
                {
                    // Example: if IMultiFileRecNext returns 3 and the base name is "take", the
                    // note reads "3 files were recorded, starting with take.mid and ending with
                    // take3.mid".
                    m_strMsg += "\r\n" + Convert.ToString(Wvm.IMultiFileRecNext()) + " files were recorded, starting with "
                        + Wvm.MultiFileRecFilenameBase() + ".mid\r\nand ending with "
                        + Wvm.MultiFileRecFilenameBase() + Convert.ToString(Wvm.IMultiFileRecNext())
                        + ".mid which is currently loaded.\r\n\r\nSee the bottom of the File menu for more.";
                }
            }
            // Stopping happens even when the message was dropped as a duplicate, as long as
            // playing or recording is active.
            if (fStopRecPlay)
                RecPlay.StopButton();       // Stop recording/playing
        }
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool ShowRecPlayErrDlg()
        {
            // Consumes the pending message: on either branch m_strMsg is emptied and true is
            // returned, so a second call with no new error returns false.
            if (!string.IsNullOrEmpty(m_strMsg))
            {
                // Bit 1 takes priority; when it is set, bit 2 is ignored and no DlgMsg is created.
                if ((m_flags & 0x1) != 0)
                {
                    PageMgr.PromptShowHtmlWebMaudio1(m_strMsg + "\r\nThe optional Multi-Audio 1/8 accessory for Anvil Studio allows you to record longer audio tracks.");
                }
                else
                {
                    int flags = 0;
                    // Example: stored flags 2 give dialog flag 2 with the don't-show-again check,
                    // while flags 0 give a plain dialog.
                    if ((m_flags & 0x2) != 0)
                    {
                        flags = 2;
                    }
                    DlgMsg dlg = new DlgMsg(flags);
                    dlg.AddLine(m_strMsg);
                    dlg.ShowFormCentered();
                    if (dlg.DontShowAgainPressed())
                    {
                        // Records the user's don't-show-again choice in registry bit 41.
                        RegUtilAs.SetRegBit(41);
                    }
                }
                m_strMsg = "";
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds advice text for iMsg 1, 2 or 3. It is not free of side effects, because case 2
        /// can reset the sync mode while composing the text.
        /// </summary>
        public static string NotFastEnoughMsg(int iMsg)
        {
            string strMsg = "Anvil Studio is unable ";
            if (iMsg == 1)
            {
                if (Wvm.LastOpenWasVuOnly())
                    strMsg += "to monitor VU";
                else
                    strMsg += "to record";
                strMsg += " fast enough with the current settings.";
            }
            else if (iMsg == 2)
            {
                // Replaces the common prefix instead of appending to it.
                strMsg = "Anvil Studio was unable to play this song in perfect sync";
                // Only the low four bits of the mode decide whether a sync mode is active;
                // resetting it to 0 and calling UpdateIfChanged happens as part of building this
                // message.
                if ((SyncMode.Mode() & 0x0F) != 0)
                {
                    strMsg += " in the currently Sync mode.\r\nThe Sync mode has been reset to None.\r\n" +
                              "Press the Sync button if you want to change it back";
                    SyncMode.SetMode(0);
                    SyncMode.UpdateIfChanged();
                }
                strMsg += ".";
            }
            else if (iMsg == 3)
            {
                strMsg += "to mix and play this song fast enough.";
            }
            else
            {
                // Any other iMsg logs an assertion and continues, leaving the bare prefix followed
                // by the suggestion list.
                LogUtil1.LogEntryCoded(122, 0x64F);     // 122 == ASSERT. Coded line num: 1615.
            }
            strMsg += "\r\nTo correct this, try one or more of the following:\r\n";
            bool fDoneRecordMsg = false;
            bool fDoneMixMsg = false;
            // fDoneMixMsg is true unless BufsMax(3) is at least 44 and BufsMax(3) times the waves
            // being recorded exceeds BufsAlloc(3) by at least 2. Example: max 50, 2 waves and 90
            // allocated give 100 - 90 = 10, so it stays false.
            if (!(g.HSnd.get_BufsMax(3) >= 0x2C && (g.HSnd.get_BufsMax(3) * Wvm.CountOfWavesBeingRecorded() - g.HSnd.get_BufsAlloc(3) >= 2)))
                fDoneMixMsg = true;
            // True when either registry bit 26 or bit 29 is clear.
            if (!RegUtilAs.TestRegBit(26) || !RegUtilAs.TestRegBit(29))
                fDoneRecordMsg = true;
            // The Options/Audio block appears for iMsg 1 and 3, and for iMsg 2 only when
            // fDoneRecordMsg is set, in which case it holds just the VU meter line.
            if (fDoneRecordMsg || iMsg == 1 || iMsg == 3)
            {
                strMsg += "\r\n o  Select the menu View / Options, select the Audio tab, and";
                if (iMsg == 1)
                {
                    strMsg += "\r\n      o  increase the number of Audio ";
                    // With fDoneMixMsg set, the line reads "Audio Input and Output  Buffers.";
                    // without it, "Audio and Output  Buffers.".
                    if (fDoneMixMsg)
                        strMsg += "Input ";
                    strMsg += "and ";
                    strMsg += "Output ";
                    strMsg += " Buffers.";
                }
                else if (iMsg == 3)
                {
                    strMsg += "\r\n      o  increase the number of Audio Output Buffers.";
                }
                if (fDoneRecordMsg)
                {
                    strMsg += "\r\n      o  uncheck the Enable VU Meter boxes";
                }
            }
            // This suggestion is added only while registry bit 78 is clear.
            if (!RegUtilAs.TestRegBit(78))
            {
                strMsg += "\r\n o  Turn off the large position indicator displayed in the upper-right corner\r\n" +
                    "      by clicking on it with the right mouse button and \r\n" +
                    "      un-checking the box that makes it visible.";
            }
            // Effects and audio-track advice appears only when EffScanSong returns nonzero.
            if (DXUtil.EffScanSong() != 0)
            {
                strMsg += "\r\n o  Reduce the number of effects (fx) used in the song\r\n" +
                    " o  Reduce the number of audio tracks in the song.";
            }
            strMsg += "\r\n o  Quit other programs.";
            // Only the sync failure adds the support-contact line.
            if (iMsg == 2)
            {
                strMsg += "\r\n o  Send email to support@helpdesk.example to report this problem.";
            }
            return strMsg;
        }
	// Addins:  display a message for the user in a MessageBox
        public static DialogResult AddinMsgBox(string strMsg, MessageBoxButtons buttons)
        {
            return DlgMsg.ShowDlgMsg(strMsg, buttons);
        }
        public static DialogResult AddinMsgBox(string strMsg)
        {
            return DlgMsg.ShowDlgMsg(strMsg, MessageBoxButtons.OK);
        }
        public static DialogResult MsgPromptStr(string strMsg, MessageBoxButtons buttonFlags)
        {
            return DlgMsg.ShowDlgMsg(strMsg, buttonFlags);
        }
        public static DialogResult MsgPromptStr(string strMsg)
        {
            return DlgMsg.ShowDlgMsg(strMsg, MessageBoxButtons.OK);
        }
        /// <summary>
        /// ids is resolved with RsrcUtl.StringRsrc0; the numbered variants pass one to three string
        /// arguments into the resource text through StringRsrc1 to StringRsrc3.
        /// </summary>
        public static DialogResult MsgPrompt(int ids, MessageBoxButtons buttonFlags)
        {
            return DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc0(ids), buttonFlags);
        }
        public static DialogResult MsgPrompt1(int ids, string strArg1, MessageBoxButtons buttonFlags)
        {
            return DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(ids, strArg1), buttonFlags);
        }
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool RetryMsgWarningAccessViolation(string fullpath)
        {
            return DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(519, fullpath), MessageBoxButtons.RetryCancel) == DialogResult.OK;
        }
		
		// Display error messages
		
        public static void MsgWarning0(string s)
        {
            DlgMsg.ShowDlgMsg(s, MessageBoxButtons.OK);
        }
        public static void MsgWarning(int ids)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc0(ids), MessageBoxButtons.OK);
        }
        public static void MsgWarning1(int ids, string s)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(ids, s), MessageBoxButtons.OK);
        }
        public static void MsgWarning2(int ids, string s1, string s2)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc2(ids, s1, s2), MessageBoxButtons.OK);
        }
        public static void MsgWarning3(int ids, string s1, string s2, string s3)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc3(ids, s1, s2, s3), MessageBoxButtons.OK);
        }
        public static void MsgWarningFileNotFound(string strPath)
        {
            DlgMsg.ShowDlgMsg("File not found:\r\n" + strPath, MessageBoxButtons.OK);
        }
        public static void MsgWarningFileLocked(string strPath)
        {
            DlgMsg.ShowDlgMsg(MsgOfWarningFileLocked(strPath), MessageBoxButtons.OK);
        }
        public static string MsgOfWarningFileLocked(string strPath)
        {
            string str = "Some other program is accessing the file";
            // With a null or empty path the quoted name is left out; StrOfException relies on this
            // by passing null.
            if (!string.IsNullOrEmpty(strPath))
            {
                str += " \"" + strPath + "\"";
            }
            return (str + ".\r\nClose the other program and try again.");
        }
        public static void MsgWarningEx(Exception ex, string strPrefix, string strSuffix)
        {
            // Example: prefix "Save" with a FileNotFoundException gives "Save:  File not found.",
            // and a suffix is added after a colon and a line break.
            string strMsg = StrOfException(ex);
            if (!string.IsNullOrEmpty(strPrefix))
            {
                strMsg = strPrefix + ":  " + strMsg;
            }
            if (!string.IsNullOrEmpty(strSuffix))
            {
                strMsg += ":\r\n" + strSuffix;
            }
            DlgMsg.ShowDlgMsg(strMsg, MessageBoxButtons.OK);
        }
        public static void MsgWarningEx(Exception ex, string strSuffix)
        {
            MsgWarningEx(ex, null, strSuffix);
        }
        public static void MsgWarningEx(Exception ex)
        {
            // An empty suffix behaves the same as null, because both fail the IsNullOrEmpty test.
            MsgWarningEx(ex, null, "");
        }

        public static void MsgAlert0(string s)
        {
            DlgMsg.ShowDlgMsg(s, MessageBoxButtons.OK);
        }
        public static void MsgAlert(int ids)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc0(ids), MessageBoxButtons.OK);
        }
        public static void MsgAlert1(int ids, string s)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(ids, s), MessageBoxButtons.OK);
        }
        public static void MsgAlert2(int ids, string s1, string s2)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc2(ids, s1, s2), MessageBoxButtons.OK);
        }
        public static void MsgAlert3(int ids, string s1, string s2, string s3)
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc3(ids, s1, s2, s3), MessageBoxButtons.OK);
        }
        public static void MsgAbort(int iAssert)
        {
            // The assertion number is converted to decimal text for resource 212.
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(212, Convert.ToString(iAssert)), MessageBoxButtons.OK);
            // Application.Exit asks all message loops to close and then returns, so the caller
            // keeps running after MsgAbort.
            System.Windows.Forms.Application.Exit();      // abort the program
        }
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool CancelIfTooLong()
        {
            // Returns true, meaning cancel, for any answer other than Yes, including closing the
            // dialog.
            return DlgMsg.ShowDlgMsg("This operation may take a while to complete.\r\nDo you want to continue?", MessageBoxButtons.YesNo) != DialogResult.Yes;
        }
        /// <summary>
        /// Returns null when a device exists for the requested direction and one is selected;
        /// otherwise it returns the matching instruction text.
        /// </summary>
        public static string StrMsgRequiresAudio([MarshalAs(UnmanagedType.U1)] bool fOut)
        {
            string eio;
            int nDevs, iDev;
            if (fOut)
            {
                nDevs = Wvm.WaveOutDeviceCount();
                iDev = Wvm.WaveDevIdOut();
                eio = "Out";
            }
            else
            {
                nDevs = Wvm.WaveInDeviceCount();
                iDev = Wvm.WaveDevIdIn();
                eio = "In";
            }
            // The device count is checked first, so with no devices the selected index is never
            // looked at; a negative index gives the selection message.
            if (nDevs <= 0)
            {
                return "Anvil Studio cannot find an Audio " + eio + " device connected to your computer.\r\nPlease use the Windows Control Panel's Device Manager to enable an Audio " + eio + " device";
            }
            else if (iDev < 0)
            {
                return "Please select the menu View / Synthesizers, MIDI & Audio Ports and\r\nselect an Audio " + eio + " device";
            }
            return null;
        }
	    // Report if no audio devices.
	    // Return true iff error message should be shown.
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool RequiresAudioDev([MarshalAs(UnmanagedType.U1)] bool fOut)
        {
            // True means a dialog was shown; false means the device check passed and nothing was
            // shown.
            string s = StrMsgRequiresAudio(fOut);
            if (!string.IsNullOrEmpty(s))
            {
                DlgMsg.ShowDlgMsg(s, MessageBoxButtons.OK);
                return true;
            }
            return false;
        }
        public static string StrOfException(Exception ex)
        {
            // Order matters: FileNotFoundException is itself an IOException, so it must be tested
            // before the IOException branch to get the short text.
            if (CastUtil.DerivesFrom(ex, typeof(FileNotFoundException)))
            {
                return "File not found.";
            }
            else if (CastUtil.DerivesFrom(ex, typeof(UnauthorizedAccessException)))      // e.g. read-only or in use
            {
                // UnauthorizedAccessException is not an IOException, so it gets the file-locked
                // text without a path.
                return MsgOfWarningFileLocked(null);
            }
            else if (CastUtil.DerivesFrom(ex, typeof(IOException)))
            {
                return ((IOException) ex).Message;
            }
            else if (CastUtil.DerivesFrom(ex, typeof(System.Runtime.InteropServices.COMException)))
            {
                // COM errors are turned into text from their HRESULT, with no file argument.
                return MsgOfHresult1(((COMException) ex).ErrorCode, "");
            }
            return ex.Message;
        }
        public static void MsgContactAdmin()
        {
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc0(254), MessageBoxButtons.OK);
        }
        public static string StrEmailUpgrade()
        {
            return "For assistance, please report this problem to us at " + AsK.G_STR_EMAIL;
        }
	    // Display messages that should not be shown repeatedly, unless regbit is remvoed
        public static void MsgOneTimeWarning(int regbit, int ids)
        {
            // Once the registry bit is set, the warning is skipped completely; it comes back only
            // if the bit is removed.
            if (!RegUtilAs.TestRegBit(regbit))
            {
                DlgMsg dlg = new DlgMsg(2);
                dlg.AddLineRsrc(ids);
                dlg.ShowFormCentered();
                if (dlg.DontShowAgainPressed())
                {
                    RegUtilAs.SetRegBit(regbit);
                }
            }
        }
        public static string MsgOfHresult(int hr)
        {
            return MsgOfHresult1(hr, "");
        }
        public static string MsgOfHresult1(int hr, string strArg)
        {
            // Every nonzero code is logged, including positive ones.
            if (hr != 0) {
                LogUtil1.LogEntryCoded(220, 15721, hr);
            }
            string s = "";
            // Access-denied and sharing-violation codes, the device-allocated code and 70 all fall
            // to the file-busy text in the else branch.
            if (!IsHresultAccessDenied(hr) && hr != 70)        // sharing violation
            {
                if (IsHresultFileNotFound(hr))  // file not found
                {
                    s += "Error: cannot find the file:  " + strArg;
                }
                else if (hr == -2147213306)
                {
                    // For this code the output-audio check runs first; the generic MIDI Out text
                    // with the hex code appears only when that check finds nothing wrong.
                    s = StrMsgRequiresAudio(true);
                    if (string.IsNullOrEmpty(s))
                        s += "Error: unable to open MIDI Out device. Code:" + StrUtl.HexStr(-2147213306);
                }
                else
                {
                    if (hr == -2147417848)     //RPC_E_DISCONNECTED
                        s = "Internal error.";
                    else
                        s = g.HSnd.StrOfHresult(hr);
                    // Codes in this list get the short form: the looked-up text, then strArg after
                    // two spaces, then a period. Any other code gets the full text with its hex
                    // value and a request to report it.
                    if ((hr != -2147217373) && (hr != 0x4B) && (hr != -2147217385) && (hr != -2147217395) && (hr != -2147217389) && (hr != -2147217368) && (hr != -2147217367) && (hr != -2147217388) && (hr != -2147217366) && (hr != -2147217365) && !IsHresultFileNotFound(hr) && (hr != -2147217379))
                    {
                        s = "Error:  " + s + "\r\nError code: " + StrUtl.HexStr(hr) + strArg + "\r\n\r\n"
                            + "Please report this problem to " + AsK.G_STR_EMAIL + "\r\n"
                            + "Please include the text and number of this error message.";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strArg))
                            s += "  " + strArg;
                        s += ".";
                    }
                }
            }
            else // file busy
            {
                // Example: strArg "a.mid" gives "access, a.mid," and a line break; with no strArg,
                // a single space joins the two phrases.
                s = "Error:  The file you are trying to access";
                if (string.IsNullOrEmpty(strArg))
                    s += " ";
                else
                    s += ", " + strArg + ",\r\n";
                s += "is in use by another program or write-protected.\r\n" +
                    "You can close the other program or try changing the file's read-only property with Windows Explorer.";
            }
            return s;
        }
	    // Generic Internal error
        public static void MsgInternalErr(int iLocationErrReport)
        {
            string email = AsK.G_STR_EMAIL;
            string strLocation = Convert.ToString(iLocationErrReport);
            DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc2(413, strLocation, email), MessageBoxButtons.OK);
        }
        public static void MsgWarningFileFormat()
        {
            // Shows the warning only the first time, until ClearFileFormatErr resets the flag.
            if (!m_fFileFormatErr)
            {
                m_fFileFormatErr = true;
                string email = AsK.G_STR_EMAIL;
                DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(414, email), MessageBoxButtons.OK);
            }
        }
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool MsgIfHresult(int hr)
        {
            // Handled before the generic path in MsgIfHresult1, and returns true even when the
            // warning was already shown and is now suppressed.
            if (hr == -2147217388)      // CS_E_INVALID_FORMAT
            {
                if (!m_fFileFormatErr)
                {
                    m_fFileFormatErr = true;
                    string email = AsK.G_STR_EMAIL;
                    DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(414, email), MessageBoxButtons.OK);
                }
                return true;
            }
            return MsgIfHresult1(hr, "");
        }
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool MsgIfHresult1(int hr, string strArg)
        {
            // Zero and positive values count as success and show nothing. Every negative value
            // returns true, whether a dialog appeared or one-error mode suppressed it.
            if (hr >= 0)
            {
                return false;
            }
            if (hr == -2147217378)  // MMSYSERR_ALLOCATED
            {
                m_fAlreadyReportedInUse = true;
            }
            // The mask keeps the high 16 bits to test for the two Windows-generated families;
            // example: -2147024888 masks to -2147024896, leaving low code 8, which gives the
            // out-of-memory dialog.
            if (((hr & -65536) == -2147287040) || ((hr & -65536) == -2147024896))      // if Windows-Generated Error
            {
                int winCode = hr & 0xFFFF;
                if ((winCode == 14) || (winCode == 8))
                {
                    DlgMsg.ShowDlgMsg("Out of memory", MessageBoxButtons.OK);
                    return true;
                }
            }
            if (hr == -2147217391)  // device_unavailable
            {
                ShowDeviceUnavailableErr(null);
                return true;
            }
            if (hr == -2147217388)  // CS_E_INVALID_FORMAT
            {
                MsgWarningFileFormat();
                return true;
            }
            if (hr == -2147216868)  // MIDIERR_INVALIDSETUP
            {
                DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc0(331), MessageBoxButtons.OK);
                return true;
            }
            // MsgOfHresult1 logs the code every time, while ReportErrOnce may suppress the dialog
            // in one-error mode.
            ReportErrOnce(MsgOfHresult1(hr, strArg));
            return true;
        }
        public static void ShowExceptionUlc(int ulc, Exception ex, string strPrefix)
        {
            // The exception is logged under ulc before the dialog text is built.
            Profile.LogExceptionAlwaysUlc(ulc, ex);

            string strStackTrace = ex.StackTrace;
            // Example: a 5000-character trace becomes its first 800 characters, " ... " and its
            // last 800 characters, 1605 characters in all.
            if (strStackTrace.Length > 800)      // if the stack trace is very deep, show only short version
            {
                strStackTrace = StrUtl.Left(strStackTrace, 800) + " ... " + StrUtl.Right(strStackTrace, 800);
            }
            int hr = ex.HResult;
            // The exception's HResult is appended in hex after the trace.
            strStackTrace += "\r\nhr=" + StrUtl.HexStr(hr);
            string str;
            // Access violations get state text instead of StrOfException: the DXUtil state
            // followed by hex state flags tagged T, R and P.
            if (CastUtil.DerivesFrom(ex, typeof(AccessViolationException)))
            {
                // AccessViolationException does not have a message
                str = "Memory reference error:\r\n" +
                    DXUtil.StrExceptionState() +
                    "T" + Convert.ToString(Rtas.StateFlags(), 16) +
                    " R" + Convert.ToString(RecPlay.StateFlagsRecording(), 16) +
                    " P" + Convert.ToString(RecPlay.StateFlagsPlaying(), 16);
            }
            else
            {
                str = StrOfException(ex);
            }
            // A nonempty prefix gets its own line break, so a blank line separates it from the
            // message; with no prefix the body starts with a line break.
            if (!string.IsNullOrEmpty(strPrefix))
            {
                strPrefix += "\r\n";
            }
            string n = "\r\n";
            ShowUncoveredBugDlgUlc(ulc, strPrefix + n + str + n + strStackTrace);
        }
        public static void ShowExceptionUlc(int ulc, Exception ex)
        {
            ShowExceptionUlc(ulc, ex, null);
        }
	    // Show an alert box saying you found a bug, in an exception-handler
        public static void ShowUncoveredBugDlgUlc(int ulc, string strMsg)
        {
            string s = "You have uncovered a problem in Anvil Studio";
            if (DXUtil.AreAnyVstPluginsActive())
            {
                s += " or a VST";
            }
            // Uses the ShowDlgMsg overload that takes an int rather than MessageBoxButtons; the
            // version, OS string and ulc code come before the caller's text.
            DlgMsg.ShowDlgMsg(s + ".\r\nPlease email this message to us so we can fix the problem and get you a new version.\r\n\r\n"
                + "Version:" + MDI.AppVersion1() + "," + FileVer.StrOsVersion() + ", code:" + Convert.ToString(ulc) + "\r\n" + strMsg,
                16384);
        }
        public static void ShowDeviceUnavailableErr(AsNative.Wave waveIn)
        {
            // A non-null waveIn means the input cannot record at its rate and bit depth; null
            // means the output device is reported instead.
            if (waveIn != null)
            {
                string s = "Audio input device \"" + Wvm.WaveNameIn(waveIn.GetDevIdIn()) + "\" does not support recording at "
                    + Wvm.AudioQualityName(waveIn.SamplesPerSecond,
                    waveIn.BitsPerSample, 0) + " quality.\r\nPlease try ";
                // While the sound-card mix recording is active, the advice is to export in another
                // format; otherwise it suggests track or device changes.
                if (WaveConv.IsRecSndCardMixActive())
                {
                    s = s + "exporting again, this time selecting a format with a different bits per sample or samples per second.";
                }
                else
                {
                    if (PageMgr.PageActive() != 0 && !g.Core.MixrPict.Visible)
                    {
                        s += "selecting the menu View / Mixer and ";
                    }
                    // Above 16 bits per sample the advice is to change the track's type rather
                    // than the audio quality.
                    if (waveIn.BitsPerSample > 16)
                    {
                        s += "changing the track's type";
                    }
                    else
                    {
                        s += "selecting a different Audio Quality";
                    }
                    s += " or assigning a different device to this track.";
                    // The ASIO hint is added whenever DriverAsio returns anything other than -1.
                    if (AsioUtl.DriverAsio() != -1)
                    {
                        s += "\r\nYou could also press the FX button and try changing the ASIO driver's properties.";
                    }
                }
                DlgMsg.ShowDlgMsg(s, MessageBoxButtons.OK);
            }
            else if (Wvm.DeviceSupports(Wvm.WaveDevIdOut(), Wvm.SamplesPerSec()))
            {
                DlgMsg.ShowDlgMsg(RsrcUtl.StringRsrc1(301, Wvm.WaveNameOutCur()), MessageBoxButtons.OK);
            }
            else
            {
                MsgAudioOutOutDoesNotSupportQuality(Wvm.WaveDevIdOut());
            }
            // Runs on every path, including when waveIn is null.
            Wvm.LogAudioDeviceSupports(waveIn);
        }
        public static void MsgAudioOutOutDoesNotSupportQuality(int iDev)
        {
            string s = "The Audio Out device \"" + Wvm.WaveNameOut(iDev) + "\" does not support Audio Quality "
                + Wvm.AudioQualityName(Wvm.SamplesPerSec(), 0, 0) + ".";
            s += "\r\n\r\nEither ";
            // Navigation steps are added only when the user is not already on the needed page.
            if (PageMgr.CaptionOfActivePageForReg() != PageMgr.PAGENAME_Synths)
            {
                s += "select the menu View / Synthesizers and ";
            }
            s += "select a different Audio Out device or, \r\n";
            if (PageMgr.PageActive() != 0)
            {
                s += "select the menu View / Mixer and ";
            }
            s += "select a different Audio Quality.";
            DlgMsg.ShowDlgMsg(s, MessageBoxButtons.OK);
        }
	    //  Assert if HRESULT is not OK.  This is better than AssertHR which does not tell the
	    //  code where the assertion happened.
        public static void DebugAssertNoErrUlc(int hr, int lUniqueLocationInSource)
        {
            // Only nonzero results are logged with code 8 and the caller's location; success
            // returns silently.
            if (hr != 0)
            {
                LogUtil1.LogEntryCoded(8, lUniqueLocationInSource, StrUtl.HexStr(hr));
                LogUtil1.LogActiveFormAndCtrl();
                Profile.TestFlag(16);
            }
        }
        public static void DebugAssertNoErr(int hr)
        {
            if (hr != 0)
            {
                // Same as DebugAssertNoErrUlc with the location fixed at 10.
                LogUtil1.LogEntryCoded(8, 10, StrUtl.HexStr(hr));
                LogUtil1.LogActiveFormAndCtrl();
                Profile.TestFlag(16);
            }
        }
        public static void DebugAssertUlc(int lUniqueLocationInSource, 
            [MarshalAs(UnmanagedType.U1)] bool bCondition)
        {
            if (!bCondition)
            {
                LogUtil1.LogEntryCoded(122, lUniqueLocationInSource);
            }
        }
        public static void DebugAssertFalseUlc(int lUniqueLocationInSource, object v1, object v2, object v3)
        {
            // Logs unconditionally, because the caller has already decided the check failed; v1 to
            // v3 are extra context values for the log.
            LogUtil1.LogEntryCoded(122, lUniqueLocationInSource, v1, v2, v3);
        }
        public static void DebugAssertFalseUlc(int lUniqueLocationInSource, object v1, object v2)
        {
            LogUtil1.LogEntryCoded(122, lUniqueLocationInSource, v1, v2);
        }
        public static void DebugAssertFalseUlc(int lUniqueLocationInSource, object v1)
        {
            LogUtil1.LogEntryCoded(122, lUniqueLocationInSource, v1);
        }
        public static void DebugAssertFalseUlc(int lUniqueLocationInSource)
        {
            LogUtil1.LogEntryCoded(122, lUniqueLocationInSource);
        }
	    // Check HRESULT to see if it indicates a win32 Error
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool IsWin32Err(int hr)
        {
            // Keeps only the high 16 bits; example: -2147024891 masks to -2147024896, one of the
            // two accepted values, so the result is true.
            hr = hr & -65536;
            if (hr != -2147287040 && hr != -2147024896)
                return false;
            return true;
        }
	    // Check win32-ish HRESULT to see if it's "File Not Found"
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool IsHresultFileNotFound(int hr)
        {
            // This exact code is accepted before the family test; any other code needs a
            // Windows-generated high word and a low code of 2, 3 or 0x35.
            if (hr == -2147024770)      //  File or assembly name {0}, or one of its dependencies, was not found.
            {
                return true;
            }
            else if (((hr & -65536) == -2147287040) || ((hr & -65536) == -2147024896))
            {
                hr = hr & 0xFFFF;
                if ((hr == 2) || (hr == 3) || (hr == 0x35))
                {
                    return true;
                }
            }
            return false;
        }
	    // Check win32-ish HRESULT to see if it's "Access Denied" or "sharing violation"
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool IsHresultAccessDenied(int hr)
        {
            if (((hr & -65536) == -2147287040) || ((hr & -65536) == -2147024896))
            {
                hr = hr & 0xFFFF;
                // Outside those families only the device-allocated code counts as access denied,
                // which is why MsgOfHresult1 gives it the file-busy text.
                return (hr == 5 || hr == 0x20);
            }
            return (hr == (-2147217378));    // MMSYSERR_ALLOCATED
        }
	    // Check win32-ish HRESULT to see if it's "Out Of Memory"
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool IsHresultOutOfMemory(int hr)
        {
            if (((hr & -65536) == -2147287040) || ((hr & -65536) == -2147024896))
            {
                hr = hr & 0xFFFF;
                // The same low codes that MsgIfHresult1 tests inline before showing its
                // out-of-memory dialog.
                if ((hr == 8) || (hr == 14))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
