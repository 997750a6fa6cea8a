using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using log4net;

namespace DrariRen.DraveVo.SignController.MiddleLayer
{
    /// <summary>
    /// The messages the controller sends to the media player.
    /// </summary>
    public enum DravevoIPCMessageType
    {
        RestartPlaylist,
        RestartPlayerControl
    }

    /// <summary>
    /// Sends messages to the media player over TCP: one connection a message, the message type's
    /// name as a line of text.
    /// </summary>
    public class DraveVoInterProcessCommunicationClient
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DraveVoInterProcessCommunicationClient));

        private IPEndPoint m_EndPoint;

        public DraveVoInterProcessCommunicationClient(IPAddress address, int port)
        {
            m_EndPoint = new IPEndPoint(address, port);
        }

        /// <summary>
        /// True when the media player took the message.
        /// </summary>
        public bool SendMessage(DravevoIPCMessageType messageType)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(m_EndPoint);
                    byte[] message = Encoding.ASCII.GetBytes(messageType.ToString() + "\r\n");
                    client.GetStream().Write(message, 0, message.Length);
                }
                log.InfoFormat("Sent {0} to the media player.", messageType);
                return true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Could not send {0} to the media player - {1}.", messageType, ex.Message);
                return false;
            }
        }
    }
}
