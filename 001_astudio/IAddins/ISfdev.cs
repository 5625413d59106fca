/*
 * Queries on one device: integer and string attributes, bank attribute strings and program names,
 * each returning its status through hr.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface ISfdev
	{
		int AttrInt(short iAttr, out int hr);
		string AttrStr(short iAttr, out int hr);
		string GetBankAttrStr(short iBank, short iAttr, out int hr);
		string ProgName(short iBank, short iProg, out int hr);
	}
}
