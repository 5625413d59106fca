using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using notf = System.Runtime.InteropServices.UnmanagedType;

namespace astudio
{
    public sealed partial class UiDraw
    {

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Int32 SetROP2(IntPtr hDC, Int32 drawMode);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Boolean Rectangle(IntPtr hDC, Int32 left, Int32 top, Int32 right, Int32 bottom); 

        [StructLayout(LayoutKind.Sequential)]
        public struct XFORM
        {
            public Single eM11;
            public Single eM12;
            public Single eM21;
            public Single eM22;
            public Single eDx;
            public Single eDy;
        }

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Boolean LineTo(IntPtr hDC, Int32 x, Int32 y);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Boolean MoveToEx(IntPtr hDC, Int32 x, Int32 y, IntPtr ppointOld);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Boolean PaintRgn(IntPtr hdc, IntPtr hrgn);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Boolean SetWorldTransform(IntPtr hdc, ref XFORM lpXform);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Int32 SetGraphicsMode(IntPtr hdc, Int32 iMode);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CreateEllipticRgn(Int32 nLeftRect, Int32 nTopRect, Int32 nRightRect, Int32 nBottomRect);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CreateRectRgn(Int32 nLeftRect, Int32 nTopRect, Int32 nRightRect, Int32 nBottomRect);

        public static Int32 RGN_AND =  1;
        public static Int32 RGN_OR =  2;
        public static Int32 RGN_XOR =  3;
        public static Int32 RGN_DIFF =  4;
        public static Int32 RGN_COPY =  5;

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Int32 CombineRgn(IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, Int32 fnCombineMode);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern Boolean DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr GetStockObject(Int32 fnObject);

        [DllImport("user32.dll")]
        public static extern Boolean ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        [DllImport("user32.dll")]
        public static extern Int32 ShowCursor(Boolean bShow);

        public static Int32 WM_SHOWWINDOW = 0x00000018;

        public static Int32 GM_COMPATIBLE = 1;
        public static Int32 GM_ADVANCED = 2;

        public static Int32 BLACK_PEN = 7;
        public static Int32 BLACK_BRUSH = 4;

        public static Int32 R2_BLACK = 1;
        public static Int32 R2_NOT = 6;
        public static Int32 R2_XORPEN = 7;
        public static Int32 R2_NOP = 11;
        public static Int32 R2_WHITE = 16;
        public static Int32 R2_COPYPEN = 13;
        public static Int32 R2_MASKPEN = 9;
        public static Int32 R2_MASKNOTPEN = 3;
        public static Int32 R2_MASKPENNOT = 5;
        public static Int32 R2_MERGENOTPEN = 12;
        public static Int32 R2_MERGEPEN = 15;
        public static Int32 R2_MERGEPENNOT = 14;
        public static Int32 R2_NOTCOPYPEN = 4;
        public static Int32 R2_NOTMASKPEN = 8;
        public static Int32 R2_NOTMERGEPEN = 2;
        public static Int32 R2_NOTXORPEN = 10;

        public static void InvertLine(Control ctrl, Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            if (ctrl != null)
            {
                Graphics  canvas = ctrl.CreateGraphics();
                InvertLine(canvas, x1, y1, x2, y2);
                if (canvas != null) { ((IDisposable)canvas).Dispose(); }
            }
        }

        public static void InvertLine(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            IntPtr hdc = default(IntPtr);
            try
            {
                hdc = canvas.GetHdc();
                Int32 iRop2 = UiDraw.SetROP2(hdc, UiDraw.R2_NOT);
                UiDraw.MoveToEx(hdc, x1, y1, System.IntPtr.Zero);
                UiDraw.LineTo(hdc, x2, y2);
                UiDraw.SetROP2(hdc, iRop2);
                canvas.ReleaseHdc(hdc);
                
            }
            catch (Exception e)
            {
                LogUtil.LogExceptionUlc(5701, e);
            }

        }
         public static void InvertRect(Control ctrl, RectangleF rect)
        {
            if (ctrl != null)
            {
                InvertRect(ctrl, (Int32)rect.Left, (Int32)rect.Top,
                    (Int32)rect.Right, (Int32)rect.Bottom);
            }
        }
        public static void InvertRect(Control ctrl, Rectangle rect)
        {
            if (ctrl != null)
            {
                InvertRect(ctrl, rect.Left, rect.Top,
                    rect.Right, rect.Bottom);
            }
        }
        public static void InvertRect(Control ctrl, int x1, int y1, int x2, int y2)
        {
            Graphics canvasImg = ctrl.CreateGraphics();
            IntPtr hdc = default(IntPtr);
            hdc = canvasImg.GetHdc();
            Int32 iRop2 = UiDraw.SetROP2(hdc, UiDraw.R2_NOT);
            UiDraw.Rectangle(hdc, x1, y1, x2, y2);
            UiDraw.SetROP2(hdc, iRop2);
            canvasImg.ReleaseHdc(hdc);
            if (canvasImg != null) { ((IDisposable)(canvasImg)).Dispose(); }
        }
        public static void InvertRect(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            IntPtr hdc = canvas.GetHdc();
            int iRop2 = UiDraw.SetROP2(hdc, UiDraw.R2_NOT);
            UiDraw.Rectangle(hdc, x1, y1, x2, y2);
            UiDraw.SetROP2(hdc, iRop2);
            canvas.ReleaseHdc(hdc);
        }
        public static void InvertRectFrame(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            UiDraw.InvertLine(canvas, x1, y1, x2, y1);
            UiDraw.InvertLine(canvas, x2, y1, x2, y2);
            UiDraw.InvertLine(canvas, x2, y2, x1, y2);
            UiDraw.InvertLine(canvas, x1, y2, x1, y1);
        }
        public static void DrawLine(Graphics canvas, Pen pen, Int32 x1, int y1, Int32 x2, Int32 y2)
        {
            if (pen == null)
            {
                UiDraw.InvertLine(canvas, x1, y1, x2, y2);
            }
            else
            {
                canvas.DrawLine(pen, x1, y1, x2, y2);
            }
         }
     
