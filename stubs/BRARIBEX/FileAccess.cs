// Stand-in for the maker's file access library (BRARIBEX.Shell.FileAccess): device paths on the device root, Win32 error codes.
using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Phone;

namespace BRARIBEX.Shell.FileAccess
{
    public class BRARIBEXFileAccess
    {
        private const uint ERROR_SUCCESS = 0;
        private const uint ERROR_FILE_NOT_FOUND = 2;
        private const uint ERROR_PATH_NOT_FOUND = 3;
        private const uint ERROR_ACCESS_DENIED = 5;
        private const uint ERROR_GEN_FAILURE = 31;
        private const uint ERROR_FILE_EXISTS = 80;
        private const uint ERROR_INSUFFICIENT_BUFFER = 122;

        private static int s_nLastHandle = 0;

        public BRARIBEXFileAccess(string strAppName)
        {
        }

        // A non-zero handle.
        public uint Init()
        {
            return (uint)Interlocked.Increment(ref s_nLastHandle);
        }

        // The handle after closing: 0.
        public uint Deinit()
        {
            return 0;
        }

        public uint IsFileExist(string strPath, ref uint uIsFolder)
        {
            string strFile = DeviceRoot.Map(strPath);

            if (File.Exists(strFile))
            {
                uIsFolder = 0;
                return ERROR_SUCCESS;
            }

            if (Directory.Exists(strFile))
            {
                uIsFolder = 1;
                return ERROR_SUCCESS;
            }

            return ERROR_FILE_NOT_FOUND;
        }

        public uint DeleteFile(string strPath)
        {
            string strFile = DeviceRoot.Map(strPath);

            if (!File.Exists(strFile))
            {
                return ERROR_FILE_NOT_FOUND;
            }

            try
            {
                File.Delete(strFile);
            }
            catch (Exception e)
            {
                return fnErrorCode(e);
            }

            return ERROR_SUCCESS;
        }

        // uFailIfExists 0: an existing destination is overwritten (as Win32 CopyFile).
        public uint CopyFile(string strDestPath, string strSrcPath, uint uFailIfExists)
        {
            string strSrc = DeviceRoot.Map(strSrcPath);
            string strDest = DeviceRoot.Map(strDestPath);

            if (!File.Exists(strSrc))
            {
                return ERROR_FILE_NOT_FOUND;
            }

            if (uFailIfExists != 0 && File.Exists(strDest))
            {
                return ERROR_FILE_EXISTS;
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strDest));
                File.Copy(strSrc, strDest, true);
            }
            catch (Exception e)
            {
                return fnErrorCode(e);
            }

            return ERROR_SUCCESS;
        }

        public uint GetFileSize(string strPath, ref uint uSize)
        {
            FileInfo info = new FileInfo(DeviceRoot.Map(strPath));

            if (!info.Exists)
            {
                return ERROR_FILE_NOT_FOUND;
            }

            uSize = (uint)info.Length;

            return ERROR_SUCCESS;
        }

        // Reads the first uSize bytes of the file into bBuffer.
        public uint ReadFile(string strPath, byte[] bBuffer, uint uSize)
        {
            string strFile = DeviceRoot.Map(strPath);

            if (!File.Exists(strFile))
            {
                return ERROR_FILE_NOT_FOUND;
            }

            try
            {
                using (FileStream stream = File.OpenRead(strFile))
                {
                    stream.ReadExactly(bBuffer, 0, (int)Math.Min(uSize, (uint)stream.Length));
                }
            }
            catch (Exception e)
            {
                return fnErrorCode(e);
            }

            return ERROR_SUCCESS;
        }

        // Writes the first uSize bytes of bBuffer as the whole file (uFlag: 1, the only value the app passes, creates it anew).
        public uint WriteFile(string strPath, byte[] bBuffer, uint uFlag, uint uSize)
        {
            string strFile = DeviceRoot.Map(strPath);

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                using (FileStream stream = File.Create(strFile))
                {
                    stream.Write(bBuffer, 0, (int)uSize);
                }
            }
            catch (Exception e)
            {
                return fnErrorCode(e);
            }

            return ERROR_SUCCESS;
        }

        // uSize: the bytes (UTF-16) that GetAllFileNames fills.
        public uint GetAllFileCounts(string strPath, string strSearchPattern, ref uint uSize)
        {
            string strNames = null;
            uint uResult = fnGetAllFileNames(strPath, strSearchPattern, out strNames);

            if (uResult == ERROR_SUCCESS)
            {
                uSize = (uint)Encoding.Unicode.GetByteCount(strNames);
            }

            return uResult;
        }

        // The names of the folder's files, ';' between them, in UTF-16.
        public uint GetAllFileNames(string strPath, string strSearchPattern, byte[] bBuffer, uint uSize)
        {
            string strNames = null;
            uint uResult = fnGetAllFileNames(strPath, strSearchPattern, out strNames);

            if (uResult != ERROR_SUCCESS)
            {
                return uResult;
            }

            byte[] bNames = Encoding.Unicode.GetBytes(strNames);
            if (bNames.Length > uSize || bNames.Length > bBuffer.Length)
            {
                return ERROR_INSUFFICIENT_BUFFER;
            }

            Array.Copy(bNames, bBuffer, bNames.Length);

            return ERROR_SUCCESS;
        }

        private uint fnGetAllFileNames(string strPath, string strSearchPattern, out string strNames)
        {
            strNames = null;
            string strFolder = DeviceRoot.Map(strPath);

            if (!Directory.Exists(strFolder))
            {
                return ERROR_PATH_NOT_FOUND;
            }

            string[] strFiles = Directory.GetFiles(strFolder, strSearchPattern);
            for (int i = 0; i < strFiles.Length; ++i)
            {
                strFiles[i] = Path.GetFileName(strFiles[i]);
            }
            Array.Sort(strFiles, StringComparer.Ordinal);

            strNames = string.Join(";", strFiles);

            return ERROR_SUCCESS;
        }

        private static uint fnErrorCode(Exception e)
        {
            if (e is FileNotFoundException)
            {
                return ERROR_FILE_NOT_FOUND;
            }

            if (e is DirectoryNotFoundException)
            {
                return ERROR_PATH_NOT_FOUND;
            }

            if (e is UnauthorizedAccessException)
            {
                return ERROR_ACCESS_DENIED;
            }

            return ERROR_GEN_FAILURE;
        }
    }
}
