/*
 * Tests PlayerConfiguration against files written under a temporary folder tree. ConfigXml builds
 * an Application document, and each test writes it as Config/config.xml before calling
 * PlayerConfiguration.Load. The tests check parsing, the Save/SaveToday round trip and how the
 * day's file takes precedence over the main file. They also check that documents lacking a default
 * layout or the Application root are rejected, and how the optional Interupts, DialIn and Sync
 * sections are parsed. xUnit builds a new instance for each test, so each test gets its own
 * m_State and m_Folders, and both are disposed after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DrariRen.DraveVo.MiddleLayer.Common;
using DrariRen.DraveVo.MiddleLayer.Interupt;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    public class PlayerConfigurationTests : IDisposable
    {
        private readonly StaticState m_State = new StaticState(typeof(Settings), typeof(PlayerConfiguration));
        private readonly TestFolders m_Folders = new TestFolders();

        /// <summary>
        /// Disposes the folders before m_State, the reverse of the order in which the fields are
        /// created.
        /// </summary>
        public void Dispose()
        {
            m_Folders.Dispose();
            m_State.Dispose();
        }

        /// <summary>
        /// extra goes just before the closing Application tag, so a test can add optional sections
        /// such as ImpressionLoggingMode, Interupts, DialIn or Sync. The ScheduledLayout with ID
        /// "nine" cannot be read as a number, and the tests expect Load to drop it and keep only
        /// Morning. MobileDataTariff 3000000000 is larger than Int32.MaxValue.
        /// </summary>
        internal static string ConfigXml(string defaultLayout, string extra = "")
        {
            return "<Application><Edition>1</Edition><DefaultPlayList Deployed=\"1\">default.xml</DefaultPlayList>" +
                "<Schedule><DefaultLayout ID=\"7\" IsDeployed=\"1\">" + defaultLayout + "</DefaultLayout><Layouts>" +
                "<ScheduledLayout ID=\"8\" Start=\"05/03/2030 09:00:00\" End=\"05/03/2030 10:30:00\" ConfigureDate=\"01/03/2030 12:00:00\" IsDeployed=\"0\">Morning</ScheduledLayout>" +
                "<ScheduledLayout ID=\"nine\" Start=\"05/03/2030 11:00:00\" End=\"05/03/2030 12:00:00\">Broken</ScheduledLayout>" +
                "</Layouts></Schedule>" +
                "<Player><ApplicationVersion>2.1.0.5</ApplicationVersion><FileName>player.zip</FileName><CRC>1A2B</CRC></Player>" +
                "<Logging><UploadLogs>True</UploadLogs><DeleteLogs>1</DeleteLogs></Logging>" +
                "<Bandwidth><DravevoServerTariff>1000</DravevoServerTariff><MobileDataTariff>3000000000</MobileDataTariff></Bandwidth>" +
                "<DefaultSource>9</DefaultSource>" +
                extra + "</Application>";
        }

        [Fact]
        public void ConfigurationIsParsedSavedAndReloadedWithTheDaysFileFirst()
        {
            m_Folders.Write("Config/config.xml", ConfigXml("Main", "<ImpressionLoggingMode>2</ImpressionLoggingMode>"));

            PlayerConfiguration config = PlayerConfiguration.Load();

            // Numeric codes map to enums here: Edition 1 is Desktop, DefaultSource 9 is HDMI and
            // ImpressionLoggingMode 2 is OfflineFull.
            Assert.Equal(DravevoClientEdition.Desktop, config.Edition);
            Assert.Equal("default.xml", config.DefaultPlayListName);
            Assert.Equal(7, config.DefaultLayout.ID);
            Assert.Equal("Main", config.DefaultLayout.Name);
            // Assert.Single shows that the ScheduledLayout with the non-numeric ID was skipped
            // rather than failing the whole load.
            ConfiguredLayout morning = Assert.Single(config.ConfiguredLayouts);
            // Start and ConfigureDate are read day first: the first field of each string becomes
            // the day and the second the month, as these DateTime values show. IsDeployed 0 gives
            // false.
            Assert.Equal(new DateTime(2030, 3, 5, 9, 0, 0), morning.StartTime);
            Assert.Equal(new DateTime(2030, 3, 1, 12, 0, 0), morning.DeploymentTime);
            Assert.False(morning.IsDeployed);
            Assert.True(config.ScheduleUpdated);
            Assert.Equal(new Version(2, 1, 0, 5), config.PlayerApplication.ApplicationVersion);
            // The CRC text 1A2B is read as hexadecimal, giving 0x1A2B (6699), not as a decimal
            // number.
            Assert.Equal(0x1A2B, config.PlayerApplication.CRC);
            Assert.True(config.UploadLogs);
            // DeleteLogs holds 1, yet the expected value is false, while UploadLogs True is read
            // as true, so the text 1 does not count as true here.
            Assert.False(config.DeleteLogs);
            Assert.Equal(1000, config.MonthlyDravevoBandwidthBytes);
            // 314572800 is 300 × 1024 × 1024. It is the value Load yields for a tariff too large
            // for an int.
            Assert.Equal(314572800, config.MonthlyMobileDataBandwidthBytes);
            Assert.Equal(Source.HDMI, config.DefaultSource);
            Assert.Equal(ImpressionLoggingMode.OfflineFull, config.ImpressionLoggingMode);

            // save and reload the main file, then the day's file wins over it until it is deleted
            File.Delete(m_Folders.Root + "Config/config.xml");
            // The main file was deleted just before, so any config.xml present afterwards was
            // written by Save. SaveToday writes the separate file named by
            // Settings.TodayPlayerConfigurationFileName.
            Assert.True(config.Save());
            Assert.True(config.SaveToday());
            Assert.True(File.Exists(m_Folders.Root + "Config/" + Settings.TodayPlayerConfigurationFileName));
            Assert.Equal("Main", PlayerConfiguration.Load().DefaultLayout.Name);

            // The main file now names Evening, but Load and the parameterless Update both still
            // give Main, because the day's file, saved with Main, is read in its place.
            m_Folders.Write("Config/config.xml", ConfigXml("Evening"));
            Assert.Equal("Main", PlayerConfiguration.Load().DefaultLayout.Name);
            config.Update();
            Assert.Equal("Main", config.DefaultLayout.Name);

            // Once DeleteTodayPlaylist removes the day's file, Load falls back to config.xml and
            // sees Evening.
            Assert.True(PlayerConfiguration.DeleteTodayPlaylist());
            Assert.Equal("Evening", PlayerConfiguration.Load().DefaultLayout.Name);

            // a downloaded configuration only makes its default playlist pending
            XmlDocument downloaded = new XmlDocument();
            // Only the playlist file name differs from the current configuration, which isolates
            // what Update(XmlDocument) does with it.
            downloaded.LoadXml(ConfigXml("Evening").Replace("default.xml", "next.xml"));
            config.Update(downloaded);
            Assert.Equal("default.xml", config.DefaultPlayListName);
            Assert.Equal("next.xml", config.PendingDefaultPlayListName);
        }

        [Fact]
        public void ConfigurationWithoutDefaultLayoutOrApplicationRootIsRejected()
        {
            // The document has the Application root but no DefaultLayout. Load still returns an
            // object rather than null, with a null DefaultLayout and an empty layout list, and
            // Save refuses to write it.
            m_Folders.Write("Config/config.xml", "<Application><Schedule><Layouts/></Schedule></Application>");
            PlayerConfiguration config = PlayerConfiguration.Load();

            Assert.Null(config.DefaultLayout);
            Assert.Empty(config.ConfiguredLayouts);
            Assert.False(config.Save());

            XmlDocument noDefault = new XmlDocument();
            noDefault.LoadXml("<Application><Schedule><Layouts/></Schedule></Application>");
            // Assert.Throws requires exactly System.Exception, so Update must reject both
            // documents with the base exception type, not a subclass.
            Assert.Throws<Exception>(() => config.Update(noDefault));
            XmlDocument wrongRoot = new XmlDocument();
            // Replacing "Application>" changes both the opening and the closing tag, giving a
            // well-formed document whose root is Config.
            wrongRoot.LoadXml(ConfigXml("Main").Replace("Application>", "Config>"));
            Assert.Throws<Exception>(() => config.Update(wrongRoot));

            // a rejected download leaves the valid document as the one a later save writes
            m_Folders.Write("Config/config.xml", ConfigXml("Main"));
            // Update must validate the download before replacing the stored document; otherwise
            // the Save below would write the one without a default layout.
            config = PlayerConfiguration.Load();
            Assert.Throws<Exception>(() => config.Update(noDefault));
            Assert.True(config.Save());
            Assert.Equal("Main", PlayerConfiguration.Load().DefaultLayout.Name);
        }

        [Fact]
        public void InterruptsDialInAndSyncAreParsed()
        {
            // The second Interupt has only an empty configuration, with no type or signals, and
            // the single device asserted below shows that it is dropped. DialInTime is written
            // year first, unlike the day-first schedule dates.
            string extra =
                "<Interupts><Interupt><type>Keypad</type><configuration><property name=\"port\">COM3</property></configuration>" +
                "<signals><signal><value>1|2</value><action><cancelsignal>9</cancelsignal><duration>30</duration><actiontype>2</actiontype><instruction>12</instruction></action></signal></signals></Interupt>" +
                "<Interupt><configuration/></Interupt></Interupts>" +
                "<DialIn><DialInTime>2030-03-05 02:30:00</DialInTime><DialRetries>3</DialRetries><DialRetryDelayMS>1000</DialRetryDelayMS>" +
                "<DialInTimingPreference>0</DialInTimingPreference><DialInFrequency>60</DialInFrequency><MortalityCheckFrequency>30</MortalityCheckFrequency>" +
                "<SyndicatedContentUpdateFrequency>2</SyndicatedContentUpdateFrequency><SeperateSyndicatedContentUpdate>false</SeperateSyndicatedContentUpdate></DialIn>" +
                "<Sync enabled=\"True\" id=\"4\"><Port>5000</Port><SendPort>5001</SendPort><Timeout>100</Timeout><MemberId>2</MemberId>" +
                "<MissedSyncThreshold>3</MissedSyncThreshold><Members><Member>1</Member><Member>2</Member></Members></Sync>";
            m_Folders.Write("Config/config.xml", ConfigXml("Main", extra));

            PlayerConfiguration config = PlayerConfiguration.Load();

            InteruptDevice device = Assert.Single(config.InteruptDevices);
            Assert.Equal("Keypad", device.Type);
            Assert.Equal("COM3", device.ConfigurationProperties["port"]);
            InteruptSignal signal = Assert.Single(device.Signals);
            // The signal value is split on the pipe character, so 1|2 becomes the two-step
            // sequence 1 then 2.
            Assert.Equal(new[] { "1", "2" }, signal.SignalSequence);
            // actiontype 2 maps to a Layout action, and instruction 12 becomes the ID of the
            // layout that action shows.
            Assert.Equal(InteruptSignal.Action.ActionType.Layout, signal.ActionToPerform.Type);
            Assert.Equal(12, signal.ActionToPerform.ConfiguredLayout.ID);

            DialIn dialIn = config.DialIn;
            Assert.Equal(new DateTime(2030, 3, 5, 2, 30, 0), dialIn.DialInTime);
            // DialInTimingPreference 0 is Interval; out-of-range values are covered at the end of
            // this test.
            Assert.Equal(DialInTimingPreference.Interval, dialIn.DialInTimingPreference);
            Assert.Equal(60, dialIn.DialInFrequency);
            Assert.False(dialIn.SeperateSyndicatedContentUpdate);

            SyncConfig sync = config.SyncConfig;
            Assert.Equal(5000, sync.Port);
            // GroupId comes from the id attribute on Sync, not from a child element.
            Assert.Equal(4, sync.GroupId);
            Assert.Equal(2, sync.MemberId);
            // Compare returns false when the configurations match and true when they differ. The
            // constructor takes port, send port, timeout, missed-sync threshold, group ID, member
            // ID and members, in the order these values show. Members {2, 1} still match the
            // parsed {1, 2}, so member order is ignored. A different member, a threshold of 4
            // instead of 3, or null each count as a difference.
            Assert.False(sync.Compare(new SyncConfig(5000, 5001, 100, 3, 4, 2, new List<int> { 2, 1 })));
            Assert.True(sync.Compare(new SyncConfig(5000, 5001, 100, 3, 4, 2, new List<int> { 1, 3 })));
            Assert.True(sync.Compare(new SyncConfig(5000, 5001, 100, 4, 4, 2, new List<int> { 1, 2 })));
            Assert.True(sync.Compare(null));

            // a bad DialIn timing preference falls back to DialInTime
            m_Folders.Write("Config/config.xml", ConfigXml("Main", "<DialIn><DialInTimingPreference>7</DialInTimingPreference></DialIn>"));
            // Preference 7 has no enum value, so Load substitutes DialInTime instead of throwing.
            Assert.Equal(DialInTimingPreference.DialInTime, PlayerConfiguration.Load().DialIn.DialInTimingPreference);
        }

        [Fact]
        public void ReadmeExamplePrintsTheDaysLayoutSchedule()
        {
            m_Folders.Write("Config/config.xml", ConfigXml("Main"));
            // Console.Out is swapped for a StringWriter so the example's output can be compared.
            // The finally block restores it even if the example throws, so later tests still write
            // to the real console.
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // the README's example, as written there
                PlayerConfiguration config = PlayerConfiguration.Load();
                // List<ConfiguredLayout> is not covariant, so ConvertAll builds the
                // List<ISchedulable> that Schedule.Load takes.
                Schedule schedule = Schedule.Load(config.ConfiguredLayouts.ConvertAll<ISchedulable>(l => l), config.DefaultLayout);
                foreach (ConfiguredLayout layout in schedule.ScheduledItems)
                    Console.WriteLine("{0:HH:mm} - {1:HH:mm} {2}", layout.StartTime, layout.EndTime, layout.Name);
            }
            finally
            {
                Console.SetOut(console);
            }

            // With this configuration the schedule holds a single entry: the default layout Main,
            // covering 00:00 to 23:59. Any other entry would add a line and fail the comparison.
            Assert.Equal("00:00 - 23:59 Main" + Environment.NewLine, output.ToString());
        }
    }
}
