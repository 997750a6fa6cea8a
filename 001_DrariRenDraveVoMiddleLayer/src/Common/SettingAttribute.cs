/*
 * Marks a settings field with its default value and the XPath of its entry in a config file, plus
 * an optional alternative default and a system-setting flag. On each read, DefaultValue chooses
 * between the two defaults based on the machine edition and the OS version.
 */
using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class SettingAttribute : Attribute
    {
        private string m_OriginalDefaultValue;
        private string m_SafeDefaultValue;
        private string m_ConfigFileXPath;
        private bool m_IsSystemSetting;

        public SettingAttribute(string displayEditionDefaultValue, string configFileXPath) 
        {
            m_OriginalDefaultValue = displayEditionDefaultValue;
            m_ConfigFileXPath = configFileXPath;
        }
        
        public string DefaultValue
        {
            get
            {
                string returnValue = m_OriginalDefaultValue;
                // The alternative default is used only when one has been set and either the
                // edition is Desktop or ScreenSaver or the OS major version is 6 or higher. For
                // example, with SafeDefaultValue set on a major version 5 system of another
                // edition, the original default is returned.
                if ((m_SafeDefaultValue != null) && 
                    ((Settings.Machine.Edition == DravevoClientEdition.Desktop) ||
                    (Settings.Machine.Edition == DravevoClientEdition.ScreenSaver) ||
                    (Environment.OSVersion.Version.Major >= 6)))
                {
                    returnValue = m_SafeDefaultValue;
                }
                return returnValue;
            }
            set
            {
                // Setting DefaultValue only changes the original default, so a SafeDefaultValue
                // that has been set can still take precedence on read.
                m_OriginalDefaultValue = value;
            }
        }

        public string OriginalDefaultValue
        {
            get
            {
                return m_OriginalDefaultValue;
            }
            set
            {
                m_OriginalDefaultValue = value;
            }
        }
        
        public string SafeDefaultValue
        {
            get
            {
                return m_SafeDefaultValue;
            }
            set
            {
                m_SafeDefaultValue = value;
            }
        }

        public string ConfigFileXPath
        {
            get
            {
                return m_ConfigFileXPath;
            }
            set
            {
                m_ConfigFileXPath = value;
            }
        }

        public bool IsSystemSetting
        {
            get
            {
                return m_IsSystemSetting;
            }
            set
            {
                m_IsSystemSetting = value;
            }
        }
    }
}
