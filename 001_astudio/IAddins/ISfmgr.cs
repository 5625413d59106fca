/*
 * Manager contract: Init, an integer attribute query, and GetDevice, which returns an AsBase.Sfdev
 * for an index together with a status code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface ISfmgr
	{
		int AttrInt(short iAttr, out int hr);
		int GetDevice(short iDev, out AsBase.Sfdev pdevResult);
		int Init();
	}
}
