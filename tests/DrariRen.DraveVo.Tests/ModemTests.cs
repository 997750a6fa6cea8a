using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using DrariRen.DraveVo.MiddleLayer.Common;
using Controller = DrariRen.DraveVo.SignController.MiddleLayer.SignController;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// The dial-up modem (the stand-in in stubs/modem, loaded by Modem.Instance) as HttpClient,
    /// DravevoWebServer and the SignController use it. The content server here runs on 127.0.0.1 and
    /// passes its connection test only while the modem is connected, as a server reachable only
    /// through the dial-up link would. The modem's link is this machine's loopback interface.
    /// </summary>
    public class ModemTests : IDisposable
    {
        private const string Imsi = "001010123456789";
        private const string RasDll = "DrariRen.DraveVo.MiddleLayer.Ras.dll";
        private const string RasClass = "DrariRen.DraveVo.MiddleLayer.Ras.RasConnection";
        private static readonly string ModemConfigFile = Path.Combine(Path.GetDirectoryName(typeof(Modem).Assembly.Location), RasDll + ".config");

        private class Request
        {
            public bool ModemUp;
            public string Path;
            public NameValueCollection Query;
        }

        private readonly TestFolders m_Folders = new TestFolders();
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly Thread m_ListenerThread;
        private readonly List<Request> m_Requests = new List<Request>();
        private readonly Dictionary<FieldInfo, object> m_Saved = new Dictionary<FieldInfo, object>();

        public ModemTests()
        {
            // Made first, so the controller's own instance is made (if it is not yet) before any change below.
            Save(typeof(Controller), "m_Instance", null);
            Save(typeof(Modem), "m_Modem", null);
            Save(typeof(PlayerConfiguration), "m_Instance", PlayerConfiguration.Load());
            Save(typeof(DravevoServerTransactionLog), "_Usage", 0);
            Save(typeof(DravevoServerTransactionLog), "_LastTransactionTime", DateTime.MinValue);
            Save(typeof(Settings), "HaveServerTime", true);
            Save(typeof(Settings.Machine), "SerialNumber", "PLAYER1");
            Save(typeof(Settings.Machine), "ExternalID", "external-1");
            Save(typeof(Settings.Server), "ConnectionBufferBytes", 4194304);
            Save(typeof(Settings.DialUp), "Number", "*99#");
            Save(typeof(Settings.DialUp), "UserName", "web");
            Save(typeof(Settings.DialUp), "Password", "web");
            Save(typeof(Settings.DialUp), "PhoneBookEntryName", NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback).Name);
            Save(typeof(Settings.DialUp.Modem), "ModemAssemblyName", RasDll);
            Save(typeof(Settings.DialUp.Modem), "ModemAssemblyClassName", RasClass);
            File.WriteAllText(ModemConfigFile, "<configuration><appSettings><add key=\"Imsi\" value=\"" + Imsi + "\" /></appSettings></configuration>");

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Save(typeof(Settings.Server), "DraveVoServerAddress", "127.0.0.1:" + port);
            m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_Listener.Start();
            m_ListenerThread = new Thread(Serve) { IsBackground = true };
            m_ListenerThread.Start();
        }

        public void Dispose()
        {
            m_Listener.Close();
            m_ListenerThread.Join(5000);
            File.Delete(ModemConfigFile);
            foreach (KeyValuePair<FieldInfo, object> saved in m_Saved)
            {
                saved.Key.SetValue(null, saved.Value);
            }
            m_Folders.Dispose();
        }

        private void Save(Type type, string field, object value)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            m_Saved[info] = info.GetValue(null);
            info.SetValue(null, value);
        }

        private static bool ModemUp()
        {
            IModem modem = (IModem)typeof(Modem).GetField("m_Modem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return modem != null && modem.IsConnected;
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = m_Listener.GetContext();
                    Request request = new Request { ModemUp = ModemUp(), Path = context.Request.Url.AbsolutePath, Query = context.Request.QueryString };
                    lock (m_Requests)
                    {
                        m_Requests.Add(request);
                    }
                    string body = "1";
                    if (request.Path == "/testconnection.asp")
                        body = request.ModemUp ? "1" : "0";
                    else if (request.Path == "/getconfig.asp")
                        body = "0";
                    else if (request.Path.StartsWith("/media/"))
                        body = "media bytes";
                    byte[] bytes = Encoding.ASCII.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private List<Request> Requests(string path)
        {
            lock (m_Requests)
            {
                return m_Requests.FindAll(r => r.Path == path);
            }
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

            Assert.Contains(Requests("/testconnection.asp"), r => !r.ModemUp);
            Assert.True(Requests("/getconfig.asp").Single().ModemUp);
            Assert.False(Modem.Instance.IsConnected);
        }

        [Fact]
        public void BootupCarriesTheImsiAndTheBandwidthLogTheModemsUsageAndSerial()
        {
            DravevoWebServer server = new DravevoWebServer();
            Assert.True(server.Connect());
            server.Bootup(new Version(1, 0), DravevoClientEdition.Display);
            Assert.Equal(Imsi, Requests("/bootup.asp").Single().Query["imsi"]);

            DateTime date = DateTime.Now.AddMinutes(-5); // the round began five minutes ago
            typeof(Controller).GetMethod("LogBandwidthUsage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(NewController(), new object[] { date });

            NameValueCollection query = Requests("/logbandwidth.asp").Single().Query;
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
            Assert.Equal(!restricted, Requests("/media/clip.jpg").Count > 0);
            Assert.Equal(!locked, bootedUp);
        }

        [Theory]
        [InlineData("DrariRen.DraveVo.MiddleLayer.Missing.dll", RasClass, "<configuration />")]
        [InlineData(RasDll, "DrariRen.DraveVo.MiddleLayer.Ras.Missing", "<configuration />")]
        [InlineData(RasDll, RasClass, "<configuration><appSettings>")]
        public void NoModemWhenTheAssemblyOrClassIsMissingOrConfigureFails(string assembly, string className, string modemConfig)
        {
            Settings.DialUp.Modem.ModemAssemblyName = assembly;
            Settings.DialUp.Modem.ModemAssemblyClassName = className;
            File.WriteAllText(ModemConfigFile, modemConfig);

            Assert.Null(Modem.Instance);
        }
    }
}
