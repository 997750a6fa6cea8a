/*
 * Runs the device utility plug-in through Utilities.Instance and HardwareController and checks
 * what it does against the lines it writes to a log file, the registry, the fonts folder and the
 * Linux /proc and /sys files. Each test gets fresh folders and a saved copy of the statics of
 * Utilities, HardwareController and Settings. The constructor then clears both singletons and
 * resets the utility settings to their defaults. Dispose undoes everything in reverse: log
 * captures and font installs first, then the environment variable and folders, and the saved
 * statics last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DrariRen.DraveVo.MiddleLayer.Common;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// The device utility plug-in XPUtilities as Utilities.Instance loads it, with the Windows calls
    /// answered by the stand-ins of stubs/xputilities (their lines land in StubLog).
    /// </summary>
    public class XPUtilitiesTests : IDisposable
    {
        /// <summary>
        /// Built before the constructor body changes any static, so Dispose puts back the values an
        /// earlier test left, including the two singletons cleared below.
        /// </summary>
        private readonly StaticState state = new StaticState(typeof(Utilities), typeof(HardwareController), typeof(Settings));
        private readonly TestFolders folders = new TestFolders();
        private readonly List<Action> cleanUps = new List<Action>();
        private readonly string stubLog;

        public XPUtilitiesTests()
        {
            // The log file sits inside the test's folder tree, so deleting the folders removes it
            // and no test reads another test's lines.
            stubLog = folders.Root + "stubs.log";
            Environment.SetEnvironmentVariable("XPUTILITIES_STUB_LOG", stubLog);
            // Clearing both cached instances makes each test's first use of Utilities.Instance or
            // HardwareController start from null, with the plug-in name set below.
            StaticState.Set(typeof(Utilities), "m_Utilities", null);
            StaticState.Set(typeof(HardwareController), "m_Instance", null);
            // The plug-in named as Settings.LoadSettings names it when the settings file has none.
            foreach (FieldInfo setting in typeof(Settings.Utilities).GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                // Indexing [0] requires every public static field of Settings.Utilities to carry a
                // SettingAttribute; a field without one throws here and fails every test.
                setting.SetValue(null, ((SettingAttribute)setting.GetCustomAttributes(typeof(SettingAttribute), false)[0]).DefaultValue);
            }
        }

        public void Dispose()
        {
            // Clean-ups run in the order they were added, while the folders and changed statics
            // still exist.
            cleanUps.ForEach(a => a());
            Environment.SetEnvironmentVariable("XPUTILITIES_STUB_LOG", null);
            folders.Dispose();
            // Last, so the singletons and settings return to their saved values only after
            // everything that might use them is done.
            state.Dispose();
        }

        private string StubLog
        {
            // A test that caused no logged call reads an empty string rather than failing on a
            // missing file.
            get { return File.Exists(stubLog) ? File.ReadAllText(stubLog) : string.Empty; }
        }

        /// <summary>Collects what the named class logs until the test ends.</summary>
        private MemoryAppender Capture(Type loggingClass)
        {
            MemoryAppender appender = new MemoryAppender();
            Logger logger = (Logger)log4net.LogManager.GetLogger(loggingClass).Logger;
            Level level = logger.Level;
            // The logger's level and the hierarchy's Configured flag are saved so the clean-up can
            // restore exactly what was there before.
            bool configured = logger.Hierarchy.Configured;
            logger.Level = Level.All;
            logger.AddAppender(appender);
            // An unconfigured log4net hierarchy treats every level as disabled, so without this
            // flag no event would reach the appender even at Level.All.
            logger.Hierarchy.Configured = true;
            cleanUps.Add(() => { logger.RemoveAppender(appender); logger.Level = level; logger.Hierarchy.Configured = configured; });
            return appender;
        }

        [Fact]
        public void ExternalIdIsTheHardwareIdWhenTheRegistryHoldsNone()
        {
            Assert.Equal("", RegistryHelper.GetUserValue("SOFTWARE\\DrariRen\\Settings", "ExternalID", ""));
            Settings.Machine.ExternalID = null;

            // LoadMachineSettings is private, so it is called by reflection with no arguments.
            typeof(Settings).GetMethod("LoadMachineSettings", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

            // A network adapter's physical address of this machine.
            string[] addresses = Directory.GetDirectories("/sys/class/net")
                .Select(d => File.ReadAllText(d + "/address").Trim().Replace(":", "").ToUpperInvariant()).ToArray();
            // Each address is read from /sys/class/net and normalised as the loader is expected to
            // give it, e.g. aa:bb:cc:dd:ee:ff becomes AABBCCDDEEFF.
            Assert.Contains(Settings.Machine.ExternalID, addresses);
            Assert.NotEqual("000000000000", Settings.Machine.ExternalID);
        }

        [Fact]
        public void SetLocalTimeHandsTheTimeToKernel32AndGivesBackItsAnswer()
        {
            Assert.True(Utilities.Instance.SetLocalTime(new DateTime(2027, 3, 4, 5, 6, 7, 890)));
            // The expected line carries milliseconds, so it also checks that the 890 ms reach the
            // call.
            Assert.Contains("kernel32 SetLocalTime 2027-03-04 05:06:07.890", StubLog);
        }

        [Fact]
        public void ResetAsksForAForcedRestartWithTheShutdownPrivilegeEnabled()
        {
            Utilities.Instance.Reset();

            string log = StubLog;
            Assert.Contains("advapi32 AdjustTokenPrivileges SeShutdownPrivilege enabled", log);
            Assert.Contains("user32 ExitWindowsEx flags 0x6 (reboot, forced)", log);
            // The privilege must be enabled before the restart is asked for, so the first index
            // must be smaller.
            Assert.True(log.IndexOf("AdjustTokenPrivileges") < log.IndexOf("ExitWindowsEx"));
        }

        [Fact]
        public void InstallFontCopiesTheFileToTheFontsFolderLoadsAndRegistersIt()
        {
            string name = "xputilities-test-" + Guid.NewGuid().ToString("N") + ".ttf";
            folders.Write("Media/Font/" + name, "\0\u0001\0\0 a TrueType header");
            string fontsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            string installed = Path.Combine(fontsFolder, name);
            const string fontsKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";
            // Whatever the install creates is taken away again: the file, a new fonts folder, the
            // registry value or the first key it had to create.
            bool folderExisted = Directory.Exists(fontsFolder);
            string[] parts = fontsKey.Split('\\');
            // Finds the shortest prefix of the key path that is missing under HKLM, trying
            // SOFTWARE, then SOFTWARE\Microsoft and so on. It gives null when the whole path
            // already exists. It is computed before the install, so it names what the install will
            // have to create.
            string createdKey = Enumerable.Range(1, parts.Length).Select(n => string.Join("\\", parts, 0, n))
                .FirstOrDefault(k => { using (RegistryKey key = Registry.LocalMachine.OpenSubKey(k)) return key == null; });
            cleanUps.Add(() =>
            {
                File.Delete(installed);
                // The folder is removed only when it did not exist before the test.
                if (!folderExisted && Directory.Exists(fontsFolder)) Directory.Delete(fontsFolder);
                // Deleting the first missing key's tree removes every key the install created;
                // otherwise only the test's value is taken out of the existing key.
                if (createdKey != null) Registry.LocalMachine.DeleteSubKeyTree(createdKey, false);
                else using (RegistryKey fonts = Registry.LocalMachine.OpenSubKey(fontsKey, true)) fonts.DeleteValue("XPUtilities Test (TrueType)", false);
            });

            string fileName = string.Empty;
            // fileName comes back as the name the font got in the fonts folder.
            Assert.True(Utilities.Instance.InstallFont(Settings.FileSystem.FontDirectory + name, "XPUtilities Test (TrueType)", ref fileName));

            Assert.Equal(name, fileName);
            Assert.True(File.Exists(installed));
            Assert.Contains("gdi32 AddFontResourceW " + installed + ": 1 font(s)", StubLog);
            using (RegistryKey fonts = Registry.LocalMachine.OpenSubKey(fontsKey))
            {
                Assert.Equal(name, fonts.GetValue("XPUtilities Test (TrueType)"));
            }
        }

        [Fact]
        public void SystemInformationIsGatheredFromThisMachinesMemoryDrivesScreensAndSoftware()
        {
            SystemInformation info = Utilities.Instance.GetSystemInformation();

            string memTotal = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
            // /proc/meminfo gives MemTotal in kB, e.g. "MemTotal: 16318712 kB" gives field
            // 16318712, times 1024 bytes. The plug-in reports TotalBytes as a string.
            Assert.Equal(long.Parse(memTotal.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024, long.Parse(info.Hardware.Memory.TotalBytes));
            Assert.Contains(info.Hardware.Drives, d => d.Name == "/" && d.TotalBytes > 0 && d.AvailableBytes > 0);
            Assert.NotEmpty(info.Hardware.GraphicsControllers);
            Assert.All(info.Hardware.GraphicsControllers, g => Assert.True(int.Parse(g.ResolutionX) > 0 && int.Parse(g.ResolutionY) > 0));
            Assert.Equal(Environment.OSVersion.Version.ToString(), info.Software.OperatingSystem.Version);
            Assert.Equal(Environment.Version.ToString(), info.Software.DotNetFramework.Version);
        }

        [Fact]
        public void DisplayCommandsGoThroughThePlugInToTheMdcControllerAndTheDisplay()
        {
            // The display shows MagicNet (where PIP is offered) at volume 10.
            using (MdcProgram program = new MdcProgram("power=1 source=0x20 volume=10 pip=0"))
            {
                Assert.True(HardwareController.ScreenOff());
                Assert.StartsWith("power=0 ", program.Display);
                Assert.True(HardwareController.ScreenOn());
                Assert.StartsWith("power=1 ", program.Display);

                // PIP is asked for only after the wrapper has stored the reported source, polled
                // for up to 10000 ms.
                Assert.True(SignControllerFixture.WaitFor(() => program.Wrapper.CurrentSource == 0x20, 10000), "source report not stored");
                Assert.True(HardwareController.PIPOn(100, 300, 640, 480, Source.HDMI));
                Assert.Contains(" pip=1 pip_x=100 pip_y=300 pip_w=640 pip_h=480 pip_source=0x21", program.Display);
                Assert.True(HardwareController.PIPOff());
                Assert.Contains(" pip=0", program.Display);

                Assert.True(HardwareController.SetVolume(30));
                Assert.Contains(" volume=30 ", program.Display);
                Assert.True(HardwareController.SwitchInput(Source.HDMI));
                Assert.Contains(" source=0x21 volume=0 ", program.Display);
            }
        }

        [Fact]
        public void MissingPlugInFileGivesNullAndIsLogged()
        {
            MemoryAppender log = Capture(typeof(Utilities));
            Settings.Utilities.DeviceUtilityAssemblyName = "NoSuchUtilities.dll";

            // The name is set after the constructor reset the defaults, and Instance was cleared
            // there, so this access tries to load the missing file.
            Assert.Null(Utilities.Instance);
            Assert.Contains(log.GetEvents(), e => e.RenderedMessage.Contains("NoSuchUtilities.dll is not in the application directory"));
        }

        [Fact]
        public void FacadeGivesUpAfterItsRetriesWhenTheMdcControllerIsNotRunning()
        {
            MemoryAppender log = Capture(typeof(HardwareController));
            // A thread of its own name: Mono names every pool thread alike, and workers of earlier tests may still log through the facade.
            string thread = "FacadeGivesUp";
            bool screenOn = true;
            // The call runs on a thread named here and is joined, so counting events by thread
            // name ignores errors logged by other threads.
            System.Threading.Thread call = new System.Threading.Thread(() => screenOn = HardwareController.ScreenOn()) { Name = thread };
            call.Start();
            call.Join();

            Assert.False(screenOn);
            // Ten error events from this thread are expected before ScreenOn gives up and returns
            // false.
            Assert.Equal(10, log.GetEvents().Count(e => e.Level == Level.Error && e.ThreadName == thread));
        }
    }
}
