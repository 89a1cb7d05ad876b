namespace DravoTec.NetIEClient
{
	using System;
	using System.ComponentModel;
	using Internal;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("Data")]
    public class RandomData : IPersistable
	{
		private DataValues data;
		private RandomDataStyles style;

        /// <summary>
        /// This constructor leaves data null; Bind must be called before any member that reads
        /// data.
        /// </summary>
        public RandomData()
        {
        }

		internal RandomData(DataValues data)
		{
			this.data = data;
		}

        private bool DesignMode
        {
            get
            { return data.Ambient.DesignMode; }
        }

        public void Update()
        {
            Update(0, 0, RandomFlags.Invalidate);
        }

        private void Update(int shiftSeries, int shiftPoints, RandomFlags flags)
        {
            // While the Disabled style is set, no random range is scheduled, so size changes made
            // through Series, Points or Reset are dropped.
            if ((style & RandomDataStyles.Disabled) != 0)
                return;
            data.ScheduleRandomRange(shiftSeries, shiftPoints, flags);
        }

        internal void Bind(DataValues dv)
        {
            data = dv;
        }


		/// <summary>
		/// Returns a string that describes the current object.
		/// </summary>
		/// <returns>A string that represents the current object. </returns>
		public override string ToString()
		{
			return "Data Settings";
		}
	
		#region properties

		/// <summary>
		/// Gets or sets the path of the file from which the
		/// point data is loaded.
		/// </summary>
		/// <value>A string value that represents the path to a file 
		/// that contains random data</value>
		[Browsable(false)]
		[DefaultValue(null)]
		[NotifyParentPropertyAttribute(true)]
		public string File
		{
			get
			{
                return data.RandomDataFile;
			}

			set
			{
                data.RandomDataFile = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of series that the chart must contain.
		/// The default is 3.
		/// </summary>
		/// <value>An integer value representing
		/// the number of series to display</value>
		[DefaultValue(3)]
		[NotifyParentPropertyAttribute(true)]
		[SfxDescription("Data.Series")]
		public int Series
		{
			get
			{
				return data.Series;
			}
			set
			{
                // The new value goes to the scheduler as the series shift, with no point shift;
                // the getter reads it back only once the scheduled range is applied.
                Update(value, 0, RandomFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets the number of points that each series
		/// must contain. The default is 10.
		/// </summary>
		/// <value>An integer value representing the number of 
		/// points that each series must contain</value>
		[DefaultValue(10)]
		[NotifyParentPropertyAttribute(true)]
		[SfxDescription("Data.Points")]
		public int Points
		{
			get
			{
				return data.Points;
			}
			set
			{
                // Schedules the new point count with no series shift.
                Update(0, value, RandomFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets the styles that control how the random data
		/// is generated.
		/// </summary>
		/// <value>A <see cref="RandomDataStyles"/> value</value>
		[DefaultValue(RandomDataStyles.None)]
		[NotifyParentPropertyAttribute(true)]
		[Browsable(false)]
		public RandomDataStyles Style
		{
			get
			{
				return style;
			}

			set
			{
				RandomDataStyles oldstyle = style;
				style = value;
				// The XOR holds exactly the bits that changed; when Disabled alone was toggled, no
				// update is scheduled, otherwise any change, including no change at all, schedules
				// one.
				if ((style^oldstyle) != RandomDataStyles.Disabled)
					Update(0, 0, RandomFlags.Invalidate);
			}
		}

		/// <summary>
		/// Returns or sets a value that is used to fit a large number of 
		/// data points into a limited space.
		/// </summary>
		/// <value>A double value representing the amount of points
		/// to compact in one</value>
		[DefaultValue(0d)]
		[NotifyParentPropertyAttribute(true)]
		[SfxDescription("Data.CompactedBy")]
		public double CompactedBy
		{
			get
			{
				return data.CompactedBy;
			}
			set
			{
				data.CompactedBy = value;
			}
		}
		#endregion properties
		/// <summary>
		/// Resets the properties of a <see cref="DravoTec.NetIEClient.RandomData" /> to their default values.
		/// </summary>
		public void Reset()
		{
			// The style is cleared first, so Update is not blocked by a Disabled style when the 3
			// series and 10 point defaults are scheduled.
			style = RandomDataStyles.None;
			Update(3, 10, RandomFlags.Invalidate);
		}

        void IPersistable.Serialize(bool saving, IPersistBase p)
        {
            // Only the style is persisted; file, sizes and CompactedBy are not written here.
            style = (RandomDataStyles) p.Serialize("RandomDataStyles", (Enum) style, (Enum) RandomDataStyles.None);
        }
    }
}
