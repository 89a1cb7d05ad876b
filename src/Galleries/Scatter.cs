/*
 * Describes a scatter chart type with one series per level and XY, marker, axis, centered and
 * horizontal flags. Each point is painted as a marker at its 3D position, and highlighting reuses
 * the line chart's point attributes.
 */
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Galleries {
	sealed public class Scatter : IGalleryType {
		#region IGalleryType Members
		void IGalleryType.Reset() {
		}
		int IGalleryType.GetNumSeries(int nLevel) {
			return 1;
		}
		GalleryProp IGalleryType.GetProperties(int nLevel) {
			return GalleryProp.Horz | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis;
		}
		object IGalleryType.GetAttr(int nLevel, DravoTec.NetIEClient.Internal.GalleryAttribute nAttr, object param, PaintMarkBase mark) {
			// Only Highlight gets a value; every other attribute falls through to null.
			switch(nAttr) {
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(DravoTec.NetIEClient.Gallery.Lines, param);
			}
			return null;
		}
		void IGalleryType.Paint(int nLevel, PaintMarkBase mark, out int nAdditionalPoints, out int nAdditionalSeries) {
			// The marker is drawn only when painting is enabled and no clipping flag is set.
			if (mark.m_bPaint && mark.m_clippedFlags == 0)
				mark.DrawMarker(mark.m_p3DMarker.x,mark.m_p3DMarker.y,mark.m_p3DMarker.z);
			// the out area data
			nAdditionalPoints = 0;
			nAdditionalSeries = 1;
		}
		
		#endregion
		public override string ToString() {
			return "Scatter";
		}
	}
}
