using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class LogUtil1
	{
		public static dynamic La { get; set; }
		public static dynamic LogCode { get; set; }
		public static dynamic LogLines { get; set; }
	}
}
