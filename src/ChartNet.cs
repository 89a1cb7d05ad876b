/*
 * Connects the Chart control to the library's internal host interfaces: legend assembly,
 * data-change callbacks, link macros, frame painting, dual-data switching and coordinate
 * conversion. Data events arrive through the IDataAmbient methods, which update axes, series
 * attributes and conditional attributes, then queue work through RequestRepaint or scaleInfo's
 * pending flags. The legend item array is built on first read and cached in LegendItems until
 * ReloadLegendBox clears it. Dual-data mode swaps ActiveData between dataValues and a duplicate,
 * parking the raw data's attributes and labels in SavedState until the mode is turned off.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
namespace DravoTec.NetIEClient
{
	public partial class Chart
		: Control
		, IContainerX
		, IDeserializationCallback
		, IFrameClient
		, IAdornmentHost
		, IDualData
		, IDataAmbient
		, IPaintDCHost
		, IPersistable // persistence
		, IHitTestHandler
	{
		private const RepaintFlags DataResizedFlags = (RepaintFlags)36864;

#region IAmbient Members

/// <summary>
/// The cached array holds, in order: Series, conditional attributes, AxisX, then each axis's custom
/// grid lines and sections, legend custom items, and the gallery type. Axis and legend collections
/// are added only when their ShouldSerialize check passes. Every collected object must implement
/// ILegendItemCollection, or CopyTo throws.
/// </summary>
ILegendItemCollection[] DravoTec.NetIEClient.Internal.IAmbient.LegendBoxItems
{
	get
	{
		if(LegendItems==null)
		{
			// Collect items
			ArrayList					list	= new ArrayList();

			list.Add(Series);
			if(conditionalAttributes!=null)
				list.Add(conditionalAttributes);

			list.Add(AxisX);
			Axis[]						axes	= GetAxes(true);
			for(int i=0;i<axes.Length;i++)
			{
				Axis					axis	= axes[i];
				if(axis.ShouldSerializeCustomGridLines())
					list.Add(axis.CustomGridLines);
				if(axis.ShouldSerializeSections())
					list.Add(axis.Sections);
			}

			if(legendBox!=null && legendBox.ShouldSerializeCustomItems())
				list.Add(legendBox.CustomItems);

			if(globalAttributes.GalleryType is ILegendItemCollection)
				list.Add(globalAttributes.GalleryType);

			LegendItems						= new ILegendItemCollection[list.Count];
			list.CopyTo(LegendItems);
		}
		return LegendItems;
	}
}
/// <summary>
/// Clearing the cache makes the next LegendBoxItems read rebuild the list, so legend changes show
/// up after series or attribute swaps.
/// </summary>
void DravoTec.NetIEClient.Internal.IAmbient.ReloadLegendBox()
{
	LegendItems						= null;
}
void DravoTec.NetIEClient.Internal.IAmbient.UpdateScaleInfo(DravoTec.NetIEClient.Internal.IGraphicsEx graphics,bool bLogical,System.Drawing.Rectangle r)
{
	// A full layout pass, which may adjust r by reference, runs only for logical updates with a
	// non-empty rectangle; every other call just refreshes graphics.
	if(!r.IsEmpty && bLogical)
		RefreshLayout(graphics,bLogical,ref r);
	else
		RefreshGraphics(graphics,bLogical);
}
bool DravoTec.NetIEClient.Internal.IAmbient.RightToLeft
{
	get {return AdornmentPainter.IsRightToLeft(Culture);}
}
void DravoTec.NetIEClient.Internal.IAmbient.RemoveSeriesAttributes(int series)
{
	if(seriesAttributes!=null)
		seriesAttributes.RemoveAndRenumber(series);
}

void DravoTec.NetIEClient.Internal.IAmbient.AfterUserChange()
{
	NotifyUserChanged();
}
bool DravoTec.NetIEClient.Internal.IAmbient.HasEvent
{
	get
	{
		// Reports the Option7 bit of internalFlags.
		return (internalFlags&ImageFlags.Option7)!=0;
	}
}
bool DravoTec.NetIEClient.Internal.IAmbient.HasExtensions
{
	get
	{
		return extensions!=null && extensions.Count>0;
	}
}
#endregion

#region IDataAmbient Members

bool DravoTec.NetIEClient.Internal.IDataAmbient.FitNewValue(Axis pAxis,int iSeries,int iPoint,double fVal)
{
	bool				bFit;
	// Conditional attributes are reapplied to the point whether or not the value fits; the return
	// value reports only the axis fit.
	bFit=pAxis.IncludeValue(fVal);
	if(conditionalAttributes!=null)
		conditionalAttributes.ApplyToPoint(ActiveData,iSeries,iPoint);
	return bFit;
}

void DravoTec.NetIEClient.Internal.IDataAmbient.DataSizeChanged(DravoTec.NetIEClient.Internal.IData sender)
{
	// Series attributes are resized to match the data before the repaint is queued with the
	// data-resized flag set.
	if(seriesAttributes!=null)
		seriesAttributes.SyncWithData(ActiveData);
	RequestRepaint(DataResizedFlags);
}
/// <summary>
/// The data has changed, update dependent stuff
/// </summary>
void DravoTec.NetIEClient.Internal.IDataAmbient.DataChanged(DravoTec.NetIEClient.Internal.IData sender)
{
	// Extensions and gallery conversion react only to changes in the raw data, not in the
	// duplicate used in dual mode. Stacked charts also queue a Y rescale, since every stacked
	// total can shift when one value changes.
	if(sender==this.dataValues)
	{
		if(extensions != null)
		{
			extensions.InvokeMatchingMethods(StepKind.Step4, IDataXMethod.DataChanged, new object[0]);
		}
		if(globalAttributes.GalleryTypeEx!=null){
			globalAttributes.GalleryTypeEx.ConvertData(globalAttributes.GalleryIndex);
		}
	}
	if((int)globalAttributes.Attributes.stacked!=0 || globalAttributes.HasMultiFlag(MultiFlag.Stacked))
	{
		RequestRepaint(RepaintFlags.RescaleY);
	}
}

/// <summary>
/// Let constraint axes manage whether autoscaling can be performed.
/// </summary>
void DravoTec.NetIEClient.Internal.IDataAmbient.AdjustAxesScale()
{
	// Only axes with AutoScale set are adjusted; fixed-scale axes keep their range.
	foreach(Axis axis in GetAxes(true))
	{
		if(axis.AutoScale)
		{
			axis.AdjustScale();
		}
	}
}

void DravoTec.NetIEClient.Internal.IDataAmbient.ResetAxesScale()
{
	foreach(Axis axis in GetAxes(true))
	{
		// Autoscaled axes carrying the DoNotReset style keep their current scale.
		if(axis.AutoScale && (axis.Style&AxisStyles.DoNotReset)==0){
			axis.ResetScale();
		}
	}
}

SeriesAttributesCollection DravoTec.NetIEClient.Internal.IDataAmbient.GetSeriesAttributes(DravoTec.NetIEClient.Internal.IData pVals)
{
	// When dual mode has saved state, a query about any data other than ActiveData (the raw
	// values) gets the saved attributes that belong to it. Otherwise the live Series collection is
	// returned.
	if(pVals != ActiveData && SavedState != null) return SavedState.SeriesAttributes;
	return Series;
}
DravoTec.NetIEClient.Internal.ILabelCollection DravoTec.NetIEClient.Internal.IDataAmbient.GetValuesLegend(DravoTec.NetIEClient.Internal.IData pVals, bool hasKeyLabels) 
{
	// Same rule as for series attributes. hasKeyLabels picks point or key labels, otherwise series
	// or plain labels.
	if(pVals != ActiveData && SavedState != null) {
		if(hasKeyLabels) return SavedState.PointLabels;
		return SavedState.SeriesLabels;
	}
	if(hasKeyLabels) return AxisX.KeyLabels;
	return AxisX.Labels;
}

void DravoTec.NetIEClient.Internal.IDataAmbient.ReadFromDataProvider(DravoTec.NetIEClient.Internal.IDataProvider dataProvider)
{
	// The previous source is captured first so the settings object can compare or release it after
	// the new provider is assigned.
	object pOld						= DataSource;
	DataSource						= dataProvider;
	DataSourceSettings.SetDataSource(pOld);
}

void DravoTec.NetIEClient.Internal.IDataAmbient.SetData(DataValues pData)
{
	ActiveData							= pData;
	scaleInfo.LoadData();
}
System.ComponentModel.ISite DravoTec.NetIEClient.Internal.IDataAmbient.Site
{
	get
	{
		return Site;
	}
}
void DravoTec.NetIEClient.Internal.IDataAmbient.ChangeDataSourceAtDesignTime()
{
	// Outside design mode nothing happens. Otherwise the field map and series text are cleared,
	// and the data member selector is rebuilt on the next repaint.
	if(!(IsDesignMode)) return;
	FieldMapCollection fields = DataSourceSettings.Fields;
	if(fields!=null)
		fields.Clear();
	IDataEx fpData = dataValues;
	if(fpData!=null)
		fpData.GetSeriesAttributes().ClearText();
	RequestRepaint(RepaintFlags.BuildDataMemberSelector);
}
#endregion

#region ILinkHost Members

string DravoTec.NetIEClient.Internal.ILinkHost.ExpandMacros(string pVal,DravoTec.NetIEClient.Internal.IUIObject obj)
{
	// Point and series indexes come from the UI object. obj must also implement IHitTestElement,
	// or the cast throws.
	int 							off		= (int)obj.GetValue(UIValue.Point);
	int 							index	= (int)obj.GetValue(UIValue.Series);
	return GetInfoString(pVal,((IHitTestElement)obj).HitType,index,off,DravoTec.NetIEClient.Internal.GetInfoStringFlag.Url);
}

bool DravoTec.NetIEClient.Internal.ILinkHost.HasUrls
{
	get
	{
		return (this.internalFlags&ImageFlags.Option1)!=0;
	}
	set
	{
		// The Option1 bit and highlightSettings.Url are always set together.
		if(value)
			this.internalFlags|=ImageFlags.Option1;
		else
			this.internalFlags&=~ImageFlags.Option1;
		highlightSettings.Url = value;
	}
}

int DravoTec.NetIEClient.Internal.ILinkHost.GetExtensionIndex(object s)
{
	// Returns -1 when no extensions exist.
	return extensions!=null?extensions.IndexOf(s):-1;
}
#endregion
#region IFrameClient Members

void DravoTec.NetIEClient.Internal.IFrameClient.GetAdornmentInfo(ref DravoTec.NetIEClient.Internal.AdornmentInfo oInfo)
{
	oInfo.clrBack						= BackColor;
	oInfo.adornmentBack					= frame.Background;
	oInfo.clrExternal					= PageColor;
	oInfo.host							= this;
	oInfo.dockBorder					= (DravoTec.NetIEClient.Internal.DockBorder)0;
}

void DravoTec.NetIEClient.Internal.IFrameClient.PaintClient(DravoTec.NetIEClient.Internal.PaintBar which,DravoTec.NetIEClient.Internal.IGraphicsEx graphics,ref System.Drawing.Rectangle rectFrame)
{
	System.Drawing.Rectangle	r=rectFrame;
	// The clip limits the bar's painting to its frame rectangle and is reset afterwards so that
	// later drawing is not clipped.
	graphics.Graphics.SetClip(r);
	BeginPaintBar(which,graphics);
	graphics.Graphics.ResetClip();
}
#endregion
#region IDual Members
/// <summary>
/// Retrieves a DataValues object
/// </summary>
DravoTec.NetIEClient.Internal.IDataEx IDualData.Data
{
	get {return ActiveData;}
}
/// <summary>
/// Retrieves a DataValues object
/// </summary>
DravoTec.NetIEClient.Internal.IDataEx IDualData.RawData
{
	get {return dataValues;}
}
/// <summary>
/// Used to switch to another values object
/// </summary>
bool IDualData.DualData
{
	get
	{
		// Dual mode is on only when ActiveData is neither the raw data nor its compacted form.
		return !(ActiveData==dataValues || ((IDataEx)dataValues).CompactedData==ActiveData);
	}
	set
	{	
		// Setting the current value again returns early, so SavedState is never overwritten by a
		// second save.
		if(value==((IDualData)this).DualData) 
			return;

		if(value)
		{
			// Entering dual mode stores the multi mask, series and point attributes and axis
			// labels, then clears them so the duplicated data starts without them.
			SavedState					= new CachedSeriesState();
			SavedState.Flags			=globalAttributes.MultiMask;
			SavedState.SeriesAttributes	=Series;
			SavedState.PointAttributes	=Points;
			AxisX.SaveLabels(ref SavedState.SeriesLabels,ref SavedState.PointLabels);

			this.seriesAttributes		= null;
			this.pointAttributes		= null;
			this.globalAttributes.MultiMask	= 0;

			ActiveData=dataValues.Duplicate();
		}
		else
		{
			// Leaving dual mode points ActiveData back at the raw data and restores the saved mask
			// and attributes before discarding SavedState.
			ActiveData=dataValues;
			if(SavedState!=null)
			{
				globalAttributes.MultiMask	= SavedState.Flags;
				seriesAttributes			= SavedState.SeriesAttributes;
				pointAttributes				= SavedState.PointAttributes;
				AxisX.SaveLabels(ref SavedState.SeriesLabels,ref SavedState.PointLabels);
			}
			SavedState=null;
		}

		// Both directions reload scale data, rebind conditional attributes, reset the legend cache
		// and request a full repaint. Conditional attributes are recalculated only on return to
		// the raw data.
		scaleInfo.LoadData();
		if(conditionalAttributes!=null)
		{
			conditionalAttributes.BindPointAttributes();
			if(!value)
				conditionalAttributes.Recalculate();
		}
		((IAmbient)this).ReloadLegendBox();
		RequestRepaint(RepaintFlags.UpdateEverything);
	}
}
/// <summary>
/// Checks for the global data extrema update
/// </summary>
bool IDualData.RecalculateScaleIfNeeded()
{
	// The RescaleY bit is cleared before recalculation, and true is returned only when a
	// recalculation ran.
	if((scaleInfo.m_pendingUpdates&RepaintFlags.RescaleY) == 0) return false;
	ChartScaleInfo oInfo				=scaleInfo;
	oInfo.m_pendingUpdates = oInfo.m_pendingUpdates&(~RepaintFlags.RescaleY);
	ActiveData.RecalculateScale();
	return true;
}
void IDualData.PrepareRandomDataIfNeeded()
{
	InitializeData();
}
#endregion
#region InterfaceX Members
System.Drawing.Font IContainerX.DefaultFont()	{return Font;}
System.Drawing.Color[] IContainerX.GetPaletteColors()	{return colorPalette.Colors;}

bool IContainerX.SolveAttach(DravoTec.NetIEClient.Internal.AttachOperation operation,ref int xOrColor,ref int yOrArea,ref double xV,ref double yV)
{
	// Conversion works only for galleries with axes. In horizontal charts the X axis runs
	// vertically, so a logical point (xV=3, yV=7) sets yOrArea from AxisX and xOrColor from AxisY.
	if((scaleInfo.m_dwTypeProp & GalleryProp.Axis)!=0)
	{
		switch(operation)
		{
		case DravoTec.NetIEClient.Internal.AttachOperation.LogicalToPhysical:
			if(scaleInfo.m_bHorizontal)
			{
				yOrArea				=AxisX.ValueToPixel(xV);
				xOrColor			=AxisY.ValueToPixel(yV);
			}
			else
			{
				xOrColor			=AxisX.ValueToPixel(xV);
				yOrArea				=AxisY.ValueToPixel(yV);
			}
			break;
		case DravoTec.NetIEClient.Internal.AttachOperation.PhysicalToLogical:
			if(scaleInfo.m_bHorizontal)
			{
				xV					=AxisX.PixelToValue(yOrArea);
				yV					=AxisY.PixelToValue(xOrColor);
			}
			else
			{
				xV					=AxisX.PixelToValue(xOrColor);
				yV					=AxisY.PixelToValue(yOrArea);
			}
			break;
		default:
			// Any other operation reports false without changing the ref arguments.
			return false;
		}
		return true;
	}
	return false;
}
void IContainerX.AddBar			(DravoTec.NetIEClient.Internal.IDockableBar oBar,bool notify)
{
	AddDockableBar(oBar);
}

void IContainerX.RemoveBar		(DravoTec.NetIEClient.Internal.IDockableBar oBar)
{
	// A null bar is ignored.
	if(oBar!=null)
		frame.RemoveBar(oBar);
}
DravoTec.NetIEClient.Internal.IFrame IContainerX.Frame
{
	get {return frame;}
}
DravoTec.NetIEClient.Internal.ContainerFlags IContainerX.Flags
{
	get
	{
		// The Designer flag is set only in design mode; otherwise the flags are empty.
		DravoTec.NetIEClient.Internal.ContainerFlags flags	= 0;
		if(IsDesignMode)
			flags					|= DravoTec.NetIEClient.Internal.ContainerFlags.Designer;
		return flags;
	}
}
DravoTec.NetIEClient.Internal.IPersistBase IContainerX.CreateBinaryReader(System.IO.Stream stream)
{
	return new BinaryPersister(stream);
}
DravoTec.NetIEClient.Internal.IPersistBase IContainerX.CreateBinaryWriter(System.IO.Stream stream)
{
	return new BinarySerializer(stream);
}
DravoTec.NetIEClient.Internal.ILicense IContainerX.License
{
	get
	{
		return License2;
	}
}
/// <summary>
/// Retrieves object for specific gallery
/// </summary>
DravoTec.NetIEClient.Internal.IGalleryType IContainerX.GetGalleryObj(Gallery gallery)
{
	DravoTec.NetIEClient.Internal.IGalleryType		galleryType;
	DravoTec.NetIEClient.Internal.IGalleryTypeEx	galleryTypeEx;
	// Both gallery objects are resolved, but only the basic type is returned.
	globalAttributes.ResolveGalleryType(gallery,out galleryType,out galleryTypeEx);
	return galleryType;
}
System.Drawing.Rectangle DravoTec.NetIEClient.Internal.IContainerX.PlotArea
{
	get
	{
		// The plot rectangle grows by the depth offset m_zDesp: with m_rcChart at (10,20) sized
		// 100x50 and m_zDesp 5, the result is (10,15) sized 105x55.
		System.Drawing.Rectangle r=new System.Drawing.Rectangle(scaleInfo.m_rcChart.left,scaleInfo.m_rcChart.top,scaleInfo.m_rcChart.Width,scaleInfo.m_rcChart.Height);
		r.Width+=scaleInfo.m_zDesp;
		r.Height+=scaleInfo.m_zDesp;r.Y-=scaleInfo.m_zDesp;

		return r;
	}
}

#endregion
	}
}
