using System;
using System.IO;
using System.Linq;
using System.Text;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// The bootup content cycle (SignController.PerformBootup, what the update worker runs first)
    /// against the content-server stand-in, and its error paths.
    /// </summary>
    public class SignControllerBootupTests
    {
        /// <summary>
        /// Loading the file through XmlDocument makes comparisons ignore whitespace between
        /// elements.
        /// </summary>
        private static string Xml(string path)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(path);
            return doc.OuterXml;
        }

        /// <summary>
        /// A server holding one layout (background, an image window with a font, a widget window and
        /// a playlist window), its playlist (a video, an RSS feed with an enclosure, a dependant
        /// file), and a pending default playlist.
        /// </summary>
        private static void ServeContent(SignControllerFixture f, string bootupExtra = "")
        {
            string feedBase = "http://127.0.0.1:" + f.ServerPort + "/feeds/";
            // Deployed="0" and IsDeployed="0" mark the default playlist and layout 7 as pending.
            // One dial try with a 10 ms delay keeps failures quick, and bootupExtra is spliced
            // inside Application.
            f.Serve("bootup.asp", "<Application><DefaultPlayList Deployed=\"0\">fallback.xml</DefaultPlayList>" +
                "<Schedule><DefaultLayout ID=\"7\" IsDeployed=\"0\">Main</DefaultLayout></Schedule>" +
                "<DialIn><DialRetries>1</DialRetries><DialRetryDelayMS>10</DialRetryDelayMS><SeperateSyndicatedContentUpdate>false</SeperateSyndicatedContentUpdate></DialIn>" +
                "<ImpressionLoggingMode>1</ImpressionLoggingMode>" + bootupExtra + "</Application>");
            // Window properties are comma-separated key:value pairs. Each CRC is computed from the
            // same text the file is later served with.
            f.Serve("getscheduledlayoutbyid.asp?id=7", "<Layout Name=\"Main\" Start=\"\" End=\"\" Orientation=\"0\" ResolutionX=\"1920\" ResolutionY=\"1080\">" +
                "<BackgroundImage><Name>bg.jpg</Name><CRC>" + SignControllerFixture.Crc("background") + "</CRC></BackgroundImage><MediaWindows>" +
                "<MediaWindow X=\"0\" Y=\"0\" Width=\"10\" Height=\"10\" Type=\"4\" Properties=\"Image:logo.png,ImageCRC:" + SignControllerFixture.Crc("logo") +
                    ",FontFileName:brand.ttf,FontFileNameCRC:" + SignControllerFixture.Crc("font") + ",Font:Brand\" />" +
                "<MediaWindow X=\"0\" Y=\"10\" Width=\"10\" Height=\"10\" Type=\"7\" Properties=\"CodeBase:clock\" />" +
                "<MediaWindow X=\"10\" Y=\"0\" Width=\"10\" Height=\"10\" Type=\"0\"><Default>loop.xml</Default></MediaWindow>" +
                "</MediaWindows></Layout>");
            // The feed's CRC is 0, and its LocalFileName news.xml is the name it is cached under
            // in Media.
            f.Serve("media/loop.xml", "<PlayList>" + LayoutAndMediaTests.MediaFile("clip.mp4", 3, "", "<CRC>" + SignControllerFixture.Crc("video") + "</CRC>") + LayoutAndMediaTests.MediaFile(feedBase + "news.xml", 9, "<LocalFileName>news.xml</LocalFileName>", "<CRC>0</CRC>") +
                "<DependantFile><DPath>deps/style.css</DPath><LocalFileName>style.css</LocalFileName><CRC>" + SignControllerFixture.Crc("css") + "</CRC></DependantFile></PlayList>");
            f.Serve("media/fallback.xml", "<PlayList>" + LayoutAndMediaTests.MediaFile("fallback.jpg", 1, "", "<CRC>" + SignControllerFixture.Crc("fallback") + "</CRC>") + "</PlayList>");
            f.Serve("feeds/news.xml", "<rss version=\"2.0\"><channel><title>News</title><item><title>One</title>" +
                "<enclosure url=\"" + feedBase + "pic1.jpg\" length=\"7\" type=\"image/jpeg\" /></item></channel></rss>");
            f.Serve("feeds/pic1.jpg", "picture");
            f.Serve("widgets/clock/widget.xml", "<widget name=\"clock\" />");
            // Each media file's content is the text its CRC was built from, so the checks pass
            // unless a test swaps that content.
            foreach (var media in new[] { ("bg.jpg", "background"), ("logo.png", "logo"), ("brand.ttf", "font"), ("clip.mp4", "video"), ("deps/style.css", "css"), ("fallback.jpg", "fallback") })
                f.Serve("media/" + media.Item1, media.Item2);
            // Acknowledgement pages answer 1.
            foreach (string page in new[] { "deployed.asp", "layoutdeployed.asp", "logbandwidth.asp", "uploadsysteminfo.asp", "logimpression.asp" })
                f.Serve(page, "1");
        }

        private static bool Bootup(SignController.MiddleLayer.SignController controller)
        {
            return (bool)SignControllerFixture.Call(controller, "PerformBootup");
        }

        [Fact]
        public void BootupDownloadsDeploysReportsAndCleansUp()
        {
            using (var f = new SignControllerFixture())
            {
                ServeContent(f);
                string root = f.Folders.Root;
                // Seeds stale content to be removed, plus two logs eight and six days old; only
                // the older log is expected to be deleted.
                f.Folders.Write("Media/stale.jpg", "old");
                f.Folders.Write("Config/old.l", "<Layout />");
                Directory.CreateDirectory(root + "Media/Syndicated/gone");
                Directory.CreateDirectory(root + "Media/Syndicated/news");
                f.Folders.Write("Media/Syndicated/news/dropped.jpg", "old item");
                string oldLog = f.Folders.Write("Logs/SignController.log" + DateTime.Now.AddDays(-8).ToString("yyyyMMdd"), "old");
                string recentLog = f.Folders.Write("Logs/SignController.log" + DateTime.Now.AddDays(-6).ToString("yyyyMMdd"), "recent");
                // The requests below carry serial SN-42 and the fixture device's hardware id.
                var controller = f.Registered();

                Assert.True(Bootup(controller));

                string[] requests = f.Requests;
                Assert.Contains(requests, r => r.StartsWith("GET /bootup.asp?SerialNo=SN-42&Version=") && r.EndsWith("&Id=" + f.Device.HardwareId));
                // The saved config.xml must match the served bootup page as XML.
                Assert.Equal(Xml(f.ServerFolder + "bootup.asp"), Xml(root + "Config/config.xml"));
                // the pending default playlist: downloaded with its media, deployed as default.xml, reported
                Assert.Contains("fallback.jpg", File.ReadAllText(root + "Config/default.xml"));
                Assert.Contains("GET /media/fallback.jpg", requests);
                Assert.Contains("GET /deployed.asp?serialno=SN-42&param=1&playlist=4", requests);
                // the layout with its background, window image, font, widget, playlist, media and dependant file
                Assert.True(File.Exists(root + "Config/Main.l"));
                Assert.True(File.Exists(root + "Config/loop.xml"));
                Assert.Equal("background", File.ReadAllText(root + "Media/bg.jpg"));
                Assert.Equal("video", File.ReadAllText(root + "Media/clip.mp4"));
                Assert.Equal("css", File.ReadAllText(root + "Media/style.css"));
                Assert.Equal("logo", File.ReadAllText(root + "Media/logo.png"));
                Assert.Equal("font", File.ReadAllText(root + "Media/Font/brand.ttf"));
                // The font is copied to Media/Font and installed through the device with its
                // family name.
                Assert.Contains("InstallFont brand.ttf Brand", f.Device.Calls);
                Assert.True(File.Exists(root + "Media/Widgets/clock/widget.xml"));
                // the RSS feed and its enclosure cached
                Assert.True(File.Exists(root + "Media/news.xml"));
                Assert.Equal("picture", File.ReadAllText(root + "Media/Syndicated/news/pic1.jpg"));
                Assert.Contains("GET /layoutdeployed.asp?slid=7&deployed=True", requests);
                // stale files cleaned up
                Assert.False(File.Exists(root + "Media/stale.jpg"));
                Assert.False(File.Exists(root + "Config/old.l"));
                Assert.False(Directory.Exists(root + "Media/Syndicated/gone"));
                Assert.False(File.Exists(root + "Media/Syndicated/news/dropped.jpg"));
                Assert.False(File.Exists(oldLog));
                Assert.True(File.Exists(recentLog));
                // the media player told to pick up the new content and settings
                Assert.True(SignControllerFixture.WaitFor(() => f.Messages.Contains("RestartPlaylist") && f.Messages.Contains("RestartPlayerControl"), 2000), string.Join(",", f.Messages));
                // Once the media player has been reached, no settings restart is left pending.
                Assert.False(PlayerConfiguration.Instance.SoftUpdateRequired);
                // System information is uploaded once during the cycle.
                Assert.Single(f.Received("uploadsysteminfo.asp"));
                Assert.Contains(requests, r => r.StartsWith("GET /logbandwidth.asp?s=SN-42"));
            }
        }

        [Fact]
        public void UpdatesThatUploadLogsKeepTheServerConnectionUsable()
        {
            using (var f = new SignControllerFixture())
            {
                ServeContent(f, "<Logging><UploadLogs>true</UploadLogs></Logging>");
                // Regular updates fetch getconfig.asp, which is served the same content as
                // bootup.asp.
                f.Serve("getconfig.asp", File.ReadAllText(f.ServerFolder + "bootup.asp"));
                f.Serve("logfileupload.asp", "1");
                var controller = f.Registered();
                Assert.True(Bootup(controller));

                for (int i = 0; i < 2; i++)
                {
                    bool result = false;
                    // Each update runs on a background thread joined for 15 s, so a hang fails the
                    // test instead of blocking it.
                    var update = new System.Threading.Thread(() => result = controller.PerformUpdate()) { IsBackground = true };
                    update.Start();
                    Assert.True(update.Join(15000) && result, "regular update " + (i + 1));
                }

                byte[][] uploads = f.Received("logfileupload.asp");
                // One log upload per cycle: the bootup and two updates give three uploads and
                // three bandwidth reports.
                Assert.Equal(3, uploads.Length);
                // The third upload's body, after its octet-stream part header, starts with PK, the
                // ZIP signature.
                Assert.Contains("Content-Type: application/octet-stream\r\n\r\nPK", Encoding.ASCII.GetString(uploads[2]));
                Assert.Equal(3, f.Requests.Count(r => r.StartsWith("GET /logbandwidth.asp?s=SN-42")));
            }
        }

        /// <summary>The player's own configuration from an earlier run: one try, no wait between tries.</summary>
        private const string LocalConfig = "<Application><Schedule><DefaultLayout ID=\"7\" IsDeployed=\"1\">Main</DefaultLayout></Schedule>" +
            "<DialIn><DialRetries>1</DialRetries><DialRetryDelayMS>10</DialRetryDelayMS></DialIn></Application>";

        [Fact]
        public void UnreachableServerFailsTheUpdateAndKeepsTheLocalConfiguration()
        {
            using (var f = new SignControllerFixture())
            {
                string config = f.Folders.Write("Config/config.xml", LocalConfig);
                // Binding port 0 gets a free port, which is then released so that nothing listens
                // there when the controller connects.
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                f.WriteConfig("127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port);
                probe.Stop();
                var controller = f.Registered();
                string status = string.Empty;
                // Status messages are collected to check the reported failure.
                controller.PlayerStatus += e => status += e.Message + "\n";

                Assert.False(Bootup(controller));

                Assert.Empty(f.Requests);
                Assert.Equal(LocalConfig, File.ReadAllText(config));
                Assert.Contains("Failed to process updates", status);
                // No media-player message is sent after a failed cycle.
                Assert.Empty(f.Messages);
            }
        }

        [Theory]
        [InlineData("media/clip.mp4", "tampered")] // a CRC mismatch
        [InlineData("media/loop.xml", null)]        // a missing playlist
        public void ContentThatCannotBeFetchedIntactLeavesTheLayoutUndeployed(string serverFile, string replacement)
        {
            using (var f = new SignControllerFixture())
            {
                f.Folders.Write("Config/config.xml", LocalConfig);
                ServeContent(f);
                // A null replacement deletes the server file; otherwise its content is replaced.
                if (replacement == null) File.Delete(f.ServerFolder + serverFile);
                else f.Serve(serverFile, replacement);
                var controller = f.Registered();

                Assert.False(Bootup(controller));

                string root = f.Folders.Root;
                // The layout is reported as not deployed, none of its files are kept, and
                // config.xml still holds LocalConfig.
                Assert.Contains("GET /layoutdeployed.asp?slid=7&deployed=False", f.Requests);
                Assert.False(File.Exists(root + "Config/Main.l"));
                Assert.False(File.Exists(root + "Media/clip.mp4"));
                Assert.Equal(LocalConfig, File.ReadAllText(root + "Config/config.xml"));
                Assert.DoesNotContain("RestartPlaylist", f.Messages);
            }
        }

        [Fact]
        public void MediaPlayerNotListeningKeepsTheSettingsRestartPending()
        {
            using (var f = new SignControllerFixture())
            {
                // The media player is stopped before bootup, so the restart cannot be delivered.
                f.StopMediaPlayer();
                ServeContent(f);
                var controller = f.Registered();

                Assert.True(Bootup(controller));

                Assert.True(File.Exists(f.Folders.Root + "Config/Main.l"));
                // The content is still deployed and the cycle succeeds, but the settings restart
                // stays pending.
                Assert.True(PlayerConfiguration.Instance.SoftUpdateRequired);
            }
        }
    }
}
