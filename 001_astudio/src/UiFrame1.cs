/*
 * A GroupBox whose OnPaint draws a two-colour etched border, lowered by half the caption height,
 * and then repaints the caption over a strip filled with the background colour. Each instance
 * copies the static default colours in its constructor, so SetDefaultColors affects only frames
 * created after the call.
 */
using System.Drawing;
using System.Windows.Forms;

namespace astudio {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

public class UiFrame1 : GroupBox {

	protected override void OnPaint(PaintEventArgs e) {
		base.OnPaint(e);
		String strText = Text;
		// Measuring "X" when there is no text keeps the border at the same height as a one-line
		// caption.
		String strTextMax = (String.IsNullOrEmpty(strText))? "X" : strText;
		Size sizeText = TextRenderer.MeasureText(strTextMax, this.Font);
		Rectangle rect = this.ClientRectangle;
		int dy = sizeText.Height / 2;
		rect.Y += dy;
		rect.Height -= 1 + sizeText.Height / 2;
		rect.Width -= 1;
		ControlPaint.DrawBorder(
			e.Graphics,
			rect,
			m_borderColorTopLeft,
			ButtonBorderStyle.Solid);
		// The second border, shifted one pixel right and down, gives the etched look; the
		// one-pixel shrinks above keep it inside the client area.
		rect.Offset(1, 1);
		ControlPaint.DrawBorder(
			e.Graphics,
			rect,
			m_borderColorBottomRight,
			ButtonBorderStyle.Solid);
		if (!String.IsNullOrEmpty(strText)) { // clear the text
			Rectangle rectText = this.ClientRectangle;
			rectText.X += 6;
			// The strip starts 6 pixels in and is 12 pixels wider than the text.
			rectText.Width = 12 + sizeText.Width;
			rectText.Height = sizeText.Height;
			Control parent = this;
			Color color = this.BackColor;
			// A transparent colour (alpha 0) is replaced by the nearest opaque ancestor's
			// BackColor, or by opaque gray if no ancestor has one.
			while (0 == color.A) {
				parent = parent.Parent;
				if (null == parent) { break; }
				color = parent.BackColor;
			}
			if (0 == color.A) {
				color = Color.FromArgb(unchecked((int)0xFFC0C0C0));
			}
			e.Graphics.FillRectangle(
				new SolidBrush(color),
				rectText);

			RectangleF drawRect = rectText;
			Color drawColor = this.ForeColor;
        	e.Graphics.DrawString (strText, this.Font, new SolidBrush(drawColor), drawRect);
		}
	}

	public UiFrame1() : base() {
		m_borderColorTopLeft = m_borderColorTopLeftDefault;
		m_borderColorBottomRight = m_borderColorBottomRightDefault;
	}

	public Color BorderColorTopLeft {
		get { return m_borderColorTopLeft; }
		set { m_borderColorTopLeft = value; }
	}
	public Color BorderColorBottomRight {
		get { return m_borderColorBottomRight; }
		set { m_borderColorBottomRight = value; }
	}
	public static void SetDefaultColors(Color colorTopLeft, Color colorBottomRight) {
		m_borderColorTopLeftDefault = colorTopLeft;
		m_borderColorBottomRightDefault = colorBottomRight;
	}
	private Color m_borderColorTopLeft;
	private Color m_borderColorBottomRight;
	private static Color m_borderColorTopLeftDefault = Color.White;
	private static Color m_borderColorBottomRightDefault = Color.Black;
};
} // astudio
