/*
 * Gathers the game's analytics and ad calls behind one persistent component, forwarding to Umeng
 * and to PELTARO.AnalyticsManager. Awake sets the channel and the static DEBUG flag, starts Umeng
 * with that channel and opens a PELTARO session; Start then records user data and sends
 * GameLoaded. Pausing closes the PELTARO session, resuming reopens it, and quitting closes it. The
 * static event helpers build string dictionaries for Umeng; of them, only LogEvent(string) also
 * reaches PELTARO.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Stats;
using Umeng;

namespace Stats
{
	/// <summary>
	/// Scene component that forwards game events to Umeng and to the PELTARO AnalyticsManager, and
	/// gates ad display per location. Most calls are static, so they work without a reference to
	/// the object.
	/// </summary>
	public class Analytics : MonoBehaviour
	{
		public string flurryAPIKey;
		public bool flurryInitAds;
		public bool flurryEnableTestAds;
		public GameObject googleAnalyticsGO;
		public List<CBLocation> locationsToCache;
		/// <summary>
		/// Static copy of enableDebug taken in Awake; static helpers check it before writing Debug
		/// logs.
		/// </summary>
		public static bool DEBUG;
		private bool flurrySessionStarted;
		public string mixpanelToken;
		private bool countlySessionStarted;
		private bool analyticsInit;
		private static int parseInstanceCreateRequest;
		private static int parseInstanceDeleteRequest;
		private static int parseInstanceUpdateRequest;
		private static int parseClassGetRequest;
		private static int parseClassListRequest;
		private bool talkingDataSessionStarted;
		public string channel;
		/// <summary>
		/// Static switch checked first by ShowAds, ShowAdBanner and HideAdBanner; while it is
		/// false, ShowAds returns false without counting the request.
		/// </summary>
		public static bool adsOn;
		public string bundleVersion;
		public DataEyeAnalytics dataEyeAnalytics;
		public string flurryAPIKey_IOS = "YOUR_FLURRY_API_KEY";
		public bool enableDebug = true;

		private static Analytics instance = null;

		public static event Action<string> AdMobShowInterstialEvent;

		/// <summary>
		/// Finds and caches the first Analytics in the scene on first use; returns null when there
		/// is none, which ShowAds checks.
		/// </summary>
		public static Analytics Instance(){
			if(instance == null){
				instance = (Analytics)FindObjectOfType(typeof(Analytics));
			}
			return instance;
		}

		void HandleLog(string _logString, string _stackTrace, LogType _type){
		}

		public void SetChannel(){
			channel = "cnsms";
			channel = "cmsms";
		}

		public string GetChannel(){
			return channel;
		}

		void Awake(){
			DontDestroyOnLoad(gameObject);
			Application.RegisterLogCallback(HandleLog);
			// channel must be set before InitUmeng, which passes it to Umeng.
			SetChannel();
			if(enableDebug){
				DEBUG = true;
			}else{
				DEBUG = false;
			}
			InitUmeng();
			// OnApplicationPause ends and restarts this session, and OnApplicationQuit ends it.
			PELTARO.AnalyticsManager.instance.StartSession();
			// Until this is set, OnApplicationPause does nothing.
			analyticsInit = true;
		}

		/// <summary>
		/// Runs after Awake, so Umeng and the PELTARO session already exist when user data and the
		/// GameLoaded event are sent.
		/// </summary>
		void Start(){
			// Gives PELTARO records created from here on the device id as userId and bundleVersion
			// as version.
			PELTARO.AnalyticsManager.instance.LogUserData(0, string.Empty, GetDeviceId(), bundleVersion);
			PaySDK.InitCMSDK();
			LogEvent("GameLoaded");
		}

		string GetDeviceId(){
			return SystemInfo.deviceUniqueIdentifier.ToString();
		}

		/// <summary>
		/// Takes one character after removing "iPhone OS ", so "iPhone OS 9.3" gives 9; a non-digit
		/// gives 0, since TryParse sets the out value to 0 on failure, and an empty remainder makes
		/// Substring throw.
		/// </summary>
		float iOSVersion(){
			float osVersion = -1f;
			string versionText = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			float.TryParse(versionText.Substring(0, 1), out osVersion);
			return osVersion;
		}

		public void onStartGame(){
			if(DEBUG){
				Debug.Log("ANALYTICS : OnStartGame() : Pause Server Uploads here");
			}
		}

		public void onQuitGame(){
			if(DEBUG){
				Debug.Log("ANALYTICS : OnQuitGame() : Resume Server Uploads here");
			}
		}

		public static void ShowAdBanner(){
			if(!adsOn){
				return;
			}
		}

		public static void HideAdBanner(){
			if(!adsOn){
				return;
			}
		}

		/// <summary>
		/// showTimes counts requests per location, and an ad is allowed on every showRate-th
		/// request after the first: with showRate 3, counts 0 to 6 give false, false, false, true,
		/// false, false, true. A showRate of 0 makes the modulo throw once showTimes is above 0.
		/// </summary>
		public static bool ShowAds(ECBLocation _location){
			DebugMgr.Log("adson: " + adsOn.ToString());
			if(!adsOn){
				return false;
			}
			if(Instance() == null){
				return false;
			}
			// The enum's numeric value indexes the inspector list, so list order must follow
			// ECBLocation.
			CBLocation location = Instance().locationsToCache[(int)_location];
			bool show = false;
			if(location.showTimes > 0 && location.showTimes % location.showRate == 0){
				if(DEBUG){
					Debug.Log("Show Ads");
				}
				show = true;
			}
			DebugMgr.Log(string.Format("show:{0}/{1}", location.showTimes, location.showRate));
			location.showTimes++;
			DebugMgr.Log("showAds: " + show.ToString());
			if(!show){
				return false;
			}
			return true;
		}

		void InitUmeng(){
			string appKey = "YOUR_UMENG_APP_KEY";
			Umeng.Analytics.StartWithAppKeyAndChannelId(appKey, channel);
			Umeng.Analytics.UpdateOnlineConfig();
		}

		void StartFlurrySession(){
		}

		void EndFlurrySession(){
		}

		/// <summary>
		/// Pausing ends the PELTARO session and resuming starts a new one, once Awake has set
		/// analyticsInit.
		/// </summary>
		void OnApplicationPause(bool paused){
			if(DEBUG){
				Debug.Log("**** ANALYTICS : OnApplicationPause() : PAUSED = " + paused.ToString());
			}
			if(!analyticsInit){
				if(DEBUG){
					Debug.Log("**** ANALYTICS : OnApplicationPause() : NOT INITIALISED - NO ACTION TAKEN");
				}
				return;
			}
			if(paused){
				EndFlurrySession();
				EndCountlySession();
				EndTalkingDataSession();
				PELTARO.AnalyticsManager.instance.EndSession();
			}else{
				StartFlurrySession();
				StartCountlySession();
				StartTalkingDataSession();
				PELTARO.AnalyticsManager.instance.StartSession();
			}
		}

		void StartTalkingDataSession(){
		}

		void EndTalkingDataSession(){
		}

		void EndCountlySession(){
		}

		void StartCountlySession(){
		}

		void OnApplicationQuit(){
			EndFlurrySession();
			EndCountlySession();
			EndTalkingDataSession();
			PELTARO.AnalyticsManager.instance.EndSession();
		}

		public static void LogError(string errorId, string message, string errorClass){
			if(DEBUG){
				Debug.Log("Flurry LogError " + message);
			}
		}

		public static void SetUserLevel(string level){
			Umeng.GA.SetUserLevel(level);
		}

		public static void StartLevel(string _level){
			if(DEBUG){
				Debug.Log("start level " + _level);
			}
			Umeng.GA.StartLevel(_level);
			Dictionary<string,string> dic = new Dictionary<string, string>();
			dic.Add("LevelName", _level);
			Umeng.Analytics.Event("StartLevel", dic, 1);
		}

		public static void FinishLevel(string _level){
			if(DEBUG){
				Debug.Log("finish level " + _level);
			}
			Umeng.GA.FinishLevel(_level);
			Dictionary<string,string> dic = new Dictionary<string, string>();
			dic.Add("LevelName", _level);
			Umeng.Analytics.Event("FinishLevel", dic, 1);
		}

		public static void FailLevel(string _level){
			Umeng.GA.FailLevel(_level);
			Dictionary<string,string> dic = new Dictionary<string, string>();
			dic.Add("LevelName", _level);
			Umeng.Analytics.Event("FailLevel", dic, 1);
		}

		public static void BuyItem(string _item, int _amount, double _price){
			Umeng.GA.Buy(_item, _amount, _price);
		}

		public static void UseItem(string _item, int _amount, double _price){
			Umeng.GA.Use(_item, _amount, _price);
		}

		/// <summary>
		/// The carrier decides the payment source that Umeng receives.
		/// </summary>
		public static void iap(double _cash, int _source, double _coins){
			// Carrier codes 5, 6 and 7 replace the caller's _source; on any other carrier the
			// given _source is cast to PaySource unchanged.
			int mobileType = SmsBillingAndroid.GetMobileType();
			if(mobileType == (int)MobileType.China_Unicom){
				_source = 5;
			}else if(mobileType == (int)MobileType.China_Telecom){
				_source = 6;
			}else if(mobileType == (int)MobileType.China_Mobile){
				_source = 7;
			}
			Umeng.GA.Pay(_cash, (Umeng.GA.PaySource)_source, _coins);
		}

		/// <summary>
		/// Same carrier mapping as the other iap overload, for a purchase of a named item.
		/// </summary>
		public static void iap(double _cash, int _source, string _item, int _amount, double _price){
			int mobileType = SmsBillingAndroid.GetMobileType();
			if(mobileType == (int)MobileType.China_Unicom){
				_source = 5;
			}else if(mobileType == (int)MobileType.China_Telecom){
				_source = 6;
			}else if(mobileType == (int)MobileType.China_Mobile){
				_source = 7;
			}
			Umeng.GA.Pay(_cash, (Umeng.GA.PaySource)_source, _item, _amount, _price);
		}

		public static void Bonus(double _coin, int _source){
			Umeng.GA.Bonus(_coin, Umeng.GA.BonusSource.Source2);
		}

		/// <summary>
		/// Averages the catConfig values with integer division, e.g. 3, 4 and 6 give 13 / 3 = 4,
		/// and keeps the last shipConfig value; an empty catConfig leaves the average at 0.
		/// </summary>
		public static void LogLevelFinished(LevelRecord _record){
			long total = 0;
			long count = 0;
			long average = 0;
			int shipLevel = 0;
			foreach(DictionaryEntry entry in _record.catConfig){
				count++;
				total += Convert.ToInt32(entry.Value);
			}
			if(count > 0){
				average = total / count;
			}
			foreach(DictionaryEntry entry in _record.shipConfig){
				shipLevel = Convert.ToInt32(entry.Value);
			}
		}

		public static void LogPlayerLevelUp(int _level){
		}

		public static void LogUnlockCat(string _cat){
		}

		public static void LogCatLevelUp(string _cat, int _level){
		}

		public static void LogUnlockShip(int _shipID){
		}

		public static void LogShipLevelUp(int _id, int _level){
		}

		/// <summary>
		/// The float price becomes the Umeng count after truncation, so 5.99 counts as 5; the
		/// currency code is not sent.
		/// </summary>
		public static void LogPurchaseSuccess(string _productName, float _price, string _priceCurrencyCode){
			LogEventCount("SpendMoney", _price, "Item", _productName);
		}

		public static void LogErrorEvent(string _logString, string _stackTrace, LogType _type){
		}

		/// <summary>
		/// The only helper that sends to both Umeng and PELTARO.
		/// </summary>
		public static void LogEvent(string _eventName){
			DebugMgr.Log("Analytics LogEvent: " + _eventName);
			Umeng.Analytics.Event(_eventName);
			PELTARO.AnalyticsManager.instance.LogEvent(_eventName);
		}

		/// <summary>
		/// Puts a value into a bucket of width _range. For value 37 and range 10, 37/10 = 3.7
		/// is floored to 3, giving "30~40". A _range of 0 makes the division infinite or NaN and
		/// the conversion throws.
		/// </summary>
		public static string GetDataRange(double _value, int _range){
			int start = Convert.ToInt32(Math.Floor(_value / _range));
			start *= _range;
			int end = start + _range;
			return string.Format("{0}~{1}", start, end);
		}

		public static void LogEvent(string _eventName, Dictionary<string,object> _params, int value){
			LogUmengEvent(_eventName, _params, value);
		}

		public static void LogEvent(string _eventName, Dictionary<string,object> _params){
			if(DEBUG){
				Debug.Log("**** ANALYTICS  : LOG EVENT With Params **** : " + _eventName);
			}
			// _params must not be null, or this foreach throws.
			foreach(KeyValuePair<string,object> pair in _params){
				if(DEBUG){
					Debug.Log("KEY = " + pair.Key + ":VALUE = " + pair.Value);
				}
			}
			LogUmengEvent(_eventName, _params);
		}

		static void PostCountlyEvent(string _eventName){
		}

		static void PostCountlyEvent(string _eventName, Dictionary<string,object> _params){
		}

		/// <summary>
		/// Values are flattened with ToString, which throws on a null value; keys can't collide
		/// since the source is already a dictionary.
		/// </summary>
		static void LogUmengEvent(string _eventName, Dictionary<string,object> _params, int value){
			Dictionary<string,string> dic = new Dictionary<string, string>();
			foreach(KeyValuePair<string,object> pair in _params){
				dic.Add(pair.Key.ToString(), pair.Value.ToString());
			}
			Umeng.Analytics.Event(_eventName, dic, value);
		}

		/// <summary>
		/// Same flattening as the overload above, without a count.
		/// </summary>
		static void LogUmengEvent(string _eventName, Dictionary<string,object> _params){
			Dictionary<string,string> dic = new Dictionary<string, string>();
			foreach(KeyValuePair<string,object> pair in _params){
				dic.Add(pair.Key.ToString(), pair.Value.ToString());
			}
			Umeng.Analytics.Event(_eventName, dic);
		}

		static void LogFlurryEvent(string _eventName, Dictionary<string,object> _params){
		}

		/// <summary>
		/// args alternate key and value: LogEventCount("SpendMoney", 4.99f, "Item", "Coins") sends
		/// {"Item":"Coins"} with count 4. An odd count drops the event, logging a warning only when
		/// DEBUG is on, and a repeated key makes Dictionary.Add throw.
		/// </summary>
		public static void LogEventCount(string name, float value, params object[] args){
			if(args.Length % 2 != 0){
				if(DEBUG){
					Debug.LogWarning("The number of arguments is an odd number. The arguments are key-value pairs so the number of arguments should be even. NAME : " + name);
				}
			}else{
				Dictionary<string,object> dic = new Dictionary<string, object>();
				for(int i = 0; i < args.Length; i += 2){
					dic.Add(args[i].ToString(), args[i + 1]);
				}
				LogEvent(name, dic, (int)value);
			}
		}

		/// <summary>
		/// Same pairing as LogEventCount but with no count; the dictionary overload it calls sends
		/// to Umeng only.
		/// </summary>
		public static void LogEvent(string name, params object[] args){
			if(args.Length % 2 != 0){
				if(DEBUG){
					Debug.LogWarning("The number of arguments is an odd number. The arguments are key-value pairs so the number of arguments should be even. NAME : " + name);
				}
			}else{
				Dictionary<string,object> dic = new Dictionary<string, object>();
				for(int i = 0; i < args.Length; i += 2){
					dic.Add(args[i].ToString(), args[i + 1]);
				}
				LogEvent(name, dic);
			}
		}

		public void BeforeQuitApp(){
		}
	}
}

public class DataEyeAnalytics : MonoBehaviour
{
    string m_AppID 		= "YOUR_DATAEYE_APP_ID";	// 游戏节点分配的Appid
    string m_ChannelID 	= "1";										// 分发渠道
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

	public void BeforeQuitApp(){
	}
}
public class AudienceNetworkPlugin : MonoBehaviour {
	
	void Start() {
	}

	public void AddTestDevice(string hashedId) {
	}

	public void LoadAd(string placementId) {
	}
	
	/// <summary>
	/// Reports no cached ad for any placement.
	/// </summary>
	public bool IsAdCached(string placementId) {
		return false;
	}
	
	public void ShowAd(string placementId) {
	}
}
