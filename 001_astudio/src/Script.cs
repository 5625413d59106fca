/*
 * Runs a text script of UI and MIDI commands, one step per call to Timer, after OpenScriptFile
 * opens it. Each step reads lines until a command ends the step. The first field of a line is
 * parsed as a command code, and the handlers pull their arguments in order through the GetNext*Arg
 * helpers, which share m_rgArgs and m_iArgNext. State flags keep Timer from running while it is
 * already on the stack, or while playback it started is still running. m_msecNextCmd delays the
 * next step, and the script ends, making IsActive false, when the file runs out.
 */
namespace astudio {
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    public sealed class Script {
        /// <summary>
        /// Bits in m_flagsState. 1 waits until playing, recording and mixed-audio rendering have
        /// stopped, and 2 marks Timer as already running.
        /// </summary>
        private static int FLSTATE_WaitTillDonePlaying;
        private static int FLSTATE_TimerOnStack;
        private static int m_flagsState;
        private static StreamReader m_stmScript;
        private static string[] m_rgArgs;
        private static int m_msecNextCmd;
        private static int m_iArgNext;

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsActive()
        {
            return (m_stmScript != null);
        }

        /// <summary>
        /// The argument getters consume fields from index 1 onward, one field per call, so the call
        /// order must match the field order in the script line.
        /// </summary>
        public static string GetNextStrArg()
        {
            string arg;
            arg = m_rgArgs[m_iArgNext];
            m_iArgNext = m_iArgNext + 1;
            return arg;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool GetNextBoolArg()
        {
            string arg;
            arg = m_rgArgs[m_iArgNext];
            m_iArgNext = m_iArgNext + 1;
            // Any field other than "0", including an empty one, reads as true.
            return (arg != "0");
        }

        /// <summary>
        /// Opens a fixed script path and makes the first command due at once.
        /// </summary>
        public static void OpenScriptFile()
        {
            m_stmScript = new StreamReader("c:\\users\\public\\script.txt");
            m_msecNextCmd = Environment.TickCount;
        }

        public static void Timer()
        {
            string line;
            char[] separators;
            bool fKeepReading;
            int menu;
            int item;
            int key;
            int button;
            // Proceeds only when a script is open, its due time has passed, Timer is not already
            // on the stack and RecPlay reports no done-playing handling on the stack. Subtracting
            // TickCount values keeps the time test valid across counter wraparound.
            if ((m_stmScript != null) && ((Environment.TickCount - m_msecNextCmd) >= 0) && ((m_flagsState & FLSTATE_TimerOnStack) == 0) && !RecPlay.IsDonePlayingOnStack())
            {
                if (((m_flagsState & FLSTATE_WaitTillDonePlaying) != 0))
                {
                    if (RecPlay.IsPlayingOrRecording() || Wvm.IsRenderingMixedAudio())
                    {
                        return;
                    }
                    m_flagsState = m_flagsState & ~FLSTATE_WaitTillDonePlaying;
                }
                try {
                    // Set before MyDoEvents, so any nested call to Timer during it does nothing.
                    // The flag is cleared after the loop even when a command throws, because the
                    // catch does not rethrow.
                    m_flagsState = m_flagsState | FLSTATE_TimerOnStack;
                    PageMgr.MyDoEvents();
                    fKeepReading = true;
                    while (fKeepReading)
                    {
                        // Splitting on both comma and space turns adjacent separators into empty
                        // fields. Fields must therefore be separated by exactly one comma or one
                        // space.
                        separators = new char[2];
                        separators[0] = ',';
                        separators[1] = ' ';
                        if (m_stmScript.EndOfStream)
                        {
                            m_stmScript.Close();
                            m_stmScript.Dispose();
                            m_stmScript = null;
                            fKeepReading = false;
                        }
                        else
                        {
                            line = m_stmScript.ReadLine();
                            line = line.Trim();
                            // Blank lines and lines starting with // are skipped, and reading
                            // continues.
                            if (((AsBase.StrUtl.Left(line, 2) != "//") && !string.IsNullOrEmpty(line)))
                            {
                                m_rgArgs = line.Split(separators);
                                m_iArgNext = 1;
                                // A non-numeric code or integer argument throws, and the catch
                                // shows a warning and ends this step; the next step resumes at the
                                // following line. Unknown codes are ignored, and reading
                                // continues.
                                switch (Convert.ToInt32(m_rgArgs[0]))
                                {
                                    // Codes 3, 4 and 8 keep reading in the same step, while every
                                    // other handled code ends it.
                                    case 0:
                                        g.MDI.Close();
                                        fKeepReading = false;
                                        break;
                                    case 1:
                                        // Code 1 waits the given number of milliseconds before the
                                        // next step.
                                        m_msecNextCmd = GetNextIntArg() + Environment.TickCount;
                                        fKeepReading = false;
                                        break;
                                    case 2:
                                        menu = GetNextIntArg();
                                        item = GetNextIntArg();
                                        // Menu 0 item 11 arms the wait-till-done-playing flag
                                        // before it runs. Menu 0 item 1, and any item of menu 3,
                                        // adds a 500 ms pause afterward.
                                        if ((menu == 0) && (item == 11))
                                        {
                                            m_flagsState = m_flagsState | FLSTATE_WaitTillDonePlaying;
                                        }
                                        MDI.DoMenu(menu, item);
                                        if (((menu == 0) && (item == 1)) || (menu == 3))
                                        {
                                            m_msecNextCmd = Environment.TickCount + 500;
                                        }
                                        fKeepReading = false;
                                        break;
                                    case 3:
                                        int status = GetNextIntArg();
                                        int data1 = GetNextIntArg();
                                        int data2 = GetNextIntArg();
                                        SynthMgr.HandleMidiEvent0(status, data1, data2);
                                        break;
                                    case 4:
                                        SeqMgr.SetSeqModifiedTo(GetNextIntArg() != 0);
                                        break;
                                    case 5:
                                        button = GetNextIntArg();
                                        // Tape button 2 arms the wait for playback to finish; any
                                        // other button clears a pending wait.
                                        m_flagsState = m_flagsState & ~FLSTATE_WaitTillDonePlaying;
                                        if ((button == 2))
                                        {
                                            m_flagsState = m_flagsState | FLSTATE_WaitTillDonePlaying;
                                        }
                                        g.Core.TapeBtnClick(button);
                                        fKeepReading = false;
                                        break;
                                    case 6:
                                        g.Core.SetTrackActive(GetNextIntArg());
                                        fKeepReading = false;
                                        break;
                                    case 7:
                                        key = GetNextIntArg();
                                        // A key that PageMgr does not handle goes to the active
                                        // compose track when the key handler is 2.
                                        if (!PageMgr.HandleShortcut(key) && (PageMgr.GetKeyHandler() == 2))
                                        {
                                            TrkCompose.Active().HandleShortcut(key);
                                        }
                                        fKeepReading = false;
                                        break;
                                    case 8:
                                        int keyEvent = GetNextIntArg();
                                        int keyCode = GetNextIntArg();
                                        PageMgr.HandleKeyEvent(keyEvent, keyCode);
                                        break;
                                    case 9:
                                        int chordRoot = GetNextIntArg();
                                        int chordType = GetNextIntArg();
                                        TrkCompose.Active().ScriptChordIns(chordRoot, chordType);
                                        fKeepReading = false;
                                        break;
                                }
                            }
                        }
                    }
                } catch (Exception ex) {
                    ErrMgr.MsgWarningEx(ex);
                }
                m_flagsState = m_flagsState & ~FLSTATE_TimerOnStack;
            }
        }

        public static int GetNextIntArg()
        {
            string arg;
            arg = m_rgArgs[m_iArgNext];
            m_iArgNext = m_iArgNext + 1;
            return Convert.ToInt32(arg);
        }

        static Script()
        {
            FLSTATE_TimerOnStack = 2;
            FLSTATE_WaitTillDonePlaying = 1;
            m_flagsState = 0;
            m_stmScript = null;
            m_rgArgs = null;
            m_msecNextCmd = 0;
        }
    }

}
