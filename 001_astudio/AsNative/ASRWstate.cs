/*
 * Nine states numbered 0 through 8 in declaration order, from Inited to eRewo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum ASRWstate
	{
		Inited = 0,
		ReConfigured = 1,
		ReRouting = 2,
		S_Pause = 3,
		S_Play = 4,
		eOff = 5,
		eRapp = 6,
		eRewl = 7,
		eRewo = 8,
	}
}
