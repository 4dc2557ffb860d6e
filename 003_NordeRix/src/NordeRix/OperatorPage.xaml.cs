/*
 * Operator selection page. On construction it works out a four-digit locale ID from the UI
 * culture, loads the shared country list once, and hosts a SimpleSelectPage that stays invisible
 * until the page has loaded. When loaded it builds App.g_OperatorItemCollection for
 * App.selectedCountry if none exists, preselects the entry that matches App.selectedOperator, then
 * scrolls to it and shows the page. Picking an item stores that operator's display name and
 * navigates back. The rows come from OperatorDataCollection in the same order as
 * App.g_OperatorItemCollection, so a picked row index is also an index into that collection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using BRARIBEX.Common.Controls;
using System.Windows.Threading;
using System.Threading;

namespace NordeRix
{
    /// <summary>
    /// Copies display names in collection order; a missing or empty operator list leaves this
    /// collection empty.
    /// </summary>
    public class OperatorDataCollection : ObservableCollection<String>
    {
        public OperatorDataCollection()
        {
            COperatorItemCollection pOperatorItemCollection = App.g_OperatorItemCollection;

            if (pOperatorItemCollection != null && 0 < pOperatorItemCollection.Count)
            {
                foreach (COperatorItem item in pOperatorItemCollection)
                {  
                    this.Add(item.DisplayName);
                }
            }
            else BRARIBEXDebug.LogReg("[OperatorDataCollection]: App.g_OperatorItemCollection is null or have no item");
        }
    }

    public partial class OperatorPage : PhoneApplicationPage
    {
        private SimpleSelectPage selectPage;
        /// <summary>
        /// Static, so the last computed value is shared by every instance of the page.
        /// </summary>
        private static string g_LocalID = string.Empty;
        private int selectedindex = -1;
       
        public OperatorPage()
        {
            BRARIBEXDebug.LogReg("[OperatorPage]+");

            try
            {
                //Setting defult locale and lcid
                g_LocalID = "0x0409";

                //Check exact language
                string strCurrentLCID = string.Empty;

                strCurrentLCID = App.MappingLCName2LCID(System.Threading.Thread.CurrentThread.CurrentUICulture.Name); 

                if (strCurrentLCID != string.Empty)
                {
                    g_LocalID = strCurrentLCID;
                }
                
                // Drops the first two characters of the hex form, so "0x0409" becomes "0409". A
                // value shorter than six characters throws here, and the catch then leaves the
                // page without its select control.
                g_LocalID = g_LocalID.Substring(2,4);

                // The country list is built only once and shared through App, so later visits
                // reuse it with the first locale.
                if (null == App.g_CountryItemCollection)
                {
                    App.g_CountryItemCollection = new CCountryItemCollection(g_LocalID);
                    App.g_CountryItemCollection.GetCountryList();
                }
               

                InitializeComponent();

                // The select control is created only when the page XAML supplies no content of its
                // own.
                if (base.Content == null)
                {
                    selectPage = new SimpleSelectPage(false);
                    selectPage.SetTitle(LocalizedStrings.GetResourceString("AutoTranslated_OperatorPage"));
                    selectPage.OnItemSelect += new SimpleSelectPage.ItemSelectHandler(OperatorPage_OnItemSelect);
                    base.Content = selectPage;
                    // The page stays transparent until the deferred work in OperatorPage_Loaded
                    // has laid out and scrolled the list.
                    this.Opacity = 0;
                    this.Loaded += OperatorPage_Loaded;
                    SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
                    this.OrientationChanged += OperatorPageOrientedChanged;
                }
            }
            catch (System.Exception ex)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", ex.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", ex.ToString());
            }
            BRARIBEXDebug.LogReg("[OperatorPage]-");
        }

        void OperatorPage_Loaded(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OperatorPage_Loaded]+");

            try
            {
               
                if (null == App.g_OperatorItemCollection)
                {
                    //Get operator list

                    int nIndex = -1;

                    // The loop does not stop at a match, so if several countries share the display
                    // name, the last one decides the list and App.selectedindex.
                    foreach(CCountryItem data in App.g_CountryItemCollection)
                    {  
                        if (App.selectedCountry == data.DisplayName)
                        {
                            nIndex = App.g_CountryItemCollection.IndexOf(data);
                            App.selectedindex = nIndex;

                            // With operatorType "GetByIMSI" the list is chosen from App.IMSI
                            // rather than from the country's index.
                            if (App.operatorType == "GetByIMSI")
                            {
                                App.g_OperatorItemCollection = App.g_CountryItemCollection.GetOperatorList(App.IMSI, eLaunchModeType.LAUNCHMODE_MANUAL);
                            }
                            else
                            {
                                App.g_OperatorItemCollection = App.g_CountryItemCollection.GetOperatorList(nIndex);
                            }
                        }
                    }
                }  
           
                if (App.g_OperatorItemCollection != null && 0 < App.g_OperatorItemCollection.Count)
                {
                    foreach (COperatorItem data in App.g_OperatorItemCollection)
                    {
                        // selectedindex stays -1 when no operator matches; with duplicate names
                        // the last match is kept.
                        if (data.DisplayName == App.selectedOperator)
                        {
                            selectedindex = App.g_OperatorItemCollection.IndexOf(data);
                       }
                    }

                    //Update Operator List
                    selectPage.SetCollection(new OperatorDataCollection());
                    // The row collection has just been rebuilt from App.g_OperatorItemCollection,
                    // so this index points at the matching row.
                    selectPage.SetSelectedIndex(selectedindex);
                }

                // Deferred through the dispatcher so that the list is populated and measured
                // before it scrolls and the page becomes visible.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {

                    selectPage.UpdateLayout();
                    selectPage.ScrollToSelectedItem();
                    this.Opacity = 1;
                });

            }
            catch (System.Exception ex)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", ex.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", ex.ToString());
            }
            BRARIBEXDebug.LogReg("[OperatorPage_Loaded]-");
        }

        public void OperatorPageOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OperatorPageOrientedChanged]+");

            // The flag tells the control whether the orientation differs from the last one
            // recorded in App, which is then updated.
            if (App.prePageOriented != e.Orientation)
            {
                App.prePageOriented = e.Orientation;
                selectPage.SimpleSelectPageOrientedChanged(sender, e, true);
            }
            else
            {
                selectPage.SimpleSelectPageOrientedChanged(sender, e, false);
            }

            BRARIBEXDebug.LogReg("[OperatorPageOrientedChanged]-");
        }

        private void OperatorPage_OnItemSelect(Int32 index)
        {
            BRARIBEXDebug.LogReg("[OperatorPage_OnItemSelect]+");

            try
            {
                // Picking the row that is already selected leaves App.selectedOperator unchanged.
                // The index is used directly on App.g_OperatorItemCollection, which relies on
                // OperatorDataCollection having the same order.
                if (selectedindex != index)
                {
                    App.selectedOperator = App.g_OperatorItemCollection[index].DisplayName;
                }

                // The page navigates back only when there is a page to return to; otherwise it
                // stays shown.
                if(this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            }
            catch (System.Exception ex)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", ex.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", ex.ToString());
            }
            BRARIBEXDebug.LogReg("[OperatorPage_OnItemSelect]-");
        }
    }
}
