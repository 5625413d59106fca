using System;

namespace AsBase
{
	// A list or combo box item: the text shown and an int of data (UiCtrl.ItemDataOfIndex).
	public class CItemData
	{
		string m_str;
		int m_iData;
		public CItemData(string str, int iData) { m_str = str; m_iData = iData; }
		public int Data { get { return m_iData; } }
		public override string ToString() { return m_str; }
	}
}
