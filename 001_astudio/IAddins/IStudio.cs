using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IStudio
	{
		public static int BRUSH_VU_Playback { get; set; }
		public static int BRUSH_VU_Progress { get; set; }
		public static int BRUSH_VU_PROGRESS_3D_Cyan { get; set; }
		public static int BRUSH_VU_Record { get; set; }
	}
}
