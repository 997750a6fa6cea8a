using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Reflection;
using System.Diagnostics;


using log4net;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

using DrariRen.DraveVo.MiddleLayer.Common;
using DrariRen.DraveVo.MiddleLayer.Interupt;
using DrariRen.DraveVo.SignController.MiddleLayer.Properties;

[assembly: CLSCompliant(true)]
namespace DrariRen.DraveVo.SignController.MiddleLayer
{
    /// <summary>
    /// Provides an interface to the players configuration.
    /// </summary>
    public class SignController
    {
        #region Private Member Variables

        private static readonly ILog log = LogManager.GetLogger(typeof(SignController));
        public readonly Version SIGNCONTROLLER_VERSION = Assembly.GetExecutingAssembly().GetName().Version;

        private bool m_IsBootup;
        private DateTime m_BootupTime;

        private DravevoWebServer m_DravevoServer;
        private DraveVoInterProcessCommunicationClient m_InterProcessCommsClient;

        private static SignController m_Instance;

        private bool m_HasUpdated;
        private bool m_IsConnectionLocked;
        private readonly object m_ConnectionLockSync = new object();

        private ScheduledCommand m_CurrentCommand;
        private bool m_MediaPlayerRestarted;

        private bool m_HardwareControlThreadRestarting;
        private Timer m_HardwareControlCommandTimer;

        private IntPtr m_MainWindowHandle;

        #endregion

        #region Private Threads

        private Dictionary<String, MediaAsset> _SyndicatedContentToUpdate = new Dictionary<String, MediaAsset>();

        private Thread m_UpdateThread;
        private Thread m_RssUpdateThread;
        private Thread m_MortalityThread;
        private Thread m_SystemMonitorThread;
        private Thread m_RebootThread;

        List<string> feedsSyncedThisRun = new List<string>();


        #endregion

        #region Player Controller Events

        public delegate void SignControllerStatusEventHandler(SignControllerStatusEventArgs args);
        public event SignControllerStatusEventHandler PlayerStatus;

        public delegate void ThreadExceptionHandler(WorkerThreadExceptionEventArgs ex);
        public event ThreadExceptionHandler ThreadException;
	    #endregion

        #region Bootstrap

        static SignController()
        {
            // Create an instance of the player controller
            m_Instance = new SignController();
        }

        private SignController()
        {
            // Set inital state for private variables
            m_IsBootup = true;

            m_IsConnectionLocked = false;

            // Create a dravevo web service
            m_DravevoServer = new DravevoWebServer();

            // Create an interprocess communication client object to pass messages to the media player
            m_InterProcessCommsClient = new DraveVoInterProcessCommunicationClient(IPAddress.Parse("127.0.0.1"), 5050);

            m_BootupTime = DateTime.Now;
        }

        private void PassbackExceptionToMainThread(Exception ex)
        {
            throw new Exception("Thread Exception", ex);
        }

        #endregion

        #region Public Members

        public IntPtr MainWindowHandle
        {
            get { return m_MainWindowHandle; }
            set { m_MainWindowHandle = value; }
        }

        public static SignController Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    log.Debug("Creating PlayerController Instance.");
                    m_Instance = new SignController();
                }

