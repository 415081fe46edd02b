/*
 * File and folder helpers: the program's temporary folder (index cache and downloads), zip
 * extraction, and deletion of add-on folders through the recycle bin.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using PelriRex.Properties;

namespace PelriRex
{
	static class FileSystem
	{
		public static readonly string TempDirectory = Path.Combine(Path.GetTempPath(), "PelriRex");

		public static void EnsureDirExists(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}

		/// <summary>
		/// Returns the path without surrounding white space and quotes; null gives an empty string.
		/// </summary>
		public static string CheckPathString(string path)
		{
			if (path == null)
			{
				return string.Empty;
			}
			return path.Trim().Trim('"').Trim();
		}

		public static void UnzipAll(string zipFile, string folder)
		{
			new FastZip().ExtractZip(zipFile, folder, null);
		}

		/// <summary>
		/// Moves the folder to the recycle bin.
		/// </summary>
		public static void DeleteDirectory(string path)
		{
			int result = NativeMethods.SendToRecycleBin(path);
			if (result != 0)
			{
				throw new IOException(string.Format(Resources.ShellError, path, result));
			}
		}
	}
}
