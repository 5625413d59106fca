/*
 * One page id, TRACK_INFO, fixed at 9 rather than counted from 0.
 */
using System;

namespace AsBase
{
	public enum ASPAGE
	{
		TRACK_INFO = 9,
	}
}
