using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class LicenceTests
	{
		// A key given to SetLicenseString reaches the next chart and is checked there: without
		// the CRLF between payload and signature it is malformed (0x300000); a well-formed key
		// finds no public key to verify it (0x600000).
		[Theory]
		[InlineData("QUJDREVG", "300000")]
		[InlineData("QUJD\r\nREVG", "600000")]
		public void KeyFromSetLicenseStringIsRefused(string key, string code)
		{
			try
			{
				Chart.SetLicenseString(key);
				using (Chart chart = new Chart())
				{
					string item;
					Assert.True(chart.HasLicenseError);
					Assert.Equal("LicError", chart.GetLicenseStatus(out item));
					Assert.Equal(code, item);
				}
			}
			finally
			{
				Chart.SetLicenseString(null);
			}
			using (Chart chart = new Chart())
			{
				string item;
				Assert.True(chart.HasLicenseError);
				Assert.Equal("LicMissing", chart.GetLicenseStatus(out item));
			}
		}
	}
}
