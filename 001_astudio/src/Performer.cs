using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using AsNative;
using AsBase;
using IAddins;

namespace astudio
{
	public partial class Performer : IAsEditForm
	{
		// PToolbar handling
		public static string SZ_progDir = "progDir";
		private static string FILE_ID = "Anvil Studio Program 1.00";
		private static int NULL_LINK = -1;
		private static sbyte INTERNAL_TOOL = -1;
		private static int PTOOL_KIND_Kybd = 0;
		private static int PTOOL_KIND_SndModule = 1;
		private static int PTOOL_KIND_Shift = 2;
		private static int PTOOL_KIND_Random = 3;
		private static int PTOOL_KIND_Rhythm = 4;
		private static int PTOOL_KIND_MidiLoop = 5;
		private static int PTOOL_KIND_MAX = PTOOL_KIND_MidiLoop;
		private static string m_progDir = "";
		private static string m_progFilename;
		private static string m_progDirLoaded;
		private static string m_progFilenameLoaded;
		private static bool m_fHidePtoolHelp = false;
		private static Performer m_pformActive = null;
		private static Rectangle m_rcToolPalette;
		private static Rectangle m_rcToolsRun;
		private static PtoolSet m_wsDesign;
		private static PtoolSet m_wsRun;
		private static XToolEntry[] m_rgXTool;
		private static int m_cXTools;
		private static Point[] m_rgPt;
		private static int m_cPt;
		private static sbyte[] m_rgNoteTag;
		private static Link[] m_rgLink;
		private static int m_cLinks;
		private static int m_iXToolCur;
		private static bool m_fRunning;
		private static bool m_fStopping;
		private static short m_iTrackRtas; // Track of 1st Sound Module that is VSTi or ReWire
		private static bool m_fReportedErrRtas;
		private static int m_xToolbarLines;
		private static int m_yToolbarLines;
		private static int m_xMouseDown;
		private static int m_yMouseDown;
		private static int m_iWidDesign;
		private static int m_iWidDesignPrev;
		private static int m_iWidPopup;
		private static int m_iWherePopup;
		private static int m_iWidSrc;
		private static int m_iWhereSrc;
		private static bool m_fModified = false;
		private static int m_xLinkPrev;
		private static int m_yLinkPrev;
		private static int m_xDragPrev;
		private static int m_yDragPrev;
		private static int m_cToolsPerColumn;
		private static string m_fullpath;
		private static bool m_fInHideHelp = false;
		private static int m_cTracks;
		private static int m_iChanNextAlloc; // allocate tracks to the performer on round robin basis
		private static string m_comments;
		private static bool m_fIgnoreMidiEvents;
		private static int m_iStack; // reentrance depth
		private static int m_msecLastEventCheck;
		private static bool m_fModal = false;
		private static int m_iContextDispatch;

		//==============================
		// PUBLIC Functions -- PToolBar performer
		// These functions are all in logical alphabetical order by the first point of use.
		//==============================

		public static Performer Active()
		{
			return m_pformActive;
		}

		public static bool IsActive()
		{
			return (m_pformActive != null);
		}

		public static bool HidePtoolHelp()
		{
			return m_fHidePtoolHelp;
		}

		public static string ProgDir()
		{
			return m_progDir;
		}

		public static string ProgFilename()
		{
			return m_progFilename;
		}

		public static string ProgDirLoaded()
		{
			return m_progDirLoaded;
		}

		public static string ProgFilenameLoaded()
		{
			return m_progFilenameLoaded;
		}

		public static bool ProgFileNeedsAName()
		{
			if (string.IsNullOrEmpty(m_progFilename))
				SetProgFilePath(SeqMgr.CreateUntitledFileInFolder(m_progDir, PageMgr.SZ_prg));
			return true;
		}

		public static void AddTool(IPtool ptool)
		{
			int iWid = AllocWid(ref m_wsDesign);
			m_wsDesign.rgWid[iWid].instTool = ptool;
			// Palette tools are placed in columns 40 px apart. Example: with 6 per column, widget
			// 7 goes at x = 1*40 + 7 = 47 and y = 1*40 + 35 = 75. m_cToolsPerColumn must not be 0
			// here.
			m_wsDesign.rgWid[iWid].x = (short)((iWid / m_cToolsPerColumn) * 40 + 7);
			m_wsDesign.rgWid[iWid].y = (short)((iWid % m_cToolsPerColumn) * 40 + 35);
			m_wsDesign.rgWid[iWid].iXTool = (sbyte)m_iXToolCur;
			if (m_iXToolCur == -1)
				m_wsDesign.rgWid[iWid].iClass = (sbyte)iWid;
			else
				m_wsDesign.rgWid[iWid].iClass = (sbyte)(iWid - m_rgXTool[m_iXToolCur].iDesign1st);
		}

		// Called from our form when we are closing or being replaced.
		// Also called from QuerySaveAll in case we are living in MDI mode.
		public static bool QuerySave()
		{
			// While the Hide Help toggle reshows the page, no save prompt is shown. Cancel, or a
			// failed save, returns false and the caller does not go ahead.
			if (!m_fInHideHelp && m_fModified)
			{
				DialogResult result = ErrMgr.MsgPromptStr("Do you want to save changes to your Performace program?", MessageBoxButtons.YesNoCancel);
				if (result == DialogResult.Cancel)
					return false;
				if (result == DialogResult.Yes)
				{
					if (!SaveProg(m_fullpath))
						return false;
				}
				m_fModified = false;
			}
			return true;
		}

