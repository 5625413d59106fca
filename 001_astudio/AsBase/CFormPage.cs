using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public class CFormPage
	{
		public static class APAGE
		{
			public static int NOTE_PROPERTIES { get; set; }
		}
	}
}
