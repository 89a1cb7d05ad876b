/*
 * Hides four inherited Control properties of Chart from the property grid, the designer's
 * generated code and IntelliSense, and fixes each to a constant value. Assigning BackgroundImage,
 * BackgroundImageLayout or ContextMenuStrip throws NotSupportedException, and the message names
 * the Chart member to use instead. Assigning AutoSize is silently ignored. It also declares a
 * holder for cached series state, a two-value enum and a static lock object.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    public partial class Chart : Control, IContainerX, IDeserializationCallback, IFrameClient, IAdornmentHost, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IHitTestHandler
	{
		/// <summary>
		/// Static, so every Chart instance shares this one lock object.
		/// </summary>
		private static object syncLock = new object();

		#region Help

		/// <summary>
		/// Bundles the flag state with the series and point attribute collections and their label
		/// collections, so they can be held as one object.
		/// </summary>
		private class CachedSeriesState
		{
			public MultiFlag Flags; 
			public SeriesAttributesCollection SeriesAttributes; 
			public PointAttributesCollection PointAttributes;
			public ILabelCollection SeriesLabels;
			public ILabelCollection PointLabels;
		}

		internal enum ChartSource
		{
			Horizontal,
			Vertical
		}

		#endregion

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Image BackgroundImage
        {
            get
            {
                return null;
            }
            set
            {
                // Any assignment throws, null included, so even resetting the inherited property
                // is rejected.
                throw new NotSupportedException("Use Background property to set an ImageBackground object.");
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return ImageLayout.None;
            }
            set
            {
                throw new NotSupportedException("Use Background property to set an ImageBackground object.");
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool AutoSize
        {
            get
            {
                // Always reads as true whatever was assigned, because the setter below discards
                // the value instead of throwing.
                return true;
            }
            set
            {
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException("Use Commands property instead.");
            }
        }
    }
}
