using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class Module1
	{
		public static int g_iKeycodePrevPreview { get; set; }
		public static int g_iKeystampPrevPreview { get; set; }
		public static int jsv { get; set; }
		public static int kxy { get; set; }
		public static void MyThreadExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs e) { throw new NotImplementedException(); }
		public static void MyUnhandledExceptionEventHandler(object sender, System.UnhandledExceptionEventArgs e) { throw new NotImplementedException(); }
		public static bool okk { get; set; }
		public static int ppp { get; set; }
		public static int ppq { get; set; }
		public static int rpl { get; set; }
		public static uint rpm { get; set; }
	}
}