		// Send an event to all the tools that are linked to the source is feeding.
		// Performer has nothing to do with MIDI events, so shouldn't know anything about channels
		// and synthesizers.
		public static void OutEvent(int iWidSrc, int hChan, int ticks, int evkind, int iParm1, int iParm2)
		{
			PtoolEntry[] rgWid;
			int iLinkCur;
			int cLinks;
			System.Exception exc = null;

			// Counts how deep OutEvent calls are nested. A tool's InEvent can call OutEvent again,
			// so linked tools that feed each other recurse; past 100 levels the run is asked to
			// stop.
			m_iStack += 1;
			if (m_iStack > 100)
			{
				ErrMgr.MsgWarning(293); // A sound module loopback was detected and performance was stopped.
				m_pformActive.ToggleRunState();
			}

			// The try block guarantees the depth count is undone even when a tool throws, so a
			// stop that was put off can still take place.
			try
			{
				// check for events pending
				if (Environment.TickCount - m_msecLastEventCheck > 50)
				{
					m_msecLastEventCheck = (int)Environment.TickCount;
					PageMgr.MyDoEvents();
				}

				// How many links are we going to have to send this event to?
				rgWid = m_wsRun.rgWid;
				cLinks = rgWid[iWidSrc].cLinks;

				if (cLinks > 0)
				{
					// Find the first link.
					iLinkCur = rgWid[iWidSrc].iLinkFirst;
					while (true)
					{
						int iWidDst = m_rgLink[iLinkCur].iWidDst;
						// Once stopping, no more events go out to tools, so the nested calls
						// finish without producing more sound.
						if (m_fStopping) // if shutting down, don't invoke InEvent, which does audio
							break; // fix for #1424
						m_wsRun.rgWid[iWidDst].instTool.InEvent(hChan, ticks, evkind, iParm1, iParm2);

						// A source can link to multiple destinations. Since we can't distribute
						// multiple links in the linked list, we just find the next link record
						// with the same iWidSrc. Remember that we don't terminate the
						// linked list.
						//
						if (cLinks >= 2)
						{
							--cLinks;
							while (true)
							{
								if (! NextLink(ref iLinkCur))
									ErrMgr.DebugAssertFalseUlc(1496);
								if (m_rgLink[iLinkCur].iWidSrc == iWidSrc)
									break; // leaving this inner structure continues the outer one
							}
							continue;
						}
						break;
					}
				}
			}
			catch (System.Exception exc2) {
				exc = exc2;
				LogUtil.LogExceptionUlc(7382, exc);
			}

			m_iStack -= 1;
			// A stop asked for while events were still nested only sets m_fStopping; the outermost
			// call then completes the stop here, once the depth is back to zero.
			if (m_fStopping && m_iStack == 0)
			{
				m_fStopping = false;
				m_pformActive.ToggleRunState();
			}
		}

		public static void Modified()
		{
			m_fModified = true;
		}

		// Called by Performer or Windows MIDI INPUT events
		public static void HandleMidiEvent(int msecEvent, int evkind, int iParm1, int iParm2)
		{
			if (m_rgNoteTag != null)
			{
				m_msecLastEventCheck = (int)Environment.TickCount;

				int iWid;
				PtoolEntry[] rgWid;
				int iParm0;
				bool fBeenThere;

				// if note-on, update note tag
				if (evkind == EV.NOTE_ON)
				{
					// The uint cast sends negative values past 127 as well, so a single check
					// covers both ends of the note range 0..127.
					if ((uint)iParm1 > 127)
						goto breakout;
					// The note tag counts 0..255 and then wraps. m_rgNoteTag is sbyte, so tags
					// from 128 to 255 are stored as negative numbers.
					Module1.jsv = Module1.jsv + 1;
					if (Module1.jsv > 255)
						Module1.jsv = 0;
					m_rgNoteTag[iParm1] = (sbyte)Module1.jsv;
				}

				// Ignore events created by us in response to GUI-event (e.g. note-on lit from keyboard)
				if (m_fIgnoreMidiEvents)
					goto breakout;

				// Ignore real Midi events if we are not perforning any tools because this either
				// hinders our ability to set values (e.g. from the dialog box) or interferes with determining
				// the current note range when placing a sound module into the Performer.
				if (!m_fRunning)
				{
					if (evkind == EV.NOTE_ON)
					{
						if (DlgSndModProps.DlgSndModPropsVisible() != null)
							DlgSndModProps.DlgSndModPropsVisible().HandleMidiNoteOn(iParm1);
						else
						{
							// Events are ignored while the warning box is up, so notes arriving
							// during that time do not stack up more warnings.
							m_fIgnoreMidiEvents = true;
							ErrMgr.MsgWarning(295); // "The Performer is not making sounds. Click the Run button to start performing."
							m_fIgnoreMidiEvents = false;
						}
					}
					goto breakout;
				}

				// Otherwise cook the parms, if needed, then route the event.
				if (iParm1 < 0 || iParm1 > 127)
					iParm1 = 0;
				// Packs the note tag into the upper byte and the note into the lower byte.
				// Example: tag 5 with note 60 gives (5 << 8) | 60 = 1340. A negative sbyte tag
				// extends its sign into the upper bits.
				iParm0 = (m_rgNoteTag[iParm1] << 8) | iParm1;

				// For each tool that loops input to output, loop input to output
				iWid = -1;
				fBeenThere = false;
				if (NextPtool(ref iWid))
				{
					do
					{
						rgWid = m_wsRun.rgWid;
						// Only tools flagged LOOPABLE receive live MIDI input; if none exist, the
						// warning below is shown for every event.
						if ((rgWid[iWid].flags & PFLAG.LOOPABLE) != 0)
						{
							rgWid[iWid].instTool.InEvent(iParm0, msecEvent, evkind, iParm1, iParm2);
							fBeenThere = true;
						}
					}
					while (NextPtool(ref iWid));
					if (fBeenThere)
						goto breakout;
				}

				// None of the tools takes MIDI input, so tell the user.
				ErrMgr.MsgWarning(294); // "There are no MIDI input devices that are sending events to the Performer."

			breakout:;
			}
		}

		public static void PToolContextMenuHandler(int Index)
		{
			// The index is stored plus one so that 0 can mean "nothing pending" while menu item 0
			// can still be dispatched.
			m_iContextDispatch = Index + 1; // felt better to have a flag than to test for zero, since there can apparently be a zero case
			// The menu is handled on the next timer tick instead of now, so its handler runs
			// outside the menu's own message processing.
			Core.SetTimerHook(TIMER_HOOK_PERFORMER); // if we service the context menu now, it will create a reentrance issue. So delay
		}

		public static void FileOpenProgram(string pathOpen)
		{
			if (WarnIfRunning())
				return;
			IgnoreMouseUp();

			// Ask the user if we're about to lose code changes.
			if (QuerySave())
			{
				// Prompt for a prog if one wasn't specified.
				if (!(string.IsNullOrEmpty(pathOpen)))
					DoOpenProg(pathOpen);
				else if (PageMgr.PromptPathProg(ref pathOpen, 256))
					DoOpenProg(pathOpen);
			}
		}

