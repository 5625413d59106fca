using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class RegBit
	{
		public static object ExportTooBig { get; set; }
		public static object NoMonitorMsgs { get; set; }
	}
}
