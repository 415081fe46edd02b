/*
 * Collects add-ons whose revision changed and turns their changelog files into one HTML page.
 * AddAddon and ClearAddons change a shared list under a lock, and CreateChangeLog builds the page
 * under the same lock, so the list cannot change during a build. For each add-on whose major
 * revision rose, GetChangeLogInfo reads its changelog file, splits it into blocks and cuts off
 * everything older than the old revision. The builder then groups those blocks under their
 * revision lines, and any exception during the build is logged and yields null.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Collections;
using System.Net;

namespace PelriRex
{
	static class ChangeLog
	{
		/// <summary>
		/// Holds AddonInfo values; this class touches it only under oLock.
		/// </summary>
		public static ArrayList Addons = new ArrayList();
		static readonly object oLock = new object();

		public static void AddAddon(string Name, VersionNumber Old, VersionNumber New)
		{
			AddonInfo Addon;
			Addon.Name = Name;
			Addon.OldVersion = Old;
			Addon.NewVersion = New;
			lock (oLock) { Addons.Add(Addon); }
		}

		public static void ClearAddons()
		{
			lock (oLock) { Addons.Clear(); }
		}

		public static StringBuilder CreateChangeLog()
		{
			try
			{
				lock (oLock) { return CreateChangeLog_L(); }
			}
			catch (Exception e) { Program.LogDbg("" + e); }
			return null;
		}

		public static string[] GetChangeLogInfo(AddonInfo Addon)
		{
            string file = Path.Combine(WowEnvironment.GetAddonDirectory(Addon.Name), string.Format("Changelog-{1}-r{0}.txt", Addon.NewVersion, Addon.Name));
            if (!File.Exists(file))
                return null;

            string contents = File.ReadAllText(file);

            // Normalize Win and *nix line endings to *nix
			contents = contents.Replace("\r", "\n");

            // After the step above, a blank line or a single Windows line break becomes a \r
            // separator, so each element of the split is one block of text.
            contents = contents.Replace("\n\n", "\r");

            // Remove svn log preceding the last update if it exists.
            if (contents.IndexOf("r" + string.Format("{0} |", Addon.OldVersion.Major)) >= 0)
            {
                // With an old major of 120, the text is cut at the first "r120 |" revision line
                // along with the one character before it, if any, which leaves only the entries
                // newer than the old revision.
                return contents.Substring(0, Math.Max(0, contents.IndexOf("r"+string.Format("{0} |", Addon.OldVersion.Major)) - 1)).Split('\r');
            }

            return contents.Split('\r');
		}

		static StringBuilder CreateChangeLog_L()
		{
			StringBuilder Document = new StringBuilder("<html><head></head><body><h1><center>Changelog</center></h1><p /><p />%Content%</body></html>");
			string Insert = "<hr /><h3>%AddonName% - Changes from %OldRev% to %NewRev%</h3>";
			string EndOfSectionInsert = "<p />";
            string Modified = "";
            string SubSection = "";
            string Section = "";
            string SectionHeader = "";
            string[] Log;

            foreach (AddonInfo Addon in Addons)
			{
                // Only add-ons whose major revision rose get a section.
                if (Addon.NewVersion.Major > Addon.OldVersion.Major)
                {
                    SubSection = Insert.Replace("%AddonName%", WebUtility.HtmlEncode(Addon.Name));
                    SubSection = SubSection.Replace("%OldRev%", string.Format("{0}", Addon.OldVersion.Major));
                    SubSection = SubSection.Replace("%NewRev%", string.Format("{0}", Addon.NewVersion.Major));
                    Modified += SubSection;
                    SubSection = "";
                    Section = "";

                    Log = GetChangeLogInfo(Addon);
                    if (Log != null)
                    {
                        // Skip xml header info
                        if (Log[0].IndexOf("<?xml version=") < 0)
                        {
                            foreach (string Line in Log)
                            {
                                // Blank lines, dash-only separators, lines indented by three
                                // spaces and the "Changed paths:" label are left off the page.
                                if (Line.Trim('-').Trim() == "" || Line == "" || Line.StartsWith("   ") || Line == "Changed paths:")
                                    continue;

                                uint rev;
                                // For "r123 | ..." the first bar is at index 5, so Substring(1, 3)
                                // gives "123".
                                if ((Line.IndexOf(" | ") >= 0) && (Line[0] == 'r') && (uint.TryParse(Line.Substring(1, Line.IndexOf("|") - 2).Trim(), out rev)))
                                {
                                    if (SectionHeader != "")
                                    {
                                        // Each finished revision block goes in front of the
                                        // earlier ones, so the page lists revisions in the reverse
                                        // of the file's order; lines read before any revision line
                                        // stay in SubSection and land under the first one.
                                        Section = SectionHeader.Replace("%Changes%", SubSection) + Section;
                                        SubSection = "";
                                    }
                                    SectionHeader = "<ul><li>" + WebUtility.HtmlEncode(Line) + "</li>%Changes%</ul>";
                                }
                                else
                                {
                                    SubSection += "<li>" + WebUtility.HtmlEncode(Line) + "</li>";
                                }
                            }
                            // Closes the last open revision, or lists the notes alone when the
                            // file has no revision line, and ends the add-on's section;
                            // clearing SectionHeader lets the next add-on start fresh.
                            Section = (SectionHeader == "" ? "<ul>%Changes%</ul>" : SectionHeader).Replace("%Changes%", SubSection) + Section + EndOfSectionInsert;
                            Modified += Section;
                            SectionHeader = "";
                        }
                    }
                }
			}

			Document = Document.Replace("%Content%", Modified);
			return Document;
		}
	}
}
