/*
 * Three consecutive notification ids, 0 to 2, for ALNOTIFYID values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum ALNOTIFYID
	{
		ALNID_DELETE = 0,
		ALNID_DELETE_NODESTROY = 1,
		ALNID_MOVE = 2,
	}
}
