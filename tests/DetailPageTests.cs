using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CanalDeNoticiasMSDNv3;
using Microsoft.Phone.Controls;
using Xunit;

public class DetailPageTests : PhoneTest
{
    [Fact]
    public void VideoPageShowsTheDescriptionInTheThemeColours()
    {
        Host.Start();

        Host.Touch("tap Videos 1");
        // With the stub's black PhoneBackgroundColor, the description comes wrapped in white text
        // on black.
        Assert.Contains("color:#fff;; background-color:#000;\">" + App.ViewModel.Videos[0].Description + "</div>", Shown.ToString());
        var browser = Host.Elements(Host.Page).OfType<WebBrowser>().Single();
        Assert.Equal("#FF000000", ((SolidColorBrush)browser.Background).Color.ToString());

        Host.Touch("back");
        // The resource is made white before the next page opens, so the expected black-on-white
        // text shows that the page reads the colour at each opening.
        Application.Current.Resources["PhoneBackgroundColor"] = Color.FromArgb(255, 255, 255, 255);
        Host.Touch("tap Videos 2");
        Assert.Contains("color:#000; background-color:#fff\">" + App.ViewModel.Videos[1].Description + "</div>", Shown.ToString());
    }

    [Fact]
    public void VideoPageOpensLinksInThePhonesBrowserAndEmailsAndPlaysTheVideo()
    {
        Host.Start();
        Host.Touch("tap Videos 2");
        var video = App.ViewModel.Videos[1];

        Host.Touch("link http://code.msdn.microsoft.com/async-csharp5");
        Host.Touch("button 1");
        Host.Touch("button 2");

        string shown = Shown.ToString();
        Assert.Contains("WebBrowserTask: http://code.msdn.microsoft.com/async-csharp5", shown);
        // The tapped link goes to the phone's browser task and is not printed by the page's own
        // browser.
        Assert.DoesNotContain("WebBrowser: http://code.msdn.microsoft.com", shown);
        Assert.Contains("EmailComposeTask: MSDN Video: " + video.Title + "\n" + video.Link + "\n\n" + video.Description + "\n", shown);
        Assert.Contains("MediaPlayerLauncher: " + video.Video + "\n", shown);
    }

    [Fact]
    public void VideoPageOpenedBeforeTheVideosLoadBindsWhenTheyFill()
    {
        var app = new App();
        app.RootFrame.Navigate(new Uri("/DetalleVideo.xaml?id=2", UriKind.Relative));
        // Without Launch the view model has no videos yet, so the page opens with nothing bound.
        Assert.Null(((PhoneApplicationPage)app.RootFrame.Content).DataContext);

        App.ViewModel.LoadData();
        Host.Wait();

        Assert.Same(App.ViewModel.Videos[2], ((PhoneApplicationPage)app.RootFrame.Content).DataContext);
    }

    [Fact]
    public void RssPageShowsTheItemEmailsItAndOpensItsLink()
    {
        Host.Start();
        Host.Touch("tap Articulos 2");
        var article = App.ViewModel.Articulos[1];

        Assert.Contains(article.Title + "\n" + article.Description + "\n", Host.Screen());
        Host.Touch("button 1");
        Host.Touch("button 2");

        Assert.Contains("EmailComposeTask: MSDN: " + article.Title + "\n" + article.Link + "\n\n" + article.Description + "\n", Shown.ToString());
        Assert.Contains("WebBrowserTask: " + article.Link + "\n", Shown.ToString());
    }

    [Fact]
    public void RssPageReadsArticulosForAnyOtherNameAndBindsNothingFromAnEmptyList()
    {
        Host.Start();
        Host.App.RootFrame.Navigate(new Uri("/RssDetailPage.xaml?id=0&collName=noticias", UriKind.Relative));
        // Lowercase "noticias" is not "Noticias", so the page reads Articulos, and id 0 gives its
        // first item.
        Assert.Same(App.ViewModel.Articulos[0], Host.Page.DataContext);

        App.ViewModel.Noticias.Clear();
        Host.App.RootFrame.Navigate(new Uri("/RssDetailPage.xaml?id=0&collName=Noticias", UriKind.Relative));
        string before = Shown.ToString();
        Host.Touch("button 1");
        Host.Touch("button 2");

        Assert.Null(Host.Page.DataContext);
        // With no item bound, neither button prints anything.
        Assert.Equal(before, Shown.ToString());
    }
}
