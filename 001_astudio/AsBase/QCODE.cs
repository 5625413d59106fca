using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum QCODE
	{
		QN_32ND = 0,
		QN_64TH = 1,
		QN_EIGHTH = 2,
		QN_QUARTER = 3,
		QN_SIXTEENTH = 4,
	}
}
