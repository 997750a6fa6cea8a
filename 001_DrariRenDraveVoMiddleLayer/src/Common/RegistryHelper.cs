using Microsoft.Win32;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Reads a value under HKEY_CURRENT_USER; the default when the key or value is absent.
        /// </summary>
        public static string GetUserValue(string subKey, string name, string defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? defaultValue : value.ToString();
            }
        }
    }
}
