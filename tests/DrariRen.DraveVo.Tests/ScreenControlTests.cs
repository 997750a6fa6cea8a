/*
 * Drives screen On and Off commands end to end. The player configuration is written to disk and
 * loaded through PlayerConfiguration.Instance, the plan's commands are drained and two of them
 * requeued, and the SignController hardware-control procedure sends them to an external process
 * whose standard output the test collects. Child processes are tracked so that Dispose can kill
 * them before tearing down the temporary folders and static state. A transport that cannot be
 * built leaves a config of type Simple.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// Screen control over RS232 (a socat pseudo-terminal as the display's serial port) and through
    /// the DSVision matrix (stubs/dsvision on localhost:8081), with the player configuration loaded
    /// from disk as the program loads it.
    /// </summary>
    public class ScreenControlTests : IDisposable
    {
        /// <summary>
        /// Reaches private instance and static members of ScreenControlConfig and SignController by
        /// reflection.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        // a plan on all day every day: the queue starts with On now, an Off follows
        private const string Plan = "<screencontrolplan on=\"00:00\" duration=\"1440\" days=\"127\"/>";

        private readonly StaticState m_State = new StaticState(typeof(Settings), typeof(PlayerConfiguration));
        private readonly TestFolders m_Folders = new TestFolders();
        private readonly List<Process> m_Processes = new List<Process>();

        [Fact]
        public void Rs232OnAndOffReachTheDisplaysSerialPort()
        {
            // socat creates a pseudo-terminal linked at this path and copies whatever arrives on
            // it, one way, raw and without echo, to its standard output.
            string port = m_Folders.Root + "display";
            StringBuilder display = Start("socat", "-u pty,raw,echo=0,link=" + port + " STDOUT");
            Assert.True(SignControllerFixture.WaitFor(() => File.Exists(port), 15000), "timed out waiting for the pseudo-terminal " + port);
            // sendcarriagereturn="yes" makes each command end in a carriage return, as the exact
            // output below expects.
            ScreenControlConfig config = Load("rs232",
                "<serialinterface sendcarriagereturn=\"yes\"><on>PWR ON</on><off>PWR OFF</off><sync>SYNC</sync>" +
                "<port><name>" + port + "</name><baudrate>9600</baudrate><databits>8</databits><parity>none</parity><stopbits>1</stopbits></port></serialinterface>");
            Assert.Equal("RS232", TypeOf(config));

            FireOnAndOff(config);

            Assert.True(SignControllerFixture.WaitFor(() => Text(display).Contains("PWR OFF\r"), 15000), "timed out waiting for On and Off on the serial port");
            // The port receives exactly On and then Off; the SYNC string never reaches it.
            Assert.Equal("PWR ON\rPWR OFF\r", Text(display));
        }

        [Fact]
        public void DsVisionOnAndOffSwitchEveryReceiverOfTheMatrix()
        {
            StringBuilder matrix = StartMatrix();
            ScreenControlConfig config = Load("minicomdsvision3000", "<serialinterface><port><name>COM3</name></port></serialinterface>");
            Assert.Equal("Minicom", TypeOf(config));

            FireOnAndOff(config);

            // L1R01 is a single receiver. L1R02 is started as a dual device and appears as two
            // outputs, :1 and :2.
            string[] receivers = { "L1R01", "L1R02:1", "L1R02:2" };
            // The test waits for the Off of L1R02:2, then requires each receiver's Off to appear
            // after its On in the log.
            Assert.True(SignControllerFixture.WaitFor(() => Text(matrix).Contains("receiver L1R02:2: video off, audio off"), 15000), "timed out waiting for Off on the matrix");
            string log = Text(matrix);
            foreach (string receiver in receivers)
            {
                int on = log.IndexOf("receiver " + receiver + ": video on, audio on");
                Assert.True(on >= 0, receiver + " on:\n" + log);
                Assert.True(log.IndexOf("receiver " + receiver + ": video off, audio off") > on, receiver + " off:\n" + log);
            }
            Assert.DoesNotContain("fault", log);
        }

        [Fact]
        public void ScreenControlFallsBackToSimpleWhenTheTransportCannotBeBuilt()
        {
            // A port path that does not exist cannot be opened, so the config falls back to
            // Simple.
            ScreenControlConfig serial = Load("rs232",
                "<serialinterface><on>PWR ON</on><port><name>" + m_Folders.Root + "no-such-port</name></port></serialinterface>");
            Assert.Equal("Simple", TypeOf(serial));

            // nothing answers on localhost:8081
            ScreenControlConfig matrix = Load("minicomdsvision3000", "<serialinterface><port><name>COM3</name></port></serialinterface>");
            Assert.Equal("Simple", TypeOf(matrix));
        }

        /// <summary>
        /// Writes the player configuration and loads it as PlayerConfiguration.Instance does.
        /// </summary>
        private ScreenControlConfig Load(string type, string transport)
        {
            m_Folders.Write("Config/" + Settings.PlayerConfigurationFileName,
                "<Application><screencontrol type=\"" + type + "\">" + transport + Plan + "</screencontrol></Application>");
            // Clearing the cached singleton makes Instance read the file just written.
            StaticState.Set(typeof(PlayerConfiguration), "m_Instance", null);
            return PlayerConfiguration.Instance.ScreenControlConfig;
        }

        /// <summary>
        /// Keeps the plan's first On (now) and first Off, the Off brought forward to now, and lets
        /// the SignController's hardware-control thread fire them through ScreenController.
        /// </summary>
        private static void FireOnAndOff(ScreenControlConfig config)
        {
            List<ScheduledCommand> plan = new List<ScheduledCommand>();
            // GetNextCommand dequeues, so this loop empties the queue until it returns null.
            for (ScheduledCommand command = config.GetNextCommand(); command != null; command = config.GetNextCommand())
            {
                plan.Add(command);
            }
            ScheduledCommand on = plan.Find(c => c.Command == ScreenCommand.On);
            ScheduledCommand off = plan.Find(c => c.Command == ScreenCommand.Off);
            Assert.True(on.CommandTime <= DateTime.Now && off != null, string.Join(", ", plan));
            // Moving the Off to now makes both commands due at once instead of after the plan's
            // day-long duration.
            off.CommandTime = DateTime.Now;
            // The emptied private queue is refilled with just these two commands, On first.
            Queue<ScheduledCommand> queue = (Queue<ScheduledCommand>)Field(typeof(ScreenControlConfig), "_CommandQueue").GetValue(config);
            queue.Enqueue(on);
            queue.Enqueue(off);

            // The uninitialized SignController skips its constructor. The procedure is invoked
            // directly on the test thread with a null argument.
            object signController = FormatterServices.GetUninitializedObject(typeof(SignController.MiddleLayer.SignController));
            typeof(SignController.MiddleLayer.SignController).GetMethod("HardwareControllerThreadProc", Private).Invoke(signController, new object[] { null });
        }

        private StringBuilder StartMatrix()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until it finds a folder holding stubs. Trimming the
            // trailing slash makes GetDirectoryName step up one level.
            while (!Directory.Exists(Path.Combine(root, "stubs")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            StringBuilder output = Start("python3", Path.Combine(root, "stubs/dsvision/dsv3ksrv.py") + " L1R01=cDevTypeRemoteS L1R02=cDevTypeRemoteDualL");
            Assert.True(SignControllerFixture.WaitFor(() => Text(output).Contains("listening"), 15000), "timed out waiting for the DSVision stand-in");
            return output;
        }

        private StringBuilder Start(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            Process process = Process.Start(info);
            m_Processes.Add(process);
            StringBuilder output = new StringBuilder();
            // Reads one character at a time so that output without a newline is still seen; the
            // lock is shared with Text.
            new Thread(() =>
            {
                int c;
                while ((c = process.StandardOutput.Read()) >= 0)
                {
                    lock (output) output.Append((char)c);
                }
            }) { IsBackground = true }.Start();
            return output;
        }

        private static string Text(StringBuilder output)
        {
            lock (output) return output.ToString();
        }

        private static string TypeOf(ScreenControlConfig config)
        {
            // Type is a private property, and the tests compare its string form.
            return typeof(ScreenControlConfig).GetProperty("Type", Private).GetValue(config).ToString();
        }

        private static FieldInfo Field(Type type, string name)
        {
            return type.GetField(name, Private);
        }

        public void Dispose()
        {
            foreach (Process process in m_Processes)
            {
                // Kill throws InvalidOperationException when the process has already exited, and
                // that exception is ignored.
                try { process.Kill(); process.WaitForExit(5000); } catch (InvalidOperationException) { }
            }
            m_Folders.Dispose();
            m_State.Dispose();
        }
    }
}
