/*
 * Copies one remote file into a local file: it opens a WinInet session, opens the URL on it, then
 * reads into an unmanaged 4096-byte buffer and writes each block to the file until a read returns
 * no bytes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using astudio;

namespace IAddins
{
	/// <summary>
	/// HTTP download through WinInet (modWinInet). The handles are returned to the caller, who
	/// releases them with CloseInternetConnection whether or not the download succeeded.
	/// </summary>
	public static class INetUtil
	{
		public static unsafe bool HttpDownload(ref int hInet, ref int hUrl, string strServer, string strFile,
			string strLocalPath, int flagsOpenUrl, int iAccessType)
		{
			string strAgent = "astudio", strProxy = null, strBypass = null;
			hInet = modWinInet.InternetOpenWrp(ref strAgent, iAccessType, ref strProxy, ref strBypass, 0);
			// On failure here hInet is 0, so CloseInternetConnection closes nothing.
			if (hInet == 0)
				return false;
			string strUrl = (strServer.IndexOf("://") < 0 ? "http://" : "") + strServer.TrimEnd('/') + "/" + strFile.TrimStart('/');
			IntPtr pUrl = modWinInet.GetByteFromString(strUrl);
			int iContext = 0;
			hUrl = modWinInet.InternetOpenUrl(hInet, pUrl, IntPtr.Zero, 0, flagsOpenUrl, &iContext);
			// The unmanaged copy of the URL is freed right after the open call, whether or not the
			// open succeeded.
			Marshal.FreeHGlobal(pUrl);
			// hInet is already open at this point and stays set for the caller to close.
			if (hUrl == 0)
				return false;

			const int CB_BUF = 4096;
			IntPtr pBuf = Marshal.AllocHGlobal(CB_BUF);
			byte[] rgb = new byte[CB_BUF];
			bool fOk = true;
			try
			{
				using (FileStream fs = new FileStream(strLocalPath, FileMode.Create, FileAccess.Write))
				{
					int cbRead;
					while (true)
					{
						// A failed read ends the loop and makes the result false, while a
						// successful read of zero bytes marks the end of the data.
						if (modWinInet.InternetReadFile(hUrl, pBuf, CB_BUF, &cbRead) == 0)
						{
							fOk = false;
							break;
						}
						if (cbRead == 0)
							break;
						// Each block is copied from the unmanaged buffer into rgb, and only its
						// cbRead bytes are written to the file.
						Marshal.Copy(pBuf, rgb, 0, cbRead);
						fs.Write(rgb, 0, cbRead);
					}
				}
			}
			catch (IOException)
			{
				// The partly written file is left at strLocalPath, because FileMode.Create has
				// already created it.
				fOk = false;
			}
			finally
			{
				// The buffer is freed on every path out of the try, including exceptions that are
				// not IOException.
				Marshal.FreeHGlobal(pBuf);
			}
			return fOk;
		}

		public static void CloseInternetConnection(ref int hInet, ref int hUrl)
		{
			if (hUrl != 0)
				modWinInet.InternetCloseHandle(hUrl);
			if (hInet != 0)
				modWinInet.InternetCloseHandle(hInet);
			// Zeroing both handles means a second call closes nothing.
			hUrl = 0;
			hInet = 0;
		}
	}
}
