/*
 * Flattens a discovered manufacturer into display data: its icon, its name and one
 * ExtensionProduct for each pair of extension and product name. ExtensionProduct has value
 * equality on both fields, so equal pairs match in comparisons and hash-based collections.
 */
using Lantedor.Platform.Interfaces.UnitDiscovery;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Lantedor.IntrusionDetection.Module.Dialogs {

	internal sealed class ExtensionProduct : IEquatable<ExtensionProduct> {
		public Guid Extension { get; private set; }
		public string ProductName { get; private set; }

		public ExtensionProduct(Guid extension, string productName) {
			Extension = extension;
			ProductName = productName;
		}

		public bool Equals(ExtensionProduct other) {
			if (other == null) {
				return false;
			}
			return Extension.Equals(other.Extension) && string.Equals(ProductName, other.ProductName);
		}

		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}
			if (ReferenceEquals(this, obj)) {
				return true;
			}
			return obj is ExtensionProduct && Equals((ExtensionProduct)obj);
		}

		public override int GetHashCode() {
			// The Guid hash is multiplied by 397 before the XOR with the name hash. A null name
			// contributes 0, which stays consistent with Equals, where two null names compare
			// equal.
			return (Extension.GetHashCode() * 397) ^ (ProductName != null ? ProductName.GetHashCode() : 0);
		}
	}

	internal sealed class ManufacturerItem {
		public ImageSource Icon { get; private set; }

		public IList<ExtensionProduct> Products { get; private set; }

		public string Name { get; private set; }

		public ManufacturerItem(IManufacturer manufacturer) {
			Icon = manufacturer.Icon;
			Name = manufacturer.Name;

			// An extension whose product list is null still yields one entry with an empty name,
			// while an empty list yields none. For example, {A:null, B:[x,y]} gives (A,""), (B,x),
			// (B,y).
			Products = manufacturer
				.Products
				.SelectMany(
					kvp => kvp.Value == null
						? new List<ExtensionProduct>() { new ExtensionProduct(kvp.Key, "") }
						: kvp.Value.Select(v => new ExtensionProduct(kvp.Key, v))
				)
				.ToList();
		}
	}
}
