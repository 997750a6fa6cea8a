/*
 * Records each time a media asset was shown. It either calls the web service at once or appends
 * the record to a per-day XML file, and later uploads those files. Log queues the work on the
 * thread pool. LogWorker takes a shared lock and picks a path from PlayerConfiguration's logging
 * mode at the moment it runs, not when the work was queued. The online full path falls back to the
 * file when the service fails, and UploadCache reads older files back and sends them either one
 * record at a time or as per-asset counts. A file is deleted only once every record in it has been
 * sent; otherwise the sent records are removed and the file is rewritten.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using System.IO;
using System.Xml;
using System.Threading;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class ImpressionLogger
    {        
        /// <summary>
        /// Shared logger, used for errors in file writing and uploads; the online full path writes
        /// nothing to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ImpressionLogger));

        /// <summary>
        /// make this a static class.
        /// </summary>
        private ImpressionLogger()
        { }

        /// <summary>
        /// Wraps the asset and its display window in an Impression and queues it like the other
        /// overload; what later gets written is the Impression's Start and Duration, not the end
        /// time passed here.
        /// </summary>
        public static void Log(MediaAsset asset, DateTime start, DateTime end)
        {
            Log(new Impression(asset, start, end));
        }
        
        /// <summary>
        /// this methods accepts the details of a media asset impression for logging.
        /// </summary>
        /// <param name="impression">
        /// Impression object to log.
        /// </param>
        public static void Log(Impression impression)
        {
            // Returns at once, so the caller never learns whether the write succeeded. Queued
            // items are serialized by the lock in LogWorker, but neither the pool nor the lock
            // fixes the order in which they run, so records may land in a different order than Log
            // was called.
            ThreadPool.QueueUserWorkItem(new WaitCallback(LogWorker), impression);
        }


        /// <summary>
        /// One lock shared by every worker, so only one impression is written at a time; without it
        /// two workers could both rewrite the same day's file through AppendImpression and one
        /// entry would be lost.
        /// </summary>
        static object locker = new object();

        private static void LogWorker(object state)
        {
            // Entered before the try so that the Exit in finally only runs once the lock has
            // actually been taken.
            Monitor.Enter(locker);
            try
            {
                // Anything that is not an Impression is dropped quietly.
                Impression impression = state as Impression;
                if (impression == null)
                    return;

                // Every failure here, including one reading the configuration, is swallowed,
                // because an exception escaping a thread pool work item would end the process.
                try
                {
                    switch (PlayerConfiguration.Instance.ImpressionLoggingMode)
                    {
                        // Both offline modes write the same full record to the file; they only
                        // differ later, in how UploadCachedImpressions sends it.
                        case ImpressionLoggingMode.OfflineBasic:
                        case ImpressionLoggingMode.OfflineFull:
                            LogOffline(impression);
                            break;
                        case ImpressionLoggingMode.OnlineFull:
                            LogOnlineFull(impression);
                            break;
                        // Off, and any mode not listed, logs nothing.
                        case ImpressionLoggingMode.Off:
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                Monitor.Exit(locker);
            }            
        }


        /// <summary>
        /// log impression using the web service call.
        /// </summary>
        /// <param name="impression"></param>
        /// <returns></returns>
        private static bool LogOnlineFull(Impression impression)
        {
            // Fallback is on for live impressions, so a failed call still leaves a record in
            // today's file.
            return LogOnlineFull(impression, true);
        }
        private static bool LogOnlineFull(Impression impression, bool allowOfflineFallback)
        {
            return LogOnlineFull(impression.Asset.Name, impression.Start, impression.Duration, allowOfflineFallback);
        }
        /// <summary>
        /// Returns true when the service reports success. When the service returns false or throws,
        /// it returns the result of the offline write if fallback is on, and false if fallback is
        /// off. Exceptions here are caught without being logged.
        /// </summary>
        private static bool LogOnlineFull(string assetName, DateTime start, int duration, bool allowOfflineFallback)
        {
            bool status = false;

            DravevoWebServer dravevoWebServer = null;

            try
            {
                dravevoWebServer = new DravevoWebServer();
                status = dravevoWebServer.LogImpressionFull(assetName, start, duration);
                if (status == false)
                {
                    if (allowOfflineFallback)
                        status = LogOffline(assetName, start, duration);
                }
            }
            catch (Exception)
            {
                if (allowOfflineFallback)
                    status = LogOffline(assetName, start, duration);
            }
            finally
            {
                // This only drops the reference; nothing is closed or disposed.
                dravevoWebServer = null;
            }

            return status;
        }

        /// <summary>
        /// Returns false on any exception, including a failed service construction, and logs it.
        /// </summary>
        private static bool LogOnlineBasic(string assetName, DateTime date, int numberOfImpressions)
        {
            bool status = false;

            DravevoWebServer dravevoWebServer = null;

            try
            {
                dravevoWebServer = new DravevoWebServer();
                // Sends one count of impressions for one asset on one date, rather than individual
                // showings.
                status = dravevoWebServer.LogImpressionBasic(assetName, date, numberOfImpressions);
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exception whilst logging basic impressions - {0}.", e.ToString());
            }
            finally
            {
                dravevoWebServer = null;
            }

            return status;
        }


        /// <summary>
        /// The end time is not taken from the Impression; LogOffline rebuilds it as start plus
        /// duration seconds.
        /// </summary>
        private static bool LogOffline(Impression impression)
        {
            return LogOffline(impression.Asset.Name, impression.Start, impression.Duration);
        }

        private static bool LogOffline(string assetName, DateTime start, int duration)
        {
            bool status = false;
            try
            {
                // The file is chosen by the current day, not by the impression's start, so a
                // showing that began before midnight but is logged after it goes into the new
                // day's file. The name is Impressions, then the current day as yyyyMMdd, then
                // .xml.
                string impressionFilePath = Path.Combine(Settings.FileSystem.ImpressionLogDirectory, string.Format("Impressions{0}.xml", DateTime.Now.ToString("yyyyMMdd")));
                FileInfo impressionFile = new FileInfo(impressionFilePath);
                // A new file is written whole in one go: a standalone declaration, the root
                // Impressions and one Impression child, indented with three spaces. An existing
                // file goes through AppendImpression instead.
                if (!impressionFile.Exists)
                {
                    XmlTextWriter xmlWriter = new XmlTextWriter(impressionFilePath, Encoding.UTF8);
                    xmlWriter.Formatting = System.Xml.Formatting.Indented;
                    xmlWriter.Indentation = 3;
                    xmlWriter.IndentChar = ' ';
                    xmlWriter.WriteStartDocument(true);

                    xmlWriter.WriteStartElement("Impressions");

                    xmlWriter.WriteStartElement("Impression");
                    // Times are written with DateTime.ToString in the current culture, which drops
                    // milliseconds, and UploadCachedImpressions reads them back with
                    // DateTime.Parse. Example: start 10:00:00 with duration 15 gives End 10:00:15,
                    // which reads back as 15 seconds.
                    xmlWriter.WriteElementString("Start", start.ToString());
                    xmlWriter.WriteElementString("End", start.AddSeconds(duration).ToString());
                    xmlWriter.WriteElementString("Asset", assetName);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                    xmlWriter.Close();
                }
                else
                {
                    AppendImpression(impressionFilePath, assetName, start, duration);
                }
                // Reached only if nothing threw, including inside AppendImpression.
                status = true;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exception while writing Impression Log: {0}.", e.ToString());
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Rewrites the file by streaming it into a temp file, inserting the new record just before
        /// the root's end tag, then replacing the original. The whole file is read and written on
        /// every append.
        /// </summary>
        private static void AppendImpression(string impressionFilePath, string assetName, DateTime start, int duration)
        {
            FileInfo impressionFile = new FileInfo(impressionFilePath);
            string tempPath = impressionFile.FullName + "_temp";

            // A copy of the file as it stood before this append is kept beside it and replaced on
            // the next append; nothing here deletes it afterwards.
            string backupPath = impressionFile.FullName + "_backup";
            if (File.Exists(impressionFile.FullName + "_backup"))
                File.Delete(backupPath);
            File.Copy(impressionFile.FullName, backupPath);

            // The reader owns the stream opened here and closes it in the finally.
            XmlTextReader xmlReader = new XmlTextReader(impressionFile.OpenRead());
            XmlTextWriter xmlWriter = null;
            try
            {
                // With no resolver, external DTDs and entities are not fetched while reading.
                xmlReader.XmlResolver = null;
                // The temp file keeps the source file's encoding.
                xmlWriter = new XmlTextWriter(tempPath, xmlReader.Encoding);

                String RootName = null;
                Boolean NotDone = true;
                // Copies node by node until the root's end tag; node types not listed in the
                // switch are not written to the temp file.
                while (NotDone)
                {
                    xmlReader.Read();
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Attribute:
                            xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName,
                                                            xmlReader.NamespaceURI, xmlReader.Value);
                            break;
                        case XmlNodeType.CDATA:
                            xmlWriter.WriteCData(xmlReader.Value);
                            break;
                        case XmlNodeType.Comment:
                            xmlWriter.WriteComment(xmlReader.Value);
                            break;
                        case XmlNodeType.DocumentType:
                            xmlWriter.WriteDocType(xmlReader.Name, null, null, null);
                            break;
                        case XmlNodeType.Element:
                            xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI);
                            if (xmlReader.IsEmptyElement)
                                xmlWriter.WriteEndElement();
                            // The first element seen is taken as the root, and its name marks
                            // where the loop stops.
                            if (RootName == null)
                                RootName = xmlReader.Name;
                            break;
                        case XmlNodeType.EndElement:
                            // The root's end tag is not written here; it is closed after the new entry.
                            if (RootName == xmlReader.Name)
                                NotDone = false;
                            else
                                xmlWriter.WriteEndElement();
                            break;
                        case XmlNodeType.EntityReference:
                            xmlWriter.WriteEntityRef(xmlReader.Name);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            xmlWriter.WriteProcessingInstruction(xmlReader.Name, xmlReader.Value);
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            xmlWriter.WriteWhitespace(xmlReader.Value);
                            break;
                        case XmlNodeType.Text:
                            xmlWriter.WriteString(xmlReader.Value);
                            break;
                        case XmlNodeType.Whitespace:
                            xmlWriter.WriteWhitespace(xmlReader.Value);
                            break;
                    }
                }

                // Writes the new record, then the root's end tag that the loop held back.
                xmlWriter.WriteStartElement("Impression");
                xmlWriter.WriteElementString("Start", start.ToString());
                xmlWriter.WriteElementString("End", start.AddSeconds(duration).ToString());
                xmlWriter.WriteElementString("Asset", assetName);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();
                if (xmlWriter != null)
                {
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }
            // Reached only if the copy finished without throwing; after an exception the original
            // stays as it was and the temp file is left behind.
            impressionFile.Delete();
            File.Move(tempPath, impressionFile.FullName);
        }

        /// <summary>
        /// This method will log any impressions cached to the file system while working offline.
        /// </summary>
        /// <returns>Boolean status indicating the success or failure of the upload of the cache.</returns>
        public static bool UploadCache()
        {
            log.Debug("Upload Cache");
            // Read once, so every file in this pass is sent the same way.
            ImpressionLoggingMode loggingMode = PlayerConfiguration.Instance.ImpressionLoggingMode;
            if (loggingMode == ImpressionLoggingMode.Off)
                return true;

            //select files last written before today
            DirectoryInfo impressionsDirectory = new DirectoryInfo(Settings.FileSystem.ImpressionLogDirectory);
            FileInfo[] impressionFiles = impressionsDirectory.GetFiles("*.xml");
            foreach (FileInfo file in impressionFiles)
            {
                log.DebugFormat("Uploading file - {0}.", file.Name);
                // The debug message above is written for every .xml file, but only names starting
                // with Impressions are uploaded.
                if (file.Name.StartsWith("Impressions"))
                {                    
                    DateTime now = DateTime.Now;
                    DateTime today = new DateTime(now.Year, now.Month, now.Day);
                    // Files written today are skipped because live impressions may still be
                    // appended to them; they are picked up by a call on a later day.
                    if (file.LastWriteTime < today)
                    {
                        // The file is deleted only after a true result; UploadCachedImpressions
                        // returns false, keeping the records that failed, when any fail to reach
                        // the service.
                        bool status = UploadCachedImpressions(file, loggingMode);
                        if (status == true)
                        {
                            //try and delete the file, but not too worried if not
                            try
                            {
                                // If the delete fails, the file stays and all of its records are
                                // uploaded again on a later call.
                                file.Delete();
                            }
                            catch (Exception e)
                            {}
                        }
                    }
                }
            }
            // Returns true however the individual files fared.
            return true;
        }

        /// <summary>
        /// method used to upload the cached impressions written to the file system during the 
        /// offline periods of the signing cycle.
        /// </summary>
        /// <param name="file">
        /// FileInfo object of the cache to upload.
        /// </param>
        /// <param name="mode">
        /// Impression mode.  Essentially, what method to call.
        /// </param>
        /// <returns>
        /// Boolean indicating success or failure of the upload.
        /// </returns>
        private static bool UploadCachedImpressions(FileInfo file, ImpressionLoggingMode mode)
        {
            bool status = false;
            try
            {
                // Any exception, such as a malformed file or a date that will not parse, leaves
                // the file untouched and returns false, so the file is retried on a later call.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file.FullName);
                XmlNodeList impressions = doc.SelectNodes("Impressions/Impression");
                // Basic records per asset name; each asset's count is its number of records.
                Dictionary<string, List<XmlNode>> basicDictionary = new Dictionary<string, List<XmlNode>>();
                // The records the service took; the others stay in the file.
                List<XmlNode> sent = new List<XmlNode>();
                // In basic mode every record in the file is reported against the date the file was
                // created, not against each record's own start.
                DateTime creationDate = file.CreationTime.Date;
                foreach (XmlNode node in impressions)
                {
                    // A record missing Asset, Start or End throws here, which aborts the whole
                    // file.
                    string assetName = node.SelectSingleNode("Asset").InnerText;
                    DateTime start = DateTime.Parse(node.SelectSingleNode("Start").InnerText);
                    DateTime end = DateTime.Parse(node.SelectSingleNode("End").InnerText);
                    TimeSpan onDisplayTime = end.Subtract(start);
                    // The duration is the whole seconds between Start and End, with any fraction
                    // cut off.
                    int duration = (int)onDisplayTime.TotalSeconds;
                    switch (mode)
                    {
                        // Example: three records for asset A and one for B become two calls, A
                        // with count 3 and B with count 1.
                        case ImpressionLoggingMode.OfflineBasic:
                            if (!basicDictionary.ContainsKey(assetName))
                                basicDictionary.Add(assetName, new List<XmlNode>());
                            basicDictionary[assetName].Add(node);
                            break;
                        case ImpressionLoggingMode.OfflineFull:
                        // OnlineFull is handled here because files written by its fallback are
                        // uploaded in that mode.
                        case ImpressionLoggingMode.OnlineFull:
                            // Fallback is off so a failed upload is not written into today's
                            // file; the record stays in this one instead.
                            if (LogOnlineFull(assetName, start, duration, false))
                                sent.Add(node);
                            break;
                    }
                }
                if (mode == ImpressionLoggingMode.OfflineBasic)
                {
                    // If the call for an asset fails, all of that asset's records stay in the
                    // file, and its full count is sent again on a retry.
                    foreach (KeyValuePair<string, List<XmlNode>> kvp in basicDictionary)
                    {
                        if (LogOnlineBasic(kvp.Key, creationDate, kvp.Value.Count))
                            sent.AddRange(kvp.Value);
                    }
                }
                // Only a file whose records all went is deleted; else the sent ones are removed and
                // the file saved, which dates it today, so the rest go with tomorrow's upload.
                status = sent.Count == impressions.Count;
                if (!status)
                {
                    foreach (XmlNode node in sent)
                        node.ParentNode.RemoveChild(node);
                    doc.Save(file.FullName);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exception in UploadCachedImpression method - {0}.", e.ToString());
                status = false;
            }
            return status;
        }
    }
}