		public static void DoOpenProg(string path)
		{
			string line = null;
			StreamReader stream = null;
			string strMajor = null;
			string strLine = null;
			string strAddin = null, strClass = null, strX = null, strY = null;
			string strSrc = null, strDst = null, strWhereSrc = null, strWhereDst = null;
			short cWidsNew = 0, cLinksNew = 0;
			short iClass = 0, xWid = 0, yWid = 0;
			short iWidSrc = 0, iWidDst = 0, iWhereSrc = 0, iWhereDst = 0;
			int iXTool;
			int iWid = -1;
			int iParm;
			object[] rgParms = null;
			// Maps widget positions in the file to the new run-set indices. The array is fixed at
			// 50, so a file with more widgets ends in an exception and goes down the error path.
			int[] rgiNew = new int[50];
			bool fEndProg;
			System.Exception exc = null;

			// Default initialization
			m_fModified = false;

			// Remove everything from the run set.
			UnloadProg();

			// Make the path we are loading into our m_progFilename and m_progDir variables.
			SetProgFilePath(path);

			// Add path to MRU
			MDI.RecentFileListAdd(path);

			// Read in the file a line at a time.
			try
			{
				stream = new StreamReader(m_fullpath);

				// 1) Read the ID.  If not found, this isn't an Anvil Perform file.
				line = stream.ReadLine();
				// The first line must be the quoted file ID; anything else is rejected as invalid
				// syntax.
				if (line != StrUtl.Quote(FILE_ID))
					goto pathBad;

				// 2) Read the widget and link counts.
				line = stream.ReadLine();
				if (! StrUtl.SplitString2(line, ref strMajor, ref strLine))
					goto pathBad;
				if (! Conv.ToInt16(strMajor, ref cWidsNew))
					goto pathBad;
				if (! Conv.ToInt16(strLine, ref cLinksNew))
					goto pathBad;

				// 3) Read the comments.
				m_comments = "";
				// Comment lines are read until an "EndComments" line. Running out of file before
				// that marker counts as a bad file.
				while (true)
				{
					line = stream.ReadLine();
					if (line == null)
						goto pathBad;
					if (line == "EndComments")
						break;
					if (string.IsNullOrEmpty(m_comments))
						m_comments = line;
					else
						m_comments = m_comments + "\r\n" + line;
				}

				// 4) Load the widgets.
				for (int i = 0; i < cWidsNew; ++i)
				{
					line = stream.ReadLine();
					if (! StrUtl.SplitString2(line, ref strMajor, ref strLine))
						goto pathBad;

					// Internal tools have no addin spec.
					if (strMajor == "-1")
					{
						iXTool = -1;
						if (! StrUtl.SplitString3(strLine, ref strClass, ref strX, ref strY))
							goto pathBad;
					}
					else
					{
						if (! StrUtl.SplitString4(strLine, ref strAddin, ref strClass, ref strX, ref strY))
							goto pathBad;
						// An addin path that contains "Willow" is cleared before lookup, so the
						// addin is then found by name alone.
						if (strMajor.IndexOf("Willow") >= 0)
							strMajor = "";
						iXTool = XToolOfAddin(AddinMgr.AddinOfPathDllAndName(strMajor, strAddin));
						if (iXTool == -1)
						{
							ErrMgr.MsgWarning1(418, strAddin); // path not found!
							goto pathBad;
						}
					}

					// Load the class and position.
					if (! Conv.ToInt16(strClass, ref iClass))
						goto pathBad;
					if (! Conv.ToInt16(strX, ref xWid))
						goto pathBad;
					if (! Conv.ToInt16(strY, ref yWid))
						goto pathBad;

					// A class of -1 means an empty slot; it maps to no widget, and -1 is recorded
					// for it in rgiNew.
					if (iClass == -1)
					{
						iWid = -1;
					}
					else
					{
						iWid = AddRunPtool(IDesignOfIClass(iXTool, iClass), xWid, yWid);
						iParm = 0;
						rgParms = null;

						// Load the body
						line = "";
						// Parameters may span several lines, and empty lines are skipped. The
						// array grows 16 at a time with one spare slot, so the "EndTool" marker
						// always fits; it is not counted in iParm.
						while (true)
						{
							if (string.IsNullOrEmpty(line))
							{
								line = stream.ReadLine();
								if (line == null)
									goto pathBad;
								continue;
							}
							strLine = GetParm(ref line);
							if ((iParm & 15) == 0)
								Array.Resize(ref rgParms, iParm + 17);
							rgParms[iParm] = strLine;
							if (strLine == "EndTool")
								break;
							++iParm;
						}
						if (! m_wsRun.rgWid[iWid].instTool.LoadProg(rgParms, iParm))
							goto pathBad;
					}

					rgiNew[i] = iWid;
				}

				// 5) Load the links.
				fEndProg = false;
				for (int iLink = 0; iLink < cLinksNew; ++iLink)
				{
					line = stream.ReadLine();
					// A file may list fewer links than its header says; an early "EndProg" ends
					// the link section without error.
					if (line == StrUtl.Quote("EndProg"))
					{
						fEndProg = true;
						break;
					}
					if (! StrUtl.SplitString4(line, ref strSrc, ref strDst, ref strWhereSrc, ref strWhereDst))
						goto pathBad;

					if (! Conv.ToInt16(strSrc, ref iWidSrc))
						goto pathBad;
					if (! Conv.ToInt16(strDst, ref iWidDst))
						goto pathBad;
					if (! Conv.ToInt16(strWhereSrc, ref iWhereSrc))
						goto pathBad;
					if (! Conv.ToInt16(strWhereDst, ref iWhereDst))
						goto pathBad;
					// Links in the file are written with their source as a widget slot index,
					// translated here through rgiNew. A source of -1 marks a deleted link, which
					// is skipped.
					if (iWidSrc != -1)
						AddLink(rgiNew[iWidSrc], rgiNew[iWidDst], -iWhereSrc, iWhereDst);
				}

				// The leftover one should be the END OF PROGRAM segment label.
				if (!fEndProg)
					line = stream.ReadLine();
				if ((line != StrUtl.Quote("EndProg")))
					goto pathBad;
				stream.Close();
				PageMgr.Dispose(stream);

				m_fModified = false;
				goto pathOk;
			}
			catch (Exception exc2)
			{
				exc = exc2;
				LogUtil.LogExceptionUlc(7332, exc);
				ErrMgr.MsgWarningEx(exc, m_fullpath);
				goto pathError;
			}

		pathBad:
			ErrMgr.MsgWarning(280); // Invalid syntax in performance program.
		pathError:
			if ((stream != null))
			{
				stream.Close();
				PageMgr.Dispose(stream);
			}

			// The act of loading the page shouldn't be marked as user modifications.
			m_fModified = false;

			// Load a default empty program instead.
			EmptyProg();
			return;

		pathOk:
			// Redraw
			m_pformActive.Refresh();
		}

		public static int AllocTrack()
		{
			// Set us up with a track
			m_cTracks += 1;

			// Ensure that there is a track for us here.
			if ((m_cTracks > g.Tracks.Count()))
				SeqMgr.InsertTrack(0);
			return m_cTracks;
		}

