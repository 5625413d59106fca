using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class EventLogId
	{
		public static int sAssertUlc { get; set; }
		public static int sMdiAdd { get; set; }
		public static int sMdiStack { get; set; }
	}
}
