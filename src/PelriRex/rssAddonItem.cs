/*
 * One <item> of the files server's RSS index, as XmlSerializer reads it from the index and writes
 * it to an add-on's source.wau. The add-on fields live in the wowaddon namespace; provides and
 * dependencies repeat and stay null when absent.
 */
using System.Xml;
using System.Xml.Serialization;

namespace PelriRex
{
	[XmlRoot("item")]
	public class rssAddonItem
	{
		public const string WOWADDON_NAMESPACE = "http://files.briralin.com/wowaddon/";

		/// <summary>
		/// Keeps the wowaddon prefix when the item is written, so its version element stays
		/// wowaddon:version.
		/// </summary>
		[XmlNamespaceDeclarations]
		public XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces(new[] { new XmlQualifiedName("wowaddon", WOWADDON_NAMESPACE) });

		public string title;
		public string link;
		public string guid;
		public string comments;
		public rssEnclosure enclosure;

		[XmlElement(Namespace = WOWADDON_NAMESPACE)]
		public string version;

		[XmlElement("provides", Namespace = WOWADDON_NAMESPACE)]
		public string[] provides;

		[XmlElement("dependencies", Namespace = WOWADDON_NAMESPACE)]
		public string[] dependencies;

		public class rssEnclosure
		{
			[XmlAttribute]
			public string url;
		}
	}
}
