using System;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class BackgroundImage
    {
        protected string m_Name;
        protected Int64 m_CRC;


        protected BackgroundImage() { }

        /// <summary>
        /// Creates a new BackgroundImage object from an xmlNode
        /// </summary>
        /// <param name="backgroundImageNode"></param>
        public BackgroundImage(XmlNode backgroundImageNode)
        {
            XmlNode NameNode = backgroundImageNode.SelectSingleNode("Name");

            // Name and CRC are both required child elements; a missing one stops construction with
            // an exception, not a default value.
            if (NameNode == null)
            {
                throw new Exception("Cannot create BackgroundImage object: Name node cannot be found.");
            }
            this.m_Name = NameNode.InnerText;

            XmlNode CRCNode = backgroundImageNode.SelectSingleNode("CRC");

            if (CRCNode == null)
            {
                throw new Exception("Cannot create BackgroundImage object: CRC node cannot be found.");
            }
            try
            {
                // The text is read as hexadecimal, for example "1A" gives 26. Converting to UInt32
                // keeps the stored value between 0 and 4294967295 and never negative, even though
                // the field is Int64.
                this.m_CRC = System.Convert.ToUInt32(CRCNode.InnerText, 16);
            }
            catch (Exception)
            {
                // Bad hex text and values too large for 32 bits both end up here, and the original
                // exception is dropped.
                throw new Exception("Cannot create BackgroundImage object: CRC value cannot be converted from a string to a long.");
            }

        }

        /// <summary>
        /// Returns the name of the background image
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Returns the CRC value of the background image
        /// </summary>
        public Int64 CRC
        {
            get { return m_CRC; }
        }

    }
}
