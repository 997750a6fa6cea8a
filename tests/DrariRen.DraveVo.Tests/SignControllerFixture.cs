using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using DrariRen.DraveVo.MiddleLayer.Common;
using DrariRen.DraveVo.SignController.MiddleLayer;
using Microsoft.Win32;
using SC = DrariRen.DraveVo.SignController.MiddleLayer.SignController;
using DeviceUtilities = DrariRen.DraveVo.MiddleLayer.Common.Utilities;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// One SignController test's world: its own folders (TestFolders) and APPDATA holding
    /// SignController.config, the content-server stand-in (stubs/contentserver/server.py) serving
    /// ServerFolder, a media-player listener on 127.0.0.1:5050 recording the messages, and the
    /// settings loaded as the start program loads them. Controller() gives a fresh SignController;
    /// StartProgram() runs the real start program in a child process with its own HOME (so its
    /// registry) and APPDATA. Dispose stops the controller's threads, the listener and processes, and
    /// puts back the statics, the registry values and APPDATA.
    /// Don't call Start() in-process: the registered start queues a thread-pool item that polls
    /// PlayerConfiguration.Instance for ever, and an edition change calls Environment.Exit; run the
    /// program (StartProgram) for those, or drive the worker's methods (Call) on Controller().
    /// </summary>
    public class SignControllerFixture : IDisposable
    {
        public const int MediaPlayerPort = 5050;
        private static readonly string[] RegistryKeys = { @"SOFTWARE\DrariRen\Sign Controller", @"SOFTWARE\DrariRen\Settings" };

        public readonly TestFolders Folders;
        public readonly string AppData, ServerFolder;
        public readonly RecordingUtilities Device = new RecordingUtilities();
        public readonly List<string> MediaPlayerMessages = new List<string>();
        public int ServerPort { get; private set; }

        private readonly StaticState m_Statics;
        private readonly Dictionary<string, Dictionary<string, object>> m_Registry = new Dictionary<string, Dictionary<string, object>>();
        private readonly string m_OldAppData;
        private readonly bool m_Log4NetConfigured;
        private readonly List<Process> m_Processes = new List<Process>();
        private readonly List<SC> m_Controllers = new List<SC>();
        private TcpListener m_MediaPlayer;

        public SignControllerFixture()
        {
            m_Statics = new StaticState(typeof(Settings), typeof(PlayerConfiguration), typeof(SC), typeof(DeviceUtilities), typeof(Modem), typeof(HardwareController));
            Folders = new TestFolders();
            AppData = Folders.Root + "AppData/";
            ServerFolder = Folders.Root + "Server/";
            Directory.CreateDirectory(AppData + "Dravevo/SignController");
            Directory.CreateDirectory(ServerFolder + "media");

            foreach (string key in RegistryKeys)
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                {
                    m_Registry[key] = k.GetValueNames().ToDictionary(n => n, n => k.GetValue(n));
                    foreach (string name in k.GetValueNames()) k.DeleteValue(name);
                }
            }
            m_OldAppData = Environment.GetEnvironmentVariable("APPDATA");
            Environment.SetEnvironmentVariable("APPDATA", AppData.TrimEnd('/'));
            m_Log4NetConfigured = log4net.LogManager.GetRepository().Configured;

            Serve("testconnection.asp", "1");
            ServerPort = StartServer();
            StartMediaPlayer();
            StaticState.Set(typeof(DeviceUtilities), "m_Utilities", Device);
            StaticState.Set(typeof(PlayerConfiguration), "m_Instance", null);
            StaticState.Set(typeof(Settings), "settingsXMLDoc", null);
            WriteConfig("127.0.0.1:" + ServerPort);
        }

        /// <summary>SignController.config as the start program reads it from %APPDATA%\Dravevo\SignController.</summary>
        public void WriteConfig(string serverAddress)
        {
            string root = Folders.Root;
            File.WriteAllText(AppData + "Dravevo/SignController/SignController.config",
                "<Settings>\n" +
                "  <Server><IPAddress>" + serverAddress + "</IPAddress></Server>\n" +
                "  <FileSystem><MediaDirectory>" + root + "Media/</MediaDirectory><TempDirectory>" + root + "Temp/</TempDirectory>" +
                "<ConfigurationDirectory>" + root + "Config/</ConfigurationDirectory><LogDirectory>" + root + "Logs/</LogDirectory></FileSystem>\n" +
                "</Settings>\n");
        }

        /// <summary>What the start program does before it touches SignController.Instance.</summary>
        public void LoadSettings()
        {
            StaticState.Set(typeof(Settings), "settingsXMLDoc", null);
            Settings.Application.Type = ApplicationType.SignController;
            Settings.LoadSettings(typeof(Settings));
            Settings.Machine.Edition = DravevoClientEdition.Display;
            StaticState.Set(typeof(Settings.Machine), "_EditionLoaded", true);
        }

        /// <summary>A fresh controller, built as the static constructor builds it, set as SignController.Instance.</summary>
        public SC Controller()
        {
            StaticState.Set(typeof(PlayerConfiguration), "m_Instance", null);
            var controller = (SC)Activator.CreateInstance(typeof(SC), true);
            StaticState.Set(typeof(SC), "m_Instance", controller);
            m_Controllers.Add(controller);
            return controller;
        }

        /// <summary>Calls a private member of the controller (to reach work that sits behind long sleeps).</summary>
        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>Puts a file where the stand-in serves it (relative path, e.g. "media/a.jpg" or "bootup.asp").</summary>
        public string Serve(string relativePath, string text) { return Serve(relativePath, Encoding.UTF8.GetBytes(text)); }

        public string Serve(string relativePath, byte[] data)
        {
            string path = ServerFolder + relativePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>The requests the stand-in received, "METHOD /path?query", in order.</summary>
        public string[] Requests
        {
            get
            {
                string log = ServerFolder + "received/requests.log";
                return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            }
        }

        /// <summary>The stored bodies of POSTs to the given page, in order.</summary>
        public byte[][] Received(string page)
        {
            string folder = ServerFolder + "received";
            return !Directory.Exists(folder) ? new byte[0][] : Directory.GetFiles(folder, "*-" + page)
                .OrderBy(f => int.Parse(Path.GetFileName(f).Split('-')[0])).Select(File.ReadAllBytes).ToArray();
        }

        /// <summary>The CRC-32 (hex) the content server gives for a file holding the text.</summary>
        public static string Crc(string text) { return Crc(Encoding.UTF8.GetBytes(text)); }

        public static string Crc(byte[] data)
        {
            var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            crc.Update(data);
            return crc.Value.ToString("X8");
        }

        /// <summary>The settings loaded and a registered player's serial number and external id; a fresh controller.</summary>
        public SC Registered()
        {
            LoadSettings();
            Settings.Machine.SerialNumber = "SN-42";
            Settings.Machine.ExternalID = Device.HardwareId;
            return Controller();
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public static string RepositoryRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "DrariRen.DraveVo.sln"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>Runs the start program (SignController.exe beside the tests) as users run it.</summary>
        public Process StartProgram()
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SignController.exe") + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["APPDATA"] = AppData.TrimEnd('/');
            info.EnvironmentVariables["HOME"] = Folders.Root + "Home";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Folders.Root + "Home/machine-registry";
            // The player's external id, as the device-utility plug-in would have stored it.
            string settingsKey = Folders.Root + "Home/.mono/registry/CurrentUser/software/drariren/settings/";
            Directory.CreateDirectory(settingsKey);
            File.WriteAllText(settingsKey + "values.xml", "<values><value name=\"ExternalID\" type=\"string\">" + Device.HardwareId + "</value></values>");
            return Track(Process.Start(info));
        }

        /// <summary>The mono registry of a StartProgram child (its HOME) as text, for a value's presence.</summary>
        public string ChildRegistry(string key)
        {
            string file = Path.Combine(Folders.Root + "Home/.mono/registry/CurrentUser", key.Replace('\\', '/').ToLowerInvariant(), "values.xml");
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        private Process Track(Process p)
        {
            m_Processes.Add(p);
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        private int StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var info = new ProcessStartInfo("python3", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(RepositoryRoot, "stubs/contentserver/server.py"), port, ServerFolder))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            Process server = Process.Start(info);
            m_Processes.Add(server);
            server.StandardOutput.ReadLine(); // the "listening" line: the port is open
            new Thread(() => server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            return port;
        }

        /// <summary>Stops the media-player listener (for "the media player is not listening").</summary>
        public void StopMediaPlayer()
        {
            if (m_MediaPlayer != null) m_MediaPlayer.Stop();
            m_MediaPlayer = null;
        }

        private void StartMediaPlayer()
        {
            m_MediaPlayer = new TcpListener(IPAddress.Loopback, MediaPlayerPort);
            m_MediaPlayer.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_MediaPlayer.Start();
            TcpListener listener = m_MediaPlayer;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (var reader = new StreamReader(client.GetStream()))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                                lock (MediaPlayerMessages) MediaPlayerMessages.Add(line);
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public string[] Messages
        {
            get { lock (MediaPlayerMessages) return MediaPlayerMessages.ToArray(); }
        }

        public void Dispose()
        {
            foreach (SC controller in m_Controllers)
            {
                foreach (FieldInfo f in typeof(SC).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (f.FieldType == typeof(Thread) && f.GetValue(controller) is Thread t && t != Thread.CurrentThread)
                    {
                        try { t.Abort(); t.Join(2000); } catch (Exception) { }
                    }
                    if (f.FieldType == typeof(Timer) && f.GetValue(controller) is Timer timer) timer.Dispose();
                }
            }
            StopMediaPlayer();
            foreach (Process p in m_Processes)
            {
                try { if (!p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (Exception) { }
            }
            m_Statics.Dispose();
            foreach (var key in m_Registry)
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key.Key))
                {
                    foreach (string name in k.GetValueNames()) k.DeleteValue(name);
                    foreach (var value in key.Value) k.SetValue(value.Key, value.Value);
                }
            }
            Environment.SetEnvironmentVariable("APPDATA", m_OldAppData);
            if (!m_Log4NetConfigured) log4net.LogManager.GetRepository().ResetConfiguration();
            Folders.Dispose();
        }
    }

    /// <summary>The device-utility plug-in (IUtilities) as a recorder: what the controller asked of the device.</summary>
    public class RecordingUtilities : IUtilities
    {
        public readonly List<string> Calls = new List<string>();
        public string HardwareId = "TEST-HW-1";

        private void Record(string call) { lock (Calls) Calls.Add(call); }
        public IHardwareController GetHardwareController() { Record("GetHardwareController"); return null; }
        public string GetHardwareId() { Record("GetHardwareId"); return HardwareId; }
        public SystemInformation GetSystemInformation() { Record("GetSystemInformation"); return new SystemInformation(); }
        public void Reset() { Record("Reset"); }
        public bool SetLocalTime(DateTime time) { Record("SetLocalTime " + time.ToString("s")); return true; }
        public bool InstallFont(string path, string name, ref string fileName) { Record("InstallFont " + Path.GetFileName(path) + " " + name); fileName = path; return File.Exists(path); }
    }
}
