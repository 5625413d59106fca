/*
 * Manages the application's pages inside the MDI frame. Each page is a set of child forms that are
 * created on demand per window index, cached, laid out around the core window and swapped by
 * ShowPage once CanShowPage approves leaving the current page. Page state lives in shared statics:
 * the active page, the loaded-window bitmask and form table, the page table that add-ins extend,
 * the Back history, and the reentrancy and deferred-reshow flags. Init fills the caption and drum
 * tables that page lookup and key mapping read, and window 21 resolves to the help form that
 * HelpInit creates. Alongside page switching, the class routes key events to shortcuts and page
 * handlers, drives the help browser and times its navigations, converts volume scales, applies
 * stored slider styles and wraps the file dialogs, which remember their folders in registry
 * settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AsNative;
using AsBase;
using asUiCtrls;
using IAddins;


using Graphics = System.Drawing.Graphics;
namespace astudio
{
    public sealed partial class PageMgr
    {
        public static string G_STR_AsNativeCtrlCurVer = "Willow.Midi\\CurVer";

        public static string SZ_True = "True";

        public static string SZ_InitPage = "InitPage";

        public static string SZ_FolderSamples = "FolderSamples";

        public static string SZ_PathPLib = "PathPLib";

        public static string SZ_PathPtools = "PathPtools";

        public static string SZ_ExpPath = "ExpPath";

        public static string SZ_VstEffects = "VST Effects";

        public static string SZ_VstInstruments = "VST Instruments";

        public static string SZ_DevSetupMss = "DevSetup.mss";

        public static string SZ_GMStandard = "GM Standard";

        public static string SZ_mid = "mid";

        public static string SZ_wav = "wav";

        public static string SZ_KAR = "kar";

        public static string SZ_prg = "prg";

        public static string SZ_ply = "ply";

        public static string SZ_afx = "afx";

        public static string SZ_mfx = "mfx";

        /// <summary>
        /// The standard Windows access-denied HRESULT; HrFileCopy and HrFileCopyShowStatus return
        /// it when the destination file cannot be deleted before copying.
        /// </summary>
        public static int E_ACCESSDENIED = unchecked((int)0x80070005);

        /// <summary>
        /// Prompt flags combine one direction bit (Open 256 or Save 512) with a file kind in the
        /// low byte, e.g. PROMPT_PATH_Open | PROMPT_SONG_Mid is 257; the PromptPath methods compare
        /// against such exact sums.
        /// </summary>
        public static int PROMPT_PATH_Open = 256;

        public static int PROMPT_PATH_Save = 512;

        /// <summary>
        /// PROMPT_PATH_MASK (768) covers both direction bits and PROMPT_FILEKIND_MASK (255) the
        /// kind byte; PromptPathVst extracts the kind with the same 0xff mask.
        /// </summary>
        public static int PROMPT_PATH_MASK = 768;

        public static int PROMPT_FILEKIND_MASK = 255;

        /// <summary>
        /// Song, synth, sample and VST kinds reuse the same small numbers, so a kind value only has
        /// meaning for the PromptPath method that receives it.
        /// </summary>
        public static int PROMPT_SONG_Mid = 1;

        public static int PROMPT_SONG_ExportMid0 = 2;

        public static int PROMPT_SONG_ExportKaraoke = 3;

        public static int PROMPT_SONG_Txt = 4;

        public static int PROMPT_SONG_Merge = 5;

        public static int PROMPT_SONG_Playlist = 6;

        public static int PROMPT_SONG_PatchLib = 7;

        public static int PROMPT_SYNTH_MLB = 1;

        public static int PROMPT_SYNTH_INS = 2;

        public static int PROMPT_SYNTH_SF2 = 3;

        public static int PROMPT_SAMPLE_Wav = 1;

        public static int PROMPT_SAMPLE_List = 2;

        public static int PROMPT_VST_DLL = 1;

        public static int PROMPT_VST_FXB = 2;

        public static int PROMPT_VST_FXP = 3;

        /// <summary>
        /// g_szNone and g_szAll stay null until Init loads them from string resources 348 and 349.
        /// </summary>
        public static string g_szNone;

        public static string g_szAll;

        public static int NOTFASTENOUGH_RecordThisQuality = 1;

        public static int NOTFASTENOUGH_MidiOutSyncMode = 2;

        public static int NOTFASTENOUGH_AudioOutCantKeepUp = 3;

        public static int ERR_ActiveXComponenteCantCreateObject = 429;

        public static double SCREEN_FRACTION_FOR_HELP_VIEW_MIXER = 0.333;

        public static double SCREEN_FRACTION_FOR_HELP_VIEW_COMPOSER = 0.1;

        public static double SCREEN_FRACTION_FOR_HELP_VIEW_AUTOMATION = 0.2;

        public static double SCREEN_FRACTION_FOR_HELP_VIEW_MVIEW_SCROLL = 0.04;

        public static int MXLINEVIEW_None = 0;

        public static int MXLINEVIEW_In = 1;

        public static int MXLINEVIEW_Out = 2;

        public static int VOLTRACK_Bufs = 1;

        /// <summary>
        /// Height of the band that DrawSplitterBar paints as three 2-pixel stripes.
        /// </summary>
        public static int PIXELS_SPLITTER_HEIGHT = 6;

        /// <summary>
        /// Page numbers are indexes into m_rgPage. NULL_Page means no built-in page is active, as
        /// after ShowHtmlPage, and in a ShowPage call it requests a relayout of the current page.
        /// No constant uses index 2, so Init leaves that entry without a caption.
        /// </summary>
        public static int NULL_Page = -1;

        public static int PAGE_Mixer = 0;

        public static int PAGE_Compose = 1;

        public static int PAGE_Performer = 3;

        public static int PAGE_Metronome = 4;

        public static int PAGE_Latency = 5;

        public static int PAGE_Options = 6;

        public static int PAGE_PracticeNotes = 7;

        public static int PAGE_OpenAndPlay = 8;

        public static int PAGE_TestMidiConnections = 9;

        public static int PAGE_Synths = 10;

        public static int PAGE_AudioLab = 11;

        public static int PAGE_Comments = 12;

        public static int PAGE_EventList = 13;

        /// <summary>
        /// Maps the contiguous pages PAGE_TestMidiConnections (9) through PAGE_EventList (13) to
        /// window indexes for FormOf, indexed by page minus 9. Per GcnewFormOfWin's cases these are
        /// Test MIDI connections 17, ports 6, audio lab 15, track comments 9 and event list 13.
        /// Renumbering those pages means updating this table.
        /// </summary>
        private static int[] s_mpPageToWin = new int[] { 17, 6, 15, 9, 13 };

        /// <summary>
        /// First page index that AddPage hands out; pages at or above it are hidden and shown
        /// through AddinMgr instead of the built-in branches of CanShowPage and ShowPage.
        /// </summary>
        public static int PAGE_PageAddin1st = 14;

        public static string PAGENAME_Mixer = "Mixer";

        public static string PAGENAME_Compose = "Compose";

        public static string PAGENAME_Comments = "Comments";

        public static string PAGENAME_EventList = "EventList";

        public static string PAGENAME_AudioLab = "AudioLab";

        public static string PAGENAME_Notes = "Notes";

        public static string PAGENAME_Synths = "Synths";

        public static string PAGENAME_Metronome = "Metronome";

        public static string PAGENAME_Latency = "Latency";

        public static string PAGENAME_Ptools = "Perform";

        public static string PAGENAME_Options = "Options";

        public static int MOUSEEVENT_Down = 0;

        public static int MOUSEEVENT_Move = 1;

        public static int MOUSEEVENT_Up = 2;

        /// <summary>
        /// Set for the duration of MyDoEvents, and restored on exit so nested calls keep an outer
        /// call marked. HandleKeyEvent drops keys while it is true, and ErrSndIfInMyDoEvents beeps
        /// on it.
        /// </summary>
        public static bool g_InMyDoEvents = false;
        public static int g_cDoEvents = 0;
        public static int VIEWER_Staff = 0;
        public static int VIEWER_PianoRoll = 1;
        public static int VIEWER_Tablature = 2;
        public static int ICTL_SynthVol = 0;
        public static int ICTL_Mxline = 1;
        public static int ICTL_Automation = 2;
        public static string SZ_CtrlS = "CtrlS";
        public static string SZ_CtrlI = "CtrlI";
        public static string SZ_CtrlN = "CtrlN";
        /// <summary>
        /// Key codes MIN_KeyToDrum1..MAX_KeyToDrum1 index s_mpKeyToDrum1 at keyCode - 44, which
        /// accounts for its 50 entries; Init fills it and MapKeyToDrum reads it, with 255 meaning
        /// no drum.
        /// </summary>
        public static int MIN_KeyToDrum1 = 44;
        public static int MAX_KeyToDrum1 = 93;
        public static byte[] s_mpKeyToDrum1 = new byte[50];
        /// <summary>
        /// Second key range, 186..191, read through the six-entry s_mpKeyToDrum2 at keyCode - 186;
        /// Init sets all six entries, so MapKeyToDrum applies no 255 check there.
        /// </summary>
        public static int MIN_KeyToDrum2 = 186;
        public static int MAX_KeyToDrum2 = 191;
        public static byte[] s_mpKeyToDrum2 = new byte[6];
        /// <summary>
        /// Style and image numbers are stored per control class in the CtrlS and CtrlI settings and
        /// applied by DefaultCtlProperties. Slider images from 5 upward come in horizontal (odd)
        /// and vertical (even) pairs, and that method relies on this when it adjusts an image.
        /// </summary>
        public static int CTL_STYLE_SLIDER = 0;
        public static int CTL_IMAGE_SLIDER_BlackBall = 0;
        public static int CTL_IMAGE_SLIDER_GrayBall = 1;
        public static int CTL_IMAGE_SLIDER_GreenBall = 2;
        public static int CTL_IMAGE_SLIDER_RedBall = 3;
        public static int CTL_IMAGE_SLIDER_BlueBall = 4;
        public static int CTL_IMAGE_SLIDER_Horz_Fat_Gray = 5;
        public static int CTL_IMAGE_SLIDER_Vert_Fat_Gray = 6;
        public static int CTL_IMAGE_SLIDER_Horz_Fat_Gray1 = 7;
        public static int CTL_IMAGE_SLIDER_Vert_Fat_Gray1 = 8;
        public static int CTL_IMAGE_SLIDER_Horz_Thin_Gray = 9;
        public static int CTL_IMAGE_SLIDER_Vert_Thin_Gray = 10;
        public static int CTL_IMAGE_SLIDER_Horz_Fat_Blue = 11;
        public static int CTL_IMAGE_SLIDER_Vert_Fat_Blue = 12;
        public static int CTL_IMAGE_SLIDER_Horz_Fat_Blue1 = 13;
        public static int CTL_IMAGE_SLIDER_Vert_Fat_Blue1 = 14;
        public static int CTL_IMAGE_SLIDER_Horz_Thin_Blue = 15;
        public static int CTL_IMAGE_SLIDER_Vert_Thin_Blue = 16;
        public static int CTL_STYLE_DIAL = 1;
        public static int CTL_IMAGE_DIAL = 0;
        public static int CTL_IMAGE_DIAL_Black = 0;
        public static int CTL_IMAGE_DIAL_Gray = 1;
        public static int CTL_IMAGE_DIAL_Green = 2;
        public static int CTL_IMAGE_DIAL_Red = 3;
        public static int CTL_IMAGE_DIAL_Blue = 4;

        /// <summary>
        /// Bit set in ShowPage's result when any form height changed, telling the caller the MDI
        /// frames need resizing.
        /// </summary>
        public static int FSPR_FormsResized = 1;

        /// <summary>
        /// Values for m_iKeyHandler. HandleKeyEvent hands keys that nothing else consumed to the
        /// matching page handler, and lets the Ctrl key itself through only for KEY_FOCUS_TempoMod.
        /// </summary>
        public static int KEY_FOCUS_NONE = 0;
        public static int KEY_FOCUS_Lesson = 1;
        public static int KEY_FOCUS_Compose = 2;
        public static int KEY_FOCUS_Rhythm = 3;
        public static int KEY_FOCUS_TempoMod = 4;
        public static int KEY_FOCUS_EventList = 5;
        
        /// <summary>
        /// Height reserved for the track automation form; ShowComposer subtracts it from the space
        /// left for the core window when that form is added.
        /// </summary>
        private static int PIXELS_HEIGHT_AUTOM = 83;

        /// <summary>
        /// Latched by BookNavigateComplete when help pages load slowly; IsBrowserTooSlow reports it
        /// and clears it.
        /// </summary>
        private static bool m_fIsBrowserTooSlow = false;

        /// <summary>
        /// One bit per window index 0..24, set when a form for that window is created or cached and
        /// cleared when it is unloaded. IsFormLoaded and the visibility checks test it before
        /// touching m_rgFormOf, so those checks never create forms.
        /// </summary>
        private static int m_maskWinLoaded = 0;

        /// <summary>
        /// Reentrancy guard that is true while ShowPage runs. ShowMixer, ShowPageIfNotActive,
        /// BookLinkToPage and ShowPage itself do nothing while it is set.
        /// </summary>
        private static bool m_fShowPageOnStack = false;

        /// <summary>
        /// True while ShowPage only re-lays out the active page: heights are recomputed but no
        /// forms are re-added. ShowViewMixerAutomation follows the same rule.
        /// </summary>
        private static bool m_fRelayoutExistingPage;

        /// <summary>
        /// TickCount when a timed help navigation began, or 0 when none is being timed.
        /// m_msecShowWins is the TickCount at which ShowPageForce finished showing windows, and
        /// BookNavigateComplete measures from the later of the two.
        /// </summary>
        private static int m_msecBeginNavigate;

        private static int m_msecShowWins;
        /// <summary>
        /// Number of slow help navigations seen, capped at 5.
        /// </summary>
        private static int m_cSlowPages = 0;




        /// <summary>
        /// Drag threshold box centred on the mouse-down point; built in DragDropSrc_MouseDown and
        /// reset to empty on mouse-up.
        /// </summary>
        private static System.Drawing.Rectangle m_rcDragBoxFromMouseDown;
        private static Point m_ptDragScreenOffset = default(Point);
        private static string m_strDragDropData;
        private static System.Windows.Forms.Cursor m_cursorHandDrag = null;
        private static System.Windows.Forms.Cursor m_cursorHandPinch = null;





        /// <summary>
        /// Lazily created forms indexed by window number 0..24. FormOf fills a slot on first use,
        /// and the unload methods close and clear a slot together with its m_maskWinLoaded bit.
        /// </summary>
        private static IAddins.IAsEditForm[] m_rgFormOf = new IAddins.IAsEditForm[25];



        private static int m_hProcess = 0;
        private static int m_msecPrevGetProcessTimes;

        private static int m_msecKeyPrev = 0;
        private static int m_keyPrev = 0;
        private static bool m_retKeyPrev = false;




        /// <summary>
        /// One of the KEY_FOCUS_ values; it chooses the page handler that HandleKeyEvent consults
        /// last.
        /// </summary>
        private static int m_iKeyHandler;


        private static int m_iPrintOpt = 0;
        private static bool m_fGotPrintOpt1 = false;
        /// <summary>
        /// Loop being composed through ShowStaffEditorForLoop, or -1 while the Composer edits a
        /// whole track; ShowComposer and IsMviewScrollMode branch on it.
        /// </summary>
        private static int m_iLoopEdit = -1;


        /// <summary>
        /// Help form in use: either m_pformHelpWeb or m_pformHelpNoWeb, whichever HelpInit chose.
        /// Window index 21 resolves to it.
        /// </summary>
        private static IAddins.IAsEditForm m_pformHelp = null;


        private static BookWeb m_pformHelpWeb = null;

        private static BookNoWeb m_pformHelpNoWeb = null;


        /// <summary>
        /// Caption and flags per page index. The table starts with 14 entries, m_cPages = 14 and
        /// m_ubPages = 13 as the highest valid index, and AddPage grows it five slots at a time.
        /// Flag value 4 marks a page that ShowPageForce has shown.
        /// </summary>
        private static PageInfo[] m_rgPage = new PageInfo[14];
        private static int m_cPages = 14;
        private static int m_ubPages = 13;
        private static bool m_fWarnedTooManyEntries = false;
        /// <summary>
        /// Init replaces the starting 0 with NULL_Page, which stays until the first page is shown.
        /// </summary>
        private static int m_iPageActive = 0;
        /// <summary>
        /// Page under consideration while CanShowPage runs, readable through PageNext; NULL_Page at
        /// all other times.
        /// </summary>
        private static int m_iPageNext = -1;
        /// <summary>
        /// m_iPageReshow and m_fForceReshow record a deferred show request that DoDelayShowPage
        /// carries out, either as a forced reshow or as a show only when the page is not already
        /// active.
        /// </summary>
        private static int m_iPageReshow;
        private static bool m_fForceReshow = false;
        private static int m_iPageParentCur = 0;
        private static int m_leftSave = 0;
        private static int m_topSave = 0;
        
        private static bool m_fShowWeb = false;
        private static string m_urlHelpForCurPage;
        private static bool m_fHasExtLinks = false;



        private static webClass m_webCls = null;



        /// <summary>
        /// Back-history depth. m_rgHistory has one element more so BookAddHistory can shift entries
        /// 0..14 into 1..15; entry 0 is the page just shown and entry 1 is the Back target.
        /// </summary>
        private static int C_PAGE_HISTORY = 15;

        /// <summary>
        /// Count of recorded Back steps, capped at C_PAGE_HISTORY.
        /// </summary>
        private static int m_cValidHistory;

        private static bool m_fDontAddToHistory = false;

        private static HISTORY[] m_rgHistory = new HISTORY[16];





        /// <summary>
        /// Cursor loaded from resources by the first CheckCursor call and reused afterwards.
        /// </summary>
        private static System.Windows.Forms.Cursor m_cursorCheck = null;

        /// <summary>
        /// Nesting depth of outstanding HourGlass(true) calls.
        /// </summary>
        private static int m_cWait = 0;

        // 0 = not checked yet, 1 = installed, -1 = not installed.
        private static int m_iIE3orLater;


        // Returns current page.
        //
        public static int PageActive()
        {
            return m_iPageActive;
        }

        // Returns page pending change.
        //
        public static int PageNext()
        {
            return m_iPageNext;
        }

        // Returns TRUE if help book pages include hyperlinks to external web site(s).
        //
        public static bool BookHasExtLinks()
        {
            return m_fHasExtLinks;
        }

        public static string UrlHelpForCurPage()
        {
            return m_urlHelpForCurPage;
        }

        // Returns TRUE if page being shown currently has its Help Book to the right.
        //
        public static bool HelpWebVisible()
        {
            return m_fShowWeb;
        }


        /// <summary>
        /// Reading clears the latch, so each slow episode is reported once.
        /// </summary>
        public static bool IsBrowserTooSlow()
        {
            bool f = m_fIsBrowserTooSlow;
            m_fIsBrowserTooSlow = false;
            return f;
        }

        // If the Mixer or any other page is active, its key handler is consulted when a key is
        // pressed so that the page can process hotkeys appropriate for itself, e.g., the arrow
        // keys may or may not be repurposed for cursor navigation in staff mmode.
        //
        public static void SetKeyHandler(int iKeyHandler)
        {
            m_iKeyHandler = iKeyHandler;
        }

        public static int GetKeyHandler()
        {
            return m_iKeyHandler;
        }

        public static bool IsShowPageOnStack()
        {
            return m_fShowPageOnStack;
        }

        public static string FullyQualifiedUrl(string urlRelative, bool fReturnHtmlErr)
        {
            string strQuoted = urlRelative;

            if (StrUtl.Left(urlRelative, 1) != "<")
            {
                // Look for fragment
                //
                int idx = urlRelative.IndexOf("#");
                string fragment = "";
                if (idx >= 0)
                {
                    fragment = StrUtl.Skip(urlRelative, idx);  // Skip starting at first "#"

                    strQuoted = StrUtl.Left(urlRelative, idx); // Left of '#'
                }

                string sRes = "res://" + ShellUtil.AppPathNoDebug() + "html.dll/";

                string sResAndName = sRes + strQuoted + ".htm";

                // An embedded resource takes precedence over a loose file of the same name.
                if (RsrcUtl.IsEmbeddedHtml(strQuoted))
                {
                    strQuoted = sResAndName + fragment;
                }
                else
                {
                    // Only a name with no dot at all gets ".htm"; a name such as "guide.doc" keeps
                    // its extension.
                    if (strQuoted.IndexOf('.') < 0)
                        strQuoted += ".htm";

                    if (strQuoted.IndexOf("http:") < 0 && strQuoted.IndexOf("ftp:") < 0)
                    {
                        // It's an .htm or .doc file
                        //
                        strQuoted = ShellUtil.AppPathNoDebug() + "html" + System.IO.Path.DirectorySeparatorChar + strQuoted;
                        // For a missing file, fReturnHtmlErr chooses between an inline HTML error
                        // page that names both places tried and an empty string that callers can
                        // test.
                        if (BaseFileUtil.FileExists(strQuoted))
                        {
                            strQuoted = "file://" + strQuoted + fragment;
                        }
                        else
                        {
                            if (fReturnHtmlErr)
                            {
                                if (!string.IsNullOrEmpty(sResAndName))
                                    strQuoted += " or " + sResAndName;
                                strQuoted = "<html><body>Could not locate " + strQuoted + "</body></html>";
                            }
                            else
                            {
                                strQuoted = "";
                            }
                        }
                    }
                    else
                    {
                        // It's a url or ftp, switch slashes to forward
                        //
                        strQuoted = strQuoted.Replace('\\', '/') + fragment;
                    }
                }
            }

            return strQuoted;
        }

        public static string FullyQualifiedUrl(string urlRelative)
        {
            return FullyQualifiedUrl(urlRelative, false);
        }

        /// <summary>
        /// Variant for viewers: a missing file yields an HTML error body instead of an empty
        /// string.
        /// </summary>
        public static string FullyQualifiedUrlOrErr(string urlRelative)
        {
            return FullyQualifiedUrl(urlRelative, true);
        }


        public static string GetDragDropData()
        {
            return m_strDragDropData;
        }

        /// <summary>
        /// Sets no page active, fills the built-in captions, lets add-ins register, loads the None
        /// and All strings and builds both key-to-drum tables.
        /// </summary>
        public static void Init()
        {
            Profile.FuncEnter(1);

            m_iPageActive = NULL_Page;

            // These captions are what PageOfCaption matches and CaptionOfActivePageForReg returns,
            // so the InitPage setting read by ShowInitialPage holds one of them.
            m_rgPage[PAGE_Mixer].caption = PAGENAME_Mixer;
            m_rgPage[PAGE_Compose].caption = PAGENAME_Compose;
            m_rgPage[PAGE_Comments].caption = PAGENAME_Comments;
            m_rgPage[PAGE_EventList].caption = PAGENAME_EventList;
            m_rgPage[PAGE_Metronome].caption = PAGENAME_Metronome;
            m_rgPage[PAGE_Latency].caption = PAGENAME_Latency;
            m_rgPage[PAGE_AudioLab].caption = PAGENAME_AudioLab;
            m_rgPage[PAGE_Performer].caption = PAGENAME_Ptools;
            m_rgPage[PAGE_PracticeNotes].caption = PAGENAME_Notes;
            m_rgPage[PAGE_Synths].caption = PAGENAME_Synths;
            m_rgPage[PAGE_TestMidiConnections].caption = "TestMidiConn";
            m_rgPage[PAGE_Options].caption = PAGENAME_Options;

            // Built-in captions are in place before add-in registration; AddPage appends after
            // them, starting at index 14.
            AddinMgr.RegisterMenusAndPages();

            int i;
            g_szNone = RsrcUtl.StringRsrc(348);
            g_szAll = RsrcUtl.StringRsrc(349);

            // Every slot starts at 255, the no-drum marker that MapKeyToDrum turns into -1; the
            // assignments below overwrite only the mapped keys.
            for (i = 44; i <= 93; i++)
                s_mpKeyToDrum1[i - 44] = 255;

            // Slot i + 5 belongs to key code 49 + i, so key codes 49..57 map to drums 0..8; for
            // example key code 52 reads slot 8, which holds 3.
            for (i = 0; i <= 8; i++)
                s_mpKeyToDrum1[i + 5] = (byte)i;

            // Individual key assignments; slot n belongs to key code 44 + n, so slot 17 is key
            // code 61. A slot not listed here keeps 255.
            s_mpKeyToDrum1[4] = 9;
            s_mpKeyToDrum1[17] = 11;
            s_mpKeyToDrum1[37] = 12;
            s_mpKeyToDrum1[43] = 13;
            s_mpKeyToDrum1[25] = 14;
            s_mpKeyToDrum1[38] = 15;
            s_mpKeyToDrum1[40] = 16;
            s_mpKeyToDrum1[45] = 17;
            s_mpKeyToDrum1[41] = 18;
            s_mpKeyToDrum1[29] = 19;
            s_mpKeyToDrum1[35] = 20;
            s_mpKeyToDrum1[36] = 21;
            s_mpKeyToDrum1[47] = 22;
            s_mpKeyToDrum1[49] = 23;
            s_mpKeyToDrum1[21] = 24;
            s_mpKeyToDrum1[39] = 25;
            s_mpKeyToDrum1[24] = 26;
            s_mpKeyToDrum1[26] = 27;
            s_mpKeyToDrum1[27] = 28;
            s_mpKeyToDrum1[28] = 29;
            s_mpKeyToDrum1[30] = 30;
            s_mpKeyToDrum1[31] = 31;
            s_mpKeyToDrum1[32] = 32;
            s_mpKeyToDrum1[15] = 33;
            s_mpKeyToDrum1[46] = 36;
            s_mpKeyToDrum1[44] = 37;
            s_mpKeyToDrum1[23] = 38;
            s_mpKeyToDrum1[42] = 39;
            s_mpKeyToDrum1[22] = 40;
            s_mpKeyToDrum1[34] = 41;
            s_mpKeyToDrum1[33] = 42;
            s_mpKeyToDrum1[0] = 43;
            s_mpKeyToDrum1[2] = 44;
            s_mpKeyToDrum1[3] = 45;


            // All six slots, key codes 186..191, receive a value here.
            s_mpKeyToDrum2[0] = 33;
            s_mpKeyToDrum2[1] = 11;
            s_mpKeyToDrum2[2] = 43;
            s_mpKeyToDrum2[3] = 10;
            s_mpKeyToDrum2[4] = 44;
            s_mpKeyToDrum2[5] = 45;

            Profile.FuncExit(1);
        }


        /// <summary>
        /// Tests only the loaded bit; unlike FormOf, it never creates the form.
        /// </summary>
        public static bool IsFormLoaded(int iWin)
        {
            return 0 != (m_maskWinLoaded & (1 << iWin));
        }

        /// <summary>
        /// Repaints only a form that exists and is visible; hidden forms are not invalidated.
        /// </summary>
        public static void InvalidateWinIfVisible(IAddins.IAsEditForm form)
        {
            if (form != null && ((Control)form).Visible)
                ((Control)form).Invalidate();
        }

        /// <summary>
        /// The loaded bit is tested before FormOf is called, so a window that was never created is
        /// not created just to be invalidated.
        /// </summary>
        public static void InvalidateWinIfVisible(int iWin)
        {
            if ((m_maskWinLoaded & (1 << iWin)) != 0 &&
                FormOf(iWin) != null &&
                ((Control)FormOf(iWin)).Visible)
                InvalidateWinIfVisible(FormOf(iWin));
        }

        /// <summary>
        /// Same test as the form overload above.
        /// </summary>
        public static void InvalidateWinIfVisible1(IAddins.IAsEditForm form)
        {
            if (form != null && ((Control)form).Visible)
                ((Control)form).Invalidate();
        }

        /// <summary>
        /// Forgets a window without closing it, for a form that has already closed; the next FormOf
        /// call creates a fresh one.
        /// </summary>
        public static void FormIsUnloaded(int iWin)
        {
            m_maskWinLoaded &= ~(1 << iWin);
            m_rgFormOf[iWin] = default(IAddins.IAsEditForm);
        }

        /// <summary>
        /// The loaded bit short-circuits the test, so FormOf is not reached for a window that was
        /// never created.
        /// </summary>
        public static bool HasFormBeenAddedToMDI(int iWin)
        {
            return 0 != (m_maskWinLoaded & (1 << iWin)) && MDI.FormIsAdded(FormOf(iWin));
        }

        /// <summary>
        /// Same short-circuit order as HasFormBeenAddedToMDI: loaded bit, then non-null, then
        /// visibility.
        /// </summary>
        public static bool IsFormVisible(int iWin)
        {
            return 0 != (m_maskWinLoaded & (1 << iWin)) && null != FormOf(iWin) && ((Control)FormOf(iWin)).Visible;
        }



        /// <summary>
        /// Returns the form for window 0..24. On first request it creates the form through
        /// GcnewFormOfWin, caches it in m_rgFormOf and sets its bit in m_maskWinLoaded. Every call
        /// reattaches the form to the MDI frame, so a cached form is parented before it is shown.
        /// An out-of-range index asserts and returns null.
        /// </summary>
        public static IAddins.IAsEditForm FormOf(int iWin)
        {
            if (iWin >= 0 && iWin <= 24)
            {
                IAddins.IAsEditForm formW = m_rgFormOf[iWin];
                if (formW == null)
                {
                    formW = GcnewFormOfWin(iWin);
                    m_rgFormOf[iWin] = formW;
                    m_maskWinLoaded |= (1 << iWin);
                }
                ((Form)formW).MdiParent = (Form)g.MDI;
                switch (iWin)
                {
                    // Window 19, the track automation form, uses the system message-box font.
                    case 19:
                        ((Control)formW).Font = SystemFonts.MessageBoxFont;
                        break;
                }
                return formW;
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1511);
                return null;
            }
        }



        // Form is not unloaded unless it is known to be unneeded even without being reopened later.
        //
        public static void HideWin(int iWin)
        {
            // Hiding keeps the form and its state for the next time the page is shown.
            if ((m_maskWinLoaded & (1 << iWin)) != 0 && m_rgFormOf[iWin] != null)
            {
                ((Control)m_rgFormOf[iWin]).Visible = false;
            }
        }

        /// <summary>
        /// Closes every created form and clears all 25 slots and bits; unlike UnloadForm it makes
        /// no exception for windows 0 and 21.
        /// </summary>
        public static void UnloadForms()
        {
            for (int i = 0; i <= 24; i++)
            {
                IAddins.IAsEditForm form = m_rgFormOf[i];

                if (form != null)
                    ((Form)form).Close();

                m_maskWinLoaded &= ~(1 << i);
                m_rgFormOf[i] = default(IAddins.IAsEditForm);
            }
        }

        // Call the Form's Close method unless it's known that form doesn't need to be reopened
        // (and reinitialized) later (the Mixer and Help windows are kept unless forced).
        //
        public static void UnloadForm(int iWin, bool fForce)
        {
            // Window 0 is the core window, which GcnewFormOfWin returns as g.Core, and 21 is the
            // help form; both are closed only when fForce is set.
            if (fForce || (iWin != 0 && iWin != 21))
            {
                IAddins.IAsEditForm form = m_rgFormOf[iWin];

                if (form != null)
                    ((Form)form).Close();

                m_maskWinLoaded &= ~(1 << iWin);
                m_rgFormOf[iWin] = default(IAddins.IAsEditForm);
            }
        }

        // Warning: Looks up and unloads iWin
        //
        public static void UnloadForm(IAddins.IAsEditForm pform, bool fForce)
        {
            // Linear search by reference; a form that is not in the table is ignored.
            for (int iWin = 0; iWin <= 24; iWin++)
            {
                if (m_rgFormOf[iWin] != pform) continue;

                UnloadForm(iWin, fForce);
                break;
            }
        }

        /// <summary>
        /// Painting is needed only if the rectangle meets both the graphics' visible clip bounds
        /// and the event's clip rectangle, so callers can skip regions outside either.
        /// </summary>
        public static bool DoesPaintUpdateInclude(PaintEventArgs epaint, Rectangle rc)
        {
            RectangleF rcfRect = (RectangleF)rc;
            if (!epaint.Graphics.VisibleClipBounds.IntersectsWith(rcfRect)) return false;

            return epaint.ClipRectangle.IntersectsWith(rc);
        }




        // Returns the 0-based index for the PageInfo entry that was just added.
        //
        public static int AddPage(string caption)
        {
            // Grows once the count reaches the highest index. Starting from 14 pages with
            // m_ubPages 13, the first add-in page raises m_ubPages to 18, resizes the table to 19
            // entries, fills slot 14 and returns 14, which equals PAGE_PageAddin1st.
            if (m_cPages >= m_ubPages)
            {
                m_ubPages += 5;
                Array.Resize(ref m_rgPage, m_ubPages + 1);
            }
            m_rgPage[m_cPages].caption = caption;
            m_rgPage[m_cPages].flags = 0;
            // The post-increment returns the new page's index and then counts it.
            return m_cPages++;
        }

        public static int PageCount()
        {
            return m_cPages;
        }

        /// <summary>
        /// Shows the page named by the InitPage setting. An empty setting or an unknown caption
        /// yields NULL_Page, which BookLinkToPage turns into the Mixer. The history is cleared
        /// afterwards so the first page is not a Back target.
        /// </summary>
        public static void ShowInitialPage()
        {
            string pszInitPage = RegUtilAs.GetRegSetting(SZ_InitPage);
            int iPage = string.IsNullOrEmpty(pszInitPage)
                ? NULL_Page
                : PageOfCaption(pszInitPage);

            // Pending core updates are applied before the page layout is computed.
            g.Core.DoUpdates();
            BookLinkToPage(iPage);

            // Discard everything in the Back History list.
            //
            m_cValidHistory = 0;
            g.MDI.BackMenuBar.Enabled = false;

        }


        /// <summary>
        /// Show followed by Update paints the form at once instead of waiting for the next paint
        /// message; a form already visible is left untouched.
        /// </summary>
        public static void ShowFormFlickerFree(Form pform)
        {
            if (!pform.Visible)
            {
                pform.Show();
                pform.Update();
            }
        }

        /// <summary>
        /// Decides whether the active page may be left for iPageNext and, if so, hides all MDI
        /// child forms and winds down the outgoing page. The MDI frame can veto hiding, and
        /// AddinMgr can veto for add-in pages. Performer depends on the save question, and Compose,
        /// Comments and EventList need a track to activate. m_iPageNext holds the target for the
        /// duration of the call and is reset to NULL_Page before every return.
        /// </summary>
        public static bool CanShowPage(int iPageNext)
        {
            bool fOk = false;

            // Debug assertion when a page change is requested while the core window shows the wait
            // cursor.
            if (((Control)g.Core).Cursor == Cursors.WaitCursor)
                ErrMgr.DebugAssertFalseUlc(1512);

            int iPageCur = m_iPageActive;

            m_iPageNext = iPageNext;

            // Show/Hide all MDI child forms
            //
            if (MDI.CanHidePage() &&
                (iPageCur < PAGE_PageAddin1st || AddinMgr.CanHidePage(iPageCur, iPageNext)) &&
                (iPageNext < PAGE_PageAddin1st || AddinMgr.CanShowPage(iPageCur, iPageNext)))
            {
                bool fCanShow = true;

                // Showing the Performer depends on SeqMgr.QuerySave0; a false result keeps the
                // current page.
                if (iPageNext == PAGE_Performer)
                {
                    fCanShow = SeqMgr.QuerySave0(false);
                }
                else if (iPageNext == PAGE_Compose || iPageNext == PAGE_Comments || iPageNext == PAGE_EventList)
                {
                    // With no active track, the first visible track (g_fHideTrack1 + 1) is used
                    // when more tracks exist than the hidden count.
                    int iTrack = Core.TrackActive();
                    if (iTrack == -1 && ((ITracks)g.Tracks).Count() > SeqMgr.g_fHideTrack1)
                        iTrack = SeqMgr.g_fHideTrack1 + 1;

                    TrkUtil.TrackKind(iTrack);

                    // If no track is found, an empty song shows warning 262 and refuses the
                    // change; otherwise the first visible track is made active.
                    if (iTrack == -1)
                    {
                        if (((ITracks)g.Tracks).Count() == 0)
                        {
                            ErrMgr.MsgWarning(262);
                            fCanShow = false;
                        }
                        else
                        {
                            g.Core.SetTrackActive(SeqMgr.g_fHideTrack1 + 1);
                        }
                    }

                    // The Composer refuses an audio track (kind 2) unless the song is a temporary
                    // sequence or still needs a file name.
                    if (fCanShow && iPageNext == PAGE_Compose && TrkUtil.TrackKind(iTrack) == 2 &&
                        !SeqMgr.InTempSequence() && !SeqMgr.SongFileNeedsAName())
                        fCanShow = false;
                }

                if (fCanShow)
                {
                    // Forms are hidden only after the switch has been approved.
                    MDI.ShowHideAll(0x20); // c8ForceShowHide
                    if (iPageCur == PAGE_Compose)
                    {
                        // Winding down Compose page - hide fret editor or 
                        // staff's piano roll editor and restore track focus to main MIDI editor
                        if (TrkStaff.IsEditFormVisible())
                        {
                            TrkStaff.Active().SetStaffType(0);
                            Kybd.EnableKeyTarget(true);
                        }
                        else if (!ReferenceEquals(null, TrkRoll.Active()))
                        {
                            TrkRoll.Active().HidingPage();
                        }
                    }
                    else if (iPageCur == PAGE_PracticeNotes)
                    {
                        // Leaving the practice page ends the note drill that ShowPage starts with
                        // PracNotes.DrillNotes.
                        PracNotes.NotesEnd();
                    }


                    fOk = true;
                }
            }
            m_iPageNext = NULL_Page;
            return fOk;
        }

        // Returns non-zero if page layout changed ... tells that the MDI window frames need to be resized.
        //
        public static int ShowPage(int iPage)
        {
            // Lays out the requested page. It sets the core window's fields and mixer height,
            // collects the page's forms between MDI.StartAddingForms and MDI.DoneAddingForms,
            // checks the page's View menu item and shows its help URL. A NULL_Page request re-lays
            // out the active page without re-adding forms. After an exception or an incomplete
            // form set, the Mixer is shown instead. The result carries FSPR_FormsResized when any
            // height changed.
            ToolStripMenuItem viewMenuCheck;
            viewMenuCheck = null;
            Performer pform = null;
            Exception pexc = null;
            int flags;
            bool fForceShowHide;
            int iKindTrack, iTrack;

            // Nested calls do nothing and report no resize.
            if (m_fShowPageOnStack)
                return 0;

            Profile.FuncEnter(111, iPage);
            fForceShowHide = false;
            int flagsResult = 0;
            try
            {
                m_fShowPageOnStack = true;

                if (iPage == NULL_Page) // ShowPage called with unknown page meaning the "current page"
                {
                    // An empty Composer (no active track) gets a full Mixer layout instead of a
                    // relayout.
                    if (m_iPageActive == PAGE_Compose && Core.TrackActive() == -1)
                    {
                        iPage = PAGE_Mixer; // was empty, still is empty...still only Tape / Synth controls are active
                        m_fRelayoutExistingPage = false;
                    }
                    else
                        m_fRelayoutExistingPage = true;
                }
                else
                {
                    m_fRelayoutExistingPage = false;
                }
                if (m_fRelayoutExistingPage)
                    iPage = m_iPageActive; // re-draw the available area handling how the available area got resized

                string urlHelp = null;
                viewMenuCheck = null;
                // Only a full layout clears the View menu check and starts a new set of MDI forms;
                // a relayout keeps the forms already added.
                if (!m_fRelayoutExistingPage)
                {
                    MDI.ViewMenuCheck(null); // (As patterns go, don't check any page)

                    MDI.StartAddingForms();
                }

                iTrack = Core.TrackActive();
                iKindTrack = TrkUtil.TrackKind(iTrack);
                // Track kind 3 is never composed: the Mixer is shown instead, and m_iPageActive
                // records the page actually shown.
                if (iKindTrack == 3 && iPage == PAGE_Compose)
                    iPage = PAGE_Mixer; // Use Mixer when tempo track is active and user has asked to see the Composer

                int iPageActiveOld = m_iPageActive;
                m_iPageActive = iPage;

                if (iPage == PAGE_Mixer)
                {
                    // Space below the minimum core height; on the Mixer page all of it goes to the
                    // mixer area through SetMixrHeight.
                    int cyA = YPixelsLeftAfterHelp(SCREEN_FRACTION_FOR_HELP_VIEW_MIXER);

                    // Core field flags for g.Core.ShowFields: registry bit 0x0A selects between
                    // two base sets, and 0x1000 is added for any track that is not kind 2.
                    flags = 0x803F;
                    if (!RegUtilAs.TestRegBit(0x0A))
                        flags = 0xA03F;
                    if (iKindTrack != 2)
                        flags |= 0x1000;

                    if (!m_fRelayoutExistingPage)
                        g.Core.ShowFields(flags);

                    // SetMixrHeight returns true when the height changed, and that becomes the
                    // resize flag.
                    if (g.Core.SetMixrHeight(cyA))
                        flagsResult |= FSPR_FormsResized;

                    if (!m_fRelayoutExistingPage)
                    {
                        MDI.AddForm(g.Core);

                        viewMenuCheck = g.MDI.ViewMenu_Mixer;
                        urlHelp = "rec";
                    }
                }
                else if (iPage == PAGE_Compose)
                {
                    // ShowComposer takes a ToolStripItem reference, so the menu item passes
                    // through a local and is cast back afterwards.
                    ToolStripItem miComposerCheck = viewMenuCheck;
                    ShowComposer(ref iTrack, iKindTrack, ref miComposerCheck, ref urlHelp, ref flagsResult);
                    viewMenuCheck = (ToolStripMenuItem)miComposerCheck;
                }
                else if (iPage >= PAGE_PageAddin1st)
                {
                    // Add-in pages lay themselves out and are skipped entirely on a relayout.
                    if (!m_fRelayoutExistingPage)
                        AddinMgr.ShowPage(iPage);
                }
                else if (!m_fRelayoutExistingPage)
                {
                    // The remaining built-in pages have fixed layouts, so a relayout leaves them
                    // as they are.
                    if (iPage == PAGE_PracticeNotes)
                    {
                        g.Core.ShowFields(0);
                        g.Core.SetMixrHeight(-1);
                        urlHelp = "pnotes1";
                        PracNotes.DrillNotes();
                    }

                    else if (iPage >= PAGE_TestMidiConnections && iPage <= PAGE_EventList)
                    {
                        // Table lookup; for example PAGE_AudioLab (11) reads s_mpPageToWin[2],
                        // window 15.
                        int iWinAdd = s_mpPageToWin[(iPage - PAGE_TestMidiConnections)];
                        int flagsCoreIVS = 0;
                        // Comments (12) and EventList (13) work on the active track, so one is
                        // activated if none is.
                        if (iPage >= PAGE_Comments)
                        {
                            if (iTrack == -1)
                            {
                                iTrack = SeqMgr.g_fHideTrack1 + 1; // There's only one to activate
                                g.Core.SetTrackActive(iTrack);
                                iKindTrack = TrkUtil.TrackKind(iTrack);
                            }

                            flagsCoreIVS = 0x8003;
                            if (iPage == PAGE_EventList)
                            {
                                flagsCoreIVS = 0xA003;

                                viewMenuCheck = g.MDI.ViewMenu_EventList;
                            }
                        }

                        if (iPage == PAGE_Comments)
                        {
                            urlHelp = "Comment";
                            viewMenuCheck = g.MDI.ViewMenu_Comments;
                        }
                        else if (iPage == PAGE_Synths)
                        {
                            urlHelp = "synths";
                            viewMenuCheck = g.MDI.ViewMenu_Synthesizers;
                        }
                        else if (iPage == PAGE_AudioLab)
                        {
                            urlHelp = "AudioLab";
                            viewMenuCheck = g.MDI.ViewMenu_AudioLab;
                        }

                        g.Core.ShowFields(flagsCoreIVS);
                        g.Core.SetMixrHeight(-1);
                        // The Test MIDI connections page shows only its own window, without the
                        // core window.
                        if (iPage != PAGE_TestMidiConnections)
                            MDI.AddForm(g.Core);

                        MDI.AddWin(iWinAdd);
                    }

                    else if (iPage == PAGE_Metronome)
                    {
                        g.Core.ShowFields(3); // fCoreVolMix | fCoreVisVerbose
                        g.Core.SetMixrHeight(-1);
                        MDI.AddForm(g.Core);
                        MDI.AddWin(5); // Metronome window
                        viewMenuCheck = g.MDI.ViewMenu_Metronome;
                        urlHelp = "met";
                    }
                    else if (iPage == PAGE_Latency)
                    {

                        g.Core.ShowFields(3); //fCoreVolMix | fCoreVisVerbose
                        g.Core.SetMixrHeight(-1);
                        MDI.AddForm(g.Core);
                        MDI.AddWin(3); // Latency window
                        viewMenuCheck = g.MDI.ViewMenu_Latency;
                        urlHelp = "sync";
                    }
                    else if (iPage == PAGE_Options)
                    {
                        g.Core.ShowFields(0);
                        g.Core.SetMixrHeight(-1);
                        MDI.AddWin(1); // Options window
                        viewMenuCheck = g.MDI.ViewMenu_Options;
                        urlHelp = "options";
                    }
                    else if (iPage == PAGE_OpenAndPlay)
                    {

                        g.Core.ShowFields(1); // fCoreNoop
                        g.Core.SetMixrHeight(-1);
                        MDI.AddForm(g.Core);
                        MDI.AddWin(23); // Open and Play window
                    }
                    else if (iPage == PAGE_Performer)
                    {


                        // The Performer form is fetched directly so it can be added ahead of the
                        // keyboard window.
                        pform = (Performer)(object)FormOf(7);
                        g.Core.ShowFields(0x10000); // fCoreTransposeKey
                        g.Core.SetMixrHeight(-1);
                        Kybd.SetPercMap(null);

                        MDI.AddForm(pform);
                        MDI.AddWin(4); // Keyboard window

                        viewMenuCheck = g.MDI.ViewMenu_Performer;
                        if (!Performer.HidePtoolHelp())
                            urlHelp = "Ptool";
                    }
                } // not fRelayoutExistingPage

                // Adding/removing forms may have changed page layout
                //
                if (!m_fRelayoutExistingPage)
                {
                    MDI.ViewMenuCheck(viewMenuCheck); // Keep this after all other forms have been added

                    // The track automation and note properties menu items are shown only on the
                    // Composer page; track automation also needs the g_handlerPmix add-in.
                    g.MDI.ViewMenu_TrackAutomation.Visible = (iPage == PAGE_Compose && AddinMgr.g_handlerPmix != null);
                    g.MDI.ViewMenu_NoteProperties.Visible = (iPage == PAGE_Compose); // Show "Note Control Panel" menu only on the Composer page

                    // Flag 4 makes BookShowUrl add the help window to the forms being collected.
                    if (urlHelp != null)
                        BookShowUrl(urlHelp, 0x4);

                    // A false result from DoneAddingForms, or a Composer page whose active track
                    // changed during layout or hit a file format error, triggers the Mixer
                    // fallback below.
                    if (!MDI.DoneAddingForms())
                        fForceShowHide = true;

                    if (iPage == PAGE_Compose && (iTrack != Core.TrackActive() || ErrMgr.FileFormatErr()))
                        fForceShowHide = true;
                }

            }
            catch (Exception pexc2)
            {
                // Exceptions are logged and turned into the Mixer fallback instead of reaching the
                // caller.
                pexc = pexc2;
                LogUtil.LogExceptionUlc(20323, pexc);
                fForceShowHide = true;
            }

            // Runs on success and on failure, so the guard is cleared before any fallback call.
            Core.UpdateCaption();
            m_fRelayoutExistingPage = false;

            m_fShowPageOnStack = false;

            Profile.FuncExit(111);

            if (fForceShowHide)
            {
                // When an exception occurs, the forms collection is likely to be in an unknown state.

                // Ensure this pending state is always cleared
                //
                if (MDI.IsAddingMdiChildForms())
                    MDI.DoneAddingForms();

                // The recursive call can proceed because the guard was cleared above; its flags
                // replace this call's result.
                flagsResult = ShowPage(PAGE_Mixer);
            }

            return flagsResult;
        }

        /// <summary>
        /// With the embedded browser available, a help page takes the whole client area: the core
        /// window is collapsed and only the help window is added (flags 6: external links plus add
        /// help window). Without the browser, flags 3 open the page in a separate window instead.
        /// Either way no built-in page is active afterwards, which ShowPageForce treats as the
        /// Mixer.
        /// </summary>
        public static void ShowHtmlPage(string strPage)
        {
            if (m_webCls != null && m_pformHelpWeb != null)
            {
                MDI.StartAddingForms();


                g.Core.ShowFields(0);
                g.Core.SetMixrHeight(-1);
                BookShowUrl(strPage, 6);

                MDI.ViewMenuCheck(null);
                MDI.DoneAddingForms();
            }
            else
            {
                BookShowUrl(strPage, 3);    //"text/html"
            }
            m_iPageActive = NULL_Page;
        }

        // Returns how many pixels are left in the MDI client below the minimum core window height.
        //
        public static int YPixelsLeftAfterHelp(double percentOfFreespaceForHelp)
        {
            // For example, a 700-pixel client with a scaled minimum of 200 leaves 500; on a small
            // client the result can be negative.
            return (MDI.GetClientHeight() -
                    MDI.ScaleY(Core.YPIXELS_MIN_CORE_HEIGHT));
        }

        /// <summary>
        /// Replaces the combo's items with the three viewer names from string resources 345, 347
        /// and 217, in that order.
        /// </summary>
        public static void InstrumentViewerFillCombo(ComboBox cb, ToolTip tooltip1)
        {
            tooltip1.SetToolTip(cb, "Choose the way you want to see this track's notes displayed");
            cb.Items.Clear();
            Localize1.CtrlAddItemIds(cb, 345);
            Localize1.CtrlAddItemIds(cb, 347);
            Localize1.CtrlAddItemIds(cb, 217);
        }

        /// <summary>
        /// Stores the viewer choice as two registry bits: 7 for viewer 1, 121 for viewer 2 and
        /// neither for viewer 0, the same bits that InstrumentViewerCur and ShowComposer read. On
        /// the Composer the reshow is deferred; elsewhere the page is reshown at once, but only
        /// while running, with the mixer visible and no recording beyond VU monitoring.
        /// </summary>
        public static void InstrumentViewerClick(int iViewerNew)
        {
            int iViewerCur = 0;
            // Bit 7 is tested first, so if both bits were set the viewer reads as 1.
            if (RegUtilAs.TestRegBit(7))
                iViewerCur = 1;
            else if (RegUtilAs.TestRegBit(121))
                iViewerCur = 2;

            if (iViewerCur != iViewerNew)
            {
                RegUtilAs.SetRegBitTo(121, (iViewerNew == 2));
                RegUtilAs.SetRegBitTo(7, (iViewerNew == 1));
                if (m_iPageActive == PAGE_Compose)
                {
                    m_iPageReshow = m_iPageActive;
                    m_fForceReshow = true;
                    Core.DelayShowPage();
                }
                else
                {
                    if (IsMixerVisible() && !RecPlay.IsRecordingMoreThanVu())
                    {
                        if (g.State() == g.GSTATE_Running)
                            ShowPageForce(m_iPageActive);
                    }
                }
            }
        }

        public static int InstrumentViewerCur()
        {
            // 0x79 is bit 121, the bit InstrumentViewerClick sets for viewer 2.
            if (RegUtilAs.TestRegBit(7))
                return 1;
            else if (RegUtilAs.TestRegBit(0x79))
                return 2;

            return 0; // none of the above, just the regular Staff View
        }

        /// <summary>
        /// Bit 176 (0xb0) is the bit ShowComposer tests before adding the note properties form; the
        /// page is reshown so the change appears at once.
        /// </summary>
        public static void ToggleViewNoteProperties()
        {
            RegUtilAs.SetRegBitTo(176, !RegUtilAs.TestRegBit(176));
            if (IsMixerVisible() && !RecPlay.IsRecordingMoreThanVu())
            {
                if (g.State() == g.GSTATE_Running)
                    ShowPageForce(m_iPageActive);
            }
        }

        // The Page Counter scrollbar is shown iff Track Coordination for multitrack editing is ON and at
        // least two tracks of the same kind exist so there's somethnig to page through.
        //
        public static bool UpdateMviewScroll(int iKind, VScrollBar MviewScroll)
        {
            int wTracks = TrkUtil.TrackCount(iKind);

            // For example, with scroll mode on and 4 tracks of the kind, the bar shows with
            // Maximum 3, one position per track; with a single track it is hidden and Maximum is
            // left unchanged.
            bool fResult = IsMviewScrollMode() && wTracks > 1;
            MviewScroll.Visible = fResult;
            if (fResult)
                MviewScroll.Maximum = wTracks - 1;

            return fResult;
        }

        /// <summary>
        /// Multitrack scroll mode needs registry bits 0x7E and 0x7B and the multi-view add-in
        /// handler, and is off while the CopyMe page is active, in a temporary sequence or while a
        /// loop is being edited.
        /// </summary>
        public static bool IsMviewScrollMode()
        {
            return (RegUtilAs.TestRegBit(0x7E) && RegUtilAs.TestRegBit(0x7B) &&
                    AddinMgr.g_handlerMultiView != null && !CopyMePage.IsActive() && !SeqMgr.InTempSequence() &&
                    m_iLoopEdit == -1);
        }

        /// <summary>
        /// Pumps the message queue while g_InMyDoEvents is set, so key handling and
        /// ErrSndIfInMyDoEvents can detect reentrancy. The earlier flag value is restored rather
        /// than cleared, which keeps an outer call marked when calls nest, and exceptions thrown by
        /// handlers during the pump are logged and swallowed.
        /// </summary>
        public static void MyDoEvents()
        {
            bool fSaveInMyDoEvents;
            Exception pexc = null;

            fSaveInMyDoEvents = g_InMyDoEvents;

            if (Profile.IsLogAllActive())
                LogUtil1.LogEntryCoded(110);
            g_InMyDoEvents = true;
            try
            {
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception pexc2)
            {
                pexc = pexc2;
                LogUtil.LogExceptionUlc(7605, pexc);
            }

            g_InMyDoEvents = fSaveInMyDoEvents;
            if (Profile.IsLogAllActive())
                LogUtil1.LogEntryCoded(111);
        }

        public static void ErrSound()
        {
            // Registry bit 52 silences the 220 Hz, 50 ms error beep.
            if (!RegUtilAs.TestRegBit(52))
                Console.Beep(220, 50);
        }

        /// <summary>
        /// Returns true when called from inside MyDoEvents, beeping as ErrSound does, so the caller
        /// can decline work that would reenter.
        /// </summary>
        public static bool ErrSndIfInMyDoEvents()
        {
            if (g_InMyDoEvents)
            {
                if (!RegUtilAs.TestRegBit(52))
                    Console.Beep(220, 50);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Waits msec milliseconds while keeping the UI responsive: it sleeps in slices of msec /
        /// 10 + 1, capped at 1000, and pumps messages after each. Comparing TickCount differences
        /// instead of absolute values keeps the end test correct when TickCount wraps. For example,
        /// 250 ms sleeps 26 ms per slice, about ten slices; zero or negative msec returns at once.
        /// </summary>
        public static void WaitWithEvents(int msec)
        {
            int msecUntil, msecThis;

            msecUntil = Environment.TickCount + msec;
            if (msecUntil - Environment.TickCount > 0)
            {
                msecThis = msec / 10 + 1;
                do
                {
                    if (msecThis > 1000)
                        msecThis = 1000;
                    Thread.Sleep(msecThis);
                    MyDoEvents();
                } while (msecUntil - Environment.TickCount > 0);
            }
        }

        /// <summary>
        /// Blocks the thread without pumping messages; a value of zero or less does nothing.
        /// </summary>
        public static void WaitIgnoreEvents(int msec)
        {
            if (msec > 0)
                Thread.Sleep(msec);
        }

        /// <summary>
        /// Available only with the g_handlerPmix add-in. Toggles bit 23 (0x17), which ShowComposer
        /// tests to leave the track automation form out, then re-lays out the Composer.
        /// </summary>
        public static void ToggleViewTrackAutomation()
        {
            if (AddinMgr.g_handlerPmix != null)
            {
                RegUtilAs.SetRegBitTo(23, !RegUtilAs.TestRegBit(23));

                Core.UpdateToolbarTooltip();

                ShowPageForce(PAGE_Compose);
            }
        }

        /// <summary>
        /// Every checkbox shares one cursor instance.
        /// </summary>
        public static void CheckCursor(CheckBox ctrl)
        {
            if (m_cursorCheck == null)
                m_cursorCheck = ImgUtil.CursorRsrcOfStr("check1");

            ctrl.Cursor = m_cursorCheck;
        }

        public static void HandPointCursor(Control ctrlOrForm)
        {
            ctrlOrForm.Cursor = System.Windows.Forms.Cursors.Hand;
        }

        // Call HourGlass(true) before long operations so cursor for all apps shows hourglass.
        //
        public static void HourGlass(bool fWait)
        {
            Cursor NewCursor = null;
            if (fWait)
            {
                // A counter makes calls nest: only the first true switches to the wait cursor and
                // only the matching last false restores the default, so true, true, false keeps
                // the hourglass. A false while the count is already zero changes nothing.
                m_cWait += 1;
                if (m_cWait == 1)
                    NewCursor = Cursors.WaitCursor;
            }
            else
            {
                if (m_cWait > 0)
                {
                    m_cWait -= 1;
                    if (m_cWait == 0)
                        NewCursor = Cursors.Default;
                }
            }
            if (NewCursor != null)
                MDI.SetMousePointer(NewCursor);
        }

        /// <summary>
        /// Shows the song dialog for one exact combination of direction and kind, such as
        /// PROMPT_PATH_Save | PROMPT_SONG_Mid (513); a combination without a branch leaves the
        /// result at its default and returns false. Opening always starts in the default song
        /// folder; saving starts there only for an untitled song and otherwise at the passed path.
        /// On OK with a non-empty path, a shortcut is resolved to its target and true is returned.
        /// </summary>
        public static bool PromptPathSong(ref string fullpath, int flags)
        {
            if ((flags & PROMPT_PATH_Open) != 0)
                fullpath = SeqMgr.GetDefaultSongFolder();
            else if (SeqMgr.IsUntitledSong1())
                fullpath = SeqMgr.GetDefaultSongFolder();

            DialogResult res = default(DialogResult);
            // Save dialogs prompt before overwriting and keep a chosen shortcut as it is; open
            // dialogs below require an existing file.
            if (flags == (PROMPT_PATH_Save | PROMPT_SONG_Mid))
            {
                int i;
                i = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                res = FileOpen1(true, ref fullpath, SZ_mid, "Songs|*.mid|All files|*.*",
                    "Where should the current song be saved",
                    BaseFileUtil.HideReadOnly | i);
            }
            else if (flags == (PROMPT_PATH_Save | PROMPT_SONG_ExportMid0))
            {
                int i;
                i = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                res = FileOpen1(true, ref fullpath, SZ_mid, "MIDI|*.mid|All files|*.*",
                    "Give a name to the file where the MIDI-format-0 file is to be saved",
                    BaseFileUtil.HideReadOnly | i);
            }
            else if (flags == (PROMPT_PATH_Save | PROMPT_SONG_ExportKaraoke))
            {
                int i;
                i = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                res = FileOpen1(true, ref fullpath, SZ_KAR, "Karaoke files|*.kar|All files|*.*",
                    "Where should the Karaoke file be saved",
                    BaseFileUtil.HideReadOnly | i);
            }
            else if (flags == (PROMPT_PATH_Save | PROMPT_SONG_Txt))
            {
                int i;
                i = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                res = FileOpen1(true, ref fullpath, "txt", "Text|*.txt|All files|*.*",
                    "Give a name to the file where this symbolic text is to be saved",
                    BaseFileUtil.HideReadOnly | i);
            }
            else if (flags == (PROMPT_PATH_Open | PROMPT_SONG_Mid))
            {
                // Opening a song also offers karaoke, WAV and play list files in the filter.
                res = FileOpen1(false, ref fullpath, SZ_mid,
                    "Songs|*.mid|Karaoke|*.kar|Audio files|*.wav|Play Lists|*.ply|All files|*.*", "Load a Song",
                    BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
            }
            else if (flags == (PROMPT_PATH_Open | PROMPT_SONG_Merge))
            {
                res = FileOpen1(false, ref fullpath, SZ_mid, "Songs|*.mid|Karaoke|*.kar|All files|*.*",
                    "Select a file to be merged into the current song",
                    BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
            }
            else if (flags == (PROMPT_PATH_Open | PROMPT_SONG_Playlist))
            {
                res = FileOpen1(false, ref fullpath, SZ_ply, "Play Lists|*.ply|All files|*.*", "Load a Play List",
                    BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
            }



            if (res == DialogResult.OK && !string.IsNullOrEmpty(fullpath))
            {
                fullpath = ShellUtil.PathOfLinkTarget(fullpath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The starting folder is the passed path, else the FolderSamples setting, else the My
        /// Music folder, and a trailing backslash is added so the dialog opens inside it. Any
        /// result other than Cancel resolves shortcuts, stores the drive value from SplitPath under
        /// FolderSamples and returns true.
        /// </summary>
        public static bool PromptPathSample(ref string fullpath, int iKind)
        {
            DialogResult res = default(DialogResult);
            string fullpath1;
            int flags;
            string drive, dir, fname;
            fname = null;
            dir = null;
            drive = null;

            if (string.IsNullOrEmpty(fullpath))
                fullpath = RegUtilAs.GetRegSetting(SZ_FolderSamples);

            // A setting that fails BaseFileUtil.FileExists is replaced by the My Music path as
            // well.
            if (string.IsNullOrEmpty(fullpath) || !BaseFileUtil.FileExists(fullpath))
                fullpath = ShellUtil.GetMyMusicPath();

            if (!string.IsNullOrEmpty(fullpath) && StrUtl.Right(fullpath, 1) != "\\") fullpath = fullpath + "\\";

            if (iKind == (PROMPT_PATH_Open | PROMPT_SAMPLE_Wav))
            {
                res = FileOpen1(false, ref fullpath, SZ_wav, "Audio files|*.wav|All files|*.*",
                    "Load an audio wave file",
                    BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
            }
            else if (iKind == (PROMPT_PATH_Open | PROMPT_SAMPLE_List))
            {
                res = FileOpen1(false, ref fullpath, "asl", "Anvil Sample List| * .asl|All files| * . * ",
                    "Load an entire set of samples", BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
            }
            else if (iKind == (PROMPT_PATH_Save | PROMPT_SAMPLE_List))
            {
                flags = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                res = FileOpen1(true, ref fullpath, "asl", "Anvil Sample List| * .asl|All files| * . * ",
                    "Give a name to the file where this set of samples is to be saved",
                    BaseFileUtil.HideReadOnly | flags);
            }

            if (res != DialogResult.Cancel)
            {
                fullpath1 = ShellUtil.PathOfLinkTarget(fullpath); // undo Shortcut
                fullpath = fullpath1;

                BaseFileUtil.SplitPath(fullpath1, ref drive, ref dir, ref fname);
                RegUtilAs.SetRegSetting(SZ_FolderSamples, drive);
                return true;
            }

            // Error
            return false;
        }

        /// <summary>
        /// Same pattern for patch libraries, instrument definitions and SoundFonts. The title uses
        /// strSynthName, which defaults to "new synthesizer". Invalid regions are repainted after
        /// the dialog closes, and the remembered folder goes to PathPLib.
        /// </summary>
        public static bool PromptPathSynth(ref string fullpath, int iKind, string strSynthName)
        {
            DialogResult pfd = default(DialogResult);
            string drive, dir, fname;
            string fullpath1;
            int flags;
            dir = null;
            drive = null;
            fname = null;
            if (string.IsNullOrEmpty(fullpath))
                fullpath = SynthMgr.GetMyPatchLibPath();
            if (string.IsNullOrEmpty(strSynthName))
                strSynthName = "new synthesizer";
            if (iKind == (PROMPT_PATH_Save | PROMPT_SYNTH_MLB))
            {
                flags = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                pfd = FileOpen1(true, ref fullpath, "mlb", "Patch library|*.mlb|All files|*.*",
                    "Save Patch Library for " + strSynthName, BaseFileUtil.HideReadOnly | flags);
            }
            else if (iKind == (PROMPT_PATH_Open | PROMPT_SYNTH_MLB))
            {
                pfd = FileOpen1(false, ref fullpath, "mlb", "Patch Libraries|*.mlb|All files|*.*",
                    "Select Patch Library to load:", BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
            }
            else if (iKind == (PROMPT_PATH_Open | PROMPT_SYNTH_INS))
            {
                flags = BaseFileUtil.FileMustExist | BaseFileUtil.NoDereferenceLinks;
                pfd = FileOpen1(false, ref fullpath, "ins", "Instrument Definition Files|*.ins|All files|*.*",
                    "Select Instrument Definition file to import", BaseFileUtil.HideReadOnly | flags);
            }
            else if (iKind == (PROMPT_PATH_Open | PROMPT_SYNTH_SF2))
            {
                flags = BaseFileUtil.FileMustExist | BaseFileUtil.NoDereferenceLinks;
                pfd = FileOpen1(false, ref fullpath, "sf2", "SoundFont Files|*.sf2|All files|*.*",
                    "Select SoundFont file to load:", BaseFileUtil.HideReadOnly | flags);
            }

            MDI.UpdateAllInvalidRegions();

            if (pfd != DialogResult.Cancel)
            {
                fullpath1 = ShellUtil.PathOfLinkTarget(fullpath); // undo Shortcut
                fullpath = fullpath1;

                BaseFileUtil.SplitPath(fullpath1, ref drive, ref dir, ref fname);
                RegUtilAs.SetRegSetting(SZ_PathPLib, drive);
                return true;
            }

            // Error
            return false;
        }

        /// <summary>
        /// The dialog direction comes from the Open bit: fSave is true when bit 8 (256) is clear.
        /// For example 514 (Save | FXB) gives 514 &gt;&gt; 8 = 2 and ~2 &amp; 1 = 1, so it saves;
        /// 257 (Open | DLL) gives 1 and ~1 &amp; 1 = 0, so it opens. A DLL is accepted only as
        /// exactly Open | DLL; otherwise the low byte must be FXB or FXP or the method returns
        /// false without showing a dialog. The folder is remembered under DXUtil.SZ_VstPath.
        /// </summary>
        public static bool PromptPathVst(ref string fullpath, int flags)
        {
            bool fSave;
            int i;
            DialogResult pfd;
            string pszTitle;
            int flagsFD;

            string pszFullyQualifiedName1;
            string drive, dir, fname;
            drive = null;
            dir = null;
            fname = null;
            if (string.IsNullOrEmpty(fullpath))
                fullpath = DXUtil.VstPluginsFolder(false);

            // Configure FileOpen common dialog
            //
            fSave = (~(flags >> 8) & 1) != 0;
            pszTitle = "Load";
            flagsFD = BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly;
            // Saving drops the must-exist requirement and prompts before overwriting.
            if (fSave)
            {
                i = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                flagsFD = BaseFileUtil.HideReadOnly | i;
            }

            if (flags == (PROMPT_PATH_Open | PROMPT_VST_DLL))
            {
                pfd = FileOpen1(fSave, ref fullpath, "dll", "VST Plugins|*.dll|All files|*.*",
                    pszTitle + " a VST Plugin", flagsFD);
            }
            else
            {
                i = flags & 0xff;
                if (i == PROMPT_VST_FXB)
                    pfd = FileOpen1(fSave, ref fullpath, "fxb", "VST Bank File|*.fxb|All files|*.*",
                        pszTitle + " a VST bank of presets", flagsFD);
                else if (i == PROMPT_VST_FXP)
                    pfd = FileOpen1(fSave, ref fullpath, "fxp", "VST Program|*.fxp|All files|*.*",
                        pszTitle + " a VST preset", flagsFD);
                else
                    return false; // Error
            }

            if (pfd != DialogResult.Cancel)
            {
                pszFullyQualifiedName1 = ShellUtil.PathOfLinkTarget(fullpath); // undo Shortcut
                fullpath = pszFullyQualifiedName1;

                BaseFileUtil.SplitPath(pszFullyQualifiedName1, ref drive, ref dir, ref fname);
                RegUtilAs.SetRegSetting(DXUtil.SZ_VstPath, drive);
                return true;
            }

            // Error
            return false;
        }

        /// <summary>
        /// Starts in the PathPtools folder or My Music. flags must be exactly PROMPT_PATH_Save or
        /// PROMPT_PATH_Open, with no kind bits. Success needs both a result other than Cancel and a
        /// non-empty path.
        /// </summary>
        public static bool PromptPathProg(ref string fullpath, int flags)
        {
            string fullpath1;
            DialogResult pfd = default(DialogResult);
            string pszFolder;
            int i;
            string drive, dir, fname;
            dir = null;
            drive = null;
            fname = null;

            if (string.IsNullOrEmpty(fullpath))
            {
                pszFolder = RegUtilAs.GetRegSetting(SZ_PathPtools);
                fullpath = pszFolder;
                if (string.IsNullOrEmpty(pszFolder))
                {
                    fullpath = ShellUtil.GetMyMusicPath();
                }
            }

            if (flags == PROMPT_PATH_Save)
            {
                i = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
                pfd = FileOpen1(true, ref fullpath, SZ_prg, "Anvil Performance Program|*.prg|All files|*.*",
                    "Give a name to the file where program is to be saved",
                    BaseFileUtil.HideReadOnly | i);
            }
            else if (flags == PROMPT_PATH_Open)
            {
                pfd = FileOpen1(false, ref fullpath, SZ_prg, "Anvil Performance Program|*.prg|All files|*.*",
                    "Open a program",
                    BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
            }



            if (pfd != DialogResult.Cancel && !string.IsNullOrEmpty(fullpath))
            {
                fullpath1 = ShellUtil.PathOfLinkTarget(fullpath); // undo Shortcut
                fullpath = fullpath1;

                BaseFileUtil.SplitPath(fullpath1, ref drive, ref dir, ref fname);
                RegUtilAs.SetRegSetting(SZ_PathPtools, drive);
                return true;
            }

            // Error
            return false;
        }

        /// <summary>
        /// Returns the chosen WAV path with shortcuts resolved, or an empty string on Cancel. The
        /// starting folder comes from ExpPath or My Music, and ExpPath is updated on success.
        /// </summary>
        public static string PromptPathExportWav(string strPrompt)
        {
            string path;
            int flags;

            string drive, dir, fname;
            dir = null;
            drive = null;
            fname = null;

            path = RegUtilAs.GetRegSetting(SZ_ExpPath);
            if (string.IsNullOrEmpty(path))
            {
                path = ShellUtil.GetMyMusicPath();
            }
            // The terminator makes the dialog open inside the folder rather than treat the folder
            // as a file name.
            path = BaseFileUtil.AddTerminator(path);
            flags = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
            DialogResult pfd = FileOpen1(true, ref path, SZ_wav, "WAV files|*.wav|All files|*.*", strPrompt,
                BaseFileUtil.HideReadOnly | flags);
            MDI.UpdateAllInvalidRegions();
            if (pfd == DialogResult.Cancel)
            {
                path = "";
            }
            else
            {
                path = ShellUtil.PathOfLinkTarget(path); // undo Shortcut

                BaseFileUtil.SplitPath(path, ref drive, ref dir, ref fname);
                RegUtilAs.SetRegSetting(SZ_ExpPath, drive);
            }

            return path;
        }

        /// <summary>
        /// Stores only the drive value from SplitPath under strRegKey, as the PromptPath methods
        /// do.
        /// </summary>
        public static void SetPathRegSetting(string strRegKey, string fullpath)
        {
            string pszDrive, pszDir;
            string pszExt = null;
            pszDir = null;
            pszDrive = null;
            BaseFileUtil.SplitPath(fullpath, ref pszDrive, ref pszDir, ref pszExt);
            RegUtilAs.SetRegSetting(strRegKey, pszDrive);
        }

        /// <summary>
        /// Common wrapper for the dialogs above. An empty path starts in the default song folder,
        /// the result and chosen path are logged, and an IOException is shown as a warning and
        /// reported as Cancel. ext is passed by reference to BaseFileUtil.FileOpen, but the
        /// caller's argument is not updated.
        /// </summary>
        public static DialogResult FileOpen1(bool fSave, ref string path, string ext, string Filter,
            string dialogTitle, int flags)
        {
            DialogResult r = DialogResult.Cancel;
            if (string.IsNullOrEmpty(path))
                path = SeqMgr.GetDefaultSongFolder();
            try
            {
                r = AsBase.BaseFileUtil.FileOpen(fSave, ref path, ref ext, Filter, dialogTitle, flags);
                LogUtil1.LogEntryCoded(139, 9176, path, r);
            }
            catch (IOException ioe)
            {
                ErrMgr.MsgWarningEx(ioe);
            }
            return r;
        }

        /// <summary>
        /// Deletes the destination first and returns E_ACCESSDENIED if that fails. A source that
        /// FileUtil.CbFile reports as over 5000000 shows a copy status while CopyFileRange runs,
        /// and the status is hidden on both paths.
        /// </summary>
        public static int HrFileCopyShowStatus(string pathSrc, string pathDst)
        {
            // Delete the destination instead of overwriting it.

            int hr;
            if (FileUtil.CbFile(pathSrc) > 5000000)
                g.Core.ShowStatusBigCopy();
            if (!KillIfFileExists1(pathDst))
                hr = E_ACCESSDENIED;
            else
                hr = ((IHostSound)g.HSnd).CopyFileRange(pathSrc, pathDst, 0, 0, 0, int.MaxValue, 0, 0);

            g.Core.HideStatus();
            return hr;
        }

        /// <summary>
        /// Same as HrFileCopyShowStatus without the status display.
        /// </summary>
        public static int HrFileCopy(string pathSrc, string pathDst)
        {
            // Delete the destination instead of overwriting it.

            if (!KillIfFileExists1(pathDst))
                return E_ACCESSDENIED;

            return ((IHostSound)g.HSnd).CopyFileRange(pathSrc, pathDst, 0, 0, 0, int.MaxValue, 0, 0);
        }

        /// <summary>
        /// Key-down and key-up both go through HandleKeyEvent; UiCtrl.ShiftAltCtrlOf folds the
        /// key-up flag into iShiftAltCtrl.
        /// </summary>
        public static void HandleKeyDown(KeyEventArgs e)
        {
            e.Handled = HandleKeyEvent(((int)e.KeyCode), UiCtrl.ShiftAltCtrlOf(e, false));
        }

        public static void HandleKeyUp(KeyEventArgs e)
        {
            e.Handled = HandleKeyEvent(((int)e.KeyCode), UiCtrl.ShiftAltCtrlOf(e, true));
        }

        /// <summary>
        /// Central key dispatcher. SkMgr first maps the key to a shortcut. Modifier-only keys, keys
        /// during MyDoEvents and quick repeats are filtered out. Then the shortcut is tried, then
        /// Ctrl key-up combinations, then Insert, and last the page handler chosen by
        /// m_iKeyHandler. The result is kept in m_retKeyPrev so a filtered repeat reports the same
        /// answer as the original key.
        /// </summary>
        public static bool HandleKeyEvent(int keyCode, int iShiftAltCtrl)
        {
            bool fHandled = false;
            int pos;
            int trackActive;
            int iShortcut;
            Exception pexc = null;

            try
            {
                iShortcut = SkMgr.SkOfKey(keyCode, iShiftAltCtrl);

                if (Profile.IsLoggingActive())
                {
                    LogUtil1.LogEntryCoded(33, keyCode, iShiftAltCtrl, iShortcut);
                    LogUtil1.LogActiveFormAndCtrl();
                }

                // We don't process the Alt key, Shift keydowns, or the Ctrl key
                // unless the Tempo Modifier has the key focus.
                //
                if (keyCode == (int)Keys.Alt || keyCode == (int)Keys.Menu)
                    return false;
                // Shift passes only on its key-up, and Ctrl only while the Tempo Modifier has
                // focus.
                if (keyCode == (int)Keys.ShiftKey && 0 == (KMASK.KeyUp & iShiftAltCtrl))
                    return false;
                if (keyCode == (int)Keys.ControlKey && m_iKeyHandler != KEY_FOCUS_TempoMod)
                    return false;

                if (g_InMyDoEvents)
                    return false;  // Don't take keys while reentering MyDoEvents.

                // Filter out keydown events with a duplicate keycode within 600 ms.
                //
                if ((KMASK.KeyUp & iShiftAltCtrl) == 0 && keyCode != (int)Keys.Left && keyCode != (int)Keys.Right)
                {
                    // Key-downs other than Left and Right are de-duplicated: the key code combined
                    // with the Shift bit shifted left 12 is compared with the previous one, and a
                    // match within 600 ms returns the earlier result. The timestamp is refreshed
                    // on every such key-down, so a held key repeating faster than 600 ms is acted
                    // on only once. Key-ups and arrow keys reset m_keyPrev so the next key-down is
                    // never treated as a repeat.
                    int msecNow = Environment.TickCount;
                    int dmsec = Math.Abs(m_msecKeyPrev - msecNow);
                    m_msecKeyPrev = msecNow;
                    if (dmsec < 600 && ((((KMASK.Shift & iShiftAltCtrl) << 12) | keyCode) == m_keyPrev))
                        return m_retKeyPrev;
                    m_keyPrev = (((KMASK.Shift & iShiftAltCtrl) << 12) | keyCode);
                }
                else
                    m_keyPrev = 0;

                if (keyCode == (int)Keys.Up || keyCode == (int)Keys.Down)
                {
                    if (SkMgr.CtrlOfTypeHasFocus(2))
                        return false; // don't let keyboard change tempo in Track Editor, force use of Tempo Modifier
                }

                // A shortcut (any value other than -1) that HandleShortcut accepts ends the
                // search.
                fHandled = (iShortcut != -1 && HandleShortcut(iShortcut));

                // Ctrl combinations act on key-up: both the Ctrl bit and the KeyUp bit must be
                // set.
                if (!fHandled && (KMASK.Ctrl | KMASK.KeyUp) == (iShiftAltCtrl & (KMASK.Ctrl | KMASK.KeyUp)))
                {
                    if ((KMASK.Shift & iShiftAltCtrl) != 0 && keyCode == (int)Keys.Space)
                    {
                        Profile.LogStart("Ctrl+Shift+Space was pressed.");
                        Core.SetTimerHook(128);
                        Core.UpdateCaption();
                        fHandled = true;
                    }
                    else
                    {
                        // Ctrl+Up and Ctrl+Down step the active track and wrap within the visible
                        // tracks g_fHideTrack1 + 1 through Count. For example, with g_fHideTrack1
                        // = 1 and 5 tracks, Ctrl+Down on track 5 gives 6, which wraps to 2, and
                        // Ctrl+Up on track 2 gives 1, which wraps to 5.
                        int iPosition = IPositionOfKeycode(keyCode);
                        if (iPosition == 3 || iPosition == 4) // Up or Down
                        {
                            trackActive = Core.TrackActive();
                            if (trackActive >= 0)
                            {
                                if (iPosition == 4)
                                    pos = trackActive + 1;
                                else
                                    pos = trackActive - 1;

                                // Wrap around
                                //
                                if (pos < SeqMgr.g_fHideTrack1 + 1)
                                    pos = ((ITracks)g.Tracks).Count();
                                else if (pos > ((ITracks)g.Tracks).Count())
                                    pos = SeqMgr.g_fHideTrack1 + 1;

                                g.Core.SetTrackActive(pos);
                                fHandled = true;
                            }
                        }
                    }
                }

                // Insert toggles insert mode on key-up when Shift is not held.
                if (!fHandled && keyCode == (int)Keys.Insert && (KMASK.KeyUp & iShiftAltCtrl) != 0 &&
                    (KMASK.Shift & iShiftAltCtrl) == 0)
                {
                    ToggleCheckInsertMode();
                    fHandled = true;
                }

                // Page handlers see only keys that nothing above consumed; the Tempo Modifier
                // handler claims every key it receives.
                if (!fHandled)
                {
                    if (m_iKeyHandler == KEY_FOCUS_Lesson)
                    {
                        fHandled = PracNotes.KeyEvent(keyCode, iShiftAltCtrl);
                    }
                    else if (m_iKeyHandler == KEY_FOCUS_Compose)
                    {
                        fHandled = !ReferenceEquals(null, TrkCompose.Active()) &&
                                   TrkCompose.Active().VirtualPianoKey(keyCode, iShiftAltCtrl);
                    }
                    else if (m_iKeyHandler == KEY_FOCUS_Rhythm)
                    {
                        fHandled = !ReferenceEquals(null, TrkRoll.Active()) && TrkRoll.Active().KeyEvent(keyCode, iShiftAltCtrl);
                    }
                    else if (m_iKeyHandler == KEY_FOCUS_TempoMod)
                    {
                        CtrlUtl.TempoModKeyEvent(keyCode, iShiftAltCtrl);
                        fHandled = true;
                    }
                    else if (m_iKeyHandler == KEY_FOCUS_EventList)
                    {
                        fHandled = TrkEventList.KeyEvent(keyCode, iShiftAltCtrl);
                    }
                }
            }
            catch (Exception pexc2)
            {
                // An exception is shown and counts as unhandled, which is also what m_retKeyPrev
                // records.
                pexc = pexc2;
                ErrMgr.ShowExceptionUlc(8712, pexc);
                fHandled = false;
            }

            m_retKeyPrev = fHandled;
            return fHandled;
        }

        public static void HandleKeyEvent(KeyEventArgs e, bool fKeyup)
        {
            e.Handled = HandleKeyEvent(((int)e.KeyCode), UiCtrl.ShiftAltCtrlOf(e, fKeyup));
        }

        /// <summary>
        /// Transport and editing shortcuts (3..6, 25..34, 36, 48 and 51) work only while the core
        /// window is visible; page, file and edit menu shortcuts work at any time. An unknown
        /// number returns false so the caller can try other handlers.
        /// </summary>
        public static bool HandleShortcut(int iShortcut)
        {
            if (((Control)g.Core).Visible)
            {
                if (iShortcut >= 3 && iShortcut <= 5)
                {
                    // Shortcuts 3..5 map to tape buttons 0..2, and shortcut 6 below to button 3.
                    g.Core.TapeBtnClick(iShortcut - 3);
                    return true;
                }
                else if (iShortcut >= 25 && iShortcut <= 34)
                {
                    // Shortcuts 25..34 pass 0..9 to SkMgr.CtrlRecDispatch.
                    SkMgr.CtrlRecDispatch(iShortcut - 25);
                    return true;
                }
                else if (iShortcut == 6)
                {
                    g.Core.TapeBtnClick(3);
                    return true;
                }
                else if (iShortcut == 51)
                {
                    MDI.DoEditMenu(24);
                    return true;
                }
                else if (iShortcut == 36)
                {
                    g.Core.PosAtEndOfSong();
                    return true;
                }
                else if (iShortcut == 48)
                {
                    PosMgr.AdvanceOneStep();
                    return true;
                }
            }
            if (iShortcut >= 7 && iShortcut <= 11)
            {
                if (iShortcut == 10)
                {
                    MDI.DispatchViewSynthesizers();
                    return true;
                }

                int iPg;
                // 7 is Mixer, 8 Compose, 9 EventList and 11 Options; 10 was handled above as the
                // synthesizers view.
                if (iShortcut == 7)
                    iPg = PAGE_Mixer;
                else if (iShortcut == 8)
                    iPg = PAGE_Compose;
                else if (iShortcut == 9)
                    iPg = PAGE_EventList;
                else
                    iPg = PAGE_Options;
                ShowPageIfNotActive(iPg);
                return true;
            }

            // Shortcut 39 does the same as ToggleCheckInsertMode.
            if (iShortcut == 39)
            {
                RegUtilAs.ToggleRegBit(226);

                if (!ReferenceEquals(null, TrkCompose.Active())) TrkCompose.Active().UpdateControls();
                if (!ReferenceEquals(null, TrkRoll.Active())) TrkRoll.Active().UpdateControls();
            }
            else if (iShortcut == 12)
            {
                MDI.DoFileMenu(0);
            }
            else if (iShortcut == 40)
            {
                MDI.DoFileMenu(1);
            }
            else if (iShortcut == 13)
            {
                MDI.DoFileMenu(4);
            }
            else if (iShortcut == 41)
            {
                MDI.DoFileMenu(16);
            }
            else if (iShortcut == 52)
            {
                MDI.DoEditMenu(6);
            }
            else if (iShortcut == 53)
            {
                MDI.DoEditMenu(4);
            }
            else if (iShortcut == 54)
            {
                MDI.DoEditMenu(5);
            }
            else if (iShortcut == 55)
            {
                MDI.DoEditMenu(7);
            }
            else
            {
                return false;
            }

            return true;
        }

        // Flip the insert checkbox
        //
        public static void ToggleCheckInsertMode()
        {
            RegUtilAs.ToggleRegBit(226);

            if (!ReferenceEquals(null, TrkCompose.Active())) TrkCompose.Active().UpdateControls();
            if (!ReferenceEquals(null, TrkRoll.Active())) TrkRoll.Active().UpdateControls();
        }

        /// <summary>
        /// Returns a drum index for a key code, or -1. For example, key code 49 reads
        /// s_mpKeyToDrum1[5], which Init sets to 0, while key code 45 reads slot 1, which Init
        /// never assigns, so its 255 becomes -1. Codes 186..191 use the second table, and 219, 221,
        /// 222 and 13 have fixed results.
        /// </summary>
        public static int MapKeyToDrum(int keyCode)
        {
            int iDrum;
            if (keyCode >= MIN_KeyToDrum1 && keyCode <= MAX_KeyToDrum1)
            {
                iDrum = s_mpKeyToDrum1[keyCode - MIN_KeyToDrum1];
                if (iDrum == 255)
                    iDrum = -1;
            }
            else if (keyCode >= MIN_KeyToDrum2 && keyCode <= MAX_KeyToDrum2)
                iDrum = s_mpKeyToDrum2[keyCode - MIN_KeyToDrum2];
            else if (keyCode == 219)
                iDrum = 22;
            else if (keyCode == 221)
                iDrum = 23;
            else if (keyCode == 222)
                iDrum = 34;
            else
                iDrum = keyCode == 13 ? 35 : -1;
            return iDrum;
        }

        // Returns 0 if key is not a navigation key, else its position 1..8.
        //
        public static int IPositionOfKeycode(int keyCode)
        {
            // Left 1, Right 2, Up 3, Down 4, Home 5, End 6, PageUp 7, PageDown 8; HandleKeyEvent
            // uses 3 and 4 for Ctrl+Up and Ctrl+Down.
            if (keyCode == (int)Keys.PageUp) return 7;
            if (keyCode == (int)Keys.PageDown) return 8;
            if (keyCode == (int)Keys.End) return 6;
            if (keyCode == (int)Keys.Home) return 5;
            if (keyCode == (int)Keys.Left) return 1;
            if (keyCode == (int)Keys.Up) return 3;
            if (keyCode == (int)Keys.Right) return 2;
            return keyCode == (int)Keys.Down ? 4 : 0;
        }

        // Converts volume expressed on scale [0..127] to display scale [0..100] (if in percentage display mode).
        //
        public static int VolUserOfVol127(int iVol127)
        {
            if (iVol127 < 0)
            {
                ErrMgr.DebugAssertFalseUlc(1901);
                iVol127 = 0;
            }
            else if (iVol127 > 127)
            {
                ErrMgr.DebugAssertFalseUlc(1902);
                iVol127 = 127;
            }

            // With registry bit 53 clear, the value is scaled as (v + 0.5) * 100 / 127 and
            // truncated, so 127 gives 100, 64 gives 50 and 0 gives 0. With the bit set, the
            // clamped 0..127 value is returned as it is.
            if (!RegUtilAs.TestRegBit(53))
            {
                iVol127 = (int)((iVol127 + .5) * (100.0) * (1 / 127.0));
                if (iVol127 < 0)
                {
                    ErrMgr.DebugAssertFalseUlc(1903);
                    iVol127 = 0;
                }
                else if (iVol127 > 100)
                {
                    ErrMgr.DebugAssertFalseUlc(1904);
                    iVol127 = 100;
                }
            }
            return iVol127;
        }

        /// <summary>
        /// Converts volume expressed on display scale [0..100] (if in percentage display mode) to MIDI scale [0..127].
        /// </summary>
        public static int Vol127OfVolUser(int iVolUser)
        {
            int iVol = iVolUser;
            // Inverse scaling, (v + 0.5) * 127 / 100 truncated: 100 gives 127 and 50 gives 64, so
            // 64 survives a round trip through VolUserOfVol127. The clamp to 0..127 comes after
            // scaling, so an out-of-range user value is asserted there.
            if (!RegUtilAs.TestRegBit(53))
                iVol = (int)((iVolUser + .5) * (127.0) * (1.0 / 100.0));

            if (iVol < 0)
            {
                ErrMgr.DebugAssertFalseUlc(1905);
                iVol = 0;
            }
            else if (iVol > 127)
            {
                ErrMgr.DebugAssertFalseUlc(1906);
                iVol = 127;
            }
            return iVol;
        }

        /// <summary>
        /// Places the temporary text box against the slider's right edge, at the same top and
        /// height, in tooltip colours, showing the slider's value. The text box is brought to the
        /// front last so it stays above the slider.
        /// </summary>
        public static void ShowSliderWithText(Slider ctrl, TextBox textboxTmp)
        {
            Color crBkg, crFor;

            Point ptTextbox = new Point(ctrl.Right, ctrl.Top);
            textboxTmp.Location = ptTextbox;
            textboxTmp.Height = ctrl.Height;

            crBkg = SystemColors.Info;
            textboxTmp.BackColor = crBkg;

            crFor = SystemColors.InfoText;
            textboxTmp.ForeColor = crFor;

            textboxTmp.Text = Convert.ToString(ctrl.Value);

            textboxTmp.Visible = true;
            ctrl.Visible = true;

            ctrl.BringToFront();
            textboxTmp.BringToFront();
        }

        /// <summary>
        /// Deletes szPath so a copy can create it fresh. Only an access-denied failure shows the
        /// locked-file warning and returns false; an empty path or any other exception returns
        /// true, with the error text logged. File.Delete does not throw for a missing file, so an
        /// absent destination is simply accepted.
        /// </summary>
        public static bool KillIfFileExists1(string szPath)
        {
            string errid = "";
            if (!string.IsNullOrEmpty(szPath))
            {
                // Check for existing file...
                //
                try
                {
                    File.Delete(szPath);
                }
                catch (UnauthorizedAccessException)
                {
                    ErrMgr.MsgWarningFileLocked(szPath);
                    return false;
                }
                catch (Exception e)
                {
                    errid = ErrMgr.StrOfException(e);
                }
                LogUtil1.LogEntryCoded(120, szPath, errid);
            }
            return true;
        }

        /// <summary>
        /// m_iIE3orLater caches the result: the class lookup runs once and its answer is kept for
        /// later calls.
        /// </summary>
        public static bool IsIE3orLaterInstalled()
        {
            if (m_iIE3orLater == 0)
            {
                m_iIE3orLater = -1;
                if (LogUtil.FoundRequiredClass(Profile.STR_ClassIdShldocvw))
                    m_iIE3orLater = 1;
            }
            return m_iIE3orLater == 1;
        }

        public static void Dispose(IDisposable pobj)
        {
            if (pobj != null)
            {
                pobj.Dispose();
            }
        }

        /// <summary>
        /// An empty caption means the Mixer (0). The search runs from the last page down, so when
        /// captions repeat the highest index, an add-in page, wins; an unknown caption gives
        /// NULL_Page.
        /// </summary>
        public static int PageOfCaption(string caption)
        {
            if (string.IsNullOrEmpty(caption))
                return 0;

            for (int i = m_cPages - 1; i >= 0; --i)
            {
                if (m_rgPage[i].caption == caption)
                    return i;
            }
            return NULL_Page;
        }

        /// <summary>
        /// A checked Accessories menu overrides everything. On the Composer, the caption names the
        /// editor in use, tested in the order audio, rhythm, piano roll, then tablature (window
        /// 20). Otherwise the stored page caption is used, with the Synths caption expanded and
        /// ampersands removed.
        /// </summary>
        public static string CaptionOfActivePageForDisplay()
        {
            string sRet = null;
            if (g.MDI.ViewMenu_Accessories.Checked)
                return g.MDI.ViewMenu_Accessories.Text;

            int iPage = m_iPageActive;

            if (PAGE_Compose == iPage)
            {
                int trackKind = TrkUtil.TrackKind(Core.TrackActive());

                if (trackKind == 2)
                    return "Audio Editor";
                else if (trackKind == 1)
                    return "Rhythm";
                else if (!ReferenceEquals(null, TrkRoll.Active()))
                    return "Piano Roll Editor";
                else if (IsFormVisible(20))
                    return "Tablature";
            }

            // The Synths test below compares references; it matches because Init stores the
            // PAGENAME_Synths instance itself in m_rgPage, and an equal string built elsewhere
            // would not match.
            sRet = CaptionOfActivePageForReg();

            // Use same name for page and menu; show both MIDI Editor and Synth MIDI & Audio Ports.
            if (ReferenceEquals(PAGENAME_Synths, sRet)) sRet = "Synthesizers, MIDI + Audio Ports";

            StrUtl.StrReplace(ref sRet, "&", ""); // Remove Windows button mnemonic.
            return sRet;
        }

        /// <summary>
        /// Returns the caption as stored, the form the InitPage setting uses, or an empty string
        /// when no page is active.
        /// </summary>
        public static string CaptionOfActivePageForReg()
        {
            int iPage = m_iPageActive;
            if (iPage >= 0 && iPage <= m_ubPages)
                return m_rgPage[iPage].caption;

            return "";
        }

        /// <summary>
        /// Reports whether the mixer is visible and not recording beyond VU monitoring. The reshow
        /// itself happens only while running, but true is returned either way.
        /// </summary>
        public static bool ReshowPageIfMixerVisible()
        {
            if (IsMixerVisible() && !RecPlay.IsRecordingMoreThanVu())
            {
                if (g.State() == g.GSTATE_Running)
                    ShowPageForce(m_iPageActive);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// No reshow happens unless g.State() is GSTATE_Running.
        /// </summary>
        public static void ReshowCurPage()
        {
            if (g.State() == g.GSTATE_Running)
                ShowPageForce(m_iPageActive);
        }




        /// <summary>
        /// Does nothing when the Mixer (0) is already active or a ShowPage is in progress.
        /// </summary>
        public static void ShowMixer()
        {
            Profile.FuncEnter(43, 0);
            if (0 != m_iPageActive && !m_fShowPageOnStack)
            {
                ShowPageForce(PAGE_Mixer);
            }
            Profile.FuncExit(43);
        }





        /// <summary>
        /// A negative page number means the Mixer; nothing happens when that page is already active
        /// or ShowPage is running.
        /// </summary>
        public static void ShowPageIfNotActive(int iPage)
        {
            Profile.FuncEnter(43, iPage);
            if (iPage < 0)
                iPage = 0; // default is Mixer
            if (iPage != m_iPageActive && !m_fShowPageOnStack)
            {
                ShowPageForce(iPage);
            }
            Profile.FuncExit(43);
        }

        /// <summary>
        /// Shows iPage even when it is already active. If CanShowPage refuses, the current page
        /// stays while g.State() is above GSTATE_Running or the MDI frame is visible, and otherwise
        /// the Mixer is shown instead. The help browser is hidden first. After ShowPage the page is
        /// marked as shown, the show time is recorded for BookNavigateComplete and the page is
        /// pushed onto the Back history.
        /// </summary>
        public static void ShowPageForce(int iPage)
        {
            // With no active page (an HTML page is shown), "current page" means the Mixer.
            if (iPage == NULL_Page && m_iPageActive == NULL_Page)
                iPage = PAGE_Mixer;
            if (!CanShowPage(iPage))
            {
                if (g.State() > g.GSTATE_Running || g.MDI.Visible)
                    return; // don't change the active page.

                iPage = PAGE_Mixer;
            }
            if (m_webCls != null && m_pformHelpWeb != null)
            {
                m_pformHelpWeb.web.Visible = false;
            }
            m_fShowWeb = false;
            ShowPage(iPage);
            // Mark as fSetActualLeftForBookToNotRepaint for this page
            //
            m_rgPage[m_iPageActive].flags |= (byte)4; // fSetActualLeftForBookToNotRepaint
            m_msecShowWins = Environment.TickCount;
            BookAddHistory(m_iPageActive, "");
        }

        /// <summary>
        /// Reads bit 2 (value 4), which ShowPageForce sets; NULL_Page and other negative pages
        /// report false.
        /// </summary>
        public static bool HasPageBeenShown(int iPage)
        {
            return iPage >= 0 && 0 != ((m_rgPage[iPage].flags >> 2) & 1);
        }


        /// <summary>
        /// Deferred counterpart of ShowPageForce for the active page; DoDelayShowPage performs it
        /// later.
        /// </summary>
        public static void DelayReshowCurPage()
        {
            m_iPageReshow = m_iPageActive;
            m_fForceReshow = true;       // target page should be shown now.
            Core.DelayShowPage();
        }

        /// <summary>
        /// With fForce false, the later DoDelayShowPage shows the Mixer only if it is not active by
        /// then.
        /// </summary>
        public static void DelayReshowMixer(bool fForce)
        {
            m_iPageReshow = PAGE_Mixer;
            m_fForceReshow = fForce;
            Core.DelayShowPage();
        }

        /// <summary>
        /// Carries out the request saved by DelayReshowCurPage, DelayReshowMixer or
        /// InstrumentViewerClick.
        /// </summary>
        public static void DoDelayShowPage()
        {
            if (m_fForceReshow)
                ShowPageForce(m_iPageReshow);
            else
                ShowPageIfNotActive(m_iPageReshow);
        }

        /// <summary>
        /// Points the help view at url. Flag bit 1 (value 2) records whether the book links to
        /// external sites. Bit 0 (value 1) opens the page in a separate window when there is no
        /// embedded browser. Bit 2 (value 4) adds help window 21 to the forms being collected.
        /// Navigation timing starts only while running, with a non-empty url, on a page shown
        /// before.
        /// </summary>
        public static void BookShowUrl(string url, int flags)
        {
            Profile.FuncEnter(112, StrUtl.Left(url, 20));

            m_fHasExtLinks = 0 != ((flags >> 1) & 1);
            m_msecBeginNavigate = 0;
            if (g.State() == g.GSTATE_Running && !string.IsNullOrEmpty(url) && HasPageBeenShown(m_iPageActive))
            {
                m_msecBeginNavigate = Environment.TickCount;
            }
            // Cleared so BookNavigateComplete measures from this navigation unless ShowPageForce
            // records a later show time.
            m_msecShowWins = 0;

            m_urlHelpForCurPage = url;

            if (m_webCls != null && m_pformHelpWeb != null)
            {
                if (m_pformHelpWeb != null)
                {
                    m_pformHelpWeb.ResetIsExtPage();
                    m_pformHelpWeb.web.Left = 0;
                    if (string.IsNullOrEmpty(url))
                    {
                        // Move it to offscreen; leave the window allocated so the ActiveX web component will
                        // not have to be reloaded the next time the mouse pointer is to be displayed over it.
                        //
                        m_pformHelpWeb.web.Top = 667;
                    }
                    else
                    {
                        m_pformHelpWeb.web.Top = 2;
                        // The help form spans the full MDI client width.
                        int cxMdi = MDI.GetClientWidth();
                        UiCtrl.SetCtrlWidth((Control)m_pformHelpWeb, cxMdi);

                        BookSetWebVisible(true);
                        m_fShowWeb = true;
                    }
                    m_webCls.ShowUrl(url);

                }
            }
            else
            {
                if (!string.IsNullOrEmpty(url))
                    if (0 != (flags & 1))
                        ShowHtmlHelpInNewWindow(m_urlHelpForCurPage);
            }

            // Takes effect only while ShowPage is collecting forms; otherwise the help window is
            // left as it is.
            if (0 != (flags & 4) && MDI.IsAddingMdiChildForms())
                MDI.AddWin(21); // Help window

            Profile.FuncExit(112);
        }

        // Call this whenever the current help page may have changed.
        //
        public static void BookNavigateComplete()
        {
            // A navigation counts as slow beyond 750 ms (200 + 550). The slow count rises to at
            // most 5, and the latch is set when one load exceeds 5000 ms or the count reaches
            // exactly 4; for example three loads of 800 ms leave it clear and the fourth sets it.
            // The timer is cleared on every call, so each navigation is measured once.
            if (m_msecBeginNavigate != 0 && Profile.IsHelpActive())
            {
                int msecElap;
                if (m_msecShowWins > m_msecBeginNavigate)
                    msecElap = Environment.TickCount - m_msecShowWins;
                else
                    msecElap = Environment.TickCount - m_msecBeginNavigate; // The browser didn't need to replace the previous help page

                if (msecElap > 200 + 550)
                {
                    if (m_cSlowPages < 5)
                        m_cSlowPages += 1;
                    if (msecElap > 5000 || m_cSlowPages == 4)
                        m_fIsBrowserTooSlow = true;
                }
            }

            m_msecBeginNavigate = 0;
        }

        /// <summary>
        /// Enabling requires the browser class check to pass; otherwise warning 415 is shown and
        /// false returned. Registry bit 161 stores the disabled state. The help forms are torn down
        /// and rebuilt so HelpInit picks the web or plain form for the new setting, and the active
        /// page is reshown while running.
        /// </summary>
        public static bool BookEnableHelp(bool fEnable)
        {
            if (fEnable)
            {
                if (!IsIE3orLaterInstalled())
                {
                    ErrMgr.MsgWarning(415);
                    return false;
                }
            }
            RegUtilAs.SetRegBitTo(161, !fEnable);
            Profile.SetIsHelpActive(fEnable);

            HelpTerm();
            HelpInit();

            if (g.State() == g.GSTATE_Running)
                ShowPageForce(m_iPageActive);
            return true;
        }

        /// <summary>
        /// Fits the help form between one pixel below pformAboveHelp and the bottom of the MDI
        /// client, clamping a negative height to 0, then lets the form adapt through Resized.
        /// Nothing happens unless the help form is among the added MDI forms.
        /// </summary>
        public static void ResizeHelp(IAsEditForm pformAboveHelp)
        {

            if (MDI.FormIsAdded(m_pformHelp))
            {
                int top;
                Size size;

                top = ((Control)pformAboveHelp).Bottom + 1;

                size = ((Form)m_pformHelp).Size;
                size.Height = (MDI.GetClientHeight() - top);
                if (size.Height < 0)
                    size.Height = 0;

                ((Control)m_pformHelp).Top = top;
                ((Form)m_pformHelp).Size = size;
                m_pformHelp.Resized();
            }
        }

        public static void ShowSupportedVSTis()
        {
            PageMgr.ShowHtmlHelpInNewWindow(AsK.G_STR_WWW_LONG + "SupportedVstis.htm");
        }

        public static string SelectCatalogFromView()
        {
            return "Please select menu View / Catalog for accessory descriptions and ordering information.";
        }

        /// <summary>
        /// Offers catalog page 2 after explaining that printing sheet music needs that accessory.
        /// </summary>
        public static void PromptShowHtmlWebSheet()
        {
            PromptShowHtmlWeb(
                "Printing sheet music requires Anvil Studio's optional Print-Sheet accessory.\r\n" +
                "At the time this version of Anvil Studio was created, the price of this accessory was 39 US dollars.",
                2);
        }

        // The 8-track Multitrack Audio accessory is the minimal audio features upgrade.
        //
        public static void PromptShowHtmlWebMaudio1(string sMsg)
        {
            // Passes 8 tracks and 32 samples to the shared message builder; the last number only
            // appears in the message text.
            PromptShowHtmlWebMaudio(sMsg, 8, 32, 19);
        }

        // The 16-track Multitrack Audio accessory has all of the audio editing features.
        //
        public static void PromptShowHtmlWebMaudio2(string sMsg)
        {
            PromptShowHtmlWebMaudio(sMsg, 16, 64, 39);
        }

        /// <summary>
        /// Uses catalog page 5 with the caller's message.
        /// </summary>
        public static void PromptShowHtmlWebPmix(string sMsg)
        {
            PromptShowHtmlWeb(sMsg, 5);
        }

        /// <summary>
        /// Checks whether the song's ticks per quarter note can represent note length code nlen
        /// exactly, and warns when it cannot. Codes from 26 are septuplet lengths needing a
        /// multiple of 7, from 20 quintuplets needing 5 and from 14 triplets needing 3; chdlen is
        /// reduced to the plain length code, whose tick count must also divide the song's value. A
        /// track flag (2048, 1024 or 512) that disables the tuplet kind also counts as a problem.
        /// Returns false when all is well and true for any problem, even when bit 119 suppresses
        /// the dialog.
        /// </summary>
        public static bool WarningIfBadTicksPerQNote(int nlen, int iTrack)
        {
            int chdlen = nlen;
            bool fBadQNoteLen = false;
            bool fNoTuplet = false;

            // TPQNOTE is the recommended evenly divisible multiple e.g., 960 = 2^6 * 3 * 5
            // of both duple and triple rhythmic divisions.
            //
            int TPQNOTE = 960;
            int tpqSong = SeqMgr.TicksPerQNote();

            if (nlen >= 26)
            {
                // 6720 is 960 * 7, the value suggested when septuplets are involved.
                TPQNOTE = 6720;

                fBadQNoteLen = ((tpqSong % 7) != 0);

                chdlen -= 26;
                if (!fBadQNoteLen && iTrack > 0 && TrkUtil.TrackFlag(iTrack, 2048))
                {
                    fNoTuplet = true;
                }
            }
            else if (nlen >= 20)
            {
                // For example, with nlen 21 and tpqSong 480, 480 % 5 is 0 and chdlen becomes 1,
                // which is exempt from the divisibility test, so nothing is reported unless the
                // track flag is set. With tpqSong 96, 96 % 5 is 1, so the length is flagged.
                fBadQNoteLen = ((tpqSong % 5) != 0);
                chdlen -= 20;
                if (!fBadQNoteLen && iTrack > 0 && TrkUtil.TrackFlag(iTrack, 1024))
                {
                    fNoTuplet = true;
                }
            }
            else if (nlen >= 14)
            {
                fBadQNoteLen = ((tpqSong % 3) != 0);

                chdlen -= 14;
                if (!fBadQNoteLen && iTrack > 0 && TrkUtil.TrackFlag(iTrack, 512))
                {
                    fNoTuplet = true;
                }
            }
            else if (nlen >= 7)
            {
                // Codes 7..12 are shifted down by 7 and then raised by one if below 6, so nlen 9
                // becomes 3; codes below 7 are used as they are.
                chdlen -= 7;
                if (chdlen < 6)
                    chdlen++;
            }

            // Determine if the song's ticks-per-quarter-note is not evenly divisible by the
            // note length implied, e.g., for tuplets by 3, 5, 7.
            //
            if (chdlen <= 2 || (tpqSong % Quantize.TicksOfNlen(chdlen)) == 0)
            {
                // Plain length codes 0..2 skip the divisibility test; even a clean length still
                // warns when a tuplet check failed or the track disables that tuplet kind.
                if (!fBadQNoteLen && !fNoTuplet) return false;
            }

            // Registry bit 119 holds the dialog's don't-show-again choice.
            if (!RegUtilAs.TestRegBit(119))
            {
                string msg;

                if (fNoTuplet &&
                    ((nlen >= 26 && TrkUtil.TrackFlag(iTrack, 2048)) ||
                     (nlen >= 20 && TrkUtil.TrackFlag(iTrack, 1024)) ||
                     (nlen >= 14 && TrkUtil.TrackFlag(iTrack, 512))))
                {
                    String sT;
                    if (nlen >= 26)
                        sT = "Septuplets";
                    else
                        sT = nlen >= 20 ? "Quintuplets" : "Triplets";

                    msg = "The Track / Properties menu has been used to disable " + sT + " for this track.";
                }
                else
                {
                    msg = "This song's Ticks-Per-Quarter-Note value is set to " + Convert.ToString(tpqSong) + ".\r\n" +
                          "To display " + Quantize.NameOfNlen(nlen) + " notes accurately on the staff:\r\n";

                    // The user's default ticks per quarter note (setting SZ_TicksQNote, default
                    // 960) decides the advice. If it already divides by 3 and 5, and by 7 when
                    // septuplets are involved, only the current song needs converting through
                    // File/New and File/Merge; otherwise the user is told to set the option to
                    // TPQNOTE.
                    int tpqnote = RegUtilAs.GetRegSettingLong(SeqMgr.SZ_TicksQNote, 960);
                    if ((tpqnote % 3) == 0 && (tpqnote % 5) == 0 && ((tpqnote % 7) == 0 || TPQNOTE != 6720))
                    {
                        msg += "The current song's ticks-per-quarter-note setting should be changed to " + TPQNOTE +
                               ".\r\n" +
                               "This can be done by selecting File/New and then use File/Merge to merge this song into the new song.";
                    }
                    else
                        msg += " o   select the menu View / Options, \r\n" +
                               " o   select the MIDI tab, and\r\n" +
                               " o   set the \"MIDI Ticks per quarter note\" field to " + TPQNOTE + ".";
                }

                DlgMsg dlgmsg = new DlgMsg(2);
                dlgmsg.AddLine(msg);
                dlgmsg.ShowFormCentered();
                if (dlgmsg.DontShowAgainPressed())
                    RegUtilAs.SetRegBit(119);
            }
            return true;
        }

        /// <summary>
        /// With bit 161 set (help disabled, see BookEnableHelp) and a URL rather than raw HTML, the
        /// fully qualified address is opened externally. Otherwise a new HtmlViewer shows it, and a
        /// failure to create or load the viewer is only logged.
        /// </summary>
        public static void ShowHtmlHelpInNewWindow(string url)
        {
            if (RegUtilAs.TestRegBit(161) && StrUtl.Left(url, 1) != "<")
            {
                ShowUrlInNewWindow(PageMgr.FullyQualifiedUrl(url, true));
            }
            else
            {
                HtmlViewer wnd;

                try
                {
                    wnd = new HtmlViewer();
                    ((Form)wnd).Text = "Anvil Studio Help";

                    wnd.ShowUrl(url);
                }
                catch (Exception e)
                {
                    LogUtil.LogExceptionUlc(20326, e);
                }
            }
        }

        /// <summary>
        /// Process.Start passes the address to the shell, so the system's default handler opens it;
        /// an empty address asserts, and a start failure is logged rather than thrown.
        /// </summary>
        public static void ShowUrlInNewWindow(string urlFullyQualified)
        {
            if (String.IsNullOrEmpty(urlFullyQualified))
            {
                ErrMgr.DebugAssertFalseUlc(1913);
                return;
            }

            try
            {
                System.Diagnostics.Process.Start(urlFullyQualified);
            }
            catch (Exception e)
            {
                LogUtil.LogExceptionUlc(19523, e);
            }
        }

        /// <summary>
        /// Creates the help form. When help is active and the browser class check passes, it builds
        /// the browser-based BookWeb with its webClass; if that step is skipped or throws, it uses
        /// the plain BookNoWeb. The chosen form becomes m_pformHelp, is parented to the MDI frame
        /// and starts at the left edge. BookEnableHelp calls HelpTerm before this.
        /// </summary>
        public static void HelpInit()
        {
            Exception pexc = null;
            Profile.FuncEnter(41);
            if (Profile.IsHelpActive() && IsIE3orLaterInstalled())
            {
                // First try to init the help window with the web browser control.
                //
                try
                {
                    m_pformHelpNoWeb = null;
                    m_pformHelpWeb = new BookWeb();

                    ((Form)m_pformHelpWeb).MdiParent = (Form)g.MDI;
                    m_pformHelp = m_pformHelpWeb;

                    m_webCls = new webClass();
                    m_webCls.Init(m_pformHelpWeb.web);
                }
                catch (Exception pexc2)
                {
                    pexc = pexc2;
                    LogUtil.LogExceptionUlc(20325, pexc);
                    // Any partial web setup is discarded so the plain form below takes over.
                    m_pformHelpWeb = null;
                    m_pformHelp = (IAddins.IAsEditForm)null;
                    m_webCls = null;
                }
            }
            if (m_pformHelp == null)
            {
                m_pformHelpNoWeb = new BookNoWeb();
                ((Form)m_pformHelpNoWeb).MdiParent = (Form)g.MDI;
                m_pformHelp = m_pformHelpNoWeb;
            }
            if (m_pformHelp != null)
                ((Control)m_pformHelp).Left = 0;
            Profile.FuncExit(41);
        }

        /// <summary>
        /// Closes window slot 21 and clears its bit, disposes whichever help forms exist and the
        /// web wrapper, and leaves every help reference null, so HelpInit can start from scratch.
        /// </summary>
        public static void HelpTerm()
        {
            IDisposable pformDispObj;
            IAddins.IAsEditForm form = m_rgFormOf[21];
            if (form != null)
                ((Form)form).Close();

            m_maskWinLoaded &= ~(1 << 21);
            m_rgFormOf[21] = default(IAddins.IAsEditForm);

            pformDispObj = m_pformHelpNoWeb;
            if (pformDispObj != null)
                pformDispObj.Dispose();

            m_pformHelpNoWeb = null;

            pformDispObj = m_pformHelpWeb;
            if (pformDispObj != null)
                pformDispObj.Dispose();

            m_pformHelpWeb = null;

            if (m_webCls != null)
            {
                m_webCls.DisposeObj();
                m_webCls = null;
            }

            m_pformHelp = null;
        }

        /// <summary>
        /// Acts only when the embedded browser exists; with the plain help form it does nothing.
        /// </summary>
        public static void HelpWebRefresh()
        {
            if (m_webCls != null && m_pformHelpWeb != null)
                m_pformHelpWeb.web.Refresh();
        }

        /// <summary>
        /// Same browser test as HelpWebRefresh; without the browser nothing changes.
        /// </summary>
        public static void BookSetWebVisible(bool fShow)
        {
            if (m_webCls != null && m_pformHelpWeb != null)
                m_pformHelpWeb.web.Visible = fShow;
        }

        /// <summary>
        /// Applies to whichever help form is current, web or plain.
        /// </summary>
        public static void BookSetMousePointer(Cursor cursor)
        {
            if ((m_pformHelp != null))
            {
                ((Control)m_pformHelp).Cursor = cursor;
            }
        }

        /// <summary>
        /// Entry 0 is the page now showing and entry 1 is the target. The array is shifted down two
        /// places, dropping both, because ShowPageForce pushes the target again as the new entry 0.
        /// A target with a URL shows its page only when it differs from the active one and then has
        /// the browser go back; a target without a URL is shown with ShowPageForce.
        /// </summary>
        public static void BookDoBackClick()
        {
            int iPage;

            // The count is never decremented below 0, and the Back menu is enabled while it is
            // positive.
            if (m_cValidHistory > 0)
                --m_cValidHistory;

            g.MDI.BackMenuBar.Enabled = m_cValidHistory > 0;

            HISTORY hsPop = m_rgHistory[1];

            for (int i = 2; i <= C_PAGE_HISTORY; ++i)
                m_rgHistory[i - 2] = m_rgHistory[i];

            m_rgHistory[C_PAGE_HISTORY - 1].iPage = 0;
            m_rgHistory[C_PAGE_HISTORY - 1].url = "";

            if (!string.IsNullOrEmpty(hsPop.url))
            {
                iPage = hsPop.iPage;

                Profile.FuncEnter(43, iPage);
                if (iPage < 0)
                    iPage = 0; // default is Mixer
                if (iPage != m_iPageActive && !m_fShowPageOnStack)
                {
                    ShowPageForce(iPage);
                }
                Profile.FuncExit(43);

                m_pformHelpWeb.web.GoBack();
                return;
            }

            ShowPageForce(hsPop.iPage);
        }

        /// <summary>
        /// Pushes a page and URL onto the front of the history, shifting entries 0..14 into 1..15
        /// so the oldest falls off the end; nothing is recorded while m_fDontAddToHistory is set.
        /// The count stops at C_PAGE_HISTORY, and the Back menu is enabled whenever an entry is
        /// counted.
        /// </summary>
        public static void BookAddHistory(int iPage, string url)
        {
            if (!m_fDontAddToHistory)
            {
                for (int i = C_PAGE_HISTORY; i >= 1; --i)
                    m_rgHistory[i] = m_rgHistory[i - 1];

                // The page index is stored as a short.
                m_rgHistory[0].iPage = (short)iPage;
                m_rgHistory[0].url = url;
                if (m_cValidHistory < C_PAGE_HISTORY)
                {
                    ++m_cValidHistory;
                    g.MDI.BackMenuBar.Enabled = true;
                }
            }
        }


        public static int BookEntryOfHistory0()
        {
            return m_rgHistory[0].iPage;
        }

        /// <summary>
        /// Shows a page as if a link to it were followed: negative numbers mean the Mixer, and
        /// nothing happens when the page is already active or ShowPage is running.
        /// </summary>
        public static void BookLinkToPage(int iPage)
        {
            if (iPage < 0)
                iPage = PAGE_Mixer;     // default is Mixer

            int iPageTemp = iPage;

            Profile.FuncEnter(43, iPage);
            if (iPage < 0)
                iPageTemp = PAGE_Mixer; // default is Mixer
            if (iPageTemp != m_iPageActive && !m_fShowPageOnStack)
            {
                ShowPageForce(iPageTemp);
            }
            Profile.FuncExit(43);
        }

        /// <summary>
        /// Records a box the size of SystemInformation.DragSize centred on the left-button press;
        /// with a 4 x 4 drag size and a press at (100, 50) the box is (98, 48, 4, 4). Other buttons
        /// leave the previous box in place.
        /// </summary>
        public static void DragDropSrc_MouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point pt;
                Rectangle rc;
                int cx, cy;
                Size szDrag = SystemInformation.DragSize;

                cy = szDrag.Height / 2;
                cx = szDrag.Width / 2;

                pt = new Point(e.X - cx, e.Y - cy);
                rc = new Rectangle(pt, szDrag);
                m_rcDragBoxFromMouseDown = rc;
            }
        }

        /// <summary>
        /// KeyState bit 1 is the left mouse button; once it is released, the drop happens. While it
        /// is held, the drag continues only while the pointer, less m_ptDragScreenOffset, lies
        /// within the MDI frame's desktop bounds, and it is cancelled once the pointer leaves them.
        /// </summary>
        public static void DragDropSrc_QueryContinueDrag(QueryContinueDragEventArgs e)
        {
            if (0 == (e.KeyState & 1))
            {
                // The user has let the mouse button up -- end the drag & drop
                //
                e.Action = DragAction.Drop;
            }
            else
            {
                // Handle details of query continue drag event
                //
                if (Control.MousePosition.X - m_ptDragScreenOffset.X >= g.MDI.DesktopBounds.Left &&
                    Control.MousePosition.X - m_ptDragScreenOffset.X <= g.MDI.DesktopBounds.Right &&
                    Control.MousePosition.Y - m_ptDragScreenOffset.Y >= g.MDI.DesktopBounds.Top &&
                    Control.MousePosition.Y - m_ptDragScreenOffset.Y <= g.MDI.DesktopBounds.Bottom)
                {
                    e.Action = DragAction.Continue;
                }
                else
                {
                    e.Action = DragAction.Cancel;
                }
            }
        }

        /// <summary>
        /// An empty rectangle means no drag is pending.
        /// </summary>
        public static void DragDropSrc_MouseUp()
        {
            m_rcDragBoxFromMouseDown = default(System.Drawing.Rectangle);
        }

        /// <summary>
        /// Edits the look of one control class, using the currently shown slider of that class for
        /// the starting values. On OK the style, image and sensitivity are stored under keys such
        /// as CtrlS1, CtrlI1 and CtrlN1 for class 1, and DefaultCtlProperties(iCtlClass) reapplies
        /// them to every live slider of the class. Mixer line and automation sliders open the
        /// dialog with the automation default.
        /// </summary>
        public static void EditCtlProperties(int iCtlClass)
        {
            Slider sliderCur = null;
            bool fDefaultAsAutomation = false;
            if (iCtlClass == ICTL_SynthVol)
            {
                sliderCur = g.Core.SliderVolSynth;
            }
            else if (iCtlClass == ICTL_Mxline)
            {
                Mxline Mxline = Core.GetMxline();
                if (Mxline != null)
                {
                    sliderCur = Mxline.MixSlider_0;
                    fDefaultAsAutomation = true;
                }
            }
            else if (iCtlClass == ICTL_Automation)
            {
                sliderCur = Autom.Active().Slider_0;
                fDefaultAsAutomation = true;
            }

            int style = sliderCur.Style;
            int image = sliderCur.Image;
            int sensitivity = sliderCur.Sensitivity;
            DlgCtlProperties dlg = new DlgCtlProperties();
            MDI.SetTopLeftWithinMDI((Form)dlg);
            if (dlg.ShowDlg(ref style, ref image, ref sensitivity, fDefaultAsAutomation))
            {
                RegUtilAs.SetRegSettingLong(SZ_CtrlS + Convert.ToString(iCtlClass), style);
                RegUtilAs.SetRegSettingLong(SZ_CtrlI + Convert.ToString(iCtlClass), image);
                RegUtilAs.SetRegSettingLong(SZ_CtrlN + Convert.ToString(iCtlClass), sensitivity);
                DefaultCtlProperties(iCtlClass);
            }
        }

        /// <summary>
        /// Applies a class's stored style, image and sensitivity to one slider, defaulting to
        /// slider style, image 9 (5 for automation) and sensitivity 25. For slider style with image
        /// 5 or above, the image is forced odd, which is horizontal, then moved to its even
        /// vertical twin for tall sliders and for automation. For example the default 9 stays 9 on
        /// a wide slider and becomes 10 on a tall one, and automation's 5 becomes 6. Dials get
        /// AutoScale.
        /// </summary>
        public static void DefaultCtlProperties(Slider slider, int iCtlClass)
        {
            int image, style, sensitvity;
            int imageDefault = 9;
            if (iCtlClass == ICTL_Automation)
                imageDefault = 5;

            style = RegUtilAs.GetRegSettingLong(SZ_CtrlS + Convert.ToString(iCtlClass), CTL_STYLE_SLIDER);
            image = RegUtilAs.GetRegSettingLong(SZ_CtrlI + Convert.ToString(iCtlClass), imageDefault);
            sensitvity = RegUtilAs.GetRegSettingLong(SZ_CtrlN + Convert.ToString(iCtlClass), 25);

            if (style == CTL_STYLE_SLIDER)
            {
                if (image >= 5)
                {
                    image |= 1;   // fix old regsettings that still have a regular slider bitmap to change to the high contrast look
                    if (slider.Height > slider.Width || iCtlClass == ICTL_Automation)
                        image += 1; // vertical fat slider image to bvertical ball handle.
                }
            }

            // A negative stored value leaves that property of the slider as it is.
            if (style >= 0)
                slider.Style = style;

            if (image >= 0) slider.Image = image;
            if (sensitvity >= 0) slider.Sensitivity = sensitvity;

            bool fAutoScale = style == CTL_STYLE_DIAL;
            slider.AutoScale = fAutoScale;
        }

        /// <summary>
        /// Reapplies stored settings to every live slider of a class. Class 0 covers the core
        /// window's volume sliders, the metronome when it is loaded, the active compose and piano
        /// roll editors and a visible samples dialog. Class 1 covers every mixer line slider and
        /// then redraws the mixer line controls, and class 2 covers every automation slider.
        /// </summary>
        public static void DefaultCtlProperties(int iCtlClass)
        {
            Slider tmpSlider;
            int i;

            if (iCtlClass == ICTL_SynthVol)
            {
                if (g.Core != null)
                {
                    DefaultCtlProperties(g.Core.SliderVolMaster, ICTL_SynthVol);
                    DefaultCtlProperties(g.Core.SliderVolAudioMix, ICTL_SynthVol);
                    DefaultCtlProperties(g.Core.SliderTmp, ICTL_SynthVol);
                    DefaultCtlProperties(g.Core.SliderVolSynth, ICTL_SynthVol);
                    DefaultCtlProperties(g.Core.SliderVolAudioOut, ICTL_SynthVol);
                    DefaultCtlProperties(g.Core.SliderRecordMonitor, ICTL_SynthVol);
                }
                // The loaded bit is tested so FormOf does not create the metronome just to restyle
                // it.
                if ((m_maskWinLoaded & (1 << 5)) != 0) // Metronome window
                {
                    DefaultCtlProperties(((Met)(object)FormOf(5)).SliderVol,
                                ICTL_SynthVol);
                }
                if ((TrkCompose.Active() != null))
                {
                    DefaultCtlProperties(TrkCompose.Active().SliderVolume, 0);
                }
                if ((TrkRoll.Active() != null))
                {
                    DefaultCtlProperties(TrkRoll.Active().SliderVolume, 0);
                }
                DlgSamples pformSamples = DlgSamples.DlgSamplesVisible();
                if ((pformSamples != null))
                {
                    DefaultCtlProperties(pformSamples.VolSlider, ICTL_SynthVol);
                    DefaultCtlProperties(pformSamples.PanSlider, ICTL_SynthVol);
                    DefaultCtlProperties(pformSamples.EchoTimeSlider, ICTL_SynthVol);
                    DefaultCtlProperties(pformSamples.EchoRepeatCountSlider, ICTL_SynthVol);
                }
            }
            else if (iCtlClass == ICTL_Mxline)
            {
                Mxline Mxline = Core.GetMxline();
                if (Mxline != null)
                {
                    // GetSlider returns null past the last slider, which ends the loop.
                    for (i = 0; null != (tmpSlider = Mxline.GetSlider(i)); ++i)
                        DefaultCtlProperties(tmpSlider, ICTL_Mxline);

                    int iAudioDrawInOut = Core.ShowingAudioVolCtrls();
                    if (iAudioDrawInOut != MXLINEVIEW_None)
                    {
                        if (!MDI.IsAddingMdiChildForms())
                        {
                            g.Core.ShowMxlineCtrls(iAudioDrawInOut, true);
                            g.Core.ShowMxlineCtrls(iAudioDrawInOut, true);
                        }
                    }
                }
            }
            else if (iCtlClass == ICTL_Automation)
            {
                if ((Autom.Active() != null))
                {
                    for (i = 0; null != (tmpSlider = Autom.Active().GetSlider(i)); ++i)
                        DefaultCtlProperties(tmpSlider, ICTL_Automation);
                }
            }
        }

        public static int StyleOfCtlClass(int iCtlClass)
        {
            return RegUtilAs.GetRegSettingLong(SZ_CtrlS + Convert.ToString(iCtlClass), CTL_STYLE_SLIDER);
        }

        /// <summary>
        /// The mixer counts as visible when the core window is shown and the page is Mixer or
        /// Compose, or when the mixer automation view is active.
        /// </summary>
        public static bool IsMixerVisible()
        {
            if (g.Core == null)
                return false;

            if (!((Control)g.Core).Visible)
                return false;

            if (m_iPageActive == PAGE_Mixer || m_iPageActive == PAGE_Compose)
                return true;

            return (Autom.IsViewMixerAutomationActive());
        }

        public static void ReleaseComObject(object oRuntimeCallableWrapper)
        {
            // The engine's objects are plain classes here, not COM wrappers: only a COM object is released.
            if ((oRuntimeCallableWrapper != null) && Marshal.IsComObject(oRuntimeCallableWrapper))
            {
                Marshal.ReleaseComObject(oRuntimeCallableWrapper);
            }
        }

        /// <summary>
        /// Logs the click, then stores the checkbox state in iRegbit, inverted when
        /// fSetBitIfChecked is false.
        /// </summary>
        public static void SetRegBitByCheckbox(int iRegbit, CheckBox cb, bool fSetBitIfChecked)
        {
            LogUtil1.LogControlClick(cb);

            bool fValue = UiCtrl.TestCheckBox(cb);
            if (!fSetBitIfChecked)
                fValue = !fValue;

            RegUtilAs.SetRegBitTo(iRegbit, fValue);
        }

        /// <summary>
        /// Lays out the mixer automation view, window 18. The form is created and cached as FormOf
        /// would do it, measured after LayoutControls(true), and the core window receives the
        /// height left over, or -1 when nothing is left. LayoutControls(false) then completes the
        /// layout. On a full layout the core and automation forms are added and the PMix help is
        /// shown; DoUpdates applies pending core updates last.
        /// </summary>
        public static void ShowViewMixerAutomation()
        {
            Autom pformAutomMixer;
            IAddins.IAsEditForm pform = m_rgFormOf[18];
            if (pform == null)
            {
                pform = new Autom();
                m_rgFormOf[18] = pform;
                m_maskWinLoaded |= (1 << 18);
            }
            ((Form)pform).MdiParent = (Form)g.MDI;
            pformAutomMixer = (Autom)pform;

            pformAutomMixer.LayoutControls(true);

            int cyLeft = (MDI.GetClientHeight() -
                          MDI.ScaleY(Core.YPIXELS_MIN_CORE_HEIGHT) -
                          UiCtrl.GetCtrlHeight(pformAutomMixer));
            if (cyLeft < 0)
                cyLeft = -1;

            if (!m_fRelayoutExistingPage)
            {
                int flags = 0x8001;
                if (AddinMgr.g_handlerPmix != null)
                    flags = 0xA001;
                g.Core.ShowFields(flags);
            }

            g.Core.SetMixrHeight(cyLeft);
            pformAutomMixer.LayoutControls(false);
            if (!m_fRelayoutExistingPage)
            {
                MDI.AddForm(g.Core);
                MDI.AddForm(pformAutomMixer);
                BookShowUrl("PMix", 4);
            }

            g.Core.DoUpdates();
        }

        /// <summary>
        /// m_iLoopEdit is visible to ShowComposer and IsMviewScrollMode only during this
        /// ShowPageForce call and is reset to -1 afterwards.
        /// </summary>
        public static void ShowStaffEditorForLoop(int iLoop)
        {
            m_iLoopEdit = iLoop;
            ShowPageForce(PAGE_Compose);
            m_iLoopEdit = -1;
        }

        /// <summary>
        /// Three 2-pixel bands, dark, light, dark, filling the 6 pixels of PIXELS_SPLITTER_HEIGHT.
        /// </summary>
        public static void DrawSplitterBar(Graphics canvas, int top, int width)
        {
            canvas.FillRectangle(Brushes.DarkGreen, 0, top, width, 2);
            canvas.FillRectangle(Brushes.LightGreen, 0, top + 2, width, 2);
            canvas.FillRectangle(Brushes.DarkGreen, 0, top + 4, width, 2);
        }

        /// <summary>
        /// Bit 118 marks the score as locked, and the dialog is skipped once bit 211 records
        /// don't-show-again. Returns true whenever the score is locked, so callers refuse the edit
        /// even without a dialog.
        /// </summary>
        public static bool WarnLockedScore()
        {
            if (RegUtilAs.TestRegBit(118))
            {
                if (!RegUtilAs.TestRegBit(211))
                {
                    DlgMsg dlgmsg = new DlgMsg(2);
                    dlgmsg.AddLine("The song is read-only until you uncheck the Locked Score box");
                    dlgmsg.ShowFormCentered();
                    if (dlgmsg.DontShowAgainPressed())
                        RegUtilAs.SetRegBit(211);
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds the accessory description; the 16-track variant adds the simultaneous recording
        /// and plug-in lines. The text is shown with catalog page 1.
        /// </summary>
        private static void PromptShowHtmlWebMaudio(string sMsg, int cTracks, int cSamples, int price)
        {
            string sAudioEdit = "";
            string sTrackEffects = "";
            if (cTracks == 16)
            {
                sAudioEdit = " o  record up to 8 audio tracks simultaneously.\r\n";
                sTrackEffects =
                    " o  ability to load third-party VST-Instruments, VST-Effects and ASIO drivers.\r\n" +
                    "\r\n";
            }

            PromptShowHtmlWeb(sMsg + "\r\n" +
                              "This accessory allows you to create songs with:\r\n" +
                              " o  up to " + Convert.ToString(cTracks) +
                              " audio tracks that can each be 60 minutes and longer.\r\n" +
                              sAudioEdit +
                              " o  up to " + Convert.ToString(cSamples) +
                              " audio samples that you can record or import\r\n" +
                              "     and then insert repeatedly like notes in an Instrument or Rhythm track.\r\n" +
                              sTrackEffects +
                              "\r\nAt the time this version of Anvil Studio was created, the price of this accessory was " +
                              Convert.ToString(price) + " US dollars.\r\n", 1);
        }

        /// <summary>
        /// The catalog page number becomes part of the file name, e.g. 5 gives "indexu5.htm" under
        /// AsK.G_STR_WWW_LONG; the page opens only when the user answers Yes.
        /// </summary>
        private static void PromptShowHtmlWeb(string sMsg, int iPage)
        {
            if (DlgMsg.ShowDlgMsg(
                    sMsg + "\r\nWould you like to visit our catalog website now to learn more about this accessory?",
                    128) == DialogResult.Yes)
            {
                ShowUrlInNewWindow(AsK.G_STR_WWW_LONG + "indexu" + Convert.ToString(iPage) + ".htm");
            }
        }

        /// <summary>
        /// Creates the form for a window index. Index 0 returns the existing core window and 21 the
        /// current help form from HelpInit, so neither is new; the others are constructed or come
        /// from the editors' CreateEditForm methods. Index 2, and any index without a case, asserts
        /// and returns null.
        /// </summary>
        private static IAddins.IAsEditForm GcnewFormOfWin(int iWin)
        {

            switch (iWin)
            {
                case 0: // Mixer
                    // Marks the core window loaded here as well; FormOf sets the same bit.
                    m_maskWinLoaded |= (1 << 0);
                    return (IAddins.IAsEditForm)g.Core;

                case 8: // Mixer line
                    {
                        Mxline Mxline = new Mxline();
                        (Mxline).Height = 0;
                        return (IAddins.IAsEditForm)Mxline;

                    }
                case 3: // Latency
                    return (IAddins.IAsEditForm)new Latency();

                case 4: // Keyboard
                    return Kybd.CreateEditForm();

                case 7: // Performer
                    return (IAddins.IAsEditForm)new Performer();

                case 5: // Metronome
                    return new Met();

                case 6: // Ports
                    return new Ports();

                case 16: // Synths
                    return new ViewSynthsAddin();

                // Windows 18 and 19 are separate Autom instances, for mixer automation and track
                // automation.
                case 18: // Mixer automation
                    return new Autom();

                case 19: // Track automation
                    return new Autom();

                case 9: // Track comments
                    return new TrkComm();

                case 10: // Composer
                    return TrkCompose.CreateEditForm();

                case 11: // Piano roll
                    return new TrkRoll();

                case 12: // Staff
                    return (IAddins.IAsEditForm)TrkStaff.CreateEditForm();

                case 13: // Event list
                    return new TrkEventList();

                case 14: // Audio track
                    return new TrkWave();

                case 15: // Audio lab
                    return new WaveLab();

                case 20: // Tablature
                    return TrkTab.CreateEditForm();

                case 1: // Options
                    return new Options();

                case 21: // Help
                    return (IAddins.IAsEditForm)m_pformHelp;

                case 22: // Note properties
                    return (IAddins.IAsEditForm)DlgNoteProps.CreateEditForm();

                case 23: // Open and play
                    return (IAddins.IAsEditForm)new OpenAndPlay();

                case 17: // Test MIDI connections
                    return (IAddins.IAsEditForm)TestMidiConnections.CreateEditForm();

                case 24: // Copy me
                    return (IAddins.IAsEditForm)new CopyMePage();

                default:
                    ErrMgr.DebugAssertFalseUlc(1511);
                    return null;
            }
        }

        /// <summary>
        /// Builds the Composer page for the active track. It first picks the editor: a kind 2 track
        /// gets the audio track form; kind 1 tracks, bit 7 or tracks with loops get the piano roll;
        /// bit 0x79 gives tablature with the keyboard; everything else gets the staff editor with
        /// the compose form, optional note properties and keyboard. Loop editing always takes the
        /// staff path. It then subtracts each form's height from the space left, fits the track
        /// automation form if it fits, gives the rest to the core mixer height and, on a full
        /// layout, adds the forms and sets the help URL and menu check.
        /// </summary>
        private static void ShowComposer(ref int iTrack, int iKindTrack, ref System.Windows.Forms.ToolStripItem miViewMenuCheck, ref string urlHelp, ref int flagsResult)
        {
            int iptStaffStyle = 0;
            int iptStaffType = 0;
            int cyComposer;
            int flags;
            int h;
            Kybd pformKeyboardWindow = null;
            TrkStaff pformStaffEdit = null;
            TrkRoll pformTrackRoll = null;
            Autom pformMixerAutomation = null;
            TrkTab pformTrackTab = null;
            int iKindTrackTmp;
            int cyTrackSliceStaffBelow;
            DlgNoteProps pformNotes = null;
            int cyview;
            TrkCompose pformCompose = null;
            TrkWave pformTrackWave = null;
            int cyStaff = 0;

            YPixelsLeftAfterHelp(SCREEN_FRACTION_FOR_HELP_VIEW_MIXER);

            iKindTrackTmp = iKindTrack;

            if (m_iLoopEdit != -1) // composing loop contents only, ignoring the track it's in.
                iKindTrackTmp = 0; // Force use of staff editor

            if (m_iLoopEdit == -1 && iKindTrack == 2)
            {
                pformTrackWave = (TrkWave)FormOf(14);
            }
            else if (m_iLoopEdit == -1 &&
                (iKindTrackTmp == 1 || RegUtilAs.TestRegBit(0x07) ||
                 LoopMgr.DoesTrackHaveLoops(iTrack)))
            {
                pformTrackRoll = (TrkRoll)FormOf(11);
                // The piano roll may not start above the scaled minimum core height.
                if (((Control)pformTrackRoll).Top < MDI.ScaleY(Core.YPIXELS_MIN_CORE_HEIGHT))
                    ((Control)pformTrackRoll).Top = MDI.ScaleY(Core.YPIXELS_MIN_CORE_HEIGHT);
            }
            else if (m_iLoopEdit == -1 && RegUtilAs.TestRegBit(0x79) && !TrkUtil.TrackShownWithPercEditor(iTrack))
            {
                pformTrackTab = (TrkTab)FormOf(20);
                pformKeyboardWindow = (Kybd)FormOf(4);
                Kybd.EnableKybdNotFret(false);
            }
            else
            {
                pformStaffEdit = (TrkStaff)FormOf(12);
                pformCompose = (TrkCompose)(FormOf(10));
                if (RegUtilAs.TestRegBit(0xb0))
                    pformNotes = (DlgNoteProps)(FormOf(22));

                // On a 640 x 480 screen, bit 0x32 is cleared after warning 288, before the
                // keyboard setup below reads it.
                if (RegUtilAs.TestRegBit(0x32) && MDI.Is640by480())
                {
                    ErrMgr.MsgWarning(288);
                    RegUtilAs.ClearRegBit(0x32);
                }

                // Bit 0x74 leaves the keyboard window out.
                if (!RegUtilAs.TestRegBit(0x74))
                {
                    pformKeyboardWindow = (Kybd)FormOf(4);
                    Kybd.EnableKybdNotFret(!RegUtilAs.TestRegBit(0x32));
                }
            }

            miViewMenuCheck = g.MDI.ViewMenu_Composer;

            // cyComposer is the number of tracks of this kind (1 for a loop), used in the
            // multi-view decisions, not a height.
            if (m_iLoopEdit == -1)
                cyComposer = TrkUtil.TrackCount(iKindTrackTmp);
            else
                cyComposer = 1;

            int pixelsLeft = YPixelsLeftAfterHelp(SCREEN_FRACTION_FOR_HELP_VIEW_COMPOSER);

            // With no active track, the first visible one is activated and its kind read again.
            if (m_iLoopEdit == -1 && iTrack == -1)
            {
                iTrack = SeqMgr.g_fHideTrack1 + 1;
                g.Core.SetTrackActive(iTrack);
                iKindTrackTmp = TrkUtil.TrackKind(iTrack);
                iKindTrack = iKindTrackTmp;
            }

            bool fMview =
                IsMviewScrollMode(); // We will show all the tracks of the same kind in a condensed, scrolled fashion
            // Base core field flags: one set when editing a loop and another when editing a track.
            if (m_iLoopEdit != -1)
                flags = 0x2A001; // edit one loop
            else
                flags = 0xA003;

            if (iKindTrackTmp == 0)
            {
                // A piano roll in the kind-0 path: a height change caused by SetTrackShow sets the
                // resize flag.
                if (pformTrackRoll != null)
                {
                    int cyRoll;
                    cyRoll = ((Control)pformTrackRoll).Height;
                    pformTrackRoll.SetTrackShow(iTrack, false);
                    cyview = ((Control)pformTrackRoll).Height;
                    if (cyRoll != cyview)
                        flagsResult |= FSPR_FormsResized;

                    pixelsLeft -= cyview;
                }
                else if (pformTrackTab != null)
                {
                    pformTrackTab.SetTrackShow(iTrack, false);
                    pixelsLeft -= UiCtrl.GetCtrlHeight(pformTrackTab);
                    if (pformKeyboardWindow != null)
                    {
                        pformKeyboardWindow.SetHeight();
                        pixelsLeft -= UiCtrl.GetCtrlHeight(pformKeyboardWindow);
                    }

                    // Tablature removes 0x2000 from the core field flags.
                    flags &= ~0x2000;
                }
                else
                {
                    // In multi-view with several tracks, the staff may use the space from
                    // YPixelsLeftAfterHelp less 3 pixels, the compose form, the keyboard and the
                    // note properties. If TrkStaff.ResizedMview reports a height that fits, the
                    // staff takes just that; otherwise pixelsLeft is reset to the full amount.
                    if (fMview && cyComposer > 1)
                    {
                        h = YPixelsLeftAfterHelp(SCREEN_FRACTION_FOR_HELP_VIEW_MVIEW_SCROLL) - 3 -
                            UiCtrl.GetCtrlHeight(pformCompose);
                        if (pformKeyboardWindow != null)
                        {
                            pformKeyboardWindow.SetHeight();
                            h -= UiCtrl.GetCtrlHeight(pformKeyboardWindow);
                        }

                        if (pformNotes != null) h -= UiCtrl.GetCtrlHeight(pformNotes);
                        cyStaff = TrkStaff.ResizedMview();
                        if (cyStaff > h)
                            cyStaff = 0;

                        if (cyStaff > 0)
                            h = cyStaff; // just big enough to accommodate the staff
                        else
                            pixelsLeft = YPixelsLeftAfterHelp(SCREEN_FRACTION_FOR_HELP_VIEW_MVIEW_SCROLL);

                        int cy = ((Control)pformStaffEdit).Height;
                        UiCtrl.SetCtrlHeight(pformStaffEdit, h);
                        if (cy != ((Control)pformStaffEdit).Height)
                            flagsResult |= FSPR_FormsResized;
                    }

                    // With registry bit 0xda clear, staff type 0x1000 is used instead of 0.
                    if (!RegUtilAs.TestRegBit(0xda))
                        iptStaffType = 0x1000;

                    pformStaffEdit.SetStaffType(iptStaffType);
                    iptStaffStyle = TrkUtil.TrackStaffStyle(iTrack);
                    // Kind 1 tracks use staff style 25; style 25 or 26 later selects the "perc"
                    // help page.
                    if (iKindTrack == 1)
                        iptStaffStyle = 25;

                    if (m_iLoopEdit == -1) // composing track, not loop
                        pformStaffEdit.SetTrackShow(iTrack, false);
                    else
                    {
                        // Composing a Sample Loop
                        //
                        ITrack pTrack = LoopMgr.TrackOfLoop(m_iLoopEdit);
                        // For a loop, the compose form is bound to the track while the staff shows
                        // the track-or-loop index from LoopMgr. The loop's own style replaces
                        // style 2 and is written to the track when it differs.
                        pformCompose.SetTrackOrLoop(iTrack);
                        TrkCompose.SetLoop(m_iLoopEdit);
                        int iTrackOrLoopG = LoopMgr.ITrackOrLoopOfLoop(m_iLoopEdit);
                        pformStaffEdit.SetTrackShow(iTrackOrLoopG, false);

                        if (iptStaffStyle == 2)
                            iptStaffStyle = TrkUtil.TrackStaffStyle1(pTrack);

                        if (iKindTrack == 1)
                            iptStaffStyle = 25;

                        if (iptStaffStyle != TrkUtil.TrackStaffStyle(iTrack))
                        {
                            TrkUtil.SetTrackStaffStyle(iTrack, iptStaffStyle, 0);
                        }
                    }

                    // The staff height counted is the multi-view height when one was computed.
                    if (cyStaff == 0)
                        cyTrackSliceStaffBelow = UiCtrl.GetCtrlHeight(pformStaffEdit);
                    else
                        cyTrackSliceStaffBelow = cyStaff;

                    pixelsLeft -= UiCtrl.GetCtrlHeight(pformCompose) + cyTrackSliceStaffBelow;

                    if (pformNotes != null) pixelsLeft -= UiCtrl.GetCtrlHeight(pformNotes);

                    if (pformKeyboardWindow != null)
                    {
                        pformKeyboardWindow.SetHeight();
                        pixelsLeft -= UiCtrl.GetCtrlHeight(pformKeyboardWindow);
                    }

                    if (fMview)
                    {
                        // In multi-view with no fitted staff height and several tracks, the core
                        // window gets no extra height.
                        if (cyStaff == 0 && cyComposer > 1)
                            pixelsLeft = 0;
                    }
                    else
                    {
                        // Shorten the staff view, one view at a time, until there's room.
                        while (pixelsLeft < 3 && pformStaffEdit.ViewCount() > 1)
                        {
                            // Each pass adds the current staff height back, removes the bottom
                            // view and subtracts the new height. For example, pixelsLeft -40 with
                            // a 300-pixel staff shrinking to 260 gives -40 + 300 - 260 = 0, still
                            // under 3, so another view goes if more than one remains.
                            pixelsLeft = UiCtrl.GetCtrlHeight(pformStaffEdit) + pixelsLeft;
                            pformStaffEdit.RemoveBottomView();
                            pixelsLeft = pixelsLeft - UiCtrl.GetCtrlHeight(pformStaffEdit);
                        }
                    }
                } /* MAIN EDITOR */

                // Track automation (window 19) is added when bit 0x17 is clear, no tablature is
                // shown, the add-in handler exists, no loop is being edited and more than 33
                // pixels remain; PIXELS_HEIGHT_AUTOM (83) is then subtracted.
                if (!RegUtilAs.TestRegBit(0x17) && pformTrackTab == null &&
                    AddinMgr.g_handlerPmix != null && m_iLoopEdit == -1 && pixelsLeft > (30 + 3))
                {
                    pformMixerAutomation = (Autom)FormOf(19);
                    pixelsLeft = pixelsLeft - PIXELS_HEIGHT_AUTOM;
                }

                // The staff, piano roll and tablature editors add core field flag 0x1000, as
                // ShowPage does for any track that is not kind 2.
                flags |= 0x1000;
                if (!m_fRelayoutExistingPage)
                    g.Core.ShowFields(flags);

                if (g.Core.SetMixrHeight(pixelsLeft))
                    flagsResult |= FSPR_FormsResized;

                // Forms are added in order: core window, automation, then the editor and its
                // companions, with the keyboard last.
                if (!m_fRelayoutExistingPage)
                {
                    MDI.AddForm(g.Core);
                    if (pformMixerAutomation != null)
                    {
                        pformMixerAutomation.AddCtrl(iTrack);
                        MDI.AddForm(pformMixerAutomation);
                    }

                    if (pformTrackRoll != null)
                    {
                        MDI.AddForm((IAddins.IAsEditForm)pformTrackRoll);
                        urlHelp = "proll";
                        miViewMenuCheck = g.MDI.ViewMenu_PianoRoll;
                    }
                    else if (pformTrackTab != null)
                    {
                        MDI.AddForm(pformTrackTab);
                        miViewMenuCheck = g.MDI.ViewMenu_Tablature;
                        urlHelp = "Tablat";
                    }
                    else
                    {
                        MDI.AddForm(pformStaffEdit);
                        if (pformNotes != null)
                        {
                            if (pformCompose != null)
                                pformCompose.UpdateTabs(2, 2);
                            MDI.AddForm(pformNotes);
                        }

                        MDI.AddForm(pformCompose);
                        urlHelp = "notes";
                        if (iptStaffStyle == 25 || iptStaffStyle == 26)
                            urlHelp = "perc";
                    }

                    if (pformKeyboardWindow != null) MDI.AddForm(pformKeyboardWindow);
                }
            }
            else if (iKindTrackTmp == 1)
            {
                // Rhythm path: the piano roll was chosen above, since a kind 1 track always
                // selects it outside loop editing.
                int cyRoll;
                int cyRollBelowStaff;
                cyRoll = ((Control)pformTrackRoll).Height;
                pformTrackRoll.SetTrackShow(iTrack, false);
                cyRollBelowStaff = ((Control)pformTrackRoll).Height;
                if (cyRoll != cyRollBelowStaff)
                    flagsResult |= FSPR_FormsResized;

                pixelsLeft -= cyRollBelowStaff;
                // Here track automation needs more than PIXELS_HEIGHT_AUTOM pixels to be added.
                if (!RegUtilAs.TestRegBit(0x17) &&
                    AddinMgr.g_handlerPmix != null && pixelsLeft > PIXELS_HEIGHT_AUTOM)
                {
                    pformMixerAutomation = (Autom)FormOf(19);
                    pixelsLeft = pixelsLeft - PIXELS_HEIGHT_AUTOM;
                }

                flags |= 0x1000;
                if (!m_fRelayoutExistingPage)
                    g.Core.ShowFields(flags);

                if (g.Core.SetMixrHeight(pixelsLeft))
                    flagsResult |= FSPR_FormsResized;

                if (!m_fRelayoutExistingPage)
                {
                    MDI.AddForm(g.Core);
                    if (pformMixerAutomation != null)
                    {
                        pformMixerAutomation.AddCtrl(iTrack);
                        MDI.AddForm(pformMixerAutomation);
                    }

                    MDI.AddForm(pformTrackRoll);
                    urlHelp = "rhythm";
                }
            }
            else
            {
                // Audio path: in multi-view the track count is passed to SetTrackShow, and the
                // space is recomputed before the wave form's height is subtracted.
                int cyWave;
                int iTrackVis = fMview ? cyComposer : 0;
                cyWave = ((Control)pformTrackWave).Height;
                pformTrackWave.SetTrackShow(iTrack, false, iTrackVis);
                cyview = ((Control)pformTrackWave).Height;
                if (fMview)
                    pixelsLeft =
                        YPixelsLeftAfterHelp(
                            SCREEN_FRACTION_FOR_HELP_VIEW_MVIEW_SCROLL);

                pixelsLeft -= cyview;
                if (cyWave != cyview)
                    flagsResult |= FSPR_FormsResized;

                // More than 333 pixels left adds 0x04 and 0x10 to the core field flags.
                if (pixelsLeft > 3 * 111)
                    flags |= (0x04 | 0x10);

                if (!RegUtilAs.TestRegBit(0x17) && AddinMgr.g_handlerPmix != null && pixelsLeft > PIXELS_HEIGHT_AUTOM)
                {
                    pformMixerAutomation = (Autom)FormOf(19);
                    pixelsLeft = pixelsLeft - PIXELS_HEIGHT_AUTOM;
                }

                if (!m_fRelayoutExistingPage)
                    g.Core.ShowFields(flags);

                if (g.Core.SetMixrHeight(pixelsLeft))
                    flagsResult |= FSPR_FormsResized;

                if (!m_fRelayoutExistingPage)
                {
                    MDI.AddForm(g.Core);
                    if (pformMixerAutomation != null)
                    {
                        pformMixerAutomation.AddCtrl(iTrack);
                        MDI.AddForm(pformMixerAutomation);
                    }

                    MDI.AddForm(pformTrackWave);
                    urlHelp = "audio";
                    miViewMenuCheck = g.MDI.ViewMenu_AudioEditor;
                }
            }

            // CanShowPage turns the key target back on when the Composer is left with the staff
            // editor visible.
            Kybd.EnableKeyTarget(false);

            // The menu checks show whether the optional forms were actually included.
            g.MDI.ViewMenu_NoteProperties.Checked = pformNotes != null;
            g.MDI.ViewMenu_TrackAutomation.Checked = pformMixerAutomation != null;
        }

        /// <summary>
        /// Same test the help methods above make inline: both the web wrapper and the browser form
        /// must exist.
        /// </summary>
        private static bool HelpHasWeb()
        {
            return (m_webCls != null && m_pformHelpWeb != null);
        }

    }
}
