/*
 * Contract for the sound host: clock parameters, the mixes and MIDI sequences it creates,
 * background errors with their track, the log buffer, buffer limits, integer properties and the
 * ReWire hookup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IHostSound
	{
		/// <summary>
		/// Codes passed as property or function numbers; SYNTH_STATUS_Disabled is the status value
		/// 0.
		/// </summary>
		public const int CKB_MEM_AVAIL = 16, CKB_MEM_FREE = 17, FUNCTION_SYNTH_STATUS = 18, SYNTH_STATUS_Disabled = 0;
		int BackgroundErr(out int hr, out int iTrack);
		int ClockGetParam(int iParam);
		void ClockSetParam(int iParam, int iVal);
		/// <summary>
		/// Each offset and the byte count come split into a high and a low half.
		/// </summary>
		int CopyFileRange(string pathSrc, string pathDst, int offSrcHi, int offSrcLo, int cbHi, int cbLo, int offDstHi, int offDstLo);
		void CreateMix(out AsNative.Mix pmix);
		int CreateSequence(out AsNative.MidiSequence seq);
		int EventFlags();
		System.IntPtr LogBuf(out int cb);
		void set_BufsMax(int iKind, int cBufs);
		int SetPropInt(int iProp, int iVal);
		void SetRewire(AsNative.IAsRewire pRewire);
	}
}
