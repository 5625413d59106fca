/*
 * Holds named constants only: eleven toolbar command ids as shorts 0 to 10, ten mixer column
 * caption strings, and one int for a view state not yet known.
 */
using System;

namespace AsBase
{
	// Toolbar command ids (Core.m_rgToolIds: the same as the TOOL_ slot, as UpdateToolbarImage takes them) and mixer column captions (Core.m_rgColMixrNames).
	public static class AMR
	{
		/// <summary>
		/// Tool ids run without gaps from 0, so one can index a table of eleven slots directly;
		/// putting a new id in the middle shifts every later slot.
		/// </summary>
		public const short IdTool_Tempo = 0;
		public const short IdTool_Met = 1;
		public const short IdTool_Sync = 2;
		public const short IdTool_fx = 3;
		public const short IdTool_PortSettings = 4;
		public const short IdTool_TrkNotes = 5;
		public const short IdTool_Swipe = 6;
		public const short IdTool_SynthProps = 7;
		public const short IdTool_EchoSyn = 8;
		public const short IdTool_Ctrl = 9;
		public const short IdTool_Help = 10;
		public const string S_col_trk = "trk";
		public const string S_col_kind = "kind";
		public const string S_col_device = "device";
		public const string S_col_chan = "chan";
		public const string S_col_program = "program";
		public const string S_col_vol = "vol";
		public const string S_col_pan = "pan";
		public const string S_col_fx = "fx";
		public const string S_col_Offset = "offset";
		public const string S_col_notes = "notes";
		/// <summary>
		/// -1 lies below every valid view state, so it can mark one that is not yet known.
		/// </summary>
		public const int S_unknownViewState = -1;
	}
}
