using System;
using System.Text;

namespace AsBase
{
	// The text encoding of a font character set (UnicodeUtl.GetCodepageEncoding).
	public class CodepageEncoding
	{
		public Encoding m_encoding;
		public CodepageEncoding(Encoding encoding) { m_encoding = encoding; }
	}
}
