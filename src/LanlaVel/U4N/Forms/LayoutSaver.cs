using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using LanlaVel.U4N.General;
using LanlaVel.U4N.Resources;

namespace LanlaVel.U4N.Forms
{
	#region LayoutSaver
	/// <summary>
	/// LayoutSaver is a component that can be used to save and restore Forms' layout.
	/// </summary>
	[DefaultEvent("RestoreTagMismatch")]
	[ProvideProperty("LayoutSaverTag", typeof(Component))]
	[ProvideProperty("LayoutSaverKey", typeof(Component))]
	[ToolboxBitmap(typeof(ResourcesBase), "LayoutSaver.bmp")]
	public class LayoutSaver : Component, IExtenderProvider
	{
		#region Enums
		/// <summary>
		/// Specifies the mode for GetCurrentParentKey
		/// </summary>
		private enum GetCurrentParentKeyMode
		{
			/// <summary>
			/// Save mode - it just creates a new sub key
			/// </summary>
			Save,

			/// <summary>
			/// Restore mode - it just opens the sub key, or returns null when the sub key doesn't exist
			/// </summary>
			Restore,

			/// <summary>
			/// Delete mode - it just opens the parent key
			/// </summary>
			Delete,

			/// <summary>
			/// Create mode - is creates or open the parent key
			/// </summary>
			Create,
		}
		#endregion

		#region Attributes/Properties
		#region Attributes/Properties - Non-browsable
		/// <summary>
		/// The time in milliseconds to wait while trying to access an xml file.
		/// </summary>
		/// <exception cref="ArgumentException">ArgumentException.</exception>
		[Browsable(false)]
		public static int XmlAccessTimeout
		{
			get
			{
				return _XmlAccessTimeout;
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentException("The timeout must be greater then zero.");
				}
				_XmlAccessTimeout = value;
			}
		}
		private static int _XmlAccessTimeout = 3000;

		/// <summary>
		/// An override of LayoutSaverLocation property
		/// Null means to use LayoutSaveLocation.
		/// </summary>
		[Browsable(false)]
		public static LayoutSaverLocation? DefaultLocation
		{
			get
			{
				return _DefaultLocation;
			}
			set
			{
				_DefaultLocation = value;
			}
		}
		private static LayoutSaverLocation? _DefaultLocation = null;
		#endregion

		#region Attributes/Properties - Browsable
		private string _LayoutFileName = LAYOUTSAVER_DEFAULT_FILENAME;
		private const string LAYOUTSAVER_DEFAULT_FILENAME = "LayoutSaver.xml";

		/// <summary>
		/// A list of all components with their corresponding key and tag.
		/// </summary>
		private readonly Dictionary<Component, ComponentData> _Dictionary = new Dictionary<Component, ComponentData>();

		/// <summary>
		/// The actual Form - must be set by the developer.
		/// </summary>
		private Form _ParentForm = null;

		/// <summary>
		/// The ToolStrips container - not actually necessary, but if set, it allows changing positions.
		/// </summary>
		private ContainerControl _StripContainer = null;

		/// <summary>
		/// The mode of Form positioning into screen
		/// </summary>
		private FormLocationMode _FormLocationMode = FormLocationMode.IntoWorkingArea;

		/// <summary>
		/// Where to save the layout
		/// </summary>
		private LayoutSaverLocation _LayoutSaverLocation = LayoutSaverLocation.FileSystem;

		/// <summary>
		/// Where to save the layout if Location is LayoutSaverLocation.Registry
		/// </summary>
		private LayoutSaverParentKey _LayoutSaverParentKey = LayoutSaverParentKey.CurrentUser_Company_Title;

		/// <summary>
		/// Where to save the layout if Location is LayoutSaverLocation.FileSystem
		/// </summary>
		private LayoutSaverRootFolder _LayoutSaverRootFolder = LayoutSaverRootFolder.CurrentUser_Company_Title;

		/// <summary>
		/// The Assembly used to retrieve Company, Title, and Version of the application
		/// It also determines the application main folder
		/// If it's null, the Entry Assembly is used
		/// </summary>
		private Assembly _LocationAssembly = null;

		/// <summary>
		/// The xml document used to save and restore layout
		/// </summary>
		private readonly XmlDocument _XmlDocument = new XmlDocument { XmlResolver = null };

		/// <summary>
		/// The name of the save file to create (Default "LayoutSaver.xml").
		/// </summary>
		[Category("Location")]
		[DefaultValue(LAYOUTSAVER_DEFAULT_FILENAME)]
		[Description("The name of the save file to create (Default \"LayoutSaver.xml\").")]
		public string LayoutFileName
		{
			get
			{
				return _LayoutFileName;
			}
			set
			{
				_LayoutFileName = value;
			}
		}

		/// <summary>
		/// The Form exposing the events FormClosing and Load, used to save and restore values.
		/// </summary>
		/// <exception cref="InvalidCastException">InvalidCastException.</exception>
		[Category("Form")]
		[DefaultValue((string)null)]
		[Description("The Form exposing the events FormClosing and Load, used to save and restore values.")]
		public Form ParentForm
		{
			get
			{
				return _ParentForm;
			}
			set
			{
				// on location change
				if (_ParentForm != null)
				{
					_ParentForm.FormClosing -= OnFormClosing;
					_ParentForm.Load -= OnFormLoad;
				}
				// set new location
				_ParentForm = value;
				// on location change
				if (_ParentForm != null)
				{
					_ParentForm.FormClosing += OnFormClosing;
					_ParentForm.Load += OnFormLoad;
					if (_StripContainer == null)
					{
						_StripContainer = _ParentForm;
					}
				}
			}
		}

		/// <summary>
		/// A value indicating the mode of restoring Form's location into the screen.
		/// </summary>
		[Category("Form")]
		[DefaultValue(FormLocationMode.IntoWorkingArea)]
		[Description("A value indicating the mode of restoring Form's location into the screen.")]
		public FormLocationMode FormLocationMode
		{
			get
			{
				return _FormLocationMode;
			}
			set
			{
				_FormLocationMode = value;
			}
		}

		/// <summary>
		/// The ContainerControl that contains all the ToolStripItems and ToolStripPanels.
		/// </summary>
		/// <exception cref="InvalidCastException">InvalidCastException.</exception>
		[Category("ToolStrips")]
		[DefaultValue((string)null)]
		[Description("The ContainerControl that contains all the ToolStripItems and ToolStripPanels.")]
		public ContainerControl StripContainer
		{
			get
			{
				return _StripContainer;
			}
			set
			{
				_StripContainer = value;
			}
		}

