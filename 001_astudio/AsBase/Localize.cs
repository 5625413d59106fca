using System;

namespace AsBase
{
	// Captions and items from the string resources (as astudio.Localize1).
	public static class Localize
	{
		public static void CtrlAddItemIds(System.Windows.Forms.ComboBox cb, int ids) { astudio.Localize1.CtrlAddItemIds(cb, ids); }
		public static void SetCtrlCaptionIds(System.Windows.Forms.Button btn, int ids) { astudio.Localize1.SetCtrlCaptionIds(btn, ids); }
	}
}
