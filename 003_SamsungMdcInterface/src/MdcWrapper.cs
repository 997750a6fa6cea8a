using System;
using System.Collections.Generic;

using DrariRen.DraveVo.MiddleLayer.Common;

using log4net;
using System.Windows.Forms;
using System.Threading;

namespace SamsungMdcInterface
{
    /// <summary>
    /// Remoting singleton behind the "HardwareController" endpoint. Source and volume are not read
    /// back from calls; they change only when replies arrive through the form's WndProc. Every send
    /// blocks for 250 ms.
    /// </summary>
    public class MdcWrapper : MarshalByRefObject, IHardwareController
    {
        #region " Constants "

        /// <summary>
        /// The name of the API
        /// </summary>
        private const string API_NAME = "Samsung MDC";

        /// <summary>
        /// The unknown source
        /// </summary>
        private const int SOURCE_UNKNOWN = 0;

        #endregion

        #region " Private Members "

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MdcWrapper));

        /// <summary>
        /// The current source
        /// </summary>
        private byte m_CurrentSource;

        /// <summary>
        /// The current volume
        /// </summary>
        private byte m_CurrentVolume;

        /// <summary>
        /// If the pip is on
        /// </summary>
        private bool m_PipOn;

        /// <summary>
        /// The Default Volume
        /// </summary>
        private int m_DefaultVolume;

        #endregion

        #region " Constructor "

        /// <summary>
        /// Sends a source query and a volume query, so construction takes at least 500 ms. Until
        /// replies arrive, CurrentSource and CurrentVolume stay 0.
        /// </summary>
        public MdcWrapper()
        {
            this.m_PipOn = false;
            this.GetCurrentSource();
            this.GetVolume();
        }

        #endregion

        #region " Public Properties "

        /// <summary>
        /// Gets or sets the current source.
        /// </summary>
        /// <value>The current source.</value>
        public byte CurrentSource
        {
            get { return this.m_CurrentSource; }
            // Set from WndProc on the UI thread while remoting calls run on other threads.
            // SetSource polls this value.
            set { this.m_CurrentSource = value; }
        }

        /// <summary>
        /// Gets or sets the current volume.
        /// </summary>
        /// <value>The current volume.</value>
        public byte CurrentVolume
        {
            get { return this.m_CurrentVolume; }
            set { this.m_CurrentVolume = value; }
        }

        /// <summary>
        /// Gets or sets if pip looping is enabled.
        /// </summary>
        /// <value>If pip is on.</value>
        public bool PipOn
        {
            get { return this.m_PipOn; }
            set { this.m_PipOn = value; }
        }

        /// <summary>
        /// Gets or sets the default volume
        /// </summary>
        /// <value>The default volume.</value>
        public int DefaultVolume
        {
            get { return this.m_DefaultVolume; }
            set { this.m_DefaultVolume = value; }
        }

        #endregion

        #region " PIP Methods "

        /// <summary>
        /// Turns off PIP.
        /// </summary>
        /// <returns><code>True</code> if successful; otherwise, <code>False</code>.</returns>
        public bool PIPOff()
        {
            log.DebugFormat("PIP Off, Already off = {0}", m_PipOn.ToString());

            // HandleException throws for any exception, so false comes only from a nonzero result
            // of MDC_COMM_Send.
            bool returnValue = true;

            try
            {
                List<byte> sendBuffer = GetSendBuffer();
                sendBuffer.Add(MDCCommand.MagicNetPIP);
                // Each buffer is command, data length, then data. The 1 here counts the single
                // data byte that follows.
                sendBuffer.Add((byte)1);
                sendBuffer.Add((byte)0);

                returnValue = this.SendCommand(sendBuffer) == 0;
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
            }

            return returnValue;
        }

        /// <summary>
        /// Turns PIP on.
        /// </summary>
        /// <param name="x">The x coordinate</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The width of the window.</param>
        /// <param name="height">The height of the window.</param>
        /// <param name="source">The source of the PIP.</param>
        /// <exception cref="HardwareControllerException">Is raised when one or more parameters are invalid.</exception>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <returns><code>True</code> if successful; otherwise, <code>False</code>.</returns>
        public bool PIPOn(int x, int y, int width, int height, Source source)
        {
            log.DebugFormat("PIP On: {0}, {1}, {2}, {3}, {4}", x, y, width, height, source.ToString());
            // Always sends PIP off first, which adds 250 ms even when PIP is already off.
            this.PIPOff();

            // When the source is not MagicNet, returns false without sending anything.
            bool returnValue = this.m_CurrentSource == MDCSource.MagicNet;

            if (this.m_CurrentSource == MDCSource.MagicNet)
            {

                try
                {
                    byte mdcSource = this.GetMDCSource(source);

                    List<byte> sendBuffer = GetSendBuffer();
                    sendBuffer.Add(MDCCommand.MagicNetPIP);
                    // 0x0C is the count of data bytes that follow: mode, four two-byte values,
                    // source, 0 and 0x01 make 12.
                    sendBuffer.Add((byte)0x0C);
                    sendBuffer.Add((byte)0x01);
                    // Each coordinate goes as high byte then low byte, using only the low 16 bits.
                    // For example 1920 = 0x0780 is sent as 0x07, 0x80.
                    sendBuffer.Add(this.GetHiByte(x));
                    sendBuffer.Add(this.GetLoByte(x));
                    sendBuffer.Add(this.GetHiByte(y));
                    sendBuffer.Add(this.GetLoByte(y));
                    sendBuffer.Add(this.GetHiByte(width));
                    sendBuffer.Add(this.GetLoByte(width));
                    sendBuffer.Add(this.GetHiByte(height));
                    sendBuffer.Add(this.GetLoByte(height));
                    sendBuffer.Add(mdcSource);
                    sendBuffer.Add((byte)0);
                    sendBuffer.Add((byte)0x01);

                    returnValue = this.SendCommand(sendBuffer) == 0;
                }
                catch (Exception exception)
                {
                    this.HandleException(exception);
                }
            }

            log.DebugFormat("PIP On Success = {0}", returnValue.ToString());

            return returnValue;
        }

        #endregion

        #region " Screen Methods "

        /// <summary>
        /// Turn the screen off.
        /// </summary>
        /// <exception cref="HardwareControllerException">Is raised when a ScreenException occurs.</exception>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <returns><code>True</code> if successful; otherwise, <code>False</code>.</returns>
        public bool ScreenOff()
        {
            bool returnValue = true;

            try
            {
                List<byte> sendBuffer = GetSendBuffer();
                sendBuffer.Add(MDCCommand.ScreenOnOff);
                sendBuffer.Add((byte)1);
                sendBuffer.Add((byte)0);

                returnValue = this.SendCommand(sendBuffer) == 0;
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
            }

            return returnValue;
        }

        /// <summary>
        /// Turns the screen on.
        /// </summary>
        /// <exception cref="HardwareControllerException">Is raised when a ScreenException occurs.</exception>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <returns><code>True</code> if successful; otherwise, <code>False</code>.</returns>
        public bool ScreenOn()
        {
            bool returnValue = true;

            try
            {
                List<byte> sendBuffer = GetSendBuffer();
                sendBuffer.Add(MDCCommand.ScreenOnOff);
                sendBuffer.Add((byte)1);
                sendBuffer.Add((byte)1);

                returnValue = this.SendCommand(sendBuffer) == 0;
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
            }

            return returnValue;
        }

        #endregion

        #region " Source Methods "

        /// <summary>
        /// Sets the source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <exception cref="HardwareControllerException">Is raised when a SourceException occurs.</exception>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <returns><code>True</code> if successful; otherwise, <code>False</code>.</returns>
        public bool SetSource(Source source)
        {
            bool returnValue = true;

            try
            {
                // Mute the audio. Should probably wait for this before continuing.
                this.SetVolume(0);

                // Need to wait for the display to reply with it's current source what
                // should happen from a hardware call but isn't for some reason; give up after 20 queries.
                int queries = 0;
                // Waits for WndProc to fill in the current source: at most 20 queries, each
                // costing about 250 + 50 ms, so about 6 seconds. The value stays 0 until a reply
                // arrives.
                while (this.m_CurrentSource == SOURCE_UNKNOWN && queries++ < 20)
                {
                    this.GetCurrentSource();
                    Thread.Sleep(50);
                }
                // Fails when no source reply arrived. When the display already shows the requested
                // source, no command is sent and the result is true.
                returnValue = this.m_CurrentSource != SOURCE_UNKNOWN;

                // Only attempt to change the source when it's needed
                if (this.m_CurrentSource != SOURCE_UNKNOWN && this.m_CurrentSource != this.GetMDCSource(source))
                {
                    List<byte> sendBuffer = GetSendBuffer();
                    sendBuffer.Add(MDCCommand.Source);
                    sendBuffer.Add((byte)1);
                    sendBuffer.Add(this.GetMDCSource(source));

                    returnValue = this.SendCommand(sendBuffer) == 0;
                    // Re-queries so CurrentSource follows the change once the reply arrives.
                    this.GetCurrentSource();
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
            }

            log.DebugFormat("SetSource: {0}, Success = {1}", source.ToString(), returnValue.ToString());

            return returnValue;
        }

        #endregion

        #region " Volume Methods "

        /// <summary>
        /// Sets the volume.
        /// </summary>
        /// <param name="volume">The volume.</param>
        /// <exception cref="HardwareControllerException">Is raised when a VolumeException occurs.</exception>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <returns><code>True</code> if successful; otherwise, <code>False</code>.</returns>
        public bool SetVolume(int volume)
        {
            log.DebugFormat("SetVolume: {0}", volume);

            bool returnValue = true;

            try
            {
                List<byte> sendBuffer = GetSendBuffer();
                sendBuffer.Add(MDCCommand.Volume);
                sendBuffer.Add((byte)1);
                // Convert.ToByte throws OverflowException outside 0–255, and HandleException
                // rethrows it as a HardwareControllerException.
                sendBuffer.Add(Convert.ToByte(volume));

                returnValue = this.SendCommand(sendBuffer) == 0;
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
            }

            return returnValue;
        }
        #endregion

        #region " Not Exposed methods "

        /// <summary>
        /// Sends a command.
        /// </summary>
        /// <param name="sendBuffer">The send buffer.</param>
        private int SendCommand(List<byte> sendBuffer)
        {
            byte[] buffer = sendBuffer.ToArray();

            // Callers treat 0 as success. The list holds only command, length and data; nothing
            // else is added here.
            int result = MdcMethods.MDC_COMM_Send(buffer, buffer.Length);

            // Every command, Get queries included, blocks the calling thread for 250 ms.
            Thread.Sleep(250); // Need to space out the commands for machines to process

            return result;
        }

        /// <summary>
        /// Sets the on screen display to on.
        /// </summary>
        private int EnableOSD()
        {
            List<byte> sendBuffer = GetSendBuffer();
            sendBuffer.Add(MDCCommand.OSD);
            sendBuffer.Add((byte)1);
            sendBuffer.Add((byte)1);

            return SendCommand(sendBuffer);
        }

        /// <summary>
        /// Sets the on screen display to off.
        /// </summary>
        private int DisableOSD()
        {
            List<byte> sendBuffer = GetSendBuffer();
            sendBuffer.Add(MDCCommand.OSD);
            sendBuffer.Add((byte)1);
            sendBuffer.Add((byte)0);

            return SendCommand(sendBuffer);
        }

        /// <summary>
        /// Gets the current source.
        /// </summary>
        private int GetCurrentSource()
        {
            List<byte> sendBuffer = GetSendBuffer();
            sendBuffer.Add(MDCCommand.Source);
            // A length of 0 with no data marks a query. The return value is only the send status;
            // the source itself arrives later through WndProc.
            sendBuffer.Add((byte)0);

            return SendCommand(sendBuffer);
        }

        /// <summary>
        /// Get the volume.
        /// </summary>
        private int GetVolume()
        {
            List<byte> sendBuffer = GetSendBuffer();
            sendBuffer.Add(MDCCommand.Volume);
            sendBuffer.Add((byte)0);

            return SendCommand(sendBuffer);
        }

        /// <summary>
        /// Gets the send buffer.
        /// </summary>
        /// <returns></returns>
        private List<byte> GetSendBuffer()
        {
            return new List<byte>();
        }

        /// <summary>
        /// Gets the hi byte.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private byte GetHiByte(int value)
        {
            // On a little-endian machine, index 1 is bits 8–15 and index 0 bits 0–7.
            return BitConverter.GetBytes(value)[1];
        }
        
        /// <summary>
        /// Gets the lo byte.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private byte GetLoByte(int value)
        {
            return BitConverter.GetBytes(value)[0];
        }

        /// <summary>
        /// Gets the MDC source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        private byte GetMDCSource(Source source)
        {
            byte mdcSource = MDCSource.None;

            switch (source)
            {
                // Numbered variants map to the same MDC value, so PC and PC2 cannot be told apart
                // on this device.
                case Source.PC:
                    mdcSource = MDCSource.PC;
                    break;
                case Source.PC2:
                    mdcSource = MDCSource.PC;
                    break;
                case Source.BNC:
                    mdcSource = MDCSource.BNC;
                    break;
                case Source.BNC2:
                    mdcSource = MDCSource.BNC;
                    break;
                case Source.Component:
                    mdcSource = MDCSource.Component;
                    break;
                case Source.Component2:
                    mdcSource = MDCSource.Component;
                    break;
                case Source.DVI:
                    mdcSource = MDCSource.DVI;
                    break;
                case Source.DVI2:
                    mdcSource = MDCSource.DVI;
                    break;
                case Source.HDMI:
                    mdcSource = MDCSource.HDMI;
                    break;
                case Source.HDMI2:
                    mdcSource = MDCSource.HDMI;
                    break;
                case Source.MagicNet:
                    mdcSource = MDCSource.MagicNet;
                    break;
                case Source.Video:
                    mdcSource = MDCSource.AV;
                    break;
                case Source.Video2:
                    mdcSource = MDCSource.AV;
                    break;
                case Source.Video3:
                    mdcSource = MDCSource.SVideo;
                    break;
                case Source.Video4:
                    mdcSource = MDCSource.SVideo;
                    break;
                default:
                    // Every source without a case here throws, including any that has an MDCSource
                    // value but no mapping.
                    throw new HardwareControllerException(string.Format("The source {0} is not supported by the {1} device.", source.ToString(), API_NAME));
            }

            return mdcSource;
        }

        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private void HandleException(Exception exception)
        {
            log.ErrorFormat("Exception in Mdc Interface: {0}", exception.ToString());

            // Always throws for a non-null exception, so callers never continue after their catch
            // block. A HardwareControllerException is rethrown as is; anything else is wrapped
            // with its message.
            if (exception is HardwareControllerException)
            {
                throw exception;
            }
            else if (exception != null)
            {
                throw new HardwareControllerException(string.Format("An general error occurred in the {0} interface: {1}.", API_NAME, exception.Message), exception);
            }
        }

        #endregion
    }
}