		/// <summary>
		/// The location where LayoutSaver will save and restore values.
		/// </summary>
		[Category("Location")]
		[DefaultValue(LayoutSaverLocation.FileSystem)]
		[Description("The location where LayoutSaver will save and restore values.")]
		public LayoutSaverLocation LayoutSaverLocation
		{
			get
			{
				return _LayoutSaverLocation;
			}
			set
			{
				_LayoutSaverLocation = value;
			}
		}

		/// <summary>
		/// The registry location where LayoutSaver will saves its key and subkeys.
		/// </summary>
		[Category("Location")]
		[DefaultValue(LayoutSaverParentKey.CurrentUser_Company_Title)]
		[Description("The registry location where LayoutSaver will saves its key and subkeys.")]
		public LayoutSaverParentKey LayoutSaverParentKey
		{
			get
			{
				return _LayoutSaverParentKey;
			}
			set
			{
				_LayoutSaverParentKey = value;
			}
		}

		/// <summary>
		/// The folder where LayoutSaver will create the file "LayoutSaver.xml".
		/// </summary>
		[Category("Location")]
		[DefaultValue(LayoutSaverRootFolder.CurrentUser_Company_Title)]
		[Description("The folder where LayoutSaver will create the file \"LayoutSaver.xml\".")]
		public LayoutSaverRootFolder LayoutSaverRootFolder
		{
			get
			{
				return _LayoutSaverRootFolder;
			}
			set
			{
				_LayoutSaverRootFolder = value;
			}
		}

		/// <summary>
		/// The Assembly used to retrieve Company, Title, and Version of the application
		/// It also determines the application main folder
		/// </summary>
		[Browsable(false)]
		[DefaultValue((string)null)]
		public Assembly LocationAssembly
		{
			get
			{
				return _LocationAssembly;
			}
			set
			{
				_LocationAssembly = value;
			}
		}
		#endregion
		#endregion

		public LayoutSaver()
		{
		}

		public LayoutSaver(LayoutSaverParentKey layoutSaverParentKey)
		{
			_LayoutSaverLocation = LayoutSaverLocation.Registry;
			_LayoutSaverParentKey = layoutSaverParentKey;
		}

		public LayoutSaver(LayoutSaverParentKey layoutSaverParentKey, Form parentForm)
		{
			_LayoutSaverLocation = LayoutSaverLocation.Registry;
			_LayoutSaverParentKey = layoutSaverParentKey;
			this.ParentForm = parentForm;
		}

		public LayoutSaver(LayoutSaverRootFolder layoutSaverRootFolder)
		{
			_LayoutSaverLocation = LayoutSaverLocation.FileSystem;
			_LayoutSaverRootFolder = layoutSaverRootFolder;
		}

		public LayoutSaver(LayoutSaverRootFolder layoutSaverRootFolder, Form parentForm)
		{
			_LayoutSaverLocation = LayoutSaverLocation.FileSystem;
			_LayoutSaverRootFolder = layoutSaverRootFolder;
			this.ParentForm = parentForm;
		}

		#region Events
		/// <summary>
		/// Occurs when the current tag of the control doesn't match retrieved one.
		/// </summary>
		public event RestoreTagMismatchEventHandler RestoreTagMismatch;

		/// <summary>
		/// Occurs before restoring/saving a control.
		/// </summary>
		public event BeforeLayoutActionEventHandler BeforeLayoutSaving;

		/// <summary>
		/// Occurs before restoring/saving a control.
		/// </summary>
		public event BeforeLayoutActionEventHandler BeforeLayoutRestoring;

		/// <summary>
		/// Occurs after restoring/saving a control.
		/// </summary>
		public event AfterLayoutActionEventHandler AfterLayoutSaving;

		/// <summary>
		/// Occurs after restoring/saving a control.
		/// </summary>
		public event AfterLayoutActionEventHandler AfterLayoutRestoring;
		#endregion

		#region IExtenderProvider Members
		public bool CanExtend(object component)
		{
			return component is Form || component is ListView || component is Splitter || component is ListViewSortManager || component is SplitContainer || component is ToolStrip || component is TabControl;
		}

