using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	/// <summary>
	/// Called by every form after InitializeComponent. Forms keep their designer text; only when a
	/// language library is loaded (Localize1.IsLocalized) do they take its alternate font.
	/// </summary>
	public static class LocalizeGen
	{
		public static void LocalizeForm(object form)
		{
			Control ctrl = form as Control;
			if (ctrl == null || !Localize1.IsLocalized() || Localize1.m_strFontName == null)
				return;
			ctrl.Font = new Font(Localize1.m_strFontName, ctrl.Font.Size, ctrl.Font.Style);
		}
	}
}
