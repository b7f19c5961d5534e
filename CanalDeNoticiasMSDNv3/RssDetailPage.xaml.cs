/*
 * Shows one RSS entry picked by the id and collName query-string values, binding it as the page's
 * DataContext. The app-bar buttons email the entry or open its link in the system browser, and
 * they do nothing when no entry is bound.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using CanalDeNoticiasMSDNv2.ViewModels;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;

namespace CanalDeNoticiasMSDNv3
{
    public partial class RssDetailPage : PhoneApplicationPage
    {
        public RssDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The id is the entry's position in the list named by collName, as produced by
            // MainPage.
            int id = int.Parse(NavigationContext.QueryString["id"]);
            string strColl = NavigationContext.QueryString["collName"];
            
            // The comparison is exact and ordinal, so any other value, including "noticias" in
            // lower case, selects Articulos.
            if (string.CompareOrdinal(strColl, "Noticias") == 0)
            {
                // When the list is empty, DataContext stays unset, and both button handlers then
                // see null and do nothing.
                if (App.ViewModel != null && App.ViewModel.Noticias != null && App.ViewModel.Noticias.Count > 0)
                {
                    DataContext = App.ViewModel.Noticias[id];
                }
            }
            else
            {
                if (App.ViewModel != null && App.ViewModel.Articulos != null && App.ViewModel.Articulos.Count > 0)
                {
                    DataContext = App.ViewModel.Articulos[id];
                }
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            ElementoEntradaRss article = DataContext as ElementoEntradaRss;

            if (article != null)
            {
                // The subject prefix is "MSDN: ", and the body carries the link, a blank line and
                // the Description.
                var emailComposer = new EmailComposeTask
                {
                    Subject = "MSDN: " + article.Title,
                    Body = article.Link + "\n\n" + article.Description
                };

                emailComposer.Show();
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ElementoEntradaRss articulo = DataContext as ElementoEntradaRss;

            if (articulo != null)
            {
                // The entry's link opens in the system browser instead of inside the app.
                var browser = new WebBrowserTask { URL = articulo.Link };
                browser.Show();
            }
        }
    }
}
