/*
 * Holds shared static properties and the two exception handlers, which pass each exception to
 * ErrMgr.ShowExceptionUlc with code 1001 from the thread-exception handler and 1002 from the
 * unhandled-exception handler.
 */
using System;
using System.Threading;
using astudio;

namespace AsBase
{
	public static class Module1
	{
		public static int g_iKeycodePrevPreview { get; set; }
		public static int g_iKeystampPrevPreview { get; set; }
		public static int jsv { get; set; }
		public static int kxy { get; set; }
		public static bool okk { get; set; }
		public static int ppp { get; set; }
		public static int ppq { get; set; }
		public static int rpl { get; set; }
		public static uint rpm { get; set; }

		/*---- handlers boot.cs installs: report the exception to the user and the log ----*/
		public static void MyThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
		{
			ErrMgr.ShowExceptionUlc(1001, e.Exception);
		}
		public static void MyUnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;
			// ExceptionObject need not derive from Exception, so any other object is wrapped in an
			// Exception carrying its string form, and ShowExceptionUlc always receives an
			// Exception.
			if (ex == null)
				ex = new Exception(Convert.ToString(e.ExceptionObject));
			ErrMgr.ShowExceptionUlc(1002, ex);
		}
	}
}
