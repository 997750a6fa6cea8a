/*
 * Runs the MDC controller program as a separate mono process and drives it over .NET remoting on
 * TCP port 8085. MdcProgram copies the executable and its config into a temporary folder, points
 * the native library path and MDC_COMM_PORT at a display-state file, and starts the process. It
 * collects the process's output and waits until /proc/net/tcp shows the port listening; Close
 * sends the form an X11 WM_DELETE_WINDOW request. The start-up tests each launch their own
 * program, while the command tests share one through MdcProgramFixture and check results in the
 * display file and the output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using DrariRen.DraveVo.MiddleLayer.Common;
using SamsungMdcInterface;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// The Samsung MDC controller as users start it: the built SamsungMdcInterface.exe under mono with the
    /// MDCCommApi.dll and User32.dll stand-ins (stubs/build) and a config of its own, called over remoting
    /// like a local caller. The stand-in display keeps its state in the port file and prints each command.
    /// </summary>
    public sealed class MdcProgram : IDisposable
    {
        /// <summary>
        /// Listening looks for the same port, written as hexadecimal 1F95.
        /// </summary>
        public const string Url = "tcp://localhost:8085/HardwareController";
        public readonly TestFolders Folders = new TestFolders();
        public readonly string PortFile;
        /// <summary>
        /// Filled from the process's output thread and read from test threads, so every access
        /// takes a lock on the list.
        /// </summary>
        private readonly List<string> m_Output = new List<string>();
        private readonly Process m_Process;
        /// <summary>
        /// Set only when this instance registered the tcp client channel itself, so Dispose
        /// unregisters only a channel it owns.
        /// </summary>
        private readonly IChannel m_Channel;

        /// <summary>
        /// beforeStart receives the display file path after the free-port check and channel
        /// registration but before the process starts, so a test can lock that file or occupy the
        /// port first.
        /// </summary>
        public MdcProgram(string displayState, Action<string> beforeStart = null)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string stubs = bin;
            // Walks up from the test binary directory until one contains the built native library
            // under stubs/build. Reaching the file system root leaves null and fails the
            // assertion.
            while (stubs != null && !File.Exists(Path.Combine(stubs, "stubs/build/libMDCCommApi.so")))
                stubs = Path.GetDirectoryName(stubs);
            Assert.True(stubs != null, "stand-ins not built: run bash stubs/build.sh");

            PortFile = Folders.Write("display", displayState + "\n");
            Directory.CreateDirectory(Folders.Root + "Program");
            string exe = Folders.Root + "Program/SamsungMdcInterface.exe";
            File.Copy(Path.Combine(bin, "SamsungMdcInterface.exe"), exe);
            // The copied config's log directory is redirected to this test's Logs folder, where
            // the tests read MdcController.log.
            File.WriteAllText(exe + ".config", File.ReadAllText(Path.Combine(bin, "SamsungMdcInterface.exe.config"))
                .Replace("/tmp/dravevo/Logs/", Folders.Root + "Logs/"));

            // Fails early if something already listens on 8085, since the wait below could
            // otherwise be satisfied by that listener instead of the new program.
            Assert.True(Listening() == null, "port 8085 already in use");
            if (ChannelServices.GetChannel("tcp") == null)
            {
                m_Channel = new TcpClientChannel();
                ChannelServices.RegisterChannel(m_Channel, false);
            }
            if (beforeStart != null)
                beforeStart(PortFile);

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // MONO_IOMAP=all lets mono map backslash paths and mismatched case onto the file
            // system. MONO_PATH lets the copied executable resolve assemblies from the test bin
            // directory. LD_LIBRARY_PATH points the native loader at the built libraries, and
            // MDC_COMM_PORT passes the display file path.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_PATH"] = bin;
            start.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.Combine(stubs, "stubs/build");
            start.EnvironmentVariables["MDC_COMM_PORT"] = PortFile;
            m_Process = new Process { StartInfo = start };
            // The null Data that marks end of stream is ignored.
            m_Process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (m_Output) m_Output.Add(e.Data); };
            m_Process.Start();
            m_Process.BeginOutputReadLine();

            try
            {
                // remoting registered: the form's Load has run
                Assert.True(SignControllerFixture.WaitFor(() => Listening() != null, 60000), "remoting port 8085 not listening");
            }
            catch
            {
                // The program is still running, so Dispose closes or kills it and removes the
                // folders before the failure is rethrown.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can search it while more lines arrive.
        /// </summary>
        public List<string> Output { get { lock (m_Output) return new List<string>(m_Output); } }

        public string Display { get { return File.ReadAllText(PortFile); } }

        public Process Process { get { return m_Process; } }

        /// <summary>
        /// Each access asks remoting for a proxy to the object the program publishes; nothing is
        /// created locally.
        /// </summary>
        public MdcWrapper Wrapper { get { return (MdcWrapper)Activator.GetObject(typeof(MdcWrapper), Url); } }

        /// <summary>The local address the remoting port listens on (/proc/net/tcp), or null.</summary>
        public static string Listening()
        {
            // Skips the header row. Field 1 is the local address and port in hex and field 3 the
            // socket state, where 0A means listening.
            foreach (string line in File.ReadAllLines("/proc/net/tcp").Skip(1))
            {
                string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (f[1].EndsWith(":1F95") && f[3] == "0A")
                    return f[1];
            }
            return null;
        }

        /// <summary>Closes the form as a window manager does (WM_DELETE_WINDOW) and waits for the exit.</summary>
        public bool Close()
        {
            // A null name makes Xlib use the DISPLAY environment variable, and XQueryTree lists
            // only the root window's direct children.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            IntPtr root, parent, children;
            int count;
            XQueryTree(display, XDefaultRootWindow(display), out root, out parent, out children, out count);
            for (int i = 0; i < count; i++)
            {
                IntPtr window = Marshal.ReadIntPtr(children, i * IntPtr.Size), name;
                if (XFetchName(display, window, out name) != 0 && name != IntPtr.Zero)
                {
                    if (Marshal.PtrToStringAnsi(name) == "Samsung MDC Controller")
                    {
                        // The longs follow Xlib's XClientMessageEvent with 8-byte slots: type,
                        // serial, send_event, display, window, message_type, format, then data. 24
                        // longs is the size of an XEvent.
                        long[] message = new long[24];
                        message[0] = 33;     // ClientMessage
                        message[4] = (long)window;
                        message[5] = (long)XInternAtom(display, "WM_PROTOCOLS", false);
                        message[6] = 32;
                        message[7] = (long)XInternAtom(display, "WM_DELETE_WINDOW", false);
                        // With an empty event mask, the event goes to the client that created the
                        // window.
                        XSendEvent(display, window, false, IntPtr.Zero, message);
                    }
                    XFree(name);
                }
            }
            XFree(children);
            XCloseDisplay(display);
            if (!m_Process.WaitForExit(20000))
                return false;
            // The parameterless WaitForExit also waits for the asynchronous reader to reach end of
            // stream, so Output is complete afterwards.
            m_Process.WaitForExit(); // the rest of its output
            return true;
        }

        public void Dispose()
        {
            // A window close is tried first, and the process is killed only if that fails to end
            // it within 20 seconds.
            if (!m_Process.HasExited && !Close())
                m_Process.Kill();
            m_Process.WaitForExit();
            if (m_Channel != null)
                ChannelServices.UnregisterChannel(m_Channel);
            // Waiting for the port to close lets the next program's free-port check pass.
            Assert.True(SignControllerFixture.WaitFor(() => Listening() == null, 10000), "remoting port 8085 still open");
            Folders.Dispose();
        }

        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11")] static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11")] static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, long[] xevent);
        [DllImport("libX11")] static extern int XFree(IntPtr data);
    }

    public class SamsungMdcStartTests
    {
        [Fact]
        public void Start_RetriesUntilThePortOpens_ServesLocalCallersOnly_Logs_ClosesThePortOnExit()
        {
            Process holder = null;
            try
            {
                // flock -n takes the lock without waiting, and the holder prints "locked" once it
                // has it. Reading that line first guarantees the program starts while the file is
                // locked, for about 2 seconds.
                MdcProgram program = new MdcProgram("power=1 source=0x20 volume=10 pip=0", port =>
                {
                    // another process holds the display's port for 2 seconds
                    ProcessStartInfo hold = new ProcessStartInfo("flock", "-n \"" + port + "\" -c \"echo locked; sleep 2\"");
                    hold.UseShellExecute = false;
                    hold.RedirectStandardOutput = true;
                    holder = Process.Start(hold);
                    Assert.Equal("locked", holder.StandardOutput.ReadLine());
                });
                using (program)
                {
                    IHardwareController controller = (IHardwareController)Activator.GetObject(typeof(IHardwareController), MdcProgram.Url);
                    Assert.True(controller.ScreenOn());
                    // The entry is the loopback address with port 1F95, so the port is bound to
                    // loopback only, not to all interfaces.
                    Assert.Equal("0100007F:1F95", MdcProgram.Listening()); // 127.0.0.1 only: remote requests refused

                    List<string> output = program.Output;
                    // A "busy" report before an "opened" report shows the program retried while
                    // the lock was held instead of giving up.
                    int busy = output.FindIndex(l => l.EndsWith("busy or unavailable"));
                    int opened = output.FindIndex(l => l.EndsWith("opened"));
                    Assert.True(busy >= 0 && opened > busy, string.Join("\n", output));
                    // the form runs: the display's answers to the MdcWrapper's first queries were posted to it
                    Assert.Contains(output, l => l.Contains("query 0x14 answered 0x20"));

                    Assert.True(program.Close());
                    Assert.Equal(0, program.Process.ExitCode);
                    Assert.EndsWith("port closed", program.Output.Last());
                    Assert.Contains("MDC API Started", File.ReadAllText(program.Folders.Root + "Logs/MdcController.log"));
                }
            }
            finally
            {
                // Kills the holder if the test ended before its sleep did, so no flock process
                // outlives the test.
                if (holder != null && !holder.HasExited) holder.Kill();
            }
        }

        [Fact]
        public void SetSource_DisplayNeverReportsASource_GivesUpAndFails()
        {
            using (MdcProgram program = new MdcProgram("power=1 source=0x0 volume=10 pip=0"))
            {
                bool switched = true;
                // switched starts true, so the false assertion passes only if SetSource returned
                // false. The background thread lets Join time out instead of hanging the run.
                Thread call = new Thread(() => switched = program.Wrapper.SetSource(Source.PC)) { IsBackground = true };
                call.Start();
                Assert.True(call.Join(30000), "SetSource still waiting for the display's source");
                Assert.False(switched);
            }
        }

        [Fact]
        public void AnErrorOnTheForm_IsLoggedWithItsMessage()
        {
            // another program holds the remoting port: the form's Load fails
            TcpListener other = new TcpListener(IPAddress.Loopback, 8085);
            using (MdcProgram program = new MdcProgram("power=1 source=0x14 volume=10 pip=0", port => other.Start()))
            {
                try
                {
                    string log = program.Folders.Root + "Logs/MdcController.log";
                    Assert.True(SignControllerFixture.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("SocketException"), 30000),
                        File.Exists(log) ? File.ReadAllText(log) : "no log");
                }
                finally
                {
                    // Runs before the using block disposes the program, so Dispose finds the
                    // process exited and its check that 8085 is free can pass once this listener
                    // stops.
                    program.Process.Kill();
                    other.Stop();
                }
            }
        }
    }

    /// <summary>One controller for the jobs below; the display is on PC at volume 10 when it starts.</summary>
    public sealed class MdcProgramFixture : IDisposable
    {
        public readonly MdcProgram Program = new MdcProgram("power=1 source=0x14 volume=10 pip=0");

        public MdcProgramFixture()
        {
            // created by the first call, the MdcWrapper asks the display for its source and volume;
            // the display's answers are handled before any job runs
            MdcWrapper display = Program.Wrapper;
            // CurrentVolume becomes 10 only after the display's volume answer has reached the
            // wrapper. The extra second lets the remaining answers be handled before any test
            // sends a command.
            Assert.True(SignControllerFixture.WaitFor(() => display.CurrentVolume == 10, 10000), "volume report not stored");
            Thread.Sleep(1000);
        }

        public void Dispose()
        {
            Program.Dispose();
        }
    }

    /// <summary>
    /// Every test in this class shares one running program and display state, so each test sets the
    /// source or volume it depends on.
    /// </summary>
    public class SamsungMdcTests : IClassFixture<MdcProgramFixture>
    {
        private readonly MdcProgram m_Program;
        private readonly MdcWrapper m_Display;

        public SamsungMdcTests(MdcProgramFixture fixture)
        {
            m_Program = fixture.Program;
            m_Display = m_Program.Wrapper;
        }

        [Fact]
        public void ScreenOffAndOn()
        {
            Assert.True(m_Display.ScreenOff());
            // The display file's first field is the power state.
            Assert.StartsWith("power=0 ", m_Program.Display);
            Assert.True(m_Display.ScreenOn());
            Assert.StartsWith("power=1 ", m_Program.Display);
        }

        [Fact]
        public void PipOn_OnlyOnMagicNet_SendsPositionAndSizeAsHighAndLowBytes_PipOff()
        {
            m_Display.SetSource(Source.PC);
            // PIP is refused while the source is PC, and the display keeps pip=0.
            Assert.False(m_Display.PIPOn(100, 300, 640, 480, Source.HDMI));
            Assert.Contains(" pip=0 ", m_Program.Display);

            m_Display.SetSource(Source.MagicNet);
            // 300, 640 and 480 exceed one byte, so they come back whole only if both their high
            // and low bytes arrive. pip_source 0x21 is the HDMI code also seen after SetSource.
            Assert.True(m_Display.PIPOn(100, 300, 640, 480, Source.HDMI));
            Assert.Contains(" pip=1 pip_x=100 pip_y=300 pip_w=640 pip_h=480 pip_source=0x21", m_Program.Display);

            Assert.True(m_Display.PIPOff());
            Assert.Contains(" pip=0 ", m_Program.Display);
        }

        [Fact]
        public void SetSource_Mutes_SwitchesOnlyWhenDifferent_UnsupportedSourceReachesTheCaller()
        {
            // Setting volume 20 first means the volume=0 that follows shows SetSource muted the
            // display.
            m_Display.SetVolume(20);
            Assert.True(m_Display.SetSource(Source.HDMI));
            Assert.Contains(" source=0x21 volume=0 ", m_Program.Display);

            // The count of "input source" lines stays the same across the switch to HDMI2, so no
            // switch command was sent.
            int switches = m_Program.Output.Count(l => l.Contains("input source"));
            Assert.True(m_Display.SetSource(Source.HDMI2));   // the same input on this display
            Assert.Equal(switches, m_Program.Output.Count(l => l.Contains("input source")));

            Assert.True(m_Display.SetSource(Source.PC));
            Assert.Contains(" source=0x14 ", m_Program.Display);

            // The exception crosses remoting with the source named in its message, and the display
            // stays on PC.
            HardwareControllerException e = Assert.Throws<HardwareControllerException>(() => m_Display.SetSource(Source.Unknown));
            Assert.Contains("Unknown", e.Message);
            Assert.Contains(" source=0x14 ", m_Program.Display);
        }

        [Fact]
        public void SetVolume()
        {
            Assert.True(m_Display.SetVolume(30));
            Assert.Contains(" volume=30 ", m_Program.Display);
        }

        [Fact]
        public void Replies_StoreSourceAndVolume_AVolumeReportOffMagicNetMutes()
        {
            // the display was on PC at volume 10 when the MdcWrapper asked (see MdcProgramFixture)
            Assert.Equal(10, m_Display.CurrentVolume);
            List<string> output = m_Program.Output;
            // 0x0a is 10, the starting volume. The next line ending in "volume 0" shows the
            // wrapper muted because the display was not on MagicNet.
            int report = output.FindIndex(l => l.Contains("query 0x12 answered 0x0a"));
            Assert.True(report >= 0 && report + 1 < output.Count, string.Join("\n", output));
            Assert.EndsWith("volume 0", output[report + 1]);

            m_Display.SetSource(Source.MagicNet);
            // CurrentSource changes only when the display's report arrives, so the test polls for
            // up to 5 seconds.
            Assert.True(SignControllerFixture.WaitFor(() => m_Display.CurrentSource == MDCSource.MagicNet, 5000), "source report not stored");
        }
    }
}
