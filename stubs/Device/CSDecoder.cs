// Stand-in for the phone image's CSDecoder.dll COM server: a .dbz carrier package is a zip archive; Decode finds an entry, GetOutput copies it.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

public partial class CFileAccess
{
    private class CCSDecoder : ICSDecoder
    {
        private byte[] m_bOutput = new byte[0];

        // byteBuffer: the first byte of the package (nImgLen bytes); nActualDataLength: the size of the entry, 0 when it is missing.
        public Int64 Decode(ref Byte byteBuffer, Int32 nImgLen, string fileName, out Int32 nActualDataLength)
        {
            m_bOutput = new byte[0];
            nActualDataLength = 0;

            byte[] bImage = MemoryMarshal.CreateReadOnlySpan(ref byteBuffer, nImgLen).ToArray();

            using (ZipArchive archive = new ZipArchive(new MemoryStream(bImage), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (string.Equals(entry.FullName, fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        using (Stream stream = entry.Open())
                        using (MemoryStream output = new MemoryStream())
                        {
                            stream.CopyTo(output);
                            m_bOutput = output.ToArray();
                        }
                        break;
                    }
                }
            }

            nActualDataLength = m_bOutput.Length;

            return 0;
        }

        // Copies the decoded entry to pZipOutBuf (nSize bytes).
        public Int64 GetOutput(ref Byte pZipOutBuf, Int32 nSize)
        {
            Span<byte> output = MemoryMarshal.CreateSpan(ref pZipOutBuf, nSize);
            m_bOutput.AsSpan(0, Math.Min(nSize, m_bOutput.Length)).CopyTo(output);

            return 0;
        }

        public Int64 Test()
        {
            return 0;
        }
    }
}
