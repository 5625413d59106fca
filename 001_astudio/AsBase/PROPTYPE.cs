using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	// DlgPtoolProp's control kinds, passed in place of a minimum: 10000 the key combo, 10004 the
	// channel combo, 10005 the volume slider with its Constant box
	public enum PROPTYPE
	{
		RELVOL = 10005,
		TRKCHANNEL = 10004,
		TRKWEIGHTEDKEY = 10000,
	}
}
