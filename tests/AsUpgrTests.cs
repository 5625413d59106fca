using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

/*---- The upgrader's job: read upgrade.txt, download each listed file through WinInet (the
|  stubs/winapi stand-in) from a server on 127.0.0.1, run it, delete it. ----*/
[Collection("registry")]
public class AsUpgrTests : IDisposable
{
	const string STR_SHELL_FOLDERS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
	const BindingFlags BF = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

	/// <summary>
	/// Each test gets its own folder, so runs never share upgrade.txt or downloads; Dispose deletes
	/// it.
	/// </summary>
	readonly string m_strDir = Path.Combine(Path.GetTempPath(), "asupgr_" + Guid.NewGuid().ToString("N"));
	readonly object m_objOldLocal;
	readonly asupgr.AsUpgr m_form;
	TcpListener m_srv;

	public AsUpgrTests()
	{
		// Without the stand-in beside AsUpgr.exe its download shows a modal "Error:" box and the test would hang.
		Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(asupgr.AsUpgr).Assembly.Location), "libwinapi.so")));
		Directory.CreateDirectory(m_strDir);
		// Pointing the user's "Local AppData" at the test folder makes the upgrader's per-user
		// files land there; the old value is kept for Dispose.
		using (RegistryKey k = Registry.CurrentUser.CreateSubKey(STR_SHELL_FOLDERS)) {
			m_objOldLocal = k.GetValue("Local AppData");
			k.SetValue("Local AppData", m_strDir);
		}
		m_form = new asupgr.AsUpgr();
	}

	public void Dispose()
	{
		// Stopping the listener makes the blocked AcceptTcpClient throw, which ends the serving
		// thread through its catch.
		if (m_srv != null) m_srv.Stop();
		m_form.Dispose();
		using (RegistryKey k = Registry.CurrentUser.CreateSubKey(STR_SHELL_FOLDERS)) {
			// The value was absent before, so it is removed rather than set; false means no throw
			// if it is already gone.
			if (m_objOldLocal == null) k.DeleteValue("Local AppData", false);
			else k.SetValue("Local AppData", m_objOldLocal);
		}
		Directory.Delete(m_strDir, true);
	}

	// The path AsUpgr's own GetAppDataPath1 gives a file in its per-user folder.
	string AppDataPath(string strFile)
	{
		string strTitle = (string)typeof(asupgr.AsUpgr).GetField("G_STR_APP_TITLE", BF).GetValue(null);
		return (string)typeof(asupgr.AsUpgr).GetMethod("GetAppDataPath1", BF).Invoke(m_form, new object[] { strTitle, strFile, false, false });
	}

	// Serves GET /name with files[name] (200) or 404, one HTTP/1.0 exchange per connection.
	string Serve(Dictionary<string, byte[]> files)
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint for the
		// URL.
		m_srv = new TcpListener(IPAddress.Loopback, 0);
		m_srv.Start();
		TcpListener srv = m_srv;
		new Thread(() => {
			try {
				while (true) using (TcpClient c = srv.AcceptTcpClient()) using (NetworkStream s = c.GetStream()) {
					StreamReader r = new StreamReader(s, Encoding.ASCII);
					// A request line "GET /one.exe HTTP/1.0" gives the key "one.exe".
					string strName = r.ReadLine().Split(' ')[1].TrimStart('/');
					// The headers are read up to the blank line before anything is sent back.
					while (!String.IsNullOrEmpty(r.ReadLine())) { }
					byte[] body;
					bool fOk = files.TryGetValue(strName, out body);
					// There is no Content-Length, so the body ends when the using blocks close the
					// connection.
					byte[] head = Encoding.ASCII.GetBytes((fOk ? "HTTP/1.0 200 OK" : "HTTP/1.0 404 Not Found") + "\r\n\r\n");
					s.Write(head, 0, head.Length);
					if (fOk) s.Write(body, 0, body.Length);
				}
			}
			catch (Exception) { }	// listener stopped
		}) { IsBackground = true }.Start();
		return "http://127.0.0.1:" + ((IPEndPoint)m_srv.LocalEndpoint).Port + "/";
	}

	// A small program that appends its own file name to strMarker when it runs.
	static byte[] MarkerProgram(string strMarker)
	{
		// The program is built to a temp file and only its bytes are kept, so the copy that runs
		// is the one the upgrader downloaded.
		string strExe = Path.Combine(Path.GetTempPath(), "asupgr_" + Guid.NewGuid().ToString("N") + ".exe");
		CompilerResults cr = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
			new CompilerParameters { GenerateExecutable = true, OutputAssembly = strExe },
			"class P { static void Main() { System.IO.File.AppendAllText(@\"" + strMarker + "\", " +
			"System.IO.Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location) + \"\\n\"); } }");
		Assert.False(cr.Errors.HasErrors);
		byte[] rgb = File.ReadAllBytes(strExe);
		File.Delete(strExe);
		return rgb;
	}

	void RunUpgrade(string strUpgradeTxt)
	{
		File.WriteAllText(AppDataPath("upgrade.txt"), strUpgradeTxt);
		// Calling the tick handler directly runs the whole upgrade on the test thread, with no
		// wait for the form's timer.
		typeof(asupgr.AsUpgr).GetMethod("Timer1_Tick", BF).Invoke(m_form, new object[] { null, EventArgs.Empty });
	}

	[Fact]
	public void DownloadsRunsAndDeletesEachListedFile()
	{
		string strMarker = Path.Combine(m_strDir, "ran.txt");
		byte[] rgbExe = MarkerProgram(strMarker);
		string strUrl = Serve(new Dictionary<string, byte[]> { { "one.exe", rgbExe }, { "two.exe", rgbExe } });

		// The first line is the version and the blank line ends the list, so three.exe is never
		// requested.
		RunUpgrade("1.0\r\n" + strUrl + "one.exe\r\n" + strUrl + "two.exe\r\n\r\n" + strUrl + "three.exe\r\n");

		Assert.Equal("one.exe\ntwo.exe\n", File.ReadAllText(strMarker));	// each ran, in order; none past the blank line
		Assert.False(File.Exists(AppDataPath("one.exe")));
		Assert.False(File.Exists(AppDataPath("two.exe")));
	}

	[Fact]
	public void FailedDownloadIsSkippedAndAFileThatCannotRunIsReported()
	{
		string strUrl = Serve(new Dictionary<string, byte[]> { { "readme.txt", Encoding.ASCII.GetBytes("not a program\n") } });

		// missing.exe gets a 404; readme.txt downloads but is not a program.
		RunUpgrade("1.0\r\n" + strUrl + "missing.exe\r\n" + strUrl + "readme.txt\r\n");

		Assert.False(File.Exists(AppDataPath("missing.exe")));
		TextBox status = (TextBox)typeof(asupgr.AsUpgr).GetField("StatusText", BF).GetValue(m_form);
		Assert.StartsWith("Unable to download and run:", status.Text);
		Assert.Contains(strUrl + "readme.txt", status.Text);
		Assert.Equal("Close", ((Button)typeof(asupgr.AsUpgr).GetField("Continue", BF).GetValue(m_form)).Text);
	}

	// Help > Upgrade: the program writes upgrade.txt where the upgrader reads it (Shell Folders "AppData" is the
	// program's application data folder), though it asked its folder once before (for versions3.htm).
	[Fact]
	public void ProgramWritesUpgradeTxtWhereTheUpgraderReadsIt()
	{
		using (RegistryKey k = Registry.CurrentUser.CreateSubKey(STR_SHELL_FOLDERS))
			k.SetValue("AppData", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
		string strTitle = (string)typeof(asupgr.AsUpgr).GetField("G_STR_APP_TITLE", BF).GetValue(null);
		// This first call asks for the folder, so the next call checks the path given after that.
		astudio.ShellUtil.GetAppDataPath(astudio.AsK.SZ_VERSIONS3_HTM);
		Assert.Equal(typeof(asupgr.AsUpgr).GetMethod("GetAppDataPath1", BF).Invoke(m_form, new object[] { strTitle, "upgrade.txt", false, true }),
			astudio.ShellUtil.GetAppDataPath(astudio.AsK.SZ_UPGRADE_TXT));
	}
}
