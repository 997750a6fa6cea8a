/*
 * Checks that a Schedule built from one timed layout and a default layout fills the gap before it,
 * and checks how two scheduled playlists with nested time windows are ordered.
 */
using System;
using System.Collections.Generic;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    public class ScheduleTests
    {
        [Fact]
        public void DefaultLayoutFillsTheGapsAroundScheduledLayouts()
        {
            DateTime today = DateTime.Today;
            // Start is the current second of today but never midnight itself, so there is always a
            // gap before it for the default layout to fill.
            DateTime start = today.AddSeconds(Math.Max(1, (int)(DateTime.Now - today).TotalSeconds));
            ConfiguredLayout morning = new ConfiguredLayout(1, "Morning", start, start.AddMinutes(1), false, today);
            ConfiguredLayout defaultLayout = new ConfiguredLayout(0, "Default", DateTime.MinValue, DateTime.MaxValue, true, today);

            Schedule schedule = Schedule.Load(new List<ISchedulable> { morning }, defaultLayout);

            Assert.Equal("Default", ((ConfiguredLayout)schedule.ScheduledItems[0]).Name);
            Assert.Equal(today, schedule.ScheduledItems[0].StartTime);
            // The default runs from midnight to one millisecond before the timed layout starts.
            Assert.Equal(start.AddMilliseconds(-1), schedule.ScheduledItems[0].EndTime);
            Assert.Equal("Morning", ((ConfiguredLayout)schedule.ScheduledItems[1]).Name);
        }

        [Fact]
        public void PlayListsCompareEitherWayRoundWhenOneWindowHoldsTheOther()
        {
            DateTime day = new DateTime(2030, 3, 5);
            // Outer was deployed one day before the day and inner two days before, so outer is the
            // later deployment.
            ScheduledPlayList outer = new ScheduledPlayList(1, day.AddHours(9), day.AddHours(12), day.AddDays(-1), "outer.xml");
            ScheduledPlayList inner = new ScheduledPlayList(2, day.AddHours(10), day.AddHours(11), day.AddDays(-2), "inner.xml");

            // the later deployment comes first, whichever is passed first
            Assert.Equal(-1, ScheduledPlayList.CompareByStartDateAndDuration(outer, inner));
            Assert.Equal(1, ScheduledPlayList.CompareByStartDateAndDuration(inner, outer));
        }
    }
}
