/*
 * Describes the pen used for a drawn line: width, a color that may come from the ambient, a dash
 * style and start and end caps. Each setter repaints through the ambient when one is set, and
 * CreatePen turns the stored values into a GDI+ Pen. Serialization writes each value against its
 * default, and the default style comes from a virtual property that subclasses can change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using DravoTec.NetIEClient.Internal;


namespace DravoTec.NetIEClient
{
	[TypeConverter( typeof(ExpandableObjectConverter) )]
	public class Line : MarshalByRefObject, IPersistable, IRequiresAmbient
	{

		private IAmbient m_ambient;
		private int width;
		private AmbientColor color;
		private DashStyle style;
		private LineCap startCap;
		private LineCap endCap;


		public Line()
		{
		}

		public Line(ElementColor elementColor)
		 : this(null, elementColor)
		{
		}

		/// <summary>
		/// Width starts at 1, and the color wraps the given element color; it is resolved against
		/// the ambient each time it is read.
		/// </summary>
		internal Line(IAmbient ambient, ElementColor elementColor)
		{
			m_ambient = ambient;
			this.width = 1;
			this.color = new AmbientColor(elementColor);
		}

		void IPersistable.Serialize(bool save, IPersistBase pers)
		{
			this.Serialize( pers );
		}

		protected void Serialize(IPersistBase pers)
		{
			pers.Serialize("Width", ref this.width, 1);
			this.color.Serialize("Color", pers);
			// The default comes from DefaultStyle, so a subclass that overrides it also changes
			// which style is treated as the default when saved.
			this.style = (DashStyle)pers.Serialize("Style", (Enum)style, (Enum)DefaultStyle);
			this.startCap = (LineCap)pers.Serialize("StartCap", (Enum)startCap, (Enum)LineCap.Flat);
			this.endCap = (LineCap)pers.Serialize("EndCap", (Enum)endCap, (Enum)LineCap.Flat);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient (ambient);
		}

		protected void SetAmbient(IAmbient ambient)
		{
			this.m_ambient = ambient;
		}

		protected IAmbient Ambient
		{
			get
			{
				return this.m_ambient;
			}
		}

		/// <summary>
		/// Does nothing until an ambient is set; the ambient is cast to IAmbientDisplay, so it must
		/// implement that interface.
		/// </summary>
		protected void Repaint()
		{
			if (this.m_ambient != null)
			{
				((IAmbientDisplay)this.m_ambient).Repaint();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Pen CreatePen(Color color)
		{
			Pen pen;
			if (color.IsEmpty)
			{
				color = this.color.Get(m_ambient);
			}
			pen = new Pen(color, (float)this.width);
			if (this.style != DashStyle.Custom)
			{	// Set Pen style
				pen.DashStyle = this.style;
			}

			pen.StartCap = this.startCap;
			pen.EndCap   = this.endCap;
			return pen;
		}

		/// <summary>
		/// Subclasses override this to change both the saved default and the result of
		/// ShouldSerializeStyle.
		/// </summary>
		protected virtual DashStyle DefaultStyle
		{
			get
			{
				return DashStyle.Solid;
			}
		}

		public override string ToString()
		{
			return "Line attributes";
		}

		[NotifyParentProperty(true)]
		[SfxDescription("Line.Color")]
		public Color Color
		{
			get
			{
				// Read through the ambient each time, so a color taken from the ambient follows
				// changes to it.
				return this.color.Get(m_ambient);
			}
			set
			{
				this.color.Set(value);
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[SfxDescription("Line.Width")]
		[DefaultValue( 1 )]
		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[SfxDescription("Line.Style")]
		public DashStyle Style
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[SfxDescription("Line.StartCap")]
		[DefaultValue( typeof( LineCap ), "Flat" )]
		public LineCap StartCap
		{
			get
			{
				return this.startCap;
			}
			set
			{
				this.startCap = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[SfxDescription("Line.EndCap")]
		[DefaultValue( typeof( LineCap ), "Flat" )]
		public LineCap EndCap
		{
			get
			{
				return this.endCap;
			}
			set
			{
				this.endCap = value;
				Repaint();
			}
		}

		/// <summary>
		/// Follows the designer ShouldSerialize pattern: the color is persisted only when it was
		/// set on this line and not taken from the ambient.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public  bool ShouldSerializeColor()
		{
			return !this.color.IsFromAmbient;
		}

		/// <summary>
		/// The style is persisted only when it differs from DefaultStyle.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStyle()
		{
			return (this.Style != DefaultStyle);
		}
	}
}