		public static int AllocChan()
		{
			int iChanNew;
			iChanNew = m_iChanNextAlloc;
			// Channels go round in turn from 0 to 15 and then wrap back to 0.
			m_iChanNextAlloc = ((m_iChanNextAlloc + 1) & 15);
			return iChanNew;
		}

		// For now, we don't use any Left/Right buttons at all. Note this also means
		// that we don't need to be especially concerned about icky-poo left/right conditions
		// that came about as a result of my OutEvent fix to give feedback from input->output.
		public static void IgnoreMouseUp()
		{
			m_xMouseDown = -1;
			m_iWidSrc = -1;
		}

		public static void StopProgram()
		{
			if (m_fRunning && m_pformActive != null)
				m_pformActive.ToggleRunState();
		}

		public static bool AssignSndMod(int iSynthParm, int iChan, int iBankProg, ref short iPort)
		{
			int iTrack;
			int iSynth = iSynthParm;
			iTrack = AllocTrack();

			// For a VSTi synth, a VSTi already on the track is kept, and the chosen one is set
			// only when the track has none; the output port is then started.
			if (!DXUtil.SynthIsVsti(iSynthParm))
			{
				TrkUtil.SetTrackSynth(iTrack, iSynthParm);
				iPort = (short)SynthMgr.PortOfSynth(iSynthParm);
			}
			else
			{
				iSynth = TrkUtil.TrackSynth(iTrack);
				if (!DXUtil.SynthIsVsti(iSynth))
				{
					TrkUtil.SetTrackSynth(iTrack, iSynthParm);
					iSynth = TrkUtil.TrackSynth(iTrack);
				}
				iPort = (short)SynthMgr.PortOfSynth(iSynth);
				SynthMgr.MidiOutStart(iPort);
			}

			TrkUtil.SetTrackChan(iTrack, iChan);

			// Only one sound module per run may use a VSTi or ReWire device. Later ones fail, with
			// a single warning per run.
			if (DXUtil.SynthIsVsti(iSynth) || RewireUtil.SynthIsRewireDev(iSynth))
			{
				if (m_iTrackRtas == -1)
					m_iTrackRtas = (short)iTrack;
				else
				{
					if (!m_fReportedErrRtas)
					{
						ErrMgr.MsgWarning0("Performer cannot assign more than a single Sound Module to a VSTi or ReWire device.\r\nThis restriction will be eliminated in a future version.");
						m_fReportedErrRtas = true;
					}
					return false;
				}
			}
			return SynthMgr.SetPortChanBankProg(iPort, iChan, iBankProg, false);
		}

		private static void SetProgFilePath(string fullpath)
		{
			string zzTempPath = null;
			m_fullpath = fullpath;
			BaseFileUtil.SplitPath(m_fullpath, ref m_progDir, ref m_progFilename, ref zzTempPath);
			Core.UpdateCaption();
		}


		private static bool WarnIfRunning()
		{
			// While a modal tool dialog is open, the form is brought to the front and the action
			// is refused.
			if (m_fModal)
			{
				m_pformActive.BringToFront();
				return true;
			}
			if (m_fRunning)
			{
				ErrMgr.MsgWarning(296); // You can't do that because hte Performer is running
				return true;
			}
			return false;
		}


		//==============================
		// PRIVATE Functions -- PToolBar performer
		//==============================

		private static int XofRunWid(int iWid)
		{
			return m_wsRun.rgWid[iWid].x + m_wsRun.xOrigin;
		}

		private static int YofRunWid(int iWid)
		{
			return m_wsRun.rgWid[iWid].y + m_wsRun.yOrigin;
		}

		private static void HiliteActivePtool(Graphics canvas)
		{
			bool fCreateGraphics = (canvas == null);

			if (fCreateGraphics)
			{
				if (m_pformActive == null)
					goto breakout;
				canvas = m_pformActive.CreateGraphics();
			}

			if (m_iWidDesign != m_iWidDesignPrev)
			{
				if (m_iWidDesignPrev != -1)
					UiDraw.RectFrame3D((canvas), 
						m_wsDesign.rgWid[m_iWidDesignPrev].x - 3, m_wsDesign.rgWid[m_iWidDesignPrev].y - 3,
						m_wsDesign.rgWid[m_iWidDesignPrev].x + 35, m_wsDesign.rgWid[m_iWidDesignPrev].y + 35,
						true, 3, (Pens.LightGray), (Pens.LightGray));

				if (m_iWidDesign != -1)
					SetCurToolName(m_wsDesign.rgWid[m_iWidDesign].instTool.ToolTipText());
			}
			if (m_iWidDesign != -1)
				UiDraw.RectFrame3D((canvas), 
					m_wsDesign.rgWid[m_iWidDesign].x - 3, m_wsDesign.rgWid[m_iWidDesign].y - 3,
					m_wsDesign.rgWid[m_iWidDesign].x + 35, m_wsDesign.rgWid[m_iWidDesign].y + 35,
					true, 3, (Pens.White), (Pens.DarkGray));
			m_iWidDesignPrev = m_iWidDesign;

			if (fCreateGraphics)
				PageMgr.Dispose(canvas);
		breakout:;
		}

		private static void SetCurToolName(string name)
		{
			if (m_pformActive != null)
				m_pformActive.CurToolName.Text = name;
		}

		private static bool NextPtool(ref int iWidCur)
		{
			// Moves to the next used widget slot; empty slots are skipped. Returns false and
			// resets iWidCur to -1 at the end, so a loop that starts from -1 can use it directly.
			if (iWidCur < m_wsRun.cWids - 1)
			{
				while (true)
				{
					++iWidCur;
					if (m_wsRun.rgWid[iWidCur].instTool == null)
					{
						if (iWidCur < m_wsRun.cWids - 1)
							continue;
						goto breakout;
					}
					break;
				}
				return true;
			}

		breakout:
			iWidCur = -1;
			return false;
		}

		private static bool NextLink(ref int iLinkCur)
		{
			// Works like NextPtool but for links: free links have iWidSrc -1 and are skipped.
			if (iLinkCur < m_cLinks - 1)
			{
				while (true)
				{
					++iLinkCur;
					if (IsLinkFree(iLinkCur))
					{
						if (iLinkCur < m_cLinks - 1)
							continue;
						goto breakout;
					}
					break;
				}
				return true;
			}

		breakout:
			iLinkCur = -1;
			return false;
		}

		private static int AllocWid(ref PtoolSet ws)
		{
			int iCur = 0;
			// The first free slot is reused. Otherwise the set grows by one and the new slot's
			// index equals the old count.
			if (iCur < ws.cWids)
			{
				do
				{
					if (IsPtoolFree(ws, iCur))
						goto pathWidFree;

					++iCur;
				} while (iCur < ws.cWids);

			}
			// no free widgets available, grow the set.
			ws.cWids = (short)(ws.cWids + 1);
			Array.Resize(ref ws.rgWid, ws.cWids);
			ws.rgWid[iCur].instTool = null;
			pathWidFree:
			return iCur;
		}

