using System;
using System.IO;

namespace astudio
{
    public sealed partial class FileUtil
    {
        // KillIfFileExists: delete the file if it exists
        public static void KillIfFileExists(string szPath)
        {
            if (File.Exists(szPath))
            {
                try
                {
                    if (KillFileErr(szPath) != 0)
                        throw new IOException(szPath);
                }
                catch (Exception ex)
                {
                    ErrMgr.ShowExceptionUlc(7598, ex, szPath);
                    LogUtil1.LogEntryCoded(139, 9851, szPath); //9851 "Error in {0}() for ""{1}"""
                }
            }
        }

        // KillFileErr: delete the file
        // ret: 0 on success, else an HRESULT
        public static int KillFileErr(string szPath)
        {
            int retval = 0;
            try
            {
                // Error codes are returned, not thrown. Not-found cases give -2147024894, and
                // other I/O or access failures give -2147024891.
                File.Delete(szPath);
            }
            catch (System.IO.IOException est)
            {
                if (est is System.IO.FileNotFoundException || est is System.IO.DirectoryNotFoundException)
                    retval = -2147024894;
                else
                    retval = -2147024891;
            }
            catch (Exception e)
            {
                // An UnauthorizedAccessException is reported only through the return code. Any
                // other exception is also shown to the user.
                if (!(e is System.UnauthorizedAccessException))
                    ErrMgr.ShowExceptionUlc(1096, e);
                retval = -2147024891;
            }
            return retval;
        }

        // CbFile: return size of file in bytes, or 0 if no such file
        public static int CbFile(string szPath)
        {
            try
            {
                // This cast to int overflows for files of 2 GB or more. A missing file or any
                // other exception yields 0, the same value as an empty file.
                return (int)(new FileInfo(szPath).Length);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        // Rename: rename pathFrom to pathTo, return success
        public static bool Rename(string strPathFrom, string strPathTo)
        {
            try
            {
                // Only IOException turns into false. Other exceptions, such as access or argument
                // errors, propagate to the caller.
                File.Move(strPathFrom, strPathTo);
                return true;
            }
            catch (System.IO.IOException)
            {
            }
            return false;
        }

        // ReadToEnd (static): return contents of file as string, or empty string on error.
        public static string ReadToEnd(string path)
        {
            string strRet = "";
            StreamReader sr;

            sr = null;
            try
            {
                // The file is read with the StreamReader default encoding. On any error the
                // contents are discarded and an empty string is returned.
                sr = new StreamReader(path);
                strRet = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception ex)
            {
                LogUtil.LogExceptionUlc(7501, ex);
                if (sr != null)
                    sr.Close();
            }
            PageMgr.Dispose(sr);
            return strRet;
        }

        // BinWriteRgb: call BinaryWriter.Write on each member of array
        public static void BinWriteRgb(BinaryWriter binWriter, byte[] rgb)
        {
            int iD;

            iD = 0;
            // An empty array writes nothing. Each byte goes through a separate Write call.
            if (0 < rgb.Length)
            {
                do
                {
                    binWriter.Write(rgb[iD]);
                    iD++;
                } while (iD < rgb.Length);
            }
        }
    }
}
