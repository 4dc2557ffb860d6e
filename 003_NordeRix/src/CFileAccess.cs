/*
 * Wraps a native file-access object to read and write provisioning files. Each public reader
 * brackets its work with Init and Deinit, and a nonzero m_uFileInit marks the native side as
 * ready; private helpers do nothing while it is zero. Plain and XML text reads go through a
 * one-time copy named after the file plus ".Back", and SaveFile deletes that copy so the next read
 * copies the fresh file. Compressed files are read whole into memory and passed to a COM decoder
 * that is registered on demand, and the decoded bytes are parsed as XML.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Net.NetworkInformation;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using BRARIBEX.Shell.FileAccess;
using BRARIBEX.Shell.Registry;
using System.IO.IsolatedStorage;
using Microsoft.Phone.InteropServices;
using System.Xml.Linq;

public partial class CFileAccess
{
    /// <summary>
    /// Zero means the native object is not initialized; any other value is whatever its Init call
    /// returned.
    /// </summary>
    private UInt32 m_uFileInit = 0;

    private uint FileInit
    {
        set
        {
            this.m_uFileInit = value;
        }
        get
        {
            return this.m_uFileInit;
        }
    }

    private BRARIBEXFileAccess m_braribexFileAccess;

    public CFileAccess()
    {
        try
        {
            // The native object is bound to the "ConnectionSetup" name; if construction throws,
            // the failure is only logged and the field stays null.
            m_braribexFileAccess = new BRARIBEXFileAccess("ConnectionSetup");
        }
        catch (Exception e)
        {
            BRARIBEXDebug.LogReg("[CFileAccess]exc.Msg {0}", e.Message);
        }
    }

    public String GetFileString(String szFileName)
    {
        String szOKText="";

        Init();

        if (IsFileExist(szFileName) ) 
        {
            String szSrcFileName = "";
            String szDesFileName = "";
           
            //Copy File for Read
            szSrcFileName = szFileName;
            // Reads go to the ".Back" copy, which is made only when it does not exist yet, so
            // later reads reuse it until SaveFile removes it.
            szDesFileName = szFileName + ".Back";
          
 
            if(!this.IsFileExist(szDesFileName))
            {
                    this.CopyFile(szSrcFileName, szDesFileName);              
            }

            // The copy is decoded as UTF-8 text; a missing, empty or unreadable file yields an
            // empty string.
            szOKText = ReadFile(szDesFileName);
        }
        
        Deinit();

        return szOKText;
    }

    public bool  SaveFile(String szFileName, String szFile)
    {
         bool bResult = true;

        Init();

        // Both the file and its ".Back" copy are removed, so GetFileString cannot return content
        // from the old copy.
        bool bFilExist = IsFileExist(szFileName);

        if (bFilExist)
        {
             this.DeleteFile(szFileName);     
             this.DeleteFile(szFileName + ".Back");
        }

        // An empty payload writes nothing and reports false, and any existing file has already
        // been deleted by then.
        if("" != szFile)
        {
            BRARIBEXDebug.LogReg("[SaveFile]WriteFile");
            bResult = WriteFile(szFileName, szFile);
        }
        else
        {
             bResult = false;
             BRARIBEXDebug.LogReg("[SaveFile]szFile is null");
        }

        Deinit();

        return bResult;

    }

    public String ReadFileAsXMLString(String szFileName)
    {
         String szOKText="";

        Init();

        if (IsFileExist(szFileName))
        {
            // Unlike GetFileString, this reads the file itself and not a ".Back" copy.
            szOKText = ReadFileAsXML(szFileName);
           
        }
        
        Deinit();

        return szOKText;
    }

    public String ReadZipFileAsXMLString(String szFileName,String strProvFile)
    {
        // Calls no Init or Deinit of its own. IsFileExist and CopyFile initialize temporarily when
        // they need to, and the compressed read runs its own Init and Deinit through
        // ReadFileToBuffer.
        String szOKText = "";

        if (IsFileExist(szFileName))
        {
            String szSrcFileName = "";
            String szDesFileName = "";

            szSrcFileName = szFileName;
            szDesFileName = szFileName + ".Back";
            if (!this.IsFileExist(szDesFileName))
            {
                this.CopyFile(szSrcFileName, szDesFileName);
            }

            szOKText = ReadZipFileAsXML(szDesFileName, strProvFile);
        }

        return szOKText;
    }

    private UInt32 Init()
    {
        // The native object is initialized only while m_uFileInit is zero, so repeated calls do
        // not reinitialize it and return the stored value.
        if (this.m_uFileInit == 0)
        {
            m_uFileInit = m_braribexFileAccess.Init();
        }

         return (this.m_uFileInit);
    }

    private void Deinit()
    {
        if (this.m_uFileInit != 0)
        {
            // The native Deinit result is stored, so m_uFileInit returns to zero only if that call
            // returns zero.
            m_uFileInit = this.m_braribexFileAccess.Deinit();

        }
    }

    public  bool IsFileExist(String strPath)
    {
        Boolean bOK= false;

        // bNeedInit records whether this call did the initializing, so the call undoes only its
        // own Init and leaves a caller's session open.
        int bNeedInit = 0;

        if(0 == m_uFileInit)
        {
            bNeedInit = 1;
            Init();
        }

        if(0 != m_uFileInit)
        {
            uint dwInit = 0;
            uint dwISFolder = 0;
            // A native return of zero means the path exists; the folder flag that the call fills
            // in is not read.
            dwInit = m_braribexFileAccess.IsFileExist(strPath, ref dwISFolder);

            if (1 == bNeedInit)
            {
                Deinit();
                bNeedInit = 0;
            }

            if (0 == dwInit)
            {
                bOK = true;
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[IsFileExist]No Init");
        }

        BRARIBEXDebug.LogReg("[IsFileExist]{0}: {1}", strPath, bOK);

        return bOK;
    }

    /// <summary>
    /// Requires a prior Init; the native result is only logged, and callers get no result back.
    /// </summary>
    private  void DeleteFile(String strPath)
    {
         if(0 != m_uFileInit)
        {
            uint dwInit = 0;
            dwInit = this.m_braribexFileAccess.DeleteFile(strPath);

     
            BRARIBEXDebug.LogReg("[DeleteFile]Error code: {0}", dwInit);
        }
        else
        {
            BRARIBEXDebug.LogReg("[DeleteFile]No Init");
        }
    }

    private  void CopyFile(String SrcPath, String DesPath)
    {
        int bNeedInit = 0;

         if(0 == m_uFileInit)
        {
            bNeedInit = 1;
            Init();
        }

        if(0 != m_uFileInit)
        {
             uint dwInit = 0;
             // The native call receives the destination path first, then the source path, then 0;
             // its result is only logged.
             dwInit = this.m_braribexFileAccess.CopyFile(DesPath, SrcPath,0);

             BRARIBEXDebug.LogReg("[CopyFile]Error code: {0}", dwInit);
        }
        else
        {
            BRARIBEXDebug.LogReg("[CopyFile]No Init");
        }

        if (1 == bNeedInit)
        {
            Deinit();
            bNeedInit = 0;
        }
    }

    /// <summary>
    /// Reads a whole file into a new byte array sized by GetFileSize, and returns false with a null
    /// buffer and zero size when the file is missing, empty or unreadable. It always calls Deinit
    /// at the end, so it also closes a session that its caller opened.
    /// </summary>
    public Boolean ReadFileToBuffer(String strPath, out byte[] OutBuf, out uint uBufferSize)
    {
        Boolean bOK = false;
        UInt32 uSize = 0;
        uBufferSize = 0;
        OutBuf = null;

        this.Init();

         if(0 != m_uFileInit)
        {
            uint dwInit = 0;
            dwInit = this.m_braribexFileAccess.GetFileSize(strPath, ref uSize);

            if ((0 == dwInit) && (0 != uSize))
            {
                try
                {

                    // For a 1,024-byte file the array holds 1,024 bytes, and uBufferSize becomes
                    // 1024 only after ReadFile returns zero.
                    OutBuf = new byte[uSize];

                    dwInit = this.m_braribexFileAccess.ReadFile(strPath, OutBuf, uSize);

                    if (0 == dwInit)
                    {
                        uBufferSize = uSize;

                        bOK = true;
                    }
                }
                catch (Exception e)
                {
                    BRARIBEXDebug.LogReg("[ReadFileToBuffer]exc.Msg {0}", e.Message);
                }
            }
        }

         this.Deinit();

         BRARIBEXDebug.LogReg("[ReadFileToBuffer]{0}: {1}", strPath, bOK);

         return bOK;
    }

    private String ReadFile(String strPath)
    {
         String szOKText = "";

         // Needs Init done by the caller, as GetFileString does; otherwise it returns an empty
         // string without reading.
         if(0 != m_uFileInit)
        {
            uint dwInit = 0;
            uint uSize = 0;
            dwInit = this.m_braribexFileAccess.GetFileSize(strPath, ref uSize);

            if ((0 == dwInit) && (0 != uSize))
            {
                try
                {
                    Byte[] bFileCont = new Byte[uSize];

                    dwInit = this.m_braribexFileAccess.ReadFile(strPath, bFileCont, uSize);
                    if(0 == dwInit)
                    {
                        UTF8Encoding utf8 = new UTF8Encoding(true);

                        szOKText = utf8.GetString(bFileCont, 0, (Int32)uSize);
                    }


                }
                catch (Exception e)
                {
                    BRARIBEXDebug.LogReg("[ReadFile]exc.Msg {0} ", e.Message);
                }
            }
        }

         return szOKText;
    }

    private String ReadFileAsXML(String strPath)
    {
        String szOKText = "";

        if (0 != m_uFileInit)
        {
            uint dwInit = 0;
            uint uSize = 0;
            dwInit = this.m_braribexFileAccess.GetFileSize(strPath, ref uSize);

            if ((0 == dwInit) && (0 != uSize))
            {
                try
                {
                    Byte[] bFileCont = new Byte[uSize];

                    dwInit = this.m_braribexFileAccess.ReadFile(strPath, bFileCont, uSize);
                    if (0 == dwInit)
                    {
                        MemoryStream stream1 = new MemoryStream(bFileCont);
                        // Malformed XML throws and is logged, which gives an empty string.
                        // ToString returns the re-serialized, indented document without its XML
                        // declaration, not the original bytes.
                        XDocument xdoc = XDocument.Load(stream1);

                        szOKText = xdoc.ToString();
                    }
                }
                catch (Exception e)
                {
                    BRARIBEXDebug.LogReg("[ReadFileAsXML]e.Msg {0}", e.Message);
                }
            }
        }

        return szOKText;
    }

    private String ReadZipFileAsXML(String strZipDBPath, String strProvFile)
    {
        String szOKText = "";

        byte[] pBuf = null;

        // Null when registration, reading or decoding fails, and parsing is skipped in that case.
        pBuf = ReadCompressData(strZipDBPath, strProvFile);
        if (pBuf != null)
        {
            try
            {
                MemoryStream stream1 = new MemoryStream(pBuf);
                XDocument xdoc = XDocument.Load(stream1);

                szOKText = xdoc.ToString();

                stream1.Dispose();
                stream1.Close();
                stream1 = null;
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("[ReadZipFileAsXML]e.Msg {0}", e.Message);
            }
        }

        return szOKText;
    }
    
    private String GetAllFile(String strPath)
    {
        // Returns null, not an empty string, when the object is not initialized or no names come
        // back. The size that GetAllFileCounts reports is used as the byte length of the buffer,
        // which is decoded as UTF-16 little-endian.
        String szAllFile = null;

        if (0 != m_uFileInit)
        {
            uint dwInit = 0;
            uint uSize = 0;
            String strSearchPattern = "*";

            //get file counts
            dwInit = this.m_braribexFileAccess.GetAllFileCounts(strPath, strSearchPattern, ref uSize);

            //get all files
            if ((0 == dwInit) && (0 != uSize))
            {
                try
                {
                    Byte[] bAllFilesCont = new Byte[uSize];

                    dwInit = this.m_braribexFileAccess.GetAllFileNames(strPath, strSearchPattern, bAllFilesCont, uSize);
                    if (0 == dwInit)
                    {
                        UnicodeEncoding unicode = new UnicodeEncoding();

                        szAllFile = unicode.GetString(bAllFilesCont, 0, (Int32)uSize);
                        BRARIBEXDebug.LogReg("[GetAllFile]All files: {0}", szAllFile);
                    }
                }
                catch (Exception e)
                {
                    BRARIBEXDebug.LogReg("[GetAllFile]exc.Msg {0} ", e.Message);
                }
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetAllFile]No Init");
        }

        return szAllFile;
    }

    private Boolean WriteFile(String strPath, String szFile)
    {
        Boolean bOK = false;

        if (0 != m_uFileInit)
        {
            uint dwInit = 0;

           Encoding utf8 = Encoding.UTF8;
           // Encoding.UTF8.GetBytes emits no byte-order mark, so the file holds only the encoded
           // text.
           Byte[] bFileCont = utf8.GetBytes(szFile);

           dwInit = this.m_braribexFileAccess.WriteFile(strPath, bFileCont, 1, (UInt32)bFileCont.Length);

            BRARIBEXDebug.LogReg("[WriteFile]Error code: " + dwInit);

            // Succeeds only when the native write returns zero.
            bOK = (0 == dwInit);
        }
        else
        {
            BRARIBEXDebug.LogReg("[WriteFile]No Init");
        }

        return bOK;
    }

    /// <summary>
    /// Registers the decoder COM class, loads the compressed file whole, decodes it with szProvFile
    /// passed as the file name, and copies the decoded bytes into a new array. Returns null on any
    /// failure, including when the decoder reports no output.
    /// </summary>
    public byte[] ReadCompressData(String szProvZipPath, String szProvFile)
    {
        byte[] pBuf = null;
        byte[] pOutput = null;

        UInt32 uBufferSize = 0;

        if(RegisterCOM(Constants.CCSDecoderGUID, Constants.CCSDecoderModuleName) == false)
        {
           BRARIBEXDebug.LogReg("[ReadCompressData]RegisterCOM CSDrcoder fail");
           return pBuf;
        }

        // On failure ReadFileToBuffer leaves pBuf null, so returning it yields null.
        if (ReadFileToBuffer(szProvZipPath, out pBuf, out uBufferSize) == false)
        {
           BRARIBEXDebug.LogReg("[ReadCompressData]ReadFileToBuffer fail");
           return pBuf;
        }

        try
        {
             CCSDecoder cCSDecoder = new CCSDecoder();

             ICSDecoder ICsDecoder = cCSDecoder;

             Int32 iDataLength = -1;
             Int32 nLength = Convert.ToInt32(uBufferSize);

             

             // Passing the first element by ref hands the decoder the array's storage as a native
             // pointer, and nLength tells it how many bytes are valid. Success is judged by
             // iDataLength being positive.
             ICsDecoder.Decode(ref pBuf[0], nLength, szProvFile, out iDataLength);

             if (iDataLength > 0)
             {
                pOutput = new byte[iDataLength];

                // GetOutput fills pOutput through the same first-element pointer, up to
                // iDataLength bytes.
                ICsDecoder.GetOutput(ref pOutput[0], iDataLength);

           
             }
        }
        catch (Exception e)
        {
            BRARIBEXDebug.LogReg("[ReadCompressData]e.Msg {0}", e.Message);
        }

       
       return pOutput;
    }

    private Boolean RegisterCOM(String szCLSID, String szDllName)
    {
        Boolean bOK = false;

        try
        {
            // Returns true whenever RegisterComDll does not throw; its numeric result is not
            // checked here.
            uint dwResult = ComBridge.RegisterComDll(szDllName, new Guid(szCLSID));

            bOK = true;
        }
        catch (Exception e)
        {
                BRARIBEXDebug.LogReg("[RegisterCOM]exn.Msg {0}", e.Message);
        }

        return bOK;
    }

    /// <summary>
    /// Because this COM interface derives from IUnknown, its methods map to vtable slots in
    /// declaration order, so they must not be reordered and no member may be inserted between them.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DE10473F-9346-457c-B522-8F7775368BFD")]
    private interface ICSDecoder
    {
        Int64 GetOutput(ref Byte pZipOutBuf, Int32 nSize);
        Int64 Decode( ref Byte byteBuffer, Int32 nImgLen, string fileName, out Int32 nActualDataLength);
        Int64 Test();   
    }
}
