/// <summary>
/// Fetches the events currently running from a Parse cloud function, keeps an estimate of server
/// time, and keeps per-event reward progress for the payment-tier and daily-claim events. Start
/// launches RequestAvailableActivities, which decodes each result into an ActivityInfo, waits for
/// UpdateCurServerTime, then runs UpdateActivityInfo to parse payment tiers into
/// ActAddUpPaymentInfo and seed missing claim flags in the matching ActivityData records.
/// ActivityData holds that progress as a JSON string, so edits go through GetData and SetData. Both
/// coroutines share the error field, where an empty string means success, and Update counts whole
/// seconds so GetNowTime can estimate server time between fetches.
/// </summary>
[System.Serializable]
public class ActAddUpPaymentInfo {
	
	/// <summary>
	/// IfNotGetReward treats a tier as reached only when the payment total is strictly greater than
	/// this value.
	/// </summary>
	public int targetPayment;
	public string item1;
	public int item1Num;
	public string item2;
	public int item2Num;
	public ActAddUpPaymentInfo ()
	{
		targetPayment = 0;
		item1 = string.Empty;
		item1Num = 0;
		item2 = string.Empty;
		item2Num = 0;
	}
}
[System.Serializable]
public class ActivityData {
	
	public string id;
	
	public int type;
	
	/// <summary>
	/// JSON text of the progress table; changes made to the table that GetData returns are kept
	/// only after it is passed back through SetData.
	/// </summary>
	public string hash;
	
	public ActivityData ()
	{
		id = string.Empty;
		// ActivityType.Invalid marks an entry whose type has not been set.
		type = (int)ActivityType.Invalid;
		hash = string.Empty;
	}
	
	public ActivityData (ActivityData _data)
	{
		id = _data.id;
		type = _data.type;
		hash = _data.hash;
	}
	/// <summary>
	/// Decodes a fresh table on each call and falls back to an empty one when hash is not a JSON
	/// object.
	/// </summary>
	public virtual System.Collections.Hashtable GetData ()
	{
		System.Collections.Hashtable data = UniParseJSON.JSONHelper.JsonDecode (hash) as System.Collections.Hashtable;
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (data, null)) {
			data = new System.Collections.Hashtable ();
		}
		return data;
	}
	
	public virtual void SetData (System.Collections.Hashtable _hash)
	{
		hash = UniParseJSON.JSONHelper.JsonEncode (_hash);
	}
}
[System.Serializable]
public class ActivityInfo {
	
	public string id;
	
	public System.DateTime startTime;
	
	public System.DateTime endTime;
	
	public ActivityType type;
	
	public string title;
	
	public string description;
	
	/// <summary>
	/// JSON object text; GetContent decodes it on each call and returns null when it is not an
	/// object.
	/// </summary>
	public string content;
	
	public ActivityInfo ()
	{
		id = string.Empty;
		startTime = default(System.DateTime);
		endTime = default(System.DateTime);
		type = ActivityType.Invalid;
		title = string.Empty;
		description = string.Empty;
		content = string.Empty;
	}
	public virtual System.Collections.Hashtable GetContent ()
	{
		return UniParseJSON.JSONHelper.JsonDecode (content) as System.Collections.Hashtable;
	}
}
[System.Serializable]
public class ActivityManager : UnityEngine.MonoBehaviour {
	
	[System.NonSerialized]
	private static ActivityManager instance;
	
	/// <summary>
	/// Activities from the last request, sorted by ascending type value once server time has been
	/// fetched.
	/// </summary>
	private System.Collections.Generic.List<ActivityInfo> infos;
	
	/// <summary>
	/// Per-activity progress records, replaced by LoadActivityData and extended by
	/// GetActivityDataByIDAndType.
	/// </summary>
	private System.Collections.Generic.List<ActivityData> actDataList;
	
	private System.Collections.Generic.List<ActAddUpPaymentInfo> actAddUpPaymentInfos;
	
	private System.DateTime curServerTime;
	
	private string error;
	
	private string status;
	
	private bool requestIsDone;
	
	private bool updateCurServerTimeIsDone;
	
	private float tickCount;
	
