/*
 * Fans each analytics call out to per-SDK private methods found by reflection, and implements one
 * such SDK that queues log records and uploads them one at a time. Awake loads the SDK list from
 * the GAConfig resource, or builds it from GASDKEnum and writes it out, and only then dispatches
 * the Init_ handlers. A public call such as LogEvent becomes DispatchCall("LogEvent_", ...), which
 * invokes the method named prefix plus SDK name for every active listed SDK. The LoggerCISGA
 * handlers wrap events as JSON in PELTARO_Logger records, append them to loglist and mirror it in
 * PlayerPrefs, while Update_LoggerCISGA drains that queue from the front.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Stats;
using PELTARO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PELTARO{
	/// <summary>
	/// Name holds the GASDKEnum member name; GetSDKByName matches on it and DispatchCall appends it
	/// to a prefix to find handler methods.
	/// </summary>
	[System.Serializable]
	public class GASDKInfo{
		public string Name { get; private set; }
		public string DefineSymbol { get; private set;}
		
		public bool IsActive;
		
		/// <summary>
		/// Subclasses pass their own enum member, e.g. GASDKEnum.LoggerCISGA gives Name
		/// "LoggerCISGA" and DefineSymbol "Define_LoggerCISGA"; InitConfigData relies on class and
		/// member sharing that name.
		/// </summary>
		public GASDKInfo (GASDKEnum sdkenum, bool active = true)
		{
			Name = sdkenum.ToString();
			DefineSymbol = "Define_"+Name;
			IsActive = active;
		}
	}
	
	[System.Serializable]
	public class LoggerCISGA : GASDKInfo
	{
		public CloudConfigEnum ServiceName;
		public string key;
		public string id;
		public LoggerCISGA() : base(GASDKEnum.LoggerCISGA)
		{
			
		}
	}
	
	[System.Serializable]
	public class FlurryCISGA : GASDKInfo
	{
		public string AppKey = string.Empty;
		public bool CrashReport;
		public FlurryCISGA () : base(GASDKEnum.FlurryCISGA)
		{
		}
	}
	
	/// <summary>
	/// Handlers must be private instance methods named prefix plus SDK name whose parameters match
	/// the public call's arguments; a missing one is skipped, while a count or type mismatch makes
	/// Invoke throw.
	/// </summary>
	public class AnalyticsManager : SingletonMonoBehaviourClass<AnalyticsManager>
	{

		/// <summary>
		/// Set in Awake by InitGAManager; every lookup treats a null list as having no SDKs.
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public List<GASDKInfo> SDKs;

		[HideInInspector]
		public GameObject GoogleGAObj;
		[HideInInspector]
		public GameObject UniParseObj;

		/// <summary>
		/// Both non-null while an upload runs and both null between uploads; currentLogger is the
		/// queued record being sent.
		/// </summary>
		private ParseInstance uploadInstance = null;
		private PELTARO_LoggerBase currentLogger = null;
		private ParseInstanceCollection acquireCollection = null;
		
		/// <summary>
		/// userId and version come from LogUserData_LoggerCISGA, deviceType from Init_LoggerCISGA;
		/// each new record copies them.
		/// </summary>
		private string userId = string.Empty;
		private string version = string.Empty;
		private string deviceType = " ";
		
		[HideInInspector]
		public static string ConfigPathFile{
			get{
				return "Assets/PELTARO_Support/Resources/GAConfig.txt";
			}
		}
		
		/// <summary>
		/// The config must be in place before Init, since DispatchCall reaches only SDKs present
		/// and active in SDKs.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(this.gameObject);
			InitGAManager();
			Init();
		}
		
		// Use this for initialization
		void Start () 
		{
			
		}
		
		// Update is called once per frame
		void Update () 
		{
			DispatchCall("Update_");
		}
		
		void OnDestroy(){
			Debug.Log("AnalytidsManager is destroied!!");
		}
		
		#region GAConfig
		/// <summary>
		/// A name without "PELTARO." gets it prefixed, so "FlurryCISGA" becomes
		/// "PELTARO.FlurryCISGA". CreateInstance uses the parameterless constructor and returns
		/// null when this assembly has no such type, so that enum member simply gets no entry.
		/// </summary>
		public void AddConfigData(string classname)
		{
			if(!classname.Contains("PELTARO."))
			{
				classname = "PELTARO."+classname;
			}
			var sdk = (GASDKInfo)Assembly.GetExecutingAssembly().CreateInstance(classname);
			if(sdk != null){
				SDKs.Add(sdk);
			}
		}
		
		public void InitConfigData(){
			SDKs = new List<GASDKInfo>();
			for(int i = 0; i<Enum.GetNames(typeof(GASDKEnum)).Length;++i){
				var sdkenum = (GASDKEnum)i;
				var name = sdkenum.ToString();
				
				//generate sdkConfigure
				var classname = "PELTARO."+name;
				AddConfigData(classname);
			}
		}
		
		public void LoadConfigData(){
			var configAsset = Resources.Load<TextAsset>("GAConfig");
			if(configAsset != null){
				var json = configAsset.text;
				
				var settings = new JsonSerializerSettings();
				// TypeNameHandling.All records each entry's concrete class, so entries come back
				// as LoggerCISGA, FlurryCISGA and so on rather than bare GASDKInfo, and the whole
				// list is replaced.
				settings.TypeNameHandling = TypeNameHandling.All;
				
				SDKs = JsonConvert.DeserializeObject<List<GASDKInfo>>(json,settings);
				Debug.Log("+++++++++++Load GAConfig file complete!++++++++++++");
				Resources.UnloadAsset(configAsset);
			}
		}
		
		public void SaveConfigData(){
			var settings = new JsonSerializerSettings();
			settings.TypeNameHandling = TypeNameHandling.All;
			
			var json = JsonConvert.SerializeObject(SDKs,Newtonsoft.Json.Formatting.None,settings);
			
			// In the editor dataPath is the project's Assets folder, so dataPath/.. plus
			// ConfigPathFile lands on the same file that Resources.Load reads.
			StreamWriter file = File.CreateText(Application.dataPath+"/../"+ConfigPathFile);
			file.Write(json);
			file.Flush();
			file.Close();
		}
		
		/// <summary>
		/// Copies the Google GA config.
		/// </summary>
		public void CopyGoogleGAConfig(GASDKInfo info){
		}
		
		public void GenerateUniParseConfig(GASDKInfo info){
		}
		#endregion
		
		/// <summary>
		/// With no GAConfig resource, one entry per GASDKEnum member with a matching class is
		/// created active and saved; otherwise the saved list, with its IsActive flags, is used.
		/// </summary>
		void InitGAManager(){
			var configAsset = Resources.Load<TextAsset>("GAConfig");
			if(configAsset == null){
				InitConfigData();
				SaveConfigData();
			}else{
				LoadConfigData();
				Resources.UnloadAsset(configAsset);
			}
			
			// GetSDKByName returns null when no entry has that name and the cast passes null
			// through; an entry of another class under that name would make the cast throw.
			var googleCISGA = (GoogleCISGA)GetSDKByName("GoogleCISGA");
			
			if(googleCISGA != null && googleCISGA.IsActive){
				CopyGoogleGAConfig(googleCISGA);
			}
			
			GenerateUniParseConfig(GetSDKByName("LoggerCISGA"));
			
		}
		
		GASDKInfo GetSDKByName(string name){
			if(SDKs == null)return null;
			
			foreach(var sdk in SDKs){
				if(sdk.Name == name)return sdk;
			}
			return null;
		}
		
		/// <summary>
		/// For prefix "LogEvent_" and an active LoggerCISGA entry it finds the private
		/// LogEvent_LoggerCISGA and invokes it with args. SDKs are visited in enum order, return
		/// values are discarded, and an exception from one handler arrives wrapped in
		/// TargetInvocationException and stops the SDKs after it for that call.
		/// </summary>
		void DispatchCall(string prefix,params object[] args)
		{
			var names = Enum.GetNames(typeof(GASDKEnum));
			var type = this.GetType();
			foreach(var name in names){
				var sdkInfo = GetSDKByName(name);
				if(sdkInfo == null || !sdkInfo.IsActive)continue;

				var fname = prefix + name;
				var method = type.GetMethod(fname,BindingFlags.NonPublic | BindingFlags.Instance);
				if(method != null){
					method.Invoke(this,args);
				}
			}
		}
		
		#region build in function
		
		GAResultEnum Init(){
			DispatchCall("Init_");
			return GAResultEnum.Ok;
		}
		
		/// <summary>
		/// Starts the session.
		/// </summary>
		public void StartSession(){
			DispatchCall("StartSession_");
		}
		
		/// <summary>
		/// Ends the session.
		/// </summary>
		public void EndSession(){
			DispatchCall("EndSession_");
		}
		
		/// <summary>
		/// Logs the event.
		/// </summary>
		public void LogEvent(string eventName){
			DispatchCall("LogEvent_",eventName);	
		}
		
		/// <summary>
		/// Logs the event with data.
		/// </summary>
		public void LogEventWithData(string eventName,AMDictionary parameters){
			DispatchCall("LogEventWithData_",eventName,parameters);
		}
		
		/// <summary>
		/// Logs the transaction. This method is for log paygrid,This is PELTARO's extension funtion for analytics.
		/// </summary>
		/// <param name="transID">Transaction ID.</param>
		/// <param name="affiliation">Affiliation.</param>
		/// <param name="revenue">Revenue.</param>
		/// <param name="tax">Tax.</param>
		/// <param name="shipping">Shipping.</param>
		/// <param name="currencyCode">Currency code.</param>
		public void LogTransaction(string transID,string affiliation,double revenue,double tax,double shipping,string currencyCode,float paygrid = 0){
			DispatchCall("LogTransaction_",transID,affiliation,revenue,tax,shipping,currencyCode,paygrid);
		}
		
		/// <summary>
		/// Logs the exception.
		/// </summary>
		/// <param name="exceptionDescription">Exception description.</param>
		/// <param name="isFatal">If set to <c>true</c> is fatal.</param>
		public void LogException(string exceptionDescription,bool isFatal){
			DispatchCall("LogException_",exceptionDescription,isFatal);
		}
		
		/// <summary>
		/// Logs the user data.
		/// </summary>
		/// <param name="age">Age.</param>
		/// <param name="gender">Gender.</param>
		/// <param name="userId">User identifier.</param>
		/// <param name="version">Version.</param>
		public void LogUserData(int age,string gender = "",string userId = "",string version = ""){
			DispatchCall("LogUserData_",age,gender,userId,version);
		}
		#endregion
		
		#region userlog
		
		/// <summary>
		/// PlayerPrefs key holding loglist as JSON, so records not yet uploaded outlive the
		/// session.
		/// </summary>
		string cachekey = "PELTARO_Logger_Cache";
		/// <summary>
		/// Queue: Log appends at the end and Update_LoggerCISGA uploads from index 0.
		/// </summary>
		List<PELTARO_LoggerBase> loglist = new List<PELTARO_LoggerBase>();
		
		void LoadLoggerCache(){
			if(PlayerPrefs.HasKey(cachekey)){
				loglist = ReadLoggerCache(PlayerPrefs.GetString(cachekey));
			}
		}
		
		/// <summary>
		/// Reads both a plain array and the {"$values": [...]} wrapper that TypeNameHandling.All
		/// writes. Each "$type" must name a subclass of PELTARO_LoggerBase in this assembly, or the
		/// read throws. The key is removed before ToObject, so the plain serializer does not act on
		/// it.
		/// </summary>
		private static List<PELTARO_LoggerBase> ReadLoggerCache(string json){
			var result = new List<PELTARO_LoggerBase>();
			var root = JToken.Parse(json);
			// TypeNameHandling.All writes a list as an object with $type and $values, so an object
			// root is unwrapped; a root that gives no array yields an empty list.
			var values = root.Type == JTokenType.Object ? root["$values"] : root;
			if(values == null || values.Type != JTokenType.Array){
				return result;
			}
			var serializer = new JsonSerializer();
			foreach(var item in values){
				// Null entries are kept so the list comes back with the same length.
				if(item.Type == JTokenType.Null){
					result.Add(null);
					continue;
				}
				var obj = item as JObject;
				if(obj == null){
					throw new JsonSerializationException("Unexpected log cache entry.");
				}
				var type = typeof(PELTARO_LoggerBase);
				var typeToken = obj["$type"];
				if(typeToken != null){
					type = ResolveLoggerType((string)typeToken);
					if(type == null){
						throw new JsonSerializationException("Unexpected log cache entry type.");
					}
					obj.Remove("$type");
				}
				result.Add((PELTARO_LoggerBase)obj.ToObject(type, serializer));
			}
			return result;
		}
		
		private static Type ResolveLoggerType(string typeName){
			if(typeName == null) return null;
			// Keeps the part before the first comma, which is the full type name in an
			// assembly-qualified name, and accepts it only if a type in PELTARO_LoggerBase's
			// assembly has that FullName and is that class or derives from it.
			var name = typeName.Split(',')[0].Trim();
			foreach(var t in typeof(PELTARO_LoggerBase).Assembly.GetTypes()){
				if(t.FullName == name && typeof(PELTARO_LoggerBase).IsAssignableFrom(t)) return t;
			}
			return null;
		}
		
		/// <summary>
		/// An empty queue deletes the key rather than storing an empty list, so LoadLoggerCache
		/// later finds nothing to read.
		/// </summary>
		void SaveLoggerCache(){
			if(loglist == null || loglist.Count == 0){
				PlayerPrefs.DeleteKey(cachekey);
			}else{
				PlayerPrefs.SetString(cachekey,JsonConvert.SerializeObject(loglist,Newtonsoft.Json.Formatting.None,
				                                                           new JsonSerializerSettings() {
					TypeNameHandling = TypeNameHandling.All
				}));
			}
		}
		
		/// <summary>
		/// Update for LoggerCISGA.
		/// </summary>
		void Update_LoggerCISGA(){
			// One upload at a time: while a request is still running, nothing else happens this
			// frame.
			if(uploadInstance != null && !uploadInstance.isDone)return;
			
			// Once the request reports done, its record leaves the queue and the shortened queue
			// is saved; the next record can start in this same frame.
			if(uploadInstance != null && uploadInstance.isDone){
				if(currentLogger != null){
					loglist.Remove(currentLogger);
					Debug.Log("New log: "+uploadInstance.objectId+" added!");
				}
				uploadInstance = null;
				currentLogger = null;
				SaveLoggerCache();
			}
			
			if(uploadInstance == null && currentLogger == null && loglist.Count > 0){
				// The head stays in loglist while it uploads, so the PlayerPrefs copy still holds
				// it if the app stops mid-upload.
				currentLogger = loglist[0];
				
				var type = currentLogger.GetType();
				
				var name = type.ToString();
				name = name.Replace("PELTARO.",string.Empty);
				
				// The class name is the logger type without the namespace, for example
				// PELTARO_Logger.
				var collection = new ParseClass("/classes/"+name);
				
				// Public instance fields include inherited ones, so a PELTARO_Logger sends userId,
				// version, deviceType, fps, timeStamp and content.
				FieldInfo[] fields = type.GetFields(
				BindingFlags.Public | 
				BindingFlags.Instance);
				
				if(fields != null && fields.Length > 0){
					uploadInstance = collection.New();
					foreach(var field in fields){
						// Floats are sent as numbers and DateTime as text in the
						// yyyy-MM-ddTHH:mm:ss.fffZ pattern, with Z literal and matching the UtcNow
						// the records store; every other field goes as ToString, which throws on a
						// null value.
						if(field.FieldType == typeof(float)){
							uploadInstance.Set(field.Name,(float)field.GetValue(currentLogger));
						}else if(field.FieldType == typeof(DateTime)){
							var dt = (DateTime)field.GetValue(currentLogger);
							uploadInstance.Set(field.Name,dt.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
						}
						else{
							uploadInstance.Set(field.Name,field.GetValue(currentLogger).ToString());
						}
					}
					
					uploadInstance.Create(null);
				}
			}
		}
		
		/// <summary>
		/// Init for LoggerCISGA
		/// </summary>
		/// <returns>Always GAResultEnum.Ok.</returns>
		GAResultEnum Init_LoggerCISGA(){
			// Runs only through Init's dispatch, so only when LoggerCISGA is active; reloading the
			// cached queue here lets Update resume uploads left from an earlier run.
			var loggerCISGA = GetSDKByName("LoggerCISGA");
			if(loggerCISGA != null && loggerCISGA.IsActive){
				//build in unity parse gameobject
				GenerateUniParseConfig(loggerCISGA);
				
			}
			
			deviceType = SystemInfo.deviceModel;
			LoadLoggerCache();
			
			return GAResultEnum.Ok;
		}
		
		/// <summary>
		/// Log for LoggerCISGA
		/// </summary>
		/// <param name="logger">Logger.</param>
		void Log(PELTARO_Logger logger){
			var loggerCISGA = GetSDKByName("LoggerCISGA");
			if(loggerCISGA != null && loggerCISGA.IsActive){
				loglist.Add(logger);
				SaveLoggerCache();
			}
		}
		void Log(string content){
			var loggerCISGA = GetSDKByName("LoggerCISGA");
			if(loggerCISGA != null && loggerCISGA.IsActive){

				var logger = new PELTARO_Logger();
				logger.userId = userId;
				logger.timeStamp = DateTime.UtcNow;
				logger.content = content;
				logger.version = version;
				// fps comes from the last frame time: a deltaTime of 0.02 s gives 50, and a
				// deltaTime of 0 gives float infinity.
				logger.fps = 1/Time.deltaTime;
				logger.deviceType = deviceType;
				
				Log(logger);
			}
		}
		
		/// <summary>
		/// Builds the same record as Log(string) plus paygrid; passing it to Log(PELTARO_Logger)
		/// requires PELTARO_LoggerTransaction to derive from PELTARO_Logger, and the upload goes to
		/// a class named after PELTARO_LoggerTransaction.
		/// </summary>
		void TransactionLog(float paygrid,string content){
			var loggerCISGA = GetSDKByName("LoggerCISGA");
			if(loggerCISGA != null && loggerCISGA.IsActive){

				var loggerTransaction = new PELTARO_LoggerTransaction();
				loggerTransaction.userId = userId;
				loggerTransaction.timeStamp = DateTime.UtcNow;
				loggerTransaction.content = content;
				loggerTransaction.version = version;
				loggerTransaction.fps = 1/Time.deltaTime;
				loggerTransaction.deviceType = deviceType;
				loggerTransaction.paygrid = paygrid;
				Log(loggerTransaction);
			}
		}

		/// <summary>
		/// Starts the session for LoggerCISGA
		/// </summary>
		void StartSession_LoggerCISGA(){
			
		}
		
		/// <summary>
		/// Ends the session for LoggerCISGA.
		/// </summary>
		void EndSession_LoggerCISGA(){
		}
		
		/// <summary>
		/// Logs the event for LoggerCISGA.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		void LogEvent_LoggerCISGA(string eventName){
			LogEventWithData_LoggerCISGA(eventName,null);
		}
		
		/// <summary>
		/// Logs the event with data for LoggerCISGA.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="parameters">Parameters.</param>
		void LogEventWithData_LoggerCISGA(string eventName, AMDictionary parameters){
			var loggerCISGA = GetSDKByName("LoggerCISGA");
			if(loggerCISGA != null && loggerCISGA.IsActive){
				Dictionary<string,object> dic = new Dictionary<string, object>();
				// content becomes JSON such as
				// {"eventName":"TestEvent","parameters":{"StringTest[string]":"This is a
				// string","IntTest[int]":10,"DoubleTest[double]":100.0}}, with AMDictionary's
				// type-tagged keys.
				dic.Add("eventName",eventName);
				if(parameters != null){
					dic.Add("parameters",parameters.GetDicCopy());
				}
				else
				{
					dic.Add ("parameters", null);
				}
				
				Log(JsonConvert.SerializeObject(dic));
			}
		}
		
		/// <summary>
		/// Logs the transaction for LoggerCISGA.
		/// </summary>
		/// <param name="transID">Transaction ID.</param>
		/// <param name="affiliation">Affiliation.</param>
		/// <param name="revenue">Revenue.</param>
		/// <param name="tax">Tax.</param>
		/// <param name="shipping">Shipping.</param>
		/// <param name="currencyCode">Currency code.</param>
		/// <param name="paygrid">escape time begin purchase screen opened and purchase success.</param>
		void LogTransaction_LoggerCISGA(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode, float paygrid = 0){
			var loggerCISGA = GetSDKByName("LoggerCISGA");
			if(loggerCISGA != null && loggerCISGA.IsActive){
				
				AMDictionary parameters = new AMDictionary();
				// Amounts keep their double type, giving keys like "revenue[double]"; paygrid is
				// not in content but in the record's own field.
				parameters.Add("transID",transID);
				parameters.Add("affiliation",affiliation);
				parameters.Add("revenue",revenue);
				parameters.Add("tax",tax);
				parameters.Add("shipping",shipping);
				parameters.Add("currencyCode",currencyCode);
				
				Dictionary<string,object> dic = new Dictionary<string, object>();
				dic.Add("eventName","PELTAROLoggerTransaction");
				dic.Add("parameters",parameters.GetDicCopy());
				TransactionLog(paygrid,JsonConvert.SerializeObject(dic));
			}
		}
		
		/// <summary>
		/// Logs the exception for LoggerCISGA.
		/// </summary>
		/// <param name="exceptionDescription">Exception description.</param>
		/// <param name="isFatal">If set to <c>true</c> is fatal.</param>
		void LogException_LoggerCISGA(string exceptionDescription, bool isFatal){

			var loggerCISGA = GetSDKByName("LoggerCISGA");
			if(loggerCISGA != null && loggerCISGA.IsActive){
				AMDictionary parameters = new AMDictionary();
				parameters.Add("exceptionDescription",exceptionDescription);
				// isFatal is added as text, so it appears as "isFatal[string]" with "True" or
				// "False".
				parameters.Add("isFatal",isFatal.ToString());
				
				Dictionary<string,object> dic = new Dictionary<string, object>();
				dic.Add("eventName","PELTAROLoggerException");
				dic.Add("parameters",parameters.GetDicCopy());
				Log(JsonConvert.SerializeObject(dic));
			}
		}
		
		/// <summary>
		/// Logs the user data for LoggerCISGA.
		/// </summary>
		/// <param name="age">Age.</param>
		/// <param name="gender">Gender.</param>
		/// <param name="userId">User identifier.</param>
		/// <param name="version">Version.</param>
		void LogUserData_LoggerCISGA(int age, string gender = "", string userId = "", string version = ""){
			// Only userId and version are stored, on the fields the parameters shadow; records
			// already queued keep their earlier values.
			this.userId = userId;
			this.version =version;
		}
		#endregion
	}
}
