/*
 * Holds a value format setting (axis format, decimal count, optional custom format string and
 * culture) and uses it to turn doubles into text and back. Unless a custom format is set, the
 * active .NET format string is rebuilt from the axis format and decimals by RefreshFormat, which
 * can ask the ambient to repaint. Date kinds treat the double as a date through DateConverter.
 * After loading persisted state, custom-format state is reset and rebuilt before the standard
 * string is refreshed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.NetIEClient.Internal;
namespace DravoTec.NetIEClient
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ValueFormat : IPersistable, IRequiresAmbient
	{
		[Flags]
		private enum FormatFlags
		{
			HasCustomFormat = 1
		}
		private IAmbient ambient;
		/// <summary>
		/// Only HasCustomFormat is used; when it is set, formatString holds the user's string and
		/// RefreshFormat leaves it alone.
		/// </summary>
		private FormatFlags flags;
		private AxisFormat axisFormat;
		private string formatString;
		private int decimals;
		/// <summary>
		/// Position of the first ';' in a custom format, or -1 when there is none or no custom
		/// format; FormatDateTime uses it to take only the part before the separator.
		/// </summary>
		private int separatorIndex;
		private AmbientCulture ambientCulture;
		private RepaintFlags affectedMargins;
		internal RepaintFlags AffectedMargins
		{
			get
			{
				return this.affectedMargins;
			}
			set
			{
				this.affectedMargins = value;
			}
		}
		public ValueFormat()
		{
			// Fills formatString from the current axis format and decimals without repainting,
			// since no ambient is attached yet.
			this.RefreshFormat(false);
			this.separatorIndex = -1;
			this.ambientCulture = default(AmbientCulture);
		}
		internal ValueFormat(IAmbient ambient) : this()
		{
			this.ambient = ambient;
		}
		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			this.axisFormat = (AxisFormat)persist.Serialize("Format", this.axisFormat, AxisFormat.None);
			persist.Serialize("Decimals", ref this.decimals, 0);
			// In standard mode a null custom format is written, so the derived string in
			// formatString is never persisted as if it were custom.
			if (saving && (this.flags & FormatFlags.HasCustomFormat) == (FormatFlags)0)
			{
				string noFormat = null;
				persist.Serialize("CustomFormat", ref noFormat);
			}
			else
			{
				// On load, custom state is cleared first so a missing or empty stored value leaves
				// the object in standard mode.
				if (!saving)
				{
					this.formatString = null;
					this.separatorIndex = -1;
					this.flags &= ~FormatFlags.HasCustomFormat;
				}
				persist.Serialize("CustomFormat", ref this.formatString);
				if (!saving && !string.IsNullOrEmpty(this.formatString))
				{
					this.flags |= FormatFlags.HasCustomFormat;
					this.separatorIndex = this.formatString.IndexOf(';');
				}
			}
			this.ambientCulture.Serialize("Culture", saving, persist);
			if (!saving)
			{
				// Rebuilds the standard string from the loaded Format and Decimals; when a custom
				// format was loaded, RefreshFormat keeps it.
				this.RefreshFormat(false);
			}
		}
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}
		internal char FirstFormatChar()
		{
			// Returns '_' for a null format; RefreshFormat compares this character before and
			// after to detect a change of format kind.
			char result;
			if (this.formatString != null)
			{
				result = this.formatString[0];
				return result;
			}
			result = '_';
			return result;
		}
		internal void RefreshFormat(bool repaint)
		{
			if ((this.flags & FormatFlags.HasCustomFormat) != (FormatFlags)0)
			{
				return;
			}
			char previousChar = this.FirstFormatChar();
			this.formatString = this.GetStandardFormat();
			// Without a repaint request or an ambient, only the string is updated.
			if (!repaint || this.ambient == null)
			{
				return;
			}
			RepaintFlags repaintFlags = this.affectedMargins | RepaintFlags.Layout | RepaintFlags.Recalc;
			// For example, going from Number ("N2") to Currency ("C2") changes 'N' to 'C' and adds
			// margin repainting, while changing decimals from N2 to N3 does not.
			if (this.FirstFormatChar() != previousChar)
			{
				repaintFlags |= RepaintFlags.Margins;
			}
			this.ambient.Repaint(repaintFlags);
		}
		string GetStandardFormat()
		{
			AxisFormat axisFormat = this.axisFormat;
			string result;
			switch (axisFormat)
			{
			case AxisFormat.Number:
				result = "N" + this.decimals.ToString();
				return result;
			case AxisFormat.Currency:
				result = "C" + this.decimals.ToString();
				return result;
			case AxisFormat.Scientific:
				result = "E" + this.decimals.ToString();
				return result;
			case AxisFormat.Percentage:
				result = "P" + this.decimals.ToString();
				return result;
			case AxisFormat.Date:
				result = "d";
				return result;
			case AxisFormat.LongDate:
				result = "D";
				return result;
			case AxisFormat.Time:
				result = "T";
				return result;
			case AxisFormat.DateTime:
				result = "G";
				return result;
			}
			// Fallback for None and any unlisted value: fixed-point, so 3 decimals gives "f3".
			result = "f" + this.decimals.ToString();
			return result;
		}
		string FormatValue(double value, CultureInfo culture)
		{
			switch (this.axisFormat)
			{
			case AxisFormat.Percentage:
				// The culture is cloned so setting the pattern does not change the caller's
				// culture; pattern 1 puts the percent sign directly after the number.
				culture = (CultureInfo)culture.Clone();
				culture.NumberFormat.PercentPositivePattern = 1;
				break;
			case AxisFormat.Date:
			case AxisFormat.LongDate:
			case AxisFormat.Time:
			case AxisFormat.DateTime:
				return this.FormatDateTime(DateConverter.ToDateTime(value), culture);
			}
			return value.ToString(this.formatString, culture);
		}
		double ParseValue(string text, CultureInfo culture)
		{
			// Divisor for the parsed number; it stays 1 except for percentages.
			double num = 1.0;
			NumberStyles numberStyles = NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint;
			AxisFormat axisFormat = this.axisFormat;
			AxisFormat axisFormat2 = axisFormat;
			if (axisFormat2 != AxisFormat.Currency)
			{
				if (axisFormat2 != AxisFormat.Number)
				{
					switch (axisFormat2)
					{
					case AxisFormat.Scientific:
						numberStyles |= NumberStyles.AllowExponent;
						break;
					case AxisFormat.Percentage:
					{
						// Drops the '%' and anything after it, and the result is divided by 100,
						// so "25%" parses to 0.25.
						int num2 = text.IndexOf('%');
						if (num2 >= 0)
						{
							text = text.Substring(0, num2);
						}
						num = 100.0;
						numberStyles |= (NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands);
						break;
					}
					case AxisFormat.Date:
					case AxisFormat.LongDate:
					case AxisFormat.Time:
					case AxisFormat.DateTime:
						// Date kinds parse the text as a date and convert it back to a double
						// through DateConverter.
						return DateConverter.ToOADate(DateTime.Parse(text, culture));
					}
				}
				else
				{
					numberStyles |= NumberStyles.AllowThousands;
				}
			}
			else
			{
				numberStyles |= (NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
			}
			return double.Parse(text, numberStyles, culture) / num;
		}
		internal ValueFormat Clone()
		{
			// A shallow copy, so the clone shares the same ambient reference.
			return (ValueFormat)base.MemberwiseClone();
		}
		internal string FormatNumberWithFormat(double value)
		{
			// Swaps in the standard string for one call to ignore any custom format, then restores
			// both fields.
			string text = this.formatString;
			int num = this.separatorIndex;
			this.formatString = this.GetStandardFormat();
			this.separatorIndex = -1;
			string result = this.FormatNumber(value);
			this.formatString = text;
			this.separatorIndex = num;
			return result;
		}
		public override string ToString()
		{
			return this.axisFormat.ToString();
		}
		[DefaultValue(""), NotifyParentProperty(true), SfxDescription("ValueFormat.CustomFormat")]
		public string CustomFormat
		{
			get
			{
				string result;
				if ((this.flags & FormatFlags.HasCustomFormat) == (FormatFlags)0)
				{
					// In standard mode the derived string is hidden and an empty string is
					// returned.
					result = "";
				}
				else
				{
					result = this.formatString;
				}
				return result;
			}
			set
			{
				this.formatString = value;
				if (string.IsNullOrEmpty(this.formatString))
				{
					this.flags &= ~FormatFlags.HasCustomFormat;
					this.separatorIndex = -1;
				}
				else
				{
					this.flags |= FormatFlags.HasCustomFormat;
					// For example, "d;T" gives index 1.
					this.separatorIndex = this.formatString.IndexOf(';');
				}
				// When the format was cleared this rebuilds the standard string and repaints; with
				// a custom format set, RefreshFormat returns at once.
				this.RefreshFormat(true);
			}
		}
		[DefaultValue(AxisFormat.None), SfxDescription("ValueFormat.Format"), NotifyParentProperty(true)]
		public AxisFormat Format
		{
			get
			{
				return this.axisFormat;
			}
			set
			{
				this.axisFormat = value;
				this.RefreshFormat(true);
			}
		}
		[DefaultValue(0), SfxDescription("ValueFormat.Decimals"), NotifyParentProperty(true)]
		public int Decimals
		{
			get
			{
				return this.decimals;
			}
			set
			{
				this.decimals = value;
				this.RefreshFormat(true);
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo Culture
		{
			get
			{
				// The culture is resolved from ambientCulture together with the current ambient.
				return this.ambientCulture.Get(this.ambient);
			}
			set
			{
				this.ambientCulture.Set(value);
			}
		}
		[Browsable(false)]
		public bool IsDateTime
		{
			get
			{
				// Counts Date and every member ordered after it in AxisFormat.
				return this.axisFormat >= AxisFormat.Date;
			}
		}
		[Browsable(false)]
		public bool IsDate
		{
			get
			{
				return this.axisFormat == AxisFormat.Date || this.axisFormat == AxisFormat.LongDate;
			}
		}
		[Browsable(false)]
		public bool IsTime
		{
			get
			{
				return this.axisFormat == AxisFormat.DateTime || this.axisFormat == AxisFormat.Time;
			}
		}
		[Browsable(false)]
		public bool IsPercentage
		{
			get
			{
				return this.axisFormat == AxisFormat.Percentage;
			}
		}
		public string FormatNumber(double d)
		{
			return this.FormatValue(d, this.Culture);
		}
		public string FormatDateTime(DateTime dt)
		{
			return this.FormatDateTime(dt, this.Culture);
		}
		public string FormatDateTime(DateTime dt, IFormatProvider format)
		{
			string result;
			// With "d;T" only "d" is used; an index of 0 (a leading ';') falls through to the
			// whole string.
			if (this.separatorIndex > 0)
			{
				result = dt.ToString(this.formatString.Substring(0, this.separatorIndex), format);
			}
			else
			{
				result = dt.ToString(this.formatString, format);
			}
			return result;
		}
		public double Parse(string s)
		{
			return this.ParseValue(s, this.Culture);
		}
	}
}
