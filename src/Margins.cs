/*
 * Stores four integer margins and persists them under fixed key names. Each property setter stores
 * its value and asks the ambient object for a repaint that updates view, model and axes. Reset
 * zeroes all four at once and requests a different set of repaint flags. When all four values are
 * zero, the margins count as automatic, which ToString reports as "Auto".
 */
using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient {
	/// <summary>
	/// The Margins Object
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Margins : Internal.IPersistable {
		#region Members
		/// <summary>
		/// The ambient receives every repaint request. The constructor stores it without a check,
		/// so a null ambient makes any setter or Reset throw.
		/// </summary>
		IAmbient m_ambient;
		int m_left, m_right, m_top, m_bottom;
		#endregion Members

		#region Constructors
		#endregion Constructors

		#region Construction and destruction
		public Margins( IAmbient ambient ) {
			m_ambient = ambient;
		}
		#endregion Construction and destruction

		#region Events
		#endregion Events

		#region IPersistable Members
		/// <summary>
		/// The same calls both load and save, so saving is not needed here. The key names and the
		/// default of 0 must stay stable, or values persisted earlier will no longer load.
		/// </summary>
		void IPersistable.Serialize( bool saving, IPersistBase sid ) {
			sid.Serialize("Left",  ref m_left,  0);
			sid.Serialize("Top",   ref m_top,   0);
			sid.Serialize("Right", ref m_right, 0);
			sid.Serialize("Bottom",ref m_bottom,0);
		}
		#endregion

		#region Aspect properties
		#endregion

		#region Design-time properties
		#endregion

		#region Run-time properties
		#endregion

		#region Runtime methods
        /// <summary>
        /// True only when all four are zero; for example, Left=5 with the rest at 0 gives false. No
        /// separate flag exists, so setting every margin to 0 by hand is the same as automatic.
        /// </summary>
        internal bool Auto {
            get {
                return ( m_left == 0 && m_top == 0 && m_right == 0 && m_bottom == 0 );
            }
        }

		/// <summary>
		/// Invariant culture keeps the text independent of the thread's culture. For example,
		/// Left=10 with the rest at 0 gives "Left=10,Top=0,Right=0,Bottom=0".
		/// </summary>
		public override string ToString() {
            if ( !Auto )
			    return String.Format( System.Globalization.CultureInfo.InvariantCulture, "Left={0},Top={1},Right={2},Bottom={3}", m_left, m_top, m_right, m_bottom );
            else
                return "Auto";
		}
		#endregion Runtime methods

		#region Helper methods
		#endregion

		#region Draw methods
		#endregion Draw methods

		#region Properties


        /// <summary>
        /// Each setter repaints on every assignment, even when the value is unchanged, and accepts
        /// any integer, including negatives.
        /// </summary>
        [DefaultValue(0)]
		[SfxDescription("Margins.Left")]
		[NotifyParentProperty(true)]
		public int Left { get{ return m_left; } set{ m_left = value; m_ambient.Repaint(RepaintFlags.UpdateView | RepaintFlags.UpdateModel | RepaintFlags.UpdateAxes); } }
        [DefaultValue(0)]
		[NotifyParentProperty(true)]
        [SfxDescription( "Margins.Right" )]
		public int Right { get{ return m_right; } set{ m_right = value; m_ambient.Repaint(RepaintFlags.UpdateView | RepaintFlags.UpdateModel | RepaintFlags.UpdateAxes);  } }
        [DefaultValue(0)]
		[NotifyParentProperty(true)]
        [SfxDescription( "Margins.Top" )]
		public int Top { get{ return m_top; } set{ m_top = value; m_ambient.Repaint(RepaintFlags.UpdateView | RepaintFlags.UpdateModel | RepaintFlags.UpdateAxes);  } }
		[NotifyParentProperty(true)]
        [DefaultValue(0)]
        [SfxDescription( "Margins.Bottom" )]
		public int Bottom { get{ return m_bottom; } set{ m_bottom = value; m_ambient.Repaint(RepaintFlags.UpdateView | RepaintFlags.UpdateModel | RepaintFlags.UpdateAxes); } }

		#endregion properties

        #region Methods
        /// <summary>
        /// Assigns the fields directly rather than through the properties, so only one repaint is
        /// requested instead of four.
        /// </summary>
        public void Reset() {
            m_left = m_right = m_top = m_bottom = 0;
            m_ambient.Repaint(RepaintFlags.AxesScale | RepaintFlags.UpdateLocations | RepaintFlags.UpdateScaling | RepaintFlags.UpdateTickStep | RepaintFlags.UpdateGeometry);
        }
        #endregion Methods
	}
}
