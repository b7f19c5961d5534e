/*
 * Shows one video entry from the shared view model's Videos list, picked by the query-string id.
 * The entry is bound at once if Videos already holds items; otherwise a CollectionChanged handler
 * binds it, renders it and detaches once the list is long enough. Rendering wraps the Description
 * in an HTML page coloured by the phone theme and loads it into the embedded browser, whose own
 * navigations are sent to the phone's browser.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using CanalDeNoticiasMSDNv2.ViewModels;
using CanalDeNoticiasMSDNv3;
using CanalDeNoticiasMSDNv4.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace CanalDeNoticiasMSDNv4
{
    public partial class DetalleVideo : PhoneApplicationPage
    {
        public DetalleVideo()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Any non-empty list counts as ready here; id is not checked against Count, so an id
            // past the end makes refreshSource throw.
            if (App.ViewModel != null && App.ViewModel.Videos != null && App.ViewModel.Videos.Count > 0)
            {
                refreshSource();
            }
            else
            {
                if (App.ViewModel != null) 
                    App.ViewModel.Videos.CollectionChanged += Videos_CollectionChanged;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Removing a handler that was never added, or was already removed, has no effect, so
            // this can run on every exit.
            App.ViewModel.Videos.CollectionChanged -= Videos_CollectionChanged;
        }

        private void refreshSource()
        {
            var id = int.Parse(NavigationContext.QueryString["id"]);
            DataContext = App.ViewModel.Videos[id];
        }

        void Videos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Binds on the first change after which Count exceeds id; with id 3, nothing happens
            // until a fourth item is present. The id is parsed again on each change.
            if (App.ViewModel != null && App.ViewModel.Videos != null && App.ViewModel.Videos.Count > int.Parse(NavigationContext.QueryString["id"]))
            {
                refreshSource();
                // Renders the newly bound item into the browser directly; wb1_Loaded does not read
                // its event args, so null is enough.
                wb1_Loaded(webBrowser, null);
                App.ViewModel.Videos.CollectionChanged -= Videos_CollectionChanged;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void webBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            e.Cancel = true;
            new WebBrowserTask { URL = e.Uri.ToString() }.Show();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            var video = DataContext as ElementoEntradaVideo;
            if (video != null)
            {
                new EmailComposeTask { Subject = "MSDN Video: " + video.Title, Body = video.Link + "\n\n" + video.Description }.Show();
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            var video = DataContext as ElementoEntradaVideo;
            if (video != null)
            {
                // The Uri constructor throws unless Video is an absolute address.
                new MediaPlayerLauncher { Media = new Uri(video.Video, UriKind.Absolute) }.Show();
            }
        }

        private string FetchBackgroundColor()
        {

            if (!IsBackgroundBlack())
                return "#fff";
            return "#000;";
        }

        private string FetchFontColor()
        {
            if (!IsBackgroundBlack())
                return "#000";
            return "#fff;";
        }

        private static bool IsBackgroundBlack()
        {
            // Color.ToString gives #AARRGGBB text, so only an opaque pure black theme matches; it
            // gets a white font on a black background, and every other colour gets the
            // dark-on-light pair.
            return FetchPhoneBackgroundColor() == "#FF000000";
        }

        private static string FetchPhoneBackgroundColor()
        {
            return ((Color)Application.Current.Resources["PhoneBackgroundColor"]).ToString();
        }

        private void wb1_Loaded(object sender, RoutedEventArgs e)
        {
            string fontColor = FetchFontColor();
            string backgroundColor = FetchBackgroundColor();
            SetBackground();
            var video = DataContext as ElementoEntradaVideo;
            if (video != null)
            {
                var content = video.Description;

                string viewportMeta = "\n<meta name='viewport' content='width=device-width,height=device-height,user-scalable=no' />\n";
                // The colours are concatenated into the format text, so the doubled braces print
                // as literal CSS braces and {0}, filled with the Description HTML, is the only
                // placeholder.
                string html = string.Format("<html><head>" + viewportMeta + "<style type=\"text/css\"> a:link {{color:" + fontColor + " }}</style></head><body style=\"margin:0px;padding:0px;background-color:" + backgroundColor + ";\" ><div id=\"pageWrapper\" style=\"width:100%; color:" + fontColor + "; background-color:" + backgroundColor + "\">{0}</div></body></html>", content);
                webBrowser.NavigateToString(html);
            }
        }
        private void SetBackground()
        {
            var currentBackgroundColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];
            webBrowser.Background = new SolidColorBrush(currentBackgroundColor);
        }
    }
}
