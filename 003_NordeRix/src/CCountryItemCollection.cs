/*
 * Loads country and operator tables from text database files under a root folder, picks the
 * operators that match a SIM's IMSI, and builds the provisioning XML strings that DoProvision
 * hands to a COM provisioning object. The constructor chooses the root folder and loads the
 * operator table once. GetCountryList fills this list with countries, and GetOperatorList(int)
 * builds each country's operators from that table on first use. GetOperatorList(string,
 * eLaunchModeType) searches the table by the IMSI's MCC/MNC prefix, falls back to Conn_Mapping.db,
 * and moves a preferred operator to the front. Shared fields carry the root folder, locale tag,
 * skip-UI flag, last matched MCCMNC and the five XML strings between these calls.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Linq;
using System.Text;
using Microsoft.Phone.InteropServices;
using BRARIBEX.Debug.Log;
using System.Runtime.InteropServices;
using BRARIBEX.Shell;
using BRARIBEX.Shell.FileAccess;
using NordeRix;

/// <summary>
/// The list itself holds the CCountryItem entries. It is empty after construction and is filled by
/// GetCountryList, which GetCountryName also calls on demand while the list is still empty.
/// </summary>
public class CCountryItemCollection : List<CCountryItem>
{
    /// <summary>
    /// Every database and .dbz file name is appended directly to this path, so it must end with a
    /// backslash. The constructor replaces it with the sample folder when that folder holds a
    /// readable Country.db.
    /// </summary>
    private string m_szRootFolderPath = @"\Applications\Install\9edbdbbc-2ab2-df11-8a2f-00237de2db9e\Install\";

    /// <summary>
    /// GetCustProvXML writes the customization clear XML to this file and GetCustClearProvXML reads
    /// it back. GetMultiXML reads it for XML4 before GetCustProvXML overwrites it for XML5, so the
    /// clear XML sent in one provisioning run is the one saved by the previous run.
    /// </summary>
    private string m_szCustClearProvFileName = "CustClear.provxml";
    /// <summary>
    /// Entry name inside an MNS_Conn_ .dbz archive. IsPopAPNSetting treats a non-empty entry as the
    /// signal to offer APN input, and GetConnProvXML reads this entry instead of Conn_00.provxml
    /// when NEW_APNSETTING is requested.
    /// </summary>
    public const string CONNXMLFILE_APNSETTING = "Conn_UserData.provxml";
	/// <summary>
	/// GetCustProvXML and GetCustClearProvXML search the customization XML for this substring, and
	/// its presence turns on the restart warning flag kept by App.
	/// </summary>
	public const string REG_SHOW_REBOOTUI_STRING = "showrebootUI";
    public const string IMSIMAPPINGOPERATOR_DATABASE = "IMSI_Mapping.db";
    public const string IMSIMAPPINGCONSTANTSTRING = "=MNS_Conn_";
    /// <summary>
    /// Compared with the first three characters of a folder name or country code. Operators under
    /// these MCCs, and under MCC_GERMANY, are also collected into m_cIndia and m_cGermany, so a
    /// country holding either code gets one shared operator list.
    /// </summary>
    public const string MCC_INDIA = "404";
    public const string MCC_INDIA2 = "405";
	public const string MCC_GERMANY = "262";
    /// <summary>
    /// The only MCCMNC for which IsUKO2PrePayCase queries the COM object. Any other value returns
    /// false without touching COM.
    /// </summary>
    public const string MCCMNC_O2UK = "23411";
    /// <summary>
    /// The folder that is moved to the front, or chosen alone in no-UI mode, when the prepaid query
    /// succeeds.
    /// </summary>
    public const string FOLDER_NAME_O2UK_PREPAID = "23411_01";

    /// <summary>
    /// Created first in the constructor, so it exists even when a later step throws. Every file
    /// read and write in the class goes through it.
    /// </summary>
    private CFileAccess m_cFileAccess = null;

    /// <summary>
    /// Operator table read from Operaters_Name.db and sorted by MCCMNC. It stays null when that
    /// file cannot be read. GetOperatorList and GetOperatorInTable depend on entries with the same
    /// prefix sitting next to each other.
    /// </summary>
    private COperatorItemCollection m_cOperatorTable = null;

    /// <summary>
    /// Filled by GetOperatorTable with every operator whose folder MCC is 404 or 405, in file order
    /// with its file index. GetOperatorList(int) hands out this same instance rather than a copy.
    /// </summary>
    private COperatorItemCollection m_cIndia = null;// India and India 2
		
	/// <summary>
	/// Same as m_cIndia for folders whose MCC is MCC_GERMANY.
	/// </summary>
	private COperatorItemCollection m_cGermany = null;

	/// <summary>
	/// Recomputed by IsSkipUI only for direct and SIM-change launches; other modes keep the last
	/// value. When true, GetOperatorInTable adds just the first matching operator.
	/// </summary>
	private bool m_bNoUI = false;
	public bool NoUI { get { return m_bNoUI; } set { m_bNoUI = value; } }


	/// <summary>
	/// Locale key from the constructor. In Country.db and Operaters_Name.db, a line whose key
	/// equals this text overrides the default display name of its section.
	/// </summary>
	private string m_szLocal = "";
    /// <summary>
    /// MCCMNC that matched in the last IsSkipUI or GetMappingString call. It is never reset. The
    /// mapping path of GetOperatorList passes it to GetOperatorInTable as the real MCCMNC, so it
    /// must be written before that call.
    /// </summary>
    private string m_szMCCMNC = "";
	
	// Multi-XML datas
    private string m_szXML1 = "";
    /// <summary>
    /// Filled in order by GetMultiXML: CID XML, connection clear, connection, customization clear,
    /// customization. DoProvision passes all five, each with its length; empty strings go through
    /// with length 0.
    /// </summary>
    private string m_szXML2 = "";
    private string m_szXML3 = "";
    private string m_szXML4 = "";
    private string m_szXML5 = "";

    /// <summary>
    /// Uses \CSWM7_sample\ as the root only when its Country.db exists and reads as non-empty text;
    /// otherwise it keeps the install path. Any exception is logged and swallowed, which can leave
    /// m_cOperatorTable null.
    /// </summary>
    public CCountryItemCollection(string szLocal)
    {
        BRARIBEXDebug.LogReg("[CCountryItemCollection]+ szLocal:{0}", szLocal);
        m_szLocal = szLocal;
        string szSampleFolderPath = @"\CSWM7_sample\";
        try
        {
            m_cFileAccess = new CFileAccess();
            string szSampleFilePath = szSampleFolderPath + @"Country.db";
            if (!m_cFileAccess.IsFileExist(szSampleFilePath))
            {
                BRARIBEXDebug.LogReg("[CCountryItemCollection]File not under \\CSWM7_sample\\");
                m_szRootFolderPath = @"\Applications\Install\9edbdbbc-2ab2-df11-8a2f-00237de2db9e\Install\";
            }
            else
            {
                string szFile = "";
                szFile = m_cFileAccess.GetFileString(szSampleFilePath);
                if (szFile == "")
                {
                    BRARIBEXDebug.LogReg("[CCountryItemCollection]No file read under \\CSWM7_sample\\");
                    m_szRootFolderPath = @"\Applications\Install\9edbdbbc-2ab2-df11-8a2f-00237de2db9e\Install\";
                }
                else
                {
                    m_szRootFolderPath = szSampleFolderPath;
                }
            }            
            // Must come after the root folder is chosen, because GetOperatorTable reads
            // Operaters_Name.db from m_szRootFolderPath.
            m_cOperatorTable = GetOperatorTable();
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[CCountryItemCollection]exc.Msg {0}", exc.Message);
        }
        BRARIBEXDebug.LogReg("[CCountryItemCollection]-");
    }

    /// <summary>
    /// Returns false only when Country.db cannot be read as non-empty text. The list is not cleared
    /// first; GetCountryName calls this only while Count is 0. A parse exception from ParseFile is
    /// not caught here and reaches the caller.
    /// </summary>
    public bool GetCountryList()
    {
        BRARIBEXDebug.LogReg("[GetCountryList]+");
        bool bRet = false;
        StreamReader sReader = GetFileStream(m_szRootFolderPath + "Country.db");
        if (sReader != null)
        {
            ParseFile(sReader);
            // Sorting by display name must come before combining, because CombineSameCountryItem
            // merges only neighbouring items with equal names.
            this.Sort(ComparerCountryItem);
            CombineSameCountryItem();
			bRet = true;
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetCountryList]sReader = null");
        }
        BRARIBEXDebug.LogReg("[GetCountryList]-");
		
		return bRet ;
    }

    /// <summary>
    /// Scans every country and every code it holds, and returns "" when nothing matches. The break
    /// exits only the inner loop, so scanning goes on through later items, and the last item
    /// listing szMCC supplies the name.
    /// </summary>
    public string GetCountryName(string szMCC)
    {
        BRARIBEXDebug.LogReg("[GetCountryName]+ szMCC:{0}", szMCC);
        string szCountryName = "";
        if (this != null)
        {
            if (this.Count == 0)
            {
                GetCountryList();
            }

            if (this.Count > 0)
            {
                foreach (CCountryItem item in this)
                {
                    List<string> tempList = item.CountryCode;
                    if (tempList != null && tempList.Count > 0)
                    {
                        foreach (string szTemp in tempList)
                        {
                            if (szMCC == szTemp)
                            {
                                szCountryName = item.DisplayName;
                                break;
                            }
                        }
                    }
                    else
                    {
                        BRARIBEXDebug.LogReg("[GetCountryName]: CountryCode is null or have no item");
                    }
                }
            }
            else
            {
                BRARIBEXDebug.LogReg("[GetCountryName]: this have no item");
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetCountryName]: this is null");
        }

        BRARIBEXDebug.LogReg("[GetCountryName]- szCountryName:{0}", szCountryName);
        return szCountryName;
    }


    /// <summary>
    /// Parses Operaters_Name.db, where a [folder] header starts an operator and key=value lines
    /// below it set its name. Each header adds an item whose sequence number is its position in the
    /// file. A "displayname" line fills the name only while it is empty, and a line keyed by the
    /// locale always overwrites it, so a locale name wins in either order. Exceptions are logged
    /// and the items parsed so far are kept. The result is sorted by MCCMNC, and null is returned
    /// only when the file is unreadable.
    /// </summary>
    public COperatorItemCollection GetOperatorTable()
    {
        BRARIBEXDebug.LogReg("[GetOperatorTable]+");
        COperatorItemCollection cItemCollection = null;
        StreamReader sReader = GetFileStream(m_szRootFolderPath + "Operaters_Name.db");
        if (sReader != null)
        {
            try
            {
                cItemCollection = new COperatorItemCollection();
                m_cIndia = new COperatorItemCollection();
                m_cGermany = new COperatorItemCollection();
                string szOneLine = sReader.ReadLine();
                int nIndex = 0;
                bool bIndia = false;
				bool bGermany = false;
                while (szOneLine != null)
                {
                    int nPosL = szOneLine.IndexOf("[");
                    int nPosR = szOneLine.IndexOf("]");
                    // IndexOf returns -1 when a bracket is missing, so this accepts only lines
                    // with '[' before or at ']'. Every other line is treated as key=value.
                    if (0 <= nPosL && nPosL <= nPosR)
                    {
                        // India and Germany items are copied only when the next header or the end
                        // of file is reached. By then the display-name lines under the previous
                        // header have been applied, so the copy carries the final name.
                        if (bIndia)
                        {
                            m_cIndia.AddItem(cItemCollection[nIndex - 1].FolderName, cItemCollection[nIndex - 1].DisplayName, nIndex - 1, cItemCollection[nIndex - 1].InputMCCMNC);
                            bIndia = false;
                        }
						
						if (bGermany)
                        {
                            m_cGermany.AddItem(cItemCollection[nIndex - 1].FolderName, cItemCollection[nIndex - 1].DisplayName, nIndex - 1, cItemCollection[nIndex - 1].InputMCCMNC);
                            bGermany = false;
                        }
						
                        string szFolderName = szOneLine.Substring(nPosL + 1, nPosR - nPosL - 1);
                        int nMNCStart = szFolderName.IndexOf("_");
                        // For [40401_00], the folder is 40401_00 and InputMCCMNC is the text
                        // before the first underscore, 40401. The MCC taken below is 404.
                        cItemCollection.AddItem(szFolderName, "", nIndex, szFolderName.Substring(0, nMNCStart));
                        nIndex++;
                        string szMCC = szFolderName.Substring(0, 3);
                        if (szMCC == MCC_INDIA || szMCC == MCC_INDIA2)
                        {
                            bIndia = true;
                        }
						
						if (szMCC == MCC_GERMANY)
                        {
                            bGermany = true;
                        }
                    }
                    else
                    {
                        int nAssignPos = szOneLine.IndexOf("=");
                        if (0 <= nAssignPos)
                        {
                            string szTag = szOneLine.Substring(0, nAssignPos);
                            string szVal = szOneLine.Substring(nAssignPos + 1);
							
                            // Key=value lines before the first header would index item -1 and
                            // throw, ending the parse through the catch below.
                            switch(szTag)
                            {
                                case "displayname":
                                {
                                    if (cItemCollection[nIndex - 1].DisplayName == "")
                                    {
                                        cItemCollection[nIndex - 1].DisplayName = szVal;
                                    }
                                    break;
                                }
                                default:
                                {
                                    if (szTag == m_szLocal)
                                    {
                                       cItemCollection[nIndex - 1].DisplayName = szVal;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    szOneLine = sReader.ReadLine();
                }
                // The last section has no following header, so a pending India or Germany item is
                // flushed here.
                if (bIndia)
                {
                    m_cIndia.AddItem(cItemCollection[nIndex - 1].FolderName, cItemCollection[nIndex - 1].DisplayName, nIndex - 1, cItemCollection[nIndex - 1].InputMCCMNC);
                    bIndia = false;
                }
				
				if (bGermany)
                {
                    m_cGermany.AddItem(cItemCollection[nIndex - 1].FolderName, cItemCollection[nIndex - 1].DisplayName, nIndex - 1, cItemCollection[nIndex - 1].InputMCCMNC);
                    bGermany = false;
                }
            }
            catch(Exception exc)
            {
                BRARIBEXDebug.LogReg("[GetOperatorTable]exc.Msg {0}", exc.Message);
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetOperatorTable]sReader is null");
        }
        if (cItemCollection != null)
        {
            // The scans in GetOperatorList and GetOperatorInTable stop at the first non-matching
            // entry after a match. They rely on this sort to keep all folders of one MCC or MCCMNC
            // contiguous.
            cItemCollection.Sort(cItemCollection.ComparerItemByMCCMNC);
        }

        BRARIBEXDebug.LogReg("[GetOperatorTable]-");
        return cItemCollection;
    }

    /// <summary>
    /// Builds a country's operator list on the first request and caches it on the item, so later
    /// calls return the same collection. nIndex must be a valid list index. An India or Germany
    /// code makes the item share m_cIndia or m_cGermany, and the break skips its remaining codes.
    /// For other codes, the contiguous run of sorted table entries with that MCC is added, each
    /// through AddOperatorItem, which looks up its display name. Errors are logged and leave a
    /// partly filled collection.
    /// </summary>
    public COperatorItemCollection GetOperatorList(int nIndex)
    {        
        BRARIBEXDebug.LogReg("[GetOperatorList]+ index: {0}", nIndex);       
        CCountryItem item = this[nIndex];
        if (item.OperatorCollection == null)
        {
            try
            {
                item.OperatorCollection = new COperatorItemCollection();
                int nCount = m_cOperatorTable.Count();
                foreach (string szMCC in item.CountryCode)
                {
                    if (szMCC == MCC_INDIA ||szMCC == MCC_INDIA2 )
                    {
                        if (m_cIndia != null)
                        {
                            // This replaces the empty collection created above. The later
                            // SortOperatorCollection call therefore sorts the shared instance in
                            // place.
                            item.OperatorCollection = m_cIndia;
                            break;
                        }
                    }
					
					if (szMCC == MCC_GERMANY ){  
						if (m_cGermany != null){
							item.OperatorCollection = m_cGermany;
                            break;
                        }
					}
						
                    bool bFindMCC = false;
                    // bFindMCC marks that the run of this MCC has started, so the first different
                    // MCC after it ends the scan early.
                    for (int j = 0; j < nCount; j++)
                    {
                        string szMCCFind = m_cOperatorTable[j].FolderName.Substring(0, 3);
                        if (szMCCFind == szMCC)
                        {
                            string szFolderName = m_cOperatorTable[j].FolderName;
                            // For a folder such as 23411_01, this passes 23411 as the item's
                            // MCCMNC.
                            int nMNCStart = szFolderName.LastIndexOf("_");
                            AddOperatorItem(szFolderName, item.OperatorCollection, szFolderName.Substring(0, nMNCStart));
                            bFindMCC = true;
                        }
                        else
                        {
                            if (bFindMCC)
                            {
                                break;
                            }
                        }
                    }
                }
                item.OperatorCollection.SortOperatorCollection();
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[GetOperatorList]exc.Msg {0}", exc.Message);
            }
        }

        BRARIBEXDebug.LogReg("[GetOperatorList]-");
        return item.OperatorCollection;
    }

	
	/********************************************************************************/
    /// <summary>
    /// GetDefaultOperator
    /// </summary>
    /// <function Name="GetDefaultOperator"> Return the index of the default operator</function> 
    /// <param Name="cOperatorItemCollection"> Input the operator collection</param>
    /// <param Name="strIMSI"> Input the IMSI string for search</param>
    public int GetDefaultOperator(COperatorItemCollection cOperatorItemCollection, string strIMSI)
    {
        int nIndex = 0;
        string szMCCMNC = strIMSI.Substring(0, 5) ;
        string szMCCMNC2 = strIMSI.Substring(0, 6) ;
   		if (cOperatorItemCollection != null && cOperatorItemCollection.Count > 0)
        {
          	int nItem ;
          	int nItem2 ;
        	foreach (COperatorItem item in cOperatorItemCollection)
        	{
				nItem = item.FolderName.IndexOf(szMCCMNC) ; 
				nItem2 = item.FolderName.IndexOf(szMCCMNC2) ; 
				if (nItem >= 0 || nItem2 >= 0)
				{
					BRARIBEXDebug.LogReg("[GetDefaultOperator]{0}", item.FolderName);
					nIndex = cOperatorItemCollection.IndexOf(item);
					break;
				}else{
					continue;
				}
            }
        }else{
			BRARIBEXDebug.LogReg("[GetDefaultOperator]: cOperatorItemCollection is null or have no item");
		}

        return nIndex;
    }

    /********************************************************************************/
    /// <summary>
    /// ChangeDefaultOperatorBySpecialCase
    /// </summary>
    /// <function Name="ChangeDefaultOperatorBySpecialCase"> Return the default operator after changing, you can define some special cases here.</function> 
    /// <param Name="strDBName"> Input the IMSI_Mapping.db file name</param>
    /// <param Name="strIMSI"> Input the IMSI string for search</param>
    /// <param Name="cOperatorItemCollection"> Input the original operator collection</param>
    private COperatorItemCollection ChangeDefaultOperatorBySpecialCase(string strDBName, string strIMSI, COperatorItemCollection cOperatorItemCollection)
    {
        BRARIBEXDebug.LogReg("[ChangeDefaultOperatorBySpecialCase]+");
        
        try
        {
        	if (cOperatorItemCollection != null && cOperatorItemCollection.Count > 0)
            {
            	// This part is a special handling for need to change the(from MSISDN mapping to IMSI mapping) location of 
            	// O2 UK prepaid, we need to move the IMSI operator to top of list
            	if (MCCMNC_O2UK == strIMSI.Substring(0, 5))
                {
                    if (IsUKO2PrePayCase(MCCMNC_O2UK))
                    {
                        foreach (COperatorItem cOperatorItem in cOperatorItemCollection)
                        {
                            if (cOperatorItem.FolderName == FOLDER_NAME_O2UK_PREPAID)
                            {
                                // The break right after the move is required: changing a List
                                // during foreach makes the enumerator throw on its next step.
                                cOperatorItemCollection.RemoveAt(cOperatorItemCollection.IndexOf(cOperatorItem));
                                // we need to move the IMSI operator to top( that is 23411_00 -> 23411_01(IMSI operator))
                                cOperatorItemCollection.Insert(0, cOperatorItem);
                                break;
                            }
                        }
                    }
                }
                else
                {	//The following part for need to change the mapping location, but this operator is not only one default for both MSISDN and IMSI,
                    //we need move the IMSI operator to top of list, that we provising the IMSI default operator.
                    string strIMSIMappingFolderName = GetIMSIMappingFolderName(strDBName, strIMSI);

                    if (strIMSIMappingFolderName != null && strIMSIMappingFolderName.Length > 0 &&
                       cOperatorItemCollection != null && cOperatorItemCollection.Count > 0)                        
                    {
                        foreach (COperatorItem cOperatorItem in cOperatorItemCollection)
                        {
                            if (cOperatorItem.FolderName == strIMSIMappingFolderName)
                            {
                                cOperatorItemCollection.RemoveAt(cOperatorItemCollection.IndexOf(cOperatorItem));
                                // we need to move the IMSI operator(strIMSIMappingOperatorName) to top
                                cOperatorItemCollection.Insert(0, cOperatorItem);
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[ChangeDefaultOperatorBySpecialCase]exc.Msg {0}", exc.Message);
        }

        BRARIBEXDebug.LogReg("[ChangeDefaultOperatorBySpecialCase]-");
        return cOperatorItemCollection;
    }

    /// <summary>
    /// Always returns a non-null collection, possibly empty. The IMSI is first searched directly.
    /// If nothing matches, the left side of the matching Conn_Mapping line is searched as if it
    /// were an IMSI. Finally, a preferred operator is moved to the front. An exception part-way is
    /// logged and returns whatever was added so far.
    /// </summary>
    public COperatorItemCollection GetOperatorList(string strIMSI, eLaunchModeType eLaunchMode)
    {
        BRARIBEXDebug.LogReg("[GetOperatorList]IMSI:{0}, LaunchMode:{1}", strIMSI, eLaunchMode);
        COperatorItemCollection cOperatorItemCollection = null;

        try
        {
            cOperatorItemCollection = new COperatorItemCollection();
 		    // Other launch modes reuse m_bNoUI from the previous call or from the NoUI setter.
 		    if ( eLaunchMode == eLaunchModeType.LAUNCHMODE_DIRECT || eLaunchMode == eLaunchModeType.LAUNCHMODE_SIMCHANGE)
            {
                m_bNoUI = IsSkipUI(strIMSI);
            }
			
            if (!GetOperatorInTable(strIMSI, "", cOperatorItemCollection, m_bNoUI))
            {
                BRARIBEXDebug.LogReg("[GetOperatorList]GetOperatorInTable not found, go mapping");
                // GetMappingString also writes m_szMCCMNC. The second search passes that value so
                // the added items record the MCCMNC the SIM actually matched rather than the
                // mapped one.
                string szMappingString = GetMappingString("Conn_Mapping.db", "Conn_Mapping", strIMSI);
                if (szMappingString != "")
                {
                    BRARIBEXDebug.LogReg("[GetOperatorList]GetMappingString: {0}", szMappingString);
                    if (!GetOperatorInTable(szMappingString, m_szMCCMNC, cOperatorItemCollection, m_bNoUI))
                    {
                        BRARIBEXDebug.LogReg("[GetOperatorList]GetOperatorInTable not found by mapping");
                    }
                    else
                    {
                        BRARIBEXDebug.LogReg("[GetOperatorList]GetOperatorInTable success by mapping");
                    }
                }
                else
                {
                    BRARIBEXDebug.LogReg("[GetOperatorList]GetMappingString not matched in mapping table");
                }
            }
            else
            {
                BRARIBEXDebug.LogReg("[GetOperatorList]GetOperatorInTable success");
            }

            // Go to Get the 'default or suggested operator' in IMSI mapping table.
            ChangeDefaultOperatorBySpecialCase(IMSIMAPPINGOPERATOR_DATABASE, strIMSI, cOperatorItemCollection);
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[GetOperatorList]exc.Msg {0}", exc.Message);
        }

        BRARIBEXDebug.LogReg("[GetOperatorList]-");
        return cOperatorItemCollection;
    }

    /// <summary>
    /// Scans Conn_Mapping.db for the [Skip_UI] section and stops at the next header. Empty lines
    /// and lines starting with ';' are ignored. A line counts only when its first three characters
    /// equal the IMSI's MCC; its comma-separated values after '=' are then compared with the IMSI's
    /// 5- and 6-digit prefixes. Example: 234=23410,23411 with IMSI 23411... fails on 23410, then
    /// matches the tail 23411, returning true and storing 23411 in m_szMCCMNC.
    /// </summary>
    private bool IsSkipUI(string strIMSI)
    {
        BRARIBEXDebug.LogReg("[IsSkipUI]+");
        bool bRet = false;
        string szMCCMNC = "";
        string szMCCMNC2 = "";
        if (strIMSI.Length >= 5)
        {
            szMCCMNC = strIMSI.Substring(0, 5);
            szMCCMNC2 = strIMSI.Substring(0, 6);
        }
        else
        {
            BRARIBEXDebug.LogReg("[IsSkipUI]strIMSI shorter then 5");
            return false;
        }

        StreamReader sReader = GetFileStream(m_szRootFolderPath + "Conn_Mapping.db");
        if (sReader != null)
        {
            bool bStart = false;
            string szOneLine = sReader.ReadLine();
            while (szOneLine != null && !bRet)
            {
                if (szOneLine != "" && szOneLine.Substring(0, 1) != ";")
                {
                    int nPosL = szOneLine.IndexOf("[");
                    int nPosR = szOneLine.IndexOf("]");
                    if (0 <= nPosL && nPosL <= nPosR)
                    {
                        if (bStart)
                        {
                            break;
                        }
                        string szSubString = szOneLine.Substring(nPosL + 1, nPosR - 1);
                        if (szSubString == @"Skip_UI")
                        {
                            bStart = true;
                        }
                    }
                    else
                    {
                        if (bStart)
                        {
                            string szTempFolderName = szOneLine.Substring(0, 3);
                            if (szTempFolderName == strIMSI.Substring(0, 3))
                            {
                                int nPos = szOneLine.IndexOf("=");
                                if (nPos > 0)
                                {
                                    string szSubString = szOneLine.Substring(nPos + 1);
                                    // Each pass takes the text before the next comma and drops it
                                    // from szSubString. The last entry has no comma and is
                                    // compared whole in the else branch, which ends the loop.
                                    while (szSubString != "")
                                    {
                                        int nSubPos = szSubString.IndexOf(",");
                                        if (nSubPos > 0)
                                        {
                                            string szTemp = szSubString.Substring(0, nSubPos);
                                            if (szTemp == szMCCMNC || szTemp == szMCCMNC2)
                                            {
                                                BRARIBEXDebug.LogReg("[IsSkipUI]{0} skip in mid" , szTemp);
                                                m_szMCCMNC = szTemp ;
                                                bRet = true;
                                                break;
                                            }
                                            szSubString = szSubString.Substring(nSubPos + 1);
                                        }
                                        else
                                        {
                                            if (szSubString == szMCCMNC || szSubString == szMCCMNC2)
                                            {
                                                BRARIBEXDebug.LogReg("[IsSkipUI]{0} skip in end", szSubString);
                                                m_szMCCMNC = szSubString ;
                                                bRet = true;
                                            }
                                            break;
                                        }
                                    }
                                }        

                            }

                        }
                    }
                }
                szOneLine = sReader.ReadLine();
            }
        }

        BRARIBEXDebug.LogReg("[IsSkipUI]-");
        return bRet;
    }

    /// <summary>
    /// Scans the section named szSearchTag, using the same rules as IsSkipUI, and returns the text
    /// between index 4 and '=' of the first line whose value list holds the IMSI's 5- or 6-digit
    /// prefix. Example: 234_234150=23499,234990 with IMSI 23499... returns 234150 and stores 23499
    /// in m_szMCCMNC. It returns "" for IMSIs shorter than five characters, an unreadable file, or
    /// no match. Unlike the other parsers, it accepts a 5-character input.
    /// </summary>
    private string GetMappingString(string szDBName, string szSearchTag, string strIMSI)
    {
        BRARIBEXDebug.LogReg("[GetMappingString]+");
        string szMCCMNC = "";
        string szMCCMNC2 = "";
        if (strIMSI.Length >= 5)
        {
            szMCCMNC = strIMSI.Substring(0, 5);
            szMCCMNC2 = strIMSI.Length >= 6 ? strIMSI.Substring(0, 6) : "";
        } 
        else 
        {
            BRARIBEXDebug.LogReg("[GetMappingString]Input IMSI length shorter then 5");
            return "" ;
        }
        string szRet = "";
        bool bStart = false;
        bool bMatch = false;

        StreamReader sReader = GetFileStream(m_szRootFolderPath + szDBName);
        if (sReader != null)
        {
            string szOneLine = sReader.ReadLine();
            while (szOneLine != null && !bMatch)
            {
                if (szOneLine != "" && szOneLine.Substring(0, 1) != ";")
                {
                    int nPosL = szOneLine.IndexOf("[");
                    int nPosR = szOneLine.IndexOf("]");
                    if (0 <= nPosL && nPosL <= nPosR)
                    {
                        if (bStart)
                        {
                            break;
                        }
                        string szSubString = szOneLine.Substring(nPosL + 1, nPosR - 1);
                        if (szSubString == szSearchTag)
                        {
                            bStart = true;
                        }
                    }
                    else
                    {
                        if (bStart)
                        {
                            string szTempFolderName = szOneLine.Substring(0, 3);
                            if (szTempFolderName == strIMSI.Substring(0, 3))
                            {
                                int nPos = szOneLine.IndexOf("=");
                                if (nPos > 0)
                                {
                                    // The first three characters hold the MCC and one separator
                                    // character follows, so the key starts at index 4.
                                    string szLeftSide = szOneLine.Substring(4, nPos - 4);
                                    string szSubString = szOneLine.Substring(nPos + 1);
                                    while (szSubString != "")
                                    {
                                        int nSubPos = szSubString.IndexOf(",");
                                        if (nSubPos > 0)
                                        {
                                            string szTemp = szSubString.Substring(0, nSubPos);
                                            if (szTemp == szMCCMNC || szTemp == szMCCMNC2)
                                            {
                                                szRet = szLeftSide;
                                                m_szMCCMNC = szTemp;
                                                bMatch = true;
                                                break;
                                            }
                                            szSubString = szSubString.Substring(nSubPos + 1);
                                        }
                                        else
                                        {
                                            if (szSubString == szMCCMNC || szSubString == szMCCMNC2)
                                            {
                                                szRet = szLeftSide;
                                                m_szMCCMNC = szSubString;
                                                bMatch = true;
                                            }
                                            break;
                                        }
                                    }
                                }
                                
                            }
                            
                        }
                    }
                }

                szOneLine = sReader.ReadLine();
            }
        }
        
        BRARIBEXDebug.LogReg("[GetMappingString]- {0}", szRet);
        return szRet;
    }

	/// <summary>
	/// Walks the sorted table, adds every operator whose folder name contains the IMSI's MCCMNC,
	/// and stops at the first miss after a hit. It returns whether anything matched. The collection
	/// is sorted at the end even when nothing was added.
	/// </summary>
	private bool GetOperatorInTable(string strSearchingIMSI, string strRealMCCMNC, COperatorItemCollection OperatorCollection, bool bNoUI)
    {
        BRARIBEXDebug.LogReg("[GetOperatorInTable]+ bNoUI = {0}", bNoUI);
        string szMCCMNC = "";
        string szMCCMNC2 = "";
        if (strSearchingIMSI.Length >= 5)
        {
            szMCCMNC = strSearchingIMSI.Substring(0, 5);
            szMCCMNC2 = strSearchingIMSI.Substring(0, 6);
        } 
        else 
        {
            BRARIBEXDebug.LogReg("[GetOperatorInTable]Input IMSI length shorter then 5: {0}", strSearchingIMSI);
            return false ;
        }
        int nCount = m_cOperatorTable.Count();
        bool bFindMCC = false;
        for (int j = 0; j < nCount; j++)
        {
            string szMCCMNCFind = "";
            // An 8-character folder such as 23411_01 is searched for the 5-digit prefix, and a
            // 9-character folder for the 6-digit prefix, so the folder's length decides the MNC
            // length. For any other length the search text stays empty, and IndexOf of an empty
            // string returns 0, so such a folder counts as a match.
            if (m_cOperatorTable[j].FolderName.Length == 8)
            {
                szMCCMNCFind = szMCCMNC;
            } 
            else if (m_cOperatorTable[j].FolderName.Length == 9)
            {
                szMCCMNCFind = szMCCMNC2;
            } 
            
            int nPosMCC = m_cOperatorTable[j].FolderName.IndexOf(szMCCMNCFind);
            if (0 <= nPosMCC)
            {
                // On the mapping path, the real MCCMNC replaces the search key both as the item's
                // stored MCCMNC and as the input to the prepaid check below.
                if (strRealMCCMNC != "")
                {
                    BRARIBEXDebug.LogReg("[GetOperatorInTable]RealMCCMNC: {0}", strRealMCCMNC);
                    szMCCMNCFind = strRealMCCMNC;
                }

                // In no-UI mode, the single operator added is the prepaid folder when the prepaid
                // query succeeds. Otherwise it is the folder named in IMSI_Mapping.db, and only
                // when neither yields a name is it the table entry itself.
                if (bNoUI)
                {
                    string strIMSISuggestedFolderName = null ;
                    
                    if (IsUKO2PrePayCase(szMCCMNCFind))
                    {
                        for (int i = j; i < nCount; i++)
                        {
                            if (m_cOperatorTable[i].FolderName == FOLDER_NAME_O2UK_PREPAID)
                            {
                                strIMSISuggestedFolderName = m_cOperatorTable[i].FolderName;
                            }
                        }
                    }
                    else
                    {
                        strIMSISuggestedFolderName = GetIMSIMappingFolderName(IMSIMAPPINGOPERATOR_DATABASE, strSearchingIMSI);
                    }

                    if (strIMSISuggestedFolderName != null && !String.IsNullOrEmpty(strIMSISuggestedFolderName))
                    {                   
                        AddOperatorItem(strIMSISuggestedFolderName, OperatorCollection, szMCCMNCFind);
                    }
                    else
                    {
                        AddOperatorItem(m_cOperatorTable[j].FolderName, OperatorCollection, szMCCMNCFind) ;
                    }
                }
                else
                {
                    AddOperatorItem(m_cOperatorTable[j].FolderName, OperatorCollection, szMCCMNCFind);
                }
                bFindMCC = true;                
                // In no-UI mode, only the first match is needed, so the scan ends here.
                if (bNoUI)
                {
                    break;
                }
            }
            else
            {
                if (bFindMCC)
                {
                    break;
                }
            }
        }
        OperatorCollection.SortOperatorCollection();

        BRARIBEXDebug.LogReg("[GetOperatorInTable]- bRet:{0}", bFindMCC);
        return bFindMCC;
    }
	/********************************************************************************/

    private void GetMultiXML(string strCID, COperatorItemCollection cOperatorItemCollection, string strDisplayName, eAPPLYAPNSETTING eApplyAPNSetting)
    {
        // Get Multi-XML datas
        string szXMLLog = "";
        // Logs at most the first 500 characters of each XML. The order of the calls matters. The
        // CID call can write its one-time marker file. XML4 reads the saved customization clear
        // file before XML5 overwrites it with the current operator's clear XML. Both customization
        // calls can set the restart warning flag.
        int nLogStringLength = 500;
        m_szXML1 = GetCIDXML(strCID);
        if (m_szXML1.Length > nLogStringLength) { szXMLLog = m_szXML1.Substring(0, nLogStringLength); }
        else { szXMLLog = m_szXML1; }
        BRARIBEXDebug.LogReg("[GetMultiXML]m_szXML1, len: {0}, sz: {1}", m_szXML1.Length, szXMLLog);

        // m_szXML2: GetConnClearProvXML
        m_szXML2 = GetConnClearProvXML(cOperatorItemCollection, strDisplayName);
        if (m_szXML2.Length > nLogStringLength) { szXMLLog = m_szXML2.Substring(0, nLogStringLength); }
        else { szXMLLog = m_szXML2; }
        BRARIBEXDebug.LogReg("[GetMultiXML]m_szXML2, len: {0}, sz: {1}", m_szXML2.Length, szXMLLog);

        // m_szXML3: GetConnProvXML
        m_szXML3 = GetConnProvXML(cOperatorItemCollection, strDisplayName, eApplyAPNSetting);
        if (m_szXML3.Length > nLogStringLength) { szXMLLog = m_szXML3.Substring(0, nLogStringLength); }
        else { szXMLLog = m_szXML3; }
        BRARIBEXDebug.LogReg("[GetMultiXML]m_szXML3, len: {0}, sz: {1}", m_szXML3.Length, szXMLLog);

		// m_szXML4: GetCustClearProvXML
        m_szXML4 = GetCustClearProvXML();
		if (m_szXML4.Length > nLogStringLength) { szXMLLog = m_szXML4.Substring(0, nLogStringLength); }
		else { szXMLLog = m_szXML4; }
		BRARIBEXDebug.LogReg("[GetMultiXML]m_szXML4, len: {0}, sz: {1}", m_szXML4.Length, szXMLLog);

        // m_szXML5: GetCustProvXML
        m_szXML5 = GetCustProvXML(cOperatorItemCollection, strDisplayName);
        if (m_szXML5.Length > nLogStringLength) { szXMLLog = m_szXML5.Substring(0, nLogStringLength); }
		else { szXMLLog = m_szXML5; }
		BRARIBEXDebug.LogReg("[GetMultiXML]m_szXML5, len: {0}, sz: {1}", m_szXML5.Length, szXMLLog);
    }

    // Provsioning with given XMLs
    public bool DoProvision(string strCID, COperatorItemCollection cOperatorItemCollection, string strDisplayName, eAPPLYAPNSETTING eApplyAPNSetting)
    {
        // Returns true only when MultipleDMProvisionXML returns 0. Any exception is logged and
        // yields false. The files written while building the XML remain even when provisioning
        // fails.
        bool bRet = false;

        try
        {
            // Genarate XML stings
            GetMultiXML(strCID, cOperatorItemCollection, strDisplayName, eApplyAPNSetting);

            // Register DMXMLCOM.dll
            uint nRet = ComBridge.RegisterComDll(@"Applications\Install\a858791b-15c9-421d-aef7-f1f411e2b407\Install\DMXMLCOM.dll", new Guid("9B0F4E01-7172-4A75-86AC-7F27AA9DD02D"));
            // The registration result is only logged here; a failure shows up as an exception when
            // the COM object is created or called.
            BRARIBEXDebug.LogReg("[DoProvision]RegisterComDll: {0}", nRet);

            // DO DM
            CProvisonXML cDM = new CProvisonXML();
            IProvisonXML IdmSet = (IProvisonXML)cDM;

            bRet = (0 == IdmSet.MultipleDMProvisionXML(m_szXML1.Length, m_szXML1,
                                          m_szXML2.Length, m_szXML2,
                                          m_szXML3.Length, m_szXML3,
                                          m_szXML4.Length, m_szXML4,
                                          m_szXML5.Length, m_szXML5));
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[DoProvision]Msg: {0}", exc.Message);
            BRARIBEXDebug.LogReg("[DoProvision]Exception: {0}", exc.ToString());
        }
        return bRet;
    }

    // Connection Data for Provsion Process
    public string GetConnProvXML(COperatorItemCollection cOperatorItemCollection, string strDisplayName, eAPPLYAPNSETTING eApplyAPNSetting)
    {
        // Uses the first operator whose display name equals strDisplayName and reads from its
        // MNS_Conn_<folder>.dbz archive. NEW_APNSETTING reads Conn_UserData.provxml and fills in
        // the user's APN values. Any other setting reads Conn_00.provxml unchanged. It returns ""
        // for an empty collection or no matching name.
        string szProvXML = "";
        if (cOperatorItemCollection != null && cOperatorItemCollection.Count > 0)
        {
            foreach (COperatorItem item in cOperatorItemCollection)
            {
                if (item.DisplayName == strDisplayName)
                {
                    string szFileName = m_szRootFolderPath + "MNS_Conn_" + item.FolderName + ".dbz";
                    if (eAPPLYAPNSETTING.NEW_APNSETTING == eApplyAPNSetting)
                    {
                        string szTempProvXML = string.Empty;
                        szTempProvXML = m_cFileAccess.ReadZipFileAsXMLString(szFileName, CONNXMLFILE_APNSETTING);
                        szProvXML = XmlReplace2NewAPNSetting(szTempProvXML);
                        BRARIBEXDebug.LogReg("[GetConnProvXML] ApplyNewAPNSetting");
                    }
                    else
                    {
                        szProvXML = m_cFileAccess.ReadZipFileAsXMLString(szFileName, "Conn_00.provxml");
                        BRARIBEXDebug.LogReg("[GetConnProvXML] eApplyAPNSetting = {0}", eApplyAPNSetting);
                    }
                    
                    break;
                }				                
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetConnProvXML]: cOperatorItemCollection is null  or have no item");
        }

        return szProvXML;
    }

    // Connection Data for Clear Provsion Process
    public string GetConnClearProvXML(COperatorItemCollection cOperatorItemCollection, string strDisplayName)
    {
        // Same operator lookup as GetConnProvXML, but reads Conn_00_Clear.provxml from the
        // archive. It returns "" when no operator matches.
        string szClearProvXML = "";
        if (cOperatorItemCollection != null && cOperatorItemCollection.Count > 0)
        {
            foreach (COperatorItem item in cOperatorItemCollection)
            {
                if (item.DisplayName == strDisplayName)
                {
                    string szFileName = m_szRootFolderPath + "MNS_Conn_" + item.FolderName + ".dbz";
					szClearProvXML = m_cFileAccess.ReadZipFileAsXMLString(szFileName, "Conn_00_Clear.provxml");
					break;
                }				                
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetConnClearProvXML]: cOperatorItemCollection is null or have no item");
        }

        return szClearProvXML;
    }

    // Customization Data for Provision Process
    public string GetCustProvXML(COperatorItemCollection cOperatorItemCollection, string strDisplayName)
    {
        // When Cust_00.provxml in the operator's own archive is empty, the archive name is taken
        // from the Cust_Mapping section, keyed by the item's InputMCCMNC. The result is searched
        // for the restart marker even when no operator matched and it is "".
        string szProvXML = "";
        string szClearProvXML = "";
        if (cOperatorItemCollection != null && cOperatorItemCollection.Count > 0)
        {
            foreach (COperatorItem item in cOperatorItemCollection)
            {
                if (item.DisplayName == strDisplayName)
                {
                    string szFileName = m_szRootFolderPath + "MNS_Cust_" + item.FolderName + ".dbz";
                    szProvXML = m_cFileAccess.ReadZipFileAsXMLString(szFileName, "Cust_00.provxml");
                    if (szProvXML == "")
                    {
                        BRARIBEXDebug.LogReg("[GetCustProvXML]szProvXML is null, find in mapping");
                        string szMapping = GetMappingString("Cust_Mapping.db", "Cust_Mapping", item.InputMCCMNC);
                        if (szMapping != "")
                        {
                            BRARIBEXDebug.LogReg("[GetCustProvXML]szMapping: {0}", szMapping);
                            szFileName = m_szRootFolderPath + "MNS_Cust_" + szMapping + ".dbz";
                            szProvXML = m_cFileAccess.ReadZipFileAsXMLString(szFileName, "Cust_00.provxml");
                        }
                        else
                        {
                            BRARIBEXDebug.LogReg("[GetCustProvXML]not got mapping");
                        }
                    }
                    
                    // szFileName points at the mapped archive whenever the fallback ran, so the
                    // clear XML comes from the same archive as the XML above. It is saved even
                    // when empty, replacing the previous file.
                    szClearProvXML = m_cFileAccess.ReadZipFileAsXMLString(szFileName, "Cust_00_Clear.provxml");
                    m_cFileAccess.SaveFile((m_szRootFolderPath + m_szCustClearProvFileName ), szClearProvXML);
                    break;
                }				                
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetCustProvXML]: cOperatorItemCollection is null or have no item");
        }

		// The restart flag is sticky. It is set when App holds none and is overwritten only while
		// the stored value is false, so once any call sets it to true, later false results cannot
		// clear it. The cast assumes the dictionary holds a bool under POPRESTARTWARNINGMSG.
		bool bShowRebootUI = false;
		if (szProvXML.Contains(REG_SHOW_REBOOTUI_STRING)){
			BRARIBEXDebug.LogReg("[GetConnProvXML] szProvXML Contains {0}", REG_SHOW_REBOOTUI_STRING);
			bShowRebootUI = true;
		}

		if(NordeRix.App.GetPopRestartWarningMsgFlag() == null)
		{		
			NordeRix.App.SetPopRestartWarningMsgFlag(bShowRebootUI);
		}else{
			Dictionary<string, object> odicbShowRebootMsgFlag = NordeRix.App.GetPopRestartWarningMsgFlag();
			bool bShowRebootUIasPopRestartWarningMsgFlag = (bool)odicbShowRebootMsgFlag[NordeRix.App.POPRESTARTWARNINGMSG];
			if(!bShowRebootUIasPopRestartWarningMsgFlag)
			{
				NordeRix.App.SetPopRestartWarningMsgFlag(bShowRebootUI);
			}
		}
		BRARIBEXDebug.LogReg("[GetConnProvXML] App.SetPopRestartWarningMsgFlag to {0}", bShowRebootUI);

		return szProvXML;
    }

    // Customization Data for Clear Provision Process
    public string GetCustClearProvXML()
    {
        // Reads the plain file saved by an earlier GetCustProvXML call, not an archive. It applies
        // the same sticky restart-flag rule to the saved XML.
        string szClearProvXML = "";
        szClearProvXML = m_cFileAccess.ReadFileAsXMLString(m_szRootFolderPath + m_szCustClearProvFileName);

		bool bShowRebootUI = false;
		if (szClearProvXML.Contains(REG_SHOW_REBOOTUI_STRING)){
			BRARIBEXDebug.LogReg("[GetCustClearProvXML] szClearProvXML Contains {0}", REG_SHOW_REBOOTUI_STRING);
			bShowRebootUI = true;
		}

		if(NordeRix.App.GetPopRestartWarningMsgFlag() == null)
		{		
			NordeRix.App.SetPopRestartWarningMsgFlag(bShowRebootUI);
		}else{
			Dictionary<string, object> odicbShowRebootMsgFlag = NordeRix.App.GetPopRestartWarningMsgFlag();
			bool bShowRebootUIasPopRestartWarningMsgFlag = (bool)odicbShowRebootMsgFlag[NordeRix.App.POPRESTARTWARNINGMSG];
			if(!bShowRebootUIasPopRestartWarningMsgFlag)
			{
				NordeRix.App.SetPopRestartWarningMsgFlag(bShowRebootUI);
			}
		}

		BRARIBEXDebug.LogReg("[GetCustClearProvXML] App.SetPopRestartWarningMsgFlag to {0}", bShowRebootUI);

        return szClearProvXML;
    }

    // This CID customization XML is special, will just do one time, so put it as separate files
    public string GetCIDXML(string strCID)
    {
        // The marker file makes CID provisioning happen once: after a non-empty CID.provxml is
        // read, the marker is written and later calls return "". When the archive is missing or
        // empty, no marker is written, so the read is tried again next time. When the marker
        // cannot be saved, the same XML is returned again on the next call.
        string szProvXMLString = "";
        string strCIDFile = m_szRootFolderPath + @"AlreadyDoCIDProv.txt";	
        if (!m_cFileAccess.IsFileExist( strCIDFile))
        {
            // CID_Customization_CID.dbz, This file will in Operator folder only when this operator has CID installer now 
           	string szFileName = m_szRootFolderPath + "CID_Cust_" + strCID + ".dbz";
			szProvXMLString = m_cFileAccess.ReadZipFileAsXMLString(szFileName, "CID.provxml");
			if (szProvXMLString != "")
            {
                if( false == m_cFileAccess.SaveFile(strCIDFile, "AlreadyDoCIDProv"))
                {
                    BRARIBEXDebug.LogReg("[GetCIDXML]SaveFile not success");
                }
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetCIDXML]File exist");
        }
        return szProvXMLString;
    }

    /********************************************************************************/

    private Collection<string> GetAllFolderList()
    {
        // Collects the key before '=' on each line of Operaters.db, in file order, and ignores
        // headers and lines without '='. It returns null when the file cannot be read, and the
        // keys read so far when a later line throws.
        BRARIBEXDebug.LogReg("[GetAllFolderList]+");
        Collection<string> strFileString = null;
        StreamReader sReader = GetFileStream(m_szRootFolderPath + "Operaters.db");
        if (sReader != null)
        {
            try
            {
                strFileString = new Collection<string>();
                string szOneLine = sReader.ReadLine();

                while (szOneLine != null)
                {
                    int nAssignPos = -1; 
                    nAssignPos = szOneLine.IndexOf("=");
                    
                    if (0 <= nAssignPos)
                    {
                        string szTag = szOneLine.Substring(0, nAssignPos);
                        strFileString.Add(szTag);
                    }
                    szOneLine = sReader.ReadLine();
                }
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[GetAllFolderList]exc.Msg {0}", exc.Message);
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetAllFolderList]sReader = null");
        }

        BRARIBEXDebug.LogReg("[GetAllFolderList]-");
        return strFileString;
    }

    private void AddOperatorItem(string szFolderName, COperatorItemCollection OperatorCollection, string szInputMCCMNC)
    {              
  
        // Opens a new reader over Operaters_Name.db on every call, because GetOperatorDisplayName
        // consumes the reader. When the file is unreadable, the operator is still added with an
        // empty display name.
        StreamReader sReader  = GetFileStream(m_szRootFolderPath + "Operaters_Name.db");
        string szDisplayName = "";
        if (sReader != null)
        {
            szDisplayName = GetOperatorDisplayName(sReader, szFolderName);
        }
        int nSequenceNumber = 1; //nSequenceNumber > 1 , only one item but two XMLs
        OperatorCollection.AddItem(szFolderName, szDisplayName, nSequenceNumber, szInputMCCMNC);
    }
	/********************************************************************************/

    private StreamReader GetFileStream(string szFileName)
    {
        // Reads the whole file as text through CFileAccess and wraps its UTF-8 bytes in a
        // MemoryStream so callers can read it line by line. An empty result is treated as no file
        // and gives null. A non-null reader therefore always yields at least one line.
        BRARIBEXDebug.LogReg("[GetFileStream]+ szFileName:{0}", szFileName);
       
        StreamReader sReader = null;
        string strFile = "" ;
        strFile = m_cFileAccess.GetFileString(szFileName);
        if ("" != strFile)
        {
            try
            {
                Encoding enCode = Encoding.UTF8;
                Stream UTF8Stream = new MemoryStream(enCode.GetBytes(strFile));
                sReader = new StreamReader(UTF8Stream);
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[GetFileStream]exc.Msg {0}", exc.Message);
            }
        }
        else
        {
            BRARIBEXDebug.LogReg("[GetFileStream]strFile = \"\"");
        }
        BRARIBEXDebug.LogReg("[GetFileStream]-");
        return sReader;
    }

    private string GetOperatorDisplayName(StreamReader sReader, string szFolderName)
    {
        // Reads on from the reader's current position. Only lines after the [szFolderName] header
        // and before the next header count. It uses the same rule as GetOperatorTable: displayname
        // fills an empty name and a locale key overrides it. It returns "" when the folder is not
        // found.
        BRARIBEXDebug.LogReg("[GetOperatorDisplayName]+");
        string szLine = "";
        string szDisplayName = "";
        bool bStart = false;

        szLine = sReader.ReadLine();
        if (szLine != null)
        {
            do
            {
                int nAssignPos = szLine.IndexOf("=");
                int nPosL = szLine.IndexOf("[");
                int nPosR = szLine.IndexOf("]");
                if (0 <= nPosL && nPosL <= nPosR)
                {
                    if (bStart)
                    {
                        break;
                    }
                    string szSubString = szLine.Substring(nPosL + 1, nPosR - nPosL - 1);
                    if (szSubString == szFolderName)
                    {
                        bStart = true;
                    }
                }
                else if (bStart && 0 <= nAssignPos)
                {
                    string szTag = szLine.Substring(0, nAssignPos);
                    string szVal = szLine.Substring(nAssignPos + 1);
                    switch (szTag)
                    {
                        case "displayname":
                        {
                            if (szDisplayName == "")
                            {
                                szDisplayName = szVal;
                            }
                            break;
                        }
                        default:
                        {
                            if (szTag == m_szLocal)
                            {
                                szDisplayName = szVal;
                            }
                            break;
                        }
                    }
                }

                szLine = sReader.ReadLine();
            } while(szLine != null);
        }

        BRARIBEXDebug.LogReg("[GetOperatorDisplayName]- szDisplayName:{0}", szDisplayName);
        return szDisplayName;
    }

    /// <summary>
    /// Parses Country.db. Each [code] header adds a country, with its file position saved as
    /// InsertIndex. A "defaultDisplay" line fills an empty name, and a locale-keyed line overrides
    /// it. The do-while reads the first line without a null check; GetFileStream only hands out
    /// readers over non-empty text, so that line exists. A key=value line before any header indexes
    /// item -1 and throws to GetCountryList.
    /// </summary>
    private void ParseFile(StreamReader sReader)
    {
        string szLine = "";
        szLine = sReader.ReadLine();

        int nItemCount = 0;
        do
        {
            int nPosL = szLine.IndexOf("[");
            int nPosR = szLine.IndexOf("]");
            if (0 <= nPosL && nPosL <= nPosR)
            {
                string szCountryCode = szLine.Substring(nPosL + 1, nPosR - nPosL - 1);
                AddCountryItem(szCountryCode, nItemCount);
                nItemCount++;
            }
            else
            {
                int nAssignPos = szLine.IndexOf("=");
                if (0 <= nAssignPos)
                {
                    string szTag = szLine.Substring(0, nAssignPos);
                    string szVal = szLine.Substring(nAssignPos + 1);
                    switch (szTag)
                    {
                        case "defaultDisplay":
                        {
                            if (this[nItemCount - 1].DisplayName == "")
                            {
                                this[nItemCount - 1].DisplayName = szVal;
                            }
                            break;
                        }
                        default:
                        {
                            if (szTag == m_szLocal)
                            {
                                this[nItemCount - 1].DisplayName = szVal;
                            }

                            break;
                        }
                    }
                }
            }
            
            szLine = sReader.ReadLine();
        } while(szLine != null);
    }

    private void AddCountryItem(string szCountryCode, int nItemCount)
    {
        try
        {
            // Each country starts with one code; CombineSameCountryItem adds more when display
            // names repeat.
            CCountryItem item = new CCountryItem();
            item.CountryCode.Add(szCountryCode);
            item.InsertIndex = nItemCount;
            this.Add(item);
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[AddCountryItem]exc.Msg {0} ", exc.Message);
        }
    }

    /// <summary>
    /// After sorting, each item whose name equals the one before it takes in the earlier item's
    /// codes, and the earlier item is marked for removal. For three sorted entries with equal names
    /// holding 404, 405 and 406, item 1 gets 405 and 404, item 2 then gets 406, 405 and 404, and
    /// items 0 and 1 are removed. Exceptions are logged and leave the list partly merged.
    /// </summary>
    private void CombineSameCountryItem()
    {
        BRARIBEXDebug.LogReg("[CombineSameCountryItem]+");
        try
        {
            Collection<int> colRemoveItem = new Collection<int>();
            foreach (CCountryItem item in this)
            {
                int nIndex = this.IndexOf(item);
                //different countryCode names can be the same for some country, we need to combine
                 if (0 < nIndex && this[nIndex].DisplayName == this[nIndex - 1].DisplayName)
                {
                    // insert mcc to previous.
                    foreach (string szTempMCC in this[nIndex - 1].CountryCode)
                    {
                        if (szTempMCC != this[nIndex].CountryCode[0]){
                            this[nIndex].CountryCode.Add(szTempMCC);
                        }
                    }
                    colRemoveItem.Add(nIndex - 1);
                }
            }
            // Removing from the highest marked index down keeps the lower marked indices pointing
            // at the same items.
            for (int j = colRemoveItem.Count - 1; j >= 0; j--)
            {
                this.Remove(this[colRemoveItem[j]]);
            }
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[CombineSameCountryItem]exc.Msg {0}", exc.Message);
        }

        BRARIBEXDebug.LogReg("[CombineSameCountryItem]-");
    }

    private int ComparerCountryItem(CCountryItem A, CCountryItem B)
    {
        // Null display names sort before any non-null name. Non-null names use string.Compare,
        // which compares with the current culture.
        if (A.DisplayName == null)
        {
            if (B.DisplayName == null)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        else
        {
            if (B.DisplayName == null)
            {
                return 1;
            }
            else
            {
                return string.Compare(A.DisplayName, B.DisplayName);
            }
        }
    }

    public bool IsUKO2PrePayCase(string strMccMnc)
    {
        // Only the exact MCCMNC_O2UK value triggers a COM query; any other input returns false at
        // once. The query registers the COM DLL and throws when registration fails; the catch
        // below turns that into false. The result is true only when GetRestrictedSimForO2 returns
        // 0 and reports the value 1.
        BRARIBEXDebug.LogReg("[IsUKO2PrePayCase]+");
        bool bPrepaid = false;

        try
        {
            uint pnRestrictedSimForO2 = 0;

            if (strMccMnc == MCCMNC_O2UK)
            {
                // This is a special CR for O2 UK prepaid case.
                // MCC / MNC = 234 / 11
                // Query DM to check whether it's prepaid or not
                uint nRet = ComBridge.RegisterComDll(@"Applications\Install\a858791b-15c9-421d-aef7-f1f411e2b407\Install\DMXMLCOM.dll", new Guid("9B0F4E01-7172-4A75-86AC-7F27AA9DD02D"));
                if (nRet != 0)
                {
                    throw new Exception("RegisterComDll Failed.");
                }
                IProvisonXML IDM = (IProvisonXML)new CProvisonXML();
                long nhr = IDM.GetRestrictedSimForO2(ref pnRestrictedSimForO2);
                if (0 == nhr) // 0 is successful
                {
                    if (1 == pnRestrictedSimForO2)
                    {
                        bPrepaid = true;
                    }

                    BRARIBEXDebug.LogReg("[IsUKO2PrePayCase]nUKO2PrePayCase: {0}", pnRestrictedSimForO2);
                }
                else
                {
                    BRARIBEXDebug.LogReg("[IsUKO2PrePayCase]IDM.GetRestrictedSimForO2 return fail, nhr: {0}", nhr);
                }
            }
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[IsUKO2PrePayCase]Msg: {0}", exc.Message);
            BRARIBEXDebug.LogReg("[IsUKO2PrePayCase]Exception: {0}", exc.ToString());
        }

        BRARIBEXDebug.LogReg("[IsUKO2PrePayCase]-");
        return bPrepaid;
    }


    public bool IsPopAPNSetting(COperatorItemCollection cOperatorItemCollection, string strDisplayName)
    {
        // Uses the first operator with the given display name. It returns true when that
        // operator's archive holds a non-empty Conn_UserData.provxml, and also passes that XML to
        // App.SetAPNSettingPageInputOKFlag. XmlReplace2NewAPNSetting later casts the username and
        // password entries of App.GetAPNSettingPageInputOKFlag to bool. Errors or no match give
        // false.
        BRARIBEXDebug.LogReg("[IsPopAPNSetting]+");
        bool bPopAPNSetting = false;

        try
        {
            string szProvXML = string.Empty;
            if (cOperatorItemCollection != null && cOperatorItemCollection.Count > 0)
            {
                foreach (COperatorItem item in cOperatorItemCollection)
                {
                    if (item.DisplayName == strDisplayName)
                    {
                        string szFileName = m_szRootFolderPath + "MNS_Conn_" + item.FolderName + ".dbz";
                        szProvXML = m_cFileAccess.ReadZipFileAsXMLString(szFileName, CONNXMLFILE_APNSETTING);
                        if (string.Empty != szProvXML)
                        {
                            bPopAPNSetting = true;
                            BRARIBEXDebug.LogReg("[IsPopAPNSetting]: bRet = {0}", bPopAPNSetting);
                            NordeRix.App.SetAPNSettingPageInputOKFlag(szProvXML);
                        }
                        break;
                    }
                }
            }
            else
            {
                BRARIBEXDebug.LogReg("[IsPopAPNSetting]: cOperatorItemCollection is null  or have no item");
            }
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[IsPopAPNSetting]Msg: {0}", exc.Message);
            BRARIBEXDebug.LogReg("[IsPopAPNSetting]Exception: {0}", exc.ToString());
        }

        BRARIBEXDebug.LogReg("[IsPopAPNSetting]-");
        return bPopAPNSetting;
    }

    public string XmlReplace2NewAPNSetting(string strXmlIn)
    {
        // Fills the user's APN values into the template XML, one step at a time. Each step
        // reassigns strXmlIn, so an exception part-way returns the XML with the earlier steps
        // already applied. When App holds no user input, the template is returned unchanged.
        BRARIBEXDebug.LogReg("[XmlReplace2NewAPNSetting]+");

        Dictionary<string, object> odicUserInput = null;
        Dictionary<string, object> odicbFinalInput = null;

        string strUserAPN = string.Empty;
        string strUserUsername = string.Empty;
        string strUserPassword = string.Empty;
        string strUserProxy = string.Empty;
        string strUserPort = string.Empty;

        try
        {
            if(NordeRix.App.GetUserInputAPNSetting() != null)
            {
                odicUserInput = NordeRix.App.GetUserInputAPNSetting();

                strUserAPN = odicUserInput[NordeRix.App.APN] as string;
                strUserUsername  = odicUserInput[NordeRix.App.USERNAME] as string;
                strUserPassword = odicUserInput[NordeRix.App.PASSWORD] as string;
                strUserProxy  = odicUserInput[NordeRix.App.PROXYADDRESS] as string;
                strUserPort  = odicUserInput[NordeRix.App.PROXYPORT] as string;
            
                //Replace APN value
                if(!String.IsNullOrEmpty(strUserAPN))
                {
                    // APN, proxy address and proxy port follow one rule: a non-empty user value
                    // replaces the placeholder attribute value, and an empty one removes the parm
                    // element holding that placeholder.
                    strXmlIn = fnReplaceXmlNodeAttr(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.APN_REPLACE, strUserAPN);
                }
                else
                {
                    strXmlIn = fnRemoveOneXmlElement(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.APN_REPLACE);
                }

                if(!String.IsNullOrEmpty(strUserProxy))
                {
                    strXmlIn = fnReplaceXmlNodeAttr(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.PROXYADDRESS_REPLACE, strUserProxy);
                }
                else
                {
                    strXmlIn = fnRemoveOneXmlElement(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.PROXYADDRESS_REPLACE);
                }
            
                if(!String.IsNullOrEmpty(strUserPort))
                {
                    strXmlIn = fnReplaceXmlNodeAttr(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.PROXYPORT_REPLACE, strUserPort);
                }
                else
                {
                    strXmlIn = fnRemoveOneXmlElement(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.PROXYPORT_REPLACE);
                }
            
                //Parse XML String to XDocument structure
                XDocument doc = XDocument.Parse(strXmlIn);
                // The four branches below run only when both the username and password flags are
                // true. Both fields empty removes the whole authentication characteristic. One
                // empty field removes that parm and fills the other. Both present fills both. If
                // either flag is false, the placeholders stay in the XML.
                odicbFinalInput = NordeRix.App.GetAPNSettingPageInputOKFlag();

                //Replace Username & Passwrod value
                if((true == (bool)odicbFinalInput[NordeRix.App.USERNAME_REPLACE]) && String.Empty == strUserUsername &&
                    (true == (bool)odicbFinalInput[NordeRix.App.PASSWORD_REPLACE]) && String.Empty == strUserPassword)
                {
                    strXmlIn = fnRemoveOneXmlElement(strXmlIn, NordeRix.App.ELEMENT_NAME_CHARACTERISTIC, NordeRix.App.ELEMENT_ATTRNAME_TYPE, NordeRix.App.ELEMENT_ATTR_NAPAUTHINFO);
                }
                else if((true == (bool)odicbFinalInput[NordeRix.App.USERNAME_REPLACE]) && String.Empty != strUserUsername && 
                        (true == (bool)odicbFinalInput[NordeRix.App.PASSWORD_REPLACE]) && String.Empty == strUserPassword)
                {
                    strXmlIn = fnRemoveOneXmlElement(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.PASSWORD_REPLACE);
                    strXmlIn = fnReplaceXmlNodeAttr(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.USERNAME_REPLACE, strUserUsername);
                }
                else if((true == (bool)odicbFinalInput[NordeRix.App.USERNAME_REPLACE]) && String.Empty == strUserUsername && 
                        (true == (bool)odicbFinalInput[NordeRix.App.PASSWORD_REPLACE]) && String.Empty != strUserPassword)
                {
                    strXmlIn = fnRemoveOneXmlElement(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.USERNAME_REPLACE);
                    strXmlIn = fnReplaceXmlNodeAttr(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.PASSWORD_REPLACE, strUserPassword);
                }
                else if((true == (bool)odicbFinalInput[NordeRix.App.USERNAME_REPLACE]) && String.Empty != strUserUsername && 
                        (true == (bool)odicbFinalInput[NordeRix.App.PASSWORD_REPLACE]) && String.Empty != strUserPassword)
                {
                    strXmlIn = fnReplaceXmlNodeAttr(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.USERNAME_REPLACE, strUserUsername);
                    strXmlIn = fnReplaceXmlNodeAttr(strXmlIn, NordeRix.App.ELEMENT_NAME_PARM, NordeRix.App.ELEMENT_ATTRNAME_VALUE, NordeRix.App.PASSWORD_REPLACE, strUserPassword);
                }
            }
            else
            {
                BRARIBEXDebug.LogReg("[XmlReplace2NewAPNSetting]App.Get_UserInputAPNSetting() is null");
            }

        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[XmlReplace2NewAPNSetting]Msg: {0}", exc.Message);
            BRARIBEXDebug.LogReg("[XmlReplace2NewAPNSetting]Exception: {0}", exc.ToString());
        }
 
        BRARIBEXDebug.LogReg("[XmlReplace2NewAPNSetting]-");
        return strXmlIn;
    }
    
    private string fnReplaceXmlNodeAttr(string strXml, string strNodeName, string strAttrName, string strOldAttr, string strNewAttr)
    {
        // Returns the input unchanged when any argument except strNodeName is null or empty, or
        // when the XML fails to parse. An empty strNodeName searches every element. Every element
        // whose attribute equals strOldAttr is updated, not just the first.
        BRARIBEXDebug.LogReg("[fnReplaceXmlNodeVal] ++");
        bool bNeedUpdate = false;

        if(strXml == null || strXml.Length < 1)
        {
            BRARIBEXDebug.LogError("[fnReplaceXmlNodeAttr] - The source XML is invalid");
            return strXml;
        }

        if(strAttrName == null || strAttrName.Length < 1)
        {
            BRARIBEXDebug.LogError("[fnReplaceXmlNodeAttr] - The attrname is invalid");
            return strXml;
        }

        if(strOldAttr == null || strOldAttr.Length < 1)
        {
            BRARIBEXDebug.LogError("[fnReplaceXmlNodeAttr] - The old attribtue is invalid");
            return strXml;
        }

        if(strNewAttr == null || strNewAttr.Length < 1)
        {
            BRARIBEXDebug.LogError("[fnReplaceXmlNodeAttr] - The new attribute is invalid");
            return strXml;
        }

        try
        {
            XDocument doc = XDocument.Parse(strXml);
            IEnumerable<XElement> tmp = null;

            if(strNodeName != null && strNodeName.Length > 0)
            {
                BRARIBEXDebug.LogReg("[fnReplaceXmlNodeVal] Search element by name:{0}" , strNodeName);
                
                tmp = from el in
                          doc.Descendants(strNodeName)
                      select el;
            }
            else
            {
                BRARIBEXDebug.LogReg("[fnReplaceXmlNodeVal] Search all elements.");
                
                tmp = from el in
                          doc.Descendants()
                      select el;
            }

            if(tmp == null)
            {
                BRARIBEXDebug.LogError("[fnReplaceXmlNodeVal] Failed the find the element.");
                return strXml;
            }
            
            // The query is lazy, so Descendants is walked here. Changing attribute values does not
            // change the element set being walked.
            foreach(XElement item in tmp)
            {
                if(item != null)
                {
                    XAttribute xAttr = item.Attribute( strAttrName );
                    if(xAttr != null)
                    {
                        if(xAttr.Value == strOldAttr)
                        {
                            BRARIBEXDebug.LogReg("[fnReplaceXmlNodeVal] Update the node value of {0}" , xAttr.Value);
                            xAttr.Value = strNewAttr;
                            bNeedUpdate = true;
                        }
                    }
                }
            }

            // The document is serialized again only after a change. XDocument.ToString writes
            // indented XML without the declaration, so unchanged input keeps its original text.
            if(bNeedUpdate)
            {
                strXml = doc.ToString();
            }
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[fnReplaceXmlNodeVal]Msg: {0}", exc.Message);
            BRARIBEXDebug.LogReg("[fnReplaceXmlNodeVal]Exception: {0}", exc.ToString());
        }
        
        BRARIBEXDebug.LogReg("[fnReplaceXmlNodeVal] --");
        return strXml;
    }

    private string fnRemoveOneXmlElement(string strXml, string strNodeName, string strAttrName, string strAttr)
    {
        // Finds elements in the same way as fnReplaceXmlNodeAttr, but removes only the first
        // element whose attribute equals strAttr, together with its child elements. It returns the
        // input unchanged for empty arguments, no match, or XML that fails to parse.
        BRARIBEXDebug.LogReg("[fnRemoveXmlElement] ++");
        bool bNeedUpdate = false;

        if(strXml == null || strXml.Length < 1)
        {
            BRARIBEXDebug.LogError("[fnRemoveOneXmlElement] - The source XML is invalid");
            return strXml;
        }

        if(strAttr == null || strAttr.Length < 1)
        {
            BRARIBEXDebug.LogError("[fnRemoveOneXmlElement] - The attribute is invalid");
            return strXml;
        }

        if(strAttrName == null || strAttrName.Length < 1)
        {
            BRARIBEXDebug.LogError("[fnRemoveOneXmlElement] - The attrname is invalid");
            return strXml;
        }

        try
        {
            XDocument doc = XDocument.Parse(strXml);
            IEnumerable<XElement> tmp = null;

            if(strNodeName != null && strNodeName.Length > 0)
            {
                BRARIBEXDebug.LogReg("[fnRemoveXmlElement] Search element by name:{0}" , strNodeName);
                tmp = from el in
                          doc.Descendants(strNodeName)
                      select el;
            }
            else
            {
                BRARIBEXDebug.LogReg("[fnRemoveXmlElement] Search all elements.");
                tmp = from el in
                          doc.Descendants()
                      select el;
            }

            if(tmp == null)
            {
                BRARIBEXDebug.LogError("[fnReplaceXmlNodeVal] Failed the find the element.");
                return strXml;
            }
            
            foreach(XElement item in tmp)
            {
                if(item != null)
                {
                    XAttribute xAttr = item.Attribute( strAttrName );

                    if(xAttr != null)
                    {
                        if(xAttr.Value == strAttr)
                        {
                            BRARIBEXDebug.LogReg("[fnRemoveXmlElement] Remove the element {0}={1}" , xAttr.Name, xAttr.Value);
                            // Breaking right after Remove stops the walk, so at most one element
                            // is removed per call.
                            item.Remove();
                            bNeedUpdate = true;
                            break;
                        }
                    }
                 }

            }

            if(bNeedUpdate)
            {
                strXml = doc.ToString();
            }
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[fnRemoveXmlElement]Msg: {0}", exc.Message);
            BRARIBEXDebug.LogReg("[fnRemoveXmlElement]Exception: {0}", exc.ToString());
        }
        
        BRARIBEXDebug.LogReg("[fnRemoveXmlElement] --");
        return strXml;
    }
    
    private string GetIMSIMappingFolderName(string strDBName, string strIMSI)
    {
        BRARIBEXDebug.LogReg("[GetIMSIMappingFolderName]+");
        string szRet = string.Empty;
        bool bStart = false;
        bool bMatch = false;
        try
        {
            StreamReader sReader = GetFileStream(m_szRootFolderPath + strDBName);
            if (sReader != null)
            {
                string szOneLine = sReader.ReadLine();
                while (szOneLine != null && !bMatch)
                {
                    if (szOneLine != string.Empty && szOneLine.Substring(0, 1) != ";")
                    {
                        int nPosL = szOneLine.IndexOf("[");
                        int nPosR = szOneLine.IndexOf("]");
                        if (0 <= nPosL && nPosL <= nPosR)
                        {
                            if (bStart)
                            {
                                break;
                            }
                            string szSubString = szOneLine.Substring(nPosL + 1, nPosR - 1);
                            // A header longer than the IMSI makes Substring throw; the catch turns
                            // that into an empty result.
                            if (szSubString == strIMSI.Substring(0, szSubString.Length))
                            {
                                bStart = true;
                            }
                        }
                        else
                        {
                            int nPosEqualSign = szOneLine.IndexOf("=");
                            // The key length is capped at the IMSI length, so the Substring of the
                            // IMSI below stays in range. A line starting with '=' has position 0
                            // and is skipped.
                            if (bStart && nPosEqualSign > 0 && nPosEqualSign <= strIMSI.Length)
                            {
                                if (szOneLine.Substring(0, nPosEqualSign) == strIMSI.Substring(0, nPosEqualSign))
                                {
                                    // Sample: =MNS_Conn_46692_01
                                    szRet = szOneLine.Substring(nPosEqualSign + IMSIMAPPINGCONSTANTSTRING.Length);
                                    bMatch = true;
                                    BRARIBEXDebug.LogReg("[GetIMSIMappingFolderName] Mapping from " + szOneLine.Substring(0, nPosEqualSign) + " to " + szRet);
                                    break;
                                }
                            }
                        }
                    }

                    szOneLine = sReader.ReadLine();
                }
            }
            if (bMatch == false)
            {
                szRet = string.Empty;
            }
        }
        catch (Exception exc)
        {
            BRARIBEXDebug.LogReg("[fnRemoveXmlElement]Msg: {0}", exc.Message);
            BRARIBEXDebug.LogReg("[fnRemoveXmlElement]Exception: {0}", exc.ToString());
        }
               
        BRARIBEXDebug.LogReg("[GetIMSIMappingFolderName]- {0}", szRet);
        return szRet;
    }
}
