using System;

namespace AsNative
{
	// engine states in rising order, as compared with g.State(): stopped is the program running (g.GSTATE_Running)
	public enum SEQ_STATE
	{
		SEQM_STOP = 1,
		SEQM_RECORD = 4,
	}
}
