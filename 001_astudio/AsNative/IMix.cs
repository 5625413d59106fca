/*
 * Contract for a mix, reading a source's VU meter at a position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMix
	{
		int VUMeterPlay(int iSrc, int iPos);
	}
}
