/*
 * Shows one video entry in detail. The "id" query-string value is used as an index into
 * App.ViewModel.Videos, and the matching item becomes the page's DataContext. The item's
 * Description HTML is rendered in an embedded WebBrowser, with colours that follow the phone's
 * light or dark theme. If the videos have not loaded yet, a CollectionChanged handler waits for
 * the list to fill, then binds the item and renders it. App-bar buttons email the entry or play
 * its video, and links tapped in the embedded browser open in the system browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using CanalDeNoticiasMSDNv2.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace CanalDeNoticiasMSDNv3
{
    public partial class DetalleVideo : PhoneApplicationPage
    {
        public DetalleVideo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// If videos are already loaded, bind at once. Otherwise wait for the collection to fill
        /// and bind on its first change that holds the item.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (App.ViewModel != null && App.ViewModel.Videos != null && App.ViewModel.Videos.Count > 0){
                refreshSource();
                return;
            }

            if (App.ViewModel != null)
            {
                // The handler removes itself after the first binding, or when the page is left, so
                // it runs at most once per subscription.
                App.ViewModel.Videos.CollectionChanged += Videos_CollectionChanged;
            }
        }

        /// <summary>
        /// Removing the handler here stops a pending subscription from binding or rendering after
        /// the page is gone; removing a delegate that was never added does nothing.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            App.ViewModel.Videos.CollectionChanged -= Videos_CollectionChanged;
        }

        private void refreshSource(){
            // The id is the item's position in Videos, as produced by MainPage with IndexOf, so
            // the list order must still match. int.Parse throws on a non-numeric value.
            int id = int.Parse(NavigationContext.QueryString["id"]);

            DataContext = App.ViewModel.Videos[id];
        }

        void Videos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A change counts only once the requested index exists: for id 3, at least four items
            // are needed. Changes that leave fewer items are ignored and the handler stays
            // subscribed.
            if (App.ViewModel != null && App.ViewModel.Videos != null && App.ViewModel.Videos.Count > int.Parse(NavigationContext.QueryString["id"]))
            {
                refreshSource();
                // The browser has loaded with no item: show this one.
                wb1_Loaded(webBrowser, null);
                // Unsubscribing after the first successful bind keeps later changes to Videos from
                // rebinding and re-rendering the page.
                App.ViewModel.Videos.CollectionChanged -= Videos_CollectionChanged;
                return;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void webBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            // Cancelling keeps the embedded view on the rendered description while the link opens
            // in the external browser instead.
            e.Cancel = true;
            var webBrowserTask = new WebBrowserTask { URL = e.Uri.ToString() };
            webBrowserTask.Show();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Before the item is bound, the cast yields null and the button does nothing.
            ElementoEntradaVideo video = DataContext as ElementoEntradaVideo;

            if (video != null)
            {
                // The body sends the Description as-is, after the link and a blank line.
                var emailComposer = new EmailComposeTask
                {
                    Subject = "MSDN Video: " + video.Title,
                    Body = video.Link + "\n\n" + video.Description
                };

                emailComposer.Show();
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ElementoEntradaVideo video = DataContext as ElementoEntradaVideo;

            if (video != null)
            {
                // The Uri constructor throws if Video is not an absolute URI.
                var playmedia = new MediaPlayerLauncher { Media = new Uri(video.Video, UriKind.Absolute) };
                playmedia.Show();
            }
        }

        private string FetchBackgroundColor()
        {
            return IsBackgroundBlack() ? "#000;" : "#fff";
        }
        private string FetchFontColor()
        {
            return IsBackgroundBlack() ? "#fff;" : "#000";
        }
        private static bool IsBackgroundBlack()
        {
            // Color.ToString gives the #AARRGGBB form, so only opaque black matches; any other
            // theme background counts as light.
            return FetchPhoneBackgroundColor()== "#FF000000";
        }
        private static string FetchPhoneBackgroundColor()
        {
            return ((Color)App.Current.Resources["PhoneBackgroundColor"]).ToString();
        }

        /// <summary>
        /// Format slots are 0 the viewport meta (which turns off zooming), 1 the description HTML,
        /// 2 the text and link colour, and 3 the background. Doubled braces become literal CSS
        /// braces.
        /// </summary>
        private void wb1_Loaded(object sender, RoutedEventArgs e)
        {
            string fontColor = FetchFontColor();
            string backgroundColor = FetchBackgroundColor();
            // The control's own Background is set too, so any area outside the rendered page
            // matches the theme.
            SetBackground();

            ElementoEntradaVideo video = DataContext as ElementoEntradaVideo;
            // With nothing bound yet, nothing is rendered; Videos_CollectionChanged calls this
            // again once the item is bound.
            if (video != null)
            {
                string html = video.Description;
                string meta = "\n<meta name='viewport' content='width=device-width,height=device-height,user-scalable=no' />\n";
                string document = string.Format("<html><head>{0}<style type=\"text/css\"> a:link {{color:{2} }}</style></head><body style=\"margin:0px;padding:0px;background-color:{3};\" ><div id=\"pageWrapper\" style=\"width:100%; color:{2}; background-color:{3}\">{1}</div></body></html>",
                    meta, html, fontColor, backgroundColor);
                webBrowser.NavigateToString(document);
            }
        }

        private void SetBackground()
        {
            Color phoneBackGround = (Color)Application.Current.Resources["PhoneBackgroundColor"];
            webBrowser.Background = new SolidColorBrush(phoneBackGround);
        }
    }
}
