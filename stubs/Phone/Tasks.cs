// Stand-in for the phone's own apps (Microsoft.Phone.Tasks): each prints what it is given, which is
// what the user would see.
using System;

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("EmailComposeTask: " + Subject + "\n" + Body);
        }
    }

    public class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            Console.WriteLine("WebBrowserTask: " + URL);
        }
    }

    public class MediaPlayerLauncher
    {
        public Uri Media { get; set; }

        public void Show()
        {
            Console.WriteLine("MediaPlayerLauncher: " + Media);
        }
    }
}
