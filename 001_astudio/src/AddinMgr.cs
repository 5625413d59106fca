/*
 * Manages the host application's optional accessories, each described by one AddinType entry in a
 * name-sorted static array. OpenRegAddins builds that array from the machine registry through
 * InsertRegAddin, and GetAddinRegInfo reads each entry's path, version, flags and license state.
 * LoadAddin loads and checks each assembly and creates instances, and RegisterMenusAndPages then
 * lets each instance add its pages and menus, recording page ranges that AddinOfPage, ShowPage and
 * DispatchMenu use to route calls back. The other methods compare installed versions with a
 * built-in version table and with text fetched from the web, offer upgrades, build an HTML status
 * page, and tell the user which accessory a locked feature needs.
 */
using System;
using IAddins;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsBase;

namespace astudio {
  public sealed partial class AddinMgr {
    /// <summary>
    /// Host object handed to each accessory's Init in CreateAddinInstance; its State() decides
    /// whether an open song must be saved or reset during an upgrade, and its MDI window is closed
    /// once an upgrade has started.
    /// </summary>
    public static Studio g_studio = null;
    /// <summary>
    /// Name of the newer addins subkey, which OpenRegAddins tries before the older AsK.G_STR_ADDINS
    /// key and UnregisterAllAccessories deletes.
    /// </summary>
    public static string STR_ADDINS2 = "addins2";
    /// <summary>
    /// Setting holding the "yyyy.mm.dd" date of the last upgrade check, which
    /// PromptAnvilStudioUpgrade uses to decide whether enough months have passed.
    /// </summary>
    public static string SZ_LastCatVisit = "CatVis";
    /// <summary>
    /// LoadAddin compares this with the public key token it parses from a loaded accessory's
    /// assembly full name; if they differ, the accessory gets a load error.
    /// </summary>
    public static string PUBLIC_MyKey_snk = "e0f6862f2268dc5a";
    public static string PUBLIC_ZalroVan_pfx = "a4ea847599e2a890";

    /// <summary>
    /// The handler fields are read by AddinsPresent, where each non-null one sets its own bit in
    /// the mask that the Requires* checks test.
    /// </summary>
    public static IAddinMidiEventHandler g_handlerMidiEvent = null;
    public static IProMix g_handlerPmix = null;

    public static IMAudio1 g_handlerMAudio1 = null;
    public static IMAudio2 g_handlerMAudio2 = null;
    public static object g_handlerMidiMgr = null;
    public static object g_handlerSheet = null;
    public static object g_handlerMultiView = null;
    public static object g_handlerCopyMe = null;

    public static string SZ_strClassIdComctlSlider = "{F08DF954-8592-11D1-B16A-00C0F0283628}";
    public static string SZ_MissingDll = "MissingDll";
    public static string SZ_AsUpgr_exe = "AsUpgr.exe";
    /// <summary>
    /// Setting that stores the newest available version VerifyVersion has already announced, so the
    /// same upgrade notice is shown only once.
    /// </summary>
    public static string SZ_UpgradeNotified = "UpgradeNotified";

    public static bool g_fLoadedOneOrMoreAddins = false;

    // Describes each installed addin!
    public struct AddinType {
      /// <summary>
      /// ADDIN_REGFLAG_* bits: the low bits come from the registry flags string, the license bits
      /// are recomputed by GetAddinRegInfo, and LoadErr is added when loading or checking fails.
      /// </summary>
      public int flags;
      public string strName;
      public string strPathDll;
      /// <summary>
      /// Last global page index once this accessory has registered its pages; AddinOfPage scans
      /// these values in array order, so they must not decrease along the array.
      /// </summary>
      public Int16 iPageLast;

      public IAddin inst;                // interface to the installed addin
      /// <summary>
      /// Assembly loaded by LoadAddin; CreateAddinInstance scans its types, so it must be set
      /// before that call.
      /// </summary>
      public System.Reflection.Assembly assemAddin;
    };

    /// <summary>
    /// Once set, LoadAddin passes false to VerifyVersion, so later accessories load without further
    /// version or upgrade messages.
    /// </summary>
    public static bool m_fReportedAddinStale = false;

    // If any Accessory 2012 version has been installed, then any other installer
    // of accessories is compatible with the new Studio 2012.
    public static bool m_f2012VerAccSetupHasRun = false;

    /// <summary>
    /// Set by BuildAccessoryPage and cleared by UnregisterAllAccessories after it changes the
    /// registry.
    /// </summary>
    private static bool m_fBuiltAccessoryPage = false;
    /// <summary>
    /// Limits the registration and license prompts in LoadAddin to one per session, whichever
    /// accessory triggers it first.
    /// </summary>
    private static bool m_fNoMoreRegistrationPrompts = false;
    /// <summary>
    /// These four fields pass results from GetAddinInfo1 to GetAddinConstInfo, so they always hold
    /// the last matched table row.
    /// </summary>
    private static string m_addinShortNameResult;
    private static string m_verResult;
    private static string m_urlDownload;
    private static int m_maskAcc;

    // This is only used for setup error messages
    public static string m_strSetupPrefixFailed = null;

    /// <summary>
    /// Values up to 0x10 are read from the registry flags value; 0x1000 and above are set only at
    /// runtime.
    /// </summary>
    public static int ADDIN_REGFLAG_Page         = 0x01;
    public static int ADDIN_REGFLAG_Synth        = 0x02;
    public static int ADDIN_REGFLAG_Hook         = 0x04;
    public static int ADDIN_REGFLAG_Tool         = 0x08;
    public static int ADDIN_REGFLAG_SynthLoadOnly = 0x10;
    public static int ADDIN_REGFLAG_LoadErr      = 0x1000;
    public static int ADDIN_REGFLAG_LicenseValid = 0x2000;
    public static int ADDIN_REGFLAG_LicenseFound = 0x4000;
    public static int ADDIN_REGFLAG_OldLicenseFound = 0x8000;

    /// <summary>
    /// The states are ordered, and callers test State() &gt;= ADDINS_STATE_Browse to mean a song is
    /// loaded in the editor.
    /// </summary>
    public static int ADDINS_STATE_Closed = 0;
    public static int ADDINS_STATE_Browse = 1;
    public static int ADDINS_STATE_Saved = 2;
    public static int ADDINS_STATE_Running = 3;

    public static int CountAddins() {
      return m_cAddins;
    }

    public static string Name(int iAddin) {
      return m_rgAddins[iAddin].strName;
    }

    public static int Flags(int iAddin) {
      return m_rgAddins[iAddin].flags;
    }

    public static void DisableAddins(int maskAccDisable) {
      m_maskAccDisable = maskAccDisable;
    }

    /// <summary>
    /// Returns the stored DLL path, except that one accessory name is mapped to a fixed string in
    /// its place.
    /// </summary>
    public static string PathDll(int iAddin) {
      string strPathDll = m_rgAddins[iAddin].strPathDll;

      if ((m_rgAddins[iAddin].strName == "Performance Toolpack 1")) {
        return "JalsaVex.ToolPack1";
      }
      return strPathDll;
    }

