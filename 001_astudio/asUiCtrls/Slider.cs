using System;
using System.Drawing;
using System.Windows.Forms;

namespace asUiCtrls
{
	/// <summary>
	/// Volume, pan and parameter slider. Laid out horizontally unless taller than wide (then the
	/// maximum is at the top). Setting Value invokes ValueChanged; the user moves it by dragging
	/// the thumb or clicking the track, and with the arrow, Page and Home/End keys, which raise
	/// Scroll with the new value as well.
	/// </summary>
	public class Slider : ScrollableControl
	{
		// Picture ids for the style/image pairs DlgChangeNotes picks by name.
		public static class Type
		{
			public const int Horiz = EnumSliderStyle.ARW_HORZ;
		}
		public static class Pict
		{
			public const int NotePict = 1;
			public const int Dynamic = 2;
		}

		public EventHandler ValueChanged;

		int m_iMin = 0;
		int m_iMax = 127;		// slider units of MIDI values; callers that want another range set Maximum
		int m_iValue = 0;
		int m_iSensitivity = EnumSliderSensitivity.NORMAL;
		Color m_clrBorder = Color.DarkGray;
		bool m_fDragging;
		int m_posDrag;			// mouse position along the track when the drag started
		int m_iValueDrag;		// value when the drag started
		const int THUMB = 8;	// thumb length in pixels along the track

		public Slider()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			TabStop = true;
		}

		public bool AutoScale { get; set; }
		public int Image { get; set; }
		public int Style { get; set; }

		public Color BorderColor
		{
			get { return m_clrBorder; }
			set { m_clrBorder = value; Invalidate(); }
		}

		// 50 (NORMAL) drags one range per track length; 0 counts as normal, more is faster.
		public int Sensitivity
		{
			get { return m_iSensitivity; }
			set { m_iSensitivity = value; }
		}

		public int Minimum
		{
			get { return m_iMin; }
			set
			{
				m_iMin = value;
				if (m_iMax < value) m_iMax = value;
				if (m_iValue < value) Value = value;
				Invalidate();
			}
		}

		public int Maximum
		{
			get { return m_iMax; }
			set
			{
				m_iMax = value;
				if (m_iMin > value) m_iMin = value;
				if (m_iValue > value) Value = value;
				Invalidate();
			}
		}

		public int Value
		{
			get { return m_iValue; }
			set
			{
				int v = Math.Max(m_iMin, Math.Min(m_iMax, value));
				if (v == m_iValue)
					return;
				m_iValue = v;
				Invalidate();
				if (ValueChanged != null)
					ValueChanged(this, EventArgs.Empty);
			}
		}

		bool IsVertical { get { return Height > Width; } }
		int TrackLength { get { return Math.Max(1, (IsVertical ? Height : Width) - THUMB); } }

		// Pixel offset of the thumb along the track, from the minimum end.
		int PosOfValue(int v)
		{
			return m_iMax == m_iMin ? 0 : (int)((long)(v - m_iMin) * TrackLength / (m_iMax - m_iMin));
		}

		int MousePos(MouseEventArgs e)
		{
			return IsVertical ? Height - e.Y : e.X;
		}

		// A user move: set the value and raise Scroll with the new value.
		void MoveTo(int v, ScrollEventType type)
		{
			int vOld = m_iValue;
			Value = v;
			OnScroll(new ScrollEventArgs(type, vOld, m_iValue, IsVertical ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (CanFocus) Focus();
				int pos = MousePos(e), posThumb = PosOfValue(m_iValue);
				// A click off the thumb jumps the thumb there first; dragging goes on from it.
				if (pos < posThumb || pos > posThumb + THUMB)
					MoveTo(m_iMin + (int)((long)(pos - THUMB / 2) * (m_iMax - m_iMin) / TrackLength), ScrollEventType.ThumbPosition);
				m_fDragging = true;
				m_posDrag = pos;
				m_iValueDrag = m_iValue;
				Capture = true;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_fDragging)
			{
				float f = m_iSensitivity > 0 ? m_iSensitivity / (float)EnumSliderSensitivity.NORMAL : 1f;
				int dv = (int)((MousePos(e) - m_posDrag) * f * (m_iMax - m_iMin) / TrackLength);
				if (m_iValueDrag + dv != m_iValue)
					MoveTo(m_iValueDrag + dv, ScrollEventType.ThumbTrack);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (m_fDragging)
			{
				m_fDragging = false;
				Capture = false;
				OnScroll(new ScrollEventArgs(ScrollEventType.EndScroll, m_iValue, m_iValue));
			}
			base.OnMouseUp(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			int large = Math.Max(1, (m_iMax - m_iMin) / 10);
			switch (e.KeyCode)
			{
				case Keys.Right: case Keys.Up: MoveTo(m_iValue + 1, ScrollEventType.SmallIncrement); break;
				case Keys.Left: case Keys.Down: MoveTo(m_iValue - 1, ScrollEventType.SmallDecrement); break;
				case Keys.PageUp: MoveTo(m_iValue + large, ScrollEventType.LargeIncrement); break;
				case Keys.PageDown: MoveTo(m_iValue - large, ScrollEventType.LargeDecrement); break;
				case Keys.Home: MoveTo(m_iMin, ScrollEventType.First); break;
				case Keys.End: MoveTo(m_iMax, ScrollEventType.Last); break;
				default: base.OnKeyDown(e); return;
			}
			e.Handled = true;
		}

		protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
		protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }
		protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics gr = e.Graphics;
			gr.Clear(BackColor);
			Rectangle rc = ClientRectangle;
			if (rc.Width < 2 || rc.Height < 2)
				return;
			bool fVert = IsVertical;
			int pos = PosOfValue(m_iValue);
			// Track groove along the middle, the filled part up to the thumb, then the thumb.
			Rectangle rcTrack = fVert ? new Rectangle(rc.Width / 2 - 2, THUMB / 2, 4, rc.Height - THUMB)
				: new Rectangle(THUMB / 2, rc.Height / 2 - 2, rc.Width - THUMB, 4);
			ControlPaint.DrawBorder3D(gr, rcTrack, Border3DStyle.Sunken);
			Rectangle rcFill = fVert ? new Rectangle(rcTrack.X + 1, rc.Height - THUMB / 2 - pos, 2, pos)
				: new Rectangle(rcTrack.X, rcTrack.Y + 1, pos, 2);
			using (Brush br = new SolidBrush(Enabled ? SystemColors.Highlight : SystemColors.ControlDark))
				gr.FillRectangle(br, rcFill);
			Rectangle rcThumb = fVert ? new Rectangle(1, rc.Height - THUMB - pos, rc.Width - 2, THUMB)
				: new Rectangle(pos, 1, THUMB, rc.Height - 2);
			ControlPaint.DrawButton(gr, rcThumb, Enabled ? ButtonState.Normal : ButtonState.Inactive);
			if (Focused)
				ControlPaint.DrawFocusRectangle(gr, rcThumb);
			ControlPaint.DrawBorder(gr, rc, m_clrBorder, ButtonBorderStyle.Solid);
		}
	}
}
