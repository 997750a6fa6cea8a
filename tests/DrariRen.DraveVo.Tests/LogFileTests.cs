/*
 * Tests the impression logger and the server transaction log. Both write XML files named by date
 * under the log folders and read those files back. WaitForNodes polls a file until enough entries
 * appear, so the tests do not depend on when a write lands. The per-month usage checks also show
 * that totals are rebuilt from the files, including MediaPlayer-prefixed files and _backup copies
 * of unreadable ones.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    public class LogFileTests : IDisposable
    {
        private readonly TestFolders m_Folders;
        private readonly StaticState m_State;

        /// <summary>
        /// Settings is captured before TestFolders is made, and TestFolders before the other two
        /// types. Settings is then added to m_State, so one Dispose restores all three.
        /// </summary>
        public LogFileTests()
        {
            StaticState settings = new StaticState(typeof(Settings));
            m_Folders = new TestFolders();
            // the transaction log's static constructor reads the connection log folder
            m_State = new StaticState(typeof(PlayerConfiguration), typeof(DravevoServerTransactionLog));
            m_State.Add(settings);
        }

        public void Dispose()
        {
            m_Folders.Dispose();
            m_State.Dispose();
        }

        /// <summary>
        /// Makes up to 102 attempts, 50 ms apart. Load and parse errors are swallowed only while i
        /// is at most 100, so a last failure is thrown. Once attempts run out, whatever was found
        /// is returned for the assertion to report.
        /// </summary>
        private static XmlNodeList WaitForNodes(string path, string xPath, int count)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    XmlNodeList nodes = doc.SelectNodes(xPath);
                    if (nodes.Count >= count || i > 100) return nodes;
                }
                catch (Exception) when (i <= 100) { }
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ImpressionsAreLoggedOfflineAndReadBack()
        {
            m_Folders.Write("Config/config.xml", PlayerConfigurationTests.ConfigXml("Main", "<ImpressionLoggingMode>1</ImpressionLoggingMode>"));
            PlayerConfiguration config = PlayerConfiguration.Load();
            // Installs the freshly loaded configuration as the PlayerConfiguration singleton, so
            // the logger sees logging mode 1.
            StaticState.Set(typeof(PlayerConfiguration), "m_Instance", config);
            XmlDocument asset = new XmlDocument();
            asset.LoadXml(LayoutAndMediaTests.MediaFile("a.jpg", 1));
            DateTime start = new DateTime(2030, 3, 5, 10, 0, 0);

            ImpressionLogger.Log(new MediaAsset(asset.DocumentElement), start, start.AddSeconds(15));
            // The file is named by today's date, not by the impression's 2030 start.
            string file = Settings.FileSystem.ImpressionLogDirectory + "Impressions" + DateTime.Now.ToString("yyyyMMdd") + ".xml";
            Assert.Equal(1, WaitForNodes(file, "Impressions/Impression", 1).Count);

            XmlDocument full = new XmlDocument();
            full.LoadXml(PlayerConfigurationTests.ConfigXml("Main", "<ImpressionLoggingMode>2</ImpressionLoggingMode>"));
            // Update switches the live configuration to mode 2 without reloading it; the second
            // entry must land in the same file.
            config.Update(full);
            ImpressionLogger.Log(new Impression(new MediaAsset(asset.DocumentElement), start.AddMinutes(1), start.AddMinutes(2)));
            XmlNodeList impressions = WaitForNodes(file, "Impressions/Impression", 2);

            Assert.Equal(2, impressions.Count);
            Assert.Equal("a.jpg", impressions[1].SelectSingleNode("Asset").InnerText);
            Assert.Equal(start.AddMinutes(1), DateTime.Parse(impressions[1].SelectSingleNode("Start").InnerText));
            Assert.Equal(start.AddSeconds(15), DateTime.Parse(impressions[0].SelectSingleNode("End").InnerText));
            // today's file is still being written, so it is not uploaded
            Assert.True(ImpressionLogger.UploadCache());
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void CachedImpressionsAreKeptWhileTheServiceFails()
        {
            Settings.Server.DraveVoServerAddress = "127.0.0.1:1"; // nothing listens there
            DateTime shown = DateTime.Today.AddDays(-1).AddHours(9);
            // The file name says 2020, but its write time is reset to yesterday on each pass.
            // Because the upload cannot reach port 1, the record must still be there after either
            // mode.
            string cache = m_Folders.Write("Logs/Impression/Impressions20200101.xml", "<Impressions><Impression><Start>" + shown +
                "</Start><End>" + shown.AddSeconds(15) + "</End><Asset>a.jpg</Asset></Impression></Impressions>");

            // basic counts, then full records
            foreach (string mode in new[] { "1", "2" })
            {
                m_Folders.Write("Config/config.xml", PlayerConfigurationTests.ConfigXml("Main", "<ImpressionLoggingMode>" + mode + "</ImpressionLoggingMode>"));
                StaticState.Set(typeof(PlayerConfiguration), "m_Instance", PlayerConfiguration.Load());
                File.SetLastWriteTime(cache, DateTime.Today.AddDays(-1));
                ImpressionLogger.UploadCache();
                Assert.True(File.Exists(cache));
                Assert.Contains("a.jpg", File.ReadAllText(cache));
            }
        }

        [Fact]
        public void ServerTransactionsAreLoggedAndCountedPerMonth()
        {
            DateTime now = DateTime.Now;
            // Clears the cached monthly total, so the count starts from what these two calls log.
            StaticState.Set(typeof(DravevoServerTransactionLog), "_Usage", 0);

            Assert.True(DravevoServerTransactionLog.Log(now, "http://127.0.0.1/a", 10, 100));
            Assert.True(DravevoServerTransactionLog.Log(now, "http://127.0.0.1/b", 20, 200));

            string file = Settings.FileSystem.ConnectionLogDirectory + "SignControllerServerTransaction" + now.ToString("yyyyMMdd") + ".xml";
            XmlNodeList items = WaitForNodes(file, "DravevoServerTransactions/DravevoServerTransaction", 2);
            Assert.Equal(2, items.Count);
            Assert.Equal("http://127.0.0.1/b", items[1].SelectSingleNode("Url").InnerText);
            // The fourth argument counts: 100 + 200 = 300. After _Usage is zeroed, the total is
            // still 300, so it is rebuilt from the day files.
            Assert.Equal(300, DravevoServerTransactionLog.GetUsageForMonth(now));
            StaticState.Set(typeof(DravevoServerTransactionLog), "_Usage", 0);
            Assert.Equal(300, DravevoServerTransactionLog.GetUsageForMonth(now));

            // an earlier month, with one unreadable day that has a backup
            string day = "<DravevoServerTransactions><DravevoServerTransaction><BytesRecieved>{0}</BytesRecieved></DravevoServerTransaction>" +
                "<DravevoServerTransaction><BytesRecieved>{1}</BytesRecieved></DravevoServerTransaction></DravevoServerTransactions>";
            // March 2024: the MediaPlayer-prefixed file gives 5 + 7 = 12, and the broken 16th
            // falls back to its backup's 11 + 0, for 23. April's 1000 is left out.
            m_Folders.Write("Logs/Connection/MediaPlayerServerTransaction20240315.xml", string.Format(day, 5, 7));
            m_Folders.Write("Logs/Connection/SignControllerServerTransaction20240316.xml", "<DravevoServerTransactions><Dravevo");
            m_Folders.Write("Logs/Connection/SignControllerServerTransaction20240316.xml_backup", string.Format(day, 11, 0));
            m_Folders.Write("Logs/Connection/SignControllerServerTransaction20240416.xml", string.Format(day, 1000, 0));
            StaticState.Set(typeof(DravevoServerTransactionLog), "_Usage", 0);

            Assert.Equal(23, DravevoServerTransactionLog.GetUsageForMonth(new DateTime(2024, 3, 1)));
            // Reading the backup moves it back over the broken file.
            Assert.False(File.Exists(m_Folders.Root + "Logs/Connection/SignControllerServerTransaction20240316.xml_backup"));
            Assert.Contains("11", File.ReadAllText(m_Folders.Root + "Logs/Connection/SignControllerServerTransaction20240316.xml"));
            // the earlier month's figure leaves this month's total as it was
            Assert.Equal(300, DravevoServerTransactionLog.GetUsageForMonth(now));
        }
    }
}
