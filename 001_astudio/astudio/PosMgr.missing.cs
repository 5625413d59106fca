/*
 * Settable static ints that all read 0 until assigned, so the three POSUNIT values start out
 * equal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class PosMgr
	{
		public static int PF_UpdateBit_Any { get; set; }
		public static int POSUNIT_MSEC { get; set; }
		public static int POSUNIT_SAMPLES { get; set; }
		public static int POSUNIT_TICKS { get; set; }
		public static int SetPosNew { get; set; }
	}
}
