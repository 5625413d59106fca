/*
 * Gives callers that hold controls as plain objects one place to read modifier keys as KMASK bits,
 * find the focused control, and set captions, values, checks and list selections. Most setters
 * write only when the value differs. List and combo items can carry an int in a CItemData, and the
 * lookups fall back to the item's index for plain text items. InitUiCtrl caches the union of all
 * screen bounds in s_rcScreens, and RcScreens fills that cache on first use while it is still
 * empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	// Helpers over Windows Forms controls: captions, sizes, list/combo items with data, check
	// boxes, modifier keys and the screens.
	public static class UiCtrl
	{
		/*---- keys ----*/
		public static bool IsShiftKeyPressed() { return (Control.ModifierKeys & Keys.Shift) != 0; }
		public static bool IsCtrlKeyPressed() { return (Control.ModifierKeys & Keys.Control) != 0; }
		// KMASK bits of the modifier keys held now.
		public static int GetShiftAltCtrlAsync() { return MaskOfKeys(Control.ModifierKeys); }
		/// <summary>
		/// Returns the event's modifiers as KMASK bits, adding KMASK.KeyUp when fKeyup; Ctrl+Shift
		/// on key up gives Shift|Ctrl|KeyUp.
		/// </summary>
		public static int ShiftAltCtrlOf(KeyEventArgs e, bool fKeyup)
		{
			int i = MaskOfKeys(e.Modifiers);
			if (fKeyup)
				i |= KMASK.KeyUp;
			return i;
		}
		/// <summary>
		/// Tests Shift, Control and Alt separately so any combination is ORed together; all other
		/// key bits are ignored.
		/// </summary>
		static int MaskOfKeys(Keys keys)
		{
			int i = 0;
			if ((keys & Keys.Shift) != 0) i |= KMASK.Shift;
			if ((keys & Keys.Control) != 0) i |= KMASK.Ctrl;
			if ((keys & Keys.Alt) != 0) i |= KMASK.Alt;
			return i;
		}
		// As the Win32 call: high bit set while the mouse button or modifier key (a VK code) is down.
		public static int GetKeyState(object vk)
		{
			// vk may be any value Convert.ToInt32 accepts, such as a boxed int.
			int i = Convert.ToInt32(vk);
			bool fDown;
			if (i == VK.LBUTTON) fDown = (Control.MouseButtons & MouseButtons.Left) != 0;
			else if (i == (int)Keys.ShiftKey) fDown = IsShiftKeyPressed();
			else if (i == (int)Keys.ControlKey) fDown = IsCtrlKeyPressed();
			else fDown = i == (int)Keys.Menu && (Control.ModifierKeys & Keys.Alt) != 0;
			// 0xffff8000 is negative as an int, so both a sign test and a 0x8000 bit test see the
			// key as down.
			return fDown ? unchecked((int)0xffff8000) : 0;
		}

		/*---- controls ----*/
		// Takes the layout of the screens, which RcScreens then gives.
		public static void InitUiCtrl()
		{
			// Starts empty so the first screen's bounds become the seed, because a union with an
			// empty rectangle at (0,0) would stretch the result to the origin.
			Rectangle rc = Rectangle.Empty;
			foreach (Screen scr in Screen.AllScreens)
				rc = rc.IsEmpty ? scr.Bounds : Rectangle.Union(rc, scr.Bounds);
			// With no screens this stays empty, so RcScreens retries on every call.
			s_rcScreens = rc;
		}
		static Rectangle s_rcScreens;
		/// <summary>
		/// Walks down from the active form, entering an MDI parent through its active child and any
		/// other container through its ActiveControl, and stops at the first control that is not a
		/// container or has no active control; returns null when no form is active.
		/// </summary>
		public static Control ActiveControl()
		{
			Form form = Form.ActiveForm;
			Control ctrl = form;
			while (ctrl != null) {
				ContainerControl cc = ctrl as ContainerControl;
				Form formChild = ctrl as Form;
				if (formChild != null && formChild.IsMdiContainer && formChild.ActiveMdiChild != null) {
					ctrl = formChild.ActiveMdiChild;
					continue;
				}
				if (cc == null || cc.ActiveControl == null)
					break;
				ctrl = cc.ActiveControl;
			}
			return ctrl;
		}
		/// <summary>
		/// These object-taking size helpers cast their argument, so anything that is not a Control
		/// throws InvalidCastException.
		/// </summary>
		public static int ClientHeight(object ctrl) { return ((Control)ctrl).ClientSize.Height; }
		public static int ClientWidth(object ctrl) { return ((Control)ctrl).ClientSize.Width; }
		public static int GetCtrlHeight(object ctrl) { return ((Control)ctrl).Height; }
		public static int GetCtrlWidth(object ctrl) { return ((Control)ctrl).Width; }
		public static void SetCtrlHeight(object ctrl, int cy) { ((Control)ctrl).Height = cy; }
		public static void SetCtrlWidth(object ctrl, int cx) { ((Control)ctrl).Width = cx; }
		/// <summary>
		/// Assigns only when the text differs, which skips a redundant set.
		/// </summary>
		public static void SetCtrlCaption(Control ctrl, string str)
		{
			if (ctrl.Text != str)
				ctrl.Text = str;
		}
		public static void SetCtrlFocus(Control ctrl)
		{
			// Hidden or disabled controls have CanFocus false and are skipped without error.
			if (ctrl.CanFocus)
				ctrl.Focus();
		}
		// Sets the value of a slider, scroll bar, up-down or progress bar, held within its range.
		public static void SetCtrlValue(Control ctrl, object val)
		{
			// Clamps because these controls throw on an out-of-range Value; a TrackBar from 0 to
			// 10 given 15 gets 10.
			int i = Convert.ToInt32(val);
			if (ctrl is ScrollBar) {
				ScrollBar sb = (ScrollBar)ctrl;
				sb.Value = Math.Max(sb.Minimum, Math.Min(sb.Maximum, i));
			}
			else if (ctrl is TrackBar) {
				TrackBar tb = (TrackBar)ctrl;
				tb.Value = Math.Max(tb.Minimum, Math.Min(tb.Maximum, i));
			}
			else if (ctrl is ProgressBar) {
				ProgressBar pb = (ProgressBar)ctrl;
				pb.Value = Math.Max(pb.Minimum, Math.Min(pb.Maximum, i));
			}
			else if (ctrl is NumericUpDown) {
				NumericUpDown ud = (NumericUpDown)ctrl;
				// Uses the decimal overloads, since NumericUpDown limits are decimal and i
				// converts implicitly.
				ud.Value = Math.Max(ud.Minimum, Math.Min(ud.Maximum, i));
			}
			else if (ctrl is asUiCtrls.Slider)
				((asUiCtrls.Slider)ctrl).Value = i;
			else
				ctrl.Text = Convert.ToString(val);
		}
		public static void SetFormVisible(astudio.MDI form, bool f) { form.Visible = f; }
		public static int TextWidth(string str, Control ctrl)
		{
			return TextRenderer.MeasureText(str, ctrl.Font).Width;
		}

		/*---- check boxes ----*/
		public static void SetCheckBox(CheckBox chk, bool f)
		{
			// Writes the state only on change.
			CheckState st = f ? CheckState.Checked : CheckState.Unchecked;
			if (chk.CheckState != st)
				chk.CheckState = st;
		}
		public static bool TestCheckBox(CheckBox chk) { return chk.CheckState == CheckState.Checked; }

		/*---- lists and combo boxes; an item's data is held in a CItemData ----*/
		static System.Collections.IList ItemsOf(ListControl ctrl)
		{
			if (ctrl is ComboBox)
				return ((ComboBox)ctrl).Items;
			return ((ListBox)ctrl).Items;
		}
		public static void CtrlAddItem(ListControl ctrl, string str) { ItemsOf(ctrl).Add(str); }
		public static void CtrlAddItem(ListControl ctrl, string str, int iData) { ItemsOf(ctrl).Add(new CItemData(str, iData)); }
		public static void CtrlSetItem(ListBox lb, int ix, string str, int iData) { lb.Items[ix] = new CItemData(str, iData); }
		public static void ListClear(ListControl ctrl) { ItemsOf(ctrl).Clear(); }
		public static int ListCount(ListBox lb) { return lb.Items.Count; }
		// Data of item ix: its CItemData value, else its index.
		public static int ItemDataOfIndex(ListControl ctrl, int ix)
		{
			System.Collections.IList items = ItemsOf(ctrl);
			if (ix < 0 || ix >= items.Count)
				return -1;
			CItemData item = items[ix] as CItemData;
			return item != null ? item.Data : ix;
		}
		public static int ItemDataOfSelectedIndex(ListControl ctrl) { return ItemDataOfIndex(ctrl, ctrl.SelectedIndex); }
		/// <summary>
		/// Linear search for the first match, or -1 if none. Plain string items match their own
		/// index.
		/// </summary>
		public static int IndexOfItemData(ListControl ctrl, int iData)
		{
			int c = ItemsOf(ctrl).Count;
			for (int i = 0; i < c; i++) {
				if (ItemDataOfIndex(ctrl, i) == iData)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Data that no item holds yields -1, which clears the selection.
		/// </summary>
		public static void SetListIndexOfItemData(ListControl ctrl, object iData) { SetCtrlListIndex(ctrl, IndexOfItemData(ctrl, Convert.ToInt32(iData))); }
		public static void SetCtrlListIndex(ListControl ctrl, int ix)
		{
			// An index past the end becomes -1, meaning no selection, and SelectedIndex is set
			// only on change.
			if (ix >= ItemsOf(ctrl).Count)
				ix = -1;
			if (ctrl.SelectedIndex != ix)
				ctrl.SelectedIndex = ix;
		}
		/// <summary>
		/// FindStringExact returns -1 when the text is absent, which clears the selection.
		/// </summary>
		public static void SetListIndexOfText(ComboBox cb, string str) { SetCtrlListIndex(cb, cb.FindStringExact(str)); }
		public static bool IsItemSelected(CheckedListBox lb, int ix) { return lb.GetItemChecked(ix); }
		/// <summary>
		/// On a CheckedListBox f sets the check mark; on other list boxes it sets the selection.
		/// </summary>
		public static void SetItemSelected(ListBox lb, int ix, bool f)
		{
			if (lb is CheckedListBox)
				((CheckedListBox)lb).SetItemChecked(ix, f);
			else
				lb.SetSelected(ix, f);
		}
		// Widens the drop-down list to its longest item.
		public static void SetComboBoxDropdownWidth(ComboBox cb)
		{
			// Never narrower than the box itself, and adds the scroll bar width so the longest
			// item is not hidden; width 100 with longest text 120 and bar 17 gives 137.
			int cx = cb.Width;
			foreach (object o in cb.Items)
				cx = Math.Max(cx, TextRenderer.MeasureText(cb.GetItemText(o), cb.Font).Width + SystemInformation.VerticalScrollBarWidth);
			cb.DropDownWidth = cx;
		}

		/*---- screens ----*/
		public static Rectangle RcPrimaryScreenWorkingArea() { return Screen.PrimaryScreen.WorkingArea; }
		// Union of all screens' bounds.
		public static Rectangle RcScreens()
		{
			// Fills the cache on first use.
			if (s_rcScreens.IsEmpty)
				InitUiCtrl();
			return s_rcScreens;
		}
		public static int ScreensHeight() { return RcScreens().Height; }
		public static int ScreensWidth() { return RcScreens().Width; }
	}
}
