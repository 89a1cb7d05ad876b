using System;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	public abstract partial class Axis
		: AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack,
		  IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// Returns the margin side the axis occupies, as last set by UpdateValueFormatFlags.
		/// </summary>
		internal RepaintFlags AffectedMargins
		{ get { return repaintFlags; } }

		// Calculates the automatic step and, when enabled, picks the label layout that fits best
		internal void ApplyAutoLayout(ScaleInfoBase scaleInfo, IGraphicsEx graphics,
			int pixelLength, bool is3D)
		{
			// A leftover negative minor step from an earlier automatic pass is cleared to zero,
			// because CalculateLabelSteps only writes minorStep when it is zero or below; a
			// positive user value survives.
			if (minorStep <= 0.0)
				minorStep = 0.0;
			if ((styles & AxisStyles.Hide) != 0)
				return;
			if (!IsAutoStep)
				return;
			if (!IsLimitSet(dataMin))
				return;
			// On a log axis the step is one power of the base below dataMin, stored negated like
			// every step computed here: base 10 with dataMin 250 gives floor(2.39) = 2, so step =
			// -100.
			if (logBase != 0.0)
			{
				step = -System.Math.Pow(logBase, System.Math.Floor(ToLogScale(dataMin)));
				return;
			}
			// In 3D the padding and end margin are not usable length, the same deduction
			// SetPixelsPerUnit makes.
			if (is3D)
				pixelLength -= bottomPadding + endMargin;
			if (axisScale == null)
				UpdateSource(scaleInfo);

			double range;
			// The range comes from the explicit scale limits when the scale has a range and is not
			// dirty, from the pixel span when dirty, and otherwise from the data span between
			// baseValue and dataMin.
			if (axisScale.HasRange() && !isDirty)
			{
				if (!IsLimitSet(maxValue) || !IsLimitSet(minValue))
					return;
				range = maxValue - minValue;
			}
			else if (isDirty)
				range = System.Math.Abs(maxPixel - minPixel);
			else
				range = System.Math.Abs(baseValue - dataMin);

			// A negative length leaves no room for labels, so one step spans the whole range.
			if (pixelLength < 0)
			{
				step = -System.Math.Abs(range);
				return;
			}
			range = AdjustLimit(scaleInfo, range, pixelLength);
			if (range == 0.0)
			{
				step = 0.0;
				return;
			}

			Size labelSize;
			ILabelCollection labels = GetLabelsWithSize(graphics, false, out labelSize);
			bool hasLabels = !labels.IsEmpty;
			// The original style and angle are kept so a repaint is requested only if the chosen
			// layout differs.
			AxisStyles oldStyles = styles;
			int oldAngle = labelAngle;
			// Auto layout first measures plain horizontal labels, which become the baseline to
			// beat.
			if ((styles & AxisStyles.AutoLabelLayout) != 0)
				SetRotation(AxisLevel.Level0);
			CalculateLabelSteps(scaleInfo, range, pixelLength, labelSize, hasLabels);
			if (!IsHorizontal(scaleInfo) || (styles & AxisStyles.AutoLabelLayout) == 0 || !hasLabels)
				return;

			AxisLevel bestLevel = AxisLevel.Level0;
			double bestStep = System.Math.Abs(step);
			// Tries two-level labels, then 45 and 90 degree rotations, keeping the level that
			// gives the smallest step so far; ties keep the earlier level.
			for (AxisLevel level = AxisLevel.Level1; level <= AxisLevel.Level3; level++)
			{
				SetRotation(level);
				CalculateLabelSteps(scaleInfo, range, pixelLength, labelSize, hasLabels);
				if (System.Math.Abs(step) < bestStep)
				{
					bestLevel = level;
					bestStep = System.Math.Abs(step);
				}
			}
			// The loop ends at the 90 degree level, so the winner is applied again and the steps
			// recomputed to match it.
			SetRotation(bestLevel);
			CalculateLabelSteps(scaleInfo, range, pixelLength, labelSize, hasLabels);
			if (styles != oldStyles || oldAngle != labelAngle)
				Repaint(repaintFlags);
		}

		/// <summary>
		/// Estimates how many labels fit along the axis and divides the range by that count.
		/// Example: a 400 pixel horizontal axis with 40 pixel wide labels fits 10, so a range of
		/// 100 gives a step of 10.
		/// </summary>
		private void CalculateLabelSteps(ScaleInfoBase scaleInfo, double range, int pixelLength,
			Size labelSize, bool hasLabels)
		{
			bool horizontal = IsHorizontal(scaleInfo);
			int fontPixels = scaleInfo.LogicalToPhysical((int) Font.Size);
			// With two label levels the length is doubled and the font padding halved, so about
			// twice as many labels fit; horizontal axes in a rotated view are excluded.
			if ((styles & AxisStyles.Show2Levels) != 0 && !(scaleInfo.m_rotatedView && horizontal))
			{
				pixelLength *= 2;
				fontPixels /= 2;
			}
			// Each label gets one font height of horizontal spacing, and its height is scaled by
			// heightScale.
			labelSize.Width += fontPixels;
			labelSize.Height = (int) (labelSize.Height * heightScale);
			if (labelAngle != 0)
				RotateSizeByAngle(horizontal, ref labelSize, labelAngle);

			int labelCount;
			// In a rotated view the axis length is projected through the 3D engine and the count
			// is taken from the projected extent; vertical axes, or horizontal ones without
			// RotateText, also count by projected height and keep the larger count.
			if (scaleInfo.m_rotatedView)
			{
				Point3D point = new Point3D();
				point.z = 0;
				point.y = 0;
				point.x = 0;
				Point origin = scaleInfo.m_engine3D.Project(ref point);
				if (horizontal)
					point.x = pixelLength;
				else
					point.y = pixelLength;
				Point end = scaleInfo.m_engine3D.Project(ref point);
				labelCount = System.Math.Abs(end.X - origin.X) / labelSize.Width;
				if (!horizontal || (styles & AxisStyles.RotateText) == 0)
				{
					int verticalCount = System.Math.Abs(end.Y - origin.Y) / labelSize.Height;
					labelCount = System.Math.Max(verticalCount, labelCount);
				}
			}
			else
				labelCount = pixelLength / (horizontal ? labelSize.Width : labelSize.Height);

			// Max(labelCount, 1) avoids division by zero when a single label is longer than the
			// axis; minStep sets the lower bound.
			double minor = System.Math.Abs(range / System.Math.Max(labelCount, 1));
			minor = System.Math.Max(minor, minStep);
			double major = minor;
			// Step rounding by the scale applies only to numeric labels with RoundStep set.
			if (!hasLabels && (styles & AxisStyles.RoundStep) != 0)
				axisScale.ComputeBounds(range, ref major, ref minor);
			// A zero major step is marked by setting both steps to -1.
			if (major == 0.0)
			{
				step = minorStep = -1.0;
				return;
			}
			// The step is rounded through GeometryMath.RoundUp in units of axisOffset.
			if (axisOffset != 1.0)
				major = GeometryMath.RoundUp(major / axisOffset) * axisOffset;
			// With text labels or a label interval, major and minor steps are equal multiples of
			// labelInterval, so ticks and labels coincide.
			if (hasLabels || labelInterval != 1.0)
				minor = major = GeometryMath.RoundUp(major / labelInterval) * labelInterval;
			step = -major;
			if (minorStep <= 0.0)
				minorStep = -minor;
		}

		/// <summary>
		/// Level0 is plain, Level1 two rows, Level2 45 degrees and Level3 90 degrees; only Level1
		/// sets Show2Levels.
		/// </summary>
		private void SetRotation(AxisLevel level)
		{
			switch (level)
			{
				case AxisLevel.Level1:
					styles |= AxisStyles.Show2Levels;
					labelAngle = 0;
					return;
				case AxisLevel.Level0:
					styles &= ~AxisStyles.Show2Levels;
					labelAngle = 0;
					return;
				case AxisLevel.Level2:
					styles &= ~AxisStyles.Show2Levels;
					labelAngle = 45;
					return;
				case AxisLevel.Level3:
					styles &= ~AxisStyles.Show2Levels;
					labelAngle = 90;
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Swaps both bound pairs so an inverted axis can keep its larger value in minValue.
		/// </summary>
		private void ResetBounds()
		{
			AdornmentPainter.Swap(ref minValue, ref maxValue);
			AdornmentPainter.Swap(ref dataMin, ref baseValue);
		}

		/// <summary>
		/// Widens the auto-scale bounds to include value and returns true only if a bound moved. On
		/// an inverted axis minValue holds the largest value: bounds 0..10 are swapped to min 10,
		/// max 0, and then -5 becomes the new maxValue.
		/// </summary>
		internal bool IncludeValue(double value)
		{
			bool changed = false;
			if ((styles & AxisStyles.AutoScale) == 0)
				return false;
			if (DataValues.IsHiddenValue(value))
				return false;
			if ((styles & AxisStyles.Inverted) != 0)
			{
				// Swapping happens while the bounds are still in normal order or minValue still
				// holds double.MaxValue.
				if (minValue < maxValue || minValue == double.MaxValue)
					ResetBounds();
				if (value < maxValue)
				{
					maxValue = value;
					changed = true;
				}
				if (value > minValue)
				{
					minValue = value;
					changed = true;
				}
			}
			else
			{
				if (value < minValue)
				{
					minValue = value;
					changed = true;
				}
				if (value > maxValue)
				{
					maxValue = value;
					changed = true;
				}
			}
			return changed;
		}

		internal ValueFormat GetActiveValueFormat()
		{
			if (customValueFormat == null)
				return labelsFormat;
			return customValueFormat;
		}

		/// <summary>
		/// minPixel and maxPixel are in log-scale units; with applyLogScale they are converted back
		/// to values and returned in ascending order.
		/// </summary>
		internal void GetRange(out double min, out double max, bool applyLogScale)
		{
			if (!applyLogScale)
			{
				min = minPixel;
				max = maxPixel;
				return;
			}
			if (minPixel < maxPixel)
			{
				min = FromLogScale(minPixel);
				max = FromLogScale(maxPixel);
			}
			else
			{
				min = FromLogScale(maxPixel);
				max = FromLogScale(minPixel);
			}
		}

		/// <summary>
		/// pixelsPerUnit falls back to 1.0 when no data is set or the span is zero, avoiding a
		/// division by zero.
		/// </summary>
		private void SetPixelsPerUnit(int pixels, bool is3D)
		{
			if (is3D)
				pixels -= bottomPadding + endMargin;
			if (dataMin == double.MaxValue || maxPixel == minPixel)
				pixelsPerUnit = 1.0;
			else
				pixelsPerUnit = pixels / (maxPixel - minPixel);
		}

		/// <summary>
		/// Maps a value to a screen coordinate: with minPixel 0 and 4 pixels per unit, value 10
		/// gives 40.5, truncated to 40, then padding is added and the sign sets the direction from
		/// the minimum pixel.
		/// </summary>
		protected internal virtual int ValueToPixel(ScaleInfoBase scaleInfo, double dValue)
		{
			double pixel = (ToLogScale(dValue) - minPixel) * pixelsPerUnit + 0.5;
			// Clamping to about plus or minus 2^30 keeps the int cast, and the later addition of
			// padding and origin, within int range.
			if (pixel > 1073741823.0)
				pixel = 1073741823.0;
			else if (pixel < -1073741824.0)
				pixel = -1073741824.0;
			pixel += bottomPadding;
			if (isVertical)
				return scaleInfo.m_minYPix + scaleInfo.m_ySign * (int) pixel;
			return scaleInfo.m_minXPix + scaleInfo.m_xSign * (int) pixel;
		}

		/// <summary>
		/// Inverts ValueToPixel, apart from its half-pixel rounding, then leaves log space.
		/// </summary>
		protected internal virtual double PixelToValue(ScaleInfoBase scaleInfo, int xyPixel)
		{
			double value;
			if (isVertical)
				value = (xyPixel - scaleInfo.m_minYPix - scaleInfo.m_ySign * bottomPadding) / (pixelsPerUnit * scaleInfo.m_ySign) + minPixel;
			else
				value = (xyPixel - scaleInfo.m_minXPix - scaleInfo.m_xSign * bottomPadding) / (pixelsPerUnit * scaleInfo.m_xSign) + minPixel;
			return FromLogScale(value);
		}

		internal double FromLogScale(double value)
		{
			if (logBase == 0.0)
				return value;
			if (logBase != System.Math.E)
				return System.Math.Pow(logBase, value);
			return System.Math.Exp(value);
		}

		internal double ToLogScale(double value)
		{
			if (logBase == 0.0)
				return value;
			// Non-positive values have no logarithm and map to minus the label format's decimal
			// count.
			if (value <= 0.0)
				return -labelsFormat.Decimals;
			if (logBase == 10.0)
				return System.Math.Log10(value);
			if (logBase == System.Math.E)
				return System.Math.Log(value);
			return AdornmentPainter.Log(value, logBase);
		}

		/// <summary>
		/// The axis side decides which margin it affects, and both formats are told so their
		/// changes repaint that margin.
		/// </summary>
		internal void UpdateValueFormatFlags(ScaleInfoBase scaleInfo)
		{
			bool horizontal = IsHorizontal(scaleInfo);
			bool farSide = IsFarSide(scaleInfo);
			if (farSide)
				repaintFlags = horizontal ? RepaintFlags.MarginTop : RepaintFlags.MarginRight;
			else
				repaintFlags = horizontal ? RepaintFlags.MarginBottom : RepaintFlags.MarginLeft;
			labelsFormat.AffectedMargins = repaintFlags;
			if (customValueFormat != null)
				customValueFormat.AffectedMargins = repaintFlags;
		}

		private void SetMargins(int bottom, int end)
		{
			bottomPadding = bottom;
			endMargin = end;
		}

		/// <summary>
		/// Space is reserved only when this axis's margin is among the requested flags; the
		/// required size is added to bounds on that side.
		/// </summary>
		internal void PaintAxis(ScaleInfoBase scaleInfo, IGraphicsEx graphics, ref Rectangle bounds, RepaintFlags flags)
		{
			UpdateValueFormatFlags(scaleInfo);
			if ((repaintFlags & flags) == 0)
				return;
			ApplyScaleRange(scaleInfo);
			AdornmentPainter.AddMargin(ref bounds, repaintFlags, GetRequiredSize(scaleInfo, graphics));
			if (customGridLines != null)
				customGridLines.MeasureLabels(scaleInfo, this, flags, ref bounds, graphics);
		}

		private void RepaintAll()
		{
			Repaint(repaintFlags | RepaintFlags.Axes | RepaintFlags.Chart);
		}

		internal int GetRequiredSize(ScaleInfoBase scaleInfo, IGraphicsEx graphics)
		{
			if (!HasValidRange())
				return 0;
			Rectangle[] margins = scaleInfo.GetMarginsArray();
			return BuildPaintInfo(scaleInfo, graphics, scaleInfo.IsFlag(AttributesFlags.Show3D), margins).adjustedSize;
		}

		/// <summary>
		/// Non-empty key labels take precedence over the plain label collection; IgnoreLabels or a
		/// missing collection yields the shared empty instance, so callers never see null.
		/// </summary>
		internal ILabelCollection GetLabelCollection()
		{
			ILabelCollection labels = null;
			if ((styles & AxisStyles.IgnoreLabels) == 0)
			{
				bool hasKeyLabels = false;
				labels = keyLabelCollection;
				if (keyLabelCollection != null)
					hasKeyLabels = !keyLabelCollection.IsEmpty;
				if (!hasKeyLabels)
					labels = labelCollection;
			}
			if (labels == null)
				labels = EmptyLabelCollection.GetInstance();
			return labels;
		}

		private ILabelCollection GetLabelsWithSize(IGraphicsEx graphics, bool useActiveFormat, out Size size)
		{
			Size textSize;
			ILabelCollection labels = GetLabelCollection();
			if (!labels.IsEmpty)
			{
				bool truncated;
				textSize = labels.GetTextExtent(graphics, Font, true, out truncated);
			}
			else
				textSize = MeasureLabels(graphics, Font, useActiveFormat);
			// Text extents are padded by 2 pixels in width and 1 in height.
			size = new Size(textSize.Width + 2, textSize.Height + 1);
			return labels;
		}

		/// <summary>
		/// An unset value falls back to the alternate; if both are unset the label measures as
		/// zero. The value is scaled by labelInterval over axisOffset before formatting.
		/// </summary>
		private Size MeasureLabel(IGraphicsEx graphics, Font font, double value, double alternateValue, ValueFormat format)
		{
			if (!IsLimitSet(value))
				value = alternateValue;
			if (!IsLimitSet(value))
				return new Size(0, 0);
			string text = format.FormatNumber(value * labelInterval / axisOffset);
			SizeF size = graphics.MeasureString(text, font);
			return size.ToSize();
		}

		internal Size MeasureLabels(IGraphicsEx graphics, Font font, bool useActiveFormat)
		{
			ValueFormat format = useActiveFormat ? GetActiveValueFormat() : labelsFormat;
			if (format.IsDateTime)
				return MeasureLabels(graphics, font, format);
			// Numeric labels are sized by measuring both ends of the range and keeping the larger
			// width and height.
			Size maxSize = MeasureLabel(graphics, font, baseValue, maxValue, format);
			Size minSize = MeasureLabel(graphics, font, dataMin, minValue, format);
			return new Size(System.Math.Max(minSize.Width, maxSize.Width), System.Math.Max(minSize.Height, maxSize.Height));
		}
	}
}
