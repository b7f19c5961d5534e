// Stand-in for the phone's navigation, pages, web browser, application service and app bar
// (System.Windows.Navigation, Microsoft.Phone.Controls, Microsoft.Phone.Shell).
// Only the members that the app, its views and the example use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; } = new NavigationContext();

        public Shell.ApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(Uri to)
        {
            OnNavigatedFrom(new NavigationEventArgs(to));
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<KeyValuePair<PhoneApplicationPage, Uri>> pages = new Stack<KeyValuePair<PhoneApplicationPage, Uri>>();

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack => pages.Count > 1;

        /// <summary>
        /// Opens the page of App's namespace that "/Name.xaml?key=value&amp;..." names.
        /// </summary>
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            Type app = Application.Current.GetType();
            // Pages are found as types named after the path, with no XAML resource lookup as on
            // the phone, and navigation finishes before Navigate returns, whereas the phone
            // navigates asynchronously and raises OnNavigatedTo and Navigated later.
            Type type = app.Assembly.GetType(app.Namespace + "." + parts[0].Trim('/').Replace(".xaml", ""));
            if (type == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationService = new NavigationService(this);
            foreach (string[] pair in parts.Skip(1).SelectMany(query => query.Split('&')).Select(pair => pair.Split('=')))
                page.NavigationContext.QueryString[pair[0]] = Uri.UnescapeDataString(pair[1]);
            if (pages.Count > 0)
                pages.Peek().Key.NavigatedFrom(source);
            pages.Push(new KeyValuePair<PhoneApplicationPage, Uri>(page, source));
            Show();
            return true;
        }

        /// <summary>
        /// The back key: returns to the previous page.
        /// </summary>
        public void GoBack()
        {
            pages.Pop().Key.NavigatedFrom(pages.Peek().Value);
            Show();
        }

        private void Show()
        {
            var shown = pages.Peek();
            var e = new NavigationEventArgs(shown.Value);
            Content = shown.Key;
            shown.Key.NavigatedTo(e);
            Navigated?.Invoke(this, e);
            shown.Key.RaiseLoaded();
        }
    }

    public class NavigatingEventArgs : EventArgs
    {
        internal NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public bool Cancel { get; set; }

        public Uri Uri { get; }
    }

    public class WebBrowser : Control
    {
        public event EventHandler<NavigatingEventArgs> Navigating;

        /// <summary>
        /// Shows the page; the stand-in prints it.
        /// </summary>
        public void NavigateToString(string html)
        {
            Console.WriteLine("WebBrowser: " + html);
        }

        /// <summary>
        /// The host's input: the user taps a link to uri in the page.
        /// </summary>
        public void TapLink(Uri uri)
        {
            var e = new NavigatingEventArgs(uri);
            Navigating?.Invoke(this, e);
            if (!e.Cancel)
                Console.WriteLine("WebBrowser: " + uri);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// Kept in memory while the app is dormant.
        /// </summary>
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        // The host's calls as the app starts, leaves the foreground, comes back and closes.
        public void Launch() => Launching?.Invoke(this, new LaunchingEventArgs());
        /// <summary>
        /// Deactivate and Activate only raise their events: the app and State stay in memory as
        /// after a dormant pause, never the process restart of tombstoning that the phone can do in
        /// between, and Close likewise does not end the process.
        /// </summary>
        public void Deactivate() => Deactivated?.Invoke(this, new DeactivatedEventArgs());
        public void Activate() => Activated?.Invoke(this, new ActivatedEventArgs());
        public void Close() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>
        /// The host's input: the user taps the button.
        /// </summary>
        public void Tap()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}
