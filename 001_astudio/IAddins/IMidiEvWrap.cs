using System;

namespace IAddins
{
	// A song event as an add-in walks a track (astudio.MidiEvWrap).
	public interface IMidiEvWrap
	{
		int Kind { get; }
		int Time { get; }
		int Parm1 { get; }
		int Duration { get; }
		bool IsValid { get; }
		int AdvanceToNextEvent();
		int AdvanceToNext(int evkind);
	}
}
