/*
 * Plain data holder for one operator: folder name, display name, index and InputMCCMNC; the
 * strings start empty and the index starts at zero.
 */
using System;


using System.Windows;


public class COperatorItem
{
    public COperatorItem()
    {
    }

    private string szFolderName = "";
    private string szDisplayName = "";

    public string FolderName
    {
        get { return this.szFolderName; }
        set { this.szFolderName = value; }
    }

    public string DisplayName
    {
        get { return this.szDisplayName; }
        set { this.szDisplayName = value; }
    }

    private Int32 nIndex;

    public Int32 Index
    {
        get { return this.nIndex; }
        set { this.nIndex = value; }
    }

    private string szInputMCCMNC = "";

    public string InputMCCMNC
    {
        get { return this.szInputMCCMNC; }
        set { this.szInputMCCMNC = value; }
    }



}
