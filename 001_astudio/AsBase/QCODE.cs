/*
 * Codes rise by one each time the note value halves, from QN_QUARTER 2 to QN_64TH 6.
 */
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
		QN_32ND = 5,
		QN_64TH = 6,
		QN_EIGHTH = 3,
		QN_QUARTER = 2,
		QN_SIXTEENTH = 4,
	}
}
