// Stand-in for the app stores' side of billing (Google Play, App Store and ONE store consoles): the
// products this app has in each store, by store product id, with title and price (KRW), and the
// store's answer to a purchase, which is unpaid unless a test has called SetPaid for that product.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Purchasing;

namespace Stubs
{
	public static class Store
	{
		// Google Play id, App Store id, ONE store id, price, title
		private static readonly string[][] _products = {
			new[] { "cartoon_v05000", "cartoon_v05000.ios", "0910071479", "5000", "Game Speed x2 (48 hours)" },
			new[] { "cartoon_v09000", "cartoon_v09000.ios", "0910091050", "9000", "Game Speed x2 (7 days)" },
			new[] { "cartoon_v5001", "cartoon_v5001.ios", "0910071480", "5000", "Reward Boost" },
			new[] { "cartoon_g05000", "cartoon_g05000.ios", "0910064518", "5000", "60 Cash" },
			new[] { "cartoon_g10000", "cartoon_g10000.ios", "0910064519", "10000", "150 Cash" },
			new[] { "cartoon_g30000", "cartoon_g30000.ios", "0910071477", "30000", "600 Cash" },
			new[] { "cartoon_g100000", "cartoon_g100000.ios", "0910071478", "100000", "2200 Cash" },
			new[] { "cartoon_p10000", "cartoon_p10000.ios", "0910071483", "10000", "Character Package 1" },
			new[] { "cartoon_p30000", "cartoon_p30000.ios", "0910071482", "30000", "Character Package 2" },
			new[] { "cartoon_p100000", "cartoon_p100000.ios", "0910071481", "100000", "Character Package 3" },
			new[] { "cartoon_p080000", null, "0910083775", "80000", "Character Package 3 (Sale)" },
			new[] { "cartoon_b30000", "cartoon_b30000.ios", "0910079069", "30000", "Indie Book" },
			new[] { "cartoon_b30001", "cartoon_b30001.ios", "0910086094", "30000", "Drifting Book" },
			new[] { "cartoon_v01000", "cartoon_v01000.ios", "0910086419", "1000", "Fixed Charge" },
		};

		private static HashSet<string> _paid = new HashSet<string>();

		/// <summary> Test hook (no store API): the next purchase of this store product is paid. </summary>
		public static void SetPaid(string storeProductId)
		{
			_paid.Add(storeProductId);
		}

		/// <summary> The store's answer to a purchase: paid only if a test set it so; that pays once. </summary>
		public static bool TakePayment(string storeProductId)
		{
			return _paid.Remove(storeProductId);
		}

		/// <summary> ONE store's product ids (column 2), or another store's (0 Google Play, 1 App Store). </summary>
		public static List<string> ProductIds(int store)
		{
			List<string> ids = new List<string>();
			foreach (string[] product in _products)
			{
				if (product[store] != null) ids.Add(product[store]);
			}
			return ids;
		}

		public static string Title(string storeProductId)
		{
			string[] product = find(storeProductId);
			return product == null ? null : product[4];
		}

		public static decimal Price(string storeProductId)
		{
			string[] product = find(storeProductId);
			return product == null ? 0 : decimal.Parse(product[3], CultureInfo.InvariantCulture);
		}

		/// <summary> The metadata the store gives for a product, or null when it has no such product. </summary>
		public static ProductMetadata Metadata(string storeProductId)
		{
			string[] product = find(storeProductId);
			if (product == null) return null;
			decimal price = Price(storeProductId);
			return new ProductMetadata("\u20a9" + price.ToString("N0", CultureInfo.InvariantCulture), product[4], product[4], "KRW", price);
		}

		private static string[] find(string storeProductId)
		{
			foreach (string[] product in _products)
			{
				if (storeProductId != null && (product[0] == storeProductId || product[1] == storeProductId || product[2] == storeProductId)) return product;
			}
			return null;
		}
	}
}
