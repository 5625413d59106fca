/*
 * Contract for one mixer control: its type, range, long and short names, and integer or string
 * values per channel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMixCtrl
	{
		int ControlType { get; set; }
		int GetIntValue(int iChan, out int iValue);
		int GetStrValue(short iChan, out string strValue);
		int Max { get; set; }
		int Min { get; set; }
		string Name { get; set; }
		string NameShort { get; set; }
		int SetIntValue(int iChan, int iValue);
	}
}
