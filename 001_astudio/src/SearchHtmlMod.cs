using Microsoft.VisualC;
using System;
using System.IO;
using System.Windows.Forms;
using AsBase;
using AsNative;


namespace astudio
{
    /// <summary>
    /// Static helper that searches the built-in and local help pages for one text, keeps the hits
    /// in a shared list, and opens the hit the user picks.
    /// </summary>
    public sealed class SearchHtmlMod
    {
        /// <summary>
        /// One search hit. iTab of -1 opens the topic in a separate help window; any other value
        /// first selects that tab and shows the topic inside it.
        /// </summary>
        struct searchResultType
        {
            public string filename;      // Short filename only, no path and no .htm extension
            public string strSection;    // tag that indicates a specific section within the file
            public string strTopic;      // topic text to show for this search result
            public short iTab;           // iTab for the appropriate tab
            public bool fEmbeddedHtml;   // TRUE if from an embedded topic, not local HTML file
        }

        // Track kinds as returned by TrkUtil.TrackKind()
        private const int TRACK_KIND_NOTES = 0;
        private const int TRACK_KIND_PERCUSSION = 1;
        private const int TRACK_KIND_AUDIO = 2;

        // Registry bits
        private const int REGB_DEFAULT_INSTRUMENT_VIEWER = 7;
        private const int REGB_EXTERN_HELP = 161;


        /// <summary>
        /// Only the first m_cSearchResult entries are valid. Starting a new search resets the count
        /// but not the array, so old entries stay until new hits overwrite them.
        /// </summary>
        static private searchResultType[]  m_rgSearchResult = null;
        static private int m_cSearchResult = 0;             // Number of search results (length of rgSearchResult so far)
        static private string m_strSearchFor;               // Text we are looking for now
        static private string m_strSearchPrev;              // Default Find value for next dialog
        static private int m_iTopicPrev;                    // PrevTopic for next dialog
        /// <summary>
        /// Set by SearchHtmlCancel and polled between files and between hits, so a search stops at
        /// the next check rather than at once.
        /// </summary>
        static private bool m_fCancelSearch = false;


        public static void ShowSearchDialog()
        {
            // Cleared before the dialog opens, so a cancel from an earlier search cannot suppress
            // the topic picked this time.
            m_fCancelSearch = false;
            DlgSearch dlg = new DlgSearch();
            int iTopic = dlg.ShowDlg(m_strSearchPrev, m_cSearchResult, m_iTopicPrev);
            // A negative iTopic means no topic was chosen.
            if (!m_fCancelSearch && iTopic >= 0)
                SearchHtmlShowTopic(iTopic);

            // Stored even when negative or cancelled; the next dialog receives it as its previous
            // topic.
            m_iTopicPrev = iTopic;
        }


        public static void SearchHtmlCancel()
        {
            m_fCancelSearch = true;
        }


        /// <summary>
        /// Returns the number of hits. Results are listed in the order the files are searched
        /// below, so reordering these calls reorders the list.
        /// </summary>
        public static int SearchHtml(string strSearch)
        {
            m_strSearchFor = strSearch;
            m_strSearchPrev = strSearch;

            // Start with empty list
            m_cSearchResult = 0;


            // Search the embedded HTML documents

            string filename;
            string strTopicPrefix;

            strTopicPrefix = "Help/Tutorials (How do I ...)";
            filename = "help2";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "Help/Common questions";
            filename = "help1";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            // With an empty prefix, topics from this page read ": label".
            strTopicPrefix = "";
            filename = "audioLab";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "Help/Connections";
            filename = "connect";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "Help/Terminology";
            filename = "miditerm";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "View/Mixer";
            // The last number is the tab index used when showing the topic; -1 means a separate
            // help window.
            filename = "rec";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 0, true);

            strTopicPrefix = "View/Options";
            filename = "options";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 6, true);