		private static int AllocLink()
		{
			int iCur = 0;

			if (iCur < m_cLinks)
			{
				do
				{
					if (IsLinkFree(iCur))
						goto pathLinkFree;

					++iCur;
				} while (iCur < m_cLinks);
			}

			// No free link, so grow the array by ten free links.
			m_cLinks += 10;

			Array.Resize(ref m_rgLink, m_cLinks);
			iCur = m_cLinks;
			if (iCur > m_cLinks - 10)
			{
				do
				{
					--iCur;
					m_rgLink[iCur].iWidSrc = -1;
				} while (iCur > m_cLinks - 10);
			}

		pathLinkFree:
			return iCur;
		}

		private static bool IsLinkFree(int iLink)
		{
			return ((m_rgLink[iLink].iWidSrc == -1));
		}

		private static bool IsPtoolFree(PtoolSet ws, int iWid)
		{
			return (ws.rgWid[iWid].instTool == null);
		}

		private static void RemoveRunPtool(int iWid)
		{
			int iLink;

			if (!IsPtoolFree(m_wsRun, iWid))
			{
				// The tool is disposed before its slot is cleared. Its links, incoming and
				// outgoing, are freed so no link points at an empty slot.
				m_wsRun.rgWid[iWid].instTool.DisposeTool();
				m_wsRun.rgWid[iWid].instTool = null;

				// Remove all links to this widget
				iLink = 0;
				if (iLink < m_cLinks)
				{
					do
					{
						if ((m_rgLink[iLink].iWidSrc == iWid) || (m_rgLink[iLink].iWidDst == iWid))
						{
							m_rgLink[iLink].iWidSrc = -1;
							m_rgLink[iLink].iWidDst = -1;
						}
						++iLink;
					} while (iLink < m_cLinks);
				}
			}
		}

		private static int AddLink(int iWidSrc, int iWidDst, int iWhereSrc, int iWhereDst)
		{
			int iLinkNew;

			iLinkNew = AllocLink();

			m_rgLink[iLinkNew].iWidSrc = (short)iWidSrc;
			m_rgLink[iLinkNew].iWidDst = (short)iWidDst;
			// The source plug is stored as a negated value, so source and destination plugs can be
			// told apart. FindLink and LinkPaint negate it back.
			m_rgLink[iLinkNew].iConnSrc = (sbyte)-iWhereSrc;
			m_rgLink[iLinkNew].iConnDst = (sbyte)iWhereDst;

			m_fModified = true;
			return iLinkNew;
		}

		private static int AddRunPtool(int iDesign, int x, int y)
		{
			int iWid;

			iWid = AllocWid(ref m_wsRun);

			m_wsRun.rgWid[iWid].instTool = m_wsDesign.rgWid[iDesign].instTool.NewRuntimeInstance();
			m_wsRun.rgWid[iWid].flags = (sbyte)m_wsRun.rgWid[iWid].instTool.GetFlags();
			m_wsRun.rgWid[iWid].x = (short)x;
			m_wsRun.rgWid[iWid].y = (short)y;
			m_wsRun.rgWid[iWid].iXTool = m_wsDesign.rgWid[iDesign].iXTool;
			m_wsRun.rgWid[iWid].iClass = m_wsDesign.rgWid[iDesign].iClass;

			m_fModified = true;
			return iWid;
		}

		private static int FindLink(int iWid, int iWhere)
		{
			int iLink = 0;

			if (iLink < m_cLinks)
			{
				do
				{
					if ((!IsLinkFree(iLink)) &&
						(((m_rgLink[iLink].iWidSrc == iWid) && (m_rgLink[iLink].iConnSrc == -iWhere)) ||
						((m_rgLink[iLink].iWidDst == iWid) && (m_rgLink[iLink].iConnDst == iWhere))))
					{
						goto pathFound;
					}
					++iLink;
				} while (iLink < m_cLinks);
			}
			return -1;
		pathFound:
			return iLink;
		}

		private static void RemoveLink(int iWid, int iWhere)
		{
			int iLink;

			iLink = FindLink(iWid, iWhere);
			if (iLink != -1)
			{
				m_rgLink[iLink].iWidSrc = -1;
				m_rgLink[iLink].iWidDst = -1;
				m_fModified = true;
			}
		}

		private static int IWidOfXY(PtoolSet ws, int x, int y, ref int iWhere)
		{
			// Loop through all of the array entries
			int iWidCur = 0, dx, dy;
			PtoolEntry[] rgWid;

			if (iWidCur < ws.cWids)
			{
				do
				{
					if (!IsPtoolFree(ws, iWidCur))
					{
						rgWid = ws.rgWid;
						// Check the widget hit rectangle
						dx = x - ws.xOrigin - rgWid[iWidCur].x;
						// Hit boxes are 32x32 from the tool's top-left. A tool whose HitTest
						// returns 0 does not count as hit, so the search goes on to the tools
						// after it.
						dy = y - ws.yOrigin - rgWid[iWidCur].y;
						if (dx >= 0 && dy >= 0)
						{
							if (dx <= 32 && dy <= 32)
							{
								// Ask the widget if it has a plug that hit.
								int iWhereT = rgWid[iWidCur].instTool.HitTest(dx, dy);
								iWhere = iWhereT;
								if (iWhereT != 0)
									goto breakout;
							}
						}
					}
					++iWidCur;
				} while (iWidCur < ws.cWids);
			}
			return -1;
		breakout:
			return iWidCur;
		}

		private static int IWidDesignOfXY(int x, int y, ref int iWhere)
		{
			return IWidOfXY(m_wsDesign, x, y, ref iWhere);
		}

		private static int IWidRunOfXY(int x, int y, ref int iWhere)
		{
			return IWidOfXY(m_wsRun, x, y, ref iWhere);
		}

