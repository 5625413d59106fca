/*
 * Draws a slur as half of an ellipse twice as tall as rc, so the arc fills rc exactly; an empty
 * rectangle draws nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UiDraw
	{
		// A slur across rc: bowed up, or down when flipped.
		public static void ArcWide(System.Drawing.Graphics canvas, System.Drawing.Rectangle rc, object pen, bool fFlip, int flags)
		{
			Pen p = (pen as Pen) ?? Pens.Black;
			if (rc.Width <= 0 || rc.Height <= 0)
				return;
			// Flipped, the ellipse is centred on rc's top edge and its lower half is drawn; for
			// rc.Y 20 and height 10, the arc spans y 20 to 30.
			if (fFlip)
				canvas.DrawArc(p, rc.X, rc.Y - rc.Height, rc.Width, 2 * rc.Height, 0, 180);
			else
				canvas.DrawArc(p, rc.X, rc.Y, rc.Width, 2 * rc.Height, 180, 180);
		}
	}
}
