using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class UiPrompt
	{
		// Parses a number in min..max; on failure reason says why ("Value " + reason is shown).
		public static bool ToDouble(string str, ref double result, double min, double max, ref string reason)
		{
			double d;
			if (!Double.TryParse((str ?? "").Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out d))
			{
				reason = "\"" + str + "\" is not a number";
				return false;
			}
			if (d < min || d > max)
			{
				reason = "must be from " + min + " to " + max;
				return false;
			}
			result = d;
			return true;
		}
	}
}
