using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public enum SEQ_STATE
	{
		SEQM_RECORD = 0,
		SEQM_STOP = 1,
	}
}
