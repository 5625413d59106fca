/*
 * Reverb parameter indexes: reverb time is 0, wet/dry mix is 1.
 */
namespace AsNative
{
	public enum IPARAM_Reverb
	{
		REVERBTIME,
		WETDRY_MIX,
	}
}
