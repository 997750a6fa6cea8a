/*
 * Drives SignController's background workers one round at a time against the fixture's content
 * server, its media player listener and, where needed, the real device-utility plug-in. A test
 * either starts a worker on a thread stored in the controller's own thread field and stops it once
 * the round's planning message is logged and the thread sleeps, or it invokes the private method
 * that does the round's work through SignControllerFixture.Call. LogCapture reads the times the
 * workers log as they plan, and PlugIn swaps the fixture's recorder for the plug-in and reads its
 * log. Each test builds and disposes its own fixture.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DrariRen.DraveVo.MiddleLayer.Common;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;
using SC = DrariRen.DraveVo.SignController.MiddleLayer.SignController;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// SignController's jobs after bootup (the update, health, system-information, reboot,
    /// syndicated-content and screen workers) against the content-server stand-in and the media
    /// player listener of SignControllerFixture. The workers sleep for minutes or hours between
    /// rounds, so a test runs a worker until it goes to sleep (then aborts it) or calls the private
    /// method that does the round's work.
    /// </summary>
    public class SignControllerWorkerTests
    {
        /// <summary>
        /// Reads a private instance field of the controller, first writing value into it when value
        /// is not null, so a call without a value only reads. A misspelt name leaves field null and
        /// the call throws a NullReferenceException.
        /// </summary>
        private static object Field(SC c, string name, object value = null)
        {
            FieldInfo field = typeof(SC).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (value != null) field.SetValue(c, value);
            return field.GetValue(c);
        }

        /// <summary>Runs a worker on the controller's own thread field, so the fixture aborts it too.</summary>
        private static Thread Run(SC c, string worker, string threadField)
        {
            // The worker is invoked with no arguments, so only parameterless methods can be run
            // this way.
            var thread = new Thread(() => SignControllerFixture.Call(c, worker)) { IsBackground = true };
            // Storing the thread in the controller's field lets the fixture's Dispose, which
            // aborts every Thread field, stop it even when an assert fails before Stop is reached.
            Field(c, threadField, thread);
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Abort raises a ThreadAbortException inside the worker's sleep or wait; Join then waits
        /// at most five seconds for it to end.
        /// </summary>
        private static void Stop(Thread thread)
        {
            thread.Abort();
            thread.Join(5000);
        }

        /// <summary>
        /// True while the thread is in Sleep, Join or a wait. Callers pair it with a logged
        /// message, because a worker also blocks briefly on network waits during its round.
        /// </summary>
        private static bool Sleeping(Thread thread)
        {
            return (thread.ThreadState & System.Threading.ThreadState.WaitSleepJoin) != 0;
        }

        /// <summary>
        /// Empty Start and End, orientation 0 and 1920x1080 are fixed; windows is spliced in as raw
        /// XML, so an empty string gives an empty MediaWindows element.
        /// </summary>
        private static string Layout(string name, string windows)
        {
            return "<Layout Name=\"" + name + "\" Start=\"\" End=\"\" Orientation=\"0\" ResolutionX=\"1920\" ResolutionY=\"1080\"><MediaWindows>" + windows + "</MediaWindows></Layout>";
        }

        /// <summary>The default layout "Main" (ID 5, a background image) that an update downloads.</summary>
        private static string ServeMainLayout(SignControllerFixture f)
        {
            // The CRC comes from Crc over the same text served as media/bg.jpg, so the downloaded
            // background matches the layout's checksum.
            f.Serve("getscheduledlayoutbyid.asp?id=5", "<Layout Name=\"Main\" Start=\"\" End=\"\" Orientation=\"0\" ResolutionX=\"1920\" ResolutionY=\"1080\">" +
                "<BackgroundImage><Name>bg.jpg</Name><CRC>" + SignControllerFixture.Crc("background") + "</CRC></BackgroundImage><MediaWindows /></Layout>");
            f.Serve("media/bg.jpg", "background");
            f.Serve("logbandwidth.asp", "1");
            // Callers splice this fragment into the Application element they serve as
            // getconfig.asp, so that ID 5 is the default layout.
            return "<Schedule><DefaultLayout ID=\"5\" IsDeployed=\"1\">Main</DefaultLayout></Schedule>";
        }

        /// <summary>
        /// The real device-utility plug-in (XPUtilities.dll with its Windows stand-ins) in place of
        /// the fixture's recorder; Log is what the stand-ins were asked.
        /// </summary>
        private sealed class PlugIn : IDisposable
        {
            public readonly string LogFile;

            public PlugIn(SignControllerFixture f)
            {
                LogFile = f.Folders.Root + "xputilities.log";
                // Environment variables are process-wide, so the plug-in loaded in this test
                // process writes its log to this file until Dispose clears the variable.
                Environment.SetEnvironmentVariable("XPUTILITIES_STUB_LOG", LogFile);
                // With the cached utilities cleared, the next use loads the plug-in instead of the
                // fixture's recorder; the fixture's StaticState puts the old value back when it is
                // disposed.
                StaticState.Set(typeof(Utilities), "m_Utilities", null);
            }

            public string Log { get { return File.Exists(LogFile) ? File.ReadAllText(LogFile) : string.Empty; } }

            public void Dispose() { Environment.SetEnvironmentVariable("XPUTILITIES_STUB_LOG", null); }
        }

        /// <summary>What SignController logs (the log file only takes errors), for the times it plans.</summary>
        private sealed class LogCapture : IDisposable
        {
            private readonly MemoryAppender m_Appender = new MemoryAppender();
            /// <summary>
            /// The logger is the one named after SignController's type; the cast to Logger gives
            /// access to its level and appenders.
            /// </summary>
            private readonly Logger m_Logger = (Logger)log4net.LogManager.GetLogger(typeof(SC)).Logger;
            private readonly Level m_Level;

            public LogCapture()
            {
                m_Level = m_Logger.Level;
                // Info is set so that the workers' planning messages reach the appender whatever
                // level the configuration gave this logger; Dispose restores the old level.
                m_Logger.Level = Level.Info;
                m_Logger.AddAppender(m_Appender);
            }

            /// <summary>The time in the last message starting with prefix (yyyy-MM-dd HH:mm:ss), once logged.</summary>
            public DateTime? Time(string prefix)
            {
                // LastOrDefault makes the latest planning message win when a worker has logged
                // several.
                string line = m_Appender.GetEvents().Select(e => e.RenderedMessage).LastOrDefault(m => m.StartsWith(prefix));
                // The 19 characters after the prefix are exactly the length of the yyyy-MM-dd
                // HH:mm:ss pattern; ParseExact throws if the message carries its time in another
                // form.
                return line == null ? (DateTime?)null : DateTime.ParseExact(line.Substring(prefix.Length, 19), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            public void Clear()
            {
                m_Appender.Clear();
            }

            public void Dispose()
            {
                m_Logger.RemoveAppender(m_Appender);
                m_Logger.Level = m_Level;
            }
        }

        /// <summary>One round of the update worker after bootup: the regular update, then the next dial-in time it sleeps until.</summary>
        private static DateTime DialIn(SC c, LogCapture log, string config, SignControllerFixture f)
        {
            // Each round replaces the getconfig answer, so the second call in a test plans from
            // the new configuration.
            f.Serve("getconfig.asp", config);
            log.Clear(); // only this round's next dial-in time counts
            DateTime? next = null;
            Thread worker = Run(c, "UpdateWorker", "m_UpdateThread");
            // The time is captured inside the lambda. Waiting for both the message and the sleep
            // means the round's server work is done before the worker is aborted and the test
            // inspects the requests.
            Assert.True(SignControllerFixture.WaitFor(() => (next = log.Time("Next Dial In Time is ")) != null && Sleeping(worker), 30000));
            Stop(worker);
            return next.Value;
        }

        [Fact]
        public void DialInsRunRegularUpdatesThatUploadCachesSetTheClockAndFetchInterruptLayouts()
        {
            using (var f = new SignControllerFixture())
            using (var plugIn = new PlugIn(f))
            using (var log = new LogCapture())
            {
                // Each upload page answers "1", which the update round reads as accepted.
                foreach (string page in new[] { "logimpression.asp", "logfileupload.asp", "logbandwidth.asp" }) f.Serve(page, "1");
                // Layout 8 is the one the interrupt's instruction in the configuration below asks
                // for.
                f.Serve("getscheduledlayoutbyid.asp?id=8", Layout("Alarm", ""));
                SC c = f.Registered();
                // With m_IsBootup false, the worker's round is a regular update rather than the
                // bootup handling.
                Field(c, "m_IsBootup", false);
                // Cleared first, so the true value asserted later can only come from this round
                // applying the server's time.
                Settings.HaveServerTime = false;
                f.Folders.Write("Logs/player.log", "a log line");
                // Yesterday at 09:00; the impression ends 15 seconds later, which becomes d=15 in
                // the upload query.
                DateTime shown = DateTime.Today.AddDays(-1).AddHours(9);
                string cache = f.Folders.Write("Logs/Impression/Impressions20200101.xml", "<Impressions><Impression><Start>" + shown +
                    "</Start><End>" + shown.AddSeconds(15) + "</End><Asset>ad.jpg</Asset></Impression></Impressions>");
                // Dating the cache file to yesterday makes it an earlier day's cache, which the
                // round uploads and then deletes.
                File.SetLastWriteTime(cache, DateTime.Today.AddDays(-1));

                DateTime before = DateTime.Now;
                // DialInTimingPreference 0 with DialInFrequency 90 plans by interval; the
                // configuration also asks for log uploads, impression mode 2 and a gpio interrupt
                // whose signal 1 loads layout 8.
                DateTime next = DialIn(c, log, "<Application><DialIn><DialInTimingPreference>0</DialInTimingPreference><DialInFrequency>90</DialInFrequency></DialIn>" +
                    "<Logging><UploadLogs>true</UploadLogs></Logging><ImpressionLoggingMode>2</ImpressionLoggingMode>" +
                    "<Interupts><Interupt><type>gpio</type><signals><signal><value>1</value><action><actiontype>2</actiontype><instruction>8</instruction></action></signal></signals></Interupt></Interupts></Application>", f);

                // interval: the next dial-in is DialInFrequency minutes after this one
                Assert.InRange(next, before.AddMinutes(90).AddSeconds(-1), DateTime.Now.AddMinutes(90).AddSeconds(1));
                string[] requests = f.Requests;
                // The getconfig query carries the serial number set by Registered and the
                // recorder's hardware id.
                Assert.Contains("GET /getconfig.asp?SerialNo=SN-42&Id=" + f.Device.HardwareId, requests);
                // the server's time applied through the device utilities
                Assert.Contains("kernel32 SetLocalTime ", plugIn.Log);
                Assert.True(Settings.HaveServerTime);
                // the cached impressions of an earlier day uploaded, then the cache removed
                Assert.Contains("GET /logimpression.asp?s=SN-42&t=" + shown.ToString("yyyyMMddHHmmss") + "&d=15&n=ad.jpg&m=0", requests);
                Assert.False(File.Exists(cache));
                // the log folder zipped and uploaded, the zip removed afterwards
                Assert.Contains("POST /logfileupload.asp?serialno=SN-42&type=0", requests);
                string upload = Encoding.ASCII.GetString(f.Received("logfileupload.asp").Single());
                // PK followed by bytes 3 and 4 is the zip local file header signature, and the
                // entry name player.log is stored in plain text beside it, so an ASCII decoding
                // can find both.
                Assert.Contains("PK\u0003\u0004", upload);
                Assert.Contains("player.log", upload);
                Assert.Empty(Directory.GetFiles(f.Folders.Root + "Temp", "*.zip"));
                // bandwidth usage logged, the interrupt signal's layout downloaded
                Assert.Contains(requests, r => r.StartsWith("GET /logbandwidth.asp?s=SN-42&sl="));
                Assert.Contains("GET /getscheduledlayoutbyid.asp?id=8", requests);
                // The interrupt layout is saved as its name with an .l extension in the
                // configuration folder.
                Assert.True(File.Exists(f.Folders.Root + "Config/Alarm.l"));

                // daily time: a time already past today moves to the same time tomorrow
                DateTime past = DateTime.Now.AddHours(-1);
                // Dropping the sub-second ticks lets the value equal the logged time, which holds
                // whole seconds only; for example 10:15:30.734 becomes 10:15:30.
                past = past.AddTicks(-(past.Ticks % TimeSpan.TicksPerSecond));
                next = DialIn(c, log, "<Application><DialIn><DialInTimingPreference>1</DialInTimingPreference><DialInTime>" +
                    past.ToString("yyyy-MM-dd HH:mm:ss") + "</DialInTime></DialIn></Application>", f);
                // A daily time an hour in the past moves to the same time tomorrow, so exactly one
                // day is added.
                Assert.Equal(past.AddDays(1), next);
                // Two rounds, each with one getconfig request, give two.
                Assert.Equal(2, f.Requests.Count(r => r.StartsWith("GET /getconfig.asp")));
            }
        }

        [Fact]
        public void HealthCheckInAndSystemInformationReachTheServer()
        {
            using (var f = new SignControllerFixture())
            using (var log = new LogCapture())
            {
                f.Serve("checkin.asp", "1");
                f.Serve("uploadsysteminfo.asp", "1");
                SC c = f.Registered();
                // The utilities are cleared so the real plug-in is loaded for the system
                // information gathered below.
                StaticState.Set(typeof(Utilities), "m_Utilities", null);
                // 30 minutes here is the offset the planned time must fall at below.
                PlayerConfiguration.Instance.DialIn.MortalityDialInFrequency = 30;

                // the health worker plans its first check-in MortalityCheckFrequency minutes ahead ...
                DateTime before = DateTime.Now;
                DateTime? next = null;
                Thread mortality = Run(c, "MortalityWorker", "m_MortalityThread");
                // The worker logs its plan and then sleeps; both must happen within ten seconds.
                Assert.True(SignControllerFixture.WaitFor(() => (next = log.Time("Next Mortality Dial In Time ")) != null && Sleeping(mortality), 10000));
                Stop(mortality);
                Assert.InRange(next.Value, before.AddMinutes(30).AddSeconds(-1), DateTime.Now.AddMinutes(30).AddSeconds(1));
                // ... and then checks in with its serial number over the controller's server connection
                Assert.True(((DravevoWebServer)Field(c, "m_DravevoServer")).CheckIn());
                Assert.Contains("GET /checkin.asp?serialno=SN-42", f.Requests);

                // the system-information worker's daily round: gathered, saved with its delta, uploaded
                Assert.True((bool)SignControllerFixture.Call(c, "SendSystemConfiguration"));
                string saved = File.ReadAllText(f.Folders.Root + "Temp/systeminformation.xml");
                Assert.Contains("<SystemInformation", saved);
                Assert.Contains("<OperatingSystem", saved);
                Assert.Contains("<SystemInformation", File.ReadAllText(f.Folders.Root + "Temp/deltasysteminformation.xml"));
                Assert.Contains("POST /uploadsysteminfo.asp?serialno=SN-42", f.Requests);
                // Single requires exactly one stored POST body, so one round uploads once.
                Assert.Contains("<SystemInformation", Encoding.UTF8.GetString(f.Received("uploadsysteminfo.asp").Single()));
            }
        }

        [Fact]
        public void ApplicationUpdateIsDownloadedAndExtractedBeforeTheReset()
        {
            using (var f = new SignControllerFixture())
            {
                var zip = new MemoryStream();
                // Disposing the archive writes its central directory and closes the MemoryStream;
                // ToArray still works on a closed MemoryStream.
                using (var archive = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(zip))
                {
                    archive.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("Player.exe"));
                    // "new player" is ten ASCII bytes, the count written.
                    archive.Write(Encoding.ASCII.GetBytes("new player"), 0, 10);
                }
                byte[] data = zip.ToArray();
                f.Serve("media/player-99.zip", data);
                // The version, the zip's name under media/ and its checksum from Crc(data)
                // describe the update the controller must fetch.
                f.Serve("getconfig.asp", "<Application><Player><ApplicationVersion>99.0.0.0</ApplicationVersion><FileName>player-99.zip</FileName><CRC>" +
                    SignControllerFixture.Crc(data) + "</CRC></Player></Application>");
                SC c = f.Registered();
                // a sign controller unpacks the update into its upgrade folder
                Settings.Machine.Edition = DravevoClientEdition.SignController;
                Assert.True((bool)SignControllerFixture.Call(c, "GetPlayerConfigurationFromServer", false));

                // (the update runs inside the update worker's round; any thread field lets the fixture stop it)
                Thread update = Run(c, "UpdateApplication", "m_RssUpdateThread");
                string upgrade = f.AppData + "dravevo/Upgrade/";
                // Waits until the extracted file exists and the thread sleeps, which is the pause
                // before the reset.
                Assert.True(SignControllerFixture.WaitFor(() => File.Exists(upgrade + "Player.exe") && Sleeping(update), 10000));
                Assert.Equal("new player", File.ReadAllText(upgrade + "Player.exe"));
                Assert.Contains("GET /media/player-99.zip", f.Requests);
                // The searched folder includes all subfolders, so no downloaded zip may remain
                // anywhere under AppData.
                Assert.Empty(Directory.GetFiles(f.AppData, "*.zip", SearchOption.AllDirectories));
                // the reset follows a minute later, once the player has closed
                Assert.DoesNotContain("Reset", f.Device.Calls);
                Stop(update);
            }
        }

        [Fact]
        public void NightlyRebootResetsTheDeviceAtTheRebootTime()
        {
            using (var f = new SignControllerFixture())
            using (var plugIn = new PlugIn(f))
            {
                SC c = f.Registered();
                DateTime now = DateTime.Now;
                // Two seconds ahead, so the worker must wait before acting.
                Settings.Machine.RebootTime = now.AddSeconds(2);

                // Join returning true within ten seconds shows that the worker ends after issuing
                // the reboot.
                Assert.True(Run(c, "RebootWorker", "m_RebootThread").Join(10000));

                Assert.Contains("user32 ExitWindowsEx flags 0x6 (reboot, forced)", plugIn.Log);
                // At least a second has passed, so the reset followed the reboot time and did not
                // happen at once.
                Assert.True(DateTime.Now >= now.AddSeconds(1));
                // no update may start behind the reboot
                Assert.True((bool)Field(c, "m_IsConnectionLocked"));
            }
        }

        [Fact]
        public void RegisteredStartPowersOnRunsThePlansCommandsAndSwitchesToTheDefaultInput()
        {
            using (var f = new SignControllerFixture())
            using (var mdc = new MdcProgram("power=0 source=0x14 volume=10 pip=0"))
            {
                DateTime now = DateTime.Now;
                // One minute ago, but never before today's midnight; at 00:00:30, for instance,
                // one minute earlier is yesterday, so on becomes today 00:00.
                DateTime on = now.AddMinutes(-1) < now.Date ? now.Date : now.AddMinutes(-1);
                // Truncates to the whole minute because the plan holds only HH:mm; for example
                // 14:36:47.5 becomes 14:36:00.
                on = on.AddSeconds(-on.Second).AddTicks(-(on.Ticks % TimeSpan.TicksPerSecond));
                // the configuration the last update saved: a plan under way, HDMI as the default input
                f.Folders.Write("Config/config.xml", "<Application><DefaultSource>9</DefaultSource>" +
                    "<DialIn><DialRetries>1</DialRetries><DialRetryDelayMS>600000</DialRetryDelayMS></DialIn>" +
                    "<screencontrol type=\"simple\"><screencontrolplan on=\"" + on.ToString("HH:mm") + "\" duration=\"120\" days=\"127\" /></screencontrol></Application>");
                SC c = f.Registered();
                // the display through the device-utility plug-in and the MDC controller
                StaticState.Set(typeof(Utilities), "m_Utilities", null);
                // A reboot time an hour in the past lies behind the start.
                Settings.Machine.RebootTime = now.AddHours(-1);
                // Counts the "screen on" lines in the MDC program's output; the wait below expects
                // two, one for the start's PowerOn and one for the plan's On.
                Func<int> screenOn = () => mdc.Output.Count(line => line.Contains("screen on"));

                SignControllerFixture.Call(c, "PerformRegisteredStartup");

                // PowerOn at start, then the plan's On at once and its Off queued for the end of the plan
                Func<ScheduledCommand> current = () => (ScheduledCommand)Field(c, "m_CurrentCommand");
                Assert.True(SignControllerFixture.WaitFor(() => current() != null && current().Command == ScreenCommand.Off && screenOn() == 2, 20000), string.Join("\n", mdc.Output));
                Assert.StartsWith("power=1 ", mdc.Display);
                // The Off is due at the plan's start plus its 120 minutes, at the last second of
                // that minute; for example on at 14:36 gives 16:36:59.
                Assert.Equal(on.AddMinutes(120).AddSeconds(59), current().CommandTime);
                // the Off's timer fires at that time; run its work now
                ((Timer)Field(c, "m_HardwareControlCommandTimer")).Dispose();
                // Invoked with a null state, as the timer's callback would receive it.
                SignControllerFixture.Call(c, "RunHardwareControlCommand", (object)null);
                Assert.StartsWith("power=0 ", mdc.Display);
                // After the Off runs, the next queued command is the next day's On.
                Assert.True(SignControllerFixture.WaitFor(() => current().Command == ScreenCommand.On, 5000));

                // the default input, once the media player has had time to start
                Assert.True(SignControllerFixture.WaitFor(() => mdc.Display.Contains(" source=0x21 "), 15000), mdc.Display);
            }
        }

        [Fact]
        public void SyncChangeInALaterUpdateRestartsPlayerControl()
        {
            using (var f = new SignControllerFixture())
            {
                string schedule = ServeMainLayout(f);
                SC c = f.Registered();
                // The first configuration has only the schedule, so this update restarts the
                // playlist.
                f.Serve("getconfig.asp", "<Application>" + schedule + "</Application>");
                Assert.True(c.PerformUpdate());
                Assert.True(SignControllerFixture.WaitFor(() => f.Messages.Contains("RestartPlaylist"), 2000));

                // The second configuration adds a Sync block, the only change between the two
                // updates.
                f.Serve("getconfig.asp", "<Application>" + schedule + "<Sync enabled=\"true\" id=\"3\"><Port>9000</Port><SendPort>9001</SendPort><Timeout>5</Timeout>" +
                    "<MemberId>1</MemberId><MissedSyncThreshold>2</MissedSyncThreshold><Members><Member>1</Member><Member>2</Member></Members></Sync></Application>");
                Assert.True(c.PerformUpdate());

                Assert.True(SignControllerFixture.WaitFor(() => f.Messages.Contains("RestartPlayerControl"), 2000), string.Join(",", f.Messages));
                // Exactly one RestartPlaylist: the sync change restarted player control rather
                // than the playlist.
                Assert.Single(f.Messages, "RestartPlaylist");
            }
        }

        [Fact]
        public void SyndicatedContentIsRefreshedBetweenUpdates()
        {
            using (var f = new SignControllerFixture())
            {
                // The feed URLs point at the fixture's own server, so the syndicated downloads are
                // logged with its other requests.
                string feeds = "http://127.0.0.1:" + f.ServerPort + "/feeds/";
                f.Serve("getconfig.asp", "<Application><Schedule><DefaultLayout ID=\"6\" IsDeployed=\"1\">News</DefaultLayout></Schedule></Application>");
                f.Serve("getscheduledlayoutbyid.asp?id=6", Layout("News", "<MediaWindow X=\"0\" Y=\"0\" Width=\"10\" Height=\"10\" Type=\"0\"><Default>news-list.xml</Default></MediaWindow>"));
                // The playlist holds one media file built by LayoutAndMediaTests.MediaFile for the
                // feed URL, with local name news.xml and CRC 0.
                f.Serve("media/news-list.xml", "<PlayList>" + LayoutAndMediaTests.MediaFile(feeds + "news.xml", 9, "<LocalFileName>news.xml</LocalFileName>", "<CRC>0</CRC>") + "</PlayList>");
                // Feed n points its single enclosure at picn.jpg; length 9 matches the nine
                // characters of "picture 1" and "picture 2".
                Func<int, string> feed = n => "<rss version=\"2.0\"><channel><title>News</title><item><title>Item</title>" +
                    "<enclosure url=\"" + feeds + "pic" + n + ".jpg\" length=\"9\" type=\"image/jpeg\" /></item></channel></rss>";
                f.Serve("feeds/news.xml", feed(1));
                f.Serve("feeds/pic1.jpg", "picture 1");
                f.Serve("feeds/pic2.jpg", "picture 2");
                f.Serve("logbandwidth.asp", "1");
                SC c = f.Registered();
                Assert.True(c.PerformUpdate());
                Assert.Equal("picture 1", File.ReadAllText(f.Folders.Root + "Media/Syndicated/news/pic1.jpg"));

                // the feed changes on the server; the syndicated-content worker fetches it without an update
                f.Serve("feeds/news.xml", feed(2));
                // Any controller thread field serves here, as long as the fixture's Dispose can
                // reach the thread.
                Thread worker = Run(c, "SyndicatedContentUpdateWorker", "m_RssUpdateThread");
                Assert.True(SignControllerFixture.WaitFor(() => File.Exists(f.Folders.Root + "Media/Syndicated/news/pic2.jpg") && Sleeping(worker), 10000));
                Stop(worker);
                Assert.Equal("picture 2", File.ReadAllText(f.Folders.Root + "Media/Syndicated/news/pic2.jpg"));
                Assert.Contains("pic2.jpg", File.ReadAllText(f.Folders.Root + "Media/news.xml"));
                // Still exactly one getconfig request, so the refresh happened without a further
                // update.
                Assert.Single(f.Requests, "GET /getconfig.asp?SerialNo=SN-42&Id=" + f.Device.HardwareId);
            }
        }

        [Fact]
        public void EditionChangeIsSavedAndTheProgramRestarts()
        {
            using (var f = new SignControllerFixture())
            {
                f.Serve("bootup.asp", "<Application><Edition>1</Edition></Application>");
                // The child's registry is seeded under its HOME as registered, with serial SN-42
                // and Edition 0, so the bootup answer's Edition 1 is a change.
                string key = f.Folders.Root + "Home/.mono/registry/CurrentUser/software/drariren/sign controller/";
                Directory.CreateDirectory(key);
                File.WriteAllText(key + "values.xml", "<values><value name=\"Serialno\" type=\"string\">SN-42</value><value name=\"Edition\" type=\"string\">0</value></values>");

                Process program = f.StartProgram();

                Assert.True(program.WaitForExit(30000));
                // An exit code of 30 shows that the program left through the edition-change exit
                // rather than by crashing or timing out.
                Assert.Equal(30, program.ExitCode);
                // client=0 shows that the bootup request still carried the stored edition.
                Assert.Contains(f.Requests, r => r.StartsWith("GET /bootup.asp?SerialNo=SN-42&Version=") && r.Contains("&client=0&"));
                // The \s+ allows any whitespace that the registry file puts between the
                // attributes.
                Assert.Matches("name=\"Edition\"\\s+type=\"string\">1<", f.ChildRegistry(@"SOFTWARE\DrariRen\Sign Controller"));
                Assert.True(SignControllerFixture.WaitFor(() => f.Messages.Contains("RestartPlaylist"), 2000));
            }
        }
    }
}
