/*
 * Downloads three RSS feeds into bindable collections and tracks when the downloads have finished.
 * LoadData marks three load slots busy and starts three asynchronous HTTP requests. Each callback
 * reads the whole response into a string and parses it with the element type's GetElements. It
 * then goes to the UI dispatcher, where it refills its collection under Suspend/Resume and clears
 * its slot. The model can be saved and restored in two ways: by XML serialization to isolated
 * storage, or as the live object in the phone's transient state dictionary, both under one key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using CanalDeNoticiasMSDNv2.ViewModels;
using Microsoft.Phone.Shell;

namespace CanalDeNoticiasMSDNv4.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// These are the three feed URLs, each fetched by its own request. Their load slots are
        /// videos 0, noticias 1 and articulos 2.
        /// </summary>
        public const string _videosLink = "http://channel9.msdn.com/Blogs/channel9spain/RSS";
        public const string _noticiasLink = "http://www.microsoft.com/spain/msdn/rss/noticias.xml";
        public const string _articulosLink = "http://www.microsoft.com/spain/msdn/rss/articulos.xml";

        /// <summary>
        /// Serves both as the isolated storage file name and as the key in the phone state
        /// dictionary.
        /// </summary>
        private const string keyName = "mainviewmodel";

        /// <summary>
        /// Holds the status of the latest WebException from any of the three downloads. A later
        /// failure overwrites an earlier one, and a success never clears it.
        /// </summary>
        private WebExceptionStatus _lastError;
        public DateTime? LastRefresh { get; set; }

        public event EventHandler IsLoadingChanged;

        /// <summary>
        /// True while any slot is still busy. For example, after videos and noticias end, slot 2
        /// alone keeps it true.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _loading[0] || _loading[1] || _loading[2];
            }
        }
        /// <summary>
        /// All three slots are marked before any request is issued, so the first request to finish
        /// still leaves the other two counted as busy.
        /// </summary>
        private void startLoad()
        {
            _loading[0] = _loading[1] = _loading[2] = true;
            if (IsLoadingChanged != null)
                IsLoadingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs on the dispatcher after both success and failure. The event is raised only when
        /// this call leaves no slot busy.
        /// </summary>
        private void endLoad(int index)
        {
            _loading[index] = false;
            if (!IsLoading && IsLoadingChanged != null)
                IsLoadingChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Index 0 is videos, 1 is noticias and 2 is articulos, as startLoad and the callbacks use
        /// them.
        /// </summary>
        bool[] _loading = new bool[3];

        public MainViewModel()
        {
            Videos = new SuspendableObservableCollection<ElementoEntradaVideo>();
            Noticias = new SuspendableObservableCollection<ElementoEntradaRss>();
            Articulos = new SuspendableObservableCollection<ElementoEntradaRss>();
        }

        /// <summary>
        /// A collection for ElementoEntradaVideo objects.
        /// </summary>
        public SuspendableObservableCollection<ElementoEntradaVideo> Videos { get; private set; }

        public SuspendableObservableCollection<ElementoEntradaRss> Noticias { get; private set; }

        public SuspendableObservableCollection<ElementoEntradaRss> Articulos { get; private set; }

        /// <summary>
        /// Returns as soon as the three requests are issued; results arrive later through the
        /// dispatcher in whatever order the servers answer.
        /// </summary>
        public void LoadData()
        {
            startLoad();
            fillVideos(_videosLink);
            fillRss(_articulosLink, Articulos);
            fillRss(_noticiasLink, Noticias);
        }


        private void fillVideos(string rssUrl)
        {

            var request = WebRequest.CreateHttp(rssUrl);
            // The request is passed as the async state and read back in the callback, where
            // EndGetResponse needs it.
            request.BeginGetResponse(e =>
                {
                    if (e.IsCompleted)
                    {
                        var req = (HttpWebRequest)e.AsyncState;
                        try
                        {
                            using (var response = req.EndGetResponse(e))
                            {
                                using (var stream = response.GetResponseStream())
                                using (var reader = new StreamReader(stream))
                                {
                                    // Reads the body in 1024-character chunks until Read returns
                                    // 0. The whole text is then parsed on the callback thread, not
                                    // the UI thread.
                                    char[] charBuffer = new char[1024];
                                    StringBuilder responseData = new StringBuilder();
                                    int readLength = 0;
                                    while ((readLength = reader.Read(charBuffer, 0, charBuffer.Length)) > 0)
                                    {
                                        responseData.Append(charBuffer, 0, readLength);
                                    }
                                    var elements = ElementoEntradaVideo.GetElements(responseData.ToString());
                                    // The collections feed the UI, so they are changed only on the
                                    // dispatcher. The finally block clears slot 0 even if filling
                                    // throws.
                                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                                        {
                                            try
                                            {
                                                fillVideosList(elements);
                                            }
                                            finally
                                            {
                                                endLoad(0);
                                            }

                                        });
                                }
                            }
                        }
                        catch (Exception w)
                        {
                            // A feed that can't be read or parsed ends its load as a failed download does.
                            if (w is WebException)
                                _lastError = ((WebException)w).Status;
                            // Slot 0 is cleared on the dispatcher, as on success, so the
                            // IsLoadingChanged handlers always run on the UI thread.
                            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                endLoad(0);
                            });
                        }
                    }
                }, request);
        }

        /// <summary>
        /// Suspend holds back per-item notices, so adding 20 items raises one Reset at Resume
        /// instead of 21 separate events. Resume sits in finally so notices are never left off
        /// after an exception.
        /// </summary>
        private void fillVideosList(List<ElementoEntradaVideo> elements)
        {
            Videos.Suspend();
            try
            {
                Videos.Clear();
                elements.ForEach(element => Videos.Add(element));
            }
            finally
            {
                Videos.Resume();
            }

            // Each feed stamps this when it fills, so the value reflects whichever feed finished
            // last.
            LastRefresh = DateTime.Now;
        }


        /// <summary>
        /// Follows the same flow as fillVideos, but the target collection is a parameter and the
        /// slot is chosen from it.
        /// </summary>
        private void fillRss(string rssUrl, SuspendableObservableCollection<ElementoEntradaRss> collection)
        {

            var request = WebRequest.CreateHttp(rssUrl);
            request.BeginGetResponse(e =>
            {
                if (e.IsCompleted)
                {
                    var req = (HttpWebRequest)e.AsyncState;
                    try
                    {
                        using (var response = req.EndGetResponse(e))
                        {
                            using (var stream = response.GetResponseStream())
                            using (var reader = new StreamReader(stream))
                            {
                                char[] charBuffer = new char[1024];
                                StringBuilder responseData = new StringBuilder();
                                int readLength = 0;
                                while ((readLength = reader.Read(charBuffer, 0, charBuffer.Length)) > 0)
                                {
                                    responseData.Append(charBuffer, 0, readLength);
                                }
                                var elements = ElementoEntradaRss.GetElements(responseData.ToString());
                                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        try
                                        {
                                            fillRssList(collection, elements);
                                        }
                                        finally
                                        {
                                            // The collection is compared by reference against the
                                            // current Noticias property. Any other collection
                                            // clears slot 2, the Articulos slot.
                                            if (collection == Noticias)
                                                endLoad(1);
                                            else
                                                endLoad(2);
                                        }
                                    });
                            }
                        }
                    }
                    catch (Exception w)
                    {
                        // Only a WebException records a status; other failures, such as a parse
                        // error, still end the load without one.
                        if (w is WebException)
                            _lastError = ((WebException)w).Status;
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (collection == Noticias)
                                endLoad(1);
                            else
                                endLoad(2);
                        });
                    }
                }
            }, request);
        }

        /// <summary>
        /// Swaps the whole contents of the given collection for the parsed list under one Reset
        /// notice, as fillVideosList does for Videos.
        /// </summary>
        private void fillRssList(SuspendableObservableCollection<ElementoEntradaRss> collection, List<ElementoEntradaRss> elements)
        {
            collection.Suspend();
            try
            {
                collection.Clear();
                elements.ForEach(element => collection.Add(element));
            }
            finally
            {
                collection.Resume();
            }
            LastRefresh = DateTime.Now;
        }

        /// <summary>
        /// Does nothing when no saved file exists. Otherwise it deserializes a whole MainViewModel
        /// and copies its members into this instance.
        /// </summary>
        public void LoadFromIsolatedStorage()
        {
            using (IsolatedStorageFile isolatedStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isolatedStore.FileExists(keyName))
                {
                    using (var stream = isolatedStore.OpenFile(keyName, FileMode.Open))
                    {
                        // The serializer is built for the runtime type, so it matches the one
                        // SaveToIsolatedStorage writes with.
                        XmlSerializer serializer = new XmlSerializer(this.GetType());
                        var savedModel = (MainViewModel)serializer.Deserialize(stream);
                        loadModel(savedModel);
                    }
                }
            }
        }

        public void SaveToIsolatedStorage()
        {
            using (IsolatedStorageFile isolatedStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create truncates any earlier copy, so the file holds only this
                // serialization.
                using (var stream = isolatedStore.OpenFile(keyName, FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(this.GetType());
                    stream.Position = 0;
                    serializer.Serialize(stream, this);
                }
            }
        }
        /// <summary>
        /// Does nothing when the state dictionary has no entry under keyName. Otherwise the stored
        /// object must be a MainViewModel, or the cast throws.
        /// </summary>
        public void LoadFromState()
        {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;

            if (state.ContainsKey(keyName))
            {
                var savedModel = (MainViewModel)state[keyName];

                loadModel(savedModel);
            }
        }


        /// <summary>
        /// Remove then Add replaces any earlier entry without throwing on a duplicate key. The live
        /// object is stored, not a serialized snapshot.
        /// </summary>
        public void SaveToState()
        {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;

            state.Remove(keyName);
            state.Add(keyName, this);
        }

        /// <summary>
        /// Takes over the saved model's collection instances rather than copying their items.
        /// Nothing in this method notifies views bound to the old instances.
        /// </summary>
        private void loadModel(MainViewModel model)
        {
            Articulos = model.Articulos;
            Noticias = model.Noticias;
            Videos = model.Videos;
            LastRefresh = model.LastRefresh;
        }
    }
}
