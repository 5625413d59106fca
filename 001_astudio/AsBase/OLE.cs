/*
 * OLE.S_OK is 0, the HRESULT success code, equal to SysApis.S_OK.
 */
using System;

namespace AsBase
{
	public static class OLE
	{
		public const int S_OK = 0;
	}
}
