using System;

namespace AsNative
{
	// engine states in rising order, as compared with g.State()
	public enum SEQ_STATE
	{
		SEQM_STOP = 2,
		SEQM_RECORD = 4,
	}
}
