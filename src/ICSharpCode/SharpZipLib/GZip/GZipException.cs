using System;
using System.Runtime.Serialization;

namespace ICSharpCode.SharpZipLib.GZip
{

	/// <summary>
	/// GZipException represents a Gzip specific exception
	/// </summary>
	#if !NETCF_1_0
	[Serializable]
	#endif
	public class GZipException : SharpZipBaseException
	{
#if !NETCF_1_0
		/// <summary>
		/// Initialise a new instance of GZipException with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo">SerializationInfo</see> that holds the serialized object data about the exception.</param>
		/// <param name="context">The <see cref="StreamingContext">StreamingContext</see> that contains contextual information about the source or destination.</param>
		protected GZipException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
#endif
		/// <summary>
		/// Initialise a new instance of GzipException.
		/// </summary>
		public GZipException()
		{
		}

		/// <summary>
		/// Initialise a new instance of GZipException with its message string.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		public GZipException(string message) : base(message) {
		}

		/// <summary>
		/// Initialise a new instance of <see cref="GZipException"></see>.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		/// <param name="innerException">The <see cref="Exception"/> that caused this exception.</param>
		public GZipException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
