using System.Net;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Represents an error that occured while downloading a file.
	/// </summary>
	public sealed class DownloadError
	{
		/// <summary>
		/// Both status fields stay at their defaults when only a message is given, so ToString then
		/// returns that message.
		/// </summary>
		WebExceptionStatus webExceptionStatus;
		HttpStatusCode httpStatusCode;
		string sError;

		/// <summary>
		/// Constructs a new DownloadError object.
		/// </summary>
		/// <param name="nWebExceptionStatus">The WebExceptionStatus object of a WebException thrown while trying to 
		/// obtain the file.
		/// </param>
		/// <param name="nHttpStatusCode">The HttpStatusCode object of an HttpWebResponse object returned by the 
		/// web request while trying to obtain the file.
		/// </param>
		public DownloadError(WebExceptionStatus nWebExceptionStatus, HttpStatusCode nHttpStatusCode)
		{
			this.webExceptionStatus = nWebExceptionStatus;
			this.httpStatusCode = nHttpStatusCode;
			this.sError = null;
		}

		/// <summary>
		/// Constructs a new DownloadError object.
		/// </summary>
		/// <param name="sError">A string describing the error.
		/// </param>
		public DownloadError(string sError)
		{
			this.sError = sError;
		}

		/// <summary>
		/// Gets a string representation for this error.
		/// </summary>
		/// <returns>A string representation for this error.</returns>
		public override string ToString()
		{
			// A protocol error without a message reads like "ProtocolError - NotFound (404)". A
			// set message always wins. Otherwise only the status name is shown.
			if (this.webExceptionStatus == WebExceptionStatus.ProtocolError && this.sError == null)
				return string.Format("{0} - {1} ({2})", this.webExceptionStatus.ToString(), this.httpStatusCode.ToString(), (int)this.httpStatusCode);
			else if (this.sError != null)
				return this.sError;
			else
				return this.webExceptionStatus.ToString();
		}
	}
}
