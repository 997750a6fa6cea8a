using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Web;
using DrariRen.DraveVo.MiddleLayer.Common;
using Controller = DrariRen.DraveVo.SignController.MiddleLayer.SignController;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// The dial-up modem (the stand-in in stubs/modem, loaded by Modem.Instance) as HttpClient,
    /// DravevoWebServer and the SignController use it, against the content-server stand-in of
    /// SignControllerFixture. That server passes its connection test (testconnection.asp) only while
    /// the modem is connected (ModemLink), as a server reachable only through the dial-up link would.
    /// The modem's link is this machine's loopback interface.
    /// </summary>
    public class ModemTests : IDisposable
    {
        private const string Imsi = "001010123456789";
        private const string RasDll = "DrariRen.DraveVo.MiddleLayer.Ras.dll";
        private const string RasClass = "DrariRen.DraveVo.MiddleLayer.Ras.RasConnection";
        private static readonly string ModemConfigFile = Path.Combine(Path.GetDirectoryName(typeof(Modem).Assembly.Location), RasDll + ".config");

        /// <summary>The loaded modem, with the server's connection test served only while it is connected.</summary>
        private class ModemLink : IModem
        {
            private readonly IModem m_Modem;
            private readonly SignControllerFixture m_World;
            public ModemLink(IModem modem, SignControllerFixture world) { m_Modem = modem; m_World = world; }
            public bool IsActiveConnection => m_Modem.IsActiveConnection;
            public bool IsRestricted => m_Modem.IsRestricted;
            public bool IsLocked => m_Modem.IsLocked;
            public bool IsConnected => m_Modem.IsConnected;
            public bool ModemPresent => m_Modem.ModemPresent;
            public string SerialNumber => m_Modem.SerialNumber;
            public void Connect() { m_Modem.Connect(); m_World.Serve("testconnection.asp", "1"); }
            public void Disconnect() { m_Modem.Disconnect(); File.Delete(m_World.ServerFolder + "testconnection.asp"); }
            public int GetUsageForMonth(DateTime date) => m_Modem.GetUsageForMonth(date);
            public void Configure(string phoneBookEntry, string userName, string password, string number) => m_Modem.Configure(phoneBookEntry, userName, password, number);
        }

        private readonly SignControllerFixture m_World = new SignControllerFixture();
        private readonly StaticState m_State = new StaticState(typeof(DravevoServerTransactionLog));

        public ModemTests()
        {
            m_World.LoadSettings();
            StaticState.Set(typeof(PlayerConfiguration), "m_Instance", PlayerConfiguration.Load());
            StaticState.Set(typeof(DravevoServerTransactionLog), "_Usage", 0);
            StaticState.Set(typeof(DravevoServerTransactionLog), "_LastTransactionTime", DateTime.MinValue);
            Settings.HaveServerTime = true;
            Settings.Machine.SerialNumber = "PLAYER1";
            Settings.Machine.ExternalID = "external-1";
            Settings.Server.ConnectionBufferBytes = 4194304;
            Settings.DialUp.Number = "*99#";
            Settings.DialUp.UserName = "web";
            Settings.DialUp.Password = "web";
            Settings.DialUp.PhoneBookEntryName = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback).Name;
            Settings.DialUp.Modem.ModemAssemblyName = RasDll;
            Settings.DialUp.Modem.ModemAssemblyClassName = RasClass;
            File.WriteAllText(ModemConfigFile, "<configuration><appSettings><add key=\"Imsi\" value=\"" + Imsi + "\" /></appSettings></configuration>");

            File.Delete(m_World.ServerFolder + "testconnection.asp");
            StaticState.Set(typeof(Modem), "m_Modem", new ModemLink(Modem.Instance, m_World));
            m_World.Serve("getconfig.asp", "0");
            m_World.Serve("bootup.asp", "<Application />");
            m_World.Serve("logbandwidth.asp", "1");
            m_World.Serve("media/clip.jpg", "media bytes");
        }

        public void Dispose()
        {
            File.Delete(ModemConfigFile);
            m_World.Dispose();
            m_State.Dispose();
        }

        /// <summary>The requests the server received for the page, each with its query.</summary>
        private List<NameValueCollection> Requests(string page)
        {
            return m_World.Requests.Select(r => r.Split(' ')[1].Split('?')).Where(r => r[0] == "/" + page)
                .Select(r => HttpUtility.ParseQueryString(r.Length > 1 ? r[1] : "")).ToList();
        }

        private static Controller NewController()
        {
            // The controller's own web server client takes the server address when it is made.
            return (Controller)Activator.CreateInstance(typeof(Controller), true);
        }

        [Fact]
        public void ControllerDialsWhenTheServerIsUnreachableAndHangsUpAfterTheRound()
        {
            PlayerConfiguration.Instance.DialIn.DialInRetries = 1;
            PlayerConfiguration.Instance.DialIn.DialRetryDelayMS = 0;

            // The server sends no configuration ("0"), so the one round ends without an update.
            Assert.False(NewController().PerformUpdate());

            // unreachable first, then the whole round over the dial-up link
            Assert.StartsWith("GET /testconnection.asp", m_World.Requests.First());
            Assert.Single(Requests("getconfig.asp"));
            Assert.False(Modem.Instance.IsConnected);
        }

        [Fact]
        public void BootupCarriesTheImsiAndTheBandwidthLogTheModemsUsageAndSerial()
        {
            DravevoWebServer server = new DravevoWebServer();
            Assert.True(server.Connect());
            server.Bootup(new Version(1, 0), DravevoClientEdition.Display);
            Assert.Equal(Imsi, Requests("bootup.asp").Single()["imsi"]);

            DateTime date = DateTime.Now.AddMinutes(-5); // the round began five minutes ago
            typeof(Controller).GetMethod("LogBandwidthUsage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(NewController(), new object[] { date });

            NameValueCollection query = Requests("logbandwidth.asp").Single();
            Assert.Equal(Imsi, query["imsi"]);
            // What the link had carried by then: at least the calls so far, at most its total now.
            Assert.InRange(int.Parse(query["m"]), 1, Modem.Instance.GetUsageForMonth(date));
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(date);
            Assert.Equal(string.Format("{0}:{1}:{2}", offset.Hours, offset.Minutes, offset.Seconds), query["tz"]);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void RestrictedOrLockedModemStopsDownloads(bool restricted, bool locked)
        {
            // Restricted within the connection buffer of the mobile data tariff, locked at it.
            int tariff = locked ? 1 : restricted ? Settings.Server.ConnectionBufferBytes + 1 : int.MaxValue;
            typeof(PlayerConfiguration).GetField("m_MonthlyMobileDataBandwidth", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(PlayerConfiguration.Instance, tariff);
            DravevoWebServer server = new DravevoWebServer();
            Assert.True(server.Connect());

            bool bootedUp = server.Bootup(new Version(1, 0), DravevoClientEdition.Display) != null;
            bool downloaded = server.GetMediaFile("clip.jpg", Settings.FileSystem.MediaDirectory + "clip.jpg", -1);

            Assert.Equal(!restricted, downloaded);
            Assert.Equal(!restricted, Requests("media/clip.jpg").Count > 0);
            Assert.Equal(!locked, bootedUp);
        }

        [Theory]
        [InlineData("DrariRen.DraveVo.MiddleLayer.Missing.dll", RasClass, "<configuration />")]
        [InlineData(RasDll, "DrariRen.DraveVo.MiddleLayer.Ras.Missing", "<configuration />")]
        [InlineData(RasDll, RasClass, "<configuration><appSettings>")]
        public void NoModemWhenTheAssemblyOrClassIsMissingOrConfigureFails(string assembly, string className, string modemConfig)
        {
            StaticState.Set(typeof(Modem), "m_Modem", null);
            Settings.DialUp.Modem.ModemAssemblyName = assembly;
            Settings.DialUp.Modem.ModemAssemblyClassName = className;
            File.WriteAllText(ModemConfigFile, modemConfig);

            Assert.Null(Modem.Instance);
        }
    }
}
