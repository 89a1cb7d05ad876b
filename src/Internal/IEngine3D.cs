/*
 * Declares a 3D drawing engine. It provides view selection and resizing, point projection and
 * transformation, and visibility tests that return surface normals. Its primitives (planes, lines,
 * cuboids, trapezoids, cylinders, cones, pyramids, pie slices, spheres and polygons) are all drawn
 * through IGraphicsEx. BeginPaint and EndPaint take no arguments, while AngleX, AngleY, Rotated
 * and Shadow expose the current view.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.NetIEClient.Internal
{
	public interface IEngine3D
	{
    void SelectView(ref RECT rWorld, ref RECT rScene, int z, int zf);
    /// <summary>
    /// Project returns a 2D Point for a 3D point passed by ref, while Transform returns nothing and
    /// acts on the point passed by ref.
    /// </summary>
    Point Project(ref Point3D p3D);
    void Transform(ref Point3D p3D);
    void Resize(ref RECT r, int z, int zf, int nViews);
    /// <summary>
    /// Both visibility tests return a bool and hand back the surface normal through an out Point3D.
    /// </summary>
    bool IsVisible(int x, int y, int z, out Point3D p3DNormal);
    bool IsPlaneVisible(ref Point3D[] pPlane, out Point3D p3DNormal);
    void BeginPaint();
    void EndPaint();
    void SelectColor(IGraphicsEx gx, Brush brush, Color clr, BorderEffect borderEffect);
    void Plane(IGraphicsEx gx, Point3D[] p, int n, Brush brush, Pen pen);
    void DrawLine(IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2);
    /// <summary>
    /// MoveTo3D takes no pen and LineTo3D takes one, unlike DrawLine, which takes both ends and a
    /// pen in one call.
    /// </summary>
    void MoveTo3D(IGraphicsEx gx, int x1, int y1, int z1);
    void LineTo3D(IGraphicsEx gx, Pen pen, int x2, int y2, int z2);
    /// <summary>
    /// Cuboid, Trapezoid, Cylinder, Cone and Pyramid share the two corner points, brush, pen, clip
    /// brush, face and Flag3D parameters. Trapezoid, Cone and Pyramid add int parameters after
    /// them.
    /// </summary>
    void Cuboid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D);
    void Trapezoid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int cyLeftBottom, int cyRightTop);
    void Cylinder(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D);
    void Cone(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset);
    void Pyramid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset, int faceCount);
    void PieSlice(IGraphicsEx gx, ref Rectangle r, double dStartAngle, double dSweepAngle, Brush brush, Pen pen, Flag3D flag3D, int nThick, ref Rectangle rHole, bool bSides, bool b2DShadows);
    void EraseBkgnd(IGraphicsEx gx, Color clr);
    void Sphere(IGraphicsEx gx, Point3D p3DCenter, int nRadius, Brush brush, Pen pen);
    void Polygon3D(IGraphicsEx gx, Point3D[] p3D, int nPoints, Brush brush, Pen pen);
    int AngleX
    {
      get;
    }
    int AngleY
    {
      get;
    }
    bool Rotated
    {
      get; 
    }
    Shadow Shadow
    {
      get; 
    }
	}
}
