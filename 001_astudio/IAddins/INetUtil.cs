using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface INetUtil
	{
		public static void CloseInternetConnection(ref int p0, ref int p1) { throw new NotImplementedException(); }
		public static bool HttpDownload(ref int p0, ref int p1, string p2, string p3, string p4, int p5, int p6) { throw new NotImplementedException(); }
	}
}