            strTopicPrefix = "View/Composer (audio)";
            filename = "audio";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 1, true);

            strTopicPrefix = "View/Composer (staff)";
            filename = "notes";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 1, true);

            strTopicPrefix = "View/Composer (percussion)";
            filename = "perc";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 1, true);

            strTopicPrefix = "View/Composer (rhythm)";
            filename = "rhythm";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 1, true);

            strTopicPrefix = "View/Composer (piano roll)";
            filename = "proll";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 1, true);

            strTopicPrefix = "View/Composer (staff Chord Builder)";
            filename = "chordbuild";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 1, true);

            strTopicPrefix = "Lyrics Editor";
            filename = "editlyr";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "Filters";
            filename = "filter";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "Audio Sampling";
            filename = "sampedit";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "Audio Sampling";
            filename = "samphelp";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "View/Metronome";
            filename = "met";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, 4, true);

            strTopicPrefix = "View/Synthesizers/Test MIDI Connections";
            filename = "midiTest";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "View/Synthesizers/Create Patch Library";
            filename = "patch";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);

            strTopicPrefix = "Patch Libraries";
            filename = "plib";
            SearchHtmlContent(RsrcUtl.HtmlFileContent(filename), filename, strTopicPrefix, -1, true);


            // Search the embedded HTML pages

            SearchEmbeddedHtmlFile("sync", "View/Latency", 5);
            SearchEmbeddedHtmlFile("ptool", "View/Performer", -1);
            SearchEmbeddedHtmlFile("SndMod", "View/Performer/Sound Module", -1);
            SearchEmbeddedHtmlFile("WdShift", "View/Performer/Note Converter", -1);
            SearchEmbeddedHtmlFile("wdRnd", "View/Performer/Random Note", -1);
            SearchEmbeddedHtmlFile("wdRhy", "View/Performer/Rhythm", -1);
            SearchEmbeddedHtmlFile("intro", "Help/Getting Started", -1);
            SearchEmbeddedHtmlFile("songlink", "Help/Links", -1);
            SearchEmbeddedHtmlFile("synths", "View/Synthesizers", -1);
            SearchEmbeddedHtmlFile("tablat", "View/Tablature", -1);
            SearchEmbeddedHtmlFile("Catalog", "View/Catalog", -1);

            // Search the local HTML pages

            SearchHtmlFile("prsheet", "File/Print", -1);
            SearchHtmlFile("Chord1", "Practice/Chords", -1);
            SearchHtmlFile("CopyMe", "Practice/Copy Me", -1);
            SearchHtmlFile("dictharm", "Practice/Ear training/Dictation", -1);
            SearchHtmlFile("dicttime", "Practice/Timing/Dictation", -1);
            SearchHtmlFile("EarChord", "Practice/Ear training/Chord", -1);
            SearchHtmlFile("earint", "Practice/Ear training/Interval", -1);
            SearchHtmlFile("EarVoice", "Practice/Ear training/Voice ", -1);
            SearchHtmlFile("Timing", "Practice/Timing/Drill", -1);
            SearchHtmlFile("Time1", "Practice/Timing/Dictation", -1);
            SearchHtmlFile("pmix", "View/Track Automation", -1);
            SearchHtmlFile("WdArp", "View/Performer/Arpegio", -1);
            SearchHtmlFile("WdCtrl", "View/Performer/MIDI Controller", -1);
            SearchHtmlFile("WdStaff", "View/Performer/Staff", -1);
            SearchHtmlFile("WdHarm", "View/Performer/Harmonize", -1);
            SearchHtmlFile("WdSwitch", "View/Performer/MIDI Switch", -1);
            return m_cSearchResult;
        }




        /// <summary>
        /// iTopic must be below m_cSearchResult. Higher indexes can return a stale topic from an
        /// earlier search or go past the array.
        /// </summary>
        static public string SearchResultTopic(int iTopic)
        {
            if (!string.IsNullOrEmpty(m_rgSearchResult[iTopic].strTopic))
                return m_rgSearchResult[iTopic].strTopic;

            return "";
        }



        /// <summary>
        /// Reads a help page from the local HTML folder and searches it. It records non-embedded
        /// results.
        /// </summary>
        static void SearchHtmlFile(string filename, string strTopicPrefix, int iTab)
        {
            // Search a specified HTML file

            string strFileInputHtml = PageMgr.FullyQualifiedUrl(filename);

         // NOTE: FullyQualifiedUrl() returns a "file://" URL, so strip the protocol to get a plain path.
            if (StrUtl.Left(strFileInputHtml, 7) == "file://")
                strFileInputHtml = StrUtl.Skip(strFileInputHtml, 7);

            // An empty path is skipped, and no result is recorded for it.
            if (!string.IsNullOrEmpty(strFileInputHtml))
            {
                string strFileContent = FileUtil.ReadToEnd(strFileInputHtml);
                SearchHtmlContent(strFileContent, filename, strTopicPrefix, iTab, false);
            }
        }


        static void SearchEmbeddedHtmlFile(string filename, string strTopicPrefix, int iTab)
        {
            // Search a specified embedded resource HTML file

            string strFileContent = RsrcUtl.HtmlFileContent(filename);
            SearchHtmlContent(strFileContent, filename, strTopicPrefix, iTab, true);  // true = from embedded HTML file
        }



        /// <summary>
        /// Opens the help for one search result. iTopic must be a valid index into the current
        /// results.
        /// </summary>
        static void SearchHtmlShowTopic(int iTopic)
        {
            // We want to show the Help for the iTopic-th entry in our SearchResult array
            if (m_rgSearchResult == null)
                return;

            int iTrack = 0;

            string filename = m_rgSearchResult[iTopic].filename;
            // Example: file "notes" with section "vel" gives "notes#vel"; with no section it is
            // just "notes".
            string strSection = filename;
            if (!string.IsNullOrEmpty(m_rgSearchResult[iTopic].strSection))
                strSection = filename + "#" + m_rgSearchResult[iTopic].strSection;

            // When this bit is set, every topic opens in a new window, and the track and viewer
            // prompts are skipped.
            if (RegUtilAs.TestRegBit(REGB_EXTERN_HELP))   // special option on hidden registry screen
                PageMgr.ShowHtmlHelpInNewWindow(strSection);
            else
            {
                // Some topics need a track of a particular kind to be active, and the staff and piano roll
                //  topics also need the matching instrument viewer.  Ask the user before changing either.
                string strRequiredViewer = "";
                bool fUseProll = false;
                int iTrackType = TRACK_KIND_AUDIO;

                // strRequiredViewer is appended to "This requires a", so "n Instrument" reads "an
                // Instrument" and " Piano Roll" reads "a Piano Roll". Keep the leading letter or
                // space.
                if (filename == "proll")
                {
                    fUseProll = true;
                    iTrackType = TRACK_KIND_NOTES;
                    strRequiredViewer = " Piano Roll";
                } 
                else if (filename == "notes")
                {
                    iTrackType = TRACK_KIND_NOTES;
                    strRequiredViewer = "n Instrument";
                }
                else if (filename == "audio")
                {
                    iTrackType = TRACK_KIND_AUDIO;
                    strRequiredViewer = "n audio";
                }
                else if (filename == "rhythm")
                {
                    iTrackType = TRACK_KIND_PERCUSSION;
                    strRequiredViewer = " Rhythm";
                }  

                // Only the topics above need a particular kind of track.

                if (strRequiredViewer != "")
                {
                    iTrack = Core.TrackActive();
                    // Track numbers start at 1; zero or less means there is no active track.
                    if ( (iTrack <= 0) || (TrkUtil.TrackKind(iTrack) != iTrackType))
                    {
                        // First see if there is even a track of that type
                        int iTrackSearch;
                        int iFirstTypedTrack = 0;
                        // g_fHideTrack1 is added as a number: when it is 1, track 1 is skipped.
                        // The last track is included.
                        for (iTrackSearch = SeqMgr.g_fHideTrack1 + 1; iTrackSearch <= g.Tracks.Count(); iTrackSearch++)
                        {
                            if (TrkUtil.TrackKind(iTrackSearch) == iTrackType)
                            {
                                iFirstTypedTrack = iTrackSearch;
                                break;
                            }
                        }

                        // We have one of the right type.  Ask if it's OK to make one active(iFirstTypedTrack)
                        //  Or if we don't have one, ask if we can add one.
                        string strPrompt = "This requires a" + strRequiredViewer + " track.\r\n";
                        if (iFirstTypedTrack > 0)
                        {
                            strPrompt += "Do you want to make a track of that kind active now?";
                            DialogResult iDlgReturn = ErrMgr.MsgPromptStr(strPrompt, MessageBoxButtons.OKCancel);
                            // Cancel abandons the whole request, and the topic is not shown.
                            if (iDlgReturn == DialogResult.Cancel)
                                return;

                            g.Core.SetTrackActive(iFirstTypedTrack);
                        }
                        else
                        {
                            strPrompt += "Is it OK to add a new track to your song now?";
                            DialogResult iDlgReturn = ErrMgr.MsgPromptStr(strPrompt, MessageBoxButtons.OKCancel);
                            // A failed insert also abandons the request without showing the topic.
                            if ((iDlgReturn == DialogResult.Cancel) || !SeqMgr.InsertTrack(iTrackType))
                                return;
                            // The return value is not used. The call only refreshes the
                            // active-track state after the insert.
                            Core.TrackActive();  // Just to update TrackActive variables
                            if (iTrackType == TRACK_KIND_PERCUSSION)
                                TrkUtil.EnsureTrackHasDrums(Core.TrackActive());
                        }
                    }

                    // The second step is to ask about changing staff vs piano roll if that is needed
                    // Note: We're only doing this for one common change.
                    if ((iTrackType == TRACK_KIND_NOTES) &&  (fUseProll != RegUtilAs.TestRegBit(REGB_DEFAULT_INSTRUMENT_VIEWER)))
                    {
                        string strPrompt = "This requires changing the default viewer between Staff and Piano Roll.\r\n";
                        strPrompt += "Is that OK?";
                        DialogResult iDlgReturn = ErrMgr.MsgPromptStr(strPrompt, MessageBoxButtons.OKCancel);
                        if (iDlgReturn == DialogResult.Cancel)
                            return;

                        int iDefaultInstrumentView = 0;  // force using staff when coming from another tab
                        if (fUseProll)
                            iDefaultInstrumentView = 1;    // change to piano roll

                        PageMgr.InstrumentViewerClick((ushort)iDefaultInstrumentView);  // Change the viewer type    
                    }
                }

                //  Step 3:  Show the actual topic
                if (m_rgSearchResult[iTopic].iTab != -1)
                {
                    // Embedded HTML.  Change to the appropriate tab and display the correct topic
                    PageMgr.ShowPageIfNotActive(m_rgSearchResult[iTopic].iTab);
                    PageMgr.BookShowUrl(strSection, 0);
                }
                else
                {
                    // Stand-alone HTML file.   We can share the help browser
                    PageMgr.ShowHtmlHelpInNewWindow(strSection);
                }
            }
        }


        /// <summary>
        /// Adds a result for each section of strFileContent that contains m_strSearchFor. A section
        /// is found from the last name=" anchor at or before the hit. Repeated hits in the same
        /// section give one result.
        /// </summary>
        static void SearchHtmlContent(string strFileContent, string filename, string strTopicPrefix, int iTab, bool fEmbeddedHtml)
        {
            // Search specified HTML file for m_strSearchFor

            PageMgr.MyDoEvents();  // See if there is any keyboard input telling us to cancel

            if (m_fCancelSearch)
                return;  // Got a request to cancel

            int iName;        // position of <a name= in HTML
            string strName;   // See if we have a name tag for the section we are looking at
            string strLabel;  // See if we have a topic label after the header.
            bool fInSection;  // Are OK to add result even if there's no section?
            const string strA = "name=\"";


            int iH2 = -1;

            // Starts true, so the first hit outside any named section is still recorded.
            fInSection = true;

            PageMgr.MyDoEvents();  // See if there is any keyboard input telling us to cancel

            if (m_fCancelSearch)
                return;  // Got a request to cancel

            do
            {
                // Search resumes one character after the previous hit, so overlapping matches are
                // found. Case is ignored using ordinal comparison.
                iH2 = strFileContent.IndexOf(m_strSearchFor, iH2 + 1, StringComparison.OrdinalIgnoreCase);

                if (iH2 < 0)
                    break;


                // Look for section header with a name tag ("<a name=") before this search result

                int iLimit = -1;
                int iLength;
                const string strEnd = "<";

                strName = "";
                strLabel = "";
                // Each hit rescans the anchors from the start of the file. The last anchor
                // starting at or before the hit wins, and iLimit is left on its closing quote.
                iName = strFileContent.IndexOf(strA, 0, StringComparison.OrdinalIgnoreCase);
                // If there is no anchor (-1) or the first anchor lies after the hit, strName stays
                // empty.
                if (iName <= iH2)
                {
                    while (iName >= 0)
                    {
                        iLimit = strFileContent.IndexOf("\"", iName + strA.Length, StringComparison.CurrentCultureIgnoreCase);
                        if (iLimit >= 0)
                        {
                            strName = StrUtl.Mid(strFileContent, iName + strA.Length, iLimit - iName - strA.Length);
                            
                        }

                        iName = strFileContent.IndexOf(strA, iName + 1, StringComparison.OrdinalIgnoreCase);

                        if (iName > iH2)
                            break;
                    }
                }


                // We found a section named in the current header.
                // Find the label (next section delimited with <>) for the header.

                if (!string.IsNullOrEmpty(strName))
                {
                    if (iLimit <= 0)
                        iLimit = 0;

                    iLength = strFileContent.IndexOf(strEnd, iLimit);
                    // A label is taken only when a '<' follows the anchor's closing quote.
                    if (iLength > iLimit)
                    {
                        // +2 skips the closing quote and the '>'. Example: in <a
                        // name="mix">Mixer</a> the label is "Mixer".
                        strLabel = StrUtl.Mid(strFileContent, iLimit + 2, iLength - iLimit -2);
                    }
                    fInSection = true;  // OK to give search result even if we are not in a section
                }
                else if (!fInSection)
                {
                    // Would like to skip if not in a section, but MANY of the HTML pages are just broken down by blank lines without <a name= tags
                    PageMgr.MyDoEvents();  // See if there is any keyboard input telling us to cancel
                    // continue goes straight to the loop condition, so cancel is still checked.
                    continue;
                }


                // Check if we are reporting a repeated filename + section (all blank lines are the same section, for example)
                if ((m_cSearchResult > 0) && (m_rgSearchResult[m_cSearchResult - 1].filename == filename) && (m_rgSearchResult[m_cSearchResult - 1].strSection == strName))
                    fInSection = false;
                else
                {
                    // Replace previous result if it's for the same filename and section is ""
                    if ((m_cSearchResult > 0) && (m_rgSearchResult[m_cSearchResult - 1].filename == filename) && (m_rgSearchResult[m_cSearchResult - 1].strSection == ""))
                    {
                        --m_cSearchResult;
                    }


                    // Add another search result
                    Array.Resize<searchResultType>(ref m_rgSearchResult, m_cSearchResult + 1);

                    m_rgSearchResult[m_cSearchResult].filename = filename;
                    m_rgSearchResult[m_cSearchResult].iTab = (short)iTab;
                    m_rgSearchResult[m_cSearchResult].fEmbeddedHtml = fEmbeddedHtml;
                    m_rgSearchResult[m_cSearchResult].strSection = strName;
                    // Example: prefix "View/Mixer" and label "Mixer" give "View/Mixer: Mixer".
                    m_rgSearchResult[m_cSearchResult].strTopic = (strTopicPrefix + ": " + strLabel);

                    ++m_cSearchResult;
                }

                PageMgr.MyDoEvents();  // See if there is any keyboard input telling us to cancel

            } while (!m_fCancelSearch);

            return;
        }
    }
}
