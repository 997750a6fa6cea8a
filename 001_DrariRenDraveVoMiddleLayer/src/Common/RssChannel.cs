/*
 * Wraps an RSS document as a playable channel. The constructor keeps the XML and calls Configure,
 * which reads an optional Dublin Core validity window from the channel and builds one RssItem per
 * item element. The validity checks combine that window with the items' own state. GetNextItem
 * moves a cursor through the items, skipping those without valid media content, and reloads the
 * file from the media directory whenever it wraps around. Save writes the XML back to the config
 * directory, and Load builds a channel from the media directory.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class RssChannel
    {
        private string m_Name;

		private string m_Title;
		private string m_Link;
		private string m_Description;
		private string m_Language;
		private string m_Copyright;
		private string m_ManagingEditor;
		private string m_WebMaster;
		private string m_PubDate;
		private string m_LastBuildDate;
		private string m_Category;
		private string m_Generator;
		private string m_Docs;
		private string m_Cloud;
		private int m_Ttl;
		private int m_Image;
		private string m_Rating;
		private string m_SkipHours;
		private string m_SkipDays;

        /// <summary>
        /// The validity window defaults to MinValue and MaxValue, which means always valid when no
        /// window is given or it can't be parsed.
        /// </summary>
        private DateTime m_ValidityStart;
        private DateTime m_ValidityEnd;
        public DateTime ValidityStart
        {
            get { return m_ValidityStart; }
            set { m_ValidityStart = value; }
        }
        public DateTime ValidityEnd
        {
            get { return m_ValidityEnd; }
            set { m_ValidityEnd = value; }
        }

        /// <summary>
        /// Filled lazily by CacheLocation when empty; subclasses can set it first.
        /// </summary>
        protected string _CacheLocation;

        /// <summary>
        /// Kept so that Save writes the document exactly as it was loaded, not rebuilt from the
        /// fields.
        /// </summary>
        protected XmlDocument m_OriginalXMLDoc;
        protected XmlNamespaceManager m_NamespaceManager;

        /// <summary>
        /// Replaced on each Configure call, so a reload discards earlier items.
        /// </summary>
        protected List<RssItem> m_Items;

        protected RssChannel() {}

        public RssChannel(string name, XmlDocument xmlDoc)
        {
            m_Name = name;
            m_OriginalXMLDoc = xmlDoc;
            m_NamespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);

            Configure(xmlDoc);
        }

        protected virtual void Configure(XmlDocument xmlDoc)
        {

            // The path starts from the document root, so the root element must be rss with a
            // channel child.
            XmlNode channelNode = xmlDoc.SelectSingleNode("rss/channel");


            if (channelNode == null)
            {
                throw new Exception("Cannot configure RssChannel - channel node cannot be found.");
            }

            // The dcterms prefix is bound to the Dublin Core terms namespace only in this local
            // manager, and that manager is used only for the validity lookup.
            XmlNamespaceManager mgr = new XmlNamespaceManager(channelNode.OwnerDocument.NameTable);
            mgr.AddNamespace("dcterms", "http://purl.org/dc/terms/");

            XmlNode validityNode = channelNode.SelectSingleNode("dcterms:valid", mgr);

            if (validityNode != null)
            {
                try
                {
                    DateTime start = DateTime.MinValue;
                    DateTime end = DateTime.MaxValue;

                    // The value is a semicolon-separated list such as "start=<date>; end=<date>;
                    // scheme=W3C-DTF". Each part is trimmed and matched by its prefix, and scheme
                    // and unknown parts are skipped.
                    string[] tokens = validityNode.InnerText.Split(';');

                    foreach (string nameValue in tokens)
                    {
                        string t = nameValue.Trim();

                        if (t.StartsWith("start="))
                        {
                            try
                            {
                                // Only the text between the first and second '=' is parsed. A bad
                                // start date falls back to MinValue without changing the end date.
                                start = DateTime.Parse(t.Split('=')[1]);
                            }
                            catch (Exception e)
                            {
                                start = DateTime.MinValue;
                                log.ErrorFormat("Exception whilst parsing start date of validity - {0}", e.ToString());
                            }
                        }
                        else if (t.StartsWith("end="))
                        {
                            try
                            {
                                end = DateTime.Parse(t.Split('=')[1]);
                            }
                            catch (Exception e)
                            {
                                end = DateTime.MaxValue;
                                log.ErrorFormat("Exception whilst parsing end date of validity - {0}", e.ToString());
                            }
                        }
                        else if (t.StartsWith("scheme="))
                        {
                            // Ignore
                        }
                        else
                        {
                            // Ignore
                        }
                    }

                    // If only one bound is given, the other keeps its open default.
                    m_ValidityStart = start;
                    m_ValidityEnd = end;
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Exception whilst parsing validity start and end - {0}", e.ToString());
                    m_ValidityStart = DateTime.MinValue;
                    m_ValidityEnd = DateTime.MaxValue;
                }

            }
            else
            {
                m_ValidityStart = DateTime.MinValue;
                m_ValidityEnd = DateTime.MaxValue;
            }

            

            

            {
                XmlNodeList itemNodes = channelNode.SelectNodes("item");

                // The list is created even when there are no item nodes, so Items is never null
                // after configuration.
                m_Items = new List<RssItem>();

                if ((itemNodes != null) && (itemNodes.Count > 0))
                {
                    foreach (XmlNode itemNode in itemNodes)
                    {
                       // Items get the manager created in the constructor, not the local one that
                       // has the dcterms prefix.
                       CreateAndAddItem(itemNode, m_NamespaceManager);
                    }
                }
            }
        }

        /// <summary>
        /// This is the point where subclasses can build a different RssItem type from each node.
        /// </summary>
        protected virtual void CreateAndAddItem(XmlNode node, XmlNamespaceManager namespaceManager)
        {
            RssItem item = new RssItem(node, this);
            AddItem(item);
        }

        protected void AddItem(RssItem item)
        {
            m_Items.Add(item);
        }

        public string CacheLocation 
        {
            get
            {
                if (String.IsNullOrEmpty(_CacheLocation)) 
                {
					// The name's extension and directory are dropped, so a Name of "news.xml"
					// gives "Syndicated\news\".
					_CacheLocation = "Syndicated\\" + Path.GetFileNameWithoutExtension(Name) + "\\";
                    
                }

                return _CacheLocation;
            }
        }

        public string Name 
        {
            get { return m_Name; }
        }

        public string Title
        {
            get { return m_Title; }
        }

        public string Link
        {
            get { return m_Link; }
        }

        public string Description
        {
            get { return m_Description; }
        }



        public string Language
        {
            get { return m_Language; }
        }

        public string PubDate
        {
            get { return m_PubDate; }
        }

        public string LastBuildDate
        {
            get { return m_LastBuildDate; }
        }

        public string Docs
        {
            get { return m_Docs; }
        }

        public string Generator
        {
            get { return m_Generator; }
        }

        public string ManagingEditor
        {
            get { return m_ManagingEditor; }
        }

        public string WebMaster
        {
            get { return m_WebMaster; }
        }

        public int Ttl
        {
            get { return m_Ttl; }
        }

        public List<RssItem> Items 
        {
            get { return m_Items; }
        }

        /// <summary>
        /// This returns the same list as Items, with no filtering.
        /// </summary>
        public List<RssItem> PlayableItems
        {
            get
            {
                return m_Items;
            }
        }

        /// <summary>
        /// True only while the local clock is inside the window and at least one item reports
        /// itself valid; an empty channel is never valid.
        /// </summary>
        public bool IsValid 
        {
            get 
            {
                bool retVal = false;

                // Compares local time, so the validity dates are taken as local.
                DateTime now = DateTime.Now;

                if ((now >= m_ValidityStart)
                    && (now <= m_ValidityEnd))
                {
                    foreach (RssItem item in Items)
                    {
                        if (item.IsValid)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }

                return retVal;
            }
        }


        /// <summary>
        /// Like IsValid, but the valid item must also have valid media content.
        /// </summary>
        public bool HasValidMediaContent
        {
            get 
            {
                bool retVal = false;

                DateTime now = DateTime.Now;

                if ((now >= m_ValidityStart)
                    && (now <= m_ValidityEnd))
                {
                    foreach (RssItem item in Items)
                    {
                        if (item.IsValid)
                        {
                            if (item.HasValidMediaContent)
                            {
                                retVal = true;
                                break;
                            }
                        }

                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Any existing file is deleted first. A failed delete still lets the save be tried, but
        /// the result is false.
        /// </summary>
        public bool Save()
        {
            bool success = true;

            // Removing the old file.
            if (File.Exists(Settings.FileSystem.ConfigDirectory + Name))
            {
                try
                {
                    File.Delete(Settings.FileSystem.ConfigDirectory + Name);
                }
                catch (Exception exception)
                {
                    log.ErrorFormat("Exception whilst deleting RssChannel - {0}.", exception.Message);
                    success = false;
                }
            }

            try
            {
                m_OriginalXMLDoc.Save(Settings.FileSystem.ConfigDirectory + Name);
            }
            catch (Exception exception)
            {
                log.ErrorFormat("Exception whilst saving the RssChannel - {0}.", exception.Message);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Reads from the media directory and returns null on any failure, after logging it.
        /// </summary>
        public static RssChannel Load(string fileName)
        {
            try
            {
                log.Info("Loading RssChannel from disk.");
                XmlDocument rssChanelDoc = new XmlDocument();
                // With no resolver, DTDs and external entities in the feed are not fetched during
                // the load.
                rssChanelDoc.XmlResolver = null;
                rssChanelDoc.Load(Settings.FileSystem.MediaDirectory + fileName);
                return new RssChannel(fileName,rssChanelDoc);
            }
            catch (Exception exception)
            {
                log.ErrorFormat("Exception whilst loading RssChannel from disk - {0}. Stack Trace {1}", exception.Message, exception.StackTrace);
                return null;
            }
        }


        /// <summary>
        /// True only when every item has failed. It starts at true, so a channel with no items also
        /// counts as failed.
        /// </summary>
        public bool HasFailed
        {
            get
            {
                bool retVal = true;

                foreach (RssItem item in Items)
                {
                    retVal &= item.HasFailed;
                }

                return retVal;
            }
        }

        #region Playlist Interface
        private static readonly ILog log = LogManager.GetLogger(typeof(RssChannel));
        /// <summary>
        /// Index of the next item to try. It can pass the end of the list, and GetNextItem resets
        /// it to 0 when it does.
        /// </summary>
        private int _CurrentItem;

        /// <summary>
        /// Returns the next item with valid media content and moves the cursor past it. It returns
        /// null when none is found or on any exception. For example, with three items and the
        /// cursor at 1, an invalid item 1 and a valid item 2 return item 2 and leave the cursor at
        /// 3, so the next call reloads and starts from 0.
        /// </summary>
        public RssItem GetNextItem()
        {
			RssItem retval = null;

            try
            {
                // Wrapping around reloads the channel from the media directory, so edits to the
                // feed file take effect once per pass.
                if (_CurrentItem >= Items.Count)
                {
                    _CurrentItem = 0;

                    // reload config

					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load(Path.Combine(Settings.FileSystem.MediaDirectory, m_Name));
					Configure(doc);
                }

                if (Items.Count != 0)
                {
                    RssItem item = Items[_CurrentItem];

                    if (!item.HasValidMediaContent)
                    {
                        // The forward scan starts at the current index, which is already known to
                        // be invalid, and stops at the first valid item.
                        for (int index = _CurrentItem; index < Items.Count; index++)
                        {
                            if (Items[index].HasValidMediaContent)
                            {
                                retval = Items[index];
                                _CurrentItem = index;
                                break;
                            }
                        }

                        // if we haven't been able to find a valid item from the current index to the end of the channel
                        // loop back around from the start to our last known index and try and find a usable item

						if (retval == null) {
							// The reload replaces the item list, so indices below _CurrentItem
							// refer to the freshly loaded items, which may now be fewer.
							XmlDocument doc = new XmlDocument();
							doc.XmlResolver = null;
							doc.Load(Path.Combine(Settings.FileSystem.MediaDirectory, m_Name));
							Configure(doc);
							// This second pass is bounded by both the old cursor and the new item
							// count, so a shorter reloaded list can't be indexed out of range.
							for (int index = 0; index < _CurrentItem && index < Items.Count; index++)
							{
								if (Items[index].HasValidMediaContent)
								{
									retval = Items[index];
									_CurrentItem = index;
									break;
								}
							}
						}
                    }
                    else
                    {
                        retval = item;
                    }

                    // The cursor advances even when nothing was found, so the next call starts one
                    // place further on.
                    _CurrentItem++;
                }
            }
            catch(Exception e)
            {
                // Errors here include a failed reload; they are logged, and null is returned.
                log.ErrorFormat("Could not load the next Rss item - {0}",e.ToString());
            }

            return retval;
        }

        #endregion
    }

   
}
