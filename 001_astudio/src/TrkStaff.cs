/*
 * Implements an editing form that stacks up to eight staff views from top to bottom. Each view is
 * bound to a track or loop index held in a static eight-slot array, so slot contents outlive any
 * single form instance. SetViewExtent turns the slots into ViewStaff instances, measures each
 * view's height and chains each view to the next. Mouse input is routed to the slot under the
 * pointer, and most editing commands go to the focused slot. OnPaint draws from slot 0's view,
 * starting at a tick that UpdatePos moves forward as the position advances. When the multi-view
 * scroll bar is visible, it fills the slots with consecutive tracks and adds a draggable splitter
 * at the bottom edge.
 */
namespace astudio
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using IAddins;
	using AsBase;

	/// <summary>
	/// Overrides of IAsEditForm (ShowHide, SetTrackOrLoop, UpdatePosScroll and others) drive the
	/// form from outside; the static members serve whichever instance CreateEditForm made last.
	/// </summary>
	public class TrkStaff : IAddins.IAsEditForm
	{
		/// <summary>
		/// When visible, Value is the index, among tracks of kind 0, of the track shown in slot 0;
		/// SetViewExtent fills slot i from Value + i.
		/// </summary>
		private System.Windows.Forms.VScrollBar MviewScroll;

		/// <summary>
		/// Shown by TryAgain(true); SetStaffType moves it to the top right corner.
		/// </summary>
		private System.Windows.Forms.Label TryAgainLabel;

		private System.Windows.Forms.ToolTip ToolTip1;

		/// <summary>
		/// A 1×1 control at the origin that receives focus on each mouse-down in a view and when
		/// the form is shown.
		/// </summary>
		private CtrlFocus CtrlFocusIgnore;

		/// <summary>
		/// Owns ToolTip1, which is built with this container, so DisposeComponents releases both.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Matches the stride of 6 ints per slot used by CaptureSelectionState and
		/// RestoreSelectionState, giving 48 entries for the eight slots.
		/// </summary>
		public static int C_UNDO_SEL_ENTRIES = 6;

		/// <summary>
		/// UpdatePos subtracts the same 120 from m_x2 as a literal when it picks the scroll
		/// threshold.
		/// </summary>
		public static int RIGHT_MARGIN = 120;

		/// <summary>
		/// Assigned 30 by the static constructor.
		/// </summary>
		public static int XINC_GRID;

		public static int XINC_GRID_MEASURE = 6;

		/// <summary>
		/// Assigned 32 by the static constructor.
		/// </summary>
		public static int Y_PIXELS_BETWEEN_STAFFS;

		private static string SZ_MVS;

		/// <summary>
		/// Set by CreateEditForm and cleared by ShowHide with flag 64; every static helper that
		/// reaches the form goes through it.
		/// </summary>
		private static TrkStaff m_pformActive;

		/// <summary>
		/// Eight slots. -1 means the slot is empty, values below -1 are loop indexes resolved
		/// through LoopMgr, and positive values are track indexes. The static constructor
		/// zero-fills the array, and SetViewExtent turns any 0 into -1.
		/// </summary>
		private static int[] m_rgiTrackOrLoop;

		/// <summary>
		/// The y of the splitter drag in this form's client coordinates. It may exceed this form's
		/// height, in which case DrawDottedLine continues into the forms below. ResizedMview
		/// reports it only while the scroll bar is visible.
		/// </summary>
		private static int m_yResizedMview;

		/// <summary>
		/// Caches PageMgr.UpdateMviewScroll, which is refreshed in SetViewExtent, ShowTracksDialog
		/// and SetTrackOrLoop.
		/// </summary>
		private static bool m_fMviewScrollVisible;

		/// <summary>
		/// The last index passed to SetTrackShow. While it holds a loop (below -1), SetTrackOrLoop
		/// keeps that loop shown for requests naming the loop's saved track.
		/// </summary>
		private static int m_iTrackOrLoopPrev;

		private static int m_yDragPrev;

		/// <summary>
		/// Scale between client x and staff x. AfterConstructed sets it from a registry percentage,
		/// so 100 gives 1.0.
		/// </summary>
		private static float m_zoom;

		/// <summary>
		/// Together with m_yBallPrev, records where BouncingBall drew last; an x of 0 means nothing
		/// is recorded.
		/// </summary>
		private static int m_xBallPrev;

		private static int m_yBallPrev;

		/// <summary>
		/// Parallel to m_rgiTrackOrLoop and m_rgyHeight by slot. A null entry means the slot has no
		/// view, even if it holds an index.
		/// </summary>
		private ViewStaff[] m_rgView;

		/// <summary>
		/// Pixel height of each slot's view from its last layout, or 0 for dropped slots.
		/// IrgViewOfY sums these heights to hit-test mouse y.
		/// </summary>
		private int[] m_rgyHeight;

		/// <summary>
		/// The time axis behind every ticks-to-x conversion on this form.
		/// </summary>
		private StaffTime m_st;

		/// <summary>
		/// A static guard so a paint that begins while another is still running skips drawing
		/// instead of nesting.
		/// </summary>
		private static bool m_fPaintOnStack;

		/// <summary>
		/// Current position in ticks. UpdatePos uses it to scroll, and SetInsertionPoint pushes it
		/// to every view.
		/// </summary>
		private int m_ticksPos;

		/// <summary>
		/// The slot that keyboard, menu and editing commands are forwarded to.
		/// </summary>
		private	int m_iViewFocus;

		/// <summary>
		/// The tick where the next paint starts drawing. SetTrackShow sets it to 1000000 as a
		/// marker when the slot is cleared, and replaces the marker with a measure start once a
		/// track is shown.
		/// </summary>
		private int m_posMinVisibleNext;

		/// <summary>
		/// The start tick actually used by the last successful paint. UpdatePos compares the
		/// position against it.
		/// </summary>
		private int m_posMinVisible;

		/// <summary>
		/// Filled by Draw1 through ref. 2147483647 makes OnPaint fall back to the song duration.
		/// </summary>
		private int m_posMaxVisible;

		private int m_posLastMeasure;

		/// <summary>
		/// Nesting count from DelayScroll and ResumeScroll; UpdatePos skips auto-scrolling while it
		/// is above zero.
		/// </summary>
		private int m_cDelayScroll;

		/// <summary>
		/// Set while code changes the scroll bar or runs an edit, so the two scroll handlers ignore
		/// the resulting events.
		/// </summary>
		private bool m_fIgnoreEvents;

		private int m_iCountDown;

		private int m_iImgMetPrev;

		/// <summary>
		/// Grid note length; 0 means no grid. It is pushed to every view and kept so that views
		/// laid out later receive it too.
		/// </summary>
		private int m_nlenGrid;

		/// <summary>
		/// Right edge of the staff area: client width minus 10, minus the scroll bar width when the
		/// bar is visible.
		/// </summary>
		private int m_x2;

		/// <summary>
		/// Whether a splitter line is currently on screen, so OnMouseMove knows whether to remove
		/// the old line before drawing a new one.
		/// </summary>
		private bool m_fDottedLineDrawn;

		private bool m_fTrackingResizeMview;

		/// <summary>
		/// Caches the last string sent to MousePosStr, so repeated drags with the same time don't
		/// resend it.
		/// </summary>
		private string m_strShowNoteDragPrev;

		private string m_strTooltipPrev;

		public TrkStaff()
		{
			// If InitializeComponent or AfterConstructed throws, the finally block disposes the
			// half-built form, and the exception still propagates.
			bool fConstructed = false;
			try
			{
				this.InitializeComponent();
				// Replaces the label font after InitializeComponent has created the label.
				this.TryAgainLabel.Font = new Font("MS Sans Serif", 13.5f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point,  204);
				this.AfterConstructed();
				fConstructed = true;
			}
			finally
			{
				if (!fConstructed)
				{
					base.Dispose(true);
				}
			}
		}

		private	void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}

		/// <summary>
		/// Designer layout. The scroll bar and label start hidden, and LargeChange of 1 makes a
		/// page click move by one track. AfterConstructed sets the bar's Maximum to a placeholder,
		/// and ShowHide sets the real value.
		/// </summary>
		private	void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.MviewScroll = new System.Windows.Forms.VScrollBar();
			this.TryAgainLabel = new System.Windows.Forms.Label();
			this.CtrlFocusIgnore = new astudio.CtrlFocus();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// MviewScroll
			// 
			this.MviewScroll.Name = "MviewScroll";
			this.MviewScroll.Visible = false;
			this.MviewScroll.TabStop = false;
			this.MviewScroll.TabIndex = 3;
			this.MviewScroll.Location = new System.Drawing.Point(615, 0);
			this.MviewScroll.Size = new System.Drawing.Size(17, 130);
			this.MviewScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.MviewScroll.Minimum = 0;
			this.MviewScroll.LargeChange = 1;
			this.MviewScroll.ValueChanged += new System.EventHandler(this.MviewScroll_ValueChanged);
			this.MviewScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.MviewScroll_Scroll);
			// 
			// CtrlFocusIgnore
			// 
			this.CtrlFocusIgnore.Name = "CtrlFocusIgnore";
			this.CtrlFocusIgnore.TabIndex = 0;
			this.CtrlFocusIgnore.Location = new System.Drawing.Point(0, 0);
			this.CtrlFocusIgnore.Size = new System.Drawing.Size(1, 1);
			// 
			// TryAgainLabel
			// 
			this.TryAgainLabel.Name = "TryAgainLabel";
			this.TryAgainLabel.Visible = false;
			this.TryAgainLabel.TabIndex = 2;
			this.TryAgainLabel.Location = new System.Drawing.Point(502, 10);
			this.TryAgainLabel.Size = new System.Drawing.Size(114, 25);
			this.TryAgainLabel.Text = "Try Again!";
			this.TryAgainLabel.ForeColor = System.Drawing.Color.Red;
			// 
			// TrkStaff
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(633, 157);
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.Controls.Add(this.CtrlFocusIgnore);
			this.Controls.Add(this.MviewScroll);
			this.Controls.Add(this.TryAgainLabel);
			this.Name = "TrkStaff";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.Color.White;
			this.KeyPreview = true;
			this.Text = "";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TryAgainLabel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public static bool IsEditFormVisible()
		{
			return m_pformActive != null && m_pformActive.Visible;
		}

		public static bool IsMviewScrollVisible()
		{
			return m_fMviewScrollVisible;
		}

		public static TrkStaff Active()
		{
			return m_pformActive;
		}

		/// <summary>
		/// Returns 0 whenever the scroll bar is hidden, even if a drag value is still stored.
		/// </summary>
		public static int ResizedMview()
		{
			int result;
			if (m_fMviewScrollVisible)
			{
				result = m_yResizedMview;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public static void InvalidateIfVisible()
		{
			if (m_pformActive != null && m_pformActive.Visible)
			{
				m_pformActive.Invalidate(false);
			}
		}

		/// <summary>
		/// Static, so it affects every instance; views pick it up on the next SetViewExtent, and
		/// conversions in TicksOfXzGrid pick it up immediately.
		/// </summary>
		public static void SetZoom(float zoom)
		{
			m_zoom = zoom;
		}

		protected override void OnPaint(PaintEventArgs epaint)
		{
			base.OnPaint(epaint);
			// Nothing is drawn past the running state, or after OnFormClosed has cleared slot 0.
			if (g.State() <= g.GSTATE_Running && this.m_rgView[0] != null)
			{
				Graphics graphics = epaint.Graphics;
				// Paints 4-pixel background strips at the left and right edges, outside the area
				// the views draw into.
				graphics.FillRectangle(g.Core.BrushBackground(), 0, 0, 4, base.Height);
				Rectangle clientRectangle = base.ClientRectangle;
				graphics.FillRectangle(g.Core.BrushBackground(), clientRectangle.Width - 4, 0, 4, base.Height);
				// A format error replaces all drawing with a message, unless repair is in
				// progress, in which case the form is only cleared.
				if (ErrMgr.FileFormatErr())
				{
					Color backColor = this.BackColor;
					graphics.Clear(backColor);
					if (!RepairSong.IsActive())
					{
						graphics.DrawString("This song has file format errors.  Please select New Song from the File menu.", g.Fa.Font, Brushes.Black, 10f, 10f);
					}
				}
				else if (!m_fPaintOnStack)
				{
					try
					{
						m_fPaintOnStack = true;
						// The automation panel's time scale is reset to (-1, -1) before drawing
						// and set to the drawn range afterwards.
						if (Autom.Active() != null)
						{
							Autom.Active().SetTimeScale(0, -1, -1);
						}
						Rectangle clipRectangle = epaint.ClipRectangle;
						// Only slot 0's Draw1 is called here; the other views are linked to it
						// through SetViewAlt in SetViewExtent. Draw1 returns the last drawn tick
						// and measure through the ref arguments.
						this.m_rgView[0].Draw1(graphics, clipRectangle, this.m_posMinVisibleNext, 2147483647, 0, ref this.m_posMaxVisible, ref this.m_posLastMeasure);
						if (!ErrMgr.FileFormatErr())
						{
							// The start is committed only when drawing raised no format error, so
							// UpdatePos compares against what was really painted.
							this.m_posMinVisible = this.m_posMinVisibleNext;
							int num = this.m_posMaxVisible;
							// An end of int.MaxValue is replaced by the song length. An empty song
							// gives 0, which becomes 50, so Autom always gets a range of nonzero
							// width.
							if (num == 2147483647)
							{
								num = SeqMgr.TicksDuration();
								if (num == 0)
								{
									num = 50;
								}
							}
							if (Autom.Active() != null)
							{
								Autom.Active().SetTimeScale(0, this.m_posMinVisible, num);
							}
							// Marks the record/play range with a 3-pixel yellow band at the top.
							// Millisecond bounds are converted to ticks and then to x, and the
							// band is skipped if it starts left of x 0 or has no width.
							if (RecPlay.MsecStartRecPlay() >= 0.0 && RecPlay.MsecEndRecPlay() >= 0.0)
							{
								int ticksStart = SeqMgr.TicksOfMsec(RecPlay.MsecStartRecPlay());
								int ticksEnd = SeqMgr.TicksOfMsec(RecPlay.MsecEndRecPlay());
								int xvStart = this.XvOfTicks(ticksStart);
								int xvEnd = this.XvOfTicks(ticksEnd);
								if (xvStart >= 0 && xvEnd > xvStart)
								{
									graphics.FillRectangle(Brushes.Yellow, xvStart, 0, xvEnd - xvStart, 3);
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Drawing exceptions are logged and swallowed, so the guard below is
						// always released.
						LogUtil.LogExceptionUlc(7202, ex);
					}
					m_fPaintOnStack = false;
					if (m_fMviewScrollVisible)
					{
						// The splitter bar sits 6 pixels above the bottom edge, the same zone
						// OnMouseDown treats as the drag handle.
						PageMgr.DrawSplitterBar(graphics, base.Height - 6, base.Width);
					}
					// A full paint overwrites any splitter line, so the flag resets; otherwise the
					// next drag move would draw at the stale y again.
					this.m_fDottedLineDrawn = false;
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A left press in the bottom 6 pixels while the scroll bar is visible starts a
			// splitter drag. It returns before the views or the base handler see the event.
			if (m_fMviewScrollVisible && e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				int num = UiCtrl.ClientHeight(this) - 6;
				if (e.Y > num)
				{
					this.m_fTrackingResizeMview = true;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.NoMoveVert;
					return;
				}
			}
			int iView = this.IrgViewOfY(e.Y);
			if (this.m_rgView[iView] != null)
			{
				// Moving to another slot clears the selection in the old focused view before focus
				// changes.
				if (iView != this.m_iViewFocus)
				{
					this.SelectionClear();
				}
				this.CtrlFocusIgnore.Focus();
				this.m_iViewFocus = iView;
				this.m_rgView[iView].MouseDown(e);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (g.State() <= g.GSTATE_Running && this.m_rgView[0] != null)
			{
				if (this.m_fTrackingResizeMview)
				{
					// Draws the line again at the old y to remove it, then draws it at the new y;
					// m_yResizedMview must be updated between the two calls.
					if (this.m_fDottedLineDrawn)
					{
						this.DrawDottedLine();
					}
					TrkStaff.m_yResizedMview = e.Y;
					this.DrawDottedLine();
					this.m_fDottedLineDrawn = true;
				}
				else
				{
					int num = this.IrgViewOfY(e.Y);
					ViewStaff[] rgView = this.m_rgView;
					ViewStaff viewStaff = rgView[num];
					if (viewStaff != null)
					{
						viewStaff.MouseMove(e);
					}
					else
					{
						// With no view under the pointer, -1 is reported as the mouse time.
						g.Core.MousePosMsec(-1);
					}
					if (Autom.Active() != null)
					{
						Autom.Active().HideControllerValue();
					}
					// Hovering within 8 pixels of the bottom with the left button up shows the
					// resize cursor, a slightly wider zone than the 6 pixels that start a drag.
					if (m_fMviewScrollVisible && (e.Button & System.Windows.Forms.MouseButtons.Left) == 0 && e.Y > UiCtrl.ClientHeight(this) - 8)
					{
						this.Cursor = System.Windows.Forms.Cursors.SizeNS;
					}
				}
				base.OnMouseMove(e);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			bool fResized = false;
			if (m_fMviewScrollVisible && this.m_fTrackingResizeMview)
			{
				this.m_fTrackingResizeMview = false;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				// A drag that ends at y 0 counts as no resize, and the release falls through to
				// the view under the pointer.
				if (m_yResizedMview != 0)
				{
					MDI.LayoutForms();
					int iViewFocus = this.m_iViewFocus;
					// After relayout, if the focused slot lost its view, the active track is reset
					// to the track in slot 0.
					if (iViewFocus >= 0 && this.m_rgView[iViewFocus] == null)
					{
						g.Core.SetTrackActive(m_rgiTrackOrLoop[0]);
					}
					PageMgr.InvalidateWinIfVisible(this);
					fResized = true;
				}
			}
			if (!fResized)
			{
				int num = this.IrgViewOfY(e.Y);
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[num];
				if (viewStaff != null)
				{
					viewStaff.MouseUp(e);
				}
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			g.Core.MousePosMsec(-1);
			g.Core.MousePosStr(null);
			this.m_strShowNoteDragPrev = null;
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// The wheel moves the global position through PosMgr instead of going to a view.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			PosMgr.SetPosMouseWheel(e);
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Goes to the focused slot, which the preceding mouse-down set to the slot under the
		/// pointer.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.DblClick();
			}
			base.OnDoubleClick(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Clearing slot 0 makes OnPaint and OnMouseMove skip all work from now on.
			this.m_rgView[0] = null;
			PageMgr.FormIsUnloaded(12);
			base.OnFormClosed(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			g.Core.MousePosStr(null);
			this.m_strShowNoteDragPrev = null;
			base.OnDragLeave(e);
		}

		/// <summary>
		/// Flag bits are handled in order and may be combined: 2 shows and lays out, 4 also
		/// invalidates, 32 lays out only slot 0 without measuring, and 64 hides the form and drops
		/// the static reference. The toolbar is updated and true is returned in every case.
		/// </summary>
		public override bool ShowHide(int flags)
		{
			if ((flags & 2) != 0)
			{
				Color regColor = RegUtilAs1.GetRegColor(2);
				this.BackColor = regColor;
				this.m_iViewFocus = 0;
				this.SetViewExtent(false);
				this.SetTrackOrLoop(Core.TrackActive());
				Core.SetStepVisible(true);
				this.TryAgainLabel.Visible = false;
				this.MviewScroll.Left = UiCtrl.ClientWidth(this) - this.MviewScroll.Width;
				this.MviewScroll.Height = UiCtrl.ClientHeight(this);
				// Limits the bar to one position per track counted by TrackCount(0); for example,
				// 5 tracks give values 0 to 4.
				this.MviewScroll.Maximum = TrkUtil.TrackCount(0) - 1;
				PageMgr.ShowFormFlickerFree(this);
				if ((flags & 4) != 0)
				{
					PageMgr.InvalidateWinIfVisible(this);
				}
				this.ActiveControl = this.CtrlFocusIgnore;
				// Called after the form is shown, because UpdatePos does nothing while the form is
				// not visible.
				this.UpdatePos(false);
			}
			if ((flags & 32) != 0)
			{
				this.SetViewExtent(true);
				Core.SetStepVisible(false);
				g.MDI.SetFocusCutCopy(1, 0L, 0L);
			}
			if ((flags & 64) != 0)
			{
				// After m_pformActive is cleared, static helpers such as InvalidateIfVisible and
				// NotifyTrackIndexChange stop touching this instance.
				base.Hide();
				TrkStaff.m_pformActive = null;
				PageMgr.FormIsUnloaded(12);
			}
			Core.UpdateToolbar();
			return true;
		}

		public override void SetTrackOrLoop(int iTrackOrLoop)
		{
			// For example, if the previous index is a loop whose saved track is 3,
			// SetTrackOrLoop(3) keeps showing the loop, while SetTrackOrLoop(4) resets the
			// previous index and shows track 4. A loop index at or beyond LoopCount has no saved
			// track.
			if (TrkStaff.m_iTrackOrLoopPrev < -1)
			{
				int num = LoopMgr.ILoopOfITrackOrLoop(TrkStaff.m_iTrackOrLoopPrev);
				int iTrackSave;
				if (num < LoopMgr.LoopCount())
				{
					iTrackSave = LoopMgr.ITrackSaveOfLoop(num);
				}
				else
				{
					iTrackSave = -1;
				}
				if (iTrackOrLoop != iTrackSave)
				{
					TrkStaff.m_iTrackOrLoopPrev = -1;
				}
			}
			else
			{
				TrkStaff.m_iTrackOrLoopPrev = -1;
			}
			if (TrkStaff.m_iTrackOrLoopPrev < -1)
			{
				this.SetTrackShow(TrkStaff.m_iTrackOrLoopPrev, true);
			}
			else if (iTrackOrLoop > 0 && m_fMviewScrollVisible && !this.IsTrackOrLoopVisible(iTrackOrLoop))
			{
				if (TrkUtil.TrackKind(iTrackOrLoop) == 0)
				{
					TrkStaff.m_fMviewScrollVisible = PageMgr.UpdateMviewScroll(0, this.MviewScroll);
					this.m_fIgnoreEvents = true;
					UiCtrl.SetCtrlValue(this.MviewScroll, TrkUtil.IndexOfTrackOfKind(iTrackOrLoop, 0));
					this.m_fIgnoreEvents = false;
					this.SetTrackShow(iTrackOrLoop, true);
					this.m_posMinVisibleNext = TrkUtil.TrackMeasureStart(iTrackOrLoop, m_ticksPos);
				}
			}
			else
			{
				this.SetTrackShow(iTrackOrLoop, true);
			}
		}

		public override void UpdatePosScroll(int ticksScroll)
		{
			this.m_ticksPos = ticksScroll;
			this.UpdatePos(false);
		}

		/// <summary>
		/// When fForceTop is set, the position snaps back to the start of its measure on slot 0's
		/// track, and the view is scrolled there.
		/// </summary>
		public override void UpdatePosition(bool fForceTop)
		{
			int posTicks = PosMgr.GetPosTicks();
			this.m_ticksPos = posTicks;
			if (fForceTop)
			{
				this.m_ticksPos = TrkUtil.TrackMeasureStart(m_rgiTrackOrLoop[0], posTicks);
			}
			this.UpdatePos(fForceTop);
		}

		public override void DelayScroll()
		{
			this.m_cDelayScroll++;
		}

		/// <summary>
		/// Never goes below zero, so an unmatched ResumeScroll has no effect.
		/// </summary>
		public override void ResumeScroll()
		{
			int cDelayScroll = this.m_cDelayScroll;
			if (cDelayScroll > 0)
			{
				this.m_cDelayScroll = cDelayScroll - 1;
			}
		}

		public override void SelectionClear()
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.SelectionClear();
			}
			else
			{
				// An empty focused slot only raises a debug assert.
				ErrMgr.DebugAssertFalseUlc(1446);
			}
		}

		public override void Resized()
		{
			this.SetViewExtent(false);
			this.MviewScroll.Left = UiCtrl.ClientWidth(this) - this.MviewScroll.Width;
			this.MviewScroll.Height = UiCtrl.ClientHeight(this);
		}

		public bool IsPaintOnStack()
		{
			return m_fPaintOnStack;
		}

		public StaffTime StaffTimeShared()
		{
			return this.m_st;
		}

		/// <summary>
		/// A slot counts only if it holds the index and also has a view instance.
		/// </summary>
		public bool IsTrackOrLoopVisible(int iTrackOrLoop)
		{
			return this.IViewOfTrackOrLoop(iTrackOrLoop, true)  >= 0;
		}

		public static TrkStaff CreateEditForm()
		{
			// Replaces the static reference without disposing any earlier instance.
			TrkStaff.m_pformActive = new TrkStaff();
			return TrkStaff.m_pformActive;
		}

		/// <summary>
		/// Clears the static slots even when no form exists; the view instances are left for the
		/// next layout to drop.
		/// </summary>
		public static void NewSong()
		{
			TrkStaff.m_iTrackOrLoopPrev = -1;
			int num = 0;
			do
			{
				TrkStaff.m_rgiTrackOrLoop[num] = -1;
				num++;
			}
			while (num < 8);
			if (g.State() >= g.GSTATE_Running)
			{
				if (TrkStaff.Active() != null)
				{
					TrkStaff.Active().SetViewTrack(-1, -1);
				}
			}
		}

		public static void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
		{
			int num = -1;
			// Flags 3 with an unchanged index only refreshes properties. Any other call is an
			// index shift.
			if (iTrack == iTrackNew && flags == 3)
			{
				if (TrkStaff.m_pformActive != null)
				{
					TrkStaff.m_pformActive.UpdateTrackProps();
				}
			}
			else
			{
				for (int i = 0; i < 8; i++)
				{
					// Only slots holding at least iTrack are touched, so with a non-negative
					// iTrack, empty (-1) and loop slots are left alone. TrackIndexUpdate rewrites
					// the stored index in place through ref, and the slot's view is told as well.
					if (TrkStaff.m_rgiTrackOrLoop[i] >= iTrack)
					{
						if (flags == 1)
						{
							// With flags 1, the slot holding iTrack itself loses its view and is
							// marked for compaction.
							if (TrkStaff.m_rgiTrackOrLoop[i] == iTrack)
							{
								if (TrkStaff.m_pformActive != null)
								{
									TrkStaff.m_pformActive.m_rgView[i] = null;
								}
								num = i;
							}
						}
						TrkUtil.TrackIndexUpdate(flags, iTrack, iTrackNew, ref TrkStaff.m_rgiTrackOrLoop[i]);
						if (TrkStaff.m_pformActive != null)
						{
							ViewStaff[] rgView = TrkStaff.m_pformActive.m_rgView;
							ViewStaff viewStaff = rgView[i];
							if (viewStaff != null)
							{
								viewStaff.NotifyTrackIndexChange(flags, iTrack, iTrackNew);
							}
						}
					}
				}
				// Closes the gap by moving later slots up by one. For num 2, slots 3–7 move to 2–6
				// and slot 7 becomes empty. Indexes shift even when no form exists; views shift
				// only when one does.
				if (num >= 0)
				{
					int iView = num;
					if (num < 7)
					{
						do
						{
							if (TrkStaff.m_pformActive != null)
							{
								ViewStaff[] rgView = TrkStaff.m_pformActive.m_rgView;
								rgView[iView] = rgView[iView + 1];
							}
							int iViewNext = iView + 1;
							TrkStaff.m_rgiTrackOrLoop[iView] = TrkStaff.m_rgiTrackOrLoop[iViewNext];
							iView = iViewNext;
						}
						while (iView < 7);
					}
					if (TrkStaff.m_pformActive != null)
					{
						TrkStaff.m_pformActive.m_rgView[7] = null;
					}
					TrkStaff.m_rgiTrackOrLoop[7] = -1;
				}
			}
		}

		public int IViewOfTrackOrLoop(int iTrackOrLoop, bool fWithView)
		{
			// Returns the first matching slot. With fWithView, a match that has no view is skipped
			// and the search goes on. -1 is never matched.
			if (iTrackOrLoop != -1)
			{
				int i = 0;
				while (i < 8)
				{
					if (TrkStaff.m_rgiTrackOrLoop[i] == iTrackOrLoop)
					{
						if (this.m_rgView[i] != null || !fWithView)
						{
							return i;
						}
					}
					i++;
				}
			}
			return -1;
		}

		/// <summary>
		/// New views get type 64 when registry bit 218 is set, and 4160 (64 plus 4096) otherwise.
		/// An existing view keeps its type.
		/// </summary>
		public void EnsureViewInstance(int iView)
		{
			if (this.m_rgView[iView] == null)
			{
				this.m_rgView[iView] = new ViewStaff();
				int num = 64;
				if (!RegUtilAs.TestRegBit(218))
				{
					num = 4160;
				}
				this.m_rgView[iView].SetType(num);
			}
		}

		public ViewStaff ViewMain()
		{
			ViewStaff result;
			// An empty focused slot asserts and moves focus to slot 0, so the result can still be
			// null if slot 0 is empty.
			if (this.m_rgView[this.m_iViewFocus] == null)
			{
				ErrMgr.DebugAssertFalseUlc(1484);
				this.m_iViewFocus = 0;
			}
			result = this.m_rgView[this.m_iViewFocus];
			return result;
		}

		public void HandleShortCut(int iShortcut)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff view = rgView[iViewFocus];
			if (view != null)
			{
				view.HandleShortCut(iShortcut);
			}
		}

		public void IterateOverRange(int iVol, int durationNew, string strUndoTip, bool fShiftFollowingNotes)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			if (rgView[iViewFocus] != null)
			{
				// Undo is captured for the focused slot's track before the edit. A durationNew of
				// -1 skips the synchronous Refresh.
				Undo.CaptureUndoTrack(TrkStaff.m_rgiTrackOrLoop[this.m_iViewFocus], strUndoTip);
				this.m_rgView[this.m_iViewFocus].IterateOverRange(1, iVol, durationNew, 0, 0, fShiftFollowingNotes);
				g.Core.FileContentChanged();
				if (durationNew != -1)
				{
					this.Refresh();
				}
			}
		}

		public string GetLyricVerse(int iTrack, int ticksPos, int iVerse)
		{
			int iViewFocus = this.m_iViewFocus;
			if (iViewFocus >= 0)
			{
				int num = TrkStaff.m_rgiTrackOrLoop[iViewFocus];
				// A loop slot is mapped to its saved track, so lyric requests by track number also
				// match a loop built from that track. Otherwise the result is "".
				if (num < -1)
				{
					num = LoopMgr.ITrackSaveOfLoop(LoopMgr.ILoopOfITrackOrLoop(TrkStaff.m_rgiTrackOrLoop[this.m_iViewFocus]));
				}
				if (num == iTrack)
				{
					iViewFocus = this.m_iViewFocus;
					ViewStaff[] rgView = this.m_rgView;
					ViewStaff viewStaff = rgView[iViewFocus];
					if (viewStaff != null)
					{
						return viewStaff.GetLyricVerse(ticksPos, iVerse);
					}
				}
			}
			return "";
		}

		public void SetLyricVerse(int ticksPos, int iVerse, string strTextLyric)
		{
			ViewStaff viewStaff = this.ViewMain();
			if (viewStaff != null)
			{
				viewStaff.SetLyricVerse(ticksPos, iVerse, strTextLyric);
			}
		}

		public void UpdateFonts()
		{
			int i = 0;
			while (i < 8)
			{
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[i];
				if (viewStaff != null)
				{
					viewStaff.UpdateFonts();
				}
				i++;
			}
		}

		public void UpdateTrackProps()
		{
			for (int i = 0; i < 8; i++)
			{
				if (this.m_rgView[i] != null)
				{
					// Rebinds each view to its slot's index, then repaints synchronously.
					this.m_rgView[i].SetTrackOrLoop(TrkStaff.m_rgiTrackOrLoop[i]);
				}
			}
			this.Refresh();
		}

		public void SetTrackShow(int iTrackOrLoop, bool fShow)
		{
			// Recorded before any check, so SetTrackOrLoop sees this request even when nothing
			// else changes.
			TrkStaff.m_iTrackOrLoopPrev = iTrackOrLoop;
			// A positive track whose viewer kind is 1 is not put in a slot while CopyMePage is
			// active or initializing. Instead, unless updates are frozen, it asserts and reshows
			// the page.
			if (fShow && iTrackOrLoop > 0 && TrkUtil.TrackKindViewer(iTrackOrLoop) == 1 && CopyMePage.IsActiveOrInitializing())
			{
				if (!Core.AreUpdatesFrozen())
				{
					ErrMgr.DebugAssertFalseUlc(1485);
					PageMgr.ReshowPageIfMixerVisible();
				}
			}
			else if (!this.IsTrackOrLoopVisible(iTrackOrLoop))
			{
				// An index in no slot clears all slots and takes slot 0. An index already in a
				// slot without a view gets a view there instead.
				int num = this.IViewOfTrackOrLoop(iTrackOrLoop, false);
				if (num < 0)
				{
					this.SetViewTrack(-1, -1);
					this.SetViewTrack(0, iTrackOrLoop);
				}
				else if (TrkStaff.m_rgiTrackOrLoop[num] != -1 && this.m_rgView[num] == null)
				{
					this.EnsureViewInstance(num);
					this.m_rgView[num].SetTrackOrLoop(iTrackOrLoop);
				}
				bool fLoop = false;
				if (iTrackOrLoop == -1)
				{
					// Clearing with -1 stores the 1000000 marker, so the next positive track
					// starts drawing at the measure holding the play position.
					this.m_posMinVisibleNext = 1000000;
				}
				else
				{
					if (iTrackOrLoop > 0 && this.m_posMinVisibleNext == 1000000)
					{
						this.m_posMinVisibleNext = TrkUtil.TrackMeasureStart(iTrackOrLoop, PosMgr.GetPosTicks());
					}
					this.SetViewExtent(false);
					// Loops move focus to their own slot. Tracks rebind the automation panel
					// (hide, add the controller, show) when slot 0 is filled, then invalidate.
					fLoop = iTrackOrLoop < -1;
				}
				if (fLoop)
				{
					if (iTrackOrLoop != TrkStaff.m_rgiTrackOrLoop[this.m_iViewFocus])
					{
						this.SetViewFocus(iTrackOrLoop);
					}
				}
				else
				{
					Autom autom = Autom.Active();
					if (autom != null && TrkStaff.m_rgiTrackOrLoop[0] != -1)
					{
						autom.ShowHide(96);
						autom.AddCtrl(iTrackOrLoop);
						autom.ShowHide(2);
					}
					PageMgr.InvalidateWinIfVisible(this);
				}
			}
		}

		public void TrackListChanged()
		{
			if (this.ResetInvalidViews())
			{
				MDI.LayoutForms();
			}
		}

		/// <summary>
		/// Clears slots holding an index above the track count, or a positive track not of kind 0.
		/// Loops and -1 pass. Once a slot is cleared, each later slot is copied up by one, and slot
		/// 7 is emptied at the end. For example, [3, 9, 5, -1…] with 8 tracks becomes [3, 5, -1,
		/// …]. Returns whether anything was cleared.
		/// </summary>
		public bool ResetInvalidViews()
		{
			bool result = false;
			for (int num = 0; num < 8; num++)
			{
				int iTrackOrLoop = this.ITrackOrLoopOfView(num);
				if (iTrackOrLoop > g.Tracks.Count() || iTrackOrLoop > 0 && TrkUtil.TrackKind(iTrackOrLoop) != 0)
				{
					this.SetViewTrack(num, -1);
					result = true;
					continue;
				}
				else if (!result)
				{
					continue;
				}
				if (num > 0)
				{
					int iViewPrev = num - 1;
					this.m_rgView[iViewPrev] = this.m_rgView[num];
					TrkStaff.m_rgiTrackOrLoop[iViewPrev] = TrkStaff.m_rgiTrackOrLoop[num];
				}
			}
			if (result)
			{
				this.m_rgView[7] = null;
				this.SetViewTrack(7, -1);
			}
			return result;
		}

		public void SetStaffType(int flagsType)
		{
			// In a temporary sequence, an empty focused slot is filled with the active track
			// first. fShow is false here, so the CopyMePage check in SetTrackShow is skipped.
			if (SeqMgr.InTempSequence())
			{
				bool fHasView = false;
				if (TrkStaff.m_rgiTrackOrLoop != null && this.m_iViewFocus >= 0)
				{
					int iViewFocus = this.m_iViewFocus;
					if (iViewFocus < TrkStaff.m_rgiTrackOrLoop.Length && TrkStaff.m_rgiTrackOrLoop[iViewFocus] != -1)
					{
						fHasView = true;
					}
				}
				if (!fHasView)
				{
					this.SetTrackShow(Core.TrackActive(), false);
				}
			}
			// Bit 64 is always added. Views are typed from slot 7 down to slot 0, and the relayout
			// afterwards remeasures them.
			flagsType |= 64;
			int num = 7;
			do
			{
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[num];
				if (viewStaff != null)
				{
					viewStaff.SetType(flagsType);
					if (num == 0)
					{
						flagsType &= -5;
					}
				}
				num--;
			}
			while (num >= 0);
			this.SetViewExtent(false);
			this.TryAgainLabel.Top = 1;
			this.TryAgainLabel.Left = UiCtrl.GetCtrlWidth(this) - this.TryAgainLabel.Width;
		}

		public void UpdateKey(int iKey, int ticksPos)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.UpdateKey(iKey, ticksPos);
				PageMgr.InvalidateWinIfVisible(this);
			}
		}

		public void DeleteNoteOrRestAtCursor(bool fDeleteAfterCursor)
		{
			// Only a positive track in the focused slot is edited, so empty and loop slots are
			// ignored.
			if (TrkStaff.m_rgiTrackOrLoop[this.m_iViewFocus] > 0)
			{
				int iViewFocus = this.m_iViewFocus;
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[iViewFocus];
				if (viewStaff != null)
				{
					viewStaff.DeleteNoteOrRestAtCursor(fDeleteAfterCursor);
				}
			}
		}

		public void SetNlenMinNote(int nlenMinNote)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.SetNlenMinNote(nlenMinNote);
			}
			// Invalidates even when the focused slot has no view.
			PageMgr.InvalidateWinIfVisible(this);
		}

		public int XvOfTicks(int ticks)
		{
			return this.m_st.XvOfTicks(ticks);
		}

		/// <summary>
		/// The "1" conversions give the neighbouring mapping that TicksOfXzGrid uses as the earlier
		/// bound when it interpolates.
		/// </summary>
		public int XvOfTicks1(int ticks)
		{
			return this.m_st.XvOfTicks1(ticks);
		}

		public int TicksOfXv(int xv)
		{
			return this.m_st.TicksOfXv(xv);
		}

		public int TicksOfXv1(int xv)
		{
			return this.m_st.TicksOfXv1(xv);
		}

		public void TryAgain(bool fShow)
		{
			this.TryAgainLabel.Visible = fShow;
			// Hiding the label also repaints synchronously; showing it relies on the label's own
			// visibility.
			if (!fShow)
			{
				this.Refresh();
			}
		}

		public void MetronomeDraw(int iImg)
		{
			// Stored even when nothing is drawn.
			this.m_iImgMetPrev = iImg;
			Graphics graphics;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[0];
			if (viewStaff != null)
			{
				// Draws straight onto the form outside of OnPaint, only when slot 0's type has bit
				// 4. The 16×20 area at (45, 13) is cleared to the back colour first, so the
				// previous image doesn't show through.
				if ((viewStaff.GetStaffType() & 4) != 0)
				{
					if (TrkStaff.IsEditFormVisible())
					{
						graphics = this.CreateGraphics();
						Brush brush = new SolidBrush(this.BackColor);
						graphics.FillRectangle(brush, 45, 13, 16, 20);
						ImgUtil.ImageDraw(graphics, iImg, 45, 13);
						brush.Dispose();
						graphics.Dispose();
					}
				}
			}
		}

		public void ShowTracksDialog(DlgViewTracks pdlg)
		{
			// The dialog works on a copy, so a cancelled dialog leaves the slots unchanged.
			// Registry bit 116 is read before the dialog so a change to it can be detected
			// afterwards.
			int[] rgiTrack = new int[8];
			for (int i = 0; i < 8; i++)
			{
				rgiTrack[i] = TrkStaff.m_rgiTrackOrLoop[i];
			}
			bool flag = RegUtilAs.TestRegBit(116);
			if (pdlg.ShowDlg(ref rgiTrack, false, 8))
			{
				TrkStaff.m_fMviewScrollVisible = PageMgr.UpdateMviewScroll(0, this.MviewScroll);
				// With the scroll bar visible, the dialog's choices are ignored, and the slots are
				// refilled from consecutive kind-0 tracks starting at the bar's value.
				if (TrkStaff.m_fMviewScrollVisible)
				{
					for (int i = 0; i < 8; i++)
					{
						this.SetViewTrack(i, TrkUtil.ITrackOfKindIndex(this.MviewScroll.Value + i, 0));
					}
				}
				else
				{
					// Choosing nothing for slot 0 reshows the mixer and returns with no layout.
					if (rgiTrack[0] == -1)
					{
						PageMgr.DelayReshowMixer(false);
						return;
					}
					int num = rgiTrack[0];
					// The active track changes only when slot 0 gets a different track.
					if (TrkStaff.m_rgiTrackOrLoop[0] != num)
					{
						g.Core.SetTrackActive(num);
						g.Core.DoUpdates();
					}
					for (int i = 0; i < 8; i++)
					{
						this.SetViewTrack(i, rgiTrack[i]);
					}
				}
				// If the focused slot ended up empty, focus moves to slot 0's track.
				if (TrkStaff.m_rgiTrackOrLoop[this.m_iViewFocus] == -1 && TrkStaff.m_rgiTrackOrLoop[0] != -1)
				{
					this.SetViewFocus(TrkStaff.m_rgiTrackOrLoop[0]);
				}
				// A plain relayout is enough only when there is no automation panel and bit 116
				// did not change; otherwise the whole page is reshown.
				if (Autom.Active() == null && flag == RegUtilAs.TestRegBit(116))
				{
					MDI.LayoutForms();
					PageMgr.InvalidateWinIfVisible(this);
				}
				else
				{
					PageMgr.ReshowCurPage();
				}
			}
		}

		public void ShowLyricsEditor()
		{
			int iViewFocus = this.m_iViewFocus;
			AsNative.ITrack iTrack;
			if (iViewFocus >= 0)
			{
				iTrack = this.TrkOfView(iViewFocus);
				if (iTrack != null)
				{
					// Forms are laid out again only when the lyric dialog returns true.
					if (new DlgLyric().ShowDlg(iTrack))
					{
						MDI.LayoutForms();
					}
				}
			}
		}

		public bool AnyVersesBeyondThisLine()
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				return viewStaff.AnyVersesBeyondThisLine();
			}
			return false;
		}

		public void BouncingBall(int x, bool fUp)
		{
			// The ball sits at y 31 on the way down and y 21 on the way up. Going up, x becomes
			// the midpoint with the previous x; for example, a previous x of 100 and x 140 give
			// 120.
			int num = 31;
			Graphics graphics = this.CreateGraphics();
			if (fUp)
			{
				num = 21;
				if (TrkStaff.m_xBallPrev != 0)
				{
					x = (TrkStaff.m_xBallPrev + x) / 2;
				}
			}
			// The previous ball image is drawn again at its old spot before the new one. An x of 0
			// draws nothing new but is still recorded.
			if (TrkStaff.m_xBallPrev != 0)
			{
				ImgUtil.ImageDraw(graphics, 24, TrkStaff.m_xBallPrev, TrkStaff.m_yBallPrev, TrkStaff.m_zoom);
			}
			if (x != 0)
			{
				ImgUtil.ImageDraw(graphics, 24, x, num, TrkStaff.m_zoom);
			}
			TrkStaff.m_xBallPrev = x;
			TrkStaff.m_yBallPrev = num;
			graphics.Dispose();
		}

		public void SetGrid(int nlen)
		{
			// Controllers are flushed before the grid changes. The automation panel's controls are
			// refreshed after the views.
			CtrlUtl.FlushControllers();
			this.m_nlenGrid = nlen;
			int i = 0;
			do
			{
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[i];
				if (viewStaff != null)
				{
					viewStaff.SetGrid(nlen);
				}
				i++;
			}
			while (i < 8);
			PageMgr.InvalidateWinIfVisible(this);
			if (Autom.Active() != null)
			{
				Autom.Active().RefreshCtrls(true);
			}
		}

		public bool IsCursorOverNoteOrStartOrEndOfTrack()
		{
			ViewStaff viewStaff = this.ViewMain();
			return viewStaff != null && viewStaff.IsCursorOverNoteOrStartOrEndOfTrack();
		}

		public bool ViewHasFocus(ViewStaff v)
		{
			// With more than one view, focus moves to the active track's slot if one shows it. It
			// returns false early when the active track is in no slot and the scroll bar is
			// hidden. Note that this query can change m_iViewFocus.
			if (this.ViewCount() > 1)
			{
				int num = Core.TrackActive();
				if (TrkStaff.m_rgiTrackOrLoop[this.m_iViewFocus] != num && num != -1)
				{
					if (!this.IsTrackOrLoopVisible(num) && !TrkStaff.m_fMviewScrollVisible)
					{
						return false;
					}
					this.SetViewFocus(num);
				}
			}
			return this.m_rgView[this.m_iViewFocus] == v;
		}

		public void CaptureSelectionState(int[] rgSelState)
		{
			// Slot i uses entries 6·i to 6·i+5, so the caller's array must hold 48 ints. Entries
			// of empty slots are left untouched.
			int num = 0;
			int i = 0;
			do
			{
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[i];
				if (viewStaff != null)
				{
					viewStaff.CaptureSelectionState(rgSelState, num);
				}
				i++;
				num += 6;
			}
			while (num < 48);
		}

		public void RestoreSelectionState(int[] rgSelState)
		{
			// The repaint comes before any view restores its selection.
			if (base.Visible)
			{
				this.Refresh();
			}
			int num = 0;
			int i = 0;
			do
			{
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[i];
				if (viewStaff != null)
				{
					viewStaff.RestoreSelectionState(rgSelState, num);
				}
				i++;
				num += 6;
			}
			while (num < 48);
		}

		public void DrawDottedLine()
		{
			Form form = this;
			int yResizedMview = TrkStaff.m_yResizedMview;
			// A y below this form continues into the TrkCompose form, then the Kybd form, each
			// when visible. For example, with heights 150 and 200, y 400 becomes 250 in TrkCompose
			// and then 50 in Kybd.
			if (yResizedMview > UiCtrl.ClientHeight(this))
			{
				if (TrkCompose.IsEditFormVisible())
				{
					form = TrkCompose.Active();
					int num = UiCtrl.ClientHeight(form);
					yResizedMview -= UiCtrl.ClientHeight(this);
					if (yResizedMview > num)
					{
						if (Kybd.IsEditFormVisible())
						{
							yResizedMview -= num;
							form = Kybd.Active();
						}
					}
				}
			}
			Graphics graphics = form.CreateGraphics();
			// OnMouseMove calls this method twice per step, first at the old y to remove the
			// previous line, then at the new y.
			UiDraw.InvertLine(graphics, 0, yResizedMview, UiCtrl.ClientWidth(form), yResizedMview);
			if (graphics != null)
			{
				graphics.Dispose();
			}
		}

		public void ScrollSelectTimer()
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.ScrollSelectTimer();
			}
		}

		/// <summary>
		/// Counts slots that hold an index and also have a view, so slots dropped by layout are not
		/// counted.
		/// </summary>
		public int ViewCount()
		{
			int result = 0;
			if (this != null)
			{
				if (TrkStaff.m_rgiTrackOrLoop != null && this.m_rgView != null)
				{
					for (int i = 0; i < 8; i++)
					{
						if (TrkStaff.m_rgiTrackOrLoop[i] != -1 && this.m_rgView[i] != null)
						{
							result++;
						}
					}
				}
			}
			return result;
		}

		public void RemoveBottomView()
		{
			// Empties the lowest occupied slot from 7 up to 1, never slot 0, and lays out once.
			for (int i = 7; i >= 1; i--)
			{
				if (TrkStaff.m_rgiTrackOrLoop[i] != -1)
				{
					this.SetViewTrack(i, -1);
					this.SetViewExtent(false);
					return;
				}
			}
		}

		public void DispatchEdit(ToolStripItem mi)
		{
			ViewStaff[] rgView = this.m_rgView;
			if (rgView != null)
			{
				// Events are suppressed while the edit runs, so scroll bar changes it causes don't
				// reach UpdateTrackScroll. An empty focused slot asserts and falls back to slot 0.
				this.m_fIgnoreEvents = true;
				int iViewFocus = this.m_iViewFocus;
				ViewStaff viewStaff = rgView[iViewFocus];
				if (viewStaff != null)
				{
					viewStaff.DispatchEdit(mi);
				}
				else
				{
					ErrMgr.DebugAssertFalseUlc(1487);
					this.m_rgView[0].DispatchEdit(mi);
				}
				this.m_fIgnoreEvents = false;
			}
		}

		public void NoteAttrMenu(int iMenuItem)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.NoteAttrMenu(iMenuItem);
			}
			else
			{
				ErrMgr.DebugAssertFalseUlc(1487);
			}
		}

		/// <summary>
		/// Falls back to slot 0 after an assert. With neither view present, both outputs are
		/// written as 0 and false is returned.
		/// </summary>
		public unsafe bool GetSelection(int* ticksStart, int* ticksEnd)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				return viewStaff.GetSelection(ticksStart, ticksEnd, 0);
			}
			if (rgView[0] != null)
			{
				ErrMgr.DebugAssertFalseUlc(1488);
				return this.m_rgView[0].GetSelection(ticksStart, ticksEnd, 0);
			}
			*ticksStart = 0;
			*ticksEnd = 0;
			return false;
		}

		public int ClefSelected()
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				return viewStaff.ClefSelected();
			}
			// Falls back to slot 0's view when the focused slot is empty.
			return rgView[0].ClefSelected();
		}

		public int ClefCount()
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				return viewStaff.ClefCount();
			}
			return rgView[0].ClefCount();
		}

		public void MouseOverKybdKey(int iNote)
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.MouseOverKybdKey(iNote);
			}
		}

		public bool TransposeSelection(int iNoteTranspose, int flags)
		{
			// Does nothing and returns false while the form is hidden.
			if (base.Visible)
			{
				int iViewFocus = this.m_iViewFocus;
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff;
				viewStaff = rgView[iViewFocus];
				if (viewStaff != null)
				{
					return viewStaff.TransposeSelection(iNoteTranspose, flags);
				}
			}
			return false;
		}

		public void AddChordLabels()
		{
			this.m_rgView[this.m_iViewFocus].AddChordLabels();
		}

		public void SetViewExtent(bool fHide)
		{
			// Lays out all eight slots from top to bottom. num is the running y, and viewStaff is
			// the previous kept view, which gets the current one as its alternate, so the views
			// form a chain top to bottom.
			TrkStaff.m_fMviewScrollVisible = PageMgr.UpdateMviewScroll(0, this.MviewScroll);
			int i = 0;
			int num = 0;
			ViewStaff viewStaff = null;
			this.m_x2 = UiCtrl.ClientWidth(this) - 10;
			if (TrkStaff.m_fMviewScrollVisible)
			{
				this.m_x2 -= this.MviewScroll.Width;
			}
			do
			{
				if (TrkStaff.m_rgiTrackOrLoop[i] == 0)
				{
					TrkStaff.m_rgiTrackOrLoop[i] = -1;
				}
				if (TrkStaff.m_fMviewScrollVisible)
				{
					TrkStaff.m_rgiTrackOrLoop[i] = TrkUtil.ITrackOfKindIndex(this.MviewScroll.Value + i, 0);
				}
				int iTrackOrLoop = this.ITrackOrLoopOfView(i);
				bool flag = i == 0 || !fHide;
				// A non-loop slot is dropped when it is empty, above the track count, or not a
				// kind-0 track; loops skip these checks. With fHide, every slot except slot 0 is
				// dropped, and slot 0 is kept without being remeasured.
				if ((iTrackOrLoop >= -1 && (iTrackOrLoop == -1 || iTrackOrLoop > g.Tracks.Count() || TrkUtil.TrackKind(iTrackOrLoop) != 0)) || !flag)
				{
					this.m_rgView[i] = null;
					this.m_rgyHeight[i] = 0;
				}
				else
				{
					this.EnsureViewInstance(i);
					this.m_rgView[i].SetTrackOrLoop(iTrackOrLoop);
					float yzTopClef = 0f;
					if (!fHide)
					{
						// Views start at x 12. num is the running y offset, and SetView1 returns
						// the view's height through yzStaffHeight.
						RectangleF clip = new RectangleF(12f, (float)num, (float)(this.m_x2 - 12), 0f);
						float yzStaffHeight = 0f;
						this.m_rgView[i].SetView1(this, null, TrkStaff.m_zoom, clip, 0, 7, 0f, 50, 0f, ref yzTopClef, ref yzStaffHeight);
						this.m_rgyHeight[i] = (int)yzStaffHeight;
						// With the scroll bar visible, the first slot after slot 0 that would
						// extend past the client height is dropped together with every later slot,
						// and the loop stops there.
						if (TrkStaff.m_fMviewScrollVisible && i > 0 && this.m_rgyHeight[i] + num > UiCtrl.ClientHeight(this))
						{
							this.m_rgView[i] = null;
							this.m_rgyHeight[i] = 0;
							for (int j = i + 1; j < 8; j++)
							{
								this.m_rgView[j] = null;
								this.m_rgyHeight[j] = 0;
							}
							break;
						}
					}
					this.m_rgView[i].SetViewAlt(null);
					if (viewStaff != null)
					{
						viewStaff.SetViewAlt(this.m_rgView[i]);
					}
					viewStaff = this.m_rgView[i];
					num += this.m_rgyHeight[i];
					viewStaff.SetGrid(this.m_nlenGrid);
				}
				i++;
			}
			while (i < 8);
			if (!fHide)
			{
				if (!TrkStaff.m_fMviewScrollVisible)
				{
					// Without the scroll bar, the form is resized to fit its views; for example,
					// heights of 80 and 70 make it 150 pixels tall.
					if (num != base.Height)
					{
						UiCtrl.SetCtrlHeight(this, num);
					}
				}
			}
		}

		public void NotePropsChanged()
		{
			int iViewFocus = this.m_iViewFocus;
			ViewStaff[] rgView = this.m_rgView;
			ViewStaff viewStaff = rgView[iViewFocus];
			if (viewStaff != null)
			{
				viewStaff.NotePropsChanged();
			}
		}

		public void ShowNoteDragTime(int ticks, string strSuffix)
		{
			// A negative tick count clears the readout. Otherwise the time is formatted, followed
			// by a space and the suffix when one is given.
			if (ticks < 0)
			{
				g.Core.MousePosStr(null);
				this.m_strShowNoteDragPrev = null;
				return;
			}
			string text = SeqMgr.FormatTimeOfTicks(ticks, false, 6);
			if (!string.IsNullOrEmpty(strSuffix))
			{
				text = text + " " + strSuffix;
			}
			if (this.m_strShowNoteDragPrev != text)
			{
				this.m_strShowNoteDragPrev = text;
				g.Core.MousePosStr(text);
			}
		}

		public void SetToolTip(string strToolTip)
		{
			// Skips SetToolTip when the text is unchanged.
			if (this.m_strTooltipPrev != strToolTip)
			{
				this.m_strTooltipPrev = strToolTip;
				this.ToolTip1.SetToolTip(this, strToolTip);
			}
		}

		public int TicksOfXzGrid(int xz, bool fInterpolate)
		{
			int result = 0;
			// Removes the 12-pixel left offset used by SetView1's clip and undoes the zoom; with a
			// grid, the point is moved another 23 staff pixels left. For example, xz 212 at zoom 2
			// gives 100, or 77 with a grid.
			float num = (xz - 12) / TrkStaff.m_zoom;
			int nlenGrid = this.m_nlenGrid;
			if (nlenGrid != 0)
			{
				num -= 23f;
			}
			int xv = (int)num;
			int ticksNext = this.StaffTimeShared().TicksOfXv(xv);
			// Only interpolates without a grid, and only if the earlier bound doesn't come after
			// the later one.
			if (nlenGrid == 0 && fInterpolate)
			{
				int ticksPrev = this.StaffTimeShared().TicksOfXv1(xv);
				if (ticksPrev <= ticksNext)
				{
					int xvPrev = this.StaffTimeShared().XvOfTicks(ticksPrev);
					int xvNext = this.StaffTimeShared().XvOfTicks(ticksNext);
					int n = Quantize.TicksOfNlen(Quantize.GetRegNlenMinNote());
					if (this.StaffTimeShared().GetXvMax(ref result))
					{
						// More than 200 pixels past the last drawn x, each 15 pixels (0.06666667 =
						// 1/15) adds one minimum note length after ticksNext. For example, 45
						// pixels past adds 3·n.
						float xvPastEnd = result + 200f;
						if (num >= xvPastEnd)
						{
							return (int)((num - xvPastEnd) * 0.06666667f) * n + ticksNext;
						}
					}
					// Snaps to whole multiples of n inside the interval. For example, prev 0, next
					// 480, n 120 and frac 0.5 give (4 + 1)·0.5 = 2.5, which truncates to 2 and
					// yields 240.
					if (xvNext > xvPrev && n > 0)
					{
						float frac = (num - xvPrev) / (xvNext - xvPrev);
						ticksNext = (int)(((ticksNext - ticksPrev) / n + 1) * frac) * n + ticksPrev;
					}
				}
			}
			return ticksNext;
		}

		private void AfterConstructed()
		{
			SizeF size = new SizeF(6f, 13f);
			this.AutoScaleDimensions = size;
			this.CtrlFocusIgnore.BackColor = g.Core.BackColor;
			this.ToolTip1.ShowAlways = true;
			base.SetStyle(ControlStyles.UserPaint, true);
			base.SetStyle( ControlStyles.AllPaintingInWmPaint, true);
			// Eight slots, matching the static index array. Slot 0 gets a view right away, so
			// OnPaint's guard can pass before the first layout.
			this.m_rgView = new ViewStaff[8];
			this.m_rgyHeight = new int[8];
			this.EnsureViewInstance(0);
			// A placeholder maximum; ShowHide sets the real one from the track count.
			this.MviewScroll.Maximum = 1073741823;
			this.m_iViewFocus = 0;
			TrkStaff.SetZoom((float)RegUtilAs.GetRegSettingLong(TrkCompose.SZ_CompZ, 100) * 0.01f);
			this.m_st = new StaffTime();
			LocalizeGen.LocalizeForm(this);
		}

		private void SetViewTrack(int iView, int iTrackOrLoop)
		{
			// A negative iView clears all eight indexes. The view instances are untouched until
			// the next SetViewExtent.
			if (iView < 0)
			{
				iView = 0;
				do
				{
					TrkStaff.m_rgiTrackOrLoop[iView] = -1;
					iView++;
				}
				while (iView < 8);
			}
			else
			{
				TrkStaff.m_rgiTrackOrLoop[iView] = iTrackOrLoop;
			}
		}

		private int ITrackOrLoopOfView(int iView)
		{
			// In a temporary sequence, slot 0 reports track 1 and every other slot reports -1,
			// whatever the array holds.
			if (SeqMgr.InTempSequence())
			{
				int num = 1;
				if (iView != 0)
				{
					num = -num;
				}
				return num;
			}
			return TrkStaff.m_rgiTrackOrLoop[iView];
		}

		private void UpdatePos(bool fForceTop)
		{
			if (base.Visible)
			{
				// While scrolling is delayed, the view doesn't move, but the insertion point is
				// still updated below.
				if (this.m_cDelayScroll == 0)
				{
					TrkUtil.TrackTicksPerMeasure(TrkStaff.m_rgiTrackOrLoop[0], this.m_ticksPos);
					int ticks = this.m_ticksPos;
					if (ticks < this.m_posMinVisible)
					{
						fForceTop = true;
					}
					int num = this.StaffTimeShared().XvOfTicks(ticks);
					int x = this.m_x2;
					int xScroll;
					// The scroll threshold is m_x2 minus 120, or 100 on narrow forms. For example,
					// with m_x2 at 600 the threshold is 480, and a position at x 250 with zoom 2
					// (500) scrolls.
					if (x >= 220)
					{
						xScroll = x - 120;
					}
					else
					{
						xScroll = 100;
					}
					if (TrkStaff.m_zoom * num > xScroll || fForceTop)
					{
						int ticksMeasure = TrkUtil.TrackMeasureStart(TrkStaff.m_rgiTrackOrLoop[0], this.m_ticksPos);
						// If the view already starts at this measure, it starts at the position
						// itself instead, so it still moves forward.
						if (this.m_posMinVisible == ticksMeasure)
						{
							this.m_posMinVisibleNext = this.m_ticksPos;
						}
						else
						{
							this.m_posMinVisibleNext = ticksMeasure;
						}
						PageMgr.InvalidateWinIfVisible(this);
					}
				}
				this.SetInsertionPoint();
			}
		}

		private void SetInsertionPoint()
		{
			for (int i = 0; i < 8; i++)
			{
				ViewStaff[] rgView = this.m_rgView;
				ViewStaff viewStaff = rgView[i];
				if (viewStaff != null)
				{
					viewStaff.SetInsertionPoint(this.m_ticksPos);
				}
			}
		}

		private void SetViewFocus(int iTrackOrLoop)
		{
			// Has no effect unless the index is in a slot that has a view.
			int num = this.IViewOfTrackOrLoop(iTrackOrLoop, true);
			if (num >= 0)
			{
				ViewStaff[] rgView = this.m_rgView;
				if (rgView[num] != null)
				{
					this.m_iViewFocus = num;
				}
			}
		}

		private int IrgViewOfY(int y)
		{
			// Adds up the heights of slots that have views and returns the first one whose bottom
			// is below y. Past the last view, it returns the last slot with a view, and 0 if there
			// is none. For example, with heights 80 and 70, y 100 and y 200 both give slot 1.
			int num = 0;
			int result = 0;
			int i = 0;
			ViewStaff[] rgView = this.m_rgView;
			while (i < 8)
			{
				if (rgView[i] != null)
				{
					num += this.m_rgyHeight[i];
					if (y < num)
					{
						return i;
					}
					result = i;
				}
				i++;
			}
			return result;
		}

		private void MviewScroll_ValueChanged(object sender, EventArgs e)
		{
			if (!this.m_fIgnoreEvents)
			{
				// Both the ValueChanged and Scroll events take this path, so one drag may call
				// UpdateTrackScroll twice; repeated values stop at the slot 0 check.
				this.UpdateTrackScroll(this.MviewScroll.Value);
			}
		}

		private void MviewScroll_Scroll(object sender, ScrollEventArgs e)
		{
			if (!this.m_fIgnoreEvents)
			{
				this.UpdateTrackScroll(e.NewValue);
			}
		}

		private void UpdateTrackScroll(int iValNew)
		{
			if (TrkStaff.m_fMviewScrollVisible)
			{
				int num = TrkUtil.ITrackOfKindIndex(iValNew, 0);
				if (TrkStaff.m_rgiTrackOrLoop[0] != num)
				{
					if (num != -1)
					{
						// SetViewExtent refills the slots from MviewScroll.Value rather than from
						// iValNew. If the active track has scrolled out, the new top track becomes
						// active.
						this.SetViewExtent(false);
						if (!this.IsTrackOrLoopVisible(Core.TrackActive()))
						{
							g.Core.SetTrackActive(TrkStaff.m_rgiTrackOrLoop[0]);
						}
						PageMgr.InvalidateWinIfVisible(this);
					}
				}
			}
		}

		private AsNative.ITrack TrkOfView(int iView)
		{
			AsNative.ITrack result = null;
			// Whether the slot is a loop is judged from the focused slot. Loops resolve through
			// LoopMgr, tracks must be in 1..Count, and anything else gives null.
			int num = TrkStaff.m_rgiTrackOrLoop[this.m_iViewFocus];
			if (num < -1)
			{
				result = LoopMgr.TrackOfLoop(LoopMgr.ILoopOfITrackOrLoop(TrkStaff.m_rgiTrackOrLoop[iView]));
			}
			else if (num >= 1 && num <= g.Tracks.Count())
			{
				result = g.Tracks[num];
			}
			return result;
		}

		protected override void Dispose(bool b)
		{
			// When disposing, the components are released first, and the base class is disposed
			// even if that throws.
			if (b)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		static TrkStaff()
		{
			Y_PIXELS_BETWEEN_STAFFS = 32;
			XINC_GRID_MEASURE = 6;
			XINC_GRID = 30;
			RIGHT_MARGIN = 120;
			C_UNDO_SEL_ENTRIES = 6;
			SZ_MVS = "MVS";
			TrkStaff.m_pformActive = null;
			// The array starts zero-filled; SetViewExtent treats a 0 entry as empty.
			TrkStaff.m_rgiTrackOrLoop = new int[8];
			m_yResizedMview = 0;
			TrkStaff.m_iTrackOrLoopPrev = -1;
			TrkStaff.m_yDragPrev = 0;
			TrkStaff.m_fPaintOnStack = false;
		}
	}
}
