using System;
using System.Runtime.Serialization;

namespace ICSharpCode.SharpZipLib
{
	/// <summary>
	/// SharpZipBaseException is the base exception class for SharpZipLib.
	/// All library exceptions are derived from this.
	/// NOTE: Not all exceptions thrown will be derived from this class.
	/// A variety of other exceptions are possible for example <see cref="ArgumentNullException"></see>
	/// </summary>
#if !NETCF_1_0
	[Serializable]
#endif
	public class SharpZipBaseException : ApplicationException
	{
#if !NETCF_1_0
		/// <summary>
		/// Initializes a new instance of the SharpZipBaseException class with
		/// serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo">SerializationInfo</see>
		/// that holds the serialized object data about the exception being thrown.
		/// </param>
		/// <param name="context">The <see cref="StreamingContext">StreamingContext</see>
		/// that contains contextual information about the source or destination.
		/// </param>
		protected SharpZipBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
#endif
		/// <summary>
		/// Initialise a new instance of SharpZipBaseException.
		/// </summary>
		public SharpZipBaseException()
		{
		}

		/// <summary>
		/// Initialise a new instance of SharpZipBaseException with its message string.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		public SharpZipBaseException(string message) : base(message) {
		}

        /// <summary>
		/// Initialise a new instance of SharpZipBaseException.
		/// </summary>
		/// <param name="message">A message describing the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public SharpZipBaseException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
