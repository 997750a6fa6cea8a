using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using log4net;
using DrariRen.DraveVo.MiddleLayer.Interupt;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// A singleton object that provides the loading/updating and saving of the player
    /// configuration that is provided by the PIMS via the rss feed.
    /// </summary>
    public class PlayerConfiguration
    {
        #region Member variables
        private static readonly ILog log = LogManager.GetLogger(typeof(PlayerConfiguration));
        //general 
        private string m_SerialNumber;
        private int m_Edition;
        private DialIn m_DialIn;
        private PlayerApplication m_PlayerApplication;
        private bool m_UploadLogs;
        private bool m_DeleteLogs;
        private bool m_RebootEnabled;

        private string m_PendingDefaultPlayListName;
        private int m_MonthlyDravevoBandwidth;
        private int m_MonthlyMobileDataBandwidth;
        private int m_MobileDataAdjustment;
        
        private Source m_DefaultSource;
        private MediaPlayerPosition m_Position;
        private ImpressionLoggingMode m_ImpressionLoggingMode;

        //content
        private string m_DefaultPlayListName;
        
        //schedule
        private ConfiguredLayout m_DefaultLayout;
        private List<ConfiguredLayout> m_ConfiguredLayouts;
        
        //Interupt
        private List<InteruptDevice> m_InteruptDevices;

        //ScreenControl
        private ScreenControlConfig m_ScreenControlConfig;

        //Synchronisation
        private SyncConfig m_SyncConfig;

        /// <summary>
        /// Singleton variable
        /// </summary>
        private static PlayerConfiguration m_Instance;

        /// <summary>
        /// The Original XML document for saving.
        /// </summary>
        private XmlDocument m_OriginalXMLDoc;

        private bool m_ScheduleUpdated;
        private bool m_SoftConfigUpdateRequired;
        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor to set all objects and structures to a default state.
        /// </summary>
        private PlayerConfiguration()
        {
            SetDefault();
        }

        /// <summary>
        /// Constructor used to configure the player instance given a configuration xml document.
        /// </summary>
        /// <param name="xmlDoc">The configuration xmldoc that describes the player configuration.</param>
        private PlayerConfiguration(XmlDocument xmlDoc)
        {
            SetDefault();
            Configure(xmlDoc, true);
        }

        #endregion

        /// <summary>
        /// Used to set all member variables to a default state.
        /// </summary>
        private void SetDefault()
        {
            m_SerialNumber = string.Empty;
            m_DefaultPlayListName = string.Empty;
            m_Edition = 0;
            m_DialIn = new DialIn();
            m_PlayerApplication = null;

            m_UploadLogs = false;
            m_DeleteLogs = false;
            m_RebootEnabled = true;
            m_PendingDefaultPlayListName = string.Empty;
            
            m_ImpressionLoggingMode = ImpressionLoggingMode.Off;

            m_ScheduleUpdated = false;
            m_SoftConfigUpdateRequired = false;

            m_MonthlyDravevoBandwidth = 314572800;
            m_MonthlyMobileDataBandwidth = 314572800;
            m_MobileDataAdjustment = 0;

            m_InteruptDevices = new List<InteruptDevice>();

            m_DefaultSource = Source.Unknown;
            m_Position = new MediaPlayerPosition();

            //Screen control
            m_ScreenControlConfig = new ScreenControlConfig();

        }

        #region Properties

        /// <summary>
        /// Accessor for the singleton.
        /// </summary>
        public static PlayerConfiguration Instance
        {
            get
            {
                // The lazy creation has no lock, so two threads reading this first at the same
                // time could each call Load and build separate instances.
                if (m_Instance == null)
                {
                    m_Instance = PlayerConfiguration.Load();
                }
                return m_Instance;
            }
        }

        public string SerialNumber => m_SerialNumber;

        /// <summary>
        /// The Edition number of the configuration
        /// </summary>
        public DravevoClientEdition Edition
        {
            get
            {
                DravevoClientEdition edition = DravevoClientEdition.Display;
                // Unknown edition numbers map to Display, the same as 0.
                switch (m_Edition)
                {
                    case 1: edition = DravevoClientEdition.Desktop; break;
                    case 2: edition = DravevoClientEdition.ScreenSaver; break;
                    case 0: edition = DravevoClientEdition.Display; break;
                    default: edition = DravevoClientEdition.Display; break;
                }
                return edition;
            }
        }

        /// <summary>
        /// The Default Playlist Deployed to the player.
        /// </summary>
        public string DefaultPlayListName
        {
            get { return m_DefaultPlayListName; }
            set { m_DefaultPlayListName = value; }
        }


        /// <summary>
        /// Accessor for the Player Application Data object that holds information
        /// relating to a player application update. May be null, check accordingly.
        /// </summary>
        public PlayerApplication PlayerApplication
        {
            get { return m_PlayerApplication; }
        }

        public SyncConfig SyncConfig
        {
            get { return m_SyncConfig; }
        }

        /// <summary>
        /// Accessor for the Dial in Data object. The object that holds all dial in info
        /// this object should never be null, but can hold a status of unavailable.
        /// </summary>
        public DialIn DialIn
        {
            get { return m_DialIn; }
        }

        /// <summary>
        /// Flag that indicates whether the player should upload it's logs this
        /// configuration cycle.
        /// </summary>
        public bool UploadLogs
        {
            get { return m_UploadLogs; }
        }

        /// <summary>
        /// Flag that indicates whether the player should delete it's logs this 
        /// configuration cycle.
        /// </summary>
        public bool DeleteLogs
        {
            get { return m_DeleteLogs; }
        }

        /// <summary>
        /// Flag that indicates whether reboots are enabled for this client.
        /// </summary>
        public bool RebootEnabled
        {
            get
            {
                // override enabled flag to prevent reboots on DIL variants
                bool enabled = false;
                // This uses the machine's edition, not the edition in this configuration. Any
                // edition not listed falls through with reboots disabled.
                switch (Settings.Machine.Edition)
                {
                    case DravevoClientEdition.Display:
                    case DravevoClientEdition.Lite:
                        enabled = m_RebootEnabled;
                        break;
                    case DravevoClientEdition.Desktop:
                    case DravevoClientEdition.ScreenSaver:
                        enabled = false;
                        break;
                }
                return enabled;

            }
        }

        /// <summary>
        /// This is the default playlist that has only been configured
        /// it has not been deployed to the player yet. When this occurs this
        /// value is lost.
        /// </summary>
        public string PendingDefaultPlayListName
        {
            get { return m_PendingDefaultPlayListName; }
            set { m_PendingDefaultPlayListName = value; }
        }

        /// <summary>
        /// True if this configuration has an update to the schedule 
        /// that has not been gathered and updated yet.
        /// </summary>
        public bool ScheduleUpdated
        {
            get { return m_ScheduleUpdated; }
        }

        /// <summary>
        /// True if any of the configured values should be used immediately.
        /// only used by configure section on startup.
        /// </summary>
        public bool SoftUpdateRequired
        {
            get { return this.m_SoftConfigUpdateRequired; }
            set { this.m_SoftConfigUpdateRequired = value; }
        }

        public int MonthlyDravevoBandwidthBytes
        {
            get { return m_MonthlyDravevoBandwidth; }
        }

        public int MonthlyMobileDataBandwidthBytes
        {
            get { return m_MonthlyMobileDataBandwidth; }
        }

        public int MobileDataAdjustment
        {
            get { return m_MobileDataAdjustment; }
        }

        /// <summary>
        /// Accessor for the Scheduled layouts that have been configured
        /// via the configuration.
        /// </summary>
        public List<ConfiguredLayout> ConfiguredLayouts
        {
            get
            {
                if (m_ConfiguredLayouts == null)
                {
                    m_ConfiguredLayouts = new List<ConfiguredLayout>();
                }
                return m_ConfiguredLayouts;
            }
        }

        /// <summary>
        /// Accessor for the Default layout that is configured to play whenever
        /// no scheduled layout is available for display.
        /// </summary>
        public ConfiguredLayout DefaultLayout
        {
            get { return m_DefaultLayout; }
        }

        /// <summary>
        /// Accessor for the Impression Logging Mode, how should the layouts
        /// be logging their impressions for DoubleClick.
        /// </summary>
        public ImpressionLoggingMode ImpressionLoggingMode
        {
            get { return m_ImpressionLoggingMode; }
        }

        /// <summary>
        /// Accessor for all the Interupt Devices that have been configured to alter 
        /// the schedule.
        /// </summary>
        public List<InteruptDevice> InteruptDevices
        {
            get { return m_InteruptDevices; }
        }

        public Source DefaultSource
        {
            get { return this.m_DefaultSource; }
        }

        public MediaPlayerPosition Position
        {
            get { return m_Position; }
        }

        public ScreenControlConfig ScreenControlConfig
        {
            get { return m_ScreenControlConfig; }
        }

        #endregion

        /// <summary>
        /// The method that takes a configurataion xml document and configures
        /// the player accordingly, creating all values and objects.
        /// </summary>
        /// <param name="doc">The configuration xml document to configure the player with.</param>
        /// <returns>Indication of whether the configuration attempt was successful or not.</returns>
        private bool Configure(XmlDocument doc)
        {
            return Configure(doc, false);
        }


        /// <summary>
        /// The method that takes a configurataion xml document and configures
        /// the player accordingly, creating all values and objects.
        /// </summary>
        /// <param name="doc">The configuration xml document to configure the player with.</param>
        /// <param name="isLocal">True if this configuration is a local configuration.</param>
        /// <returns>Indication of whether the configuration attempt was successful or not.</returns>
        private bool Configure(XmlDocument doc, bool isLocal)
        {
            // The flag is reset first, so it reflects only the document passed in this call.
            m_ScheduleUpdated = false;
            log.Info(string.Format("Configuring player with xml - {0}.", doc.ToString()));
            //get the document element
            XmlElement appElement = doc.DocumentElement;
            //check it is the correct type
            if (appElement.Name != "Application")
            {
                throw new Exception("Cannot create PlayerConfiguration object: A valid XML Document has not been passed to the constructor.");
            }
            
            //Edition
            XmlNode edition = appElement.SelectSingleNode("Edition");
            if (edition != null)
            {
                m_Edition = Convert.ToInt32(edition.InnerText);
            }

            //configure content
            ConfigureContent(appElement, isLocal);

            //configure interupts
            ConfigureInterrupts(appElement);

            //configure the dialin
            ConfigureDialIn(appElement);

            //configure player updates
            ConfigurePlayerUpdates(appElement);

            //configure the logging items and reboot
            ConfigureLogging(appElement);

            //configure player reboots
            ConfigureAutomaticReboot(appElement);

            //configure if there are bandwidth settings
            ConfigureBandwidthSettings(appElement);

            //configure the default source
            ConfigureDefaultSource(appElement);

            //configure the media player position
            ConfigureMediaPlayerPosition(appElement);

            //configure the screen control
            ConfigureScreenControl(appElement);

            ConfigureSync(appElement);
            // The document is kept only once it is accepted, so a rejected document never becomes
            // the one that Save writes.
            m_OriginalXMLDoc = doc;
            return true;
        }

        private void ConfigureSync(XmlElement element)
        {
            XmlNode syncNode = element.SelectSingleNode("Sync");
            if (syncNode != null)
            {
                // This throws when the Sync node has no "enabled" attribute. Any value other than
                // "true", in any case, disables sync.
                if (syncNode.Attributes["enabled"].Value.ToLower() == "true")
                {
                    int id = Convert.ToInt32(syncNode.Attributes["id"].Value);
                    XmlNode portNode = syncNode.SelectSingleNode("Port");
                    XmlNode sendPortNode = syncNode.SelectSingleNode("SendPort");
                    XmlNode timeoutNode = syncNode.SelectSingleNode("Timeout");
                    XmlNode memberIdNode = syncNode.SelectSingleNode("MemberId");
                    XmlNode thresholdNode = syncNode.SelectSingleNode("MissedSyncThreshold");
                    XmlNode membersNode = syncNode.SelectSingleNode("Members");
                    // Once sync is enabled, the Members, Port, SendPort, Timeout, MemberId and
                    // MissedSyncThreshold nodes and the "id" attribute are all required. A missing
                    // one throws out of Configure, and no later step catches it.
                    XmlNodeList memberNodes = membersNode.SelectNodes("Member");
                    List<int> members = new List<int>();
                    foreach(XmlNode member in memberNodes)
                    {
                        members.Add(Convert.ToInt32(member.InnerText));
                    }

                    // The constructor arguments are positional: port, send port, timeout,
                    // threshold, id, member id, members. The threshold comes before the ids even
                    // though it is read after them.
                    m_SyncConfig = new SyncConfig(int.Parse(portNode.InnerText),
                        int.Parse(sendPortNode.InnerText),
                        int.Parse(timeoutNode.InnerText),
                        int.Parse(thresholdNode.InnerText),
                        id,
                        int.Parse(memberIdNode.InnerText),
                        members);
                }
                else
                {
                    m_SyncConfig = null;
                }
            }
            else
            {
                m_SyncConfig = null;
            }
        }

        private void ConfigureScreenControl(XmlElement element)
        {
            // The "//" XPath searches the whole document from its root, not just below this
            // element. The first "screencontrol" element anywhere in the document is used.
            XmlNode node = element.SelectSingleNode("//screencontrol");
            if (node != null)
            {
                m_ScreenControlConfig = new ScreenControlConfig(node);
            }
        }

        private void ConfigureMediaPlayerPosition(XmlElement element)
        {
            // success starts false and only becomes true after XPos parses. A missing XPos
            // therefore keeps the previous position even when the other values are present.
            bool success = false;
            int xpos = 0;
            int ypos = 0;
            int width = 0;
            int height = 0;
            XmlNode xPosNode = element.SelectSingleNode("MediaPlayerPosition/XPos");
            if (xPosNode != null && !string.IsNullOrEmpty(xPosNode.InnerText))
            {
                success = int.TryParse(xPosNode.InnerText, out xpos);
            }
            XmlNode yPosNode = element.SelectSingleNode("MediaPlayerPosition/YPos");
            if (yPosNode != null && !string.IsNullOrEmpty(yPosNode.InnerText))
            {
                // A missing YPos, Width or Height node is skipped without clearing success, and
                // its value stays 0. For example, XPos=10 alone gives a position of (10,0,0,0).
                success &= int.TryParse(yPosNode.InnerText, out ypos);
            }
            XmlNode widthNode = element.SelectSingleNode("MediaPlayerPosition/Width");
            if (widthNode != null && !string.IsNullOrEmpty(widthNode.InnerText))
            {
                success &= int.TryParse(widthNode.InnerText, out width);
            }
            XmlNode heightNode = element.SelectSingleNode("MediaPlayerPosition/Height");
            if (heightNode != null && !string.IsNullOrEmpty(heightNode.InnerText))
            {
                success &= int.TryParse(heightNode.InnerText, out height);
            }

            if (success)
            {
                // The position is only replaced when every present value parses. Any bad value
                // keeps the previous position.
                m_Position = new MediaPlayerPosition(xpos, ypos, width, height);   
            }
        }

        private void ConfigureDefaultSource(XmlElement element)
        {
            XmlNode defaultSourceNode = element.SelectSingleNode("DefaultSource");


            if (defaultSourceNode != null && !string.IsNullOrEmpty(defaultSourceNode.InnerText))
            {
                try
                {
                    // The integer is cast to Source without a range check, so any number is
                    // accepted. Only a non-integer string reaches the catch.
                    Source source = (Source)Convert.ToInt32(defaultSourceNode.InnerText);
                    // Only a real change of source asks for a soft update, so reloading the same
                    // value does not trigger one.
                    if (m_DefaultSource != source)
                    {
                        m_SoftConfigUpdateRequired = true;
                    }
                                        
                    m_DefaultSource = source;
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception whilst setting the default source - {0}.", ex.ToString());
                }
            }
        }



        private void ConfigureInterrupts(XmlElement element)
        {
            // The device list is cleared in place, so callers holding InteruptDevices see it
            // emptied and refilled.
            m_InteruptDevices.Clear();
            XmlNodeList interupts        = element.SelectNodes("Interupts/Interupt");
            foreach (XmlNode node in interupts)
            {
                try
                {
                    InteruptDevice device = new InteruptDevice(node);
                    m_InteruptDevices.Add(device);
                    // Any successfully created interrupt device requests a soft update, even when
                    // it is unchanged from the last load.
                    m_SoftConfigUpdateRequired = true;
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception whilst initalising an interupt - {0}", ex.ToString());
                }
                
            }
        }

        private void ConfigureBandwidthSettings(XmlElement element)
        {
            //The Dravevo Server Tariff
            XmlNode serverBandwidth = element.SelectSingleNode("Bandwidth/DravevoServerTariff");
            
            if (serverBandwidth == null)
            {
                log.Error("Could not find dravevo server bandwidth node - setting to default - 300MB");
                // The default is 314572800 bytes, which is 300 × 1024 × 1024 (300 MB). It matches
                // the value set in SetDefault.
                m_MonthlyDravevoBandwidth = 314572800;
            }
            else
            {
                try
                {
                    // The value is an Int32 byte count, so tariffs above 2147483647 bytes (about 2
                    // GB) overflow and fall back to the 300 MB default.
                    m_MonthlyDravevoBandwidth = Convert.ToInt32(serverBandwidth.InnerText);
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception whilst setting dravevo bandwidth - setting to default - 300MB - {0}", ex.ToString());
                    m_MonthlyDravevoBandwidth = 314572800;
                }
            }

            //The mobile data server bandwidth
            XmlNode mobileDataBandwidth = element.SelectSingleNode("Bandwidth/MobileDataTariff");
            if (mobileDataBandwidth == null)
            {
                log.Error("Could not find mobile data bandwidth node - setting to default - 300MB");
                m_MonthlyMobileDataBandwidth = 314572800;
            }
            else
            {
                try
                {
                    m_MonthlyMobileDataBandwidth = Convert.ToInt32(mobileDataBandwidth.InnerText);
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception whilst setting mobile data - setting to default - 300MB - {0}", ex.ToString());
                    m_MonthlyMobileDataBandwidth = 314572800;
                }
            }

            //The Mobile data bandwidth adjustment
            XmlNode dataAdjustment = element.SelectSingleNode("Bandwidth/MobileDataAdjustment");
            if (dataAdjustment == null)
            {
                log.Error("Could not find mobile data adjustment node - setting to default 0.");
                m_MobileDataAdjustment = 0;
            }
            else
            {
                try
                {
                    m_MobileDataAdjustment = Convert.ToInt32(dataAdjustment.InnerText);
                }
                catch (Exception)
                {
                    log.ErrorFormat("Exception whilst setting mobile data adjustment - setting to default 0.");
                    m_MobileDataAdjustment = 0;
                }

            }



        }



        /// <summary>
        /// Sets the flag that indicates whether automatic reboots are enabled,
        /// falling back to the machine default.
        /// </summary>
        /// <param name="element">The XmlElement to be inspected.</param>
        private void ConfigureAutomaticReboot(XmlElement element)
        {

            XmlNode rebootEnabled = element.SelectSingleNode("Reboot/Enabled");
            if (rebootEnabled == null)
            {
                //do a default setting.
                log.Error("Reboot node could not be found, use the default value.");
                // A missing node falls back to the machine-wide setting, not to the true value set
                // in SetDefault.
                m_RebootEnabled = Settings.Machine.RebootEnabled;
            }
            else
            {
                try
                {
                    // Convert.ToBoolean accepts only "True" or "False" (any case, surrounding
                    // spaces allowed). "1" or "0" throw and fall back to the machine default.
                    m_RebootEnabled = Convert.ToBoolean(rebootEnabled.InnerText);
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception whilst reading/setting whether Auto Reboots are enabled (using the default value) - {0}.", ex.Message);
                    //setting to default.
                    m_RebootEnabled = Settings.Machine.RebootEnabled;
                }
            }
        }

        private void ConfigureLogging(XmlElement element)
        {
            //Upload/Delete logs flags.
            XmlNode loggingNode = element.SelectSingleNode("Logging");
            if (loggingNode == null)
            {
                log.Info("No Logging Node in the player configuration - upload and delete logs set to false.");
                m_UploadLogs = false;
                m_DeleteLogs = false;
            }
            else
            {
                //Upload Logs
                XmlNode uploadLogsNode = loggingNode.SelectSingleNode("UploadLogs");
                if (uploadLogsNode == null)
                {
                    log.Info("No UploadLogFiles node - settings Upload logs to false.");
                    m_UploadLogs = false;
                }
                else
                {
                    if (uploadLogsNode.InnerText != string.Empty)
                    {
                        // Only the text "true", in any case, enables this. Any other text,
                        // including "1", leaves it false.
                        if (uploadLogsNode.InnerText.ToLower() == bool.TrueString.ToLower())
                        {
                            m_UploadLogs = true;
                        }
                        else
                        {
                            m_UploadLogs = false;
                        }
                    }
                    else
                    {
                        m_UploadLogs = false;
                    }
                }

                //delete logs
                XmlNode deleteLogsNode = loggingNode.SelectSingleNode("DeleteLogs");
                if (deleteLogsNode == null)
                {
                    log.Info("No DeleteLogFiles node - settings Delete logs to false.");
                    m_DeleteLogs = false;
                }
                else
                {
                    if (deleteLogsNode.InnerText != string.Empty)
                    {
                        // This uses the same rule as UploadLogs: only a case-insensitive "true"
                        // enables deleting logs.
                        if (deleteLogsNode.InnerText.ToLower() == bool.TrueString.ToLower())
                        {
                            m_DeleteLogs = true;
                        }
                        else
                        {
                            m_DeleteLogs = false;
                        }
                    }
                    else
                    {
                        m_DeleteLogs = false;
                    }

                }
            }

            //logging mode.
            XmlNode loggingModeNode = element.SelectSingleNode("ImpressionLoggingMode");
            if (loggingModeNode == null)
            {
                log.Error("Impression Logging Mode could not be found, use existing value");
                //leave the value - player constructor and webservice configure could both
                //get here.
            }
            else
            {
                try
                {
                    ImpressionLoggingMode previousMode = m_ImpressionLoggingMode;
                    // The integer is cast without a range check. A changed mode requests a soft
                    // update. On a parse failure the previous mode is kept and no update is
                    // flagged.
                    m_ImpressionLoggingMode = (ImpressionLoggingMode)Convert.ToInt32(loggingModeNode.InnerText);
                    if (previousMode != m_ImpressionLoggingMode)
                    {
                        log.DebugFormat("Impession logging mode has changed from {0} to {1}.", previousMode.ToString(), m_ImpressionLoggingMode.ToString());
                        m_SoftConfigUpdateRequired = true;
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception whilst setting the Impression Logging Mode - {0}.", ex.Message);
                }
            }
        }

        /// <summary>
        /// Sets the flag that indicates whether a player application update is
        /// available and should be installed ASAP.
        /// </summary>
        /// <param name="element">The XmlElement to be inspected.</param>
        private void ConfigurePlayerUpdates(XmlElement element)
        {
            XmlNode playerNode = element.SelectSingleNode("Player");
            if (playerNode == null)
            {
                log.Warn("No Player Node in player configuration - setting player application to null.");
                m_PlayerApplication = null;
                return;
            }

            // A Player element that is present but empty means no pending update, and it is
            // treated the same as a missing element.
            if (!playerNode.HasChildNodes)
            {
                log.Info("Player Node is empty - no application updates pending.");
                m_PlayerApplication = null;
                return;
            }

            try
            {
                m_PlayerApplication = new PlayerApplication(playerNode);
            }
            catch (Exception ex)
            {
                // On failure the previous PlayerApplication is kept rather than being set to null.
                log.Error(string.Format("Exception whilst creating PlayerApplication object from XML - {0}.", ex.Message));
            }
        }

        /// <summary>
        /// Instantiates a DialIn data object given the PlayerConfiguration.
        /// </summary>
        /// <param name="element">The XmlElement to be inspected.</param>
        private void ConfigureDialIn(XmlElement element)
        {
            XmlNode dialInNode = element.SelectSingleNode("DialIn");
            if (dialInNode == null)
            {
                log.Warn("No DialIn Node in player configuration - creating a default instance.");
                m_DialIn = new DialIn();
                return;
            }

            try
            {
                log.Info("Creating Dial In Node from Player Configuration.");
                m_DialIn = new DialIn(dialInNode);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception whilst creating DialIn object {0} - creating a default instance.", ex.Message));
                // DialIn is never null after this method runs: a missing or invalid node gives a
                // default instance.
                m_DialIn = new DialIn();
            }
        }

        /// <summary>
        /// Convert The PIMS UK Date String into a DateTime object
        /// </summary>
        /// <param name="s">the date string.</param>
        /// <returns>A DateTime object built from the string.</returns>
        private DateTime ConvertDate(string s)
        {
            // The expected format is "dd/MM/yyyy" with an optional " HH:mm:ss", split on single
            // spaces. For example, "05/03/2024 14:30:00" gives 5 March 2024 at 14:30:00. A
            // date-only string gives midnight.
            string[] split = s.Split(" ".ToCharArray());
            string datepart = split[0];
            string[] snippedDate = datepart.Split("/".ToCharArray());
            int day = int.Parse(snippedDate[0]);
            int month = int.Parse(snippedDate[1]);
            int year = int.Parse(snippedDate[2]);
            int hour = 0;
            int min = 0;
            int sec = 0;
            // The time is only read when there is exactly one space. Extra spaces leave the time
            // at 00:00:00, and a time without seconds throws an IndexOutOfRangeException.
            if (split.Length == 2)
            {
                string timepart = split[1];
                string[] snippedTime = timepart.Split(":".ToCharArray());
                hour = int.Parse(snippedTime[0]);
                min = int.Parse(snippedTime[1]);
                sec = int.Parse(snippedTime[2]);
            }

           
            // An out-of-range day or month, such as "31/02/2024", throws
            // ArgumentOutOfRangeException to the caller.
            return new DateTime(year, month, day, hour, min, sec);

        }

        /// <summary>
        /// Configures the layouts into the schedule.
        /// </summary>
        /// <param name="element">The configuration Xml Element that is to be inspected.</param>
        private void ConfigureContent(XmlElement element, bool isLocal)
        {
            //default play list
            //default layout
            XmlNode defaultPlayListNode = element.SelectSingleNode("DefaultPlayList");
            if (defaultPlayListNode == null)
            {
                log.Info("No default play list specified in player configuration.");
            }
            else
            {
                //has it been configured - if it is being configured locally then set the value that way
                if (defaultPlayListNode.InnerText != string.Empty)
                {
                    // A local (on-disk) configuration applies the playlist straight away. A
                    // downloaded one only records it as pending until it has been deployed.
                    if (isLocal)
                    {
                        m_DefaultPlayListName = defaultPlayListNode.InnerText;
                    }
                    else
                    {
                        m_PendingDefaultPlayListName = defaultPlayListNode.InnerText;
                    }
                }
                else
                {
                    log.Info("A new default play list has not been deployed.");
                }

                //is it deployed
                if (defaultPlayListNode.Attributes["Deployed"] != null)
                {
                    try
                    {
                        int deployed = Convert.ToInt32(defaultPlayListNode.Attributes["Deployed"].Value);
                        // Only an explicit 0 means "not deployed". Any other integer leaves the
                        // flag alone, and an unparseable value is treated as not deployed.
                        if (deployed == 0)
                        {
                            m_ScheduleUpdated = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Exception whilst converting the Default Deployed flag - {0}.", ex.Message);
                        m_ScheduleUpdated = true;
                    }
                }
                else
                {
                    // A DefaultPlayList node with no Deployed attribute resets the flag to false.
                    // This only clears the reset already made at the start of Configure, and the
                    // layout checks below can still set it.
                    m_ScheduleUpdated = false;
                }
            }

            XmlNode scheduleNode = element.SelectSingleNode("Schedule");
            if (scheduleNode == null)
            {
                log.Warn("No Schedule Node in player configuration");
                return;
            }
            XmlNode defaultLayoutNode = scheduleNode.SelectSingleNode("DefaultLayout");

            if (defaultLayoutNode == null)
            {
                string msg = "Default Layout node could not be found";
                log.Error(msg);
                // A Schedule node without a DefaultLayout aborts the whole Configure call. The
                // steps after ConfigureContent do not run, and the document does not replace
                // m_OriginalXMLDoc.
                throw new Exception(msg);
            }

            bool isDeployed = false;
            XmlAttribute attr = defaultLayoutNode.Attributes["IsDeployed"];
            if (attr != null && !String.IsNullOrEmpty(attr.Value))
            {
                try
                {
                    // The attribute is parsed as an integer and then converted to bool, so "0" is
                    // false and any other number is true. Text such as "true" fails
                    // Convert.ToInt32 and falls to the catch below.
                    isDeployed = Convert.ToBoolean(Convert.ToInt32(attr.Value));
                    // The OR-assignment keeps any earlier "schedule updated" result from the
                    // DefaultPlayList Deployed check. An IsDeployed value of "0" sets the flag,
                    // and "1" never clears it.
                    m_ScheduleUpdated |= !isDeployed;
                }
                catch (Exception)
                {
                    isDeployed = false;
                }
            }
            try
            {
                // An empty DefaultLayout element leaves m_DefaultLayout at its previous value,
                // which may be null on first load. A missing or non-numeric ID attribute throws
                // out of Configure.
                if (defaultLayoutNode.InnerText != string.Empty)
                {
                    int id = Convert.ToInt32(defaultLayoutNode.Attributes["ID"].InnerText);
                    // The default layout has no time window, running from MinValue to MaxValue, so
                    // it covers any moment that no scheduled layout claims.
                    m_DefaultLayout = new ConfiguredLayout(id, defaultLayoutNode.InnerText, DateTime.MinValue, DateTime.MaxValue, isDeployed, DateTime.MinValue);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            //scheduled layouts

            XmlNodeList scheduledLayoutListNode = scheduleNode.SelectNodes("Layouts/ScheduledLayout");
            //loop through the layouts
            m_ConfiguredLayouts = new List<ConfiguredLayout>();
            foreach (XmlNode item in scheduledLayoutListNode)
            {
                try
                {
                    int id = Convert.ToInt32(item.Attributes["ID"].InnerText);
                    string path = item.InnerText;
                    DateTime start = DateTime.MinValue;
                    try
                    {
                        start = ConvertDate(item.Attributes["Start"].InnerText);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    DateTime end = DateTime.MinValue;
                    try
                    {
                        end = ConvertDate(item.Attributes["End"].InnerText);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    DateTime configureDate = DateTime.MinValue;
                    try
                    {
                        configureDate = ConvertDate(item.Attributes["ConfigureDate"].InnerText);
                    }
                    catch (Exception)
                    {
                        //if for some reason we havent got a config date just assume that the
                        //layout has been configured now.
                        configureDate = DateTime.Now;
                    }
                    bool attIsDeployed = false;
                    XmlAttribute attDeploy = item.Attributes["IsDeployed"];
                    if (attDeploy != null)
                    {
                        try
                        {
                            attIsDeployed = Convert.ToBoolean(Convert.ToInt32(attDeploy.Value));
                            // This is OR-ed like the default layout flag, so one undeployed
                            // scheduled layout marks the whole schedule as updated. A later
                            // deployed layout cannot clear it.
                            m_ScheduleUpdated |= (attIsDeployed == false);
                        }
                        catch (Exception)
                        {
                            attIsDeployed = false;
                        }
                    }
                    ConfiguredLayout addLayout = new ConfiguredLayout(id, path, start, end, attIsDeployed, configureDate);
                    m_ConfiguredLayouts.Add(addLayout);
                }
                catch (Exception)
                {
                    //Could not add this layout, carry on to the next one.
                }



            }

        }

        /// <summary>
        /// Loads the Player Configuration xml document from disk and returns
        /// a configured Player Configuration object.
        /// </summary>
        /// <returns>A PlayerConfiguration object for access to all player configuration info.</returns>
        public static PlayerConfiguration Load()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                //override with the offline one if it is there
                if (File.Exists(Settings.FileSystem.ConfigDirectory + Settings.TodayPlayerConfigurationFileName))
                {
                    log.Info("Loading today temp player configuration from disk.");
                    doc.Load(Settings.FileSystem.ConfigDirectory + Settings.TodayPlayerConfigurationFileName);
                }
                else
                {
                    log.Info("Loading player configuration from disk.");
                    doc.Load(Settings.FileSystem.ConfigDirectory + Settings.PlayerConfigurationFileName);
                }
                // If Configure throws, for example because the root is not "Application" or there
                // is no DefaultLayout, the catch below returns a default instance.
                return new PlayerConfiguration(doc);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception whilst loading player configuration from disk - {0}.", ex.Message));
                // A missing or invalid file yields defaults only. m_OriginalXMLDoc stays null, so
                // a later Save fails and returns false.
                return new PlayerConfiguration();
            }

        }


        /// <summary>
        /// Delete today's playlist from disc.
        /// </summary>
        public static bool DeleteTodayPlaylist()
        {
            bool retVal = true;
            try
            {
                if (File.Exists(Settings.FileSystem.ConfigDirectory + Settings.TodayPlayerConfigurationFileName))
                {
                    File.Delete(Settings.FileSystem.ConfigDirectory + Settings.TodayPlayerConfigurationFileName);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Could not delete Todays config ({0}) - {1}.", Settings.TodayPlayerConfigurationFileName, ex.Message);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Save today configuration from the master config
        /// </summary>
        /// <returns>True if the save was successful</returns>
        public bool SaveToday()
        {
            return Save(Settings.TodayPlayerConfigurationFileName);
        }

        /// <summary>
        /// Saves the configuration xml document to disk.
        /// </summary>
        /// <returns>Indication of whether the operation was successful.</returns>
        public bool Save()
        {
            return Save(Settings.PlayerConfigurationFileName);
        }

        /// <summary>
        /// Save the player configuration to a user defined file
        /// </summary>
        /// <param name="configurationFileName">The name of the written file</param>
        /// <returns>True if the configuration saved successfully</returns>
        private bool Save(string configurationFileName)
        {
            log.InfoFormat("Saving player configuration ({0}).", configurationFileName);
            bool result = true;
            //check if we have a current configuration.
            if (File.Exists(Settings.FileSystem.ConfigDirectory + configurationFileName))
            {
                //delete the current configuration.
                try
                {
                    // If the delete fails, the save is still attempted. The result is false either
                    // way.
                    File.Delete(Settings.FileSystem.ConfigDirectory + configurationFileName);
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Exception whilst deleting configuration file - {0}.", ex.Message));

                    result = false;
                }

            }

            //save the new one in its place.
            try
            {
                // This writes the document exactly as it was passed to Configure. Changes made
                // through property setters, such as DefaultPlayListName, are not written back to
                // the XML.
                m_OriginalXMLDoc.Save(Settings.FileSystem.ConfigDirectory + configurationFileName);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception whilst saving the player configuration file ({0}) - {1}."
                    , configurationFileName, ex.Message));

                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reload and update the player configuration loading from the 
        /// player configuration file name.
        /// </summary>
        public void Update()
        {

            try
            {
                log.Info("Loading player configuration from disk.");
                XmlDocument doc = new XmlDocument();
                if (File.Exists(Settings.FileSystem.ConfigDirectory + Settings.TodayPlayerConfigurationFileName))
                {
                    doc.Load(Settings.FileSystem.ConfigDirectory + Settings.TodayPlayerConfigurationFileName);
                }
                else
                {
                    doc.Load(Settings.FileSystem.ConfigDirectory + Settings.PlayerConfigurationFileName);
                }
                // Exceptions from Configure are logged here, and the instance keeps whatever
                // values were set before the failure.
                Configure(doc);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception whilst loading player configuration from disk - {0}.", ex.Message));
            }

        }

        /// <summary>
        /// Reload the player configuration given a downloaded configuration document
        /// from the dravevo server / dry run cycle.
        /// </summary>
        /// <param name="xmlDoc"></param>
        public void Update(XmlDocument xmlDoc)
        {
                // Unlike the parameterless Update, exceptions from Configure reach the caller
                // here. The document is treated as non-local, so its playlist only becomes
                // pending.
                Configure(xmlDoc);
        }

    }

    public class MinicomController
    {
        private string _StrSession;
        private string _PortName;                           // set the name of the port
        private dsv3ksrv _DSVisionServer;                        // a reference to the DSVision web service proxy object
        private static readonly ILog log = LogManager.GetLogger(typeof(MinicomController));

        private enum ErrorCode
        {
            cGenericError = 0,
            cOpenCOMPortError,
            cCOMPortError,
            cUnknownDeviceError,
            cSendError = 7,
            cOPAppNotResponded = 9,
            cTargetDeviceIsNotPresent = 14,
            cTargetAddressChanged = 15,
            cSessionCreationError = 16,
            cInvalidSession = 17,
            cDeviceNotConnected = 18,
            cGetTuningError = 19,
            cInvalidAddress = 20,

        };

        public MinicomController(System.Xml.XmlNode node)
        {
            // Xml node must be present

            XmlNode portNameNode = node.SelectSingleNode("//port/name");

            Configure(portNameNode.InnerText);
        }

        public MinicomController(string portName)
        {
            Configure(portName);
        }

        private void Configure(string portName)
        {
            _PortName = portName;

            if (string.IsNullOrEmpty(_PortName))
            {
                throw new Exception("Minicom control requires a port name");
            }

            _DSVisionServer = new dsv3ksrv();
            _DSVisionServer.Url = "http://localhost:8081";
            _DSVisionServer.Timeout = 10000; // 10 seconds

            // The session is created during construction, so the web service on localhost:8081
            // must be reachable and must answer within the 10 second timeout, or the constructor
            // throws.
            _StrSession = _DSVisionServer.create(portName);
            // These handlers only receive completions of the async variants. The synchronous
            // setvideo and setaudio calls below do not raise them.
            _DSVisionServer.setvideoCompleted += new setvideoCompletedEventHandler(_DSVisionServer_setvideoCompleted);
            _DSVisionServer.setaudioCompleted += new setaudioCompletedEventHandler(_DSVisionServer_setaudioCompleted);

        }

        void _DSVisionServer_setaudioCompleted(object sender, setaudioCompletedEventArgs e)
        {
            //Not going to keep track of async calls just now
        }

        void _DSVisionServer_setvideoCompleted(object sender, setvideoCompletedEventArgs e)
        {
            //Not going to keep track of async calls just now
        }

        public bool SendCommand(ScreenCommand command)
        {
            bool retVal = true;
            try
            {
                switch (command)
                {
                    case ScreenCommand.On: ScreensOn(); break;
                    case ScreenCommand.Off: ScreensOff(); break;
                    // Sync has no action for this controller and is reported as successful.
                    case ScreenCommand.Sync: break;

                }
            }
            catch (Exception)
            {
                // A failure on any receiver stops the loop, so receivers before it stay switched
                // and the ones after it are left unchanged.
                retVal = false;
            }
            return retVal;
        }

        private bool ScreensOn()
        {
            List<devAddress> recievers = GetReceivers();

            foreach (devAddress addr in recievers)
            {
                _DSVisionServer.setvideo(_StrSession, addr, true);
                _DSVisionServer.setaudio(_StrSession, addr, true);
            }
            // The count check runs after the loop, so an empty list still reports success.
            if (recievers.Count == 0)
            {
                log.Info("An on command was sent but no attached receivers were detected");
            }
            return true;
        }

        private bool ScreensOff()
        {
            List<devAddress> receiversList = GetReceivers();

            foreach (devAddress addr in receiversList)
            {
                _DSVisionServer.setvideo(_StrSession, addr, false);
                _DSVisionServer.setaudio(_StrSession, addr, false);
            }
            if (receiversList.Count == 0)
            {
                log.Info("An off command was sent but no attached receivers were detected");
            }
            return true;
        }

        private devAddress[] GetDevices()
        {

            return _DSVisionServer.getlistofconnecteddevices(_StrSession);
        }

        private List<devAddress> GetReceivers()
        {
            // Get Connected Devices
            devAddress[] devices = GetDevices();

            List<devAddress> receivers = new List<devAddress>();
            // Sort Through Connected Devices
            foreach (devAddress dev in devices)
            {
                // Each dual cascade unit is expanded into two addresses, ":1" and ":2", one per
                // attached remote. For example, a device at path L1R02 yields L1R02:1 and L1R02:2,
                // and the unexpanded address itself is never added.
                if (IsDualCascade(dev.devType))
                {
                    // Dual cascade units are accessed via a device LxRyy:z, where LxRyy is the path from the Source to the remote
                    // followed by :z which indicates either the 1st (:1) or 2nd (:2) remote attached to the remote.

                    devAddress address1 = new devAddress();
                    address1.devType = dev.devType;
                    address1.pathToDev = String.Format("{0}:1", dev.pathToDev);

                    devAddress address2 = new devAddress();
                    address2.devType = dev.devType;
                    address2.pathToDev = String.Format("{0}:2", dev.pathToDev);

                    receivers.Add(address1);
                    receivers.Add(address2);
                }
                else if (IsReceiver(dev.devType))
                {
                    receivers.Add(dev);
                }

            }
            return receivers;
        }

        private bool IsDualCascade(cDevType deviceType)
        {
            bool retVal = false;
            switch (deviceType)
            {
                case cDevType.cDevTypeRemoteDualL:
                case cDevType.cDevTypeRemoteDualS:
                    retVal = true;
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;
        }

        private bool IsReceiver(cDevType deviceType)
        {
            bool retVal = false;
            switch (deviceType)
            {
                // The dual remote types also count as receivers here, but GetReceivers tests
                // IsDualCascade first, so for those types this branch is never reached from there.
                case cDevType.cDevTypeRemoteDualL:
                case cDevType.cDevTypeRemoteDualS:
                case cDevType.cDevTypeRemoteS:
                case cDevType.cDevTypeRemoteLong:
                case cDevType.cDevTypeRemoteAny:

                    retVal = true;
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;
        }
    }
}