		[Category("LayoutSaver")]
		[DefaultValue("")]
		[Description("The key where Control's values will be saved to. If the key is not specified, no value will be saved; if the key is \"\\\" a default value will be created.")]
		public void SetLayoutSaverKey(Component component, string key)
		{
			if (this.CanExtend(component) == true)
			{
				// normalize slashes and get default
				switch (key)
				{
					case null:
						break;
					case @"\":
						key = this.CreateParentKeyName(component).Replace(@"\", "/");
						break;
					default:
						key = key.Replace(@"\", "/");
						break;
				}
				// save key
				if (_Dictionary.ContainsKey(component))
				{
					_Dictionary[component].Key = key;
				}
				else
				{
					_Dictionary.Add(component, new ComponentData(key, String.Empty));
				}
			}
		}

		[Category("LayoutSaver")]
		[DefaultValue("")]
		[Description("The key where Control's values will be saved to. If the key is not specified, no value will be saved; if the key is \"\\\" a default value will be created.")]
		public string GetLayoutSaverKey(Component component)
		{
			if (_Dictionary.ContainsKey(component))
			{
				return _Dictionary[component].Key;
			}
			else
			{
				return String.Empty;
			}
		}

		[Category("LayoutSaver")]
		[DefaultValue("")]
		[Description("The identifier (for example a version) for the saved settings.")]
		public void SetLayoutSaverTag(Component component, string tag)
		{
			if (this.CanExtend(component) == true)
			{
				// save tag
				if (_Dictionary.ContainsKey(component))
				{
					_Dictionary[component].Tag = tag;
				}
				else
				{
					_Dictionary.Add(component, new ComponentData(String.Empty, tag));
				}
			}
		}

		[Category("LayoutSaver")]
		[DefaultValue("")]
		[Description("The identifier (for example a version) for the saved settings.")]
		public string GetLayoutSaverTag(Component component)
		{
			if (_Dictionary.ContainsKey(component))
			{
				return _Dictionary[component].Tag;
			}
			else
			{
				return String.Empty;
			}
		}
		#endregion

		#region Methods
		public void RemoveComponent(Component component)
		{
			if (_Dictionary.ContainsKey(component))
			{
				_Dictionary.Remove(component);
			}
		}

		/// <exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		public bool SaveComponentLayout(Component component)
		{
			return this.SaveComponentLayout(component, true);
		}

		///<exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		public bool RestoreComponentLayout(Component component)
		{
			return this.RestoreComponentLayout(component, true);
		}

		/// <exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		public bool SaveAllComponentsLayout()
		{
			bool isOK = true;
			if (this.GetCurrentLocation() == LayoutSaverLocation.FileSystem)
			{
				this.CreateEmptyXml();
			}
			foreach (var key in _Dictionary.Keys)
			{
				if (_Dictionary[key].Key != String.Empty)
				{
					isOK &= this.SaveComponentLayout(key, false);
				}
			}
			if (this.GetCurrentLocation() == LayoutSaverLocation.FileSystem)
			{
				isOK &= this.SaveXmlDocument(this.GetCurrentRootFolder(true, true));
				this.CreateEmptyXml();
			}
			return isOK;
		}

		///<exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		public bool RestoreAllComponentsLayout()
		{
			bool isOK = true;
			if (this.GetCurrentLocation() != LayoutSaverLocation.FileSystem || this.LoadXmlDocument(this.GetCurrentRootFolder(false, true)) == true)
			{
				List<Component> componentsList = null;
				try
				{
					componentsList = this.GetRestoreOrderList();
				}
				catch
				{
					componentsList = new List<Component>();
					foreach (Component key in _Dictionary.Keys)
					{
						if (_Dictionary[key].Key != String.Empty)
						{
							componentsList.Add(key);
						}
					}
				}
				foreach (Component key in componentsList)
				{
					isOK &= this.RestoreComponentLayout(key, false);
				}
			}
			else
			{
				isOK = false;
			}
			if (this.GetCurrentLocation() == LayoutSaverLocation.FileSystem)
			{
				this.CreateEmptyXml();
			}
			return isOK;
		}

		public bool DeleteAllSavedValues()
		{
			switch (this.GetCurrentLocation())
			{
				case LayoutSaverLocation.Registry:
					// retrieve parent key
					RegistryKey parentKey = this.GetCurrentParentKey(GetCurrentParentKeyMode.Delete, null);
					if (parentKey == null)
					{
						return false;
					}
					try
					{
						// delete values
						parentKey.DeleteSubKeyTree("LayoutSaver");
						return true;
					}
					catch
					{
						return false;
					}
					finally
					{
						parentKey.Close();
					}
				case LayoutSaverLocation.FileSystem:
					// retrieve root folder path
					string rootFolder = this.GetCurrentRootFolder(false, true);
					if (rootFolder == null)
					{
						return false;
					}
					try
					{
						// delete values
						File.Delete(rootFolder);
						return true;
					}
					catch
					{
						return false;
					}
				default:
					return false;
			}
		}

		/// <exception cref="NotSupportedException">NotSupportedException.</exception>
		/// <exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		public RegistryKey GetRegistryParentKey(bool create)
		{
			return this.GetCurrentParentKey(create ? GetCurrentParentKeyMode.Create : GetCurrentParentKeyMode.Delete, null);
		}

		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		public string GetPathOfRootFolder(bool create)
		{
			return this.GetCurrentRootFolder(create, false);
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Restores current layout when form loads
		/// </summary>
		private void OnFormLoad(object sender, EventArgs eventArgs)
		{
			this.RestoreAllComponentsLayout();
		}

		/// <summary>
		/// Saves current layout when form closes
		/// </summary>
		private void OnFormClosing(object sender, FormClosingEventArgs formClosingEventArgs)
		{
			this.SaveAllComponentsLayout();
		}

		/// <summary>
		/// Retrieves the current parent key for registry
		/// </summary>
		private RegistryKey GetCurrentParentKey(GetCurrentParentKeyMode getCurrentParentKeyMode, string componentKey)
		{
			try
			{
				// retrieve CompanyName and AssemblyTitle
				Assembly currentAssembly = this.LocationAssembly ?? Assembly.GetEntryAssembly();
				string companyName = (currentAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0] as AssemblyCompanyAttribute).Company.Replace(@"\", "/");
				string assemblyTitle = (currentAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0] as AssemblyTitleAttribute).Title.Replace(@"\", "/");
				if (companyName == String.Empty)
				{
					companyName = null;
				}
				if (assemblyTitle == String.Empty)
				{
					assemblyTitle = null;
				}
				if (componentKey == String.Empty)
				{
					componentKey = null;
				}
				if (componentKey == null && (getCurrentParentKeyMode == GetCurrentParentKeyMode.Save || getCurrentParentKeyMode == GetCurrentParentKeyMode.Restore))
				{
					return null;
				}
				RegistryKey currentParentKey;
				string currentParentKeyName;
				// retrieve parent key
				switch (_LayoutSaverParentKey)
				{
					case LayoutSaverParentKey.CurrentUser_Company_Title:
						if (companyName != null && assemblyTitle != null)
						{
							currentParentKey = Registry.CurrentUser;
							currentParentKeyName = String.Format("{0}\\{1}", companyName, assemblyTitle);
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverParentKey.CurrentUser_Title:
						if (assemblyTitle != null)
						{
							currentParentKey = Registry.CurrentUser;
							currentParentKeyName = assemblyTitle;
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverParentKey.LocalMachine_Company_Title:
						if (companyName != null && assemblyTitle != null)
						{
							currentParentKey = Registry.LocalMachine;
							currentParentKeyName = String.Format("{0}\\{1}", companyName, assemblyTitle);
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverParentKey.LocalMachine_Title:
						if (assemblyTitle != null)
						{
							currentParentKey = Registry.LocalMachine;
							currentParentKeyName = assemblyTitle;
						}
						else
						{
							return null;
						}
						break;
					default:
						return null;
				}
				// retrieve key
				switch (getCurrentParentKeyMode)
				{
					case GetCurrentParentKeyMode.Save:
						currentParentKeyName = String.Format(@"Software\{0}\LayoutSaver\{1}", currentParentKeyName, componentKey);
						return currentParentKey.CreateSubKey(currentParentKeyName);
					case GetCurrentParentKeyMode.Restore:
						currentParentKeyName = String.Format(@"Software\{0}\LayoutSaver\{1}", currentParentKeyName, componentKey);
						return currentParentKey.OpenSubKey(currentParentKeyName, false);
					case GetCurrentParentKeyMode.Delete:
						currentParentKeyName = String.Format(@"Software\{0}", currentParentKeyName);
						return currentParentKey.OpenSubKey(currentParentKeyName, true);
					case GetCurrentParentKeyMode.Create:
						currentParentKeyName = String.Format(@"Software\{0}", currentParentKeyName);
						return currentParentKey.CreateSubKey(currentParentKeyName);
					default:
						return null;
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Retrieves the current root folder path for files
		/// Creates the root folder, if necessary
		/// </summary>
		/// <param name="create"></param>
		/// <param name="withXml"></param>
		private string GetCurrentRootFolder(bool create, bool withXml)
		{
			try
			{
				// retrieve CompanyName, AssemblyTitle and AssemblyInformationalVersion
				Assembly currentAssembly = this.LocationAssembly ?? Assembly.GetEntryAssembly();
				string companyName = MiscTools.RemoveInvalidPathChars((currentAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0] as AssemblyCompanyAttribute).Company, true);
				string assemblyTitle = MiscTools.RemoveInvalidPathChars((currentAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0] as AssemblyTitleAttribute).Title, true);
				object[] informationalVersionAttributes = currentAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
				AssemblyInformationalVersionAttribute assemblyInformationalVersionAttribute = informationalVersionAttributes.Length > 0 ? informationalVersionAttributes[0] as AssemblyInformationalVersionAttribute : null;
				string assemblyInformationalVersion;
				if (assemblyInformationalVersionAttribute == null)
				{
					// get always at least 4 parts for the version
					assemblyInformationalVersion = currentAssembly.GetName().Version.ToString(4);
				}
				else
				{
					assemblyInformationalVersion = assemblyInformationalVersionAttribute.InformationalVersion;
				}
				if (companyName == String.Empty)
				{
					companyName = null;
				}
				if (assemblyTitle == String.Empty)
				{
					assemblyTitle = null;
				}
				// retrieve root folder
				Environment.SpecialFolder? rootParent;
				string rootFolder;
				switch (_LayoutSaverRootFolder)
				{
					case LayoutSaverRootFolder.CurrentUser_Company_Title_Version:
						if (companyName != null && assemblyTitle != null && assemblyInformationalVersion != null)
						{
							rootParent = Environment.SpecialFolder.LocalApplicationData;
							rootFolder = String.Format(@"{0}{1}{2}{3}{4}", companyName, Path.DirectorySeparatorChar, assemblyTitle, Path.DirectorySeparatorChar, assemblyInformationalVersion);
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverRootFolder.CurrentUser_Company_Title:
						if (companyName != null && assemblyTitle != null)
						{
							rootParent = Environment.SpecialFolder.LocalApplicationData;
							rootFolder = String.Format(@"{0}{1}{2}", companyName, Path.DirectorySeparatorChar, assemblyTitle);
						}
						else
							return null;
						break;
					case LayoutSaverRootFolder.CurrentUser_Title:
						if (assemblyTitle != null)
						{
							rootParent = Environment.SpecialFolder.LocalApplicationData;
							rootFolder = assemblyTitle;
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverRootFolder.LocalMachine_Company_Title:
						if (companyName != null && assemblyTitle != null)
						{
							rootParent = Environment.SpecialFolder.CommonApplicationData;
							rootFolder = String.Format(@"{0}{1}{2}", companyName, Path.DirectorySeparatorChar, assemblyTitle);
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverRootFolder.LocalMachine_Company_Title_Version:
						if (companyName != null && assemblyTitle != null && assemblyInformationalVersion != null)
						{
							rootParent = Environment.SpecialFolder.CommonApplicationData;
							rootFolder = String.Format(@"{0}{1}{2}{3}{4}", companyName, Path.DirectorySeparatorChar, assemblyTitle, Path.DirectorySeparatorChar, assemblyInformationalVersion);
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverRootFolder.LocalMachine_Title:
						if (assemblyTitle != null)
						{
							rootParent = Environment.SpecialFolder.CommonApplicationData;
							rootFolder = assemblyTitle;
						}
						else
						{
							return null;
						}
						break;
					case LayoutSaverRootFolder.Assembly_Folder:
						rootParent = null;
						rootFolder = MiscTools.GetAssemblyFolder(currentAssembly, true);
						break;
					default:
						return null;
				}
				if (rootParent != null)
				{
					rootFolder = MiscTools.AppendFolderSeparator(Path.Combine(Environment.GetFolderPath(rootParent.Value), rootFolder));
				}
				if (create == true && Directory.Exists(rootFolder) == false)
				{
					Directory.CreateDirectory(rootFolder);
				}
				if (withXml == true)
				{
					return Path.Combine(rootFolder, this.LayoutFileName);
				}
				else
				{
					return rootFolder;
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the current saving/restoring value for the LayoutSaverLocation property
		/// </summary>
		/// <returns></returns>
		private LayoutSaverLocation GetCurrentLocation()
		{
			if (LayoutSaver.DefaultLocation == null)
			{
				return _LayoutSaverLocation;
			}
			else
			{
				return LayoutSaver.DefaultLocation.Value;
			}
		}

		/// <summary>
		/// Create a default key name according to the type of the control
		/// </summary>
		/// <param name="component"></param>
		private string CreateParentKeyName(Component component)
		{
			try
			{
				// retrieve the Control
				if (component is Control)
				{
					// if it's the Form
					if (component is Form)
					{
						// retrieve the Form
						if (!String.IsNullOrEmpty((component as Form).Name))
						{
							return (component as Form).Name;
						}
					}
					else
					{
						// retrieve the Form
						Form form = (component as Control).FindForm();
						// if the Form exists
						if (form != null && !String.IsNullOrEmpty(form.Name) && !String.IsNullOrEmpty((component as Control).Name))
						{
							return String.Format("{0}.{1}", form.Name, (component as Control).Name);
						}
					}
				}
				else
				{
					if (_ParentForm != null && !String.IsNullOrEmpty(_ParentForm.Name) && component.Site != null && !String.IsNullOrEmpty(component.Site.Name))
					{
						return String.Format("{0}.{1}", _ParentForm.Name, component.Site.Name);
					}
				}
			}
			catch
			{
				// do nothing
			}
			return Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Retrieves a list of Components according to their Form's hierarchy
		/// </summary>
		private List<Component> GetRestoreOrderList()
		{
			// creates a list of Control
			SortedDictionary<int, List<Component>> sortedSubComponents = new SortedDictionary<int, List<Component>>();
			foreach (Component component in _Dictionary.Keys)
			{
				// only restorable Component
				// because it's asserted by the user, we can trust the cast!
				if (_Dictionary[component].Key != String.Empty)
				{
					// retrieve depth-level
					int level = 0;
					if (component is Control)
					{
						Control parentControl = (Control)component;
						Control currentNearest = (Control)parentControl.GetContainerControl();
						while (parentControl != currentNearest)
						{
							parentControl = currentNearest;
							currentNearest = (Control)parentControl.GetContainerControl();
							level++;
						}
					}
					// add to dictionary
					if (sortedSubComponents.ContainsKey(level) == false)
					{
						sortedSubComponents.Add(level, new List<Component>());
					}
					sortedSubComponents[level].Add(component);
				}
			}
			// convert to a list<Component>
			List<Component> componentsList = new List<Component>();
			foreach (List<Component> subList in sortedSubComponents.Values)
			{
				componentsList.AddRange(subList);
			}
			return componentsList;
		}

		/// <summary>
		/// Retrieves the first ToolStripItem having the given name
		/// </summary>
		/// <param name="name"></param>
		/// <param name="parent"></param>
		private ToolStripItem GetToolStripItemByName(string name, Control parent)
		{
			if (String.IsNullOrEmpty(name) || parent == null)
			{
				return null;
			}
			foreach (Control control in parent.Controls)
			{
				// if the actual Control is a ToolStrip and Items contains a ToolStripItem with this name
				if (control is ToolStrip && (control as ToolStrip).Items.ContainsKey(name))
				{
					// return the ToolStripItem
					return (control as ToolStrip).Items[name];
				}
				// search on the actual Control
				ToolStripItem result = this.GetToolStripItemByName(name, control);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Retrieves the first ToolStripPanel having the given name and position or its ToolStripContainer
		/// </summary>
		private ToolStripPanel GetToolStripPanelByName(string name, AnchorStyles position, Control parent)
		{
			if (String.IsNullOrEmpty(name) || parent == null)
			{
				return null;
			}
			foreach (Control control in parent.Controls)
			{
				// if it's the pursued ToolStripPanel or its ToolStripContainer
				if (control.Name == name)
				{
					// if the control is a ToolStripPanel and it's necessary doing some operation on it
					if (position == AnchorStyles.None && control is ToolStripPanel)
					{
						return (ToolStripPanel)control;
					}
					// if the control is a ToolStripContainer
					if (control is ToolStripContainer)
					{
						switch (position)
						{
							case AnchorStyles.Left:
								return (control as ToolStripContainer).LeftToolStripPanel;
							case AnchorStyles.Top:
								return (control as ToolStripContainer).TopToolStripPanel;
							case AnchorStyles.Right:
								return (control as ToolStripContainer).RightToolStripPanel;
							case AnchorStyles.Bottom:
								return (control as ToolStripContainer).BottomToolStripPanel;
						}
					}
				}
				// search on the actual Control
				ToolStripPanel result = this.GetToolStripPanelByName(name, position, control);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Saves the layout of the given component
		/// </summary>
		/// <param name="component"></param>
		/// <param name="onlyThis"></param>
		/// <exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		private bool SaveComponentLayout(Component component, bool onlyThis)
		{
			if (component == null || _Dictionary.ContainsKey(component) == false)
			{
				return false;
			}
			// if there's an event register
			if (this.BeforeLayoutSaving != null)
			{
				// create the event arg
				BeforeLayoutActionEventArgs eventArgs = new BeforeLayoutActionEventArgs(component);
				// call the event
				this.BeforeLayoutSaving(this, eventArgs);
				// if the event wants to abort
				if (eventArgs.AbortAction == true)
				{
					return true;
				}
			}
			// object can be a RegistryKey or a XmlNode
			object location = null;
			try
			{
				// get the values for saving
				switch (this.GetCurrentLocation())
				{
					case LayoutSaverLocation.Registry:
						// retrieve key
						location = this.GetCurrentParentKey(GetCurrentParentKeyMode.Save, _Dictionary[component].Key);
						break;
					case LayoutSaverLocation.FileSystem:
						// make sure tags are removed
						if (onlyThis == true)
						{
							this.CreateEmptyXml();
						}
						// retrieve this node
						location = this.FindXmlNode(_Dictionary[component].Key, true);
						break;
				}
				// if the RegistryKey or the XmlNode doesn't exist
				if (location == null)
				{
					return false;
				}
				// save the tag
				this.SaveValue(location, "Tag", this.GetLayoutSaverTag(component));
				// if it is a Form
				if (component is Form)
				{
					this.SaveValue(location, "Maximized", ((component as Form).WindowState == FormWindowState.Maximized ? 1 : 0));
					Rectangle bounds = (component as Form).WindowState == FormWindowState.Normal ? (component as Form).DesktopBounds : (component as Form).RestoreBounds;
					this.SaveValue(location, "Left", bounds.Left);
					this.SaveValue(location, "Top", bounds.Top);
					this.SaveValue(location, "Width", bounds.Width);
					this.SaveValue(location, "Height", bounds.Height);
				}
				else
					if (component is ListView)
					{
						for (int index = 0; index < (component as ListView).Columns.Count; index++)
						{
							this.SaveValue(location, String.Format("Column_{0}_Width", index), (component as ListView).Columns[index].Width);
							this.SaveValue(location, String.Format("Column_{0}_DisplayIndex", index), (component as ListView).Columns[index].DisplayIndex);
						}
					}
					else
						if (component is Splitter)
						{
							if ((component as Splitter).SplitPosition >= 0)
							{
								this.SaveValue(location, "SplitPosition", (component as Splitter).SplitPosition);
							}
						}
						else
							if (component is ListViewSortManager)
							{
								this.SaveValue(location, "SortIndex", (component as ListViewSortManager).SortIndex);
								this.SaveValue(location, "SortOrder", (int)(component as ListViewSortManager).SortOrder);
							}
							else
								if (component is SplitContainer)
								{
									this.SaveValue(location, "SplitterDistance", (component as SplitContainer).SplitterDistance);
									this.SaveValue(location, "Panel1Collapsed", (component as SplitContainer).Panel1Collapsed);
									this.SaveValue(location, "Panel2Collapsed", (component as SplitContainer).Panel2Collapsed);
								}
								else
									if (component is ToolStrip)
									{
										this.SaveValue(location, "Left", (component as ToolStrip).Left);
										this.SaveValue(location, "Top", (component as ToolStrip).Top);
										// retrieve the parent
										string parentName = String.Empty;
										AnchorStyles parentPosition = AnchorStyles.None;
										if ((component as ToolStrip).Parent is ToolStripPanel)
										{
											if ((component as ToolStrip).Parent.Parent is ToolStripContainer)
											{
												ToolStripPanel contained = (ToolStripPanel)(component as ToolStrip).Parent;
												ToolStripContainer container = (ToolStripContainer)contained.Parent;
												parentName = container.Name;
												if (contained.Equals(container.LeftToolStripPanel) == true)
												{
													parentPosition = AnchorStyles.Left;
												}
												else
													if (contained.Equals(container.TopToolStripPanel) == true)
													{
														parentPosition = AnchorStyles.Top;
													}
													else
														if (contained.Equals(container.RightToolStripPanel) == true)
														{
															parentPosition = AnchorStyles.Right;
														}
														else
															if (contained.Equals(container.BottomToolStripPanel) == true)
															{
																parentPosition = AnchorStyles.Bottom;
															}
											}
											else
											{
												parentName = (component as ToolStrip).Parent.Name;
											}
										}
										this.SaveValue(location, "ParentName", MiscTools.NullToEmpty(parentName));
										this.SaveValue(location, "ParentPosition", (int)parentPosition);
										// save the ToolStripItems list
										List<string> toolStripItems = new List<string>();
										foreach (ToolStripItem item in (component as ToolStrip).Items)
										{
											toolStripItems.Add(MiscTools.NullToEmpty(item.Name));
										}
										this.SaveValue(location, "ToolStripItems", toolStripItems.ToArray());
									}
									else
										if (component is TabControl)
										{
											this.SaveValue(location, "SelectedIndex", (component as TabControl).SelectedIndex);
										}
				// save file
				if (onlyThis == true && location is XmlNode && this.SaveXmlDocument(this.GetCurrentRootFolder(true, true)) == false)
				{
					return false;
				}
				// if there's an event register
				if (this.AfterLayoutSaving != null)
				{
					// create the event arg
					AfterLayoutActionEventArgs eventArgs = new AfterLayoutActionEventArgs(component);
					// call the event
					this.AfterLayoutSaving(this, eventArgs);
				}
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				// close the opened key, if any
				try
				{
					if (location is RegistryKey)
					{
						(location as RegistryKey).Close();
					}
				}
				catch
				{
					// do nothing
				}
				// make sure tags are removed
				if (onlyThis == true && location is XmlNode)
				{
					this.CreateEmptyXml();
				}
			}
		}

		/// <summary>
		/// Restores the layout of the given component
		/// </summary>
		/// <param name="component"></param>
		/// <param name="onlyThis"></param>
		/// <exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		public bool RestoreComponentLayout(Component component, bool onlyThis)
		{
			if (component == null || _Dictionary.ContainsKey(component) == false)
			{
				return false;
			}
			// if there's an event register
			if (this.BeforeLayoutRestoring != null)
			{
				// create the event arg
				BeforeLayoutActionEventArgs eventArgs = new BeforeLayoutActionEventArgs(component);
				// call the event
				this.BeforeLayoutRestoring(this, eventArgs);
				// if the event wants to abort
				if (eventArgs.AbortAction == true)
				{
					return true;
				}
			}
			// object can be a RegistryKey or a XmlNode
			object location = null;
			try
			{
				// get the values for restoring
				switch (this.GetCurrentLocation())
				{
					case LayoutSaverLocation.Registry:
						// retrieve key
						location = this.GetCurrentParentKey(GetCurrentParentKeyMode.Restore, _Dictionary[component].Key);
						break;
					case LayoutSaverLocation.FileSystem:
						// make sure file is loaded
						if (onlyThis == true && this.LoadXmlDocument(this.GetCurrentRootFolder(false, true)) == false)
						{
							return false;
						}
						// retrieve this node
						location = this.FindXmlNode(_Dictionary[component].Key, false);
						break;
				}
				// if the RegistryKey or the XmlNode doesn't exist
				if (location == null)
				{
					return false;
				}
				// check the tag
				RestoreTagMismatchEventArgs restoreTagMismatchEventArgs = new RestoreTagMismatchEventArgs(component, this.GetLayoutSaverTag(component), LoadValue<string>(location, "Tag", null));
				// tags don't match
				if (restoreTagMismatchEventArgs.CurrentTag != restoreTagMismatchEventArgs.SavedTag)
				{
					// if there's an event register
					if (this.RestoreTagMismatch != null)
					{
						// call the event
						this.RestoreTagMismatch(this, restoreTagMismatchEventArgs);
					}
					// if the event wants to abort
					if (restoreTagMismatchEventArgs.AbortRestore == true)
					{
						return true;
					}
				}
				// refresh handlers on ContainerControl - ToolStripPanelRenderModeEnabled
				if (component is Control)
				{
					(component as Control).CreateControl();
				}
				// if it is a Form
				if (component is Form)
				{
					(component as Form).Left = LoadValue<int>(location, "Left", (component as Form).Left);
					(component as Form).Top = LoadValue<int>(location, "Top", (component as Form).Top);
					switch ((component as Form).FormBorderStyle)
					{
						case FormBorderStyle.Sizable:
						case FormBorderStyle.SizableToolWindow:
							(component as Form).Width = LoadValue<int>(location, "Width", (component as Form).Width);
							(component as Form).Height = LoadValue<int>(location, "Height", (component as Form).Height);
							break;
					}
					// check borders
					Rectangle boundaries = Rectangle.Empty;
					switch (_FormLocationMode)
					{
						case FormLocationMode.IntoVirtualScreen:
							boundaries = SystemInformation.VirtualScreen;
							break;
						case FormLocationMode.IntoWorkingArea:
							boundaries = SystemInformation.WorkingArea;
							break;
					}
					if (boundaries.Equals(Rectangle.Empty) == false)
					{
						if ((component as Form).Left < boundaries.Left)
						{
							(component as Form).Left = boundaries.Left;
						}
						if ((component as Form).Top < boundaries.Top)
						{
							(component as Form).Top = boundaries.Top;
						}
						if ((component as Form).Right > boundaries.Right)
						{
							if ((component as Form).Width >= boundaries.Width)
							{
								(component as Form).Left = boundaries.Left;
								(component as Form).Width = boundaries.Width;
							}
							else
							{
								(component as Form).Left = boundaries.Right - (component as Form).Width;
							}
						}
						if ((component as Form).Bottom > boundaries.Bottom)
						{
							if ((component as Form).Height >= boundaries.Height)
							{
								(component as Form).Top = boundaries.Top;
								(component as Form).Height = boundaries.Height;
							}
							else
							{
								(component as Form).Top = boundaries.Bottom - (component as Form).Height;
							}
						}
					}
					// because window has to be created, this operation is made after everything else
					// if wasn't maximized
					if (LoadValue<int>(location, "Maximized", 0) == 1)
					{
						(component as Form).WindowState = FormWindowState.Maximized;
					}
				}
				else
					if (component is ListView)
					{
						for (int index = 0; index < (component as ListView).Columns.Count; index++)
						{
							(component as ListView).Columns[index].Width = LoadValue<int>(location, String.Format("Column_{0}_Width", index), (component as ListView).Columns[index].Width);
							(component as ListView).Columns[index].DisplayIndex = LoadValue<int>(location, String.Format("Column_{0}_DisplayIndex", index), (component as ListView).Columns[index].DisplayIndex);
						}
					}
					else
						if (component is Splitter)
						{
							(component as Splitter).SplitPosition = LoadValue<int>(location, "SplitPosition", (component as Splitter).SplitPosition);
						}
						else
							if (component is ListViewSortManager)
							{
								int sortIndex = LoadValue<int>(location, "SortIndex", (component as ListViewSortManager).SortIndex);
								SortOrder sortOrder = (SortOrder)LoadValue<int>(location, "SortOrder", (int)(component as ListViewSortManager).SortOrder);
								(component as ListViewSortManager).Sort(sortIndex, sortOrder);
							}
							else
								if (component is SplitContainer)
								{
									if ((component as SplitContainer).IsSplitterFixed == false)
									{
										(component as SplitContainer).SplitterDistance = LoadValue<int>(location, "SplitterDistance", (component as SplitContainer).SplitterDistance);
									}
									(component as SplitContainer).Panel1Collapsed = LoadValue<bool>(location, "Panel1Collapsed", (component as SplitContainer).Panel1Collapsed);
									(component as SplitContainer).Panel2Collapsed = LoadValue<bool>(location, "Panel2Collapsed", (component as SplitContainer).Panel2Collapsed);
								}
								else
									if (component is ToolStrip)
									{
										// make sure the ContainerControl is set
										if (_StripContainer != null)
										{
											// restore ToolStripItems order
											if ((component as ToolStrip).AllowItemReorder == true)
											{
												// load the items name
												string[] items = LoadValue<string[]>(location, "ToolStripItems", null);
												// load order of ToolStripItems
												if (items != null)
												{
													for (int index = items.Length - 1; index >= 0; index--)
													{
														// retrieve the Items from the list
														// load them in inverse order to restore right orders
														ToolStripItem toolStripItem = this.GetToolStripItemByName(items[index], _StripContainer);
														// retrieve it
														if (toolStripItem != null)
														{
															// if the ToolStrip allows this operation
															// a ToolStripItem can be added to only one ToolStrip
															(component as ToolStrip).Items.Insert(0, toolStripItem);
														}
													}
												}
											}
											// retrieve the ToolStripPanel
											ToolStripPanel toolStripPanel = this.GetToolStripPanelByName(LoadValue<string>(location, "ParentName", null), (AnchorStyles)LoadValue<int>(location, "ParentPosition", (int)AnchorStyles.None), _StripContainer);
											// if this ToolStripPanel was found
											if (toolStripPanel != null)
											{
												// retrieve tool strip position
												Int32 toolStripLeft = LoadValue<int>(location, "Left", (component as ToolStrip).Left);
												Int32 toolStripTop = LoadValue<int>(location, "Top", (component as ToolStrip).Top);
												// restore parent and position
												toolStripPanel.Join((component as ToolStrip), toolStripLeft, toolStripTop);
											}
										}
									}
									else
										if (component is TabControl)
										{
											(component as TabControl).SelectedIndex = LoadValue<int>(location, "SelectedIndex", (component as TabControl).SelectedIndex);
										}
				// if there's an event register
				if (this.AfterLayoutRestoring != null)
				{
					// create the event arg
					AfterLayoutActionEventArgs eventArgs = new AfterLayoutActionEventArgs(component);
					// call the event
					this.AfterLayoutRestoring(this, eventArgs);
				}
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				// close the opened key, if any
				try
				{
					if (location is RegistryKey)
					{
						(location as RegistryKey).Close();
					}
				}
				catch
				{
					// do nothing
				}
				// make sure tags are removed
				if (onlyThis == true && location is XmlNode)
				{
					this.CreateEmptyXml();
				}
			}
		}

		/// <summary>
		/// Saves a value to a RegistryKey or a XmlNode
		/// </summary>
		/// <exception cref="ObjectDisposedException">ObjectDisposedException.</exception>
		/// <exception cref="System.Security.SecurityException">System.Security.SecurityException.</exception>
		/// <exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		private void SaveValue<T>(object location, string name, T value)
		{
			if (location is RegistryKey)
			{
				if (typeof(T) == typeof(Boolean))
				{
					(location as RegistryKey).SetValue(name, Convert.ToInt32(value));
				}
				else
				{
					(location as RegistryKey).SetValue(name, value);
				}
			}
			else
				if (location is XmlNode)
				{
					string valueAsString;
					// convert the object in a string
					if (typeof(T) == typeof(string))
					{
						valueAsString = (string)(object)value;
					}
					else
						if (typeof(T) == typeof(string[]))
						{
							valueAsString = String.Join("\n", (string[])(object)value);
						}
						else
							if (typeof(T) == typeof(Boolean))
							{
								valueAsString = Convert.ToInt32(value).ToString();
							}
							else
							{
								valueAsString = value.ToString();
							}
					// if the attribute has already been set, set a new value
					foreach (XmlAttribute attribute in (location as XmlNode).Attributes)
					{
						if (attribute.Name == name)
						{
							attribute.Value = valueAsString;
							return;
						}
					}
					// if the attribute hasn't been set, create a new one
					(location as XmlNode).Attributes.Append(_XmlDocument.CreateAttribute(name)).Value = valueAsString;
				}
		}

		/// <summary>
		/// Loads a value from a RegistryKey or a XmlNode
		/// </summary>
		private static T LoadValue<T>(object location, string name, T replace)
		{
			if (location is RegistryKey)
			{
				if (typeof(T) == typeof(Boolean))
				{
					return (T)(object)Convert.ToBoolean((location as RegistryKey).GetValue(name, replace));
				}
				else
				{
					return (T)(location as RegistryKey).GetValue(name, replace);
				}
			}
			else
				if (location is XmlNode)
				{
					// iterate the attribute list
					foreach (XmlAttribute attribute in (location as XmlNode).Attributes)
					{
						// if the actual name matches
						if (attribute.Name == name)
						{
							// convert from string
							if (typeof(T) == typeof(int))
							{
								return (T)(object)Int32.Parse(attribute.Value);
							}
							if (typeof(T) == typeof(string))
							{
								return (T)(object)attribute.Value;
							}
							if (typeof(T) == typeof(string[]))
							{
								return (T)(object)attribute.Value.Split('\n');
							}
							if (typeof(T) == typeof(Boolean))
							{
								return (T)(object)Convert.ToBoolean(Int32.Parse(attribute.Value));
							}
						}
					}
				}
			// no matches
			return replace;
		}

		/// <summary>
		/// Retrieves the key of a XmlNode - null if none
		/// </summary>
		private static string GetComponentKey(XmlNode node)
		{
			if (node.Name == "Item")
			{
				return LoadValue<string>(node, "Key", null);
			}
			return null;
		}

		/// <summary>
		/// Retrieves a node with a given key
		/// Creates a node by default
		/// </summary>
		/// <param name="componentKey"></param>
		/// <param name="createChild"></param>
		private XmlNode FindXmlNode(string componentKey, bool createChild)
		{
			XmlNode layoutSaverNode = this._XmlDocument["LayoutSaver"];
			// verify that the structure is present
			if (layoutSaverNode == null)
			{
				this.CreateEmptyXml();
				layoutSaverNode = this._XmlDocument["LayoutSaver"];
			}
			// force the retrieval of the LayoutSaver node
			if (componentKey == null)
			{
				return layoutSaverNode;
			}
			// search for the component
			foreach (XmlNode itemNode in layoutSaverNode.ChildNodes)
			{
				if (LayoutSaver.GetComponentKey(itemNode) == componentKey)
				{
					return itemNode;
				}
			}
			// create the component
			if (createChild == true)
			{
				XmlNode childNode = layoutSaverNode.AppendChild(this._XmlDocument.CreateElement("Item"));
				this.SaveValue(childNode, "Key", componentKey);
				return childNode;
			}
			return null;
		}

		/// <summary>
		/// Creates an empty xml structure in memory 
		/// </summary>
		private void CreateEmptyXml()
		{
			try
			{
				this._XmlDocument.LoadXml("<LayoutSaver />");
			}
			catch
			{
				// do nothing
			}
		}

		/// <summary>
		/// Retrieves a mutex from the file path
		/// </summary>
		private static Mutex RetrieveXmlMutex(string xmlFile)
		{
			try
			{
				// try to create mutex
				bool createdNew;
				Mutex xmlMutex = new Mutex(false, xmlFile.Replace('\\', '/'), out createdNew);
				// if the mutex has been created, change ACL
				if (createdNew == true)
				{
					try
					{
						MutexSecurity mutexSecurity = new MutexSecurity();
						mutexSecurity.AddAccessRule(new MutexAccessRule("everyone", MutexRights.FullControl, AccessControlType.Allow));
						xmlMutex.SetAccessControl(mutexSecurity);
					}
					catch
					{
						// the mutex keeps its default access rights
					}
				}
				return xmlMutex;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Releases a mutex
		/// </summary>
		/// <param name="mutex"></param>
		/// <param name="acquired"></param>
		private static void ReleaseXmlMutex(Mutex mutex, bool acquired)
		{
			if (mutex != null)
			{
				// if the mutex was acquired, release it
				if (acquired == true)
				{
					try
					{
						mutex.ReleaseMutex();
					}
					catch
					{
						// do nothing
					}
				}
				// close mutex
				mutex.Close();
			}
		}

		/// <summary>
		/// Loads the Xml into the memory and verifies its structure
		/// </summary>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		private bool LoadXmlDocument(string xmlFile)
		{
			// retrieve a mutex from the file path
			Mutex xmlMutex = LayoutSaver.RetrieveXmlMutex(xmlFile);
			// if the mutex has been retrieved
			bool mutexAcquired = false;
			try
			{
				// if the mutex has been retrieved
				if (xmlMutex != null && xmlMutex.WaitOne(LayoutSaver._XmlAccessTimeout, false) == true)
				{
					// remember that the mutex has been acquired
					mutexAcquired = true;
					// if file exists
					if (File.Exists(xmlFile) == true)
					{
						// load file
						this._XmlDocument.Load(xmlFile);
					}
					else
					{
						// load an empty document
						this.CreateEmptyXml();
					}
					return true;
				}
				else
				{
					// load an empty document
					this.CreateEmptyXml();
					return false;
				}
			}
			catch
			{
				// load an empty document
				this.CreateEmptyXml();
				return false;
			}
			finally
			{
				// release the mutex
				LayoutSaver.ReleaseXmlMutex(xmlMutex, mutexAcquired);
			}
		}

		/// <summary>
		/// Saves the Xml from the memory to a file and verifies the structure in the file
		/// </summary>
		///<exception cref="System.Security.SecurityException">SecurityException.</exception>
		///<exception cref="UnauthorizedAccessException">UnauthorizedAccessException.</exception>
		private bool SaveXmlDocument(string xmlFile)
		{
			// retrieve a mutex from the file path
			Mutex xmlMutex = LayoutSaver.RetrieveXmlMutex(xmlFile);
			// if the mutex has been retrieved
			bool mutexAcquired = false;
			try
			{
				// if the mutex has been retrieved
				if (xmlMutex != null && xmlMutex.WaitOne(LayoutSaver._XmlAccessTimeout, false) == true)
				{
					// remember that the mutex has been acquired
					mutexAcquired = true;
					// if file exists
					if (File.Exists(xmlFile) == true)
					{
						// create file copy
						Dictionary<string, XmlNode> targetNodes = new Dictionary<string, XmlNode>();
						foreach (XmlNode targetNode in this.FindXmlNode(null, false).ChildNodes)
						{
							string currentKey = LayoutSaver.GetComponentKey(targetNode);
							if (currentKey != null)
							{
								targetNodes.Add(currentKey, targetNode);
							}
						}
						// load fresh and current XmlDocument
						int removedKeys;
						try
						{
							this._XmlDocument.Load(xmlFile);
							removedKeys = targetNodes.Count;
						}
						catch (XmlException)
						{
							// target file is corrupted!
							this.CreateEmptyXml();
							removedKeys = 0;
						}
						// traverse xml to remove duplicate keys
						XmlNode layoutSaverNode = this.FindXmlNode(null, false);
						for (int index = layoutSaverNode.ChildNodes.Count - 1; index >= 0 && removedKeys > 0; index--)
						{
							string currentKey = LayoutSaver.GetComponentKey(layoutSaverNode.ChildNodes[index]);
							if (currentKey != null && targetNodes.ContainsKey(currentKey) == true)
							{
								layoutSaverNode.RemoveChild(layoutSaverNode.ChildNodes[index]);
								removedKeys--;
							}
						}
						// append preserved nodes
						foreach (KeyValuePair<string, XmlNode> pair in targetNodes)
						{
							layoutSaverNode.AppendChild(pair.Value);
						}
					}
					// save file
					this._XmlDocument.Save(xmlFile);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
			finally
			{
				// release the mutex
				LayoutSaver.ReleaseXmlMutex(xmlMutex, mutexAcquired);
			}
		}
		#endregion

		#region ComponentData
		private class ComponentData
		{
			private string _Key = null;
			private string _Tag = null;

			public ComponentData(string key, string tag)
			{
				this.Key = key;
				this.Tag = tag;
			}

			/// <summary>
			/// The key
			/// </summary>
			public string Key
			{
				get
				{
					return _Key;
				}
				set
				{
					_Key = MiscTools.NullToEmpty(value);
				}
			}

			/// <summary>
			/// The identifier for the saved settings - empty for none
			/// </summary>
			public string Tag
			{
				get
				{
					return _Tag;
				}
				set
				{
					_Tag = MiscTools.NullToEmpty(value);
				}
			}
		}
		#endregion
	}
	#endregion
}
