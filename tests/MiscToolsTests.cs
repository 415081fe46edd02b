/*
 * Checks helpers in MiscTools and ImageId: text encryption with a built-in or a given key, percent
 * escaping, GSM 7-bit conversion, invalid path character removal, temporary file creation with
 * file-system checks, and image lookup by index or key.
 */
using System.IO;
using System.Windows.Forms;
using LanlaVel.U4N.General;
using Xunit;

namespace PelriRex.Tests
{
	public class MiscToolsTests
	{
		[Fact]
		public void AesTextRoundTripsAndAWrongKeyGivesNull()
		{
			string secret = "übung macht den Meister";

			// The one-argument overloads use their own key, which differs from "custom key".
			// Decrypting with the wrong key must return null rather than throw.
			Assert.Equal(secret, MiscTools.DecryptText(MiscTools.EncryptText(secret)));
			string encrypted = MiscTools.EncryptText(secret, "custom key");
			Assert.NotEqual(MiscTools.EncryptText(secret), encrypted);
			Assert.Equal(secret, MiscTools.DecryptText(encrypted, "custom key"));
			Assert.Null(MiscTools.DecryptText(encrypted, "another key"));
		}

		[Fact]
		public void EscapeTextWithAndWithoutOnlySymbols()
		{
			// Without the flag every character is written as %XX; with true only the symbol is,
			// and unescaping reverses either form.
			Assert.Equal("%61%2D%31", MiscTools.EscapeText("a-1"));
			Assert.Equal("a%2D1", MiscTools.EscapeText("a-1", true));
			Assert.Equal("a-1 b", MiscTools.UnescapeText("a%2D1%20b"));
		}

		[Fact]
		public void Gsm7BitRoundTrip()
		{
			string text = "Prix: 5€ {ok} @home";
			string gsm = MiscTools.StringTo7BitGsm(text);

			// In the GSM 7-bit alphabet @ is 0x00. The euro sign and braces take escape pairs, so
			// the @ is found by counting five from the end, past the four single letters of home.
			Assert.Equal((char)0x00, gsm[gsm.Length - 5]);
			Assert.Equal(text, MiscTools.StringFrom7BitGsm(gsm));
		}

		[Fact]
		public void RemoveInvalidPathCharsKeepsSeparatorsOnlyInFolders()
		{
			string path = "a" + Path.DirectorySeparatorChar + "b\0c";

			// With true the separator stays and only the null character goes; with false the
			// separator is removed too.
			Assert.Equal("a" + Path.DirectorySeparatorChar + "bc", MiscTools.RemoveInvalidPathChars(path, true));
			Assert.Equal("abc", MiscTools.RemoveInvalidPathChars(path, false));
		}

		[Fact]
		public void TempFileWithExtensionAndCheckFileSystemItem()
		{
			// The extension is given without a dot, and the file is created on disk, so
			// CheckFileSystemItem reports IsFile until it is deleted.
			string file = MiscTools.CreateTempFileWithExtension("wau");

			Assert.EndsWith(".wau", file);
			Assert.Equal(FileSystemItem.IsFile, MiscTools.CheckFileSystemItem(file));
			Assert.Equal(FileSystemItem.IsFolder, MiscTools.CheckFileSystemItem(Path.GetDirectoryName(file)));
			File.Delete(file);
			Assert.Equal(FileSystemItem.DoesNotExist, MiscTools.CheckFileSystemItem(file));
		}

		[Fact]
		public void ImageIdFallsBackToTheKeyForAnIndexOutOfRange()
		{
			using (ImageList images = new ImageList())
			{
				images.Images.Add("first", new System.Drawing.Bitmap(4, 4));

				Assert.NotNull(new ImageId(0).GetImage(images));
				Assert.NotNull(new ImageId("first").GetImage(images));
				// Index 5 lies past the single image, and this ImageId has no key, so null comes
				// back.
				Assert.Null(new ImageId(5).GetImage(images));
			}
		}
	}
}
