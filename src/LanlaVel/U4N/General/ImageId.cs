namespace LanlaVel.U4N.General {
	using System;

	using System.Windows.Forms;
	using System.Drawing;

	/// <summary>
	/// This class wraps ImageIndex or ImageKey property to an
	/// object that needs ImageList as parameter.<br/>
	/// E.g. TreeNodes, ListViewItems etc. that has it's own class that
	/// just contains Index or Key and not Image itself.
	/// </summary>
	internal class ImageId {
		#region Class: Public Fields
		/// <summary>
		/// Default image index value that means "empty" image.
		/// </summary>
		public static readonly int DefaultImageIndex = -1;

		/// <summary>
		/// Default image key value that means "empty" image.
		/// </summary>
		public static readonly string DefaultImageKey = string.Empty;
		#endregion

		/// <summary>
		/// The image index used to Get the Image to Draw
		/// </summary>
		private int _ImageIndex = DefaultImageIndex;

		/// <summary>
		/// The image key used to Get the Image to Draw
		/// </summary>
		private string _ImageKey = DefaultImageKey;

		/// <summary>
		/// CTor: Empty
		/// </summary>
		public ImageId() { }

		/// <summary>
		/// CTor: Index based
		/// </summary>
		/// <param name="imageIndex">ImageIndex</param>
		public ImageId(int imageIndex) { ImageIndex = imageIndex; }

		/// <summary>
		/// CTor: Key based
		/// </summary>
		/// <param name="imageKey">ImageKey</param>
		public ImageId(string imageKey) { ImageKey = imageKey; }

		#region Properties: Public
		/// <summary>
		/// Sets or Gets the Image used to determine which
		/// image to Get from the images control.
		/// </summary>
		public int ImageIndex {
			get { return _ImageIndex; }
			set {
				_ImageIndex = (value < 0 ? DefaultImageIndex : value);
				_ImageKey = DefaultImageKey;
			}
		}

		/// <summary>
		/// Sets or Gets the Image Key used to retrieve the proper
		/// Image from the images control.
		/// </summary>
		public string ImageKey {
			get { return _ImageKey; }
			set {
				_ImageKey = (value == null ? DefaultImageKey : value);
				_ImageIndex = DefaultImageIndex;
			}
		}
		#endregion

		#region Methods: Public
		/// <summary>
		/// This method will retrieve the requested image from the image list.
		/// </summary>
		/// <param name="imageList">ImageList to use (can also be null)</param>
		/// <returns>Image to Draw</returns>
		public Image GetImage(ImageList imageList) {
			if(imageList == null)
				return null;
			else if(_ImageIndex < 0 || _ImageIndex >= imageList.Images.Count)
				return imageList.Images[_ImageKey];
			else
				return imageList.Images[_ImageIndex];
		}
		#endregion
	}
}
