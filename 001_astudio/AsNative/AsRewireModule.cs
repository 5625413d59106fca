/*
 * NewAsRewire returns a new RewireHostNone on every call, typed as the IAsRewire interface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public static class AsRewireModule
	{
		public static AsNative.IAsRewire NewAsRewire() { return new RewireHostNone(); }
	}
}
