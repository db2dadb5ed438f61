/*
 * Registers the game's in-app products with MadIAP and forwards purchases to it. initProductList
 * maps each in-game product name to a store id for each store type and registers them all as
 * Consumable. It passes them to initProducts with the store type from globalGameData, then applies
 * the same service settings CDnetworkMgr uses. Unconsumed purchases reported to this class are
 * collected in _notYetConsumeIdList, and a 403 from MadIAP's requests quits the app.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class IAPMgr : MonoBehaviour
{
    private const string url = "https://api.game-server.example";
    private const int ivSize = 32;
    private const string serviceName = "daeri";
    private const string daeriKey = "YOUR_SERVICE_KEY";

    /// <summary>
    /// Filled by onNotiNotYetConsume, one entry per non-empty id; this class only adds to it.
    /// </summary>
    public List<string> _notYetConsumeIdList = new List<string>();

    static IAPMgr _instance;
    /// <summary>
    /// Set to true just before a purchase starts; this class never clears it.
    /// </summary>
    public bool iapPause = false;
    
    public static IAPMgr instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("IAPMgr", typeof(IAPMgr)).GetComponent<IAPMgr>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unlike CDnetworkMgr, Awake here always takes over _instance, so the most recently woken
    /// IAPMgr wins.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        DMScene.DontDestroyOnScene(gameObject);
    }

    /// <summary> 인앱 상품 리스트 초기화 </summary>
    public void initProductList(MadIAP.InitDelegate InitDelegate)
    {
        MadOneStoreIAP.TestPurchase = globalGameData.oneStoreTestVer;
        // Shows the same root/loading overlay that CDnetworkMgr.networkLoading uses; this method
        // does not hide it.
        GameObject parentObject = GameObject.Find("/root");
        if (parentObject)
        {
            parentObject.transform.FindChild("loading").gameObject.SetActive(true);
        }

		// 상품종류 정보 및 상품 정보 채우기
		// (Google Play) 통신을 통하여 상품종류별 상품 정보를 가져온다.
		// Fill in product type information and product information.
		MadIAP.PurchaseProductInfo productInfo = new MadIAP.PurchaseProductInfo(ProductType.Consumable);

        // Each call maps an in-game name to one store's product id. A name with no entry for a
        // store type, such as characterPackage3_1 for IOS, is not registered for that store.
        productInfo.addProductInfo("gameSpeedUp", "cartoon_v05000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("gameSUpExtend", "cartoon_v09000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("cfRewardUp", "cartoon_v5001", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("cash1", "cartoon_g05000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("cash2", "cartoon_g10000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("cash3", "cartoon_g30000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("cash4", "cartoon_g100000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("characterPackage1", "cartoon_p10000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("characterPackage2", "cartoon_p30000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("characterPackage3", "cartoon_p100000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("characterPackage3_1", "cartoon_p080000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("indieBook", "cartoon_b30000", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("driftingBook", "cartoon_b30001", MadIAP.StoreType.GOOGLE);
        productInfo.addProductInfo("fixedCharge", "cartoon_v01000", MadIAP.StoreType.GOOGLE);
        

        // (App Store) 아이템 식별자를 사용하여 AppStore사이트 통신하여 가격을 가져온다.
        productInfo.addProductInfo("gameSpeedUp", "cartoon_v05000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("cfRewardUp", "cartoon_v5001.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("cash1", "cartoon_g05000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("cash2", "cartoon_g10000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("cash3", "cartoon_g30000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("cash4", "cartoon_g100000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("characterPackage1", "cartoon_p10000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("characterPackage2", "cartoon_p30000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("characterPackage3", "cartoon_p100000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("indieBook", "cartoon_b30000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("driftingBook", "cartoon_b30001.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("fixedCharge", "cartoon_v01000.ios", MadIAP.StoreType.IOS);
        productInfo.addProductInfo("gameSUpExtend", "cartoon_v09000.ios", MadIAP.StoreType.IOS);

        // (OneStore) 아이템 식별자를 사용하여 OneStore사이트 통신하여 가격을 가져온다.
        productInfo.addProductInfo("gameSpeedUp", "0910071479", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("cfRewardUp", "0910071480", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("cash1", "0910064518", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("cash2", "0910064519", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("cash3", "0910071477", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("cash4", "0910071478", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("characterPackage1", "0910071483", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("characterPackage2", "0910071482", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("characterPackage3", "0910071481", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("characterPackage3_1", "0910083775", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("indieBook", "0910079069", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("driftingBook", "0910086094", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("fixedCharge", "0910086419", MadIAP.StoreType.ONESTORE);
        productInfo.addProductInfo("gameSUpExtend", "0910091050", MadIAP.StoreType.ONESTORE);

        // 상품 종류별 상품 정보 채우기
        // (Google Play) productType(소모성, 비소모성, 정기성, 구독성)
        // (App Store) 모든 제품은 AppStore상점에서 설정되어 있으므로 productID 및 productType과 같이 일치하여야 가능하다.
        // Complete product information by product type.
        // (Google Play) productType (consumables, non - consumables, periodic, subscription)
        // (App Store) All products are set in the AppStore store, so they must match productID as well as productType.
        IDictionary<ProductType, MadIAP.PurchaseProductInfo> products = new Dictionary<ProductType, MadIAP.PurchaseProductInfo>();
        // Only the Consumable entry is added, so every product listed above is registered as
        // consumable.
        products.Add(ProductType.Consumable, productInfo);
        
        MadIAP.instance.oneStoreAppId = "YOUR_ONESTORE_APP_ID";   //one store app id
        // onNotiNotYetConsume is passed as the callback for purchases still waiting to be
        // consumed.
        MadIAP.instance.initProducts(globalGameData.madIapStoreType, products, InitDelegate, onNotiNotYetConsume);
        MadIAP.instance.setDaeriService(url, serviceName, daeriKey);
        MadIAP.instance.setCheckApply(false, "YOUR_CHECK_KEY");
        // Routes MadIAP request errors to onDaeriRequestError.
        MadIAP.instance.setErrorDelegate(onDaeriRequestError);
    }

    private void onDaeriRequestError(int reqId, int statusCode, string msg)
    {
        // Other status codes are ignored here.
        if (statusCode == 403)
        {
            //강제종료
            Application.Quit();
        }
    }

    /// <summary> 미처리 인앱 응답 콜백 </summary>
    private void onNotiNotYetConsume(string notYetConsumeId)
    {
        // Empty ids are dropped; duplicate ids are added again.
        if (notYetConsumeId.Length > 0)
        {
            _notYetConsumeIdList.Add(notYetConsumeId);
        }
    }
    /// <summary> 인앱 상품 정보를 가져온다 </summary>
    public ProductMetadata getIAPProductMetadata(string iapName)
    {
        ProductMetadata metadata = MadIAP.instance.getProductInfo(iapName);
        return metadata;
    }

    /// <summary> 상품 구입하기 </summary>
    public void clickBuyIAP(string productName, MadIAP.BuyDelegate buyDelegate)
    {
        // Does nothing, and leaves iapPause unchanged, until MadIAP reports available; otherwise
        // iapPause is already true when buyProduct starts.
        if (MadIAP.instance.available == false) return;
        iapPause = true;
        MadIAP.instance.buyProduct(productName, buyDelegate);
    }
}
