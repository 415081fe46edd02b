#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
#endregion


namespace LanlaVel.U4N.General {
	/// <summary>
	/// This class offers global tools and utilities to the
	/// applications. They are simply public static methods.
	/// </summary>
	public static class MiscTools {
		#region Public Methods
		/// <summary>
		/// Removes ending directory separator. Multiple separators get removed.<br/>
		/// If null is supplied, method will return null.
		/// </summary>
		/// <param name="path">Path to edit.</param>
		/// <returns>Path without ending directory separator.</returns>
		public static string RemoveFolderSeparator(string path) {
			if(path != null)
				while(path.EndsWith(Path.DirectorySeparatorChar.ToString()))
					path = path.TrimEnd(Path.DirectorySeparatorChar);

			return path;
		}

		/// <summary>
		/// Appends ending directory separator (if not exists already).
		/// Only a single separator is appended.<br/>
		/// If null is supplied, method will return null.
		/// </summary>
		/// <param name="path">Path to edit.</param>
		/// <returns>Path with a single ending directory separator.</returns>
		public static string AppendFolderSeparator(string path) {
			if(path == null)
				return null;

			path = RemoveFolderSeparator(path);
			return path + Path.DirectorySeparatorChar.ToString();
		}

		/// <summary>
		/// Check if the path is a File, is a Folder or does not even exist.<br/>
		/// If supplied value is null or empty, will return FileSystemItem.DoesNotExist.
		/// </summary>
		/// <param name="path">A System.IO.File or System.IO.Folder path.</param>
		/// <returns>Type of FileSystemItem.</returns>
		public static FileSystemItem CheckFileSystemItem(string path) {
			if(path != null && path != string.Empty) {
				try {
					if(File.Exists(path))
						return FileSystemItem.IsFile;
					if(Directory.Exists(path))
						return FileSystemItem.IsFolder;
				} catch {
				}
			}

			return FileSystemItem.DoesNotExist;
		}

		/// <summary>
		/// If supplied extension is null, method will change extension to string.Empty.<br/>
		/// Create a temporary file with given extension and return path. Path of the file will
		/// be guaranteed to be unique.<br/>
		/// <b>Note:</b> The FileStream of this file is closed before the path is returned.
		/// This file will have the size of zero bytes.
		/// </summary>
		/// <param name="extension">File extension. Without the '.'.</param>
		/// <returns>Fully qualified temp file path.</returns>
		public static string CreateTempFileWithExtension(string extension) {
			if(extension == null)
				extension = string.Empty;
			if(extension != string.Empty)
				extension = "." + extension;

			string tempFilePath = null;
			FileStream tempFileStream = null;
			try {
				do {
					tempFilePath = AppendFolderSeparator(Path.GetTempPath()) + Guid.NewGuid().ToString() + extension;
				} while(File.Exists(tempFilePath));

				tempFileStream = File.Create(tempFilePath);
				return tempFilePath;
			} catch {
				return null;
			} finally {
				if(tempFileStream != null) {
					tempFileStream.Close();
					tempFileStream.Dispose();
				}
			}
		}

		/// <summary>
		/// If login and password are null will try to disconnect from the network path.<br/>
		/// Will return true if login succeeds or given network path is already connected.<br/>
		/// Will return false if connecting or disconnecting fails.
		/// </summary>
		/// <param name="netPath">The network path.</param>
		/// <param name="login">The login.</param>
		/// <param name="password">The password.</param>
		/// <returns>Success status.</returns>
		public static bool NetworkPathLogin(string netPath, string login, string password) {
			if(string.IsNullOrEmpty(netPath))
				return false;
			if(ContainsQuote(netPath) || ContainsQuote(login) || ContainsQuote(password))
				return false;

			Process process = null;
			try {
				process = new Process();
				process.StartInfo.FileName = "NET.EXE";
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.ErrorDialog = false;

				if(login == null || password == null)
					process.StartInfo.Arguments = string.Format("USE {0} /DELETE /YES", QuoteArgument(netPath));
				else
					process.StartInfo.Arguments = string.Format("USE {0} {1} /USER:{2} /PERSISTENT:YES /YES", QuoteArgument(netPath), QuoteArgument(password), QuoteArgument(login));

				process.Start();
				process.WaitForExit();

				return process.ExitCode == 0;
			} catch {
				return false;
			} finally {
				if(process != null) {
					try {
						process.Close();
						process.Dispose();
					} catch {
					}
				}
			}
		}

