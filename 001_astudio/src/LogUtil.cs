/*
 * Provides the application's diagnostic log, which runs in one of two modes that share static
 * state. One mode writes to a disk file opened by LogOpen; the other, used before any file exists,
 * keeps a 2001-slot in-memory ring buffer that LogOpen enables when given an empty path.
 * LogEntryFlush is the single write path: it prefers the file and otherwise stores into the ring,
 * and LogOpen replays the ring into a newly opened file. LogClose ends both modes. The remaining
 * methods build entries from registry trees, assembly and DLL versions, exceptions and UI state,
 * and LogUtil1 adds coded entries that are written only while a file is open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using AsBase;

namespace astudio
{
	#region LogUtil classes etc...
	public sealed partial class LogUtil
		{
		/// <summary>
		/// The LOGDLL flags share one int with an indent count: the low 12 bits (mask 0xFFF) hold
		/// the number of indentation spaces for LogDllVersion, and the higher bits select path
		/// lookup and not-found reporting.
		/// </summary>
		public static int LOGDLL_ShouldNotBeFound   = 0x00008000;
		public static int LOGDLL_OkIfNotFound       = 0x00004000;
		public static int LOGDLL_Private            = 0x00002000;
		public static int LOGDLL_cSpacesIndent      = 0x00000FFF;

		/// <summary>
		/// Flags for LogRegDefaultValue: LOGREG_LocalMachine reads from HKEY_LOCAL_MACHINE instead
		/// of HKEY_CLASSES_ROOT, and LOGREG_Exists appends whether the value names an existing
		/// file.
		/// </summary>
		public static int LOGREG_Exists             = 0x00000001;
		public static int LOGREG_LocalMachine       = 0x00000002;

		#region member data
		static private StreamWriter m_strmLog = null;
		static private bool     m_fFlush;
		static string           m_pathLog;

		/// <summary>
		/// UB_RGLOG is the highest valid index of m_rgLog, which is allocated with 2001 slots;
		/// m_iLogNext is the slot the next memory entry overwrites, so once the ring is full it
		/// keeps the latest 2001 messages.
		/// </summary>
		static int              UB_RGLOG = 2000;
		static private String[] m_rgLog;
		static int              m_iLogNext;

		#endregion member data

		// Opens file for loggging purposes
		public static bool LogOpen(string strPath, string strHdr, bool fFlush)
			{
			// Returns false if a file is already open. An empty path only resets or allocates the
			// memory ring and returns true. Otherwise the file is created,
			// Profile.LogHeaderCallback is called, strHdr is written, and any buffered memory
			// entries are replayed before fFlush takes effect.
			int i;
			SystemException exc = null;
			if (m_strmLog != null)
				{
				ErrMgr.DebugAssertFalseUlc(733);
				return false;
				}

			if (String.IsNullOrEmpty(strPath))
				{
				// They're closing it out
				if (m_strmLog != null)
					{
					ErrMgr.DebugAssertFalseUlc(734);
					LogClose(false);
					}

				// Leave in-memory logging active.
				m_iLogNext = 0;
				if (m_rgLog == null)
					{
					m_rgLog = new String[2001];
					}

				return true;
				}

			// Note whether we want to write to memory vs. straight to file.
			bool fWriteToMemoryFlagged;
			// Captured before the file opens, because once m_strmLog is set LogEntryFlush no
			// longer writes to the ring.
			fWriteToMemoryFlagged = (m_rgLog == null) ? false : true;

			// Still here?  Then we should open the log file in question...
			try
				{
				m_strmLog = File.CreateText(strPath);
				}
			catch (SystemException ex)
				{
				exc = ex;
				ErrMgr.MsgWarning0("Unable to create file: " + strPath + "\r\n" +
								  ErrMgr.StrOfException(exc));
				// On failure m_strmLog stays null, so memory logging, if enabled, continues.
				return false;
				}

			Profile.LogHeaderCallback();

			if ( ! String.IsNullOrEmpty(strHdr))
				{
				// The header uses the flush setting left from before this call, since m_fFlush is
				// assigned only at the end.
				LogEntryFlush(strHdr, m_fFlush);
				}

			// Save the path name for launching a text-viewer if we hit
			// an exceptional condition in code.
			m_pathLog = strPath;

			// Replay starts at m_iLogNext, which is the oldest slot once the ring has wrapped, and
			// walks forward, wrapping from 2000 to 0, until it returns there. Entries therefore
			// come out oldest first, and empty slots are skipped. Flushing is held off during the
			// dump.
			if (fWriteToMemoryFlagged)
				{
				// Helpful to be able to turn this off during the testing stage, when
				// logging gets to be so huge...
				m_fFlush = false;
				//
				// Dump any earlier log records accumulated in memory...
				i = m_iLogNext;
				do
					{
					if ( ! String.IsNullOrEmpty(m_rgLog[i]))
						{
						LogEntryFlush(m_rgLog[i], false);
						}

					i++;
					if (i > UB_RGLOG)
						{
						i = 0;
						}
					}
				while (i != m_iLogNext);
				}

			// Finally!
			m_fFlush = fFlush;

			return true;
			} // End of LogOpen()


		// Closes out the file
		public static void LogClose(bool fLaunchNotepad)
			{
			// Closes the file, if any, and optionally opens it in Notepad using the path saved by
			// LogOpen. The path is quoted so that a path with spaces passes as one argument.
			// Errors from closing or launching are swallowed. The memory ring is dropped in every
			// case, so IsLoggingActive is false afterwards.
			Process proc = null;

			if (m_strmLog != null)
				{
				try
					{
					// If we were writing to disk...
					m_strmLog.Close();
					m_strmLog = null;

					// After having closed the file, launch Notepad
					// to display it.
					if (fLaunchNotepad)
						{
						proc = new Process();
						proc.StartInfo.FileName        = "Notepad.exe";
						proc.StartInfo.Arguments       = "\"" + m_pathLog + "\"";
						proc.StartInfo.Verb            = "Open";
						proc.StartInfo.WindowStyle     = ProcessWindowStyle.Normal;
						
						proc.Start();
						}
					}
				catch (SystemException)
					{
					// Ignore it
					}
				}

			// If we were writing to memory...
			m_rgLog = null;

			} // End of LogClose()


		/// <summary>
		/// Writes with the default flush setting chosen in LogOpen.
		/// </summary>
		public static void LogEntry(string strMsg)
			{
			LogEntryFlush(strMsg, m_fFlush);
			}

		/// <summary>
		/// The file wins whenever it is open; the ring receives messages only while no file is
		/// open, and with neither active the message is dropped. File write errors are caught, so
		/// they do not reach callers.
		/// </summary>
		public static void LogEntryFlush(string strMsg, bool fFlush)
			{
			if (m_strmLog != null &&
				! String.IsNullOrEmpty(strMsg))
				{
				try
					{
					m_strmLog.WriteLine(strMsg);
					if (fFlush)
						{
						LogFlush();
						}
					}
				catch (SystemException)
					{
					// Just ignore them
					}
				}
			else
				{
				// Memory logging assumed...
				if (m_rgLog != null)
					{
					// Example: with m_iLogNext at 2000 the message fills the last slot and the
					// index wraps to 0, where the next message overwrites the oldest entry.
					m_rgLog[m_iLogNext] = strMsg;
					m_iLogNext++;
					// Wrap around?
					if (m_iLogNext > UB_RGLOG)
						{
						m_iLogNext = 0;
						}
					}
				}

			} // End of LogEntry()


		/// <summary>
		/// Makes at most two Flush attempts and stops at the first that succeeds; failures are
		/// discarded and nothing is reported.
		/// </summary>
		public static void LogFlush()
			{
			Exception exc;
			if (m_strmLog != null)
				{
				int i;
				for (i = 0; i < 2; i++)
					{
					try
						{
						// if we were writing to disk...
						m_strmLog.Flush();
						break;
						}
					catch (Exception e)
						{
						exc = e;
						exc.ToString();
						// Just IGNORE this!!!
						}
					}
				}


			} // End of LogFlush()

		// For the purpose of dumping a log to file within the exception dialog
		public static bool IsLoggingToFile()
			{
			return (m_strmLog != null) ? true : false;
			}


		// We can do memory or disk-file logging
		public static bool IsLoggingActive()
			{
			return (m_strmLog != null || m_rgLog != null) ? true : false;
			}

		public static void LogWindowsVersion()
			{
			// Logged only while a file is open, so this line is never captured in the memory ring.
			if (m_strmLog != null)
				{
				LogEntryFlush("Windows platform:" + FileVer.StrOsVersion(), m_fFlush);
				}
			}


		public static void LogRegTree1(Microsoft.Win32.RegistryKey regkeyRoot, 
									   string strSubkey)
			{
			string strT;
			Microsoft.Win32.RegistryKey regkey = null;
			strT = null;

			// Opens the subkey and dumps it at level 1 under a label made of the root's name plus
			// the subkey path. A missing key logs nothing, and errors become a single log entry.
			try
				{
				regkey = RegUtil.RegOpenOrCreateKey(regkeyRoot, strSubkey, false, false);
				if (regkey != null)
					{
					strT = regkeyRoot.ToString();

					strT = strT + "\\" + strSubkey;
					LogRegTree(regkey, strT, 1);

					regkey.Close();
					}
				}
			catch (Exception ex)
				{
				LogEntryFlush("LogRegTree1 err: " + ex.ToString(), 
							  m_fFlush);
				}

			} // End of LogRegTree1()

		
		public static void LogRegTree(Microsoft.Win32.RegistryKey regkey,
									  string strLabel, int iLevel)
			{
			string[] rgSubKeys;
			int i;
			string[] rgNames;
			int iMax;
			int iMin;
			int j;
			string strValue;
			string strPropertyName;

			string strPathInfo = null;
			string strT;
			strT = null;

			// Recursively logs a key. With no values, only the label is written, indented by
			// iLevel spaces. Otherwise the first value shares the label line as "label:
			// name=value", later values are indented by iLevel + 1, and subkeys recurse at iLevel
			// + 2. If strLabel is empty, the first value is formatted like the later ones.
			rgNames = regkey.GetValueNames();
			iMin = rgNames.GetLowerBound(0);
			iMax = rgNames.GetUpperBound(0);
			if (iMax < iMin)
				{
				// No values in this key
				LogEntryFlush(new String(' ', iLevel) + strLabel + ":", 
							  m_fFlush);
				}
			else
				{
				for (j = iMin; j <= iMax; j++)
					{
					strValue = RegUtil.RegGetPropValueString(regkey, 
															  rgNames[j]);

					// Long values are cut to 90 characters plus "...", which keeps each log line
					// bounded.
					if (strValue.Length > 90)
						{
						strValue = strValue.Substring(0, 90) + "...";
						}

					strPropertyName = rgNames[j];
					if (strPropertyName == "u2" ||
						strPropertyName == "u3")
						{
						// Since these start with a real start-time, and not
						// zero, best to pad after the 8th number.  Ick.  Done.
						strValue = StrUtl.Left(strValue, 8);
						}

					// All values
					if (j == iMin && ! String.IsNullOrEmpty(strLabel))
						{
						if ( ! String.IsNullOrEmpty(strValue))
							{
							strPropertyName += "=" + strValue;
							}

						LogEntryFlush(new String(' ', iLevel) + strLabel + ": " + 
									  strPropertyName,
									  m_fFlush);
						}
					else
						{
						LogEntryFlush(new String(' ', iLevel + 1) + strPropertyName + 
									  "=" + strValue,
									  m_fFlush);
						}




					// A ProgID value is resolved through RegUtil.IsProgIdInstalled. On success its
					// file is logged by LogDllVersion with iLevel + 1 as flags, which that method
					// reads as the indent count; otherwise the text returned in strT is logged.
					if (rgNames[j] == "ProgID")
						{
						if (RegUtil.IsProgIdInstalled(strValue, ref strT, ref strPathInfo))
							{
							LogDllVersion(strPathInfo, iLevel + 1);
							}
						else
							{
							LogEntryFlush(new String(' ', iLevel + 1) + strT,
										  m_fFlush);
							}
						}
					} // End of each value for this regkey
				}

			rgSubKeys = regkey.GetSubKeyNames();
			for (i = rgSubKeys.GetLowerBound(0); i <= rgSubKeys.GetUpperBound(0); i++)
				{
				// Empty subkey names are skipped, and children that cannot be opened are logged by
				// name only. Each opened child is closed after its subtree is written.
				if (! String.IsNullOrEmpty(rgSubKeys[i]))
					{
					// And then an interesting part!
					Microsoft.Win32.RegistryKey regkeyChild = 
						RegUtil.RegOpenOrCreateKey(regkey, rgSubKeys[i], false, false);
					if (regkeyChild != null)
						{
						LogRegTree(regkeyChild, rgSubKeys[i], 
										 iLevel + 2);
						regkeyChild.Close();
						}
					else
						{
						LogEntryFlush(new String(' ', iLevel + 1) + rgSubKeys[i], 
									  m_fFlush);
						}
					}
				}
			}  // End of LogRegTree()

		
		public static void LogRegDefaultValue(string strLabel, string strSubkey, 
				ref string strValResult, int flags)
			{
			Microsoft.Win32.RegistryKey regkeyRoot;

			if ((flags & LogUtil.LOGREG_LocalMachine) != 0)
				{
				regkeyRoot = Microsoft.Win32.Registry.LocalMachine;
				}
			else
				{
				regkeyRoot = Microsoft.Win32.Registry.ClassesRoot;
				}

			// A common starting point...
			strValResult = "";
			Microsoft.Win32.RegistryKey regkey;

			regkey = RegUtil.RegOpenOrCreateKey(regkeyRoot, strSubkey, false, false);
			if (regkey != null)
				{
				string strValue;
				string strDisplay;
				strValue = RegUtil.RegGetPropValueString(regkey, "");
				strValResult = strValue;
				if (strValue != null)
					{
					strDisplay = strLabel + strValResult;

					if ((flags & LogUtil.LOGREG_Exists) != 0)
						{
						strDisplay += " Exists:" + Convert.ToString(
								BaseFileUtil.FileExists(strValResult));
						}
						

					LogEntryFlush(strDisplay, m_fFlush);
					}

				regkey.Close();
				}
			}  // End of LogRegDefaultValue()


		public static void LogAssembly(string filename, int flags)
			{
			try
				{
				Assembly assem = null;

				// A null filename means the executing assembly. Otherwise a name containing a
				// backslash is taken as a path, and a bare name is looked up in the Windows system
				// directory, or in the application directory when LOGDLL_Private is set. A missing
				// file leaves assem null.
				if (filename == null)
					{
					// Us
					assem = Assembly.GetExecutingAssembly();
					}
				else
					{
					string strPath;

					if (filename.IndexOf("\\") >= 0)
						{
						// Include directory in filename
						strPath = filename;
						}
					else if ((flags & LOGDLL_Private) == 0)
						{
						strPath = RegUtil.GetWindowsSysDir() + filename;
						}
					else
						{
						strPath = ShellUtil.AppPath() + filename;
						}

					if (BaseFileUtil.FileExists(strPath))
						{
						assem = Assembly.LoadFrom(strPath);
						}
					}

				if (assem != null)
					{
					AssemblyName an = assem.GetName();

					LogEntry(an.Name + " " +
							RegUtil.VerString(an.Version.Major,
											  an.Version.Minor,
											  an.Version.Build));
					// After the line with the name and major.minor.build version, the loaded
					// location replaces filename so that LogDllVersion reports the actual file.
					// For a file that was not found, the original name is passed on and reported
					// as not found unless flags suppress it.
					filename = assem.Location;
					}

				if (filename != null)
					{
					LogDllVersion(filename, flags);
					}
				}
			catch (Exception ex)
				{
				LogExceptionUlc(5821, ex, null);
				}

			} // End of LogAssembly()


		public static void LogDllVersion(string filename, int flags)
			{
			string strPathInfo = null;
			string strT = null;
			System.IO.FileInfo fileInfo = null;

			// Example: flags of LOGDLL_Private | 3 (0x2003) give an indent of 3 and resolve a bare
			// name against the application directory.
			int iIndent = flags & LOGDLL_cSpacesIndent;

			try
				{
				if (filename.IndexOf("\\") >= 0)
					{
					// Include directory in filename
					strPathInfo = filename;
					}
				else if ((flags & LOGDLL_Private) == 0)
					{
					strPathInfo = RegUtil.GetWindowsSysDir() + filename;
					}
				else
					{
					strPathInfo = ShellUtil.AppPath() + filename;
					}

				//
				strT = new String(' ', iIndent) + strPathInfo;

				// An existing file produces two entries: first the path with its version text from
				// GetFileVersionEntire, then its size, creation date and creation time in UTC. The
				// second entry is skipped if FileInfo throws.
				if (BaseFileUtil.FileExists(strPathInfo))
					{
					if ((flags & LOGDLL_ShouldNotBeFound) != 0)
						{
						strT += ",  (SHOULD NOT EXIST)";
						}

					LogEntry(strT + FileVer.GetFileVersionEntire(strPathInfo));

					try
						{
						fileInfo = new System.IO.FileInfo(strPathInfo);
						LogEntry(fileInfo.Length + 
							"," + fileInfo.CreationTimeUtc.ToShortDateString() +
							"," + fileInfo.CreationTimeUtc.ToShortTimeString());
						}
					catch (Exception)
						{
						// Ignore it
						}
					}
				else
					{
					// A missing file is reported only when neither LOGDLL_ShouldNotBeFound nor
					// LOGDLL_OkIfNotFound is set.
					if ((flags & (LOGDLL_ShouldNotBeFound | LOGDLL_OkIfNotFound)) == 0)
						{
						LogEntry(strT + "(NOT FOUND)");
						}
					}
				}
			catch (Exception ex)
				{
				LogEntryFlush(new String(' ', iIndent) + "LogDllVersion err: " + ex.ToString(), 
							  m_fFlush);
				}
			} // End of LogDllVersion()

		#region Process etc..
		public static void LogProcessInfo(System.Diagnostics.Process proc)
			{
			if (m_strmLog != null)
			    {
				// Coded entry 156 records the file name, arguments and verb of the start info; it
				// is skipped unless a file is open.
				LogUtil1.LogEntryCoded(156, 
										proc.StartInfo.FileName,
										proc.StartInfo.Arguments,
										proc.StartInfo.Verb);
				}
			}
		#endregion Process etc..


		public static string HexErr(string Msg, int dwErr)
			{
			string strRet;
			// Example: HexErr("open", 5) returns " Error in open: Access denied"; codes other than
			// 2 and 5 are shown through StrUtl.HexStr.
			if (dwErr == 2)
				{
				strRet = ("Not found");
				}
			else if (dwErr == 5)
				{
				strRet = ("Access denied");
				}
			else
				{
				strRet = StrUtl.HexStr(dwErr);
				}

			return " Error in " + Msg + ": " + strRet;
			} // End of HexErr()

		
		public static bool FoundRequiredClass(string strClassId)
			{
			string strT = null;
			Microsoft.Win32.RegistryKey regkey = null;
			bool fRet = false;
			// Reads the default value of HKEY_CLASSES_ROOT\CLSID\{id}\InprocServer32 and returns
			// true if that value names an existing file, either as given or appended to the
			// Windows system directory. A missing key or value returns false.
			regkey = RegUtil.RegOpenOrCreateKey(Microsoft.Win32.Registry.ClassesRoot,
							"CLSID\\" + strClassId + "\\InprocServer32", false, false);
			if (regkey != null)
				{
				strT = RegUtil.RegGetPropValueString(regkey, "");
				if (strT != null)
					{
					if (BaseFileUtil.FileExists(strT))
						{
						fRet = true;
						}
					else if (BaseFileUtil.FileExists(RegUtil.GetWindowsSysDir() + strT))
						{
						fRet = true;
						}
					}

				regkey.Close();
				}

			return fRet;
			} // End of FoundRequiredClass()


		#region LogExceptionUlc
		public static void LogExceptionUlc(int lUniqueLocationInSource,
											 System.Exception ex, object vParm1)
			{
			if (m_strmLog != null)
				{
				// Access violations log only the stack trace, then dump the DXUtil and g.Core
				// state; other exceptions log their full text. Both cases use code 153 with the
				// location number and vParm1, and nothing is written without an open file.
				if (CastUtil.DerivesFrom(ex, typeof(System.AccessViolationException)))
					{
					LogUtil1.LogEntryCoded(153, lUniqueLocationInSource,
						"Memory reference error: " + ex.StackTrace, vParm1);
					DXUtil.LogExceptionState();
					g.Core.LogPlayRecState();
					}
				else
					{
					LogUtil1.LogEntryCoded(153, lUniqueLocationInSource,
						ex.ToString(), vParm1);
					}
				}
			}  // End of LogExceptionUlc()


		public static void LogExceptionUlc(int lUniqueLocationInSource,
											 System.Exception ex)
			{
			LogExceptionUlc(lUniqueLocationInSource, ex, null);
			}  // End of LogExceptionUlc()

		#endregion LogExceptionUlc

		public static void LogAllLoadedAssemblies()
			{
			int k;
			Assembly[] rgAssem = System.AppDomain.CurrentDomain.GetAssemblies();
			for (k = 0; k < rgAssem.Length; k++)
				{
				AssemblyName an = rgAssem[k].GetName();
				LogAssemName("", an);
				}

			}  // End of LogAllLoadedAssemblies()

		public static void LogStartAssemblyLoadErr(string strAddinName, string strPathDll)
			{
			System.Reflection.ReflectionTypeLoadException ex = null;
			int i;

			bool fWasLoggingActive;
			// Captured before Profile.LogStart so that, if logging had been active,
			// Profile.LogStart("") is called again after the report is closed.
			fWasLoggingActive = Profile.IsLoggingActive();

			Assembly assem = null;
			bool fRet = false;
			Type[] rgtype = null;

			Profile.LogStart("Error while loading: " + strPathDll,
				 "\r\nWe will reply with a solution.");

			// And log it
			LogEntryFlush("Error while loading: " + strPathDll, m_fFlush);
			// Try to give advice
			try
				{
				assem = Assembly.ReflectionOnlyLoadFrom(strPathDll);

				// If no reference mismatch is found, GetTypes is tried. A
				// ReflectionTypeLoadException from it has each of its loader exceptions logged,
				// and any other exception is ignored.
				fRet = SearchForAssemblyMismatch(assem);
				if ( ! fRet)
					{
					rgtype = assem.GetTypes();
					}
				}
			catch (System.Reflection.ReflectionTypeLoadException ex1)
				{
				ex = ex1;
				LogExceptionUlc(8229, ex);
				for (i = 0; i < ex.LoaderExceptions.Length; i++)
					{
					LogEntryFlush(ex.LoaderExceptions[i].ToString(), m_fFlush);
					}
				}
			catch (Exception)
				{
				}

			// The user's answer to the prompt decides whether the closed report opens in Notepad.
			LogClose(ErrMgr.MsgPromptStr("Unable to load accessory " + strAddinName + 
					".\r\nDo you want to see a diagnostic report?",
					MessageBoxButtons.YesNo) == DialogResult.Yes ? true : false);

			if (fWasLoggingActive)
				{
				Profile.LogStart("");
				}

			} // End of LogStartAssemblyLoadErr()




		public static bool SearchForAssemblyMismatch(Assembly assem)
			{
			bool fRet = false;
			AssemblyName[] rgRefAssemName;
			AssemblyName an;
			Assembly[] rgAssem;
			AssemblyName an1;

			int i;
			int j;

			// We need to assume this may change over the years...
			try
				{
				rgRefAssemName = assem.GetReferencedAssemblies();

				rgAssem = System.AppDomain.CurrentDomain.GetAssemblies();

				// Each referenced assembly is matched by simple name against the loaded
				// assemblies. The first name match is compared by full name, which covers version,
				// culture and public key token, and a difference logs both names. A reference with
				// no name match is logged as unresolved. Any such finding returns true, and an
				// exception ends the search and returns what was found so far.
				for (j = 0; j < rgRefAssemName.Length; j++)
					{
					an = rgRefAssemName[j];
					bool fFound = false;

					for (i = 0; i < rgAssem.Length; i++)
						{
						an1 = rgAssem[i].GetName();

						if (an.Name == an1.Name)
							{
							// Names match...
							// Version mismatch?
							if (an.FullName != an1.FullName)
								{
								LogAssemName("Ref to:    ", an);
								LogAssemName("but found: ", an1);

								fRet = true;
								}

							fFound = true;
							break;
							}
						}

					if ( ! fFound)
						{
						// Get-here means it's not there at all!?
						LogAssemName("Could not resolve ref to: ", an);

						fRet = true;
						}
					}
				}
			catch (Exception)
				{
				}

			return fRet;
			} // End of SearchForAssemblyMismatch()


		public static void LogAssemName(string strPrefix, AssemblyName assemName)
			{
			LogEntryFlush(strPrefix + assemName.FullName + ", arch=" +
						  assemName.ProcessorArchitecture.ToString(), m_fFlush);
			}

		}  // End of class LogUtil
#endregion LogUtil

	#region LogUtil1
	public sealed partial class LogUtil1
		{
		#region m_lMachineSpeed
		/// <summary>
		/// Cached result of MachineSpeed; 0 means not yet measured.
		/// </summary>
		public static int m_lMachineSpeed;
		#endregion m_lMachineSpeed

		public static void LogActiveFormAndCtrl()
			{
			string strT;
			Form frm;

			if (LogUtil.IsLoggingToFile())
				{
				strT = "Active: ";

				// Walks from the active form into its active control, and continues only when that
				// control is itself a Form; the cast throws for any other control, and the catch
				// ends the walk. Example: an active form Main with a focused TextBox named Edit
				// logs "Active: Main:Edit:".
				for (frm = Form.ActiveForm; frm != null; )
					{
					strT += frm.Name + ":";

					System.Windows.Forms.Control ctrl;

					ctrl = frm.ActiveControl;
					frm = null;
					if (ctrl != null)
						{
						strT += ctrl.Name + ":";

						try
							{
							frm = (Form) ctrl;
							}
						catch (System.Exception)
							{
							frm = null;
							}
						}
					}

				LogUtil.LogEntry(strT);
				}
			}  // End of LogActiveFormAndCtrl()


		public static void LogActiveControlClick()
			{
			Control ctrl = UiCtrl.ActiveControl();
			if (LogUtil.IsLoggingToFile() &&
				ctrl != null)
				{
				LogUtil.LogEntry(((System.ComponentModel.Component)ctrl).ToString());
				}

			} // End of LogActiveControlClick()


		public static void LogControlClick(Control ctrl)
			{
			if (LogUtil.IsLoggingToFile() &&
				ctrl != null)
				{
				LogUtil.LogEntry(ctrl.ToString());
				}

			} // End of LogControlClick()

		public static void LogControlClick1(Control ctrl, bool va1)
			{
			if (LogUtil.IsLoggingToFile() &&
				ctrl != null)
				{
				// Convert.ToString appends the boolean as True or False.
				LogUtil.LogEntry(ctrl.ToString() + ", " +
									Convert.ToString(va1));
				}
			}  // End of LogControlClick1()


		public static void LogMachineSpeed()
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogEntryCoded(65, 
							  LogUtil1.MachineSpeed());
				}
			} // End of LogMachineSpeed()

		public static int MachineSpeed()
			{
			// Return a unitless estimate of the machine's speed.

			int iInterval;
			int iCount;
			int TickOld;

			// Measures once and caches the result. The first wait aligns the count to a fresh
			// tick, so it starts at a tick boundary; the loop then counts iterations until
			// TickCount advances by at least 1 or the count passes 8388607.
			if (m_lMachineSpeed == 0)
				{
				// Force it to the beginning of the Environment.TickCount
				TickOld = System.Environment.TickCount;
				while (TickOld == System.Environment.TickCount)
					{
					// Just waiting for a different value...
					}

				iCount = 0;
 

				TickOld = System.Environment.TickCount;
				do
					{
					iInterval = System.Environment.TickCount - TickOld;
					// A negative interval means TickCount wrapped past Int32.MaxValue, so the
					// timing restarts with the count at zero.
					if (iInterval < 0)
						{
						TickOld = System.Environment.TickCount;
						iCount = 0;
						}

					if (iInterval >= 1 ||
						iCount > 8388607 /* 0x7fffff */)
						{
						break;
						}

					iCount++;
					} while (true); // Break detects termination conditions

				if (iInterval <= 0)
					{
					// Avoid divide by zeros...
					iInterval = 1;
					}

				// Example: 150000 iterations over a 15-tick interval give 150000 * 5.8 / 15 =
				// 58000. A result of 0 is not cached, so the next call measures again.
				m_lMachineSpeed = (int) (iCount * 5.8 / iInterval);
				}

			return m_lMachineSpeed;
			} // End of MachineSpeed()

		#region LogEntryCoded
		/// <summary>
		/// Every overload writes only while a file is open. Each formats "#1" directly followed by
		/// the code, then each parameter after ", ", and Convert.ToString turns a null parameter
		/// into an empty string. Example: code 65 with 58000 gives "#165, 58000".
		/// </summary>
		public static void LogEntryCoded(int iCode,
										 object vParm1,
										 object vParm2,
										 object vParm3,
										 object vParm4,
										 object vParm5,
										 object vParm6,
										 object vParm7)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode) + ", " +
									Convert.ToString(vParm1)     + ", " +
									Convert.ToString(vParm2)     + ", " +
									Convert.ToString(vParm3)     + ", " +
									Convert.ToString(vParm4)     + ", " +
									Convert.ToString(vParm5)     + ", " +
									Convert.ToString(vParm6)     + ", " +
									Convert.ToString(vParm7)
									);
				}
			} // End of LogEntryCoded()


		public static void LogEntryCoded(int iCode,
										 object vParm1,
										 object vParm2,
										 object vParm3,
										 object vParm4,
										 object vParm5,
										 object vParm6)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode) + ", " +
									Convert.ToString(vParm1)     + ", " +
									Convert.ToString(vParm2)     + ", " +
									Convert.ToString(vParm3)     + ", " +
									Convert.ToString(vParm4)     + ", " +
									Convert.ToString(vParm5)     + ", " +
									Convert.ToString(vParm6)
									);
				}
			} // End of LogEntryCoded()


		public static void LogEntryCoded(int iCode,
										 object vParm1,
										 object vParm2,
										 object vParm3,
										 object vParm4,
										 object vParm5)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode) + ", " +
									Convert.ToString(vParm1)     + ", " +
									Convert.ToString(vParm2)     + ", " +
									Convert.ToString(vParm3)     + ", " +
									Convert.ToString(vParm4)     + ", " +
									Convert.ToString(vParm5)
									);
				}
			}  // End of LogEntryCoded()


		public static void LogEntryCoded(int iCode, 
										 object vParm1,
										 object vParm2,
										 object vParm3,
										 object vParm4)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode) + ", " +
									Convert.ToString(vParm1)     + ", " +
									Convert.ToString(vParm2)     + ", " +
									Convert.ToString(vParm3)     + ", " +
									Convert.ToString(vParm4)
									);
				}
			}  // End of LogEntryCoded()


		public static void LogEntryCoded(int iCode,
										 object vParm1,
										 object vParm2,
										 object vParm3)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode) + ", " + 
											Convert.ToString(vParm1) + ", " +
											Convert.ToString(vParm2) + ", " +
											Convert.ToString(vParm3)
											);
				}
			}  // End of LogEntryCoded()


		public static void LogEntryCoded(int iCode, 
										 object vParm1,
										 object vParm2)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode) + ", " + 
										Convert.ToString(vParm1) + ", " +
										Convert.ToString(vParm2)
										);
				}
			}  // End of LogEntryCoded()


		public static void LogEntryCoded(int iCode, 
										 object vParm1)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode) + ", " + 
											Convert.ToString(vParm1)
											);
				}
			}  // End of LogEntryCoded()


		public static void LogEntryCoded(int iCode)
			{
			if (LogUtil.IsLoggingToFile())
				{
				LogUtil.LogEntry("#1" + Convert.ToString(iCode));
				}
			}  // End of LogEntryCoded()

		#endregion LogEntryCoded
		}  // End of class LogUtil1
#endregion LogUtil1
}
