/*
 * Writes a step's message to the feedback writer when made, and Complete on the same line when
 * disposed, so that a using block around the step reports it.
 */
using System;
using System.IO;
using PelriRex.Properties;

namespace PelriRex
{
	class TextWriterMessageWrapper : IDisposable
	{
		readonly TextWriter _Feedback;

		public TextWriterMessageWrapper(string message, TextWriter feedback)
		{
			_Feedback = feedback;
			_Feedback.Write(message);
		}

		public void Dispose()
		{
			_Feedback.WriteLine(Resources.Complete);
		}
	}
}