		private static void LinkPaint(Graphics canvas, int iLink)
		{
			int iWidSrc, iWidDst;
			PtoolEntry[] rgWid;
			int iConnSrc, iConnDst;
			int dxOrg;
			int dxOrgSrc, dxOrgDst;
			int dyOrgSrc, dyOrgDst;
			int dxPlgSrc = 0, dyPlgSrc = 0;
			int dxPlgDst = 0, dyPlgDst = 0;
			int iMargin;
			int xSrcLeft, xSrcRight, ySrcTop, ySrcBottom;
			int xDstLeft, xDstRight, yDstTop, yDstBottom;
			int xH1 = 0, yH1 = 0, xH2 = 0, yH2 = 0;
			int xV1 = 0, yV1 = 0, xV2 = 0, yV2 = 0;
			short dyOrigin;

			// First, retrieve the source and destinations.
			iWidSrc = m_rgLink[iLink].iWidSrc;
			iWidDst = m_rgLink[iLink].iWidDst;
			iConnSrc = -m_rgLink[iLink].iConnSrc;
			iConnDst = m_rgLink[iLink].iConnDst;

			rgWid = m_wsRun.rgWid;
			dxOrg = m_wsRun.xOrigin;
			dxOrgSrc = rgWid[iWidSrc].x + dxOrg;
			dyOrgSrc = rgWid[iWidSrc].y + m_wsRun.yOrigin;
			dxOrgDst = rgWid[iWidDst].x + dxOrg;

			// Ask the widgets to give us the plug offsets relative to the tool rectangle.
			rgWid[iWidSrc].instTool.PlugXY(iConnSrc, ref dxPlgSrc, ref dyPlgSrc);
			m_wsRun.rgWid[iWidDst].instTool.PlugXY(iConnDst, ref dxPlgDst, ref dyPlgDst);

			// Add to compute absolute coordinates of the plugs.
			dxPlgSrc = dxOrgSrc + dxPlgSrc;
			dxPlgDst = dxOrgDst + dxPlgDst;
			dyPlgSrc = dyOrgSrc + dyPlgSrc;
			rgWid = m_wsRun.rgWid;
			dyOrigin = m_wsRun.yOrigin;
			dyPlgDst = rgWid[iWidDst].y + (dyOrigin + dyPlgDst);

			// To prevent ugly overlap, run links that are not straight around the edges of
			// rectangles surrounding the source and destination tools.
			if ((dxPlgSrc != dxPlgDst) && (dyPlgSrc != dyPlgDst))
			{
				// Determine the rectangles.
				iMargin = (iLink + 1) * 3;

				xSrcLeft = dxOrgSrc - iMargin;
				xSrcRight = dxOrgSrc + iMargin + 32;
				xDstLeft = dxOrgDst - iMargin;
				xDstRight = dxOrgDst + iMargin + 32;
				ySrcTop = dyOrgSrc - iMargin;
				ySrcBottom = dyOrgSrc + iMargin + 32;
				dyOrgDst = rgWid[iWidDst].y;
				yDstTop = dyOrgDst + dyOrigin - iMargin;
				yDstBottom = iMargin + dyOrgDst + dyOrigin + 32;

				// Snap the lines to the corners of the source rectangle
				SetNearestPoint(xSrcLeft, ySrcTop, xSrcRight, ySrcBottom,
					dxPlgSrc, dyPlgSrc,
					ref xH1, ref yH1);
				SetNearestPoint(xSrcLeft, ySrcTop, xSrcRight, ySrcBottom,
					dxPlgDst, dyPlgDst,
					ref xH2, ref yH2);

				// 1. The segment from source.
				LineBetween(dxPlgSrc, dyPlgSrc,
					xH1, yH1,
					false);

				// 2. Around the source rectangle.
				LineBetween(xH1, yH1,
					xH2, yH2,
					false);

				// Snap the lines to the corners of the destination rectangle
				SetNearestPoint(xDstLeft, yDstTop, xDstRight, yDstBottom,
					xH2, yH2, ref xV1, ref yV1);
				SetNearestPoint(xDstLeft, yDstTop, xDstRight, yDstBottom,
					dxPlgDst, dyPlgDst, ref xV2, ref yV2);

				// 3. The segment to the destination rectangle.
				LineBetween(xH2, yH2,
					xV1, yV1,
					false);

				// 4. Around the destination rectangle.
				LineBetween(xV1, yV1,
					xV2, yV2,
					true);

				// 5. The segment to the destination plug.
				LineBetween(xV2, yV2,
					dxPlgDst, dyPlgDst,
					true); // fReverse
			}
			else
				LineBetween(dxPlgSrc, dyPlgSrc, // from
					dxPlgDst, dyPlgDst, // to
					true); // fReverse

			// Draw the points
			DrawPts(canvas);
		}

		private static void SetNearestPoint(int x1,
			int y1,
			int x2,
			int y2,
			int x0,
			int y0,
			ref int xC,
			ref int yC)
		{
			// Limit the boundaries so that we don't snap the link (inclusive) underneath the toolbar.
			// #2026 assume 2100 to the right -- clearly if we had thousands of widgets, this would fail.
			// however, our Halt button limits us to a smaller number of tools running (Inf loop protection),
			// and we have those toolbars all over the performer anyway.
			if (x1 < m_wsRun.xOrigin)
				x1 = 2100;
			if (y1 < m_wsRun.yOrigin)
				y1 = 2100;

			switch (NearestPoint(x1, y1, x2, y2, x0, y0))
			{
				case 0:
					xC = x1;
					yC = y1;
					break;

				case 1:
					xC = x1;
					yC = y2;
					break;

				case 2:
					xC = x2;
					yC = y1;
					break;

				case 3:
					xC = x2;
					yC = y2;
					break;
			}
		}

		private static int NearestPoint(int x1,
			int y1,
			int x2,
			int y2,
			int x0,
			int y0)
		{
			int iPoint = 0;
			double distCur = Dist(x1, y1, x0, y0);

			CompareDist(x1, y2, x0, y0, 1, ref iPoint, ref distCur);
			CompareDist(x2, y1, x0, y0, 2, ref iPoint, ref distCur);
			CompareDist(x2, y2, x0, y0, 3, ref iPoint, ref distCur);
			return iPoint;
		}

		private static void CompareDist(int x1, int y1, int x2, int y2, int iNew, ref int iResult, ref double distCur)
		{
			var dist = Dist(x1, y1, x2, y2);

			// Using <= means that on a tie the corner tested later wins.
			if (dist <= distCur)
			{
				iResult = iNew;
				distCur = dist;
			}
		}

		private static double Dist(int x1, int y1, int x2, int y2)
		{
			int dx = x2 - x1;
			int dy = y2 - y1;
			return Math.Sqrt(dy * dy + dx * dx);
		}

		private static string GetParm(ref string strLine)
		{
			int iLim;
			string strParm;

			// Handled quoted parameters
			strParm = "";

			// A parameter wrapped in { } may contain separators. The skip assumes one separator
			// character after the closing brace.
			if (StrUtl.Left(strLine, 1) == "{")
			{
				iLim = strLine.IndexOf('}');
				if (iLim > 0)
				{
					strParm = strLine.Substring(1, iLim - 1);
					strLine = StrUtl.Skip(strLine, iLim + 2);
					goto pathDone;
				}
			}

			// Unquoted
			if (!StrUtl.SplitString2(strLine, ref strParm, ref strLine))
			{
				strParm = strLine;
				strLine = "";
				if (StrUtl.Left(strParm, 1) == "\"")
					strParm = StrUtl.Unquote(strParm);
			}
		pathDone:
			return strParm;
		}

