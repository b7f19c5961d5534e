/*
 * Binds one news or article entry from the shared view model, chosen by the query-string id and
 * collName, and lets the user mail it or open its link in the phone's browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using CanalDeNoticiasMSDNv2.ViewModels;
using CanalDeNoticiasMSDNv3;
using CanalDeNoticiasMSDNv4.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace CanalDeNoticiasMSDNv4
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
            // int.Parse throws if id is not an integer.
            var id = int.Parse(NavigationContext.QueryString["id"]);
            var collName = NavigationContext.QueryString["collName"];

            // C# string equality is ordinal and case-sensitive, so only the exact text Noticias
            // picks that list; any other value, including null, reads Articulos.
            if (collName == "Noticias")
            {
                // Count > 0 does not bound id: an id at or past Count makes the indexer throw, and
                // an empty list leaves DataContext unset so both buttons do nothing.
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
            var elementoEntrada = DataContext as ElementoEntradaRss;
            if (elementoEntrada != null)
            {
                new EmailComposeTask { Subject = "MSDN: " + elementoEntrada.Title, Body = elementoEntrada.Link + "\n\n" + elementoEntrada.Description }.Show();
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            var elementoEntrada = DataContext as ElementoEntradaRss;
            if (elementoEntrada != null)
            {
                new WebBrowserTask { URL = elementoEntrada.Link }.Show();
            }
        }
    }
}
