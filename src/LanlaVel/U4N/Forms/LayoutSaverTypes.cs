using System;
using System.ComponentModel;

namespace LanlaVel.U4N.Forms
{
	#region Enums
	/// <summary>
	/// Where LayoutSaver saves and restores values.
	/// </summary>
	public enum LayoutSaverLocation
	{
		/// <summary>
		/// An xml file in the folder given by LayoutSaverRootFolder.
		/// </summary>
		FileSystem,

		/// <summary>
		/// The registry key given by LayoutSaverParentKey.
		/// </summary>
		Registry,
	}

	/// <summary>
	/// How a restored Form is kept on the screen.
	/// </summary>
	public enum FormLocationMode
	{
		/// <summary>
		/// The Form is kept into the working area of the primary screen.
		/// </summary>
		IntoWorkingArea,

		/// <summary>
		/// The Form is kept into the virtual screen made by all monitors.
		/// </summary>
		IntoVirtualScreen,
	}

	/// <summary>
	/// The registry key under which LayoutSaver creates Software\...\LayoutSaver.
	/// </summary>
	public enum LayoutSaverParentKey
	{
		CurrentUser_Company_Title,
		CurrentUser_Title,
		LocalMachine_Company_Title,
		LocalMachine_Title,
	}

	/// <summary>
	/// The folder where LayoutSaver creates its xml file.
	/// </summary>
	public enum LayoutSaverRootFolder
	{
		CurrentUser_Company_Title,
		CurrentUser_Company_Title_Version,
		CurrentUser_Title,
		LocalMachine_Company_Title,
		LocalMachine_Company_Title_Version,
		LocalMachine_Title,
		Assembly_Folder,
	}
	#endregion

	#region Event arguments
	/// <summary>
	/// Raised before a component's layout is saved or restored.
	/// </summary>
	public class BeforeLayoutActionEventArgs : EventArgs
	{
		private readonly Component _Component;
		private bool _AbortAction = false;

		public BeforeLayoutActionEventArgs(Component component)
		{
			_Component = component;
		}

		/// <summary>
		/// The component being saved or restored.
		/// </summary>
		public Component Component
		{
			get
			{
				return _Component;
			}
		}

		/// <summary>
		/// Set to true to skip the component.
		/// </summary>
		public bool AbortAction
		{
			get
			{
				return _AbortAction;
			}
			set
			{
				_AbortAction = value;
			}
		}
	}

	/// <summary>
	/// Raised after a component's layout has been saved or restored.
	/// </summary>
	public class AfterLayoutActionEventArgs : EventArgs
	{
		private readonly Component _Component;

		public AfterLayoutActionEventArgs(Component component)
		{
			_Component = component;
		}

		/// <summary>
		/// The component that was saved or restored.
		/// </summary>
		public Component Component
		{
			get
			{
				return _Component;
			}
		}
	}

	/// <summary>
	/// Raised when the saved tag of a component differs from its current tag.
	/// </summary>
	public class RestoreTagMismatchEventArgs : EventArgs
	{
		private readonly Component _Component;
		private readonly string _CurrentTag;
		private readonly string _SavedTag;
		private bool _AbortRestore = false;

		public RestoreTagMismatchEventArgs(Component component, string currentTag, string savedTag)
		{
			_Component = component;
			_CurrentTag = currentTag;
			_SavedTag = savedTag;
		}

		/// <summary>
		/// The component being restored.
		/// </summary>
		public Component Component
		{
			get
			{
				return _Component;
			}
		}

		/// <summary>
		/// The tag the component has now.
		/// </summary>
		public string CurrentTag
		{
			get
			{
				return _CurrentTag;
			}
		}

		/// <summary>
		/// The tag saved with the layout.
		/// </summary>
		public string SavedTag
		{
			get
			{
				return _SavedTag;
			}
		}

		/// <summary>
		/// Set to true to keep the current layout.
		/// </summary>
		public bool AbortRestore
		{
			get
			{
				return _AbortRestore;
			}
			set
			{
				_AbortRestore = value;
			}
		}
	}

	public delegate void BeforeLayoutActionEventHandler(object sender, BeforeLayoutActionEventArgs e);

	public delegate void AfterLayoutActionEventHandler(object sender, AfterLayoutActionEventArgs e);

	public delegate void RestoreTagMismatchEventHandler(object sender, RestoreTagMismatchEventArgs e);
	#endregion
}
