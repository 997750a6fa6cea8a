using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// The device utility plug-in named in Settings.Utilities.
    /// </summary>
    public interface IUtilities
    {
        IHardwareController GetHardwareController();
        string GetHardwareId();
        SystemInformation GetSystemInformation();
        void Reset();
        bool SetLocalTime(DateTime time);
        bool InstallFont(string path, string name, ref string fileName);
    }
}
