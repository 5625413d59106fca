/*
 * Resolves and caches the folders the application works with: its startup folder, the user's music
 * folder, and per-user or shared application-data folders under an application title, creating
 * that title folder when it is absent. Lookups keep their first non-empty result in static fields,
 * so later calls skip the system query. It also shortens paths under Documents, Music or Desktop
 * to display names, tests for Program Files paths and shows a folder picker.
 */
using System;
using AsBase;
using addUtil;

namespace astudio
{
public sealed partial class ShellUtil
	{
	public static string SZ_LNK="LNK";
	public static string SZ_Personal="Personal";
	public static string SZ_AppData="AppData";
	public static string SZ_MyMusic="My Music";
	public static string SZ_Desktop="Desktop";

#region Private Variables

	private static int m_cxIcon = 0;
	private static int m_cyIcon = 0;
	private static string m_appPath = null;
	private static string m_pathMyMusic = null;
	private static string m_pathAppData = null;
	private static string m_pathAppSharedData = null;
	private static string m_strLocalComputerName = null;

#endregion

#region Public Static Functions

	/// <summary>
	/// Cached on first call and always ends with the folder separator (a backslash on Windows), so callers
	/// can append file names directly.
	/// </summary>
	public static string AppPath()
		{
		// A null or empty cache triggers the lookup; once set, the value is reused for the rest of
		// the process.
		if (string.IsNullOrEmpty(m_appPath))
			{
			m_appPath = System.Windows.Forms.Application.StartupPath;
			// Appends the separator only when it is missing, so C:\App becomes C:\App\ and C:\App\
			// stays unchanged.
			if (StrUtl.StrRight(m_appPath, 1) != System.IO.Path.DirectorySeparatorChar.ToString())
				m_appPath += System.IO.Path.DirectorySeparatorChar;
			}
		return m_appPath;
		}

	public static string AppPathNoDebug()
		{
		AppPath();		// Call to ensure that run-time path is set

		return m_appPath;
		}

	/// <summary>
	/// Documents is tested before Music and Desktop, and the first matching prefix is replaced; so
	/// a Music folder inside Documents is reported as My Documents\My Music\... rather than My
	/// Music\...
	/// </summary>
	public static string FriendlyFolderName(string sFolderName)
		{
		string sPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		if (StrUtl.HasPrefix(sFolderName, sPath))
			return "My Documents" + sFolderName.Substring(sPath.Length);

		sPath = GetMyMusicPath();
		if (StrUtl.HasPrefix(sFolderName, sPath))
			return "My Music" + sFolderName.Substring(sPath.Length);

		sPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
		if (StrUtl.HasPrefix(sFolderName, sPath))
			return "Desktop" + sFolderName.Substring(sPath.Length);

		return sFolderName;
		}

	public static string GetMyDocumentsPath()
		{
		return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		}

	public static string GetMyDesktopPath()
		{
		return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
		}

	public static string GetMyMusicPath()
		{
		// Falls back from Music to Documents to Desktop, and each fallback runs only while the
		// cached value is still empty.
		if (string.IsNullOrEmpty(m_pathMyMusic))
			m_pathMyMusic = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);

		// Was Vista/Win7 not found? Then probably Win XP: (if not that, too bad)
		if (string.IsNullOrEmpty(m_pathMyMusic))
			m_pathMyMusic = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

		if (string.IsNullOrEmpty(m_pathMyMusic))
			m_pathMyMusic = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
	
		return m_pathMyMusic;
		}

	public static string GetAppDataPath(string filename)
        {
        return GetAppDataPath1(AsK.G_STR_APP_TITLE, filename, false);
        }

	/// <summary>
	/// Builds "&lt;data folder&gt;\&lt;strAppTitle&gt;\&lt;filename&gt;" and creates the app-title
	/// folder if it does not exist. Only the default app title reuses its cached folder, one for
	/// shared and one for per-user data.
	/// </summary>
	public static string GetAppDataPath1(string strAppTitle, string filename, bool fSharedByAllUsers)
		{
        string cpath;

        if (fSharedByAllUsers)
            {
            if ((AsK.G_STR_APP_TITLE == strAppTitle) && (!string.IsNullOrEmpty(m_pathAppSharedData)))
                return m_pathAppSharedData + "\\" + filename;	// the cached folder holds the app title
            else
                cpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            }
        else
            {
            if ((AsK.G_STR_APP_TITLE == strAppTitle) && (!string.IsNullOrEmpty(m_pathAppData)))
                return m_pathAppData + "\\" + filename;
            else
                cpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }

        if (!string.IsNullOrEmpty(cpath))
			{
            cpath += "\\" + strAppTitle;		// Add app title
            // The folder is tested with FileExists, created when that reports false, and tested
            // again; if it is still missing, the path drops to RegUtil.MyAppDir() without the
            // title.
            if (BaseFileUtil.FileExists(cpath) == false)
                {
                System.IO.Directory.CreateDirectory(cpath);
                if (BaseFileUtil.FileExists(cpath) == false)
                    {
                    ErrMgr.DebugAssertFalseUlc(416);	// Path was invalid or other error.
                    cpath = RegUtil.MyAppDir();
                    }
                }
            }
        else
            {
            ErrMgr.DebugAssertFalseUlc(416);
            cpath = RegUtil.MyAppDir(); 
            }

        // Remember path:
        if (strAppTitle == AsK.G_STR_APP_TITLE)
            {
            // Whatever folder was chosen above is cached, including the MyAppDir fallback, so
            // later calls for the default title keep that fallback.
            if (fSharedByAllUsers)
                m_pathAppSharedData = cpath;
            else
                m_pathAppData = cpath;
            }

        // Joins with a literal backslash, unlike AppPath's platform separator; per-user data for
        // title T and file x.cfg gives <ApplicationData>\T\x.cfg.
        return cpath + "\\" + filename;
		}

	public static bool IsUnderProgramFiles(string strPath)
		{
		if (string.IsNullOrEmpty(strPath))
			return false;
		string strProgDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
		// Matches the Program Files path anywhere in the string, ignoring case under the current
		// culture.
		if (strPath.IndexOf(strProgDir, StringComparison.CurrentCultureIgnoreCase) >= 0)
			return true;
		else
			return false;
		}

	public static string BrowseForFolder(string strPathDefault)
		{
		string strOut = strPathDefault;
		// A cancelled dialog leaves the returned path equal to the default.
		System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
		dlg.RootFolder = System.Environment.SpecialFolder.Desktop;
		dlg.SelectedPath = strPathDefault;
		dlg.Description = "";
		if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			strOut = dlg.SelectedPath;
		return strOut;
		}

#endregion

	}
}
