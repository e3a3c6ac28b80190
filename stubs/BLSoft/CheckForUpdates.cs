// Stand-in for the outside library BLSoft (written from its callers, not the original). The
// original asks an update server; this one reads the same answers from a local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace BLSoft
{
	/// <summary>
	/// Looks products up in the update list: an XML file (default: CheckForUpdates.xml beside the
	/// program) of the form
	/// &lt;Products&gt;&lt;Product Name="..." Version="1.2.0.0" InstallerURL="..." /&gt;&lt;/Products&gt;.
	/// A missing file is an empty list.
	/// </summary>
	public static class CheckForUpdates
	{
		[XmlRoot("Products")]
		public class ProductList
		{
			[XmlElement("Product")]
			public List<ProductEntry> Products { get; set; } = new List<ProductEntry>();
		}

		public class ProductEntry
		{
			[XmlAttribute]
			public string Name { get; set; }

			[XmlAttribute]
			public string Version { get; set; }

			[XmlAttribute]
			public string InstallerURL { get; set; }
		}

		private static readonly string ListFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CheckForUpdates.xml");

		/// <summary>
		/// True when the product is listed and currentVersion is not older than the listed version.
		/// </summary>
		public static bool IsUpToDate(string product, string currentVersion)
		{
			var entry = Find(product);
			Version latest, current;
			if (entry == null || !Version.TryParse(entry.Version, out latest) || !Version.TryParse(currentVersion, out current))
			{
				return false;
			}
			return current >= latest;
		}

		/// <summary>
		/// The listed version of the product, or "" when it is not listed.
		/// </summary>
		public static string GetCurrentVersion(string product)
		{
			return Find(product)?.Version ?? "";
		}

		/// <summary>
		/// The listed installer address of the product, or "" when it is not listed.
		/// </summary>
		public static string GetInstallerURL(string product)
		{
			return Find(product)?.InstallerURL ?? "";
		}

		private static ProductEntry Find(string product)
		{
			var list = XmlHelper.Deserialize<ProductList>(ListFile);
			return list?.Products.FirstOrDefault(x => string.Equals(x.Name, product, StringComparison.OrdinalIgnoreCase));
		}
	}
}
