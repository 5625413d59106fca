using System;

namespace AsBase
{
	// A list or combo box item: the text shown and a string tag (e.g. a file's full path).
	public class CItemDataStr
	{
		string m_str;
		string m_strTag;
		public CItemDataStr(string str, string strTag) { m_str = str; m_strTag = strTag; }
		public string GetTag() { return m_strTag; }
		public override string ToString() { return m_str; }
	}
}
