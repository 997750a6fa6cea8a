/*
 * Holds the dial-in schedule and retry settings. The parameterless constructor fills them with
 * fixed defaults; the other constructor reads them from child elements of a configuration XML node
 * through Configure. Each setting is read on its own. A missing, empty or unparsable element falls
 * back to a default rather than throwing, and most of these fallbacks are logged through the
 * shared static logger. After construction, every value can be overwritten through its property,
 * and the setters do no range checks.
 */
using System;
using log4net;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
  public class DialIn
  {
    /// <summary>
    /// Time to dial in. If the element is absent or cannot be parsed, it falls back to the moment
    /// of construction.
    /// </summary>
    DateTime m_DialInTime;
    int m_DialInRetries;
    int m_DialRetryDelayMS;
    /// <summary>
    /// Kept as an int and cast to and from the DialInTimingPreference enum by the property.
    /// Configure accepts only the text 0 or 1 for it.
    /// </summary>
    int m_DialInTimingPreference;
    int m_DialInFrequency;
    int m_MortalityDialInFrequency;
    int m_SyndicatedContentUpdateFrequency;
    bool m_SeperateSyndicatedContentUpdate;

    static readonly ILog log = LogManager.GetLogger(typeof(DialIn));

    /// <summary>
    /// Gives the fixed defaults without any XML, for example 12 retries spaced 30000 ms apart.
    /// </summary>
    public DialIn()
    {
      m_DialInTime = DateTime.Now;
      m_DialInRetries = 12;
      m_DialRetryDelayMS = 30000;
      m_DialInTimingPreference = 1;
      m_DialInFrequency = 1440; //24 hour dial in
      m_MortalityDialInFrequency = 240; //4 hour dial in
      m_SyndicatedContentUpdateFrequency = 1; //1 hour dial in
      m_SeperateSyndicatedContentUpdate = true;
    }

    /// <summary>
    /// Hands everything to Configure, which sets each field from its own element or from that
    /// element's fallback.
    /// </summary>
    public DialIn(XmlNode node)
    {
      Configure(node);
    }

    private bool Configure(XmlNode node)
    {
      XmlNode dialInTimeNode = node.SelectSingleNode("DialInTime");
      if (dialInTimeNode == null)
      {
        m_DialInTime = DateTime.Now;
      }
      else
      {
        try
        {
          // DateTime.Parse uses the current culture, so text such as 03/09/2005 is read day-first
          // or month-first depending on the machine's settings.
          m_DialInTime = DateTime.Parse(dialInTimeNode.InnerText);
        }
        catch (Exception)
        {
          m_DialInTime = DateTime.Now;
        }
      }


      XmlNode retriesNode = node.SelectSingleNode("DialRetries");
      if (retriesNode == null)
      {
        m_DialInRetries = 12;
      }
      else
      {
        try
        {
          // int.Parse rejects empty and non-numeric text, and both land on the fallback of 12. A
          // value such as -1 is accepted as it is.
          m_DialInRetries = int.Parse(retriesNode.InnerText);
        }
        catch (Exception)
        {
          m_DialInRetries = 12;
        }
      }


      XmlNode delayNode = node.SelectSingleNode("DialRetryDelayMS");
      if (delayNode == null)
      {
        // The fallback delay on the XML path is 300000 ms, which is five minutes.
        m_DialRetryDelayMS = 300000;
      }
      else
      {
        try
        {
          m_DialRetryDelayMS = int.Parse(delayNode.InnerText);
        }
        catch (Exception)
        {
          m_DialRetryDelayMS = 300000;
        }
      }

      XmlNode timingPreferenceNode = node.SelectSingleNode("DialInTimingPreference");
      if (timingPreferenceNode != null && timingPreferenceNode.InnerText != string.Empty)
      {
        string preference = timingPreferenceNode.InnerText;
        // Only the exact strings 0 and 1 pass. Padded text such as " 1" is treated as invalid and
        // forced to 1.
        if (preference == "0" || preference == "1")
        {
            //Parse the value
            try
            {
              m_DialInTimingPreference = Convert.ToInt32(preference);
            }
            catch (Exception ex)
            {
              log.ErrorFormat("Exception whilst parsing DialInTimingPreference - {0}.",ex.Message);          
            }
        }
        else
        {
          log.InfoFormat("An invalid value has been specified for DialInTimingPreference {0}, setting to 1 (DialInTime)", preference);  
          m_DialInTimingPreference = 1;
        }
      }
      else
      {
        log.InfoFormat("An invalid value has not been specified for DialInTimingPreference or cannot find the DialInTimingPreference Node, setting to 1 (DialInTime)");  
        m_DialInTimingPreference = 1;
      }

      XmlNode dialInFreqNode = node.SelectSingleNode("DialInFrequency");
      // The remaining integers are read with Convert.ToInt32 after an empty-text check. Empty text
      // therefore takes the logged default branch rather than an exception, and only non-numeric
      // or overflowing text reaches the catch.
      if ((dialInFreqNode != null) && (dialInFreqNode.InnerText != string.Empty))
      {
        try
        {
          m_DialInFrequency = Convert.ToInt32(dialInFreqNode.InnerText);
        }
        catch (Exception ex)
        {
          log.ErrorFormat("Exception whilst setting the dial in frequency - {0}.", ex.Message);  
          m_DialInFrequency = 1440; //24 hour dial in
        }
      }
      else
      {
        log.Error("Dial in frequency node was not found, or a value has not been set - Setting to the default value. (24 hour dial in)");  
        m_DialInFrequency = 1440; //24 hour dial in
      }

      XmlNode mortalityDialInFreqNode = node.SelectSingleNode("MortalityCheckFrequency");
      if ((mortalityDialInFreqNode != null) && (mortalityDialInFreqNode.InnerText != string.Empty))
      {
        try
        {
          m_MortalityDialInFrequency = Convert.ToInt32(mortalityDialInFreqNode.InnerText);
        }
        catch (Exception ex)
        {
          log.ErrorFormat("Exception whilst setting the Mortality Dial in frequency - {0}.", ex.Message);
          m_MortalityDialInFrequency = 240; //4 hour dial in
        }
      }
      else
      {
        log.Error("Mortality Dial in frequency node was not found, or a value has not been set - Setting to the default value. (4 hour dial in)");
        m_MortalityDialInFrequency = 240; //4 hour dial in
      }

      XmlNode syndicatedContentFreq = node.SelectSingleNode("SyndicatedContentUpdateFrequency");
      if ((syndicatedContentFreq != null) && (syndicatedContentFreq.InnerText != string.Empty))
      {
        try
        {
          m_SyndicatedContentUpdateFrequency = Convert.ToInt32(syndicatedContentFreq.InnerText);
        }
        catch (Exception ex)
        {
          log.ErrorFormat("Exception whilst setting the Syndicated Content Update Frequency - {0}.", ex.Message);
          m_SyndicatedContentUpdateFrequency = 1; //1 hour dial in
        }
      }
      else
      {
        log.Error("Syndicated Content Update Frequency node was not found, or a value has not been set - Setting to the default value.");
        m_SyndicatedContentUpdateFrequency = 1; //1 hour dial in
      }

      XmlNode syndicatedSepCheck = node.SelectSingleNode("SeperateSyndicatedContentUpdate");
      if (syndicatedSepCheck != null && syndicatedSepCheck.InnerText != string.Empty)
      {
        try
        {
          // bool.Parse accepts True or False in any letter case. Other text, such as 1 or yes,
          // falls back to true, and this fallback writes no log entry.
          m_SeperateSyndicatedContentUpdate = bool.Parse(syndicatedSepCheck.InnerText);
        }
        catch (Exception)
        {
          m_SeperateSyndicatedContentUpdate = true;
        }
      }
      else
      {
        log.Error("Seperate Syndicated Content Update node was not found, or a value has not been set - Setting to the default value.");
        m_SeperateSyndicatedContentUpdate = true;
      }

      // Always returns true, and the constructor discards the result.
      return true;
    }

    public int DialInRetries
    {
      get
      {
        return m_DialInRetries;
      }
      set
      {
        m_DialInRetries = value;
      }
    }
    public int DialRetryDelayMS
    {
      get
      {
        return m_DialRetryDelayMS;
      }
      set
      {
        m_DialRetryDelayMS = value;
      }
    }

    public DateTime DialInTime
    {
      get
      {
        return m_DialInTime;
      }
      set
      {
        m_DialInTime = value;
      }
    }

    public DialInTimingPreference DialInTimingPreference
    {
      get
      {
        // The cast does not validate, so any stored int becomes an enum value when read, even one
        // the enum does not define.
        return (DialInTimingPreference) m_DialInTimingPreference;
      }
      set
      {
        m_DialInTimingPreference = (int)value;
      }
    }

    public int DialInFrequency
    {
      get
      {
        return m_DialInFrequency;
      }
      set
      {
        m_DialInFrequency = value;
      }
    }

    public int MortalityDialInFrequency
    {
      get
      {
        return m_MortalityDialInFrequency;
      }
      set
      {
        m_MortalityDialInFrequency = value;
      }
    }

    public bool SeperateSyndicatedContentUpdate
    {
      get
      {
        return m_SeperateSyndicatedContentUpdate;
      }
      set
      {
        m_SeperateSyndicatedContentUpdate = value;
      }
    }

    public int SyndicatedContentUpdateFrequency
    {
      get
      {
        return m_SyndicatedContentUpdateFrequency;
      }
      set
      {
        m_SyndicatedContentUpdateFrequency = value;
      }
    }
  }
}
