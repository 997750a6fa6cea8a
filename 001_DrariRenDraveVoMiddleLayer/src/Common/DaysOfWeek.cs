/*
 * Holds a set of weekdays as seven flags and converts them to and from a seven-bit integer mask in
 * which Monday is the high bit 64 and Sunday the low bit 1. FromInt sets every flag from a mask,
 * ToInt rebuilds the mask from the flags, and GetDayValue gives the single bit for one
 * System.DayOfWeek, so all three share the same bit order. CheckDay reads a flag by
 * System.DayOfWeek, optionally shifted back one day, with Monday wrapping round to Sunday. The
 * flags can be changed one by one through the properties, so a mask reflects them only if ToInt is
 * called after the last change.
 */
using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// DaysOfWeek stores which days are set
    /// </summary>
    public class DaysOfWeek
    {
        /// <summary>
        /// Leaves all seven days unset, so ToInt returns 0 until a property is set.
        /// </summary>
        public DaysOfWeek()
        {
        }

        /// <summary>
        /// Fills the flags from a mask; bits above 64 are ignored, so 128 gives no days set and 129
        /// gives only Sunday, while -1 has every bit set and gives all seven days.
        /// </summary>
        public DaysOfWeek(int number)
        {
            this.FromInt(number);
        }

        private bool _Monday;
        private bool _Tuesday;
        private bool _Wednesday;
        private bool _Thursday;
        private bool _Friday;
        private bool _Saturday;
        private bool _Sunday;

        public bool Monday
        {
            get { return _Monday; }
            set { _Monday = value; }
        }

        public bool Tuesday
        {
            get { return _Tuesday; }
            set { _Tuesday = value; }
        }

        public bool Wednesday
        {
            get { return _Wednesday; }
            set { _Wednesday = value; }
        }

        public bool Thursday
        {
            get { return _Thursday; }
            set { _Thursday = value; }
        }

        public bool Friday
        {
            get { return _Friday; }
            set { _Friday = value; }
        }

        public bool Saturday
        {
            get { return _Saturday; }
            set { _Saturday = value; }
        }

        public bool Sunday
        {
            get { return _Sunday; }
            set { _Sunday = value; }
        }

        public int ToInt()
        {
            // Each set day adds a distinct power of two, so the sum never carries and equals a
            // bitwise OR, staying within 0 to 127; for example Monday, Wednesday and Sunday give
            // 64 + 16 + 1 = 81.
            int doW = 0;
            if (this.Monday == true)
            {
                doW += 64;
            }
            if (this.Tuesday == true)
            {
                doW += 32;
            }
            if (this.Wednesday == true)
            {
                doW += 16;
            }
            if (this.Thursday == true)
            {
                doW += 8;
            }
            if (this.Friday == true)
            {
                doW += 4;
            }
            if (this.Saturday == true)
            {
                doW += 2;
            }
            if (this.Sunday == true)
            {
                doW += 1;
            }
            return doW;
        }

        public void FromInt(int number)
        {
            // Every flag is overwritten, so a day set before the call is cleared when its bit is
            // 0; passing 81 leaves exactly Monday, Wednesday and Sunday set.
            this.Monday = DoCheck(number, 64);
            this.Tuesday = DoCheck(number, 32);
            this.Wednesday = DoCheck(number, 16);
            this.Thursday = DoCheck(number, 8);
            this.Friday = DoCheck(number, 4);
            this.Saturday = DoCheck(number, 2);
            this.Sunday = DoCheck(number, 1);
        }

        private bool DoCheck(int number, int value)
        {
            // True only when every bit of value is also in number; with the single-bit values used
            // here it tests one day, e.g. 81 & 16 == 16 is true, so Wednesday is set.
            return ((number & value) == value);
        }

        /// <summary>
        /// This function checks to see if the passed day is set
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public bool CheckDay(System.DayOfWeek day)
        {
            return CheckDay(day, false);
        }

        /// <summary>
        /// This function checks to see if the passed day (or the day before) is set
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public bool CheckDay(System.DayOfWeek day, bool previousDay)
        {
            // Stays false for a DayOfWeek value outside the seven named members, in either branch,
            // since no case matches it.
            bool set = false;
            // With previousDay the flag of the day before is read instead: asking for Monday
            // returns Sunday's flag and asking for Sunday returns Saturday's, wrapping round the
            // week.
            if (previousDay)
            {
                switch (day)
                {
                    case System.DayOfWeek.Monday:
                        set = this.Sunday;
                        break;

                    case System.DayOfWeek.Tuesday:
                        set = this.Monday;
                        break;

                    case System.DayOfWeek.Wednesday:
                        set = this.Tuesday;
                        break;

                    case System.DayOfWeek.Thursday:
                        set = this.Wednesday;
                        break;

                    case System.DayOfWeek.Friday:
                        set = this.Thursday;
                        break;

                    case System.DayOfWeek.Saturday:
                        set = this.Friday;
                        break;

                    case System.DayOfWeek.Sunday:
                        set = this.Saturday;
                        break;
                }

                return set;
            }

            switch (day)
            {
                case System.DayOfWeek.Monday:
                    set = this.Monday;
                    break;

                case System.DayOfWeek.Tuesday:
                    set = this.Tuesday;
                    break;

                case System.DayOfWeek.Wednesday:
                    set = this.Wednesday;
                    break;

                case System.DayOfWeek.Thursday:
                    set = this.Thursday;
                    break;

                case System.DayOfWeek.Friday:
                    set = this.Friday;
                    break;

                case System.DayOfWeek.Saturday:
                    set = this.Saturday;
                    break;

                case System.DayOfWeek.Sunday:
                    set = this.Sunday;
                    break;
            }

            return set;
        }

        /// <summary>
        /// Returns the specific value for the given day of the week
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public int GetDayValue(System.DayOfWeek day)
        {
            // Uses the same bit layout as ToInt and FromInt, so GetDayValue(day) & ToInt() is
            // nonzero exactly when CheckDay(day) is true; a value outside the seven named days
            // returns 0.
            int dayValue=0;

            switch (day)
            {
                case System.DayOfWeek.Monday:
                    dayValue = 64;
                    break;

                case System.DayOfWeek.Tuesday:
                    dayValue = 32;
                    break;

                case System.DayOfWeek.Wednesday:
                    dayValue = 16;
                    break;

                case System.DayOfWeek.Thursday:
                    dayValue = 8;
                    break;

                case System.DayOfWeek.Friday:
                    dayValue = 4;
                    break;

                case System.DayOfWeek.Saturday:
                    dayValue = 2;
                    break;

                case System.DayOfWeek.Sunday:
                    dayValue = 1;
                    break;
            }

            return dayValue;

        }


    }
}
