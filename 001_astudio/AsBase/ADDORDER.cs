using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum ADDORDER
	{
		ADDMMF_HasSeqSpecificKind = 0,
		ADDMMF_IsEvDur = 1,
	}
}
