/*
 * Wraps the IgaworksUnityAOS plugin as a lazily created singleton that survives scene loads, and
 * drives one notice popup at a time. The user name defaults to the device id on first access. A
 * caller sets userName and the optional push icon data, then calls initIgaworks. showNotiPopup
 * stores a space key and a close callback, then requests popup resources; the load result either
 * shows that popup or reports failure. The stored callback fires once, with true on a popup click
 * or false on cancel or failed load, and is then cleared together with the key.
 */
using UnityEngine;

public class DsIgaworks : MonoBehaviour
{
	private static DsIgaworks _instance = null;
	public static DsIgaworks instance {
		get {
			// isInit is set whether the instance was found in the scene or newly created, so
			// DontDestroyOnLoad and init run only on the access that first fills _instance.
			bool isInit = false;
			if (_instance == null) {
				_instance = (DsIgaworks)FindObjectOfType (typeof(DsIgaworks));
				if(_instance != null)
				{
					_container = _instance.gameObject;
				}
				isInit = true;
			}
			if (_instance == null) {
				_container = new GameObject ("DsIgaworks");
				_instance = _container.AddComponent (typeof(DsIgaworks)) as DsIgaworks;
				isInit = true;
			}
			
			if(isInit){
				// Keeping the container across scene loads preserves the pending popup key and
				// callback, and the plugin listeners bound to this instance.
				DontDestroyOnLoad(_container);
				_instance.init();
			}
			return _instance;
		}
	}

	public delegate void NotiPopupCloseDelegte(bool ok);

	private string IOS_APP_KEY = "IOS_APP_KEY_PLACEHOLDER";
	private string IOS_HASH_KEY = "IOS_HASH_KEY_PLACEHOLDER";
	
	private string _ic_small_fileName = null;
	private string _ic_large_fileName = null;
	private string _ic_background_color = null;

	private string _userName = null;

	private string _notiPopupIgaworksSpaceKey;
	private NotiPopupCloseDelegte _notiPopupCloseDelegte = null;

	private static GameObject _container;

	void init(){
		// This only sets a default; initCommon reads _userName, so a value assigned through
		// userName before initIgaworks is the one sent to the plugin.
		_userName = Mad.MadUtil.instance.getDeviceUniqueId ();
	}


	public string userName{
		get{
			return _userName;
		}
		set{
			_userName = value;
		}
	}

	/// <summary>
	/// These values are applied only inside initLiveOps, so this must be called before
	/// initIgaworks; if any of the three is null, no icon style is set at all.
	/// </summary>
	public void setAndroidPushIcon(string ic_small_fileName, string ic_large_fileName, string ic_background_color){
		_ic_small_fileName = ic_small_fileName;
		_ic_large_fileName = ic_large_fileName;
		_ic_background_color = ic_background_color;
	}
	
	/// <summary>
	/// Popup listeners are attached last, after the plugin is started and LiveOps is initialized.
	/// </summary>
	public void initIgaworks(){
		initCommon ();
		initLiveOps ();
		initNotiPopup ();
	}
	private void initCommon(){
		IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin ();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication (); 
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId (_userName);
	}

	private void initLiveOps(){
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.initialize ();
		if(_ic_small_fileName != null && 
		   _ic_large_fileName != null && 
		   _ic_background_color != null){
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNotificationIconStyle(
				_ic_small_fileName, 
				_ic_large_fileName, 
				_ic_background_color);
		}
		//set push option.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNotificationOption (
			IgaworksUnityAOS.IgaworksUnityPluginAOS.AndroidNotificationPriority.PRIORITY_HIGH, 
			IgaworksUnityAOS.IgaworksUnityPluginAOS.AndroidNotificationVisibility.VISIBILITY_PUBLIC);
	}

	private void initNotiPopup(){
		IgaworksUnityAOS.IgaworksUnityPluginAOS.OnRequestPopupResource = onRequestPopupResource;
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setLiveOpsPopupEventListener ();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.OnLiveOpsCancelPopupBtnClick = onLiveOpsPopupCancel;
		IgaworksUnityAOS.IgaworksUnityPluginAOS.OnLiveOpsPopupClick = onLiveOpsPopupClick;
	}
	private void onRequestPopupResource(bool success) {
		onNotiPopupResourceLoad(success);
	}
	/// <summary>
	/// Treated as a successful resource load, the same path as onRequestPopupResource(true).
	/// </summary>
	public void LiveOpsPopupGetPopupsResponded()
	{
		onNotiPopupResourceLoad(true);
	}
	/// <summary>
	/// A failed load with a pending callback reports false and clears the pending state. With no
	/// pending callback, even a failed load falls through to showPopUp with the current key.
	/// </summary>
	private void onNotiPopupResourceLoad(bool success){
		if(!success && _notiPopupCloseDelegte != null){
			_notiPopupCloseDelegte (false);
			_notiPopupCloseDelegte = null;
			_notiPopupIgaworksSpaceKey = null;
			return;
		}
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp(_notiPopupIgaworksSpaceKey);
	}

	/// <summary>
	/// The listener result string is ignored; any link call counts as a click.
	/// </summary>
	public void LiveOpsPopupSetPopupLinkListenerCalled(string popupLinkListenerResult)
	{
		onLiveOpsPopupClick ();
	}

	public void LiveOpsPopupSetPopupCloseListenerCalled(string popupCloseListenerResult)
	{
		onLiveOpsPopupCancel ();
	}
	
	/// <summary>
	/// Cancel only reports and clears; unlike a click, it does not call destroyPopup.
	/// </summary>
	private void onLiveOpsPopupCancel(){
		if (_notiPopupCloseDelegte != null) {
			_notiPopupCloseDelegte (false);
			_notiPopupCloseDelegte = null;
			_notiPopupIgaworksSpaceKey = null;
		}
	}

	/// <summary>
	/// The callback and key are cleared before closeNotiPopup, so a later cancel notification finds
	/// no callback and does nothing.
	/// </summary>
	private void onLiveOpsPopupClick(){
		if (_notiPopupCloseDelegte != null) {
			_notiPopupCloseDelegte (true);
			_notiPopupCloseDelegte = null;
			_notiPopupIgaworksSpaceKey = null;
		}

		closeNotiPopup ();
	}

	public bool enableService{
		set{
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.enableService(value);
		}
	}

	public void requestNotiPopupDataLoad(){
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
	}

	/// <summary>
	/// A null key reports false at once and leaves any pending popup untouched. A second call
	/// before the first resolves overwrites the stored callback, and the earlier callback is never
	/// invoked.
	/// </summary>
	public void showNotiPopup(string notiPopupKey, NotiPopupCloseDelegte notiPopupCloseDelegte){
		if (notiPopupKey == null) {
			if(notiPopupCloseDelegte != null){
				notiPopupCloseDelegte(false);
			}
			return;
		}
		_notiPopupIgaworksSpaceKey = notiPopupKey;
		_notiPopupCloseDelegte = notiPopupCloseDelegte;
		requestNotiPopupDataLoad ();
	}

	public void closeNotiPopup(){
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.destroyPopup ();
	}

	public void closeAllNotiPopup(){
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.destroyAllPopups ();
	}
	
	// when application pause/play
	void OnApplicationPause(bool pauseStatus) {  
		// Pausing ends the plugin session. Resuming starts a new session and resumes LiveOps.
		if (pauseStatus) {
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession ();
		} else {
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession ();
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.resume ();
		}
	}
}
