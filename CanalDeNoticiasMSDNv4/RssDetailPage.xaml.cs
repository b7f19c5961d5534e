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
            var id = int.Parse(NavigationContext.QueryString["id"]);
            var collection = NavigationContext.QueryString["collName"];

            if (collection == "Noticias")
            {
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
            var video = DataContext as ElementoEntradaRss;
            if (video != null)
            {
                new EmailComposeTask { Subject = "MSDN: " + video.Title, Body = video.Link + "\n\n" + video.Description }.Show();
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            var video = DataContext as ElementoEntradaRss;
            if (video != null)
            {
                new WebBrowserTask { URL = video.Link }.Show();
            }
        }
    }
}
