using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// An item that can be placed on a day's Schedule.
    /// </summary>
    public interface ISchedulable : ICloneable
    {
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        DateTime DeploymentTime { get; }
    }

    /// <summary>
    /// A free stretch of a Schedule.
    /// </summary>
    public class Gap
    {
        public Gap(DateTime start, DateTime end)
        {
            m_StartTime = start;
            m_EndTime = end;
        }

        public DateTime StartTime
        {
            get { return m_StartTime; }
        }

        public DateTime EndTime
        {
            get { return m_EndTime; }
        }

        private DateTime m_StartTime;
        private DateTime m_EndTime;
    }
}
