/*
 * Four static settable object slots, Eq_Close, Eq_Show, Eq_UpdateStart and Eq_UpdateDone, with no
 * logic of their own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class LFC
	{
		public static object Eq_Close { get; set; }
		public static object Eq_Show { get; set; }
		public static object Eq_UpdateDone { get; set; }
		public static object Eq_UpdateStart { get; set; }
	}
}
