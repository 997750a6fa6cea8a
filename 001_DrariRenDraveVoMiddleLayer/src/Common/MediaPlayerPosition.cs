using System.Drawing;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// The MediaPlayerPosition class lets the the external player know 
    /// where a media window should be positioned on the screen.
    /// </summary>
    public class MediaPlayerPosition
    {
        Point m_Location;
        Size m_Size;

        /// <summary>
        /// MediaPlayerPosition Constructor
        /// </summary>
        public MediaPlayerPosition() : this(50, 50, 640, 480) { }

        /// <summary>
        /// MediaPlayerPosition Constructor
        /// </summary>
        /// <param name="xPos">The X position on the main screen of the player</param>
        /// <param name="yPos">The Y position on the main screen of the player</param>
        /// <param name="width">The width of the player window</param>
        /// <param name="height">The height of the player window</param>
        public MediaPlayerPosition(int xPos, int yPos, int width, int height)
        {
            m_Size = new Size(width, height);
            m_Location = new Point(xPos, yPos);
        }


        /// <summary>
        /// The X and Y position of the window on the main screen
        /// </summary>
        public Point Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        /// <summary>
        /// The width and height of the media window
        /// </summary>
        public Size Size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        
    }
}
