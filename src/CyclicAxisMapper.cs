/*
 * Spaces axis ticks unevenly by cycling through a fixed array of gaps, starting from the axis
 * minimum; a null array defers to the base TickCalculator. ComputeStep sets index, which ApplyStep
 * then reads and advances, so ComputeStep must run first.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    internal class CyclicAxisMapper : TickCalculator
    {
        double[] steps;
        int index;

        public CyclicAxisMapper(Axis axis, double[] steps)
            : base(axis, null, 0)
        {
            this.steps = steps;
        }

        public override double ComputeStep(double value, double min, double step, ref bool setFormat)
        {
            if (steps == null)
                return base.ComputeStep(value, min, step, ref setFormat);

            double current = min;
            this.index = 0;
            // With min 0, steps {1, 2} and value 2.5, current goes to 1 and then 3, index ends at
            // 0, and 0.5 is returned; a value at or below min returns min - value.
            while (current < value)
            {
                current += steps[this.index];
                this.index = (this.index + 1) % steps.Length;
            }
            return current - value;
        }

        public override double ComputeLabelOffset(double value, double limit, out bool hasRange, out bool isOffset, ref double position)
        {
            isOffset = true;
            hasRange = true;
            if (steps != null)
            {
                return this.ApplyStep(value) - value;
            }
            return base.ComputeLabelOffset(value, limit, out hasRange, out isOffset, ref position);
        }

        protected override double ApplyStep(double value)
        {
            if (steps != null)
            {
                // A negative StepSize stays negative, so only the size of the gap comes from the
                // array.
                StepSize = StepSize < 0
                    ? -steps[this.index]
                    : steps[this.index];
                this.index = (this.index + 1) % steps.Length;
            }
            return value + StepSize;
        }
    }
}
