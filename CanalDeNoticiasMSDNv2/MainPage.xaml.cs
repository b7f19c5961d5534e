/*
 * The page binds to the app's shared view model and asks it to load data whenever the page loads.
 * A tap on a list item opens a detail page chosen by the item's data context. Videos go to the
 * video detail page with their position in Videos. RSS items go to the RSS detail page with their
 * position and the name of the list that holds them. The detail pages use that position to look
 * the item up again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using CanalDeNoticiasMSDNv2.ViewModels;
using CanalDeNoticiasMSDNv3;

namespace CanalDeNoticiasMSDNv2
{
    public partial class MainPage : PhoneApplicationPage
    {
        #region Constructor

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // Establecer el contexto de datos de la página principal en el modelo de vista
            DataContext = App.ViewModel;

            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        #endregion
        #region Eventos

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on every Loaded event, not only the first one, so coming back to this page
            // reloads the data.
            App.ViewModel.LoadData();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Control clicked = sender as Control;
            if (clicked != null)
            {
                ElementoEntradaVideo elementoEntradaVideo = clicked.DataContext as ElementoEntradaVideo;
                if (elementoEntradaVideo != null)
                {
                    // IndexOf gives the item's position at the moment of the tap, so the detail
                    // page finds it only while the list keeps that order.
                    NavigationService.Navigate(new Uri(string.Format("/DetalleVideo.xaml?id={0}",
                                                                     App.ViewModel.Videos.IndexOf(elementoEntradaVideo)),
                                                       UriKind.Relative));
                }
                else
                 {
                    ElementoEntradaRss elementoEntradaRss = clicked.DataContext as ElementoEntradaRss;
                    if (elementoEntradaRss != null)
                    {
                        // An RSS item that is not in Noticias is taken to be in Articulos. The
                        // same choice of list sets collName, so the detail page reads from the
                        // list the index came from.
                        var list = App.ViewModel.Noticias.Contains(elementoEntradaRss) ? App.ViewModel.Noticias : App.ViewModel.Articulos;
                        NavigationService.Navigate(new Uri(string.Format("/RssDetailPage.xaml?id={0}&collName={1}",
                                                                         list.IndexOf(elementoEntradaRss),list==App.ViewModel.Noticias?"Noticias":"Articulos"),
                                                           UriKind.Relative));
                        //Elemento clicado es RSS
                    }
                }
            }
        }
        #endregion
    }
}
