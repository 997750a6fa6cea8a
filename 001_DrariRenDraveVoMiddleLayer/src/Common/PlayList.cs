using System;
using System.Collections.Generic;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// A playlist document: its MediaFile nodes as media assets and its DependantFile nodes as
    /// dependant files.
    /// </summary>
    public class PlayList
    {
        private string m_Name;
        private XmlDocument m_OriginalXml;
        private List<MediaAsset> m_MediaAssets = new List<MediaAsset>();
        private List<DependantFile> m_DependantAssets = new List<DependantFile>();

        public PlayList(string name, XmlDocument xmlDoc)
        {
            m_Name = name;
            m_OriginalXml = xmlDoc;

            foreach (XmlNode node in xmlDoc.SelectNodes("//MediaFile"))
            {
                m_MediaAssets.Add(new MediaAsset(node));
            }
            foreach (XmlNode node in xmlDoc.SelectNodes("//DependantFile"))
            {
                m_DependantAssets.Add(new DependantFile(node));
            }
        }

        public List<MediaAsset> MediaAssets
        {
            get { return m_MediaAssets; }
        }

        public List<DependantFile> DependantAssets
        {
            get { return m_DependantAssets; }
        }

        /// <summary>
        /// Writes the playlist to the config temp directory under its name.
        /// </summary>
        public bool Save()
        {
            try
            {
                m_OriginalXml.Save(Settings.FileSystem.ConfigTempDirectory + m_Name);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static PlayList Load(string name)
        {
            return Load(name, false);
        }

        /// <summary>
        /// Reads the playlist from the config directory, or the config temp directory when
        /// fromTemp is set; null when it is absent or cannot be read.
        /// </summary>
        public static PlayList Load(string name, bool fromTemp)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load((fromTemp ? Settings.FileSystem.ConfigTempDirectory : Settings.FileSystem.ConfigDirectory) + name);
                return new PlayList(name, xmlDoc);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
