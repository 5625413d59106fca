using System;

namespace AsNative
{
	public interface ISequence
	{
		int GetNextEvent1(ref int p0, ref int p1, ref int p2, ref short p3);
		void Load();
		int Modified { get; set; }
		string Path { get; set; }
		void Rewind();
		void Save();
		void SetTempoAt(int p0, int p1);
		int TimeDivision { get; set; }
		AsNative.Tracks Tracks { get; set; }
	}
}
