/*
 * SysApis.S_OK is 0, the HRESULT success code, equal to OLE.S_OK.
 */
using System;

namespace AsBase
{
	public static class SysApis
	{
		public const int S_OK = 0;
	}
}
