/*
 * Property ids numbered 0 to 24 without gaps, listed in ordinal alphabetical order of their names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum ASRW
	{
		/// <summary>
		/// The numbers follow the listed order, so inserting a name at its alphabetical place
		/// renumbers every id after it, and a number kept elsewhere would then mean another
		/// property.
		/// </summary>
		PropCActiveApps = 0,
		PropCChan = 1,
		PropCChanInputs = 2,
		PropCDev = 3,
		PropChanAudioEnabled = 4,
		PropChanAudioName = 5,
		PropChanAudioVol127Both = 6,
		PropChanMidiId = 7,
		PropClockSource = 8,
		PropDevAppStart = 9,
		PropDevController = 10,
		PropDevEnabled = 11,
		PropGroupInputsIdPairI = 12,
		PropGroupInputsIdPrimary = 13,
		PropMasterTempo = 14,
		PropMidiBusName = 15,
		PropMidiChanName = 16,
		PropName = 17,
		PropNominalSamplesPerBuf = 18,
		PropNominalSamplesPerSec = 19,
		PropPlayEnd = 20,
		PropPlayLoop = 21,
		PropPlayPosition = 22,
		PropPlayStart = 23,
		PropState = 24,
	}
}
