/*
 * Builds and serves the program's image table, where each index names either a separate bitmap
 * resource or a glyph cut from a wide font strip. IMGF numbers the glyphs in a run that starts
 * just past IMG.MAX, and ImgUtil.Init fills one table entry per index with its size, drawing
 * offset and, for glyphs, its position in the strip. The table is built once at start-up: Init
 * needs g.MDI to exist already, and every lookup and draw relies on Init having run. Bitmaps named
 * by resource are loaded lazily and cached on first use. ImgRestore saves a patch of screen so a
 * temporary image can later be painted over with what was there.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using IAmap = IAddins.Amap;


namespace astudio
{
	/// <summary>
	/// Glyph indices are static fields, not constants, so C# runs their initializers in text order;
	/// FONT_MIN must stay first and each later value builds on it. A new glyph goes after RelPedal,
	/// and STAFF_MAX must then move to it, because FONT_MAX and MAX follow STAFF_MAX and MAX sizes
	/// the image table.
	/// </summary>
	public struct IMGF
	{
		/// <summary>
		/// Glyphs start right after the last non-font index, so both kinds share one table without
		/// overlap.
		/// </summary>
		public static int FONT_MIN = IMG.MAX + 1;

		public static int WholeNote = FONT_MIN;
		public static int UHalfNote = FONT_MIN + 1;
		public static int DHalfNote = FONT_MIN + 2;
		public static int UQNote = FONT_MIN + 3;
		public static int DQNote = FONT_MIN + 4;
		public static int U8Note = FONT_MIN + 5;
		public static int D8Note = FONT_MIN + 6;
		public static int U16Note = FONT_MIN + 7;
		public static int D16Note = FONT_MIN + 8;
		public static int U32Note = FONT_MIN + 9;
		public static int D32Note = FONT_MIN + 10;
		public static int U64Note = FONT_MIN + 11;
		public static int D64Note = FONT_MIN + 12;
		public static int UHNoteNS = FONT_MIN + 13;
		public static int DHNoteNS = FONT_MIN + 14;
		public static int UQNoteNS = FONT_MIN + 15;
		public static int DQNoteNS = FONT_MIN + 16;
		public static int UQNoteStem = FONT_MIN + 17;
		public static int DQNoteStem = FONT_MIN + 18;
		public static int U8NoteStem = FONT_MIN + 19;
		public static int D8NoteStem = FONT_MIN + 20;
		public static int U16NoteStem = FONT_MIN + 21;
		public static int D16NoteStem = FONT_MIN + 22;
		public static int U32NoteStem = FONT_MIN + 23;
		public static int D32NoteStem = FONT_MIN + 24;
		public static int U64NoteStem = FONT_MIN + 25;
		public static int D64NoteStem = FONT_MIN + 26;
		public static int Treble = FONT_MIN + 27;
		public static int Bass = FONT_MIN + 28;
		public static int Sharp = FONT_MIN + 29;
		public static int Flat = FONT_MIN + 30;
		public static int Natural = FONT_MIN + 31;
		public static int WRest = FONT_MIN + 32;
		public static int HRest = FONT_MIN + 33;
		public static int QRest = FONT_MIN + 34;
		public static int n8Rest = FONT_MIN + 35;
		public static int n16Rest = FONT_MIN + 36;
		public static int n32Rest = FONT_MIN + 37;
		public static int Dot = FONT_MIN + 38;
		public static int n1 = FONT_MIN + 39;
		public static int n2 = FONT_MIN + 40;
		public static int n3 = FONT_MIN + 41;
		public static int n4 = FONT_MIN + 42;
		public static int n5 = FONT_MIN + 43;
		public static int n6 = FONT_MIN + 44;
		public static int n7 = FONT_MIN + 45;
		public static int n8 = FONT_MIN + 46;
		public static int n9 = FONT_MIN + 47;
		public static int n12 = FONT_MIN + 48;
		public static int Sharp2 = FONT_MIN + 49;
		public static int Flat2 = FONT_MIN + 50;
		public static int n1Alto = FONT_MIN + 51;
		public static int n1D = FONT_MIN + 52;
		public static int n1C = FONT_MIN + 53;
		public static int n1S = FONT_MIN + 54;
		public static int n1M = FONT_MIN + 55;
		public static int n1F = FONT_MIN + 56;
		public static int n1P = FONT_MIN + 57;
		public static int n1R = FONT_MIN + 58;
		public static int n1S1 = FONT_MIN + 59;
		public static int n1TR = FONT_MIN + 60;
		public static int n1Z = FONT_MIN + 61;
		public static int n1Coda = FONT_MIN + 62;
		public static int n1Segno = FONT_MIN + 63;
		public static int Pause = FONT_MIN + 64;
		public static int Pause1 = FONT_MIN + 65;
		public static int n1One = FONT_MIN + 66;
		public static int n1Two = FONT_MIN + 67;
		public static int n1Common = FONT_MIN + 68;
		public static int n1Grace = FONT_MIN + 69;
		public static int n1Triangle = FONT_MIN + 70;
		public static int n1Diamond = FONT_MIN + 71;
		public static int n1X = FONT_MIN + 72;
		public static int n1Slash = FONT_MIN + 73;
		public static int n1CircX = FONT_MIN + 74;
		public static int n1DiamondOutline = FONT_MIN + 75;
		public static int ParenSharp = FONT_MIN + 76;
		public static int ParenFlat = FONT_MIN + 77;
		public static int n1alt1 = FONT_MIN + 78;
		public static int n2alt1 = FONT_MIN + 79;
		public static int n3alt1 = FONT_MIN + 80;
		public static int n4alt1 = FONT_MIN + 81;
		public static int n5alt1 = FONT_MIN + 82;
		public static int n6alt1 = FONT_MIN + 83;
		public static int n7alt1 = FONT_MIN + 84;
		public static int n8alt1 = FONT_MIN + 85;
		public static int n9alt1 = FONT_MIN + 86;
		public static int n12alt1 = FONT_MIN + 87;
		public static int n1alt2 = FONT_MIN + 88;
		public static int n2alt2 = FONT_MIN + 89;
		public static int n3alt2 = FONT_MIN + 90;
		public static int n4alt2 = FONT_MIN + 91;
		public static int n5alt2 = FONT_MIN + 92;
		public static int n6alt2 = FONT_MIN + 93;
		public static int n7alt2 = FONT_MIN + 94;
		public static int n8alt2 = FONT_MIN + 95;
		public static int n9alt2 = FONT_MIN + 96;
		public static int n12alt2 = FONT_MIN + 97;
		public static int Arpeg = FONT_MIN + 98;
		public static int Pedal = FONT_MIN + 99;
		public static int RelPedal = FONT_MIN + 100;
		/// <summary>
		/// The last glyph; FONT_MAX and MAX copy it, so with the offsets above MAX is FONT_MIN +
		/// 100.
		/// </summary>
		public static int STAFF_MAX = RelPedal;
		
		public static int FONT_MAX = STAFF_MAX;
		public static int MAX = FONT_MAX;
	}
	
	/// <summary>
	/// One-shot saver: the constructor copies a screen rectangle into a bitmap, and Restore paints
	/// it back once and then frees it.
	/// </summary>
	public sealed class ImgRestore
	{
		/// <summary>
		/// Null before capture and again after a Restore, which turns any later Restore call into a
		/// no-op.
		/// </summary>
		private Bitmap m_bmpRestore;
		/// <summary>
		/// Client-space point where the saved bitmap is drawn back, taken from the constructor's
		/// ptClient rather than from the screen rectangle.
		/// </summary>
		private int m_x;
		private int m_y;
		
		public ImgRestore(Graphics canvas, Point ptClient, Rectangle rcScreen)
		{
			try
			{
				this.m_x = ptClient.X;
				this.m_y = ptClient.Y;
				
				// Capture runs under the shared global lock, the same lock Restore takes, so the
				// two do not run at the same time as each other or as other holders of that lock.
				lock (IAmap.global_lock)
				{
					// Get a graphics object (indirectly) equivalent to this form's
					// window
					Bitmap bmp = new Bitmap(rcScreen.Width, rcScreen.Height, canvas);
					// The field is set before the screen copy, so if CopyFromScreen throws, the
					// field still holds a bitmap of the right size without the screen contents.
					this.m_bmpRestore = bmp;

					Graphics gt = Graphics.FromImage(bmp);
					Size s = new Size(rcScreen.Width, rcScreen.Height);
					// Copies the screen area starting at rcScreen's top-left into the bitmap's
					// origin, matching its full width and height.
					gt.CopyFromScreen(rcScreen.Left, rcScreen.Top, 0, 0, s);
				}
			}
			catch (Exception exc)
			{
				// Errors are logged under this code and not rethrown, so a failed capture leaves
				// an object whose Restore may draw nothing.
				LogUtil.LogExceptionUlc(2775, exc);
			}
		}

		/// <summary>
		/// Draws the saved pixels at the stored client point, then disposes the bitmap and clears
		/// the field so it can be used only once.
		/// </summary>
		public void Restore(Graphics canvas)
		{
			Bitmap bmp;
			
			try
			{
				lock (IAmap.global_lock)
				{
					Bitmap bmpRestore = this.m_bmpRestore;
					if (bmpRestore != null)
					{
						canvas.DrawImage(bmpRestore, this.m_x, this.m_y);
				
						// Kill the bitmap
						bmp = this.m_bmpRestore;
						if (bmp != null)
						{
							((IDisposable) bmp).Dispose();
						}
						// Clearing the field after Dispose keeps a second Restore from drawing a
						// disposed bitmap.
						this.m_bmpRestore = null;
					}
				}
			}
			catch (Exception exc)
			{
				LogUtil.LogExceptionUlc(2771, exc);
			}
		}
	}

	public sealed partial class ImgUtil
	{
		/// <summary>
		/// Marker for "no image"; ImageRsrc returns null for it, as it does for any negative index.
		/// </summary>
		public static int NULL_IMAGE = -1;
		/// <summary>
		/// Matches the length of m_rgFontimg below.
		/// </summary>
		public static int MAX_FONTIMG = 5;
		public static int MSEC_INSTALLED_FONT = -1;
		public static int BRUSH_VU_Black = 4;

		private static ResourceManager m_rsmgrBitmaps;
		/// <summary>
		/// Counts entries registered by the ImageAdd helpers; it is never used as an index.
		/// </summary>
		private static int m_cImg;
		/// <summary>
		/// One entry per image index from 0 through IMGF.MAX, covering the non-font images and
		/// every glyph.
		/// </summary>
		private static ImageType[] m_rgImg = new ImageType[IMGF.MAX + 1];
		private static System.ValueType[] m_rgFontimg = new System.ValueType[5];
		private static System.ValueType m_pFontimgPrev = null;
		/// <summary>
		/// The four VU brushes start null and are each created by the first TextureBrush call that
		/// asks for them, then reused.
		/// </summary>
		private static System.Drawing.Brush m_brVuYellow = null;
		private static System.Drawing.Brush m_brVuGreen = null;
		private static System.Drawing.Brush m_brVuCyan = null;
		private static System.Drawing.Brush m_brVuBlack = null;

		/// <summary>
		/// Must run before any other member here: it creates the resource manager that every lookup
		/// uses and fills every table entry.
		/// </summary>
		public static void Init()
		{
			int xOffsetFont;
			int xOffsetStem;
			int xOffsetDigits;
			int cFontImg;
			string charRsrc1;
			Image charRsrc;

			// The resource set is looked up in the assembly holding g.MDI's type, so g.MDI must be
			// set before Init is called.
			m_rsmgrBitmaps = new ResourceManager("astudio.rsrc.bitmaps", g.MDI.GetType().Assembly);
			m_cImg = 0;

			charRsrc1 = "Font1";
			charRsrc = (Image) m_rsmgrBitmaps.GetObject(charRsrc1);
			
			// Number of glyphs in one strip: FONT_MAX + 1 − FONT_MIN = (FONT_MIN + 100) + 1 −
			// FONT_MIN = 101.
			cFontImg = IMGF.FONT_MAX + 1 - IMGF.FONT_MIN;
			// The same glyph count is installed for the Font1 and Font8 strips; only the second
			// argument differs.
			ImageInstallFont(charRsrc, 1, cFontImg);
			
			charRsrc1 = "Font8";
			charRsrc = (Image) m_rsmgrBitmaps.GetObject(charRsrc1);
			
			cFontImg = IMGF.FONT_MAX + 1 - IMGF.FONT_MIN;
			ImageInstallFont(charRsrc, 8, cFontImg);
			
			// Add the non-font images
			ImageAddNonFont(0, "DownArrow", 16, 16, 0, 0);
			// Each non-font entry records a resource name and declared size; the bitmap itself is
			// loaded later by ImageRsrc.
			ImageAddNonFont(1, "RightArrow", 8, 8, 0, 0);
			ImageAddNonFont(2, "Finger1", 19, 27, 0, 0);
			ImageAddNonFont(3, "Target", 8, 8, 0, 0);
			ImageAddNonFont(4, "TargetBlue", 8, 8, 0, 0);
			ImageAddNonFont(5, "TargetYellow", 8, 8, 0, 0);
			ImageAddNonFont(6, "TargetRed", 8, 8, 0, 0);
			ImageAddNonFont(7, "TargetYellow1", 16, 16, 0, 0);
			ImageAddNonFont(8, "Pencil", 12, 16, 2, 0);
			ImageAddNonFont(9, "line", 12, 12, 2, 2);
			ImageAddNonFont(10, "lineHorz", 12, 12, 2, 2);
			ImageAddNonFont(11, "1a", 16, 16, 0, 0);
			ImageAddNonFont(12, "2a", 16, 16, 0, 0);
			ImageAddNonFont(13, "3a", 16, 16, 0, 0);
			ImageAddNonFont(14, "TextureKey", 16, 20, 0, 0);
			ImageAddNonFont(15, "Fret", 60, 102, 0, 0);
			ImageAddNonFont(16, "SliderGrey0", 14, 14, 0, 0);
			ImageAddNonFont(17, "RedLed", 8, 8, 0, 0);
			ImageAddNonFont(18, "GreenLed", 8, 8, 0, 0);
			ImageAddNonFont(19, "ArBack1", 10, 9, 0, 0);
			ImageAddNonFont(20, "ArFwd1", 16, 17, 0, 0);
			ImageAddNonFont(21, "FretR", 60, 102, 0, 0);
			ImageAddNonFont(22, "UnCheck", 16, 16, 0, 0);
			ImageAddNonFont(23, "Finger2", 19, 27, 0, 0);
			ImageAddNonFont(24, "Hit", 8, 8, 0, 0);
			ImageAddNonFont(25, "DrumKit", 32, 32, 0, 0);
			ImageAddNonFont(26, "Bullet3", 8, 8, 0, 0);
			ImageAddNonFont(27, "LoopBack", 16, 8, 0, 0);
			ImageAddNonFont(28, "Met0", 16, 20, 0, 0);
			ImageAddNonFont(29, "Met1", 16, 20, 0, 0);
			ImageAddNonFont(30, "Met2", 16, 20, 0, 0);
			ImageAddNonFont(31, "Kybd", 32, 32, 0, 0);
			ImageAddNonFont(32, "SndMod", 32, 32, 0, 0);
			ImageAddNonFont(33, "Funnel", 32, 32, 0, 0);
			ImageAddNonFont(34, "Random", 32, 32, 0, 0);
			ImageAddNonFont(35, "Swipe", 32, 32, 0, 0);
			ImageAddNonFont(36, "NoSwipe", 32, 32, 0, 0);
			ImageAddNonFont(37, "EchoSynA", 32, 32, 0, 0);
			ImageAddNonFont(38, "UpBeat", 16, 16, 0, 0);
			ImageAddNonFont(39, "Check", 16, 16, 0, 0);
			ImageAddNonFont(40, "InsertRest", 10, 19, 0, 0);
			ImageAddNonFont(41, "ZoomIn", 18, 18, 0, 0);
			ImageAddNonFont(42, "ZoomOut", 18, 18, 0, 0);
			ImageAddNonFont(43, "SnapToGrid_0", 18, 18, 0, 0);
			ImageAddNonFont(44, "SnapToGrid_1", 18, 18, 0, 0);
			ImageAddNonFont(45, "synctool", 32, 32, 0, 0);
			ImageAddNonFont(46, "fx", 32, 32, 0, 0);
			ImageAddNonFont(47, "PortSettings", 32, 32, 0, 0);
			ImageAddNonFont(48, "SynthProps", 32, 32, 0, 0);
			ImageAddNonFont(49, "PriSecVolta", 16, 16, 0, 0);
			ImageAddNonFont(50, "CtrlTool", 32, 32, 0, 0);
			ImageAddNonFont(51, "HelpTool", 16, 16, 0, 0);
			ImageAddNonFont(52, "TrkNotes", 32, 32, 0, 0);
			ImageAddNonFont(53, "redcheck", 11, 10, 0, 0);
			ImageAddNonFont(54, "tape1Play", 24, 21, 0, 0);
			ImageAddNonFont(55, "tape1Play1", 24, 21, 0, 0);
			ImageAddNonFont(56, "tape1Play2", 24, 21, 0, 0);
			ImageAddNonFont(57, "tape1VU", 31, 20, 0, 0);
			ImageAddNonFont(58, "tape1VUon", 31, 20, 0, 0);
			ImageAddNonFont(59, "EchoSyn0A", 16, 10, 0, 0);
			ImageAddNonFont(60, "EchoSyn1A", 16, 10, 0, 0);
			ImageAddNonFont(61, "EchoSyn2A", 16, 10, 0, 0);
			ImageAddNonFont(62, "EchoSyn3A", 16, 10, 0, 0);
			ImageAddNonFont(63, "EchoSyn4A", 16, 10, 0, 0);
			ImageAddNonFont(64, "EchoSyn5A", 16, 10, 0, 0);
			ImageAddNonFont(65, "EchoSyn6A", 16, 10, 0, 0);
			ImageAddNonFont(66, "EchoSyn7A", 16, 10, 0, 0);
			ImageAddNonFont(67, "Arpeg", 7, 16, 0, 0);
			ImageAddNonFont(68, "seqloop", 32, 32, 0, 0);
			ImageAddNonFont(69, "SnapToGridStart_0", 18, 18, 0, 0);
			ImageAddNonFont(70, "SnapToGridStart_1", 18, 18, 0, 0);
			ImageAddNonFont(71, "sig0", 56, 42, 0, 0);
			ImageAddNonFont(72, "sig1", 56, 42, 0, 0);
			ImageAddNonFont(73, "BackMenu", 19, 13, 0, 0);
			ImageAddNonFont(74, "UndoMenu", 13, 15, 0, 0);
			ImageAddNonFont(75, "RedoMenu", 13, 15, 0, 0);
			ImageAddNonFont(76, "x", 11, 10, 0, 0);
			
			// Running x cursor through the strip. Each glyph is placed at the cursor, which then
			// moves by width plus xSpaceAfter: WholeNote sits at 0 and moves it to 12, UHalfNote
			// sits at 12 and moves it by 8+1 to 21, and DHalfNote sits at 21 and leaves it at 30.
			xOffsetFont = 0;
			ImageAddFont1(IMGF.WholeNote, 12, 0, 7, 0, -3, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.UHalfNote, 8, 1, 32, 0, -28, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.DHalfNote, 8, 1, 32, -1, -3, ref xOffsetFont, 0);
			
			// Saves the x where the quarter-note group starts, so the stem versions below can be
			// placed over the same columns.
			xOffsetStem = xOffsetFont;
			ImageAddFont1(IMGF.UQNote, 8, 1, 32, 0, -28, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.DQNote, 8, 1, 32, -1, -3, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.U8Note, 16, 0, 32, 0, -28, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.D8Note, 8, 1, 32, -1, -3, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.U16Note, 16, 0, 32, 0, -28, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.D16Note, 8, 1, 32, -1, -3, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.U32Note, 16, 0, 32, 0, -28, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.D32Note, 8, 1, 32, -1, -3, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.U64Note, 16, 0, 32, 0, -28, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.D64Note, 8, 0, 32, -1, -3, ref xOffsetFont, 0);
			// The NS entries start 24 rows down in the strip and are 8 high, but they still move
			// the main cursor forward.
			ImageAddFont1(IMGF.UHNoteNS, 8, 0, 8, 0, -4, ref xOffsetFont, 24);
			ImageAddFont1(IMGF.DHNoteNS, 8, 0, 8, -1, -3, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.UQNoteNS, 8, 0, 8, 0, -4, ref xOffsetFont, 24);
			ImageAddFont1(IMGF.DQNoteNS, 8, 1, 8, -1, -3, ref xOffsetFont, 0);
			// The stem entries reuse the columns of UQNote to D64Note with a height of 25 instead
			// of 32. Their widths and gaps must stay equal to those of the full notes in the same
			// order, or each stem glyph will drift off its note; the down-stem ones start 7 rows
			// down.
			ImageAddFont1(IMGF.UQNoteStem, 8, 1, 25, 0, -28, ref xOffsetStem, 0);
			ImageAddFont1(IMGF.DQNoteStem, 8, 1, 25, -1, -3, ref xOffsetStem, 7);
			ImageAddFont1(IMGF.U8NoteStem, 16, 0, 25, 0, -28, ref xOffsetStem, 0);
			ImageAddFont1(IMGF.D8NoteStem, 8, 1, 25, -1, -3, ref xOffsetStem, 7);
			ImageAddFont1(IMGF.U16NoteStem, 16, 0, 25, 0, -28, ref xOffsetStem, 0);
			ImageAddFont1(IMGF.D16NoteStem, 8, 1, 25, -1, -3, ref xOffsetStem, 7);
			ImageAddFont1(IMGF.U32NoteStem, 16, 0, 25, 0, -28, ref xOffsetStem, 0);
			ImageAddFont1(IMGF.D32NoteStem, 8, 1, 25, -1, -3, ref xOffsetStem, 7);
			ImageAddFont1(IMGF.U64NoteStem, 16, 0, 25, 0, -28, ref xOffsetStem, 0);
			ImageAddFont1(IMGF.D64NoteStem, 8, 0, 25, -1, -3, ref xOffsetStem, 7);
			ImageAddFont1(IMGF.Treble, 22, 0, 48, 0, 0, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.Bass, 20, 0, 32, 0, 0, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.Sharp, 9, 0, 16, 0, -6, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.Flat, 7, 0, 16, 0, -12, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.Natural, 7, 0, 16, 0, -8, ref xOffsetFont, 0);
			
			ImageAddFont1(IMGF.WRest, 11, 0, 4, 0, 0, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.HRest, 12, 0, 4, 0, -3, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.QRest, 9, 0, 24, 0, -10, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.n8Rest, 8, 0, 22, 0, -6, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.n16Rest, 10, 0, 22, 0, -6, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.n32Rest, 12, 0, 22, 0, -6, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.Dot, 3, 0, 3, 0, 0, ref xOffsetFont, 0);
			
			// Remembers where the digit row starts, because three later groups go back to this x.
			xOffsetDigits = xOffsetFont;
			ImageAddFont1(IMGF.n1, 11, 0, 16, 0, 0, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.n2, 13, 0, 16, 0, 0, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.n3, 12, 0, 16, 0, 0, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.n4, 14, 0, 16, 0, 0, ref xOffsetFont, 0);
			ImageAddFont1(IMGF.n5, 12, 0, 16, 0, 0, ref xOffsetFont, 0);
			// ImageAddFont is ImageAddFont1 with yOffsetFont 0, which means the glyph sits on the
			// strip's top row.
			ImageAddFont(IMGF.n6, 13, 0, 16, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n7, 13, 0, 16, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n8, 13, 0, 16, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n9, 13, 0, 16, 0, 0, ref xOffsetFont);
			
			xOffsetStem = xOffsetDigits;
			// n12 uses a separate cursor set to the digit start, so its 24-pixel cell spans the n1
			// and n2 columns (11 + 13 = 24) and leaves the main cursor where n9 left it.
			ImageAddFont(IMGF.n12, 24, 0, 16, 0, 0, ref xOffsetStem);
			// Sharp2 onward goes on from the main cursor, to the right of n9.
			ImageAddFont(IMGF.Sharp2, 8, 0, 8, 0, -3, ref xOffsetFont);
			ImageAddFont(IMGF.Flat2, 10, 0, 16, 0, -12, ref xOffsetFont);
			ImageAddFont(IMGF.n1Alto, 21, 0, 32, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1D, 14, 0, 11, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1C, 11, 0, 11, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1S, 9, 0, 11, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1M, 13, 0, 13, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1F, 15, 0, 17, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1P, 13, 0, 17, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1R, 8, 0, 12, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1S1, 7, 0, 13, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1TR, 14, 0, 12, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1Z, 9, 0, 12, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1Coda, 13, 0, 14, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1Segno, 15, 0, 20, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.Pause, 10, 0, 5, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.Pause1, 10, 0, 5, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1One, 7, 0, 12, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1Two, 10, 0, 12, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1Common, 15, 0, 18, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1Grace, 11, 0, 19, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.n1Triangle, 8, 0, 8, 0, 1, ref xOffsetFont);
			ImageAddFont(IMGF.n1Diamond, 8, 0, 8, 0, 1, ref xOffsetFont);
			ImageAddFont(IMGF.n1X, 8, 0, 8, 0, 1, ref xOffsetFont);
			ImageAddFont(IMGF.n1Slash, 8, 0, 8, 0, 1, ref xOffsetFont);
			ImageAddFont(IMGF.n1CircX, 8, 0, 8, 0, 1, ref xOffsetFont);
			ImageAddFont(IMGF.n1DiamondOutline, 8, 0, 8, 0, 1, ref xOffsetFont);
			ImageAddFont(IMGF.ParenSharp, 14, 0, 16, 0, 0, ref xOffsetFont);
			ImageAddFont(IMGF.ParenFlat, 13, 0, 16, 0, -6, ref xOffsetFont);
			
			xOffsetStem = xOffsetDigits;
			// Another digit row, 16 rows below the first, beginning at the same x as n1. The
			// widths here are not all the same as the top row's, so columns after n2 do not line
			// up exactly.
			ImageAddFont1(IMGF.n1alt1, 11, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n2alt1, 13, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n3alt1, 13, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n4alt1, 13, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n5alt1, 12, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n6alt1, 13, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n7alt1, 13, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n8alt1, 13, 0, 16, 0, 0, ref xOffsetStem, 16);
			ImageAddFont1(IMGF.n9alt1, 13, 0, 16, 0, 0, ref xOffsetStem, 16);
			
			xOffsetStem = xOffsetDigits;
			// The cursor is reset so n12alt1 begins at n1alt1's x, like n12 in the top row.
			ImageAddFont1(IMGF.n12alt1, 24, 0, 16, 0, 0, ref xOffsetStem, 16);
			xOffsetStem = xOffsetDigits;
			// Third digit row at y 32, laid out from the digit start in the same way as the row
			// above.
			ImageAddFont1(IMGF.n1alt2, 11, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n2alt2, 13, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n3alt2, 13, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n4alt2, 13, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n5alt2, 12, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n6alt2, 13, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n7alt2, 13, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n8alt2, 13, 0, 16, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.n9alt2, 13, 0, 16, 0, 0, ref xOffsetStem, 32);
			
			xOffsetStem = xOffsetDigits;
			ImageAddFont1(IMGF.n12alt2, 24, 0, 16, 0, 0, ref xOffsetStem, 32);
			
			// The last three glyphs begin at the left edge of row 32: Arpeg at 0, Pedal at 0 + 6 =
			// 6, RelPedal at 6 + 21 = 27.
			xOffsetStem = 0;
			ImageAddFont1(IMGF.Arpeg, 6, 0, 8, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.Pedal, 21, 0, 13, 0, 0, ref xOffsetStem, 32);
			ImageAddFont1(IMGF.RelPedal, 13, 0, 13, 0, 0, ref xOffsetStem, 32);
		}

		/// <summary>
		/// Declared width as registered in Init, not read from the bitmap; no range check is done,
		/// so an index outside 0 to IMGF.MAX, NULL_IMAGE included, throws IndexOutOfRangeException.
		/// </summary>
		public static int ImageWidth(int iImg)
		{
			return m_rgImg[iImg].width;
		}
	
		public static int ImageHeight(int iImg)
		{
			return m_rgImg[iImg].height;
		}

		/// <summary>
		/// Drawing offset for the image; both branches read the same field, so the result does not
		/// depend on which side of IMG.MAX the index falls.
		/// </summary>
		public static int ImageXOffset(int iImg)
		{
			if (iImg <= IMG.MAX)
			{
				return m_rgImg[iImg].xOffset;
			}
			return m_rgImg[iImg].xOffset;
		}

		public static int ImageYOffset(int iImg)
		{
			if (iImg <= IMG.MAX)
			{
				return m_rgImg[iImg].yOffset;
			}
			return m_rgImg[iImg].yOffset;
		}

		/// <summary>
		/// Loads any named resource straight from the resource set with no caching; the cast throws
		/// if the object found is not an Image.
		/// </summary>
		public static Image ImageRsrcOfStr(string strRsrcName)
		{
			Image image = (Image) m_rsmgrBitmaps.GetObject(strRsrcName);
			return image;
		}
		
		/// <summary>
		/// Loads an indexed image on first request using the resource name saved by
		/// ImageAddNonFont, then keeps it in the table. If the resource is absent, GetObject
		/// returns null, so the entry stays empty and the load is tried again on the next call.
		/// </summary>
		public static Image ImageRsrc(int iImg)
		{
			Image image;
			
			if (iImg < 0)
			{
				return null;
			}
			if (m_rgImg[iImg].pImage == null)
			{
				string charRsrc = m_rgImg[iImg].strNameRsrc;
				image = (Image) m_rsmgrBitmaps.GetObject(charRsrc);
				m_rgImg[iImg].pImage = image;
			}
			return m_rgImg[iImg].pImage;
		}

		public static System.Drawing.Icon IconRsrcOfStr(string strRsrcName)
		{
			System.Drawing.Icon icon = (System.Drawing.Icon) m_rsmgrBitmaps.GetObject(strRsrcName);
			return icon;
		}

		/// <summary>
		/// Both ImageDraw overloads pass to ImageDrawRestore with no restore object; the overload
		/// without a scale uses 1.0.
		/// </summary>
		public static void ImageDraw(Graphics canvas, int iImg, int x, int y, float scaleFont)
		{
			ImageDrawRestore(canvas, iImg, x, y, scaleFont, null);
		}

		public static void ImageDraw(Graphics canvas, int iImg, int x, int y)
		{
			ImageDrawRestore(canvas, iImg, x, y, 1.0F, null);
		}

		/// <summary>
		/// Cursors are stored as raw byte arrays in the resource set and are parsed from a memory
		/// stream; a resource of any other type makes the cast throw.
		/// </summary>
		public static Cursor CursorRsrcOfStr(string strRsrcName)
		{
			Cursor cursor;
			byte[] curBytes;
			object aobj;
			
			aobj = m_rsmgrBitmaps.GetObject(strRsrcName);
			curBytes = (byte[]) aobj;
			MemoryStream stream = new MemoryStream(curBytes);
			cursor = new Cursor(stream);
			return cursor;
		}

		// Create a texture brush for track VU meters
		public static Brush TextureBrush(ref System.Drawing.Brush br, Pen pen)
		{
			Graphics gr;
			int iX;
	
			// Builds the brush only when the slot passed by reference is empty, then stores it
			// there, so each slot is created once and shared by later calls.
			if (br == null)
			{
				Graphics grMdi = g.MDI.CreateGraphics();
				// The MDI window's Graphics is used only to give the 16×16 bitmap a matching
				// resolution and is disposed afterward.
				Bitmap bmp = new Bitmap(16, 16, grMdi);
				gr = Graphics.FromImage(bmp);
				
				// Draw the body
				gr.Clear(Color.Gray);
				
				// Draw the lines
				iX = 1;
				do
				{
					// Skips every column with iX & 3 == 0, so the pen draws columns 1–3, 5–7, 9–11
					// and 13–15, and columns 0, 4, 8 and 12 stay gray as separators. The loop
					// starts at 1 because column 0 would be skipped anyway.
					if ((iX & 3) != 0)
					{
						gr.DrawLine(pen, iX, 0, iX, 15);
					}
					iX = iX + 1;
				}
				while (iX < 16);
				// The brush tiles this bitmap, which is why the bitmap is not disposed here.
				br = new System.Drawing.TextureBrush(bmp);

				if (gr != null)
				{
					((IDisposable) gr).Dispose();
				}

				if (grMdi != null)
				{
					((IDisposable) grMdi).Dispose();
				}
			}
			return br;
		}

		/// <summary>
		/// Maps a brush id to one of the four cached brushes; the record and progress ids get cyan
		/// and yellow, BRUSH_VU_Black gets black, and any other id falls through to green.
		/// </summary>
		public static Brush TextureBrush(int iBrush)
		{
			if (iBrush == IAddins.IStudio.BRUSH_VU_Record)
			{
				return TextureBrush(ref m_brVuCyan, Pens.LightCyan);
			}
			if (iBrush == IAddins.IStudio.BRUSH_VU_Progress)
			{
				return TextureBrush(ref m_brVuYellow, Pens.LightYellow);
			}
			if (iBrush == BRUSH_VU_Black)
			{
				return TextureBrush(ref m_brVuBlack, Pens.Black);
			}
			return TextureBrush(ref m_brVuGreen, Pens.LightGreen);
		}

		/// <summary>
		/// Registers a resource-backed image; sizes and offsets are stored as short, so values
		/// outside the short range would wrap.
		/// </summary>
		private static void ImageAddNonFont(int iImg, string strNameRsrc, int width, int height, int xOffset, int yOffset)
		{
			m_rgImg[iImg].strNameRsrc = strNameRsrc;
			m_rgImg[iImg].width = (short) width;
			m_rgImg[iImg].height = (short) height;
			m_rgImg[iImg].xOffset = (short) xOffset;
			m_rgImg[iImg].yOffset = (short) yOffset;
			m_cImg = m_cImg + 1;
			return;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool DebugVerifyImage(int iImg)
		{
			Image pImage = ImageRsrc(iImg);

			if (pImage == null)
			{
				return false;
			}

			if (m_rgImg[iImg].width == pImage.Width && m_rgImg[iImg].height == pImage.Height)
			{
				return true;
			}
			return false;
		}

		private static void ImageAddFont(int iImg, int width, int xSpaceAfter, int height, int xOffset, int yOffset, ref int xOffsetFontCur)
		{
			ImageAddFont1(iImg, width, xSpaceAfter, height, xOffset, yOffset, ref xOffsetFontCur, 0);
		}

		/// <summary>
		/// Records where a glyph sits in the strip (the current cursor, and yOffsetFont rows down)
		/// along with its drawing offsets. It then moves the caller's cursor by width plus
		/// xSpaceAfter, which is how consecutive calls pack glyphs side by side.
		/// </summary>
		private static void ImageAddFont1(int iImg, int width, int xSpaceAfter, int height, int xOffset, int yOffset, ref int xOffsetFontCur, int yOffsetFont)
		{
			m_rgImg[iImg].width = (short) width;
			m_rgImg[iImg].height = (short) height;
			m_rgImg[iImg].xOffset = (short) xOffset;
			m_rgImg[iImg].yOffset = (short) yOffset;
			short xOff = (short) xOffsetFontCur;
			m_rgImg[iImg].xOffsetFont = xOff;
			m_rgImg[iImg].yOffsetFont = (short) yOffsetFont;
			m_cImg = m_cImg + 1;
			xOffsetFontCur = xOffsetFontCur + (width + xSpaceAfter);
			return;
		}
	}
}