       public static void RectFill3D(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2,
                   Brush brushFace, [MarshalAs(UnmanagedType.U1)] bool fRaised, Int32 iWidth)
        {
            Pen pl, pd;
            Pen l = System.Drawing.Pens.Gray;
            Pen w = System.Drawing.Pens.White;
            if (fRaised)
             {
                 
                pl = w;
                pd = l;

            }
            else
            {
                
                pl = l;
                pd = w;
            }
            canvas.FillRectangle(brushFace, x1, y1, x2 - x1, y2 - y1);
            RectFrame3D(canvas, x1, y1, x2, y2, iWidth, pl, pd);
            
            
        }
       public static void RectFill3D(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2)
       {
           Pen pl, pd;
           Pen l = System.Drawing.Pens.Gray;
           Pen w = System.Drawing.Pens.White;
           Brush brushFace = System.Drawing.Brushes.White;

           pl = l;
           pd = w;
           canvas.FillRectangle(brushFace, x1, y1, x2 - x1, y2 - y1);
           RectFrame3D(canvas, x1, y1, x2, y2, 1, pl, pd);
       }
        public static void RectFrame(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2, Pen penLight, Pen penDark)
        {

            Int32 iw, ih;
            iw = x2 - x1;
            ih = y2 - y1;
            canvas.DrawRectangle(penDark, x1 + 1, y1 + 1, iw, ih);
            canvas.DrawRectangle(penLight, x1, y1, iw - 1, ih - 1);
        }

        public static void RectFrame(Graphics canvas, Single x1, Single y1, Single x2, Single y2, Pen pen)
        {
            UiDraw.RectFrame(canvas, ((Int32)x1), (Int32)y1, (Int32)x2, (Int32)y2, pen);
        }

        public static void RectFrame(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2, Pen pen)
        {
            if (pen == null)
            {
                UiDraw.InvertLine(canvas, x1, y1, x2, y1);
            }
            else
            {
                canvas.DrawLine(pen, x1, y1, x2, y1);
            }
            if (pen == null)
            {
                UiDraw.InvertLine(canvas, x2, y1, x2, y2);
            }
            else
            {
                canvas.DrawLine(pen, x2, y1, x2, y2);
            }
            if (pen == null)
            {
                UiDraw.InvertLine(canvas, x2, y2, x1, y2);
            }
            else
            {
                canvas.DrawLine(pen, x2, y2, x1, y2);
            }
            if (pen == null)
            {
                UiDraw.InvertLine(canvas, x1, y2, x1, y1);
            }
            else
            {
                canvas.DrawLine(pen, x1, y2, x1, y1);
            }

        }
         public static void RectFrame3D(Graphics canvas, float x1, float y1, float x2, float y2, Int32 iWidth, Pen penTopLeft, Pen penBottomRight)
        {
            {
                if (iWidth > 0)
                {
                    do
                    {
                        iWidth = iWidth - 1;
                        canvas.DrawLine(penBottomRight,x2, y2, x2, y1);
                        canvas.DrawLine(penBottomRight, x2, y2, x1, y2);
                        canvas.DrawLine(penTopLeft, x1, y1, x2, y1);
                        canvas.DrawLine(penTopLeft, x1, y1- (float).5, x1, y2);
                        x1 = x1 + (float)1; y1 = y1 + (float)1; x2 = x2 - (float)1; y2 = y2 - (float)1;

                    } while (iWidth > 0);
                }
            }
        }
        public static void RectFrame3D(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2, Pen penTopLeft, Pen penBottomRight)
        {
            UiDraw.RectFrame3D(canvas, x1, y1, x2, y2, 1, penTopLeft, penBottomRight);

        }
        public static void RectFrame3D(Graphics canvas,  Rectangle rc,  Pen penTopLeft,  Pen penBottomRight)
        {
            Int32 x1,y1,x2,y2;
            y2 = rc.Bottom; x2 = rc.Right; y1=rc.Top; x1 = rc.Left;
            UiDraw.RectFrame3D(canvas, x1, y1, x2, y2, 1, penTopLeft, penBottomRight);

        }
        public static void RectFrame3D(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2, Int32 iWidth, Pen penTopLeft, Pen penBottomRight)
        {
            if (iWidth > 0)
            {
                do
                {
                    iWidth = iWidth - 1;
                    canvas.DrawLine(penBottomRight, x2, y2, x2, y1);
                    canvas.DrawLine(penBottomRight, x2, y2, x1, y2);
                    canvas.DrawLine(penTopLeft, x1, y1, x2, y1);
                    canvas.DrawLine(penTopLeft, x1, y1, x1, y2);
                    x1 = x1 + 1; y1 = y1 + 1; x2 = x2 - 1; y2 = y2 - 1;

                } while (iWidth > 0);
            }
        }

