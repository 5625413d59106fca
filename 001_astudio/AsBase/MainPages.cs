/*
 * Main page ids; PAGE_COMPOSETHEME is page 1, the enum's only member.
 */
using System;

namespace AsBase
{
	public enum MainPages
	{
		PAGE_COMPOSETHEME = 1,
	}
}
