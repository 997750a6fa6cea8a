/*
 * Extends a layout with a name, a start and end time, and a list of scheduled media windows that
 * carry playlists. It also keeps the source XmlDocument so the layout can be written back out. The
 * base constructor parses the document first and fills the plain MediaWindows list; this class
 * then parses the same MediaWindows children again as ScheduledMediaWindow objects, so both lists
 * describe the same XML. The computed properties walk the scheduled windows and load their
 * playlists on every read, either to list the files the layout needs or to collect its RSS assets.
 * Save and Load move the XML between disk and this type, and Load returns null rather than
 * throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class ScheduledLayout : Layout
    {
        private string m_Name;
        private DateTime m_Start;
        private DateTime m_End;
        private List<ScheduledMediaWindow> m_ScheduledMediaWindows;
        private XmlDocument m_OriginalXml;

        /// <summary>
        /// Leaves every field unset, including the scheduled window list, for subclasses.
        /// </summary>
        protected ScheduledLayout()  { }

        // This is what you call to set up a new layout
        public ScheduledLayout(XmlDocument xmlDoc) : base(xmlDoc)
        {
            // Must be created before Configure runs, because Configure adds to it; the base
            // constructor has already finished by this point.
            m_ScheduledMediaWindows = new List<ScheduledMediaWindow>();
            Configure(xmlDoc);
        }

        private void Configure(XmlDocument xmlDoc)
        {
            // The document is kept by reference, so Save writes it out as loaded; values assigned
            // later through StartTime or EndTime are not written into it.
            m_OriginalXml = xmlDoc;
            XmlElement layoutElement = xmlDoc.DocumentElement;

            XmlAttribute nameAttribute = layoutElement.Attributes["Name"];
            
            if (nameAttribute == null)
            {
                throw new Exception("Cannot configure ScheduledLayout object: The Name attribute is missing");
            }

            // An attribute's InnerText is its value, and an empty name is accepted at this point.
            m_Name = nameAttribute.InnerText;

            // Grab the scheduled start date from the layout xml, and convert it usefully
            XmlAttribute start = layoutElement.Attributes["Start"];
            if (start == null)
            {
                throw new Exception("Cannot configure ScheduledLayout object: The Start attribute is missing");
            }
            try
            {
                // The expected form is day/month/year, optionally followed by a space and
                // hour:minute:second. Only a missing attribute throws. Any parsing failure is
                // swallowed and leaves m_Start at DateTime.MinValue.
                string[] values = start.Value.Split(' ');
                string date = values[0];
                string[] dateComponents = date.Split('/');
                bool componentsValid = true;
                foreach (string component in dateComponents)
                {
                    // An empty component, such as one produced by a doubled or trailing slash,
                    // skips the assignment without an exception, which again leaves the default.
                    componentsValid &= !string.IsNullOrEmpty(component);
                }
                if (componentsValid)
                {
                    Int32 day = Int32.Parse(dateComponents[0]);
                    Int32 month = Int32.Parse(dateComponents[1]);
                    Int32 year = Int32.Parse(dateComponents[2]);
                    Int32 hour = 0;
                    Int32 minutes = 0;
                    Int32 seconds = 0;
                    // A time is only read when there are exactly two space-separated parts. With
                    // only a date the time is midnight, and with three or more parts the time is
                    // ignored.
                    if (values.Length == 2)
                    {
                        string time = values[1];
                        string[] timeComponents = time.Split(':');
                        // A time with fewer than three colon-separated parts throws on the missing
                        // index and is caught, so the start keeps its default rather than being
                        // partly set.
                        hour = Int32.Parse(timeComponents[0]);
                        minutes = Int32.Parse(timeComponents[1]);
                        seconds = Int32.Parse(timeComponents[2]);
                    }
                    m_Start = new DateTime(year, month, day, hour, minutes, seconds);
                }
            }
            catch (Exception)
            {
            }

            // Now grab the end date from the xml, and convert it
            XmlAttribute end = layoutElement.Attributes["End"];
            if (end == null)
            {
                throw new Exception("Cannot configure ScheduledLayout object: The End attribute is missing");
            }
            try
            {
                // Parsed exactly like Start, with the same fallback to DateTime.MinValue; nothing
                // checks that End comes after Start.
                string[] values = end.Value.Split(' ');
                string date = values[0];
                string[] dateComponents = date.Split('/');
                bool componentsValid = true;
                foreach (string component in dateComponents)
                {
                    componentsValid &= !string.IsNullOrEmpty(component);
                }
                if (componentsValid)
                {
                    Int32 day = Int32.Parse(dateComponents[0]);
                    Int32 month = Int32.Parse(dateComponents[1]);
                    Int32 year = Int32.Parse(dateComponents[2]);
                    Int32 hour = 0;
                    Int32 minutes = 0;
                    Int32 seconds = 0;
                    if (values.Length == 2)
                    {
                        string time = values[1];
                        string[] timeComponents = time.Split(':');
                        hour = Int32.Parse(timeComponents[0]);
                        minutes = Int32.Parse(timeComponents[1]);
                        seconds = Int32.Parse(timeComponents[2]);
                    }
                    m_End = new DateTime(year, month, day, hour, minutes, seconds);
                }
            }
            catch (Exception)
            {
            }

            XmlNode mediaWindowsNode = layoutElement.SelectSingleNode("MediaWindows");
            
            if (mediaWindowsNode != null && mediaWindowsNode.ChildNodes.Count > 0)
            {
                foreach(XmlNode mediaWindowNode in mediaWindowsNode.ChildNodes)
                {
                    try
                    {
                        // Each window gets this layout as its parent; a window that fails to build
                        // is logged and skipped.
                        ScheduledMediaWindow scheduledMediaWindow = new ScheduledMediaWindow(mediaWindowNode, this);
                        m_ScheduledMediaWindows.Add(scheduledMediaWindow);
                    }
                    catch (Exception ex) 
                    {
                        log.ErrorFormat("Could not add window to collection - {0}", ex.ToString());
                    }
                }
            }
        }

        public string Name
        {
            get { return m_Name; }
        }

        public DateTime StartTime
        {
            get { return m_Start; }
            set { m_Start = value; }
        }

        public DateTime EndTime
        {
            get { return m_End; }
            set { m_End = value; }
        }

        public List<ScheduledMediaWindow> ScheduledMediaWindows
        {
            get
            {
                return m_ScheduledMediaWindows;
            }
        }

        /// <summary>
        /// Builds the list of file names the layout depends on, in this order: the background
        /// image, then for each window its type-specific images, its default asset, the files from
        /// its default playlist and the files from each scheduled playlist. Nothing is
        /// deduplicated, so a file used twice appears twice, and the playlists are loaded again on
        /// every read.
        /// </summary>
        public List<string> RequiredMediaFiles
        {
            get
            {
                List<string> returnValue = new List<string>();

                if (this.BackgroundImage != null)
                {
                    returnValue.Add(this.BackgroundImage.Name);
                }
                
                foreach (ScheduledMediaWindow window in ScheduledMediaWindows)
                {
                    // First, if it's a ticker, we need to add the separator image
                    switch (window.Type)
                    {
                        case MediaWindowType.Ticker:
                            string separatorImage = string.Empty;
                            // The key is spelled SeperatorImage and must match the window XML
                            // exactly.
                            window.Properties.TryGetValue("SeperatorImage", out separatorImage);
                            if ((separatorImage != null) && (separatorImage != string.Empty) && (separatorImage != "None") && (separatorImage != "-1"))
                            {
                                returnValue.Add(separatorImage);
                            }

                            string tickerImage = string.Empty;
                            window.Properties.TryGetValue("Image", out tickerImage);
                            if ((tickerImage != null) && (tickerImage != string.Empty) && (tickerImage != "None") && (tickerImage != "-1"))
                            {
                                returnValue.Add(tickerImage);
                            }

                            break;

                        case MediaWindowType.StaticImage:
                        case MediaWindowType.GenericImage:
                        case MediaWindowType.Counter:
                            string imageFile = string.Empty;
                            window.Properties.TryGetValue("Image", out imageFile);
                            if ((imageFile != null) && (imageFile != string.Empty) && (imageFile != "None") && (imageFile != "-1"))
                                returnValue.Add(imageFile);

                            break;

                        case MediaWindowType.StaticText:
                            string textImage = string.Empty;
                            window.Properties.TryGetValue("Image", out textImage);
                            if ((textImage != null) && (textImage != string.Empty) && (textImage != "None") && (textImage != "-1"))
                            {
                                returnValue.Add(textImage);
                            }
                            break;
                    }

                    // Only assets flagged as physical files are listed; other assets add nothing
                    // here.
                    if (window.DefaultMediaAsset != null && window.DefaultMediaAsset.IsPhysicalFile)
                    {
                        returnValue.Add(window.DefaultMediaAsset.LocalFileName);
                    }
                    
                    // Now, the default playlist
                    if (window.DefaultPlayList != null)
                    {
                        PlayList list = PlayList.Load(window.DefaultPlayList.PlayListName);
                        if (list != null)
                        {
                            foreach (MediaAsset asset in list.MediaAssets)
                            {
                                if (asset.IsPhysicalFile)
                                {
                                    returnValue.Add(asset.LocalFileName);
                                }
                            }

                            foreach (DependantFile asset in list.DependantAssets)
                            {
                                if (!asset.DPath.StartsWith("http://") && !asset.DPath.StartsWith("https://"))
                                {
                                    returnValue.Add(asset.LocalFileName);
                                }
                            }
                        }
                    }

                    // Now for the scheduled ones
                    PlayList scheduledList;

                    foreach (ScheduledPlayList playlist in window.ScheduledPlaylists)
                    {
                        // Scheduled playlists are loaded with an extra false argument, unlike the
                        // default playlist above.
                        scheduledList = PlayList.Load(playlist.PlayListName, false);
                        if (scheduledList != null)
                        {
                            foreach (MediaAsset asset in scheduledList.MediaAssets)
                            {
                                if (asset.IsPhysicalFile)
                                {
                                    returnValue.Add(asset.LocalFileName);
                                }
                            }

                            foreach (DependantFile asset in scheduledList.DependantAssets)
                            {
                                if (!asset.DPath.StartsWith("http://") && !asset.DPath.StartsWith("https://"))
                                {
                                    returnValue.Add(asset.LocalFileName);
                                }
                            }
                        }
                    }
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Collects the RssFeed assets from each window's default playlist and scheduled playlists,
        /// in window order. Nothing is deduplicated, and the playlists are loaded again on every
        /// read.
        /// </summary>
        public List<MediaAsset> SyndicatedMediaAssets
        {
            get
            {
                List<MediaAsset> returnValue = new List<MediaAsset>();

                PlayList list;
                PlayList scheduledList;
                foreach (ScheduledMediaWindow window in ScheduledMediaWindows)
                {
                    if (window.DefaultPlayList != null)
                    {
                        list = PlayList.Load(window.DefaultPlayList.PlayListName);
                        if (list != null)
                        {
                            foreach (MediaAsset asset in list.MediaAssets)
                            {
                                if (asset.Type == MediaType.RssFeed)
                                {
                                    returnValue.Add(asset);
                                }
                            }
                        }
                    }

                    foreach (ScheduledPlayList playlist in window.ScheduledPlaylists)
                    {
                        scheduledList = PlayList.Load(playlist.PlayListName, false);
                        if (scheduledList != null)
                        {
                            foreach (MediaAsset asset in scheduledList.MediaAssets)
                            {
                                if (asset.Type == MediaType.RssFeed)
                                {
                                    returnValue.Add(asset);
                                }
                            }
                        }
                    }
                }

                return returnValue;
            }
        }

        public bool Save()
        {
            bool returnValue = true;

            // The file name is the layout name followed by .l, and the file is written into the
            // config temp directory.
            string fileName = Name + ".l";
            // Rejects empty names and names containing characters that are invalid in file names,
            // including directory separators, so the name cannot add a directory part to the path.
            // In that case false is returned without touching the disk.
            if (!IsPlainFileName(fileName))
            {
                return false;
            }

            string filePath = Settings.FileSystem.ConfigTempDirectory + fileName;

            // A failed delete sets the result to false, but the save is still attempted, so false
            // can come back even when the new file was written.
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception)
                {
                    returnValue = false;
                }
            }

            try
            {
                m_OriginalXml.Save(filePath);
            }
            catch (Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }

        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) &&
                fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Any failure is swallowed and gives null, whether it is a missing file, malformed XML or
        /// a missing required attribute, so callers must check the result.
        /// </summary>
        public static ScheduledLayout Load(string fileName)
        {
            ScheduledLayout returnValue = null;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileName);
                returnValue = new ScheduledLayout(xmlDoc);
            }
            catch (Exception) { }

            return returnValue;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The clone shares the window lists, the background
        /// image and the XmlDocument with the original, so a change to any of these shows in both.
        /// Only value fields, such as the times, are independent.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #region Logging
        private static readonly ILog log = LogManager.GetLogger(typeof(ScheduledLayout));
        #endregion
    }
}
