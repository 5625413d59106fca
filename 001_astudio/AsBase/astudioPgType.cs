using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class astudioPgType
	{
		public static int FullScore { get; set; }
		public static int Kybd { get; set; }
		public static int TrkTab { get; set; }
	}
}
