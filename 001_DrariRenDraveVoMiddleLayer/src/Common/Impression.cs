using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Record of one asset being shown between a start and an end time.
    /// </summary>
    public class Impression
    {
        private MediaAsset m_Asset;
        private DateTime m_Start;
        private DateTime m_End;

        private Impression()
        { }

        /// <summary>
        /// Constructor. Creates a new instance of Impression.
        /// </summary>
        /// <param name="asset">The asset for which the impression should apply. (should not be null)</param>
        /// <param name="start">The start time for the impression.</param>
        /// <param name="end">The end time for the impression.</param>
        public Impression(MediaAsset asset, DateTime start, DateTime end)
        {
            this.m_Asset = asset;

            this.m_Start = start;
            this.m_End = end;
        }

        public MediaAsset Asset
        {
            get { return this.m_Asset; }
        }

        public DateTime Start
        {
            get { return this.m_Start; }
        }

        public DateTime End
        {
            get { return this.m_End; }
        }

        public int Duration
        {
            get
            {
                // Whole seconds, truncated; negative when end is before start.
                return (int)this.m_End.Subtract(this.m_Start).TotalSeconds;
            }
        }

        /// <summary>
        /// Saves the current impression. Always reports success.
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            return true;
        }
    }
}
