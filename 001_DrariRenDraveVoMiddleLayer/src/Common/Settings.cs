using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Imaging;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class Settings
    {
        #region Nested Classes

        /// <summary>
        /// The application settings. Setting explicitly should not overwrite system settings.
        /// </summary>
        public class Application
        {
            /// <summary>
            /// Get the Application Type.
            /// </summary>
            [Setting("", "", IsSystemSetting = true)]
            public static ApplicationType Type;

            /// <summary>
            /// Get the application directoy from the executing assembly.
            /// </summary>
            public static string Directory
            {
                get
                {
                    // The folder is that of this library's module, which is not always the host
                    // executable's folder.
                    return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                }
            }
        }

        /// <summary>
        /// Machine settings (windows registry)
        /// </summary>
        public class Machine
        {
            [Setting("", "Machine/SerialNumber", IsSystemSetting = true)]
            public static string SerialNumber;

            [Setting("true", "Machine/RebootEnabled")]
            public static bool RebootEnabled;

            [Setting("", "Machine/RebootTime", IsSystemSetting = true)]
            public static DateTime RebootTime;

            [Setting("", "Machine/Timezone", IsSystemSetting = true)]
            public static string TimeZone;
            
            [Setting("-1", "Machine/Edition", IsSystemSetting = true)]
            protected static Int32 _Edition;

            private static bool _EditionLoaded;
            public static DravevoClientEdition Edition
            {
                get
                {
                    // The registry is read only once per process. If the read throws, the flag
                    // stays false and the next get tries again, while _Edition keeps its attribute
                    // default until then.
                    if (!_EditionLoaded)
                    {
                        try
                        {
                            String value = RegistryHelper.GetUserValue("SOFTWARE\\DrariRen\\Sign Controller", "Edition", "0");
                            // A value that does not parse falls back to 0, so a corrupt registry
                            // entry maps to whatever edition 0 is.
                            if(!Int32.TryParse(value, out _Edition))
                                _Edition = 0;
                            _EditionLoaded = true;
                        }
                        catch(Exception)
                        {
                        }
                    }

                    DravevoClientEdition ret = DravevoClientEdition.Display;
                    try
                    {
                        if (Environment.OSVersion.Platform == PlatformID.WinCE)
                        {
                            ret = DravevoClientEdition.Lite;
                        }
                        else
                        {
                            // A cast from an int never throws, so an unknown number passes through
                            // as an undefined enum value.
                            ret = (DravevoClientEdition)_Edition;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return ret;
                }
                set
                {
                    try
                    {
                        _Edition = (Int32)value;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            [Setting("", "Machine/ExternalID", IsSystemSetting = true)]
            public static string ExternalID;

            [Setting("", "Machine/ActivationCode", IsSystemSetting = true)]
            public static string ActivationCode;
        }

        /// <summary>
        /// The server settings (Registry)
        /// </summary>
        public class Server
        {
            /// <summary>
            /// The address of the signage server.
            /// Leave out paths and any trailing "/"
            /// </summary>
            [Setting("login.displaycloud.example", "Server/IPAddress")]
            public static string DraveVoServerAddress;

            /// <summary>
            /// Four megabytes, given as 4 * 1024 * 1024 bytes. With no XPath it is never read from
            /// the file, so the attribute default is its only source.
            /// </summary>
            [Setting("4194304", "")]
            public static int ConnectionBufferBytes;
        }

        /// <summary>
        /// The modem settings
        /// </summary>
        public class DialUp
        {
            /// <summary>
            /// DialUp number
            /// </summary>
            [Setting("", "DialUp/Number")]
            public static string Number;

            /// <summary>
            /// UserName
            /// </summary>
            [Setting("", "DialUp/UserName")]
            public static string UserName;

            /// <summary>
            /// Password
            /// </summary>
            [Setting("", "DialUp/Password")]
            public static string Password;

            /// <summary>
            /// Name of the phonebook entry to use
            /// </summary>
            [Setting("", "DialUp/PhoneBookEntryName")]
            public static string PhoneBookEntryName;

            /// <summary>
            /// Modem Settings.
            /// </summary>
            public class Modem
            {
                /// <summary>
                /// Assembly with implementation of IDevice Connection interface
                /// </summary>
                [Setting("DrariRen.DraveVo.MiddleLayer.Ras.dll", "DialUp/Modem/ModemAssemblyName")]
                public static string ModemAssemblyName;

                /// <summary>
                /// The class that implements the IDeviceConnection interface for modems
                /// </summary>
                [Setting("DrariRen.DraveVo.MiddleLayer.Ras.RasConnection", "DialUp/Modem/ModemAssemblyClassName")]
                public static string ModemAssemblyClassName;

                /// <summary>
                /// RAS Device Name
                /// </summary>
                [Setting("", "DialUp/Modem/DeviceName")]
                public static string DeviceName;

                /// <summary>
                /// RAS Port Name
                /// </summary>
                [Setting("", "DialUp/Modem/PortName")]
                public static string PortName;

                /// <summary>
                /// RAS Modem Baud rate
                /// </summary>
                [Setting("", "DialUp/Modem/BaudRate")]
                public static string BaudRate;

                /// <summary>
                /// RAS Modem Parity
                /// </summary>
                [Setting("", "DialUp/Modem/Parity")]
                public static string Parity;

                /// <summary>
                /// RAS Modem Data bits
                /// </summary>
                [Setting("", "DialUp/Modem/DataBits")]
                public static string DataBits;
            }
        }

        /// <summary>
        /// The filesystem setttings
        /// </summary>
        public class FileSystem
        {
            
            [Setting("\\Program Files\\Dravevo\\Media\\", "FileSystem/MediaDirectory", SafeDefaultValue = "%APPDATA%\\Dravevo\\Media\\")]
            protected static String _MediaDirectory;

            [Setting("\\Program Files\\Dravevo\\Temp\\", "FileSystem/TempDirectory", SafeDefaultValue = "%APPDATA%\\Dravevo\\Temp\\")]
            protected static String _TempDirectory;

            [Setting("\\Program Files\\Dravevo\\Config\\", "FileSystem/ConfigurationDirectory", SafeDefaultValue = "%APPDATA%\\Dravevo\\Playlists\\")]
            protected static String _ConfigDirectory;

            [Setting("\\Program Files\\Dravevo\\Logs\\", "FileSystem/LogDirectory", SafeDefaultValue = "%APPDATA%\\Dravevo\\Logs\\")]
            protected static String _LogDirectory;

            protected static String _SignControllerConfig;

            protected static String _SignControllerConfigDirectory;
            
            public static String SignControllerConfig
            {
                get
                {
                    return String.Format("{0}SignController.config", SignControllerConfigDirectory);
                }
            }

            public static String SignControllerConfigDirectory
            {
                get
                {
                    return Environment.ExpandEnvironmentVariables("%APPDATA%" + @"\Dravevo\SignController\");
                }
            }

            /// <summary>
            /// The dravevo installation directory. (Note the application must be installed with dravevo)
            /// </summary>
            public static String InstallationDirectory
            {
                get
                {
                    String value = String.Empty;
                    // Only the Sign Controller records an install folder. MediaPlayer and other
                    // types return an empty string.
                    switch (Application.Type)
                    {
                        case ApplicationType.SignController:
                             // A missing key gives null, not empty, so callers that concatenate
                             // get just the file name.
                             value = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DrariRen\\Sign Controller", "InstallFolder", "") as System.String;
                            break;
                        case ApplicationType.MediaPlayer:
                            break;
                    }
                    return value;
                }
            }

            /// <summary>
            /// The directory where all media is stored. Be sure to include the trailing "\" such as C:\MediaDirectory\
            /// </summary>
            public static String MediaDirectory 
            {
                get
                {
                    // The trailing backslash is appended to the stored field itself, so later
                    // saves persist the normalized form. An empty string has LastIndexOf of -1 and
                    // Length-1 of -1, so it gets no separator.
                    if (_MediaDirectory.LastIndexOf('\\') != (_MediaDirectory.Length - 1))
                        _MediaDirectory += '\\';

                    // Variables are expanded on every read, while the stored value keeps any %VAR%
                    // tokens.
                    return Environment.ExpandEnvironmentVariables(_MediaDirectory);
                }

                set
                {
                    _MediaDirectory = value;
                }
            }

            /// <summary>
            /// The directory where temporary media is stored. Be sure to include the trailing "\" such as C:\MediaDirectory\
            /// </summary>
            public static String TempDirectory 
            {
                get
                {
                    if (_TempDirectory.LastIndexOf('\\') != (_TempDirectory.Length - 1))
                        _TempDirectory += '\\';

                    return Environment.ExpandEnvironmentVariables(_TempDirectory);
                }
                set
                {
                    _TempDirectory = value;
                }
            }
            
            /// <summary>
            /// The directory where configuration and playlist data is stored. Be sure to include the trailing "\" such as C:\ConfigurationDirectory\
            /// </summary>
            public static String ConfigDirectory 
            {
                get
                {
                    if (_ConfigDirectory.LastIndexOf('\\') != (_ConfigDirectory.Length - 1))
                        _ConfigDirectory += '\\';

                    return Environment.ExpandEnvironmentVariables(_ConfigDirectory);
                }
                set
                {
                    _ConfigDirectory = value;
                }
            }

            /// <summary>
            /// The directory where log files are stored. Be sure to include the trailing "\" such as C:\LogDirectory\
            /// </summary>
            public static String LogDirectory
            {
                get
                {
                    if (_LogDirectory.LastIndexOf('\\') != (_LogDirectory.Length - 1))
                        _LogDirectory += '\\';
                    return Environment.ExpandEnvironmentVariables(_LogDirectory);
                }
                set
                {
                    _LogDirectory = value;
                }
            }
            
            /// <summary>
            /// The directory where temporary configuration and playlist data is stored. Be sure to include the trailing "\" such as C:\TempConfigurationDirectory\
            /// </summary>
            public static String ConfigTempDirectory
            {
                get
                {
                    // This relies on ConfigDirectory always ending in "\" for the result to be a
                    // subfolder.
                    return ConfigDirectory + "Temp\\";
                }
            }

            public static String ImpressionLogDirectory
            {
                get
                {

                    return LogDirectory + "Impression\\";
                }
            }

            public static String ConnectionLogDirectory
            {
                get
                {
                    return LogDirectory + "Connection\\";
                }
            }

            public static String UpgradeDirectory
            {
                get
                {
                    return Environment.ExpandEnvironmentVariables(@"%APPDATA%\dravevo\Upgrade");
                }
            }

            public static String FontDirectory
            {
                get
                {
                    return MediaDirectory + "Font\\";
                }
            }

            public static String WidgetDirectory
            {
                get
                {
                    return MediaDirectory + "Widgets\\";
                }
            }
        }

        /// <summary>
        /// The utilities assembly settings
        /// </summary>
        public class Utilities
        {
            /// <summary>
            /// Utility assembly name
            /// </summary>
            [Setting("XPUtilities.dll", "Utilities/DeviceUtilityAssemblyName")]
            public static string DeviceUtilityAssemblyName;

            /// <summary>
            /// The Utility Class Name
            /// </summary>
            [Setting("DrariRen.Utilities.XPUtilities", "Utilities/DevideUtilityClassName")]
            public static string DevideUtilityClassName;
        }
        #endregion

        private static System.Type m_SettingsType;
        private static bool m_SettingsLoaded = false;
        private static XmlDocument settingsXMLDoc;
        private static string m_SettingsConfigFilePath;
        private static XmlElement settingsElement = null;

        public static string PlayerConfigurationFileName = "config.xml";
        public static string DefaultPlayListName = "default.xml";
        public static string DefaultLayoutName = "default";
        public static string DefaultTickerPlayListName = "default_ticker.xml";
        public static string WidgetManifestName = "widget.xml";
        /// <summary>
        /// This content only gets displayed if the unit is not activated.
        /// </summary>
        public static string ActivationContentName = "ActivationContent.jpg";
        /// <summary>
        /// Flag to indicate if a successfull connection to the server has been made and the server time is known.
        /// </summary>
        public static bool HaveServerTime;

        /// <summary>
        /// Constructor
        /// </summary>
        protected Settings() 
        {}

        /// <summary>
        /// Gets whethere the settings have been succesfully loaded from the database.
        /// </summary>
        public static bool SettingsLoaded
        {
            get
            {
                return m_SettingsLoaded;
            }
            set
            {
                m_SettingsLoaded = value;   
            }
        }

        /// <summary>
        /// Load the settings from the configuration file, or create a new config file if no existing file 
        /// can be found. The settingsType parameter must be a single class, which can be an instan of 
        /// Settings or a derivation of Settings.
        /// </summary>
        /// <param name="settingsType">The type of the settings, i.e. typeof(Settings)</param>
        /// <returns>True if the settings were loaded successfully, otherwise false if an exception 
        /// occurred.</returns>
        public static bool LoadSettings(Type settingsType)
        {
            // The order matters. Settings from the file are applied first, then machine values,
            // then directory creation, and log4net last, because the log path depends on the
            // loaded LogDirectory.
            m_SettingsType = settingsType;
            List<Type> settingsClasses = GetSettingsClasses(m_SettingsType);
            foreach(Type type in settingsClasses)
            {
                SetSettingValue(type);
            }

            LoadMachineSettings();

            //Check if there is a files directory structure to support the application.
            CheckDirectoryStructure();
            //Configure Log4Net
            ConfigureLog4Net(Settings.Application.Type.ToString() + ".log");
            // This always returns true, because failures in the steps above are swallowed or
            // thrown as exceptions rather than reported.
            return true;
        }


        /// <summary>
        /// Save the settings back to the settings file
        /// </summary>
        public static bool SaveSettings()
        {
            
            // This must run before the null check below, so an existing file is edited rather than
            // replaced by an empty skeleton.
            if (settingsXMLDoc == null)
                LoadSettingsDataFile();

            // Check if user has configuration file if not create new
            if (settingsXMLDoc == null)
            {
                // Building the skeleton requires m_SettingsType, so LoadSettings must have run
                // first.
                BuildSignControllerConfigFile(m_SettingsType);
            }

            List<Type> settingsClasses = GetSettingsClasses(m_SettingsType);
            
            foreach (Type type in settingsClasses)
            {
                SetPersistetedSettingValue(type);
            }

            // The directory is made before the Save call, because XmlDocument.Save fails if the
            // folder is missing.
            CheckDirectory(Path.GetDirectoryName(m_SettingsConfigFilePath));

            settingsXMLDoc.Save(m_SettingsConfigFilePath);
            return true;
        }

        /// <summary>
        /// Reads the settings type meta data and
        /// creates an XML doc containing XML nodes
        /// that can be used to manage the application
        /// settings.
        /// 
        /// Only used for the userSigncontroller.config
        /// </summary>
        /// <param name="type">type of type: Settings</param>
        private static void BuildSignControllerConfigFile(Type type)
        {
            if (settingsXMLDoc == null)
            {
                settingsXMLDoc = new XmlDocument();
                settingsElement = settingsXMLDoc.CreateElement("Settings");
                settingsXMLDoc.AppendChild(settingsElement);
            }

            ConstructorInfo constructor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, Type.DefaultBinder, new Type[] { }, new ParameterModifier[] { });
            Object instance = constructor.Invoke(new object[] { });

            FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);

            foreach (FieldInfo field in fields)
            {
                object[] attributes = field.GetCustomAttributes(typeof(SettingAttribute), false);
                if (attributes.Length > 0)
                {
                    SettingAttribute attribute = (SettingAttribute)attributes[0];

                    // System settings and settings without an XPath never get a node in the file.
                    // Only user-editable options are persisted.
                    if (!attribute.IsSystemSetting && attribute.ConfigFileXPath != string.Empty)
                    {
                        // Each path segment becomes one nested element. For example,
                        // "DialUp/Modem/BaudRate" builds DialUp, then Modem under it, then
                        // BaudRate.
                        string[] xPathNodes = attribute.ConfigFileXPath.Split(new char[] { '/' });
                        string xPathNode = string.Empty;
                        XmlNode parentNode = settingsElement;
                        bool firstNode = true;
                        foreach (string section in xPathNodes)
                        {
                            if (!firstNode)
                                xPathNode += "/";

                            firstNode = false;
                            xPathNode += section;
                            // The lookup is relative to the Settings root, so shared prefixes such
                            // as "DialUp/Modem" are created once and then reused by later fields.
                            XmlNode node = settingsElement.SelectSingleNode(xPathNode);
                            if (node == null)
                            {
                                node = settingsXMLDoc.CreateElement(section);
                                parentNode.AppendChild(node);
                            }
                            parentNode = node;
                        }
                    }
                }
            }

            Type[] nestedTypes = type.GetNestedTypes(BindingFlags.Public);
            if (nestedTypes.Length > 0)
            {
                foreach (Type nestedType in nestedTypes)
                {
                    BuildSignControllerConfigFile(nestedType);
                }
            }
        }

        /// <summary>
        /// Reads the settings type meta data to
        /// get the Xpath notation, then sets the relevent
        /// XML node value of the User signcontroller.config
        /// file. The XML structure of the config file is built by the
        /// BuildSignControllerConfigFile method. 
        /// 
        /// This method is only called on the user settings class
        /// For all xml nodes that have an XPath notation.
        /// 
        /// </summary>
        /// <param name="type">type of type: Settings</param>
        private static void SetPersistetedSettingValue(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, Type.DefaultBinder, new Type[] { }, new ParameterModifier[] { });
            Object instance = constructor.Invoke(new object[] { });

            FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);

            foreach (FieldInfo field in fields)
            {
                object[] attributes = field.GetCustomAttributes(typeof(SettingAttribute), false);
                if (attributes.Length > 0)
                {
                    SettingAttribute attribute = (SettingAttribute)attributes[0];

                    if (!attribute.IsSystemSetting && attribute.ConfigFileXPath != string.Empty)
                    {
                        // A missing node is skipped silently, so a setting whose element was never
                        // built is not saved.
                        XmlNode node = settingsXMLDoc.SelectSingleNode("Settings/" + attribute.ConfigFileXPath);
                        // This throws when a string setting is null. Fields loaded by
                        // SetSettingValue are never null, because Convert.ToString turns null into
                        // an empty string.
                        String value = field.GetValue(instance).ToString();
                        List<String> envVars = new List<String>();
                        envVars.Add("ALLUSERSPROFILE");
                        envVars.Add("APPDATA");
                        envVars.Add("COMMONPROGRAMFILES");
                        envVars.Add("HOMEPATH");
                        envVars.Add("USERPROFILE");
                        // Known folder prefixes are written back as %VAR% tokens so the file stays
                        // portable between users and machines. The match is anchored at position
                        // 0, so only a leading occurrence is replaced.
                        foreach(String envVar in envVars)
                        {
                            String envValue = Environment.ExpandEnvironmentVariables("%" + envVar + "%");
                            // When the variable is undefined, ExpandEnvironmentVariables returns
                            // "%VAR%" unchanged, and that will not normally prefix a real path.
                            if (value.IndexOf(envValue) == 0)
                            {
                                value = value.Replace(envValue, "%" + envVar + "%");
                            }
                        }
                        if (node != null)
                            node.InnerText = value;
                    }
                }
            }

            Type[] nestedTypes = type.GetNestedTypes(BindingFlags.Public);
            if (nestedTypes.Length > 0)
            {
                foreach (Type nestedType in nestedTypes)
                {
                    SetPersistetedSettingValue(nestedType);
                }
            }
        }

        /// <summary>
        /// Get a list of settings classes. (Primary settings type and it's first generation sub classes)
        /// </summary>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        private static List<Type> GetSettingsClasses(Type settingsType)
        {
            List<Type> settingsClasses = new List<Type>();
            // Nested types are read both from the given type and from its base type. This way a
            // derived settings class picks up the shared groups from Settings.
            Type[] nestedTypes = settingsType.GetNestedTypes(BindingFlags.Public);
            Type[] baseTypeNestedTypes = null;

            if(settingsType.BaseType != null)
                baseTypeNestedTypes = settingsType.BaseType.GetNestedTypes(BindingFlags.Public);

            foreach (Type type in nestedTypes)
            {
                settingsClasses.Add(type);
            }

            // baseTypeNestedTypes is null when the settings type has no base type. For any class
            // the base is at least Object, so the loop still runs over an empty array in that
            // case.
            foreach (Type type in baseTypeNestedTypes)
            {
                settingsClasses.Add(type);
            }
            return settingsClasses;
        }



        /// <summary>
        /// Configure the log4net logging framework for the application.
        /// </summary>
        /// <param name="logFileName"></param>
        private static void ConfigureLog4Net(string logFileName)
        {
            // Initalise the log
            log4net.Appender.RollingFileAppender appender = new log4net.Appender.RollingFileAppender();
            appender.AppendToFile = true;
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Date;
            appender.DatePattern = "yyyyMMdd";
            appender.MaxSizeRollBackups = 7;
            // The date pattern is appended on roll, and MaxSizeRollBackups limits how many old
            // files are kept.
            appender.File = Path.Combine(Settings.FileSystem.LogDirectory, logFileName);
            log4net.Layout.PatternLayout layout = new log4net.Layout.PatternLayout();

            layout.ConversionPattern = "%date{yyyy-MM-dd HH:mm:ss} %-5level %logger %message%newline";
            layout.ActivateOptions();
            appender.Layout = layout;
            appender.Threshold =  GetLogLevel();
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(appender);
        }


        private static log4net.Core.Level GetLogLevel()
        {
            // Set the log level;
            log4net.Core.Level level = log4net.Core.Level.Error;
            // The level comes from application settings, not from the XML config. An unknown name
            // falls back to Error.
            switch(DrariRen.DraveVo.MiddleLayer.Common.Properties.Settings.Default.LogLevel.ToLower())
            {
                    case "debug":
                        level = log4net.Core.Level.Debug;
                        break;
                    case "error":
                        level = log4net.Core.Level.Error;
                        break;
                    case "fatal":
                        level = log4net.Core.Level.Fatal;
                        break;
                    case "info":
                        level = log4net.Core.Level.Info;
                        break;
                    case "off":
                        level = log4net.Core.Level.Off;
                        break;
                    case "all":
                        level = log4net.Core.Level.All;
                        break;
                    default:
                        level = log4net.Core.Level.Error;
                        break;
                }
            return level;
        }

        /// <summary>
        /// Checks if the application directory structure is ok and contains the required items
        /// </summary>
        /// <returns></returns>
        private static bool CheckDirectoryStructure()
        {
            // Each call returns true only when it created a folder. A folder that already exists
            // gives false, so the combined result is true only when every folder was newly made.
            bool ret = true;
            ret &= CheckDirectory(FileSystem.MediaDirectory);
            ret &= CheckDirectory(FileSystem.FontDirectory);
            ret &= CheckDirectory(FileSystem.TempDirectory);
            ret &= CheckDirectory(FileSystem.ConfigDirectory);
            ret &= CheckDirectory(FileSystem.ConfigTempDirectory);
            ret &= CheckDirectory(FileSystem.LogDirectory);
            ret &= CheckDirectory(FileSystem.ImpressionLogDirectory);
            ret &= CheckDirectory(FileSystem.ConnectionLogDirectory);
            ret &= CheckDirectory(FileSystem.UpgradeDirectory);
            ret &= CheckDirectory(FileSystem.WidgetDirectory);
            return ret;
        }

        /// <summary>
        /// Helper method to check if directory exists, if not create it
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        private static bool CheckDirectory(string directory)
        {
            // This returns false both for an existing directory and for a failed creation.
            bool ret = false;
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                    ret = true;
                }
                catch(Exception ex)
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Load the machine settings from the device.config file or the registry
        /// </summary>
        private static void LoadMachineSettings()
        {
            bool resave = false;
            XmlDocument configDoc = null;
            // Reading Edition here triggers the lazy registry load. On the Lite edition, the
            // values come from device.config in the installation directory.
            if (Machine.Edition == DravevoClientEdition.Lite)
            {
                try
                {
                    // InstallationDirectory is empty unless Type is SignController, so in that
                    // case the file name is resolved against the working directory.
                    if (File.Exists(FileSystem.InstallationDirectory + "device.config"))
                    {
                        configDoc = new XmlDocument();
                        configDoc.Load(FileSystem.InstallationDirectory + "device.config");

                        //Check if the serial number is set.
                        if (String.IsNullOrEmpty(Machine.SerialNumber))
                        {
                            XmlNode serialNumberNode = configDoc.SelectSingleNode("Device/SerialNo");
                            if (serialNumberNode != null && serialNumberNode.InnerText != "")
                            {
                                Machine.SerialNumber = serialNumberNode.InnerText;
                            }
                        }

                        XmlNode rebootTimeNode = configDoc.SelectSingleNode("Device/RebootTime");
                        DateTime rebootTime;
                        // DateTime.TryParse uses the current culture. A value written under a
                        // different culture does not parse, so a new time is generated and saved.
                        if (rebootTimeNode != null && DateTime.TryParse(rebootTimeNode.InnerText, out rebootTime))
                        {
                            Machine.RebootTime = rebootTime;
                        }
                        else
                        {
                            Machine.RebootTime = GenerateRebootTime();
                            // A generated time is saved immediately, so the device keeps the same
                            // reboot slot across restarts.
                            resave = true;
                        }

                        // Check if Timezone is stored in the device config
                        XmlNode timeZoneNode = configDoc.SelectSingleNode("Device/TimeZone");
                        if (timeZoneNode != null && timeZoneNode.InnerText != "")
                        {
                            Machine.TimeZone = timeZoneNode.InnerText;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                // Load the serial number from the registry
                if (String.IsNullOrEmpty(Machine.SerialNumber))
                {
                    try
                    {
                        Machine.SerialNumber = RegistryHelper.GetUserValue("SOFTWARE\\DrariRen\\Sign Controller", "Serialno", "");
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // Check if reboottime is stored in registry
                try
                {
                    String value = RegistryHelper.GetUserValue("SOFTWARE\\DrariRen\\Sign Controller", "RebootTime", "");
                    DateTime rebootTime;
                    if (DateTime.TryParse(value, out rebootTime))
                    {
                        Machine.RebootTime = rebootTime;
                    }
                    else
                    {
                        Machine.RebootTime = GenerateRebootTime();
                        // The resave happens only once a serial number exists, so an unregistered
                        // machine does not write partial settings.
                        if (!String.IsNullOrEmpty(Machine.SerialNumber))
                            resave = true;
                    }
                }
                catch (Exception ex)
                {
                }


                try
                {
                    // The time zone is always taken from the OS on this path and never read from
                    // the registry.
                    Machine.TimeZone = System.TimeZone.CurrentTimeZone.StandardName;
                }
                catch (Exception ex)
                {
                }

                try
                {
                    String value = RegistryHelper.GetUserValue("SOFTWARE\\DrariRen\\Settings", "ExternalID", "");
                    if (String.IsNullOrEmpty(value))
                        value = DrariRen.DraveVo.MiddleLayer.Common.Utilities.Instance.GetHardwareId();
                    Machine.ExternalID = value;
                }
                catch (Exception ex)
                {
                }

                try
                {
                    Machine.ActivationCode = RegistryHelper.GetUserValue("SOFTWARE\\DrariRen\\Settings", "ActivationCode", String.Empty);
                }
                catch (Exception ex)
                {
                }
            }

            // Saving is triggered only by a newly generated reboot time.
            if (resave)
                SaveMachineSettings();
        }

        public static bool SaveMachineSettings()
        {
             bool success = true;
            // Save machine settings
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                //Save all settings to the device.config file
                XmlDocument configDoc = new XmlDocument();
                // Values are not XML-escaped. A serial number containing '<' or '&' would produce
                // a file that fails to load.
                StringBuilder xml = new StringBuilder();
                xml.Append("<Device>");
                xml.Append("<SerialNo>");
                xml.Append(Machine.SerialNumber);
                xml.Append("</SerialNo>");
                xml.Append("<TimeZone>");
                xml.Append(Machine.TimeZone);
                xml.Append("</TimeZone>");
                xml.Append("<RebootTime>");
                // DateTime is appended with current-culture formatting, so it must read back with
                // a culture that matches for Parse to work.
                xml.Append(Machine.RebootTime);
                xml.Append("</RebootTime>");
                xml.Append("</Device>");

                StreamWriter sw = null;
                try
                {
                    sw = new StreamWriter(FileSystem.InstallationDirectory + "device.config", false);
                    sw.WriteLine(xml.ToString());
                    sw.Flush();
                }
                catch (Exception ex)
                {
                    success = false;
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }

            }
            else
            {
                try
                {
                    Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\DrariRen\\Sign Controller", "Serialno", Machine.SerialNumber);
                }
                catch (Exception ex)
                {
                    success = false;
                }

                try
                {
                    // Reading Edition here may itself trigger the lazy registry load.
                    Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\DrariRen\\Sign Controller", "Edition", ((Int32)Machine.Edition).ToString());
                }
                catch (Exception ex)
                {
                    success = false;
                }

                try
                {
                    Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\DrariRen\\Sign Controller", "TimeZone", Machine.TimeZone);
                }
                catch (Exception ex)
                {
                    success = false;
                }

                try
                {
                    // The registry stores DateTime.ToString() in the current culture, and
                    // LoadMachineSettings parses it back with DateTime.TryParse.
                    Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\DrariRen\\Sign Controller", "RebootTime", Machine.RebootTime);
                }
                catch (Exception ex)
                {
                    success = false;
                }
                try
                {
                    Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\DrariRen\\Settings", "ActivationCode", Machine.ActivationCode);
                }
                catch (Exception ex)
                {
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Set a setting value using reflection from either xml file or registry
        /// </summary>
        /// <param name="type">The type containing the settings</param>
        private static void SetSettingValue(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, Type.DefaultBinder, new Type[] { }, new ParameterModifier[] { });
            Object instance = constructor.Invoke(new object[] { });

            FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);

            foreach (FieldInfo field in fields)
            {
                object[] attributes = field.GetCustomAttributes(typeof(SettingAttribute), false);
                if (attributes.Length > 0)
                {
                    SettingAttribute attribute = (SettingAttribute)attributes[0];

                    // System settings are not read here so they don't overwrite other settings
                    if (!attribute.IsSystemSetting)
                    {
                        // When an XPath is given but the file is missing or lacks the node, the
                        // result is null. That falls through to the attribute default.
                        object value = null;
                        if (attribute.ConfigFileXPath != string.Empty)
                        {
                            value = GetSettingValue(attribute.ConfigFileXPath);
                        }
                        if (value == null)
                        {
                            value = attribute.DefaultValue;
                        }
                        // Only string, bool and int fields are converted. Any other field type
                        // receives the raw string or default, and SetValue throws if the types do
                        // not match.
                        if (field.FieldType == typeof(string))
                        {
                            value = Convert.ToString(value);
                        }
                        else if (field.FieldType == typeof(bool))
                        {
                            // Convert.ToBoolean on a string accepts only "true" or "false",
                            // ignoring case. Any other text throws, and loading stops at that
                            // point.
                            value = Convert.ToBoolean(value);
                        }
                        else if (field.FieldType == typeof(int))
                        {
                            value = Convert.ToInt32(value);
                        }
                        
                        field.SetValue(instance, value);
                    }
                }
            }

            Type[] nestedTypes = type.GetNestedTypes(BindingFlags.Public);
            if (nestedTypes.Length > 0)
            {
                foreach (Type nestedType in nestedTypes)
                {
                    // The recursion reaches deeper nested types such as DialUp.Modem, which
                    // GetSettingsClasses alone does not return.
                    SetSettingValue(nestedType);
                }
            }
        }

        /// <summary>
        /// Generate a random time between 23.00-6.00 as default and also used if there is a problem.
        /// </summary>
        /// <returns></returns>
        private static DateTime GenerateRebootTime()
        {
            DateTime now = DateTime.Now;
            DateTime start = new DateTime(now.Year, now.Month, now.Day, 23, 0, 0);
            DateTime end = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0);
            // Seeding from TickCount means two calls within the same tick produce the same reboot
            // time.
            Random rnd = new Random(Environment.TickCount);
            // The end is pushed to the next day so that end is later than start and the tick
            // difference stays positive.
            end = end.AddDays(1);

            long startTicks = start.Ticks;
            long endTicks = end.Ticks;
            // The window runs from 23:00 today to 06:00 tomorrow, which is 7 hours. For example,
            // NextDouble() = 0.5 gives 23:00 + 3.5h = 02:30 tomorrow. The result can fall on the
            // next calendar day, so only the time of day is meaningful to callers that reschedule
            // daily.
            double fTicks = ((Convert.ToDouble(endTicks) - Convert.ToDouble(startTicks)) * rnd.NextDouble()) + Convert.ToDouble(startTicks);
            return new DateTime(Convert.ToInt64(fTicks));
        }

        /// <summary>
        /// Indicates whether the user signcontroller.config file has been loaded or not.
        /// </summary>
        public static bool UserSettingsLoaded
        {
            get
            {
                return (settingsXMLDoc != null);
            }
        }

        /// <summary>
        /// Helper Property to return a string for any today playlist. Naming Convention config.[Day]-[Month]-[Year].xml
        /// </summary>
        public static string TodayPlayerConfigurationFileName
        {
            get
            {
                DateTime dateTime = DateTime.Today;
                // Day and month have no zero padding. For example, 5 March 2024 gives
                // "config.5-3-2024.xml".
                return String.Format("config.{0}-{1}-{2}.xml", dateTime.Day, dateTime.Month, dateTime.Year);
            }
        }

        /// <summary>
        /// Load the settings from file
        /// </summary>
        private static void LoadSettingsDataFile()
        {

            if (settingsXMLDoc == null)
            {
                // The path is always under the roaming profile. The FileSystem directory settings
                // do not affect where this file lives.
                m_SettingsConfigFilePath = FileSystem.SignControllerConfig;

                // Create directory structure if it doesn't exist
                if (!File.Exists(m_SettingsConfigFilePath))
                {
                    try
                    {
                        Directory.CreateDirectory(FileSystem.SignControllerConfigDirectory);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // Load the settings file if it exists
                if (settingsXMLDoc == null)
                {
                    try
                    {
                        if (File.Exists(m_SettingsConfigFilePath))
                        {
                            settingsXMLDoc = new XmlDocument();
                            settingsXMLDoc.Load(m_SettingsConfigFilePath);
                            // SettingsLoaded becomes true only when the file exists and parses. A
                            // missing file leaves it false and defaults are used.
                            m_SettingsLoaded = true;
                        }
                    }
                    catch
                    {
                        // A file that does not parse counts as missing, so defaults are used and
                        // the next save writes a new file.
                        settingsXMLDoc = null;
                    }
                }
            }
        }

        /// <summary>
        /// Get the value from the XPath nodes item in the signcontroller.config file
        /// If the user settings file has not been loaded, a null will be returned.
        /// 
        /// If the user settings file has been loaded, a valid XML node value will be returned
        /// if a valid Xpath notation is in place. If not a null will be returned, which will
        /// always take the class defaults.
        /// </summary>
        /// <param name="xPath">XPath notation pointing to valid node value</param>
        /// <returns></returns>
        private static object GetSettingValue(string xPath)
        {
            // If you reference a node in the config file that doesn't exist, return null
            LoadSettingsDataFile();
            if (settingsXMLDoc != null)
            {
                // Paths are relative to the root <Settings> element, matching how
                // BuildSignControllerConfigFile lays them out.
                XmlNode node = settingsXMLDoc.SelectSingleNode("Settings/" + xPath);
                if (node == null)
                    return null;
                else
                    return node.InnerText;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Utility function to convert and RFC822 formatted date to a .NET
        /// DateTime formatted object
        /// </summary>
        /// <param name="date">string represting an RFC822 date</param>
        /// <returns></returns>
        public static DateTime ConvertRFC822DateToDotNetDateTime(string date)
        {
            DateTime dateTime;
            // Get the last space in the date string
            int last_space = date.LastIndexOf(" ");
           
            // Try and get the date converted in case it is already in a .NET format
            try
            {
                
                // The first attempt lets Convert parse the whole string, and that already handles
                // GMT or numeric offsets in many formats. Only a failure falls through to manual
                // zone handling.
                dateTime = Convert.ToDateTime(date);
                // A result parsed from a "Z" or "GMT" string is converted with ToUniversalTime,
                // which assumes the parsed value is local time.
                if (date.Substring(last_space + 1) == "Z")
                {
                    dateTime = dateTime.ToUniversalTime();
                }
                else if(date.Substring(last_space + 1) == "GMT")
                {
                    dateTime = dateTime.ToUniversalTime();
                }

                return dateTime;
            }
            catch (Exception ex)
            {
            }

            // Convert the date thats not locale dependent
            dateTime = Convert.ToDateTime(date.Substring(0, last_space));

            int hours, mins;

            // The offset is subtracted to reach UTC. For example, "+0130" gives hours 1 and mins
            // 30, so 12:00 becomes 10:30. This form requires at least five characters after the
            // space.
            if (date[last_space+1] == '+')
            {
                hours = Convert.ToInt32(date.Substring(last_space + 2, 2));
                dateTime = dateTime.AddHours(-hours);

                mins = Convert.ToInt32(date.Substring(last_space + 4, 2));
                dateTime = dateTime.AddMinutes(-mins);

            }
            else if (date[last_space + 1] == '-')
            {
                hours = Convert.ToInt32(date.Substring(last_space + 2, 2));
                dateTime = dateTime.AddHours(hours);

                mins = Convert.ToInt32(date.Substring(last_space + 4, 2));
                dateTime = dateTime.AddMinutes(mins);
            }
            else if (date.Substring(last_space + 1) == "A")
            {
                dateTime = dateTime.AddHours(1);
            }
            else if (date.Substring(last_space + 1) == "B")
            {
                dateTime = dateTime.AddHours(2);
            }
            else if (date.Substring(last_space + 1) == "C")
            {
                dateTime = dateTime.AddHours(3);
            }
            else if (date.Substring(last_space + 1) == "D")
            {
                dateTime = dateTime.AddHours(4);
            }
            else if (date.Substring(last_space + 1) == "E")
            {
                dateTime = dateTime.AddHours(5);
            }
            else if (date.Substring(last_space + 1) == "F")
            {
                dateTime = dateTime.AddHours(6);
            }
            else if (date.Substring(last_space + 1) == "G")
            {
                dateTime = dateTime.AddHours(7);
            }

            else if (date.Substring(last_space + 1) == "H")
            {
                dateTime = dateTime.AddHours(8);
            }
            else if (date.Substring(last_space + 1) == "I")
            {
                dateTime = dateTime.AddHours(9);
            }
            else if (date.Substring(last_space + 1) == "K")
            {
                dateTime = dateTime.AddHours(10);
            }
            else if (date.Substring(last_space + 1) == "L")
            {
                dateTime = dateTime.AddHours(11);
            }
            else if (date.Substring(last_space + 1) == "M")
            {
                dateTime = dateTime.AddHours(12);
            }
            else if (date.Substring(last_space + 1) == "N")
            {
                dateTime = dateTime.AddHours(-1);
            }
            else if (date.Substring(last_space + 1) == "O")
            {
                dateTime = dateTime.AddHours(-2);
            }
            else if (date.Substring(last_space + 1) == "P")
            {
                dateTime = dateTime.AddHours(-3);
            }
            else if (date.Substring(last_space + 1) == "Q")
            {
                dateTime = dateTime.AddHours(-4);
            }
            else if (date.Substring(last_space + 1) == "R")
            {
                dateTime = dateTime.AddHours(-5);
            }
            else if (date.Substring(last_space + 1) == "S")
            {
                dateTime = dateTime.AddHours(-6);
            }
            else if (date.Substring(last_space + 1) == "T")
            {
                dateTime = dateTime.AddHours(-7);
            }
            else if (date.Substring(last_space + 1) == "U")
            {
                dateTime = dateTime.AddHours(-8);
            }
            else if (date.Substring(last_space + 1) == "V")
            {
                dateTime = dateTime.AddHours(-9);
            }
            else if (date.Substring(last_space + 1) == "W")
            {
                dateTime = dateTime.AddHours(-10);
            }
            else if (date.Substring(last_space + 1) == "X")
            {
                dateTime = dateTime.AddHours(-11);
            }
            else if (date.Substring(last_space + 1) == "Y")
            {
                dateTime = dateTime.AddHours(-12);
            }
            else if (date.Substring(last_space + 1) == "EST")
            {
                dateTime = dateTime.AddHours(5);
            }
            else if (date.Substring(last_space + 1) == "EDT")
            {
                dateTime = dateTime.AddHours(4);
            }
            else if (date.Substring(last_space + 1) == "CST")
            {
                dateTime = dateTime.AddHours(6);
            }
            else if (date.Substring(last_space + 1) == "CDT")
            {
                dateTime = dateTime.AddHours(5);
            }
            else if (date.Substring(last_space + 1) == "MST")
            {
                dateTime = dateTime.AddHours(7);
            }
            else if (date.Substring(last_space + 1) == "MDT")
            {
                dateTime = dateTime.AddHours(6);
            }
            else if (date.Substring(last_space + 1) == "PST")
            {
                dateTime = dateTime.AddHours(8);
            }
            else if (date.Substring(last_space + 1) == "PDT")
            {
                dateTime = dateTime.AddHours(7);
            }

            return dateTime;
        }

        /// <summary>
        /// Helper method to get a month number (1-12) from a three letter month name
        /// </summary>
        /// <param name="month"></param>
        /// <returns></returns>
        private static int GetMonth(string month)
        {
            // Unknown names return -1 instead of throwing, so callers must check for it.
            switch (month.ToUpper())
            {
                case "JAN":
                    return 1;
                case "FEB":
                    return 2;
                case "MAR":
                    return 3;
                case "APR":
                    return 4;
                case "MAY":
                    return 5;
                case "JUN":
                    return 6;
                case "JUL":
                    return 7;
                case "AUG":
                    return 8;
                case "SEP":
                    return 9;
                case "OCT":
                    return 10;
                case "NOV":
                    return 11;
                case "DEC":
                    return 12;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Utility method to call any methods/validation for settings
        /// </summary>
        public static void Validate()
        {
            //changed the modem assembly name
            if (Settings.DialUp.Modem.ModemAssemblyName == "DrariRen.DraveVo.Ras.dll")
            {
                Settings.DialUp.Modem.ModemAssemblyName = "DrariRen.DraveVo.MiddleLayer.Ras.dll";
            }

            //changed the modem assembly class name
            if (Settings.DialUp.Modem.ModemAssemblyClassName == "DrariRen.DraveVo.Ras.RasConnection")
            {
                Settings.DialUp.Modem.ModemAssemblyClassName = "DrariRen.DraveVo.MiddleLayer.Ras.RasConnection";
            }

            SaveSettings();
        }

   

        /// <summary>
        /// Get the MediaType based on the file extension
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static MediaType GetMediaTypeFromExtension(string fileName)
        {
            MediaType mediaType = MediaType.Unknown;
            
            // An extension with no name gives empty, which yields Unknown. A null fileName gives a
            // null extension, and Replace then throws.
            String extension = Path.GetExtension(fileName);
            extension = extension.Replace(".", string.Empty);

            if (!string.IsNullOrEmpty(extension))
            {
                // Matching is case-insensitive. "mpg" and "mpeg" both map to Video.
                switch (extension.ToLower())
                {
                    case "jpg":
                    case "jpeg":
                    case "png":
                    case "bmp":
                    case "gif":
                    case "tif":
                    case "tiff":
                        {
                            mediaType = MediaType.Image;
                            break;
                        }
                    case "swf":
                        {
                            mediaType = MediaType.Flash;
                            break;
                        }
                    case "flv":
                    case "wmv":
                    case "mpg":
                    case "mov":
                    case "avi":
                    case "f4v":
                    case "3gp":
                    case "f4p":
                    case "mkv":
                    case "divx":
                    case "mp4":
                    case "mpeg":
                        {
                            mediaType = MediaType.Video;
                            break;
                        }
                    case "wav":
                    case "mp3":
                    case "ogg":
                    case "aac":
                    case "m4a":
                    case "wma":
                    case "mid":
                    case "flac":
                    case "mpc":
                    case "au":
                    case "aiff":
                        {
                            mediaType = MediaType.Audio;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            
            return mediaType;
        }

        /// <summary>
        /// Get the MediaType based on a Mime Type string
        /// </summary>
        /// <param name="mime"></param>
        /// <returns></returns>
        public static MediaType GetMediaTypeFromMimeType(String mime)
        {
            MediaType mediaType = MediaType.Unknown;
            // Matching is case-sensitive. Only "video/H264" is matched with an uppercase letter,
            // and a null mime goes to the default case as Unknown.
            switch (mime)
            {
                case "image/jpeg":
                case "image/bmp":
                case "image/gif":
                case "image/tiff":
                case "image/png":
                    {
                        mediaType = MediaType.Image; break;
                    }
                case "video/mpeg":
                case "video/quicktime":
                case "video/x-msvideo":
                case "video/H264":
                case "video/x-m4v":
                case "video/x-matroska":
                case "video/mp4":
                case "video/vc1":
                case "video/avi":
                case "video/divx":
                    {
                        mediaType = MediaType.Video; break;
                    }
                case "audio/x-flac":
                case "audio/x-musepack":
                case "audio/basic":
                case "audio/x-aiff":
                case "audio/aiff":
                case "audio/ogg":
                case "audio/mp4":
                case "audio/wav":
                case "audio/x-wav":
                case "audio/mpeg":
                case "audio/x-ms-wma":
                case "audio/aac":
                case "audio/midi":
                    {
                        mediaType = MediaType.Audio; break;
                    }
                case "application/x-shockwave-flash":
                    {
                        mediaType = MediaType.Flash; break;
                    }
                default:
                    {
                        break;
                    }
            }
            return mediaType;
        }
    }
}
