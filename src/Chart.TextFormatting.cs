/*
 * Builds a chart label by expanding %-codes in a mask for one series and point, taking values from
 * the active data, point attributes and legends. When no mask is given, one comes from the
 * gallery's info string or from a localized mask chosen by the data's shape. The other members
 * turn licensing flags into a status key and read localized strings. LookupString checks
 * messageTexts before the resource set, which EnsureStrings loads on first use.
 */
namespace DravoTec.NetIEClient
{
	using System;
	using System.Text;
	using System.Threading;
	using System.Globalization;
	using System.Resources;
	using System.Windows.Forms;
	using System.Runtime.Serialization;
	using DravoTec.NetIEClient.Internal;

	public partial class Chart : Control, IContainerX, IDeserializationCallback, IFrameClient, IAdornmentHost, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IHitTestHandler
	{
		#region Text

		/// <summary>
		/// Codes are %% for a literal percent, L for point text, N for the point index, P/T for
		/// percent of and total across the point's series, S for the series index, i for the
		/// initial value, k/l for legend text, p/t for percent of and total of the series, s for
		/// the series label, v for Y and x for X. A newline in the mask is replaced by userText
		/// when that is given.
		/// </summary>
		private string FormatLabel(string mask, HitType hitType, int series, int point, GetInfoStringFlag flags, string userText)
		{
			ILabelCollection labels;
			string text;
			double value, Perc;
			ValueFormat format;
			bool bText;
			bool bSkipSeparators;
			char c;

			// Negative indexes are clamped, so a series or point of -1 reads index 0.
			series = Math.Max(series, 0);
			point = Math.Max(point, 0);

			IData data = this.ActiveData;
			SeriesAttributes sattrs = GetSeriesAttributes(series);
			Axis axx = sattrs.AxisX;
			Axis axy = sattrs.AxisY;
			Gallery gallery = sattrs.Gallery;
			GalleryProp props = sattrs.TypeProp;
			CultureInfo culture = this.Culture;
			ValueFormat fx = axx.GetActiveValueFormat();
			ValueFormat fy = axy.GetActiveValueFormat();
			// Percentages use the Y axis decimal count; with Decimals 2 the format is "N2", so
			// 12.5 prints as "12.50".
			string sYFormat = "N" + fy.Decimals.ToString(CultureInfo.InvariantCulture);

			bool bIni = data.YFrom.HasData && (props & GalleryProp.UseIniValues) != 0;
			bool bX = data.X.HasData;

			if (mask == null)
			{
				if ((props & GalleryProp.InfoString) != 0)
				{
					// The numeric value of hitType is reused as attribute flags, and the X and
					// initial-data bits are added to it.
					GalleryAttrFlag wFlags = (GalleryAttrFlag)hitType;
					if (bX)
						wFlags |= GalleryAttrFlag.XData;
					if (bIni)
						wFlags |= GalleryAttrFlag.IniData;
					mask = (string)sattrs.GalleryType.GetAttr((int)sattrs.Gallery, GalleryAttribute.InfoString, (int)wFlags, null);
				}
				else
				{
					string key;
					if ((props & GalleryProp.Percentage) != 0)
						key = "Mask.Percentage";
					else if (bIni)
						key = "Mask.Ini";
					else if (bX)
						key = "Mask.XY";
					else if (hitType == HitType.Between)
						key = "Mask.Between";
					else
						key = DefaultMaskName;
					mask = LookupString(key);
				}
			}

			object paintSeries = sattrs.GalleryType.GetAttr((int)sattrs.Gallery, GalleryAttribute.NumSeriesPaint, null, null);
			// req is the number of series painted as one group; it comes from the gallery
			// attribute when that is set, else RequiredSeries.
			int req = (paintSeries != null) ? (int)paintSeries : sattrs.RequiredSeries;

			// Hidden marks a total not yet computed. Each total is computed on first use and then
			// reused for the rest of the mask.
			double seriesTotal = Hidden, seriesMin = Hidden, seriesMax = Hidden;
			double pointTotal = Hidden, pointMin = Hidden, pointMax = Hidden;
			// These counters move forward on each use, so repeated codes such as "%v %v" read
			// successive points.
			int yIndex = 0, xIndex = 0, iniIndex = 0, legendIndex = 0, valuesLegendIndex = 0;
			int pos = 0;
			int length = mask.Length;
			bool multiGallery = globalAttributes.HasMultiFlag(MultiFlag.Gallery);
			int seriesPointCount = data.Points;
			int firstSeries = -1;
			int baseSeries = series;
			StringBuilder builder = new StringBuilder(128);

			while (pos < length)
			{
				bSkipSeparators = false;
				c = mask[pos];
				if (c != '%')
				{
					if (userText != null && c == '\n')
						builder.Append(userText);
					else
						builder.Append(c);
				}
				else
				{
					pos++;
					c = (pos < length) ? mask[pos] : '\0';
					// A code character that is a hex digit (0-9, a-f) is not a field. The default
					// case writes "%" and steps back, so "%5" comes out unchanged.
					bool bDigit = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f');
					series = baseSeries;

					// A digit after the code letter picks a series within the group. With req 3
					// and series 4, firstSeries is 3, so "%v2" reads series 4 and all counters
					// restart.
					if (!bDigit && pos + 1 < length && Char.IsDigit(mask[pos + 1]))
					{
						char next = mask[pos + 1];
						if (firstSeries == -1)
						{
							if (!multiGallery)
							{
								firstSeries = series / req * req;
							}
							else
							{
								firstSeries = series;
								// With several galleries, the group is the run of neighbouring
								// series that share this gallery, found by walking back to its
								// first member.
								while (firstSeries > 0 && GetSeriesAttributes(firstSeries - 1).Gallery == gallery)
									firstSeries--;
							}
						}

						int offset = next - '1';
						pos++;
						// A suffix beyond the group size, such as "%v4" with req 3, ends
						// formatting and returns the text built so far.
						if (offset >= req)
							return builder.ToString();

						series = firstSeries + offset;
						yIndex = 0;
						xIndex = 0;
						iniIndex = 0;
						legendIndex = 0;
						valuesLegendIndex = 0;
					}

					text = null;
					value = Hidden;
					format = fy;
					bText = false;

					switch (c)
					{
						case '%':
							builder.Append('%');
							break;
						case 'L':
							bText = true;
							// Text set for this series and point wins; otherwise text attached to
							// the point for series -1 is used.
							if (pointAttributes != null)
							{
								PointAttributes attrs = pointAttributes.GetAttributes(series, point);
								if (attrs != null)
									text = attrs.Text;
								if (text == null)
								{
									attrs = pointAttributes.GetAttributes(-1, point);
									if (attrs != null)
										text = attrs.Text;
								}
							}
							break;
						case 'N':
							builder.Append(point);
							break;
						case 'P':
						case 'T':
							if (DataValues.IsHiddenValue(pointTotal))
								pointTotal = data.GetPointTotal(point, out pointMin, out pointMax);
							if (c == 'T')
							{
								value = pointTotal;
							}
							else
							{
								// With a point total of 200 and Y of 25, the result is 12.5; a
								// zero total gives 0 rather than a division by zero.
								Perc = (pointTotal == 0) ? 0 : data.Y[series, point] / pointTotal * 100;
								builder.Append(Perc.ToString(sYFormat, culture));
							}
							break;
						case 'S':
							builder.Append(series);
							break;
						case 'i':
							if (bIni)
							{
								// The modulo wraps past the last point; with 5 points, point 4
								// read a second time gives index 0.
								value = data.YFrom[series, (point + iniIndex) % seriesPointCount] / axy.ScaleUnit;
								iniIndex++;
							}
							break;
						case 'k':
							bText = true;
							labels = data.GetValuesLegend(true);
							if (labels != null)
								text = labels[(point + valuesLegendIndex) % seriesPointCount];
							valuesLegendIndex++;
							break;
						case 'l':
							bText = true;
							labels = data.GetValuesLegend(false);
							if (labels != null)
								text = labels[(point + legendIndex) % seriesPointCount];
							legendIndex++;
							break;
						case 'p':
						case 't':
							if (DataValues.IsHiddenValue(seriesTotal))
								seriesTotal = data.GetSeriesTotal(series, out seriesMin, out seriesMax);
							if (c == 't')
							{
								value = seriesTotal;
							}
							else
							{
								Perc = (seriesTotal == 0) ? 0 : data.Y[series, point] / seriesTotal * 100;
								builder.Append(Perc.ToString(sYFormat, culture));
							}
							break;
						case 's':
							bText = true;
							labels = data.GetSeriesAttributes();
							if (labels != null)
								text = labels[series];
							break;
						case 'v':
							// Y values are divided by the axis scale unit before formatting, as
							// are X and initial values.
							value = data.Y[series, point + yIndex] / axy.ScaleUnit;
							yIndex++;
							break;
						case 'x':
							if (bX)
							{
								value = data.X[series, (point + xIndex) % seriesPointCount] / axx.ScaleUnit;
								format = fx;
								xIndex++;
							}
							break;
						default:
							if (bDigit)
							{
								builder.Append('%');
								pos--;
							}
							break;
					}

					// When text is empty, the newlines, spaces and hyphens after the code are
					// skipped; with no series label, "%s - %v" shows only the value.
					if (bText)
					{
						if (!string.IsNullOrEmpty(text))
							builder.Append(AdornmentPainter.FormatText(culture, text, flags));
						else
							bSkipSeparators = true;
					}
					else if (!DataValues.IsHiddenValue(value))
					{
						// A value still Hidden, whether from an unused code or missing data,
						// appends nothing.
						builder.Append(format.FormatNumber(value));
					}
				}

				pos++;

				if (bSkipSeparators)
				{
					while (pos < length)
					{
						c = mask[pos];
						if (c != '\n' && c != ' ' && c != '-')
							break;
						pos++;
					}
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// The checks run in a fixed order, so download and failure flags win over runtime options.
		/// item gets the download error for failures and the options in hex for invalid or error
		/// states (26 gives "1A"); otherwise it is null.
		/// </summary>
		internal string GetLicenseStatus(out string item)
		{
			item = null;
			LocaleOptions options = License2.GetRuntimeFlags();

			if ((licenseFlags & PaintFlags.Value5) != 0)
			{
				item = downloadError.ToString();
				return "DataFailed";
			}
			if ((licenseFlags & PaintFlags.Value6) != 0)
			{
				item = downloadError.ToString();
				return "LicFailed";
			}
			if ((licenseFlags & PaintFlags.Value1) != 0)
				return "DataDownloading";
			if ((licenseFlags & PaintFlags.Value2) != 0)
				return "LicDownloading";
			if ((options & LocaleOptions.Option23) != 0)
				return "LicMissing";

			int code = (int)options;
			if ((options & LocaleOptions.Option1) != 0)
				return "LicExpired";

			item = code.ToString("X", this.Culture);
			if ((options & LocaleOptions.Option24) != 0)
				return "LicInvalid";
			return "LicError";
		}

		internal static string GetResourceString(string str)
		{
			string results;
			// A resource manager is created on each call, and the set is closed once the one
			// string has been read.
			ResourceManager rm = CreateResourceManager("CfxStrings", null);
			ResourceSet resources = rm.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			results = resources.GetString(str);
			resources.Close();
			return results;
		}

		/// <summary>
		/// Returns a localized string.
		/// </summary>
		/// <param name="str">String key.</param>
		/// <param name="args">Arguments.</param>
		/// <returns>String.</returns>
		internal static string GetFormattedString(string str, params object[] args)
		{
			string messageText = GetResourceString(str);
			// The resource text is the format pattern, filled with args under the current culture.
			return string.Format(Thread.CurrentThread.CurrentCulture, messageText, args);
		}

		#endregion Text

		#region Localization

		private string LookupString(string str)
		{
			if (this.messageTexts != null)
			{
				// Entries in messageTexts override resource strings; a missing or null entry falls
				// through to the resources.
				string res = (string)this.messageTexts[str];
				if (res != null)
					return res;
			}
			if (this.resourceSet == null)
				EnsureStrings();
			return this.resourceSet.GetString(str);
		}

		#endregion Localization
	}
}
