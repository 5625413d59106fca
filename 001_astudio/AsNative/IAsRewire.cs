/*
 * Contract for reaching devices through ReWire: integer or string device properties, each read
 * with its result code in hr, wave sources per device bus, and moving the state to, at least to,
 * or at most to a level.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IAsRewire
	{
		AsNative.ISrcWave GetSrcWave(int iDevBusAudio, out int hr);
		int PropInt(int iDev, object iProp, out int hr);
		string PropStr(int iDev, object iProp, out int hr);
		void PulseDrivers();
		int SetPropInt(int iDev, int iProp, int iVal);
		int SetState(short iState);
		int SetStateAtLeast(short iState);
		int SetStateAtMost(short iState);
	}
}
