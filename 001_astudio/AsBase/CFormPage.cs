using System;

namespace AsBase
{
	public class CFormPage
	{
		// Window ids of PageMgr.FormOf
		public static class APAGE
		{
			public const int NOTE_PROPERTIES = 22;
		}
	}
}
