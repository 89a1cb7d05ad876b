/*
 * Works out tick steps, the first label position and the label text for a date axis whose values
 * are converted with DateConverter, with steps counted in days (30 per month, 365 per year).
 * ComputeBounds rounds a raw step to a whole number of years or to a row of stepTable. ComputeStep
 * then sorts that step into yearly, quarterly, monthly, semi-monthly, weekly or plain spacing,
 * picks label formats and moves the first label to a calendar boundary. ApplyStep advances from
 * one label to the next by that spacing, and FormatValue formats each label. ApplyStep and
 * FormatValue read the flags and formats that ComputeStep sets, so ComputeStep must run before
 * them.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    internal class DateAxisLabeler : DataCursorBase, IScaleCalculator
    {
        /// <summary>
        /// ComputeStep clears and sets these flags on each call. quarterly is only set together
        /// with monthly, and snapToMonthEnd is only set when AutoFirstLabel is on.
        /// </summary>
        bool snapToMonthEnd, monthly, yearly, semiMonthly, weekly, quarterly;
        /// <summary>
        /// Holds the year of the last monthly label that got the year suffix. ComputeStep resets it
        /// to -1, so the first monthly label after that always shows its year.
        /// </summary>
        int lastYear;
        /// <summary>
        /// A null format makes FormatValue fall back to plain number formatting.
        /// </summary>
        string format, yearFormat;

        public DateAxisLabeler(Axis axis, IDataArray data, int index)
            : base(axis, data, index)
        {
        }

        public void CalculateRange(ref double min, ref double max)
        {
        }

        public void ComputeBounds(double value, ref double step, ref double minorStep)
        {
            // Steps over a year are rounded up to whole years. For example, 800 becomes 3 years:
            // step 1095 and minor step ceil(3/10)*365 = 365.
            if (step > 365)
            {
                double years = Math.Ceiling(step / 365.0);
                step = years * 365;
                minorStep = Math.Ceiling(years / 10.0) * 365;
                return;
            }

            double tableStep = 0;
            double tableMinorStep = 0;
            AxisFormat axisFormat = OwnerAxis.LabelsFormat.Format;
            // A format other than Time or DateTime with a step below one day is forced to 1.
            // tableStep stays 0, so the minor step also becomes 1.
            if (axisFormat != AxisFormat.Time && axisFormat != AxisFormat.DateTime && step < 1)
            {
                step = 1;
            }
            else
            {
                int count = stepTable.GetUpperBound(0) + 1;
                // Rows are ordered by falling threshold, and the first row whose threshold the
                // step exceeds is used. For example, step 40 skips 180, 90 and 60 and matches 30,
                // which gives step 60 and minor step 15.
                for (int k = 0; k < count; k++)
                {
                    if (step > stepTable[k, 0])
                    {
                        tableStep = stepTable[k, 1];
                        tableMinorStep = stepTable[k, 2];
                        break;
                    }
                }
            }

            // No row matched because the step is at or below the smallest threshold, so the step
            // is kept and the minor step equals it.
            if (tableStep == 0)
            {
                minorStep = step;
                return;
            }

            step = tableStep;
            // The table's minor step is used only when the axis has AutoMinorStep. Otherwise the
            // minor step is 0.
            if ((OwnerAxis.Style & AxisStyles.AutoMinorStep) == 0)
                minorStep = 0;
            else
                minorStep = tableMinorStep;
        }

        public double ComputeStep(double value, double min, double step, ref bool setFormat)
        {
            bool centered = false;
            InitializeState();
            StepSize = Math.Abs(step);
            value = SeekIndex(value, min);
            this.quarterly = this.snapToMonthEnd = this.weekly = this.semiMonthly = this.yearly = this.monthly = false;
            this.lastYear = -1;

            // A step of 365 or more is yearly. It counts as centered only when it is under two
            // years (730).
            if (StepSize >= 365)
            {
                this.yearly = true;
                centered = StepSize < 730;
            }
            else
            {
                // A step that is an exact multiple of 30 is monthly. For example, 90 gives 3
                // months, which is quarterly and centered, while 60 is monthly but not centered.
                int months = (int)StepSize / 30;
                if (months * 30 == StepSize)
                {
                    this.monthly = true;
                    if (months == 3)
                    {
                        this.quarterly = true;
                        centered = true;
                    }
                    else
                    {
                        centered = months == 1;
                    }
                }
                else if (StepSize == 15)
                {
                    this.semiMonthly = true;
                }
                else if (StepSize == 7)
                {
                    this.weekly = true;
                }
            }

            this.format = null;
            this.yearFormat = null;
            // Without AutoFirstLabel the method returns 0 at this point. The format stays null,
            // and the first label is not moved.
            if ((OwnerAxis.Style & AxisStyles.AutoFirstLabel) == 0)
                return 0;

            // setFormat is passed by ref, so the caller also sees it switched on for a centered
            // step on an AutoCenter axis.
            if ((OwnerAxis.Style & AxisStyles.AutoCenter) != 0 && centered)
                setFormat = true;

            this.snapToMonthEnd = true;

            if (setFormat)
            {
                this.format = OwnerAxis.LabelsFormat.CustomFormat;
                this.yearFormat = null;
                if (!string.IsNullOrEmpty(this.format))
                {
                    // CustomFormat sections are picked by index: 0 for plain steps, 1 for monthly,
                    // 2 for the year suffix, 3 for quarterly and 4 for yearly. A section that is
                    // missing leaves null, and the default below is used instead.
                    string[] formats = this.format.Split(';');
                    if (!this.monthly)
                    {
                        if (!this.yearly)
                            this.format = formats[0];
                        else
                            this.format = formats.Length < 5 ? (null) : (formats[4]);
                    }
                    else
                    {
                        if (!this.quarterly)
                            this.format = formats.Length < 2 ? (null) : (formats[1]);
                        else
                            this.format = formats.Length < 4 ? (null) : (formats[3]);
                        this.yearFormat = formats.Length < 3 ? (null) : (formats[2]);
                    }
                }

                // Default suffix that FormatValue adds after a monthly label when the year
                // changes.
                if (this.yearFormat == null)
                    this.yearFormat = " `yy";

                if (string.IsNullOrEmpty(this.format))
                {
                    if (this.monthly)
                    {
                        if (this.quarterly)
                            this.format = "Q{q}";
                        else
                            this.format = OwnerAxis.LabelsFormat.Format == AxisFormat.LongDate ? ("MMMM") : ("MMM");
                    }
                    else if (this.yearly)
                    {
                        this.format = "yyyy";
                    }
                    else
                    {
                        this.format = null;
                    }
                }
            }

            // Moving the first label runs whether or not setFormat was on.
            DateTime date = DateConverter.ToDateTime(value);
            if (this.monthly)
            {
                if (this.quarterly)
                {
                    // Moves to the last day of the quarter's final month. For example, May (5)
                    // gives (5+2)/3*3 = 6, which becomes June 30.
                    int month = (date.Month + 2) / 3 * 3;
                    date = new DateTime(date.Year, month, DateTime.DaysInMonth(date.Year, month));
                }
                else
                {
                    int days = DateTime.DaysInMonth(date.Year, date.Month);
                    if (date.Day != days)
                        date = new DateTime(date.Year, date.Month, days);
                }
            }
            else if (this.semiMonthly)
            {
                if (date.Day <= 15)
                    date = new DateTime(date.Year, date.Month, 15);
                else
                    date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
            }
            else if (this.weekly)
            {
                // Sunday is 0, so this always lands on the next Sunday, 1 to 7 days ahead. For
                // example, a Wednesday (3) moves forward 4 days.
                date = date.AddDays((double)(7 - (int)date.DayOfWeek));
            }
            else if (this.yearly)
            {
                date = new DateTime(date.Year, 12, DateTime.DaysInMonth(date.Year, 12));
            }
            else
            {
                // Rounds up to a multiple of the step. For example, value 10.3 with step 0.25
                // gives ceil(41.2) = 42, which is 10.5.
                date = DateConverter.ToDateTime(Math.Ceiling(value / StepSize) * StepSize);
            }

            double result = DateConverter.ToOADate(date);
            // Passes the gap between the original value and the moved first label to
            // FindNextValue.
            return FindNextValue(true, result - value, ref result);
        }

        public double ComputeLabelOffset(double value, double limit, out bool hasRange, out bool isOffset, ref double position)
        {
            isOffset = true;
            hasRange = HasRange();
            // At or past the limit, 1 is returned with no stepping. The position is updated only
            // when HasRange is true.
            if (value >= limit)
            {
                if (HasRange())
                    position = ResolveValue(value);
                return 1;
            }

            value = ResolveValue(value);
            double next = ApplyStep(value);
            return FindNextValue(false, next - value, ref position);
        }

        protected override double ApplyStep(double value)
        {
            DateTime date = DateConverter.ToDateTime(value);
            if (this.monthly)
            {
                // AddMonths clamps to the month's length, for example Jan 31 plus one month gives
                // Feb 28 or 29. When snapToMonthEnd is set, a date such as Mar 28 is then pushed
                // on to Mar 31.
                date = date.AddMonths((int)(StepSize / 30));
                if (this.snapToMonthEnd)
                {
                    int days = DateTime.DaysInMonth(date.Year, date.Month);
                    if (date.Day < days)
                        date = date.AddDays((double)(days - date.Day));
                }
            }
            else if (this.yearly)
            {
                // Integer division drops any part of the step beyond whole years. The steps from
                // ComputeBounds are whole multiples of 365.
                date = date.AddYears((int)(StepSize / 365));
            }
            else if (this.semiMonthly)
            {
                // Cycles through the 15th, then the month end, then the 15th of the next month.
                // Building a new DateTime drops the time of day.
                int days = DateTime.DaysInMonth(date.Year, date.Month);
                if (date.Day < 15)
                {
                    date = new DateTime(date.Year, date.Month, 15);
                }
                else if (date.Day != days)
                {
                    date = new DateTime(date.Year, date.Month, days);
                }
                else
                {
                    date = new DateTime(date.Year, date.Month, 15);
                    date = date.AddMonths(1);
                }
            }
            else
            {
                // Weekly and plain steps are added directly to the value.
                return value + StepSize;
            }
            return DateConverter.ToOADate(date);
        }

        public string FormatValue(double value, ValueFormat valueFormat)
        {
            if (this.format == null)
                return valueFormat.FormatNumber(value);

            DateTime date = DateConverter.ToDateTime(value);
            int year = date.Year;
            CultureInfo culture = valueFormat.Culture;
            string text;
            if (this.quarterly)
            {
                // For example, August (8) gives (8-1)/3+1 = 3, so "{q}" becomes 3.
                int quarter = (date.Month - 1) / 3 + 1;
                text = this.format.Replace("{q}", quarter.ToString(culture));
            }
            else
            {
                text = this.format;
            }

            // Only monthly labels get the year suffix, and only on the first label of each new
            // year. This depends on labels being formatted in order after ComputeStep.
            if (!this.monthly || this.lastYear == year)
                return date.ToString(text, culture);

            this.lastYear = year;
            return date.ToString(text + this.yearFormat, culture);
        }

        /// <summary>
        /// Each row holds a threshold, the step to use when the raw step exceeds that threshold,
        /// and the minor step. The rows are sorted by falling threshold.
        /// </summary>
        private static double[,] stepTable = new double[,]
        {
            { 180, 365, 30 },
            { 90, 180, 30 },
            { 60, 90, 30 },
            { 30, 60, 15 },
            { 14, 30, 7 },
            { 7, 15, 7 },
            { 1, 7, 1 },
            { 0.5, 1, 1 },
            { 0.25, 0.5, 0.041666666666666664 },
            { 0.125, 0.25, 0.041666666666666664 },
            { 0.08333333333333333, 0.125, 0.041666666666666664 },
            { 0.041666666666666664, 0.08333333333333333, 0.041666666666666664 },
            { 0.020833333333333332, 0.041666666666666664, 0.010416666666666666 },
            { 0.010416666666666666, 0.020833333333333332, 0.003472222222222222 },
            { 0.006944444444444444, 0.010416666666666666, 0.003472222222222222 },
            { 0.003472222222222222, 0.006944444444444444, 0.003472222222222222 },
            { 0.0006944444444444445, 0.003472222222222222, 0.0006944444444444445 },
            { 0.00034722222222222224, 0.0006944444444444445, 0.00017361111111111112 },
            { 0.00017361111111111112, 0.00034722222222222224, 5.787037037037037e-05 },
            { 0.00011574074074074075, 0.00017361111111111112, 5.787037037037037e-05 },
            { 5.787037037037037e-05, 0.00011574074074074075, 5.787037037037037e-05 },
            { 1.1574074074074073e-05, 5.787037037037037e-05, 1.1574074074074073e-05 },
            { 5.787037037037037e-06, 1.1574074074074073e-05, 1.1574074074074073e-05 }
        };
    }
}
