/*
 * Tests RssChannel and RssItem against feeds written as Media files in a temporary folder tree.
 * One feed mixes plain RSS enclosures, media:content, a media:group and per-item dcterms:valid
 * windows. The tests check how items become MediaAssets under the channel's cache location, when
 * items and the channel count as valid, and how GetNextItem walks a feed that changes between
 * calls. A last test pins how Settings.ConvertRFC822DateToDotNetDateTime turns dates with zone
 * names or numeric offsets into UTC.
 */
using System;
using System.IO;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    public class RssTests : IDisposable
    {
        private readonly StaticState m_State = new StaticState(typeof(Settings));
        private readonly TestFolders m_Folders = new TestFolders();

        public void Dispose()
        {
            m_Folders.Dispose();
            m_State.Dispose();
        }

        /// <summary>
        /// Item One has an image enclosure with a length. Item Two has a media:content with a
        /// duration plus one with an empty url. Item Three has its own dcterms:valid window,
        /// already ended, and a media:group of two contents. Item Four has an enclosure of a type
        /// with no media type. The channel's own window includes the present.
        /// </summary>
        private const string Feed =
            "<rss version=\"2.0\" xmlns:media=\"http://search.yahoo.com/mrss/\" xmlns:dcterms=\"http://purl.org/dc/terms/\"><channel><title>News</title>" +
            "<dcterms:valid>start=2000-01-01T00:00; end=2099-01-01T00:00; scheme=W3C-DTF</dcterms:valid>" +
            "<item><title>One</title><pubDate>Tue, 10 Jun 2003 04:00:00 GMT</pubDate><enclosure url=\"http://127.0.0.1/img/pic.jpg\" length=\"100\" type=\"image/jpeg\"/></item>" +
            "<item><title>Two</title><media:content url=\"http://127.0.0.1/v/clip.mp4\" duration=\"15\"/><media:content url=\"\"/></item>" +
            "<item><title>Three</title><dcterms:valid>end=2000-01-01T00:00</dcterms:valid>" +
            "<media:group><media:content url=\"http://127.0.0.1/a.mp3\"/><media:content url=\"http://127.0.0.1/b.mp3\"/></media:group></item>" +
            "<item><title>Four</title><enclosure url=\"http://127.0.0.1/doc.txt\"/></item></channel></rss>";

        [Fact]
        public void FeedItemsMapEnclosuresAndMediaRssIntoTheCache()
        {
            m_Folders.Write("Media/news.rss", Feed);

            RssChannel channel = RssChannel.Load("news.rss");

            // The cache location is Syndicated, then the feed's file name without .rss, each
            // followed by a backslash.
            Assert.Equal(@"Syndicated\news\", channel.CacheLocation);
            Assert.Equal(4, channel.Items.Count);
            RssItem one = channel.Items[0];
            Assert.Equal(new DateTime(2003, 6, 10, 4, 0, 0), one.Pubdate);
            Assert.Equal(100, one.Enclosure.Length);
            MediaAsset picture = Assert.Single(one.MediaAssets);
            // Asset names join the cache location with the last segment of the URL, so the picture
            // is looked for in the cache rather than at its URL.
            Assert.Equal(Path.Combine(channel.CacheLocation, "pic.jpg"), picture.Name);
            Assert.Equal(MediaType.Image, picture.Type);
            Assert.False(one.HasValidMediaContent);

            RssItem two = channel.Items[1];
            // The media:content with an empty url is skipped, leaving one MediaRss entry, and its
            // duration of 15 carries into the asset's Duration.
            RssItem.MediaRss clip = Assert.Single(two.MediaRssItems);
            Assert.Equal(15, clip.Duration);
            MediaAsset video = Assert.Single(two.MediaAssets);
            Assert.Equal(Path.Combine(channel.CacheLocation, "clip.mp4"), video.Name);
            Assert.Equal(MediaType.Video, video.Type);
            Assert.Equal(15, video.Duration);

            RssItem three = channel.Items[2];
            // Only the first media:content of a media:group is taken. The item's own validity end,
            // already passed, makes it invalid even though the channel is valid.
            Assert.Equal("http://127.0.0.1/a.mp3", Assert.Single(three.MediaRssItems).Url);
            Assert.False(three.IsValid);
            // An enclosure whose file type maps to no media type still yields an asset, typed
            // Unknown.
            Assert.Equal(MediaType.Unknown, Assert.Single(channel.Items[3].MediaAssets).Type);
            Assert.True(channel.IsValid);
            Assert.True(channel.HasValidMediaContent);

            // a playlist's feed asset is valid while its channel has valid media
            string feedAsset = LayoutAndMediaTests.MediaFile("news.rss", (int)MediaType.RssFeed, "", "");
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(feedAsset);
            Assert.True(new MediaAsset(doc.DocumentElement).CurrentlyValid);
            m_Folders.Write("Media/news.rss", Feed.Replace("end=2099", "end=2001"));
            Assert.False(new MediaAsset(doc.DocumentElement).CurrentlyValid);

            Assert.True(channel.Save());
            // Save writes the channel into the config directory, not back into Media.
            Assert.True(File.Exists(Settings.FileSystem.ConfigDirectory + "news.rss"));
            // Load returns null, rather than throwing, both for a missing file and for an rss
            // document with no channel element.
            Assert.Null(RssChannel.Load("missing.rss"));
            m_Folders.Write("Media/bad.rss", "<rss><item/></rss>");
            Assert.Null(RssChannel.Load("bad.rss"));

            // the media namespace declared under another prefix
            m_Folders.Write("Media/other.rss", Feed.Replace("media:", "m:").Replace("xmlns:media", "xmlns:m"));
            // Media elements are found by namespace URI, so a different prefix bound to the same
            // namespace gives the same result.
            Assert.Equal("http://127.0.0.1/v/clip.mp4", Assert.Single(RssChannel.Load("other.rss").Items[1].MediaRssItems).Url);
        }

        [Fact]
        public void NextItemCarriesOnAfterTheFeedShrinksBehindIt()
        {
            const string head = "<rss xmlns:media=\"http://search.yahoo.com/mrss/\"><channel>";
            const string item = "<item><title>{0}</title><media:content url=\"http://127.0.0.1/{0}.jpg\"/></item>";
            const string stale = "<item><title>Old</title><enclosure url=\"http://127.0.0.1/old.jpg\"/></item>";
            m_Folders.Write("Media/news.rss", head + string.Format(item, "A") + string.Format(item, "B") + stale + "</channel></rss>");
            RssChannel channel = RssChannel.Load("news.rss");
            // Each call reads the feed file again; A and B come back in document order.
            Assert.Equal("A", channel.GetNextItem().Title);
            Assert.Equal("B", channel.GetNextItem().Title);

            m_Folders.Write("Media/news.rss", head + stale + "</channel></rss>");
            // The feed now holds only the Old item, which GetNextItem does not return, so the
            // result is null even though the channel had already moved past two items.
            Assert.Null(channel.GetNextItem());
            m_Folders.Write("Media/news.rss", head + string.Format(item, "C") + "</channel></rss>");
            // Once the feed has a usable item again, the next call returns it.
            Assert.Equal("C", channel.GetNextItem().Title);
        }

        [Fact]
        public void Rfc822DatesAreConvertedToUniversalTime()
        {
            Assert.Equal(new DateTime(2003, 6, 10, 4, 0, 0), Settings.ConvertRFC822DateToDotNetDateTime("Tue, 10 Jun 2003 04:00:00 GMT"));
            // A zone name is turned into its offset: 04:00 EST is five hours behind GMT, giving
            // 09:00.
            Assert.Equal(new DateTime(2003, 6, 10, 9, 0, 0), Settings.ConvertRFC822DateToDotNetDateTime("Tue, 10 Jun 2003 04:00:00 EST"));
            // With a numeric offset, the result is compared after ToUniversalTime: 04:00 at +0200
            // is 02:00 UTC.
            Assert.Equal(new DateTime(2003, 6, 10, 2, 0, 0), Settings.ConvertRFC822DateToDotNetDateTime("Tue, 10 Jun 2003 04:00:00 +0200").ToUniversalTime());
            // ThrowsAny accepts FormatException or any subclass of it for text that is not a date.
            Assert.ThrowsAny<FormatException>(() => Settings.ConvertRFC822DateToDotNetDateTime("sometime soon"));
        }
    }
}
