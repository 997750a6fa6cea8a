using System;
using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Sends screen commands through the transport of the current player configuration's screen
    /// control: the hardware controller (Simple), the serial port (RS232) or the DSVision matrix
    /// (Minicom). PowerOn is the start-up screen on.
    /// </summary>
    public static class ScreenController
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ScreenController));

        /// <summary>
        /// True when the configuration names a screen control transport.
        /// </summary>
        public static bool Configure(IntPtr windowHandle)
        {
            try
            {
                return PlayerConfiguration.Instance.ScreenControlConfig.Type != ScreenControlConfig.ScreenControlType.None;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception whilst configuring the screen controller - {0}.", ex.Message);
                return false;
            }
        }

        public static bool SendCommand(ScreenCommand command)
        {
            try
            {
                ScreenControlConfig config = PlayerConfiguration.Instance.ScreenControlConfig;
                if (command == ScreenCommand.PowerOn)
                {
                    command = ScreenCommand.On;
                }

                switch (config.Type)
                {
                    case ScreenControlConfig.ScreenControlType.Simple:
                        if (command == ScreenCommand.On)
                            return HardwareController.ScreenOn();
                        if (command == ScreenCommand.Off)
                            return HardwareController.ScreenOff();
                        return true;

                    case ScreenControlConfig.ScreenControlType.RS232:
                        return config.SerialPort.SendCommand(command);

                    case ScreenControlConfig.ScreenControlType.Minicom:
                        return config.MinicomDevice.SendCommand(command);

                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception whilst sending screen command {0} - {1}.", command, ex.Message);
                return false;
            }
        }
    }
}