		/// <summary>
		/// Removes invalid path chars from a string and returns edited string.<br/>
		/// Returns null if supplied value is null.
		/// </summary>
		/// <param name="pathToEdit">Path to edit.</param>
		/// <param name="isFolder">Whether is a directory or not.</param>
		/// <returns>Edited path.</returns>
		public static string RemoveInvalidPathChars(string pathToEdit, bool isFolder) {
			if(!string.IsNullOrEmpty(pathToEdit)) {
				List<char> notAllowedChars = new List<char>(Path.GetInvalidFileNameChars());

				// Add other invalid chars.
				foreach(char ch in Path.GetInvalidPathChars()) {
					if(!notAllowedChars.Contains(ch))
						notAllowedChars.Add(ch);
				}

				if(isFolder) {
					if(notAllowedChars.Contains(Path.DirectorySeparatorChar))
						notAllowedChars.Remove(Path.DirectorySeparatorChar);
					if(notAllowedChars.Contains(Path.VolumeSeparatorChar))
						notAllowedChars.Remove(Path.VolumeSeparatorChar);
				} else {
					if(!notAllowedChars.Contains(Path.DirectorySeparatorChar))
						notAllowedChars.Add(Path.DirectorySeparatorChar);
					if(!notAllowedChars.Contains(Path.VolumeSeparatorChar))
						notAllowedChars.Add(Path.VolumeSeparatorChar);
				}

				// Convert to array for efficiency.
				char[] charsToLook = notAllowedChars.ToArray();

				// Start removing.
				int indexOfCurrentChar;
				while((indexOfCurrentChar = pathToEdit.IndexOfAny(charsToLook)) >= 0)
					pathToEdit = pathToEdit.Remove(indexOfCurrentChar, 1);
			}

			return pathToEdit;
		}

		/// <summary>
		/// Returns the current executing application's directory path. Default Application &gt; Utility!
		/// </summary>
		/// <param name="withFolderSeparator">Whether to append directory separator at the end of path.</param>
		/// <returns>Current executing application's directory path.</returns>
		public static string GetApplicationFolder(bool withFolderSeparator) {
			return MiscTools.GetAssemblyFolder(Assembly.GetEntryAssembly(), withFolderSeparator);
		}

		/// <summary>
		/// Returns the executing Utility library's directory path. Default Application &gt; Utility!
		/// </summary>
		/// <param name="withFolderSeparator">Whether to append directory separator at the end of path.</param>
		/// <returns>Utility library's current executing directory path.</returns>
		public static string GetUtilitiesFolder(bool withFolderSeparator) {
			return MiscTools.GetAssemblyFolder(Assembly.GetExecutingAssembly(), withFolderSeparator);
		}

		/// <summary>
		/// Returns the directory path of supplied assembly file.
		/// </summary>
		/// <param name="assembly">Assembly to check.</param>
		/// <param name="withFolderSeparator">Whether to append directory separator at the end of path.</param>
		/// <returns>Directory path of supplied assembly file.</returns>
		public static string GetAssemblyFolder(Assembly assembly, bool withFolderSeparator) {
			string folderPath = Path.GetDirectoryName(assembly.Location);
			return withFolderSeparator ? AppendFolderSeparator(folderPath) : RemoveFolderSeparator(folderPath);
		}

		/// <summary>
		/// Returns the current executing application's path. Default Application &gt; Utility!
		/// </summary>
		/// <param name="withExtension">Whether to include the file extension in the end.</param>
		/// <returns>Current executing application's path.</returns>
		public static string GetApplicationFullPath(bool withExtension) {
			return MiscTools.GetAssemblyFullPath(Assembly.GetEntryAssembly(), withExtension);
		}

		/// <summary>
		/// Returns the executing Utility library's path. Default Application &gt; Utility!
		/// </summary>
		/// <param name="withExtension">Whether to include the file extension in the end.</param>
		/// <returns>Utility library's current executing path.</returns>
		public static string GetUtilitiesFullPath(bool withExtension) {
			return MiscTools.GetAssemblyFullPath(Assembly.GetExecutingAssembly(), withExtension);
		}

		/// <summary>
		/// Returns the path of supplied assembly file.
		/// </summary>
		/// <param name="assembly">Assembly to check.</param>
		/// <param name="withExtension">Whether to include the file extension in the end.</param>
		/// <returns>Path of supplied assembly file.</returns>
		public static string GetAssemblyFullPath(Assembly assembly, bool withExtension) {
			return withExtension ? assembly.Location : MiscTools.GetAssemblyFolder(assembly, true) + Path.GetFileNameWithoutExtension(assembly.Location);
		}

		/// <summary>
		/// Returns the path in long filename format.<br/>
		/// If cannot be converted or the path exists already in the long format,
		/// it returns the same path that was supplied.
		/// </summary>
		/// <param name="shortPath">Path to convert.</param>
		/// <returns>Path in long filename path format.</returns>
		public static string ConvertPathToLong(string shortPath) {
			if(shortPath == null || shortPath == string.Empty)
				return shortPath;

			StringBuilder result = new StringBuilder(32767);
			if(GetLongPathName(shortPath, result, result.Capacity) != 0)
				return result.ToString();

			return shortPath;
		}

		/// <summary>
		/// Returns the path in short filename format.<br/>
		/// If cannot be converted or the path exists already in the short format,
		/// it returns the same path that was supplied.
		/// </summary>
		/// <param name="longPath">Path to convert.</param>
		/// <returns>Path in short filename path format.</returns>
		public static string ConvertPathToShort(string longPath) {
			if(longPath == null || longPath == string.Empty)
				return longPath;

			StringBuilder result = new StringBuilder(32767);
			if(GetShortPathName(longPath, result, result.Capacity) != 0)
				return result.ToString();

			return longPath;
		}

