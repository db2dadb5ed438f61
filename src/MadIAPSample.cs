/*
 * A sample MonoBehaviour that registers consumable products for each store with MadIAP in Awake.
 * When initialization succeeds, it fills a dropdown with each product's localized title and price
 * and wires the buy button. MadIAP reports unconsumed purchases, and those ids are queued and
 * consumed one at a time by a polling coroutine. The coroutine waits for a successful init and
 * only sends the next id after the previous consume result has cleared the current one. Init and
 * purchase outcomes are shown as popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;


using UnityEngine.UI;


public class MadIAPSample : MonoBehaviour {	
	public Dropdown _dropDown;

	/// <summary>
	/// Set only after a successful init result; runNotYetConsum keeps waiting until it is true
	/// before consuming anything.
	/// </summary>
	private bool _iapInitComplete;
	/// <summary>
	/// Stays null until a successful init fills it from MadIAP; clickBuyBtn treats null as "not
	/// initialized" and retries init instead of buying.
	/// </summary>
	private string[] _productId;

	private string _ralvarenReqUrl = "https://pf.service.example";
	private string _ralvarenServiceName = "madTest";
	private string _ralvarenKey = "YOUR_SERVICE_KEY" ;

	/// <summary>
	/// First-in, first-out queue of ids waiting to be consumed: notices append to the end and the
	/// coroutine always takes index 0.
	/// </summary>
	public List<string> _notYetConsumeIdList = new List<string>();
	/// <summary>
	/// Id whose consume request is in flight; while it is non-null, the coroutine sends no other
	/// request.
	/// </summary>
	private string _runNotYetConsumeId;

	void Awake() {
        initProductList();
    }

    

    private void initProductList() {
        // The same shop ids ("item0", "item1") map to a different product id per store; the store
        // type passed to initProducts decides which mapping applies.
        MadIAP.PurchaseProductInfo consumableInfo = new MadIAP.PurchaseProductInfo(UnityEngine.Purchasing.ProductType.Consumable);
        consumableInfo.addProductInfo("item0", "cartoon_g30000", MadIAP.StoreType.GOOGLE);
        consumableInfo.addProductInfo("item1", "cartoon_g05000", MadIAP.StoreType.GOOGLE);

        consumableInfo.addProductInfo("item0", "dungeon_g05000", MadIAP.StoreType.IOS);
        consumableInfo.addProductInfo("item1", "dungeon_g30000", MadIAP.StoreType.IOS);

        consumableInfo.addProductInfo("item0", "0910064519", MadIAP.StoreType.ONESTORE);
        consumableInfo.addProductInfo("item1", "0910064518", MadIAP.StoreType.ONESTORE);

        IDictionary<ProductType, MadIAP.PurchaseProductInfo> productsInfo = new Dictionary<ProductType, MadIAP.PurchaseProductInfo>();

        productsInfo.Add(UnityEngine.Purchasing.ProductType.Consumable, consumableInfo);



        MadIAP.instance.oneStoreAppId = "YOUR_ONESTORE_APP_ID";
        // The init result and any pending-consume notices come back through these two delegates,
        // possibly before the calls below have run.
        MadIAP.instance.initProducts(MadIAP.StoreType.GOOGLE, productsInfo, new MadIAP.InitDelegate (oninitProductResult), new MadIAP.NotiNotYetConsumeDelegate (onNotiNotYetConsume));

        MadIAP.instance.setRalvarenService(_ralvarenReqUrl, _ralvarenServiceName, _ralvarenKey);
        MadIAP.instance.setCheckApply(true, "YOUR_CHECK_APPLY_KEY");
        MadIAP.instance.setErrorDelegate(new MadIAP.DsRequestErrorDelegate (onRalvarenRequestError));
    }

    private void onRalvarenRequestError(int reqId, int statusCode, string msg) {
        NotiPopup.create ("결제 서비스 요청실패(DsHttpsObject)", msg, delegate () {
           
        });
    }
    private void oninitProductResult(bool success) {
    	showInitializeNotiPopup (success);
		// Only the buy button is wired on failure; because _productId stays null, the first click
		// reruns initProductList instead of buying.
		if(success==false) {
            // productinfo 구하는것에 실패하면 다시 요청한다.
            // 때때로 구글 로그인이 완전이 시작되지 않은 상황에서 호출되면 실패가 된다.
	        initBuyButton();
	        return;
		}

		_productId = MadIAP.instance.getProductIdList();
        
        initDropdown();
        initBuyButton ();
        _iapInitComplete = true;
    }

    private void onNotiNotYetConsume(string notYetConsumeId) {
        if(string.IsNullOrEmpty(notYetConsumeId) == false) {
            _notYetConsumeIdList.Add(notYetConsumeId);
        }
        // Started by name so that onNotYetConsumeResult can stop it by the same name once the
        // queue drains; a later notice starts it again.
        StartCoroutine ("runNotYetConsum");
    }
    
    /// <summary>
    /// On success or failure alike the id leaves the queue and the current id is cleared, so the
    /// coroutine goes on to the next one.
    /// </summary>
    private void onNotYetConsumeResult(bool success, string completeConsumeId) {
        if(_notYetConsumeIdList.Contains(completeConsumeId)) {
            _notYetConsumeIdList.Remove(completeConsumeId);
        }
        _runNotYetConsumeId = null;

        // Stopping on an empty queue ends polling until the next notice arrives through
        // onNotiNotYetConsume.
        if (_notYetConsumeIdList.Count < 1) {
            StopCoroutine("runNotYetConsum");
        }
    }

    /// <summary>
    /// Polls every 0.05 s while init is incomplete or the queue is empty, and every 0.5 s while a
    /// consume is in flight. It then sends the head id without removing it; the id leaves the list
    /// only in onNotYetConsumeResult.
    /// </summary>
    private IEnumerator runNotYetConsum () {
        while(true) {
            if(_iapInitComplete == false) {
                yield return new WaitForSeconds(0.05f);    
                continue;
            }

            if(_notYetConsumeIdList.Count < 1) {
                yield return new WaitForSeconds(0.05f);    
                continue;
            }

            if(_runNotYetConsumeId != null) {
                yield return new WaitForSeconds(0.5f);    
                continue;
            }

            _runNotYetConsumeId = _notYetConsumeIdList[0];
            MadIAP.instance.notYetConsumeProduct(_runNotYetConsumeId, new MadIAP.NotYetConsumeDelegate (onNotYetConsumeResult));
            // Waits 1 s after each request before checking again.
            yield return new WaitForSeconds(1.0f);    
        }
    }

    void initDropdown() {
    	_dropDown.options.Clear();
		// The options are cleared first, so a null id list leaves the dropdown empty.
		if (_productId == null) {
			return;
		}

	    List<Dropdown.OptionData> optionDatas = new List<Dropdown.OptionData>();
	    for(int i = 0; i < _productId.Length; i++) {
	    	ProductMetadata product = MadIAP.instance.getProductInfo(_productId[i]);
	        // Options are added in _productId order, so _dropDown.value is also the index of the
	        // matching product in clickBuyBtn; each option text reads "title - price".
	        string optionText = string.Format("{0} - {1}", product.localizedTitle, product.localizedPriceString);
	        Dropdown.OptionData optionData = new Dropdown.OptionData(optionText);
	        optionDatas.Add(optionData);
	    }
	    
    	_dropDown.AddOptions(optionDatas);
		_dropDown.RefreshShownValue();
    }

    void initBuyButton() {
    	Transform button1Trans = transform.Find("Panel/Button1");
        Button btn = button1Trans.GetComponent<Button>();
        // Clearing listeners first means that calling this again, after a failed and then a
        // successful init, leaves a single click handler.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => {clickBuyBtn();} );
    }

    void onSelectDropDownItem(int index) {
    }

    void clickBuyBtn() {
        if (_productId == null) {
            initProductList ();
            return;
        }
        
        // The selected dropdown index picks the shop id; onBuy only shows the success or failure
        // popup.
        MadIAP.instance.buyProduct(_productId[_dropDown.value], onBuy);
    }

    void onBuy(bool success) {
    	showPurchaseNotiPopup (success);
    }

	void showPurchaseNotiPopup (bool success) {
		NotiPopup.create("결재결과", success ? "성공" : "실패" , delegate () {
		});
	}

	void showInitializeNotiPopup (bool success) {
		NotiPopup.create("초기화결과", success ? "성공" : "실패" , delegate () {
		});
	}
}