		// The active toolbar went from run to stop or vice versa.
		// Returns false if the performance failed to initialize because of a bad linkage.
		private static bool StateChange(int iStateNew)
		{
			int iWid;
			int iWidCur;
			PtoolEntry[] rgWid;

			// State 1 starts a new run, so the one-VSTi/ReWire limit is reset.
			if (iStateNew == 1)
			{
				m_iTrackRtas = -1;
				m_fReportedErrRtas = false;
			}

			iWid = -1;
			if (NextPtool(ref iWid))
			{
				do
				{
					if (Profile.IsLoggingActive())
					{
						rgWid = m_wsRun.rgWid;
						LogUtil1.LogEntryCoded(LOG_PERFORM_TOOL, iStateNew, iWid,
							rgWid[iWid].iXTool, rgWid[iWid].iClass);
					}
					if (!m_wsRun.rgWid[iWid].instTool.StateChange(iStateNew, iWid))
						goto pathPerformFailed;

					if (iStateNew == 0)
					{
						// Remove linked lists in static array so don't try to redisposed
						// them when we destroy our instance data. This will work because
						// we always visit every tool during a state change -- in other words
						// the widgets don't have much structural memory, so we can implement
						// this in non-specific code.
						m_wsRun.rgWid[iWid].cLinks = 0;
						// sbyte.MinValue marks "no first link". cLinks is also zeroed, so OutEvent
						// never reads iLinkFirst for a stopped tool.
						m_wsRun.rgWid[iWid].iLinkFirst = sbyte.MinValue;
					}
				} while (NextPtool(ref iWid));
			}

			if (iStateNew == 1 && m_iTrackRtas != -1)
				Rtas.OpenTrack(m_iTrackRtas);

			return true;

		pathPerformFailed:

			// Remove all previous changes
			iWidCur = -1;
			if (NextPtool(ref iWidCur))
			{
				do
				{
					m_wsRun.rgWid[iWidCur].instTool.StateChange(0, -1);
					m_wsRun.rgWid[iWidCur].cLinks = 0;
					m_wsRun.rgWid[iWidCur].iLinkFirst = sbyte.MinValue;
				} while (iWidCur != iWid && NextPtool(ref iWidCur));
			}

			// Mark as unready
			m_fRunning = false;

			return false;

		}

		private static void LineBetween(int x0, int y0, int x1, int y1, bool fReverse)
		{
			AddPt(x0, y0);

			if (System.Math.Abs(x0 - x1) < System.Math.Abs(y0 - y1))
			{
				if (fReverse)
					AddPt(x0, y1);
				else
					AddPt(x1, y0);
			}
			else if (fReverse)
				AddPt(x1, y0);
			else
				AddPt(x0, y1);

			AddPt(x1, y1);
		}

		private static void AddPt(int x, int y)
		{
			// Points are appended one at a time, so the array grows by one per call; a point equal
			// to the last one is dropped, so a zero-length segment never reaches the collapse
			// passes in DrawPts.
			if (m_cPt <= 0 || (m_rgPt[m_cPt - 1].X != x || m_rgPt[m_cPt - 1].Y != y))
			{
				Array.Resize(ref m_rgPt, m_cPt + 1);
				m_rgPt[m_cPt].X = x;
				m_rgPt[m_cPt].Y = y;
				++m_cPt;
			}
		}

		private static void DrawPts(Graphics canvas)
		{
			int iSrc;
			int iCur;
			int iCollapse;
			int iLastPoint;
			int cCollapsed;
			int cNow;
			bool fCollapse;

			// Compress contiguous straight lines.
			cCollapsed = 2;
			iLastPoint = 2;
			if (iLastPoint < m_cPt)
			{
				iCur = 1;
				iSrc = 0;
				do
				{
					if ((m_rgPt[iSrc].X == m_rgPt[iLastPoint].X) &&
						(m_rgPt[iCur].X == m_rgPt[iLastPoint].X))
					{
						--cCollapsed;
						--iSrc;
						--iCur;
					}
					else if ((m_rgPt[iSrc].Y == m_rgPt[iLastPoint].Y) &&
							 (m_rgPt[iCur].Y == m_rgPt[iLastPoint].Y))
					{
						--cCollapsed;
						--iSrc;
						--iCur;
					}
					if (iLastPoint != cCollapsed)
						m_rgPt[cCollapsed] = m_rgPt[iLastPoint];
					++cCollapsed;
					++iSrc;
					++iCur;
					++iLastPoint;
				} while (iLastPoint < m_cPt);
			}
			m_cPt = cCollapsed;

			// Collapse detours until no more exist.
			while (true)
			{
				fCollapse = false;
				cNow = 0;
				for (iSrc = 2; iSrc < m_cPt; ++iSrc)
				{
					cNow = iSrc + 1;
					if (cNow < m_cPt)
					{
						iCollapse = iSrc - 1;
						iCur = iSrc;
						do
						{
							if ((m_rgPt[iCollapse].X == m_rgPt[iSrc].X) && (m_rgPt[iCur].Y == m_rgPt[cNow].Y))
							{
								if (m_rgPt[iSrc].X < m_rgPt[cNow].X)
									fCollapse = (m_rgPt[iSrc].X > m_rgPt[iCur].X);
								else
									fCollapse = (m_rgPt[iSrc].X < m_rgPt[iCur].X);
								if (fCollapse)
								{
									m_rgPt[iSrc].Y = m_rgPt[cNow].Y;
									m_rgPt[iCur].X = m_rgPt[iSrc].X;
								}
							}
							else if ((m_rgPt[iCollapse].Y == m_rgPt[iSrc].Y) && (m_rgPt[iCur].X == m_rgPt[cNow].X))
							{
								if (m_rgPt[iSrc].Y < m_rgPt[cNow].Y)
									fCollapse = (m_rgPt[iSrc].Y > m_rgPt[iCur].Y);
								else
									fCollapse = (m_rgPt[iSrc].Y < m_rgPt[iCur].Y);
								if (fCollapse)
								{
									m_rgPt[iSrc].X = m_rgPt[cNow].X;
									m_rgPt[iCur].Y = m_rgPt[iSrc].Y;
								}
							}
							if (fCollapse)
								break;

							cNow += 1;
							iCur += 1;
						} while (cNow < m_cPt);
					}
					if (fCollapse)
						break;
				}
				if (!fCollapse)
					break;

				// remove the points we found that don't help.
				m_cPt = iSrc - cNow + m_cPt + 1;

				// Copy the points back down in our array to fill the hole we made by
				// the vanishing points.
				iCur = iSrc + 1;
				if (iCur < m_cPt)
				{
					iCollapse = cNow - (iSrc + 1);
					do
					{
						m_rgPt[iCur] = m_rgPt[iCollapse + iCur];
						++iCur;
					} while (iCur < m_cPt);
				}
			}

			// And, finally, draw the lines.
			if (1 < m_cPt)
			{
				iSrc = 1;
				do
				{
					canvas.DrawLine((Pens.Black), m_rgPt[iSrc - 1], m_rgPt[iSrc]);
					++iSrc;
				} while (iSrc < m_cPt);
			}
			// The point buffer is shared static state, so it is emptied after every link is drawn
			// and each link starts from no points.
			m_cPt = 0;
		}

