using System;
using System.Runtime.Serialization;

#if !NETCF_1_0

/// @cond DOCFX_IGNORE

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Represents exception conditions specific to Zip archive handling
	/// </summary>
	[Serializable]
	public class ZipException : SharpZipBaseException
	{
		/// <summary>
		/// Deserialization constructor 
		/// </summary>
		/// <param name="info"><see cref="SerializationInfo"/> for this constructor</param>
		/// <param name="context"><see cref="StreamingContext"/> for this constructor</param>

		/// @cond ignore
		protected ZipException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		/// @endcond

		/// <summary>
		/// Initialise a new instance of ZipException.
		/// </summary>
		public ZipException() { }

		/// <summary>
		/// Initialise a new instance of ZipException with its message string.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		public ZipException(string message) : base(message) { }

		/// <summary>
		/// Initialise a new instance of <see cref="ZipException"></see>.
		/// </summary>
		/// <param name="message">A message describing the error.</param>
		/// <param name="exception">The exception that is the cause of the current exception.</param>
		public ZipException(string message, Exception exception) : base(message, exception) { }

	}
}

/// @endcond DOCFX_IGNORE

#endif
