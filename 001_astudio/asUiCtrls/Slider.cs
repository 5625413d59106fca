using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace asUiCtrls
{
	public class Slider : System.Windows.Forms.ScrollableControl
	{
		public bool AutoScale { get; set; }
		public System.Drawing.Color BorderColor { get; set; }
		public int Image { get; set; }
		public int Maximum { get; set; }
		public int Minimum { get; set; }
		public static dynamic Pict { get; set; }
		public int Sensitivity { get; set; }
		public int Style { get; set; }
		public static dynamic Type { get; set; }
		public int Value { get; set; }
		public System.EventHandler ValueChanged;
	}
}
