using System;
using System.IO;
using System.Windows.Forms;

namespace AsBase
{
	// Paths are written with backslashes; a folder from SplitPath keeps its trailing "\".
	public static class BaseFileUtil
	{
		// File dialog flags (the Win32 OFN_ values).
		public const int OverwritePrompt = 0x2;
		public const int HideReadOnly = 0x4;
		public const int FileMustExist = 0x1000;
		public const int NoDereferenceLinks = 0x100000;

		static bool IsSep(char ch) { return ch == '\\' || ch == '/'; }
		public static string AddTerminator(string str)
		{
			if (string.IsNullOrEmpty(str) || IsSep(str[str.Length - 1]))
				return str;
			return str + "\\";
		}
		public static string StripTerminator(string str)
		{
			if (!string.IsNullOrEmpty(str) && str.Length > 1 && IsSep(str[str.Length - 1]) && str[str.Length - 2] != ':')
				return str.Substring(0, str.Length - 1);
			return str;
		}
		// A folder counts too: callers test song, samples and application folders with it.
		public static bool FileExists(string path) { return !string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path)); }
		public static void Delete(string path)
		{
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
				File.Delete(path);
		}
		// A path is absolute when it starts at a root ("\", "/") or a drive ("C:").
		public static bool IsRelativePath(string path)
		{
			if (string.IsNullOrEmpty(path)) return true;
			return !(IsSep(path[0]) || (path.Length >= 2 && path[1] == ':'));
		}
		public static string MakeFullPath(object path, object folder)
		{
			string str = Convert.ToString(path);
			if (!IsRelativePath(str))
				return str;
			return AddTerminator(Convert.ToString(folder)) + str;
		}
		// The part of path below folder, or path itself when it is not inside folder.
		public static string RelativePath(string path, object folder)
		{
			string strFolder = AddTerminator(Convert.ToString(folder));
			if (!string.IsNullOrEmpty(strFolder) && path != null && path.Length > strFolder.Length
					&& path.StartsWith(strFolder, StringComparison.OrdinalIgnoreCase))
				return path.Substring(strFolder.Length);
			return path;
		}
		public static string MakePath(string dir, string filename, string ext)
		{
			string str = AddTerminator(dir) + filename;
			if (!string.IsNullOrEmpty(ext))
				str += (ext[0] == '.' ? "" : ".") + ext;
			return str;
		}
		// dir with its trailing "\", filename without extension, extension without ".".
		public static void SplitPath(string path, ref string dir, ref string filename, ref string ext)
		{
			path = path ?? "";
			int ich = Math.Max(path.LastIndexOf('\\'), Math.Max(path.LastIndexOf('/'), path.LastIndexOf(':')));
			dir = path.Substring(0, ich + 1);
			string name = path.Substring(ich + 1);
			int ichDot = name.LastIndexOf('.');
			filename = ichDot < 0 ? name : name.Substring(0, ichDot);
			ext = ichDot < 0 ? "" : name.Substring(ichDot + 1);
		}
		// Shows the open or save dialog starting at path; on OK path is the file chosen.
		public static DialogResult FileOpen(bool fSave, ref string path, ref string ext, string filter, string title, int flags)
		{
			FileDialog dlg;
			if (fSave) {
				SaveFileDialog dlgSave = new SaveFileDialog();
				dlgSave.OverwritePrompt = (flags & OverwritePrompt) != 0;
				dlg = dlgSave;
			}
			else {
				OpenFileDialog dlgOpen = new OpenFileDialog();
				dlgOpen.ShowReadOnly = (flags & HideReadOnly) == 0;
				dlg = dlgOpen;
			}
			using (dlg) {
				dlg.CheckFileExists = (flags & FileMustExist) != 0;
				dlg.DereferenceLinks = (flags & NoDereferenceLinks) == 0;
				string[] rgstrFilter = filter.Split('|');
				for (int i = 1; i < rgstrFilter.Length; i += 2)
					rgstrFilter[i] = rgstrFilter[i].Replace(" ", "");	// a pattern holds no spaces: " * .asl" is *.asl
				dlg.Filter = string.Join("|", rgstrFilter);
				dlg.Title = title;
				dlg.DefaultExt = (ext ?? "").TrimStart('.');
				string dir = "", filename = "", extT = "";
				SplitPath(path, ref dir, ref filename, ref extT);
				if (Directory.Exists(path))
					dlg.InitialDirectory = path;
				else {
					dlg.InitialDirectory = dir;
					dlg.FileName = filename.Length == 0 ? "" : MakePath("", filename, extT);
				}
				DialogResult r = dlg.ShowDialog();
				if (r == DialogResult.OK) {
					path = dlg.FileName;
					SplitPath(path, ref dir, ref filename, ref ext);
				}
				return r;
			}
		}
	}
}
