using System;
using System.Xml;
using System.IO;
using System.Net;
using System.Web;
using System.Text;
using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Object to access web based DraveVo services
    /// </summary>
    public class DravevoWebServer
    {
        #region Variables
        private HttpClient                      m_DravevoHttpClient;
        #endregion

        #region Constructors
        public DravevoWebServer()
        {
            // The bandwidth budget is read once here and then refreshed before each request, so a
            // changed configuration value takes effect on the next call.
            m_DravevoHttpClient = new HttpClient(Settings.Server.DraveVoServerAddress, PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes);
        }
        #endregion

        #region Methods
        public bool TestConnection()
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;

            // A locked client refuses even the connection test; the other calls check IsLocked or
            // the looser IsRestricted before doing any network work.
            if (m_DravevoHttpClient.IsLocked)
            {
                return false;
            }

            return m_DravevoHttpClient.OpenConnection();
        }
        /// <summary>
        /// Register this player with the live signage service and return the
        /// server's response.
        /// </summary>
        /// <returns>response string</returns>
        public string Register(string networkCode, string company, string address1, string address2, string town,
            string county, string postcode, string telephone, string fax, string refCode1, string refCode2, string refCode3)
        {
            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("register.asp");

            uriBuilder.Append("networkcode", networkCode);
            uriBuilder.Append("company", company);
            uriBuilder.Append("address1", address1);
            uriBuilder.Append("address2", address2);
            uriBuilder.Append("town", town);
            uriBuilder.Append("county", county);
            uriBuilder.Append("postcode", postcode);
            uriBuilder.Append("tel", telephone);
            uriBuilder.Append("fax", fax);
            uriBuilder.Append("ref1", refCode1);
            uriBuilder.Append("ref2", refCode2);
            uriBuilder.Append("ref3", refCode3);
            // A fresh GUID is generated for every call, so two registrations of the same player
            // never send the same installation code.
            uriBuilder.Append("installationcode", Guid.NewGuid().ToString());
            // The budget is refreshed here, but Register never checks IsLocked or IsRestricted, so
            // it still sends while the client is limited.
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            return m_DravevoHttpClient.GetString(uriBuilder.ToString());
        }

        /// <summary>
        /// Bootup this player with the live signage server and return an object containing
        /// the required commands to execute.
        /// </summary>
        /// <returns>xml document object</returns>
        public XmlDocument Bootup(Version applicationVersion, DravevoClientEdition clientType)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            // Bootup and GetConfig stop only when the client is locked, while the content calls
            // below also stop when it is merely restricted.
            if (m_DravevoHttpClient.IsLocked)
            {
                return null;
            }

            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("bootup.asp");

            uriBuilder.Append("SerialNo", Settings.Machine.SerialNumber);
            uriBuilder.Append("Version", applicationVersion.ToString());
            // The edition goes out as its integer enum value, so renumbering DravevoClientEdition
            // changes what the server receives.
            uriBuilder.Append("client", ((int)(clientType)).ToString());
            uriBuilder.Append("Id", Settings.Machine.ExternalID);
            
            // The IMSI is sent only while a modem exists and holds an active connection; otherwise
            // the parameter is left out.
            if (Modem.Instance != null && Modem.Instance.IsActiveConnection)
            {
                uriBuilder.Append("imsi", Modem.Instance.SerialNumber);
            }

            return m_DravevoHttpClient.GetXml(uriBuilder.ToString());
        }

        /// <summary>
        /// Get the config for this player from the server and return an object containing
        /// the required commands to execute.
        /// </summary>
        /// <returns>xml object</returns>
        public XmlDocument GetConfig()
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsLocked)
            {
                return null;
            }

            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("getconfig.asp");

            uriBuilder.Append("SerialNo", Settings.Machine.SerialNumber);
            uriBuilder.Append("Id", Settings.Machine.ExternalID);

            return m_DravevoHttpClient.GetXml(uriBuilder.ToString());
        }

        /// <summary>
        /// Request a layout that is scheduled from this player by its id 
        /// </summary>
        /// <param name="layoutId">The id of the layout</param>
        public XmlDocument GetLayout(int layoutId)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return null;
            }
            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("getscheduledlayoutbyid.asp");

            uriBuilder.Append("id", layoutId.ToString());

            return m_DravevoHttpClient.GetXml(uriBuilder.ToString());
        }

        /// <summary>
        /// Request a playlist from this player by its name. 
        /// </summary>
        /// <param name="name">The name of the playlist</param>
        public XmlDocument GetPlaylist(string name)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return null;
            }

            // The name is appended to the path without encoding, so it must already be valid as a
            // URL path segment.
            return m_DravevoHttpClient.GetXml(@"media/" + name);
        }

        /// <summary>
        /// Retrieve a file form the Dravevo server using HTTP GET and write it to local file.
        /// Return true if succesful.
        /// </summary>
        /// <param name="remoteFileName">The remote file name</param>
        /// <param name="localFileName">The local file name</param>
        /// <param name="crc">The CRC checksum for the file being downloaded</param>
        /// <returns>Boolean indication of success</returns>
        public bool GetMediaFile(string remoteFileName, string localFileName, long crc)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return false;
            }

            string fileName = @"media/" + remoteFileName;

            return m_DravevoHttpClient.GetFile(fileName, localFileName, crc);
        }

        public XmlDocument GetWidgetManifest(string codebase)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return null;
            }
            // For example, a codebase "clock" requests "widgets/clock/widget.xml".
            string fileName = string.Format("widgets/{0}/widget.xml", codebase);

            return m_DravevoHttpClient.GetXml(fileName);
        }



        /// <summary>
        /// Set the deploy status of this player
        /// </summary>
        /// <param name="isDeployed">Whether the playlist is deployed</param>
        public bool SetPlaylistDeployStatus(bool isDeployed)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return false;
            }
            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("deployed.asp");

            uriBuilder.Append("serialno", Settings.Machine.SerialNumber);
            if (isDeployed)
            {
                // The status goes out as "1" or "0", whereas SetLayoutDeployStatus sends "True" or
                // "False" through bool.ToString().
                uriBuilder.Append("param", "1");
            }
            else
            {
                uriBuilder.Append("param", "0");
            }

            // The playlist parameter is always the constant "4".
            uriBuilder.Append("playlist", "4");

            // The reply is compared with "1" for success and "0" for failure.
            return m_DravevoHttpClient.GetBoolean(uriBuilder.ToString(), "1", "0");
        }

        /// <summary>
        /// Set the deploy status of a layout
        /// </summary>
        /// <param name="layoutId">The id of the layout</param>
        /// <param name="isDeployed">Whether the layout is deployed</param>
        public bool SetLayoutDeployStatus(int layoutId, bool isDeployed)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return false;
            }
            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("layoutdeployed.asp");

            uriBuilder.Append("slid", layoutId.ToString());
            uriBuilder.Append("deployed", isDeployed.ToString());

            return m_DravevoHttpClient.GetBoolean(uriBuilder.ToString(), "1", "0");
        }


        /// <summary>
        /// Check this player in with the server.
        /// </summary>
        public bool CheckIn()
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return false;
            }
            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("checkin.asp");

            uriBuilder.Append("serialno", Settings.Machine.SerialNumber);

            return m_DravevoHttpClient.GetBoolean(uriBuilder.ToString(), "1", "0");
        }

        /// <summary>
        /// Get the current date (of the server) and return this object.
        /// Return null if no connection.
        /// </summary>
        public DateTime? GetDateTime()
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return null;
            }

            return m_DravevoHttpClient.GetServerTime();
        }

        /// <summary>
        /// Upload the system information file to the server. return boolean indication of success.
        /// </summary>
        public bool UploadSystemInformation()
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return false;
            }
            UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("uploadsysteminfo.asp");

            uriBuilder.Append("serialno", Settings.Machine.SerialNumber);

            // The file is read from a fixed name in the temp directory, so it has to be written
            // there before this call.
            return m_DravevoHttpClient.UploadXmlFile(uriBuilder.ToString(), Settings.FileSystem.TempDirectory + "systeminformation.xml");
        }

        /// <summary>
        /// Upload a file to the server. return boolean indication of success.
        /// </summary>
        /// <param name="fileName">The log file to upload</param>
        public bool UploadLogFile(string fileName)
        {
            m_DravevoHttpClient.MonthlyBandwidthBytes = PlayerConfiguration.Instance.MonthlyDravevoBandwidthBytes;
            if (m_DravevoHttpClient.IsRestricted)
            {
                return false;
            }

            return m_DravevoHttpClient.UploadLogFile("type=0", fileName);
        }
        
        /// <summary>
        /// Log the ad with a full start date and time of the impression
        /// </summary>
        /// <param name="assetName">The asset name or unique ID from the db</param>
        /// <param name="start">A datetime object with the date when the impression started</param>
        /// <param name="duration">The duration of the impression in seconds</param>
        public bool LogImpressionFull(string assetName, DateTime start, int duration)
        {
          // The impression, bandwidth and logging calls here skip the bandwidth refresh and
          // restriction check that the other requests make.
          UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("logimpression.asp");
          uriBuilder.Append("s", Settings.Machine.SerialNumber);
          // For example, 5 March 2024 at 14:07:09 is sent as "20240305140709", in the DateTime's
          // own kind with no offset.
          uriBuilder.Append("t", start.ToString("yyyyMMddHHmmss"));
          uriBuilder.Append("d", duration.ToString());
          uriBuilder.Append("n", assetName);
          // Mode "0" marks a timed impression with a duration; mode "1" in LogImpressionBasic
          // marks a daily count.
          uriBuilder.Append("m", "0");

          return m_DravevoHttpClient.GetBoolean(uriBuilder.ToString(), "1", "0");
        }

        /// <summary>
        /// Log the ad with a basic impression count for a day
        /// </summary>
        /// <param name="assetName">The asset name or unique ID from the db</param>
        /// <param name="date">A datetime object for which day the count relates to</param>
        /// <param name="numberOfImpressions">The number of impressions on that day</param>
        public bool LogImpressionBasic(string assetName, DateTime date, int numberOfImpressions)
        {
          UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("logimpression.asp");
          uriBuilder.Append("s", Settings.Machine.SerialNumber);
          uriBuilder.Append("t", date.ToString("yyyyMMdd"));
          uriBuilder.Append("n", assetName);
          uriBuilder.Append("c", numberOfImpressions.ToString());
          uriBuilder.Append("m", "1");

          return m_DravevoHttpClient.GetBoolean(uriBuilder.ToString(), "1", "0");
        }

        /// <summary>
        /// Log the dravevo and mobile bandwidth usage of this player for this day
        /// </summary>
        public bool LogBandwidthUsage(int dravevoBandwidth, string mobileSerial, int mobileBandwidth)
        {
          // Without a timezone the offset is zero, which is sent as "0:0:0".
          return LogBandwidthUsage(dravevoBandwidth, mobileSerial, mobileBandwidth, TimeSpan.Zero);
        }

        /// <summary>
        /// Log the dravevo and mobile bandwidth usage of this player for this day
        /// </summary>
        public bool LogBandwidthUsage(int dravevoBandwidth, string mobileSerial, int mobileBandwidth, TimeSpan timezoneOffset)
        {
          UriPathAndQueryStringBuilder uriBuilder = new UriPathAndQueryStringBuilder("logbandwidth.asp");
          uriBuilder.Append("s", Settings.Machine.SerialNumber);
          uriBuilder.Append("sl", dravevoBandwidth.ToString());
          // Each part is written without padding and without a days part; a negative offset such
          // as -5h30m becomes "-5:-30:0".
          uriBuilder.Append("tz", string.Format("{0}:{1}:{2}", timezoneOffset.Hours, timezoneOffset.Minutes, timezoneOffset.Seconds));
          // Only String.Empty leaves out the mobile fields; a null serial is not equal to it, so
          // the mobile fields are still added.
          if (mobileSerial != String.Empty)
          {
            uriBuilder.Append("m", mobileBandwidth.ToString());
            uriBuilder.Append("imsi", mobileSerial);
          }

          return m_DravevoHttpClient.GetBoolean(uriBuilder.ToString(), "1", "0");
        }
       
        #endregion
        #region MobilePAYG server Methods

        public bool Connect()
        {
            return m_DravevoHttpClient.OpenConnection();
        }

        public bool Disconnect()
        {
            return m_DravevoHttpClient.CloseConnection();
        }

        public string GetActivationCode()
        {
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = m_DravevoHttpClient.CreateCustomRequest("player.sl/registerplayer");
                request.Method = "POST";
                request.ContentType = "text/xml";
                
                // Produce stream
                request.AllowWriteStreamBuffering = true; 
                XmlTextWriter xmlWriter = new XmlTextWriter(request.GetRequestStream(), Encoding.UTF8);
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("player");
                xmlWriter.WriteElementString("externalid", Settings.Machine.ExternalID);
                xmlWriter.WriteElementString("edition", Settings.Machine.Edition.ToString());
                xmlWriter.WriteEndElement();
                // Closing the writer ends the document and flushes it to the request stream, and
                // this must happen before the response is read.
                xmlWriter.Close();

               
                response = m_DravevoHttpClient.GetResponse(request);
                Stream strm = response.GetResponseStream();
                StreamReader sr = new StreamReader(strm);
                string xmlString = sr.ReadToEnd();

                XmlDocument xmlResponse = null;
                try
                {
                    xmlResponse = new XmlDocument();
                    xmlResponse.LoadXml(xmlString);
                    XmlNode activationNode = xmlResponse.SelectSingleNode("player/activationcode");
                    // A missing or empty code leaves the stored value as it is, so the saved
                    // activation code is never overwritten with blank.
                    if (activationNode != null && !String.IsNullOrEmpty(activationNode.InnerText))
                    {
                        Settings.Machine.ActivationCode = activationNode.InnerText;
                        Settings.SaveMachineSettings();
                    }
                }
                catch (Exception)
                {

                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (response != null)
                    response.Close();
            }
            // Returns the stored code whenever the request or parsing fails, so the caller gets
            // the last saved value, possibly empty.
            return Settings.Machine.ActivationCode;
        }

        public void GetActivationContent()
        {
            try
            {
                // The external ID is URL-encoded here because this path is built with
                // string.Format instead of the query builder.
                m_DravevoHttpClient.GetFile(string.Format("player.sl/getactivationcontent?externalid={0}", HttpUtility.UrlEncode(Settings.Machine.ExternalID)),
                    Path.Combine(Settings.FileSystem.MediaDirectory, Settings.ActivationContentName));
            }
            catch (Exception)
            {

            }

        }

        public void GetSerialNumber()
        {
            try
            {
                XmlDocument response = m_DravevoHttpClient.GetXml(string.Format("player.sl/getserialnumber?externalid={0}", HttpUtility.UrlEncode(Settings.Machine.ExternalID)));
                // If GetXml returns null, this line throws and the catch swallows it, leaving the
                // serial number unchanged.
                XmlNode serialNode = response.SelectSingleNode("player/dravevoid");
                if (serialNode != null && !String.IsNullOrEmpty(serialNode.InnerText))
                {
                    Settings.Machine.SerialNumber = serialNode.InnerText;
                    Settings.SaveMachineSettings();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
