using System;
#if WIN_FORM
#endif

namespace DravoTec.NetIEClient
{
	internal class TickCalculator : DataCursorBase, IScaleCalculator
	{
		public TickCalculator (Axis axis, IDataArray values, int valueCount) : base(axis, values, valueCount)
		{

		}

		public virtual void CalculateRange (ref double min, ref double max)
		{
			bool forceZero = !((this.OwnerAxis.Style & AxisStyles.ForceZero) == 0);
			double logBase = this.OwnerAxis.LogBase;
			if (logBase != 0.0)
			{
				if (forceZero)
				{
					min = 0.0;
				}
				else
				{
					min = System.Math.Pow (logBase, GeometryMath.RoundDown (this.OwnerAxis.ToLogScale (min)));
				}
				max = System.Math.Pow (logBase, GeometryMath.RoundUp (this.OwnerAxis.ToLogScale (max)));
				return;
			}

			if (forceZero)
			{
				if (min > 0.0)
				{
					min = 0.0;
				}
				if (max < 0.0)
				{
					max = 0.0;
				}
			}

			double range = System.Math.Abs (max - min);
			if (range == 0.0)
			{
				return;
			}

			int exponent = (int)GeometryMath.RoundDown (System.Math.Log10 (range));
			double roundedMin = min;
			double roundedMax = max;
			do
			{
				double unit = System.Math.Pow (10.0, (double)exponent);
				roundedMax = GeometryMath.RoundUp (max / unit) * unit;
				if (!forceZero)
				{
					roundedMin = GeometryMath.RoundDown (min / unit) * unit;
				}
				exponent--;
			} while (System.Math.Abs (roundedMax - roundedMin) > 1.1 * range);

			min = roundedMin;
			max = roundedMax;
		}

		public virtual void ComputeBounds (double range, ref double max, ref double minorStep)
		{
			AxisFormat format = this.OwnerAxis.LabelsFormat.Format;
			int decimals = this.AdjustDecimals (format, this.OwnerAxis.LabelsFormat.Decimals);

			int exponent = (int)GeometryMath.RoundDown (System.Math.Log10 (range) - 0.5);
			double unit = System.Math.Pow (10.0, (double)exponent);
			double scale = System.Math.Pow (10.0, (double)decimals);
			double roundedMax = GeometryMath.RoundUp (max / unit) * unit;

			if (roundedMax - max > 0.1 * range)
			{
				unit /= 10.0;
				if (unit > System.Math.Pow (10.0, (double)(-decimals)))
				{
					roundedMax = GeometryMath.RoundUp (max / unit) * unit;
				}
			}

			if ((this.OwnerAxis.Style & AxisStyles.AutoMinorStep) == 0)
			{
				minorStep = 0.0;
			}
			else if (roundedMax >= 2.0 * max)
			{
				minorStep = roundedMax / 10.0;
			}
			else
			{
				int digit = (int)GeometryMath.RoundDown (roundedMax / unit);
				if (digit == 1)
				{
					digit = 10;
					unit /= 10.0;
				}

				if (digit <= 5)
				{
					minorStep = 1.0;
				}
				else if (digit == 6 || digit == 8 || digit == 10)
				{
					minorStep = 2.0;
				}
				else if (digit == 7)
				{
					minorStep = 7.0;
				}
				else if (digit == 9)
				{
					minorStep = 3.0;
				}
				minorStep = minorStep * unit;
			}

			if ((this.OwnerAxis.Style & AxisStyles.AllowHalf) != 0 && roundedMax >= max * 2.0 && roundedMax > 2.0 / scale)
			{
				roundedMax /= 2.0;
			}

			max = GeometryMath.RoundUp (roundedMax * scale) / scale;
			minorStep = GeometryMath.RoundUp (minorStep * scale) / scale;
		}

		public virtual double ComputeStep (double value, double origin, double step, ref bool adjusted)
		{
			this.InitializeState ();
			this.StepSize = System.Math.Abs (step);
			value = this.SeekIndex (value, origin);
			if ((this.OwnerAxis.Style & AxisStyles.AutoFirstLabel) != 0)
			{
				if (this.OwnerAxis.LogBase != 0.0)
				{
					this.StepSize *= System.Math.Pow (this.OwnerAxis.LogBase, value - origin);
				}
				else
				{
					double first = System.Math.Ceiling (value / this.StepSize) * this.StepSize;
					return this.FindNextValue (true, first - value, ref first);
				}
			}
			return 0.0;
		}

		public virtual double ComputeLabelOffset (double value, double origin, out bool hasRange, out bool showLabel, ref double position)
		{
			showLabel = true;
			hasRange = this.HasRange ();
			value = this.ResolveValue (value);
			double logBase = this.OwnerAxis.LogBase;
			if (logBase != 0.0)
			{
				if (value + this.StepSize > this.StepSize * logBase + this.StepSize / logBase)
				{
					this.StepSize *= logBase;
					showLabel = true;
				}
				else
				{
					showLabel = value == this.StepSize || (this.OwnerAxis.Style & AxisStyles.ShowIntermediateLogLabels) != 0;
				}
			}
			else
			{
				showLabel = true;
			}
			return this.FindNextValue (false, this.StepSize, ref position);
		}

		protected override double ApplyStep (double value)
		{
			return value + this.StepSize;
		}

		public virtual string FormatValue (double value, ValueFormat format)
		{
			return format.FormatNumber (value);
		}

		private int AdjustDecimals(AxisFormat format, int decimals)
		{
			if (format == AxisFormat.Percentage)
			{
				decimals += 2;
			}
			else if (format == AxisFormat.Scientific)
			{
				double val = Math.Max(Math.Abs(this.OwnerAxis.Min), Math.Abs(this.OwnerAxis.Max));
				int value = (int)(Math.Ceiling(Math.Log10(val)) - 1.0);
				decimals -= value;
			}
			return decimals;
		}
	}
}
