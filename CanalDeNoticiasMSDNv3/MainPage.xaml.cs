/*
 * Lists the shared App.ViewModel and requests a data load whenever the page's Loaded event fires.
 * Tapping an item's button opens its detail page, passing the item's index in its source
 * collection as a query string. Videos go to DetalleVideo with just the id. RSS entries go to
 * RssDetailPage with the id plus collName, which names the list the index belongs to.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CanalDeNoticiasMSDNv2.ViewModels;

namespace CanalDeNoticiasMSDNv3
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
            Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on every Loaded event, in addition to any load App triggers on launch or
            // activation.
            App.ViewModel.LoadData();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The sender's DataContext is the item shown by the tapped row, which decides which
            // detail page to open.
            Control control = sender as Control;

            if (control != null)
            {
                ElementoEntradaVideo video = control.DataContext as ElementoEntradaVideo;
                if (video != null)
                {
                    NavigationService.Navigate(new Uri(string.Format("/DetalleVideo.xaml?id={0}", App.ViewModel.Videos.IndexOf(video)), UriKind.Relative));
                    return;
                }

                ElementoEntradaRss noticia = control.DataContext as ElementoEntradaRss;
                if (noticia != null)
                {
                    ObservableCollection<ElementoEntradaRss> coll;
                    String strColl;

                    // An entry not found in Noticias is taken to be from Articulos. For example,
                    // the third article produces id=2&collName=Articulos.
                    if (App.ViewModel.Noticias.Contains(noticia))
                    {
                        coll = App.ViewModel.Noticias;
                        strColl = "Noticias";
                    }
                    else
                    {
                        coll = App.ViewModel.Articulos;
                        strColl = "Articulos";
                    }

                    NavigationService.Navigate(new Uri(string.Format("/RssDetailPage.xaml?id={0}&collName={1}", coll.IndexOf(noticia), strColl), UriKind.Relative));
                }
            }
        }
    }
}
