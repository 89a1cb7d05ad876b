/*
 * Holds the drawing attributes a chart applies to a series or point. AttributesBase keeps them in
 * public fields, with two LineInfo structs for border and line and a PointLabelAttributesBase
 * struct for labels. Callers read and write fields by AttributeCode through GetAttribute and
 * SetAttribute, which box and unbox the values. AttributeCodeToMultiFlag maps a code to its
 * MultiFlag through a table indexed by the code's numeric value. Several boolean attributes live
 * as bits in flags, two of them inverted. The two structs persist themselves through IPersistBase,
 * passing a default to most calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.NetIEClient.Internal
{
		public sealed class        AttributesBase
    {
        //Defaults
        public const DravoTec.NetIEClient.MarkerShape  MarkerShapeDefault = DravoTec.NetIEClient.MarkerShape.Marble;
        /// <summary>
        /// The constructor assigns Marble and Dark directly instead of reading these constants, so
        /// changing a constant alone does not change a new object's defaults.
        /// </summary>
        public const DravoTec.NetIEClient.BorderEffect BorderEffectDefault = DravoTec.NetIEClient.BorderEffect.Dark;

        /// <summary>
        /// Bit set read and written through IsFlag and SetFlag; Visible and Border_Visible are
        /// stored inverted as HideSeries and NoBorders, so a zero flags value reads as visible with
        /// borders.
        /// </summary>
        public AttributesFlags             flags;
        public  short                      volume;       				public  DravoTec.NetIEClient.BorderEffect borderEffect; 
        public  DravoTec.NetIEClient.BarShape  barShape;       
        public  System.Drawing.Image         image;        				public  DravoTec.NetIEClient.FillMode  fillMode;     
        public  System.Drawing.Color         color;        				public  System.Drawing.Color         alternateColor;
        public  System.Drawing.Drawing2D.HatchStyle  pattern;      				public  DravoTec.NetIEClient.Link      link;         
        public  short                        sliceSeparation;
		/// <summary>
		/// LineInfo is a struct, so border and line are stored inline; member writes such as
		/// line.width = 2 change this object directly, which compiles only because these are
		/// fields, not properties.
		/// </summary>
		public  LineInfo                      border;       				public  LineInfo                      line;         
        public  short                        markerSize;   				public  DravoTec.NetIEClient.MarkerShape  markerShape;  
        public  PointLabelAttributesBase         pointLabels;  				public  DravoTec.NetIEClient.AxisX        axisX;        
		public DravoTec.NetIEClient.AxisY        axisY;        				public  string                        text;         
        public  DravoTec.NetIEClient.Stacked           stacked;      				public  DravoTec.NetIEClient.Gallery      gallery;      
        public  short                        markerStep;   				public  System.Drawing.Font          markerFont;   
        public int                         seriesIndex;  				public  int                         pointIndex;   
        /// <summary>
        /// source and multiMask are cleared by Clone, so a copy never carries them over from the
        /// original.
        /// </summary>
        public object                      source;       				public  MultiFlag                       multiMask;     
        /// <summary>
        /// GetReqSeries asks galleryType for the series count of galleryIndex, so both must be set
        /// before that call.
        /// </summary>
        public IGalleryType                galleryType;  				public  IGalleryTypeEx    galleryTypeEx; 
        public int                         galleryIndex;


		public GalleryProp								   typeProp;

        /// <summary>
        /// Defaults set here match the defaults PointLabelAttributesBase and LineInfo use when
        /// serializing: Center/Far alignment, border width 1, line width 2.
        /// </summary>
        public AttributesBase()
        {
            line.width       = 2;
            border.width     = 1;

            flags            = AttributesFlags.None;
            volume           = 75;

            // Assigning a fresh struct zeroes every label field, so visible starts false, angle 0
            // and font null before the two alignments are set.
            pointLabels      = new PointLabelAttributesBase();
            pointLabels.alignment          = StringAlignment.Center;
            pointLabels.lineAlignment      = StringAlignment.Far;

            fillMode         = FillMode.Solid;

            // Color.Empty compares unequal to every ARGB colour, transparent black included, so
            // equality tests can tell it apart.
            color            = Color.Empty;
            alternateColor   = Color.Empty;

            gallery          = Gallery.Lines;
            stacked          = Stacked.No;
            markerStep       = 1;
            markerShape      = MarkerShape.Marble;
            markerSize       = 3;
            borderEffect     = BorderEffect.Dark;
            text             = String.Empty;
            barShape         = BarShape.Rectangle;
            pattern          = (HatchStyle)(-1);
        }

        public AttributesBase Clone()
        {
			// MemberwiseClone is shallow: value fields and the inline structs are copied, but
			// references such as image, markerFont, pointLabels.font and galleryType point to the
			// same objects as the original's, so disposing one through the clone affects both.
			AttributesBase clone=(AttributesBase)MemberwiseClone();

            // Reset on the copy only; multiMask becomes zero, with no MultiFlag bits set.
            clone.source        = null;
            clone.multiMask     =(MultiFlag)0;
			return clone;
        }

		public bool IsFlag(AttributesFlags flag)
		{
			// True when any bit of flag is set, so a combined mask passes even if only one of its
			// bits is present.
			return (flags&flag)!=0;
        }

		public void SetFlag(AttributesFlags flag, bool set)
		{
			// set true ORs the bits in; false clears exactly those bits and leaves the others,
			// e.g. flags HideSeries|NoBorders with SetFlag(NoBorders,false) leaves HideSeries.
			if(set)
				flags |= flag;
			else
				flags &= (~flag);
        }

        public int GetReqSeries()
        {
            // Throws NullReferenceException when galleryType is unassigned, since the constructor
            // never sets it.
            return(galleryType.GetNumSeries(galleryIndex));
        }

        public object GetAttribute(AttributeCode attributeCode)
        {
            // Each case boxes its field; the four flag-backed codes are derived from bits, and
            // Visible and Border_Visible negate theirs. Tag always yields null and
            // DelayedMultiMask a boxed int 0, since no field backs them.
            switch(attributeCode)
            {
                case AttributeCode.PointLabels_TextColor   :return(pointLabels.textColor       );
                case AttributeCode.Gallery                 :return(gallery                     );
                case AttributeCode.Line_EndCap             :return(line.endCap                 );
                case AttributeCode.Border_BetweenSegments  :return(IsFlag(AttributesFlags.InternalBorder));
                case AttributeCode.Volume                  :return(volume                      );
                case AttributeCode.SeparateSlice           :return(sliceSeparation             );
                case AttributeCode.PointLabels_Format      :return(pointLabels.format          );
                case AttributeCode.AxisX                   :return(axisX                       );
                case AttributeCode.Border_Width            :return(border.width                );
                case AttributeCode.MarkerFont              :return(markerFont                  );
                case AttributeCode.DelayedMultiMask        :return(0                           );
                case AttributeCode.Color                   :return(color                       );
                case AttributeCode.Line_StartCap           :return(line.startCap               );
                case AttributeCode.Line_Width              :return(line.width                  );
                case AttributeCode.Border_Color            :return(border.color                );
                case AttributeCode.PointLabels_Offset      :return(pointLabels.offset          );
                case AttributeCode.PointLabels_BorderWidth :return(pointLabels.borderWidth     );
                case AttributeCode.Border_Effect           :return(borderEffect                );
                case AttributeCode.AlternateColor          :return(alternateColor              );
                case AttributeCode.Border_Visible          :return(!IsFlag(AttributesFlags.NoBorders)           );
				case AttributeCode.PointLabels_LineAlignment :return(pointLabels.lineAlignment    );
                case AttributeCode.Border_Style            :return(border.dashStyle            );
                case AttributeCode.Tag                     :return(null                        );
                case AttributeCode.PointLabels_Alignment   :return(pointLabels.alignment       );
                case AttributeCode.PointLabels_Angle       :return(pointLabels.angle           );
                case AttributeCode.Line_Style              :return(line.dashStyle              );
                case AttributeCode.Pattern                 :return(pattern                     );
                case AttributeCode.BarShape                :return(barShape                    );
                case AttributeCode.AxisY                   :return(axisY                       );
                case AttributeCode.Stacked                 :return(stacked                     );
                case AttributeCode.Link                    :return(link                        );
                case AttributeCode.PointLabels_Font        :return(pointLabels.font            );
                case AttributeCode.MarkerStep              :return(markerStep                  );
                case AttributeCode.PointLabels_RichText    :return(pointLabels.richText        );
                case AttributeCode.MarkerSize              :return(markerSize                  );
                case AttributeCode.MarkerShape             :return(markerShape                 );
                case AttributeCode.Border_UseForLines      :return(IsFlag(AttributesFlags.UseBorderForLines)    );
                case AttributeCode.FillMode                :return(fillMode                    );
                case AttributeCode.PointLabels_BorderColor :return(pointLabels.borderColor     );
                case AttributeCode.Picture                 :return(image                       );
                case AttributeCode.PointLabels_BackColor   :return(pointLabels.backColor       );
                case AttributeCode.PointLabels_Visible     :return(pointLabels.visible         );
                case AttributeCode.Visible                 :return(!IsFlag(AttributesFlags.HideSeries)          );
                case AttributeCode.Text                    :return(text                        );
                // Any code without a case, including values outside the enum, raises
                // ArgumentException with the ErrAttrCode resource text.
                default                                : throw new ArgumentException(DravoTec.NetIEClient.Chart.GetResourceString("ErrAttrCode"));
            }
        }

        public void SetAttribute(AttributeCode attributeCode, object thisValue)
        {
            // Casts unbox, so thisValue must be the exact boxed type: a boxed int for Volume
            // throws InvalidCastException even though 75 fits a short, and null throws for every
            // value-type case. Visible and Border_Visible store the negation; e.g.
            // SetAttribute(Visible, false) sets HideSeries.
            switch(attributeCode)
            {
                case AttributeCode.PointLabels_TextColor     :  pointLabels.textColor       = (Color)thisValue;         break;
                case AttributeCode.Gallery                   :  gallery                     = (Gallery)thisValue;       break;
                case AttributeCode.Line_EndCap               :  line.endCap                 = (LineCap)thisValue;       break;
                case AttributeCode.Border_BetweenSegments    :  SetFlag(AttributesFlags.InternalBorder,(bool)thisValue);        break;
                case AttributeCode.Volume                    :  volume                      = (short)thisValue;         break;
                case AttributeCode.PointLabels_Visible       :  pointLabels.visible         = (bool)thisValue;          break;
                case AttributeCode.PointLabels_Format        :  pointLabels.format          = (string)thisValue;        break;
                case AttributeCode.AxisX                     :  axisX                       = (AxisX)thisValue;         break;
                case AttributeCode.Border_Width              :  border.width                = (short)thisValue;         break;
                case AttributeCode.MarkerFont                :  markerFont                  = (Font)thisValue;          break;
                // DelayedMultiMask and Tag are accepted and ignored, so setting them neither
                // throws nor changes anything.
                case AttributeCode.DelayedMultiMask          :  break;
                case AttributeCode.Color                     :  color                       = (Color)thisValue;         break;
                case AttributeCode.Line_StartCap             :  line.startCap               = (LineCap)thisValue;       break;
                case AttributeCode.Line_Width                :  line.width                  = (short)thisValue;         break;
                case AttributeCode.Border_Color              :  border.color                = (Color)thisValue;         break;
                case AttributeCode.PointLabels_Offset        :  pointLabels.offset          = (Point)thisValue;         break;
                case AttributeCode.PointLabels_BorderColor   :  pointLabels.borderColor     = (Color)thisValue;         break;
                case AttributeCode.Border_Effect             :  borderEffect                = (BorderEffect)thisValue;  break;
                case AttributeCode.FillMode                  :  fillMode                    = (FillMode)thisValue;      break;
                case AttributeCode.Visible                   :  SetFlag(AttributesFlags.HideSeries,!(bool)thisValue);           break;
                case AttributeCode.PointLabels_LineAlignment :  pointLabels.lineAlignment   = (StringAlignment)thisValue; break;
                case AttributeCode.Border_Style              :  border.dashStyle            = (DashStyle)thisValue;     break;
                case AttributeCode.PointLabels_Font          :  pointLabels.font            = (Font)thisValue;          break;
                case AttributeCode.PointLabels_Alignment     :  pointLabels.alignment       = (StringAlignment)thisValue;break;
                case AttributeCode.Border_Visible            :  SetFlag(AttributesFlags.NoBorders,!(bool)thisValue);           break;
                case AttributeCode.PointLabels_Angle         :  pointLabels.angle           = (short)thisValue;         break;
                case AttributeCode.Line_Style                :  line.dashStyle              = (DashStyle)thisValue;     break;
                case AttributeCode.SeparateSlice             :  sliceSeparation             = (short)thisValue;         break;
                // Pattern accepts a boxed short or the boxed HatchStyle that GetAttribute returns.
                case AttributeCode.Pattern                   :  pattern                     = thisValue is HatchStyle ? (HatchStyle)thisValue : (HatchStyle)((short)thisValue);break;
                case AttributeCode.BarShape                  :  barShape                    = (BarShape)thisValue;      break;
                case AttributeCode.AxisY                     :  axisY                       = (AxisY)thisValue;         break;
                case AttributeCode.Stacked                   :  stacked                     = (Stacked)thisValue;       break;
                case AttributeCode.Link                      :  link                        = (Link)thisValue;          break;
                case AttributeCode.PointLabels_BorderWidth   :  pointLabels.borderWidth     = (short)thisValue;         break;
                case AttributeCode.MarkerStep                :  markerStep                  = (short)thisValue;         break;
                case AttributeCode.PointLabels_RichText      :  pointLabels.richText        = (bool)thisValue;          break;
                case AttributeCode.MarkerSize                :  markerSize                  = (short)thisValue;         break;
                case AttributeCode.MarkerShape               :  markerShape                 = (MarkerShape)thisValue;   break;
                case AttributeCode.Border_UseForLines        :  SetFlag(AttributesFlags.UseBorderForLines,(bool)thisValue);     break;
                case AttributeCode.AlternateColor            :  alternateColor              = (Color)thisValue;         break;
                case AttributeCode.Picture                   :  image                       = (System.Drawing.Image)thisValue;       break;
                case AttributeCode.PointLabels_BackColor     :  pointLabels.backColor       = (Color)thisValue;         break;
                case AttributeCode.Tag                       :  break;
                case AttributeCode.Text                      :  text                        = (string)thisValue;        break;
                default                                  :  throw new ArgumentException(DravoTec.NetIEClient.Chart.GetResourceString("ErrAttrCode"));
            }
        }

        public static MultiFlag AttributeCodeToMultiFlag(AttributeCode attribute)
        {
            // Indexes the table by the code's numeric value; a code outside 0..43 throws
            // IndexOutOfRangeException rather than the ArgumentException the other methods use.
            return _multiFlags[(int)attribute];
        }

        /// <summary>
        /// Entry n is the flag for the AttributeCode whose value is n, so this list must follow
        /// that enum's order and length. Several codes share one flag: BorderWidth, BorderStyle,
        /// LineCap and Border appear twice, and PointLabelAlignment and PointLabels three times.
        /// The final entry maps to no flag.
        /// </summary>
        private	static MultiFlag[] _multiFlags = new MultiFlag[] {
															MultiFlag.CylSides,
															MultiFlag.MarkerShape,
															MultiFlag.MarkerSize,
															MultiFlag.Picture,
															MultiFlag.Volume,
															MultiFlag.BorderWidth,
															MultiFlag.BorderStyle,
															MultiFlag.BorderWidth,
															MultiFlag.BorderStyle,
															MultiFlag.BorderColor,
															MultiFlag.PointLabelAlignment,
															MultiFlag.PointLabelAngle,
															MultiFlag.FillMode,
															MultiFlag.BorderEffect,
															MultiFlag.Color,
															MultiFlag.BkColor,
															MultiFlag.Link,
															MultiFlag.MarkerStep,
															MultiFlag.Stacked,
															MultiFlag.AxisY,
															MultiFlag.AxisX,
															MultiFlag.Gallery,
															MultiFlag.Pattern,
															MultiFlag.Visible,
															MultiFlag.Border,
															MultiFlag.PointLabels,
															MultiFlag.SeparateSlice,
															MultiFlag.PointLabelTextColor,
															MultiFlag.PointLabelBackColor,
															MultiFlag.PointLabelBorderColor,
															MultiFlag.PointLabelBorderWidth,
															MultiFlag.PointLabelFont,
															MultiFlag.Tag,
															MultiFlag.Text,
															MultiFlag.LineCap,
															MultiFlag.LineCap,
															MultiFlag.InternalBorder,
															MultiFlag.MarkerFont,
															MultiFlag.PointLabelAlignment,
															MultiFlag.PointLabelAlignment,
															MultiFlag.PointLabels,
															MultiFlag.PointLabels,
															MultiFlag.Border,
															0,
														};
    }

	/// <summary>
	/// Pen settings for a border or a line, compared by value over all five fields and persisted
	/// under Width, Color, Style, StartCap and EndCap.
	/// </summary>
	public struct LineInfo : IPersistable
	{
		public short       width     ;
		public System.Drawing.Color       color     ;
		public System.Drawing.Drawing2D.DashStyle dashStyle ;
		public System.Drawing.Drawing2D.LineCap   startCap  ;
		public System.Drawing.Drawing2D.LineCap   endCap    ;

		public Pen CreatePen()
		{
			// Returns a new Pen on each call; Pen is IDisposable and the caller owns it.
			Pen createdPen=new Pen(color,(float)width);
			// A Custom dash style is not copied, leaving the pen's default Solid style.
			if(dashStyle!=DashStyle.Custom)
				createdPen.DashStyle=dashStyle;
			createdPen.StartCap=startCap;
			createdPen.EndCap=endCap;			
			return createdPen; 
		}

		public void Serialize(bool saving, IPersistBase pers)
		{
			// saving is not consulted; the same field calls are made whichever way pers is
			// running.
			Serialize(pers, (short)1);
		}

		/// <summary>
		/// The default width is 1 for a border; the series line passes its own default, 2.
		/// </summary>
		internal void Serialize(IPersistBase pers, short defaultWidth)
		{
			pers.Serialize("Width",ref width,defaultWidth);
			pers.Serialize("Color",ref color);
			// Each enum field is passed by value with its default, and the returned object is cast
			// back to the enum and assigned.
			dashStyle = (System.Drawing.Drawing2D.DashStyle)pers.Serialize("Style", dashStyle, System.Drawing.Drawing2D.DashStyle.Solid );
			startCap = (System.Drawing.Drawing2D.LineCap)pers.Serialize("StartCap", startCap, System.Drawing.Drawing2D.LineCap.Flat );
			endCap = (System.Drawing.Drawing2D.LineCap)pers.Serialize("EndCap", endCap, System.Drawing.Drawing2D.LineCap.Flat );
		}

		public override bool Equals(object obj)
		{
			// The exact-type check rejects null and boxed values of other types before the
			// unboxing cast.
			if(obj==null || this.GetType()!=obj.GetType())
				return false;
			LineInfo temp=(LineInfo)obj;
			return this.Equals(ref temp);
		}

		public override int GetHashCode() 
		{
			// Hashes only width and color; values equal under Equals share both, so the contract
			// holds, while lines differing only in dash style or caps collide, e.g. width 2 red
			// Solid and width 2 red Dash hash alike.
			return (int)width+color.GetHashCode();
		}

		public bool Equals(ref LineInfo line)
		{
			// Equivalent to an && over all five fields, stopping at the first mismatch.
			return	width!=line.width?false:
					color!=line.color?false:
					dashStyle!=line.dashStyle?false:
					startCap!=line.startCap?false:
					endCap==line.endCap;
		}

		public static bool operator == (LineInfo a, LineInfo b) 
		{
            // b is a by-value copy, so passing it by ref cannot alter the caller's struct.
            return(a.Equals(ref b));
        }
		public static bool operator != (LineInfo a, LineInfo b) 
		{
            return(!a.Equals(ref b));
        }
	}

	/// <summary>
	/// Label settings stored inline in AttributesBase.pointLabels; Clone copies them by value, but
	/// the font reference is shared.
	/// </summary>
	public struct PointLabelAttributesBase : IPersistable
	{
		public bool        visible     ;
		public short       angle       ;
		public StringAlignment   alignment   ;
		public StringAlignment   lineAlignment;
		public System.Drawing.Font         font        ;
		public System.Drawing.Color        textColor   ;
		public System.Drawing.Color        backColor   ;
		public System.Drawing.Color        borderColor ;
		public short       borderWidth ;
		public System.Drawing.Point        offset      ;
		public string                 format      ;
		public bool                   richText    ;

		public void Serialize(bool saving, IPersistBase pers)
		{
			// Each block runs only when its FileContents bit is set, so a pers limited to Fonts
			// handles font alone and leaves the other fields untouched.
			if((pers.FileContents & FileContents.General)!=0)
			{
				// The defaults for Visible, Angle and RichText equal a zeroed struct's values.
				pers.Serialize("Visible",ref visible, false);
				pers.Serialize("Angle",ref angle, (short)0);
				pers.Serialize("Format",ref format);
				alignment = (StringAlignment)pers.Serialize("Alignment", alignment, StringAlignment.Center );
				lineAlignment = (StringAlignment)pers.Serialize("LineAlignment", lineAlignment, StringAlignment.Far );
				pers.Serialize("Offset",ref offset);
				pers.Serialize("RichText",ref richText, false);
			}
			if((pers.FileContents & FileContents.Fonts)!=0)
			{
				pers.Serialize("Font",ref font);
			}
			if((pers.FileContents & FileContents.ColorsAndStyles)!=0)
			{
				pers.Serialize("TextColor",ref textColor);
				pers.Serialize("BackColor",ref backColor);
				pers.Serialize("BorderColor",ref borderColor);
				pers.Serialize("BorderWidth",ref borderWidth, (short)1);
			}
		}
	}
}
