using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

namespace CanalDeNoticiasMSDNv2.ViewModels
{
    /// <summary>
    /// Permite encapsular la lógica de la aplicación y los datos de la página.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Constantes

        /// <summary>
        /// Url de el fichero RSS de Videos.
        /// </summary>
        public const string _videosLink = "http://channel9.msdn.com/Blogs/channel9spain/RSS";

        /// <summary>
        /// Url de el fichero RSS de Noticias.
        /// </summary>
        public const string _noticiasLink = "http://www.microsoft.com/spain/msdn/rss/noticias.xml";

        /// <summary>
        /// Url de el fichero RSS del ultimo articulo.
        /// </summary>
        public const string _articulosLink = "http://www.microsoft.com/spain/msdn/rss/articulos.xml";
        #endregion

        #region Constructor

        /// <summary>
        /// Inicia una nueva instancia de la clase <see cref="MainViewModel"/>.
        /// </summary>
        public MainViewModel()
        {
            // The collections are created once and only replaced through private setters, so pages
            // can bind to them and index into them for the app's lifetime.
            Videos = new ObservableCollection<ElementoEntradaVideo>();
            Noticias = new ObservableCollection<ElementoEntradaRss>();
            Articulos = new ObservableCollection<ElementoEntradaRss>();
        }

        #endregion

        #region Propiedades

        private ObservableCollection<ElementoEntradaVideo> _videos;

        /// <summary>
        /// Colección de Videos.
        /// </summary>
        public ObservableCollection<ElementoEntradaVideo> Videos
        {
            get { return _videos; }
            private set { _videos = value; }
        }

        private ObservableCollection<ElementoEntradaRss> _noticias;

        /// <summary>
        /// Noticias.
        /// </summary>
        public ObservableCollection<ElementoEntradaRss> Noticias
        {
            get { return _noticias; }
            private set { _noticias = value; }
        }

        private ObservableCollection<ElementoEntradaRss> _articulos;

        /// <summary>
        /// Articulos.
        /// </summary>
        public ObservableCollection<ElementoEntradaRss> Articulos
        {
            get { return _articulos; }
            private set { _articulos = value; }
        }

        #endregion

        #region Metodos
        /// <summary>
        /// Carga los datos.
        /// </summary>
        public void LoadData()
        {
            // The three downloads start together and finish in no fixed order, so each list fills
            // on its own. A list is cleared and refilled only when its feed arrives and parses.
            fillVideos(_videosLink);
            
            fillRss(_articulosLink, Articulos);

            fillRss(_noticiasLink, Noticias);
        }
        /// <summary>
        /// /Llena la colección de videos con los datos en la url especificada.
        /// </summary>
        /// <param name="rssUrl">URL del fichero RSS.</param>
        private void fillVideos(string rssUrl)
        {
            WebClient client = new WebClient();
            // WebClient raises this event on the thread that started the download (here the UI
            // thread), so the bound collection can be changed directly.
            client.DownloadStringCompleted += (x, e) =>
                                              {
                                                  // On a failed download, or a feed that is not RSS, the list
                                                  // stays as it was; there is no retry or report.
                                                  if (e.Error == null)
                                                  {
                                                      List<ElementoEntradaVideo> elements;
                                                      try
                                                      {
                                                          elements = ElementoEntradaVideo.GetElements(e.Result);
                                                      }
                                                      catch (Exception)
                                                      {
                                                          return;
                                                      }
                                                      Videos.Clear();
                                                      // ObservableCollection has no bulk add, so each item
                                                      // is added separately and raises its own change
                                                      // notification.
                                                      elements.ForEach(element => Videos.Add(element));
                                                  }
                                              };
            client.DownloadStringAsync(new Uri(rssUrl));
        }

        /// <summary>
        /// /Llena una colección con los datos en la url especificada.
        /// </summary>
        /// <param name="rssUrl">URL del fichero RSS.</param>
        /// <param name="collection">Colección donde se guardara la información.</param>
        private void fillRss(string rssUrl, ObservableCollection<ElementoEntradaRss> collection)
        {
            WebClient client = new WebClient();
            client.DownloadStringCompleted += (x, e) =>
                                              {
                                                  if (e.Error == null)
                                                  {
                                                      List<ElementoEntradaRss> elements;
                                                      try
                                                      {
                                                          elements = ElementoEntradaRss.GetElements(e.Result);
                                                      }
                                                      catch (Exception)
                                                      {
                                                          return;
                                                      }
                                                      collection.Clear();
                                                      // Fills the collection passed in, so one method
                                                      // serves both Noticias and Articulos.
                                                      elements.ForEach(element => collection.Add(element));
                                                  }
                                              };
            client.DownloadStringAsync(new Uri(rssUrl));
        }
        #endregion
    }
}
