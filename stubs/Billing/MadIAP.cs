// Stand-in for the maker's MadIAP billing library (Unity IAP for Google Play / App Store, the ONE
// store plugin for ONE store). Products load, on a later frame, with the metadata the stand-in store
// (Stubs.Store) has for their ids in the chosen store; a purchase is answered by the store, which
// says unpaid unless a test called Stubs.Store.SetPaid; nothing is ever waiting to be consumed.
// ONE store is handed to the project's own backend, MadOneStoreIAP, which this listens to: its
// product info and purchases come through MadOneStoreIAP and ONE store's Java stand-in.
// The receipt-check service (setDaeriService / setRalvarenService) is kept and never called: no
// receipt or key is checked here.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class MadIAP : MonoBehaviour, OneStoreListener
{
	public enum StoreType
	{
		GOOGLE,
		IOS,
		ONESTORE
	}

	public delegate void InitDelegate(bool success);
	public delegate void BuyDelegate(bool success);
	public delegate void NotiNotYetConsumeDelegate(string notYetConsumeId);
	public delegate void NotYetConsumeDelegate(bool success, string completeConsumeId);
	public delegate void DsRequestErrorDelegate(int reqId, int statusCode, string msg);

	/// <summary> The game's product ids of one product type, with each one's id in each store. </summary>
	public class PurchaseProductInfo
	{
		private ProductType _productType;
		private Dictionary<StoreType, Dictionary<string, string>> _storeProductIds = new Dictionary<StoreType, Dictionary<string, string>>();

		public PurchaseProductInfo(ProductType productType)
		{
			_productType = productType;
		}

		public void addProductInfo(string productId, string storeProductId, StoreType storeType)
		{
			if (!_storeProductIds.ContainsKey(storeType))
			{
				_storeProductIds[storeType] = new Dictionary<string, string>();
			}
			_storeProductIds[storeType][productId] = storeProductId;
		}

		public string getStoreProductId(string productId, StoreType storeType)
		{
			string storeProductId = null;
			if (_storeProductIds.ContainsKey(storeType))
			{
				_storeProductIds[storeType].TryGetValue(productId, out storeProductId);
			}
			return storeProductId;
		}

		public string getProductId(string storeProductId)
		{
			foreach (Dictionary<string, string> ids in _storeProductIds.Values)
			{
				foreach (KeyValuePair<string, string> id in ids)
				{
					if (id.Value == storeProductId) return id.Key;
				}
			}
			return null;
		}

		internal IEnumerable<string> getProductIds(StoreType storeType)
		{
			return _storeProductIds.ContainsKey(storeType) ? _storeProductIds[storeType].Keys : new Dictionary<string, string>().Keys;
		}
	}

	private static MadIAP _instance;
	public static MadIAP instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject container = new GameObject("MadIAP");
				DontDestroyOnLoad(container);
				_instance = container.AddComponent<MadIAP>();
			}
			return _instance;
		}
	}

	public bool available { get; private set; }
	public string userId { get; set; }
	public string oneStoreAppId { get; set; }

	private StoreType _storeType;
	// game product id -> store product id and metadata, for the products the store has
	private Dictionary<string, string> _storeProductIds = new Dictionary<string, string>();
	private Dictionary<string, ProductMetadata> _metadata = new Dictionary<string, ProductMetadata>();

	private string _serviceUrl;
	private string _serviceName;
	private string _serviceKey;
	private bool _checkApply;
	private string _checkKey;
	private DsRequestErrorDelegate _errorDelegate;
	private IDictionary<ProductType, PurchaseProductInfo> _productsInfo;
	private InitDelegate _initDelegate;
	private BuyDelegate _buyDelegate;

	public void initProducts(StoreType storeType, IDictionary<ProductType, PurchaseProductInfo> productsInfo, InitDelegate initDelegate, NotiNotYetConsumeDelegate notiNotYetConsumeDelegate)
	{
		_storeType = storeType;
		available = false;
		if (storeType == StoreType.ONESTORE)
		{
			_productsInfo = productsInfo;
			_initDelegate = initDelegate;
			MadOneStoreIAP.instance.Initialize(oneStoreAppId, this, productsInfo);
			return;
		}
		StartCoroutine(loadProducts(productsInfo, initDelegate));
	}

	public void OnInitialized(IapResponse.Response response)
	{
		productsLoaded(_productsInfo, _initDelegate);
	}

	public void OnInitializeFailed(string errorMsg)
	{
		if (_initDelegate != null) _initDelegate(false);
	}

	/// <summary> MadOneStoreIAP reports a purchase through ProcessPurchase or OnPurchaseFailed, never here. </summary>
	public void OnPurchaseComplete(IapError.Error error)
	{
	}

	public void OnPurchaseFailed(string errorMsg)
	{
		if (_buyDelegate != null) _buyDelegate(false);
	}

	/// <summary> The verified receipt of a paid purchase. </summary>
	public bool ProcessPurchase(string IapData)
	{
		if (_buyDelegate != null) _buyDelegate(true);
		return true;
	}

	IEnumerator loadProducts(IDictionary<ProductType, PurchaseProductInfo> productsInfo, InitDelegate initDelegate)
	{
		yield return null;
		productsLoaded(productsInfo, initDelegate);
	}

	/// <summary> The products the store has, with their metadata: ONE store's as MadOneStoreIAP read them from its product info, another store's from Stubs.Store. </summary>
	void productsLoaded(IDictionary<ProductType, PurchaseProductInfo> productsInfo, InitDelegate initDelegate)
	{
		_storeProductIds.Clear();
		_metadata.Clear();
		foreach (PurchaseProductInfo info in productsInfo.Values)
		{
			foreach (string productId in info.getProductIds(_storeType))
			{
				string storeProductId = info.getStoreProductId(productId, _storeType);
				ProductMetadata metadata = _storeType == StoreType.ONESTORE ? oneStoreMetadata(productId) : Stubs.Store.Metadata(storeProductId);
				if (metadata != null)
				{
					_storeProductIds[productId] = storeProductId;
					_metadata[productId] = metadata;
				}
			}
		}
		// like Unity IAP, initialisation fails only when the store has none of the products
		available = _metadata.Count > 0;
		if (initDelegate != null)
		{
			initDelegate(available);
		}
	}

	ProductMetadata oneStoreMetadata(string productId)
	{
		MadOneStoreIAP.ProductInfo product = MadOneStoreIAP.instance.getProductInfo(productId);
		return product == null ? null : product.metaData;
	}

	public void setDaeriService(string url, string serviceName, string daeriKey)
	{
		_serviceUrl = url;
		_serviceName = serviceName;
		_serviceKey = daeriKey;
	}

	public void setRalvarenService(string url, string serviceName, string key)
	{
		_serviceUrl = url;
		_serviceName = serviceName;
		_serviceKey = key;
	}

	public void setCheckApply(bool checkApply, string checkKey)
	{
		_checkApply = checkApply;
		_checkKey = checkKey;
	}

	public void setErrorDelegate(DsRequestErrorDelegate errorDelegate)
	{
		_errorDelegate = errorDelegate;
	}

	/// <summary> Empty metadata for a product the store does not have. </summary>
	public ProductMetadata getProductInfo(string productId)
	{
		ProductMetadata metadata;
		return productId != null && _metadata.TryGetValue(productId, out metadata) ? metadata : new ProductMetadata();
	}

	public string[] getProductIdList()
	{
		return new List<string>(_metadata.Keys).ToArray();
	}

	public void buyProduct(string productId, BuyDelegate buyDelegate)
	{
		if (_storeType == StoreType.ONESTORE)
		{
			_buyDelegate = buyDelegate;
			MadOneStoreIAP.instance.RequestPaymenet(productId, userId);
			return;
		}
		StartCoroutine(purchase(productId, buyDelegate));
	}

	IEnumerator purchase(string productId, BuyDelegate buyDelegate)
	{
		yield return null;
		string storeProductId;
		bool paid = _storeProductIds.TryGetValue(productId, out storeProductId) && Stubs.Store.TakePayment(storeProductId);
		if (buyDelegate != null)
		{
			buyDelegate(paid);
		}
	}

	/// <summary> Nothing is waiting to be consumed, so there is nothing to complete for this id. </summary>
	public void notYetConsumeProduct(string notYetConsumeId, NotYetConsumeDelegate notYetConsumeDelegate)
	{
		StartCoroutine(consume(notYetConsumeId, notYetConsumeDelegate));
	}

	IEnumerator consume(string notYetConsumeId, NotYetConsumeDelegate notYetConsumeDelegate)
	{
		yield return null;
		if (notYetConsumeDelegate != null)
		{
			notYetConsumeDelegate(false, notYetConsumeId);
		}
	}
}
