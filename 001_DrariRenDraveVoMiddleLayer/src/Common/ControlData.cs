/*
 * Builds a control command from XML meta nodes. The constructor passes the node list to Configure,
 * which reads each node's "name" attribute. A name of "commandtype" has its "value" attribute
 * converted to a ControlType by TypeFromString. A name of "datatosend" has its "value" stored as
 * text. Nodes with any other name are skipped.
 */
using System;

using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class ControlData
    {
        private ControlType m_Type;

        public string DataToSend
        {
            get { return m_DataToSend; }
            set { m_DataToSend = value; }
        }
        private string m_DataToSend;

        public ControlType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public ControlData(XmlNodeList metaCollection)
        {
            this.Configure(metaCollection);
        }

        /// <summary>
        /// deserialises the metaCollection to create a KeyPress object
        /// </summary>
        /// <param name="metaCollection"></param>
        private void Configure(XmlNodeList metaCollection)
        {
            foreach (XmlNode node in metaCollection)
            {
                // Names are matched case-insensitively. If a name repeats, the value from the last
                // matching node wins.
                switch (node.Attributes["name"].Value.ToLower())
                {
                    case "commandtype":
                        m_Type = this.TypeFromString(node.Attributes["value"].Value);
                        break;
                    case "datatosend":
                        m_DataToSend = node.Attributes["value"].Value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// switches the provided string from lowercase to the appropriate ControlType
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private ControlType TypeFromString(string value)
        {
            ControlType retVal = ControlType.Unknown;

            // Only "keypress", in any letter case, maps to KeyPress. Any other text, for example
            // "Click", gives Unknown.
            switch (value.ToLower())
            {
                case "keypress":
                    retVal = ControlType.KeyPress;
                    break;
                default:
                    retVal = ControlType.Unknown;
                    break;
            }

            return retVal;
        }
    }
}
