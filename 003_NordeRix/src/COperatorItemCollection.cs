/*
 * Keeps a list of operator items. AddItem builds an item from four values, and
 * SortOperatorCollection drops entries that share a display name, then orders the rest by
 * FolderName.
 */
using System;
using System.Collections.Generic;

public class COperatorItemCollection : List<COperatorItem>
{
    public COperatorItemCollection()
    {
    }

    public void AddItem(string szFolderName, string szDisplayName, Int32 nIndex, string szInputMCCMNC)
    {
        try
        {
            COperatorItem ptrCOperatorItem = new COperatorItem();

            ptrCOperatorItem.FolderName = szFolderName;
            ptrCOperatorItem.DisplayName = szDisplayName;
            ptrCOperatorItem.Index = nIndex;
            ptrCOperatorItem.InputMCCMNC = szInputMCCMNC;

            this.Add(ptrCOperatorItem);
        }
        catch (Exception e)
        {
            BRARIBEXDebug.LogReg("[AddItem]exc.Msg {0}", e.Message);
        }
    }

    public void SortOperatorCollection()
    {
        // Sorting by display name first puts equal names next to each other, which
        // CombineSameOperatorItem needs because it compares only neighbours.
        this.Sort(ComparerItemByDisplayname);

        this.CombineSameOperatorItem();

        this.Sort(ComparerItemByMCCMNC);
    }

    private void CombineSameOperatorItem()
    {
        try
        {
            System.Collections.ObjectModel.Collection<int> tempList = new System.Collections.ObjectModel.Collection<int>();
            
            foreach (COperatorItem item in this)
            {
                // IndexOf finds the item by reference, since COperatorItem does not override
                // Equals.
                int index = this.IndexOf(item);

                if (0 < index)
                {
                    if (this[index].DisplayName == this[index - 1].DisplayName)
                    {
                        // Example: names A, A, B mark index 0; removing that entry leaves the
                        // second A and B, so each run of equal names keeps its last entry.
                        tempList.Add(index - 1);
                    }
                }
            }

            // Removing from the highest marked index down keeps the lower marked indices valid.
            for (int r = tempList.Count - 1; r >= 0; r--)
            {
                this.Remove(this[tempList[r]]);
            }
        }
        catch(Exception e)
        {
            BRARIBEXDebug.LogReg("[CombineSameOperatorItem]exc.Msg {0}", e.Message);
        }
    }

    private int ComparerItemByDisplayname(COperatorItem A, COperatorItem B)
    {
        // Null names sort before any non-null name; otherwise String.Compare orders names by the
        // current culture.
        if (A.DisplayName == null)
        {
            if (B.DisplayName == null) return 0;
            else return -1;
        }
        else if (B.DisplayName == null) return 1;

        return String.Compare(A.DisplayName, B.DisplayName);
    }

    public int ComparerItemByMCCMNC(COperatorItem A, COperatorItem B)
    {
        if (A.FolderName == null)
        {
            if (B.FolderName == null) return 0;
            else return -1;
        }
        else if (B.FolderName == null) return 1;

        return String.Compare(A.FolderName, B.FolderName);
    }
}
