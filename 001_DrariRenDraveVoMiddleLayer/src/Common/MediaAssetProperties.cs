using System;


namespace DrariRen.DraveVo.MiddleLayer.Common
{
	/// <summary>
	/// container class for additional properties of a media asset.
	/// </summary>
	public class MediaAssetProperties
	{
		/// <summary>
		/// Creates a new instance of the MediaAssetProperties.
		/// </summary>
		public MediaAssetProperties()
		{
		}

        /// <summary>
        /// All five values may be null; a null daySelection leaves DaySelection null rather than
        /// building an empty DaysOfWeek.
        /// </summary>
        public MediaAssetProperties(DateTime? validFrom, DateTime? validTo, DateTime? startTime, DateTime? endTime, int? daySelection)
		{
            this._ValidFrom = validFrom;
            this._ValidTo = validTo;
            this._StartTime = startTime;
            this._EndTime = endTime;

            // Only the raw int is taken here; how it maps to days is left to DaysOfWeek.
            if (daySelection.HasValue)
                _DaySelection = new DaysOfWeek(daySelection.Value);
		}
	
		/// <summary>
		/// stores the valid from datetime of the media asset.
		/// </summary>
		private DateTime? _ValidFrom = null;
        
		public DateTime? ValidFrom
		{
			get
			{
				return this._ValidFrom;
			}
			set
			{
				this._ValidFrom = value;
			}
		}

		/// <summary>
		/// stores teh valid to datetime of the media asset.
		/// </summary>
		private DateTime? _ValidTo = null;

        public DateTime? ValidTo
		{
			get
			{
				return this._ValidTo;
			}
			set
			{
				this._ValidTo = value;
			}
		}

        private DateTime? _StartTime = null;
        public DateTime? StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				this._StartTime = value;
			}
		}

		/// <summary>
		/// stores the end time.
		/// </summary>
		private DateTime? _EndTime = null;

        public DateTime? EndTime
		{
			get
			{
				return this._EndTime;
			}
			set
			{
				this._EndTime = value;
			}
		}

        /// <summary>
        /// Stays null unless set here or through the property, so callers must check before use.
        /// </summary>
        private DaysOfWeek _DaySelection;
        public DaysOfWeek DaySelection
		{
			get
			{
                return _DaySelection;
			}
			set
			{
                _DaySelection = value;
			}
		}
	}
}
