/*
 * Holds optional display overrides for one cell, row or column: back, text and border colours,
 * border width and font style. Color.Empty, a width of -1 and an all-bits font style mean "not
 * set", and both constructors start with those values. Each property setter asks the attached
 * ambient, if there is one, to repaint the series. MergeFrom copies only the values that are set
 * in another instance onto this one, which lets broader settings be layered under narrower ones.
 */
namespace DravoTec.NetIEClient {
	using System;
	using System.Drawing;
	using System.Runtime.Remoting;
	using DravoTec.NetIEClient.Internal;

	public class CellAttributes: MarshalByRefObject, IRequiresAmbient, IPersistable {
		/// <summary>
		/// FontStyle is a flags enum, so -1 sets every bit and cannot be mistaken for Regular (0)
		/// or any usual combination.
		/// </summary>
		private const FontStyle UnknownFontStyle = (FontStyle)(-1);

		IAmbient ambient;

		Color backColor, textColor, borderColor;
		FontStyle fontStyle;
		int borderWidth;

		public CellAttributes() {
			this.fontStyle = UnknownFontStyle;
			this.borderWidth = -1;
		}

		public CellAttributes(IAmbient ambient): this() {
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase store) {
			store.Serialize("BackColor", ref this.backColor);
			store.Serialize("TextColor", ref this.textColor);
			store.Serialize("BorderColor", ref this.borderColor);
			store.Serialize("BorderWidth", ref this.borderWidth, -1);
			// The font style goes through the store by value and the result is assigned back,
			// unlike the fields above, which are passed by ref.
			this.fontStyle = (FontStyle)store.Serialize("FontStyle", this.fontStyle, UnknownFontStyle);
		}

		/// <summary>
		/// Only values that are set in attr overwrite this instance. For example, attr with
		/// BackColor Red and BorderWidth -1 changes only backColor. A border width must be above 0
		/// to be copied, so 0 is never taken. Returns true for any non-null attr, even if nothing
		/// was copied.
		/// </summary>
		internal bool MergeFrom(CellAttributes attr) {
			if (attr != null) {
				if (attr.BackColor != Color.Empty) {
					this.backColor = attr.BackColor;
				}
				if (attr.TextColor != Color.Empty) {
					this.textColor = attr.TextColor;
				}
				if (attr.BorderColor != Color.Empty) {
					this.borderColor = attr.BorderColor;
				}
				if (attr.BorderWidth > 0) {
					this.borderWidth = attr.BorderWidth;
				}
				if (attr.FontStyle != UnknownFontStyle) {
					this.fontStyle = attr.FontStyle;
				}
				return true;
			}
			return false;
		}

		// public members

		public Color BackColor {
			get {
				return this.backColor;
			}
			set {
				this.backColor = value;
				this.OnChange();
			}
		}

		public Color TextColor {
			get {
				return this.textColor;
			}
			set {
				this.textColor = value;
				this.OnChange();
			}
		}

		public Color BorderColor {
			get {
				return this.borderColor;
			}
			set {
				this.borderColor = value;
				this.OnChange();
			}
		}

		public FontStyle FontStyle {
			get {
				return this.fontStyle;
			}
			set {
				this.fontStyle = value;
				this.OnChange();
			}
		}

		public int BorderWidth {
			get {
				return this.borderWidth;
			}
			set {
				this.borderWidth = value;
				this.OnChange();
			}
		}

		/// <summary>
		/// Runs on every property set, even when the value is unchanged.
		/// </summary>
		private void OnChange() {
			if (this.ambient != null) {
				this.ambient.Repaint(RepaintFlags.InvalidateSeries);
			}
		}
	}
}
