/*
 * Reads a file's version information, after checking that the file exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class FileVer
	{
		// False when the file is not there.
		public static bool GetFileVerInfo(string strFilename, ref System.Diagnostics.FileVersionInfo pFileVers)
		{
			// When the file is missing, pFileVers keeps its old value.
			if (!System.IO.File.Exists(strFilename))
				return false;
			pFileVers = System.Diagnostics.FileVersionInfo.GetVersionInfo(strFilename);
			return true;
		}
	}
}
