// Stand-in for the dial-up modem plug-in that Settings.DialUp.Modem names
// (DrariRen.DraveVo.MiddleLayer.Ras.dll, class DrariRen.DraveVo.MiddleLayer.Ras.RasConnection): the
// dialler for a mobile-data modem that Modem.Instance loads and configures with the DialUp settings.
//
// There is no modem. The phone-book entry names a network interface of this machine that stands in
// for the modem's link (for example "lo"); the modem is present while that interface exists.
// Connect and Disconnect print what was asked and only set the connection state: "connected" means
// the link's data is being counted. Nothing is dialled and nothing on this machine changes.
// The data carried is what the interface's counters (bytes received plus sent) moved while
// connected, kept per month for this process. The modem is locked once this month's data plus the
// player configuration's MobileDataAdjustment reaches its MobileDataTariff, and restricted within
// Settings.Server.ConnectionBufferBytes of it, as the player treats its own server budget.
// The serial number (the SIM's IMSI on a real modem) is appSettings "Imsi" of this assembly's own
// config file, DrariRen.DraveVo.MiddleLayer.Ras.dll.config; empty without one.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Reflection;
using DrariRen.DraveVo.MiddleLayer.Common;

namespace DrariRen.DraveVo.MiddleLayer.Ras
{
  public class RasConnection : IModem
  {
    private string m_PhoneBookEntry = string.Empty;
    private string m_UserName = string.Empty;
    private string m_Password = string.Empty;
    private string m_Number = string.Empty;
    private string m_Imsi = string.Empty;
    private bool m_Connected;
    private long m_LastCount;
    private readonly Dictionary<int, long> m_CarriedByMonth = new Dictionary<int, long>();
    private readonly object m_Lock = new object();

    public void Configure(string phoneBookEntry, string userName, string password, string number)
    {
      m_PhoneBookEntry = phoneBookEntry ?? string.Empty;
      m_UserName = userName ?? string.Empty;
      m_Password = password ?? string.Empty;
      m_Number = number ?? string.Empty;

      Configuration config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
      KeyValueConfigurationElement imsi = config.AppSettings.Settings["Imsi"];
      m_Imsi = imsi != null ? imsi.Value : string.Empty;
    }

    public bool ModemPresent
    {
      get { return Link() != null; }
    }

    public bool IsConnected
    {
      get { return m_Connected; }
    }

    public bool IsActiveConnection
    {
      get { return m_Connected && ModemPresent; }
    }

    public string SerialNumber
    {
      get { return m_Imsi; }
    }

    public bool IsLocked
    {
      get { return UsedThisMonth() >= PlayerConfiguration.Instance.MonthlyMobileDataBandwidthBytes; }
    }

    public bool IsRestricted
    {
      get { return UsedThisMonth() >= (long)PlayerConfiguration.Instance.MonthlyMobileDataBandwidthBytes - Settings.Server.ConnectionBufferBytes; }
    }

    public void Connect()
    {
      Console.WriteLine("modem: dial {0} for \"{1}\" as \"{2}\"", m_Number, m_PhoneBookEntry, m_UserName);
      lock (m_Lock)
      {
        NetworkInterface link = Link();
        if (link == null)
          return;
        m_LastCount = Count(link);
        m_Connected = true;
      }
    }

    public void Disconnect()
    {
      Console.WriteLine("modem: hang up \"{0}\"", m_PhoneBookEntry);
      lock (m_Lock)
      {
        Carry();
        m_Connected = false;
      }
    }

    public int GetUsageForMonth(DateTime date)
    {
      lock (m_Lock)
      {
        Carry();
        long carried;
        m_CarriedByMonth.TryGetValue(date.Year * 12 + date.Month, out carried);
        return (int)Math.Min(int.MaxValue, carried);
      }
    }

    private long UsedThisMonth()
    {
      return (long)GetUsageForMonth(DateTime.Now) + PlayerConfiguration.Instance.MobileDataAdjustment;
    }

    // Adds what the link moved since the last count to this month's data.
    private void Carry()
    {
      NetworkInterface link = Link();
      if (!m_Connected || link == null)
        return;
      long count = Count(link);
      int month = DateTime.Now.Year * 12 + DateTime.Now.Month;
      long carried;
      m_CarriedByMonth.TryGetValue(month, out carried);
      m_CarriedByMonth[month] = carried + Math.Max(0, count - m_LastCount);
      m_LastCount = count;
    }

    private NetworkInterface Link()
    {
      foreach (NetworkInterface link in NetworkInterface.GetAllNetworkInterfaces())
      {
        if (link.Name == m_PhoneBookEntry)
          return link;
      }
      return null;
    }

    private static long Count(NetworkInterface link)
    {
      IPv4InterfaceStatistics statistics = link.GetIPv4Statistics();
      return statistics.BytesReceived + statistics.BytesSent;
    }
  }
}
