using UnityEngine;
using PELTARO;

/// <summary>
/// Test component for sending sample events, transactions and exceptions to AnalyticsManager.
/// </summary>
public class GATest : MonoBehaviour {
	private float autoLogTimer = -1;
	private float autoLogInterval = 2;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// A negative timer means auto-logging is off. Otherwise it sends one test event every
		// autoLogInterval seconds.
		if(autoLogTimer >= 0){
			autoLogTimer += Time.deltaTime;
			if(autoLogTimer >= autoLogInterval){
				GALog();
				autoLogTimer = 0;
			}
		}
	}
	
	public void GALog(){
		AMDictionary parameters = new AMDictionary();
		parameters.Add("StringTest","This is a string");
		parameters.Add("IntTest",10);
		parameters.Add("DoubleTest",100d);
		PELTARO.AnalyticsManager.instance.LogEventWithData("TestEvent",parameters);
	}
	
	/// <summary>
	/// Switches auto-logging on and off. It restarts from 0, so the first event comes after a full
	/// interval.
	/// </summary>
	public void AutoLog(){
		if(autoLogTimer < 0){
			autoLogTimer = 0;
		}
		else{
			autoLogTimer = -1;
		}
	}
	
	public void GATransactionLog(){
		PELTARO.AnalyticsManager.instance.LogTransaction("transIDTest","affiliation",10d,0.1,20.5,"currencyCodeTest",5.0f);
	}
	
	public void GAExceptionLog(){
		PELTARO.AnalyticsManager.instance.LogException("ExceptionTest",false);
	}
	
	public void StartSession(){
		PELTARO.AnalyticsManager.instance.StartSession();
	}
	
	public void EndSession(){
		PELTARO.AnalyticsManager.instance.EndSession();
	}
}
