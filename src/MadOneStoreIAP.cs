/*
 * Wraps the OneStore Android IAP plugin behind a lazily created singleton that builds a Java
 * RequestAdapter bound to the GameObject name "MadOneStoreIAP". Initialize stores the app id,
 * listener and per-store product table, then asks for product info. CommandResponse turns that
 * answer into metadata keyed by shop id and notifies the listener. A purchase moves from
 * RequestPaymenet to PaymentResponse, then VerifyReceipt, then ReceiptVerificationResponse, which
 * passes the result to the listener's ProcessPurchase; payment and verification errors go to
 * OnPurchaseFailed. Shop ids and OneStore ids are translated both ways through the
 * MadIAP.PurchaseProductInfo tables.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic; 

/// <summary>
/// OnInitialized and OnInitializeFailed answer the product-info request, OnPurchaseFailed receives
/// the raw message for a failed purchase stage, and ProcessPurchase receives the receipt
/// verification result string.
/// </summary>
public interface OneStoreListener {
    void OnInitialized (IapResponse.Response response);
    void OnInitializeFailed (string errorMsg);
    void OnPurchaseComplete (IapError.Error error);
    void OnPurchaseFailed (string errorMsg);

    bool ProcessPurchase(String IapData);
}

public class MadOneStoreIAP : MonoBehaviour {
    /// <summary>
    /// Pairs the OneStore product id with Unity metadata built from the product-info response,
    /// stored under the shop id.
    /// </summary>
    public class ProductInfo {
        public string storeId;
        public ProductMetadata metaData;

        public ProductInfo() {
            metaData = new ProductMetadata();
        }
        
        public ProductInfo(string storeId, ProductMetadata metaData) {
            this.storeId = storeId;
            this.metaData = metaData;
        }
    }


    /// <summary>
    /// Always sent as the first argument of every command request.
    /// </summary>
    private const bool REQUEST_COMMAND_HIDE_UI = true;
    private const string HISTORY_FUNC_NAME = "requestPurchaseHistory";
	private const string INFO_FUNC_NAME = "requestProductInfo";
	private const string AVAILABLE_FUNC_NAME = "requestCheckPurchasability";
    private const string PROPERTIES_FUNC_NAME = "requestChangeProductProperties";
    private const string PURCHASE_FUNC_NAME = "requestPayment";
    private const string VERIFY_FUNC_NAME = "verifyReceipt";

    /// <summary>
    /// Option strings passed as the second argument of the properties-change command.
    /// </summary>
    private const string MOD_ATTRIBUTE_SUBTRACT_POINTS = "subtract_points";
    private const string MOD_ATTRIBUTE_CANCEL_SUBSCRIPTION = "cancel_subscription";

	private OneStoreListener _oneStoreListener = null;

    private IDictionary<ProductType, MadIAP.PurchaseProductInfo> _productsInfo;
    private IDictionary<string, ProductInfo> _productMetaData;
    /// <summary>
    /// Name of the last command sent; command responses and errors are acted on only while it
    /// equals INFO_FUNC_NAME.
    /// </summary>
    private string _processMethodName;
    private string _oneStoreAppId;

    // test area 
    private static string DebugPurchase = "Test";
    private static string ReleasePurchase = "Real";
    /// <summary>
    /// BP_INFO is sent as the purchase-info source with every payment; by default it is the test
    /// value, so TEST_PURCHASE starts true.
    /// </summary>
    private static string BP_INFO = DebugPurchase;
    private static bool TEST_PURCHASE = BP_INFO == DebugPurchase;

    public static bool TestPurchase {
        get {
            return TEST_PURCHASE;
        }

        set {
            if (value) {
                BP_INFO = DebugPurchase;
            }
            else {
                BP_INFO = ReleasePurchase;
            }

            // Only BP_INFO, and therefore later payments, follows this setter once the adapter
            // exists; the flag given to the RequestAdapter constructor in init is read once.
            TEST_PURCHASE = (string.Compare(BP_INFO, DebugPurchase) == 0);
        }
    }

    private AndroidJavaClass unityPlayerClass;
    private AndroidJavaObject currentActivity;
    private AndroidJavaObject iapRequestAdapter;


    private static GameObject container = null;
    private static MadOneStoreIAP _instance = null;

    /// <summary>
    /// Uses a component already in the scene, or else creates a persistent GameObject named
    /// "MadOneStoreIAP" and adds one. In both cases init runs only when _instance has just been
    /// assigned.
    /// </summary>
    public static MadOneStoreIAP instance {
        get {
            bool init = false;
            if (_instance == null) {                
                _instance = FindObjectOfType(typeof(MadOneStoreIAP)) as MadOneStoreIAP;
                init = true;
            }

            if (_instance == null) {
                container = new GameObject ();
                container.name = "MadOneStoreIAP";
                DontDestroyOnLoad (container);

                _instance = container.AddComponent (typeof(MadOneStoreIAP)) as MadOneStoreIAP;
                init = true;
            }

            if (init) {
                _instance.init ();
            }

            return _instance;
        }
    }

    
    private void init () {
        // iap 관련 request adapter 초기화
        // Initialization of the iap-related request adapter
        unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        // With no current activity the adapter stays null; RequestPaymenet then reports
        // "initialize fail", while Exit and VerifyReceipt do nothing.
        if (currentActivity != null) {
            // The first argument is the GameObject name that the plugin sends its callbacks to,
            // and the last is the test-purchase flag.
            iapRequestAdapter = new AndroidJavaObject("com.onestore.iap.unity.RequestAdapter", "MadOneStoreIAP", currentActivity, TEST_PURCHASE);
        } 
    }

    private void OnDestroy() {
        // 종료시 adapter 객체 해제
        // The adapter object is released on termination
        if (unityPlayerClass != null) {
            // Releases the Java-side references held by the three proxies.
            unityPlayerClass.Dispose ();
        }

        if (currentActivity != null) {
            currentActivity.Dispose();
        }

        if (iapRequestAdapter != null) {
            iapRequestAdapter.Dispose();
        }
    }



	// IAP 플러그인의 Exit 호출
	// IAP plug-in Exit Call
	public void Exit() {
		if (iapRequestAdapter != null) {
			iapRequestAdapter.Call( "exit");
		}
	}

    // public 메서드로 노출되는 메서드는 unity 쪽으로 들어온  이벤트 처리만 한다.
    // 실제 요청은 OneStore Unity plugin에서 처리 한다.
    // UnityPlayerActivity에서 처리한 경우 request adapter의 입력인자인
    // GameObject("MadOneStoreIAP")에  callback 으로 들어온다.
    
    //  Initialize를 호출하면 onStore의 productInfo를 요청하고
    //  productInf 결과가 오면  oneStoreListener.OnInitialize 또는 OnInitializeFailed를 호출한다.

    // The methods that are exposed as public methods handle event processing that only come from unity.
    // The actual request is processed by the OneStore Unity plugin.
    // If it is processed by UnityPlayerActivity, it is sent back to 
    // GameObject ("MadOneStoreIAP") which is the input argument of request adapter.



    // Initialize Call request 'OneStore ProductInfo'
    // When 'productInf' is completed, call oneStoreListener.OnInitialize or OnInitializeFailed.
    public void Initialize(string oneStoreAppId, OneStoreListener oneStoreListener, IDictionary<ProductType, MadIAP.PurchaseProductInfo> productsInfo) {
        // These must be set before any id translation, since the getOneStoreProductId and
        // getProductId helpers iterate _productsInfo.
        _oneStoreAppId = oneStoreAppId;
        _oneStoreListener = oneStoreListener;
        _productsInfo = productsInfo;
        RequestProductInfo();
    }

    string getOneStoreProductId (string productId) {
        string oneStoreProductId = null;
        // Checks each product type's table in turn; the first non-null OneStore id wins, and null
        // is returned if no table maps the id.
        foreach (var type in _productsInfo) {
            oneStoreProductId = type.Value.getStoreProductId (productId, MadIAP.StoreType.ONESTORE);
            if (oneStoreProductId != null) {
                break;
            }
        }

        return oneStoreProductId;
    }

    /// <summary>
    /// Returns one entry per input id in the same order; an id with no OneStore mapping appears as
    /// a null entry.
    /// </summary>
    string[] getOneStoreProductId (string[] productsId) {
        List<string> oneStoreProductsId = new List<string> ();

        foreach (var id in productsId) {
            string oneStoreId = getOneStoreProductId (id);
            oneStoreProductsId.Add (oneStoreId);
        }

        return oneStoreProductsId.ToArray ();
    }

    /// <summary>
    /// Reverse lookup from a OneStore id to the shop id, again first match across product types.
    /// </summary>
    string getProductId (string oneStoreProductId) {
        string productId = null;
        foreach (var type in _productsInfo) {
            productId = type.Value.getProductId (oneStoreProductId);
            if (productId != null) {
                break;
            }
        }

        return productId;
    }
    void initProductInfo (IapResponse.Response data) {
        // Rebuilt on every product-info response, replacing any earlier metadata.
        _productMetaData = new Dictionary<string, ProductInfo>();

        foreach (IapResponse.Product product in data.result.product) {
            // The price string is the numeric price's ToString, both title and description are the
            // product name, and the currency code is a fixed literal.
            var productMetaData = new UnityEngine.Purchasing.ProductMetadata(product.price.ToString(),
                                                                            product.name, 
                                                                            product.name, 
                                                                            "\\", 
                                                                            (decimal)product.price); 

            // A store product with no shop mapping is skipped; a duplicate mapping throws.
            string productId = getProductId (product.id);
            if (productId == null) {
                continue;
            }
            _productMetaData.Add(productId, new ProductInfo(product.id, productMetaData));
        }
    }

    // item 의 product information을 구한다.
    public ProductInfo getProductInfo (string productId) {
        // Requires a product-info response to have been handled first, since _productMetaData is
        // only created in initProductInfo.
        if (!_productMetaData.ContainsKey (productId)) {
            return null;
        }
        
        return _productMetaData[productId];
    }


    /// <summary>
    /// Builds the Java arguments in the order hide-UI flag, optional option, app id, optional id
    /// array. For example, RequestSubtractPoints sends (true, "subtract_points", appId, ids), and
    /// RequestProductInfo sends (true, appId). It records funcName so the response handlers know
    /// which command is answering.
    /// </summary>
    private void iapCommandRequest (string funcName, string opt, string[] productIds) {
        List<System.Object> args = new List<System.Object>();
        args.Add(REQUEST_COMMAND_HIDE_UI);

        if (opt != null) {
            args.Add(opt);
        }

        args.Add(_oneStoreAppId);

        if (productIds != null) {
            args.Add(productIds);
        }

        _processMethodName = funcName;

        var argsArray = args.ToArray();
        iapRequestAdapter.Call(funcName, argsArray);
    }

	 /**
         * 구매 내역 관련 요청을 한다.
     	*/

    public void RequestPurchaseHistory (string[] productIds) {
        // Shop ids are translated to OneStore ids before being sent.
        string[] oneStoreProductIds =  getOneStoreProductId (productIds);
        if (oneStoreProductIds == null) {
            return;
        }

        iapCommandRequest (HISTORY_FUNC_NAME, null, oneStoreProductIds);
    } 

	public void RequestProductInfo() {
		iapCommandRequest (INFO_FUNC_NAME, null, null);
	}
   
	/**
     * 구매 가능 상태 확인 
     */
    public void RequestCheckPurchasability(string[] productIds) {
        string[] oneStoreProductIds =  getOneStoreProductId (productIds);
        if (oneStoreProductIds == null) {
            return;
        }
        iapCommandRequest (AVAILABLE_FUNC_NAME, null, oneStoreProductIds);
    }


    /**
     * 캐쉬아이템 포인트 속성 변경 
    */
    public void RequestSubtractPoints(string[] productIds) {
        string[] oneStoreProductIds =  getOneStoreProductId (productIds);
        if (oneStoreProductIds == null) {
            return;
        }
        iapCommandRequest (PROPERTIES_FUNC_NAME, MOD_ATTRIBUTE_SUBTRACT_POINTS, oneStoreProductIds);
    }

    public void RequestCancelSubscription(string[] productIds) {
        string[] oneStoreProductIds =  getOneStoreProductId (productIds);
        if (oneStoreProductIds == null) {
            return;
        }
        iapCommandRequest (PROPERTIES_FUNC_NAME, MOD_ATTRIBUTE_CANCEL_SUBSCRIPTION, oneStoreProductIds);
    }
	/// <summary>
	/// Only a product-info response is handled; others are parsed and ignored. The pending command
	/// name is cleared only when a listener is set.
	/// </summary>
	public void CommandResponse(string response) {
		IapResponse.Response data = JsonUtility.FromJson <IapResponse.Response> (response);
        if (string.Compare(_processMethodName, INFO_FUNC_NAME) == 0) {
            initProductInfo (data);
            if (_oneStoreListener != null) {
                _oneStoreListener.OnInitialized (data);
                _processMethodName = null;
            }
        }
	}

	/// <summary>
	/// On a product-info failure the raw JSON message, not the parsed object, is passed to
	/// OnInitializeFailed.
	/// </summary>
	public void CommandError(string message) {
        IapError.Error data = JsonUtility.FromJson<IapError.Error>(message);
        if (string.Compare(_processMethodName, INFO_FUNC_NAME) == 0) {
            if (_oneStoreListener != null) {
                _oneStoreListener.OnInitializeFailed (message);
            }
            _processMethodName = null;
        }
    }

	/**
     * 캐쉬아이템 결제 요청
     */

    public void RequestPaymenet (string productId, string developerPayload) {
        // Uses the shop item id, so this needs the product-info response first; an unknown id
        // is reported to the listener as a failed purchase.
        ProductInfo product = getProductInfo (productId);
        if (product == null) {
            if (_oneStoreListener != null) {
                _oneStoreListener.OnPurchaseFailed ("unknown product");
            }
            return;
        }
        // The plugin receives the OneStore id and the product name taken from the product-info
        // response.
        string oneStoreProductId = product.storeId;
        string localizedTitle = product.metaData.localizedTitle;

        if (iapRequestAdapter != null) {
            // param : string appId, string productId, string productName, string developerPayload, string purchaseInfoSource
            iapRequestAdapter.Call (PURCHASE_FUNC_NAME, _oneStoreAppId, oneStoreProductId, localizedTitle, developerPayload, BP_INFO);

        } else if (_oneStoreListener != null) {
            _oneStoreListener.OnPurchaseFailed ("initialize fail");
        }
    }

    public void VerifyReceipt(string txid, string receipt) {
        if (iapRequestAdapter != null) {
            iapRequestAdapter.Call(VERIFY_FUNC_NAME, _oneStoreAppId, txid, receipt);
        }
    }

	/// <summary>
	/// A successful payment immediately asks for verification using the transaction id and receipt
	/// from the response.
	/// </summary>
	public void PaymentResponse(string response) {
        IapResponse.Response data = JsonUtility.FromJson <IapResponse.Response> (response);
        VerifyReceipt (data.result.txid, data.result.receipt);
    }

    public void PaymentError(string message) {
        IapError.Error data = JsonUtility.FromJson<IapError.Error>(message);
        if (_oneStoreListener != null) {
            _oneStoreListener.OnPurchaseFailed (message);
        }
    }
    /// <summary>
    /// The verification result is passed to the listener as the raw string, without parsing.
    /// </summary>
    public void ReceiptVerificationResponse(string result) {
        if (_oneStoreListener != null) {
            _oneStoreListener.ProcessPurchase (result);
        }
    }

    /// <summary>
    /// Verification errors are reported through the same OnPurchaseFailed callback as payment
    /// errors.
    /// </summary>
    public void ReceiptVerificationError(string message) {
        IapError.Error data = JsonUtility.FromJson<IapError.Error>(message);
        if (_oneStoreListener != null) {
            _oneStoreListener.OnPurchaseFailed (message);
        }
    }
}
