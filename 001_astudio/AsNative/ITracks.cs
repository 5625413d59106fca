using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface ITracks
	{
		void AddAt(int p0, out int p1);
		int Count();
		track this[int i] { get; }
	}
}
