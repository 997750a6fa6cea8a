/*
 * Builds a read-only description of one dependent file from a <DependantFile> XML element. The
 * constructor parses the element straight away, and any missing or malformed required child makes
 * it throw, so a constructed object always has a DPath and a CRC. LocalFileName falls back to
 * DPath when its element is absent.
 */
using System;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class DependantFile
    {
        private string m_DPath;
        private string m_LocalFileName;
        private long m_CRC;

        private DependantFile() {
        }

        public DependantFile(XmlNode node)
        {
            Configure(node);
        }

        private bool Configure(XmlNode node)
        {
            // The node's own element name must be exactly "DependantFile"; the name comparison is
            // case-sensitive.
            if (node.Name != "DependantFile")
            {
                throw new Exception("Cannot create DependantFile object: A valid DependantFile node has not been passed to the constructor.");
            }

            XmlNode DPathNode = node.SelectSingleNode("DPath");

            if (DPathNode == null)
            {
                throw new Exception("Cannot create DependantFile object: DPath node cannot be found.");
            }
           
            m_DPath = DPathNode.InnerText;

            XmlNode CRCNode = node.SelectSingleNode("CRC");

            if (CRCNode == null)
            {
                throw new Exception("Cannot create DependantFile object: CRC node cannot be found.");
            }

            try
            {
                // The text is read as hexadecimal into an unsigned 32-bit value, so "1A2B" gives
                // 6699 and "FFFFFFFF" gives 4294967295, which fits the long field but not an int;
                // text longer than 32 bits or not in hex ends in the exception below.
                m_CRC = Convert.ToUInt32(CRCNode.InnerText, 16);
            }
            catch (System.Exception e)
            {
                throw new Exception("Cannot create DependantFile object: CRC value cannot be converted from a string to a long.");
            }

            XmlNode LocalFileNameNode = node.SelectSingleNode("LocalFileName");

            if (LocalFileNameNode != null)
            {
                try
                {
                    m_LocalFileName = LocalFileNameNode.InnerText;
                }
                catch (System.Exception e)
                {
                    m_LocalFileName = m_DPath;
                }
            }
            else
            {
                // With no LocalFileName element, the local name is the DPath text as it was read
                // here.
                m_LocalFileName = m_DPath;
            }


            

            return true;

        }

        public string DPath 
        {
            get { return m_DPath; }
            set { m_DPath = value; }
        }

        /// <summary>
        /// There is no setter, and assigning DPath later leaves this value unchanged.
        /// </summary>
        public string LocalFileName 
        {
            get { return m_LocalFileName; }
        }

        public long CRC 
        {
            get { return m_CRC; }
            set { m_CRC = value; }
        }
    }
}
