/*
 * Drives a running Performer program and the buttons on its toolbar. ToggleRunState starts a run
 * by calling StateChange(1) and then StateChange(2), then builds each tool's outgoing-link list
 * that OutEvent walks. Timed tools are ticked by TimerHook. A stop asked for while events are
 * nested (m_iStack > 0) is deferred until OutEvent unwinds to depth zero. The same timer hook also
 * carries context-menu commands queued by PToolContextMenuHandler.
 */
using System;
using IAddins;
using System.Windows.Forms;
using AsBase;
using System.Drawing;

namespace astudio
{
	partial class Performer : IAsEditForm
	{
		public void TimerHook()
		{
			if (m_iContextDispatch > 0)
			{
				// Service the context menu now that we are out of the menu's own processing.
				Core.ClearTimerHook(TIMER_HOOK_PERFORMER);
				// m_iContextDispatch stores Index + 1, so index 0 arrives here as 1; it is cleared
				// before dispatching so the command runs only once.
				int index = m_iContextDispatch - 1;
				m_iContextDispatch = 0;
				DispatchPToolContextMenu(index);
			}
			else if (m_iStack == 0)
			{
				// Give each timed tool its tick.
				int iWid = -1;
				// Empty slots stay in the array with a null instTool, so both the flag and the
				// tool are checked.
				while (iWid < m_wsRun.cWids - 1)
				{
					++iWid;
					PtoolEntry[] rgWid = m_wsRun.rgWid;
					if ((rgWid[iWid].flags & PFLAG.TIMER) != 0 && rgWid[iWid].instTool != null)
						rgWid[iWid].instTool.TimerHook();
				}
			}
			else
			{
				// Events are still being processed when the next tick arrives.
				TooComplex.Visible = true;
			}
		}

		private void ToggleRunState()
		{
			if (m_fRunning && m_iStack > 0)
			{
				// Stop once the events in progress have unwound.
				m_fStopping = true;
				// OutEvent sees m_fStopping, stops delivering events, and calls back here once
				// m_iStack returns to 0.
				return;
			}

			m_fRunning = !m_fRunning;
			if (m_fRunning)
			{
				// Tools claim tracks through AllocTrack during StateChange(1), which counts them
				// in m_cTracks; tracks beyond that count are then deleted.
				m_cTracks = 0;
				if (StateChange(1))
				{
					// Remove the tracks that no tool claimed.
					while (g.Tracks.Count() > m_cTracks)
						TrkUtil.RemoveTrack(g.Tracks.Count());

					if (StateChange(2))
					{
						m_iStack = 0;
						// MIDI that arrives while the tools start up is dropped by HandleMidiEvent
						// until the flag is cleared below.
						m_fIgnoreMidiEvents = true;
						Localize1.SetCtrlCaptionIds(CmdRun, 478);
						CmdRun.BackColor = Color.Cyan;
						CmdRun.Refresh();
						SynthMgr.SyncPortChanProgs();
						LogUtil1.LogEntryCoded(LOG_PERFORM_START);

						// Build the list of outgoing links of each tool.
						int iWid = -1;
						while (NextPtool(ref iWid))
						{
							if (Profile.IsLoggingActive())
								LogUtil1.LogEntryCoded(LOG_PERFORM_TOOL, iWid, m_wsRun.rgWid[iWid].iXTool, m_wsRun.rgWid[iWid].iClass);
							m_wsRun.rgWid[iWid].cLinks = 0;
							int iLink = -1;
							while (NextLink(ref iLink))
							{
								if (m_rgLink[iLink].iWidSrc == iWid)
								{
									if (Profile.IsLoggingActive())
										LogUtil1.LogEntryCoded(LOG_PERFORM_LINK, iLink, m_rgLink[iLink].iWidDst);
									// iLinkFirst is the lowest-numbered link from this tool;
									// OutEvent finds the rest by scanning forward for the same
									// iWidSrc, using cLinks as the count.
									if (m_wsRun.rgWid[iWid].cLinks == 0)
										m_wsRun.rgWid[iWid].iLinkFirst = (sbyte)iLink;
									m_wsRun.rgWid[iWid].cLinks = (sbyte)(m_wsRun.rgWid[iWid].cLinks + 1);
								}
							}
						}

						// Give the timed tools their first tick and keep the timer going for them.
						bool fTimed = false;
						iWid = -1;
						while (NextPtool(ref iWid))
						{
							PtoolEntry[] rgWid = m_wsRun.rgWid;
							if ((rgWid[iWid].flags & PFLAG.TIMER) != 0)
							{
								fTimed = true;
								rgWid[iWid].instTool.TimerHook();
							}
						}
						if (fTimed)
							Core.SetTimerHook(TIMER_HOOK_PERFORMER);

						PageMgr.MyDoEvents();
						m_fIgnoreMidiEvents = false;
					}
				}
			}
			else
			{
				Localize1.SetCtrlCaptionIds(CmdRun, 489);
				CmdRun.BackColor = SystemColors.ButtonFace;
				CmdRun.UseVisualStyleBackColor = true;
				CmdRun.Refresh();
				Core.ClearTimerHook(TIMER_HOOK_PERFORMER);
				// StateChange(0) also resets cLinks and iLinkFirst for each tool.
				StateChange(0);
				SynthMgr.PortResetAll();
				TooComplex.Visible = false;
			}
		}

		private void CmdRun_Click(object sender, EventArgs e)
		{
			LogUtil1.LogControlClick(CmdRun);
			if (m_fModal)
				BringToFront();
			else
			{
				IgnoreMouseUp();
				ToggleRunState();
			}
		}

		private void CmdHideHelp_Click(object sender, EventArgs e)
		{
			if (WarnIfRunning())
				return;
			IgnoreMouseUp();

			m_fHidePtoolHelp = !m_fHidePtoolHelp;
			SetMyHeight();
			if (m_fHidePtoolHelp)
				Localize1.SetCtrlCaptionIds(CmdHideHelp, 487);
			else
				Localize1.SetCtrlCaptionIds(CmdHideHelp, 488);

			// While set, ShowHide skips its full teardown and QuerySave skips its prompt, so
			// re-showing the page only resizes it.
			m_fInHideHelp = true;
			PageMgr.ShowPageForce(PAGE_PERFORMER);
			m_fInHideHelp = false;
		}

		private void Comments_Click(object sender, EventArgs e)
		{
			if (WarnIfRunning())
				return;
			IgnoreMouseUp();

			DlgMsg dlg = new DlgMsg(88);
			dlg.Text = "Comments";
			dlg.AddText(m_comments);
			Rectangle rc = g.MDI.Bounds;
			// With MDI bounds (0,0,1000,800), Inflate gives (40,200,920,400) and Offset moves it
			// to (60,360).
			rc.Inflate(-40, -200);
			rc.Offset(20, 160);
			if (dlg.ShowFormAt(rc.Location, rc.Size) == DialogResult.OK)
				m_comments = dlg.GetText();
		}

		private void DisposeComponents()
		{
			if (components != null)
				components.Dispose();
		}

		protected override void Dispose(bool b)
		{
			if (b)
			{
				try
				{
					// Release the UI
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

	}
}
