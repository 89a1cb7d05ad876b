/*
 * Downloads one URL on a background thread and hands the result to a handler on the UI thread of
 * the control that owns it. Start builds a worker holding the request settings and runs Download
 * on a new thread. Download resolves the URL, sends the request, copies the whole response into
 * memory with Memorize and turns any failure into a DownloadError. Exactly one DownloadEventArgs
 * is built, carrying either a stream or an error, and it is posted to the handler unless the
 * owning control is disposed or BeginInvoke throws.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;

namespace DravoTec.NetIEClient
{
	internal sealed class DownloadWorker
	{
		DownloadCompletedHandler downloadCompletedHandler;
		string sUrl;
		int nType;
		string sProxy;
		string sCookieData;
		/// <summary>
		/// Returns at once; the handler runs later, marshalled to the UI thread of the control that
		/// owns it.
		/// </summary>
		public static void Start(DownloadCompletedHandler downloadCompletedHandler, string sUrl, int nType, string sProxy, string sCookieData)
		{
			DownloadWorker downloadingThread = new DownloadWorker(downloadCompletedHandler, sUrl, nType, sProxy, sCookieData);
			System.Threading.ThreadStart threadStart = new System.Threading.ThreadStart(downloadingThread.Download);
			System.Threading.Thread thread = new System.Threading.Thread(threadStart);
			thread.Start();
		}

		/// <summary>
		/// Constructs a new DownloadWorker object.
		/// </summary>
		DownloadWorker(DownloadCompletedHandler downloadCompletedHandler, string sUrl, int nType, string sProxy, string sCookieData)
		{
			this.downloadCompletedHandler = downloadCompletedHandler;
			this.sUrl = sUrl;
			this.nType = nType;
			this.sProxy = sProxy;
			this.sCookieData = sCookieData;
		}

		void Download()
		{
			string sAbsoluteUri;
			DownloadError downloadError;
			Stream stream;

			Uri uri;
			try
			{
				// If the string cannot be parsed, it is retried as a relative URI, so it is then
				// resolved against the application folder below.
				uri = new Uri(this.sUrl, UriKind.RelativeOrAbsolute);
			}
			catch
			{
				uri = new Uri(this.sUrl, UriKind.Relative);
			}

			if (!uri.IsAbsoluteUri)
			{
				Uri applicationPath = new Uri(AppDomain.CurrentDomain.BaseDirectory);
				uri = new Uri(applicationPath, this.sUrl);
			}
			sAbsoluteUri = uri.AbsoluteUri;

			WebRequest webRequest = null;
			downloadError = null;
			stream = null;

			try
			{
				webRequest = WebRequest.Create(sAbsoluteUri);
			}
			catch (Exception exception)
			{
				downloadError = new DownloadError(exception.Message);
			}

			if (downloadError == null)
			{
				try
				{
					try
					{
						// Failures while setting credentials or the proxy are ignored, and the
						// request goes ahead without them.
						webRequest.Credentials = CredentialCache.DefaultCredentials;
						if (!string.IsNullOrEmpty(this.sProxy))
							webRequest.Proxy = new WebProxy(this.sProxy, true);
						if (webRequest.Proxy != null)
							webRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
					}
					catch
					{
					}

					HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;
					if (this.sCookieData != null)
					{
						// The cookie data arrives Base64 encoded and decodes to UTF-16 text; a bad
						// string throws here and is reported through the general catch.
						byte[] cookieDataNoUnicode = Convert.FromBase64String(this.sCookieData);
						char[] cookieData = Encoding.Unicode.GetChars(cookieDataNoUnicode);
						if (httpWebRequest != null)
							httpWebRequest.Headers.Add("Cookie", new string(cookieData));
					}
					if (httpWebRequest != null)
						httpWebRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; .NET CLR 2.0.50727)";

					WebResponse webResponse = webRequest.GetResponse();
					Stream responseStream = webResponse.GetResponseStream();
					// The response is copied to memory so that the connection can be closed before
					// the handler reads the data.
					stream = Memorize(responseStream);
					responseStream.Close();
					webResponse.Close();
				}
				catch (WebException webException)
				{
					// Only an HTTP response gives a status code, for example ProtocolError with
					// 404.
					HttpWebResponse httpWebResponse = webException.Response as HttpWebResponse;
					if (httpWebResponse != null)
					{
						HttpStatusCode httpStatusCode = httpWebResponse.StatusCode;
						downloadError = new DownloadError(webException.Status, httpStatusCode);
					}
					else
					{
						downloadError = new DownloadError(webException.Message + "\nWhen using the ASP.NET Web Server, the .NET Client Control requires Full Trust.");
					}
					if (webException.Response != null)
						webException.Response.Close();
				}
				catch (Exception exception)
				{
					downloadError = new DownloadError(exception.Message);
				}
			}
			// The handler must be an instance method of a Control; its target receives the posted
			// call.
			Control parent = (Control)downloadCompletedHandler.Target;
            DownloadEventArgs downloadEventArgs = new DownloadEventArgs(this.nType, stream, downloadError);
            if (!parent.IsDisposed)
			{
				try
				{
					// Errors while posting, such as a control whose handle no longer exists, are
					// swallowed, and no event is raised.
					parent.BeginInvoke(downloadCompletedHandler, new object[] { downloadEventArgs });
				}
				catch
				{
				}
			}
		}

		static Stream Memorize(Stream stream)
		{
			MemoryStream memoryStream = new MemoryStream();
			byte[] buffer = new byte[1024];
			int nRead = buffer.Length;
			// The copy stops at 0x0FFFFFFF bytes (268,435,455). A read error, such as a connection
			// dropped before the announced length, goes to the caller, which reports it.
			int nMaxSize = 0x0FFFFFFF;
			int nWrote = 0;
			while (nWrote < nMaxSize)
			{
				int nTotal = nWrote + nRead;
				// Near the cap the last read is trimmed; with 268,435,000 bytes written, only 455
				// are requested.
				if (nTotal > nMaxSize)
					nRead = nMaxSize - nWrote;
				nRead = stream.Read(buffer, 0, nRead);
				if (nRead <= 0)
					break;
				memoryStream.Write(buffer, 0, nRead);
				nWrote = nTotal;
			}
			memoryStream.Position = 0;
			return memoryStream;
		}
	}
}
