using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum VirtualKey
	{
		Down = 0,
		Left = 1,
		Right = 2,
		Tab = 3,
		Up = 4,
	}
}
