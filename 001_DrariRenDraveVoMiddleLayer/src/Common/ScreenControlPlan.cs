using System;
using System.Collections;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// One power period: an on time of day, a duration in minutes and a weekday bitmask. Plans sort
    /// by on time.
    /// </summary>
    public class ScreenControlPlan : IComparable<ScreenControlPlan>
    {
        #region -= private variables =-
        private DateTime _OnTime;
        private int _Duration;
        private BitArray _daysOfWeek;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        private ScreenControlPlan()
        {
        }

        /// <summary>
        /// constructor. Initialises an XmlNode.
        /// </summary>
        /// <param name="node"></param>
        public ScreenControlPlan(XmlNode node)
        {
            bool success = true;
            XmlAttribute onAttribute = node.Attributes["on"];
            if (onAttribute != null && !string.IsNullOrEmpty(onAttribute.InnerText))
            {
                // The date part of the parsed value is ignored by the queue builder, which uses
                // only the time of day.
                success &= DateTime.TryParse(onAttribute.InnerText, out _OnTime);
                if (!success)
                {
                    throw new Exception(string.Format("On time is not a recognised format - {0}.", onAttribute.InnerText));
                }
            }

            XmlAttribute durationAttribute = node.Attributes["duration"];
            if (durationAttribute != null && !string.IsNullOrEmpty(durationAttribute.InnerText))
            {
                success &= int.TryParse(durationAttribute.InnerText, out _Duration);
                if (!success)
                {
                    throw new Exception(string.Format("Duration is not a recognised format - {0}.", durationAttribute.InnerText));
                }
            }

            // Without a days attribute _daysOfWeek stays null and the plan is scheduled for no day.
            XmlAttribute daysAttribute = node.Attributes["days"];
            if (daysAttribute != null && !string.IsNullOrEmpty(daysAttribute.InnerText))
            {
                int value = 0;
                success &= int.TryParse(daysAttribute.InnerText, out value);
                if (!success)
                {
                    throw new Exception(string.Format("Command Days value is invalid - {0}.", daysAttribute.InnerText));
                }

                //create a bitarray from the value
                this._daysOfWeek = new BitArray(new int[] { value });
            }
        }

        #region -= properties =-

        public DateTime OnTime
        {
            get { return _OnTime; }
            set { _OnTime = value; }
        }

        public DateTime OffTime
        {
            // Unlike the queue builder, this keeps the seconds and adds no extra 59 seconds.
            get { return _OnTime.AddMinutes(Duration); }
        }

        public int Duration
        {
            get { return _Duration; }
            set { _Duration = value; }
        }

        #endregion

        #region -= public methods =-

        /// <summary>
        /// Indicates whether the plan is scheduled for execution at the DateTime provided.
        /// </summary>
        /// <param name="dateTimeToCheck">The DateTime value to compare against</param>
        /// <returns>A boolean indicating whether a schedule exists for the provided item</returns>
        public bool IsScheduledForDate(DateTime dateTimeToCheck)
        {
            return _daysOfWeek != null && _daysOfWeek.Get((int)dateTimeToCheck.DayOfWeek);
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares an instance of ScreenControlPlan to an instance of ScreenControlPlan
        /// </summary>
        /// <param name="other">An instance of ScreenControlPlan</param>
        /// <returns>-1, 0 or 1, indicating the result of the comparison</returns>
        public int CompareTo(ScreenControlPlan other)
        {
            // Compares full DateTime values, so the date part of the parsed on time affects the
            // order as well as the time of day.
            return _OnTime.CompareTo(other._OnTime);
        }

        #endregion
    }
}
