using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ImgUtil
	{
		public void ImageWidth() { throw new NotImplementedException(); }
		public static astudio.ImgRestore ImageDrawRestore(System.Drawing.Graphics p0, int p1, int p2, int p3, float p4, IAddins.IAsEditForm p5) { throw new NotImplementedException(); }
		public static void ImageInstallFont(System.Drawing.Image p0, int p1, int p2) { throw new NotImplementedException(); }
	}
}
