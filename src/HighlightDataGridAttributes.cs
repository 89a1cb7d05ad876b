using System;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;


namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Configures high lighting on data grid control.
	/// </summary>
	/// <remarks>
	/// Data Grid highligting is similar to other high lighting features.
	/// 
	/// To enable data grid high lighting on legends, you need to set the <b>Enabled</b> property to <b>true</b>.
	/// </remarks>
	public sealed class HighlightDataGridAttributes : HighlightLegendAttributes, IPersistable
	{
		/// <summary>
		/// Creates a new instance of the <see cref="HighlightDataGridAttributes"/>.
		/// </summary>
		public HighlightDataGridAttributes() 
		{
			// This Init hides the base one; the base constructor has already set the legend flags,
			// and this sets the grid defaults and colours.
			Init();
		}

		internal HighlightDataGridAttributes(IHighlightListener target) : base(target)
		{
			Init();
		}

		void Init()
		{
			// Defaults are immediate update with no text dimming and the Marker style; the
			// persistence defaults below match them.
			dgFlags=DataGridFlags.Immediate2;
			dgStyle=DataGridHighlightStyle.Marker;
			tcol=new AmbientColor(ElementColor.Series_TextAndBorder);
			col=new AmbientColor(ElementColor.Series_Hue);
			bcol=new AmbientColor(ElementColor.Series_Border);
		}

		void IPersistable.Serialize(bool writing, IPersistBase provider)
		{
			// Legend flags are written first, then the grid settings; the keys must not change or
			// saved charts lose their settings.
			SerializeState(provider);
			dgFlags=(DataGridFlags)provider.Serialize("GridFlags",	dgFlags,	DataGridFlags.Immediate2);
			dgStyle=(DataGridHighlightStyle)provider.Serialize("DataCells", dgStyle, DataGridHighlightStyle.Marker);
			// Colours resolve from the ambient palette until set, so the AmbientColor objects
			// persist themselves to keep that distinction.
			col.Serialize("Color", provider);
			bcol.Serialize("BorderColor", provider);
			tcol.Serialize("TextColor", provider);
			fntStyle=(FontStyle)provider.Serialize("FontStyle", fntStyle, FontStyle.Regular);
		}

		/// <summary>
		/// Gets or sets the color used when highlighting cells in the table.
		/// </summary>
		/// <value>An element of the <see cref="Color"/> structure. The initial value depends on the global palette.</value>
		public Color Color
		{
			get
			{
				return col.Get(Ambient);
			}
			set
			{
				col.Set(value);
			}
		}

		/// <summary>
		/// Gets or sets the border color used when highlighting cells in the table.
		/// </summary>
		/// <value>An element of the <see cref="Color"/> structure. The initial value depends on the global palette.</value>
		public Color BorderColor
		{
			get
			{
				return bcol.Get(Ambient);
			}
			set
			{
				bcol.Set(value);
			}
		}

		/// <summary>
		/// Gets or sets the text color used when highlighting cells in the table.
		/// </summary>
		/// <value>An element of the <see cref="Color"/> structure. The initial value depends on the global palette.</value>
		public Color TextColor
		{
			get
			{
				return tcol.Get(Ambient);
			}
			set
			{
				tcol.Set(value);
			}
		}

		/// <summary>
		/// Gets or sets the <b>FontStyle</b> to use when highlighting cells in the table.
		/// </summary>
		/// <value>An element of the <see cref="FontStyle"/> enumeration, default <b>Regular</b>.</value>
		public FontStyle FontStyle 
		{ 
			get 
			{ 
				return fntStyle; 
			} 
			set 
			{ 
				fntStyle=value;
			} 
		}

		/// <summary>
		/// Gets or sets whether to update immediately or in-between two highlights to the same type of data.
		/// </summary>
		/// <value><b>true</b> or <b>false</b>, default <b>true</b>.</value>
		public bool Immediate
		{
			get
			{
				return ((dgFlags & DataGridFlags.Immediate2)!=0);
			}
			set
			{
				if (value)
					dgFlags |= DataGridFlags.Immediate2;
				else
					dgFlags &=~(DataGridFlags.Immediate2);
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether to dim the adjacent unselected series/classes texts while data grid highlighting is in progress.
		/// </summary>
		/// <value><b>true</b> or <b>false</b>, default <b>false</b>.</value>
		public bool DimText
		{
			get
			{
				return ((dgFlags & DataGridFlags.DimText2)!=0);
			}
			set
			{
				if (value)
					dgFlags |= DataGridFlags.DimText2;
				else
					dgFlags &=~(DataGridFlags.DimText2);
			}
		}

		/// <summary>
		/// Gets or sets a value which determines which part of the data grid will be highlighted.
		/// </summary>
		/// <value>The <see cref="DataGridHighlightStyle"/> enum identifying what part of the data grid will be highlighted.</value>
		public DataGridHighlightStyle DataCells 
		{ 
			get 
			{ 
				return dgStyle; 
			} 
			set 
			{ 
				dgStyle=value;
			} 
		}

		internal void ApplyPaintState(HighlightPaintState data)
		{
			// A new brush and pen are made on each call; the paint state owns them and releases
			// them in Dispose.
			data.FillBrush=new SolidBrush(Color);
			data.BorderPen=new Pen(BorderColor);
			data.TextColorValue=TextColor;
			// A new font is made only for a non-regular style; OwnsResources marks that font for
			// disposal, and the font supplied by the caller is left alone.
			if (fntStyle!=FontStyle.Regular)
			{
				data.TextFont=new Font(data.TextFont, fntStyle);
				data.OwnsResources=true;
			}
			// Transparent text becomes Empty, so a transparent setting reads as no text colour
			// override.
			if (data.TextColorValue==Color.Transparent)
				data.TextColorValue=Color.Empty;
			data.ShouldDimText=DimText;
		}

		private DravoTec.NetIEClient.Internal.AmbientColor tcol;
		private DravoTec.NetIEClient.Internal.AmbientColor bcol;
		private DravoTec.NetIEClient.Internal.AmbientColor col;
		private FontStyle fntStyle;
		private DataGridFlags dgFlags;
		private DataGridHighlightStyle dgStyle;

		[Flags]
		internal enum DataGridFlags
		{
			Immediate2			= (1<<0),
			DimText2			= (1<<1)
		}
	}

	/// <summary>
	/// Holds the resources for one highlight paint pass and must be disposed afterwards.
	/// </summary>
	internal sealed class HighlightPaintState : IDisposable
	{
		public Brush FillBrush;
		public Pen BorderPen;
		public Font TextFont;
		public Color TextColorValue;
		public bool OwnsResources;
		public IHighlightManager Manager;
		public bool ShouldDimText;

		public HighlightPaintState(IHighlightManager highlighter)
		{
			Manager=highlighter;
			// Dimming is on until ApplyPaintState copies the DimText setting, which defaults to
			// false.
			ShouldDimText=true;
		}

		public void Dispose()
		{
			// Only a font created by ApplyPaintState is disposed; the brush and pen are disposed
			// whenever present.
			if (OwnsResources)
				TextFont.Dispose();
			if (BorderPen!=null)
				BorderPen.Dispose();
			if (FillBrush!=null)
				FillBrush.Dispose();
		}

	}

}
