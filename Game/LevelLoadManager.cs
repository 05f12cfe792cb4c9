/*
 * Shows a loading screen that waits a set delay, then loads the "Game" scene asynchronously while
 * a ship icon and a percentage label show progress. Update counts the delay and starts ToLoadLevel
 * once, and from then on it eases the ship toward the point given by loadProgress, which the
 * coroutine writes. With addLoad the scene is loaded additively, and this object waits for
 * ConfigHelper to report loaded before it fades out and destroys itself. In test mode no scene
 * loads and progress climbs on its own.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelLoadManager : MonoBehaviour
{
	public bool isLoading;//正在读取关卡
	public float loadProgress;//读取进度
	public int loadCounter;//读取计数器
	public string levelToLoad;//需要读取的关卡名称
	
	public float loadDelayDuration = 2f;//载入前等待的时间，以全面显示背景图
	public float loadDelayTimer;//载入前等待的计时器，
	
	public bool testLoad;//读取速度测试
	public string testLoadLevel;
	public bool test;
	
	public exSpriteFont tProgress;//载入百分比显示
	public exSprite ship;//飞船图标，以数值0-1做横坐标移动，进度条
	public float start;//起点
	public float end;//终点,坐标以start做起点参考
	//对外引用
	public Camera cam;//视图对象，OrthographicSceneFit设置的固定值，不用改变
	
	//假如飞船边的图标在缩放状态下显示不正确，重新将cam从OrthographicSceneFit内弄出来作个别调整~~~
	public GameObject global;//English字样，启动游戏时，将中文，生效-test
	public GameObject chinese;//中文字样，启动游戏时，将中文，失效
	
	public bool addLoad;

	public void Awake(){
		// Awake runs before Start, so the language labels are already set on the first frame.
		global.SetActive(true);
		chinese.SetActive(false);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;//启动时候执行一次，设定屏幕常亮不关闭，屏幕的自动关闭，是硬件设定，而睡眠是系统设定。
	}
	
	public void Start () {
		//计算start和end显示的坐标位置，方便稍后色块划过的设定
		Vector3 tempStart;
		// Viewport x values of -0.1 and 1.3 put the start just left of the screen and the end past
		// its right edge, so the ship crosses the whole view as progress goes from 0 to 1.
		tempStart = Camera.main.ViewportToWorldPoint(new Vector3(-0.1f, 0, Camera.main.nearClipPlane));
		Vector3 tempEnd;
		tempEnd = Camera.main.ViewportToWorldPoint(new Vector3(1.3f, 0, Camera.main.nearClipPlane));
		start = tempStart.x;			
		end = tempEnd.x;				
		
		//重置飞船位置至起始点
		Vector3 shipPosition = ship.transform.position;
		shipPosition.x = start;
		ship.transform.position = shipPosition;
		if(test){
			loadProgress = 0;	
		}

	}
	//每帧更新...
	public void Update () {
		if(!isLoading){
			if(loadDelayTimer > loadDelayDuration){
				// This is set before the coroutine starts so that the branch runs only once; with
				// the default 2 s delay, loading begins on the first frame after the timer passes
				// 2.
				isLoading = true;
				StartCoroutine(ToLoadLevel("Game"));
				Stats.Analytics.LogEvent("LoadGame");
			}
			else{
				loadDelayTimer += Time.deltaTime;
			}
		}
		else{
			if(test){
				// At 0.1 per second, test progress reaches 100% after about 10 seconds.
				loadProgress += 0.1f*Time.deltaTime;
			}
			//Lerp数值插补，在范围从沿个区间移动，0 - start, 1 - end.(需将当前点position的x赋值修改).
			float target;
			target = Mathf.Lerp(start, end, loadProgress);
			
			// Lerp计算出后，赋值飞船位置
			float moveX;
			// Each frame the ship covers a deltaTime*2 share of the remaining gap, which gives an
			// ease-out; at 0.02 s per frame it moves 4% of the distance.
			moveX = ship.transform.position.x +(target-ship.transform.position.x) * Time.deltaTime*2;
			Vector3 shipPosition = ship.transform.position;
			shipPosition.x = moveX;
			ship.transform.position = shipPosition;
			
			//载入进度值
			tProgress.text = loadProgress.ToString("p0");//P%格式返回一个百分比,测试缓冲~~~
		}
	}
	
	public void LoadGame(){
		Application.LoadLevel("Game");
	}
	
	//外部全面改这个load方式：~~
	public IEnumerator ToLoadLevel(string _level) {
		if(test){
			yield break;
		}
		AsyncOperation ao = null;
		if(addLoad)
		{
			ao = Application.LoadLevelAdditiveAsync(_level);
			ao.allowSceneActivation = false;
		}
		else
		{
			ao = Application.LoadLevelAsync(_level);
		}
			
		while(!ao.isDone){
			// Unity stops async progress at 0.9 while activation is held back, so adding 0.1 lets
			// the bar reach 100% and lets the break below end the wait.
			loadProgress = ao.progress+0.1f;
			tProgress.text = loadProgress.ToString("p0");
			loadCounter++;
			if(loadCounter>5){
				loadCounter = 0;
			}
			if(loadProgress >= 1f) {
				break;
			}
			yield return null;
		}
		tProgress.text = "LOADING...";
		if(addLoad)
		{
			ao.allowSceneActivation = true;
			tProgress.text = "LOADING SCENE...";
			// Waits until the new scene's ConfigHelper exists and has finished loading, and only
			// then fades out.
			while(ConfigHelper.Instance() == null)
				yield return null;
			while(!ConfigHelper.Instance().loaded)
				yield return null;
			tProgress.text = "GAME LOADED";
			CameraFade.Instance().FadeTo(this.gameObject, "UnloadCurrent");
		}
		else
		{
			ao.allowSceneActivation = true;
		}
	}
	
	public void UnloadCurrent()
	{
		Destroy(this.gameObject);
	}
	
}
