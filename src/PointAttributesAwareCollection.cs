/*
 * Base for collections whose items are point attributes that appear as legend entries. The legend
 * painter calls BeforeLoop once, then NextItem until it returns false, and both work through the
 * cursor fields kept on the paint object. Each step starts again from a copy of the global
 * attributes, applies the item's own attributes and any highlight to it, and then creates the
 * drawing objects.
 */
using System.Drawing;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;


namespace DravoTec.NetIEClient
{
	public abstract class PointAttributesAwareCollection : LabelAwareCollection, ILegendItemCollection, IRequiresAmbient
	{
		protected PointAttributesAwareCollection(IAmbient ambient, RepaintFlags repaintFlags) : base(ambient, true, repaintFlags)
		{
		}

		#region IRequiresAmbient members
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient (ambient);
		}
		#endregion // IRequiresAmbient members

		#region ILegendItemCollection members
		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				return this.Count > 0;
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			return this.Count;
		}

		void ILegendItemCollection.BeforeLoop(PaintMarkBase paint, bool descending, bool igoreUntilCallback, ref bool ignoreAll)
		{
			// For Count 3, ascending gives first 0, last 2, sign 1 and current -1; descending
			// swaps these to first 2, last 0, sign -1 and current 3. Either way the current
			// position starts one step before the first item.
			paint.m_firstSeries = 0;
			paint.m_lastSeries  = this.Count - 1;
			if (descending)
			{
				AdornmentPainter.Swap( ref paint.m_firstSeries, ref paint.m_lastSeries );
			}
			paint.m_seriesSign = descending ? -1 : 1;
			paint.m_currentSeries = paint.m_firstSeries - paint.m_seriesSign;
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase paint)
		{
		}

		bool ILegendItemCollection.NextItem(PaintMarkBase paint, bool igoreUntilCallback, out string name, out string displayName, out ILegendBoxItem legendBoxItem, out int modelIndex)
		{
			name = null;
			displayName = null;
			legendBoxItem = null;
			modelIndex = -1;
			// The loop stops once the last index has been produced. With an empty collection,
			// current already equals last after BeforeLoop, so no item is returned.
			if (paint.m_currentSeries == paint.m_lastSeries)
			{
				return false;
			}
			paint.m_currentSeries += paint.m_seriesSign;
			modelIndex  = paint.m_currentSeries;
			// restore the global attributes
			paint.m_attributesThis = paint.AttributesGlobal.Clone();
			ILegendItem item = (ILegendItem)this[paint.m_currentSeries];
			item.Attributes.Apply( paint.m_attributesThis );
			displayName = paint.m_attributesThis.text;
			legendBoxItem = item;
			if (paint.m_modeHighlight != HighlightModes.None)
			{
				HighlightState highlightState = paint.m_highlightManager.GetState(HighlightType.Attributes, item.Attributes);
				paint.ApplyHighlight(highlightState);
			}
			// The graphics current object is set to the item's attributes only when they carry a
			// Link, and is cleared otherwise.
			Link link = (Link)item.Attributes.GetAttribute(AttributeCode.Link, false);
			if (link != null)
			{
				paint.m_gx.CurrentObject = item.Attributes;
			}
			else
			{
				paint.m_gx.CurrentObject = null;
			}
			paint.CreateGDIObjects (false);
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gdi, Font font, out bool multiline, out Size rotatedSize)
		{
			rotatedSize = Size.Empty;
			return ((ILabelCollection)this).GetTextExtent (gdi, font, false, out multiline);
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			// Highlighting for an entry is resolved from that item's point attributes.
			args.Resolver = new PointAttributesResolver(chart, ((ILegendItem)this[index]).Attributes);
			return true;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paint)
		{
			return false;
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				return this;
			}
		}
		#endregion // ILegendItemCollection members
	};
}