                return m_Instance;
            }
        }

        public DateTime BootupTime
        {
            get
            {
                return m_BootupTime;
            }
        }

        private void SetDefaultInputThreadProc(object state)
        {
            try
            {
                // Need to wait for the media player to start

                Thread.Sleep(10000);

                while (PlayerConfiguration.Instance.DefaultSource == Source.Unknown)
                {
                    // wait a further 5 seconds
                    Thread.Sleep(5000);
                }

                if (PlayerConfiguration.Instance.DefaultSource != Source.Unknown)
                {
                    HardwareController.SwitchInput(PlayerConfiguration.Instance.DefaultSource);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception whilst setting the device to the default input - {0}.", ex.ToString());
            }
        }

        private void RunHardwareControlCommand(object data)
        {
            bool success = ScreenController.SendCommand(m_CurrentCommand.Command);

            if (success == false)
            {
                log.InfoFormat("The command {0} failed.", m_CurrentCommand.ToString());
            }
            else
            {
                log.InfoFormat("Screen Command {0} sent.", m_CurrentCommand.ToString());
            }

            // Once the command has executed then call into the next command
            ThreadPool.QueueUserWorkItem(HardwareControllerThreadProc);
        }

        private void HardwareControllerThreadProc(object data)
        {
            try
            {
                m_CurrentCommand = PlayerConfiguration.Instance.ScreenControlConfig.GetNextCommand();

                if (m_CurrentCommand != null)
                {
                    TimeSpan ts = m_CurrentCommand.CommandTime.Subtract(DateTime.Now);
                    Int32 timeoutMS = (int)Math.Max(0, ts.TotalMilliseconds);

                    m_HardwareControlCommandTimer = new Timer(RunHardwareControlCommand, null, timeoutMS, -1);
                }
            }
            catch (Exception e)
            {
                OnThreadException(e);
            }
        }

        /// <summary>
        /// Starts the controller up, used to bootstrap the system upon machine start.
        /// </summary>
        public void Start()
        {
            try
            {
                log.Debug("Start method called.");
                OnNewStatusMessage(Resources.SignController_Attempting_To_Connect_Label);

                // Add a delay to allow the network to start, this might also be required for users behind wirelss connections that require a valid ip address.
                Thread.Sleep(2000);

                bool connectedOk = false;

                // on startup we test the connection and update the modem detection if required.
                if (m_DravevoServer.TestConnection())
                {
                    connectedOk = true;
                    OnNewStatusMessage(Resources.SignController_Successfully_Connected_Label);
                }
                else
                {
                    connectedOk = false;
                    OnNewStatusMessage(Resources.SignController_Connection_Failure_Label);
                }

                if (connectedOk)
                {
                    OnNewStatusMessage(Resources.SignController_Updating_DateTime_Label);

                    // Get the server date and time - used for log purposes only
                    Settings.HaveServerTime = SetLocalTime();
                    if (Settings.HaveServerTime)
                    {
                        OnNewStatusMessage(String.Format(Resources.SignController_DateTime_Success_Label, DateTime.Now.ToString()));
                    }
                    else
                    {
                        OnNewStatusMessage(Resources.SignController_DateTime_Failure_Label);
                    }
                }

                OnNewStatusMessage(Resources.SignController_Checking_Registration_Label);
                // Check to see if we are registered
                if (!String.IsNullOrEmpty(Settings.Machine.SerialNumber))
                {
                    // We are registered so perform the normal registered tasks
                    OnNewStatusMessage(Resources.SignController_Device_Registered_Label, SignControllerStatusEventType.RegistrationValidated);
                    PerformRegisteredStartup();
                }
                else
                {
                    // We are not registered so perform the unregistered tasks
                    PerformUnRegisteredStartup();
                }
            }
            catch (Exception e)
            {
                OnThreadException(e);
            }
        }

        /// <summary>
        /// Stops the controller from running, used in case of machine power down.
        /// </summary>
        public void Stop()
        {
            log.InfoFormat("Stopping the Player Controller");
        }

        #endregion

        #region Private Methods

        private void PerformUnRegisteredStartup()
        {
            try
            {
                // Loop until we have an actvation code
                while (String.IsNullOrEmpty(Settings.Machine.ActivationCode))
                {
                    // Fetch an activation code from the server
                    m_DravevoServer.GetActivationCode();
                    if (String.IsNullOrEmpty(Settings.Machine.ActivationCode))
                    {
                        System.Threading.Thread.Sleep(30000);
                    }
                }

                // Check to see if we have an activation content
                string activationContentPath = Path.Combine(Settings.FileSystem.MediaDirectory, Settings.ActivationContentName);

                if (!File.Exists(activationContentPath))
                {
                    // Grab activation file from the server
                    m_DravevoServer.GetActivationContent();

                    // Enable the player playlist
                    EnableActivationDefaultPlaylist();

                    // Tell the media player to restart so it can pick up the new configuration
                    m_InterProcessCommsClient.SendMessage(DravevoIPCMessageType.RestartPlaylist);
                }

                // Loop until we have a serial number
                while (String.IsNullOrEmpty(Settings.Machine.SerialNumber))
                {
                    if (m_DravevoServer.TestConnection())
                    {
                        // Grab a serial number from the server
                        m_DravevoServer.GetSerialNumber();
                    }

                    if (String.IsNullOrEmpty(Settings.Machine.SerialNumber))
                    {
                        // if its STILL empty then sleep for 30 seconds
                        System.Threading.Thread.Sleep(30000);
                    }
                }

                // we are now registered so start back at the top of the stack
                PerformRegisteredStartup();
            }
            catch (Exception e)
            {
                OnThreadException(e);
            }
        }

        private static void EnableActivationDefaultPlaylist()
        {
            Stream inputStream = null;
            try
            {
                // we have an activation content file so enable the default play list
                Assembly asm = Assembly.GetExecutingAssembly();
                inputStream = asm.GetManifestResourceStream("DrariRen.DraveVo.SignController.MiddleLayer.activationdefault.xml");

                string destination = Path.Combine(Settings.FileSystem.ConfigDirectory, Settings.DefaultPlayListName);
                using (FileStream outputStream = new FileStream(destination, FileMode.Create))
                {
                    // copy the file from the embedded resource to the local file system
                    byte[] buffer = new byte[32768];
                    int read;
                    while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outputStream.Write(buffer, 0, read);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }
                }
                catch
                {
                }
            }
        }

        private void PerformRegisteredStartup()
        {
            m_MortalityThread = new Thread(new ThreadStart(MortalityWorker));
            m_MortalityThread.IsBackground = true;
            m_MortalityThread.Start();

            m_UpdateThread = new Thread(new ThreadStart(UpdateWorker));
            m_UpdateThread.IsBackground = true;
            m_UpdateThread.Start();

            m_SystemMonitorThread = new Thread(new ThreadStart(SystemMonitorWorker));
            m_SystemMonitorThread.IsBackground = true;
            m_SystemMonitorThread.Start();

            m_RebootThread = new Thread(new ThreadStart(RebootWorker));
            m_RebootThread.IsBackground = true;
            m_RebootThread.Start();

            // Configure the Screen Controller
            Boolean controllerConfigured = ScreenController.Configure(m_MainWindowHandle);

            if (controllerConfigured == true)
            {                
                // Send a Power On command incase the device is currently in standby
                ScreenController.SendCommand(ScreenCommand.PowerOn);

                // Execute a command sent by the CMS
                ThreadPool.QueueUserWorkItem(HardwareControllerThreadProc);
            }

            // Execute a command that instructs the input to switch to the default input
            ThreadPool.QueueUserWorkItem(SetDefaultInputThreadProc);            

        }

        private bool PerformBootup()
        {
            log.Info("Performing Bootup operations.");

            bool updateResult = PerformUpdate(true);

            m_RssUpdateThread = new Thread(new ThreadStart(SyndicatedContentUpdateWorker));
            m_RssUpdateThread.IsBackground = true;
            m_RssUpdateThread.Start();

            return updateResult;
        }

        public bool PerformUpdate()
        {
            return PerformUpdate(false);
        }

        private bool hasDownloaded = false;

        private bool UpdateConfiguration()
        {

            bool updateResult = true;
            hasDownloaded = false;

            bool defaultPlayListUpdated = false;

            lock (_SyndicatedContentToUpdate)
            {
                _SyndicatedContentToUpdate.Clear();
            }
            feedsSyncedThisRun.Clear();

            log.Debug("Processing new player Player Configuration.");

            //check for a pending new default play list flag
            if (PlayerConfiguration.Instance.PendingDefaultPlayListName != String.Empty)
            {
                //update found update the pending default play list name
                log.Info(String.Format("New Default play list configured {0}.", PlayerConfiguration.Instance.PendingDefaultPlayListName));
                defaultPlayListUpdated = DownloadPlayList(PlayerConfiguration.Instance.PendingDefaultPlayListName);
                //check have just downloaded the pending default play list otherwise report failure
                if (defaultPlayListUpdated)
                {
                    //move the pending to the real flag
                    PlayerConfiguration.Instance.DefaultPlayListName = PlayerConfiguration.Instance.PendingDefaultPlayListName;
                    PlayerConfiguration.Instance.PendingDefaultPlayListName = String.Empty;
                    //move the temp file into place on top of the last one
                    try
                    {
                        File.Copy(Settings.FileSystem.ConfigTempDirectory + PlayerConfiguration.Instance.DefaultPlayListName, Settings.FileSystem.ConfigDirectory + Settings.DefaultPlayListName, true);
                    }
                    catch (Exception ex)
                    {
                        log.Error("An error occurred whilst copying and renaming the default play list -" + ex.Message + ".");
                        updateResult = false;
                    }
                }
                else
                {
                    updateResult = false;
                }

                //report the success of the deployment back to the server
                //report the deploy has happened, done here so that always tells the server
                //irrespective of whether a new schedule has been deployed or not
                if (updateResult)
                {
                    log.Info(String.Format("Play list {0} was successfully deployed - posting to server.", "Default"));
                }
                else
                {
                    log.Warn(String.Format("Play list {0} was not successfully deployed - posting to server.", "Default"));
                }

                m_DravevoServer.SetPlaylistDeployStatus(updateResult);
            }
            else
            {
                log.Info("No new default play list configured - continue playing current content.");
            }

            // build the initial local playlist
            List<ISchedulable> schedulableLayouts = new List<ISchedulable>();
            foreach (ConfiguredLayout configuredLayout in PlayerConfiguration.Instance.ConfiguredLayouts)
            {
                schedulableLayouts.Add(configuredLayout);
            }

            Schedule schedule = Schedule.Load(schedulableLayouts, PlayerConfiguration.Instance.DefaultLayout, DateTime.MaxValue);

            // Get the value to use for the files name
            String todayConfigFileName = Settings.TodayPlayerConfigurationFileName;

            bool isDefaultPlayListSaved = false;

            // create a list to hold a record of layouts that have been found in the current schedule
            List<ConfiguredLayout> currentConfiguredLayouts = new List<ConfiguredLayout>();

            // for initial list scan we only care about the current value to ensure it gets deployed
            foreach (ConfiguredLayout scheduledLayout in schedule.ScheduledItems)
            {
                // try and get the layout
                bool layoutDownloaded = DownloadLayout(scheduledLayout);

                if (layoutDownloaded)
                {
                    if (!currentConfiguredLayouts.Contains(scheduledLayout))
                    {
                        currentConfiguredLayouts.Add(scheduledLayout);
                    }
                }

                updateResult &= layoutDownloaded;

                // if the item is the current value in teh schedule save the local version
                if (scheduledLayout == schedule.CurrentItem)
                {
                    // so long as the new layout became successfully it's ok to make it the new current layout
                    if (updateResult)
                    {                        
                        // save the today player configuration off only writing it to disk when the name does not match
                        if (!isDefaultPlayListSaved || !todayConfigFileName.Equals(Settings.TodayPlayerConfigurationFileName))
                        {
                            isDefaultPlayListSaved = PlayerConfiguration.Instance.SaveToday();

                            // Get a new filename for the next save
                            todayConfigFileName = Settings.TodayPlayerConfigurationFileName;

                            // Check to see if the player media has changed
                            if (hasDownloaded)
                            {                                
                                m_InterProcessCommsClient.SendMessage(DravevoIPCMessageType.RestartPlaylist);
                                m_MediaPlayerRestarted = true;
                            }
                        }
                    }
                }
            }

            // added to ensure that if the schedule contains nothing but the defaultlayout then we still update the play list correctly
            if (schedule.ScheduledItems.Count == 0 & (defaultPlayListUpdated && hasDownloaded))
            {
                m_InterProcessCommsClient.SendMessage(DravevoIPCMessageType.RestartPlaylist);
                m_MediaPlayerRestarted = true;
            }


            if (currentConfiguredLayouts.Count != PlayerConfiguration.Instance.ConfiguredLayouts.Count)
            {
                Dictionary<int, ConfiguredLayout> otherConfiguredLayouts = new Dictionary<int, ConfiguredLayout>();
                foreach (ConfiguredLayout configuredLayout in PlayerConfiguration.Instance.ConfiguredLayouts)
                {
                    if (!otherConfiguredLayouts.ContainsKey(configuredLayout.ID))
                    {
                        otherConfiguredLayouts.Add(configuredLayout.ID, configuredLayout);
                    }
                }

                foreach (ConfiguredLayout configuredLayout in currentConfiguredLayouts)
                {
                    try
                    {
                        otherConfiguredLayouts.Remove(configuredLayout.ID);
                    }
                    catch (Exception)
                    {
                    }
                }

                log.InfoFormat("{0} layouts were configured but not in the schedule. Downloading.", otherConfiguredLayouts.Count);

                ConfiguredLayout[] configuredLayoutsToDownload = new ConfiguredLayout[otherConfiguredLayouts.Count];
                otherConfiguredLayouts.Values.CopyTo(configuredLayoutsToDownload, 0);

                foreach (ConfiguredLayout configuredLayout in configuredLayoutsToDownload)
                {
                    updateResult &= DownloadLayout(configuredLayout);
                }
            }

            // Iterate through each interupt device and obtain the configured layout
            foreach (InteruptDevice device in PlayerConfiguration.Instance.InteruptDevices)
            {
                foreach (InteruptSignal signal in device.Signals)
                {
                    if (signal.ActionToPerform.ConfiguredLayout != null)
                    {
                        DownloadLayout(signal.ActionToPerform.ConfiguredLayout);
                    }
                }
            }

            feedsSyncedThisRun.Clear();

            // clean up the local file system and update the bandwidth transaction log
            foreach (string layoutFilePath in Directory.GetFiles(Settings.FileSystem.ConfigDirectory))
            {
                string fileName = Path.GetFileName(layoutFilePath);

                if (fileName != Settings.PlayerConfigurationFileName &&
                    fileName != Settings.DefaultPlayListName &&
                    fileName != Settings.DefaultTickerPlayListName &&
                    fileName != PlayerConfiguration.Instance.DefaultPlayListName &&
                    fileName != Settings.DefaultLayoutName + ".l" &&
                    fileName != Settings.TodayPlayerConfigurationFileName)
                {
                    try
                    {
                        log.DebugFormat("Deleting config file: {0}.", fileName);
                        File.Delete(layoutFilePath);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Exception occurred whilst removing files from the config directory - {0}.", ex.Message);
                    }
                }
            }

            // move all the temp files into the config directory
            foreach (string tempLayoutFilePath in Directory.GetFiles(Settings.FileSystem.ConfigTempDirectory))
            {
                string fileName = Path.GetFileName(tempLayoutFilePath);
                try
                {
                    File.Copy(tempLayoutFilePath, Settings.FileSystem.ConfigDirectory + fileName, true);
                    File.Delete(tempLayoutFilePath);
                }
                catch (Exception)
                {
                    log.ErrorFormat("Exception occured whilst moving the temporary config files to the main configuration directory");
                }
            }

            if (updateResult)
            {
                updateResult &= PlayerConfiguration.Instance.Save();
                if (updateResult)
                {
                    //delete the local today layout
                    PlayerConfiguration.DeleteTodayPlaylist();
                }

                if (PlayerConfiguration.Instance.SoftUpdateRequired)
                {
                    PlayerConfiguration.Instance.SoftUpdateRequired = !m_InterProcessCommsClient.SendMessage(DravevoIPCMessageType.RestartPlayerControl);
                    m_HasUpdated = true;
                }
            }

            // Determine if required to send an updated SystemInformation instance for performing an ad-hoc on-demand monitor 
            if (updateResult == true && (PlayerConfiguration.Instance.ScheduleUpdated || hasDownloaded))
            {
                if (Settings.Machine.Edition == DravevoClientEdition.SignMedia)
                {
                    OnNewStatusMessage("Schedule Updated", SignControllerStatusEventType.ScheduleUpdated);
                }

                SendSystemConfiguration();
            }

            // clean up the local file system and update the bandwidth transaction log
            if (updateResult)
            {
                CleanUpLocalFileSystem();
                OnNewStatusMessage(Resources.SignController_Player_Update_Success_Label);
            }

            return updateResult;
        }

        private bool DownloadLayout(ConfiguredLayout configuredLayout)
        {
            log.DebugFormat("Debugging Layout {0}.", configuredLayout.Name);

            bool updateResult = true;
            ScheduledLayout layout = null;

            #region Layout
            try
            {
                if (File.Exists(Settings.FileSystem.ConfigDirectory + configuredLayout.Name + ".l")
                    && configuredLayout.IsDeployed)
                {
                    layout = ScheduledLayout.Load(Settings.FileSystem.ConfigDirectory + configuredLayout.Name + ".l");
                }
                else if (File.Exists(Settings.FileSystem.ConfigTempDirectory + configuredLayout.Name + ".l")
                    && configuredLayout.IsDeployed)
                {
                    layout = ScheduledLayout.Load(Settings.FileSystem.ConfigTempDirectory + configuredLayout.Name + ".l");
                }
                if (layout == null)
                {
                    XmlDocument theXmlLayout = m_DravevoServer.GetLayout(configuredLayout.ID);
                    if (theXmlLayout != null)
                    {
                        layout = new ScheduledLayout(theXmlLayout);
                        hasDownloaded = true;
                    }
                }

                if (layout != null)
                {
                    #region Background
                    //background
                    if (layout.BackgroundImage != null)
                    {
                        if (File.Exists(Settings.FileSystem.MediaDirectory + layout.BackgroundImage.Name))
                        {
                            // already on the player, nothing to download
                        }
                        else
                        {
                            updateResult &= m_DravevoServer.GetMediaFile(layout.BackgroundImage.Name,
                                Settings.FileSystem.MediaDirectory + layout.BackgroundImage.Name,
                                layout.BackgroundImage.CRC);
                            hasDownloaded = true;
                        }
                    }
                    #endregion
                    #region Windows
                    foreach (ScheduledMediaWindow theWindow in layout.ScheduledMediaWindows)
                    {
                        #region Text Window
                        //Test to update fonts
                        string fontFileName = string.Empty;
                        bool hasFontFile = theWindow.Properties.TryGetValue("FontFileName", out fontFileName);

                        string fontInstallName = string.Empty;
                        bool hasFont = theWindow.Properties.TryGetValue("Font", out fontInstallName);

                        if (hasFontFile && fontFileName != "-1")
                        {
                            if (File.Exists(Settings.FileSystem.FontDirectory + fontFileName) | fontFileName == fontInstallName)
                            {
                                // already on the player, nothing to download
                            }
                            else
                            {
                                string crcValue = string.Empty;
                                bool hasCRC = theWindow.Properties.TryGetValue("FontFileNameCRC", out crcValue);
                                if (hasCRC)
                                {
                                    UInt32 crc;
                                    try
                                    {
                                        crc = Convert.ToUInt32(crcValue, 16);
                                        updateResult &= m_DravevoServer.GetMediaFile(fontFileName,
                                                        Settings.FileSystem.FontDirectory + fontFileName,
                                                        crc);
                                        hasDownloaded = true;
                                    }
                                    catch (Exception)
                                    {
                                        updateResult = false;
                                    }
                                }
                            }

                            if (updateResult)
                            {
                                if (hasFont)
                                {

                                    string fileName = String.Empty;
                                    bool success = Utilities.Instance.InstallFont(Settings.FileSystem.FontDirectory + fontFileName, fontInstallName, ref fileName);
                                    if (!success)
                                    {
                                        log.ErrorFormat("Font not installed: {0}.", fileName);
                                    }
                                }
                            }
                        }
                        #endregion
                        switch (theWindow.Type)
                        {
                            #region Generic Image Window
                            case MediaWindowType.GenericImage:
                                string mediaImageName = string.Empty;
                                theWindow.Properties.TryGetValue("Image", out mediaImageName);
                                if (mediaImageName != null && mediaImageName != string.Empty && mediaImageName != "None" && mediaImageName != "-1")
                                {
                                    if (File.Exists(Settings.FileSystem.MediaDirectory + mediaImageName))
                                    {
                                        // already on the player, nothing to download
                                    }
                                    else
                                    {
                                        string mediaImageCRC = string.Empty;
                                        theWindow.Properties.TryGetValue("ImageCRC", out mediaImageCRC);
                                        try
                                        {
                                            UInt32 crc = Convert.ToUInt32(mediaImageCRC, 16);
                                            updateResult &= m_DravevoServer.GetMediaFile(mediaImageName,
                                                Settings.FileSystem.MediaDirectory + mediaImageName,
                                                crc);
                                            hasDownloaded = true;
                                        }
                                        catch (Exception)
                                        {
                                            log.Error("Could not find the image CRC.");
                                            updateResult = false;
                                        }
                                    }
                                }
                                break;
                            #endregion
                            #region Ticker Window
                            case MediaWindowType.Ticker:
                                string seperatorImage = string.Empty;
                                theWindow.Properties.TryGetValue("SeperatorImage", out seperatorImage);
                                if (seperatorImage != null && seperatorImage != string.Empty && seperatorImage != "None" && seperatorImage != "-1")
                                {
                                    if (File.Exists(Settings.FileSystem.MediaDirectory + seperatorImage))
                                    {
                                        // already on the player, nothing to download
                                    }
                                    else
                                    {
                                        string seperatorImageCRC = string.Empty;
                                        theWindow.Properties.TryGetValue("SeperatorImageCRC", out seperatorImageCRC);
                                        try
                                        {
                                            UInt32 crc = Convert.ToUInt32(seperatorImageCRC, 16);
                                            updateResult &= m_DravevoServer.GetMediaFile(seperatorImage,
                                                Settings.FileSystem.MediaDirectory + seperatorImage,
                                                crc);
                                            hasDownloaded = true;
                                        }
                                        catch (Exception)
                                        {
                                            log.Error("Could not find the seperator image CRC.");
                                            updateResult = false;
                                        }
                                    }
                                }

                                string image = string.Empty;
                                theWindow.Properties.TryGetValue("Image", out image);
                                if (image != null && image != string.Empty && image != "None" && image != "-1")
                                {
                                    if (File.Exists(Settings.FileSystem.MediaDirectory + image))
                                    {
                                        // already on the player, nothing to download
                                    }
                                    else
                                    {
                                        string imageCRC = string.Empty;
                                        theWindow.Properties.TryGetValue("ImageCRC", out imageCRC);
                                        try
                                        {
                                            UInt32 crc = Convert.ToUInt32(imageCRC, 16);
                                            updateResult &= m_DravevoServer.GetMediaFile(image,
                                                Settings.FileSystem.MediaDirectory + image,
                                                crc);
                                            hasDownloaded = true;
                                        }
                                        catch (Exception)
                                        {
                                            log.Error("Could not find the image CRC.");
                                            updateResult = false;
                                        }
                                    }
                                }

                                break;
                            #endregion
                            #region Counter Window
                            case MediaWindowType.Counter:
                                string counterImage = string.Empty;
                                theWindow.Properties.TryGetValue("Image", out counterImage);
                                if (counterImage != null && counterImage != string.Empty && counterImage != "None" && counterImage != "-1")
                                {
                                    if (File.Exists(Settings.FileSystem.MediaDirectory + counterImage))
                                    {
                                        // already on the player, nothing to download
                                    }
                                    else
                                    {
                                        string counterImageCRC = string.Empty;
                                        theWindow.Properties.TryGetValue("ImageCRC", out counterImageCRC);
                                        try
                                        {
                                            UInt32 crc = Convert.ToUInt32(counterImageCRC, 16);
                                            updateResult &= m_DravevoServer.GetMediaFile(counterImage,
                                                Settings.FileSystem.MediaDirectory + counterImage,
                                                crc);
                                            hasDownloaded = true;
                                        }
                                        catch (Exception)
                                        {
                                            updateResult = false;
                                        }
                                    }
                                }
                                break;
                            #endregion
                            #region Todays Menu Window
                            case MediaWindowType.TodaysMenu:
                                break;
                            #endregion
                            #region Widget Window
                            case MediaWindowType.Widget:
                                string codebase = String.Empty;
                                theWindow.Properties.TryGetValue("CodeBase", out codebase);
                                if (codebase != null && codebase != string.Empty)
                                {
                                    updateResult &= DownloadWidget(codebase);
                                }

                                break;
                            #endregion
                            #region YouTube Window
                            case MediaWindowType.YouTube:
                                break;
                            #endregion
                            #region AIR Window
                            case MediaWindowType.AIR:
                                break;
                            #endregion
                        }

                        if (theWindow.DefaultMediaAsset != null && theWindow.DefaultMediaAsset.IsPhysicalFile)
                        {
                            if (theWindow.DefaultMediaAsset.Type == MediaType.RssFeed)
                            {
                                bool feedDownloaded = true;

                                // Add an entry to the syndicated content list in case we are performing seperate updates
                                AddSyndicatedContentToUpdate(theWindow.DefaultMediaAsset);

                                if (!feedsSyncedThisRun.Contains(theWindow.DefaultMediaAsset.Name))
                                {
                                    feedDownloaded &= DownloadRssFeed(theWindow.DefaultMediaAsset);
                                    if (feedDownloaded == true)
                                    {
                                        feedsSyncedThisRun.Add(theWindow.DefaultMediaAsset.Name);
                                    }
                                }

                                updateResult &= feedDownloaded;
                            }
                            else
                            {
                                bool assetDownloaded = true;

                                if (theWindow.DefaultMediaAsset.RequiresDownload)
                                {
                                    log.Info(String.Format("Downloading Media Asset {0} from the server.", theWindow.DefaultMediaAsset.Name));
                                    assetDownloaded &= m_DravevoServer.GetMediaFile(theWindow.DefaultMediaAsset.Name,
                                        Settings.FileSystem.MediaDirectory + theWindow.DefaultMediaAsset.Name,
                                        theWindow.DefaultMediaAsset.CRC);
                                    hasDownloaded = true;
                                }
                                else
                                {
                                    log.Info(String.Format("Media Asset {0} already available on the player - skipping.", theWindow.DefaultMediaAsset.Name));
                                }

                                updateResult &= assetDownloaded;
                            }
                        }
                        if (theWindow.DefaultPlayList != null)
                        {
                            updateResult &= DownloadPlayList(theWindow.DefaultPlayList.PlayListName);
                        }
                        foreach (ScheduledPlayList playList in theWindow.ScheduledPlaylists)
                        {
                            updateResult &= DownloadPlayList(playList.PlayListName);
                        }
                    }
                    #endregion

                    if (updateResult)
                    {
                        updateResult &= layout.Save();
                    }
                    else
                    {
                        log.InfoFormat("Layout {0} was not deployed.", layout.Name);
                    }

                    //update head office an immediatley if we have just deployed the layout in case of power loss
                    if (!configuredLayout.IsDeployed)
                    {
                        m_DravevoServer.SetLayoutDeployStatus(configuredLayout.ID, updateResult);
                    }
                }
                else
                {
                    updateResult = false;
                }
            }
            catch (Exception)
            {
                updateResult = false;
            }
            #endregion

            return updateResult;
        }

        private bool DownloadWidget(string codebase)
        {

            log.DebugFormat("Downloading widget -{0}.", codebase);

            bool result = false;

            try
            {
                string widgetRootDirectory = Path.Combine(Settings.FileSystem.WidgetDirectory, codebase);
                string widgetManifestPath = Path.Combine(widgetRootDirectory, Settings.WidgetManifestName);

                bool requiresUpdate = true;
                if (File.Exists(widgetManifestPath))
                {
                    requiresUpdate = true;
                }

                if (requiresUpdate == true)
                {
                    // Create the widget directory
                    Directory.CreateDirectory(widgetRootDirectory);

                    // Notify the server that we require the widget
                    XmlDocument widgetManifest = m_DravevoServer.GetWidgetManifest(codebase);
                    if (widgetManifest != null)
                    {
                        widgetManifest.Save(widgetManifestPath);
                    }

                }

                result = true;
            }
            catch(Exception e)
            {
                log.ErrorFormat("Exception whilst downloading widget {0} - {1}.", codebase, e.ToString());
            }

            return result;
        }

        private void CleanUpLocalFileSystem()
        {
            log.Debug("Cleaning Local File System.");
            List<String> requiredFiles = new List<string>();

            // Add files that need to be preserved by default
            requiredFiles.Add("box.jpg");
            requiredFiles.Add("drariren ident.swf");
            requiredFiles.Add("defaulttickerrss.xml");
            requiredFiles.Add("DraveVo ident.wmv");

            // Iterate through the configured layouts and get each of the media components
            foreach (string layoutPath in Directory.GetFiles(Settings.FileSystem.ConfigDirectory, "*.l"))
            {
                // Read in the layout and get the required files.
                
                ScheduledLayout scheduledLayout = ScheduledLayout.Load(layoutPath);
                
                requiredFiles.AddRange(scheduledLayout.RequiredMediaFiles);
            }

            // remove files in media that are not in the layout
            foreach (string mediaFilePath in Directory.GetFiles(Settings.FileSystem.MediaDirectory))
            {
                string mediaFile = Path.GetFileName(mediaFilePath);
                if (!requiredFiles.Contains(mediaFile))
                {
                    try
                    {
                        File.Delete(Settings.FileSystem.MediaDirectory + mediaFile);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // clean up old log files
            try
            {
                DirectoryInfo theDirectory = new DirectoryInfo(Settings.FileSystem.LogDirectory);
                FileInfo[] theFileInfos = theDirectory.GetFiles();

                foreach (FileInfo theFileInfo in theFileInfos)
                {
                    string fileInfoExtension = theFileInfo.Extension.ToLower();

                    if (fileInfoExtension != ".log" && fileInfoExtension.StartsWith(".log"))
                    {
                        try
                        {
                            // work out the date
                            int year = Convert.ToInt32(fileInfoExtension.Substring(4, 4));
                            int month = Convert.ToInt32(fileInfoExtension.Substring(8, 2));
                            int day = Convert.ToInt32(fileInfoExtension.Substring(10, 2));

                            DateTime logDate = new DateTime(year, month, day);

                            if (logDate < DateTime.Now.AddDays(-7))
                            {
                                theFileInfo.Delete();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            
            // Syndicated Content
            CleanSyndicatedContentCache();
        }

        private void CleanSyndicatedContentCache()
        {
            try
            {
                // clean up stale syndicated content
                Dictionary<String, MediaAsset> syndicatedContent = new Dictionary<String, MediaAsset>();

                // Obtain the list of available and required RSS Feeds
                // Iterate through the configured layouts and get each of the media components
                foreach (string layoutPath in Directory.GetFiles(Settings.FileSystem.ConfigDirectory, "*.l"))
                {
                    // Read in the layout and get the required files.

                    ScheduledLayout scheduledLayout = ScheduledLayout.Load(layoutPath);
                    List<MediaAsset> syndicatedMediaAssets = scheduledLayout.SyndicatedMediaAssets;

                    foreach (MediaAsset mediaAsset in syndicatedMediaAssets)
                    {
                        // Set the folder name of the feed
                        String localCollectionName = Path.GetFileNameWithoutExtension(mediaAsset.LocalFileName);

                        if (!syndicatedContent.ContainsKey(localCollectionName))
                        {
                            syndicatedContent.Add(localCollectionName, mediaAsset);
                        }
                    }
                }

                // Get the list of currently downloaded syndicated content
                string[] subDirectories = Directory.GetDirectories(Path.Combine(Settings.FileSystem.MediaDirectory, "Syndicated"));

                foreach (string mediaDirectory in subDirectories)
                {
                    // Get the name of the sub directory (has already been validated as a local file name)
                    DirectoryInfo dir = new DirectoryInfo(mediaDirectory);
                    
                    if (syndicatedContent.ContainsKey(dir.Name))
                    {
                        // We have a match now remove unnecessary files from within the subdirectory                    
                        MediaAsset rssMediaAsset = syndicatedContent[dir.Name];

                        // Take the downloaded feed and use the reference to identify media that is still necessary
                        RssChannel downloadedVersion = RssChannel.Load(rssMediaAsset.LocalFileName);

                        // Get the list of syndiated media assets
                        List<String> validSyndicatedContent = new List<String>();
                        
                        foreach (RssItem theItem in downloadedVersion.Items)
                        {
                            if (theItem.Enclosure != null && !validSyndicatedContent.Contains(theItem.Enclosure.LocalLocation))
                            {
                                validSyndicatedContent.Add(Path.GetFileName(theItem.Enclosure.LocalLocation));
                            }

                            // Add all of the media content
                            foreach (RssItem.MediaRss mRss in theItem.MediaRssItems)
                            {
                                if (!validSyndicatedContent.Contains(mRss.LocalLocation))
                                {
                                    validSyndicatedContent.Add(Path.GetFileName(mRss.LocalLocation));
                                }
                            }
                        }
                       
                        // Iterate through the contents of the media directory and look for files that should not exist
                        foreach (FileInfo fileToCheck in dir.GetFiles())
                        {
                            if (!validSyndicatedContent.Contains(fileToCheck.Name))
                            {
                                try
                                {
                                    fileToCheck.Delete();
                                }
                                catch (Exception ex)
                                {
                                    log.ErrorFormat("Exception whilst deleting file from the Syndicated Content Cache - {0}.", ex.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // We need to delete the entire directory
                        try
                        {
                            dir.Delete(true);
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("Exception whilst deleting directory from the Syndicated Content Cache - {0}.", ex.ToString());
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        private bool Connect()
        {
            return m_DravevoServer.Connect();
        }

        private bool Disconnect()
        {
            return m_DravevoServer.Disconnect();
        }

        private bool TryLockConnection()
        {
            // the check and the take are one step, so two threads cannot both take the connection
            lock (m_ConnectionLockSync)
            {
                if (m_IsConnectionLocked)
                {
                    return false;
                }

                m_IsConnectionLocked = true;
                return true;
            }
        }

        private bool PerformUpdate(bool isBootup)
        {
            int maxAttempts = PlayerConfiguration.Instance != null ? PlayerConfiguration.Instance.DialIn.DialInRetries : 12;
            int dialRetryDelayMS = PlayerConfiguration.Instance != null ? PlayerConfiguration.Instance.DialIn.DialRetryDelayMS : (5 * 60 * 1000); // 5 Minutes
            int attempt = 0;

            bool updateResult = false;
            do
            {
                log.Debug("Attempting update");

                if (TryLockConnection())
                {
                    // Get a copy of the current SyncConfig setting so it can be compared later
                    SyncConfig oldSyncConfig = PlayerConfiguration.Instance.SyncConfig;

                    // Connect to SL Server
                    bool connectResult = Connect();

                    if (connectResult == true)
                    {
                        log.Info(String.Format("Attempting to perform update - attempt {0} of {1}.", (attempt + 1).ToString(), maxAttempts.ToString()));
                        OnNewStatusMessage(String.Format(Resources.SignController_Performing_Content_Check_Label, (attempt + 1).ToString(), maxAttempts.ToString()));

                        // Only fetch the server date and time if we do not have it yet
                        if (Settings.HaveServerTime == false)
                        {
                            Settings.HaveServerTime = SetLocalTime();
                        }

                        DateTime downloadTime = DateTime.Now;
                        // Get update configuration from SL Server
                        bool success = GetPlayerConfigurationFromServer(isBootup);

                        if (success == false)
                        {
                            updateResult = false;
                        }
                        else
                        {
                            // check for a new edition
                            if (Settings.Machine.Edition != PlayerConfiguration.Instance.Edition)
                            {
                                // we are not the same edition so set this edition
                                Settings.Machine.Edition = PlayerConfiguration.Instance.Edition;

                                // save the configuration to disk
                                Settings.SaveMachineSettings();

                                // Restart the client to overide the edition change
                                m_InterProcessCommsClient.SendMessage(DravevoIPCMessageType.RestartPlaylist);
                                Environment.Exit(30);
                            }

                            // Check incase we have a new player application to download
                            UpdateApplication();

                            // Perform the main update operation
                            updateResult = UpdateConfiguration();

                            // Try and upload any statistic data
                            ImpressionLogger.UploadCache();

                            // Try and upload any log data
                            UploadLogFiles();

                            // Log the bandwidth
                            LogBandwidthUsage(downloadTime);
                            
                            // Check whether screen commands have changed since the last update
                            ScheduledCommand nextCommand = PlayerConfiguration.Instance.ScreenControlConfig.PeekNextCommand();

                            bool sameCommand = IsSameCommand(nextCommand, m_CurrentCommand);

                            if (!sameCommand)
                            {
                                // Update the Screen control system
                                log.Info("New command - Restarting control timer");

                                if (m_HardwareControlCommandTimer != null)
                                {
                                    m_HardwareControlCommandTimer.Dispose();
                                }

                                m_HardwareControlCommandTimer = null;
                                ThreadPool.QueueUserWorkItem(HardwareControllerThreadProc);
                            }
                            else
                            {
                                log.Info("Same command - Doing nothing");
                                PlayerConfiguration.Instance.ScreenControlConfig.GetNextCommand();
                            }

                            // update control might have restarted the application already in
                            // which case m_HasUpdated will be true
                            if (!m_HasUpdated && !m_MediaPlayerRestarted)
                            {
                                if (CheckSyncConfig(oldSyncConfig) == true)
                                {
                                    // we need to restart the application
                                    m_InterProcessCommsClient.SendMessage(DravevoIPCMessageType.RestartPlayerControl);
                                }
                            }

                            m_HasUpdated = false;
                            m_MediaPlayerRestarted = false;
                        }
                    }

                    Disconnect();
                    m_IsConnectionLocked = false;

                    attempt++;

                    if (!updateResult)
                    {
                        log.Info(String.Format("Update Thread sleeping {0} milliseconds.", dialRetryDelayMS));

                        OnNewStatusMessage(Resources.SignController_Player_Update_Failure_Label);

                        Thread.Sleep(dialRetryDelayMS);
                    }
                }
                else
                {
                    log.Error("Failed to connect.");
                    // Something has failed despite the watchdog
                    OnNewStatusMessage(Resources.SignController_Connectin_In_Use_Label);
                    attempt++;
                    // Sleep before finally exiting so mortality can continue to have a go
                    Thread.Sleep(dialRetryDelayMS);
                }
            }
            while (attempt < maxAttempts && !updateResult);

            return updateResult;
        }

        private bool CheckSyncConfig(SyncConfig oldSyncConfig)
        {
            if (PlayerConfiguration.Instance.SyncConfig != null)
            {
                return PlayerConfiguration.Instance.SyncConfig.Compare(oldSyncConfig);
            }
            else if (oldSyncConfig != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsSameCommand(ScheduledCommand firstCommand, ScheduledCommand secondCommand)
        {
            // Check whether the commands are the same

            bool isSameCommand = false;

            if (firstCommand == null && secondCommand != null)
            {
                isSameCommand = false;
            }
            else if (firstCommand != null && secondCommand == null)
            {
                isSameCommand = false;
            }
            else if (firstCommand == null && secondCommand == null)
            {
                isSameCommand = true;
            }
            else
            {
                isSameCommand = ((firstCommand.Command == secondCommand.Command) && (firstCommand.CommandTime.TimeOfDay == secondCommand.CommandTime.TimeOfDay));
            }

            return isSameCommand;
        }

        private bool SendSystemConfiguration()
        {
            log.Debug("Sending System Configuration");
            bool result = false;

            StreamWriter swInfo = null;
            StreamWriter swDelta = null;
            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(SystemInformation));
                SystemInformation previousInfo = null;

                if (File.Exists(Settings.FileSystem.TempDirectory + "systeminformation.xml"))
                {
                    StreamReader sr = null;
                    try
                    {
                        sr = new StreamReader(Settings.FileSystem.TempDirectory + "systeminformation.xml");
                        // A SystemInformation file exists - Read this information
                        previousInfo = (SystemInformation)xml.Deserialize(sr);
                    }
                    catch
                    {
                        previousInfo = null;
                    }
                    finally
                    {
                        if (sr != null)
                        {
                            sr.Close();
                        }
                    }
                }

                // Retreive the current information
                SystemInformation currentInfo = Utilities.Instance.GetSystemInformation();
                SystemInformation deltaInfo = null;

                if (previousInfo != null)
                {
                    // Compare the two and create a delta
                    deltaInfo = SystemInformation.GetDelta(previousInfo, currentInfo);
                }
                else
                {
                    // We ain't got no previous info - so send everything
                    deltaInfo = currentInfo;
                }

                // Save the current information to disk
                swInfo = new StreamWriter(Settings.FileSystem.TempDirectory + "systeminformation.xml", false);
                xml.Serialize(swInfo, currentInfo);
                swInfo.Flush();

                swDelta = new StreamWriter(Settings.FileSystem.TempDirectory + "deltasysteminformation.xml", false);
                xml.Serialize(swDelta, deltaInfo);
                swDelta.Flush();

                result = true;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exception whilst Sending System Configuration - {0}", e.Message);
                result = false;
            }
            finally
            {
                if (swInfo != null)
                {
                    swInfo.Close();
                }

                if (swDelta != null)
                {
                    swDelta.Close();
                }
            }

            if (result == true)
            {
                m_DravevoServer.UploadSystemInformation();
            }
            
            return result;
        }

        private void UploadLogFiles()
        {
            if (PlayerConfiguration.Instance.UploadLogs)
            {
                log.Info("Player is configured to upload local log files.");
                bool logFileCreated = false;

                string zipArchive = string.Empty;
                try
                {
                    log.Info("Zipping local log files.");
                    zipArchive = Settings.FileSystem.TempDirectory + Settings.Machine.SerialNumber + "_Logs_" + DateTime.Now.Ticks.ToString() + ".zip";

                    // Create a zip archive of the files found in the logging directory
                    FastZip fz = new FastZip();
                    fz.CreateZip(zipArchive, Settings.FileSystem.LogDirectory, false, "", "");
                    logFileCreated = true;

                }
                catch (Exception e)
                {
                    log.Error(String.Format("Exception whilst zipping local log files {0}.", e.Message));
                }

                if (logFileCreated)
                {
                    try
                    {
                        log.Info("Uploading log files to server.");
                        // Upload the files to the server
                        m_DravevoServer.UploadLogFile(zipArchive);
                    }
                    catch (Exception e)
                    {
                        log.Error(String.Format("Exception whilst uploading log files to server {0}.", e.Message));
                    }
                }

                if (File.Exists(zipArchive))
                {
                    // Remove the Zip archive
                    try
                    {
                        File.Delete(zipArchive);
                    }
                    catch (Exception ex)
                    {
                        log.Error(String.Format("Exception whilst deleting the uploaded log file zip archive - {0}.", ex.Message));
                    }
                }
            }
        }

        private bool UpdateApplication()
        {
            if (PlayerConfiguration.Instance.PlayerApplication != null)
            {
                OnNewStatusMessage(Resources.SignController_Application_Update_In_Progress_Label);

                log.Info("Performing player application update.");
                // We have a player application file available to download - compare version information
                PlayerApplication playerApplication = PlayerConfiguration.Instance.PlayerApplication;

                Version currentVersion = Assembly.GetCallingAssembly().GetName().Version;
                if (currentVersion >= playerApplication.ApplicationVersion)
                {
                    log.Info(String.Format("Current application version {0} is greater than configured application version {1} - posting current application version to server.", currentVersion.ToString(), playerApplication.ApplicationVersion.ToString()));

                    // Need to notify the head office of the current version of the application in case it is newer than the 
                    // one we has as our configured version

                    // CurrentVersion is already set in the update configuration operation so don't do it again

                    return true;
                }
                else
                {
                    bool updateResult = m_DravevoServer.GetMediaFile(
                        playerApplication.FileName,
                        (Settings.FileSystem.UpgradeDirectory + playerApplication.FileName),
                        playerApplication.CRC);
                    if (updateResult == true)
                    {
                        // Ok - we have the value - let's begin the update process
                        // First Step - Unzip the file
                        FastZip fastZip = new FastZip();
                        try
                        {

                            if (Settings.Machine.Edition == DravevoClientEdition.SignController)
                            {
                                fastZip.ExtractZip((Settings.FileSystem.UpgradeDirectory + playerApplication.FileName), (Settings.FileSystem.UpgradeDirectory), string.Empty);
                            }
                            else
                            {
                                fastZip.ExtractZip((Settings.FileSystem.UpgradeDirectory + playerApplication.FileName), (Settings.FileSystem.InstallationDirectory), string.Empty);
                            }

                            try
                            {
                                File.Delete(Settings.FileSystem.UpgradeDirectory + playerApplication.FileName);
                            }
                            catch (Exception e)
                            {
                                log.Error(String.Format("Exception whilst deleting application update file - {0}.", e.Message));
                            }


                            // Perform Reset operation - by now we will have terminated out of the application - delay means that
                            // the player will not be force reset again
                            Thread.Sleep(60000);

                            if (Utilities.Instance != null)
                            {
                                Utilities.Instance.Reset();
                            }
                        }
                        catch (Exception e)
                        {
                            // Unzip operation has gone wrong - return update with failed flag
                            updateResult = false;
                            log.Error(String.Format("Exception whilst unzipping player application update - {0}.", e.Message));
                        }

                        return updateResult;
                    }
                    else
                    {
                        // We don't have the file which was expected!
                        log.Info("Application Update Zip file was not successfully downloaded.");
                        return false;
                    }
                }
            }
            else
            {
                log.Info("No Player Application update.");
                return true;
            }
        }

        private bool LogBandwidthUsage(DateTime date)
        {
            bool result = true;

            try
            {
                // Get the usage from the local file system
                int localUsage = DravevoServerTransactionLog.GetUsageForMonth(date);

                // Get the info from the modem
                int otherUsage = 0;
                string serialNumber = string.Empty;
                if (Modem.Instance != null && Modem.Instance.IsActiveConnection)
                {
                    serialNumber = Modem.Instance.SerialNumber;
                    otherUsage = Modem.Instance.GetUsageForMonth(date);
                }
                
                // Offset of the local time from UTC
                TimeSpan ofs = date.Subtract(date.ToUniversalTime());
                
                // Send the update to the Portal
                result = m_DravevoServer.LogBandwidthUsage(localUsage, serialNumber, otherUsage, ofs);
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exception whilst logging bandwidth  usage - {0}.", e.ToString());
                result = false;
            }

            return result;
        }

        private bool DownloadRssFeed(MediaAsset theMediaAsset)
        {
            bool allFilesCached = true;
            try
            {
                Uri theFeedUri = new Uri(theMediaAsset.Name);

                string requestUrl = theFeedUri.Host + ":" + theFeedUri.Port.ToString();
                HttpClient theClient = new HttpClient(requestUrl);
                theClient.Scheme = theFeedUri.Scheme;

                string feedPath = theFeedUri.PathAndQuery;
                if (feedPath.Length > 0 && feedPath[0] == '/')
                {
                    feedPath = feedPath.Substring(1, feedPath.Length - 1);
                }

                XmlDocument theFeed = theClient.GetXml(feedPath);

                if (theFeed != null)
                {
                    log.Debug("Feed Xml Downloaded successfully - getting other data");
                    try
                    {
                        RssChannel theChannel = new RssChannel(theMediaAsset.LocalFileName, theFeed);

                        

                        // Check cache directory exists
                        if (!Directory.Exists(Path.Combine(Settings.FileSystem.MediaDirectory, theChannel.CacheLocation)))
                        {
                            Directory.CreateDirectory(Path.Combine(Settings.FileSystem.MediaDirectory, theChannel.CacheLocation));
                        }

                        foreach (RssItem item in theChannel.Items)
                        {
                            if (item.Enclosure != null)
                            {
                                allFilesCached &= DownloadExternalObject(item.Enclosure.Url, Path.Combine(Settings.FileSystem.MediaDirectory, item.Enclosure.LocalLocation));
                            }

                            if (item.MediaRssItems.Count > 0)
                            {
                                foreach (RssItem.MediaRss mediaRSS in item.MediaRssItems)
                                {
                                    allFilesCached &= DownloadExternalObject(mediaRSS.Url, Path.Combine(Settings.FileSystem.MediaDirectory, mediaRSS.LocalLocation));
                                }
                            }
                        }

                        if (allFilesCached)
                        {
                            theFeed.Save(Settings.FileSystem.MediaDirectory + theMediaAsset.LocalFileName);
                        }
                    }
                    catch (Exception e)
                    {
                        log.DebugFormat("Exception whilst saving RSS Feed - {0}.", e.StackTrace);
                        if (File.Exists(Settings.FileSystem.MediaDirectory + theMediaAsset.LocalFileName))
                        {
                            allFilesCached = true;
                        }
                        else
                        {
                            allFilesCached = false;
                        }
                    }
                }
                else
                {
                    log.Debug("Feed not downloaded");
                    // We have no local copy to use so the update will fail
                    if (File.Exists(Settings.FileSystem.MediaDirectory + theMediaAsset.LocalFileName))
                    {
                        allFilesCached = true;
                    }
                    else
                    {
                        allFilesCached = false;
                    }
                }
            }
            catch (Exception e)
            {

                string errorMessage = e.Message;
                if (e.InnerException != null)
                {
                    errorMessage = e.InnerException.Message;
                }
                log.DebugFormat("Exception whilst Downloading Rss Feed - {0}.", errorMessage);

                if (File.Exists(Settings.FileSystem.MediaDirectory + theMediaAsset.LocalFileName))
                {
                    allFilesCached = true;
                }
                else
                {
                    allFilesCached = false;
                }
            }
            
            return allFilesCached;
        }

        private bool DownloadExternalObject(string remoteLocation, string localFilePath)
        {
            bool allFilesCached = true;

            if (!IsWithinDirectory(Settings.FileSystem.MediaDirectory, localFilePath))
            {
                log.WarnFormat("External object {0} has a local location outside the media directory - skipping.", remoteLocation);
                return false;
            }

            Uri remoteUri = new Uri(remoteLocation);

            string resource = remoteUri.PathAndQuery;
            if (resource.Length > 0 && resource[0] == '/')
            {
                resource = resource.Substring(1, resource.Length - 1);
            }

            if (!File.Exists(localFilePath))
            {
                string requestUrl = remoteUri.Host + ":" + remoteUri.Port.ToString();

                HttpClient client = new HttpClient(requestUrl);
                client.Scheme = remoteUri.Scheme;

                bool success = client.GetFile(resource, localFilePath, -1L, false);
                if (success && Settings.Machine.Edition != DravevoClientEdition.SignController)
                {
                    hasDownloaded = true;
                }

                allFilesCached &= success;
            }

            return allFilesCached;
        }

        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            string root = Path.GetFullPath(String.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private bool DownloadPlayList(string playListName)
        {
            log.Info("Checking if play list is available locally before downloading.");
            PlayList list = PlayList.Load(playListName, false);
            
            if (list == null)
            {
                // We have to use temp first
                list = PlayList.Load(playListName, true);
            }

            if (list == null)
            {
                //we have not got the play list locally so download it from the server.
                log.Info("Downloading play list " + playListName + " from server.");
                XmlDocument theXmlList = m_DravevoServer.GetPlaylist(playListName);

                if (theXmlList == null)
                {
                    log.Warn("Play list XML file was not downloaded.");
                    return false;
                }

                try
                {
                    list = new PlayList(playListName, theXmlList);
                    hasDownloaded = true;
                }
                catch (Exception ex)
                {
                    log.Error("Exception whilst creating play list object - " + ex.Message + ".");
                    return false;
                }
            }

            log.Info("Downloading media assets for play list " + playListName + ".");
            bool allFilesCached = true;

            foreach (MediaAsset playlistMediaAsset in list.MediaAssets)
            {
                // if the file is not on the cms ignore it
                if (playlistMediaAsset.IsPhysicalFile)
                {
                    if (playlistMediaAsset.Type == MediaType.RssFeed)
                    {
                        AddSyndicatedContentToUpdate(playlistMediaAsset);

                        if (!feedsSyncedThisRun.Contains(playlistMediaAsset.Name))
                        {
                            allFilesCached &= DownloadRssFeed(playlistMediaAsset);

                            if (allFilesCached)
                            {
                                feedsSyncedThisRun.Add(playlistMediaAsset.Name);
                            }
                        }
                    }
                    else if (playlistMediaAsset.RequiresDownload)
                    {
                        log.Info(String.Format("Downloading Media Asset {0} from the server.", playlistMediaAsset.Name));

                        allFilesCached &= m_DravevoServer.GetMediaFile(
                            playlistMediaAsset.Name,
                            Settings.FileSystem.MediaDirectory + playlistMediaAsset.Name,
                            playlistMediaAsset.CRC);
                        
                        hasDownloaded = true;
                    }
                    else
                    {
                        log.Info(String.Format("Media Asset {0} already available on the player - skipping.", playlistMediaAsset.Name));
                    }
                }

            }

            if (list.DependantAssets.Count > 0)
            {
                log.Info(String.Format("Downloading dependant files for play list {0}.", playListName));
            }
            else
            {
                log.Info(String.Format("No dependant files for play list {0}.", playListName));
            }

            foreach (DependantFile dependantFile in list.DependantAssets)
            {


                if (!(dependantFile.DPath.StartsWith("http://") || dependantFile.DPath.StartsWith("https://")))
                {
                    string localDependantFile = Path.Combine(Settings.FileSystem.MediaDirectory, dependantFile.LocalFileName);

                    if (File.Exists(localDependantFile))
                    {
                        if (Crc32.GetCrc(localDependantFile) == dependantFile.CRC)
                        {
                            log.Info(String.Format("Dependant File {0} already available on the player - skipping.", dependantFile.LocalFileName));
                        }
                        else
                        {
                            log.Info(String.Format("Downloading Dependant File {0} from the server.", dependantFile.LocalFileName));
                            allFilesCached &= m_DravevoServer.GetMediaFile(
                                dependantFile.DPath,
                                Settings.FileSystem.MediaDirectory + dependantFile.LocalFileName,
                                dependantFile.CRC);
                            hasDownloaded = true;
                        }
                    }
                    else
                    {
                        log.Info(String.Format("Downloading Dependant File {0} from the server.", dependantFile.LocalFileName));
                        allFilesCached &= m_DravevoServer.GetMediaFile(
                            dependantFile.DPath,
                            Settings.FileSystem.MediaDirectory + dependantFile.LocalFileName,
                            dependantFile.CRC);
                        hasDownloaded = true;
                    }
                }
            }


            if (allFilesCached)
            {
                allFilesCached = list.Save();
            }

            return allFilesCached;
        }

        private bool GetPlayerConfigurationFromServer(bool isBootup)
        {
            bool result = true;

            log.Info("Getting Player Player Configuration. From Server");
            
            // Get the XML Configuration
            XmlDocument current = null;

            if (isBootup)
            {
                current = m_DravevoServer.Bootup(SIGNCONTROLLER_VERSION, Settings.Machine.Edition);
            }
            else
            {
                current = m_DravevoServer.GetConfig();
            }
         
            if (current != null)
            {
                try
                {
                    // Update Configuration    
                    PlayerConfiguration.Instance.Update(current);
                }
                catch (Exception e)
                {
                    log.Error(String.Format("Exception whilst initalising Player Configuration from XML - {0}.", e.Message));
                    result = false;
                }
            }
            else
            {
                log.Info("Player Configuration could not be downloaded.");
                result = false;
            }

            return result;
        }

        private bool SetLocalTime()
        {
            DateTime? serverDateTime = m_DravevoServer.GetDateTime();
            bool setFlag = false;

            if (serverDateTime.HasValue)
            {
                try
                {
                    // We have a service which returns utils for setting the time
                    if (Utilities.Instance != null)
                    {
                        setFlag = Utilities.Instance.SetLocalTime(serverDateTime.Value);
                    }
                }
                catch (Exception e)
                {
                    log.Error(String.Format("Exception while setting the local time - {0}.", e.Message));
                    setFlag = false;
                }
            }

            return setFlag;
        }

        private void UpdateWorker()
        {
            try
            {
                log.Info("Starting Update Thread.");

                while (true)
                {
                    bool result = false;

                    // Determienm if the update is the bootup sequence or a regular update
                    if (m_IsBootup)
                    {
                        result = PerformBootup();
                        m_IsBootup = false;
                    }
                    else
                    {
                        result = PerformUpdate();
                    }

                    if (result)
                    {
                        log.Info("Play update executed successfully.");
                    }
                    else
                    {
                        log.Warn("Player update was not successfully completed.");
                    }
  
                    //Determine the next dial in time
                    DateTime updateTime = DateTime.MinValue;

                    if (PlayerConfiguration.Instance.DialIn.DialInTimingPreference == DialInTimingPreference.Interval)
                    {
                        // Add an interval in minutes determined by the user
                        int minutes = PlayerConfiguration.Instance.DialIn.DialInFrequency;
                        updateTime = DateTime.Now.AddMinutes(minutes);
                    }
                    else
                    {
                        // Need to find out if player was started from the backup mechanism already
                        // if we've just started from the watchdog mechanism poll the server atonce
                        if (PlayerConfiguration.Instance != null)
                        {
                            log.Info("Setting next dial in time from PlayerConfiguration.Instance.");
                            updateTime = PlayerConfiguration.Instance.DialIn.DialInTime;
                        }
                        else
                        {
                            log.Info("No player PlayerConfiguration.Instance available setting the next dial in time to NOW.");
                            updateTime = DateTime.Now;
                        }

                        // Check to see if the time just determined is in the past
                        if (updateTime <= DateTime.Now)
                        {
                            log.Info("Next dial in time is in the past - adding a day.");
                            // Force the player to wait another day
                            updateTime = updateTime.AddDays(1);
                        }

                    }

                    log.Info(String.Format("Next Dial In Time is {0}", updateTime.ToString("yyyy-MM-dd HH:mm:ss")));
                    OnNewStatusMessage(String.Format(Resources.SignController_Next_Dial_In_Time_Label, updateTime.ToString("yyyy-MM-dd HH:mm:ss")));

                    TimeSpan span = updateTime.Subtract(DateTime.Now);
                    log.Info(String.Format("Update thread sleeping {0} milliseconds.", span.TotalMilliseconds.ToString()));

                    Thread.Sleep((int)span.TotalMilliseconds);
                }

            }
            catch (Exception e)
            {                
                OnThreadException(e);
            }
        }

        private void AddSyndicatedContentToUpdate(MediaAsset feed)
        {
            lock (_SyndicatedContentToUpdate)
            {
                if (!_SyndicatedContentToUpdate.ContainsKey(feed.Name))
                {
                    _SyndicatedContentToUpdate.Add(feed.Name, feed);
                }
            }
        }

        private void SyndicatedContentUpdateWorker()
        {
#if !DEBUG
            try
            {
#endif
                while (true)
                {
                    if (PlayerConfiguration.Instance.DialIn.SeperateSyndicatedContentUpdate && !m_IsConnectionLocked)
                    {
                        try
                        {
                            // the feeds are copied under the lock and downloaded outside it
                            List<MediaAsset> feeds;
                            lock (_SyndicatedContentToUpdate)
                            {
                                feeds = new List<MediaAsset>(_SyndicatedContentToUpdate.Values);
                            }
                            foreach (MediaAsset feed in feeds)
                            {
                                DownloadRssFeed(feed);
                            }
                        }
                        catch (Exception e)
                        {
                            log.ErrorFormat("Exception whilst updating an RSS Feed {0}.", e.ToString());
                        }
                    }
                    
                    Thread.Sleep(PlayerConfiguration.Instance.DialIn.SyndicatedContentUpdateFrequency * 60000); // Outputs 60000, i.e. num of milliseconds in a min
                }

#if !DEBUG
            }
            catch(Exception ex)
            {
                OnThreadException(ex);
            }
#endif

        }
        
        private void MortalityWorker()
        {
            try
            {
                log.Info("Starting Mortality Thread");

                int minutes = PlayerConfiguration.Instance.DialIn.MortalityDialInFrequency;
                if (minutes <= 0)
                {
                    // Just in case
                    minutes = 1;
                }

                // calculate the first mortality update preferenece
                DateTime nextCheckin = DateTime.Now.AddMinutes(minutes);

                while (true)
                {
                    //update the next mortality dial in time
                    log.Info(String.Format("Next Mortality Dial In Time {0}.", nextCheckin.ToString("yyyy-MM-dd HH:mm:ss")));
                    OnNewStatusMessage(String.Format(Resources.SignController_Health_Check_Time_Label, nextCheckin.ToString("yyyy-MM-dd HH:mm:ss")));

                    //calculate the length of time until the next dial in is required
                    TimeSpan ts = nextCheckin.Subtract(DateTime.Now);

                    //sleep until the next dial in
                    log.Info(String.Format("Mortality Thread is sleeping for {0} milliseconds.", ((int)ts.TotalMilliseconds).ToString()));
                    Thread.Sleep((int)Math.Max(0, ts.TotalMilliseconds));

                    // Determine if the update is already occuring
                    // Try and perform a mortality checkin
                    // May not even need to keep the interface alive for this as it is effectively a connectionless tcp packet
                    // though useful to confirm that a player is still alive
                    if (TryLockConnection())
                    {
                        Connect();
                        try
                        {
                            log.Info("Performing Mortality Dial In");
                            OnNewStatusMessage(Resources.SignController_Performing_Health_Check_Label);
                            m_DravevoServer.CheckIn();

                        }
                        catch (Exception e)
                        {
                            log.Error(String.Format("Exception whilst performing Mortality Dial In - {0}.", e.Message));
                        }

                        // if we do not have the server date/time yet
                        // update the date/time as part of this operation                                                
                        if (Settings.HaveServerTime == false)
                        {
                            Settings.HaveServerTime = SetLocalTime();
                        }

                        Disconnect();
                        m_IsConnectionLocked = false;
                    }

                    nextCheckin = nextCheckin.AddMinutes(Math.Max(1, PlayerConfiguration.Instance.DialIn.MortalityDialInFrequency));
                }

            }
            catch (Exception e)
            {
                OnThreadException(e);
            }
        }

        private void SystemMonitorWorker()
        {
            try
            {
                // Sleep for 30 minutes before attempting to ansychronously send System Information - effectively
                // resolves potential duplicate messages when a player is starting up
                System.Threading.Thread.Sleep(1000 * 60 * 30);

                // Send the System Configuration once a day
                while (true)
                {
                    //Time to send System Configuration
                    if (TryLockConnection())
                    {
                        Connect();
                        SendSystemConfiguration();
                        Disconnect();
                        m_IsConnectionLocked = false;
                    }

                    DateTime monitorTime = DateTime.Now;
                    monitorTime = monitorTime.AddDays(1);

                    // Sleep for a day
                    TimeSpan span = monitorTime.Subtract(DateTime.Now);
                    System.Threading.Thread.Sleep((int)span.TotalMilliseconds);
                }
            }
            catch (Exception e)
            {
                OnThreadException(e);
            }
        }

        private void RebootWorker()
        {
            try
            {
                bool rebootFlag = false;
                while (rebootFlag != true)
                {
                    DateTime currentTime = DateTime.Now;
                    DateTime rebootTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day,
                                            Settings.Machine.RebootTime.Hour, Settings.Machine.RebootTime.Minute, Settings.Machine.RebootTime.Second);

                    if (rebootTime < currentTime)
                    {
                        // We need to set the reboot time for the next day
                        rebootTime = rebootTime.AddDays(1);
                    }

                    log.DebugFormat("Next auto reboot time is {0}.", rebootTime.ToString("dd/MM/yyyy HH:mm:ss"));

                    // determine the difference between the now time and the reboot time
                    Thread.Sleep((int)rebootTime.Subtract(currentTime).TotalMilliseconds);

                    if (PlayerConfiguration.Instance.RebootEnabled)
                    {
                        log.Debug("Reboot Enabled....rebooting the device.");

                        // wait until any pending updates are complete before performing the reboot,
                        // then shut out any other updates from occuring
                        while (!TryLockConnection())
                        {
                            Thread.Sleep(30000);
                        }

                        rebootFlag = true;

                        // reboot the device
                        Utilities.Instance.Reset();
                    }
                    else
                    {
                        log.Debug("Auto Reboot disabled.");
                    }
                }
            }
            catch (Exception e)
            {
                OnThreadException(e);
            }
        }

        private void OnNewStatusMessage(String message)
        {
            if (PlayerStatus != null)
            {
                PlayerStatus(new SignControllerStatusEventArgs(message));
            }
        }

        private void OnNewStatusMessage(String message, SignControllerStatusEventType type)
        {
            if (PlayerStatus != null)
            {
                PlayerStatus(new SignControllerStatusEventArgs(message, type));
            }
        }

        private void OnThreadException(Exception ex)
        {
            if (ThreadException != null)
            {
                ThreadException(new WorkerThreadExceptionEventArgs(ex));
            }
        }

        #endregion

    }

}
