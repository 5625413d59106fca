/*
 * Contract for the track list: count, indexer, and adding a track at a position.
 */
using System;

namespace AsNative
{
	public interface ITracks
	{
		void AddAt(int iTrack, out int hr);
		int Count();
		track this[int i] { get; }
	}
}
