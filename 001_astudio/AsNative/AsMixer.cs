/*
 * Holds one negative device id constant, INVAL_DEVICE_ID, valued -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class AsMixer
	{
		public const int INVAL_DEVICE_ID = -1;
	}
}
