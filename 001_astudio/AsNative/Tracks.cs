using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class Tracks : ITracks
	{
		public void AddAt(int p0, out int p1) { throw new NotImplementedException(); }
		public track this[int i] { get { throw new NotImplementedException(); } }
		public int Count() { throw new NotImplementedException(); }
		public static short KIND_AUDIO { get; set; }
		public void Remove(int p0) { throw new NotImplementedException(); }
		public static int TRACK_NONE { get; set; }
	}
}
