/*
 * Track type of this layer; it adds nothing to AsBase.Trk and keeps all of its members unchanged.
 */
using System;

namespace AsNative
{
	public class track : AsBase.Trk
	{
	}
}
