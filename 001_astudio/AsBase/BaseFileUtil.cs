using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class BaseFileUtil
	{
		public static string AddTerminator(string p0) { throw new NotImplementedException(); }
		public static void Delete(string p0) { throw new NotImplementedException(); }
		public static bool FileExists(string p0) { throw new NotImplementedException(); }
		public static int FileMustExist { get; set; }
		public static System.Windows.Forms.DialogResult FileOpen(bool p0, ref string p1, ref string p2, string p3, string p4, int p5) { throw new NotImplementedException(); }
		public static int HideReadOnly { get; set; }
		public static bool IsRelativePath(string p0) { throw new NotImplementedException(); }
		public static string MakeFullPath(object p0, object p1) { throw new NotImplementedException(); }
		public static string MakePath(string p0, string p1, string p2) { throw new NotImplementedException(); }
		public static int NoDereferenceLinks { get; set; }
		public static int OverwritePrompt { get; set; }
		public static string RelativePath(string p0, object p1) { throw new NotImplementedException(); }
		public static void SplitPath(string p0, ref string p1, ref string p2, ref string p3) { throw new NotImplementedException(); }
		public static string StripTerminator(string p0) { throw new NotImplementedException(); }
	}
}
