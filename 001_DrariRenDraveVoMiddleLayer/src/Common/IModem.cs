using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// The dial-up modem plug-in named in Settings.DialUp.Modem.
    /// </summary>
    public interface IModem
    {
        bool IsActiveConnection { get; }
        bool IsRestricted { get; }
        bool IsLocked { get; }
        bool IsConnected { get; }
        bool ModemPresent { get; }
        string SerialNumber { get; }
        void Connect();
        void Disconnect();
        int GetUsageForMonth(DateTime date);
        void Configure(string phoneBookEntry, string userName, string password, string number);
    }
}
