using System;

namespace AsNative
{
	public interface ITracks
	{
		void AddAt(int p0, out int p1);
		int Count();
		track this[int i] { get; }
	}
}
