/*
 * Unpacks a package's modules into stand-alone add-ons and packs them back. A package names its
 * modules in its modules.xml (WowEnvironment.ModulesFile): each <Include file="Dir\Name\Name.xml"/>
 * whose folder holds Name.toc is a module that can stand as the add-on Name. Install moves each
 * module folder to Interface/Addons/Name and records the move as a line of the package's pseudo
 * batch file modules.wau; Uninstall moves the recorded modules back and deletes modules.wau.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace PelriRex
{
	class PseudoBatchFiles : IDisposable
	{
		private const string PSEUDO_BATCH_FILE = "modules.wau";

		readonly string _AddonName;
		readonly TextWriter _Feedback;
		StreamWriter _Batch = null;

		public PseudoBatchFiles(string addonName, TextWriter feedback)
		{
			_AddonName = addonName;
			_Feedback = feedback;
		}

		/// <summary>
		/// Gets the add-on's modules.wau when it exists, else its modules.xml when that names a
		/// module, else null.
		/// </summary>
		public static string GetFileListName(string addonName)
		{
			string batch = Path.Combine(WowEnvironment.GetAddonDirectory(addonName), PSEUDO_BATCH_FILE);
			if (File.Exists(batch))
			{
				return batch;
			}
			if (GetModules(addonName).Count > 0)
			{
				return WowEnvironment.ModulesFile(addonName);
			}
			return null;
		}

		/// <summary>
		/// Moves each module of modules.xml to the Addons folder and returns their names.
		/// </summary>
		public List<string> Install()
		{
			List<string> names = new List<string>();
			foreach (string module in GetModules(_AddonName))
			{
				string name = Path.GetFileName(module);
				MoveFolder(Path.Combine(WowEnvironment.GetAddonDirectory(_AddonName), module), WowEnvironment.GetAddonDirectory(name));
				if (_Batch == null)
				{
					_Batch = File.AppendText(Path.Combine(WowEnvironment.GetAddonDirectory(_AddonName), PSEUDO_BATCH_FILE));
				}
				_Batch.WriteLine(module);
				names.Add(name);
			}
			return names;
		}

		/// <summary>
		/// Moves each module recorded in modules.wau back into the package and returns their names.
		/// </summary>
		public List<string> Uninstall(object oLock)
		{
			List<string> names = new List<string>();
			lock (oLock)
			{
				string batch = Path.Combine(WowEnvironment.GetAddonDirectory(_AddonName), PSEUDO_BATCH_FILE);
				if (File.Exists(batch))
				{
					foreach (string module in File.ReadAllLines(batch))
					{
						string name = Path.GetFileName(module);
						if (name.Length > 0 && Directory.Exists(WowEnvironment.GetAddonDirectory(name)))
						{
							MoveFolder(WowEnvironment.GetAddonDirectory(name), Path.Combine(WowEnvironment.GetAddonDirectory(_AddonName), module));
							names.Add(name);
						}
					}
					File.Delete(batch);
				}
			}
			return names;
		}

		public void Dispose()
		{
			if (_Batch != null)
			{
				_Batch.Close();
				_Batch = null;
			}
		}

		/// <summary>
		/// Gets the folders, relative to the package, of the modules that modules.xml names.
		/// </summary>
		static List<string> GetModules(string addonName)
		{
			List<string> modules = new List<string>();
			string package = WowEnvironment.GetAddonDirectory(addonName);
			string modulesFile = WowEnvironment.ModulesFile(addonName);
			if (!File.Exists(modulesFile))
			{
				return modules;
			}
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			try
			{
				xml.Load(modulesFile);
			}
			catch (XmlException e)
			{
				Program.LogDbg(e.ToString());
				return modules;
			}
			foreach (XmlElement include in xml.GetElementsByTagName("Include"))
			{
				string module = Path.GetDirectoryName(include.GetAttribute("file").Replace('\\', '/'));
				if (!string.IsNullOrEmpty(module))
				{
					module = module.Replace('\\', '/');
					string name = Path.GetFileName(module);
					if (File.Exists(Path.Combine(Path.Combine(package, module), name + ".toc")))
					{
						modules.Add(module);
					}
				}
			}
			return modules;
		}

		void MoveFolder(string from, string to)
		{
			if (Directory.Exists(to))
			{
				Directory.Delete(to, true);
			}
			FileSystem.EnsureDirExists(Path.GetDirectoryName(to));
			Directory.Move(from, to);
			_Feedback.WriteLine("\t{0} -> {1}", from, to);
		}
	}
}
