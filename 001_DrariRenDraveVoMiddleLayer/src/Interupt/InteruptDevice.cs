/*
 * Describes an interrupt device read from an XML node. It holds a required type, a dictionary of
 * named configuration properties and a list of InteruptSignal objects, one per signals/signal
 * child. Configuration runs in the public constructor after the private one has created both
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Interupt
{
    public class InteruptDevice
    {
        private string m_Type;
        private List<InteruptSignal> m_Signals;

        private Dictionary<string, string> m_ConfigurationProperties;

        /// <summary>
        /// Both collections are created here so that Configure can add to them.
        /// </summary>
        private InteruptDevice()
        {
            m_Signals = new List<InteruptSignal>();
            m_ConfigurationProperties = new Dictionary<string, string>();
        }

        public InteruptDevice(XmlNode node)
            : this()
        {
            Configure(node);
        }

        private void Configure(XmlNode node)
        {
            

            XmlNode typeNode = node.SelectSingleNode("type");
            // The type element must exist and have text, or construction fails.
            if ((typeNode != null) && (!string.IsNullOrEmpty(typeNode.InnerText))) 
            {
                m_Type = typeNode.InnerText;
            }
            else
            {
                throw new Exception("A type has not been specfied for the interupt.");
            }


            XmlNodeList configurationProperties = node.SelectNodes("configuration/property");
            foreach (XmlNode configurationProperty in configurationProperties) {
                // Each property element must have a name attribute, or the lookup fails with an
                // exception.
                string name = configurationProperty.Attributes["name"].Value;
                string value = string.Empty;
                // A property with empty text is stored as an empty string.
                if (!string.IsNullOrEmpty(configurationProperty.InnerText)) {
                    value = configurationProperty.InnerText;
                }
                // Dictionary.Add throws on a repeated name, so two properties with the same name
                // stop construction.
                m_ConfigurationProperties.Add(name, value);
            }

            {
                XmlNodeList signals = node.SelectNodes("signals/signal");

                foreach (XmlNode signalNode in signals)
                {
                    // Signals are kept in document order, and one that fails to construct stops
                    // the whole device from being built.
                    InteruptSignal signal = new InteruptSignal(signalNode);
                    m_Signals.Add(signal);
                }
            }

        }

        public string Type 
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public List<InteruptSignal> Signals 
        {
            get { return m_Signals; }
        }

        public Dictionary<string, string> ConfigurationProperties
        {
            get { return m_ConfigurationProperties; }
        }   
    }
}
