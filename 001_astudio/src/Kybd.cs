/*
 * Draws and drives an on-screen instrument that is a piano keyboard, a guitar or bass fretboard,
 * or a grid of named drums from a percussion map. The drum grid is chosen first when s_percMap is
 * set, and otherwise m_fKybdNotFret picks keyboard or fretboard. Mouse and computer-key input
 * become note-on and note-off events sent to SynthMgr.HandleMidiEvent. Events coming back through
 * HandleMidiEvent flip per-note bit flags in m_iKeyState and redraw that key, and UpdatePosition
 * marks as targets the notes held at the current song position. In step mode HandleMidiEvent
 * advances a step once the played keys satisfy the targets. Static layout tables built by
 * SetHeight, KeysResized and FretResized feed both hit-testing and painting, and a shared cached
 * bitmap holds the static background until InvalidateThisWin discards it.
 */
using AsNative;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;
using IAddins;

namespace astudio
{
	/// <summary>
	/// Also see SynthMgr.EnableDisablePlayerPianoEvents()
	/// </summary>
	public partial class Kybd : IAsEditForm
	{
		/// <summary>
		/// Hidden 1x1 control that ShowHide makes the active control, so keyboard focus rests on it
		/// after the form is shown.
		/// </summary>
		private CtrlFocus CtrlFocusIgnore;
		private System.ComponentModel.Container components = null;

		public static string SZ_Capo = "Capo";
		public static string SZ_GtrStl = "GtrStl";
		public static string SZ_GtrStl1 = "GtrStl1";

		/// <summary>
		/// Style codes compared with m_gtr.Style(); YofIString and FretDraw shift the string rows
		/// and neck edges for the 4- and 5-string bass values.
		/// </summary>
		public static int GTRSTYLE_6String = 0;
		public static int GTRSTYLE_4StringBass = 1;
		public static int GTRSTYLE_5StringBass = 2;
		public static int GTRSTYLE_6StringBass = 3;
		/// <summary>
		/// Base MIDI notes for the two typing rows mapped in AfterConstructed: the Q row adds
		/// offsets 0-19 to g_iNoteQKybd and the Z row adds 0-16 to g_iNoteZKybd; the properties
		/// dialog can change both by reference.
		/// </summary>
		public static int g_iNoteQKybd = 60;
		public static int g_iNoteZKybd = 48;


		//
		static int WIDTH_NUT = 11;
		/// <summary>
		/// Lower clamp for the width of fret 0 in FretResized.
		/// </summary>
		static int m_xWidthFretMin = 12;
		//
		static Kybd m_pformActive = null;
		/// <summary>
		/// Shared by the keyboard and fret painters; InvalidateThisWin disposes it so the next
		/// paint rebuilds it at the current size and mode.
		/// </summary>
		static Bitmap m_bmAutoredraw = null; //if !=null, just redraw this instead of redrawing everything
		//
		static int MIN_KeyToNote = 44;
		static int MAX_KeyToNote = 93;
		/// <summary>
		/// Indexed by keyCode - 44 for key codes 44 through 93; -1 means unmapped, 0-19 is a Q-row
		/// offset, and 48-64 is a Z-row offset plus 48.
		/// </summary>
		static sbyte[] s_mpKeyToNote = new sbyte[50];

		//
		static bool m_fKybdNotFret = true;
		static bool m_fEnableKeyTarget = true;
		static int m_iTrack;
		static GuitarTuning m_gtr;
		/// <summary>
		/// One byte of KS_* flags per MIDI note 0-127; the flags are independent bits, so a note
		/// can be down, targeted and hovered at once.
		/// </summary>
		static sbyte[] m_iKeyState = new sbyte[128];
		/// <summary>
		/// Holds only the KS_Target bit last sent to the external lighted keyboard, so ToggleKey
		/// calls SyncExtKybd only when that bit actually changes.
		/// </summary>
		static sbyte[] m_iKeyStateEcho = new sbyte[128];
		// keyboard piano
		static int NOTE_IS_TARGET = 256;
		/// <summary>
		/// KS_TargetAdv is set together with KS_Target and cleared when the note goes down; with
		/// register bit 201 off, step mode waits until no note carries it.
		/// </summary>
		static int KS_TargetAdv = 16;
		static int KS_PlayerPiano = 8;
		static int KS_MouseOver = 4;
		static int KS_Down = 2;
		static int KS_Target = 1;
		/// <summary>
		/// Last note sounded by a mouse press, or -1; a double-click resends it, and dragging off
		/// it releases it.
		/// </summary>
		static int m_iNoteOnPrev;
		static int m_yKb = 4;
		/// <summary>
		/// Form heights chosen by SetHeight; m_yKbHeight, the drawn key height, is set alongside as
		/// 100, 60 or 18.
		/// </summary>
		static int KYBD_HEIGHT_TALL = 108;
		static int KYBD_HEIGHT_MEDIUM = 68;
		static int KYBD_HEIGHT_SHORT = 24;
		static int m_widthWhiteKey = 17;
		static int m_widthBlackKey = 10;
		static int m_iNoteKybdMin ;
		static int m_iNoteKybdMax;
		/// <summary>
		/// Cumulative right edges in unscrolled pixels: m_xWk[n + 1] is the right edge of the last
		/// white key at or below note n, m_xBk[n + 1] is the right edge of black key n, and entry 0
		/// is the left edge of note 0.
		/// </summary>
		static short[] m_xWk = new short[129];
		static short[] m_xBk = new short[129];
		/// <summary>
		/// Visible keyboard span in client pixels after m_xOffset is subtracted; the Prev copies
		/// let KeysResized skip invalidating when nothing moved.
		/// </summary>
		static int m_xKbLeft;
		static int m_xKbRight;
		static int m_yKbHeight;
		static int m_xKbLeftPrev;
		static int m_xKbRightPrev;
		static int m_yKbHeightPrev;
		/// <summary>
		/// Scroll offset subtracted from every m_xWk and m_xBk value to get a client x.
		/// </summary>
		static int m_xOffset;
		static bool m_fEchoNotes;
		/// <summary>
		/// When true, a click toggles a key: a click on a down key releases it, and mouse-up sends
		/// nothing.
		/// </summary>
		static bool m_fMouseUpToReleaseKey = false;

		// guitar fret
		static int m_iNoteOnDown;
		/// <summary>
		/// Fret left edges in pixels from the nut side, 26 entries for frets 0-25, filled by
		/// FretResized.
		/// </summary>
		static int[] m_mpXofFret;
		/// <summary>
		/// For each string 0-5, the fret picked while Shift was held, or -1; ShiftKeyReleased
		/// sounds and clears these.
		/// </summary>
		static int[] m_mpStringToFret;

		/// <summary>
		/// Used by other routines to tell if Shift key was pressed
		/// while a note is still recording.
		/// </summary>
		static bool m_fShiftKeyReleasedOnStack = false;
		//
		static bool m_fIgnoreUpdatePos = false;
		//
		static int m_xScaleWidth;
		/// <summary>
		/// Vertical neck bounds set by FretDraw for the current guitar style and read by
		/// YofIString.
		/// </summary>
		static int m_yTop;
		static int m_yBottom;
		static int m_yScaleHeight;
		/// <summary>
		/// Read from register bit 114 on every FretDraw; when set, fret x positions are mirrored so
		/// fret 0 sits at the right edge.
		/// </summary>
		static bool m_fShowNeckShowNeckOnRight;
		//
		static bool m_fUsingAutoredraw;

		// percussion map
		static PercMap s_percMap;
		/// <summary>
		/// Grid size of the drum view, at least 1 each, computed by PercResized.
		/// </summary>
		static int s_cDrumRows = 0;
		static int s_cDrumCols = 0;
		/// <summary>
		/// Drum index under the left press, reset to -1 on mouse-up; it is the source drum of a
		/// drag move.
		/// </summary>
		static int s_iDrumMouseDown = -1;
		static bool s_fInDragDrop = false;
		/// <summary>
		/// Drum under the last right-click, or -1 over empty space; the context-menu handler acts
		/// on it.
		/// </summary>
		static int s_iDrumPropsMenu;

		/// <summary>
		/// If InitializeComponent or AfterConstructed throws, the finally block disposes the
		/// half-built form before the exception leaves the constructor.
		/// </summary>
		public Kybd()
		{
			bool fReady = false;
			try {
				//
				// Required for Win Form Designer support
				//
				InitializeComponent();
				//
				// after %InitializeComponent
				//
				AfterConstructed();
				//
				fReady = true;
			}
			finally {
				if (!fReady)
					base.Dispose(true);
			}
		}

		void DisposeComponents()
		{
			if (components != null)
				components.Dispose();
		}

