/*
 * Checks when the app keeps its lists and when it downloads the feeds again, on close and launch
 * and on deactivation and activation. Restart from PhoneTest empties the static view model but
 * leaves isolated storage alone. That lets a later launch show either the saved copy or a new
 * download, and reading IsLoading right after a launch or activation tells the two apart.
 */
using System;
using System.Linq;
using CanalDeNoticiasMSDNv2.ViewModels;
using CanalDeNoticiasMSDNv3;
using Microsoft.Phone.Shell;
using Xunit;

public class LifecycleTests : PhoneTest
{
    /// <summary>
    /// Flattens the three lists into strings so they can be compared by value, since after a
    /// restart the items are new objects.
    /// </summary>
    private static string[] Saved() => App.ViewModel.Videos.Select(v => string.Join("|", v.Title, v.Link, v.Description, v.Video, v.Thumbnail))
        .Concat(App.ViewModel.Noticias.Concat(App.ViewModel.Articulos).Select(i => string.Join("|", i.Title, i.Link, i.Description))).ToArray();

    [Fact]
    public void CloseSavesTheListsAndTheNextLaunchShowsThemWithoutTheFeeds()
    {
        Host.Start();
        string[] lists = Saved();
        Assert.False(Host.Touch("close"));

        // The proxy now points at a port where nothing listens, so the lists can only come back
        // from the saved copy.
        Restart();
        Unreachable();
        Host.Start();

        Assert.Equal(lists, Saved());
        // The screen lists videos numbered from 1, with two spaces before the number.
        Assert.Contains("  3. " + App.ViewModel.Videos[2].Title, Host.Screen());
    }

    [Fact]
    public void ACopyTooOldOrWithoutVideosIsNotUsed()
    {
        Host.Start();
        // A copy 2.1 hours old must be dropped in favour of a download, and so must one with no
        // videos.
        App.ViewModel.LastRefresh = DateTime.Now.AddHours(-2.1);
        Assert.True(CloseAndLaunchDownloads());

        App.ViewModel.Videos.Clear();
        Assert.True(CloseAndLaunchDownloads());
    }

    private static bool CloseAndLaunchDownloads()
    {
        Host.Touch("close");
        Restart();
        new App();
        PhoneApplicationService.Current.Launch();
        // IsLoading is read before Wait, so it shows whether the launch started a download. Wait
        // then lets that download finish before the next step.
        bool downloads = App.ViewModel.IsLoading;
        Host.Wait();
        return downloads;
    }

    [Fact]
    public void ActivationUsesFreshListsThenStateThenTheFeeds()
    {
        Host.Start();
        Host.Touch("deactivate");
        // Deactivation stores the view model object itself under "mainviewmodel".
        Assert.Same(App.ViewModel, PhoneApplicationService.Current.State["mainviewmodel"]);
        PhoneApplicationService.Current.Activate();
        Assert.False(App.ViewModel.IsLoading);

        // Next case: the current lists are made 3 hours old, and State holds a recent copy with
        // one video. Activation must take that copy and not download.
        var saved = new CanalDeNoticiasMSDNv4.ViewModels.MainViewModel { LastRefresh = DateTime.Now };
        saved.Videos.Add(new ElementoEntradaVideo { Title = "guardado" });
        PhoneApplicationService.Current.State["mainviewmodel"] = saved;
        App.ViewModel.LastRefresh = DateTime.Now.AddHours(-3);
        PhoneApplicationService.Current.Activate();
        Assert.False(App.ViewModel.IsLoading);
        Assert.Equal("guardado", App.ViewModel.Videos[0].Title);

        // Last case: no state and no videos, so activation downloads, and the sample feed supplies
        // 3 videos.
        PhoneApplicationService.Current.State.Clear();
        App.ViewModel.Videos.Clear();
        PhoneApplicationService.Current.Activate();
        Assert.True(App.ViewModel.IsLoading);
        Host.Wait();
        Assert.Equal(3, App.ViewModel.Videos.Count);
    }
}
