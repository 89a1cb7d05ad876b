namespace DravoTec.NetIEClient.Internal
{
    using System;
    using System.Drawing;
    using DravoTec.NetIEClient;

    /// <summary>
    /// <para>
    /// The AxisPaintInfo structure contains all information to be drawn by an axis.
    /// Pass a reference to this structure to be filed in through a call to CalculatePaintInfo.
    /// </para>
    /// <para>
    /// For internal use only.
    /// </para>
    /// </summary>
    public struct AxisPaintInfo
    {
        // General
        public int				nGap;			// gap to label area
        /// <summary>
        /// Because this is a struct, passing it by value copies every field. CalculatePaintInfo has
        /// to receive it by ref for its results to reach the caller. Interface-typed fields such as
        /// pLabel still refer to the same objects in both copies.
        /// </summary>
        public int				nWall;			// wall to the series
        public int				nTick;			// tick size/thickness
        public int				xyAxis,			// Coordinates of the appropriate axis line
            zAxis;			//  depending on bHorz && bAxis2
        public bool				bAxis2;			// For axisY, if it is an axis2
        public int				nRectangleIndex;// Index of passed rectangle
        public int				sizeTitle;		// title area size (in pixels)
        public int				nSeparation;
        public bool				bEmbeddedScroll;// Paint the embedded scrollbar
        public bool				bHorz;			// axis horizontality

        public bool				bFirstInGroup;	// Paint the title and make sure the grid is correct when two axes
        public bool				useTwoLevels;

        // Only AxisY
        public bool				clipped;		// clipped or not
        public bool				hasLabels;		// Repaint labels
        public int				iDir;			// ticks direction for vertical axes (-1)
        public bool				rightAligned;

        // Labels
        public ILabelCollection	pLabel;			// LabelCollection to be used
        public int				xGap, yGap;		// x and y offset
        public double			gridOffset;		// used by metric and plots
        public double			dataOffset;		// used by metric and plots
        public Size				szLabel;
        public int				labelPixels;	// pixels used by label scale
        public int				lastLabelIndex;
        public int				labelOffset;	// Offset of the first printed label
        public double			paintMin;		// "Corrected" minumum to paint the labels

		public IGraphicsEx		gx;

		public bool				is3D;
		public System.Drawing.Rectangle rcLabel;
		public bool				scrollBarVisible;
		public bool				back;

		// internal stuff
		public HighlightState	highlightGridState;

		public AxisSection		axisSection;
        /// <summary>
        /// AxisPaint is [Flags], so several parts can be requested at once; for example, Axis |
        /// Labels is 0x05.
        /// </summary>
        public AxisPaint		axisPaintRet;	// what the paint provider will redraw
		public int				xAct;
		public int				yAct;

		public StringAlignment	alignment;
		public StringAlignment	lineAlignment;

		public int				adjustedSize;
	}
}
