/*
 * Tests the chart's web features against a loopback HTTP server that serves a binary chart export:
 * downloads through DataPath, licence downloads, cookies, a proxy read from a saved chart,
 * embedded data, post-back URLs and ProcessUrl links. A download starts when the control's window
 * is created, and its progress shows in GetLicenseStatus. WaitStatus pumps the message loop until
 * that status stops ending in "Downloading". The server is disposed after the chart that used it,
 * so every download has finished before the listener stops.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class WebTests
	{
		// A one-request-at-a-time HTTP server on 127.0.0.1 that records each request head.
		sealed class LoopServer : IDisposable
		{
			/// <summary>
			/// Port 0 lets the system pick a free port; Url reads the chosen port back from
			/// LocalEndpoint.
			/// </summary>
			readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			/// <summary>
			/// The background thread overwrites this for each connection, so it holds the most
			/// recent request head.
			/// </summary>
			public string LastRequest;
			public LoopServer(int status, byte[] body)
			{
				listener.Start();
				new Thread(() =>
				{
					try
					{
						// The loop ends when Dispose stops the listener; AcceptTcpClient then
						// throws, and the empty catch ends the thread quietly.
						while (true)
							using (TcpClient client = listener.AcceptTcpClient())
							using (NetworkStream ns = client.GetStream())
							{
								var head = new StringBuilder();
								// Only the head is read, up to the blank line; any request body is
								// ignored.
								while (!head.ToString().EndsWith("\r\n\r\n"))
									head.Append((char)ns.ReadByte());
								LastRequest = head.ToString();
								// The reason phrase is a placeholder. Content-Length and
								// Connection: close tell the client where the body ends.
								byte[] h = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + " X\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
								ns.Write(h, 0, h.Length);
								ns.Write(body, 0, body.Length);
							}
					}
					catch { }
				}) { IsBackground = true }.Start();
			}
			public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/chart.bin"; } }
			public void Dispose() { listener.Stop(); }
		}

		/// <summary>
		/// One series of three points with 42.5 at [0, 2]; tests check that value to prove an
		/// import happened.
		/// </summary>
		static byte[] SavedChart()
		{
			using (Chart source = new Chart())
			{
				source.Data.Series = 1;
				source.Data.Points = 3;
				source.Data[0, 2] = 42.5;
				MemoryStream ms = new MemoryStream();
				source.Export(FileFormat.Binary, ms);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Polls at most 1000 times, 10 ms apart (about 10 s). DoEvents lets queued window messages
		/// run between polls; item receives the status detail.
		/// </summary>
		static string WaitStatus(Chart chart, out string item)
		{
			for (int i = 0; i < 1000 && chart.GetLicenseStatus(out item).EndsWith("Downloading"); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return chart.GetLicenseStatus(out item);
		}

		/// <summary>
		/// Importing before setting DataPath puts the saved settings, such as a proxy, in place
		/// before CreateControl starts the download.
		/// </summary>
		static Chart Download(string url, string cookies = null, Stream saved = null)
		{
			Chart chart = new Chart();
			if (saved != null)
				chart.Import(FileFormat.Binary, saved);
			chart.Cookies = cookies;
			chart.DataPath = url;
			chart.CreateControl();
			return chart;
		}

		// A saved chart whose last (Internet) section holds a PostBackURL and a ProxyUri.
		static MemoryStream SavedWithProxy(string postBackUrl, string proxyUri)
		{
			byte[] saved = SavedChart();
			MemoryStream ms = new MemoryStream();
			// Replaces the export's final two bytes with two entries, each a byte 1 followed by a
			// BinaryWriter length-prefixed string.
			ms.Write(saved, 0, saved.Length - 2);
			BinaryWriter w = new BinaryWriter(ms);
			w.Write((byte)1);
			w.Write(postBackUrl);
			w.Write((byte)1);
			w.Write(proxyUri);
			// Rewound so Import reads from the start.
			ms.Position = 0;
			return ms;
		}

		[Fact]
		public void DataPathDownloadsSavedChartOverHttpAndFile()
		{
			byte[] saved = SavedChart();
			string file = Path.GetTempFileName();
			File.WriteAllBytes(file, saved);
			using (LoopServer server = new LoopServer(200, saved))
			foreach (string url in new[] { server.Url, new Uri(file).AbsoluteUri })
				using (Chart chart = Download(url))
				{
					string item;
					Assert.Equal("DataDownloading", chart.GetLicenseStatus(out item));
					// The download succeeds; the status then reports the missing licence, because
					// no licence is set.
					Assert.Equal("LicMissing", WaitStatus(chart, out item));
					Assert.Equal(42.5, chart.Data[0, 2]);
				}
			File.Delete(file);
		}

		// Set before the control has a window, the path waits; the download starts with the window.
		[Fact]
		public void DataPathSetBeforeTheHandleIsKeptUntilTheHandleIsCreated()
		{
			using (LoopServer server = new LoopServer(200, SavedChart()))
			using (Chart chart = new Chart())
			{
				chart.DataPath = server.Url;
				Assert.False(chart.IsHandleCreated);
				Assert.Equal(server.Url, chart.DataPath);
				chart.CreateControl();
				string item;
				Assert.Equal("DataDownloading", chart.GetLicenseStatus(out item));
				Assert.Equal("LicMissing", WaitStatus(chart, out item));
				Assert.Equal(42.5, chart.Data[0, 2]);
			}
		}

		static void Pump(int ms)
		{
			for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(10))
				Application.DoEvents();
		}

		[Fact]
		public void LoadingAnimationStopsOnceTheDownloadedDataArrives()
		{
			using (LoopServer server = new LoopServer(200, SavedChart()))
			using (Form form = new Form())
			{
				Chart chart = new Chart { Dock = DockStyle.Fill, DataPath = server.Url };
				form.Controls.Add(chart);
				int paints = 0;
				chart.PostPaint += (s, e) => paints++;
				form.Show();
				chart.Refresh();
				string item;
				Assert.Equal("LicMissing", WaitStatus(chart, out item));
				// The first pump lets paints already queued run out. None may come in the next 600
				// ms, so any animation has stopped.
				Pump(300);
				paints = 0;
				Pump(600);
				Assert.Equal(0, paints);
			}
		}

		[Fact]
		public void FailedDownloadShowsDataFailedCaptionWithTheError()
		{
			int closedPort;
			// A listener started and stopped at once yields a port nothing listens on, so the
			// connection is refused.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using (LoopServer server = new LoopServer(404, new byte[0]))
			using (Chart notFound = Download(server.Url))
			using (Chart refused = Download("http://127.0.0.1:" + closedPort + "/chart.bin"))
			{
				string item;
				Assert.Equal("DataFailed", WaitStatus(notFound, out item));
				Assert.Equal("ProtocolError - NotFound (404)", item);
				// The caption template's {0} takes the error detail returned in item.
				Assert.Equal("The data could not be downloaded: {0}", notFound.GetMessageText("DataFailed"));
				Assert.Equal("DataFailed", WaitStatus(refused, out item));
				Assert.Contains("ConnectFailure", item);
			}
		}

		[Fact]
		public void CookiesAreSentAsTheCookieHeader()
		{
			using (LoopServer server = new LoopServer(200, SavedChart()))
			using (Chart chart = Download(server.Url, Convert.ToBase64String(Encoding.Unicode.GetBytes("session=a1; lang=en"))))
			{
				string item;
				WaitStatus(chart, out item);
				Assert.Contains("\r\nCookie: session=a1; lang=en\r\n", server.LastRequest);
			}
		}

		[Fact]
		public void ProxyFromSavedChartCarriesRemoteRequestsButNotLoopback()
		{
			using (LoopServer proxy = new LoopServer(200, SavedChart()))
			using (LoopServer direct = new LoopServer(200, SavedChart()))
			{
				// The proxy URI is the proxy server's root.
				string proxyUri = proxy.Url.Replace("chart.bin", "");
				string item;
				// The host data.test is not served locally, so the download succeeds only through
				// the proxy, whose request line carries the absolute URI.
				using (Chart chart = Download("http://data.test/chart.bin", null, SavedWithProxy("p", proxyUri)))
					Assert.Equal("LicMissing", WaitStatus(chart, out item));
				Assert.StartsWith("GET http://data.test/chart.bin ", proxy.LastRequest);
				using (Chart chart = Download(direct.Url, null, SavedWithProxy("p", proxyUri)))
					Assert.Equal("LicMissing", WaitStatus(chart, out item));
				// A direct request uses a relative path, showing that this loopback download
				// skipped the proxy.
				Assert.StartsWith("GET /chart.bin ", direct.LastRequest);
				// The loopback request did not pass through the proxy.
				Assert.StartsWith("GET http://data.test/", proxy.LastRequest);
			}
		}

		[Fact]
		public void EmbeddedDataImportsABinaryChart()
		{
			using (Chart chart = new Chart())
			{
				chart.EmbeddedData = Convert.ToBase64String(SavedChart());
				Assert.Equal(42.5, chart.Data[0, 2]);
				// Invalid base64 leaves the earlier data in place and reads back as an empty
				// string.
				chart.EmbeddedData = "not base64!";
				Assert.Equal(3, chart.Data.Points);
				Assert.Equal("", chart.EmbeddedData);
			}
		}

		[Fact]
		public void DownloadedLicenceKeyIsCheckedAndRefused()
		{
			// A licence text with a header line and two base64 lines, which the chart refuses.
			byte[] text = Encoding.ASCII.GetBytes("Product: chart\r\n\r\nQUJDRA==\r\nRUZHSA==\r\n");
			using (LoopServer server = new LoopServer(200, text))
			using (Chart chart = new Chart())
			{
				chart.LicenseUrl = server.Url;
				chart.CreateControl();
				string item;
				Assert.Equal("LicDownloading", chart.GetLicenseStatus(out item));
				Assert.Equal("LicError", WaitStatus(chart, out item));
				Assert.Equal("600000", item);
				// The licence request goes to the path of LicenseUrl itself.
				Assert.StartsWith("GET /chart.bin ", server.LastRequest);
				Assert.True(chart.HasLicenseError);
			}
		}

		[Fact]
		public void PostBackAndCrossPostUrlsComeFromTheSavedFormats()
		{
			using (Chart chart = new Chart())
			{
				// Before any import there is no post-back template, so both methods return null.
				Assert.Null(chart.GetPostBackUrl("a", true));
				Assert.Null(chart.GetCrossPostUrl("next.aspx", "a"));
				// The saved PostBackURL is a template whose {0} takes the argument; passing true
				// adds a "javascript:" prefix. The proxy given here is not contacted.
				chart.Import(FileFormat.Binary, SavedWithProxy("__doPostBack('Chart1','{0}')", "http://127.0.0.1:9/"));
				Assert.Equal("__doPostBack('Chart1','C:1')", chart.GetPostBackUrl("C:1", false));
				Assert.Equal("javascript:__doPostBack('Chart1','C:1')", chart.GetPostBackUrl("C:1", true));
			}
		}

		[Fact]
		public void UserChangeWithoutAPageDoesNotThrow()
		{
			using (System.ComponentModel.Container container = new System.ComponentModel.Container())
			using (Chart chart = new Chart())
			{
				container.Add(chart);
				bool changed = false;
				chart.ChangedByUser += delegate { changed = true; };
				((Internal.IContainerX)chart).SetDirty();
				Assert.True(changed);
			}
		}

		[Fact]
		public void LinksOnTitlesPointsSectionsAndGridLinesRaiseProcessUrl()
		{
			using (Chart chart = new Chart())
			{
				TitleDockable title = new TitleDockable("Sales");
				chart.Titles.Add(title);
				AxisSection section = new AxisSection();
				chart.AxisY.Sections.Add(section);
				CustomGridLine line = new CustomGridLine(10, "Goal");
				chart.AxisY.CustomGridLines.Add(line);
				PointAttributes point = chart.Points[0, 1];
				string seen = "";
				// Records Url@Target; items with no Target leave the part after @ empty.
				chart.ProcessUrl += (s, e) => seen += e.Url + "@" + e.Target + " ";
				title.Link.Url = "t.htm";
				title.Link.Target = "_blank";
				point.Link.Url = "p.htm";
				section.Link.Url = "s.htm";
				line.Link.Url = "g.htm";
				foreach (object o in new object[] { title, point, section, line })
					chart.OnProcessUrl((Internal.IUIObject)o);
				Assert.Equal("t.htm@_blank p.htm@ s.htm@ g.htm@ ", seen);
			}
		}
	}
}
