using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ShellUtil
	{
		// The path a shortcut (.lnk) points to, read from its link info; any other path, or a
		// shortcut without a local target, is returned as it is.
		public static string PathOfLinkTarget(string strPath)
		{
			if (string.IsNullOrEmpty(strPath) || String.Compare(Path.GetExtension(strPath), "." + SZ_LNK, true) != 0 || !File.Exists(strPath))
				return strPath;
			try
			{
				byte[] rgb = File.ReadAllBytes(strPath);
				int flags = BitConverter.ToInt32(rgb, 0x14);
				int ob = 0x4C;								// after the header
				if ((flags & 1) != 0)						// HasLinkTargetIDList
					ob += 2 + BitConverter.ToUInt16(rgb, ob);
				if ((flags & 2) == 0)						// no LinkInfo
					return strPath;
				int obBase = ob + BitConverter.ToInt32(rgb, ob + 16);	// LocalBasePathOffset
				int obEnd = Array.IndexOf(rgb, (byte)0, obBase);
				string strTarget = System.Text.Encoding.Default.GetString(rgb, obBase, obEnd - obBase);
				return strTarget.Length > 0 ? strTarget : strPath;
			}
			catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is IndexOutOfRangeException)
			{
				return strPath;
			}
		}
	}
}
