/*
 * An add-on whose revision changed, as ChangeLog collects it.
 */
namespace PelriRex
{
	struct AddonInfo
	{
		public string Name;
		public VersionNumber OldVersion;
		public VersionNumber NewVersion;
	}
}
