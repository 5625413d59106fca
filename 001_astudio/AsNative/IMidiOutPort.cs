using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMidiOutPort
	{
		int Flags { get; set; }
		int GetDevIdOut();
		int GetOutStart();
		void OutEvent(short p0, int p1, int p2);
		void SetDevIdOut(int p0);
	}
}
