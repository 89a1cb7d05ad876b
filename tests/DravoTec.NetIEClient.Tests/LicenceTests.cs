using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class LicenceTests
	{
		[Fact]
		public void ChartWithoutKeyReportsLicenceMissing()
		{
			using (Chart chart = new Chart())
			{
				string item;
				Assert.True(chart.HasLicenseError);
				Assert.Equal("LicMissing", chart.GetLicenseStatus(out item));
			}
		}
	}
}
