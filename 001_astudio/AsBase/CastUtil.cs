using System;
using System.Windows.Forms;

namespace AsBase
{
	// Checked casts: null when the object is not of the kind asked for.
	public static class CastUtil
	{
		public static Button ButtonOfObj(Control ctrl) { return ctrl as Button; }
		public static ComboBox ComboBoxOfObj(object o) { return o as ComboBox; }
		public static ListBox ListBoxOfObj(object o) { return o as ListBox; }
		public static object FormOfObj(Control ctrl) { return ctrl as Form; }
		public static bool DerivesFrom(object o, Type type) { return o != null && type.IsInstanceOfType(o); }
	}
}
