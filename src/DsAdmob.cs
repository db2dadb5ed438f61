/*
 * Wraps a single Google Mobile Ads interstitial in a singleton that persists across scenes.
 * initInterstitial sets the ad unit id and starts the first load. Every close reloads at once, and
 * a failed load retries through Invoke. A callback given to showInterstitialAd is kept in a shared
 * field. If no ad is ready, a load is started and the load handler shows the ad when it arrives.
 * The callback then runs once, on close or on load failure, and is cleared.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

    /**
    Admob 광고를 처리해주는 클래스..
    */
    public class DsAdmob : MonoBehaviour
    {
        public delegate void AdmobInterstitialClosedDelegate();
        
        private static DsAdmob _instance = null;
        /// <summary>
        /// The first access reuses a DsAdmob already in the scene, or creates a GameObject that
        /// carries one. Either way the container survives scene loads and init runs once.
        /// </summary>
        public static DsAdmob instance {
            get
            {
                bool isCreated = false;
                if(_instance == null) {
                    _instance = FindObjectOfType(typeof(DsAdmob)) as DsAdmob;
                    if(_instance != null) {
                        _container = _instance.gameObject;
                    }
                    isCreated = true;
                }
                if(_instance == null) {
                    _container = new GameObject("DsAdmob");
                    _instance = _container.AddComponent(typeof(DsAdmob)) as DsAdmob;
                    isCreated = true;
                }
                if(isCreated) {
                    DontDestroyOnLoad(_container);
                    _instance.init();
                }
                return _instance;
            }
        }
        
        
        // ===== interstitial ads =====
        private InterstitialAd _adInterstitial;
        private string _adInterstitialUnitId;
        private AdmobInterstitialClosedDelegate _interstitialClosedDelegate = null;
        
        // ===== etc =====
        private static GameObject _container;
        
        
        
        // ==============================================================================================

        private void init() {
        }
        
        
        // interstitial
        public void initInterstitial(string adUnitId) {
            _adInterstitialUnitId = adUnitId;
            loadAdInterstitial();
        }
        
        /// <summary>
        /// Destroys the previous ad object and builds a new one, so each object gets its handlers
        /// once. CancelInvoke drops a pending retry so loads do not stack. Needs the unit id from
        /// initInterstitial.
        /// </summary>
        private void loadAdInterstitial() {
            CancelInvoke("loadAdInterstitial");
            if(_adInterstitial != null) {
                _adInterstitial.Destroy();
                _adInterstitial = null;
            }
            
            _adInterstitial = new InterstitialAd( _adInterstitialUnitId );

            _adInterstitial.OnAdClosed += onInterstitialClosed;
            _adInterstitial.OnAdLoaded += onInterstitialLoad;
            _adInterstitial.OnAdFailedToLoad += onInterstitialFailedToLoad;
                
            AdRequest request = new AdRequest.Builder().Build();
            this._adInterstitial.LoadAd( request );
        }
        
        private void onInterstitialClosed(object sender, EventArgs args) {
            // The next ad is requested first. The stored callback then runs and is cleared so it
            // fires once.
            loadAdInterstitial();
            if(_interstitialClosedDelegate != null) {
                _interstitialClosedDelegate();
                _interstitialClosedDelegate = null;
            }
        }
        
        
        private void onInterstitialLoad(object sender, EventArgs args) {
            // A pending callback means a show request found no ready ad, so the ad is shown as
            // soon as it arrives.
            if(_interstitialClosedDelegate != null) {
                _adInterstitial.Show();
            }
        }
        
        /// <summary>
        /// A failed load still runs the callback so the caller is not left waiting, and the next
        /// load is tried after a pause instead of at once.
        /// </summary>
        private void onInterstitialFailedToLoad(object sender, EventArgs args) {
            Invoke("loadAdInterstitial", 30f);
            if(_interstitialClosedDelegate != null) {
                _interstitialClosedDelegate();
                _interstitialClosedDelegate = null;
            }
        }
        
        public bool isInterstitialLoaded() {
            return _adInterstitial != null && _adInterstitial.IsLoaded();
        }
        
        public void showInterstitialAd() {
            if(_adInterstitial != null && _adInterstitial.IsLoaded() == true) {
                _adInterstitial.Show();
            }
        }
        
        /// <summary>
        /// If initInterstitial has not run yet, the callback stays pending until a later load
        /// either closes or fails.
        /// </summary>
        public void showInterstitialAd(AdmobInterstitialClosedDelegate interstitialClosedDelegate) {
            _interstitialClosedDelegate = interstitialClosedDelegate;
            if(_adInterstitial == null) {
                return;
            }
            if(_adInterstitial.IsLoaded() == true) {
                _adInterstitial.Show();
            }
            else {
                loadAdInterstitial();
            }
        }
    }
