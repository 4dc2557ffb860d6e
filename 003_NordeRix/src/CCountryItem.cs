/*
 * Holds one country entry: a display name, an insert position, a list of country codes that the
 * constructor creates empty, and the operators that belong to the country.
 */
using System;
using System.Collections.Generic;

public class CCountryItem
{
    public CCountryItem()
    {
        try
        {
            this.CountryCode = new List<string>();
        }
        catch (Exception e)
        {
            BRARIBEXDebug.LogReg("[CCountryItem]exc.Msg {0} ", e.Message);
        }
    }

    private string szDisplayName = "";

    public string DisplayName
    {
        get { return this.szDisplayName; }
        set { this.szDisplayName = value; }
    }

    private Int32 nInsertIndex;

    public Int32 InsertIndex
    {
        get { return this.nInsertIndex; }
        set { this.nInsertIndex = value; }
    }

    public List<string> CountryCode;

    /// <summary>
    /// Nothing in this class creates this collection, so it stays null until other code assigns it.
    /// </summary>
    public COperatorItemCollection OperatorCollection;
}
