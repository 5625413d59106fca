using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class UiCtrl
	{
		public static System.Windows.Forms.Control ActiveControl() { throw new NotImplementedException(); }
		public static int ClientHeight(object p0) { throw new NotImplementedException(); }
		public static int ClientWidth(object p0) { throw new NotImplementedException(); }
		public static void CtrlAddItem(System.Windows.Forms.ListControl p0, string p1) { throw new NotImplementedException(); }
		public static void CtrlAddItem(System.Windows.Forms.ListControl p0, string p1, int p2) { throw new NotImplementedException(); }
		public static void CtrlSetItem(System.Windows.Forms.ListBox p0, int p1, string p2, int p3) { throw new NotImplementedException(); }
		public static int GetCtrlHeight(object p0) { throw new NotImplementedException(); }
		public static int GetCtrlWidth(object p0) { throw new NotImplementedException(); }
		public static int GetKeyState(object p0) { throw new NotImplementedException(); }
		public static int GetShiftAltCtrlAsync() { throw new NotImplementedException(); }
		public static int IndexOfItemData(System.Windows.Forms.ListControl p0, int p1) { throw new NotImplementedException(); }
		public static void InitUiCtrl() { throw new NotImplementedException(); }
		public static bool IsCtrlKeyPressed() { throw new NotImplementedException(); }
		public static bool IsItemSelected(System.Windows.Forms.CheckedListBox p0, int p1) { throw new NotImplementedException(); }
		public static bool IsShiftKeyPressed() { throw new NotImplementedException(); }
		public static int ItemDataOfIndex(System.Windows.Forms.ListControl p0, int p1) { throw new NotImplementedException(); }
		public static short ItemDataOfSelectedIndex(System.Windows.Forms.ListControl p0) { throw new NotImplementedException(); }
		public static void ListClear(System.Windows.Forms.ListControl p0) { throw new NotImplementedException(); }
		public static int ListCount(System.Windows.Forms.ListBox p0) { throw new NotImplementedException(); }
		public static System.Drawing.Rectangle RcPrimaryScreenWorkingArea() { throw new NotImplementedException(); }
		public static System.Drawing.Rectangle RcScreens() { throw new NotImplementedException(); }
		public static int ScreensHeight() { throw new NotImplementedException(); }
		public static int ScreensWidth() { throw new NotImplementedException(); }
		public static void SetCheckBox(System.Windows.Forms.CheckBox p0, bool p1) { throw new NotImplementedException(); }
		public static void SetComboBoxDropdownWidth(System.Windows.Forms.ComboBox p0) { throw new NotImplementedException(); }
		public static void SetCtrlCaption(System.Windows.Forms.Control p0, string p1) { throw new NotImplementedException(); }
		public static void SetCtrlFocus(System.Windows.Forms.Control p0) { throw new NotImplementedException(); }
		public static void SetCtrlHeight(object p0, int p1) { throw new NotImplementedException(); }
		public static void SetCtrlListIndex(System.Windows.Forms.ListControl p0, int p1) { throw new NotImplementedException(); }
		public static void SetCtrlValue(System.Windows.Forms.Control p0, object p1) { throw new NotImplementedException(); }
		public static void SetCtrlWidth(object p0, int p1) { throw new NotImplementedException(); }
		public static void SetFormVisible(astudio.MDI p0, bool p1) { throw new NotImplementedException(); }
		public static void SetItemSelected(System.Windows.Forms.ListBox p0, int p1, bool p2) { throw new NotImplementedException(); }
		public static void SetListIndexOfItemData(System.Windows.Forms.ListControl p0, object p1) { throw new NotImplementedException(); }
		public static void SetListIndexOfText(System.Windows.Forms.ComboBox p0, string p1) { throw new NotImplementedException(); }
		public static int ShiftAltCtrlOf(System.Windows.Forms.KeyEventArgs p0, bool p1) { throw new NotImplementedException(); }
		public static bool TestCheckBox(System.Windows.Forms.CheckBox p0) { throw new NotImplementedException(); }
		public static int TextWidth(string p0, System.Windows.Forms.Control p1) { throw new NotImplementedException(); }
	}
}
