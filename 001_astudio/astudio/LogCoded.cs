/*
 * Gives LogCoded.ECODE one settable static int code, which reads 0 until assigned.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public class LogCoded
	{
		public static class ECODE
		{
			public static int ChngEditPatchLibLayout { get; set; }
		}
	}
}
