using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public interface IMG
	{
		public static int MAX { get; set; }
	}
}
