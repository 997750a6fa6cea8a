/*
 * Exercises Settings loading and saving against the real current-user registry, an APPDATA
 * variable redirected into a temporary folder, and the file system. The constructor snapshots the
 * two registry keys, whether their parent key existed, and the log4net root appenders. Dispose
 * puts all of these back before removing the folders and static state. NewProcess clears the
 * cached values that a fresh start would not have, so one test can play several program starts in
 * turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DrariRen.DraveVo.MiddleLayer.Common;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    public class SettingsTests : IDisposable
    {
        private const string ControllerKey = @"SOFTWARE\DrariRen\Sign Controller";
        private const string SettingsKey = @"SOFTWARE\DrariRen\Settings";
        private readonly StaticState m_State = new StaticState(typeof(Settings), typeof(Utilities));
        private readonly TestFolders m_Folders = new TestFolders();
        /// <summary>
        /// The caller's APPDATA, set back in Dispose.
        /// </summary>
        private readonly string m_AppDataBefore = Environment.GetEnvironmentVariable("APPDATA");
        private readonly string m_AppData;
        /// <summary>
        /// Value names and data of each of the two keys before the test, keyed by key path.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, object>> m_Registry = new Dictionary<string, Dictionary<string, object>>();
        private readonly bool m_HadRegistryKey;
        private readonly List<IAppender> m_Appenders;
        /// <summary>
        /// log4net's Configured flag before the test, restored in Dispose.
        /// </summary>
        private readonly bool m_LogConfigured;

        public SettingsTests()
        {
            // The redirected APPDATA lives inside the test folder, so default paths derived from
            // it land there.
            m_AppData = m_Folders.Root + "AppData";
            Environment.SetEnvironmentVariable("APPDATA", m_AppData);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DrariRen"))
            {
                m_HadRegistryKey = key != null;
            }
            foreach (string name in new[] { ControllerKey, SettingsKey })
            {
                m_Registry[name] = new Dictionary<string, object>();
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(name))
                {
                    if (key != null)
                        foreach (string value in key.GetValueNames())
                            m_Registry[name][value] = key.GetValue(value);
                }
            }
            Hierarchy log = (Hierarchy)log4net.LogManager.GetRepository();
            m_Appenders = new List<IAppender>(log.Root.Appenders.ToArray());
            m_LogConfigured = log.Configured;
        }

        public void Dispose()
        {
            Hierarchy log = (Hierarchy)log4net.LogManager.GetRepository();
            // Appenders added while loading settings are removed and closed; those present before
            // the test stay.
            foreach (IAppender appender in log.Root.Appenders.ToArray())
            {
                if (!m_Appenders.Contains(appender))
                {
                    log.Root.RemoveAppender(appender);
                    appender.Close();
                }
            }
            log.Configured = m_LogConfigured;
            if (!m_HadRegistryKey)
            {
                // The parent key did not exist before the test, so its whole tree is removed.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\DrariRen", false);
            }
            else
            {
                foreach (KeyValuePair<string, Dictionary<string, object>> saved in m_Registry)
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(saved.Key))
                    {
                        // Values the test created are deleted, then the saved values are written
                        // back.
                        foreach (string value in key.GetValueNames())
                            if (!saved.Value.ContainsKey(value)) key.DeleteValue(value);
                        foreach (KeyValuePair<string, object> value in saved.Value)
                            key.SetValue(value.Key, value.Value);
                    }
            }
            Environment.SetEnvironmentVariable("APPDATA", m_AppDataBefore);
            m_Folders.Dispose();
            m_State.Dispose();
        }

        private static void NewProcess()
        {
            // Drops the loaded settings document and the edition-loaded flag, and zeroes values
            // that the load fills in, so the next LoadSettings starts as it would in a new
            // process.
            StaticState.Set(typeof(Settings), "settingsXMLDoc", null);
            StaticState.Set(typeof(Settings.Machine), "_EditionLoaded", false);
            Settings.Machine.SerialNumber = null;
            Settings.Server.ConnectionBufferBytes = 0;
        }

        [Fact]
        public void SettingsAreSavedToAndLoadedFromSignControllerConfig()
        {
            // Edition 1 maps to Desktop. The reboot time is stored as text and parsed on load.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ControllerKey, "Edition", "1");
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ControllerKey, "Serialno", "SN-1");
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ControllerKey, "RebootTime", "2030-03-05 02:30:00");
            Registry.SetValue(@"HKEY_CURRENT_USER\" + SettingsKey, "ExternalID", "EXT-1");
            Registry.SetValue(@"HKEY_CURRENT_USER\" + SettingsKey, "ActivationCode", "ACT-1");
            NewProcess();

            // no SignController.config yet: the desktop edition's defaults under %APPDATA%
            Assert.True(Settings.LoadSettings(typeof(Settings)));

            Assert.False(Settings.UserSettingsLoaded);
            Assert.Equal(DravevoClientEdition.Desktop, Settings.Machine.Edition);
            // The Desktop defaults resolve under the redirected APPDATA, using backslash paths.
            Assert.Equal(m_AppData + @"\Dravevo\Media\", Settings.FileSystem.MediaDirectory);
            Assert.True(Directory.Exists(Settings.FileSystem.ConfigTempDirectory));
            Assert.True(Directory.Exists(Settings.FileSystem.ImpressionLogDirectory));
            Assert.Equal("SN-1", Settings.Machine.SerialNumber);
            Assert.Equal(new DateTime(2030, 3, 5, 2, 30, 0), Settings.Machine.RebootTime);
            Assert.Equal("EXT-1", Settings.Machine.ExternalID);
            Assert.Equal("ACT-1", Settings.Machine.ActivationCode);
            Assert.Equal("login.displaycloud.example", Settings.Server.DraveVoServerAddress);
            // The load sets the connection buffer to 4 * 1024 * 1024 = 4,194,304 bytes after
            // NewProcess zeroed it.
            Assert.Equal(4 * 1024 * 1024, Settings.Server.ConnectionBufferBytes);

            Settings.Server.DraveVoServerAddress = "127.0.0.1:8080";
            Settings.DialUp.Modem.ModemAssemblyName = "DrariRen.DraveVo.Ras.dll";
            // Validate writes SignController.config under APPDATA, as the file read next shows.
            Settings.Validate();

            XmlDocument saved = new XmlDocument();
            saved.Load(m_AppData + "/Dravevo/SignController/SignController.config");
            Assert.Equal("127.0.0.1:8080", saved.SelectSingleNode("Settings/Server/IPAddress").InnerText);
            // The saved media path keeps %APPDATA% unexpanded, while the value in memory was
            // expanded.
            Assert.Equal(@"%APPDATA%\Dravevo\Media\", saved.SelectSingleNode("Settings/FileSystem/MediaDirectory").InnerText);
            // The modem assembly name set above is saved under the MiddleLayer name instead.
            Assert.Equal("DrariRen.DraveVo.MiddleLayer.Ras.dll", saved.SelectSingleNode("Settings/DialUp/Modem/ModemAssemblyName").InnerText);
            // The serial number comes from the registry and is not written to the file.
            Assert.Null(saved.SelectSingleNode("Settings/Machine/SerialNumber"));

            // the next start reads the file
            NewProcess();
            // Changed before loading to prove that the load overwrites it from the file.
            Settings.Server.DraveVoServerAddress = "changed";
            Settings.LoadSettings(typeof(Settings));
            Assert.True(Settings.UserSettingsLoaded);
            Assert.Equal("127.0.0.1:8080", Settings.Server.DraveVoServerAddress);
            Assert.Equal("SN-1", Settings.Machine.SerialNumber);

            // a change is saved over the existing file
            Settings.Server.DraveVoServerAddress = "127.0.0.1:9090";
            Assert.True(Settings.SaveSettings());
            saved.Load(m_AppData + "/Dravevo/SignController/SignController.config");
            Assert.Equal("127.0.0.1:9090", saved.SelectSingleNode("Settings/Server/IPAddress").InnerText);
        }

        [Fact]
        public void LiteEditionReadsTheDeviceConfig()
        {
            // Edition 3 maps to Lite, which takes its machine values from device.config.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ControllerKey, "Edition", "3");
            NewProcess();
            m_Folders.Write("device.config", "<Device><SerialNo>SN-3</SerialNo><TimeZone>Test Zone</TimeZone><RebootTime>2030-03-05 02:30:00</RebootTime></Device>");
            string directory = Environment.CurrentDirectory;
            // The working directory is switched to the folder holding device.config and restored
            // in finally, even if the load throws.
            Environment.CurrentDirectory = m_Folders.Root;
            try
            {
                // no install folder in the registry: device.config is found in the working directory
                Settings.LoadSettings(typeof(Settings));
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }

            Assert.Equal(DravevoClientEdition.Lite, Settings.Machine.Edition);
            Assert.Equal("SN-3", Settings.Machine.SerialNumber);
            Assert.Equal("Test Zone", Settings.Machine.TimeZone);
            Assert.Equal(new DateTime(2030, 3, 5, 2, 30, 0), Settings.Machine.RebootTime);
        }

        [Fact]
        public void MachineSettingsAreSavedToTheRegistry()
        {
            NewProcess();
            // A non-numeric edition reads back as Display.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ControllerKey, "Edition", "x");
            Assert.Equal(DravevoClientEdition.Display, Settings.Machine.Edition);
            Settings.Machine.Edition = DravevoClientEdition.ScreenSaver;
            Settings.Machine.SerialNumber = "SN-2";
            Settings.Machine.TimeZone = "Test Zone";
            Settings.Machine.RebootTime = new DateTime(2030, 3, 5, 3, 15, 0);
            Settings.Machine.ActivationCode = "ACT-2";

            Assert.True(Settings.SaveMachineSettings());

            Assert.Equal("SN-2", RegistryHelper.GetUserValue(ControllerKey, "Serialno", ""));
            // ScreenSaver is stored as 2.
            Assert.Equal("2", RegistryHelper.GetUserValue(ControllerKey, "Edition", ""));
            Assert.Equal("Test Zone", RegistryHelper.GetUserValue(ControllerKey, "TimeZone", ""));
            // The reboot time is compared after a parse round trip because the registry holds it
            // as text.
            Assert.Equal(Settings.Machine.RebootTime, DateTime.Parse(RegistryHelper.GetUserValue(ControllerKey, "RebootTime", "")));
            // The activation code goes to the Settings key; the other machine values go to the
            // Sign Controller key.
            Assert.Equal("ACT-2", RegistryHelper.GetUserValue(SettingsKey, "ActivationCode", ""));
        }
    }
}
