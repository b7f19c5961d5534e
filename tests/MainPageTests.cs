/*
 * Checks the main page against the sample feeds served through the proxy: the first download, how
 * a failing feed is handled, how the lists are bound, and navigation to the detail pages.
 * ServeOnly swaps in a server that holds only the named feed files, so single feeds can be made to
 * fail.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using CanalDeNoticiasMSDNv2.ViewModels;
using CanalDeNoticiasMSDNv3;
using Xunit;

public class MainPageTests : PhoneTest
{
    /// <summary>
    /// These paths are relative to the served folder, and ServeOnly uses them to choose which files
    /// to copy.
    /// </summary>
    private const string VideoFeed = "channel9.msdn.com/Blogs/channel9spain/RSS";
    private const string NoticiasFeed = "www.microsoft.com/spain/msdn/rss/noticias.xml";

    [Fact]
    public void LaunchDownloadsTheThreeFeedsInFeedOrder()
    {
        int changes = 0;
        EventHandler counted = (s, e) => changes++;
        // The view model is static across tests, so the handler is removed in finally even if
        // Start throws.
        App.ViewModel.IsLoadingChanged += counted;
        try
        {
            Host.Start();
        }
        finally
        {
            App.ViewModel.IsLoadingChanged -= counted;
        }

        var vm = App.ViewModel;
        Assert.Equal(new[] { "Novedades de Windows Phone 8 para desarrolladores", "Async y await en C# 5", "Azure Mobile Services en 10 minutos" }, vm.Videos.Select(v => v.Title));
        Assert.Equal("http://video.ch9.ms/ch9/wp8/Novedades-WP8_100.jpg", vm.Videos[0].Thumbnail);
        Assert.Equal("http://video.ch9.ms/ch9/cs5/Async-CSharp5.mp4", vm.Videos[1].Video);
        Assert.Equal(new[] { "Visual Studio 2012 Update 1 disponible", "Abierto el registro para el Windows Phone Camp" }, vm.Noticias.Select(n => n.Title));
        Assert.Equal(new[] { "MVVM en Windows Phone", "Almacenamiento aislado paso a paso" }, vm.Articulos.Select(a => a.Title));
        Assert.False(vm.IsLoading);
        // At least two changes are expected: loading turning on and then off.
        Assert.True(changes >= 2);
        Assert.True(vm.LastRefresh > DateTime.Now.AddMinutes(-1));
    }

    [Fact]
    public void AFeedThatFailsLeavesItsListAndLoadingEnds()
    {
        Host.Start();
        var noticias = App.ViewModel.Noticias.ToList();

        // Only the video feed is served, so the news and article feeds get 404. Noticias must keep
        // its earlier items.
        ServeOnly(VideoFeed);
        App.ViewModel.LoadData();
        Host.Wait();

        Assert.False(App.ViewModel.IsLoading);
        Assert.Equal(noticias, App.ViewModel.Noticias);
        Assert.Equal(3, App.ViewModel.Videos.Count);

        // A feed that is not RSS fails the same way.
        string folder = ServeOnly(VideoFeed, NoticiasFeed);
        File.WriteAllText(Path.Combine(folder, VideoFeed), "not a feed");
        File.WriteAllText(Path.Combine(folder, NoticiasFeed), "not a feed");
        App.ViewModel.LoadData();
        // This waits at most about 5 seconds (50 rounds of 100 ms) for loading to end, instead of
        // calling Host.Wait.
        for (int i = 0; i < 50 && App.ViewModel.IsLoading; i++)
            System.Windows.Deployment.Current.Dispatcher.DoEvents(100);

        Assert.False(App.ViewModel.IsLoading);
        Assert.Equal(noticias, App.ViewModel.Noticias);
        Assert.Equal(3, App.ViewModel.Videos.Count);
    }

    [Fact]
    public void ListsShowOneElementWithTheTitleForEachItem()
    {
        Host.Start();

        var lists = Host.Elements(Host.Page).OfType<ListBox>().ToList();
        // The page's ListBoxes come in the order videos, news, articles, each bound to the
        // collection itself.
        Assert.Equal(new object[] { App.ViewModel.Videos, App.ViewModel.Noticias, App.ViewModel.Articulos }, lists.Select(l => l.ItemsSource));
        // Each item shows as a Button whose content is the item's title.
        Assert.Equal(App.ViewModel.Videos.Select(v => v.Title), Host.Elements(lists[0]).OfType<Button>().Select(b => b.Content));
        Assert.Equal(App.ViewModel.Articulos.Select(a => a.Title), Host.Elements(lists[2]).OfType<Button>().Select(b => b.Content));
    }

    [Fact]
    public void TappingAnItemOpensItsDetailPage()
    {
        Host.Start();

        // Item numbers in the command start at 1, so "Videos 2" is Videos[1].
        Host.Touch("tap Videos 2");
        Assert.IsType<DetalleVideo>(Host.Page);
        Assert.Same(App.ViewModel.Videos[1], Host.Page.DataContext);

        Host.Touch("back");
        // News and articles share RssDetailPage, and the "collName" query string says which list
        // the item comes from.
        Host.Touch("tap Noticias 1");
        Assert.IsType<RssDetailPage>(Host.Page);
        Assert.Equal("Noticias", Host.Page.NavigationContext.QueryString["collName"]);
        Assert.Same(App.ViewModel.Noticias[0], Host.Page.DataContext);

        Host.Touch("back");
        Host.Touch("tap Articulos 2");
        Assert.Equal("Articulos", Host.Page.NavigationContext.QueryString["collName"]);
        Assert.Same(App.ViewModel.Articulos[1], Host.Page.DataContext);
    }
}
