/*
 * Holds process-wide static references to shared objects (MDI, Core, HSnd, Midi, Seq, Tracks, Fa),
 * which stay null until assigned, plus one shared Random instance and an integer application state
 * read by State and written by SetState.
 */
using System;


using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public sealed partial class g
		{
		/// <summary>
		/// The states run from 0 to 3; SetState stores any integer without checking it against
		/// these values.
		/// </summary>
		static public int  GSTATE_Initializing = 0;
		static public int  GSTATE_Running      = 1;
		static public int  GSTATE_MaybeTerminating = 2;
		static public int  GSTATE_Terminating  = 3;

		private static int  m_iState = g.GSTATE_Initializing;

		public static MDI  MDI = null;
		public static Core Core = null;

		public static HostSound HSnd      = null;
		public static Midi      Midi      = null;
		public static MidiSequence Seq    = null;
		public static Tracks       Tracks = null;

		public static IAddins.IFontAttrs Fa      = null;

		public static Random Rnd = new Random();

		public static int State()
			{
			return m_iState;
			}
		#region ERR set/get
		public static void SetState(int iState)
			{
			m_iState = iState;
			}
		#endregion
		} // End of class g.
}
