/*
 * Lets callers pass a ref int to modWinInet.InternetGetConnectedState, which takes a pointer to
 * the flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UpgradeWeb
	{
		// modWinInet.InternetGetConnectedState for a ref argument.
		static unsafe int InternetGetConnectedStateWrp(ref int lpdwFlags, int dwReserved)
		{
			// Pinning the ref target keeps its address fixed during the native call.
			fixed (int* p = &lpdwFlags)
				return modWinInet.InternetGetConnectedState(p, dwReserved);
		}
	}
}
