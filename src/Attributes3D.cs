using System;
using System.ComponentModel;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Class encapsulating 3D attributes, such as rotation, depth, etc.
    /// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Attributes3D : IPersistable
	{
		#region CONSTANTS
				/// <summary>
				/// Angles are stored as step indices, so every angle set through the public
				/// properties is truncated to a multiple of 5 degrees.
				/// </summary>
				private const int AXIS_STEP = 5;
				private const int DEFAULT_ROTATION = 30;
		#endregion

		#region FIELDS

				private IAmbient m_Ambient;
				private bool m_bRotated;
				private bool m_bEnabled;
				private int m_Perspective;
				private Shadow m_Shadow;
				private int m_Dent;
				private int m_AngleXStep;
				private int m_AngleYStep;
				private double m_AngleZ3D;
				private int m_Depth;
				private bool m_Cluster;
				private static double[] sin3d;
				private static double[] cos3d;
		#endregion

		#region INTERNALS
				internal Attributes3D(IAmbient ambient)
				{
					m_Ambient = ambient;

					// The stored indices hold degrees divided by AXIS_STEP: 30 / 5 = 6, so the
					// default rotation is index 6 on both axes.
					m_AngleYStep=m_AngleXStep=DEFAULT_ROTATION/AXIS_STEP;
					m_Shadow = Shadow.Fixed;
					m_Depth = 100;

					// The tables are static and built on the first construction; their contents
					// depend only on the constants, so every instance uses the same values.
					if (sin3d==null)
					{	// Initialize tables common to all Attributes3D instances.
						// 73 entries cover 0 to 360 degrees in 5-degree steps, and index 72 is 360
						// degrees, so any index from 0 through 72 is valid.
						sin3d = new double [72+1];
						cos3d = new double [72+1];

						for (int i=0; i<=72; i++)
						{
							sin3d[i] = System.Math.Sin(GeometryMath.ToRadians(i*AXIS_STEP));
							cos3d[i] = System.Math.Cos(GeometryMath.ToRadians(i*AXIS_STEP));
						}
					}
					UpdateAngleZ3D();
				}

				private void Repaint(RepaintFlags flags)
				{
					if (m_Ambient != null)
						m_Ambient.Repaint(flags);
				}

				private void SetEnabled()
				{
					if (!Enabled)
						Enabled = true;
				}

				private void SetRotation()
				{
					if (!Rotated)
						Rotated = true;
				}

				/// <summary>
				/// The same call order serves both saving and loading, so entries must stay in this
				/// order and keep their names and defaults for saved data to round-trip.
				/// </summary>
				void IPersistable.Serialize(bool saving, IPersistBase stream)
				{
					stream.Serialize("Enabled",ref m_bEnabled,false);
					stream.Serialize("Rotated",ref m_bRotated,false);
					// The persisted AngleX and AngleY hold step indices rather than degrees; the
					// default of 6 means 30 degrees.
					stream.Serialize("AngleX",ref m_AngleXStep,DEFAULT_ROTATION/AXIS_STEP);
					stream.Serialize("AngleY",ref m_AngleYStep,DEFAULT_ROTATION/AXIS_STEP);
					stream.Serialize("Perspective",ref m_Perspective,0);
					stream.Serialize("Depth",ref m_Depth,100);
					stream.Serialize("Cluster",ref m_Cluster,false);
					stream.Serialize("BoxThickness",ref m_Dent,0);
					m_Shadow =(Shadow) stream.Serialize("Shadow",m_Shadow,Shadow.Fixed);
					// Loading may change both indices, so the combined angle is recomputed
					// afterwards.
					UpdateAngleZ3D();
				}

				internal double CombinedAngle
				{
					get
					{
						return m_AngleZ3D;
					}
				}
		#endregion

		#region METHODS
				/// <summary>
				/// At the default indices of 6, sin/cos of 30 degrees is about 0.577 and cos 30
				/// degrees is about 0.866; atan2(0.577, 0.866) is about 33.7 degrees, giving a
				/// combined angle of about 123.7.
				/// </summary>
				private void UpdateAngleZ3D()
				{
					double sa = 90+ GeometryMath.ToDegrees(System.Math.Atan2(sin3d[m_AngleXStep]/cos3d[m_AngleXStep],cos3d[m_AngleYStep]) );
					m_AngleZ3D =  sa;
				}
				/// <summary>
				/// The point is rotated about Y first and then about X, and each result is
				/// truncated to int; swapping the order changes the projection.
				/// </summary>
				internal void RotatePoint(ref Point3D point)
				{
					int x = point.x, y=point.y, z=point.z;
					if (m_AngleYStep!=0)
					{	// Rotate around Y (spin Horizontally)
						point.z =  (int)( z*cos3d[m_AngleYStep] - x*sin3d[m_AngleYStep]);
						point.x =  (int)( x*cos3d[m_AngleYStep] + z*sin3d[m_AngleYStep]);
						// The X rotation has to start from the coordinates already rotated about
						// Y.
						x=point.x;
						z=point.z;
					}
					if (m_AngleXStep!=0)
					{	// Rotate around X (tilt Vertically)
						point.y  = (int)(y*cos3d[m_AngleXStep] +  z*sin3d[m_AngleXStep]);
						point.z =  (int)(z*cos3d[m_AngleXStep] - y*sin3d[m_AngleXStep]);
						y = point.y;
						z = point.z;
					}
				}
				internal Attributes3D Clone()
				{
					// The copy shares the tables and value fields but has no ambient, so changing
					// its properties repaints nothing.
					Attributes3D a=(Attributes3D)this.MemberwiseClone();
					a.m_Ambient = null;
					return a;
				}
				public override string ToString()
				{
					return "3D Attributes";
				}
		#endregion

		#region PROPERTIES
				/// <summary>
				/// Enables or disables the 3D effect.
				/// </summary>
				[SfxDescription("Attributes3D.Enabled")]
				[DefaultValue(false)]
				[NotifyParentProperty(true)]
				public bool Enabled
				{
					get
					{
						return m_bEnabled;
					}
					set
					{
						m_bEnabled=value;
						Repaint(RepaintFlags.UpdateIfNecessary|RepaintFlags.Axes|RepaintFlags.CallGetData|RepaintFlags.Data|RepaintFlags.AxesRange|RepaintFlags.Visual3D|RepaintFlags.Marker);
					}
				}
				/// <summary>
				/// Gets or sets the thickness of the box used to provide 3D effect.
				/// </summary>
				[SfxDescription("Attributes3D.BoxThickness")]
				[DefaultValue(0)]
				[NotifyParentProperty(true)]
				public int BoxThickness
				{
					get
					{
						return m_Dent;
					}
					set
					{
						m_Dent=value;
						// Setting any of the 3D appearance properties also switches the 3D effect
						// on.
						SetEnabled();
						Repaint(RepaintFlags.Visual3D|RepaintFlags.Axes|RepaintFlags.AxesRange);
					}
				}
				/// <summary>
				/// Gets or sets the depth (in pixels) of the plot box if enabled. Default value is 100.
				/// </summary>
				[DefaultValue(100)]
				[SfxDescription("Attributes3D.Depth")]
				[RefreshProperties(RefreshProperties.All)]
				[NotifyParentProperty(true)]
				public int Depth
				{
					get
					{
						return m_Depth;
					}
					set
					{
						m_Depth=value;
						SetEnabled();
						Repaint(RepaintFlags.Visual3D|RepaintFlags.Axes|RepaintFlags.AxesRange);
					}
				}
				/// <summary>
				/// Gets or sets the clustering value of the chart.
				/// </summary>

				[SfxDescription("Attributes3D.Cluster")]
				[DefaultValue(false)]
				public bool Cluster
				{
					get
					{
						return m_Cluster;
					}
					set
					{
						m_Cluster=value;
						SetEnabled();
						Repaint(RepaintFlags.Axes|RepaintFlags.AxesRange|RepaintFlags.Data|RepaintFlags.Visual3D2D);
					}
				}
				/// <summary>
				/// Gets or sets the shadows attribute for the 3D effect. 
				/// </summary>
				[SfxDescription("Attributes3D.Shadows")]
				[DefaultValue(Shadow.Fixed)]
				[NotifyParentProperty(true)]
				public Shadow Shadow
				{
					get
					{
						return m_Shadow;
					}
					set
					{
						m_Shadow=value;
						SetEnabled();
						Repaint(RepaintFlags.Visual3D);
					}
				}
				/// <summary>
				/// Gets an indication if the rotation has been set.
				/// </summary>
				[SfxDescription("Attributes3D.Rotated")]
				[DefaultValue(false)]
				[RefreshProperties(RefreshProperties.All)]
				[NotifyParentProperty(true)]
				public bool Rotated
				{
					get
					{
						return m_bRotated;
					}	
					set
					{
						m_bRotated=value;
						SetEnabled();
						Repaint(RepaintFlags.Visual3D|RepaintFlags.Axes|RepaintFlags.AxesRange|RepaintFlags.Marker);
					}
				}
				/// <summary>
				/// Gets or sets the X axis orientation and tilt in degrees.
				/// </summary>
				[SfxDescription("Attributes3D.AngleX")]
				[DefaultValue(DEFAULT_ROTATION)]
				[RefreshProperties(RefreshProperties.All)]
				[NotifyParentProperty(true)]
				public int AngleX
				{
					get
					{
						return m_AngleXStep * AXIS_STEP;
					}
					set
					{
						// AngleX is clamped to 0..90 or 270..360 after normalizing: 120 is stored
						// as 90, 200 as 270, and 47 as index 9 (45 degrees).
						GeometryMath.NormalizeAngle(ref value);
						m_AngleXStep=((value<=180)?System.Math.Min(90,value):System.Math.Max(270,value))/AXIS_STEP;
						UpdateAngleZ3D();
						// Changing an angle marks the chart as rotated, and through Rotated it
						// also enables 3D.
						SetRotation();
						Repaint(RepaintFlags.Visual3D|RepaintFlags.Axes|RepaintFlags.AxesRange);
					}
				}
				/// <summary>
				/// Gets or sets the Y axis orientation and tilt in degrees.
				/// </summary>
				[SfxDescription("Attributes3D.AngleY")]
				[DefaultValue(DEFAULT_ROTATION)]
				[RefreshProperties(RefreshProperties.All)]
				[NotifyParentProperty(true)]
				public int AngleY
				{
					get
					{
						return m_AngleYStep * AXIS_STEP;
					}
					set
					{
						
						GeometryMath.NormalizeAngle(ref value);
						// AngleY is not clamped, only truncated to a step: 47 is stored as index 9
						// and read back as 45.
						m_AngleYStep=value/AXIS_STEP;	
						UpdateAngleZ3D();
						SetRotation();
						Repaint(RepaintFlags.Visual3D|RepaintFlags.Axes|RepaintFlags.AxesRange);
					}
				}
				/// <summary>
				/// Gets or sets the perspective projection factor used for the 3D representation. 
				/// The permitted values are range from 0 to 100 where 0 represents an axonometric 3D representation, and 100 represents a perspective 3D representation.
				/// </summary>
				[Browsable(false)]
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				public int Perspective
				{
					get
					{
						return m_Perspective;
					}
					set
					{
						m_Perspective=value;
						// Perspective also marks the chart as rotated and, through that, enables
						// 3D.
						SetRotation();
						Repaint(RepaintFlags.BackColor|RepaintFlags.Visual3D);
					}
				}
		#endregion
	}
}
