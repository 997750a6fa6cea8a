using System;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// The player application update named by the configuration's Player node.
    /// </summary>
    public class PlayerApplication
    {
        private Version m_ApplicationVersion;
        private string m_FileName;
        private long m_CRC;

        public PlayerApplication(XmlNode playerNode)
        {
            m_ApplicationVersion = new Version(playerNode.SelectSingleNode("ApplicationVersion").InnerText);
            m_FileName = playerNode.SelectSingleNode("FileName").InnerText;
            m_CRC = Convert.ToUInt32(playerNode.SelectSingleNode("CRC").InnerText, 16);
        }

        public Version ApplicationVersion
        {
            get { return m_ApplicationVersion; }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public long CRC
        {
            get { return m_CRC; }
        }
    }
}
