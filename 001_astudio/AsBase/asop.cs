/*
 * Enumeration with one member, SHOW_TIP, valued 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum asop
	{
		SHOW_TIP = 0,
	}
}
