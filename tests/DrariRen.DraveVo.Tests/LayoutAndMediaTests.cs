/*
 * Tests that layout, playlist and media XML are parsed into ScheduledLayout, PlayList and
 * MediaAsset objects, and check what those objects derive: required files, feeds, validity windows
 * and media types. They also check that layouts and playlists save and reload, and that bad input
 * is rejected. Each test works in TestFolders and disposes it together with the StaticState taken
 * over Settings. MediaFile builds the media XML fragment that these tests and LogFileTests vary by
 * string replacement.
 */
using System;
using System.IO;
using System.Xml;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    public class LayoutAndMediaTests : IDisposable
    {
        private readonly StaticState m_State = new StaticState(typeof(Settings));
        private readonly TestFolders m_Folders = new TestFolders();

        public void Dispose()
        {
            m_Folders.Dispose();
            m_State.Dispose();
        }

        /// <summary>
        /// Builds one MediaFile element with an empty Expiry and a Duration of 10, inserting extra
        /// just before the closing Media tag. Passing "" as crc leaves out the CRC element, so
        /// MediaFile("a.jpg", 1) gives a file with CRC 1F, while MediaFile("news.rss", 9, "", "")
        /// has none.
        /// </summary>
        internal static string MediaFile(string path, int type, string extra = "", string crc = "<CRC>1F</CRC>")
        {
            return "<MediaFile><Media><Path>" + path + "</Path><Type>" + type + "</Type>" + crc +
                "<Expiry></Expiry><Duration>10</Duration>" + extra + "</Media></MediaFile>";
        }

        /// <summary>
        /// Any exception from the MediaAsset constructor is passed on, which is what the error-path
        /// assertions below catch.
        /// </summary>
        private static MediaAsset Asset(string media)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(media);
            return new MediaAsset(doc.DocumentElement);
        }

        /// <summary>
        /// {0} fills DefaultMediaAsset. The first window has a default list and two PlayList
        /// entries; the second entry has only StartTime. Two more windows carry Properties, one of
        /// them percent-encoded. The fourth window has no X.
        /// </summary>
        private const string LayoutXml =
            "<Layout Name=\"Morning\" Orientation=\"1\" ResolutionX=\"1080\" ResolutionY=\"1920\" BackgroundColour=\"#102030\" Start=\"05/03/2030 09:00:00\" End=\"05/03/2030 10:00:00\">" +
            "<BackgroundImage><Name>bg.jpg</Name><CRC>FF</CRC></BackgroundImage><MediaWindows>" +
            "<MediaWindow X=\"0\" Y=\"0\" Width=\"800\" Height=\"600\"><DefaultMediaAsset>{0}</DefaultMediaAsset><Default>main.xml</Default>" +
            "<PlayLists><PlayList ID=\"1\" StartTime=\"05/03/2030 09:00:00\" EndTime=\"05/03/2030 09:30:00\" Duration=\"30\" DeploymentTime=\"01/03/2030 00:00:00\" Deployed=\"1\">promo.xml</PlayList>" +
            "<PlayList ID=\"2\" StartTime=\"05/03/2030 09:00:00\">bad.xml</PlayList></PlayLists></MediaWindow>" +
            "<MediaWindow X=\"0\" Y=\"600\" Width=\"1080\" Height=\"100\" Type=\"1\" Properties=\"SeperatorImage:sep.png,Image:None,text:Hello%20World\"/>" +
            "<MediaWindow X=\"800\" Y=\"0\" Width=\"100\" Height=\"100\" Type=\"2\" Properties=\"Image:still.jpg\"/>" +
            "<MediaWindow Y=\"0\" Width=\"100\" Height=\"100\"/></MediaWindows></Layout>";

        [Fact]
        public void ScheduledLayoutListsItsMediaFilesAndFeedsAndIsSaved()
        {
            // main.xml mixes a file with a CRC, a type 9 feed and an rtsp stream without CRC, a
            // local dependant font and a remote dependant stylesheet.
            m_Folders.Write("Config/main.xml", "<PlayList>" + MediaFile("video.mp4", 3) + MediaFile("news.rss", 9, "", "") +
                MediaFile("rtsp://127.0.0.1/live", 5, "", "") +
                "<DependantFile><DPath>fonts/a.ttf</DPath><CRC>2A</CRC><LocalFileName>a.ttf</LocalFileName></DependantFile>" +
                "<DependantFile><DPath>http://127.0.0.1/b.css</DPath><CRC>2B</CRC></DependantFile></PlayList>");
            m_Folders.Write("Config/promo.xml", "<PlayList>" + MediaFile("promo.jpg", 1) + "</PlayList>");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(string.Format(LayoutXml, MediaFile("logo.png", 1)));

            ScheduledLayout layout = new ScheduledLayout(doc);

            Assert.Equal("Morning", layout.Name);
            // Orientation 1 is expected to read as Portrait, and #102030 as RGB 16, 32, 48.
            Assert.Equal(LayoutOrientation.Portrait, layout.Orienation);
            Assert.Equal(System.Drawing.Color.FromArgb(0x10, 0x20, 0x30), layout.BackgroundColour);
            // Four windows are declared but three are expected, so the one without X is dropped;
            // Assert.Single below likewise expects the bare PlayList ID 2 to be dropped.
            Assert.Equal(3, layout.ScheduledMediaWindows.Count);
            ScheduledMediaWindow main = layout.ScheduledMediaWindows[0];
            Assert.Equal("main.xml", main.DefaultPlayList.PlayListName);
            ScheduledPlayList promo = Assert.Single(main.ScheduledPlaylists);
            Assert.Equal("promo.xml", promo.PlayListName);
            Assert.Equal(30, promo.Duration);
            Assert.False(promo.IsUpdate);
            Assert.Equal("Hello World", layout.ScheduledMediaWindows[1].Properties["text"]);
            Assert.False(main.IsCaptureCardRequired);

            // Expected order: background image, default asset, default playlist media and its
            // local dependant, scheduled playlist media, then window property images. The stream,
            // the remote stylesheet and "None" are absent.
            Assert.Equal(new[] { "bg.jpg", "logo.png", "video.mp4", "news.rss", "a.ttf", "promo.jpg", "sep.png", "still.jpg" }, layout.RequiredMediaFiles);
            MediaAsset feed = Assert.Single(layout.SyndicatedMediaAssets);
            Assert.Equal("news.rss", feed.Name);

            // Save writes into ConfigTempDirectory as Name plus ".l", where Load finds it again.
            Assert.True(layout.Save());
            ScheduledLayout reloaded = ScheduledLayout.Load(Settings.FileSystem.ConfigTempDirectory + "Morning.l");
            Assert.Equal(layout.RequiredMediaFiles, reloaded.RequiredMediaFiles);

            // error paths: no Name, an unsafe name to save under, a missing file
            XmlDocument noName = new XmlDocument();
            // An empty {0} with the Name attribute removed must make the constructor throw;
            // "../Morning" parses, but Save must refuse it.
            noName.LoadXml(string.Format(LayoutXml, "").Replace("Name=\"Morning\"", ""));
            Assert.ThrowsAny<Exception>(() => new ScheduledLayout(noName));
            XmlDocument unsafeName = new XmlDocument();
            unsafeName.LoadXml(string.Format(LayoutXml, "").Replace("Name=\"Morning\"", "Name=\"../Morning\""));
            Assert.False(new ScheduledLayout(unsafeName).Save());
            Assert.Null(ScheduledLayout.Load(m_Folders.Root + "Config/missing.l"));
        }

        [Fact]
        public void PlayListIsLoadedFromConfigOrTempAndSavedToTemp()
        {
            m_Folders.Write("Config/list.xml", "<PlayList>" + MediaFile("a.jpg", 1) +
                "<DependantFile><DPath>b.js</DPath><CRC>FFFFFFFF</CRC></DependantFile></PlayList>");
            m_Folders.Write("Config/broken.xml", "<PlayList><MediaFile><Media><Path>a.jpg</Path></Media></MediaFile></PlayList>");
            m_Folders.Write("Config/notxml.xml", "<PlayList>");

            // Load with only a name reads the Config folder; passing true reads the temp copy,
            // which is null until Save has written it.
            PlayList list = PlayList.Load("list.xml");

            Assert.Equal("a.jpg", Assert.Single(list.MediaAssets).LocalFileName);
            DependantFile dependant = Assert.Single(list.DependantAssets);
            Assert.Equal("b.js", dependant.LocalFileName);
            // "FFFFFFFF" is read as hex, giving 4294967295, which needs a long because it exceeds
            // int.MaxValue.
            Assert.Equal(4294967295L, dependant.CRC);
            Assert.Null(PlayList.Load("list.xml", true));
            Assert.True(list.Save());
            Assert.Single(PlayList.Load("list.xml", true).MediaAssets);
            Assert.Null(PlayList.Load("missing.xml"));
            // broken.xml lacks Type, CRC and Duration, and notxml.xml is unclosed XML; both must
            // give null rather than throw.
            Assert.Null(PlayList.Load("broken.xml"));
            Assert.Null(PlayList.Load("notxml.xml"));
        }

        [Fact]
        public void MediaAssetValidityFollowsExpiryValidWindowAndRecurrenceDays()
        {
            // The expiry text is expected to be read day first: 03/09 is 3 September.
            MediaAsset plain = Asset(MediaFile("a.jpg", 1).Replace("<Expiry></Expiry>", "<Expiry>03/09/2031 11:13:00</Expiry>"));
            Assert.Equal(new DateTime(2031, 9, 3, 11, 13, 0), plain.ExpiryTime);
            Assert.True(plain.CurrentlyValid);
            // RequiresDownload turns false once a file of that name exists in the Media folder.
            Assert.True(plain.RequiresDownload);
            File.WriteAllText(m_Folders.Root + "Media/a.jpg", "x");
            Assert.False(plain.RequiresDownload);
            Assert.Null(Asset(MediaFile("a.jpg", 1)).ExpiryTime);
            // An empty Expiry gives null, while unparsable text gives DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, Asset(MediaFile("a.jpg", 1).Replace("<Expiry></Expiry>", "<Expiry>soon</Expiry>")).ExpiryTime);

            const string dc = "<dcterms:valid xmlns:dcterms=\"http://purl.org/dc/terms/\">{0}</dcterms:valid>";
            // A dcterms:valid window around now is valid; a start still ahead or an end already
            // past makes the asset invalid.
            Assert.True(Asset(MediaFile("a.jpg", 1, string.Format(dc, "start=2000-01-01T00:00; end=2099-01-01T00:00"))).CurrentlyValid);
            Assert.False(Asset(MediaFile("a.jpg", 1, string.Format(dc, "start=2099-01-01T00:00"))).CurrentlyValid);
            Assert.False(Asset(MediaFile("a.jpg", 1, string.Format(dc, "end=2000-01-01T00:00"))).CurrentlyValid);

            // a whole-day recurrence decided by its days: bit 64 is Monday ... bit 1 is Sunday
            DateTime today = DateTime.Today;
            // For a Wednesday this is 16 | 8 = 24. Including tomorrow keeps the test correct if it
            // runs across midnight.
            int todayAndTomorrow = DayBit(today.DayOfWeek) | DayBit(today.AddDays(1).DayOfWeek);
            const string recurrence = "<Recurrence Start=\"00:00:00\" End=\"23:59:59.9999999\" Days=\"{0}\"/>";
            Assert.True(Asset(MediaFile("a.jpg", 1, string.Format(recurrence, todayAndTomorrow))).CurrentlyValid);
            // 127 sets all seven day bits, so masking out todayAndTomorrow leaves only the other
            // five days.
            Assert.False(Asset(MediaFile("a.jpg", 1, string.Format(recurrence, 127 & ~todayAndTomorrow))).CurrentlyValid);
            // A recurrence whose Start cannot be parsed, even with Days 0, is expected to leave
            // the asset valid.
            Assert.True(Asset(MediaFile("a.jpg", 1, "<Recurrence Start=\"late\" End=\"00:00\" Days=\"0\"/>")).CurrentlyValid);
            // a window crossing midnight is in its evening part now, so today's day decides
            const string overnight = "<Recurrence Start=\"00:00:00.0000001\" End=\"00:00:00\" Days=\"{0}\"/>";
            Assert.True(Asset(MediaFile("a.jpg", 1, string.Format(overnight, DayBit(today.DayOfWeek)))).CurrentlyValid);
            Assert.False(Asset(MediaFile("a.jpg", 1, string.Format(overnight, 127 & ~DayBit(today.DayOfWeek)))).CurrentlyValid);

            // remote and non-file assets
            Assert.False(Asset(MediaFile("http://127.0.0.1/page", 8, "", "")).IsPhysicalFile);
            Assert.True(Asset(MediaFile("cached/page.html", 8)).IsPhysicalFile);
            Assert.False(Asset(MediaFile("capture", 6, "", "")).IsPhysicalFile);

            // error paths: a path leaving the media folder, no CRC, no Duration
            Assert.ThrowsAny<Exception>(() => Asset(MediaFile("../outside.jpg", 1)));
            Assert.ThrowsAny<Exception>(() => Asset(MediaFile("a.jpg", 1, "", "")));
            Assert.ThrowsAny<Exception>(() => Asset(MediaFile("a.jpg", 1).Replace("<Duration>10</Duration>", "")));
        }

        /// <summary>
        /// Sunday (0) maps to 1; any other day d maps to 1 &lt;&lt; (7 - d), so Monday (1) gives 64
        /// and Saturday (6) gives 2.
        /// </summary>
        private static int DayBit(DayOfWeek day)
        {
            return day == DayOfWeek.Sunday ? 1 : 1 << (7 - (int)day);
        }

        [Fact]
        public void MediaTypeComesFromExtensionOrMimeType()
        {
            // Extension matching ignores case, so "JPEG" counts as an image; a file with no
            // extension is Unknown.
            Assert.Equal(MediaType.Image, Settings.GetMediaTypeFromExtension("photo.JPEG"));
            Assert.Equal(MediaType.Video, Settings.GetMediaTypeFromExtension("clip.mkv"));
            Assert.Equal(MediaType.Audio, Settings.GetMediaTypeFromExtension("song.flac"));
            Assert.Equal(MediaType.Unknown, Settings.GetMediaTypeFromExtension("notes.txt"));
            Assert.Equal(MediaType.Unknown, Settings.GetMediaTypeFromExtension("noextension"));
            Assert.Equal(MediaType.Video, Settings.GetMediaTypeFromMimeType("video/H264"));
            Assert.Equal(MediaType.Audio, Settings.GetMediaTypeFromMimeType("audio/x-wav"));
            // MIME matching is case sensitive: "video/H264" is Video but "video/h264" is Unknown,
            // and null is Unknown.
            Assert.Equal(MediaType.Unknown, Settings.GetMediaTypeFromMimeType("video/h264"));
            Assert.Equal(MediaType.Unknown, Settings.GetMediaTypeFromMimeType(null));
        }
    }
}
