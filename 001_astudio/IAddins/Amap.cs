using System;

namespace IAddins
{
	public static class Amap
	{
		// Serialises access to the shared image tables (ImgUtil) between the host and add-ins.
		public static readonly object global_lock = new object();
	}
}