		/// <summary>
		/// Encrypts a given string with 256-bit AES. Default embedded 32-bit
		/// Rijndael Managed key is used. Returns null on error.
		/// </summary>
		/// <param name="text">Text to encrypt.</param>
		/// <returns>Encrypted Base64 encoded string.</returns>
		public static string EncryptText(string text) {
			return MiscTools.EncryptText(text, GetRijndaelManaged());
		}

		/// <summary>
		/// Encrypts a given string with 256-bit AES. Custom user key is used.
		/// If user key length is less than 32 characters white spaces will be appended.
		/// Returns null on error.
		/// </summary>
		/// <param name="text">Text to encrypt.</param>
		/// <param name="customKey">Custom key to use for encryption.</param>
		/// <returns>Encrypted Base64 encoded string.</returns>
		public static string EncryptText(string text, string customKey) {
			return MiscTools.EncryptText(text, GetRijndaelManaged(customKey));
		}

		/// <summary>
		/// Encrypts a given string with 256-bit AES. Custom user created RijndaelManaged is used.
		/// Returns null on error.
		/// </summary>
		/// <param name="text">Text to encrypt.</param>
		/// <param name="customRijndaelManaged">Custom user Rijndael Managed.</param>
		/// <returns>Encrypted Base64 encoded string.</returns>
		public static string EncryptText(string text, RijndaelManaged customRijndaelManaged) {
			if(text == null || customRijndaelManaged == null)
				return null;

			try {
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				byte[] encryptedBytes = customRijndaelManaged.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
				return Convert.ToBase64String(encryptedBytes);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Decrypts a given AES 256-bit encrypted string. Default embedded 32-bit
		/// Rijndael Managed key is used. Returns null on error.
		/// </summary>
		/// <param name="text">Text to decrypt.</param>
		/// <returns>Decrypted string.</returns>
		public static string DecryptText(string text) {
			return MiscTools.DecryptText(text, GetRijndaelManaged());
		}

		/// <summary>
		/// Decrypts a given AES 256-bit encrypted string. Custom user key is used.
		/// If user key length is less than 32 characters white spaces will be appended.
		/// Returns null on error.
		/// </summary>
		/// <param name="text">Text to decrypt.</param>
		/// <param name="customKey">Custom key to use for decryption.</param>
		/// <returns>Decrypted string.</returns>
		public static string DecryptText(string text, string customKey) {
			return MiscTools.DecryptText(text, GetRijndaelManaged(customKey));
		}

		/// <summary>
		/// Decrypts a given AES 256-bit encrypted string. Custom user created RijndaelManaged is used.
		/// </summary>
		/// <param name="text">Text to decrypt.</param>
		/// <param name="customRijndaelManaged">Custom user Rijndael Managed.</param>
		/// <returns>Decrypted string.</returns>
		public static string DecryptText(string text, RijndaelManaged customRijndaelManaged) {
			if(text == null || text == string.Empty || customRijndaelManaged == null)
				return null;

			try {
				byte[] encryptedBytes = Convert.FromBase64String(text);
				byte[] bytes = customRijndaelManaged.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
				return Encoding.UTF8.GetString(bytes);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Escapes every character of the text to its hexadecimal form.
		/// Returns string.Empty if supplied value is null or empty.
		/// </summary>
		/// <param name="text">Text to escape.</param>
		/// <returns>Escaped string.</returns>
		public static string EscapeText(string text) {
			return MiscTools.EscapeText(text, false);
		}

		/// <summary>
		/// Escapes the characters of the text to their hexadecimal form. If onlySymbols
		/// is true, letters and digits are left as they are.
		/// Returns string.Empty if supplied value is null or empty and null on error.
		/// </summary>
		/// <param name="text">Text to escape.</param>
		/// <param name="onlySymbols">Whether to escape only non alphanumeric characters.</param>
		/// <returns>Escaped string.</returns>
		public static string EscapeText(string text, bool onlySymbols) {
			if(text == null || text == string.Empty)
				return string.Empty;

			string allowedChars = string.Empty;
			if(onlySymbols)
				allowedChars = "1234567890qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM";

			try {
				char[] chars = text.ToCharArray();
				string[] parts = new string[chars.Length];
				for(int i = 0; i < chars.Length; i++) {
					if(onlySymbols && allowedChars.IndexOf(chars[i]) >= 0)
						parts[i] = chars[i].ToString();
					else
						parts[i] = Uri.HexEscape(chars[i]);
				}

				return string.Concat(parts);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Converts hexadecimal escaped characters of the text back to regular characters.
		/// Returns string.Empty if supplied value is null or empty and null on error.
		/// </summary>
		/// <param name="text">Text to unescape.</param>
		/// <returns>Unescaped string.</returns>
		public static string UnescapeText(string text) {
			if(text == null || text == string.Empty)
				return string.Empty;

			try {
				string[] parts = new string[text.Length];
				int index = 0;
				while(index < text.Length) {
					if(Uri.IsHexEncoding(text, index))
						parts[index] = Uri.HexUnescape(text, ref index).ToString();
					else
						parts[index] = text.Substring(index++, 1);
				}

				return string.Concat(parts);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// If null returns string.Empty. If not returns the supplied value.
		/// </summary>
		/// <param name="value">Text</param>
		/// <returns>If null returns string.Empty. If not returns the supplied value.</returns>
		internal static string NullToEmpty(string value) {
			return value == null ? string.Empty : value;
		}

		/// <summary>
		/// Frees memory within a pointer allocated by .NET framework.
		/// </summary>
		/// <param name="hPointer">Pointer to memory.</param>
		internal static void FreeMemory(IntPtr hPointer) {
			if(hPointer != IntPtr.Zero) {
				try {
					Marshal.FreeHGlobal(hPointer);
				} catch {
				}
			}
		}

		internal static string GetUtilitiesAssemblyName() {
			return Assembly.GetExecutingAssembly().GetName().Name;
		}
		#endregion


		#region Private Methods: Encryption
		/// <summary>
		/// Returns a RijndaelManaged with the default embedded key.
		/// </summary>
		/// <returns>RijndaelManaged with default key.</returns>
		private static RijndaelManaged GetRijndaelManaged() {
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			// Replace with the real 32-byte key and 16-byte IV.
			rijndaelManaged.Key = new byte[32];
			rijndaelManaged.IV = new byte[16];
			return rijndaelManaged;
		}

		/// <summary>
		/// Returns a RijndaelManaged using the custom key. If the key length is less
		/// than 32 characters white spaces will be appended. Returns null on error.
		/// </summary>
		/// <param name="customKey">Custom key.</param>
		/// <returns>RijndaelManaged with custom key.</returns>
		private static RijndaelManaged GetRijndaelManaged(string customKey) {
			if(customKey == null || customKey == string.Empty)
				return null;

			if(customKey.Length < 32)
				customKey += new string(' ', 32 - customKey.Length);

			try {
				RijndaelManaged rijndaelManaged = new RijndaelManaged();
				rijndaelManaged.Key = Encoding.UTF8.GetBytes(customKey.Substring(0, 32));
				rijndaelManaged.IV = Encoding.UTF8.GetBytes(customKey.Substring(0, 16));
				return rijndaelManaged;
			} catch {
				return null;
			}
		}
		#endregion

		#region Private Methods: Command Line
		/// <summary>
		/// Returns whether the value contains a double quote.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>True if a double quote is found.</returns>
		private static bool ContainsQuote(string value) {
			return value != null && value.IndexOf('"') >= 0;
		}

		/// <summary>
		/// Wraps the value in double quotes so that it is passed as a single argument.
		/// </summary>
		/// <param name="value">Value to quote.</param>
		/// <returns>Quoted value.</returns>
		private static string QuoteArgument(string value) {
			if(value == null)
				value = string.Empty;

			string trimmed = value.TrimEnd('\\');
			return "\"" + trimmed + new string('\\', (value.Length - trimmed.Length) * 2) + "\"";
		}
		#endregion


		#region Private Methods: KernelApi
		/// <summary>
		/// The GetLongPathName function converts the specified path to its long form.
		/// </summary>
		/// <param name="lpszShortPath">Windows 95/98: Near pointer to input path.</param>
		/// <param name="lpszLongPath">
		/// Windows 95/98: Near pointer to output path buffer. The caller must allocate
		/// MAX_PATH bytes for the buffer. To specify an input path that can exceed
		/// MAX_PATH, use the Unicode GetLongPathNameW function.
		/// </param>
		/// <param name="cchBuffer">Windows 95/98: size of the output path buffer, in characters.</param>
		/// <returns>
		/// If the function succeeds, the return value is the length, in characters,
		/// of the path. If the path is a Unicode path, the return value does not
		/// include the terminating null character.
		///
		/// If the input path does not specify the location of a file or directory
		/// that exists or cannot be found, or if the input path is "\\", "C:", or
		/// "C:\" or if the path points to a device instead of a file or directory,
		/// the return value is zero. GetLastError will also return errors
		/// ERROR_INVALID_FUNCTION or ERROR_FILE_NOT_FOUND.
		///
		/// If lpszLongPath is too small to receive the long path name, the return
		/// value is the size of the long path name, in TCHARs, including the
		/// terminating null character. You should be sure to call the function with
		/// a buffer of sufficient size.
		/// </returns>
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetLongPathName(
			string lpszShortPath,
			StringBuilder lpszLongPath,
			int cchBuffer
		);

		/// <summary>
		/// The GetShortPathName function retrieves the short path form of a specified path.
		/// </summary>
		/// <param name="lpszLongPath">
		/// Windows 95/98: Near pointer to a null-terminated path string to be converted.
		/// </param>
		/// <param name="lpszShortPath">
		/// Windows 95/98: Near pointer to the buffer to receive the null-terminated
		/// short form of the path that lpszLongPath specifies. The caller must allocate
		/// MAX_PATH bytes for the buffer. To specify an input path that can exceed
		/// MAX_PATH, use the Unicode GetShortPathNameW function.
		/// </param>
		/// <param name="cchBuffer">
		/// Windows 95/98: Size of the buffer, in characters. If this buffer is not
		/// large enough, the return value specifies the required size of the buffer,
		/// in characters, including the null-terminating character.
		/// </param>
		/// <returns>
		/// If the function succeeds, the return value is the length, in characters,
		/// of the string copied to lpszShortPath.
		/// If the lpszLongPath parameter specifies an invalid path or if the path does
		/// not exist, the return value is zero. To get extended error information,
		/// call GetLastError.
		/// If the lpszShortPath buffer is too small, the return value is the size of
		/// the buffer, in characters, required to hold the path.
		/// </returns>
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetShortPathName(
			string lpszLongPath,
			StringBuilder lpszShortPath,
			int cchBuffer
		);
		#endregion

		#region Private Methods: UXThemeApi
		/// <summary>
		/// Determines whether a visual style for the current application is active.
		/// </summary>
		/// <returns>TRUE if an application visual style is active; otherwise, FALSE or an error value.</returns>
		[DllImport("Uxtheme.dll")]
		private static extern bool IsThemeActive();
		#endregion

		#region Private Methods: Win32 API
		/// <summary>
		/// The SetCursorPos function moves the cursor to the specified screen coordinates.
		/// If the new coordinates are not within the screen rectangle set by the most recent
		/// ClipCursor function call, the system automatically adjusts the coordinates so that
		/// the cursor stays within the rectangle.
		/// </summary>
		/// <param name="x">Specifies the new x-coordinate, in screen coordinates, of the cursor.</param>
		/// <param name="y">Specifies the new y-coordinate, in screen coordinates, of the cursor.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function fails, the return value is zero.</returns>
		[DllImport("User32.dll", SetLastError = true)]
		private static extern int SetCursorPos(int x, int y);

		/// <summary>
		/// The ClientToScreen function converts the client-area coordinates of a
		/// specified point to screen coordinates.
		/// </summary>
		/// <param name="hHandle">Handle to the window whose client area is used for the conversion.</param>
		/// <param name="point">Point with the client coordinates to convert.</param>
		/// <returns>
		/// If the function succeeds, the return value is nonzero. If the function fails, the return value is zero.
		/// </returns>
		[DllImport("User32.dll", SetLastError = true)]
		private static extern int ClientToScreen(IntPtr hHandle, ref Win32Point point);

		/// <summary>
		/// The GetDesktopWindow function returns a handle to the desktop window. The
		/// desktop window covers the entire screen. The desktop window is the area
		/// on top of which other windows are painted.
		/// </summary>
		/// <returns>
		/// The return value is a handle to the desktop window.
		/// </returns>
		[DllImport("User32.dll")]
		private static extern IntPtr GetDesktopWindow();

		/// <summary>
		/// The type of action to be performed.
		/// </summary>
		private const uint SC_CLOSE = 0xf060;

		/// <summary>
		/// The uPosition parameter gives the identifier of the menu item to be changed in case the uFlags field does not include the MF_BYPOSITION value.
		/// </summary>
		private const uint MF_BYCOMMAND = 0;

		/// <summary>
		/// The menu item is enabled and restored from a grayed state so that it can be selected. This is the opposite of the MF_GRAYED value.
		/// </summary>
		private const uint MF_ENABLED = 0;

		/// <summary>
		/// The menu item is disabled and grayed so that it cannot be selected.
		/// </summary>
		private const uint MF_GRAYED = 1;

		/// <summary>
		/// The GetSystemMenu function enables the application to access the window menu (also known as the system menu or the control menu) for copying and modifying.
		/// </summary>
		/// <param name="hForm">
		/// Handle to the window that will own a copy of the window menu.
		/// </param>
		/// <param name="bRevert">
		/// Specifies the action to be taken. If this parameter is FALSE, GetSystemMenu returns a handle to the copy of the window menu currently in use.
		/// </param>
		/// <returns>The return value is the handle of the window menu.</returns>
		[DllImport("User32.dll", SetLastError = false)]
		private static extern IntPtr GetSystemMenu(
			IntPtr hForm,
			bool bRevert
		);

		/// <summary>
		/// The DrawMenuBar function redraws the menu bar of the specified window.
		/// If the menu bar changes after the system has created the window, this
		/// function must be called to draw the changed menu bar.
		/// </summary>
		/// <param name="hForm">Handle to the window whose menu bar is to be redrawn.</param>
		/// <returns>If the function succeeds, the return value is nonzero.</returns>
		[DllImport("User32.dll", SetLastError = true)]
		private static extern int DrawMenuBar(IntPtr hForm);

		/// <summary>
		/// The EnableMenuItem function enables, disables, or grays the specified
		/// menu item.
		/// </summary>
		/// <param name="hMenu">Handle to the menu.</param>
		/// <param name="iItem">
		/// Specifies the menu item to be enabled, disabled, or grayed, as
		/// determined by the uEnable parameter. This parameter specifies the
		/// item either by command ID or by position, depending on the value of
		/// the uEnable parameter.
		/// </param>
		/// <param name="iEnable">
		/// Control the interpretation of and value used for the uItem parameter.
		/// </param>
		/// <returns>
		/// The return value specifies the previous state of the menu item if the
		/// function is successful. It is one of the following values:
		/// MF_DISABLED, MF_ENABLED, MF_GRAYED.
		/// If the menu item does not exist, the return value is -1. If the menu
		/// item opens a drop-down menu or submenu, the return value is CFFFFFFF,
		/// regardless of whether that drop-down menu has any entries. This allows
		/// the function to report the identifier of an item whose sole function
		/// is to open a drop-down menu or submenu.
		/// </returns>
		[DllImport("User32.dll", SetLastError = true)]
		private static extern int EnableMenuItem(
			IntPtr hMenu,
			uint iItem,
			uint iEnable
		);
		#endregion

		#region Properties: Windows Editions
		/// <summary>
		/// Returns whether user is using Windows 2000 or a newer Windows NT edition.<br/>
		/// E.g. Windows 98 returns false.
		/// </summary>
		public static bool IsWindows2000OrNewer {
			get {
				// Not True if OS is NOT Windows NT
				if(Environment.OSVersion.Platform != PlatformID.Win32NT)
					return false;

				// Not True if OS is NOT W2k or newer
				if(Environment.OSVersion.Version.Major < 5)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Returns whether user is using on of the editions compatible with XP window borders and effects.<br/>
		/// E.g. Windows 2000 returns false.
		/// </summary>
		public static bool IsWindowsXpOrNewer {
			get {
				// Not True if OS is NOT Windows NT
				if(Environment.OSVersion.Platform != PlatformID.Win32NT)
					return false;

				// Accept Vista or newer
				if(Environment.OSVersion.Version.Major >= 6)
					return true;
				// Must be XP
				if(Environment.OSVersion.Version.Major != 5 || Environment.OSVersion.Version.Minor < 1)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Returns whether user is using on of the editions compatible with Vista window borders and effects.<br/>
		/// E.g. Windows XP returns false.
		/// </summary>
		public static bool IsWindowsVistaOrNewer {
			get {
				// Not True if OS is NOT Windows NT
				if(Environment.OSVersion.Platform != PlatformID.Win32NT)
					return false;

				// Error not Vista or newer
				if(Environment.OSVersion.Version.Major < 6)
					return false;

				return true;
			}
		}
		#endregion

		#region Properties: UxTheme
		/// <summary>
		/// Use this to determine whether the Windows 3D Theme is enabled.
		/// This does not mean the current application is using the visual style!
		/// </summary>
		public static bool IsWindowsThemed {
			get {
				// Check for OS compatibility
				if(!MiscTools.IsWindowsXpOrNewer)
					return false;

				try {
					return MiscTools.IsThemeActive();
				} catch {
					return false;
				}
			}
		}

		/// <summary>
		/// Use this to determine whether the current application is using the Windows 3D Theme.
		/// This does check whether the current application can use it or not.
		/// <br/><br/>For Win2000 and less versions, always returns FALSE.
		/// </summary>
		public static bool IsApplicationThemed {
			get {
				// Check for OS compatibility
				if(!MiscTools.IsWindowsXpOrNewer)
					return false;

				try {
					return MiscTools.IsThemeActive() && Application.RenderWithVisualStyles;
				} catch {
					return false;
				}
			}
		}
		#endregion

		#region Properties: Icons
		/// <summary>
		/// Returns whether application can use PNG Alpha Blending compatible icons.
		/// </summary>
		public static bool IsAlphaBlendActive {
			get {
				// Check for OS compatibility
				if(!MiscTools.IsWindowsXpOrNewer)
					return false;

				Icon testIcon = null;
				Bitmap bitmap = null;
				try {
					testIcon = new Icon(typeof(Resources.ResourcesBase), "AlphaIconTest.ico");
					bitmap = testIcon.ToBitmap();

					// IF is 32-bit alpha png format (first top left pixel must have transparency)
					if(Image.GetPixelFormatSize(bitmap.PixelFormat) < 32)
						return false;

					// Lock data
					BitmapData bitmapData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, bitmap.PixelFormat);

					// Get color
					Color pixelColor = Color.FromArgb(Marshal.ReadInt32(bitmapData.Scan0, 0));
					if(pixelColor.A > 0 && pixelColor.A < 255) {
						// Unlock data
						bitmap.UnlockBits(bitmapData);

						// Exit with true
						return true;
					}

					// Unlock data
					bitmap.UnlockBits(bitmapData);

					// Exit with false
					return false;
				} catch {
					return false;
				} finally {
					if(testIcon != null)
						testIcon.Dispose();
					if(bitmap != null)
						bitmap.Dispose();
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Sets mouse cursor position to supplied Point.
		/// </summary>
		/// <param name="position">Point</param>
		public static void SetCursorPosition(Point position) {
			MiscTools.SetCursorPosition(position.X, position.Y);
		}

		/// <summary>
		/// Sets mouse cursor position to supplied x and y values.
		/// </summary>
		/// <param name="x">X position</param>
		/// <param name="y">Y position</param>
		public static void SetCursorPosition(int x, int y) {
			try {
				// The Win32 API expects a Point object. Create one.
				Win32Point thePoint;
				thePoint = new Win32Point();
				thePoint.X = x;
				thePoint.Y = y;

				// Convert the point from a client coordinate to a screen coordinate.
				if(MiscTools.ClientToScreen(MiscTools.GetDesktopWindow(), ref thePoint) == 0)
					throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

				// Set the cursor position.
				if(MiscTools.SetCursorPos(thePoint.X, thePoint.Y) == 0)
					throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			} catch {
				// Throw the exception up to the caller.
				throw;
			}
		}

		/// <summary>
		/// Toggles the close button on window enable/disable.
		/// </summary>
		/// <param name="window">Instance of window</param>
		/// <param name="enable">Whether to enable close button or not</param>
		public static void SetCloseButtonStatus(IWin32Window window, bool enable) {
			try {
				IntPtr hMenu = MiscTools.GetSystemMenu(window.Handle, false);
				if(hMenu == IntPtr.Zero)
					throw new Exception("Cannot retrieve the system menu.");

				if(MiscTools.EnableMenuItem(hMenu, SC_CLOSE, enable ? MF_ENABLED : MF_GRAYED) == -1)
					throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

				if(MiscTools.DrawMenuBar(window.Handle) == 0)
					throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			} catch {
				// Throw the exception up to the caller.
				throw;
			}
		}
		#endregion

		#region Private Structures
		/// <summary>
		/// 7-Bit GSM Character set
		/// </summary>
		private static int[,] _7BitGsmChars = {
			{ 0x0040, 0x00 },
			{ 0x00A3, 0x01 },
			{ 0x0024, 0x02 },
			{ 0x00A5, 0x03 },
			{ 0x00E8, 0x04 },
			{ 0x00E9, 0x05 },
			{ 0x00F9, 0x06 },
			{ 0x00EC, 0x07 },
			{ 0x00F2, 0x08 },
			{ 0x00E7, 0x09 },
			{ 0x000A, 0x0A },
			{ 0x00D8, 0x0B },
			{ 0x00F8, 0x0C },
			{ 0x000D, 0x0D },
			{ 0x00C5, 0x0E },
			{ 0x00E5, 0x0F },
			{ 0x0394, 0x10 },
			{ 0x005F, 0x11 },
			{ 0x03A6, 0x12 },
			{ 0x0393, 0x13 },
			{ 0x039B, 0x14 },
			{ 0x03A9, 0x15 },
			{ 0x03A0, 0x16 },
			{ 0x03A8, 0x17 },
			{ 0x03A3, 0x18 },
			{ 0x0398, 0x19 },
			{ 0x039E, 0x1A },
			{ 0x00A0, 0x1B },
			{ 0x000C, 0x1B0A },
			{ 0x005E, 0x1B14 },
			{ 0x007B, 0x1B28 },
			{ 0x007D, 0x1B29 },
			{ 0x005C, 0x1B2F },
			{ 0x005B, 0x1B3C },
			{ 0x007E, 0x1B3D },
			{ 0x005D, 0x1B3E },
			{ 0x007C, 0x1B40 },
			{ 0x20AC, 0x1B65 },
			{ 0x00C6, 0x1C },
			{ 0x00E6, 0x1D },
			{ 0x00DF, 0x1E },
			{ 0x00C9, 0x1F },
			{ 0x0020, 0x20 },
			{ 0x0021, 0x21 },
			{ 0x0022, 0x22 },
			{ 0x0023, 0x23 },
			{ 0x00A4, 0x24 },
			{ 0x0025, 0x25 },
			{ 0x0026, 0x26 },
			{ 0x0027, 0x27 },
			{ 0x0028, 0x28 },
			{ 0x0029, 0x29 },
			{ 0x002A, 0x2A },
			{ 0x002B, 0x2B },
			{ 0x002C, 0x2C },
			{ 0x002D, 0x2D },
			{ 0x002E, 0x2E },
			{ 0x002F, 0x2F },
			{ 0x0030, 0x30 },
			{ 0x0031, 0x31 },
			{ 0x0032, 0x32 },
			{ 0x0033, 0x33 },
			{ 0x0034, 0x34 },
			{ 0x0035, 0x35 },
			{ 0x0036, 0x36 },
			{ 0x0037, 0x37 },
			{ 0x0038, 0x38 },
			{ 0x0039, 0x39 },
			{ 0x003A, 0x3A },
			{ 0x003B, 0x3B },
			{ 0x003C, 0x3C },
			{ 0x003D, 0x3D },
			{ 0x003E, 0x3E },
			{ 0x003F, 0x3F },
			{ 0x00A1, 0x40 },
			{ 0x0041, 0x41 },
			{ 0x0042, 0x42 },
			{ 0x0043, 0x43 },
			{ 0x0044, 0x44 },
			{ 0x0045, 0x45 },
			{ 0x0046, 0x46 },
			{ 0x0047, 0x47 },
			{ 0x0048, 0x48 },
			{ 0x0049, 0x49 },
			{ 0x004A, 0x4A },
			{ 0x004B, 0x4B },
			{ 0x004C, 0x4C },
			{ 0x004D, 0x4D },
			{ 0x004E, 0x4E },
			{ 0x004F, 0x4F },
			{ 0x0050, 0x50 },
			{ 0x0051, 0x51 },
			{ 0x0052, 0x52 },
			{ 0x0053, 0x53 },
			{ 0x0054, 0x54 },
			{ 0x0055, 0x55 },
			{ 0x0056, 0x56 },
			{ 0x0057, 0x57 },
			{ 0x0058, 0x58 },
			{ 0x0059, 0x59 },
			{ 0x005A, 0x5A },
			{ 0x00C4, 0x5B },
			{ 0x00D6, 0x5C },
			{ 0x00D1, 0x5D },
			{ 0x00DC, 0x5E },
			{ 0x00A7, 0x5F },
			{ 0x00BF, 0x60 },
			{ 0x0061, 0x61 },
			{ 0x0062, 0x62 },
			{ 0x0063, 0x63 },
			{ 0x0064, 0x64 },
			{ 0x0065, 0x65 },
			{ 0x0066, 0x66 },
			{ 0x0067, 0x67 },
			{ 0x0068, 0x68 },
			{ 0x0069, 0x69 },
			{ 0x006A, 0x6A },
			{ 0x006B, 0x6B },
			{ 0x006C, 0x6C },
			{ 0x006D, 0x6D },
			{ 0x006E, 0x6E },
			{ 0x006F, 0x6F },
			{ 0x0070, 0x70 },
			{ 0x0071, 0x71 },
			{ 0x0072, 0x72 },
			{ 0x0073, 0x73 },
			{ 0x0074, 0x74 },
			{ 0x0075, 0x75 },
			{ 0x0076, 0x76 },
			{ 0x0077, 0x77 },
			{ 0x0078, 0x78 },
			{ 0x0079, 0x79 },
			{ 0x007A, 0x7A },
			{ 0x00E4, 0x7B },
			{ 0x00F6, 0x7C },
			{ 0x00F1, 0x7D },
			{ 0x00FC, 0x7E },
			{ 0x00E0, 0x7F }, //a-grave
		};

		/// <summary>
		/// Struct for win32 points.
		/// </summary>
		private struct Win32Point {
			/// <summary>
			/// Specifies the x-coordinate of the point.
			/// </summary>
			public int X;

			/// <summary>
			/// Specifies the y-coordinate of the point.
			/// </summary>
			public int Y;
		}
		#endregion

		#region Other: 7-Bit GSM Methods
		/// <summary>
		/// Changes any 8 bit unicode character not supported for GSM in to a GSM supported character.<br/>
		/// The following extended GSM characters are mapped to their escaped codes: [ ] { } | ^ € \ ~
		/// </summary>
		/// <param name="unicode">String</param>
		/// <returns>GSM Supported string</returns>
		public static string StringTo7BitGsm(string unicode) {
			StringBuilder sb = new StringBuilder();
			char ucase;

			for(int i = 0; i < unicode.Length; i++) {
				ucase = unicode[i];

				for(int j = 0; j < _7BitGsmChars.GetLength(0); j++) {
					if(_7BitGsmChars[j, 0] == ucase) {
						ucase = (char)_7BitGsmChars[j, 1];
						break;
					}
				}

				sb.Append(ucase);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Changes any <see cref="StringTo7BitGsm(string)"/> returned string back to regular unicode string.
		/// </summary>
		/// <param name="gsm">Converted string with <see cref="StringTo7BitGsm(string)"/></param>
		/// <returns>String ready for displaying.</returns>
		public static string StringFrom7BitGsm(string gsm) {
			StringBuilder sb = new StringBuilder();
			char ucase;

			for(int i = 0; i < gsm.Length; i++) {
				ucase = gsm[i];

				for(int j = 0; j < _7BitGsmChars.GetLength(0); j++) {
					if(_7BitGsmChars[j, 1] == ucase) {
						ucase = (char)_7BitGsmChars[j, 0];
						break;
					}
				}

				sb.Append(ucase);
			}

			return sb.ToString();
		}
		#endregion
	}
}
