/*
 * Returns g's MDI and State() straight through, adding nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Studio
	{
		public MDI MDI { get { return g.MDI; } }
		public int State() { return g.State(); }
	}
}
