/*
 * Checks that GeometryMath rounding snaps values a hair off an integer onto it, while 2.5 still
 * rounds down to 2.
 */
using DravoTec.NetIEClient;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class ScaleRulesTests
	{
		[Fact]
		public void RoundingAbsorbsFloatingPointError()
		{
			Assert.Equal(3.0, GeometryMath.RoundDown(2.9999999999999996));
			Assert.Equal(3.0, GeometryMath.RoundUp(3.0000000000000004));
			Assert.Equal(2.0, GeometryMath.RoundDown(2.5));
		}
	}
}
