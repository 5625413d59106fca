using System;

namespace AsBase
{
	// Event State bits: 16 marks an event with a duration (a note)
	public enum ADDORDER
	{
		ADDMMF_IsEvDur = 16,
		ADDMMF_HasSeqSpecificKind = 32,
	}
}
