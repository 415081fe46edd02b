namespace LanlaVel.U4N.General {
	/// <summary>
	/// What a path stands for on the file system (see MiscTools.CheckFileSystemItem).
	/// </summary>
	public enum FileSystemItem {
		/// <summary>
		/// The path is an existing file.
		/// </summary>
		IsFile,

		/// <summary>
		/// The path is an existing folder.
		/// </summary>
		IsFolder,

		/// <summary>
		/// Nothing exists at the path.
		/// </summary>
		DoesNotExist,
	}
}
