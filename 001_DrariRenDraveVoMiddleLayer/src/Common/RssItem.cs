/*
 * Builds one RSS feed item from its XML node. It reads the title, description, publication date,
 * an optional enclosure, a validity window from a dcterms:valid element, and any Media RSS content
 * entries, each with its own duration and validity window. Configure does all the parsing once, at
 * construction. MediaAssets later turns the parsed entries into MediaAsset objects, one per media
 * entry, or one for the enclosure when there are none. IsValid and HasValidMediaContent compare
 * the windows with the local clock on each read, and the nested RssEnclosure and MediaRss classes
 * hold an entry's URL data and map it to a file under the channel's cache folder.
 */
using System;
using System.Xml;
using log4net;
using System.IO;
using System.Collections.Generic;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class RssItem
    {
        private string m_Title;
        private string m_Description;
        private DateTime m_Pubdate;
        private RssEnclosure _Enclosure;

        private List<MediaRss> _MediaRssItems;

        /// <summary>
        /// Start of the item's validity window; DateTime.MinValue when the feed gives none, which
        /// leaves the window open at that end.
        /// </summary>
        private DateTime m_ValidityStart;
        public DateTime ValidityStart { get { return m_ValidityStart; } set { m_ValidityStart = value; } }

        /// <summary>
        /// End of the item's validity window; DateTime.MaxValue when the feed gives none.
        /// </summary>
        private DateTime m_ValidityEnd;
        public DateTime ValidityEnd { get { return m_ValidityEnd; } set { m_ValidityEnd = value; } }

        private MediaAsset _Asset;

        private static readonly ILog log = LogManager.GetLogger(typeof(RssItem));

        /// <summary>
        /// Leaves every field at its default, including a null media list.
        /// </summary>
        protected RssItem()
        {
        }
        public RssItem(XmlNode node, RssChannel parent)
        {
            // Set first because RssEnclosure.LocalLocation later reaches the channel's
            // CacheLocation through it.
            m_Parent = parent;

            // Created before Configure, which adds media entries to it.
            _MediaRssItems = new List<MediaRss>();
            Configure(node);
        }

        /// <summary>
        /// Missing child elements leave the matching fields at their defaults.
        /// </summary>
        protected virtual void Configure(XmlNode xmlNode)
        {
            XmlNode titleNode = xmlNode.SelectSingleNode("title");
            if (titleNode != null)
                m_Title = titleNode.InnerText;

            XmlNode descriptionNode = xmlNode.SelectSingleNode("description");
            if (descriptionNode != null)
                m_Description = descriptionNode.InnerText;

            // With no pubDate the date stays DateTime.MinValue; a pubDate that cannot be converted
            // is replaced with the current time.
            XmlNode pubDateNode = xmlNode.SelectSingleNode("pubDate");
            if (pubDateNode != null)
            {
                try
                {
                    m_Pubdate = Settings.ConvertRFC822DateToDotNetDateTime(pubDateNode.InnerText);
                }
                catch (Exception ex)
                {
                    m_Pubdate = DateTime.Now;
                }
            }

            // The enclosure is created only when it has a url attribute. A missing or unparsable
            // length gives 0, since TryParse sets its output to 0 on failure, and a missing type
            // gives an empty MIME type.
            XmlNode enclosureNode = xmlNode.SelectSingleNode("enclosure");
            if (enclosureNode != null)
            {
                XmlAttribute urlAttribute = enclosureNode.Attributes["url"];
                if (urlAttribute != null)
                {
                    string url = urlAttribute.Value;
                    int len = 0;
                    XmlAttribute lengthAttribute = enclosureNode.Attributes["length"];
                    if (lengthAttribute != null) Int32.TryParse(lengthAttribute.Value, out len);
                    string mime = string.Empty;
                    XmlAttribute mimeAttribute = enclosureNode.Attributes["type"];
                    if (mimeAttribute != null) mime = mimeAttribute.Value;

                    _Enclosure = new RssEnclosure(this, url, len, mime);
                }
            }

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
            nsmgr.AddNamespace("dcterms", "http://purl.org/dc/terms/");

            // The text is a list of name=value parts split on ';', for example "start=X; end=Y".
            // Parts other than start and end are ignored, a missing part leaves that end open, and
            // a part that will not parse is logged and left open too.
            XmlNode validNode = xmlNode.SelectSingleNode("dcterms:valid", nsmgr);

            if (validNode != null)
            {
                try
                {
                    DateTime start = DateTime.MinValue;
                    DateTime end = DateTime.MaxValue;

                    string[] items = validNode.InnerText.Split(';');
                    foreach (string item in items)
                    {
                        string itemTrimmed = item.Trim();
                        if (itemTrimmed.StartsWith("start="))
                        {
                            try
                            {
                                // Takes the text after the first '=' up to any second one;
                                // DateTime.Parse uses the current culture.
                                start = DateTime.Parse(itemTrimmed.Split('=')[1]);
                            }
                            catch (Exception ex)
                            {
                                start = DateTime.MinValue;
                                log.ErrorFormat("Exception whilst parsing start date of validity - {0}", ex.ToString());
                            }
                        }
                        else if (itemTrimmed.StartsWith("end="))
                        {
                            try
                            {
                                end = DateTime.Parse(itemTrimmed.Split('=')[1]);
                            }
                            catch (Exception ex)
                            {
                                end = DateTime.MaxValue;
                                log.ErrorFormat("Exception whilst parsing end date of validity - {0}", ex.ToString());
                            }
                        }
                    }
                    m_ValidityStart = start;
                    m_ValidityEnd = end;
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception whilst parsing validity start and end - {0}", ex.ToString());

                    m_ValidityStart = DateTime.MinValue;
                    m_ValidityEnd = DateTime.MaxValue;
                }
            }
            else
            {
                m_ValidityStart = DateTime.MinValue;
                m_ValidityEnd = DateTime.MaxValue;
            }

            // The Media RSS namespace is looked up among the declarations in scope at the first
            // child of the document root, first with a trailing slash and then without. If neither
            // is declared there, no media entries are read at all, even if the item has some.
            string actualNamespace = "http://search.yahoo.com/mrss/";
            string preferredPrefix = xmlNode.OwnerDocument.DocumentElement.FirstChild.GetPrefixOfNamespace(actualNamespace);
            if (string.IsNullOrEmpty(preferredPrefix))
            {
                actualNamespace = "http://search.yahoo.com/mrss";
                preferredPrefix = xmlNode.OwnerDocument.DocumentElement.FirstChild.GetPrefixOfNamespace(actualNamespace);
            }
            if (!string.IsNullOrEmpty(preferredPrefix))
            {
                XmlNamespaceManager mediaManager = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
                mediaManager.AddNamespace("media", actualNamespace);

                // The paths use "media:" whatever prefix the feed declares.
                XmlNodeList mediaNodes = xmlNode.SelectNodes("media:content", mediaManager);
                if (mediaNodes.Count == 0)
                {
                    // Used only when the item has no direct media:content; the [1] applies within
                    // each group, so the first content of every group is taken.
                    mediaNodes = xmlNode.SelectNodes("media:group/media:content[1]", mediaManager);
                }
                foreach (XmlNode mediaNode in mediaNodes)
                {
                    // Entries with no url attribute are skipped, as are ones with an empty URL.
                    XmlAttribute urlAttribute = mediaNode.Attributes["url"];
                    if (urlAttribute != null)
                    {
                        string url = urlAttribute.Value;
                        
                        // filter out media entries where the URL is empty.
                        if (string.IsNullOrEmpty(url))
                            continue;

                        XmlAttribute durationAttribute = mediaNode.Attributes["duration"];
                        // Stays -1 when there is no duration attribute; a value that is present
                        // but not a number becomes 0, because TryParse overwrites the -1.
                        int duration = -1;
                        if (durationAttribute != null && !string.IsNullOrEmpty(durationAttribute.Value))
                        {
                            Int32.TryParse(durationAttribute.Value, out duration);
                        }

                        DateTime startValidity = DateTime.MinValue;
                        DateTime endValidity = DateTime.MaxValue;

                        // Parsed the same way as the item's own window, using the dcterms prefix
                        // registered in nsmgr above.
                        XmlNode validityNode = mediaNode.SelectSingleNode("dcterms:valid", nsmgr);

                        if (validityNode != null)
                        {
                            try
                            {
                                DateTime start = DateTime.MinValue;
                                DateTime end = DateTime.MaxValue;

                                string[] items = validityNode.InnerText.Split(';');
                                foreach (string item in items)
                                {
                                    string itemTrimmed = item.Trim();
                                    if (itemTrimmed.StartsWith("start="))
                                    {
                                        try
                                        {
                                            start = DateTime.Parse(itemTrimmed.Split('=')[1]);
                                        }
                                        catch (Exception ex)
                                        {
                                            start = DateTime.MinValue;
                                            log.ErrorFormat("Exception whilst parsing start date of validity - {0}", ex.ToString());
                                        }
                                    }
                                    else if (itemTrimmed.StartsWith("end="))
                                    {
                                        try
                                        {
                                            end = DateTime.Parse(itemTrimmed.Split('=')[1]);
                                        }
                                        catch (Exception ex)
                                        {
                                            end = DateTime.MaxValue;
                                            log.ErrorFormat("Exception whilst parsing end date of validity - {0}", ex.ToString());
                                        }
                                    }
                                }
                                startValidity = start;
                                endValidity = end;
                            }
                            catch (Exception ex)
                            {
                                log.ErrorFormat("Exception whilst parsing validity start and end - {0}", ex.ToString());

                                startValidity = DateTime.MinValue;
                                endValidity = DateTime.MaxValue;
                            }
                        }
                        else
                        {
                            startValidity = DateTime.MinValue;
                            endValidity = DateTime.MaxValue;
                        }


                        // Media entries carry length -1 and an empty MIME type; only the URL,
                        // duration and window come from the feed.
                        _MediaRssItems.Add(new MediaRss(this, url, -1, string.Empty, duration, startValidity, endValidity));
                    }
                }
            }
        }
        /// <summary>
        /// Built on the first read and then kept, so later changes to MediaRssItems are not
        /// reflected.
        /// </summary>
        private List<MediaAsset> _MediaAssets;
        public List<MediaAsset> MediaAssets
        {
            get
            {
                if (_MediaAssets == null)
                {
                    _MediaAssets = new List<MediaAsset>();
                    // Each asset gets the index of its media entry.
                    for (int i = 0; i < MediaRssItems.Count; i++)
                    {
                        _MediaAssets.Add(new MediaAsset(this, i));
                    }
                    // Index 0 here refers to the enclosure, because there are no media entries.
                    if (_MediaAssets.Count == 0 && Enclosure != null && !String.IsNullOrEmpty(Enclosure.Url))
                        _MediaAssets.Add(new MediaAsset(this, 0));
                }
                return _MediaAssets;
            }
        }

        public string Title { get { return m_Title; } }
        public string Description { get { return m_Description; } }
        public DateTime Pubdate { get { return m_Pubdate; } }

        internal RssChannel m_Parent;
        public RssEnclosure Enclosure { get { return _Enclosure; } }

        public List<MediaRss> MediaRssItems { get { return _MediaRssItems; } }

        /// <summary>
        /// True only when every asset has failed. An item with no assets at all counts as failed,
        /// since the loop never runs and the starting true stands.
        /// </summary>
        public bool HasFailed
        {
            get
            {
                bool hasFailed = true;

                foreach (MediaAsset ma in MediaAssets)
                {
                    hasFailed &= ma.HasFailed;
                }
                return hasFailed;
            }
        }

        /// <summary>
        /// Both ends are inclusive, compared with the local time at each read.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool isValid = false;
                DateTime now = DateTime.Now;
                if (now >= m_ValidityStart && now <= m_ValidityEnd)
                {
                    isValid = true;
                }
                return isValid;
            }
        }
        /// <summary>
        /// True only when the item's own window and at least one media entry's window contain now;
        /// an item that has only an enclosure is never true here.
        /// </summary>
        public bool HasValidMediaContent
        {
            get
            {
                bool isValid = false;
                DateTime now = DateTime.Now;
                if (now >= m_ValidityStart && now <= m_ValidityEnd)
                {
                    foreach (MediaRss media in MediaRssItems)
                    {
                        if (media.IsValid)
                        {
                            isValid = true;
                            break;
                        }
                    }
                }

                return isValid;
            }
        }
        /// <summary>
        /// Holds the URL, length and MIME type of an enclosure, plus the parent item needed to find
        /// the cache folder.
        /// </summary>
        public class RssEnclosure
        {
            protected string _Uri;
            protected int _Length;
            protected string _MimeType;
            private RssItem _Parent;
            private RssEnclosure()
            { }
            public RssEnclosure(RssItem parent, string url, int length, string mimeType)
            {
                _Parent = parent;
                _Uri = url;
                _Length = length;
                _MimeType = mimeType;
            }
            public string Url
            {
                get { return _Uri; }
            }

            public int Length
            {
                get { return _Length; }
            }

            public string MimeType
            {
                get { return _MimeType; }
            }

            /// <summary>
            /// The cached file for this URL is the last segment of its path and query, with each
            /// character not allowed in file names replaced by '0', placed in the parent channel's
            /// CacheLocation. Example: a path and query of /videos/clip.mp4?v=2 gives clip.mp40v=2.
            /// The URL must be absolute, or the Uri constructor throws.
            /// </summary>
            public string LocalLocation
            {
                get
                {
                    Uri uri = new Uri(Url);
                    string pathAndQuery = uri.PathAndQuery;
                    if (pathAndQuery.Length > 0 && pathAndQuery[0] == '/') pathAndQuery = pathAndQuery.Substring(1, pathAndQuery.Length - 1);
                    string file = Path.GetFileName(pathAndQuery);
                    foreach (char c in Path.GetInvalidFileNameChars()) file = file.Replace(c, '0');

                    return Path.Combine(_Parent.m_Parent.CacheLocation, file);
                }
            }
        }
        /// <summary>
        /// A Media RSS content entry, which adds a duration (-1 when none was given) and its own
        /// validity window.
        /// </summary>
        public class MediaRss : RssEnclosure
        {
            protected string _Medium;
            protected bool? _IsDefault;
            protected string _Expression;
            protected int? _BitRate;

            protected int _Duration;

            private DateTime m_StartTime;
            public DateTime StartTime { get { return m_StartTime; } set { m_StartTime = value; } }
            private DateTime m_EndTime;
            public DateTime EndTime { get { return m_EndTime; } set { m_EndTime = value; } }
            public MediaRss(RssItem parent, string url, int length, string mimeType, int duration, DateTime start, DateTime end)
                : base(parent, url, length, mimeType)
            {
                _Duration = duration;

                m_StartTime = start;
                m_EndTime = end;
            }
            /// <summary>
            /// Leaves the window fully open.
            /// </summary>
            public MediaRss(RssItem parent, string url, int length, string mimeType, int duration)
                : this(parent, url, length, mimeType, duration, DateTime.MinValue, DateTime.MaxValue)
            {
            }


            public int Duration
            {
                get { return _Duration; }
            }

            /// <summary>
            /// Both ends are inclusive, checked against the local clock.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    DateTime now = DateTime.Now;
                    if (now >= m_StartTime && now <= m_EndTime) return true;
                    return false;
                }
            }
        }

    }

}
