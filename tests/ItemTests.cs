/*
 * Checks how RSS text becomes video and news items, and how the suspendable collection batches its
 * change notifications. Each feed is parsed from an inline string, so no network or host is
 * involved.
 */
using System.Collections.Specialized;
using System.Linq;
using CanalDeNoticiasMSDNv2.ViewModels;
using CanalDeNoticiasMSDNv4.ViewModels;
using Xunit;

public class ItemTests
{
    [Fact]
    public void VideoItemsTakeTheNarrowestThumbnailAndTheEnclosure()
    {
        // The thumbnails are listed at widths 220, 85 and 100, so the expected "t85" is neither
        // the first nor the last but the narrowest. Item B has no enclosure and no thumbnails.
        var videos = ElementoEntradaVideo.GetElements(@"<rss xmlns:media='http://search.yahoo.com/mrss/'><channel>
            <item><title>A</title><link>la</link><description>da</description><enclosure url='va' />
              <media:thumbnail url='t220' width='220' /><media:thumbnail url='t85' width='85' /><media:thumbnail url='t100' width='100' /></item>
            <item><title>B</title><link>lb</link><description>db</description></item></channel></rss>");

        Assert.Equal(new[] { "A", "B" }, videos.Select(v => v.Title));
        // Tuple equality compares the four fields one by one, in this order.
        Assert.Equal(("la", "da", "va", "t85"), (videos[0].Link, videos[0].Description, videos[0].Video, videos[0].Thumbnail));
        // An item without an enclosure or a thumbnail gets null, not an empty string.
        Assert.Null(videos[1].Video);
        Assert.Null(videos[1].Thumbnail);
    }

    [Fact]
    public void RssItemsKeepFeedOrder()
    {
        var items = ElementoEntradaRss.GetElements(@"<rss><channel>
            <item><title>N1</title><link>l1</link><description>d1</description></item>
            <item><title>N2</title><link>l2</link><description>d2</description></item></channel></rss>");

        Assert.Equal(new[] { "N1|l1|d1", "N2|l2|d2" }, items.Select(i => i.Title + "|" + i.Link + "|" + i.Description));
    }

    [Fact]
    public void SuspendedCollectionRaisesOneResetOnResume()
    {
        var collection = new SuspendableObservableCollection<string>();
        var actions = new System.Collections.Generic.List<NotifyCollectionChangedAction>();
        collection.CollectionChanged += (s, e) => actions.Add(e.Action);

        // While the collection is suspended, the two adds raise nothing. Resume then raises a
        // single Reset, not two Adds, and Count still shows both items.
        collection.Suspend();
        collection.Add("a");
        collection.Add("b");
        Assert.Empty(actions);
        collection.Resume();

        Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
        Assert.Equal(2, collection.Count);
    }
}