		private static void PtoolPaint(Graphics canvas, PtoolSet ws, int iWid)
		{
			PtoolEntry[] rgWid;
			bool fCreateGraphics = (canvas == null);

			if (fCreateGraphics)
				canvas = m_pformActive.CreateGraphics();

			rgWid = ws.rgWid;
			rgWid[iWid].instTool.Draw(canvas, (rgWid[iWid].x + ws.xOrigin), (rgWid[iWid].y + ws.yOrigin));


			if (fCreateGraphics)
				PageMgr.Dispose(canvas);
		}

		private static bool UnloadProg()
		{
			// Check for unsaved modifications.
			if (!QuerySave())
				return false;

			// Clean up a program of an untitled song.
			if (!String.IsNullOrEmpty(m_progFilename) && SeqMgr.IsUntitledSong1())
				PageMgr.KillIfFileExists1(m_fullpath);

			// Make sure output jacks start back at same place, for consistant Performance.
			m_iChanNextAlloc = 0;

			// Clear out the link and widget counts.
			m_cLinks = 0;
			m_comments = "";

			// Dispose each of the tools in the current run set.
			int iWid = -1;
			if (NextPtool(ref iWid))
			{
				do
				{
					RemoveRunPtool(iWid);
				} while (NextPtool(ref iWid));
			}
			WsRelease(ref m_wsRun);

			// Set the full path name to empty, create a new temporary filename for this session.
			m_progFilename = "";
			ProgFileNeedsAName();

			// Unload any samples we no longer need.
			SampleMgr.UnloadSamples();
			return true;
		}

		private static void WsRelease(ref PtoolSet ws)
		{
			int iWid = 0;
			if (iWid < ws.cWids)
			{
				do
				{
					ws.rgWid[iWid].instTool = null;
					++iWid;
				} while (iWid < ws.cWids);
			}
			ws.cWids = 0;
			ws.rgWid = null;
		}

		private static void LinksRelease()
		{
			m_cLinks = 0;
			Array.Resize(ref m_rgLink, m_cLinks);
		}

		private static void DrawNewLink(Graphics canvas, int x, int y)
		{
			int iWidSrc;
			int iWhere = 0;
			bool fCreateGraphics = (object.ReferenceEquals(canvas, null));

			if (fCreateGraphics)
				canvas = m_pformActive.CreateGraphics();

			// The rubber-band line is drawn with XOR, so drawing it again at the old end erases
			// it.
			if (m_xLinkPrev != -1)
			{
				UiDraw.InvertLine(canvas,
					m_xMouseDown, m_yMouseDown,
					m_xLinkPrev, m_yLinkPrev);
			}
			if (m_iWidSrc != -1 && m_iWhereSrc < 0 && x != -1)
			{
				// Any tools underneath the mouse location?
				iWidSrc = IWidRunOfXY(x, y, ref iWhere);
				if (iWidSrc != -1 && iWhere > 0)
				{
					// Look for a link at the new spot.
					FindLink(iWidSrc, iWhere);
				}
				UiDraw.InvertLine(canvas,
					m_xMouseDown, m_yMouseDown,
					x, y);
			}

			m_xLinkPrev = x;
			m_yLinkPrev = y;

			if (fCreateGraphics)
				PageMgr.Dispose(canvas);
		}

		private static void DrawDrag(Graphics canvas, int x, int y)
		{
			uint i;
			bool fCreateGraphics = false;

			i = 2;
			// Runs twice: the first pass erases the old XOR frame and the second draws the frame
			// at the new position; x of -1 only erases it.
			do
			{
				if (m_xDragPrev != -1)
				{
					if (canvas == null)
					{
						canvas = m_pformActive.CreateGraphics();
						fCreateGraphics = true;
					}
					UiDraw.InvertRectFrame(canvas,
						m_xDragPrev, m_yDragPrev,
						m_xDragPrev + 32, m_yDragPrev + 32);
				}
				m_xDragPrev = x;
				m_yDragPrev = y;
				--i;
			} while (i > 0);
			if (fCreateGraphics)
				PageMgr.Dispose(canvas);
		}

		private static int IDesignOfIClass(int iXTool, int iClass)
		{
			// Maps a class within an addin to its design-set slot. Example: iDesign1st 6 with
			// class 2 gives slot 8.
			if (iXTool == -1)
				return iClass;
			else
				return m_rgXTool[iXTool].iDesign1st + iClass;
		}

		private static void EmptyProg()
		{
			if (WarnIfRunning())
				return;
			IgnoreMouseUp();

			// Remove unwanted links and widgets
			if (UnloadProg())
			{
				// Put the two default tools back on the design surface.
				AddLink(AddRunPtool(0, 30, 30), // pt kybd at 30x30
					AddRunPtool(1, 400, 30), // snd sound at 400x30
					-1, // source plug
					1); // destination plug

				// Need to flag this as unmodified.
				m_fModified = false;

				m_pformActive.Refresh();
			}
		}

		private static int XToolOfAddin(int iAddin)
		{
			int i;

			i = 0;
			if (i < m_cXTools)
			{
				do
				{
					if (m_rgXTool[i].iAddin == iAddin)
						goto breakout;
					++i;
				} while (i < m_cXTools);
			}
			return -1;
		breakout:
			return i;
		}

		private static void WsPaint(Graphics canvas, PtoolSet ws)
		{
			int iWid = 0;

			if (iWid < ws.cWids)
			{
				do
				{
					if (!IsPtoolFree(ws, iWid))
						PtoolPaint(canvas, ws, iWid);
					++iWid;
				} while (iWid < ws.cWids);
			}

		}

	}
}
