using System;
using System.Windows.Forms;
using System.Drawing;
using AsBase;
using IAddins;
using System.Resources;

namespace astudio
{
	partial class Performer : IAsEditForm
	{
		//==============================
		// PUBLIC Subroutines -- PToolBar performer
		// (IAsEditForm base class overrides)
		//==============================
		// These functions are all in logical alphabetical order by the first point of use.
		//==============================

		protected override void OnEnter(EventArgs e)
		{
			// Whatever we mouse down'ed earlier doesn't matter now...
			IgnoreMouseUp();
			base.OnEnter(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			int x, y, iWidPreview, iWhere = 0;
			Cursor cursRsrc;
			string strCursId;
			string defaultTip;

			if (m_fRunning)
				goto breakout;

			x = e.X;
			y = e.Y;

			strCursId = null;
			defaultTip = "";
			if (m_iWidDesign != -1)
				defaultTip = m_wsDesign.rgWid[m_iWidDesign].instTool.ToolTipText();

			// Are we currently making/breaking a link?
			if (e.Button == MouseButtons.Left && m_iWidSrc != -1)
			{
				if (m_iWhereSrc < 0)
				{
					DrawNewLink(null, x, y);
					strCursId = "hgrab";
				}
				else
				{
					DrawDrag(null, XofRunWid(m_iWidSrc) + (x - m_xMouseDown),
						YofRunWid(m_iWidSrc) + (y - m_yMouseDown));
					strCursId = "hdrag";
				}
			}

			// Are we hovering over a widget?
			if (e.Button == 0)
			{
				iWidPreview = IWidRunOfXY(x, y, ref iWhere);
				if (iWidPreview != -1)
				{
					defaultTip = m_wsRun.rgWid[iWidPreview].instTool.ToolTipText();
					strCursId = "hdrag1";
					if (iWhere != 100)
					{
						if (iWhere > 0)
						{
							// See if we are over a link.
							if (FindLink(iWidPreview, iWhere) != -1)
								strCursId = "breaklink";
						}
						else
							strCursId = "hgrab1";
					}
				}
				else
				{
					int iWidDesign = IWidDesignOfXY(x, y, ref iWhere);
					if (iWidDesign == -1)
					{
						if (m_iWidDesign != -1)
							defaultTip = m_wsDesign.rgWid[m_iWidDesign].instTool.ToolTipText();
					}
					else
						defaultTip = m_wsDesign.rgWid[iWidDesign].instTool.ToolTipText();
				}
			}

			// Change the cursor.
			cursRsrc = Cursors.Default;
			if (!string.IsNullOrEmpty(strCursId))
				cursRsrc = ImgUtil.CursorRsrcOfStr(strCursId);
			this.Cursor = cursRsrc;
			SetCurToolName(defaultTip);

			base.OnMouseMove(e);

		breakout:;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			int x, y;
			int iWhere = 0;

			if (m_fRunning)
				goto breakout;

			x = e.X;
			y = e.Y;

			// Remember our point of origin.
			m_xMouseDown = x;
			m_yMouseDown = y;

			// Are we going to make/break a link?
			m_iWidSrc = IWidRunOfXY(x, y, ref m_iWhereSrc);
			if (m_iWidSrc != -1 && m_iWhereSrc < 0)
			{
				DrawNewLink(null, x, y);
				OnMouseMove(e);
			}

			// If the user pressed the left button in the toolbar section,
			// determine the source entry that is being dragged.
			if (x <= m_xToolbarLines && y >= m_yToolbarLines)
			{
				m_iWidDesign = IWidDesignOfXY(x, y, ref iWhere);
				HiliteActivePtool(null);
			}
			base.OnMouseDown(e);

		breakout:;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			int x, y, iWidSrc, iWhere = 0, iWidDst;
			Graphics canvas;
			int iLinkNew;
			int dx = 0, dy = 0;
			int xHitTest, yHitTest;
			Point ptPopup;

			if (m_fRunning)
				goto breakout;

			// After IgnoreMouseUp, m_xMouseDown is -1, so a release left over from an earlier
			// press does nothing.
			if (m_xMouseDown == -1)
				goto breakout;

			x = e.X;
			y = e.Y;

			// Make sure we remove the XORd feedback now that the user
			// has made a selection.
			canvas = CreateGraphics();
			// The XOR feedback has to be erased before anything else draws, or it would leave
			// marks on the canvas.
			DrawNewLink(canvas, -1, -1);
			DrawDrag(canvas, -1, -1);

			if (e.Button == MouseButtons.Right)
			{
				m_iWidPopup = IWidRunOfXY(x, y, ref m_iWherePopup);
				if (m_iWidPopup != -1)
				{
					g.MDI.mnuToolContext_RemoveLink.Visible =
						(FindLink(m_iWidPopup, m_iWherePopup) != -1);

					ContextMenuStrip = g.MDI.mnuContextPtoolBar; // force the menu to check the flag
					ptPopup = new Point(XofRunWid(m_iWidPopup), YofRunWid(m_iWidPopup));
					ContextMenuStrip.Show(this, ptPopup);
					ContextMenuStrip = null; // remove it for next time.
				}
			}
			else
			{
				// Are we processing a left click down that began inside of the drawing surface?
				iWidSrc = m_iWidSrc;
				iWidDst = IWidRunOfXY(x, y, ref iWhere);

				if (iWidSrc != -1)
				{
					if (iWidDst != -1 && iWidSrc != iWidDst && m_iWhereSrc < 0)
					{
						// Reset the iWhere variable if we were left-clicked on the middle of the tool.
						if (iWhere == 100)
							iWhere = 1;
						else if (iWhere <= 0)
							iWhere = 1;

						// Only make links to plugs--not the tool body
						m_wsRun.rgWid[iWidDst].instTool.PlugXY(iWhere, ref dx, ref dy);
						// A dx of -1 from PlugXY means there is no input plug at that spot.
						if (dx == -1)
						{
							ErrMgr.MsgWarning(297); // You cannot link from the right side of a tool	
						}
						else if (FindLink(iWidDst, iWhere) != -1)
						{
							ErrMgr.MsgWarning(416); // Sorry, you cannot place two links into the same plug
						}
						else
						{
							// Find the first free link record.
							iLinkNew = AddLink(iWidSrc, iWidDst, m_iWhereSrc, iWhere);
							LinkPaint(canvas, iLinkNew);
						}
					}
					// If dragging from plug to plug or on top of oneself, remove the link.
					else if (iWidSrc == iWidDst && iWidSrc != -1 && m_iWhereSrc != 100 && m_iWhereSrc == iWhere)
					{
						RemoveLink(iWidSrc, m_iWhereSrc);
						Refresh();
					}
					// Otherwise if they just repositioned a visible widget.
					else if (iWidSrc != -1 && m_iWhereSrc >= 0 && (iWidDst == -1 || iWidDst == iWidSrc))
					{
						// Where did the screen coordinate land in the workspace?
						xHitTest = (int)(m_wsRun.rgWid[iWidSrc].x + x - (int)m_xMouseDown);
						m_wsRun.rgWid[iWidSrc].x = (short)xHitTest;
						yHitTest = (int)(m_wsRun.rgWid[iWidSrc].y + y - (int)m_yMouseDown);
						m_wsRun.rgWid[iWidSrc].y = (short)yHitTest;
						m_fModified = true;
						Refresh();
					}
				}
				else
				{
					// Are we dropping a tool selected in the toolbar onto the drawing surface?
					if (x > m_xToolbarLines && y > m_yToolbarLines && m_iWidDesign != -1)
					{
						iWidDst = AddRunPtool(m_iWidDesign, x - m_wsRun.xOrigin, y - m_wsRun.yOrigin);
						PtoolPaint(null, m_wsRun, iWidDst);
						m_iWidDesign = -1;
					}
				}
			}

			PageMgr.Dispose(canvas);
			base.OnMouseUp(e);

		breakout:;
		}

		protected override void OnClick(EventArgs e)
		{
			WarnIfRunning();
			base.OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs epaint)
		{
			Graphics g;
			int iLink;

			base.OnPaint(epaint);
			g = epaint.Graphics;

			base.OnPaint(epaint);

			try
			{
				if (PageMgr.DoesPaintUpdateInclude(epaint, m_rcToolPalette))
				{
					WsPaint(g, m_wsDesign);
					HiliteActivePtool(g);
				}

				if (PageMgr.DoesPaintUpdateInclude(epaint, m_rcToolsRun))
				{
					// Draw any widgets that exist.
					WsPaint(g, m_wsRun);

					// Draw any links that exist.
					iLink = -1;
					while (NextLink(ref iLink))
						LinkPaint(g, iLink);
				}

				// Two lines and we're done.
				g.DrawLine(Pens.DarkGray, m_xToolbarLines, 0, m_xToolbarLines, (int)ClientSize.Height);
				g.DrawLine(Pens.White, m_xToolbarLines + 1, 0, m_xToolbarLines + 1, (int)ClientSize.Height);

				g.DrawLine(Pens.DarkGray, m_xToolbarLines + 1, m_yToolbarLines, (int)ClientSize.Width, m_yToolbarLines);
				g.DrawLine(Pens.White, m_xToolbarLines + 1, m_yToolbarLines + 1, (int)ClientSize.Width, m_yToolbarLines + 1);
			}
			catch (Exception exc)
			{
				// This is a last-ditch effort to contain the situation the user is in, so that
				// the user is not stuck without a way out or without being able to save their work.
				LogUtil.LogExceptionUlc(15532, exc);
			}
		}

		public override bool ShowHide(int flags)
		{
			string strPath = null;

			// Show
			if ((flags & SHFLAG.Show) != 0 && ((flags & SHFLAG.NoReshow) == 0 || m_pformActive != this))
			{
				// Set the performance directory and filename if these weren't set by user.
				if (String.IsNullOrEmpty(m_progDir))
				{
					String dir = RegUtilAs.GetRegSetting(SZ_progDir);

					// We won't be able to open it if there is no longer a file in this directory though
					if (String.IsNullOrEmpty(dir) || !BaseFileUtil.FileExists(dir))
						dir = SeqMgr.SongDir();

					SetProgFilePath(dir);
				}

				SeqMgr.MakeTempSequence();

				// Make ourselves active.
				m_pformActive = this;
				MDI.RecentFileUpdateMenuItems();
				Rtas.OpenMix();
				SampleMgr.PerformerActive(true);
				m_iWidDesignPrev = -1;
				m_iWidDesign = m_iWidDesignPrev;
				m_yDragPrev = -1;
				m_xDragPrev = m_yDragPrev;

				// Go add all of the addins that have the "Performer" flag set.
				int i = 0;
				if (i < AddinMgr.CountAddins())
				{
					do
					{
						if ((AddinMgr.Flags(i) & AddinMgr.AddinOptions.Performer) != 0)
						{
							Array.Resize(ref m_rgXTool, m_cXTools + 1);
							m_rgXTool[m_cXTools].iAddin = (short)i;
							m_cXTools = m_cXTools + 1;
						}
						++i;
					} while (i < AddinMgr.CountAddins());
				}

				m_iWidDesignPrev = -1;
				SetMyHeight();

				// Determine how many rows fit in the parent's height.
				m_cToolsPerColumn = (int)(UiCtrl.ClientHeight(this) - 36) / (40);

				// Create the design-time objects for each of the predefined tools.
				m_iXToolCur = -1;
				AddTool(new PtoolKybd());
				AddTool(new PtoolSndMod());
				AddTool(new PtoolShift());
				AddTool(new PtoolRandom());
				AddTool(new PtoolRhythm());
				AddTool(new PtoolSeq());

				m_iXToolCur = 0;
				if (m_iXToolCur < m_cXTools)
				{
					do
					{
						ITools addinInst = (ITools)AddinMgr.CreateAddinInstance(m_rgXTool[m_iXToolCur].iAddin, typeof(ITools));
						m_rgXTool[m_iXToolCur].instAddin = addinInst;
						if (addinInst != null)
						{
							// Each addin's tools start at the current end of the design set; its
							// classes are counted from that point.
							m_rgXTool[m_iXToolCur].iDesign1st = m_wsDesign.cWids;
							addinInst.AddTools();
						}
						++m_iXToolCur;
					} while (m_iXToolCur < m_cXTools);
				}
				m_iXToolCur = -1;
				// The toolbar divider sits 42 px to the right of the last palette tool, but never
				// to the left of the tool-name box.
				m_xToolbarLines = (int)(m_wsDesign.rgWid[m_wsDesign.cWids - 1].x + 42);
				if (m_xToolbarLines < CurToolName.Right + 5)
					m_xToolbarLines = CurToolName.Right + 5;

				// Save the existing Y coordinate of the line under the dialog layout box
				m_yToolbarLines = CmdRun.Bottom + 5;


				//refresh the locations to match the new sizes
				CmdRun.Left = m_xToolbarLines + 5;
				CmdHideHelp.Left = CmdRun.Right;
				Comments.Left = CmdHideHelp.Right;

				TooComplex.Left = Comments.Right + 5;
				TooComplex.Top = 0;

				// Save off the rectangles we use to draw each of these separately (save a Paint event).
				m_rcToolPalette = new Rectangle(0, 0, m_xToolbarLines, (int)ClientSize.Height);
				m_rcToolsRun = new Rectangle(m_xToolbarLines, m_yToolbarLines,
					(int)ClientSize.Width - m_xToolbarLines, (int)ClientSize.Height - m_yToolbarLines);

				// Initialize our coordinate origin.
				m_wsRun.xOrigin = (short)m_xToolbarLines;
				m_wsRun.yOrigin = (short)m_yToolbarLines;

				// Initialize drag states.
				m_xLinkPrev = -1;
				m_iWidSrc = -1;

				// Make sure that the MIDI IN events are sent to us when we are performing.
				SynthMgr.SetMidiHandler(MIDIHANDLER_PERFORMER);

				// Load/Create a new program.
				strPath = MDI.GetRecentFilePath(0);
				if (string.IsNullOrEmpty(strPath)) // The first file if there are some
					ProgFileNeedsAName();
				else
					DoOpenProg(strPath);

				// Always ensure something is loaded.
				if (m_wsRun.cWids == 0)
					EmptyProg();

				// Show the form.
				base.Show();

			}
			// Hide
			if ((flags & SHFLAG.HideCancel) != 0)
			{
				if (m_fModal)
					return false;
				// Save off dialog changes before hiding.
				else if (!QuerySave())
					return false;
			}

			// Hide
			if ((flags & SHFLAG.HideNoCancel) != 0 && !m_fInHideHelp)
			{
				SampleMgr.UnloadSamples();
				if (PageMgr.PageNext() != PAGE_PERFORMER)
					SeqMgr.RestoreOriginalSequence();

				m_progFilename = "";

				// Restore the default MIDI event handler
				SynthMgr.SetMidiHandlerDefault();

				// Remove the tool entries we built
				WsRelease(ref m_wsDesign);

				// Stop the tools from doing anything.
				if (m_fRunning)
					ToggleRunState();

				// Release any remaining performance tools
				WsRelease(ref m_wsRun);

				int i = 0;
				if (i < m_cXTools)
				{
					do
					{
						m_rgXTool[i].instAddin = null;
						++i;
					} while (i < m_cXTools);
				}

				// Get rid of our static list of addins.
				m_rgXTool = null;
				m_cXTools = 0;

				// Get rid of our static list of links.
				LinksRelease();

				m_pformActive = null;
				SampleMgr.PerformerActive(false);
			}

			// Hide, but don't go away yet
			if ((flags & SHFLAG.HideHide) != 0)
			{
				Rtas.OpenMix();
				base.Hide();
			}
			// We did show or hide the form successfully
			return true;
		}

		public void DoFilePerfMenu(int Index)
		{
			switch (Index)
			{
				case MNI.FilePerformNewSource:
					EmptyProg();
					break;

				case MNI.FilePerformOpenSource:
					FileOpenProgram("");
					break;

				case MNI.FilePerformFile3:
				case MNI.FilePerformFile4:
				case MNI.FilePerformFile5:
				case MNI.FilePerformFile6:
				case MNI.FilePerformFile7:
				case MNI.FilePerformFile8:
				case MNI.FilePerformFile9:
				case MNI.FilePerformFile10:
				case MNI.FilePerformFile11:
				case MNI.FilePerformFile12:
					FileOpenProgram(MDI.GetRecentFilePath(Index - MNI.FilePerformFile3));
					break;

				case MNI.FilePerformSave:
					if (WarnIfRunning())
						break;
					SaveProg(m_fullpath);
					break;

				case MNI.FilePerformSaveAs:
					var fullpath0 = m_fullpath;
					if (WarnIfRunning())
						break;

					// Prevent the page from attempting to query the save state of
					// the old file we are about to discard.
					m_progFilename = "";
					if (!SaveProg(fullpath0))
						SetProgFilePath(fullpath0);
					break;

				case MNI.FilePerformExit:
					g.MDI.Close();
					break;

				default:
					break;
			}
		}
	}
}
