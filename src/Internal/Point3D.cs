using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A point in the 3D chart space, in pixels along x and y and in depth units along z.
	/// </summary>
	public struct Point3D
	{
		public int x;
		public int y;
		public int z;

		public Point3D(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