        public static void RectFrame3D(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2,
                [MarshalAs(UnmanagedType.U1)] bool fRaised, Int32 iWidth, Pen penLight, Pen penDark)
        {
            Pen pl;
            Pen pd;
            if (fRaised)
            {
                pl = penLight;
                pd = penDark;

            }
            else
            {
                pl = penDark;
                pd = penLight;
            }

            UiDraw.RectFrame3D(canvas, x1, y1, x2, y2, iWidth, pl, pd);
        }
        public static void RectFrame3D(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2, [MarshalAs(UnmanagedType.U1)] bool fRaised, Int32 iWidth)
        {
            Pen pl, pd;
            Pen l = System.Drawing.Pens.DarkGray;
            Pen w = System.Drawing.Pens.LightGray;
            if (fRaised)
            {
                pl = w;
                pd = l;

            }
            else
            {
                pl = l;
                pd = w;
            }

            UiDraw.RectFrame3D(canvas, x1, y1, x2, y2, iWidth, pl, pd);
        }
        public static void RectFrameWithHandles(Graphics canvas, Int32 x1, Int32 y1, Int32 x2, Int32 y2,
                                     Int32 outset, Pen pen)
        {

            x1 = x1 - outset;
            y1 = y1 - outset;
            x2 = outset + x2;
            y2 = outset + y2;
            UiDraw.RectFrame(canvas, x1, y1, x2, y2, pen);
            UiDraw.RectFrame(canvas, x1 + 1, y1 + 1, x2 - 1, y2 - 1, pen);

            // make "handles" on corners
            UiDraw.RectFrame(canvas, x1, y1, x1 - 3, y1 - 3, pen);
            UiDraw.RectFrame(canvas, x1, y2, x1 - 3, y2 + 3, pen);
            UiDraw.RectFrame(canvas, x2, y2, x2 + 3, y2 + 3, pen);
            UiDraw.RectFrame(canvas, x2, y1, x2 + 3, y1 - 3, pen);
        }
        public static void ProgressDraw(PictureBox Pict, Int32 percent, Brush brush1, Brush brush2)
        {
            Graphics canvasImg;
            Int32 w = Pict.Width;
            Int32 he = Pict.Height;
            Int32 iLeft = w * percent / 100;
            canvasImg = Pict.CreateGraphics();
            canvasImg.FillRectangle(brush1, 0, 0, iLeft, he);
            canvasImg.FillRectangle(brush2, iLeft, 0, w, he);
        }
        public static System.Drawing.Drawing2D.GraphicsPath PathRoundedRect(RectangleF rc, Int32 radius)
        {
            return PathRoundedRect((Int32)rc.Left, (Int32)rc.Top, (Int32)rc.Width, (Int32)rc.Height, radius);
        }
        public static System.Drawing.Drawing2D.GraphicsPath PathRoundedRect(Rectangle rc, Int32 radius)
        {
            return PathRoundedRect(rc.Left, rc.Top, rc.Width, rc.Height, radius);
        }
        public static System.Drawing.Drawing2D.GraphicsPath PathRoundedRect(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radius)
        {
            System.Drawing.Drawing2D.GraphicsPath gp;
            Int32 xw, yh;
            xw = x + width;
            yh = y + height;
            Int32 xwr, yhr, xr, yr;
            Int32 d;
            xwr = xw - radius;
            yhr = yh - radius;
            xr = x + radius;
            yr = y + radius;
            d = 2 * radius;
            Int32 w, h;
            w = xw - d;
            h = yh - d;
            gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.StartFigure();
            gp.AddArc(x, y, d, d, 180, 90);		// TL
            gp.AddLine(xr, y, xwr, y);
            gp.AddArc(w, y, d, d, 270, 90);		// TR
            gp.AddLine(xw, yr, xw, yhr);
            gp.AddArc(w, h, d, d, 0, 90);			// BR
            gp.AddLine(xwr, yh, xr, yh);
            gp.AddArc(x, h, d, d, 90, 90);		// BL
            gp.AddLine(x, yhr, x, yr);
            gp.CloseFigure();
            return gp;
        }

    }


}
