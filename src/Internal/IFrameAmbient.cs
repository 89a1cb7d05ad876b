using System;
using DravoTec.NetIEClient;

namespace DravoTec.NetIEClient.Internal
{
    #region interface IBarContainer
    /// <summary>
    /// Interface of the container of a Bar. Abstracts a BarContainer.
    /// </summary>
	public interface IFrameAmbient : IAmbientDisplay
	{
        // Peculiar Chart Events

        void OnPrePaint( CustomPaintEventArgs eventPrePaint );
        void OnPostPaint( CustomPaintEventArgs eventPostPaint );
        void OnGetPointLabel( PointLabelEventArgs eventGetPointLabel );
        void OnGetAxisLabel( AxisLabelEventArgs eventGetAxisLabel );
        void OnGetTip( GetTipEventArgs e );
        void OnPrePaintMarker( PaintMarkerEventArgs eventPrePaintMarker );
        void OnPostPaintMarker( PaintMarkerEventArgs eventPostPaintMarker );
        void OnMouseDown( HitTestEventArgs e );
		void OnMouseMove( HitTestEventArgs e);
        void OnMouseUp( HitTestEventArgs e);
        void OnMouseClick( HitTestEventArgs e);
        void OnMouseDoubleClick( HitTestEventArgs e);
        void OnUserScroll( AxisEventArgs eventScroll );
        void OnDoubleClick( EventArgs  eventDblClick );
        void OnProcessUrl( ProcessUrlEventArgs eventProcessUrl );
        void OnUserZooming(UserZoomingEventArgs eventUserZooming);
        void OnUserZoom(EventArgs userZoom);
        /// <summary>
        /// There are two OnCommand overloads, one taking CommandUIEventArgs and one taking
        /// ICommand. A bare null argument is ambiguous and does not compile without a cast.
        /// </summary>
        void OnCommand( CommandUIEventArgs eventCommand );
        void OnChangedByUser( ChangedByUserEventArgs eventChangeByUser );
        void OnDataChangedByUser ( PointLabelEventArgs eventDataChangedByUser );
        void OnConditionalAttributesCallback( ConditionalAttributesEventArgs eventProcessUrl );
        void OnCommand( ICommand command );
        /// <summary>
        /// The from and to coordinates arrive in x, y, z order for each end.
        /// </summary>
        void OnPaintMarkers( object context, IGraphicsEx gx, int xFrom, int yFrom, int zFrom, int xTo, int yTo, int zTo );
        void CheckCrossHairs( HitTestEventArgs e );

	}

#endregion interface IBarContainer
}
