using System;

namespace IAddins
{
	/// <summary>
	/// The host as an add-in sees it (astudio.Studio implements it through IStudio2). The brush
	/// ids pick the VU-meter fill: ImgUtil.TextureBrush maps Record to cyan, Progress to yellow,
	/// 4 to black and anything else (Playback) to green; Core draws PROGRESS_3D_Cyan itself.
	/// </summary>
	public interface IStudio
	{
		public const int BRUSH_VU_Playback = 0;
		public const int BRUSH_VU_Record = 1;
		public const int BRUSH_VU_Progress = 2;
		public const int BRUSH_VU_PROGRESS_3D_Cyan = 3;
	}
}
