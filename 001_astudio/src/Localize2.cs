/*
 * Declares a sealed class whose state is private static fields, shared by all instances; its
 * constructor sets nothing.
 */
using System.Windows.Forms;

namespace astudio
{
	public sealed class Localize2
	{
		public Localize2()
		{
		}

		private static string SZ_LCID = "LCID";
		private static int MAX_UMID = 1000;
		private static int m_hFontMenus;
		private static int m_WndProcPrev;

		private static int[] m_mpUmidToIds;
		private static int m_umidNext;
		private static string m_strPathHtml;

	}
}
