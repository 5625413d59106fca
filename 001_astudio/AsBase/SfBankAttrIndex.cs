/*
 * Indexes 0, 1 and 2 of SoundFont bank attributes, in declaration order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum SfBankAttrIndex
	{
		SF_BANKATTR_PATDATAA = 0,
		SF_BANKATTR_PATDATAB = 1,
		SF_BANKATTR_TYPE = 2,
	}
}