		/// <summary>
		/// Components are disposed before the base form, and the finally block still disposes the
		/// base if that throws.
		/// </summary>
		protected override void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) {
				try {
					DisposeComponents();
				}
				finally {
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CtrlFocusIgnore = new astudio.CtrlFocus();
			// 
			// CtrlFocusIgnore
			// 
			this.CtrlFocusIgnore.BackColor = System.Drawing.Color.Black;
			this.CtrlFocusIgnore.Location = new System.Drawing.Point(0, 0);
			this.CtrlFocusIgnore.Name = "CtrlFocusIgnore";
			this.CtrlFocusIgnore.Size = new System.Drawing.Size(1, 1);
			this.CtrlFocusIgnore.TabIndex = 0;
			this.Controls.Add(this.CtrlFocusIgnore);
			// 
			// Kybd
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(633, 68);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Kybd";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "";

		}

		/// <summary>
		/// Re-evaluates player-piano event routing and clears the static active-form pointer, so
		/// IsEditFormVisible reports false once the form is closed.
		/// </summary>
		protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e) {
			SynthMgr.EnableDisablePlayerPianoEvents();
			m_pformActive = null;
			PageMgr.FormIsUnloaded(astudioPgType.Kybd);
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Clearing the context menu first means a menu appears only after a right-press over the
		/// drum grid, where PercOnMouseDown sets it again; mode order is drum map, then keyboard,
		/// then fretboard.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			ContextMenuStrip = null;
			if (s_percMap != null) 
				PercOnMouseDown(e);
			else if (m_fKybdNotFret) 
				KybdOnMouseDown(e);
			else 
				FretOnMouseDown(e);
			base.OnMouseDown(e);
		}
		/// <summary>
		/// Resends a note-on at velocity 64 for the last mouse-pressed note; nothing is sent while
		/// m_iNoteOnPrev is -1.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			if (m_iNoteOnPrev != -1)
				SynthMgr.HandleMidiEvent(0x9000, 0, m_iNoteOnPrev, 64);
			base.OnDoubleClick(e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (s_percMap != null) 
				PercOnMouseMove(e);
			else if (m_fKybdNotFret) 
				KybdOnMouseMove(e);
			else 
				FretOnMouseMove(e);
			base.OnMouseMove(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (s_percMap != null) 
				PercOnMouseUp(e);
			else if (m_fKybdNotFret) 
				KybdOnMouseUp(e);
			else 
				FretOnMouseUp(e);
			base.OnMouseUp(e);
		}
		/// <summary>
		/// Passing -1 tells the staff that no key is under the mouse.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			if (TrkStaff.IsEditFormVisible() && PageMgr.PageActive() == astudioPgType.FullScore) {
				TrkStaff.Active().MouseOverKybdKey(-1);
			}
			base.OnMouseLeave(e);
		}
		/// <summary>
		/// AfterConstructed makes the form opaque and user-painted, so each of the three painters
		/// must cover the whole client area itself.
		/// </summary>
		protected override void OnPaint(PaintEventArgs epaint)
		{
			base.OnPaint(epaint);
			if (s_percMap != null) {
				PercDraw(epaint);
			}
			else if (m_fKybdNotFret) {
				KybdOnPaint(epaint);
			}
			else {
				FretDrawFgAndBg(epaint.Graphics);
			}
		}
		/// <summary>
		/// Replaces the default drag cursors with a cross while dragging from this form.
		/// </summary>
		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			e.UseDefaultCursors = false;
			Cursor.Current = Cursors.Cross;
		}
		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
		{
			PageMgr.DragDropSrc_QueryContinueDrag(e);
		}
		/// <summary>
		/// Only string data can be dropped, and only as a copy while the left mouse button alone is
		/// held (KeyState 1).
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(typeof(string)))
				e.Effect = DragDropEffects.None;
			else if (e.KeyState == 1) {
				e.Effect = DragDropEffects.Copy;
			}
			else
				e.Effect = DragDropEffects.None;
			base.OnDragOver(e);
		}

		/// <summary>
		/// Only drags started from the drum grid are handled, and e.X and e.Y are screen
		/// coordinates, so they are converted to client coordinates first. A drop off any drum
		/// moves the dragged drum to the last slot: dragging drum 2 into empty space with 8 drums
		/// moves it to index 7. The map is then saved to the track.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			if (s_fInDragDrop) {
				int iDrumOnMouseUp;

				Point point = new Point(e.X, e.Y);
				Point pointClient = PointToClient(point);
				iDrumOnMouseUp = PercDrumOfXY(pointClient.X, pointClient.Y);
				if (iDrumOnMouseUp < 0)
					iDrumOnMouseUp = s_percMap.DrumCount() - 1;
				if (s_iDrumMouseDown != iDrumOnMouseUp && s_iDrumMouseDown != -1) {
					s_percMap.MoveDrumTo(s_iDrumMouseDown, iDrumOnMouseUp);
					s_percMap.SaveToTrack(m_iTrack);
				}
			}
			PageMgr.InvalidateWinIfVisible(this);
			base.OnDragDrop(e);
		}
		
		/// <summary>
		/// Show clears all mouse and fret-press state, rebuilds the layout through SetHeight,
		/// reloads the active track, then gives focus to the hidden control; the wait-cursor check
		/// runs before and after the show. TipOnce shows the tip only in keyboard mode with
		/// register bit 33 set. Hide closes the form, so it is not shown again.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public override bool ShowHide(Int32 flags)
		{
			if ((flags & SHOWHIDE.Show) != 0) {
				m_iNoteOnPrev = -1;
				SetHeight();
				if (this.Cursor == Cursors.WaitCursor && g.MDI.Cursor == Cursors.Default)
					this.Cursor = Cursors.Default;
				m_fShiftKeyReleasedOnStack = false; //May be off on error
				m_iNoteOnDown = -1;
				m_iNoteOnPrev = -1;
				for (int i = 0; i <= 5; i++) {
					m_mpStringToFret[i] = -1;
				}
				SetTrackOrLoop(Core.TrackActive());
				PageMgr.ShowFormFlickerFree(this);
				ActiveControl = CtrlFocusIgnore;
				if (this.Cursor == Cursors.WaitCursor && g.MDI.Cursor == Cursors.Default)
					this.Cursor = Cursors.Default;
			}
			if (((flags & SHOWHIDE.TipOnce) != 0) && m_fKybdNotFret && RegUtilAs.TestRegBit(33)) {
				Size size = MDI.ScaleSize(10, 50);
				DlgShowTip.ShowTip("Right-click any key to turn off note names or to change to Guitar", 
					null, this, 174, size, false);
			}
			if ((flags & SHOWHIDE.Hide) != 0) {
				base.Hide();
				m_pformActive = null;
				base.Close();
			}
			return true;
		}
		/// <summary>
		/// Key state is reset, which also sends note-offs to a lighted keyboard, before the track's
		/// fret properties are loaded into m_gtr; the cached background is then dropped because the
		/// tuning may differ.
		/// </summary>
		public override void SetTrackOrLoop(int iTrackOrLoop)
		{
			m_iTrack = iTrackOrLoop;
			ResetKeyState();
			if (CopyMePage.IsActive())
				UpdatePosition(false);
			string sz = null;
			GuitarTuning.TrkLoadFretProps(iTrackOrLoop, ref sz);
			m_gtr.LoadProps(sz);
			InvalidateThisWin();
		}

		/// <summary>
		/// Targets are never recomputed while playing, recording, ignoring position updates, or
		/// while Performer is active. Outside a temporary sequence, and with key targets, step mode
		/// or CopyMe enabled, they are recomputed; otherwise every key flag is cleared. The drum
		/// view uses the keyboard path.
		/// </summary>
		public override void UpdatePosition([MarshalAsAttribute(UnmanagedType.U1)] bool fForceTop)
		{
			if (!RecPlay.IsPlayingOrRecording() && !m_fIgnoreUpdatePos && !Performer.IsActive()) {
				if (!SeqMgr.InTempSequence() && (IsEnableKeyTarget() || PosMgr.GetStepMode() || CopyMePage.IsActive())) {
					if (s_percMap != null || m_fKybdNotFret) 
						KybdUpdatePosition(fForceTop);
					else 
						FretUpdatePosition(fForceTop);
				}
				else {
					if (ResetKeyState())
						PageMgr.InvalidateWinIfVisible(this);
				}
			}
		}
		/// <summary>
		/// All three layouts are recomputed whatever the current mode, so switching modes later
		/// finds tables that match the current size.
		/// </summary>
		public override void Resized()
		{
			m_xScaleWidth = ClientSize.Width;
			m_yScaleHeight = ClientSize.Height;
			KeysResized();
			FretResized();
			PercResized();
			InvalidateThisWin();
		}

		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public static bool IsEditFormVisible() {
			return (m_pformActive != null) ? m_pformActive.Visible : false;
		}

		public static Kybd Active() {
			return m_pformActive;
		}

		public static void EnableKybdNotFret([MarshalAsAttribute(UnmanagedType.U1)] bool fKybdNotFret) {
			m_fKybdNotFret = fKybdNotFret;
		}
		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public static bool IsKybdNotFret() {
			return m_fKybdNotFret;
		}
		public static void EnableKeyTarget([MarshalAsAttribute(UnmanagedType.U1)] bool fEnable) {
			m_fEnableKeyTarget = fEnable;
		}
		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public static bool IsEnableKeyTarget() {
			return m_fEnableKeyTarget;
		}

		/// <summary>
		/// Replaces the static active-form pointer; all the static state in this class is shared by
		/// whichever form is active.
		/// </summary>
		public static Kybd CreateEditForm()
		{
			m_pformActive = new Kybd();
			return m_pformActive;
		}

		/// <summary>
		/// Shift tells Kybd to build a chord out of recorded notes,
		/// rather than note-off the previous note when receiving a new note-on.
		/// m_fShiftKeyReleasedOnStack must be true if the ShiftKey is actually up.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public static bool IsBuildingChord()
		{
			// True while ShiftKeyReleased is sounding the held frets, as well as while Shift is
			// physically down.
			return m_fShiftKeyReleasedOnStack || UiCtrl.IsShiftKeyPressed();
		}

		/// <summary>
		/// In keyboard mode the dialog edits a fresh GuitarTuning loaded from the active track,
		/// leaving m_gtr untouched; in fret mode it edits m_gtr directly. Afterwards the mode is
		/// recomputed from register bit 50 and tab-page visibility, and the height is laid out
		/// again. The new key range goes to SynthMgr only in keyboard mode and only if it changed.
		/// A flip of register bit 116, which also zeroes the form height in SetHeight, reshows the
		/// page.
		/// </summary>
		public static void ShowKybdFretPropertiesDialog() {	
			if (s_percMap != null)
				return;
			GuitarTuning gtr;
			int iNoteKybdMinOld = 0, iNoteKybdMaxOld = 0;
			int iNoteQKybdMin, iNoteQKybdMax;
			bool fKybdNotFret = IsKybdNotFret();
			string sz = null;
			bool fEditTuning = false;

			SynthMgr.GetKybdRange(ref iNoteKybdMinOld, ref iNoteKybdMaxOld);
			iNoteQKybdMin = iNoteKybdMinOld;
			iNoteQKybdMax = iNoteKybdMaxOld;
			if (fKybdNotFret) {
				gtr = new GuitarTuning();
				GuitarTuning.TrkLoadFretProps(Core.TrackActive(), ref sz);
				gtr.LoadProps(sz);
			}
			else {
				gtr = m_gtr;
			}
			bool fModesOld = RegUtilAs.TestRegBit(116);
			new DlgKbdFretProps().ShowDlg(
					ref g_iNoteQKybd, ref g_iNoteZKybd, 
					ref iNoteQKybdMin, ref iNoteQKybdMax,
					gtr, ref fEditTuning);
			fKybdNotFret = !RegUtilAs.TestRegBit(50) && !PageMgr.IsFormVisible(astudioPgType.TrkTab);
			EnableKybdNotFret(fKybdNotFret);
			if (m_pformActive != null)
				m_pformActive.SetHeight();
			MDI.LayoutForms();
			if (m_pformActive != null)
				m_pformActive.InvalidateThisWin();
			if (IsKybdNotFret()) {
				if (iNoteQKybdMin != iNoteKybdMinOld || iNoteQKybdMax != iNoteKybdMaxOld)
					SynthMgr.SetKybdRange(iNoteQKybdMin, iNoteQKybdMax);
			}
			if (fModesOld != RegUtilAs.TestRegBit(116))
				PageMgr.ReshowCurPage();
		}

		/// <summary>
		/// Returns whether any note had flags; any note whose echo bit is lit is turned off on the
		/// external keyboard before its flags are zeroed.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public static bool ResetKeyState() {
			bool bRet = false;
			for (int i = 0; i < 128; i++) {
				if (m_iKeyState[i] != 0) {
					bRet = true;
					if ((m_iKeyStateEcho[i] & 0x000001) != 0) {
						m_iKeyStateEcho[i] = 0;
						SyncExtKybd(i);
					}
				}
				m_iKeyState[i] = 0;
			}
			return bRet;
		}
		/// <summary>
		/// A note number with NOTE_IS_TARGET set flips KS_Target, and KS_TargetAdv follows it. A
		/// plain note flips KS_Down: going down clears KS_TargetAdv, and going up re-arms it on a
		/// target when register bit 201 is set. Notes outside m_iNoteKybdMin..Max are ignored.
		/// Example: ToggleKey(60 | 256) on a clear key leaves 1 | 16 = 17, and a following
		/// ToggleKey(60) gives 17 ^ 2 = 19, then clears 16, leaving 3.
		/// </summary>
		public static void ToggleKey(int iNote) {
			if ((iNote & NOTE_IS_TARGET) != 0) {
				iNote &= 127;
				if (iNote < m_iNoteKybdMin || iNote > m_iNoteKybdMax)
					return;
				m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] ^ KS_Target);
				if ((m_iKeyState[iNote] & KS_Target) != 0)
					m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] | KS_TargetAdv);
				else
					m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] & ~KS_TargetAdv);
			}
			else {
				if (iNote < m_iNoteKybdMin || iNote > m_iNoteKybdMax)
					return;
				m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] ^ KS_Down);
				if ((m_iKeyState[iNote] & KS_Down) != 0)
					m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] & ~KS_TargetAdv);
				else if (RegUtilAs.TestRegBit(201) && (m_iKeyState[iNote] & KS_Target) != 0)
					m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] | KS_TargetAdv);
			}
			// sync to external kybd
			sbyte keyStatePrev = (sbyte)(m_iKeyStateEcho[iNote] & KS_Target);
			// Only a change in the target bit is echoed, so down-state changes never reach the
			// lighted keyboard.
			if (keyStatePrev != (m_iKeyState[iNote] & KS_Target)) {
				sbyte keyState = (sbyte)(m_iKeyState[iNote] & KS_Target);
				m_iKeyStateEcho[iNote] = keyState;
				SyncExtKybd(iNote);
			}
		}
		/// <summary>
		/// Shifts the KS_Down bit (2) down to 1; notes outside the visible range count as up.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public static bool IsKeyDown(int iNote) {
			if (iNote < m_iNoteKybdMin || iNote > m_iNoteKybdMax)
				return false;
			return (m_iKeyState[iNote] & KS_Down) >> 1 != 0;
		}
		public static void EchoNotes([MarshalAsAttribute(UnmanagedType.U1)] bool f) {
			m_fEchoNotes = f;
		}
		public static void MouseUpToReleaseKey([MarshalAsAttribute(UnmanagedType.U1)] bool fEnable) {
			m_fMouseUpToReleaseKey = fEnable;
		}
		/// <summary>
		/// Uses the compose page's volume slider when that page is shown, otherwise 64.
		/// </summary>
		public static int DefaultNoteVol127()
		{
			if (TrkCompose.IsEditFormVisible()) {
				return PageMgr.Vol127OfVolUser(TrkCompose.Active().SliderVolume.Value);
			}
			return 64;
		}
		public static void IgnoreUpdatePos([MarshalAsAttribute(UnmanagedType.U1)] bool fIgnore) {
			m_fIgnoreUpdatePos = fIgnore;
		}
		/// <summary>
		/// With a drum map, PageMgr.MapKeyToDrum picks a drum and its MIDI note is used; otherwise
		/// s_mpKeyToNote maps the key. With the default bases, 'W' (87) gives offset 2, so 60 + 2 =
		/// 62, and ',' (44) gives 60 on the Z row, so 48 + 60 - 48 = 60. A result of 0 means no
		/// note, so MIDI note 0 is never sent. Key-up sends a note-off, and a key-down on a note
		/// already down returns false without resending.
		/// </summary>
		[return: MarshalAsAttribute(UnmanagedType.U1)] 
		public bool HandleKey(int keyCode, int iShiftAltCtrl, int iVol)
		{
			int iNote2 = 0;
			int iDrum;
			if (s_percMap != null) {
				iDrum = PageMgr.MapKeyToDrum(keyCode);
				if (iDrum < s_percMap.DrumCount() && iDrum >= 0) {
					iNote2 = s_percMap.MidiNoteOfDrum(iDrum);
					if (iNote2 < 0)
						iNote2 = 0;
				}
			}
			else if (keyCode >= 44 && keyCode <= 93) {
				int iNote;
				iNote = s_mpKeyToNote[keyCode - 44];
				if (iNote >= 0 && iNote <= 19)
					iNote2 = g_iNoteQKybd + iNote;
				else if (iNote >= 48 && iNote <= 64)
					iNote2 = g_iNoteZKybd + iNote - 48;
				else
					iNote2 = 0;
			}
			if (iNote2 != 0) {
				int evkind = 0x9000;
				if ((KMASK.KeyUp & iShiftAltCtrl) != 0)
					evkind = 0x8000;
				else if (m_pformActive != null && IsKeyDown(iNote2))
					return false;
				SynthMgr.HandleMidiEvent(evkind, 0, iNote2, iVol);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Redraws one note immediately rather than waiting for a paint; in fret mode the whole
		/// fretboard foreground is redrawn.
		/// </summary>
		public void DrawKeyStateNow(int iNote)
		{
			if (s_percMap != null) {
				PercDrawDrum(null, s_percMap.DrumOfMidiNote(iNote), m_iKeyState[iNote]);
			}
			else if (m_fKybdNotFret) {
				KybdDrawKeyStateNow(iNote);
			}
			else {
				FretDrawFgAndBg(null);
			}
		}

		/// <summary>
		/// Clears only the KS_PlayerPiano bit on every note, leaving the down and target flags.
		/// </summary>
		public void PlayerPianoReset()
		{
			for (int i = 0; i < 128; i++) {
				m_iKeyState[i] = (sbyte)(m_iKeyState[i] & ~KS_PlayerPiano);
			}
			InvalidateThisWin();
		}

		public void PlayerPiano(int iNote, [MarshalAsAttribute(UnmanagedType.U1)] bool fOn) {
			if (iNote < m_iNoteKybdMin || iNote > m_iNoteKybdMax)
				return;
			if (fOn) {
				m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] | KS_PlayerPiano);
			} else {
				m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] & ~KS_PlayerPiano);
			}
			DrawKeyStateNow(iNote);
		}
		/// <summary>
		/// Note-on and note-off flip the down bit only when it disagrees with the event, so
		/// duplicate events change nothing. In step mode, if the scan runs past m_iNoteKybdMax then
		/// no note is unsatisfied, and the step advances; downs and targets are cleared first when
		/// idevidIn is -1. Event 0xB07B releases all down keys but keeps the targets.
		/// </summary>
		public void HandleMidiEvent(int evkind, int iParm1, int idevidIn) {
			switch (evkind) {
			case 0x9000:
			case 0x8000:
				if (SynthMgr.InKybdRange(iParm1)) {
					if ((m_iKeyState[iParm1] & KS_Down) != 0) {
						if (evkind == 0x8000) {
							ToggleKey(iParm1);
							DrawKeyStateNow(iParm1);
						}
					}
					else {
						if (evkind == 0x9000) {
							ToggleKey(iParm1);
							DrawKeyStateNow(iParm1);
						}
					}
					// Which note blocks the step depends on register bits. With 201 off, any
					// KS_TargetAdv blocks. With 201 on and 202 off, a target that is not down
					// blocks. With both on, a note that is target or down but not both blocks, so
					// extra notes also hold the step.
					if (PosMgr.GetStepMode()) {
						int iNoteT;
						for (iNoteT = m_iNoteKybdMin; iNoteT <= m_iNoteKybdMax; iNoteT++) {
							if (!RegUtilAs.TestRegBit(201)) {
								if ((m_iKeyState[iNoteT] & KS_TargetAdv) != 0)
									break;
							}
							else if (!RegUtilAs.TestRegBit(202)) {
								if ((m_iKeyState[iNoteT] & KS_Target) != 0 && (m_iKeyState[iNoteT] & KS_Down) == 0)
									break;
							}
							else {
								if ((m_iKeyState[iNoteT] & (KS_Target | KS_Down)) != 0 && (m_iKeyState[iNoteT] & (KS_Target | KS_Down)) != (KS_Target | KS_Down))
									break;
							}
						}
						if (iNoteT > m_iNoteKybdMax) {
							if (idevidIn == -1)
								ResetKybd(true);
							PosMgr.AdvanceOneStep(2);
						}
					}
				}
				break;
			case 0xB07B:
				ResetKybd(false);
				return;
			}
			// On a note-off inside the visible range whose target is lit, SyncExtKybd runs again,
			// and because the echo bit is set it sends a note-on that relights the key.
			if (evkind == 0x8000) {
				if (iParm1 >= m_iNoteKybdMin && iParm1 <= m_iNoteKybdMax) {
					if ((m_iKeyStateEcho[iParm1] & 1) != 0) {
						SyncExtKybd(iParm1);
					}
				}
			}
		}

		/// <summary>
		/// Redraws only when the hover bit actually changes; iNote is not range-checked here.
		/// </summary>
		public void MouseOverKey(int iNote, [MarshalAsAttribute(UnmanagedType.U1)] bool fOver) {
			int keyNewState;
			int keyState = m_iKeyState[iNote];
			if (fOver)
				keyNewState = keyState | KS_MouseOver;
			else
				keyNewState = keyState & ~KS_MouseOver;
			if (keyNewState != keyState) {
				m_iKeyState[iNote] = (sbyte)keyNewState;
				DrawKeyStateNow(iNote);
			}
		}

		/// <summary>
		/// Picks the form height and key sizes from the main window height and register bits 133
		/// and 124, then rebuilds m_xWk and m_xBk for all 128 notes. A black key adds no width: its
		/// right edge is the preceding white edge plus its width plus oBlackKey, so it straddles
		/// the boundary. With widths 17 and 10, offset -5, and note 0 white and note 1 black,
		/// m_xWk[1] = 17 and m_xBk[2] = 17 + 10 - 5 = 22, so key 1 spans 12 to 22. Register bit 116
		/// hides the form (height 0), and fret mode uses 120.
		/// </summary>
		public void SetHeight() {
			m_widthWhiteKey = 17;
			m_widthBlackKey = 10;
			int iNote, xNoteRt, yHeight;
			int oBlackKey = -5;
			if (MDI.GetHeight() > 640 && RegUtilAs.TestRegBit(133)) {
				yHeight = KYBD_HEIGHT_TALL;
				m_yKbHeight = 100;
				m_widthWhiteKey = 34;
				m_widthBlackKey = 20;
				oBlackKey = -10;
			} else if (MDI.GetHeight() > 480 && !RegUtilAs.TestRegBit(124)) {
				yHeight = KYBD_HEIGHT_MEDIUM;
				m_yKbHeight = 60;
			} else {
				yHeight = KYBD_HEIGHT_SHORT;
				m_yKbHeight = 18;
			}
			m_fEchoNotes = true;
			m_xBk[0] = m_xWk[0] = 0;
			for (iNote = 0; iNote < 128; iNote++) {
				int xPrev;
				if (ChordUtil.IsBlackKey(iNote)) {
					m_xWk[iNote + 1] = m_xWk[iNote];
					xPrev = m_xWk[iNote + 1];
					xNoteRt = m_widthBlackKey + xPrev;
					int x = xNoteRt;
					x += oBlackKey;
					m_xBk[iNote + 1] = (short)x;
				} else {
					xPrev = m_xWk[iNote];
					xNoteRt = m_widthWhiteKey + xPrev;
					m_xWk[iNote + 1] = (short)xNoteRt;
				}
			}
			if (RegUtilAs.TestRegBit(116))
				yHeight = 0;
			else if (!m_fKybdNotFret)
				yHeight = 120;
			UiCtrl.SetCtrlHeight(this, yHeight);
			Resized();
		}
		private void AfterConstructed() {
			//Must follow call to InitializeComponent()
			m_gtr = new GuitarTuning();

			// With opaque user painting done only in WM_PAINT the background is never erased
			// first, so every paint has to draw each pixel itself.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.Opaque, true);
			SynthMgr.GetKybdRange(ref m_iNoteKybdMin, ref m_iNoteKybdMax);
			m_mpStringToFret = new int[6];
			m_mpXofFret = new int[26];
			// m_gtr, created above, must already exist because SetTrackOrLoop loads fret
			// properties into it.
			SetTrackOrLoop(-1);
			PageMgr.HandPointCursor(this);
			SynthMgr.EnableDisablePlayerPianoEvents();
			AllowDrop = true;
			//
			for (int i = 44; i <= 93; i++) {
				s_mpKeyToNote[i - 44] = -1;
			}
			// Character codes serve as key codes: 'Q' is 81, stored at index 37. The Q row holds
			// offsets 0-19, and the Z row holds 48-64.
			s_mpKeyToNote[(int)'Q' - 44] = 0; //Midi C
			s_mpKeyToNote[(int)'2' - 44] = 1;
			s_mpKeyToNote[(int)'W' - 44] = 2;
			s_mpKeyToNote[(int)'3' - 44] = 3;
			s_mpKeyToNote[(int)'E' - 44] = 4;
			s_mpKeyToNote[(int)'R' - 44] = 5; 
			s_mpKeyToNote[(int)'5' - 44] = 6;
			s_mpKeyToNote[(int)'T' - 44] = 7;
			s_mpKeyToNote[(int)'6' - 44] = 8;
			s_mpKeyToNote[(int)'Y' - 44] = 9;
			s_mpKeyToNote[(int)'7' - 44] = 10;
			s_mpKeyToNote[(int)'U'- 44] = 11;
			s_mpKeyToNote[(int)'I' - 44] = 12;
			s_mpKeyToNote[(int)'9' - 44] = 13;
			s_mpKeyToNote[(int)'O' - 44] = 14;
			s_mpKeyToNote[(int)'0' - 44] = 15;
			s_mpKeyToNote[(int)'P' - 44] = 16;
			s_mpKeyToNote[(int)'[' - 44] = 17;
			s_mpKeyToNote[(int)'=' - 44] = 18;
			s_mpKeyToNote[(int)']' - 44] = 19;
			s_mpKeyToNote[(int)'Z' - 44] = 48;
			s_mpKeyToNote[(int)'S' - 44] = 49;
			s_mpKeyToNote[(int)'X' - 44] = 50;
			s_mpKeyToNote[(int)'D' - 44] = 51;
			s_mpKeyToNote[(int)'C' - 44] = 52;
			s_mpKeyToNote[(int)'V' - 44] = 53;
			s_mpKeyToNote[(int)'G' - 44] = 54;
			s_mpKeyToNote[(int)'B' - 44] = 55;
			s_mpKeyToNote[(int)'H' - 44] = 56;
			s_mpKeyToNote[(int)'N' - 44] = 57;
			s_mpKeyToNote[(int)'J' - 44] = 58;
			s_mpKeyToNote[(int)'M' - 44] = 59;
			s_mpKeyToNote[(int)',' - 44] = 60;
			s_mpKeyToNote[(int)'L' - 44] = 61;
			s_mpKeyToNote[(int)'.' - 44] = 62;
			s_mpKeyToNote[(int)';' - 44] = 63;
			s_mpKeyToNote[(int)'/' - 44] = 64;
		}
		/// <summary>
		/// Returns an ImgUtil image index for the note's marker, or -1. With a CopyMe handler and
		/// register bit 203 clear, a target uses 5 while KS_TargetAdv is clear and 3 once it is
		/// set. A down key uses 6 when CopyMe is active and bit 202 is set. Otherwise mask 12
		/// (KS_PlayerPiano | KS_MouseOver) decides between 3 and -1.
		/// </summary>
		static int ImgTargetOfNote(int iNote)
		{
			int keyState = m_iKeyState[iNote];
			if (AddinMgr.g_handlerCopyMe != null && !RegUtilAs.TestRegBit(203)) {
				if ((keyState & KS_Target) != 0) {
					if ((keyState & KS_TargetAdv) == 0)
						return 5;
					return 3;
				}
				if ((keyState & KS_Down) != 0 && CopyMePage.IsActive() && RegUtilAs.TestRegBit(202))
					return 6;
			}
			if ((keyState & 12) == 0)
				return -1;
			return 3;
		}

		/// <summary>
		/// Releases each down key through ToggleKey so its echo state stays in step, and clears
		/// targets only when asked; no MIDI is sent for the cleared flags.
		/// </summary>
		public void ResetKybd([MarshalAsAttribute(UnmanagedType.U1)] bool fResetTargetsToo) {
			for (int iNote = 0; iNote < 128; iNote++) {
				if ((m_iKeyState[iNote] & KS_Down) != 0)
					ToggleKey(iNote);
				if (fResetTargetsToo)
					m_iKeyState[iNote] = (sbyte)(m_iKeyState[iNote] & ~(KS_Target | KS_TargetAdv));
			}
			InvalidateThisWin();
		}

		/// <summary>
		/// With m_fMouseUpToReleaseKey set, a click on a down key sends a note-off, which toggles
		/// it. Otherwise a click on an up key sends a note-on and remembers it, so mouse-up or
		/// dragging off releases it. The key flags themselves are not touched here.
		/// </summary>
		private static void KybdOnMouseDown(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				int iNoteOn = NoteOfXY(e.X, e.Y);
				if (iNoteOn >= 0) {
					if (m_fMouseUpToReleaseKey && ((m_iKeyState[iNoteOn] & KS_Down)) != 0) {
						SynthMgr.HandleMidiEvent(0x8000, 0, iNoteOn, 0);
					}
					else if ((m_iKeyState[iNoteOn] & KS_Down) == 0) {
						int vel = DefaultNoteVol127();
						SynthMgr.HandleMidiEvent(0x9000, 0, iNoteOn, vel);
						if (!m_fMouseUpToReleaseKey)
							m_iNoteOnPrev = iNoteOn;
					}
				}
			}
		}
		/// <summary>
		/// Dragging off the pressed key releases it, and no new note starts on the key entered.
		/// </summary>
		private static void KybdOnMouseMove(MouseEventArgs e) {
			int iNoteOnNew = NoteOfXY(e.X, e.Y);
			if (m_iNoteOnPrev != -1 && e.Button != 0 && !m_fMouseUpToReleaseKey && iNoteOnNew != m_iNoteOnPrev) {
				if ((m_iKeyState[m_iNoteOnPrev] & KS_Down) != 0) {
					SynthMgr.HandleMidiEvent(0x8000, 0, m_iNoteOnPrev, 0);
				}
				m_iNoteOnPrev = -1;
			}
			if (TrkStaff.IsEditFormVisible() && PageMgr.PageActive() == astudioPgType.FullScore) {
				TrkStaff.Active().MouseOverKybdKey(iNoteOnNew);
			}
		}

		/// <summary>
		/// A right-button release opens the keyboard and fret properties dialog.
		/// </summary>
		private static void KybdOnMouseUp(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				int iNoteOff = NoteOfXY(e.X, e.Y);
				if (iNoteOff >= 0 && !m_fMouseUpToReleaseKey) {
					if ((m_iKeyState[iNoteOff] & KS_Down) != 0) {
						SynthMgr.HandleMidiEvent(0x8000, 0, iNoteOff, 0);
					}
				}
			} else if (e.Button == MouseButtons.Right) {
				Kybd.ShowKybdFretPropertiesDialog();
			}
		}

		/// <summary>
		/// Narrows the SynthMgr range to what fits the form. m_xOffset puts the midpoint note's
		/// right edge at mid-width plus one white key: m_xWk[mid + 1] = 680 in a 633-wide form
		/// gives 680 - 316 + 17 = 381. The low end rises until its right edge is more than one
		/// white width from the left. The high end drops while it is past the right margin or on a
		/// black key, but not below 2.
		/// </summary>
		private static void KeysResized() {
			SynthMgr.GetKybdRange(ref m_iNoteKybdMin, ref m_iNoteKybdMax);
			int oOff = (m_xWk[(m_iNoteKybdMin + m_iNoteKybdMax) / 2 + 1] - m_xScaleWidth / 2);
			m_xOffset = oOff + m_widthWhiteKey;
			int xWidth = (m_xWk[m_iNoteKybdMin + 1] - m_xOffset);
			if (xWidth <= m_widthWhiteKey) {
				do {
					m_iNoteKybdMin++;
					xWidth = (m_xWk[m_iNoteKybdMin + 1] - m_xOffset);
				} while (xWidth <= m_widthWhiteKey);
			}
			while ((m_xWk[m_iNoteKybdMax + 1] - m_xOffset >= m_xScaleWidth - m_widthWhiteKey || ChordUtil.IsBlackKey(m_iNoteKybdMax)) && m_iNoteKybdMax >= 2) {
				m_iNoteKybdMax--;
			}
			m_xKbLeft = (m_xWk[m_iNoteKybdMin] - m_xOffset);
			m_xKbRight = (m_xWk[m_iNoteKybdMax + 1] - m_xOffset);
			// Invalidates only when the bounds or key height changed, so repeated resizes to the
			// same layout do not repaint.
			if (m_xKbLeftPrev != m_xKbLeft || m_xKbRightPrev != m_xKbRight || m_yKbHeightPrev != m_yKbHeight) {
				m_xKbLeftPrev = m_xKbLeft;
				m_xKbRightPrev = m_xKbRight;
				m_yKbHeightPrev = m_yKbHeight;
				PageMgr.InvalidateWinIfVisible(astudioPgType.Kybd);
			}
		}
		
		/// <summary>
		/// Black keys cover half the key height plus 4 on short keyboards, and two thirds plus 4
		/// otherwise: 18 gives 13, 60 gives 44, and 100 gives 70.
		/// </summary>
		private static int YBottomBlackKey() {
			return m_yKbHeight < 60 ? (m_yKbHeight >> 1) + 4 : ((m_yKbHeight << 1) / 3) + 4;
		}
		/// <summary>
		/// Drawn just below the keys, centred on note 60's white key, and only when note 60 is in
		/// the visible range.
		/// </summary>
		private static void DrawMiddleC(Graphics canvas)
		{
			if (60 >= m_iNoteKybdMin && 60 <= m_iNoteKybdMax) {
				int xNoteUp;
				int xUpperEdge;
				xUpperEdge = m_xWk[61] - (m_widthWhiteKey >> 1) - m_xOffset;
				xNoteUp = m_yKbHeight + 6;
				canvas.FillRectangle(Brushes.Khaki, xUpperEdge - 1, xNoteUp, 2, 3);
				canvas.FillRectangle(Brushes.White, xUpperEdge + 1, xNoteUp, 1, 3);
				canvas.FillRectangle(Brushes.Olive, xUpperEdge + 2, xNoteUp, 3, 3);
			}
		}

		/// <summary>
		/// Draws over the cached background. An 8x8 square in the key's colour covers the marker
		/// spot before a target image goes there. A down key swaps the black-key highlight colours;
		/// on a white key it turns the bottom bar white, drops the icon 3 pixels and leaves out the
		/// edge ticks. The middle-C mark is restored only while note 60 is up.
		/// </summary>
		private static void KybdDrawKeyState(Graphics canvas, int iNote) {
			if (iNote < m_iNoteKybdMin || iNote > m_iNoteKybdMax)
				return;
			int iNoteMap, xLeft, yTop;
			bool fDown = (((m_iKeyState[iNote] & KS_Down) >> 1) != 0);
			bool fBlackKey = ChordUtil.IsBlackKey(iNote);
			if (fBlackKey) {
				iNoteMap = iNote + 1;
				xLeft = m_xBk[iNoteMap] - (m_widthBlackKey >> 1) - m_xOffset - 3;
				if (m_yKbHeight >= 100)
					yTop = 50;
				else
					yTop = (m_yKbHeight >= 60) ? 26 : 0;
			}
			else {
				iNoteMap = iNote + 1;
				xLeft = m_xWk[iNoteMap] - (m_widthWhiteKey >> 1) - m_xOffset - 5;
				if (m_yKbHeight >= 100) {
					xLeft += 3;
					yTop = m_yKbHeight - 20;
				} else if (m_yKbHeight >= 60) {
					xLeft += 3;
					yTop = 45;
				} else {
					//KYBD_HEIGHT_SHORT
					yTop = 10;
					xLeft -= 3;
				}
			}
			
			canvas.FillRectangle(fBlackKey ? Brushes.Black : Brushes.White, xLeft, yTop, 8, 8);
			if (fBlackKey) {
				int xBlackLeft = m_xBk[iNoteMap] - m_widthBlackKey - m_xOffset;
				canvas.DrawLine(fDown ? Pens.Black : Pens.LightGray, xBlackLeft + 2, 2, xBlackLeft + 2, YBottomBlackKey() - 3);
				canvas.FillRectangle(fDown ? Brushes.Black : Brushes.DarkGray, xBlackLeft + 1, YBottomBlackKey() - 3, m_widthBlackKey - 3, 3);
			}
			else {
				int xNoteLtEnd = -1;
				if (iNote >= m_iNoteKybdMin)
					xNoteLtEnd = m_xWk[iNote];
				xNoteLtEnd -= m_xOffset;
				int xNoteRtEnd = m_xWk[iNoteMap] - m_xOffset;
				int yIcon = m_yKbHeight - 15;
				if (fDown) {
					yIcon += 3;
				} else {
					if (iNote > m_iNoteKybdMin) {
						canvas.DrawLine(Pens.Black, xNoteLtEnd, m_yKbHeight + 3, xNoteLtEnd, m_yKbHeight + 7);
					}
					canvas.DrawLine(Pens.Black, xNoteRtEnd, m_yKbHeight + 3, xNoteRtEnd, m_yKbHeight + 7);
				}
				canvas.FillRectangle(fDown ? Brushes.White : Brushes.Black, xNoteLtEnd, m_yKbHeight + 5, xNoteRtEnd - xNoteLtEnd + 1, 3);
				if (m_yKbHeight >= 60) {
					int xIcon = xNoteLtEnd + 1;
					if (m_yKbHeight >= 100)
						xIcon += 8;
					if (fDown)
						ImgUtil.ImageDraw(canvas, 14, xIcon, yIcon - 3);
					ImgUtil.ImageDraw(canvas, 14, xNoteLtEnd + 1, yIcon);
					if (m_yKbHeight >= 100)
						ImgUtil.ImageDraw(canvas, 14, xNoteLtEnd + 16, yIcon);
				}
				if (!fDown && iNote == 60)
					DrawMiddleC(canvas);
			}
			// Register bit 112 suppresses all target markers.
			if (!RegUtilAs.TestRegBit(112) && (ImgTargetOfNote(iNote) != -1))
				ImgUtil.ImageDraw(canvas, ImgTargetOfNote(iNote), xLeft, yTop);
			ShowKeyName(canvas, iNote);
		}
		/// <summary>
		/// Does nothing unless a lighted-keyboard port and channel are set (non-negative). It opens
		/// the port on demand, then sends a note-on at velocity 127 or a note-off, according to the
		/// echo bit.
		/// </summary>
		private static void SyncExtKybd(int iNote)
		{
			int iMidiOutPort = SynthMgr.GetLightedKybdEchoMidiOutPort();
			if (iMidiOutPort >= 0) {
				int iMidiOutChan = SynthMgr.GetLightedKybdEchoChan();
				if (iMidiOutChan >= 0) {
					if (!SynthMgr.IsMidiOutStarted(iMidiOutPort))
						SynthMgr.MidiOutStart(iMidiOutPort);
					if ((m_iKeyStateEcho[iNote] & 1) != 0)
						SynthMgr.MidiOutEvent(iMidiOutPort, 0x9000, iMidiOutChan, iNote, 127, 0);
					else
						SynthMgr.MidiOutEvent(iMidiOutPort, 0x8000, iMidiOutChan, iNote, 0, 0);
				}
			}
		}
		/// <summary>
		/// Dispatches by mode to the drum grid, the fret and string lookup, or the keyboard. On the
		/// keyboard the first pass tests only black keys, which lie on top and end at
		/// YBottomBlackKey, and the second pass tests only white keys. A press inside a black key's
		/// area therefore never reaches the white key beneath it. Returns -1 outside the key body
		/// or when no key matches.
		/// </summary>
		private static int NoteOfXY(int x, int y) {
			if (s_percMap != null)
				return PercMidiNoteOfXY(x, y);
			if (!m_fKybdNotFret) 
				return m_gtr.NoteOfFretString(IFretOfX(x), IStringOfY(y));
			if (y > 4 && y < m_yKbHeight + 4 && x > m_xKbLeft && x < m_xKbRight) {
				// x becomes an unscrolled coordinate, comparable with the m_xWk and m_xBk tables.
				x = m_xOffset + x;
				for (int switchKybdFlaw = 0, iNote; switchKybdFlaw < 2; ++switchKybdFlaw) {
					int xWkNoteLeft = m_xOffset + m_xKbLeft;
					for (iNote = m_iNoteKybdMin; iNote <= m_iNoteKybdMax; ++iNote) {
						int iNoteMap = iNote + 1;
						if (ChordUtil.IsBlackKey(iNote)) {
							if (switchKybdFlaw == 0) {
								int xBkRt = m_xBk[iNoteMap];
								if (x >= xBkRt - m_widthBlackKey && x < m_xBk[iNoteMap] && y < YBottomBlackKey())
									break;
							}
						} else if (switchKybdFlaw != 0 && x >= xWkNoteLeft && x < m_xWk[iNoteMap]) {
							break;
						}
						xWkNoteLeft = m_xWk[iNoteMap];
					}
					if (iNote <= m_iNoteKybdMax /* on body */)
						return iNote;
				}
			}
			return -1;
		}

		private void KybdDrawKeyStateNow(int iNote) {
			using (Graphics canvas = CreateGraphics())
				KybdDrawKeyState(canvas, iNote);
		}

		/// <summary>
		/// Takes the event at the current position, advanced to the last one at that time, and sets
		/// KS_Target on each visible note to whether it is held there. Notes outside SynthMgr's
		/// range count as not held. Later note-ons whose tick is not past that time are also
		/// marked. The form repaints only when a target flipped.
		/// </summary>
		private void KybdUpdatePosition([MarshalAsAttribute(UnmanagedType.U1)] bool fForceTop) {
			MidiEvent pev;
			bool fRet = false;
			pev = PosMgr.GetPosEvent();
			if (pev != null) {
				int lP0, tick, tickEv;
				TrkUtil.EvAdvanceToLastEventAtThisTime(ref pev);
				tick = pev.GetTicks(out tickEv);
				for (int iNote = m_iNoteKybdMin; iNote <= m_iNoteKybdMax; iNote++) {
					bool f = false;
					if (SynthMgr.InKybdRange(iNote))
						f = pev.TicksNoteDown((short)iNote) >= 0;
					if ((byte) ((m_iKeyState[iNote] & KS_Target) != 0 ? 1 : 0) != (f ? 1 : 0)) {
						ToggleKey(iNote | NOTE_IS_TARGET);
						fRet = true;
					}
				}
				if (TrkUtil.EvAdvanceToNext(ref pev, 0x9000)) {
					while (pev.GetTicks(out tickEv) <= tick) {
						int iNote = pev.GetP1(out lP0);
						if ((m_iKeyState[iNote] & KS_Target) == 0) {
							ToggleKey(iNote | NOTE_IS_TARGET);
							fRet = true;
						}
						if (!TrkUtil.EvAdvanceToNext(ref pev, 0x9000))
							break;
					}
				}
				if (fRet)
					PageMgr.InvalidateWinIfVisible(this);
			}
		}

		/// <summary>
		/// The cached background is built on the first paint after an invalidate, and only keys
		/// that are down or targeted are drawn on top of it.
		/// </summary>
		private void KybdOnPaint(PaintEventArgs epaint) {
			Graphics canvas = epaint.Graphics;
			if (m_bmAutoredraw == null)
				CaptureKybdBitmap(canvas);
			canvas.DrawImage(m_bmAutoredraw, 0, 0);
			for (int iNote = m_iNoteKybdMin; iNote <= m_iNoteKybdMax; iNote++) {
				if ((m_iKeyState[iNote] & (KS_Down | KS_Target)) != 0) {
					KybdDrawKeyState(epaint.Graphics, iNote);
				}
			}
		}
		
		/// <summary>
		/// Discards the shared cached background so the next paint rebuilds it at the current size
		/// and mode.
		/// </summary>
		private void InvalidateThisWin()
		{
			if (m_bmAutoredraw != null) {
				PageMgr.Dispose(m_bmAutoredraw);
				m_bmAutoredraw = null;
			}
			PageMgr.InvalidateWinIfVisible1(this);
		}
		
		/// <summary>
		/// Builds the static keyboard image: black fill, a grey rule and a crimson strip along the
		/// top, the white key body, and one separator line per note. Black keys get a highlight and
		/// a shadow; white keys get images when the keys are at least 60 high, plus their key
		/// names.
		/// </summary>
		private void CaptureKybdBitmap(Graphics canvasScreen) {
			int xMax, xMin, xRightUp;
			int width = ClientSize.Width;
			int height = ClientSize.Height;
			if (canvasScreen != null && width > 0 && height > 0) {
				if (m_bmAutoredraw == null)
					m_bmAutoredraw = new Bitmap(width, height, canvasScreen);
				Graphics canvas = Graphics.FromImage(m_bmAutoredraw);
				canvas.Clear(Color.Black);
				canvas.DrawLine(Pens.Gray, m_xKbLeft, 0, m_xKbRight, 0);
				canvas.FillRectangle(Brushes.White, m_xKbLeft, 4, m_xKbRight - m_xKbLeft, m_yKbHeight);
				DrawMiddleC(canvas);
				canvas.FillRectangle(Brushes.Crimson, m_xKbLeft, 2, m_xKbRight - m_xKbLeft, 2);
				int yBlackKey = YBottomBlackKey();
				for (int iNote = m_iNoteKybdMin; iNote <= m_iNoteKybdMax; iNote++) {
					int noteRight = m_xWk[iNote + 1];
					int noteBelow = m_xWk[iNote + 1];
					canvas.DrawLine(Pens.Black, noteBelow - m_xOffset, 2, noteRight - m_xOffset, m_yKbHeight + 5);
					xMax = m_xBk[iNote + 1] - m_widthBlackKey - m_xOffset;
					if (ChordUtil.IsBlackKey(iNote)) {
						canvas.FillRectangle(Brushes.Black, xMax, 2, m_widthBlackKey, yBlackKey - 2);
						xRightUp = xMax + 2;
						canvas.DrawLine(Pens.LightGray, xRightUp, 2, xRightUp, yBlackKey - 3);
						canvas.FillRectangle(Brushes.DarkGray, xMax + 1, yBlackKey - 3, m_widthBlackKey - 3, 3);
					} else {
						if (m_yKbHeight >= 60) {
							xMax = m_xWk[iNote + 1] - m_widthWhiteKey - m_xOffset + 1;
							xMin = m_yKbHeight - 15;
							ImgUtil.ImageDraw(canvas, 14, xMax, xMin);
							if (m_yKbHeight >= 100)
								ImgUtil.ImageDraw(canvas, 14, xMax + 16, xMin);
						}
						ShowKeyName(canvas, iNote);
					}
				}
				if (canvas != null)
					(canvas).Dispose();
			}
		}

		/// <summary>
		/// With the neck on the right, frets are measured back from the right edge, and x within 11
		/// pixels of that edge stays fret 0. Otherwise x must be past the 11-pixel nut, and each
		/// fret is counted once x reaches its left edge + 7, up to 25. With a 633-wide left neck, x
		/// = 60 passes 0 + 7 and 37 + 7 but not 73 + 7, so the fret is 2. Any fret at or below
		/// FretCapo() becomes FretCapo() + 1.
		/// </summary>
		public static int IFretOfX(int x) {
			int iFret = 0;
			if (m_fShowNeckShowNeckOnRight) {
				if (x < m_xScaleWidth - 11) {
					for (iFret = 0; iFret <= 24; iFret++) {
						int iWidth = m_mpXofFret[iFret];
						if (m_xScaleWidth - iWidth < x) 
							break;
					}
				}
			} else if (x > 11) {
				for (iFret = 0; m_mpXofFret[iFret] + 7 <= x; iFret++) {
					if (iFret > 24)
						break;
				}
			}
			int fretCapo = m_gtr.FretCapo();
			if (iFret <= fretCapo)
				iFret = fretCapo + 1;
			return iFret;
		}
		/// <summary>
		/// Returns the first string whose row lies within 7 pixels of y. It returns -1 when none
		/// does, or when that string is above m_gtr.StringMax().
		/// </summary>
		public static int IStringOfY(int y) {
			for (int nNote = 0; nNote <= 5; nNote++) {
				if (Math.Abs(y - YofIString(nNote)) <= 7) {
					if (nNote <= m_gtr.StringMax())
						return nNote;
					break;
				}
			}
			return -1;
		}

		/// <summary>
		/// -1 quietly maps to 0, and other values outside 0-25 raise a debug assert and also use 0;
		/// with the neck on the right, the result is mirrored from the right edge.
		/// </summary>
		public static int XofIFret(int iFret) {
			int x = 0;
			if (iFret >= 0 && iFret <= 25) {
				x = m_mpXofFret[iFret];
			} else if (iFret != -1) {
				ErrMgr.DebugAssertFalseUlc(1272);
			}
			if (m_fShowNeckShowNeckOnRight)
				x = m_xScaleWidth - x;
			return x;
		}
		/// <summary>
		/// On a six-string left neck with m_yTop 10, string 0 sits at 10 + 5 * 18 + 3 = 103 and
		/// string 5 at 10. On the left neck the 4-string bass also moves its rows up 32 and the
		/// 5-string bass up 16, on top of FretDraw's change to m_yTop.
		/// </summary>
		public static int YofIString(int iString) {
			int y;
			if (m_fShowNeckShowNeckOnRight) {
				y = (iString * 18) + m_yTop + 8;
				if (iString == 0) {
					y -= 5;
				} else if (iString == 1) {
					y -= 2;
				}
			} else {
				y = m_yTop + ((5 - iString) * 18);
				if (iString == 0) {
					y += 3;
				} else if (iString >= 2 && iString <= 4) {
					y -= 2;
				}
				if (m_gtr.Style() == GTRSTYLE_4StringBass) 
					y -= 0x20;
				if (m_gtr.Style() == GTRSTYLE_5StringBass)
					y -= 0x10;
			}
			return y;
		}
		/// <summary>
		/// Fires when user releases shift key
		/// </summary>
		public static void ShiftKeyReleased() {
			// The flag stays true while the held frets are sounded, so IsBuildingChord treats them
			// as one chord even though Shift is up; a re-entrant call reaches the debug assert
			// instead.
			if (m_fShiftKeyReleasedOnStack) {
				ErrMgr.DebugAssertFalseUlc(1273);
			} else {
				m_fShiftKeyReleasedOnStack = true;
				// Each string with a pending fret gets a note-on at the default volume and is then
				// cleared, and the fretboard is repainted afterwards.
				for (int iString = 0; iString <= 5; iString++) {
					int iFret = m_mpStringToFret[iString];
					if (iFret >= 0) {
						int iNote = m_gtr.NoteOfFretString(iFret, iString);
						if (iNote >= 0) {
							int vel = DefaultNoteVol127();
							SynthMgr.HandleMidiEvent(0x9000, 0, iNote, vel);
						}
						m_mpStringToFret[iString] = -1;
					}
				}
				PageMgr.InvalidateWinIfVisible1(m_pformActive);
				m_fShiftKeyReleasedOnStack = false;
			}
		}

		/// <summary>
		/// NoteOn
		/// </summary>
		/// <param name="e"></param>
		private void FretOnMouseDown(MouseEventArgs e) {
			// With Shift held, the note is previewed with PlayNote, only when tracks exist, and
			// its fret is stored for its string so ShiftKeyReleased can sound it. Without Shift a
			// note-on is sent and remembered for mouse-up. A press off every string or fret clears
			// both trackers.
			if (e.Button == MouseButtons.Left) {
				int iString, iFret, note;
				iFret = IFretOfX(e.X);
				iString = IStringOfY(e.Y);
				note = m_gtr.NoteOfFretString(iFret, iString);
				if (note < 0) {
					m_iNoteOnPrev = -1;
					m_iNoteOnDown = -1;
				}
				else if (UiCtrl.IsShiftKeyPressed()) {				
					if (note != -1) {
						if (g.Tracks.Count() > 0) 
							SynthMgr.PlayNote(note, 0, m_iTrack, 96, 450);
						m_mpStringToFret[iString] = iFret;
						PageMgr.InvalidateWinIfVisible(this);
					}
				}
				else {
					int vel = DefaultNoteVol127();
					SynthMgr.HandleMidiEvent(0x9000, 0, note, vel);
					m_iNoteOnPrev = note;
					m_iNoteOnDown = note;
				}
			}
		}
		/// <summary>
		/// MouseMove
		/// </summary>
		/// <param name="e"></param>
		private void FretOnMouseMove(MouseEventArgs e) {
			// Dragging to a different position previews the new note with PlayNote. Dragging off
			// the board clears m_iNoteOnDown, so a later release on a note sends a plain note-off
			// for that note instead of a pitch bend.
			int note = NoteOfXY(e.X, e.Y);
			if (m_iNoteOnPrev != -1 && e.Button != 0 && note != m_iNoteOnPrev) {
				if (note >= 0)
					SynthMgr.PlayNote(note, 0, m_iTrack, 96, 450);
				else 
					m_iNoteOnDown = -1;
				m_iNoteOnPrev = note;
			}
			if (TrkStaff.IsEditFormVisible() && PageMgr.PageActive() == astudioPgType.FullScore) {
				TrkStaff.Active().MouseOverKybdKey(note);
			}
		}

		/// <summary>
		/// NoteOff
		/// </summary>
		/// <param name="e"></param>
		private void FretOnMouseUp(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				int iNote = NoteOfXY(e.X, e.Y);
				if (iNote >= 0) {
					// Releasing on a different note from the one pressed is passed to TrkCompose
					// as a pitch bend when it is shown; otherwise the pressed note gets a note-off.
					if (iNote != m_iNoteOnDown && m_iNoteOnDown != -1) {
						if (TrkCompose.IsEditFormVisible()) {
							TrkCompose.Active().HandleNoteOffWithPitchBend(m_iNoteOnDown, ref iNote);
						}
						else
							SynthMgr.HandleMidiEvent(0x8000, 0, m_iNoteOnDown, 0);
					}
					else 
						SynthMgr.HandleMidiEvent(0x8000, 0, iNote, 0);
				}
				// Both trackers reset on every left release, including one off the board.
				m_iNoteOnDown = -1;
				m_iNoteOnPrev = -1;
			} else if (e.Button == MouseButtons.Right) {
				// A right release opens the properties dialog and drops the cached neck, so the
				// next paint draws any new tuning or style.
				ShowKybdFretPropertiesDialog();
				InvalidateThisWin();
			}
		}
		/// <summary>
		/// Works like KybdUpdatePosition but over all 128 notes, without the SynthMgr range check
		/// or the look-ahead at later note-ons.
		/// </summary>
		private void FretUpdatePosition([MarshalAsAttribute(UnmanagedType.U1)] bool fForceTop) {
			MidiEvent pev;
			bool fRet = false;
			pev = PosMgr.GetPosEvent();
			if (pev != null) {
				TrkUtil.EvAdvanceToLastEventAtThisTime(ref pev);
				for (int iNote = 0; iNote < 128; iNote++) {
					bool f = pev.TicksNoteDown((short)iNote) >= 0;
					if ((byte) ((m_iKeyState[iNote] & KS_Target) != 0 ? 1 : 0) != (f ? 1 : 0)) {
						ToggleKey(iNote | NOTE_IS_TARGET);
						fRet = true;
					}
				}
				if (fRet)
					PageMgr.InvalidateWinIfVisible(this);
			}
		}

		/// <summary>
		/// A null canvas, as passed by DrawKeyStateNow, means drawing on a temporary Graphics that
		/// is disposed at the end. The background layer is cached in m_bmAutoredraw, and the
		/// foreground markers are drawn fresh on every call.
		/// </summary>
		private void FretDrawFgAndBg(Graphics canvas)
		{
			bool bDrawOnWhatWeGot = false;
			if (canvas == null) {
				canvas = CreateGraphics();
				bDrawOnWhatWeGot = true;
			}
			if (m_bmAutoredraw == null) {
				Size sz = ClientSize;
				if (sz.Width > 0 && sz.Height > 0) {
					m_bmAutoredraw = new Bitmap(sz.Width, sz.Height);
					Graphics canvasMem = Graphics.FromImage(m_bmAutoredraw);
					FretDraw(canvasMem, true);
					PageMgr.Dispose(canvasMem);
				}
			}
			if (m_bmAutoredraw != null)
				canvas.DrawImage(m_bmAutoredraw, 0, 0);
			FretDraw(canvas, false);
			if (bDrawOnWhatWeGot)
				PageMgr.Dispose(canvas);
		}
		/// <summary>
		/// Sets the neck bounds by style: 6-string 10 to 111, 5-string 18 to 103, 4-string 26 to
		/// 95. fDrawBackground picks the cached layer or the marker layer. The cached layer holds
		/// neck tiles, fret images, inlay dots on even frets 2-8 and 14-20 with a pair at 11, black
		/// margins, an optional capo bar, a circle beyond fret 25, and the nut.
		/// </summary>
		private void FretDraw(Graphics canvas, [MarshalAsAttribute(UnmanagedType.U1)] bool fDrawBackground) {
			int yDot;
			int iFret, yNeck, xCur;
			int xDot;
			int widthImg;
			int iString;
			int iNote;
			int iFretDown;
			int xMark, yMark;
			int iStringMap = 0, iFretMap = 0;
			int[] mpString = null;
			m_fShowNeckShowNeckOnRight = RegUtilAs.TestRegBit(114);
			m_gtr.InitStrings(ref mpString);
			int fretCapo = m_gtr.FretCapo();
			m_yTop = 10;
			m_yBottom = 0x6f;
			if (m_gtr.Style() == GTRSTYLE_4StringBass) {
				m_yTop = m_yTop + 16;
				m_yBottom = m_yBottom - 16;
			} else if (m_gtr.Style() == GTRSTYLE_5StringBass) {
				m_yTop = m_yTop + 8;
				m_yBottom = m_yBottom - 8;
			}
			if (m_fShowNeckShowNeckOnRight) {
				if (fDrawBackground) {
					xCur = 0;
					yNeck = m_yTop;
					yDot = 0x3e;
					if (m_gtr.Style() == GTRSTYLE_5StringBass) {
						yDot = 0x47;
					}
					// Tiles the neck image every 20 pixels from the left edge until the mirrored
					// position of fret 24.
					if (xCur < XofIFret(0x18)) {
						do {
							ImgUtil.ImageDraw(canvas, 0x15, xCur, yNeck);
							xCur = xCur + 20;
						}
						while (xCur < XofIFret(0x18));
					}
					widthImg = ImgUtil.ImageWidth(0x15);
					iFret = 0;
					do {
						ImgUtil.ImageDraw(canvas, 0x15, XofIFret(iFret) - widthImg, yNeck);
						xDot = ((XofIFret(iFret + 1) + XofIFret(iFret)) / 2) - 7;
						if (iFret == 11) {
							ImgUtil.ImageDraw(canvas, 4, xDot, yDot - 0x12);
							ImgUtil.ImageDraw(canvas, 4, xDot, yDot + 20);
						} else if ((iFret & 1) == 0) {
							if (((iFret >= 2) && (iFret <= 8)) || ((iFret >= 14) && (iFret <= 20))) {
								ImgUtil.ImageDraw(canvas, 4, xDot, yDot);
							}
						}
						iFret++;
					}
					while (iFret <= 0x18);
					canvas.FillRectangle(Brushes.Black, 0, 0, m_xScaleWidth, m_yTop);
					int yBelowBottom = -1 - m_yBottom;
					canvas.FillRectangle(Brushes.Black, 0, m_yBottom + 1, m_xScaleWidth, m_yScaleHeight + yBelowBottom);
					int yNeckHeight = m_yBottom - m_yTop;
					// The capo bar is three shaded strips centred between the capo fret and the
					// next one, drawn only when register bit 122 is set.
					if ((fretCapo >= 0) && RegUtilAs.TestRegBit(122)) {
						xCur = (XofIFret(fretCapo + 1) + XofIFret(fretCapo)) / 2;
						canvas.FillRectangle(Brushes.LightGray, xCur, m_yTop - 4, 4, m_yBottom + (8 - m_yTop));
						canvas.FillRectangle(Brushes.Gray, xCur + 4, m_yTop - 4, 4, m_yBottom + (8 - m_yTop));
						canvas.FillRectangle(Brushes.DarkGray, xCur + 7, m_yTop - 4, 2, m_yBottom + (8 - m_yTop));
					}
					// The black circle is centred between the left edge and fret 25, with a radius
					// of a third of the neck height. Four 20-pixel strips of the neck image are
					// then copied over it at each string row, so the strings stay visible across
					// it.
					if (XofIFret(0x19) > 0) {
						int xCenter = XofIFret(0x19) / 2;
						int yCenter = m_yScaleHeight / 2;
						int radius = yNeckHeight / 3;
						int diameter = radius * 2;
						Rectangle rectangle = new Rectangle(xCenter - radius, yCenter - radius, diameter, diameter);
						Rectangle rcDest = rectangle;
						canvas.FillEllipse(Brushes.Black, rcDest);
						rcDest.Width = 20;
						rcDest.Height = 4;
						Rectangle rcSrc = rcDest;
						rcSrc.X = 0;
						for (iFret = 0; iFret < 4; iFret++) {
							for (iString = 0; iString <= m_gtr.StringMax(); iString++) {
								rcDest.Y = YofIString(iString) + 1;
								rcSrc.Y = rcDest.Y - yNeck;
								canvas.DrawImage(ImgUtil.ImageRsrc(0x15), rcDest, rcSrc, GraphicsUnit.Pixel);
							}
							rcDest.X = rcDest.X + 20;
						}
					}
					// Blacks out the nut strip at the right edge except for a 5-pixel band at each
					// string row, leaving the strings showing.
					canvas.FillRectangle(Brushes.Black, m_xScaleWidth - 11, 0, 11, YofIString(0));
					for (iString = 0; iString <= m_gtr.StringMax(); iString++) {
						yMark = YofIString(iString) + 5;
						canvas.FillRectangle(Brushes.Black, m_xScaleWidth - 11, yMark, 11, YofIString(iString + 1) - yMark);
					}
				} else {
					// Target notes, highest first, are mapped by the tuning to a string and fret
					// in mpString; on this side that also needs a CopyMe handler, and register bit
					// 112 turns it off.
					if (AddinMgr.g_handlerCopyMe != null && !RegUtilAs.TestRegBit(112)) {
						for (iNote = 0x7f; iNote >= 0; iNote--) {
							if (ImgTargetOfNote(iNote) >= 0) {
								m_gtr.MapNoteToStringAndFret(iNote, ref iStringMap, ref iFretMap, mpString);
							}
						}
					}
					// Each string can show two markers: the fret held with Shift, centred between
					// that fret and the one before it, and the mapped target fret. Targets on an
					// open string move 15 pixels toward the nut.
					for (iString = 0; iString <= m_gtr.StringMax(); iString++) {
						iFretDown = m_mpStringToFret[iString];
						if (iFretDown >= 0) {
							ImgUtil.ImageDraw(canvas, 7, ((XofIFret(iFretDown - 1) + XofIFret(iFretDown)) / 2) - 4, YofIString(iString) - 5);
						}
						iFret = mpString[iString];
						if (iFret >= 0) {
							xMark = XofIFret(iFret) + 3;
							yMark = YofIString(iString) - 5;
							if (iFret == 0) {
								xMark -= 15;
							}
							ImgUtil.ImageDraw(canvas, 7, xMark, yMark);
						}
					}
				}
			} else if (fDrawBackground) {
				// yNeck is m_yBottom - 101, which gives 10 for a six-string neck; the tiles run
				// leftward from the right edge down to fret 24.
				yNeck = m_yBottom - 0x65;
				xCur = m_xScaleWidth - 20;
				if (xCur > XofIFret(0x18)) {
					do {
						ImgUtil.ImageDraw(canvas, 15, xCur, yNeck);
						xCur = xCur - 20;
					}
					while (xCur > XofIFret(0x18));
				}
				yDot = 0x34;
				if (m_gtr.Style() == GTRSTYLE_5StringBass) {
					yDot = 0x3d;
				}
				iFret = 0;
				do {
					ImgUtil.ImageDraw(canvas, 15, XofIFret(iFret), yNeck);
					xDot = (XofIFret(iFret) + XofIFret(iFret + 1)) / 2;
					if (iFret == 11) {
						ImgUtil.ImageDraw(canvas, 4, xDot, yDot - 0x12);
						ImgUtil.ImageDraw(canvas, 4, xDot, yDot + 20);
					} else if ((iFret & 1) == 0) {
						if (((iFret >= 2) && (iFret <= 8)) || ((iFret >= 14) && (iFret <= 20))) {
							ImgUtil.ImageDraw(canvas, 4, xDot, yDot);
						}
					}
					iFret++;
				}
				while (iFret <= 0x18);
				canvas.FillRectangle(Brushes.Black, 0, 0, m_xScaleWidth, m_yTop);
				int yBelowBottom = -1 - m_yBottom;
				canvas.FillRectangle(Brushes.Black, 0, m_yBottom + 1, m_xScaleWidth, m_yScaleHeight + yBelowBottom);
				int yNeckHeight = m_yBottom - m_yTop;
				if ((fretCapo >= 0) && RegUtilAs.TestRegBit(122)) {
					xCur = (XofIFret(fretCapo + 1) + XofIFret(fretCapo)) / 2;
					canvas.FillRectangle(Brushes.LightGray, xCur, m_yTop - 4, 4, m_yBottom + (8 - m_yTop));
					canvas.FillRectangle(Brushes.Gray, xCur + 4, m_yTop - 4, 4, m_yBottom + (8 - m_yTop));
					canvas.FillRectangle(Brushes.DarkGray, xCur + 7, m_yTop - 4, 2, m_yBottom + (8 - m_yTop));
				}
				// Here the circle sits between fret 25 and the form's right edge, shifted 20
				// pixels left, and the string strips are copied from x = 39 of the neck image.
				if (m_xScaleWidth > XofIFret(0x19)) {
					int xCenter = ((base.Width + XofIFret(0x19)) / 2) - 20;
					int yCenter = m_yScaleHeight / 2;
					int radius = yNeckHeight / 3;
					int diameter = radius * 2;
					Rectangle rectangle = new Rectangle(xCenter - radius, yCenter - radius, diameter, diameter);
					Rectangle rcDest = rectangle;
					canvas.FillEllipse(Brushes.Black, rcDest);
					rcDest.Width = 20;
					rcDest.Height = 4;
					Rectangle rcSrc = rcDest;
					rcSrc.X = 0x27;
					for (iFret = 0; iFret < 4; iFret++) {
						for (iString = 0; iString <= m_gtr.StringMax(); iString++) {
							rcDest.Y = YofIString(iString) + 1;
							rcSrc.Y = rcDest.Y - yNeck;
							canvas.DrawImage(ImgUtil.ImageRsrc(15), rcDest, rcSrc, GraphicsUnit.Pixel);
						}
						rcDest.X = rcDest.X + 20;
					}
				}
				// Blacks out the 11-pixel nut strip at the left edge below string 0.
				canvas.FillRectangle(Brushes.Black, 0, YofIString(0) + 5, 11, m_yScaleHeight);
				// iString advances inside the body, so each fill spans from 5 pixels below the
				// next string's row to the current string's row, leaving a band at every row.
				for (iString = 0; iString <= m_gtr.StringMax(); ) {
					yMark = YofIString(iString);
					iString++;
					int yNext = YofIString(iString) + 5;
					canvas.FillRectangle(Brushes.Black, 0, yNext, 11, yMark - yNext);
				}
			} else {
				if (!RegUtilAs.TestRegBit(112)) {
					for (iNote = 0x7f; iNote >= 0; iNote--) {
						if (ImgTargetOfNote(iNote) >= 0) {
							m_gtr.MapNoteToStringAndFret(iNote, ref iStringMap, ref iFretMap, mpString);
						}
					}
				}
				for (iString = 0; iString <= m_gtr.StringMax(); iString++) {
					iFretDown = m_mpStringToFret[iString];
					if (iFretDown >= 0) {
						ImgUtil.ImageDraw(canvas, 7, ((XofIFret(iFretDown - 1) + XofIFret(iFretDown)) / 2) - 4, YofIString(iString) - 5);
					}
					iFret = mpString[iString];
					if (iFret >= 0) {
						xMark = XofIFret(iFret) - 15;
						yMark = YofIString(iString) - 5;
						if (iFret == 0) {
							xMark += 15;
						}
						ImgUtil.ImageDraw(canvas, 7, xMark, yMark);
					}
				}
			}
		}
		/// <summary>
		/// Fret 0 is the widest at width / 25 + 12, clamped to 12-50, and each later fret is one
		/// pixel narrower, down to 12. A 633-wide form gives 37, with edges 0, 37, 73, 108 and so
		/// on. m_mpXofFret[24] is 612, the sum of widths 37 down to 14, and m_mpXofFret[25] is 612
		/// + 37 = 649.
		/// </summary>
		private void FretResized() {
			int widthFret = (m_xScaleWidth / 0x19) + 12;
			if (widthFret > 50) {
				widthFret = 50;
			} else if (widthFret < m_xWidthFretMin) {
				widthFret = m_xWidthFretMin;
			}
			int widthCur = widthFret;
			int x = 0;
			for (int i = 0; i <= 0x18; i++) {
				m_mpXofFret[i] = x;
				x += widthCur;
				if (widthCur > 12) {
					widthCur--;
				}
			}
			m_mpXofFret[0x19] = m_mpXofFret[0x18] + widthFret;
			PageMgr.InvalidateWinIfVisible(this);
		}

		/// <summary>
		/// Display Percussion map
		/// </summary>
		/// <param name="percMap"></param>
		public static void SetPercMap(PercMap percMap) {
			// Passing null returns to keyboard or fret mode: keyboard unless register bit 50 is
			// set or a tab page is active.
			if (s_percMap != percMap) {
				s_percMap = percMap;
				if (percMap == null) {
					EnableKybdNotFret(!RegUtilAs.TestRegBit(50) && TrkTab.Active() == null);
				}
				if (m_pformActive != null)
					PageMgr.InvalidateWinIfVisible(m_pformActive);
			}
		}
		/// <summary>
		/// Returns -1 if out of range
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		static int PercDrumOfXY(int x, int y) {
			int iDrum, row;
			// Cells are 117 by 19 pixels from the origin (8, 8), numbered row by row: x = 130, y =
			// 30 gives column 1, row 1, which is drum 6 with 5 columns.
			int col = (x - 8) / 117;
			row = (y - 8) / 19;
			iDrum = s_cDrumCols * row + col;
			if (iDrum >= s_percMap.DrumCount())
				iDrum = -1;
			return iDrum;
		}
		static int PercMidiNoteOfXY(int x, int y) {
			int iDrum = PercDrumOfXY(x, y);
			return s_percMap.MidiNoteOfDrum(iDrum);
		}
		/// <summary>
		/// Org (8,8)
		/// </summary>
		/// <param name="iDrum"></param>
		private static Rectangle RcDrum(int iDrum) {
			// Inverse of PercDrumOfXY: drum 6 with 5 columns is row 1, column 1, giving a 110 by
			// 15 box at (125, 27) that leaves a gap before the next cell.
			int row = iDrum / s_cDrumCols;
			Rectangle rc;
			int col = iDrum - row * s_cDrumCols;
			rc = new Rectangle(col * 117 + 8, row * 19 + 8, 110, 15);
			return rc;
		}
		/// <summary>
		/// Clears to wheat and draws every drum with the flags of its MIDI note; a note outside
		/// 0-127 draws with no flags.
		/// </summary>
		private void PercDraw(PaintEventArgs epaint) {
			if (this != null && epaint != null) {
				Graphics canvas = epaint.Graphics;
				if (canvas != null) {
					canvas.Clear(Color.Wheat);
					for (int iDrum = 0; iDrum < s_percMap.DrumCount(); iDrum++) {
						int midiNote = s_percMap.MidiNoteOfDrum(iDrum);
						int keyState;
						if (midiNote >= 0 && midiNote <= 127)
							keyState = m_iKeyState[midiNote];
						else
							keyState = 0;
						PercDrawDrum(canvas, iDrum, keyState);
					}
				}
			}
		}
		/// <summary>
		/// The player-piano or KS_TargetAdv bit gives green; otherwise bit 4 (KS_MouseOver) gives
		/// silver, and no flag gives white. A null canvas means drawing now on a temporary Graphics
		/// that is then disposed. A negative drum draws nothing.
		/// </summary>
		private void PercDrawDrum(Graphics canvas, int iDrum, int keyState) {
			GraphicsPath path;
			bool fDown = ((keyState >> 2) & 1) != 0;
			bool bFaderType = ((keyState & (KS_PlayerPiano | KS_TargetAdv)) != 0 );
			if (iDrum >= 0) {
				bool bDrawOnWhatWeGot = (canvas == null);
				if (bDrawOnWhatWeGot) {
					canvas = CreateGraphics();
				}
				Rectangle rc = RcDrum(iDrum);
				path = UiDraw.PathRoundedRect(rc, 5);
				Brush br = 
					bFaderType ? Brushes.LightGreen : (fDown ? Brushes.Silver : Brushes.White);
				canvas.FillPath(br, path);
				canvas.DrawPath(Pens.Black, path);
				string sz = s_percMap.DrumName(m_iTrack, iDrum);
				sz = UiText.LeftAlign(sz, this, rc.Width - 10);
				canvas.DrawString(sz, g.Fa.Font, Brushes.Black, rc.Left + 3, rc.Top + 1);
				if (path != null)
					path.Dispose();
				if (bDrawOnWhatWeGot && canvas != null)
					canvas.Dispose();
			}
		}
		/// <summary>
		/// A 633 by 68 form gives (633 - 8) / 117 = 5 columns and (68 - 8) / 19 = 3 rows.
		/// </summary>
		private static void PercResized() {
			s_cDrumCols = (m_xScaleWidth - 8) / 117;
			s_cDrumRows = (m_yScaleHeight - 8) / 19;
			if (s_cDrumCols < 1)
				s_cDrumCols = 1;
			if (s_cDrumRows < 1)
				s_cDrumRows = 1;
		}
		/// <summary>
		/// A left press sounds the drum under the pointer and records it as a possible drag source.
		/// A right press records the drum for the context menu, enables Properties and Delete only
		/// over a drum, and attaches the menu that OnMouseDown had cleared.
		/// </summary>
		private void PercOnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				s_iDrumMouseDown = PercDrumOfXY(e.X, e.Y);
				int iNote = s_percMap.MidiNoteOfDrum(s_iDrumMouseDown);
				int vel = DefaultNoteVol127();
				SynthMgr.HandleMidiEvent(0x9000, 0, iNote, vel);
			} else if (e.Button == MouseButtons.Right) {
				s_iDrumPropsMenu = PercDrumOfXY(e.X, e.Y);
				bool fEn = s_iDrumPropsMenu >= 0;
				g.MDI.mnuPercMapContext_Properties.Enabled = fEn;
				g.MDI.mnuPercMapContext_Delete.Enabled = fEn;
				ContextMenuStrip = g.MDI.mnuPercMapContextBar;
			}
		}
		/// <summary>
		/// Acts only with the left button held while the compose page is shown. Leaving the pressed
		/// drum starts a drag once; each later move then passes the StaffNote code, the note
		/// duration and the drum's MIDI note as comma-separated text. The staff is told which staff
		/// note the hovered drum maps to.
		/// </summary>
		private void PercOnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && TrkCompose.IsEditFormVisible()) {
				int iDrum = PercDrumOfXY(e.X, e.Y);
				int iNote;
				if (s_iDrumMouseDown >= 0) {
					if (iDrum != s_iDrumMouseDown) {
						if (!s_fInDragDrop) {
							PageMgr.DragDropSrc_MouseDown(e);
							s_fInDragDrop = true;
						}
						string sz = Convert.ToString((int)enum_szDD.StaffNote) + "," +
							Convert.ToString(TrkCompose.Active().NoteDuration(-1)) + "," + 
							Convert.ToString(s_percMap.MidiNoteOfDrum(s_iDrumMouseDown));
						PageMgr.DragDropSrc_MouseMove(this, e, sz);
					}
				}
				if (TrkStaff.IsEditFormVisible()) {
					iNote = NoteOfXY(e.X, e.Y);
					byte dots = 0;
					iNote = s_percMap.StaffNoteOfMidiNote(iNote, ref dots);
					TrkStaff.Active().MouseOverKybdKey(iNote);
				}
			}
		}
		/// <summary>
		/// Only while the compose page is shown, a left click that did not drag sounds the drum if
		/// it is up. Unless keys release on mouse-up, it then sends the note-off straight away. The
		/// drag state is cleared on every release either way.
		/// </summary>
		private static void PercOnMouseUp(MouseEventArgs e)
		{
			if (TrkCompose.IsEditFormVisible()) {
				int iDrum = PercDrumOfXY(e.X, e.Y);
				int iNote = s_percMap.MidiNoteOfDrum(iDrum);
				if (e.Button == MouseButtons.Left && iNote >= 0 && iNote <= 127 && !s_fInDragDrop) {
					if ((m_iKeyState[iNote] & KS_Down) == 0) {
						int vel = DefaultNoteVol127();
						SynthMgr.HandleMidiEvent(0x9000, 0, iNote, vel);
						if (!m_fMouseUpToReleaseKey)
							m_iNoteOnPrev = iNote;
					}
					if (!m_fMouseUpToReleaseKey && (m_iKeyState[iNote] & KS_Down) != 0) {
						//Kill drum it right away
						SynthMgr.HandleMidiEvent(0x8000, 0, iNote, 0);
					}
				}
			}
			PageMgr.DragDropSrc_MouseUp();
			s_fInDragDrop = false;
			s_iDrumMouseDown = -1;
		}

		static private void ShowPercNotePropertiesDialog(int iDrum) {
			DlgPercProps dlg = new DlgPercProps();
			dlg.ShowDlg(iDrum, s_percMap, m_iTrack);
		}
		/// <summary>
		/// Handles Percussion map context menu selection
		/// </summary>
		/// <param name="iMenu"></param>
		public void PercContextMenuHandler(int iMenu) {
			int iNoteOld;
			// Add does nothing here, and AddPlay opens the drum dialog with -1. ChangeNotes starts
			// from the right-clicked drum's note and runs only for a track index from 1 to the
			// track count. It captures undo before replacing notes across ticks 0 to 0x7fffffff.
			switch (iMenu) {
				case MdiPerfContextMenu.Properties:
					ShowPercNotePropertiesDialog(s_iDrumPropsMenu);
					break;
				case MdiPerfContextMenu.Delete:
					s_percMap.DeleteDrum(s_iDrumPropsMenu);
					s_percMap.SaveToTrack(m_iTrack);
					break;
				case MdiPerfContextMenu.Add:
					break;
				case MdiPerfContextMenu.AddPlay:
					ShowPercNotePropertiesDialog(-1);
					break;
				case MdiPerfContextMenu.Copy:
					s_percMap.CopyToClipboard();
					break;
				case MdiPerfContextMenu.Paste:
					s_percMap.PasteFromClipboard();
					break;
				case MdiPerfContextMenu.ChangeNotes:
					int iLength = 0;
					int iOption = 0;
					iNoteOld = 35; // <Acoustic Bass Drum>
					if (s_iDrumPropsMenu >= 0)
						iNoteOld = s_percMap.MidiNoteOfDrum(s_iDrumPropsMenu);
					DlgChangeNotes dlgChangeNotes = new DlgChangeNotes();
					if (m_iTrack >= 1) {
						int cTrk = g.Tracks.Count();
						if (m_iTrack <= cTrk) {
							Trk trk = g.Tracks[m_iTrack];
							if (dlgChangeNotes.ShowDlg(trk, true, ref iNoteOld, ref iOption, ref iLength)) {
								Undo.CaptureUndoTrack(m_iTrack, "Change notes");
								TrkUtil.ReplaceNotes(trk, 0, 0x7fffffff, iNoteOld, iOption, iLength);
							}
						}
					}
					break;
				default:
					break;
			}
			// Every choice ends by repainting the drum grid and the staff, even when nothing
			// changed.
			PageMgr.InvalidateWinIfVisible1(this);
			TrkStaff.InvalidateIfVisible();
		}

	}

}
