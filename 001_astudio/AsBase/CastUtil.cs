using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class CastUtil
	{
		public static System.Windows.Forms.Button ButtonOfObj(System.Windows.Forms.Control p0) { throw new NotImplementedException(); }
		public static System.Windows.Forms.ComboBox ComboBoxOfObj(object p0) { throw new NotImplementedException(); }
		public static bool DerivesFrom(object p0, System.Type p1) { throw new NotImplementedException(); }
		public static object FormOfObj(System.Windows.Forms.Control p0) { throw new NotImplementedException(); }
		public static System.Windows.Forms.ListBox ListBoxOfObj(object p0) { throw new NotImplementedException(); }
	}
}
