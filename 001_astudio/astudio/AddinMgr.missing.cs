using System;
using AsBase;
using IAddins;

namespace astudio
{
	partial class AddinMgr
	{
		// Registry flags that place an add-in in a part of the program.
		public static class AddinOptions
		{
			public const int Performer = 0x08;		// ADDIN_REGFLAG_Tool: listed among the Performer's tools
		}

		// Same accessory as 24-bit audio tracks need.
		public static bool RequiresBelrelio24BitTracks()
		{
			return RequiresMaudio24BitTracks();
		}

		/// <summary>
		/// Tells the add-in manager the application's state. Once the pages are initialized the
		/// registered add-ins are read and each is loaded behind its licence check (LoadAddin);
		/// at STATE_Uninit they are terminated and the registry key closed. No loaded add-in can
		/// refuse shutting down (IAddin has no such call), so this returns true.
		/// </summary>
		public static bool SetState(object state)
		{
			if (Equals(state, AddinMgrState.PagesInitialized))
			{
				if (m_regkeyAddinsLocalMachine == null && OpenRegAddins())
				{
					for (int iAddin = 0; iAddin < m_cAddins; ++iAddin)
					{
						string strShort = null, strUrl = null, strVer = null;
						bool fCPack1 = false;
						int maskAcc = 0;
						// Accessories disabled by the /DA switch are listed but not loaded.
						if (GetAddinConstInfo(Name(iAddin), ref strShort, ref strUrl, ref strVer, ref fCPack1, ref maskAcc)
								&& (maskAcc & m_maskAccDisable) != 0)
							continue;
						LoadAddin(iAddin);
						if (m_rgAddins[iAddin].inst != null)
							g_fLoadedOneOrMoreAddins = true;
					}
				}
			}
			else if (Equals(state, g.STATE_Uninit))
			{
				CloseRegAddins();
			}
			return true;
		}
	}
}
