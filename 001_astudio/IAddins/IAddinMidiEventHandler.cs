using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IAddinMidiEventHandler
	{
		void HandleMidiEvent(int p0, int p1, int p2, int p3, int p4);
	}
}
