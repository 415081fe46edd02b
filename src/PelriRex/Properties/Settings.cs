using System.Configuration;

namespace PelriRex.Properties
{
	internal sealed partial class Settings
	{
		/// <summary>
		/// Mono's Save writes every user setting that was never assigned as an empty value, so
		/// each loaded value is assigned to itself first and is written as it is.
		/// </summary>
		public override void Save()
		{
			foreach (SettingsPropertyValue value in PropertyValues)
			{
				value.PropertyValue = value.PropertyValue;
			}
			base.Save();
		}
	}
}
