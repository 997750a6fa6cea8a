/*
 * Adds playlists to a media window: a default playlist named by the Default child element, and
 * scheduled playlists read from the children of PlayLists. The base constructor parses the
 * window's geometry, type and properties first; this class then reads the playlist elements from
 * the same node. IsCaptureCardRequired loads those playlists on every read to see whether any
 * asset is a capture card.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class ScheduledMediaWindow : MediaWindow
    {
        private List<ScheduledPlayList> m_PlayLists;
        private ScheduledPlayList m_DefaultPlayList;
        private static readonly ILog log = LogManager.GetLogger(typeof(ScheduledMediaWindow));

        protected ScheduledMediaWindow() { }
        public ScheduledMediaWindow(XmlNode xmlNode, ScheduledLayout parent) : base(xmlNode,parent) 
        {
            // Created before Configure so the parsed playlists have a list to go into.
            m_PlayLists = new List<ScheduledPlayList>();
            Configure(xmlNode);
        }

        private void Configure(XmlNode xmlNode)
        {
            XmlNode defaultNode = xmlNode.SelectSingleNode("Default");

            if (defaultNode != null && defaultNode.InnerText != string.Empty)
            {
                // The default playlist is given the widest possible range, MinValue to MaxValue,
                // so it covers any time. A missing or empty Default element leaves it null.
                m_DefaultPlayList = new ScheduledPlayList(defaultNode.InnerText, DateTime.MinValue, DateTime.MaxValue);
            }

            XmlNode scheduledPlayListsNode = xmlNode.SelectSingleNode("PlayLists");

            if (scheduledPlayListsNode != null && scheduledPlayListsNode.ChildNodes.Count > 0)
            {
                ScheduledPlayList scheduledPlaylist;
                // A playlist entry that fails to parse is logged and skipped.
                foreach (XmlNode scheduledPlaylistNode in scheduledPlayListsNode.ChildNodes)
                {
                    try
                    {
                        scheduledPlaylist = new ScheduledPlayList(scheduledPlaylistNode);
                        m_PlayLists.Add(scheduledPlaylist);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Could not read scheduled playlist from media window xml: {0}", ex.ToString());
                    }
                }
            }
        }

        public ScheduledPlayList DefaultPlayList
        {
            get { return m_DefaultPlayList; }
        }

        public List<ScheduledPlayList> ScheduledPlaylists
        {
            get { return m_PlayLists; }
        }

        /// <summary>
        /// Checks the default playlist first and only loads the scheduled ones when no capture card
        /// was found there. The inner loops keep scanning after a match, and every read reloads the
        /// playlists.
        /// </summary>
        public bool IsCaptureCardRequired
        {
            get
            {
                bool returnValue = false;

                PlayList list;
                if (m_DefaultPlayList != null)
                {
                    list = PlayList.Load(m_DefaultPlayList.PlayListName, false);
                    foreach (MediaAsset asset in list.MediaAssets)
                    {
                        if (asset.Type == MediaType.CaptureCard)
                        {
                            returnValue = true;
                        }
                    }
                }

                PlayList scheduledList;
                if (!returnValue)
                {
                    foreach (ScheduledPlayList playlist in m_PlayLists)
                    {
                        scheduledList = PlayList.Load(playlist.PlayListName, false);
                        foreach (MediaAsset asset in scheduledList.MediaAssets)
                        {
                            if (asset.Type == MediaType.CaptureCard)
                            {
                                returnValue = true;
                            }
                        }
                    }
                }

                return returnValue;
            }
        }
    }
}
