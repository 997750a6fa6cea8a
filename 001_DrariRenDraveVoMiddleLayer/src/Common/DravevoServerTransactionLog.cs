/*
 * Keeps a per-day XML log of server requests and a running total of inbound bytes for the current
 * month. Log adds one entry under a shared lock. It first writes a new file, or, when the day's
 * file already exists, copies it node by node into a temporary file with the entry added. Each
 * rewrite leaves a backup copy behind. GetUsageForMonth totals the BytesRecieved values of every
 * log file for a month and falls back to that backup when a file can't be read. The static
 * constructor primes the total for the current month.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;


namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class DravevoServerTransactionLog
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DravevoServerTransactionLog));

        /// <summary>
        /// Total of received bytes for the month of _LastTransactionTime; together these two fields
        /// form the cache that GetUsageForMonth reads.
        /// </summary>
        private static int _Usage;
        private static DateTime _LastTransactionTime;
        /// <summary>
        /// Guards the cache and the file rewrites; Log holds it while calling GetUsageForMonth,
        /// which is allowed because C# locks are re-entrant on the same thread.
        /// </summary>
        private static object syncLock;

        static DravevoServerTransactionLog()
        {
            syncLock = new object();
            DateTime now = DateTime.Now;
            _LastTransactionTime = now;
            // At this point _Usage is 0 and the cached month is the current one, so
            // GetUsageForMonth recounts from disk and stores the result.
            _Usage = GetUsageForMonth(now);
        }

        private DravevoServerTransactionLog(){}

		public static bool Log(DateTime time, string requestUrl, int bytesSent, int bytesRecieved)
		{
			bool retval = false;

			lock (syncLock)
			{

				// The month and year are compared, so the same month in a different year also
				// triggers a recount.
				if (_LastTransactionTime.Year != time.Year || _LastTransactionTime.Month != time.Month)
				{
					// _LastTransactionTime still holds the old month here, so GetUsageForMonth
					// returns the new month's count without caching it, and the assignment caches
					// it instead.
					_Usage = GetUsageForMonth(time);
				}

                // This must follow the month check, because updating it first would make the
                // comparison always equal.
                _LastTransactionTime = time;
				
				// Only handle inbound since this is being logged by the client.
                _Usage += bytesRecieved;

				try
				{

					// The file is named by the application type and the day of the system clock,
					// not of the time argument. The day's date goes in as yyyyMMdd, so there is
					// one file per type per day.
					string filePath = Path.Combine(Settings.FileSystem.ConnectionLogDirectory, string.Format("{0}ServerTransaction{1}.xml", Settings.Application.Type.ToString(), DateTime.Now.ToString("yyyyMMdd")));
					
					FileInfo fileInfo = new FileInfo(filePath);
					
					if (!fileInfo.Exists)
					{
						//Create new file
                        XmlTextWriter xtw = new XmlTextWriter(filePath, Encoding.UTF8);
                        xtw.Formatting = Formatting.Indented;
                        xtw.Indentation = 3;
                        xtw.IndentChar = ' ';
                        xtw.WriteStartDocument(true);
                        xtw.WriteStartElement("DravevoServerTransactions");

						// A new file contains only the root element and this single entry.
						AddItem(xtw, time, requestUrl, bytesSent, bytesRecieved);

						xtw.WriteEndElement();
						xtw.WriteEndDocument();
						xtw.Close();
					}
					else
					{
						// Create a new file then copy old file by expanding through tree
						// and delete old file and rename new file
						CopyFileAndAppendItem(filePath, time, requestUrl, bytesSent, bytesRecieved);
					}
					// If the write fails, false is returned, but the received bytes have already
					// been added to the monthly total.
					retval = true;
				}
				catch (System.Exception exception)
				{
					log.ErrorFormat("Exception whilst writing to Transaction log file - {0}.", exception.ToString());
					retval = false;
				}
			}

            return retval;
        }

        /// <summary>
        /// Writes one entry with Time, Url, BytesTransmitted and BytesRecieved children;
        /// GetUsageForMonth later sums the BytesRecieved elements.
        /// </summary>
        private static void AddItem(XmlTextWriter xtw, DateTime time, string requestUrl, int bytesSent, int bytesRecieved)
        {
            xtw.WriteStartElement("DravevoServerTransaction");
            xtw.WriteElementString("Time", time.ToString("yyyy-MM-dd HH:mm:ss"));
            xtw.WriteElementString("Url", requestUrl);
            xtw.WriteElementString("BytesTransmitted", bytesSent.ToString());
            xtw.WriteElementString("BytesRecieved", bytesRecieved.ToString());
            xtw.WriteEndElement();
        }

        /// <summary>
        /// Rewrites an existing log with one more entry. It keeps a backup of the current file,
        /// streams it into a temporary file up to the root's closing tag, and writes the new entry
        /// there. It then closes the root and swaps the temporary file in.
        /// </summary>
        private static void CopyFileAndAppendItem(string filePath, DateTime time, string requestUrl, int bytesSent, int bytesRecieved)
        {
            FileInfo oldFileInfo = null;
            XmlTextReader xtr = null;
            XmlTextWriter xtw = null;
            try
            {
                oldFileInfo = new FileInfo(filePath);
                string tempFilePath = oldFileInfo.FullName + "_temp";
                string backupFilePath = oldFileInfo.FullName + "_backup";
                
				if (File.Exists(backupFilePath)) {
					File.Delete(backupFilePath);
				}
				
				// The backup stays on disk after a successful rewrite, so each day's file always
				// has a previous version that GetUsageForMonth can use.
				File.Copy(oldFileInfo.FullName, backupFilePath);

                // Create new file stream to read existing file
                xtr = new XmlTextReader(oldFileInfo.OpenRead());

                // The copy is written in the same encoding the reader detected in the source file.
                xtw = new XmlTextWriter(tempFilePath, xtr.Encoding);

                string rootName = null;
                bool copyThisNode = true;
                // Node types not listed in the switch are not written to the copy.
                while (copyThisNode)
                {
                    xtr.Read();
                    switch (xtr.NodeType)
                    {
                        case XmlNodeType.Attribute:
                            xtw.WriteAttributeString(xtr.Prefix, xtr.LocalName, xtr.NamespaceURI, xtr.Value);
                            break;
                        case XmlNodeType.CDATA:
                            xtw.WriteCData(xtr.Value);
                            break;
                        case XmlNodeType.Comment:
                            xtw.WriteComment(xtr.Value);
                            break;
                        case XmlNodeType.DocumentType:
                            xtw.WriteDocType(xtr.Name, null, null, null);
                            break;
                        case XmlNodeType.Element:
                            xtw.WriteStartElement(xtr.Prefix, xtr.LocalName, xtr.NamespaceURI);
                            if (xtr.IsEmptyElement)
                            {
                                // Make sure elements used as place holders are closed properly.
                                xtw.WriteEndElement();
                            }
                            if (rootName == null)
                            {
                                // The first element seen is taken to be the root, and its name
                                // marks where copying stops.
                                rootName = xtr.Name;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (rootName == xtr.Name)
                            {
                                // The root's end tag is not copied, so the entry added next lands
                                // inside the root.
                                copyThisNode = false;
                            }
                            else
                            {
                                xtw.WriteEndElement();
                            }
                            break;
                        case XmlNodeType.EntityReference:
                            xtw.WriteEntityRef(xtr.Name);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            xtw.WriteProcessingInstruction(xtr.Name, xtr.Value);
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            xtw.WriteWhitespace(xtr.Value);
                            break;
                        case XmlNodeType.Text:
                            xtw.WriteString(xtr.Value);
                            break;
                        case XmlNodeType.Whitespace:
                            xtw.WriteWhitespace(xtr.Value);
                            break;
                    }
                }

                AddItem(xtw, time, requestUrl, bytesSent, bytesRecieved);

                // This closes the root element that the copy loop left open.
                xtw.WriteEndElement();

                xtr.Close(); xtr = null;
                xtw.Flush(); xtw.Close(); xtw = null;

                oldFileInfo.Delete();
                // The original is deleted before the move because File.Move fails when the target
                // exists.
                File.Move(tempFilePath, oldFileInfo.FullName);
            }
            catch (Exception)
            {
                // Failures reach Log's catch, which logs them and returns false.
                throw;
            }
            finally
            {
                // On failure the streams are still closed here, and any temporary file is left
                // where it is.
                if (xtr != null)
                {
                    xtr.Close();
                }
                if (xtw != null)
                {
                    xtw.Flush();
                    xtw.Close();
                }
            }
        }

        /// <summary>
        /// Recounts only when the cached total is zero or the month differs; otherwise returns the
        /// cache. Only the cached month's recount replaces the cache.
        /// </summary>
        public static int GetUsageForMonth(DateTime month)
        {
            lock (syncLock)
            {
				bool cachedMonth = _LastTransactionTime.Year == month.Year && _LastTransactionTime.Month == month.Month;
				// A cache of 0 counts as empty, so a month with no received bytes is counted again
				// on every call.
				if (_Usage == 0 || !cachedMonth)
				{
					int runningTotal = 0;

					// The leading wildcard matches files of every application type, and the two
					// '?' match the day digits, for example ...ServerTransaction plus the month as
					// yyyyMM plus two more digits and ".xml".
					string[] transactionLogFileList = Directory.GetFileSystemEntries(
						Settings.FileSystem.ConnectionLogDirectory,
						string.Format("*ServerTransaction{0}??.xml", month.ToString("yyyyMM"))
					);

					foreach (string transactionLogFile in transactionLogFileList)
					{
						// A three-letter extension in the pattern also matches the "_backup" and "_temp" copies.
						if (!Path.GetExtension(transactionLogFile).Equals(".xml", StringComparison.OrdinalIgnoreCase))
							continue;

						// The total before this file is kept so that a file failing partway
						// through adds nothing before its backup is tried.
						int totalBeforeFile = runningTotal;

						try
						{
							FileInfo fileInfo = new FileInfo(transactionLogFile);

							using (XmlTextReader xmlReader = new XmlTextReader(fileInfo.OpenRead()))
							{
								while (xmlReader.Read())
								{
                                    if (xmlReader.Name == "BytesRecieved" && xmlReader.NodeType != XmlNodeType.EndElement)
									{
										// ReadElementContentAsInt moves the reader past the
										// element and throws if the text is not an integer, which
										// sends the file to the backup path.
										runningTotal += xmlReader.ReadElementContentAsInt();
									}
								}
								xmlReader.Close();
							}
						}
						catch (System.Exception exception)
						{
							log.ErrorFormat("Exception whilst reading Transaction log file {0} - {1}.", transactionLogFile, exception.ToString());
							try
							{
								//attempt a backup if it exists.
								runningTotal = totalBeforeFile;
							
								// The backup is the "_backup" copy that CopyFileAndAppendItem
								// leaves next to each day's file.
								FileInfo backupFile = new FileInfo(transactionLogFile + "_backup");
								if (backupFile.Exists) {

				                	using (XmlTextReader xmlReader = new XmlTextReader(backupFile.OpenRead()))
									{
										while (xmlReader.Read())
										{
                                            if (xmlReader.Name == "BytesRecieved" && xmlReader.NodeType != XmlNodeType.EndElement)
											{
												runningTotal += xmlReader.ReadElementContentAsInt();
											}
										}
										xmlReader.Close();
									}
                                    // A readable backup is restored over the broken file and then
                                    // deleted; a failing backup is logged, and that day contributes
                                    // nothing.
                                    backupFile.CopyTo(transactionLogFile, true);
                                    backupFile.Delete();
								}
							}
							catch (System.Exception exception2)
							{
								log.ErrorFormat("Exception whilst reading Transaction log backup of {0} - {1}.", transactionLogFile, exception2.ToString());
							}
						}
					}

					// Another month's figure is returned without replacing the cached month's total.
					if (!cachedMonth)
						return runningTotal;
					// Only a recount of the cached month replaces the cache.
					_Usage = runningTotal;
				}

                return _Usage;
            }
        }
    }
}
