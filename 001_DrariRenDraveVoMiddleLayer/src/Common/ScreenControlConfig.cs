using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Xml;
using System.Collections;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Holds the screen power mode for a player and a queue of on/off commands built from its
    /// plans, covering the current week and the next one.
    /// </summary>
    public class ScreenControlConfig
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ScreenControlConfig));

        ///Private ref to the _Type variable
        private ScreenControlType _Type;

        ///Private ref to the serial interface
        private SerialInterface _SerialInterface;

        ///Private ref to the minicom controller
        private MinicomController _MinicomController;

        ///Private ref to the _Schedule variable
        private List<ScreenControlPlan> _Schedule;

        ///Private ref to the _Queue
        private Queue<ScheduledCommand> _CommandQueue = new Queue<ScheduledCommand>();

        /// <summary>
        /// Only RS232 and Minicom drive a serial device; Simple is the fallback when a serial
        /// device cannot be created.
        /// </summary>
        internal enum ScreenControlType
        {
            None,
            Simple,
            RS232,
            Minicom
        }

        /// <summary>
        /// Default constructor. ScreenControl will not be enabled by default.
        /// </summary>
        public ScreenControlConfig()
        {
            _Type = ScreenControlType.None;
            _Schedule = new List<ScreenControlPlan>();
        }

        /// <summary>
        /// Constructor. Configures ScreenControl from an XmlNode
        /// </summary>
        /// <param name="node"></param>
        public ScreenControlConfig(XmlNode node)
        {
            _Type = ScreenControlType.None;
            _Schedule = new List<ScreenControlPlan>();

            // Configure also builds the command queue, so the queue reflects the time of
            // construction.
            Configure(node);
        }

        #region -= properties =-

        internal ScreenControlType Type
        {
            get 
            { 
                return _Type; 
            }
        }

        internal SerialInterface SerialPort
        {
            get { return _SerialInterface; }
            set { _SerialInterface = value; }
        }

        internal MinicomController MinicomDevice
        {
            get { return _MinicomController; }
            set { _MinicomController = value; }
        }

        #endregion
        
        public void Configure(XmlNode node)
        {
            // A missing or empty type attribute leaves the current type unchanged, which is None
            // from the constructors.
            XmlAttribute typeAttribute = node.Attributes["type"];
            if (typeAttribute != null && !string.IsNullOrEmpty(typeAttribute.InnerText))
            {
                switch (typeAttribute.InnerText.ToLower())
                {
                    case "simple":
                        _Type = ScreenControlType.Simple;
                        break;

                    case "rs232":
                        _Type = ScreenControlType.RS232;
                        break;

                    case "minicomdsvision3000":
                        _Type = ScreenControlType.Minicom;
                        break;

                    default:
                        _Type = ScreenControlType.None;
                        break;
                }
            }

            //check for the serial interface node
            if(_Type == ScreenControlType.RS232)
            {
                XmlNode ifNode = node.SelectSingleNode("serialinterface");
                try
                {
                    // If construction throws, _SerialInterface is cleared, so the type drops to
                    // Simple below.
                    _SerialInterface = new SerialInterface(ifNode);
                }
                catch (Exception e)
                {
                    _SerialInterface = null;
                    log.ErrorFormat("RS232 control was specified but the serial interface could not be initialised - {0}.", e.ToString());
                }

                if (_SerialInterface == null)
                {
                    _Type = ScreenControlType.Simple;
                }
            }
            else if(_Type == ScreenControlType.Minicom)
            {
                XmlNode ifNode = node.SelectSingleNode("serialinterface");
                try
                {
                    _MinicomController = new MinicomController(ifNode);
                }
                catch(Exception e)
                {
                    log.ErrorFormat("Minicom control was specified but the minicom controller could not be initialised - {0}.", e.ToString());
                }

                if(_MinicomController == null)
                {
                    _Type = ScreenControlType.Simple;
                }
            }

            //get all the plans
            XmlNodeList plans = node.SelectNodes("//screencontrolplan");

            // Replacing the list drops plans from any earlier Configure call, but _CommandQueue is
            // not cleared, so repeated calls append to the old commands.
            _Schedule = new List<ScreenControlPlan>();
            //run through each plan. add it to _Schedule
            foreach (XmlNode plan in plans)
            {
                _Schedule.Add(new ScreenControlPlan(plan));
            }

            //sort the schedule before we process it! :)
            _Schedule.Sort();

            // Any exception from a plan constructor escapes before this point, leaving the queue
            // unbuilt.
            BuildCommandQueue();
        }

        /// <summary>
        /// Prepares a queue of commands from the ScreenControlPlan. The commands are created in chronological order.
        /// </summary>
        private void BuildCommandQueue()
        {
            // One snapshot of the time is used for every comparison so the decisions agree with
            // each other.
            DateTime now = DateTime.Now;    //localise the current time

            DateTime windowEnd;
            // weekStart is midnight today, moved back to Sunday. For
            // a Wednesday it goes back 3 days.
            DateTime weekStart = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            weekStart = weekStart.AddDays(-(int)weekStart.DayOfWeek);    //set the calculator to Sunday, by removing the current day of week
            // windowEnd is the exclusive end of the window, 14 days after that Sunday, so days
            // from the start of this week to the end of next week are walked.
            windowEnd = weekStart.AddDays(14);	//get the time two weeks later

            DateTime day = weekStart;
            DateTime periodStart = DateTime.MinValue;
            // MinValue means no earlier period has been seen, so the leading Off below also fires
            // before the first plan.
            DateTime periodEnd = DateTime.MinValue;

            while (day < windowEnd)
            {
                foreach (ScreenControlPlan plan in _Schedule)
                {
                    if (plan.IsScheduledForDate(day))
                    {
                        DateTime onTime = day.Add(plan.OnTime.TimeOfDay);
                        // Seconds are dropped so the on command lands on a whole minute, e.g.
                        // 08:30:45 becomes 08:30:00.
                        if (onTime.Second != 0)
                        {
                            onTime = onTime.AddSeconds(-onTime.Second);
                        }
                        DateTime offTime = onTime.AddMinutes(plan.Duration);

                        // With on at 08:30:00 and a duration of 60, off becomes 09:30:59.
                        offTime = offTime.AddSeconds(59);	//so off time is set to the last second of the minute, 

                        //if the previous period has already ended and this one is still to come, execute an OFF first...
                        if ((periodEnd <= now) && (onTime > now))
                        {
                            _CommandQueue.Enqueue(new ScheduledCommand(ScreenCommand.Off, now));
                        }

                        periodStart = onTime;
                        periodEnd = offTime;

                        // Now falls within this period, so the screen is turned on immediately.
                        if ((periodStart <= now) && (periodEnd > now))
                        {
                            _CommandQueue.Enqueue(new ScheduledCommand(ScreenCommand.On, now));
                        }

                        // Past on and off times are skipped, so only future commands enter the
                        // queue besides the immediate ones.
                        if (onTime > now)
                        {
                            _CommandQueue.Enqueue(new ScheduledCommand(ScreenCommand.On, onTime));
                        }

                        if (offTime > now)
                        {
                            _CommandQueue.Enqueue(new ScheduledCommand(ScreenCommand.Off, offTime));
                        }
                    }
                }

                day = day.AddDays(1);
            }

            //we want to leave the screen control device in a 'powered on' (default) state, so go into 
            //'always on' mode
            if (_Schedule.Count == 0)
            {
                _CommandQueue.Enqueue(new ScheduledCommand(ScreenCommand.On, DateTime.Now));
            }
        }

        /// <summary>
        /// Retrieves the next ScheduledCommand in the ScreenControlConfig's queue
        /// </summary>
        /// <returns></returns>
        public ScheduledCommand GetNextCommand()
        {
            ScheduledCommand command = null;

            if (_CommandQueue.Count > 0)
            {
                command = _CommandQueue.Dequeue();
            }

            return command;
        }

        /// <summary>
        /// Returns the command at the head of the command queue without removing it.
        /// </summary>
        /// <returns>The ScheduledCommand at the head of the queue</returns>
        public ScheduledCommand PeekNextCommand()
        {
            ScheduledCommand command = null;

            if (_CommandQueue.Count > 0)
            {
                command = _CommandQueue.Peek();
            }

            return command;
        }

        #region -= SerialInterface =-
        /// <summary>
        /// Serial command strings and port settings for the RS232 mode; the port is opened only
        /// while a command is written.
        /// </summary>
        internal class SerialInterface
        {
            #region -= private variables =-
            private bool _SendCarriageReturn;
            private string _OnCommand;
            private string _OffCommand;
            private string _SyncCommand;
            #endregion

            #region -= properties =-

            private SerialPort _SerialPort;

            #endregion

            public SerialInterface(XmlNode node)
            {
                XmlAttribute carriageReturnAttribute = node.Attributes["sendcarriagereturn"];
                if (carriageReturnAttribute != null && !string.IsNullOrEmpty(carriageReturnAttribute.InnerText))
                {
                    switch (carriageReturnAttribute.InnerText.ToLower())
                    {
                        case "yes":
                            _SendCarriageReturn = true;
                            break;

                        case "no":
                            _SendCarriageReturn = false;
                            break;

                        // Any value other than yes or no sends the carriage return; a missing
                        // attribute leaves it false.
                        default:
                            //should never happen, but if it does...
                            _SendCarriageReturn = true;
                            break;
                    }
                }

                XmlNode onNode = node.SelectSingleNode("on");
                if (onNode != null && !string.IsNullOrEmpty(onNode.InnerText))
                {
                    _OnCommand = onNode.InnerText;
                }

                XmlNode offNode = node.SelectSingleNode("off");
                if (offNode != null && !string.IsNullOrEmpty(offNode.InnerText))
                {
                    _OffCommand = offNode.InnerText;
                }

                XmlNode syncNode = node.SelectSingleNode("sync");
                if (syncNode != null && !string.IsNullOrEmpty(syncNode.InnerText))
                {
                    _SyncCommand = syncNode.InnerText;
                }

                //PORT
                bool success = false;
                string portName = string.Empty;
                int baudRate = 9600;
                int databits = 8;
                Parity parity = Parity.None;
                StopBits stopbits = StopBits.One;

                // The port paths start with "//", so they are searched across the whole document
                // rather than under this node.
                XmlNode portName_node = node.SelectSingleNode("//port/name");
                if (portName_node != null && !string.IsNullOrEmpty(portName_node.InnerText))
                {
                    portName = portName_node.InnerText;
                    // The port name is required; without it the constructor throws even if the
                    // other values are valid.
                    success = true;
                }

                XmlNode baudrate_node = node.SelectSingleNode("//port/baudrate");
                if (baudrate_node != null && !string.IsNullOrEmpty(baudrate_node.InnerText))
                {
                    // A failed parse clears success and also sets baudRate to 0.
                    success &= int.TryParse(baudrate_node.InnerText, out baudRate);
                }

                XmlNode databits_node = node.SelectSingleNode("//port/databits");
                if (databits_node != null && !string.IsNullOrEmpty(databits_node.InnerText))
                {
                    success &= int.TryParse(databits_node.InnerText, out databits);
                }

                XmlNode parity_node = node.SelectSingleNode("//port/parity");
                if (parity_node != null && !string.IsNullOrEmpty(parity_node.InnerText))
                {
                    switch (parity_node.InnerText.ToLower())
                    {
                        case "even":
                            parity = Parity.Even;
                            break;

                        case "mark":
                            parity = Parity.Mark;
                            break;

                        case "none":
                            parity = Parity.None;
                            break;

                        case "odd":
                            parity = Parity.Odd;
                            break;

                        case "space":
                            parity = Parity.Space;
                            break;

                        default:
                            success = false;
                            // The throw leaves the constructor, so setting success first has no
                            // effect.
                            throw new Exception(string.Format("An invalid value for the Parity has been configured - {0}.", parity_node.InnerText));
                    }
                }

                XmlNode stopbits_node = node.SelectSingleNode("//port/stopbits");
                if (stopbits_node != null && !string.IsNullOrEmpty(stopbits_node.InnerText))
                {
                    switch (stopbits_node.InnerText.ToLower())
                    {
                        case "0":
                            stopbits = StopBits.None;
                            break;

                        case "1":
                            stopbits = StopBits.One;
                            break;

                        case "1.5":
                            stopbits = StopBits.OnePointFive;
                            break;

                        case "2":
                            stopbits = StopBits.Two;
                            break;

                        default:
                            throw new Exception(string.Format("An invalid value for the StopBits has been configured - {0}.", stopbits_node.InnerText));
                    }
                }

                if (success)
                {
                    try
                    {
                        // The port is opened once to check the settings and closed in finally, so
                        // it is closed after construction.
                        _SerialPort = new SerialPort(portName, baudRate, parity, databits, stopbits);
                        _SerialPort.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("The serial port could not be initalised - {0}.", ex.Message));
                    }
                    finally
                    {
                        if (_SerialPort != null)
                        {
                            _SerialPort.Close();
                        }
                    }
                }
                else
                {
                    throw new Exception("The configuration settings for the serial port could not be read");
                }
            }

            /// <summary>
            /// Attempts to send a screen control command to the serial port.
            /// </summary>
            /// <param name="command">A ScreenCommand value e.g. ScreenCommand.On, ScreenCommand.Off</param>
            /// <returns>A boolean owith true if the command was successfully sent, false if otherwise</returns>
            internal bool SendCommand(ScreenCommand command)
            {
                bool success = true;

                try
                {
                    string comm = string.Empty;

                    switch (command)
                    {
                        case ScreenCommand.On:
                            comm = _OnCommand;
                            break;

                        case ScreenCommand.Off:
                            comm = _OffCommand;
                            break;

                        case ScreenCommand.Sync:
                            comm = _SyncCommand;
                            break;
                    }

                    // A missing command string stays null here; appending turns it into just "\r".
                    if (_SendCarriageReturn)
                    {
                        comm += "\r";
                    }

                    // Opening per command means another process may hold the port between sends; a
                    // failed open returns false.
                    _SerialPort.Open();
    
                    _SerialPort.Write(comm);
                }
                catch (Exception)
                {
                    //something didn't work so be it
                    success = false;
                }
                finally
                {
                    // If the constructor never created the port this would throw, but the
                    // constructor always creates it or throws.
                    if (_SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }
                }

                return success;
            }
        }
        #endregion
    }
}
