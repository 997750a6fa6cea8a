/*
 * Builds a day's playback timeline in which items never overlap. Each item added fills only the
 * time still free, split into clipped copies per free gap, so items added earlier take precedence.
 * Load sorts the items so the most recently deployed go in first, then fills what is left with the
 * default item. The end of the timeline is a static field set by Load, so it is shared by every
 * Schedule. CurrentItem and GetScheduledItemBelowSupplied then look up items by the current time.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class Schedule
    {
        static DateTime m_ScheduleEnd;

        ISchedulable m_DefaultAction;
        List<ISchedulable> m_ScheduledItems;

        private Schedule()
        {
            m_ScheduledItems = new List<ISchedulable>();
        }

        /// <summary>
        /// Example: with free gaps from midnight to 08:59:59.999 and from 10:00 to the schedule
        /// end, an item from 08:00 to 11:00 is added as two clones, 08:00 to 08:59:59.999 and 10:00
        /// to 11:00. Only clones are stored, never the item passed in; returns true if any gap
        /// overlapped it.
        /// </summary>
        public bool Add(ISchedulable itemToAdd)
        {
            bool addedOK = false;

            List<Gap> gaps = GetGaps();
            List<ISchedulable> itemsToAdd = new List<ISchedulable>();
            foreach (Gap gap in gaps)
            {
                if (
                    (itemToAdd.StartTime >= gap.StartTime && itemToAdd.StartTime <= gap.EndTime) ||
                    (itemToAdd.EndTime >= gap.StartTime && itemToAdd.EndTime <= gap.EndTime) ||
                    (itemToAdd.StartTime <= gap.StartTime && itemToAdd.EndTime >= gap.EndTime)
                   )
                {
                    DateTime startTime = itemToAdd.StartTime >= gap.StartTime ? itemToAdd.StartTime : gap.StartTime;
                    DateTime endTime = itemToAdd.EndTime <= gap.EndTime ? itemToAdd.EndTime : gap.EndTime;

                    // Clone must return an ISchedulable, or the cast throws.
                    ISchedulable itemCopy = (ISchedulable)itemToAdd.Clone();
                    itemCopy.StartTime = startTime;
                    itemCopy.EndTime = endTime;
                    itemsToAdd.Add(itemCopy);

                    addedOK = true;
                }
            }
            foreach (ISchedulable item in itemsToAdd)
            {
                m_ScheduledItems.Add(item);
            }
            // Kept sorted by start so GetGaps can walk the list in order.
            m_ScheduledItems.Sort(CompareByStartDate);

            return addedOK;
        }

        private static int CompareByStartDate(ISchedulable x, ISchedulable y)
        {
            DateTime time1 = x.StartTime;
            DateTime time2 = y.StartTime;
            
            if (time1 < time2)
                return -1;
            else if (time1 > time2)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Free time is searched from midnight today up to the schedule end. Time before midnight
        /// never counts as free, so an item that started yesterday is clipped to begin at midnight.
        /// A pause of 1 ms or less between two items is not a gap.
        /// </summary>
        private List<Gap> GetGaps()
        {
            DateTime now = DateTime.Now;
            List<Gap> gaps = new List<Gap>();
            DateTime lastEndTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0).AddMilliseconds(-1);
            DateTime scheduleEnd = m_ScheduleEnd;
            foreach (ISchedulable item in m_ScheduledItems)
            {
                if (item.StartTime.Subtract(lastEndTime).TotalMilliseconds > 1)
                    gaps.Add(new Gap(lastEndTime.AddMilliseconds(1), item.StartTime.AddMilliseconds(-1)));
                lastEndTime = item.EndTime;
            }
            if (lastEndTime != scheduleEnd)
                gaps.Add(new Gap(lastEndTime.AddMilliseconds(1), scheduleEnd));
            return gaps;
        }

        public List<ISchedulable> ScheduledItems
        {
            get { return m_ScheduledItems; }
        }

        /// <summary>
        /// Start is inclusive and end exclusive; returns null when no item covers now.
        /// </summary>
        public ISchedulable CurrentItem
        {
            get
            {
                DateTime now = DateTime.Now;                
                ISchedulable current = null;
                foreach (ISchedulable item in m_ScheduledItems)
                {
                    if (item.StartTime <= now && item.EndTime > now)
                    {
                        current = item;
                        break;
                    }
                }

                return current;
            }
        }
        /// <summary>
        /// Looks past the supplied item, matched by reference, in start order and returns the first
        /// later item whose window contains now. Returns null if there is none or the supplied item
        /// is not in the list.
        /// </summary>
        public ISchedulable GetScheduledItemBelowSupplied(ISchedulable suppliedItem)
        {
            DateTime now = DateTime.Now;
            bool previousOneWasTheSupplied = false;
            ISchedulable nextItem = null;
            foreach (ISchedulable item in m_ScheduledItems)
            {
                if (suppliedItem == item) previousOneWasTheSupplied = true;
                else if (item.StartTime <= now && item.EndTime > now)
                {
                    if (previousOneWasTheSupplied)
                    {
                        nextItem = item; break;
                    }
                }
            }
            return nextItem;
        }
        
        public static Schedule Load(List<ISchedulable> scheduledItems, ISchedulable defaultItem)
        {
            DateTime now = DateTime.Now;
            // Defaults the end to the last millisecond of today.
            return Load(scheduledItems, defaultItem, new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999));

        }
        public static Schedule Load(List<ISchedulable> scheduledItems, ISchedulable defaultItem, DateTime scheduleEnd)
        {
            // Set before any Add, because GetGaps reads it.
            m_ScheduleEnd = scheduleEnd;

            Schedule schedule = new Schedule();
            List<ISchedulable> updatedScheduledItems = new List<ISchedulable>();
            foreach (ISchedulable si in scheduledItems)
            {
                // Changes the caller's items in place so that an end given to the second covers
                // that whole second: an item ending at 12:00:00 now ends at 12:00:00.999, so one
                // starting at 12:00:01 follows with no gap.
                si.EndTime = si.EndTime.AddMilliseconds(999);
                updatedScheduledItems.Add(si);
            }
            updatedScheduledItems.Sort(CompareByDeploymentTimeStartDateAndDuration);
            foreach (ISchedulable item in updatedScheduledItems)
            {
                // Items that are already over are dropped.
                if (item.EndTime > DateTime.Now)
                    schedule.Add(item);
            }

            // Added last, so it fills only the time no scheduled item took.
            if (defaultItem != null)
                schedule.Add(defaultItem);

            return schedule;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ISchedulable si in m_ScheduledItems)
            {
                sb.Append(si.ToString() + "\r\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Puts the newest deployment time first, then the earlier start date, then the shorter
        /// duration, so a tie between two same-day items goes to the shorter one.
        /// </summary>
        private static int CompareByDeploymentTimeStartDateAndDuration(ISchedulable x, ISchedulable y)
        {
            DateTime xStartTimeDateComponent = x.StartTime.Date;
            DateTime yStartTimeDateComponent = y.StartTime.Date;
            if (x.DeploymentTime < y.DeploymentTime)
                return 1;
            else if (x.DeploymentTime > y.DeploymentTime)
                return -1;
            else if (xStartTimeDateComponent < yStartTimeDateComponent)
                return -1;
            else if (xStartTimeDateComponent > yStartTimeDateComponent)
                return 1;
            else
            {
                int xSeconds = (int)x.EndTime.Subtract(x.StartTime).TotalSeconds;
                int ySeconds = (int)y.EndTime.Subtract(y.StartTime).TotalSeconds;
                if (xSeconds < ySeconds)
                    return -1;
                else if (xSeconds > ySeconds)
                    return 1;
                else
                    return 0;
            }
        }
    }
}
