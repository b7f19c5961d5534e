using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CanalDeNoticiasMSDNv3;
using Xunit;

// App's view model is static for the process, and Console shows what the phone's apps show:
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the app as the example's host does, its feeds served by the feed stand-in on 127.0.0.1.
/// Each test starts as a new process would: the view model empty and no copy saved.
/// </summary>
public abstract class PhoneTest : IDisposable
{
    private static readonly string Feeds = Path.Combine(AppContext.BaseDirectory, "feeds");
    private static readonly int SampleFeeds = FeedServer.Start(0, Feeds);

    protected readonly StringWriter Shown = new StringWriter();

    static PhoneTest()
    {
        // The host's UI thread blocks on a pool thread here: leave the downloads room to finish.
        System.Threading.ThreadPool.SetMinThreads(16, 16);
    }

    protected PhoneTest()
    {
        Console.SetOut(Shown);
        UseFeeds(SampleFeeds);
        Restart();
        DeleteSavedCopy();
    }

    public void Dispose()
    {
        DeleteSavedCopy();
    }

    /// <summary>
    /// A new process: the view model as it is created. What isolated storage holds stays.
    /// </summary>
    protected static void Restart()
    {
        System.Windows.Deployment.Current.Dispatcher.DoEvents(0);
        App.ViewModel.Videos.Clear();
        App.ViewModel.Noticias.Clear();
        App.ViewModel.Articulos.Clear();
        App.ViewModel.LastRefresh = null;
    }

    /// <summary>
    /// Serves only the sample feeds whose paths are given (none: every feed 404), from the folder
    /// that it returns.
    /// </summary>
    protected static string ServeOnly(params string[] feeds)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        foreach (string feed in feeds)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, feed)));
            File.Copy(Path.Combine(Feeds, feed), Path.Combine(folder, feed));
        }
        UseFeeds(FeedServer.Start(0, folder));
        return folder;
    }

    /// <summary>
    /// The feeds can't be reached: nothing listens where the proxy points.
    /// </summary>
    protected static void Unreachable()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        UseFeeds(port);
    }

    private static void UseFeeds(int port)
    {
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    private static void DeleteSavedCopy()
    {
        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
        {
            if (store.FileExists("mainviewmodel"))
                store.DeleteFile("mainviewmodel");
        }
    }
}
