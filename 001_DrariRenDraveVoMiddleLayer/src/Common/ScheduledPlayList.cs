/*
 * Holds one playlist's schedule window (start, end and deployment times, plus an ID and a name),
 * built either from constructor arguments or by parsing the attributes and inner text of an XML
 * node. The XML path reads the ID, StartTime, EndTime, Duration, DeploymentTime and optional
 * Deployed attributes in that order. Date strings are parsed as day/month/year, with an optional
 * space-separated hour:minute:second part. The Duration property is derived from the end and start
 * times. The static comparer orders playlists by calendar start date first, then by deployment
 * time and duration, with the tie-break order chosen by whether the two windows overlap.
 */
namespace DrariRen.DraveVo.MiddleLayer.Common
{
	#region Using
	using System;
	using System.Xml;
	using log4net;
	#endregion

	public class ScheduledPlayList
	{
		private ScheduledPlayList()
		{
		}
		
		/// <summary>
		/// ID stays 0, DeploymentTime stays DateTime.MinValue and IsUpdate stays false on this
		/// path.
		/// </summary>
		public ScheduledPlayList(string playlistName, DateTime startTime, DateTime endTime)
		{
			this.m_PlayListName = playlistName;
			this.m_StartTime = startTime;
			this.m_EndTime = endTime;
		}

		public ScheduledPlayList(
			int ID,
			DateTime startTime,
			DateTime endTime,
			DateTime deploymentTime,
			string playlistName)
		{
			this.m_ID = ID;
			this.m_StartTime = startTime;
			this.m_EndTime = endTime;
			this.m_PlayListName = playlistName;
			this.m_DeploymentTime = deploymentTime;
		}
		
		/// <summary>
		/// Any parse failure propagates out of the constructor. A missing required attribute makes
		/// the Attributes indexer return null, so reading Value throws NullReferenceException.
		/// </summary>
		public ScheduledPlayList(
			XmlNode playListConfigurationNode)
		{
			Configure(playListConfigurationNode);
		}

