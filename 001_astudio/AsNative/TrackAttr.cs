using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class TrackAttr
	{
		public static object FILE_PATH { get; set; }
	}
}
