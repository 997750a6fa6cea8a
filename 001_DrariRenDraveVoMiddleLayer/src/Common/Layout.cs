/*
 * Builds an in-memory screen layout from an XML document. The root element carries Orientation,
 * ResolutionX and ResolutionY attributes, plus an optional BackgroundColour attribute and optional
 * BackgroundImage and MediaWindows children. The three numeric attributes are mandatory: a missing
 * or unparsable one throws and aborts construction. The optional parts fall back quietly, so a bad
 * background gives no image or white, and a bad window is left out. Each MediaWindow gets this
 * layout as its parent. Values are then exposed read-only, except that the MediaWindows list is
 * returned by reference and callers can change it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class Layout
    {
        protected int m_ResolutionX;
        protected int m_ResolutionY;
        protected LayoutOrientation m_Orienation;
        protected BackgroundImage m_BackgroundImage;
        protected List<MediaWindow> m_MediaWindows;
        protected System.Drawing.Color m_BackgroundColour;
 
        /// <summary>
        /// Protected constructor for subclasses; it only creates the window list, so every other
        /// field stays at its default unless the subclass configures it.
        /// </summary>
        protected Layout()
        {
            m_MediaWindows = new List<MediaWindow>();
        }

        /// <summary>
        /// Chains to the protected constructor first so that m_MediaWindows exists before Configure
        /// adds windows to it.
        /// </summary>
        public Layout(XmlDocument xmlDoc) : this()
        {
            Configure(xmlDoc);
        }

        private void Configure(XmlDocument xmlDoc)
        {
            XmlElement layoutElement = xmlDoc.DocumentElement;

            XmlAttribute orientationAttribute             = layoutElement.Attributes["Orientation"];
            if(orientationAttribute == null)
            {
                throw new Exception("Cannot configure Layout object: The ResolutionX attribute is missing");
            }

            try
            {
                // The cast accepts any integer, including values that are not named members of
                // LayoutOrientation; only non-numeric text throws.
                m_Orienation            = (LayoutOrientation)Convert.ToInt32(orientationAttribute.Value);
            }
            catch(Exception)
            {
                throw new Exception("Cannot configure Layout object: The specified Orientation is not valid");
            }

            XmlAttribute xAttribute             = layoutElement.Attributes["ResolutionX"];
            if(xAttribute == null)
            {
                throw new Exception("Cannot configure Layout object: The ResolutionX attribute is missing");
            }

            try 
            { 
                m_ResolutionX           = Convert.ToInt32(xAttribute.Value);
            }
            catch (Exception)
            {
                throw new Exception("Cannot configure Layout object: The specified ResolutionX is not valid");
            }

            XmlAttribute yAttribute             = layoutElement.Attributes["ResolutionY"];
            if(yAttribute == null)
            {
                throw new Exception("Cannot configure Layout object: The ResolutionX attribute is missing");
            }

            try 
            {                 
                m_ResolutionY           = Convert.ToInt32(yAttribute.Value);
            }
            catch (Exception)
            {
                throw new Exception("Cannot configure Layout object: The specified ResolutionY is not valid");
            }

            XmlNode backgroundImageNode = layoutElement.SelectSingleNode("BackgroundImage");
            // The image is only attempted when the node has children. Any failure while building
            // it is swallowed, which leaves BackgroundImage null.
            if (backgroundImageNode != null && backgroundImageNode.ChildNodes.Count > 0)
            {
                try
                {
                    m_BackgroundImage = new BackgroundImage(backgroundImageNode);
                }
                catch(Exception)
                {
                }
            }
            
            XmlAttribute backgroundColourAttribute = layoutElement.Attributes["BackgroundColour"];
            if(backgroundColourAttribute != null && backgroundColourAttribute.Value  != string.Empty)
            {
                try
                {
                    // Expects the form #RRGGBB in hexadecimal; for example, #FF8000 gives red 255,
                    // green 128 and blue 0. A value without a leading # gives white. A value too
                    // short for the three Substring calls, or one with non-hex digits, throws, is
                    // caught, and also gives white.
                    if (backgroundColourAttribute.Value.Substring(0, 1) == "#")
                    {
                        int red = Convert.ToInt32(backgroundColourAttribute.Value.Substring(1, 2), 16);
                        int green = Convert.ToInt32(backgroundColourAttribute.Value.Substring(3, 2), 16);
                        int blue = Convert.ToInt32(backgroundColourAttribute.Value.Substring(5, 2), 16);

                        m_BackgroundColour = System.Drawing.Color.FromArgb(red, green, blue);
                    }
                    else
                    {
                        m_BackgroundColour = System.Drawing.Color.White;
                    }
                }
                catch (Exception)
                {
                    m_BackgroundColour = System.Drawing.Color.White;
                }
            }
            else
            {
                m_BackgroundColour = System.Drawing.Color.White;
            }

            //Now do the media windows
            XmlNode mediaWindowsNode = layoutElement.SelectSingleNode("MediaWindows");
            // Every child node is tried as a window. Children that are not MediaWindow elements,
            // such as comments, make the constructor throw and are skipped without any logging.
            if (mediaWindowsNode != null && mediaWindowsNode.ChildNodes.Count > 0)
            {
                MediaWindow mediaWindow;
                foreach (XmlNode mediaWindowNode in mediaWindowsNode.ChildNodes)
                {
                    try
                    {
                        mediaWindow = new MediaWindow(mediaWindowNode, this);
                        m_MediaWindows.Add(mediaWindow);
                    }
                    catch (Exception) { }
                }
            }
        }
        
        public int ResolutionX
        {
            get { return m_ResolutionX; }
        }

        public int ResolutionY
        {
            get { return m_ResolutionY; }
        }

        public LayoutOrientation Orienation
        {
            get { return m_Orienation; }
        }

        public BackgroundImage BackgroundImage
        {
            get { return m_BackgroundImage; }
        }

        public System.Drawing.Color BackgroundColour
        {
            get { return m_BackgroundColour; }
        }

        public List<MediaWindow> MediaWindows
        {
            get { return m_MediaWindows; }
        }
    }
}