		private void Configure(
			XmlNode playListConfigurationNode)
		{
			try
			{
				this.m_ID = Convert.ToInt32(playListConfigurationNode.Attributes["ID"].Value);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			try
			{
				// Start
				string[] Start = playListConfigurationNode.Attributes["StartTime"].Value.Split(' ');

				// -- Date
				string[] Date = Start[0].Split('/');
				// Fields are positional, day then month then year, so "5/3/..." means day 5 of
				// month 3. A part that is not an integer makes int.Parse throw FormatException.
				int dayS = int.Parse(Date[0]);
				int monthS = int.Parse(Date[1]);
				int yearS = int.Parse(Date[2]);

				// -- Time
				int hourS = 0;
				int minuteS = 0;
				int secondS = 0;

				// With no time part the value is midnight of that date. A time part needs all
				// three colon-separated fields or Time[2] throws IndexOutOfRangeException.
				if (Start.Length == 2)
				{
					string[] Time = Start[1].Split(':');
					hourS = int.Parse(Time[0]);
					minuteS = int.Parse(Time[1]);
					secondS = int.Parse(Time[2]);
				}

				// -- StartDate
				this.m_StartTime = new DateTime(yearS, monthS, dayS, hourS, minuteS, secondS);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			try
			{
				// End
				string[] End = playListConfigurationNode.Attributes["EndTime"].Value.Split(' ');

				// -- Date
				string[] Date = End[0].Split('/');
				int dayE = int.Parse(Date[0]);
				int monthE = int.Parse(Date[1]);
				int yearE = int.Parse(Date[2]);

				// Time
				int hourE = 0;
				int minuteE = 0;
				int secondE = 0;

				// The same day/month/year rules and optional three-field time part apply as for
				// StartTime.
				if (End.Length == 2)
				{
					string[] Time = End[1].Split(':');
					hourE = int.Parse(Time[0]);
					minuteE = int.Parse(Time[1]);
					secondE = int.Parse(Time[2]);
				}

				// -- EndDate
				this.m_EndTime = new DateTime(yearE, monthE, dayE, hourE, minuteE, secondE);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			try
			{
				// Duration
				this.m_Duration = Convert.ToInt32(playListConfigurationNode.Attributes["Duration"].Value);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			try
			{
				// Deployment
				string[] DeploymentTime = playListConfigurationNode.Attributes["DeploymentTime"].Value.Split(' ');

				// -- Date
				string[] Date = DeploymentTime[0].Split('/');
				int dayS = int.Parse(Date[0]);
				int monthS = int.Parse(Date[1]);
				int yearS = int.Parse(Date[2]);

				// -- Time
				int hourS = 0;
				int minuteS = 0;
				int secondS = 0;

				// The same rules as the start and end times apply here.
				if (DeploymentTime.Length == 2)
				{
					string[] Time = DeploymentTime[1].Split(':');
					hourS = int.Parse(Time[0]);
					minuteS = int.Parse(Time[1]);
					secondS = int.Parse(Time[2]);
				}

				// -- DeploymentDate
				this.m_DeploymentTime = new DateTime(yearS, monthS, dayS, hourS, minuteS, secondS);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			try
			{
				// A missing Deployed attribute counts as an update. Deployed "0" gives true, any
				// other integer gives false, and non-numeric text throws.
				if( playListConfigurationNode.Attributes["Deployed"] != null ) {
					int deployed = Convert.ToInt32( playListConfigurationNode.Attributes["Deployed"].Value );
					this.m_IsUpdate = deployed == 0;
				} else {
					this.m_IsUpdate = true;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			// Text (PlayListName)
			this.m_PlayListName = playListConfigurationNode.InnerText;
		}
		
		// ID
		public int ID
		{
			get { return this.m_ID; }
		}

		// StartTime
		public DateTime StartTime
		{
			get { return this.m_StartTime; }
			set { this.m_StartTime = value; }
		}

		// EndTime
		public DateTime EndTime
		{
			get { return this.m_EndTime; }
			set { this.m_EndTime = value; }
		}

		// DeploymentTime
		public DateTime DeploymentTime
		{
			get { return this.m_DeploymentTime; }
			set { this.m_DeploymentTime = value; }
		}

		// Duration
		public int Duration
		{
			get {
				// The cast truncates toward zero, so 90.5 minutes becomes 90. The result is
				// negative when EndTime precedes StartTime.
				return (int) this.m_EndTime.Subtract(this.m_StartTime).TotalMinutes;
			}
		}

		// IsUpdate
		public bool IsUpdate
		{
			get { return this.m_IsUpdate; }
		}
		
		// PlayListName
		public string PlayListName
		{
			get { return this.m_PlayListName; }
		}
		
		// Compare by StartTime and Duration
		public static int CompareByStartDateAndDuration(
			ScheduledPlayList x, ScheduledPlayList y
			)
		{
			// Playlists on different dates are ordered by their start date.
			DateTime xStartDate = x.StartTime.Date;
			DateTime yStartDate = y.StartTime.Date;

			// Only the date part is compared here, so a playlist on a later day sorts after one on
			// an earlier day whatever their times of day.
			if (xStartDate < yStartDate) return -1;
			if (xStartDate > yStartDate) return 1;

			// The windows overlap when either one starts inside the other.
			if (((y.StartTime >= x.StartTime) && (y.StartTime <= x.EndTime)) ||
				((x.StartTime >= y.StartTime) && (x.StartTime <= y.EndTime)) ||
				((y.EndTime >= x.StartTime) && (y.EndTime <= x.EndTime)) ||
				((x.StartTime == y.StartTime) && (x.EndTime == y.EndTime)))
			{
				// For overlapping windows, the later deployment sorts first, and shorter duration
				// only breaks ties. For example, with both at 10:00–11:00 and x deployed after y,
				// the method returns -1, so x comes first.
				if (x.DeploymentTime < y.DeploymentTime) return 1;
				if (x.DeploymentTime > y.DeploymentTime) return -1;

				if (x.Duration < y.Duration) return -1;
				if (x.Duration > y.Duration) return 1;
				return 0;
			}
			else
			{
				// For disjoint same-day windows, start time is not a key: the shorter window sorts
				// first, and only equal durations fall back to later-deployment-first. For
				// example, 09:00–09:30 (30) sorts before 12:00–14:00 (120).
				if (x.Duration < y.Duration) return -1;
				if (x.Duration > y.Duration) return 1;
				if (x.DeploymentTime < y.DeploymentTime) return 1;
				if (x.DeploymentTime > y.DeploymentTime) return -1;
				return 0;
			}
		}

		#region Variable Declarations
		private static readonly ILog log = LogManager.GetLogger( typeof( PlayerConfiguration ) );
		
		private int m_ID;
		private DateTime m_StartTime;
		private DateTime m_EndTime;
		private int m_Duration;
		private string m_PlayListName;
		private DateTime m_DeploymentTime;
		private bool m_IsUpdate;
		#endregion
	}
}
