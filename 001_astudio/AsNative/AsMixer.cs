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
		public static int INVAL_DEVICE_ID { get; set; }
	}
}
