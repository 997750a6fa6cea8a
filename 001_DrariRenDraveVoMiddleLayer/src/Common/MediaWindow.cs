/*
 * Parses one MediaWindow XML element into a rectangle, a window type, a string property map and an
 * optional default media asset, and keeps a reference to the owning Layout. The element name must
 * be exactly MediaWindow, and X, Y, Width and Height must all be present and integer; otherwise
 * the constructor throws so the caller can skip the window. Type, Properties and the default asset
 * are optional. An invalid Type falls back to Standard, a malformed property entry is logged and
 * dropped, and a default asset that fails to load is logged and left null. Everything is read once
 * during construction and then exposed through getters.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class MediaWindow
    {
        protected int m_X;
        protected int m_Y;
        protected int m_Width;
        protected int m_Height;
        protected Layout m_Parent;
        protected MediaWindowType m_Type;
        protected Dictionary<string, string> m_Properties;
        protected MediaAsset m_DefaultAsset;

        /// <summary>
        /// Leaves every field at its default, including a null Properties map, for subclasses that
        /// set up their own state.
        /// </summary>
        protected MediaWindow() { }
        public MediaWindow(XmlNode mediaWindowNode, Layout parent)
        {
            // The parent is stored before parsing, so it is already set even if Configure throws
            // partway through.
            m_Parent = parent;
            Configure(mediaWindowNode);
        }

        private void Configure(XmlNode mediaWindowNode)
        {
            // Comments, whitespace and other non-element children have names such as #comment, so
            // they fail this check as well.
            if(mediaWindowNode.Name != "MediaWindow")
            {
                throw new Exception("MediaWindow node is invalid");
            }

            XmlAttribute xValue = mediaWindowNode.Attributes["X"];
            if(xValue == null)
            {
                throw new Exception("Cannot create MediaWindow: X Position Attribute cannot be found.");
            }
            try
            {
                m_X = Convert.ToInt32(xValue.Value);
            }
            catch(Exception)
            {
                throw new Exception(string.Format("Cannot create MediaWindow: X Position value ''{0} '' is not valid.",xValue.Value));
            }
            

            XmlAttribute yValue = mediaWindowNode.Attributes["Y"];
            if(yValue == null)
            {
                throw new Exception("Cannot create MediaWindow: Y Position Attribute cannot be found.");
            }
            try
            {
                m_Y = Convert.ToInt32(yValue.Value);
            }
            catch(Exception)
            {
                throw new Exception(string.Format("Cannot create MediaWindow: Y Position value ''{0} '' is not valid.",yValue.Value));
            }
            

            XmlAttribute widthValue = mediaWindowNode.Attributes["Width"];
            if(widthValue == null)
            {
                throw new Exception("Cannot create MediaWindow: Width Attribute cannot be found.");
            }
            try
            {
                m_Width = Convert.ToInt32(widthValue.Value);
            }
            catch(Exception)
            {
                throw new Exception(string.Format("Cannot create MediaWindow: Width value ''{0} '' is not valid.",widthValue.Value));
            }
            

            XmlAttribute heightValue = mediaWindowNode.Attributes["Height"];
            if(heightValue == null)
            {
                throw new Exception("Cannot create MediaWindow: Height Attribute cannot be found.");
            }
            try
            {
                m_Height = Convert.ToInt32(heightValue.Value);
            }
            catch(Exception)
            {
                throw new Exception(string.Format("Cannot create MediaWindow: Height value ''{0} '' is not valid.",heightValue.Value));
            }
            

            XmlAttribute typeAttribute = mediaWindowNode.Attributes["Type"];
            if (typeAttribute == null)
            {
                m_Type = MediaWindowType.Standard;
            }
            else
            {
                try 
                { 
                    // Any integer casts successfully even if it is not a named MediaWindowType;
                    // only non-numeric text falls back to Standard.
                    m_Type = (MediaWindowType)Convert.ToInt32(typeAttribute.Value); 
                }
                catch (Exception) 
                { 
                    m_Type = MediaWindowType.Standard; 
                }
            }

            XmlAttribute propertiesAttribute = mediaWindowNode.Attributes["Properties"];
            if (propertiesAttribute == null || propertiesAttribute.Value == string.Empty)
            {
                m_Properties = new Dictionary<string, string>();
            }
            else
            {
                m_Properties = new Dictionary<string, string>();
                // Properties use the form key:value,key:value. Because the string is split on ','
                // and then on ':', a value can only contain those characters if it is
                // percent-encoded, and only the text key is decoded. For example,
                // Text:Hello%2C%20world is stored as Hello, world under the key Text.
                string[] properties = propertiesAttribute.Value.Split(',');
                string[] propkeyValue;
                foreach (string property in properties)
                {
                    try
                    {
                        // An entry with no colon has no element at index 1 and throws, and a
                        // duplicate key makes Add throw. Both cases are logged and skipped, so the
                        // first occurrence of a key wins. For an entry a:b:c, only b is kept as
                        // the value.
                        propkeyValue = property.Split(':');
                        // The key match here ignores case, but the key is stored with its original
                        // casing, and lookups in the dictionary are case-sensitive.
                        if (propkeyValue[0].ToLower() == "text")
                        {
                            m_Properties.Add(propkeyValue[0], Uri.UnescapeDataString(propkeyValue[1]));
                        }
                        else
                        {
                            m_Properties.Add(propkeyValue[0], propkeyValue[1]);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Could not add window property to collection - {0}.", ex.ToString());
                    }
                }
            }

            XmlNode defaultAssetNode = mediaWindowNode.SelectSingleNode("DefaultMediaAsset");
            // Only the MediaFile child of DefaultMediaAsset is read. Any exception while building
            // the asset is logged, and m_DefaultAsset stays null.
            if (defaultAssetNode != null && defaultAssetNode.HasChildNodes)
            {
                XmlNode assetFileNode = defaultAssetNode.SelectSingleNode("MediaFile");
                try
                {
                    m_DefaultAsset = new MediaAsset(assetFileNode);
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Could not read default asset from media window xml: {0}",ex.ToString());
                }
            }
            
        }


        public int X
        {
            get { return m_X; }
        }

        public int Y
        {
            get { return m_Y; }
        }

        public int Width
        {
            get { return m_Width; }
        }

        public int Height
        {
            get { return m_Height; }
        }

        public Layout Parent
        {
            get { return m_Parent; }
        }

        public MediaWindowType Type
        {
            get { return m_Type; }
        }

        public MediaAsset DefaultMediaAsset
        {
            get { return m_DefaultAsset; }
        }

        public Dictionary<string,string> Properties
        {
            get { return m_Properties; }
        }

        #region Logging

        private static readonly ILog log = LogManager.GetLogger(typeof(MediaWindow));

        #endregion
    }
}