    // Methods on IAddin
    public static void RegisterMenusAndPages() {
      // The loop uses the field m_iAddinRegCur as its counter so that SetMenuTag, when an
      // accessory calls it from inside its own RegisterMenusAndPages, can put the owner's index
      // into each menu tag.
      for (m_iAddinRegCur = 0; m_iAddinRegCur < m_cAddins; ++m_iAddinRegCur) {
        if (m_rgAddins[m_iAddinRegCur].inst != null) {
          m_rgAddins[m_iAddinRegCur].inst.RegisterMenusAndPages();
          // The page count taken right after registration gives this accessory's last page index;
          // for example, if the first accessory adds pages 0 to 2, PageCount() is 3 and iPageLast
          // becomes 2.
          Int16 iPageLastTmp = (Int16)(PageMgr.PageCount() - 1);
          m_rgAddins[m_iAddinRegCur].iPageLast = iPageLastTmp;
        }
      }
      // -1 marks that no accessory is registering menus any more.
      m_iAddinRegCur = -1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CanHidePage(int iPageActive, int iPageNext) {
      bool f;
      // The owner of the page being left decides whether it may be hidden; CanShowPage below asks
      // the owner of the page being entered. Both return false when that owner has no instance.
      int iAddin = AddinOfPage(iPageActive);
      if ((m_rgAddins[iAddin].inst == null)) {
        return false;
      }
      f = m_rgAddins[iAddin].inst.CanHidePage(iPageActive, iPageNext);
      return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CanShowPage(int iPageActive, int iPageNext) {
      bool f;
      int iAddin = AddinOfPage(iPageNext);
      if ((m_rgAddins[iAddin].inst == null)) {
        return false;
      }
      f = m_rgAddins[iAddin].inst.CanShowPage(iPageActive, iPageNext);
      return f;
    }

    public static void ShowPage(int iPage) {
      int iAddin = AddinOfPage(iPage);
      if ((m_rgAddins[iAddin].inst != null)) {
        m_rgAddins[iAddin].inst.ShowPage(iPage);
      }
    }

    public static void UnregisterAllAccessories() {
      // Path of the older addins key; the user is asked about removing it only when that key can
      // be opened.
      string str = "software\\" + AsK.G_STR_APP_KEY_LM + "\\" + AsK.G_STR_ADDINS;
      RegistryKey regkeyLocalMachine = RegUtil.RegOpenOrCreateKey(Registry.LocalMachine, str, false, false);

      bool fUninstall1 = regkeyLocalMachine != null;
      bool fInclude1 = fUninstall1 && ErrMgr.MsgPromptStr(
          "Anvil Studio 2010 version accessories are also installed on this computer.\r\nDo you want to uninstall them too?",
          MessageBoxButtons.YesNo) == DialogResult.Yes;

      // On Vista and later the removal runs in the elevated helper started by LaunchUpdateReg;
      // ",6" is added to its arguments only when the user also chose to remove the older
      // accessories, and the wait is capped at 5000 ms.
      if (FileVer.IsWinVistaOrLater()) {
        string strUpdateReg = ",4";

        if (fInclude1) {
          strUpdateReg += ",6";
        }
        LaunchUpdateReg(strUpdateReg, 5000);

      } else {
        // On earlier systems the keys are deleted in-process when there is write access; without
        // it the user is sent to an administrator and the method returns before the restart notice
        // and the flag reset.
        if (RegUtil.GotWriteAccessToLocalMachine()) {
          RegistryKey regkey = RegUtil.RegOpenOrCreateKey(Registry.LocalMachine, "software\\" + AsK.G_STR_APP_KEY_LM, true, false);

          if (regkey != null) {
            RegUtil.RegDeleteKeyTree(regkey, STR_ADDINS2);
            if (fInclude1) {
              RegUtil.RegDeleteKeyTree(regkey, AsK.G_STR_ADDINS);
            }
            regkey.Close();
          }
        } else {
          ErrMgr.MsgContactAdmin();
          return;
        }
      }
      ErrMgr.MsgWarning0("This change will take effect the next time you start Anvil Studio.");
      // Clearing the flag records that the accessory page is out of date and must be built again.
      m_fBuiltAccessoryPage = false;
    }

    /// <summary>
    /// Builds one HTML string listing every registered accessory with its version, compatibility,
    /// load, upgrade and license status; if none qualifies, a resource string is used in place of
    /// the list.
    /// </summary>
    public static string BuildAccessoryPage() {
      string Accessory_Title;

      string strHtml = "<html><head><LINK REL='STYLESHEET' TYPE='text/css' HREF=" + ShellUtil.AppPath()
          + "html\\style.css></head><body><center><font size=6><b>Anvil Studio<font size=4><sup>&#153;</sup>&nbsp</font>Accessories</b></font></center><hr><font size=4>You have version "
          + MDI.AppVersion1() + " of <b>Anvil Studio</b> Copyright &copy; 1998-2012 by RalveVo.</font><br>";

      bool fPageFound = false;

      for (int iAddin = 0; iAddin < m_cAddins; ++iAddin) {
        Accessory_Title = Name(iAddin);
        // This entry is left off the page while the handler in g_handlerPmix is loaded.
        if ((Accessory_Title == "MIDI Setup") && (g_handlerPmix != null)) {
          continue;
        }

        string strVer = null;
        string strSetupPrefix = null;
        string strCopyright1 = null;
        string strPathDll = null;
        int flags = 0;

        // Entries whose registry key gives no version string are treated as not installed and left
        // off the page.
        if (GetAddinRegInfo(Accessory_Title, ref strCopyright1, ref strVer, ref strPathDll,
          ref flags, ref strSetupPrefix) == false) {
          continue;
        }

        // The header is written once, before the first listed entry, naming the user stored in the
        // "u1" value of the addins key.
        if (!fPageFound) {
          string str1 = (string)RegUtil.RegGetPropValueString(m_regkeyAddinsLocalMachine, "u1");
          strHtml = strHtml + "<font size=4>The following accessories are installed and registered to <b>" + str1 + "</b></font><br><dir>";
          fPageFound = true;
        }

        string strVerNeeded = "";
        string strVerSupports = "";
        string strVerBuilt = "";
        // The version value holds three parts, split into needed, supported and built; only the
        // built part is displayed.
        StrUtl.SplitString3(strVer, ref strVerNeeded, ref strVerSupports, ref strVerBuilt);

        strHtml = strHtml + "<dt><font size=5><b>" + Accessory_Title + "</font></b><dd>Version " + strVerBuilt;

        string strVerNeeded2 = "";
        string strVerSupports2 = "";
        string strVerBuilt2 = "";
        // Incompatible when the version cannot be split, when the host is older than the needed
        // version, or when built is before "2012.02.02" (for example "2011.12.01"). These are the
        // same rules VerifyVersion uses; the comparisons are ordinal on fixed-width "yyyy.mm.dd"
        // text.
        if (!StrUtl.SplitString3(strVer, ref strVerNeeded2, ref strVerSupports2, ref strVerBuilt2) ||
          String.Compare(MDI.AppVersion(), strVerNeeded2) < 0 ||
          String.Compare(strVerBuilt2, "2012.02.02") < 0) {
          strHtml = strHtml + "<br><dd><b><i>Incompatible version</b></i>";
        }

        if ((m_rgAddins[iAddin].flags & AddinMgr.ADDIN_REGFLAG_LoadErr) != 0) {
          strHtml = strHtml + "<br><dd><b><i>Unable to load</b></i>";
        }

        string Addin_Title = null;
        string latest_version = null;
        string urlDownload = null;
        bool fPartOfCPack1 = false;
        int maskAcc = 0;

        // A newer version is shown when the built version sorts before the table version from
        // GetAddinConstInfo. The link uses the registry setup prefix, so every member of a bundle
        // points to the bundle's installer.
        if( GetAddinConstInfo(Accessory_Title, ref Addin_Title, ref urlDownload, ref latest_version, ref fPartOfCPack1, ref maskAcc)
            && string.Compare(strVerBuilt, latest_version) < 0) {
          strHtml = strHtml + "<br><dd><b><i>A new version of this accessory is available from Anvil Studio's Web site.</b></i>";
          string strNewInstaller = AsK.G_STR_WWW_EXE_DOWNLOAD_FOLDER + strSetupPrefix + ".exe";
          strHtml = strHtml + "<br><dd>Download program from <a href=\"" + strNewInstaller + "\">" + strNewInstaller +
              "</a> to install new version now.";
        }

        // No license found and a license found but not valid produce different notes; a valid
        // license adds nothing.
        if ((flags & AddinMgr.ADDIN_REGFLAG_LicenseFound) == 0) {
          strHtml = strHtml + "<br><dd><b><i>Installed but not yet registered</b></i>";
        } else if ((flags & AddinMgr.ADDIN_REGFLAG_LicenseValid) == 0) {
          strHtml = strHtml +
                    "<br><dd><b><i>License is invalid - please contact us at " + AsK.G_STR_EMAIL +
                    " for a free license renewal.</b></i>";
        }
        strHtml = strHtml + "<br>";
      }

      if (fPageFound) {
        strHtml = strHtml + "</dir><hr><br>To ensure you have the most recent versions of these accessories, select <b>View / Upgrade Anvil Studio</b>"
            + "<br><br><hr><br>To <b>uninstall</b> these accessories\r\n<ol><li>select <b>View / Options</b> and press <b>Uninstall All Accessories</b>,<li>start the Windows Control Panel,<li>select Programs and Features or Remove Software, and<li>select the software that you want to uninstall.</ol><br><br>";
      } else {
        // Used only when no entry passed the checks above.
        strHtml = strHtml + RsrcUtl.StringRsrc0(237);
      }

      strHtml = strHtml + "</body></html>";
      m_fBuiltAccessoryPage = true;

      return strHtml;
    }

    /// <summary>
    /// Returns the first accessory whose iPageLast is at least iPage. For example, with iPageLast
    /// values 2, 2 and 4, page 3 skips the first two and maps to index 2.
    /// </summary>
    public static int AddinOfPage(int iPage) {
      // We know that the pages are registered in order, but here's a fallback...
      int iAddin = 0, iPageLast;
      while (iAddin < m_cAddins) {
        iPageLast = m_rgAddins[iAddin].iPageLast;
        if (iPage <= iPageLast)
          break;
        iAddin++;
      }

      // A page beyond the last accessory's range, or an empty list, gives -1.
      if (iAddin < m_cAddins)
        return iAddin;
      else
        return -1;
    }

    /// <summary>
    /// A null or empty pathDll matches any path, so the first entry with that name (in sorted
    /// order) is returned.
    /// </summary>
    public static int AddinOfPathDllAndName(string pathDll, string name) {
      int iAddin = 0;
      while (iAddin < m_cAddins) {
        if (((m_rgAddins[iAddin].strPathDll == pathDll) || (String.IsNullOrEmpty(pathDll))) 
              && 
              (m_rgAddins[iAddin].strName == name)
           ) {
          break;
        }
        iAddin++;
      }

      if (iAddin < m_cAddins)
        return iAddin;
      else
        return -1;
    }

    /// <summary>
    /// Walks newline-separated entries in the web reply; entries before the one titled with the
    /// host's name are accessory versions, and entries after it are news items. It fills
    /// strDownloadUrls with installer URLs, one per line, and strDisplay with a readable list for
    /// the upgrade prompt.
    /// </summary>
    public static void ParseUpgradeInfoFromWeb(string strVersionsLatest, ref string strDownloadUrls, ref string strDisplay) {
      string strPathDll = null;
      string strSetupPrefix = null;
      string strCopyright1 = null;
      string strVerAddin = null;
      string strVerNeeded = null;
      string strVerSupports = null;

      string strVerLatest = null;
      string strAddinShortName = null;
      string strVerAvailable = null;
      string urlDownload = null;

      bool fPartOfCPack1 = false;
      int flags = 0;
      int maskAcc = 0;

      // Both outputs start empty, so an empty strDownloadUrls means nothing needs downloading.
      strDownloadUrls = "";
      strDisplay = "";

      // Version of the last news item already shown; items are shown only when newer than this.
      string strW = (string)RegUtilAs.GetRegSetting(AsK.SZ_News);

      bool fDownloadedCpack1 = false;
      bool fDownloadedWorks = false;

      int iFound = strVersionsLatest.IndexOf("\n");

      bool fFoundStudioVer = false;

      // Each entry's title starts 16 characters after the preceding newline and runs to the next
      // newline, and a 10-character version field is read at offset 5 from that newline.
      for (int iEnd = iFound + 16; iEnd <= strVersionsLatest.Length; iEnd = iFound + 16) {
        string strVerNews = StrUtl.Mid(strVersionsLatest, iFound + 5, 10);

        int iTitle = iEnd;
        iFound = strVersionsLatest.IndexOf("\n", iFound + 1);
        // Parsing stops when no further newline exists or too little text follows it.
        if (iFound < 0 || iFound + 6 > strVersionsLatest.Length) {
          break;
        }
        string strTitle = StrUtl.Mid(strVersionsLatest, iTitle, iFound - iTitle);
        // Drops the carriage return of a CRLF line ending so titles compare exactly.
        if ((StrUtl.Right(strTitle, 1) == "\r")) {
          strTitle = StrUtl.Left(strTitle, strTitle.Length - 1);
        }

        if (fFoundStudioVer) {
          // once Studio version is found, rest is news
          if (String.Compare(strW, strVerNews) < 0) {
            ErrMgr.MsgWarning0(strTitle);
            RegUtilAs.SetRegSetting(AsK.SZ_News, strVerNews);
          }
        } else {
          // while version of Studio isn't found, rest is accessories
          if (strTitle == "Anvil Studio") {
            fFoundStudioVer = true;

            // See if we are out of date
            if (String.Compare(MDI.AppVersion(), strVerNews) < 0) {
              strDownloadUrls = strDownloadUrls + AsK.G_STR_WWW_EXE_DOWNLOAD_FOLDER + "asinstall.exe\r\n";
              strDisplay = strDisplay + strTitle + " (upgrade from " + MDI.AppVersion() + " to " +
                strVerNews + ")" + "\r\n";
            }

          } else {

            // Ignore all other titles that aren't addins.
            if (GetAddinConstInfo(strTitle, ref strAddinShortName, ref urlDownload, ref strVerAvailable,
              ref fPartOfCPack1, ref maskAcc) == false)
              continue;

            int iAddin;   // found registry addins.
            for (iAddin = 0; iAddin < m_cAddins; ++iAddin) {
              if (strTitle == Name(iAddin))
                break;
            }
            if (iAddin >= m_cAddins)
              continue;

            strVerLatest = null;
            strSetupPrefix = null;

            bool fGetAddinRegInfo = GetAddinRegInfo(
                strTitle,
                ref strCopyright1,
                ref strVerAddin,
                ref strPathDll,
                ref flags,
                ref strSetupPrefix);

            // If the registry entry cannot be read, a debug assert is raised and the accessory is
            // still listed for download below.
            if (fGetAddinRegInfo == false) {
              ErrMgr.DebugAssertFalseUlc(1380, strTitle);
            } else {
              ParseAddinVer(strVerAddin, ref strVerNeeded, ref strVerSupports, ref strVerLatest);
              // An empty built part is treated as "2010.01.01", so any offered 2012 version counts
              // as newer.
              if (string.IsNullOrEmpty(strVerLatest)) {
                strVerLatest = "2010.01.01";
              }

              // The entry is skipped only when it loaded without error and is already at or past
              // the web version; an accessory with a load error is always listed.
              if (((m_rgAddins[iAddin].flags & ADDIN_REGFLAG_LoadErr) == 0) && string.Compare(strVerLatest, strVerNews) >= 0) {
                continue;
              }
            }

            // Accessories installed by a bundle use the bundle installer: the first member adds
            // its URL and later members get an empty URL, so the bundle downloads once while each
            // member still appears in strDisplay.
            string strWorks = AsK.G_STR_WWW_EXE_DOWNLOAD_FOLDER + "works.exe";
            if (string.Compare(strSetupPrefix, "works", true) == 0) {
              if (urlDownload != strWorks) {
                // Later, if the package as a whole needs installing, just the first filename will appear.
                if (fDownloadedWorks) {
                  urlDownload = "";
                } else {
                  urlDownload = strWorks;
                  fDownloadedWorks= true;
                }
              }
            }

            string strCPack1 = AsK.G_STR_WWW_EXE_DOWNLOAD_FOLDER + "cpack1.exe";
            if (string.Compare(strSetupPrefix, "cpack1", true) == 0) {
              if (urlDownload != strCPack1) {
                  // Later, if the package as a whole needs installing, just the first filename will appear.
                  if (fDownloadedCpack1) {
                  urlDownload = "";
                } else {
                  urlDownload = strCPack1;
                  fDownloadedCpack1 = true;
                }
              }
            }

            // An empty URL (a later bundle member) adds no download line.
            if (!string.IsNullOrEmpty(urlDownload)) {
              strDownloadUrls = strDownloadUrls + urlDownload + "\r\n";
            }
            strDisplay = strDisplay + strTitle;

            // Entries with a load error show only their title, without version text.
            if ((m_rgAddins[iAddin].flags & AddinMgr.ADDIN_REGFLAG_LoadErr) == 0) {
              if (m_f2012VerAccSetupHasRun && !string.IsNullOrEmpty(strVerLatest)) {
                strDisplay = strDisplay + "  upgrade from version " + strVerLatest + " to";
              }
              strDisplay = strDisplay + " version " + strVerNews;
            }
            strDisplay = strDisplay + "\r\n";
          }
        }
      }

    }

    //Wants to show the user any recent news as well as any updated addins
    public static void PromptAnvilStudioUpgrade([MarshalAs(UnmanagedType.U1)] bool fInitializing) {
      // A setup failure recorded by LoadAddin forces the check even at startup; otherwise, at
      // startup, register bit 89 disables it.
      bool fShowSetupErrMsgRare = !String.IsNullOrEmpty(m_strSetupPrefixFailed);

      if (!fInitializing || fShowSetupErrMsgRare || !RegUtilAs.TestRegBit(89)) {
        string strVerStudio = MDI.AppVersion();

        DateTime systemtime = DateTime.Now;
        // Today's date in the same "yyyy.mm.dd" form as versions, so both can be compared as
        // strings.
        string strVerNow = RegUtil.VerString(systemtime.Year, systemtime.Month, systemtime.Day);

        string strWhenLastVisited = RegUtilAs.GetRegSetting(AddinMgr.SZ_LastCatVisit);
        // A missing last-visit date, or one older than the running version, is replaced by the
        // running version, so the wait is counted from the release.
        if (String.IsNullOrEmpty(strWhenLastVisited) || (string.Compare(strWhenLastVisited, strVerStudio) < 0)) {
          strWhenLastVisited = strVerStudio;
        }

        LogUtil1.LogEntryCoded(139, 7851, fInitializing, strWhenLastVisited, strVerNow);

        DialogResult dr = DialogResult.None;
        bool fVerbose = !fInitializing;
        bool fQueryVerbose = false;

        if (!fShowSetupErrMsgRare) {
          // At startup, without register bit 190, the check waits until MonthsVer shows at least 3
          // months since the last visit; for example, visits in months 24147 and 24149 differ by 2
          // and return here.
          if (fInitializing && !RegUtilAs.TestRegBit(190)) {
            if (MonthsVer(strVerNow) - MonthsVer(strWhenLastVisited) < 3) {
              return;
            }
            fVerbose = true;

            DlgMsg dm = new DlgMsg();
            dm.AddText(
              "It has been over two months since this version of Anvil Studio was released.\r\n" +
              "An updated version is most likely available with new features and fixed problems.\r\n" +
              "The new version can be downloaded for free from our website.\r\n");
            dm.AddButton("Check for a new version every time Anvil Studio starts");
            dm.AddButton("Check for a new version now");
            dm.AddButton("Not now, but remind me again in 2 months");
            dm.AddButton("Never check for a new version");
            dm.AddButtonModal("Show what has changed in the newest version", 21);
            dr = dm.ShowFormCentered();
            // Dialog result 10 sets register bit 190, which skips this wait on later starts;
            // result 13 sets bit 89, which stops startup checks. The visit date is saved whatever
            // the choice.
            byte bYes2weeks = (byte)((int)dr == 10 ? 1 : 0);
            RegUtilAs.SetRegBitTo(190, bYes2weeks != 0);

            byte bThisMonth = (byte)((int)dr == 13 ? 1 : 0);
            RegUtilAs.SetRegBitTo(89, bThisMonth != 0);

            RegUtilAs.SetRegSetting(SZ_LastCatVisit, strVerNow);
            // Results 12 and above end the check without contacting the web.
            if ((int)dr >= 12) {
              return;
            }
          }
          // The query is quiet when bit 190 is set or the dialog returned 11.
          fQueryVerbose = !RegUtilAs.TestRegBit(190) && (int)dr != 11;
        }

        string strMsg = null;
        // No means nothing to do; Cancel means the site could not be reached; any other result
        // carries the version text in strMsg.
        dr = UpgradeWeb.QueryUpgradeFromWeb(ref strMsg, fQueryVerbose);
        if (dr != DialogResult.No) {
          bool fUpgradeStarted = false;
          if (dr == DialogResult.Cancel) {
            ErrMgr.MsgWarning0("Unable to access " + AsK.G_STR_WWW);
          } else {
            // A successful query counts as a visit, restarting the wait.
            RegUtilAs.SetRegSetting(SZ_LastCatVisit, strVerNow);
            string strDownloadUrls = null;
            string strDisplay = null;

            ParseUpgradeInfoFromWeb(strMsg, ref strDownloadUrls, ref strDisplay);

            if (String.IsNullOrEmpty(strDownloadUrls)) {
              if (fVerbose) {
                ErrMgr.MsgWarning0("You already have the latest version of all " + AsK.G_STR_APP_TITLE + " components.");
              }
              return;
            }

            // An extra line is shown when no 2012 accessory setup has been found in the registry.
            string strWeGotYourBackup = "";
            if (!m_f2012VerAccSetupHasRun) {
              strWeGotYourBackup = "Your new version of Anvil Studio needs new, compatible accessories.\r\n";
            }

            strMsg = strWeGotYourBackup +
                "Do you want to download and install the following upgraded components now:\r\n" + strDisplay;
            if (ErrMgr.MsgPromptStr(strMsg, MessageBoxButtons.YesNo) == DialogResult.No) {
              return;
            }

            MDI.UpdateAllInvalidRegions();

            // See if there is a song in the editor
            if (g_studio.State() >= AddinMgr.ADDINS_STATE_Browse && !SeqMgr.QuerySave()) {
              return;
            }

            fUpgradeStarted = UpgradeWeb.UpgradeFromWeb(strDownloadUrls, SZ_AsUpgr_exe);
          }

          // When no upgrade was started, including after the Cancel case above, any open song is
          // reset and the upgrade help page is shown.
          if (!fUpgradeStarted) {
            if (g_studio.State() >= AddinMgr.ADDINS_STATE_Browse) {
              SeqMgr.FileNew();
            }

            PageMgr.ShowHtmlHelpInNewWindow(AsK.G_STR_Upgrade3);
          } else {
            // After an upgrade has been launched, two register bits are cleared and the main
            // window closes.
            RegUtilAs.ClearRegBit(58);
            RegUtilAs.ClearRegBit(210);

            g_studio.MDI.Close();
          }
        }
      }
    }

    public AddinMgr() {
    }

    /// <summary>
    /// Creates an instance of the first type in the accessory's assembly that tDesired accepts,
    /// then calls Init with the host.
    /// </summary>
    public static IAddin CreateAddinInstance(int iAddin, System.Type tDesired) {
      IAddin addin = null;

      // Only a valid license without a load error passes; for example, flags 0x3000 mask to
      // 0x3000, which is not 0x2000, so null is returned.
      if ((m_rgAddins[iAddin].flags & (AddinMgr.ADDIN_REGFLAG_LicenseValid | AddinMgr.ADDIN_REGFLAG_LoadErr))
          != AddinMgr.ADDIN_REGFLAG_LicenseValid) {
        return null;
      }

      string strPathDll = m_rgAddins[iAddin].strPathDll;
      string strAddinName = m_rgAddins[iAddin].strName;

      string strMsg = string.Concat("Unable to load accessory ", strAddinName, " from ", strPathDll);
      try {
        // Only the first assignable type is used, and the method returns right after trying it.
        Type[] l_array = m_rgAddins[iAddin].assemAddin.GetTypes();
        Type[] a = l_array;
        for (int i = 0; i < a.Length; i++) {
          Type typeT = a[i];
          if ((tDesired.IsAssignableFrom(typeT))) {
            object objInstance = Activator.CreateInstance(typeT);
            addin = (IAddin)objInstance;
            // A false Init returns null with a warning but does not set LoadErr.
            if (!addin.Init((IStudio)(object)g_studio)) {
              ErrMgr.MsgWarning0(String.Concat("Error loading accessory ", strAddinName, ". Missing license."));
              addin = null;
            }
            return addin;
          }
        }
      } catch (System.Exception e) {
        ErrMgr.ShowExceptionUlc(8211, e, strMsg);
      }

      // Reached when an exception was caught or no type matched; LoadErr is set, so
      // BuildAccessoryPage shows the accessory as unable to load.
      int i2 = m_rgAddins[iAddin].flags | AddinMgr.ADDIN_REGFLAG_LoadErr;
      m_rgAddins[iAddin].flags = i2;
      return null;
    }

    /// <summary>
    /// Puts the registering accessory's index in the high 16 bits: index 2 with tag 5 gives
    /// 0x20005.
    /// </summary>
    public static void SetMenuTag(int iMenuBarAndItem, int iTag) {
      if ((iMenuBarAndItem != -1)) {
        MDI.SetAddinMenuTag(iMenuBarAndItem, ((m_iAddinRegCur << 16) | iTag));
      }
    }

    public static void DispatchMenu(int iTag) {
      try {
        MDI.InModalDialog = true;
        // Splits the tag made by SetMenuTag back into the accessory index (high 16 bits) and that
        // accessory's own tag (low 16 bits).
        int iAddin = iTag >> 16;
        if (iAddin <= m_ubAddins &&
            (m_rgAddins[iAddin].inst != null)) {
          m_rgAddins[iAddin].inst.DispatchMenu(iTag & 0xffff);
        }
      } catch (System.Exception e) {
        ErrMgr.ShowExceptionUlc(8215, e, "tag=" + System.Convert.ToString(iTag));
      } finally {
        // Reset even when DispatchMenu throws. The catch only reports the exception.
        MDI.InModalDialog = false;
      }
    }

    /// <summary>
    /// Builds a mask of loaded handlers: 0x01 and 0x02 for the two audio handlers, 0x80 for
    /// g_handlerPmix and 0x08 for g_handlerMidiMgr; for example, g_handlerPmix and g_handlerMAudio1
    /// together give 0x81.
    /// </summary>
    public static int AddinsPresent() {
      int ret = 0;
      if ((g_handlerMAudio1 != null)) {
        ret = 0x01;
      }
      if ((g_handlerMAudio2 != null)) {
        ret = (ret | 0x02);
      }
      if ((g_handlerPmix != null)) {
        ret = (ret | 0x80);
      }
      if ((g_handlerMidiMgr != null)) {
        ret = (ret | 0x08);
      }

      return ret;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool RequiresAccessory(int accNeeded, string strFeature, ref string strMsg) {
      string strSpace1 = new string(' ', 10);

      strMsg = "";

      // Any one present bit is enough, so a request for 0x82 is met by either accessory alone.
      if (0 != (AddinsPresent() & accNeeded))
        return false;

      if (String.IsNullOrEmpty(strFeature)) {
        strMsg = "This feature requires";
      } else {
        // The verb agrees with the feature name: "ReWire" gives "ReWire requires", while "24-bit
        // Audio tracks", ending in s, gives "... require".
        strMsg = " require";
        string done = strFeature.Substring(strFeature.Length - 1);
        if ("s" != done) {
          strMsg += "s";
        }
        strMsg = strFeature + strMsg;
      }

      // Bit 8 is listed under the 128 entry: 0x88 becomes 0x80. The presence check above still
      // used the original mask.
      if (0 != (accNeeded & 8)) {
        accNeeded = (accNeeded & ~8) | 128;
      }

      int i = accNeeded;
      int cBits = 0;

      // Counts set bits to choose the wording: 0x80 has 1 bit and gets the singular form, while
      // 0x82 has 2 bits and gets "any of these".
      if ((0 <= accNeeded && 0 < accNeeded)) {
        do {
          if ((0 != (i & 1))) {
            ++cBits;
          }
          i >>= 1;
        } while (0 != (i));
      }

      if (cBits == 1) {
        strMsg = string.Concat(strMsg, " the optional Anvil Studio accessory:\r\n\r\n");
      } else {
        strMsg = string.Concat(strMsg, " any of these optional Anvil Studio accessories:\r\n\r\n");
      }

      if (0 != (accNeeded & 128)) {
        strMsg = string.Concat(strMsg, strSpace1, "o  Pro-Mix, or\r\n");
      }
      if (0 != (accNeeded & 1)) {
        strMsg = string.Concat(strMsg, strSpace1, "o  Multi-Audio 1/8, or\r\n");
      }
      if (0 != (accNeeded & 2)) {
        strMsg = string.Concat(strMsg, strSpace1, "o  Multi-Audio 8/16, or\r\n");
      }

      // Removes the trailing ", or" from the last listed accessory.
      if (StrUtl.Right(strMsg, 6) == ", or\r\n")
        strMsg = StrUtl.Left(strMsg, strMsg.Length - 6) + "\r\n";
      strMsg += "\r\n";

      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresAccessory(int accNeeded, string strFeature) {
      string strMsg = null;

      if (AddinMgr.RequiresAccessory(accNeeded, strFeature, ref strMsg)) {
        // The switch uses the caller's unchanged mask, so only 128, 130 and 1 get their web prompt
        // pages; every other mask gets a plain warning with the catalog hint.
        switch (accNeeded) {
          case 128:
          case 130:
          PageMgr.PromptShowHtmlWebPmix(strMsg);
          break;
          case 1:
          PageMgr.PromptShowHtmlWebMaudio1(strMsg);
          break;
          default:
          ErrMgr.MsgWarning0(strMsg + PageMgr.SelectCatalogFromView());
          break;
        }
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresPatchLibraryEditor() {
      string strMsg = null;

      // 0x88 is met by either MIDI handler bit 0x08 or 0x80, and after the remap the message lists
      // a single accessory.
      if (AddinMgr.RequiresAccessory(0x88, "Editing patch libraries", ref strMsg)) {
        ErrMgr.MsgWarning0(strMsg + PageMgr.SelectCatalogFromView());
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresASIO() {
      string strMsg = null;
      if (AddinMgr.RequiresAccessory(130, AudSubsys.SZ_ASIO, ref strMsg)) {
        PageMgr.PromptShowHtmlWebPmix(strMsg);
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresDirectXEffects() {
      string strMsg = null;

      if (AddinMgr.RequiresAccessory(128, "DirectX Effects", ref strMsg)) {
        PageMgr.PromptShowHtmlWebPmix(strMsg);
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresVstEffects(ref string strMsg) {
      return AddinMgr.RequiresAccessory(128, PageMgr.SZ_VstEffects, ref strMsg);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresVstEffects() {
      string strMsg = null;

      if (AddinMgr.RequiresAccessory(128, PageMgr.SZ_VstEffects, ref strMsg)) {
        PageMgr.PromptShowHtmlWebPmix(strMsg);
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresVstI([MarshalAs(UnmanagedType.U1)] bool fShowWarning) {
      string strMsg = null;

      // Matters only when at least one VSTi synth is already loaded; with none loaded it returns
      // false.
      if (DXUtil.VstiSynthCount() > 0) {
        // Without fShowWarning, a missing 0x08 and 0x80 returns true silently, so the caller can
        // refuse without a message.
        if (!fShowWarning &&
            (AddinMgr.AddinsPresent() & (0x08 | 0x80)) == 0)
          return true;

        string strFeature = "Loading more than one " + PageMgr.SZ_VstInstruments;
        if (AddinMgr.RequiresAccessory(0x88, strFeature, ref strMsg)) {
          ErrMgr.MsgWarning0(strMsg + PageMgr.SelectCatalogFromView());
          return true;
        }
      }

      return false;
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresRewire(ref string strMsg) {

      return AddinMgr.RequiresAccessory(128, "ReWire", ref strMsg);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresRewireTracks() {
      string strMsg = null;
      if (AddinMgr.RequiresAccessory(128, "ReWire tracks", ref strMsg)) {
        PageMgr.PromptShowHtmlWebPmix(strMsg);
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresMaudioMixingTooManyAudioTracks() {
      // Fewer than 8 wave mixers asks for bit 1, otherwise bit 2, so the message names the smaller
      // or the larger multi-audio accessory.
      int accNeeded = Wvm.g_cWaveMixin < 8
              ? 1
              : 2;

      return AddinMgr.RequiresAccessory(accNeeded, "Mixing more than " +
          System.Convert.ToString(Wvm.g_cWaveMixin) + " audio tracks");
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresMaudio24BitTracks() {
      string strMsg = null;

      if (AddinMgr.RequiresAccessory(1, "24-bit Audio tracks", ref strMsg)) {
        PageMgr.PromptShowHtmlWebMaudio1(strMsg);
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RequiresMaudio48SampleRate() {
      string strMsg = null;
      if (AddinMgr.RequiresAccessory(1, "Audio rates faster than 48 kHz", ref strMsg)) {
        PageMgr.PromptShowHtmlWebMaudio1(strMsg);
        return true;
      }
      return false;
    }

    public static void LogAddinDlls() {
      LogUtil.LogDllVersion("copyme.dll", 0x6000);
      LogUtil.LogDllVersion("exer1.dll", 0x6000);
      LogUtil.LogDllVersion("maudio.dll", 0x6000);
      LogUtil.LogDllVersion("maudio2.dll", 0x6000);
      LogUtil.LogDllVersion("msetup.dll", 0x6000);
      LogUtil.LogDllVersion("mview.dll", 0x6000);
      LogUtil.LogDllVersion("pmix.dll", 0x6000);
      LogUtil.LogDllVersion("sheet.dll", 0x6000);
      LogUtil.LogDllVersion("tools1.dll", 0x6000);
    }

    public static string DebugOrRelPath(string strPathDll) {
      return strPathDll;
    }

    /// <summary>
    /// Starts the registry helper with the given arguments and waits up to msecWait milliseconds; 0
    /// or less does not wait. Failures are reported but never rethrown.
    /// </summary>
    public static void LaunchUpdateReg(string strCmdUpdateReg, int msecWait) {
      try {
        System.Diagnostics.Process proc = new System.Diagnostics.Process();
        System.Diagnostics.ProcessStartInfo psPrf =
           new System.Diagnostics.ProcessStartInfo("AsUpdateReg.exe", strCmdUpdateReg);
        // The "runas" verb takes effect only with UseShellExecute true, and asks Windows for
        // elevation.
        psPrf.Verb = "runas";
        psPrf.UseShellExecute = true;
        psPrf.WorkingDirectory = ShellUtil.AppPath();
        LogUtil.LogProcessInfo(proc);
        System.Diagnostics.Process p = System.Diagnostics.Process.Start(psPrf);

        // A wait failure is ignored, since the helper has already been started.
        if (msecWait > 0) {
          try {
            p.WaitForExit(msecWait);
          } catch (System.Exception) {
          }
        }
      } catch (System.ComponentModel.Win32Exception e) {
        LogUtil.LogExceptionUlc(38115, e);

        // 0x80004005 E_FAIL [ERROR_CANCELLED (1223)]
        if (e.ErrorCode != -2147467259) {
          ErrMgr.ShowExceptionUlc(7204, e);
        }
      } catch (System.Exception e) {
        ErrMgr.ShowExceptionUlc(7204, e);
      }
    }

    /// <summary>
    /// Reads an accessory's registration information from its key under the addins registry key.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool GetAddinRegInfo(
        string addinName,
        ref string strCopyright1,
        ref string strVerAddin,
        ref string strPathDll,
        ref int flags,
        ref string strSetupPrefix) {

      RegistryKey regkey;
      // Outputs are reset first, so a missing key returns empty path and version and zero flags.
      flags = 0;
      strPathDll = "";
      strVerAddin = "";

      // Note: returns nonnull IFF there is read security
      regkey = RegUtil.RegOpenOrCreateKey(m_regkeyAddinsLocalMachine, addinName, false, false);
      if (regkey == (RegistryKey)null) {
        LogUtil1.LogEntryCoded(135, 2, addinName);
      } else {
        string strUsername = StrRegUsername();
        strSetupPrefix = (string)RegUtil.RegGetPropValueString(regkey, "SetupPrefix");

        // The path is lower-cased before it is stored.
        strPathDll = ((string)RegUtil.RegGetPropValueString(regkey, AsK.SZ_AddinPath)).ToLower();
        strCopyright1 = (string)RegUtil.RegGetPropValueString(regkey, AsK.SZ_AddinCopyright);

        string strFlagAddin = (string)RegUtil.RegGetPropValueString(regkey, AsK.SZ_AddinFlags);
        string strPublicKey = (string)RegUtil.RegGetPropValueString(regkey, "u3");

        string strVerAddin0;
        // The version comes from the newest value name present, then "VersionDll", then "Version";
        // finding the first one also records that a 2012 setup has run.
        strVerAddin0 = (string)RegUtil.RegGetPropValueString(regkey, AsK.SZ_AddinVersion);
        strVerAddin = strVerAddin0;
        if (!String.IsNullOrEmpty(strVerAddin0)) {
          AddinMgr.m_f2012VerAccSetupHasRun = true;
        } else {
          strVerAddin = (string)RegUtil.RegGetPropValueString(regkey, "VersionDll");
        }

        if (String.IsNullOrEmpty(strVerAddin)) {
          strVerAddin = (string)RegUtil.RegGetPropValueString(regkey, "Version");
        }

        // Relative paths are resolved against the application folder.
        if (!String.IsNullOrEmpty(strPathDll) && BaseFileUtil.IsRelativePath(strPathDll)) {
          string strDllTmp = ShellUtil.AppPath() + strPathDll;
          strPathDll = strDllTmp;
        }

        if (String.IsNullOrEmpty(strFlagAddin)) {
          strFlagAddin = (string)RegUtil.RegGetPropValueString(regkey, "Flags");
        }

        if (String.IsNullOrEmpty(strFlagAddin)) {
          LogUtil1.LogEntryCoded(135, 6, addinName);
        } else if (!AsBase.Conv.ToInt32(strFlagAddin, ref flags)) {
          LogUtil1.LogEntryCoded(135, 5, strFlagAddin);
        } else {
          // Registry flags cannot grant license bits; only the check below sets them.
          flags = flags & ~(AddinMgr.ADDIN_REGFLAG_LicenseValid | AddinMgr.ADDIN_REGFLAG_LicenseFound);

          if (String.IsNullOrEmpty(strCopyright1)) {
            strCopyright1 = (string)RegUtil.RegGetPropValueString(regkey, "Copyright");
          }

          if (String.IsNullOrEmpty(strCopyright1)) {
            LogUtil1.LogEntryCoded(135, 3, addinName);
          } else if (String.Compare(strCopyright1, "Copyright (c) 1998 by RalveVo") != 0 &&
              String.Compare(strCopyright1, "Copyright (c) 1999 by RalveVo") != 0 &&
              String.Compare(strCopyright1, "Copyright (c) 1998-1999 by RalveVo") != 0) {
            LogUtil1.LogEntryCoded(135, 4, strCopyright1);
          } else {
            string strPropOld = "";
            if (strUsername != (string)null) {
              // The scrambled "u3" value is decoded only when a non-blank user name exists in the
              // parent key.
              strUsername = strUsername.Trim();
              if (!String.IsNullOrEmpty(strUsername)) {
                strPropOld = addUtil.AccVerify.StrUnscramble(strPublicKey);
              }
            }

            if (!String.IsNullOrEmpty(strUsername) && !String.IsNullOrEmpty(strPropOld)) {
              // LicenseFound needs both a user name and a decoded key; LicenseValid also needs the
              // key to pass verification against a source built from the user name and setup
              // prefix.
              flags = flags | AddinMgr.ADDIN_REGFLAG_LicenseFound;

              // A refunded key leaves LicenseFound set but LicenseValid clear, which
              // BuildAccessoryPage reports as an invalid license.
              if (RefundRegKeys.IsRefundedRegKey(strPropOld)) {
                LogUtil1.LogEntryCoded(135, 7, addinName);
              } else {
                if (addUtil.AccVerify.VerifyLicenseKey(
                    addUtil.AccVerify.StrLicenseSrc(
                        strUsername,
                        "Addin Manager (c) 2010 by RalveVo",
                        strSetupPrefix),
                    strPropOld, (System.IO.StreamWriter)null)) {
                  flags = flags | AddinMgr.ADDIN_REGFLAG_LicenseValid;
                }

                if ((flags & AddinMgr.ADDIN_REGFLAG_LicenseValid) == 0) {
                  LogUtil1.LogEntryCoded(135, 8, addinName, strUsername, strCopyright1, strSetupPrefix);
                }
              }
            } else if (!String.IsNullOrEmpty(RegUtil.RegGetPropValueString(regkey, "u2"))) {
              flags = flags | AddinMgr.ADDIN_REGFLAG_OldLicenseFound;
            }
          }
        }
      }

      if (regkey != (RegistryKey)null) {
        regkey.Close();
      }

      // Success depends only on a version string being found; for example, a key with a version
      // but bad flags returns true with flags 0.
      return !String.IsNullOrEmpty(strVerAddin);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsAddinTooOld(string addinName, string verSupports, string verBuilt) {
      // Only the built part is checked, against the same "2012.02.02" cutoff used elsewhere.
      return String.Compare(verBuilt, "2012.02.02") < 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool ParseAddinVer(
        string strVerAddin,
        ref string verNeeded,
        ref string verSupports,
        ref string verBuilt) {
      // Outputs are reset so a failed split leaves empty strings rather than old values.
      verNeeded = "";
      verSupports = "";
      verBuilt = "";

      return StrUtl.SplitString3(strVerAddin, ref verNeeded, ref verSupports, ref verBuilt);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool ParseAssemFullName(
        string strFullName,
        ref string strVer,
        ref string strPublicKey) {

      // Turns the assembly version into the "yyyy.mm.dd" form used in the registry: "2012.3.1.0"
      // gives "2012." then "2012.03." then "2012.03.01", padding one-digit fields with a leading
      // zero. The key output is all text after "Token=". Returns false when fewer than three dots
      // follow "sion=" or no token is found.
      int i = 0;
      int j;
      int k;
      int l;

      i = strFullName.IndexOf("sion=", 0);
      if (i > 0) {
        i = i + 5;
        j = strFullName.IndexOf(".", i);
        if (j > 0) {
          k = strFullName.IndexOf(".", j + 1);
          if (k > 0) {
            l = strFullName.IndexOf(".", k + 1);
            if (l > 0) {
              int iPadWord1;
              string strPadWor2;
              int iPadWord3;

              string stemp1 = strFullName.Substring(i, j - i + 1);
              strVer = stemp1;
              iPadWord1 = k - j;
              if (iPadWord1 <= 2) {
                strVer = stemp1 + "0";
              }
              strPadWor2 = strVer + strFullName.Substring(j + 1, iPadWord1);

              strVer = strPadWor2;
              iPadWord3 = l - k - 1;
              if (iPadWord3 <= 1) {
                strVer = strPadWor2 + "0";
              }
              strVer = strVer + strFullName.Substring(k + 1, iPadWord3);

              i = strFullName.IndexOf("Token=", 0);
              if (i > 0) {
                strPublicKey = strFullName.Substring(i + 6);
                return true;
              }
            }
          }
        }
      }
      return false;
    }



    [return: MarshalAs(UnmanagedType.U1)]
    private static bool GetAddinConstInfo(
        string addinName,
        ref string addinShortName,
        ref string urlDownload,
        ref string verAvailable,
        ref bool fPartOfCPack1,
        ref int maskAcc) {

      // Looks the name up in a built-in table; the first seven names belong to the bundle and get
      // fPartOfCPack1 true, the last two get false, and an unknown name returns false with the
      // outputs unchanged.
      fPartOfCPack1 = true;
      if (!GetAddinInfo1(addinName, "Copy-Me", "copyme", "2012.03.01", 32)
      && !GetAddinInfo1(addinName, "Exercises", "exer1", "2012.06.01", 0x200)
      && !GetAddinInfo1(addinName, "MIDI Setup", "msetup", "2012.03.01", 8)
      && !GetAddinInfo1(addinName, "Multi-Audio", "maudio", "2012.03.01", 1)
      && !GetAddinInfo1(addinName, "Multi-View", "mview", "2012.03.01", 16)
      && !GetAddinInfo1(addinName, "Performance Toolpack 1", "tools1", "2012.03.01", 256)
      && !GetAddinInfo1(addinName, "Pro-Mix", "pmix", "2012.04.02", 128)) {
        fPartOfCPack1 = false;
        if (!GetAddinInfo1(addinName, "Multi-Audio 8/16", "maudio2", "2012.03.01", 2)
        && !GetAddinInfo1(addinName, "Print-Sheet", "sheet", "2012.09.01", 4)) {
          return false;
        }
      }

      // Copies the row GetAddinInfo1 stored in the static fields.
      addinShortName = m_addinShortNameResult;
      verAvailable = m_verResult;
      urlDownload = m_urlDownload;
      maskAcc = m_maskAcc;
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool GetAddinInfo1(string addinName, string addinNameCompare, string addinShortName,
      string verBuilt, int maskAcc) {

      // Case-sensitive match on the full name; on a match the download URL is the download folder
      // plus the short name plus ".exe".
      if (String.Compare(addinName, addinNameCompare) ==  0) {
        m_addinShortNameResult = addinShortName;
        m_verResult = verBuilt;
        m_urlDownload = AsK.G_STR_WWW_EXE_DOWNLOAD_FOLDER + addinShortName + ".exe";
        m_maskAcc = maskAcc;
        return true;
      }

      return false;
    }


    //######################################################################
    //  true if opened or if no registered accessories found.

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool OpenRegAddins() {
      // Opens the addins key and fills the sorted accessory array from its subkey names; returns
      // false only when neither key can be opened.
      string strAddinKey;
      string[] rgstr;
      int cAddinsToLoad;

      // Calling this while already open is reported and handled by closing first, so entries are
      // never added twice.
      if (m_cAddins != 0 || m_regkeyAddinsLocalMachine != null) {
        ErrMgr.DebugAssertFalseUlc(1378);
        CloseRegAddins();
      }

      strAddinKey = "software\\" + AsK.G_STR_APP_KEY_LM + "\\" + AddinMgr.STR_ADDINS2;

      // Write to them only if at a level to do so...
      m_regkeyAddinsLocalMachine = RegUtil.RegOpenOrCreateKey(Registry.LocalMachine, strAddinKey, RegUtil.GotWriteAccessToLocalMachine(), false);

      // Fall back to the Accessory 2010 version key if this Accessory hasn't been installed
      if (m_regkeyAddinsLocalMachine == null) {
        strAddinKey = "software\\" + AsK.G_STR_APP_KEY_LM + "\\" + AsK.G_STR_ADDINS;

        m_regkeyAddinsLocalMachine = RegUtil.RegOpenOrCreateKey(Registry.LocalMachine, strAddinKey, RegUtil.GotWriteAccessToLocalMachine(), false);
      }

      if (m_regkeyAddinsLocalMachine == null) {
        return false;
      }

      // RSA setup comes before InsertRegAddin, which verifies licenses through GetAddinRegInfo.
      addUtil.AccVerify.RsaInit();

      // Scan the installed addins, get the information need to build
      // internal Addin managment structures

      // Get all the names of the keys under that are addins
      rgstr = m_regkeyAddinsLocalMachine.GetSubKeyNames();
      cAddinsToLoad = rgstr.GetUpperBound(0) + 1;

      //  That returns 1 does not mean there is a valid subkey
      if (cAddinsToLoad > 0 && string.IsNullOrEmpty(rgstr[0]))
        cAddinsToLoad = 0;

      // Make sure there is only one addin registered for midi audio
      int iOriginal1 = -1;
      int iOriginal2 = -1;

      for (int i = 0; i < cAddinsToLoad; ++i) {
        strAddinKey = rgstr[i];
        // The two multi-audio keys are held back so that at most one is inserted below, preferring
        // the larger one.
        if (strAddinKey == "Multi-Audio") {
          iOriginal1 = i;
          continue;
        } else if (strAddinKey == "Multi-Audio 8/16") {
          iOriginal2 = i;
          continue;
        }

        // These two keys are never inserted.
        if (strAddinKey == "Patch Lib" || strAddinKey == "SP-MIDI") {
          continue;
        }

        InsertRegAddin(strAddinKey);
      }

      if (iOriginal2 != -1)
        InsertRegAddin(rgstr[iOriginal2]);
      else if (iOriginal1 != -1)
        InsertRegAddin(rgstr[iOriginal1]);
      return true;
    }


    /// <summary>
    /// Terminates every live instance before dropping the array and closing the key; does nothing
    /// if the key is not open.
    /// </summary>
    private static void CloseRegAddins() {
      if (m_regkeyAddinsLocalMachine != null) {
        int i;
        for (i = 0; i < m_cAddins; ++i) {
          if (m_rgAddins[i].inst != null) {
            m_rgAddins[i].inst.Terminate();
            m_rgAddins[i].inst = null;
          }
        }

        m_cAddins = 0;
        if (m_rgAddins != null) {
          System.Array.Clear(m_rgAddins, 0, 0);
          m_ubAddins = 0;
          m_rgAddins = null;
        }

        m_regkeyAddinsLocalMachine.Close();
        m_regkeyAddinsLocalMachine = null;
      }
    }
    /// <summary>
    /// Inserts an entry in name order, keeping m_rgAddins sorted by String.Compare; a name already
    /// present is ignored.
    /// </summary>
    private static void InsertRegAddin(string strAddinName) {
      int iAddinIns;
      int i;
      int iFrom;
      string strDllPath = null;
      string strCopyright1 = null;
      string strVerAddin = null;
      string strSetupPrefix = null;
      int flags;

      // Stops at the first name that sorts after the new one; since the array is sorted, any
      // duplicate is met before that point.
      for (iAddinIns = 0; iAddinIns < m_cAddins; ++iAddinIns) {
        if (m_rgAddins[iAddinIns].strName == strAddinName)
          return;
        if (String.Compare(m_rgAddins[iAddinIns].strName, strAddinName) > 0)
          break;
      }

      flags = 0;

      // The result is ignored, so entries without a version are still inserted with the flags
      // read.
      GetAddinRegInfo(
          strAddinName,
          ref strCopyright1,
          ref strVerAddin,
          ref strDllPath,
          ref flags,
          ref strSetupPrefix);

      // Grows by 5 slots when full: starting from -1, the first insert makes m_ubAddins 4 and the
      // array 5 long.
      if (m_ubAddins <= m_cAddins) {
        m_ubAddins = m_ubAddins + 5;
        System.Array.Resize(ref m_rgAddins, m_ubAddins + 1);
      }
      // Create the gap by  moving all elements up 1 notch
      i = m_cAddins;
      iFrom = iAddinIns + 1;
      while (i >= iFrom) {
        m_rgAddins[i] = m_rgAddins[i - 1];
        i = i - 1;
      }

      // Only name, path and flags are written here; LoadAddin and RegisterMenusAndPages fill the
      // rest.
      m_rgAddins[iAddinIns].strName = strAddinName;
      m_rgAddins[iAddinIns].strPathDll = strDllPath;
      m_rgAddins[iAddinIns].flags = flags;

      ++m_cAddins;
    }

    /// <summary>
    /// Re-reads the accessory's registration, then, for a valid license, loads its assembly, checks
    /// the version and key token from its full name, runs VerifyVersion, and registers a synth or
    /// creates an instance; any failure sets LoadErr.
    /// </summary>
    private static void LoadAddin(int iAddin) {
      string strVer = null;
      string addinName;
      String verNeeded;
      string verSupports;
      String verBuilt;
      string urlDownload = null;
      string strSetupPrefixSav = null;
      string strDllPath = null;
      string strMsg = null;
      string verAvailable = null;
      string addinShortName = null;
      string strCopyright1 = null;
      int flags = 0;
      bool fPartOfCPack1 = false;
      int maskAcc = 0;
      string strPublicKey = null;
      string strVerAssem = null;
      bool fMatched;
      int flagsOr;
      int flagsAnd;
      string strVerProgramUpgrade;
      string strDLL;

      addinName = Name(iAddin);
      LogUtil1.LogEntryCoded(174, Environment.TickCount, addinName);

      // A false result means no version was found for this accessory.
      if (!GetAddinRegInfo(
          addinName,
          ref strCopyright1,
          ref strVer,
          ref strDllPath,
          ref flags,
          ref strSetupPrefixSav) ) {
        LogUtil1.LogEntryCoded(135, 1, addinName);
        // Without a license, a reinstall warning is shown except for one accessory, once per setup
        // prefix; with a license found, a registration alert is shown once per session.
        if ((flags & AddinMgr.ADDIN_REGFLAG_LicenseFound) == 0) {
          if (addinName != "MIDI Setup") {
            if (String.IsNullOrEmpty(strSetupPrefixSav) ||
                (m_strSetupPrefixFailed != strSetupPrefixSav)) {
              m_strSetupPrefixFailed = strSetupPrefixSav;

              ErrMgr.MsgWarning0("Error: Accessory " + addinName + " needs to be re-installed.");
            }
          }
        } else if (!m_fNoMoreRegistrationPrompts) {
          ErrMgr.MsgAlert1(204, addinName);
          m_fNoMoreRegistrationPrompts = true;
        }
      } else {
        strDLL = "";
        verNeeded = strDLL;
        verSupports = strDLL;
        verBuilt = strDLL;
        StrUtl.SplitString3(strVer, ref verNeeded, ref verSupports, ref verBuilt);

        string strSetupName = addinName;
        // The success path of GetAddinRegInfo normally sets it, but an empty value
        // in the registry leaves it null.
        if (strSetupPrefixSav != null) {
          strSetupPrefixSav = strSetupPrefixSav.ToLower();
        }
        // Bundle installs are named by their bundle in the license message.
        if (strSetupPrefixSav == (string)"works") {
          strSetupName = "Anvil Studio Works";
        }
        if (strSetupPrefixSav == (string)"cpack1") {
          strSetupName = "Combo-Accessory Pack 1";
        }

        GetAddinConstInfo(addinName, ref addinShortName, ref urlDownload, ref verAvailable, ref fPartOfCPack1, ref maskAcc);

        // An unlicensed accessory gets one warning per session and is left unloaded, without
        // LoadErr.
        if ((flags & AddinMgr.ADDIN_REGFLAG_LicenseValid) == 0) {
          if (!m_fNoMoreRegistrationPrompts) {
            ErrMgr.MsgWarning1(324, strSetupName);
            m_fNoMoreRegistrationPrompts = true;
          }
        } else {
          strMsg = "Unable to load accessory " + addinName;
          if (!String.IsNullOrEmpty(strDllPath)) {
            strMsg = strMsg + " from " + strDllPath;
          }

          bool fLoaded = true;
          try {
            m_rgAddins[iAddin].assemAddin = System.Reflection.Assembly.LoadFrom(strDllPath);
            strVerProgramUpgrade = m_rgAddins[iAddin].assemAddin.FullName;

            fMatched = true;
            // All three checks run and log separately: the full name must parse, its version must
            // equal the registry's built version, and its token must match PUBLIC_MyKey_snk.
            if (ParseAssemFullName(strVerProgramUpgrade, ref strVerAssem, ref strPublicKey) == false) {
              fMatched = false;
              LogUtil1.LogEntryCoded(139, 51316, strVerProgramUpgrade);
            }

            if (strVerAssem != verBuilt) {
              fMatched = false;
              LogUtil1.LogEntryCoded(139, 51317, strVerAssem, verBuilt);
            }

            if (!StrUtl.StrEqualInvCulture(strPublicKey, AddinMgr.PUBLIC_MyKey_snk)) {
              fMatched = false;
              LogUtil1.LogEntryCoded(139, 51318, strPublicKey);
            }

            // Any mismatch sets LoadErr; the signature warning appears only once per setup prefix
            // and only when a 2012 setup has run.
            if (!fMatched) {
              if (String.IsNullOrEmpty(strSetupPrefixSav) ||
                  (m_strSetupPrefixFailed != strSetupPrefixSav)) {
                m_strSetupPrefixFailed = strSetupPrefixSav;
                if (m_f2012VerAccSetupHasRun) {
                  ErrMgr.MsgWarning0(strMsg + ": invalid signature");
                }
              }

              flagsOr = m_rgAddins[iAddin].flags | AddinMgr.ADDIN_REGFLAG_LoadErr;
              m_rgAddins[iAddin].flags = flagsOr;
              fLoaded = false;
            }

          } catch (System.Exception e) {
            if (String.IsNullOrEmpty(strSetupPrefixSav) ||
                (m_strSetupPrefixFailed != strSetupPrefixSav)) {

              m_strSetupPrefixFailed = strSetupPrefixSav;
              // One specific HResult is logged instead of shown; otherwise the exception is shown
              // only if the DLL file exists, and a generic file message is shown only after a 2012
              // setup.
              if (e.HResult == -2146233318) {                      // x80131522
                LogUtil.LogStartAssemblyLoadErr(addinName, strDllPath);
              } else if (!String.IsNullOrEmpty(strDllPath) && BaseFileUtil.FileExists(strDllPath)) {
                ErrMgr.ShowExceptionUlc(8210, e, strMsg);
              } else if (AddinMgr.m_f2012VerAccSetupHasRun) {
                ErrMgr.MsgIfHresult1(-2147024894, strMsg);
              }
            }

            flagsAnd = m_rgAddins[iAddin].flags | AddinMgr.ADDIN_REGFLAG_LoadErr;
            m_rgAddins[iAddin].flags = flagsAnd;
            fLoaded = false;
          }

          if (fLoaded) {
            bool fShowMsg = (!m_fReportedAddinStale);
            // A failed version check sets LoadErr; synth accessories are registered with SynthMgr
            // instead of instantiated; tool accessories get neither.
            if (!VerifyVersion(strVer, addinName, fShowMsg)) {
              int flagsOr2 = m_rgAddins[iAddin].flags | AddinMgr.ADDIN_REGFLAG_LoadErr;
              m_rgAddins[iAddin].flags = flagsOr2;
            } else if ((flags & AddinMgr.ADDIN_REGFLAG_Synth) != 0) {
              SynthMgr.SynthRegister(addinName, "", iAddin, flags);
            } else if ((flags & AddinMgr.ADDIN_REGFLAG_Tool) == 0) {
              m_rgAddins[iAddin].inst = CreateAddinInstance(iAddin, typeof(IAddin));
            }
          }
        }
      }

      // Records the prefix of any accessory left with a load error, so PromptAnvilStudioUpgrade
      // will run its check at startup.
      if ((m_rgAddins[iAddin].flags & AddinMgr.ADDIN_REGFLAG_LoadErr) != 0) {
        if (String.IsNullOrEmpty(strSetupPrefixSav) ||
            (m_strSetupPrefixFailed != strSetupPrefixSav)) {

          m_strSetupPrefixFailed = strSetupPrefixSav;
        }
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool VerifyVersion(string strVerAddin, string addinName, [MarshalAs(UnmanagedType.U1)] bool fShowMsg) {
      string verBuilt;
      string verNeeded;
      string verSupports;
      string verLatest = null;

      string urlDownload = null;
      bool fReady;
      String strMsg;

      fReady = false;
      verNeeded = "";
      verSupports = "";
      verBuilt = "";

      // An unsplittable version string fails at once.
      if (!StrUtl.SplitString3(strVerAddin, ref verNeeded, ref verSupports, ref verBuilt)) {
        if (fShowMsg) {
          ErrMgr.MsgAlert2(260, addinName, verNeeded);
          m_fReportedAddinStale = true;
        }
        return fReady;
      }

      // A host older than the needed version fails; without fShowMsg, failures return before the
      // upgrade check.
      if (String.Compare(MDI.AppVersion(), verNeeded) < 0) {
        if (!fShowMsg)
          return fReady;

        ErrMgr.MsgAlert2(259, addinName, verNeeded);
      } else if (String.Compare(verBuilt, "2012.02.02") < 0) {
        if (!fShowMsg)
          return fReady;

        if (AddinMgr.m_f2012VerAccSetupHasRun) {
          strMsg = "The version of accessory " + addinName +
              " you are using is not compatible with your new version of Anvil Studio.\r\n" +
              "You can upgrade for free by selecting the menu View / Upgrade Anvil Studio.\r\n";

          // Accessories built before "2011.01.01" also get instructions for a new registration
          // key.
          if (String.Compare(verBuilt, "2011.01.01") < 0) {
            strMsg = strMsg + "\r\nPlease email us at " + AsK.G_STR_EMAIL + " to " +
                "receive a free updated registration key for this accessory.";
          }
          ErrMgr.MsgWarning0(strMsg);
          m_fReportedAddinStale = true;
        }
      } else {
        fReady = true;
      }


      // The upgrade notice needs write access and a newer table version; it is skipped when
      // SZ_UpgradeNotified already holds that version or later.
      if (fShowMsg && RegUtil.GotWriteAccessToLocalMachine() && (addinName != "Multi-Audio 4/8") &&
          IsUpgradeAvailable(addinName, verBuilt, ref verLatest, ref urlDownload)) {

        string strAlreadyNotified = RegUtilAs.GetRegSetting(AddinMgr.SZ_UpgradeNotified);
        if ((strAlreadyNotified != (string)null) && (String.Compare(strAlreadyNotified, verLatest) >= 0)) {
          return fReady;
        }
        ErrMgr.MsgAlert0(RsrcUtl.StringRsrc1(261, addinName));
        m_fReportedAddinStale = true;

        RegUtilAs.SetRegSetting(AddinMgr.SZ_UpgradeNotified, verLatest);
      }

      return fReady;
    }

    /// <summary>
    /// Gives year times 12 plus month for a "yyyy.mm.dd" string: "2012.03.01" gives 24144 + 3 =
    /// 24147. A string without a dot gives 0.
    /// </summary>
    private static int MonthsVer(string ver) {
      int iDot = ver.IndexOf('.');
      if (iDot > 0) {
        int year = System.Convert.ToInt32(ver.Substring(0, iDot));
        string strRest = ver.Substring(ver.Length - iDot - 1);
        iDot = strRest.IndexOf('.');
        if (iDot > 0) {
          return System.Convert.ToInt32(strRest.Substring(0, iDot)) + year * 12;
        }
      }
      return 0;
    }

    /// <summary>
    /// Reads the registered user name from the "u1" value of the open addins key.
    /// </summary>
    private static string StrRegUsername() {
      return (string)RegUtil.RegGetPropValueString(m_regkeyAddinsLocalMachine,
          "u1");

    }

    /// <summary>
    /// True when the built version sorts before the table version: built "2012.02.15" against
    /// "2012.03.01" gives true and sets urlDownload.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsUpgradeAvailable(
        string addinName,
        string verBuilt,
        ref string verAvailable,
        ref string urlDownload) {
      string strAddinShortName = null;
      string strUrl = null;

      int maskAcc = 0;
      bool fInclude1Work = false;

      if (GetAddinConstInfo(addinName, ref strAddinShortName, ref strUrl, ref verAvailable, ref fInclude1Work, ref maskAcc)
          && String.Compare(verBuilt, verAvailable) < 0) {
        urlDownload = strUrl;
        return true;
      }

      return false;
    }


    [return: MarshalAs(UnmanagedType.U1)]
    private static bool AddinIsPartOfPackage(String addinName, string strSetupPrefix) {

      bool fIncludesMidiPorts = false;
      int maskAcc = 0;

      string strVerLatest = null;
      string strAddinNameLatest = null;
      string urlDownload = null;

      if (GetAddinConstInfo(addinName, ref strAddinNameLatest, ref urlDownload, ref strVerLatest, ref fIncludesMidiPorts, ref maskAcc)) {
        if (string.Compare(strSetupPrefix, "works", true) == 0) {
          return true;
        }

        if (string.Compare(strSetupPrefix, "cpack1", true) == 0) {
          return fIncludesMidiPorts;
        }
      }

      return false;
    }

    private static string m_strHexSigPrefix;

    /// <summary>
    /// Sorted by name, with length m_ubAddins + 1; only the first m_cAddins entries are valid.
    /// </summary>
    private static AddinMgr.AddinType[] m_rgAddins = null;

    private static int m_cAddins = 0;

    // Upper limit index for current growable array
    private static int m_ubAddins = -1;

    /// <summary>
    /// Kept open from OpenRegAddins to CloseRegAddins; GetAddinRegInfo, StrRegUsername and
    /// BuildAccessoryPage read through it.
    /// </summary>
    private static RegistryKey m_regkeyAddinsLocalMachine;

    // Transition variables
    private static int m_iState = AddinMgr.ADDINS_STATE_Closed;
    /// <summary>
    /// Index of the accessory registering its menus, or -1 outside RegisterMenusAndPages.
    /// </summary>
    private static int m_iAddinRegCur = -1;

    private static int m_maskAccDisable = 0;

  }
}
