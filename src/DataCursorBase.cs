using System;
#if WIN_FORM
#endif

namespace DravoTec.NetIEClient
{
	internal abstract class DataCursorBase
	{
		protected double StepSize;
		protected Axis OwnerAxis;
		private IDataArray data;
		private double lastValue;
		private int index;
		private double current;
		private bool hasValues;
		private int length;

		protected abstract double ApplyStep (double value);

		public DataCursorBase (Axis axis, IDataArray values, int valueCount)
		{
			this.data = values;
			OwnerAxis = axis;
			this.length = valueCount;
			
			this.InitializeState ();
		}

		protected double FindNextValue (bool stepBack, double step, ref double position)
		{
			if (!this.hasValues)
			{
				return step;
			}

			int limit = this.length;
			if (this.index >= limit)
			{
				position = this.current;
				this.lastValue = this.current;
				return step;
			}

			double target = this.current;
			int offset = 0;
			position = this.current;
			this.current += step;
			double tolerance = step / 1E+06;
			bool reachedEnd = false;

			while (true)
			{
				double candidate = this.data[this.index + offset];
				if (!DataValues.IsHiddenValue (candidate))
				{
					target = candidate;
					if (target > this.current + tolerance)
					{
						if (offset != 0)
						{
							break;
						}
						while (target > this.current + tolerance)
						{
							this.current = this.ApplyStep (this.current);
						}
					}
				}
				offset++;
				if (this.index + offset >= limit)
				{
					reachedEnd = true;
					break;
				}
			}

			if (reachedEnd)
			{
				if (System.Math.Abs (target - this.current) > tolerance)
				{
					offset++;
				}
				else
				{
					this.index++;
				}
				this.current = target;
			}

			this.index += offset;
			this.lastValue = this.current;
			return stepBack ? offset - 1 : offset;
		}

		protected void InitializeState ()
		{
			this.index = 0;
			this.hasValues = this.data != null && this.data.HasData;
		}

		protected double SeekIndex (double value, double origin)
		{
			if (!this.hasValues)
			{
				return value;
			}

			this.index = (int)(value - origin);
			this.current = this.data[this.index];
			int limit = this.length;
			while (DataValues.IsHiddenValue (this.current))
			{
				this.index++;
				if (this.index >= limit)
				{
					this.hasValues = false;
					this.StepSize = 1.0;
					return OwnerAxis.Min;
				}
				this.current = this.data[this.index];
			}
			return this.current;
		}

		protected double ResolveValue (double value)
		{
			if (!this.hasValues)
			{
				return value;
			}
			return this.lastValue;
		}

		public bool HasRange ()
		{
			return this.hasValues;
		}
	}
}
