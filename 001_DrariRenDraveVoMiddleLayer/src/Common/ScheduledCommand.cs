using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// A screen command and the time it should run, as queued by ScreenControlConfig.
    /// </summary>
    public class ScheduledCommand
    {
        #region -= private variables =-
        private ScreenCommand _Command;
        private DateTime _CommandTime;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        private ScheduledCommand()
        {}

        /// <summary>
        /// Creates a new instance of ScheduledCommand. The Command and the CommandTime are provided.
        /// </summary>
        /// <param name="command">The ScreenCommand value (usually ScreenCommand.On or ScreenCommand.Off</param>
        /// <param name="time">The time at which this command is to be executed</param>
        public ScheduledCommand(ScreenCommand command, DateTime time)
        {
            _Command = command;
            _CommandTime = time;
        }

        #region -= properties =-
        public ScreenCommand Command
        {
            get { return _Command; }
            set { _Command = value; }
        }

        public DateTime CommandTime
        {
          get { return _CommandTime; }
          set { _CommandTime = value; }
        }

        #endregion

        /// <summary>
        /// Overrides the ToString method in Object. 
        /// </summary>
        /// <returns>A string representation of a ScheduledCommand</returns>
        public override string ToString()
        {
            // Output looks like "ON - 05-03-2024 08:30:00", day first.
            return string.Format("{0} - {1}", _Command.ToString().ToUpper(), _CommandTime.ToString("dd-MM-yyyy HH:mm:ss"));
        }
    }
}
