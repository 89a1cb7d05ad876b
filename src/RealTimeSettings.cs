namespace DravoTec.NetIEClient
{
	using System;
	using Internal;
	using Adornments;

	/// <summary>
	/// The RealTimeSettings class handles a run-time addition 
	/// (and wrapping) data for real time charting.
	/// </summary>
	public class RealTimeSettings : IPersistable
	{
		private IDataEx data;
		private IDataAmbient ambient;
		private Line loopmarker;
		private int buffersize;
		private RealTimeMode mode;
		private int	bufferhead,
			addedpoints,
			dataoffset,
			labeloffset;
		private ExportOptions flags;
		private int	xoffset;

		/// <summary>
		/// Creates a new instance of RealTimeSettings
		/// </summary>
		public RealTimeSettings()
		{
		}

		internal RealTimeSettings(DataValues data)
		{
			Bind(data);
		}

		internal void Bind(DataValues data)
		{
			this.data = data;
			this.ambient = data.Ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase p)
		{
			// The order of these keys is the same for reading and writing, so the saved buffer
			// state comes back in one piece.
			p.Serialize("BufferSize", ref buffersize, 0);
			p.Serialize("BufferHead", ref bufferhead, 0);
			p.Serialize("AddedPoints", ref addedpoints, 0);
			p.Serialize("DataOffset", ref dataoffset, 0);
			p.Serialize("LabelOffset", ref labeloffset, 0);
			mode = (RealTimeMode)p.Serialize("Mode", (Enum)mode, (Enum)RealTimeMode.Scroll);
			this.flags = (ExportOptions)p.Serialize("Flags", (Enum)this.flags, (Enum)ExportOptions.Flag0);
			loopmarker = (Line)p.Serialize("LoopMarker", loopmarker,	
				"Line", ObjFlags.Na);
		}

		/// <summary>
		/// Resets the buffer head and the offsets and clears the
		/// buffer-full state, except for the resize made by a pending
		/// BeginAddData. If points were being removed while the
		/// buffer was not full, the data is shifted by the pending count.
		/// </summary>
		internal void ResetState()
		{
			// Flag2 marks a removal in progress and Flag3 a full buffer; only a removal into a
			// buffer that is not full shifts the data by the pending count.
			if ((flags & ExportOptions.Flag2) != 0 &&
				(flags & ExportOptions.Flag3) == 0)
			{
				data.ShiftData(addedpoints);
			}

			// The resize made by BeginAddData keeps the head and the full state it has set.
			if (AddingValues)
				return;

			bufferhead = 0;
			labeloffset = dataoffset = 0;

			// Clearing Flag3 makes the buffer count as not full until the next BeginAddData
			// overflows it again.
			flags &= ~ExportOptions.Flag3;
		}

		/// <summary>
		/// Returns the physical index of an element of the buffer.
		/// If <paramref name="logindex">logindex</paramref>==<b>true</b>, 
		/// <paramref name="index">index</paramref> is returned unchanged;
		/// otherwise it is offset by the buffer head and wrapped
		/// around the buffer size.
		/// </summary>
		/// <param name="index">The index in the chart</param>
		/// <param name="logindex">if true, <paramref name="index">index</paramref> is returned as it is.</param>
		/// <returns>The physical index of the point in
		/// the data buffer</returns>
		internal int ResolveIndex(int index, bool logindex)
		{
			if (logindex)
				return index;

			// Requires a nonzero buffersize; with buffersize 5 and bufferhead 3, index 4 maps to
			// 2.
			return (index + bufferhead) % buffersize;
		}

		/// <summary>
		/// Maps an index in the chart to the physical index of the
		/// point in the data buffer, taking the pending addition or
		/// removal of points into account.
		/// </summary>
		/// <param name="index">The index in the chart</param>
		/// <returns>The physical index of the point in
		/// the data buffer</returns>
		internal int MapIndex(int index)
		{
			// With no buffer, the index is offset by the point count captured at BeginAddData.
			if (buffersize == 0)
				return index + xoffset;

			bool buffull = (flags & ExportOptions.Flag3) != 0;
			int pysIndex;
			// Folds the chart index into the buffer, so with buffersize 5 an index of 7 is treated
			// as 2.
			index %= buffersize;

			// Added points follow the points there were at BeginAddData, in the order they are
			// written: with 3 points, index 0 maps to 3; a full buffer wraps back to the head.
			if ((flags & ExportOptions.Flag1) != 0)
			{
				// Adding points
				pysIndex = xoffset + index;
			}
			else if ((flags & ExportOptions.Flag2) != 0 && buffull)
			{
				// Removing points from a full buffer: they take the slots before the head, in order
				pysIndex = buffersize - addedpoints + index;
				// Guards a negative result before ResolveIndex, whose modulo would leave it
				// negative.
				if (pysIndex < 0)
					pysIndex += buffersize;
			}
			else
			{
				pysIndex = index;
			}

			return ResolveIndex(pysIndex, false);
		}

		/// <summary>
		/// Gets a value indicating whether points are currently being 
		/// added or removed.
		/// </summary>
		/// <value>
		/// If True, points are being added or removed.
		/// </value>
		internal bool AddingValues
		{
			get
			{
				return (flags & (ExportOptions.Flag1 | ExportOptions.Flag2)) !=0;
			}
		}

		/// <summary>
		/// Gets a value that represents the buffer head 
		/// (the first point being drawn). 
		/// </summary>
		/// <value>The buffer head 
		/// (the first point being drawn)</value>
		internal int BufferHead
		{
			get
			{
				return bufferhead;
			}
		}

		/// <summary>
		/// Gets a value that represents the position of the
		/// first point being drawn on screen. 
		/// </summary>
		/// <value>The position of the first point being drawn 
		/// on screen</value>
		internal int DataOffset
		{
			get
			{
				return dataoffset;
			}
		}

		/// <summary>
		/// Gets a value that represents the position of the
		/// section labels on screen. 
		/// </summary>
		/// <value>The position of the section 
		/// labels on screen</value>
		internal int LabelOffset
		{
			get
			{
				return labeloffset;
			}
		}

		private void InitFlags(RepaintFlags rperFlags)
		{
			if (ambient != null)
				ambient.Repaint(rperFlags);
		}

		#region properties
		/// <summary>
		/// Returns or sets a number of points that must fit into the
		/// buffer. Limits the number of points that can be displayed 
		/// on the Chart at a time.
		/// </summary>
		/// <value>Sets the value of how much points the data buffer will hold</value>
		public int BufferSize
		{
			get
			{
				return buffersize;
			}
			set
			{
				buffersize = value;
				int series = data.Series;
				int oldpoints = data.Points;
				data.SuspendUpdate();
				data.Clear();
				data.Series = series;
				data.Points = Math.Min(oldpoints, buffersize);
				data.ResumeUpdate();
				InitFlags(RepaintFlags.Invalidate | RepaintFlags.Marker1D | 
					RepaintFlags.Calculate);
			}
		}

		/// <summary>
		/// Returns or sets a value that determines how the new 
		/// points are added into data buffer
		/// </summary>
		/// <value>Sets the real time function, either 
		/// Loop or Scroll</value>
		public RealTimeMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
				InitFlags(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets a reference to this Chart's
		/// <see cref="DravoTec.NetIEClient.Adornments.Line">Line</see> object. Represents the loop marker
		/// in loop mode that indicates to the chart where the 
		/// loop begins.
		/// </summary>
		/// <value>Represents the loop marker in loop mode that 
		/// indicates to the chart where the loop begins</value>
		public Line LoopMarker
		{
			get
			{
				if (loopmarker == null)
				{
					loopmarker = new Line(ambient, 
						ElementColor.Back);
				}
				return loopmarker;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the buffer is full or not.
		/// </summary>
		/// <value>
		/// If <b>True</b>, the buffer is full. 
		/// </value>
		public bool IsBufferFull
		{
			get
			{
				return (flags & ExportOptions.Flag3) != 0;
			}
		}


		/// <summary>
		/// Returns or sets a value that determines whether the
		/// real time area is scrolled with the fast repaint method.
		/// </summary>
		/// <value>
		/// If <b>True</b> the real time area will be repainted
		/// with the faster method
		/// </value>
		public bool FastScroll
		{
			get
			{
				return (flags & ExportOptions.Flag4)!=0;
			}
			set
			{
				if (value)
					flags |= ExportOptions.Flag4;
				else
					flags &= ~ExportOptions.Flag4;

				InitFlags(RepaintFlags.Invalidate | RepaintFlags.Scroll);	
			}
		}
		#endregion properties

		#region methods

		/// <summary>
		/// Starts adding or removing points. Must be followed by a 
		/// call to <see cref="EndAddData" />.
		/// </summary>
		/// <param name="points">This is the new amount of points that will be added
		/// to the total data amount, with this shift!</param>
		/// <param name="action">Whether points are added or removed</param>
		public void BeginAddData(int points, RealTimeAction action)
		{
			// Flag1 or Flag2 still set means a BeginAddData has not been closed by EndAddData.
			if ((flags &(ExportOptions.Flag1
				| ExportOptions.Flag2))!=0)
				throw new InvalidOperationException(
					"BeginAddData and EndAddData must be called in pairs");

			flags |= (action == RealTimeAction.Append)
				? ExportOptions.Flag1
				: ExportOptions.Flag2;
			
			/*
			 * whatever action you are doing, the offset for values added or
			 * removed is the same as the current point count
			 * */
			xoffset = data.Points;

			addedpoints = points;

			/*
			 * added points is the new point count
			 * */
			points += xoffset;

			// Once the total passes the buffer size, the count is clamped and the buffer is marked
			// full, which makes EndAddData move the head.
			if (buffersize != 0 && points > buffersize)
			{
				flags |= ExportOptions.Flag3;
				points = buffersize;
			}

			data.Points = points;
			// Updates stay suspended until EndAddData calls ResumeUpdate.
			data.SuspendUpdate();
		}

		/// <summary>
		/// Finishes adding or removing the points announced with
		/// <see cref="BeginAddData" /> and updates the chart.
		/// </summary>
		/// <param name="scrollLabels">If true, the labels are scrolled together with the data</param>
		/// <param name="scrollToEnd">If true, the axis is scrolled to the last point</param>
		public void EndAddData(bool scrollLabels, bool scrollToEnd)
		{
			if ((flags & (ExportOptions.Flag1 | ExportOptions.Flag2)) == 0)
				throw new InvalidOperationException(
					"BeginAddData and EndAddData must be called in pairs");

			bool buffull = (flags & ExportOptions.Flag3) != 0;
			bool add = (flags & ExportOptions.Flag1) != 0;
			int pysBufferHead = bufferhead;

			if (buffull)
			{
				// On a full buffer the head moves forward past the added points and back for removed
				// ones: with size 10, head 8 and 4 added, the head becomes 2; with size 5, 3 points
				// and 3 added, it becomes 1.
				if (add)
					bufferhead = (pysBufferHead + xoffset + addedpoints) % buffersize;
				else
					bufferhead = (pysBufferHead + buffersize - addedpoints) % buffersize;
			}

			bool invalidatePoint = true;
			Axis axisX = ambient.GlobalAttributes.axisX;

			if (axisX.ScrollSize != 0 || buffull)
			{
				invalidatePoint = false;

				if (mode == RealTimeMode.Loop)
				{
					/*
					 * LOOP MODE
					 * */
					int markerSize = 0;
					// The repaint width grows by the loop marker's width, or by one pixel with no
					// marker, so the marker drawn at the loop point is erased too.
					if ((ambient.GlobalAttributes.typeProp & GalleryProp.Marker) != 0)
					{
						markerSize = ambient.GlobalAttributes.markerSize;
						if (loopmarker != null)
							markerSize += loopmarker.Width;
						else
							markerSize++;
					}

					// Adding repaints from the old head, where the new values were written;
					// removing repaints from the new head.
					int pt = add ? pysBufferHead : bufferhead;
					for (int i = 0; i < addedpoints; ++i)
					{
						ambient.InvalidatePoint(pt, ambient.GlobalAttributes.typeProp, true, 
							scrollLabels, markerSize);
						++pt;
						if (buffersize != 0)
							pt %= buffersize;
					}
				}
				else if (buffull)
				{
					/*
					 * SCROLL MODE
					 * */
					dataoffset += addedpoints;
					ambient.ScrollPlotArea(add ? addedpoints : -addedpoints, scrollLabels, false);

					if (scrollLabels)
						labeloffset = dataoffset;

					if (scrollToEnd)
						axisX.ScrollPosition = add ? axisX.ScrollSize : 0;
				}
				else if (scrollToEnd)
				{
					// While the buffer is not yet full, the scroll size does not include the new
					// points yet, so they are added to reach the last point.
					axisX.ScrollPosition = add ? axisX.ScrollSize + addedpoints : 0;
					invalidatePoint = true;
				}
			}

			//turn off the flags we are handling here
			flags &= ~(ExportOptions.Flag1 
				| ExportOptions.Flag2);
			// The pending count is cleared before ResumeUpdate so a later ResetState does not
			// shift data a second time.
			addedpoints = 0;
			data.ResumeUpdate();

			if (invalidatePoint)
				InitFlags(RepaintFlags.Invalidate | RepaintFlags.Marker2D);
			else
				InitFlags(RepaintFlags.None);
		}

		#endregion methods
	}
}
