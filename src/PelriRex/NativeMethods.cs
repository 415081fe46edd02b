/*
 * Moves a file or folder to the Recycle Bin through the shell's SHFileOperation call, filling a
 * managed copy of its parameter block. The deletion can be undone and runs with no confirmation,
 * progress or error dialogs.
 */
using System;
using System.Runtime.InteropServices;

namespace PelriRex
{
  static class NativeMethods
  {
    #region Recycle Bin
    const int FO_DELETE = 3;
    const int FOF_SILENT = 0x0004;
    const int FOF_NOCONFIRMATION = 0x0010;
    const int FOF_ALLOWUNDO = 0x40;
    const int FOF_NOERRORUI = 0x0400;
    const int FOF_NORECURSEREPARSE = 0x8000;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]

    public struct SHFILEOPSTRUCT
    {

      public IntPtr hwnd;
      [MarshalAs(UnmanagedType.U4)]
      public int wFunc;
      public string pFrom;
      public string pTo;
      public UInt16 fFlags;
      [MarshalAs(UnmanagedType.Bool)]
      public bool fAnyOperationsAborted;
      public IntPtr hNameMappings;
      public string lpszProgressTitle;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Auto)]

    static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);

    public static int SendToRecycleBin(string filePath)
    {
      SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT();
      FileOp.wFunc = FO_DELETE;
      // The shell reads pFrom as a list of null-terminated paths closed by an extra null, so the
      // appended terminators make this a one-path list.
      FileOp.pFrom = filePath + '\0' + '\0';
      FileOp.fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_NOERRORUI | FOF_NOERRORUI | FOF_NORECURSEREPARSE | FOF_SILENT;
      return SHFileOperation(ref FileOp);
    }
    #endregion
  }
}
