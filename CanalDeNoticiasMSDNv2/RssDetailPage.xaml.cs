/*
 * The page shows one RSS entry, found through the id and collName query values that MainPage
 * builds. Two app bar actions use that entry: one shares it by email and one opens its link in the
 * browser. The entry becomes the page's DataContext, and both handlers read it from there. If no
 * entry was set, they do nothing.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using CanalDeNoticiasMSDNv2.ViewModels;
using CanalDeNoticiasMSDNv3;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace CanalDeNoticiasMSDNv2
{
    public partial class RssDetailPage : PhoneApplicationPage
    {
        #region Constructor
        public RssDetailPage()
        {
            InitializeComponent();

           
        }

        #endregion

        #region Eventos
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Both query values are required. A missing key, or an id that is not a number, throws
            // here.
            int id = int.Parse(NavigationContext.QueryString["id"]);
            string collName = NavigationContext.QueryString["collName"];
            // Any collName other than exactly "Noticias" falls through to Articulos.
            if (String.CompareOrdinal(collName, "Noticias") == 0)
            {
                // If the view model or the list is missing or empty, DataContext stays unset and
                // nothing is bound.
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
            ElementoEntradaRss elementoEntrada = DataContext as ElementoEntradaRss;
            if (elementoEntrada != null)
            {
                // The subject is "MSDN: " followed by the title. The body is the link, then a
                // blank line, then the description.
                var emailComposer = new EmailComposeTask
                {
                    Subject = "MSDN: " + elementoEntrada.Title,
                    Body = elementoEntrada.Link + "\n\n" + elementoEntrada.Description
                                   
                };
                emailComposer.Show();
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ElementoEntradaRss elementoEntrada = DataContext as ElementoEntradaRss;
            if (elementoEntrada != null)
            {
                // This opens the entry's link in the phone's web browser.
                var browser = new WebBrowserTask()
                {
                    URL = elementoEntrada.Link
                    
                };
                browser.Show();
            }
        }
        #endregion
    }
}