	/// <summary>
	/// Whole seconds counted by Update since curServerTime was last set from the server.
	/// </summary>
	private System.TimeSpan actTimePassedAfterUpdate;
	/// <summary>
	/// Number of payment tiers read from content, as addupPayment_01 to addupPayment_04.
	/// </summary>
	private int ADD_UP_PAYMENT_NUM = 4;
	/// <summary>
	/// Number of daily claim flags, day1 to day7.
	/// </summary>
	private int FINANCIAL_PLAN_NUM = 7;
	/// <summary>
	/// Finds the first ActivityManager in the scene on first use and caches it; returns null when
	/// the scene has none.
	/// </summary>
	public static ActivityManager Instance ()
	{
		if (instance == null) {
			instance = UnityEngine.Object.FindObjectOfType (typeof(ActivityManager)) as ActivityManager;
		}
		return instance;
	}
	public virtual System.Collections.Generic.List<ActivityInfo> GetInfos ()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (infos, null)) {
			infos = new System.Collections.Generic.List<ActivityInfo> ();
		}
		return infos;
	}
	public virtual System.Collections.Generic.List<ActivityData> GetData ()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (actDataList, null)) {
			actDataList = new System.Collections.Generic.List<ActivityData> ();
		}
		return actDataList;
	}
	public virtual System.DateTime GetCurServerTime ()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (curServerTime, null)) {
			curServerTime = System.DateTime.Now;
			actTimePassedAfterUpdate = new System.TimeSpan (0, 0, 0, 0);
		}
		return curServerTime;
	}
	public virtual System.DateTime GetNowTime ()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (curServerTime, null)) {
			curServerTime = default(System.DateTime);
			actTimePassedAfterUpdate = new System.TimeSpan (0, 0, 0, 0);
		}
		// Server time from the last fetch plus the seconds Update has counted since then.
		return curServerTime + actTimePassedAfterUpdate;
	}
	public virtual string GetError ()
	{
		if ((error == null)) {
			error = string.Empty;
		}
		return error;
	}
	public virtual string GetStatus ()
	{
		if ((status == null)) {
			status = string.Empty;
		}
		return status;
	}
	public virtual System.Collections.Generic.List<ActAddUpPaymentInfo> GetActAddUpPaymentInfos ()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (actAddUpPaymentInfos, null)) {
			actAddUpPaymentInfos = new System.Collections.Generic.List<ActAddUpPaymentInfo> ();
		}
		return actAddUpPaymentInfos;
	}
	public virtual bool GetRequestIsDone ()
	{
		return requestIsDone;
	}
	public virtual bool GetUpdateCurServerTimeIsDone ()
	{
		return updateCurServerTimeIsDone;
	}
	public virtual void Start ()
	{
		StartCoroutine_Auto (RequestAvailableActivities ());
	}
	public virtual void Update ()
	{
		tickCount += TimerController.deltaTime;
		// The strict comparison means exactly 1.0 s waits for the next frame; for example 0.6 +
		// 0.7 = 1.3 adds one second and leaves 0.3.
		while (tickCount > 1) {
			tickCount -= 1;
			actTimePassedAfterUpdate += new System.TimeSpan (0, 0, 0, 1);
		}
	}
	public virtual System.Collections.IEnumerator RequestAvailableActivities ()
	{
		requestIsDone = false;
		status = "IsRequestingAvailableActivivties";
		int i = 0;
		ParseClass parseClass = new ParseClass ("/functions/RequestAvailableActivities");
		ParseInstance pi = null;
		string deviceId = PluginManager.Instance ().GetDeviceId ();
		// Sends the device id as the only argument to the cloud function.
		pi = parseClass.RunCloudCode (new Boo.Lang.Hash {
{
																			"deviceId",
																			deviceId}}, null);
		while (!pi.isDone) {
			yield return null;
		}
		if ((pi.error == null)) {
			// The response's result field is itself JSON text for a list, so it is decoded
			// separately below.
			string result = pi.json["result"] as string;
			UnityEngine.Debug.Log (result);
			if ((result != null)) {
				try {
					System.Collections.Generic.List<object> resultList = UniParseJSON.JSONHelper.JsonDecode (result) as System.Collections.Generic.List<object>;
					infos = new System.Collections.Generic.List<ActivityInfo> ();
					// An empty list is reported as ResultIsNull, so no server time is fetched and
					// no progress is seeded.
					if ((resultList.Count == 0)) {
						error = "ResultIsNull";
					} else {
						while ((i < resultList.Count)) {
							System.Collections.Hashtable hash = resultList [i] as System.Collections.Hashtable;
							ActivityInfo activityInfo = new ActivityInfo ();
							activityInfo.id = hash ["Id"] as string;
							activityInfo.type = (ActivityType)hash ["Type"];
							activityInfo.title = hash ["Title"] as string;
							activityInfo.description = hash ["Description"] as string;
							// StartTime and EndTime are objects whose iso field holds the text
							// that DateTime.Parse reads.
							activityInfo.startTime = System.DateTime.Parse (((hash ["StartTime"] as System.Collections.Hashtable)) ["iso"] as string);
							activityInfo.endTime = System.DateTime.Parse (((hash ["EndTime"] as System.Collections.Hashtable)) ["iso"] as string);
							activityInfo.content = hash ["Content"] as string;
							UnityEngine.Debug.Log ("activityInfo.content: " + activityInfo.content);
							infos.Add (activityInfo);
							i += 1;
						}
						error = string.Empty;
					}
				} catch (System.Exception e) {
					// A missing key or a value of the wrong type in any element ends up here and
					// discards every element parsed so far.
					infos = new System.Collections.Generic.List<ActivityInfo> ();
					UnityEngine.Debug.LogWarning (e);
					error = "JsonDecodeFailed";
					UnityEngine.Debug.Log ("JsonDecodeFailed return");
				}

			} else {
				error = "ResultIsNull";
			}
		} else {
			error = pi.error;
		}
		// Server time is fetched only after a clean parse, and this loop waits on the flag that
		// UpdateCurServerTime sets at its end.
		if ((error == string.Empty)) {
			StartCoroutine_Auto (UpdateCurServerTime ());
			while (!updateCurServerTimeIsDone) {
				yield return null;
			}
		}
		// Checked again because UpdateCurServerTime can set error when its own call or parse
		// fails.
		if ((error == string.Empty)) {
			UpdateActivityInfo ();
		}
		UnityEngine.Debug.Log ("error: " + error);
		// Set on every path, so pollers always see completion; GetError tells them whether it
		// succeeded.
		requestIsDone = true;
		status = "RequestAvailableActivitiesDone";
	}
	public virtual void LoadActivityData (ActivityData[] _data)
	{
		int i = 0;
		// The list is replaced before the empty check, so null or empty input leaves an empty
		// list, and each record is copied so later edits leave the caller's objects alone.
		actDataList = new System.Collections.Generic.List<ActivityData> ();
		if (_data == null || (_data.Length == 0)) {
			return;
		}
		i = 0;
		while ((i < _data.Length)) {
			actDataList.Add (new ActivityData (_data [i]));
			i += 1;
		}
	}
	public virtual System.Collections.IEnumerator UpdateCurServerTime ()
	{
		ParseClass parseClass = new ParseClass ("/functions/GetDateTime");
		ParseInstance pi;
		pi = parseClass.RunCloudCode (new System.Collections.Hashtable (), null);
		// StartCoroutine runs this body up to its first yield straight away, so the flag is
		// already false when the caller's wait loop first checks it, even if an earlier fetch had
		// left it true.
		updateCurServerTimeIsDone = false;
		while (!pi.isDone) {
			yield return null;
		}
		if ((pi.error == null)) {
			string result = pi.json["result"] as string;
			if ((result != null)) {
				try {
					curServerTime = System.DateTime.Parse (result);
					// Restarts the seconds counter so GetNowTime counts from the fresh server
					// time.
					actTimePassedAfterUpdate = new System.TimeSpan (0, 0, 0, 0);
				} catch (System.Exception e) {
					UnityEngine.Debug.LogWarning (e);
					error = "ServerTimeJsonDecodeFailed";
					UnityEngine.Debug.Log ("ServerTimeJsonDecodeFailed");
				}

			} else {
				error = "ResultIsNull";
				UnityEngine.Debug.Log ("ServerTimeResultIsNull");
			}

		} else {
			error = pi.error;
		}
		updateCurServerTimeIsDone = true;
	}
	/// <summary>
	/// Returns the first match in list order, or null when no request has filled the list.
	/// </summary>
	public virtual ActivityInfo GetActivityInfoByType (ActivityType _type)
	{
		int i = 0;
		i = 0;
		// GetInfos creates an empty list when none exists, so the infos index below is safe.
		while ((i < GetInfos ().Count)) {
			if ((infos [i].type == _type)) {
				return infos [i];
			}
			i += 1;
		}
		return null;
	}
	/// <summary>
	/// Needs actDataList to exist already; when no record matches both id and type, it appends a
	/// new blank one, so repeated calls return the same instance.
	/// </summary>
	public virtual ActivityData GetActivityDataByIDAndType (string _id, ActivityType _type)
	{
		int i = 0;
		ActivityData data = null;
		for (i = 0; i < actDataList.Count; i++) {
			data = actDataList [i];
			if (((data.id == _id) && (data.type == (int)_type))) {
				return data;
			}
		}
		data = new ActivityData ();
		data.id = _id;
		data.type = (int)_type;
		actDataList.Add (data);
		return data;
	}
	public virtual void UpdateActivityInfo ()
	{
		int i = 0;
		ActivityInfo actInfo = null;
		System.Collections.Hashtable content = null;
		ActivityData data = null;
		string payString = null;
		System.Collections.Hashtable hash = null;
		string dayString = null;
		// Sorts by ascending integer type; records of equal type compare as 0.
		infos.Sort (delegate (ActivityInfo x, ActivityInfo y) {
			if (((int)x.type <= (int)y.type)) {
				return (x.type != y.type) ? -1 : 0;
			}
			return 1;
		});
		actInfo = GetActivityInfoByType (ActivityType.AddUpPayment);
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator (actInfo, null)) {
			try {
				actAddUpPaymentInfos = new System.Collections.Generic.List<ActAddUpPaymentInfo> ();
				i = 0;
				while ((i < ADD_UP_PAYMENT_NUM)) {
					ActAddUpPaymentInfo aInfo = new ActAddUpPaymentInfo ();
					// For i from 0 to 3 this builds addupPayment_01 to addupPayment_04.
					payString = ("addupPayment_0" + (i + 1).ToString ());
					content = actInfo.GetContent () [payString] as System.Collections.Hashtable;
					// A missing tier or key throws into the catch, which keeps any tiers already
					// added and sets error.
					aInfo.targetPayment = Boo.Lang.Runtime.RuntimeServices.UnboxInt32 (content ["pay"]);
					aInfo.item1 = content ["item_01"] as string;
					aInfo.item1Num = Boo.Lang.Runtime.RuntimeServices.UnboxInt32 (content ["num_01"]);
					aInfo.item2 = content ["item_02"] as string;
					aInfo.item2Num = Boo.Lang.Runtime.RuntimeServices.UnboxInt32 (content ["num_02"]);
					actAddUpPaymentInfos.Add (aInfo);
					i += 1;
				}
			} catch (System.Exception e) {
				UnityEngine.Debug.LogWarning (e);
				error = "Update ActAddUpPaymentInfo Failed";
				UnityEngine.Debug.Log ("Update ActAddUpPaymentInfo Failed");
			}
			// Runs even if tier parsing failed. Flags pay1 to pay4 are set to NotGot only when
			// absent, so values already stored survive.
			data = GetActivityDataByIDAndType (actInfo.id, ActivityType.AddUpPayment);
			hash = data.GetData ();
			i = 0;
			while ((i < ADD_UP_PAYMENT_NUM)) {
				payString = ("pay" + (i + 1).ToString ());
				if (!hash.Contains (payString)) {
					hash [payString] = "NotGot";
				}
				i += 1;
			}
			data.SetData (hash);
		}
		actInfo = GetActivityInfoByType (ActivityType.FinancialPlan);
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator (actInfo, null)) {
			data = GetActivityDataByIDAndType (actInfo.id, ActivityType.FinancialPlan);
			hash = data.GetData ();
			if (!hash.Contains ("bought")) {
				hash ["bought"] = false;
			}
			if (!hash.Contains ("boughtTime")) {
				// Stored as text; IfNotGetReward reads it back with DateTime.Parse.
				hash ["boughtTime"] = default(System.DateTime).ToString ();
			}
			i = 0;
			while ((i < FINANCIAL_PLAN_NUM)) {
				dayString = ("day" + (i + 1).ToString ());
				if (!hash.Contains (dayString)) {
					hash [dayString] = "NotGot";
				}
				i += 1;
			}
			data.SetData (hash);
		}
	}
	public virtual bool IsDoubleExperience ()
	{
		System.DateTime dateNow = GetNowTime ();
		ActivityInfo actInfo = null;
		actInfo = GetActivityInfoByType (ActivityType.DoubleExperience);
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator (actInfo, null)) {
			// Both ends are inclusive and the comparison uses the estimated time from GetNowTime.
			return (((dateNow >= actInfo.startTime)) && ((dateNow <= actInfo.endTime)));
		}
		return false;
	}
	public virtual int GetNotReadActivityNum ()
	{
		int i = 0;
		int notReadNum = 0;
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (infos, null) || (infos.Count == 0)) {
			return 0;
		}
		i = 0;
		while ((i < infos.Count)) {
			// The PlayerPrefs key is the activity id; a stored 1 marks it read, and a missing key
			// reads as 0, which counts as unread.
			if (UnityEngine.PlayerPrefs.GetInt (infos [i].id, 0) != 1) {
				notReadNum += 1;
			}
			i += 1;
		}
		return notReadNum;
	}
	public virtual bool IfNotGetReward ()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator (infos, null) || (infos.Count == 0)) {
			return false;
		}
		ActivityInfo info = GetActivityInfoByType (ActivityType.AddUpPayment);
		ActivityData data;
		System.Collections.Hashtable hash;
		int i;
		string typeString = null;
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator (info, null)) {
			data = GetActivityDataByIDAndType (info.id, ActivityType.AddUpPayment);
			hash = data.GetData ();
			i = (int)0;
			// Loops over the tiers that UpdateActivityInfo parsed, pairing tier i with flag
			// pay(i+1).
			while ((i < actAddUpPaymentInfos.Count)) {
				typeString = ("pay" + (i + 1).ToString ());
				// A tier is claimable when its flag is still NotGot and the payment total inside
				// the activity's time window is strictly above the target, so reaching exactly the
				// target does not count.
				if ((Boo.Lang.Runtime.RuntimeServices.EqualityOperator (hash [typeString], "NotGot") && (ShopManager.Instance ().GetAddUpPaymentInSomeTime (info.startTime, info.endTime) > actAddUpPaymentInfos [i].targetPayment))) {
					return true;
				}
				i += 1;
			}
		}
		info = GetActivityInfoByType (ActivityType.FinancialPlan);
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator (info, null)) {
			data = GetActivityDataByIDAndType (info.id, ActivityType.FinancialPlan);
			hash = data.GetData ();
			System.DateTime boughtDate = default(System.DateTime);
			bool bought = Boo.Lang.Runtime.RuntimeServices.UnboxBoolean (hash ["bought"]);
			int day = (int)0;
			string payString = null;
			if (bought) {
				boughtDate = System.DateTime.Parse (hash ["boughtTime"] as string);
				// Whole calendar days between the purchase date and the date of the last fetched
				// server time, without the counted seconds; for example, bought on the 3rd and now
				// the 5th gives 2, which checks day3.
				day = (GetCurServerTime ().Date - boughtDate.Date).Days;
				// Only the first seven days, day1 to day7, have claim flags.
				if ((day < 7)) {
					typeString = ("day" + (day + 1).ToString ());
					payString = hash [typeString] as string;
					if ((payString == "NotGot")) {
						return true;
					}
				}
			}
		}
		return false;
	}
}
