using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
  /// <summary>
  /// Media asset.
  /// </summary>
  /// <remarks>
  /// <p>An asset built from an RSS item will default to type <see cref="MediaType.Video"/> if its 
  /// mime type and file extension give conflicting types.</p>
  /// </remarks>
  public class MediaAsset
  {
    private string m_Title = null;
    private string m_Name = null;
    private long m_CRC;
    private int m_Type;
    private int m_Duration;
    private DateTime? m_ExpiryTime;
    private string m_LocalFileName;
    private bool m_HasFailed = false;
    private MediaAssetProperties m_Properties = null;
    private Dictionary<string, string> m_Metadata = null;
    private ControlData m_ControlData = null;
    private object m_Tag = null;

    private MediaAsset()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MediaAsset"/> class.
    /// </summary>
    /// <param name="node">XML node representing media asset from a playlist.</param>
    /// <remarks>
    /// <p>The node needs a Media node, and within the Media node a Path, Type, Expiry 
    /// and Duration node, plus a CRC node for local files.</p>
    /// <p>Any error or missing node will cause the construction to fail via an exception</p>
    /// </remarks>
    public MediaAsset(XmlNode node)
    {
      Configure(node);
    }

    /// <summary>
    /// Builds an asset from one media:content entry of an RSS item, falling back to the enclosure
    /// when the item has no media entries. mediaRssContentIndex is used only when that list is
    /// non-empty and must be within its range.
    /// </summary>
    public MediaAsset(RssItem rssItem, int mediaRssContentIndex)
    {
      m_Metadata = new Dictionary<string,string>();
      // The type stays Unknown when neither a media entry nor an enclosure gives a name.
      m_Type = (int)MediaType.Unknown;
      
      string mimeType = string.Empty;      
      if (rssItem.MediaRssItems.Count > 0)
      {
        m_Name = rssItem.MediaRssItems[mediaRssContentIndex].LocalLocation;
        mimeType = rssItem.MediaRssItems[mediaRssContentIndex].MimeType;

        //If we have a duration set it
        if (rssItem.MediaRssItems[mediaRssContentIndex].Duration != -1)
          m_Duration = rssItem.MediaRssItems[mediaRssContentIndex].Duration;

        //Set the start and end time
        m_Properties = new MediaAssetProperties();
        m_Properties.ValidFrom = rssItem.MediaRssItems[mediaRssContentIndex].StartTime;
        m_Properties.ValidTo = rssItem.MediaRssItems[mediaRssContentIndex].EndTime;
      }
      else if (rssItem.Enclosure != null)
      {
        m_Name = rssItem.Enclosure.LocalLocation;
        mimeType = rssItem.Enclosure.MimeType;
      }

      //Get the media type from the mime type
      MediaType mimeMediaType = MediaType.Unknown;
      MediaType fileExtMediaType = MediaType.Unknown;
      // Only one of the two lookups runs. An empty mime type uses the file extension, otherwise
      // the mime type is used, so the other value stays Unknown.
      if (!string.IsNullOrEmpty(m_Name))
      {
        //Figure out if we have a media type from the mime type
        if (string.IsNullOrEmpty(mimeType))
        {
          //Means we have to get the type from the file extension of the name
          fileExtMediaType = Settings.GetMediaTypeFromExtension(m_Name);
        }
        else
        {
          //Work out the type from the mime type
          mimeMediaType = Settings.GetMediaTypeFromMimeType(mimeType);
        }

        //Have we got a valid type
        if (mimeMediaType == fileExtMediaType)
        {
          // Both being equal here means both are Unknown, because only one lookup ran. For
          // example, an empty mime type with an unmapped extension keeps the type Unknown.
          if (mimeMediaType != MediaType.Unknown)
          {
            m_Type = (int)mimeMediaType;
          }
        }
        else
        {
          if (mimeMediaType == MediaType.Unknown && fileExtMediaType != MediaType.Unknown)
          {
            //We are using the file type because the mime type has no equivelent
            m_Type = (int)fileExtMediaType;
          }
          if (fileExtMediaType == MediaType.Unknown && mimeMediaType != MediaType.Unknown)
          {
            //We are using the mime type because the file extension has no equivelent
            m_Type = (int)mimeMediaType;
          }
          // This branch runs when exactly one lookup produced a type, so the Video fallback is
          // reached only if both checks above did not apply.
          if (m_Type == (int)MediaType.Unknown)
          {
            //Default the media type to video
            m_Type = (int)MediaType.Video;
          }
        }
      }
    }

    /// <summary>
    /// Configures the MediaAsset object from a media file node.
    /// </summary>
    private bool Configure(XmlNode node)
    {
      // Each check below throws, so a MediaFile node missing Media, Path, Type, Expiry or Duration
      // never yields a partial object.
      if (node.Name != "MediaFile")
      {
        throw new Exception("Cannot create MediaAsset object: A valid MediaFile node has not been passed to the constructor.");
      }

      XmlNode mediaNode = node.SelectSingleNode("Media");

      if (mediaNode == null)
      {
        throw new Exception("Cannot create MediaAsset object: Media node cannot be found.");
      }

      XmlNode pathNode = mediaNode.SelectSingleNode("Path");

      if (pathNode == null)
      {
        throw new Exception("Cannot create MediaAsset object: Path node cannot be found.");
      }

      m_Name = pathNode.InnerText;


      // When LocalFileName is missing or empty it falls back to Path, so older playlists keep
      // working.
      XmlNode fileNameNode = mediaNode.SelectSingleNode("LocalFileName");

      //If there is no file name it should be the same as path
      //This allows backwards compatability
      if (fileNameNode != null && fileNameNode.InnerText != string.Empty)
        m_LocalFileName = fileNameNode.InnerText;
      else
        m_LocalFileName = m_Name;

      XmlNode typeNode = mediaNode.SelectSingleNode("Type");

      if (typeNode == null)
      {
        throw new Exception("Cannot create MediaAsset object: Type node cannot be found.");
      }

      try
      {
        m_Type = Convert.ToInt32(typeNode.InnerText);
      }
      catch (Exception)
      {
        throw new Exception("Cannot create MediaAsset object: The type specified in the URL is not valid");
      }

      // Remote URLs and non-file types skip the media-directory and CRC checks. Only these remote
      // entries get the serial-number placeholder substituted.
      if (!Name.StartsWith("http://") && !Name.StartsWith("https://") && Type != MediaType.Stream && Type != MediaType.RssFeed && Type != MediaType.CaptureCard && Type != MediaType.Control)
      {
        if (!IsWithinMediaDirectory(m_Name))
        {
          throw new Exception("Cannot create MediaAsset object: The path does not refer to a file within the media directory.");
        }

        XmlNode crcNode = mediaNode.SelectSingleNode("CRC");

        if (crcNode == null)
        {
          throw new Exception("Cannot create MediaAsset object: CRC node cannot be found.");
        }

        try
        {
          // The CRC is read as hexadecimal into a 32-bit unsigned value, so for example "FFFFFFFF"
          // becomes 4294967295. A value wider than 32 bits fails with the conversion message.
          m_CRC = Convert.ToUInt32(crcNode.InnerText, 16);
        }

        catch (Exception)
        {
          throw new Exception("Cannot create MediaAsset object: CRC value cannot be converted from a string to a long.");
        }
      }
      else
      {
        m_Name = m_Name.Replace("{!slserialno}", Settings.Machine.SerialNumber);
      }

      XmlNode expiryNode = mediaNode.SelectSingleNode("Expiry");

      if (expiryNode == null)
      {
        throw new Exception("Cannot create MediaAsset object: Expiry node cannot be found.");
      }

      //Get the valid from and to times
      XmlNamespaceManager nsmgr = new XmlNamespaceManager(node.OwnerDocument.NameTable);
      // The valid-range element is looked up in the Dublin Core terms namespace, so its dcterms
      // prefix has to be registered first.
      nsmgr.AddNamespace("dcterms", "http://purl.org/dc/terms/");
      XmlNode rangeNode = mediaNode.SelectSingleNode("dcterms:valid", nsmgr);

      MediaAssetProperties properties = null;
      if (rangeNode != null && rangeNode.InnerText != string.Empty)
      {
        properties = new MediaAssetProperties();

         // Expects text such as "start=2010-01-01T00:00; end=2010-02-01T00:00". Other keys are
         // ignored. A bad date throws out of the constructor, because these parses are not caught.
         string[] ranges = rangeNode.InnerText.Split(';');

        foreach (string range in ranges)
        {
          string rangeTrimmed = range.Trim();

          if (rangeTrimmed.StartsWith("start="))
          {
            properties.ValidFrom = DateTime.Parse(rangeTrimmed.Split('=')[1]);
          }
          else if (rangeTrimmed.StartsWith("end="))
          {
            properties.ValidTo = DateTime.Parse(rangeTrimmed.Split('=')[1]);
          }
        }
      }

      XmlNode recurrenceNode = mediaNode.SelectSingleNode("Recurrence");

      // A recurrence is used only when the element has at least three attributes. If Start, End or
      // Days is absent or malformed, the recurrence is dropped and any valid range from above is
      // kept.
      if (recurrenceNode != null && recurrenceNode.Attributes.Count >= 3)
      {
        bool propertiesCreated = false;
        
        //Add a properties object to add the selection
        if (properties == null)
        {
          properties = new MediaAssetProperties();
          propertiesCreated = true;
        }


        XmlAttribute startAttrib = recurrenceNode.Attributes["Start"];
        XmlAttribute endAttrib = recurrenceNode.Attributes["End"];
        XmlAttribute daysAttrib = recurrenceNode.Attributes["Days"];

        try
        {
          properties.StartTime = DateTime.Parse(startAttrib.Value);
          properties.EndTime = DateTime.Parse(endAttrib.Value);
          properties.DaySelection = new DaysOfWeek(int.Parse(daysAttrib.Value));
        }
        catch (Exception)
        {
          //If we created properties for this asset, and the button time is invalid throw away the properties
          //as we cannot accept the recurrence
          if (propertiesCreated)
            properties = null;
          else
          {
            //Reset the times and days to null
            properties.StartTime = null;
            properties.EndTime = null;
            properties.DaySelection = null;
          }
        }
      }

      m_Properties = properties;

      //Get the metadata
      m_Metadata = new Dictionary<string, string>();
      XmlNodeList metadataNodes = node.SelectNodes("meta");
      foreach (XmlNode metadata in metadataNodes)
      {
        try
        {
          // A meta element missing name or value, or one repeating an earlier name, is skipped.
          // The first occurrence of a name wins.
          m_Metadata.Add(metadata.Attributes["name"].Value, metadata.Attributes["value"].Value);
        }
        catch (Exception)
        {
          continue;
        }
      }

      //Get Control Data
      if (Type == MediaType.Control)
      {
        // ControlData is given every meta node, including any that were skipped as metadata.
        m_ControlData = new ControlData(metadataNodes);
      }


      if (expiryNode.InnerText == string.Empty)
      {
        m_ExpiryTime = null; 
      }
      else
      {
        //If the expiry date cannot be parsed the minimum date time is used
        try
        {
          // The expiry is read as day/month/year with an optional H:M:S, for example "03/09/2005
          // 11:13:00" gives 3 September 2005 11:13:00. A date alone gives midnight.
          string[] dateTime = expiryNode.InnerText.Split(' ');
          string dateString = dateTime[0];

          //03/09/2005 11:13:00
          string[] dateElements = dateString.Split('/');

          int day = int.Parse(dateElements[0]);
          int month = int.Parse(dateElements[1]);
          int year = int.Parse(dateElements[2]);

          int hour = 0;
          int minute = 0;
          int second = 0;

          if (dateTime.Length == 2)
          {
            //Parse the time details - only present if not a default expiry time
            string timeString = dateTime[1];
            string[] timeElements = timeString.Split(':');
            hour = int.Parse(timeElements[0]);
            minute = int.Parse(timeElements[1]);
            second = int.Parse(timeElements[2]);
          }
          
          m_ExpiryTime = new DateTime(year, month, day, hour, minute, second);
        }
        catch (Exception)
        {
          // An unparsable expiry becomes DateTime.MinValue rather than null, while an empty expiry
          // becomes null.
          m_ExpiryTime = DateTime.MinValue;
        }
      }


      XmlNode durationNode = mediaNode.SelectSingleNode("Duration");

      if (durationNode == null)
      {
        throw new Exception("Cannot create MediaAsset object: Duration node cannot be found.");
      }

      try
      {
        m_Duration = Convert.ToInt32(durationNode.InnerText);
      }
      catch (Exception)
      {
        throw new Exception("Cannot create MediaAsset object: Duration cannot be converted to an integer.");
      }

      return true;
    }

    /// <summary>
    /// Returns true only when the media directory plus name resolves inside the media directory.
    /// The trailing separator stops "media2" from matching a base of "media". An empty setting uses
    /// the current directory. Any path error counts as outside.
    /// </summary>
    private static bool IsWithinMediaDirectory(string name)
    {
      try
      {
        string mediaDirectory = Settings.FileSystem.MediaDirectory ?? string.Empty;
        string basePath = System.IO.Path.GetFullPath(mediaDirectory.Length == 0 ? "." : mediaDirectory);
        if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
          basePath += System.IO.Path.DirectorySeparatorChar;
        // The name is appended to the directory string directly, the same way Path and
        // RequiresDownload build it, so the directory setting must end in a separator.
        string fullPath = System.IO.Path.GetFullPath(mediaDirectory + name);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception)
      {
        return false;
      }
    }

    public string Title
    {
      get
      {
        return m_Title;
      }
      set
      {
        m_Title = value;
      }
    }

    public string Name
    {
      get
      {
        return m_Name;
      }
      set
      {
        m_Name = value;
      }
    }

    public string Path
    {
      get
      {
        return System.IO.Path.GetFullPath(Settings.FileSystem.MediaDirectory + this.m_Name);
      }
    }

    public long CRC
    {
      get
      {
        return m_CRC;
      }
      set
      {
        m_CRC = value;
      }
    }

    public MediaType Type
    {
      get
      {
        return (MediaType)m_Type;
      }
      set
      {
        m_Type = (int)value;
      }
    }

    public int Duration
    {
      get
      {
        return m_Duration;
      }
      set
      {
        m_Duration = value;
      }
    }

    public DateTime? ExpiryTime
    {
      get
      {
        return m_ExpiryTime;
      }
      set
      {
        m_ExpiryTime = value;
      }
    }

    public string LocalFileName
    {
      get
      {
        return m_LocalFileName;
      }
      set
      {
        m_LocalFileName = value;
      }
    }

    public object Tag
    {
      get
      {
        return m_Tag;
      }
      set
      {
        m_Tag = value;
      }
    }

    /// <summary>
    /// Stream, capture card, control and http(s) web content have no local file. All other types,
    /// including cached web pages, are treated as files.
    /// </summary>
    public bool IsPhysicalFile
    {
      get
      {
        bool result = true;

        //Check if the asset refers to a file
        switch (Type)
        {
          case MediaType.Stream:
          case MediaType.CaptureCard:
          case MediaType.Control:
            result = false;
            break;
          case MediaType.WebContent:

            //If this is a http address its a web page to be cached
            if (Name.StartsWith("http://") || Name.StartsWith("https://"))
            {
              result = false;
            }
            else
            {
              //A web page that is cached
              result = true;
            }
            break;
          default:
            result = true;
            break;
        }

        return result;
      }
    }

    /// <summary>
    /// RSS feeds always report that a download is needed. Other file-backed assets need one only
    /// when the file is missing from the media directory.
    /// </summary>
    public bool RequiresDownload
    {
      get
      {
        bool result = false;

        //Check if the asset refers to a file
        if (this.IsPhysicalFile)
        {

          if (Type == MediaType.RssFeed)
          {
            result = true;
          }
          //Check if the file exists
          else if (!File.Exists(Settings.FileSystem.MediaDirectory + Name))
          {
           result = true;
          }
        }

        return result;
      }
    }

    public bool HasFailed
    {
      get
      {
        return m_HasFailed;
      }
      set
      {
        m_HasFailed = value;
      }
    }

    public ControlData ControlData
    {
      get
      {
        return m_ControlData;
      }
      set
      {
        m_ControlData = value;
      }
    }

    public Dictionary<string, string> Metadata
    {
      get
      {
        return m_Metadata;
      }
    }

    /// <summary>
    /// RSS feeds are never treated as valid merely for lacking properties. They are valid only if
    /// their channel has valid media content.
    /// </summary>
    public bool CurrentlyValid
    {
      get
      {
        //No properties mean always valid
        if (m_Properties == null && Type != MediaType.RssFeed)
          return true;

        DateTime now = DateTime.Now; 

        //Check that this is in the valid date range
        if (m_Properties != null)
        {

          //If we have a valid from parameter, do the comparison
          if (m_Properties.ValidFrom != null)
            if (now.CompareTo(m_Properties.ValidFrom.Value) < 0)
              return false;

          //If we have a valid to parameter, do the comparison
          if (m_Properties.ValidTo != null)
            if (now.CompareTo(m_Properties.ValidTo) > 0)
              return false;

          //Check that this is in the valid time range
          if (m_Properties.DaySelection != null && m_Properties.StartTime != null && m_Properties.EndTime != null)
          {
            TimeSpan currentTime = now.TimeOfDay;
            TimeSpan startTime = m_Properties.StartTime.Value.TimeOfDay;
            TimeSpan endTime = m_Properties.EndTime.Value.TimeOfDay;

            // A start later than the end means the window crosses midnight. For example, 22:00 to
            // 06:00 rejects 10:00. Before midnight today must be selected; after midnight the day
            // check is made with the extra flag, which the CheckDay overload handles.
            if (startTime > endTime)
            {
              if (currentTime > endTime && currentTime < startTime)
                return false;

              if (currentTime >= startTime && !m_Properties.DaySelection.CheckDay(now.DayOfWeek))
                return false;

              if (currentTime < endTime && !m_Properties.DaySelection.CheckDay(now.DayOfWeek, true))
                return false;
            }
            else
            {
              //Check the time is greater or equal to the start time
              if (currentTime < startTime)
                return false;

              //Check the time is less than the end time
              if (currentTime > endTime)
                return false;

              if (!m_Properties.DaySelection.CheckDay(now.DayOfWeek))
                return false;
            }
          }
        }

        if (Type == MediaType.RssFeed)
        {
          //Check if the Rss item is loaded
          if (this.Tag == null)
          {
            //Load the Rss feed file
            this.Tag = RssChannel.Load(LocalFileName);
          }

          //Check that this rss channel has valid media
          //if we do not have valid media content return false
          RssChannel rssChannel = (RssChannel)this.Tag;

          if (!rssChannel.HasValidMediaContent)
          {
            return false;
          }
        }

        return true;
      }
    }
  }
}
