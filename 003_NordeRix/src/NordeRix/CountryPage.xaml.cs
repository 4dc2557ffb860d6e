/*
 * Builds the country selection page around a SimpleSelectPage whose rows come from
 * CountryDataCollection. The constructor resolves a four-digit locale code from the current UI
 * culture and loads the shared country list into App once. The page starts transparent and becomes
 * visible only after Loaded has selected and scrolled to App.selectedindex. Picking a different
 * country updates App's selected index, country name, operator list and default operator, then
 * navigates back. All of this state lives in static App fields, so the country collection must be
 * filled before CountryDataCollection is built.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using BRARIBEX.Common.Controls;

using BRARIBEX.DeviceInfo;
using BRARIBEX.VersionInfo;

namespace NordeRix
{
	public partial class CountryPage : PhoneApplicationPage
	{
		#region ----Variable
		/// <summary>
		/// Static, so every instance shares it, and each constructor overwrites it.
		/// </summary>
		private static string                   g_LocalID = string.Empty;
        private SimpleSelectPage selectPage = null;
		#endregion

		public CountryPage()
		{
			BRARIBEXDebug.LogReg("[CountryPage]+");			
			try
			{		
                // Fallback used when the culture name has no mapping.
                g_LocalID = "0x0409";
                string mappingLCID = String.Empty;
                mappingLCID = App.MappingLCName2LCID(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                if (mappingLCID != String.Empty)
                {
                    g_LocalID = mappingLCID;
                }
                // Drops the two-character prefix, e.g. "0x0409" becomes "0409"; a mapped value
                // shorter than six characters throws here, and the catch below leaves the page
                // without a select control.
                g_LocalID = g_LocalID.Substring(2, 4);
                // The country list is loaded once per app run and reused by later instances.
                if (App.g_CountryItemCollection == null)
                {
                    App.g_CountryItemCollection = new CCountryItemCollection(g_LocalID);
                    App.g_CountryItemCollection.GetCountryList();
                }
				InitializeComponent();	
			
				// selectPage is created only in this branch, so the handlers attached here all
				// assume it exists.
				if (null == base.Content)
				{
					selectPage = new SimpleSelectPage(false);
                    selectPage.SetTitle(LocalizedStrings.GetResourceString("AutoTranslated_CountryPage"));
					selectPage.OnItemSelect += new SimpleSelectPage.ItemSelectHandler(CountryPage_OnItemSelect);
					base.Content = selectPage;
					// Hidden until CountryPage_Loaded has scrolled to the current selection, to
					// avoid showing an unscrolled list.
					base.Opacity = 0;
					this.Loaded += new RoutedEventHandler(this.CountryPage_Loaded);
					this.SupportedOrientations = SupportedPageOrientation.Portrait | SupportedPageOrientation.Landscape;
                    OrientationChanged += new EventHandler<OrientationChangedEventArgs>(CountryPageOrientedChanged);
                    // Rebuilds the operator list from the remembered country name; the loop does
                    // not stop at a match, so if names repeat, the last match sets the index.
                    if (App.g_OperatorItemCollection == null)
                    {
                        int orgindex = -1;
                        foreach (CCountryItem item in App.g_CountryItemCollection)
                        {
                            if (App.selectedCountry == item.DisplayName)
                            {
                                orgindex = App.g_CountryItemCollection.IndexOf(item);
                                App.selectedindex = orgindex;
                                App.g_OperatorItemCollection = App.g_CountryItemCollection.GetOperatorList(orgindex);                                
                            }
                        }                                                
                    }
                    
                    // Must come after the country collection is assigned, because
                    // CountryDataCollection copies names from it when constructed.
                    selectPage.SetCollection(new CountryDataCollection());
                    
				}

				
			}
			catch (Exception ex)
			{
				BRARIBEXDebug.LogReg("Msg: {0}", ex.Message);
				BRARIBEXDebug.LogReg("Exception: {0}", ex.ToString());
			}

			BRARIBEXDebug.LogReg("[CountryPage]-");
		}

        // Handle the Loaded event
		private void CountryPage_Loaded(object sender, RoutedEventArgs e)
		{
			BRARIBEXDebug.LogReg("[CountryPage_Loaded]+");
			try
			{
                // Marks the stored selection before the deferred layout pass so
                // ScrollToSelectedItem has a target.
                selectPage.SetSelectedIndex(App.selectedindex); // check the selected item							
				// Deferred to the dispatcher so the layout is updated before scrolling and before
				// the page is made visible.
				Deployment.Current.Dispatcher.BeginInvoke(() =>
				{
					selectPage.UpdateLayout();
                    selectPage.ScrollToSelectedItem();
					this.Opacity = 1.0;
				});
			}
			catch (Exception ex)
			{
				BRARIBEXDebug.LogReg("Msg: {0}", ex.Message);
				BRARIBEXDebug.LogReg("Exception: {0}", ex.ToString());
			}
			BRARIBEXDebug.LogReg("[CountryPage_Loaded]-");
		}

        /// <summary>
        /// user rotate mobile
        /// </summary>
        public void CountryPageOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[CountryPageOrientedChanged]+");
            // App.prePageOriented is shared by pages, so true is passed only when the orientation
            // differs from the last one any page recorded.
            if (App.prePageOriented != e.Orientation)
            {
                App.prePageOriented = e.Orientation;
                selectPage.SimpleSelectPageOrientedChanged(sender, e, true);

            }
            else 
            {
                selectPage.SimpleSelectPageOrientedChanged(sender, e, false);            
            }            
            BRARIBEXDebug.LogReg("[CountryPageOrientedChanged]-");
        }
		/// <summary>
		/// on select item
		/// </summary>
		private void CountryPage_OnItemSelect(int index)
		{
			BRARIBEXDebug.LogReg("[CountryPage_OnItemSelect]+");

			try
			{
                                    
                // Choosing the already selected country skips the reset, keeping the user's
                // current operator.
                if (App.selectedindex != index)
                {
                    App.selectedindex = index;
                    App.selectedCountry = App.g_CountryItemCollection[index].DisplayName;
                    //App.g_OperatorItemCollection set
                    App.g_OperatorItemCollection = App.g_CountryItemCollection.GetOperatorList(App.selectedindex);
                    // Defaults to the first operator; an empty operator list throws here and the
                    // exception is only logged, so no navigation happens.
                    App.selectedOperator = App.g_OperatorItemCollection[0].DisplayName;
                    
                }
                // Returns only when there is a page on the back stack; otherwise the page stays
                // open.
                if (this.NavigationService.CanGoBack)
                    this.NavigationService.GoBack();                
            }
            catch (Exception ex)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", ex.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", ex.ToString());
            }

            BRARIBEXDebug.LogReg("[CountryPage_Loaded]-");
        }
	}
}
