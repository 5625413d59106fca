using System;

namespace AsBase
{
	// Window ids of PageMgr.FormOf
	public static class FormT
	{
		public const int TrkWave = 14;
		public const int DlgSampleProps = 15;
		public const int Autom = 19;
	}
}
