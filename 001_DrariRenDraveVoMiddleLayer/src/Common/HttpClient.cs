/*
 * Sends HTTP traffic to one server address with retries, a monthly bandwidth budget and modem
 * control. Requests are built by CreateRequest and read through GetResponse, except in the log
 * upload, and most calls try up to three times. After a response is read, the byte counts go to
 * LogHttpTransaction. For the main server, that method adds the received bytes to a cached monthly
 * total and writes a transaction log entry. AssertAvailableBandwidth, IsRestricted and IsLocked
 * share that total and reload it from the transaction log when the calendar month changes.
 * OpenConnection and CloseConnection drive the modem and use HasConnection to confirm the result.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;

using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
  public class HttpClient
  {

    // Logger for this class
    private static readonly ILog log = LogManager.GetLogger(typeof(HttpClient));

    private string m_HttpServerAddress;
    /// <summary>
    /// Monthly limit in bytes. A value of -1 means unlimited: AssertAvailableBandwidth then always
    /// passes, and IsRestricted and IsLocked return false.
    /// </summary>
    private int m_MonthlyBandWidthBytes;
    /// <summary>
    /// Cached total of bytes received this month. It is reloaded from DravevoServerTransactionLog
    /// when a month stamp shows a new month, and LogHttpTransaction adds to it.
    /// </summary>
    private int m_TotalBytesUsedThisMonth;
    /// <summary>
    /// Month stamp used by AssertAvailableBandwidth. Because it starts at DateTime.MinValue, the
    /// first check always reloads the total from the log.
    /// </summary>
    private DateTime m_LastStatsRead;
    /// <summary>
    /// Separate month stamp shared by IsRestricted and IsLocked, so whichever of the two runs first
    /// in a new month reloads the total.
    /// </summary>
    private DateTime m_LastConnectionRequest;
    private bool _LogTransactions;
    /// <summary>
    /// Scheme placed in front of every URL built here. HasConnection replaces it with the scheme
    /// the request actually ended up on.
    /// </summary>
    private string m_HttpScheme;

    #region "Constructors"

    private HttpClient()
    {
    }

    /// <summary>
    /// Passing -1 as the monthly limit makes this client unlimited.
    /// </summary>
    public HttpClient(string serverAddress)
      : this(serverAddress, -1)
    {
    }

    public HttpClient(string serverAddress, int monthlyBandwidth)
    {
      m_HttpServerAddress = serverAddress;
      m_MonthlyBandWidthBytes = monthlyBandwidth;
      m_LastConnectionRequest = DateTime.MinValue;
      m_LastStatsRead = DateTime.MinValue;

      // Only transactions with the main server count towards the bandwidth.
      if (m_HttpServerAddress == Settings.Server.DraveVoServerAddress)
        _LogTransactions = true;
      else
        _LogTransactions = false;

      // Starts as plain http. The Scheme setter or a redirect seen by HasConnection can change it.
      m_HttpScheme = "http";
    }

    #endregion

    #region "Private Methods"

    /// <summary>
    /// When expectedCRC is -1, returns true without reading the file. Otherwise it compares
    /// Crc32.GetCrc of the file with the expected value and logs which way it went.
    /// </summary>
    private bool ValidateCrc32(string fileName, long expectedCRC)
    {
      // If you dont want to validate the CRC just let it pass.
      if (expectedCRC == -1)
        return true;

      bool isValid = false;
      long CRC = Crc32.GetCrc(fileName);

      if (CRC == expectedCRC)
      {
        log.Info("CRC's match!");
        isValid = true;
      }
      else
        log.Info("CRC's DONT match, Expected: " + expectedCRC.ToString() + ", Got: " + CRC.ToString() + ".");

      return isValid;
    }

    /// <summary>
    /// Only received bytes are added to the monthly total; dataSent is only written to the log
    /// entry. Clients for any other server skip all of this.
    /// </summary>
    private void LogHttpTransaction(string uri, int dataSent, int dataRecieved)
    {

      // The bandwidth check below passes zero extra bytes, so here it only reloads the cached
      // total and updates its stamp when the month has changed.
      if (_LogTransactions == true)
      {

        // Add the bandwidth used this month.
        m_TotalBytesUsedThisMonth += dataRecieved;

        // Now check that we havent gone over the limit / come close to the limit.
        AssertAvailableBandwidth(0);

        DravevoServerTransactionLog.Log(DateTime.Now, uri, dataSent, dataRecieved);
      }
    }

    /// <summary>
    /// Returns false once the month's total plus the argument reaches the limit minus
    /// Settings.Server.ConnectionBufferBytes. Example: with a limit of 100,000,000, a buffer of
    /// 5,000,000, 94,000,000 used and 1,500,000 in this transaction, the sum is 95,500,000, which
    /// is at least 95,000,000, so the result is false. The argument is not added to the stored
    /// total.
    /// </summary>
    private bool AssertAvailableBandwidth(int bandwithUsedInTransaction)
    {

      bool isOk = true;
      if (m_MonthlyBandWidthBytes != -1)
      {

        // Reads out the statistics for the current month.
        DateTime now = DateTime.Now;
        // Reloads when either the month or the year differs, so January of one year is not taken
        // for January of the previous year.
        if ((m_LastStatsRead.Month != now.Month) | (m_LastStatsRead.Year != now.Year))
          m_TotalBytesUsedThisMonth = DrariRen.DraveVo.MiddleLayer.Common.DravevoServerTransactionLog.GetUsageForMonth(now);

        m_LastStatsRead = now;

        // GetFile passes its running download count here, so the limit is tested while data is
        // still arriving, before the transaction is logged.
        int totalBytesIncludingThis = m_TotalBytesUsedThisMonth + bandwithUsedInTransaction;

        // If they get within X MB of the limit, cancel the transaction.
        if (totalBytesIncludingThis >= m_MonthlyBandWidthBytes - Settings.Server.ConnectionBufferBytes)
          isOk = false;

        // If they have gone over the limit cancel the transaction.
        if (totalBytesIncludingThis >= m_MonthlyBandWidthBytes)
          isOk = false;

      }
      return isOk;
    }

    /// <summary>
    /// Counts only the URL and the header text, one ASCII byte per character. Request bodies, such
    /// as uploaded files, are not included.
    /// </summary>
    private int CalculateDataSent(HttpWebRequest request)
    {
      // Rough estimate of bandwidth using full URL and full headers.
      int bytesUsed = Encoding.ASCII.GetByteCount(request.RequestUri.OriginalString);
      string headers = request.Headers.ToString();
      bytesUsed += Encoding.ASCII.GetByteCount(headers);
      return bytesUsed;
    }
    #endregion

    #region "Public Properties"

    /// <summary>
    /// Bytes left before the hard limit, computed from the cached total without reloading it.
    /// Example: a 100,000,000 limit with 94,000,000 used gives 6,000,000. With a 5,000,000 buffer,
    /// the figure excluding the buffer is 1,000,000.
    /// </summary>
    public int TotalBytesAvailableIncludingBuffer
    {
      get
      {
        return m_MonthlyBandWidthBytes - m_TotalBytesUsedThisMonth;
      }
    }

    public int TotalBytesAvailableExcludingBuffer
    {
      get
      {
        return TotalBytesAvailableIncludingBuffer - Settings.Server.ConnectionBufferBytes;
      }
    }

    public string Scheme
    {
      get
      {
        return m_HttpScheme;
      }
      set
      {
        m_HttpScheme = value;
      }
    }

    /// <summary>
    /// Bandwidth has been limited by the modem
    /// </summary>
    public bool IsRestricted
    {
      // Restriction starts once the bytes left fall to the buffer size, while IsLocked waits until
      // no bytes are left. With a 5,000,000 buffer and 4,000,000 bytes left, this reports
      // restricted but IsLocked does not.
      get
      {
        // If its unlimited, return now.
        if (m_MonthlyBandWidthBytes == -1)
          return false;

        // Check if Modem limits Bandwidth
        bool ModemRestricted = false;
        // The modem is consulted only when an instance exists and reports an active connection.
        // Otherwise the bandwidth monitor alone decides.
        if (Modem.Instance != null)
        {
          if (Modem.Instance.IsActiveConnection)
          {
            ModemRestricted = Modem.Instance.IsRestricted;
          }
        }

        // Is the bandwidth monitor limiting us?
        DateTime now = DateTime.Now;
        if ((m_LastConnectionRequest.Month != now.Month) | (m_LastConnectionRequest.Year != now.Year))
          m_TotalBytesUsedThisMonth = DrariRen.DraveVo.MiddleLayer.Common.DravevoServerTransactionLog.GetUsageForMonth(now);

        m_LastConnectionRequest = DateTime.Now;
        bool BandWidthMonitorRestricted = (TotalBytesAvailableExcludingBuffer <= 0); // Restrict once the buffer has been reached.
        return (ModemRestricted || BandWidthMonitorRestricted);
      }
    }

    /// <summary>
    /// Bandwidth has been locked by the modem or by the free bandwidth algorithm
    /// </summary>
    public bool IsLocked
    {
      get
      {

        // If its unlimited, return now.
        if (m_MonthlyBandWidthBytes == -1)
          return false;

        // Check if Modem limits Bandwidth
        bool ModemLocked = false;
        if (Modem.Instance != null)
        {
          if (Modem.Instance.IsActiveConnection)
          {
            ModemLocked = Modem.Instance.IsLocked;
          }
        }

        // Is the bandwidth monitor limiting us?
        DateTime now = DateTime.Now;
        if ((m_LastConnectionRequest.Month != now.Month) | (m_LastConnectionRequest.Year != now.Year))
          m_TotalBytesUsedThisMonth = DravevoServerTransactionLog.GetUsageForMonth(now);

        m_LastConnectionRequest = DateTime.Now;

        // Logged only when the total is strictly over the limit. Reaching exactly zero still
        // locks, but without this message.
        if (TotalBytesAvailableIncludingBuffer < 0)
          log.Info("Monthly bandwidth exceeded");

        bool BandWidthMonitorLocked = (TotalBytesAvailableIncludingBuffer <= 0); // Only lock/shutdown once the actual monthly data limit has been met
        return (ModemLocked || BandWidthMonitorLocked);
      }
    }

    /// <summary>
    /// Number of bytes of bandwidth available this month.
    /// </summary>
    public int MonthlyBandwidthBytes
    {
      get
      {
        return m_MonthlyBandWidthBytes;
      }
      set
      {
        // A new limit takes effect at the next check, and -1 makes the client unlimited.
        m_MonthlyBandWidthBytes = value;
      }
    }

    /// <summary>
    /// Checks whether the HttpClient has a connection
    /// </summary>
    public bool HasConnection
    {
      // Requests testconnection.asp from the main server address rather than m_HttpServerAddress,
      // up to three times. The connection counts as working only when the body is exactly "1"; any
      // other body or an exception leads to another attempt.
      get
      {
        int attempt = 0;
        int maxattempts = 3;
        bool success = false;
        int dataSent = 0;
        int dataRecieved = 0;
        string responseContents = String.Empty;
        HttpWebRequest request = null;
        HttpWebResponse response = null;
        StreamReader reader = null;
        string lastWebExceptionMessage = String.Empty;
        do
        {
          try
          {

            request = CreateRequest(m_HttpScheme + "://" + Settings.Server.DraveVoServerAddress + "/testconnection.asp", "GET");
            response = GetResponse(request);

            // With AllowAutoRedirect on, request.Address holds the URI after any redirect. A
            // redirect from http to https therefore makes every later request from this client use
            // https.
            if (m_HttpScheme.ToLower() != request.Address.Scheme)
            {
              m_HttpScheme = request.Address.Scheme;
            }

            dataSent = CalculateDataSent(request);

            Stream responseStream = response.GetResponseStream();
            StreamReader responseReader = new StreamReader(responseStream);
            responseContents = responseReader.ReadToEnd();
            if (responseContents == "1")
              success = true;

            dataRecieved = Encoding.ASCII.GetByteCount(responseContents);
            // Logged for every response that was read, including those whose body is not "1".
            LogHttpTransaction(request.RequestUri.OriginalString, dataSent, dataRecieved);
          }
          catch (System.Net.Sockets.SocketException socketException)
          {
            // Socket errors are caught without logging; success stays false, so the loop tries
            // again.
            System.Net.Sockets.SocketError errorCode = socketException.SocketErrorCode;
          }
          catch (System.Net.WebException webEx)
          {
            // Want to avoid spamming the logs if something happens.
            if (webEx.Message.Equals(lastWebExceptionMessage) == true)
              log.Error("Web exception whilst checking for connectivity.");
            else
            {
              // Kept so that a repeat of the same message within this call is logged without the
              // full exception text.
              lastWebExceptionMessage = webEx.Message;
              log.Error(string.Format("Web exception whilst checking for connectivity - {0}.", webEx.ToString()));
            }
            success = false;
          }
          catch (System.Exception generalEx)
          {
            log.Error(string.Format("General exception whilst checking for connectivity  - {0}.", generalEx.Message));
            success = false;
          }
          finally
          {
            if (success == false)
              responseContents = string.Empty;
            if (response != null)
              response.Close();
            if (reader != null)
              reader.Close(); 
          }

          attempt++;
        }
        while ((attempt < maxattempts) & !success);

        if (success == true)
          log.Info("Player connected successfully.");
        else
          log.Info("Player could not connect.");

        return success;
      }
    }
    #endregion

    #region "Public Methods"

    /// <summary>
    /// Attepts to connect the modem.
    /// providing the bandwidth limit has not been reached.
    /// </summary>
    public bool OpenConnection()
    {

      // An existing connection returns at once. This test can itself make up to three requests.
      if (HasConnection == true)
        return true;

      bool success = false;
      int attempt = 0;

      // Each round dials the modem only if it is present and not connected, then tests again. In
      // the worst case the method makes 3 + 3 × 3 = 12 test requests before it gives up.
      do
      {
        if (Modem.Instance != null && (!Modem.Instance.IsConnected && Modem.Instance.ModemPresent))
        {
          log.Debug("Attempting Modem Connection");
          Modem.Instance.Connect();
        }

        if (HasConnection == true)
          success = true;

        attempt++;
      }
      while ((attempt < 3) & !success);

      // After every round fails, any existing modem instance is told to disconnect, even if this
      // call never dialled it.
      if (!success && Modem.Instance != null)
      {
        log.Debug("Modem live but cant connect - Attempting to disconnect");
        Modem.Instance.Disconnect();
      }

      return success;
    }

    /// <summary>
    /// Attemps to disconnect the modem
    /// </summary>
    public bool CloseConnection()
    {
      bool success = false;

      log.Info("Closing connection to the server.");

      // If there is no connection return success.
      if (HasConnection == false)
      {
        log.Info("Connection closed successfully.");
        success = true;
      }
      else if (Modem.Instance != null)
      {
        // Only the modem can drop the link. Success then needs a further HasConnection check to
        // fail, which costs up to three more requests.
        Modem.Instance.Disconnect();

        if (HasConnection == false)
        {
          log.Info("Connection closed successfully.");
          success = true;
        }
      }
      else
      {
        log.Info("No modem available - Connection will not be closed");
        success = true;
      }

      if (success == false)
        log.Info("Connection could not be closed.");

      return success;
    }

    /// <summary>
    /// Gets a string result from the server
    /// </summary>
    public string GetString(string url)
    {

      int attempt = 0;
      int maxattempts = 3;
      bool success = false;
      int dataSent = 0;
      int dataRecieved = 0;
      string result = string.Empty;
      HttpWebRequest request = null;
      HttpWebResponse response = null;
      StreamReader reader = null;

      do
      {
        try
        {
          // Uses m_HttpServerAddress, unlike HasConnection and GetServerTime. The url is appended
          // after a slash and may carry a query string.
          request = CreateRequest(m_HttpScheme + "://" + m_HttpServerAddress + "/" + url, "GET");
          response = GetResponse(request);

          dataSent = CalculateDataSent(request);

          Stream responseStream = response.GetResponseStream();
          StreamReader responseReader = null;

          // Decodes with the charset from the response headers when the platform knows that
          // encoding. Otherwise it uses StreamReader's default decoding, which is UTF-8 with
          // byte-order-mark detection.
          if (!String.IsNullOrEmpty(response.CharacterSet))
          {
            try
            {
              Encoding encoding = System.Text.Encoding.GetEncoding(response.CharacterSet);
              responseReader = new StreamReader(responseStream, encoding);
            }
            catch (System.Exception)
            {
              // Unsuported Encoding / default back to ASCII
              responseReader = new StreamReader(responseStream);
              log.ErrorFormat("A string was retrieved with specified enconding {0} but it is not supported.", response.CharacterSet);
            }
          }
          else
          {
            // No Encoding on the string, default back to ASCCI
            responseReader = new StreamReader(responseStream);
          }
          result = responseReader.ReadToEnd();

          // Counts one byte per decoded character, so multi-byte text is counted as fewer bytes
          // than it took on the wire.
          dataRecieved = Encoding.ASCII.GetByteCount(result);

          LogHttpTransaction(request.RequestUri.OriginalString, dataSent, dataRecieved);

          success = true;
        }
        catch (System.Exception ex)
        {
          // Any exception, including the WebException that GetResponse throws for error status
          // codes, leaves an empty result. After three attempts, callers cannot tell an empty body
          // from a failure.
          log.Error(string.Format("Exception whilst Getting String data from the server. URL:{0}, Error:{1}", request == null ? url : request.RequestUri.OriginalString, ex.Message));
          result = string.Empty;
          success = false;
        }
        finally
        {
          if (response != null)
            response.Close();
          if (reader != null)
            reader.Close();
        }

        attempt++;
      } while ((attempt < maxattempts) & !success);

      return result;
    }

    /// <summary>
    /// Gets a simple boolean response from the server
    /// </summary>
    /// <returns>true or false</returns>
    public bool GetBoolean(string queryString, string trueValue, string falseValue)
    {
      // Matches by prefix and tests falseValue first. Example: with falseValue "0" and trueValue
      // "1", the response "1OK" gives true, "05" gives false, and "X" logs a critical failure and
      // gives false. An empty or failed GetString result gives false without any log entry.
      bool success = false;
      string result = this.GetString(queryString);

      if ((result != null) && (result != string.Empty))
      {
        // access violation check
        if ((result.Length >= falseValue.Length) && (result.Substring(0, falseValue.Length) == falseValue))
        {
          log.DebugFormat("{0} response from server - failure.", falseValue);
          success = false;
        }
        // access granted check
        else if ((result.Length >= trueValue.Length) && (result.Substring( 0 , trueValue.Length ) == trueValue ))
        {
          log.DebugFormat("{0} response from server - success.", trueValue);
          success = true;
        }
        else
        {
          log.ErrorFormat("{0} response from server - critical failure.", result);
          success = false;
        }
      }

      return success;
    }



    /// <summary>
    /// Gets the date from the server and returns a .NET datetime
    /// </summary>
    public DateTime? GetServerTime()
    {
      int attempt = 0;
      int maxattempts = 3;
      bool success = false;
      int dataSent = 0;
      int dataRecieved = 0;
      DateTime? dotnetDateTime = null;
      HttpWebRequest request = null;
      HttpWebResponse response = null;

      do
      {
        try
        {
          // Uses the same test page on the main server address as HasConnection.
          request = CreateRequest(m_HttpScheme + "://" + Settings.Server.DraveVoServerAddress + "/testconnection.asp", "GET");
          response = GetResponse(request);

          // Reads only the HTTP Date header; the body is never read, which is why zero received
          // bytes are logged.
          if (response.Headers["Date"] == null)
          {
            log.Warn(string.Format("Could not retrieve DateTime from server - No DATE in the HTTP Header."));
          }
          else
          {
            log.Debug(string.Format("Date from server {0}.", response.Headers["Date"]));

            // Convert to a .NET date.
            try
            {
              // A parse failure is caught below and leaves the result null.
              dotnetDateTime = DrariRen.DraveVo.MiddleLayer.Common.Settings.ConvertRFC822DateToDotNetDateTime(response.Headers["Date"]);
              log.Info(String.Format("DateTime retrieved from server - {0}.", dotnetDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss")));
            }
            catch (System.Exception ex)
            {
              log.ErrorFormat("Server time cannot be parsed as .NET DateTime - {0}.", ex.ToString());
            }

          }


          dataSent = CalculateDataSent(request);
          dataRecieved = 0;
          // Set as soon as any response arrives. A missing or unparseable Date header therefore
          // ends the loop and returns null without retrying.
          success = true;

          LogHttpTransaction(request.RequestUri.OriginalString, dataSent, dataRecieved);

        }
        catch (System.Exception ex)
        {
          log.Error(string.Format("Exception whilst getting server time from the server  - {0}.", ex.Message));
        }
        finally
        {

          if (response != null)
            response.Close();
        }

        attempt++;
      }
      while ((attempt < maxattempts) & !success);

      return dotnetDateTime;
    }

    /// <summary>
    /// Gets the an xml file from the server
    /// </summary>
    public XmlDocument GetXml(string fileName)
    {
      XmlDocument xmlResult = null;

      // GetString returns an empty string on failure, so the length check below also covers
      // network errors.
      string content = GetString(fileName);

      // Removes this exact declaration text from the already-decoded string before parsing. Other
      // encoding declarations are left in place.
      content = content.Replace("encoding=\"ISO-8859-1\"", "");

      // Content that starts with "0" is treated as no document and yields null, as do empty
      // content and parse errors.
      if (content.Length > 0 && content.Substring(0, 1) != "0")
      {
        try
        {
          xmlResult = new XmlDocument();
          xmlResult.LoadXml(content);
        }
        catch (System.Exception ex)
        {
          // Failed load of XML
          log.Error(string.Format("Exception whilst loading XML - {0}.", ex.Message));
        }
      }

      return xmlResult;
    }


    /// <summary>
    /// Gets a file from the server
    /// </summary>
    public bool GetFile(string remoteFilename, string localFilename)
    {
      // Skips the CRC check (-1) and treats the download as critical.
      return GetFile(remoteFilename, localFilename, -1);
    }

    /// <summary>
    /// Gets a file from the server and validates that it has the corrct CRC
    /// </summary>
    public bool GetFile(string remoteFilename, string localFilename, long expectedCRC)
    {
      // Treats the download as critical and checks the given CRC.
      return GetFile(remoteFilename, localFilename, expectedCRC, true);
    }

    /// <summary>
    /// Gets a file from the server and validates that it has the corrct CRC
    /// </summary>
    /// The fact a file doesnt download is not nesseserally an error condition, as the file may
    /// have failed CRC checks, and for some files the operation can continue.
    /// This is why this method always returns true if the "Critical" bool is false.
    /// <param name="remoteFilename">Target name on the server.</param>
    /// <param name="localFilename">Local target when the file is downloaded</param>
    /// <param name="expectedCRC">The CRC of the file to be downloaded - CRC is ignored if you pass -1</param>
    /// <param name="isCritical">False if you dont need the file to download to proceed.</param>
    public bool GetFile(string remoteFilename, string localFilename, long expectedCRC, bool isCritical)
    {
      int attempt = 0;
      int maxattempts = 3;
      bool success = false;
      int dataSent = 0;
      int dataRecieved = 0;
      HttpWebRequest request = null;
      HttpWebResponse response = null;
      System.IO.Stream responseStream = null;
      System.IO.FileStream localFile = null;
      string localLeaf;
      // Only the file name is kept. The temporary path is TempDirectory plus that name, joined by
      // plain concatenation, so TempDirectory must end in a path separator.
      localLeaf = Path.GetFileName(localFilename);

      do
      {
        try
        {

          request = CreateRequest(m_HttpScheme + "://" + m_HttpServerAddress + "/" + remoteFilename, "GET");
          response = GetResponse(request);
          dataSent = CalculateDataSent(request);

          responseStream = response.GetResponseStream();

          // Clean up the temporary directory if needs be.
          if (System.IO.File.Exists(Settings.FileSystem.TempDirectory + localLeaf))
          {
            try
            {
              // Removes a leftover temporary file from an earlier attempt or run. A failure to
              // delete it is logged and the download still goes ahead.
              System.IO.File.Delete(Settings.FileSystem.TempDirectory + localLeaf);
              log.Info(String.Format("Temp file deleted - {0}.", localLeaf));
            }
            catch (System.Exception ex)
            {
              log.Error(string.Format("Exception whilst removing file from TEMP directory - {0}.", ex.Message));
            }
          }


          // Read download the file into memory
          byte[] streamBuffer = new byte[8192];
          int streamLength = 0;

          bool isOkToContinue = true;
          dataRecieved = 0;
          // File.Create truncates any existing file of that name and uses the 8192-byte size as
          // its write buffer.
          localFile = System.IO.File.Create(Settings.FileSystem.TempDirectory + localLeaf, streamBuffer.Length);
          do
          {
            // Read returns 0 at the end of the stream. That last pass writes nothing but still
            // runs the bandwidth check.
            dataRecieved += streamLength = responseStream.Read(streamBuffer, 0, streamBuffer.Length);
            localFile.Write(streamBuffer, 0, streamLength);
            localFile.Flush();
            // dataRecieved is the running total for this download, so the check counts it on top
            // of the month's stored total. Example: with a 100,000,000 limit, a 5,000,000 buffer
            // and 90,000,000 already used, the check fails once 5,000,000 bytes have arrived, the
            // loop stops and success is false. success always ends equal to the last check's
            // result.
            success = isOkToContinue = AssertAvailableBandwidth(dataRecieved);
          } while ((streamLength > 0) & isOkToContinue);

          // A response with no bytes makes this attempt fail.
          if (dataRecieved == 0)
          {
            log.Error(string.Format("Could not download file. URL:{0}, the file exists but it is zero length.", request.RequestUri.OriginalString));
            success = false;
          }

          // Logged even when the loop stopped on the bandwidth check, so partially downloaded data
          // still counts towards the month.
          LogHttpTransaction(request.RequestUri.OriginalString, dataSent, dataRecieved);
        }
        catch (System.Exception ex)
        {
          log.Error(string.Format("Exception whilst downloading a file. URL:{0}, Error:{1}", request == null ? remoteFilename : request.RequestUri.OriginalString, ex.Message));
          success = false;
        }
        finally
        {
          // Cleanup the temporary files.
          if (response != null)
            response.Close();

          if (responseStream != null)
            responseStream.Close();

          // The local file must be closed here before ValidateCrc32 reads it and File.Move renames
          // it.
          if (localFile != null)
          {
            localFile.Flush();
            localFile.Close();
          }
        }

        // Validate the CRC
        if (success == true)
        {
          // A failed CRC check makes this attempt fail, so the loop downloads the file again while
          // attempts remain.
          bool validCRC = ValidateCrc32(Settings.FileSystem.TempDirectory + localLeaf, expectedCRC);
          if (validCRC == true)
          {
            // CRC is valid move the temporary file to the destination locaiton.
            try
            {
              // File.Move throws if the target already exists, so the old destination file is
              // deleted first.
              if (System.IO.File.Exists(localFilename))
              {
                System.IO.File.Delete(localFilename);
              }

              System.IO.File.Move(Settings.FileSystem.TempDirectory + localLeaf, localFilename);
              log.Info(String.Format("Downloaded file moved from the temporary directory to {0}.", localFilename));
              success = true;
            }
            catch (System.Exception ex)
            {
              log.Error(string.Format("Exception whilst moving downloaded file - {0}.", ex.Message));
              success = false;
            }
          }
          else
            success = false;
        }

        attempt++;
      }
      while ((attempt < maxattempts) & !success);

      // Non-critical downloads report true even after three failed attempts, so for them the
      // return value says nothing about whether the file arrived.
      if (!isCritical)
        success = true;

      return success;
    }

    /// <summary>
    /// Uploads an Xml file to the server
    /// </summary>
    public bool UploadXmlFile(string url, string fileName)
    {
      // Makes a single attempt, and a missing file returns false without sending any request.
      bool success = false;
      int dataSent = 0;
      int dataRecieved = 0;
      HttpWebRequest request = null;
      HttpWebResponse response = null;
      StreamReader responseReader = null;

      try
      {

        if (File.Exists(fileName))
        {

          request = CreateRequest(m_HttpScheme + "://" + m_HttpServerAddress + "/" + url, "POST");
          request.ContentType = "text/xml";
          request.AllowWriteStreamBuffering = true;

          System.IO.Stream requestStream = request.GetRequestStream();
          XmlDocument xmlDocument = new XmlDocument();
          xmlDocument.Load(fileName);

          log.Debug("Writing System Infomation to the server");

          // The file is parsed and then re-serialised as UTF-8 into the request body, so it must
          // be well-formed XML. A parse error is caught below and returns false.
          XmlTextWriter xmlWriter = new XmlTextWriter(request.GetRequestStream(), Encoding.UTF8);
          xmlDocument.WriteTo(xmlWriter);
          xmlWriter.Close();

          response = GetResponse(request);
          Stream responseStream = response.GetResponseStream();
          responseReader = new StreamReader(responseStream);
          string responseContents = responseReader.ReadToEnd();

          log.DebugFormat("{0} - recieved from the server when sending system information", responseContents);

          // Only a body of exactly "1" counts as success.
          if (responseContents == "1")
            success = true;

          dataSent = CalculateDataSent(request);
          dataRecieved = Encoding.ASCII.GetByteCount(responseContents);
          LogHttpTransaction(request.RequestUri.OriginalString, dataSent, dataRecieved);
        }

      }
      catch (Exception ex)
      {
        log.ErrorFormat("Exception whilst sending Uploading file - {0}", ex.Message);
        success = false;
      }
      finally
      {
        if (response != null)
          response.Close();

        if (responseReader != null)
          responseReader.Close();
      }

      return success;
    }

    public bool UploadLogFile(string queryString, string localFileName)
    {

      bool success = false;
      int attempt = 0;
      const int MaxAttempts = 3;
      int dataSent = 0;
      int dataRecieved = 0;

      // Each attempt reads the whole file into memory again and sends it. A read failure skips the
      // upload for that attempt but still uses up one of the three.
      do
      {
        log.Info(string.Format("Upload loading file {0} - Attempt {1} of {2}.", localFileName, (attempt + 1).ToString(), MaxAttempts.ToString() ));

        // Step One - Read File Into Buffer
        FileStream localFileStream = null;
        byte[] fileBuffer = null;
        try
        {
          log.Info(String.Format("Reading file {0} into buffer.", localFileName));
          localFileStream = new FileStream(localFileName, FileMode.Open);
          fileBuffer = new byte[localFileStream.Length];
          localFileStream.Read(fileBuffer, 0, fileBuffer.Length);

          success = true;

        }
        catch (System.Exception ex)
        {
          log.Error(string.Format("Exception whilst reading upload file - {0}.", ex.Message));
          success = false;
        }
        finally
        { 
          if( localFileStream != null )
            localFileStream.Close();  
        }

        if(success == true)
        {
          // Step Two - Write File To Server
          HttpWebResponse response = null;
          try
          {
            log.Info(String.Format("Uploading file to server."));

            // Build up the request
            string Url = m_HttpScheme + "://" + m_HttpServerAddress + "/logfileupload.asp?serialno=" + Settings.Machine.SerialNumber ;
            if (queryString != "")
              Url += "&" + queryString;

            // Created with WebRequest.Create directly, so the default credentials and user agent
            // that CreateRequest sets are not applied here.
            HttpWebRequest request = System.Net.WebRequest.Create(Url) as HttpWebRequest;
            // A GUID without dashes serves as the multipart boundary. That string must not appear
            // in the file bytes, or the body cannot be split correctly.
            string boundary = Guid.NewGuid().ToString().Replace("-", "");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";

            // Build Request
            System.IO.MemoryStream postDataStream = new System.IO.MemoryStream();
            string crlf = "\r\n";
            StreamWriter stringWriter = new StreamWriter(postDataStream);
            stringWriter.Write("--" + boundary + crlf);

            // The part is named attach1, and its filename is localFileName exactly as passed,
            // including any directory part.
            stringWriter.Write("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", "attach1", localFileName, crlf);
            stringWriter.Write("Content-Type: application/octet-stream" + crlf + crlf);
            // Flushing before the raw bytes are written keeps the header text ahead of the file
            // data in the memory stream. The later flush does the same for the closing boundary.
            stringWriter.Flush();

            postDataStream.Write(fileBuffer, 0, fileBuffer.Length);

            stringWriter.Write(crlf);
            stringWriter.Write("--{0}--{1}", boundary , crlf);
            stringWriter.Flush();

            // Complete Request
            request.ContentLength = postDataStream.Length;
            using (System.IO.Stream requestStream = request.GetRequestStream())
            {
              postDataStream.WriteTo(requestStream);
            }
            postDataStream.Close();

            // Process the Response
            response = request.GetResponse() as HttpWebResponse;
            Stream stream = response.GetResponseStream();
            System.IO.Stream responseStream = response.GetResponseStream();
            StreamReader responseReader = new StreamReader(responseStream);
            string responseContents = responseReader.ReadToEnd();

            success = (responseContents == "1" ? true : false);

            dataSent = CalculateDataSent(request);
            dataRecieved = Encoding.ASCII.GetByteCount(responseContents);
            LogHttpTransaction(request.RequestUri.OriginalString, dataSent, dataRecieved);
          }
          catch (System.Exception ex)
          {
            log.Error(string.Format("Exception whilst uploading {0} - {1}.", localFileName, ex.Message));
            success = false;
          }
          finally
          {
            if (response != null)
              response.Close();
          }
        }


        if (success)
          log.Error(string.Format("File {0} has been successfully uploaded to the server.", localFileName));
        else
          log.Error(string.Format("File {0} could not be uploaded to the server.", localFileName));


        attempt++;
      } while ((attempt < MaxAttempts) & !success);

      return success;
    }

    /// <summary>
    /// Builds a GET request for a path on this client's server without sending it. The caller gets
    /// the response and must close it.
    /// </summary>
    public HttpWebRequest CreateCustomRequest(string remotePath)
    {
      return this.CreateRequest(m_HttpScheme + "://" + m_HttpServerAddress + "/" + remotePath, "GET");
    }

    /// <summary>
    /// Sets the process's default credentials, follows redirects and sends a fixed browser-style
    /// user agent. Nothing is sent until GetResponse or GetRequestStream is called.
    /// </summary>
    public HttpWebRequest CreateRequest(string url, string method)
    {

      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
      request.Credentials = CredentialCache.DefaultCredentials;
      request.AllowAutoRedirect = true;
      request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
      request.Method = method;

      return request;
    }

    /// <summary>
    /// HttpWebRequest.GetResponse throws a WebException for error status codes, so callers see HTTP
    /// failures as exceptions rather than as response objects.
    /// </summary>
    public HttpWebResponse GetResponse(HttpWebRequest request)
    {
      return (HttpWebResponse)request.GetResponse();
    }

    #endregion Public Methods

  }

}
