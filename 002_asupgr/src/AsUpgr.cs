/*
 * Reads a list of download URLs from a text file in the user's application-data folder, downloads
 * each file over HTTP through wininet, runs it, waits for it to exit and then tries to delete it.
 * A one-shot timer started when the form loads drives the whole sequence, so the form is visible
 * while the blocking work runs, and the form closes itself at the end. The wininet session handle
 * lives in locals of the tick handler and is passed by reference into the download method, which
 * opens it on first use and reuses it across files. Small marshalling wrappers copy strings and
 * counters between managed and unmanaged memory around each native call. Folder locations come
 * from the Explorer shell-folder registry values, and any exception while reading the list or
 * installing shows a message and waits for the user to press Close.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices; 


namespace asupgr
{
	static class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment; Run returns once the form closes itself
		/// after the last component.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new AsUpgr());
		}
	}

	/// <summary>
	/// A fixed dialog that reports progress in a read-only text box; the Continue button stays
	/// hidden unless an error needs acknowledging.
	/// </summary>
	public class AsUpgr : System.Windows.Forms.Form
	{
		//--------------------------------------------------------------------- const

		public const string G_STR_APP_TITLE = "Anvil Studio";

		/// <summary>
		/// Registry value names under Explorer\Shell Folders: this one is used when the roaming
		/// flag is true, the next when it is false.
		/// </summary>
		const string SZ_AppData = "AppData";
		const string SZ_LocalAppData = "Local AppData"; // win 2000 only 

		/// <summary>
		/// The first line of this list is skipped; each later line is one URL, up to the first
		/// blank line or the end of the file.
		/// </summary>
		private const string SZ_UPGRADE_TXT			= "upgrade.txt";
		const string STR_RegPathWinCurrentVersion = @"SOFTWARE\Microsoft\Windows\CurrentVersion";

		// GetShellFolderPath1 just uses strings with the names of registry keys to
		// query these values:
		// 	AppData 		c:\documents and settings\<user>\application data [Registry Key "AppData"]
		//  Local  AppData	c:\documents and settings\<user>\local settings\application data [Registry Key "Local AppData"]
		//  Common AppData	c:\documents and settings\all users\application data [Registry Key "Common AppData"]

		private const int SW_SHOWNORMAL  = 1;
		private const int SW_SHOW        = 5;
		private const uint SEE_MASK_INVOKEIDLIST = 12;

		// These are #defines in wininet.h, part of the SDK
		private const int INTERNET_FLAG_PASSIVE       = 0x8000000;
		private const int FTP_TRANSFER_TYPE_ASCII     = 0x00000001;
		/// <summary>
		/// Passed as HttpDownload's dwType argument for every download.
		/// </summary>
		private const int FTP_TRANSFER_TYPE_BINARY    = 0x00000002;
		/// <summary>
		/// Access type given to InternetOpen; the proxy name and bypass arguments are passed as
		/// empty strings.
		/// </summary>
		private const int INTERNET_OPEN_TYPE_DIRECT   = 1;
		private const int INTERNET_NO_CALLBACK        = 0;

		//  ----------------------------------------------------- WinControl vars

		private TextBox StatusText;
		private Button Continue;
		/// <summary>
		/// One-shot starter: a 1 ms interval makes the first tick arrive as soon as the message
		/// loop runs after the form appears.
		/// </summary>
		private Timer Timer1;
		private System.ComponentModel.IContainer components;

		public AsUpgr()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.StatusText = new System.Windows.Forms.TextBox();
			this.Continue = new System.Windows.Forms.Button();
			this.Timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// StatusText
			// 
			this.StatusText.BackColor = System.Drawing.SystemColors.Control;
			this.StatusText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.StatusText.ForeColor = System.Drawing.SystemColors.WindowText;
			this.StatusText.Location = new System.Drawing.Point(4, 8);
			this.StatusText.Multiline = true;
			this.StatusText.Name = "StatusText";
			this.StatusText.ReadOnly = true;
			this.StatusText.Size = new System.Drawing.Size(551, 106);
			this.StatusText.TabIndex = 1;
			this.StatusText.Text = "\t__";
			// 
			// Continue
			// 
			this.Continue.BackColor = System.Drawing.SystemColors.Control;
			this.Continue.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Continue.Location = new System.Drawing.Point(416, 120);
			this.Continue.Name = "Continue";
			this.Continue.Size = new System.Drawing.Size(139, 25);
			this.Continue.TabIndex = 0;
			this.Continue.Text = "Continue";
			this.Continue.UseVisualStyleBackColor = false;
			this.Continue.Visible = false;
			this.Continue.Click += new System.EventHandler(this.Continue_Click);
			// 
			// Timer1
			// 
			this.Timer1.Enabled = true;
			this.Timer1.Interval = 1;
			this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
			// 
			// AsUpgr
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(561, 154);
			this.ControlBox = false;
			this.Controls.Add(this.StatusText);
			this.Controls.Add(this.Continue);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AsUpgr";
			this.ShowInTaskbar = false;
			this.Text = "Upgrading Anvil Studio Components";
			this.Load += new System.EventHandler(this.AsUpgr_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		//-------------------------------------------------------------- Load event

		void AsUpgr_Load(object sender, System.EventArgs e)
		{
			// The tick handler disables the timer at once, so this arming leads to a single run of
			// the upgrade work.
			Timer1.Interval = 1;
			Timer1.Enabled = true;
			this.Top = 0;			  // Put form in upper left corner of screen so tool user 
			this.Left = 0;			  // can see what we are doing.
		}

		/*-------------------------------------------------------------------------
		|  Timer event.  Fires once after the form is shown, then reads the
		| upgrade list and downloads and runs each component in it.
		|-------------------------------------------------------------------------
		*/
		void Timer1_Tick(object sender, System.EventArgs e)
		{
			// Disabled first because the error wait loop pumps messages with DoEvents, and a live
			// timer would then re-enter this handler.
			Timer1.Enabled = false;

			// Both handles start at zero and are passed by ref to every download, so the session
			// HttpDownload opens is reused for later lines.
			int lInternetConnection = 0;
			int hIntOpen = 0;

			bool f_rooted=false;
			// The local (non-roaming) folder is tried first; if the list is not there, the roaming
			// folder is used, and f_rooted stays set so downloads land beside the list that was
			// found.
			string sUpagradeTxtPath = GetAppDataPath1(G_STR_APP_TITLE, SZ_UPGRADE_TXT, false, f_rooted);
			if (!File.Exists(sUpagradeTxtPath))
			{
				f_rooted = true;
				sUpagradeTxtPath = GetAppDataPath1(G_STR_APP_TITLE, SZ_UPGRADE_TXT, false, f_rooted);
			}

			string szLocalUrl = "";
			try
			{
				// A missing list file throws here and lands in the catch below, whose message then
				// shows an empty URL.
				StreamReader sr = new StreamReader(sUpagradeTxtPath);
				sr.ReadLine();	// discard version line
				while (!sr.EndOfStream)
				{
					szLocalUrl = sr.ReadLine();
					if (szLocalUrl.Trim().Length == 0)
						break;

					// search for last occurance of '/' for server addr.
					// one that follows is the upgradable file
					int idxFwdSlash = -1;
					int idx = -1;
					// Finds the last '/'; for "host/dir/setup.exe" idxFwdSlash ends at 8, giving
					// server "host/dir/" and file "setup.exe".
					while ( (idx = szLocalUrl.IndexOf('/', idxFwdSlash+1))  >= 0)
						idxFwdSlash = idx;

					string szStiltUpgradeServer = szLocalUrl.Substring (0, idxFwdSlash+1);
					string szStiltUpgradeFileName = szLocalUrl.Substring (idxFwdSlash+1);

					// The download keeps the remote file name and goes into the same folder as the
					// list; any earlier copy is removed first.
					string szLocalTmpPath = GetAppDataPath1(G_STR_APP_TITLE, szStiltUpgradeFileName, false, f_rooted);
					if (File.Exists(szLocalTmpPath))
					{
						File.Delete(szLocalTmpPath);
					}

					bool f_upgrade = false;
					StatusText.Text = "Downloading Anvil Studio Component\r\n\r\nFrom: " + 
										szLocalUrl + 
										"\r\n\r\nTo: " + 
										szLocalTmpPath + 
										"\r\n\r\nPlease wait...";
					// Repainted explicitly because the download below blocks the UI thread.
					StatusText.Refresh();
					// False means the URL could not be opened, a query failed or an exception
					// occurred; the session is then closed so the next line starts with a fresh
					// one.
					f_upgrade = HttpDownload(ref hIntOpen, ref lInternetConnection, ref szStiltUpgradeServer, ref szStiltUpgradeFileName, ref szLocalTmpPath, INTERNET_FLAG_PASSIVE, FTP_TRANSFER_TYPE_BINARY);

					if (!f_upgrade)
						CloseInternetConnection(ref hIntOpen,ref lInternetConnection);

					if (f_upgrade &&
						File.Exists(szLocalTmpPath))
					{
						StatusText.Text = "Installing Anvil Studio Component: " + szStiltUpgradeFileName;
						StatusText.Refresh();

						System.Diagnostics.Process tmp_upgrade_exe = new System.Diagnostics.Process();
						tmp_upgrade_exe.StartInfo.FileName = szLocalTmpPath;

						tmp_upgrade_exe.StartInfo.Verb = "Open";

						tmp_upgrade_exe.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
						tmp_upgrade_exe.StartInfo.ErrorDialog = false;
						tmp_upgrade_exe.Start();
						this.Refresh();

						// Blocks until the launched file exits, so each component finishes before
						// the next line is read.
						tmp_upgrade_exe.WaitForExit();
						tmp_upgrade_exe.Dispose();

						// Try to delete for several seconds
						bool ex;
						// Up to six attempts 200 ms apart, about 1.2 s in all, in case the file is
						// still in use; a file still locked after that is left in place.
						int count = 0;
						do {
							ex = false;
							try {
								System.Threading.Thread.Sleep(200);
								File.Delete(szLocalTmpPath);
							}
							catch (System.Exception) {
								ex = true;
							}
						} while (count++ < 5 && ex != false);
					}
				}
				sr.Close();
			}
			catch (System.Exception) {
				// Reached on any exception from reading the list, downloading or launching;
				// szLocalUrl holds the line being handled.
				StatusText.Text = "Unable to download and run:\r\n\r\n" + 
									"          " + szLocalUrl + "\r\n" +
									"\r\n" +
									"Please try downloading it using your web browser, and then run it, or\r\n" +
									"try this again later.";
				StatusText.Refresh();
				Continue.Text = "Close";
				Continue.Visible = true;
				// Pumps messages so the Close click can be handled; the click hides the button and
				// ends this loop.
				while (Continue.Visible) {
					Application.DoEvents();
					System.Threading.Thread.Sleep(200);
				}

			}
			// Runs on both the normal and error paths, and closing the form ends Application.Run.
			CloseInternetConnection(ref hIntOpen,ref lInternetConnection);
			this.Close();
		}

		/// <summary>
		/// Allocates an unmanaged ANSI copy of the string for wininet.
		/// </summary>
		static IntPtr GetByteFromString(string Buf)
		{
			IntPtr Handle = Marshal.StringToHGlobalAnsi(Buf);
			return Handle;
		}

		/// <summary>
		/// A count of zero yields a zero pointer, which RgbOfHandle turns into a null array.
		/// </summary>
		static IntPtr HandleOfCb(int cb)
		{
			if (cb==0) return IntPtr.Zero;
			else return Marshal.AllocHGlobal(cb);
		}

		/// <summary>
		/// Copies cb bytes, the count actually read, into a new array of exactly that length and
		/// frees the block, so the array holds only valid data.
		/// </summary>
		static void RgbOfHandle(ref Byte [] rgbBuffer, IntPtr psBuffer, int cb)
		{
			if (psBuffer==IntPtr.Zero)
			{
				rgbBuffer=null;
				return;
			}
			rgbBuffer=new Byte[cb];
			Marshal.Copy(psBuffer,rgbBuffer,0,cb);
			Marshal.FreeHGlobal(psBuffer);
		}

		static void GetStringFromByte(ref string Buf, IntPtr pBuf)
		{
			Buf = Marshal.PtrToStringAnsi(pBuf);
		}

		[DllImport("wininet.dll", CharSet=CharSet.Ansi,ExactSpelling=true,SetLastError=true,EntryPoint="InternetOpenA")]
		static extern int InternetOpen(IntPtr sAgent, int lAccessType, IntPtr sProxyName, IntPtr sProxyBypass, int lFlags);

		/// <summary>
		/// Converts all three strings to unmanaged copies, calls InternetOpenA, then reads the
		/// copies back into the parameters; returns the session handle, zero on failure.
		/// </summary>
		public static int InternetOpenWrp(string sAgent, int lAccessType, ref string sProxyName, ref string sProxyBypass, int lFlags)
		{
			IntPtr lpsAgent = GetByteFromString(sAgent);
			IntPtr lpsProxyName = GetByteFromString(sProxyName);
			IntPtr lpsProxyBypass = GetByteFromString(sProxyBypass);
			int retvalue = InternetOpen(lpsAgent, lAccessType, lpsProxyName, lpsProxyBypass, lFlags);
			GetStringFromByte(ref sAgent, lpsAgent);
			GetStringFromByte(ref sProxyName, lpsProxyName);
			GetStringFromByte(ref sProxyBypass, lpsProxyBypass);
			return retvalue;
		}

		[DllImport("wininet.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, EntryPoint = "InternetOpenUrlA")]
		unsafe static extern int InternetOpenUrl(int hInternet, IntPtr szUrl, IntPtr szHeaders, int dwHeadersLength, int dwFlags, int* dwContext);

		/// <summary>
		/// The context is copied to a local so its address can be passed, and copied back
		/// afterwards; returns zero when the URL cannot be opened.
		/// </summary>
		public unsafe static int InternetOpenUrlWrp(int hInternet, string szUrl, ref string szHeaders, int dwHeadersLength, int dwFlags, ref int dwContext) {
			IntPtr lpszUrl = GetByteFromString(szUrl);
			IntPtr lpszHeaders = GetByteFromString(szHeaders);
			int locdwContent = dwContext;
			int retvalue = InternetOpenUrl(hInternet, lpszUrl, lpszHeaders, dwHeadersLength, dwFlags,&locdwContent);
			GetStringFromByte(ref szUrl, lpszUrl);
			GetStringFromByte(ref szHeaders, lpszHeaders);
			dwContext = locdwContent;
			return retvalue;
		}

		[DllImport("wininet.dll", CharSet=CharSet.Ansi,ExactSpelling=true,SetLastError=true,EntryPoint="InternetQueryDataAvailable")]
		unsafe static extern int InternetQueryDataAvailable(int hFile, int * dwNumberOfBytesAvailable, int *dwFlags, int *dwContext);

		/// <summary>
		/// Same local-copy pattern for three values; the available byte count decides how much the
		/// next read asks for.
		/// </summary>
		public unsafe static int InternetQueryDataAvailableWrp(int hFile, ref int dwNumberOfBytesAvailable, ref int dwFlags, ref int dwContext)
		{
			int loclNumberOfBytesAvailable=dwNumberOfBytesAvailable;
			int loclFlags=dwFlags;
			int loclContext=dwContext;
			int retvalue = InternetQueryDataAvailable(hFile, &loclNumberOfBytesAvailable, &loclFlags, &loclContext);
			dwNumberOfBytesAvailable=loclNumberOfBytesAvailable;
			dwFlags=loclFlags;
			dwContext=loclContext;
			return retvalue;
		}

		[DllImport("wininet.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, EntryPoint = "InternetReadFile")]
		unsafe static extern int InternetReadFile(int hFile, IntPtr sBuffer, int lNumBytesToRead, int* lNumberOfBytesRead);

		/// <summary>
		/// Allocates exactly lNumBytesToRead bytes, reads into them, then replaces rgbBuffer with
		/// only the bytes read; a nonzero return means the read succeeded.
		/// </summary>
		unsafe static int InternetReadFileWrp(int hFile, ref Byte[] rgbBuffer, int lNumBytesToRead, ref int lNumberOfBytesRead)
		{
			IntPtr lpsBuffer = HandleOfCb(lNumBytesToRead);  
			int loclNumberOfBytesRead = lNumberOfBytesRead;
			int retvalue = InternetReadFile(hFile, lpsBuffer, lNumBytesToRead, &loclNumberOfBytesRead);
			RgbOfHandle(ref rgbBuffer, lpsBuffer, loclNumberOfBytesRead);
			lNumberOfBytesRead = loclNumberOfBytesRead;
			return retvalue;
		}

		[DllImport("wininet.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, EntryPoint = "InternetCloseHandle")]
		static extern int InternetCloseHandle(int hInet);

		[DllImport("wininet.dll", CharSet=CharSet.Ansi,ExactSpelling=true,SetLastError=true,EntryPoint="InternetQueryOptionA")]
		unsafe static extern int InternetQueryOption(int hInternet, int lOption, void* sBuffer, int *lBufferLength);

		unsafe public static int InternetQueryOptionWrp(int hInternet, int lOption, void* sBuffer, ref int lBufferLength)
		{
			void * locsBuffer=sBuffer;
			int loclBufferLength=lBufferLength;
			int retvalue=InternetQueryOption(hInternet, lOption, &locsBuffer, &loclBufferLength);
			sBuffer=locsBuffer;
			lBufferLength=loclBufferLength;
			return retvalue;
		}



		/*-------------------------------------------------------------------------
		|  Continue_Click - when user clicks "Close" the waiting error message ends 
		|-------------------------------------------------------------------------
		*/
		#region Continue_Click event
		void Continue_Click(object sender, System.EventArgs e)
		{
			// Hiding the button is what ends the wait loop in Timer1_Tick.
			Continue.Visible = false;
		}
		#endregion

		bool HttpDownload(ref int hIntOpen, ref int hIntConn, ref string strUrl, ref string strRemotePath, ref string strLocalPath, int dwFlagsConn, int dwType)
		{
			bool bSuccess = false;
			int hInet = 0;
			BinaryWriter localOut = null;
			string zeros="";
			Byte[] buf;
			int retLen = 0;

			// Request-only fields
			string szHeaders = "";

			// Variables for async
			int dwContext = 0;
			int dwNumberOfBytesAvailable =0;
			int dwFlags = 0;

			int lTotal;

			//Sometimes there's an HTTP prefix on the server name. This breaks InternetOpenUrl, so we strip it here.
			string szStrippedUrl = strUrl;
			// The true argument makes the prefix match case-insensitive.
			if (String.Compare(strUrl.Substring(0,7),"HTTP://", true) == 0)
				szStrippedUrl = szStrippedUrl.Substring(7);
			
			//Sometimes there are trailing slashes. This also breaks InternetOpeUrl, so we strip it here.
			if (szStrippedUrl.Substring(szStrippedUrl.Length - 1, 1) == "/")
				szStrippedUrl = szStrippedUrl.Substring(0, szStrippedUrl.Length - 1);

			try
			{
				// The session is opened only on the first call or after CloseInternetConnection
				// zeroed it, and is stored through ref for the caller to reuse.
				if (hIntOpen == 0)
				{
					// To build an application to use the Internet:
					// Initialize, using InternetOpen.
					hIntOpen = InternetOpenWrp(G_STR_APP_TITLE /* cannot be nil! */, INTERNET_OPEN_TYPE_DIRECT, ref zeros ,ref zeros , 0);
					if (hIntOpen == 0)
						return false;
				}

				// Open up an HTTP session, and initiate a download from the starting URL
				dwContext = 0;
				hInet=InternetOpenUrlWrp(hIntOpen, "http://"+szStrippedUrl+"/"+strRemotePath, ref szHeaders, 0, dwFlagsConn, ref dwContext);
				if(hInet==0)
				{
					return false;
				}

				// create the file
				localOut = new BinaryWriter(File.Open(strLocalPath, FileMode.Create));


				lTotal = 0;
				// Separates a failed query, which marks the download failed, from the normal end
				// when no bytes remain.
				bool fQueryFailed = false;
				// Keep reading until we're done
				while (true)
				{
					// Query to see how much there is to read

					if (InternetQueryDataAvailableWrp(hInet, ref dwNumberOfBytesAvailable, ref dwFlags, ref dwContext) == 0)
					{
						fQueryFailed = true;
						break;
					}

					// All finished. 
					if (dwNumberOfBytesAvailable == 0)
					{
						// Zero bytes available means the whole body has been read.
						break;
					}

					lTotal += dwNumberOfBytesAvailable;

					// Placeholder only: the read wrapper replaces it with an array of exactly
					// retLen bytes, so the Write below writes just what was read.
					buf = new Byte[1];
					if (InternetReadFileWrp(hInet, ref buf, dwNumberOfBytesAvailable, ref retLen)!=0)
					{
						// OK, we've actually read retLen bytes
						if(retLen == 0)
						{
							// A successful read of zero bytes also ends the data; a failed read
							// writes nothing and loops back to query again.
							break;
						}

						// Write the data to a file
						localOut.Write(buf);
					}
				}

				// Ending on a zero-length read still counts as success.
				if (!fQueryFailed)
					bSuccess = true;
			}
			catch (System.Exception ex) { 
				MessageBox.Show("Error: " + ex.ToString());
			}

			// Close this session, and, handle
			if (hInet != 0)
				InternetCloseHandle(hInet);

			// Closing the writer flushes the data and releases the file so it can be launched.
			if (localOut != null)
			{
				localOut.Close();
			}

			return bSuccess;
		}


		/// <summary>
		/// Closes each nonzero handle and zeroes it, so HttpDownload will reopen the session and a
		/// second call does nothing.
		/// </summary>
		void CloseInternetConnection(ref int hIntOpen, ref int hIntConn)
		{
			if (hIntConn!=0)
			{
				InternetCloseHandle(hIntConn);
				hIntConn = 0;
			}
			if (hIntOpen!=0)
			{
				InternetCloseHandle(hIntOpen);
				hIntOpen = 0;
			}
		}

		// strAppTitle can be 
        // -(empty string ""), 
        // -a developer name, 
        // -a product name, 
        // -or plain file name 
        // seed for obtainment of writeable dir for asupgr's use (create a subdir)
        // if the same name is used for two products, the shortcut dirs 
        // will be combined, and that's what we're attempting to avoid
		string GetAppDataPath1(string strAppTitle, string filename, bool fSharedByAllUsers, bool fRoaming)
		{
			String a = GetShellFolderPath1((fRoaming) ? SZ_AppData : SZ_LocalAppData, fSharedByAllUsers);
			if (!String.IsNullOrEmpty(a))
			{
				a = a + "\\" + strAppTitle;
				// FileExists accepts a directory, so an existing folder is not created again.
				if (!FileExists(a))
				{
					System.IO.Directory.CreateDirectory(a);
					if (!FileExists(a))
                    {
                        // If the folder still does not exist, the folder part is dropped and the
                        // result is "\" plus the file name; an empty registry value leads to the
                        // same result.
                        a = "";
                    }
				}
			}
			return a + "\\" + filename;
		}

		bool FileExists(string strPath)
		{
			// True for an existing file or directory.
			return System.IO.File.Exists(strPath) || System.IO.Directory.Exists(strPath);
		}



		string GetShellFolderPath1(string strFolderId, bool fSharedByAllUsers)
		{
			string strKeyPath;
			Microsoft.Win32.RegistryKey rgkeyMain, rgkey;
			string strKeyId, strFolder = "";

			strKeyPath = STR_RegPathWinCurrentVersion + @"\Explorer\Shell Folders";

			if (fSharedByAllUsers)
			{
				// Machine-wide values carry a "Common " prefix, such as "Common AppData".
				rgkeyMain = Microsoft.Win32.Registry.LocalMachine;
				strKeyId = "Common " + strFolderId;
			}
			else
			{
				rgkeyMain = Microsoft.Win32.Registry.CurrentUser;
				strKeyId = strFolderId;
			}

			if ((rgkey = rgkeyMain.OpenSubKey(strKeyPath)) != null)
			{
				strFolder = RegGetPropValueString(rgkey, strKeyId);
				if (String.IsNullOrEmpty(strFolder))
				{
					if (fSharedByAllUsers)
					{
						// Falls back to the per-user value when the machine-wide one is missing or
						// empty; the inner call passes false, so it cannot recurse again.
						strFolder = GetShellFolderPath1(strFolderId, false);
					}
				}
				rgkey.Close();
			}
			// Returns an empty string when the Shell Folders key itself cannot be opened.
			return strFolder;
		}


		string RegGetPropValueString(Microsoft.Win32.RegistryKey regkey, string strPropName)
		{
			// GetValue gives null for a missing value; it is turned into an empty string so
			// callers test only one case.
			object objValue = regkey.GetValue(strPropName);
			string strValue ;

			if (objValue != null)
			{
				strValue = objValue.ToString();
			}
			else
			{
				strValue = "";
			}
			return strValue;
		}
	}
}
