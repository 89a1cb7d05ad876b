using System;
using System.IO;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Represents the event data of a Downloaded event.
    /// </summary>
    public sealed class DownloadEventArgs : EventArgs
    {
        /// <summary>
        /// The stream that represents the downloaded file.
        /// </summary>
        public Stream stream;

        /// <summary>
        /// The type provided by the Start method that started the file's download.
        /// </summary>
        public int nType;

        /// <summary>
        /// Represents an error that occured while downloading the file or a null reference if no error occured.
        /// </summary>
        public DownloadError downloadError;

        /// <summary>
        /// Constructs a new DownloadEventArgs object.
        /// </summary>
        /// <param name="nType">The type provided by the Start method that started the file's download.
        /// </param>
        /// <param name="stream">The stream that represents the downloaded file.
        /// </param>
        /// <param name="downloadError">Represents an error that occured while downloading the file or null if 
        /// no error occured.
        /// </param>
        public DownloadEventArgs(int nType, Stream stream, DownloadError downloadError)
        {
            // The stream is null when the download failed before any data was copied. A non-null
            // downloadError marks a failure either way.
            this.nType = nType;
            this.stream = stream;
            this.downloadError = downloadError;
        }

		/// <summary>
		/// Closes the internal stream object, if it isn't already closed.
		/// </summary>
		public void Close()
		{
			// The handler receives the only reference to the stream, so it should call Close once
			// it has read it. A null stream is allowed here.
			if (this.stream != null)
				this.stream.Close();
		}
  }
}
