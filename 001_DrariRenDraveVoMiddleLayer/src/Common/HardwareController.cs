/*
 * Wraps a lazily obtained IHardwareController behind static methods that switch the screen and
 * picture-in-picture on or off, change the input source and set the volume. Each public method
 * runs the same retry loop: up to ten attempts, each reading the shared Instance property and
 * logging any exception instead of letting it escape. After every attempt that did not return
 * true, the loop sleeps for one second. Callers block on the calling thread for up to about ten
 * seconds and only ever get a bool back; false means every attempt failed or no controller could
 * be obtained.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;
using log4net;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Carries the four usual exception constructors, including the protected serialization
    /// constructor that a [Serializable] exception needs in order to be rebuilt from serialized
    /// data.
    /// </summary>
    [Serializable]
    public class HardwareControllerException : Exception
    {
        public HardwareControllerException() { }

        protected HardwareControllerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public HardwareControllerException(string message) : base(message) { }

        public HardwareControllerException(string message, Exception inner) : base(message, inner) { }
    }

    public class HardwareController
    {
        #region Logging

        private static readonly ILog log = LogManager.GetLogger(typeof(HardwareController));

        #endregion

        /// <summary>
        /// This is the only constructor and it is private, so the type cannot be created from
        /// outside and all access goes through the static members.
        /// </summary>
        private HardwareController()
        {
        }

        public static bool ScreenOn()
        {
            bool returnValue = false;

            // The counter is incremented at the top of each pass, so inside the loop it equals the
            // attempt number, from 1 to 10.
            int currentRetryCount = 0;
            // The loop ends as soon as one attempt returns true, or after the tenth attempt.
            while (!returnValue && currentRetryCount < 10)
            {
                currentRetryCount++;
                try
                {
                    // Reading Instance takes the lock and asks for a controller again while none
                    // has been cached. A null result only costs this attempt; the next attempt
                    // tries again.
                    if (Instance != null)
                    {
                        returnValue = Instance.ScreenOn();
                    }
                }
                catch (SocketException se)
                {
                    log.ErrorFormat("Socket Exception caught whilst trying to switch the screen on - {0}.", se.ToString());
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("General Exception caught whilst trying to switch the screen on - {0}.", ex.ToString());
                }

                // The pause also follows the tenth failed attempt, so a call that never succeeds
                // spends about ten seconds sleeping before it returns false.
                if (!returnValue) { Thread.Sleep(1000); }
            }

            return returnValue;
        }

        public static bool ScreenOff()
        {
            bool returnValue = false;

            int currentRetryCount = 0;
            while (!returnValue && currentRetryCount < 10)
            {
                currentRetryCount++;
                try
                {
                    if (Instance != null)
                    {
                        returnValue = Instance.ScreenOff();
                    }
                }
                catch (SocketException se)
                {
                    log.ErrorFormat("Socket Exception caught whilst trying to switch the screen off - {0}.", se.ToString());
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("General Exception caught whilst trying to switch the screen off - {0}.", ex.ToString());
                }
                
                if (!returnValue) { Thread.Sleep(1000); }
            }

            return returnValue;
        }

        public static bool PIPOn(int x, int y, int width, int height, Source source)
        {
            bool returnValue = false;

            int currentRetryCount = 0;
            while (!returnValue && currentRetryCount < 10)
            {
                currentRetryCount++;
                // Unlike the other methods, this loop logs each attempt number and each attempt's
                // result, plus a line when no controller is available, all at error level.
                log.ErrorFormat("Turn on PIP attempt {0}", currentRetryCount.ToString());
                try
                {
                    if (Instance != null)
                    {
                        // Position, size and source are passed through unchanged, with no range
                        // check at this level.
                        returnValue = Instance.PIPOn(x, y, width, height, source);
                    }
                    else
                    {
                        log.ErrorFormat("Hardware controller instance is null");
                    }
                    log.ErrorFormat("PIP on : {0}", returnValue.ToString());
                }
                catch (SocketException se)
                {
                    log.ErrorFormat("Socket Exception caught whilst trying to switch the PIP On - {0}.", se.ToString());
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("General Exception caught whilst trying to switch the PIP On - {0}.", ex.ToString());
                }

                if (!returnValue) { Thread.Sleep(1000); }
            }

            return returnValue;
        }

        public static bool PIPOff()
        {
            bool returnValue = false;

            int currentRetryCount = 0;
            while (!returnValue && currentRetryCount < 10)
            {
                currentRetryCount++;
                try
                {
                    if (Instance != null)
                    {
                        returnValue = Instance.PIPOff();
                    }
                }
                catch (SocketException se)
                {
                    log.ErrorFormat("Socket Exception caught whilst trying to switch the PIP Off - {0}.", se.ToString());
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("General Exception caught whilst trying to switch the PIP off - {0}.", ex.ToString());
                }

                if (!returnValue) { Thread.Sleep(1000); }
            }

            return returnValue;
        }

        public static bool SwitchInput(Source source)
        {
            bool returnValue = false;

            int currentRetryCount = 0;
            while (!returnValue && currentRetryCount < 10)
            {
                currentRetryCount++;
                try
                {
                    if (Instance != null)
                    {
                        // The public SwitchInput name maps onto the controller's SetSource call.
                        returnValue = Instance.SetSource(source);
                    }
                }
                catch (SocketException se)
                {
                    log.ErrorFormat("Socket Exception caught whilst trying to switch the source - {0}.", se.ToString());
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("General Exception caught whilst trying to switch the source - {0}.", ex.ToString());
                }

                if (!returnValue) { Thread.Sleep(1000); }
            }

            return returnValue;
        }

        public static bool SetVolume(int volume)
        {
            bool returnValue = false;

            int currentRetryCount = 0;
            while (!returnValue && currentRetryCount < 10)
            {
                currentRetryCount++;
                try
                {
                    if (Instance != null)
                    {
                        // The volume is forwarded as given; any range rule is left to the
                        // controller.
                        returnValue = Instance.SetVolume(volume);
                    }
                }
                catch (SocketException se)
                {
                    log.ErrorFormat("Socket Exception caught whilst trying to set the volume - {0}.", se.ToString());
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("General Exception caught whilst trying to set the volume - {0}.", ex.ToString());
                }

                if (!returnValue) { Thread.Sleep(1000); }
            }

            return returnValue;
        }

        /// <summary>
        /// Shared lock object for the lazy creation below, so concurrent callers on different
        /// threads cannot each create a controller.
        /// </summary>
        private static object locker = new object();
        private static IHardwareController m_Instance;
        /// <summary>
        /// Caches the first non-null controller for the life of the process. A null from the
        /// factory is not cached, so it is requested again on the next read. The lock is held
        /// during the factory call as well, so a slow factory blocks every other caller.
        /// </summary>
        private static IHardwareController Instance
        {
            get
            {
                lock (locker)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = Utilities.Instance.GetHardwareController();
                    }

                    return m_Instance;
                }
            }
        }


    }
}
