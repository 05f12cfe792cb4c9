/*
 * Runs one play session from departure to result. It builds the ship and cat configuration for a
 * level, starts play by calling each manager's start method in a fixed order, and handles pause,
 * resume, game over, level finish and the return to the base menus. Departure goes through
 * SlideToPlay, which checks the team and stamina, then a CameraFade slide that reaches
 * GameStarting and GameStart by method name. GameOver, LevelFinish and DailyLevelFinish show
 * results and log analytics; the Restart, GotoBase and GoToCatSlotMenu slides then call
 * GameFinished to reset shared state before moving to a menu. catConfig and shipConfig are the
 * shared state read by HasCat, GetCatLevel, the GetCurShip methods and the level record.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniParseJSON;

[Serializable]
public class GameManager : MonoBehaviour {
	
	// ************************************
	// Fields                             *
	// ************************************
	
	[NonSerialized]
	private static GameManager instance;
	
	public ResultMenu resultMenu;
	public DailyLevelResultMenu dailyLevelResultMenu;
	public PauseMenu pauseMenu;
	public CustomButton puaseBtn;
	private Database data;
	private CameraController cc;
	private PlayerController player;
	private InputManager im;
	private EnemyManager em;
	private ScoreManager sm;
	private WeaponManager wm;
	private AudioManager am;
	private TutorialManager tm;
	public AudioSource bgm;
	public AudioClip gameBGM;
	public AudioClip menuBGM;
	public AudioClip bossBGM;
	public GameObject countDownMenu;
	public BGFade bgFade;
	public MissionPanel missionResultMenu;
	/// <summary>
	/// Maps a WeaponType name to that cat's level; HasCat and GetCatLevel read it, and SlideToPlay
	/// adds any team members that are missing.
	/// </summary>
	public Hashtable catConfig;
	/// <summary>
	/// Maps a ship ID string to the ship level; the shown setup paths each put a single entry in
	/// it, and GetCurShip reads only the first.
	/// </summary>
	public Hashtable shipConfig;
	public StaminaDisplay staminaDisplay;
	public bool isInGamePlay;
	
    /// <summary>
    /// Set in LevelFinish when the level's first mission was not yet clear, and read by the present
    /// checks.
    /// </summary>
    private bool levelFinishedFirstTime;
    /// <summary>
    /// Once true, CheckShowActivityPanel returns false for the rest of this object's lifetime.
    /// </summary>
    private bool activityPanelShown;
    [SerializeField]
    private CatTeam catTeam;
	// ************************************
	// Methods                            *
	// ************************************
	
	public static GameManager Instance(){
		// Lazily found in the scene and cached; returns null when no GameManager exists, and
		// callers such as SetupLevel and SlideToPlay dereference the result directly.
		if( instance == null )
			instance = GameObject.FindObjectOfType(typeof(GameManager)) as GameManager;
		return instance;
	}

	public virtual void Awake() {
		// Caches the other singletons once, so the methods below rely on those managers already
		// existing when this object wakes.
		data = Database.Instance();
		cc = CameraController.Instance();
		player = PlayerController.Instance();
		im = InputManager.Instance();
		em = EnemyManager.Instance();
		sm = ScoreManager.Instance();
		wm = WeaponManager.Instance();
		am = AudioManager.Instance();
		tm = TutorialManager.Instance();
		isInGamePlay = false;
	}
					
	public virtual void Start () {
		// The on-screen pause button and OnApplicationPause both end in GamePause.
		puaseBtn.releaseFunc = GamePause;
	}	
	
	public virtual void SetupLevel(Level _level){
		string shipInfo = _level.GetShipInfo();
		string catInfo = _level.GetCatInfo();
		
		Hashtable shipConfig;
		// A non-empty string must decode to a JSON object, or the Hashtable cast throws; an empty
		// string falls back to the saved current ship and its level.
		if(shipInfo != string.Empty){
			shipConfig = (Hashtable)JSONHelper.JsonDecode(shipInfo);
		}else{
			shipConfig = new Hashtable();
			shipConfig.Add(data.player.curShip.ToString(), data.GetCurShip().GetLevel());
		}
		SetupShipConfig(shipConfig);
		Hashtable catConfig;
		int i=0;
		
		CatTeam setUpTeam = null;
		// Each key of the decoded object must be a WeaponType member name, or Enum.Parse throws;
		// the team array has exactly one slot per key.
		if(catInfo != string.Empty){
			catConfig = (Hashtable)JSONHelper.JsonDecode(catInfo);
			ShipData ship = data.GetShipByID(GameManager.Instance().GetCurShipID());
			setUpTeam = new CatTeam();
			setUpTeam.weapons = new WeaponType[catConfig.Count];
			i = 0;
			foreach(DictionaryEntry pair in catConfig){
				setUpTeam.weapons[i] = (WeaponType)System.Enum.Parse(typeof(WeaponType), (string)pair.Key);
				i++;
			}
			
			// Fill rest of team with None
			for(;i<setUpTeam.weapons.Length;i++){
				setUpTeam.weapons[i] = WeaponType.None;
			}
		}else{
			// Without level data, the config is built from the saved team: None slots are skipped,
			// a weapon repeated in the team is added once, and each level comes from wm.weapons
			// indexed by the enum's integer value.
			catConfig = new Hashtable();
			setUpTeam = Database.Instance().GetCurTeam();
			for(i=0;i<setUpTeam.weapons.Length;i++){
				if(setUpTeam.weapons[i] != WeaponType.None)
				if(!catConfig.ContainsKey(setUpTeam.weapons[i].ToString()))
					catConfig.Add(setUpTeam.weapons[i].ToString(), wm.weapons[(int)setUpTeam.weapons[i]].GetLevel());
			}
		}
		
		SetupCatConfig(catConfig);
		MissionManager.Instance().LoadMission(_level);
	}
	
	public virtual void SetupShipConfig(Hashtable _shipHash){
		shipConfig = _shipHash;
	}
	
	public virtual void SetupCatConfig(Hashtable _catHash){
		catConfig = _catHash;
	}
	
	public virtual bool HasCat(WeaponType _weapon){
		return catConfig.ContainsKey(_weapon.ToString());
	}
	
	public virtual int GetCatLevel(WeaponType _weapon){
		// Unboxes the stored value, so a weapon missing from catConfig yields null and the cast
		// throws; call HasCat first.
		return (int)catConfig[_weapon.ToString()];
	}
	
	public virtual int GetCurShipID(){
		// Parses the first key only; for example {"100000",0} gives 100000, and an empty table
		// gives 0.
		foreach(DictionaryEntry pair in shipConfig){
			return int.Parse((string)pair.Key);
		}
		return 0;
	}
	
	public virtual DictionaryEntry GetCurShip(){
		DictionaryEntry ret = new DictionaryEntry();
		// An empty table returns a default entry whose Value is null, so GetCurShipLevel's
		// unboxing cast would throw.
		foreach(DictionaryEntry pair in shipConfig){
			return pair;
		}
		return ret;
	}
	
	public virtual int GetCurShipLevel(){
		return (int)GetCurShip().Value;
	}
	
	public virtual CatTeam GetCatTeam()
	{
		return this.catTeam;
	}
	//Startup for Tutorial
	public virtual void TutorialStart(){
		isInGamePlay = true;
		// The tutorial uses a fixed ship ID at level 0 and a two-cat team at level 0, whatever the
		// player owns.
		SetupShipConfig(new Hashtable{{"100000",0}});
		SetupCatConfig(new Hashtable{{WeaponType.MachineGun.ToString(),0},{WeaponType.RepairRobot.ToString(),0}});
		CatTeam setUpTeam = new CatTeam();

		setUpTeam.weapons = new WeaponType[2];
		setUpTeam.weapons[0]=WeaponType.MachineGun;
		setUpTeam.weapons[1]=WeaponType.RepairRobot;

		wm.equippedWeapons.Clear();
		
		int i=0;
        for (i = 0; i < setUpTeam.weapons.Length; i++)
        {
            wm.equippedWeapons.Add(setUpTeam.weapons[i]);
        }
		// Plays the fourth entry of em.levels; the stage, background and day time calls below read
		// the level chosen here.
		em.SetupCurLevel(em.levels[3]);
		
		// All back functions are cleared and the pause button is hidden, so the tutorial adds no
		// pause path.
		im.ClearBackFunction();	
		HidePauseButton();
		
		am.PlaySound(am.depart2);
		
		cc.MoveToMenu(Menu.Game);
		cc.FollowPlayer();		
		
		//Game playing state on
		player.GameStart();
		TutorialManager.Instance().tutorialOn = true;
		MenuSystem.Instance().GameStart();
		im.GameStart();
		wm.GameStart();
		sm.Reset();
		// em.Reset runs before the stage is set from em.GetCurLevel, and em.GameStart runs before
		// the tutorial manager starts.
		em.Reset();
		cc.SetStage(em.GetCurLevel().background);
		em.GameStart();
		tm.TutorialStart();
		
		cc.SetBackground(em.GetCurLevel().background);
		cc.SetDayTime(em.GetCurLevel().dayTime);
		
		// Analytic data
		Stats.Analytics.LogEvent("PlayTutorial");
	}
	
	public virtual void GameStart(){
		isInGamePlay = true;
		
		am.PlaySound(am.depart2);
		
		cc.MoveToMenu(Menu.Game);
		cc.FollowPlayer();
		//Game playing state on
		player.GameStart();
		MenuSystem.Instance().GameStart();
		wm.GameStart();
		im.GameStart();
		// The score is reset and leftover enemies are destroyed before the score's start hook and
		// the enemy manager's start.
		sm.Reset();
		em.DestroyAllEnemies();
		sm.onStartGame();
		cc.SetStage(em.GetCurLevel().background);		
		em.GameStart();
		cc.SetBackground(em.GetCurLevel().background);
		cc.SetDayTime(em.GetCurLevel().dayTime);
		
		// Clearing first leaves GamePause as the only back function, so the back key pauses the
		// run.
		im.ClearBackFunction();	
		ShowPauseButton();
		im.AddBackFunction(GamePause);	

		// OnGameStart runs before the mission reports and Init calls that follow.
		MissionManager.Instance().OnGameStart();

		MissionManager.Instance().ReportShipLevel();

		MissionManager.Instance().ReportNewCat();
		MissionManager.Instance().ReportCatsLevel();	
		
		MissionManager.Instance().ReportNotUseWeapon();
		
		MissionManager.Instance().InitLessEnemyCrash();
		MissionManager.Instance().InitEnemyRun();
		MissionManager.Instance().InitNoFireCanon();
		MissionManager.Instance().InitNoCatDie();

		MissionManager.Instance().ReportSpecificCat();
		MissionManager.Instance().ReportSpecificShip();
		
		// Only Story levels open an analytics level; GameOver and LevelFinish close it with
		// FailLevel or FinishLevel.
		if(EnemyManager.Instance().GetCurLevel().mode == GameMode.Story){
			string levelName = EnemyManager.Instance().GetCurLevel().name;
			Stats.Analytics.StartLevel(levelName);
		}
	}
	
	public virtual void OnApplicationPause (bool pauseStatus) {
        // The pause button is visible only between GameStart and the end of the run, so losing
        // focus outside play does not pause.
        if (pauseStatus && puaseBtn.gameObject.activeInHierarchy) {
            GamePause();
        }
	}	
	
	public virtual void GoBackPause(){
		pauseMenu.ShowMenu();
	}
	
	public virtual void ShowPauseButton(){
		puaseBtn.gameObject.SetActive(true);
	}
	
	public virtual void HidePauseButton(){
		puaseBtn.gameObject.SetActive(false);
	}
									
	public virtual void SlideToRestart(){
		am.PlaySound(am.depart);
		// The string names a method on this object and must match it exactly; renaming Restart,
		// GotoBase, GoToCatSlotMenu or GameStarting breaks the matching slide.
		CameraFade.Instance().SlideTo(this.gameObject, "Restart", 2.0f);
	}
	
	public virtual void SlideToGotobase(){
		am.PlaySound(am.depart);
		CameraFade.Instance().SlideTo(this.gameObject, "GotoBase", 2.0f);
	}
			
	public virtual void SlideToCatSlotMenu(){
		am.PlaySound(am.depart);
		CameraFade.Instance().SlideTo(this.gameObject, "GoToCatSlotMenu", 2.0f);
	}
						
	public virtual void ClearScene(){
		// Only objects tagged "Enemy" are destroyed; untagged objects stay in the scene.
		var enemyObjects = GameObject.FindGameObjectsWithTag ("Enemy");
        int i = 0;
        for (i = 0; i < enemyObjects.Length; i++)  
            Destroy(enemyObjects[i]);
	}
	
	public virtual void GoToCatSlotMenu(){
		GameFinished();
		MoveToCatSlotMenu();
	}
	
	/// <summary>
	/// Invoked by name through CameraFade.SlideTo. Ends the run as GotoBase does, then departs
	/// for the same level again with the same team (stamina and team checks included).
	/// </summary>
	public virtual void Restart(){
		GameFinished();
		SlideToPlay();
	}
	
	public virtual void GotoBase(){
		GameFinished();
		// Story mode goes to the ready menu when any of three tutorial flags is 1 or a cat
		// exchange is pending, and to the story menu otherwise; Endless goes to the story menu;
		// every other mode goes to the ready menu.
		if(em.GetCurLevel().mode == GameMode.Story){
			if(data.tutorials[1] == 1 || data.tutorials[4] == 1 || data.tutorials[2] == 1 || TutorialManager.Instance().CheckExchangeNewCat())
				MoveToReadyMenu();
			else
				MoveToStoryModeMenu();
		}else if(em.GetCurLevel().mode == GameMode.Endless){
			MoveToStoryModeMenu();
		}else{
			MoveToReadyMenu();
		}
	}
	
	private void GameFinished(){
		// Clears play state before the resets that follow, so isInGamePlay is false while the
		// other managers shut down.
		isInGamePlay = false;
		wm.catsMoodOn = true;
		CameraController.Instance().StopShakeCamera();
		cc.Reset();
		
		Stats.Analytics.HideAdBanner();
		resultMenu.screenShotPanel.DestroyTexture();
		
		am.PlaySound(am.depart2);
		
		wm.GameOver();
		player.Reset();
		// Time.timeScale is forced back to 1 here and again below, in case the run ended while
		// paused at 0.
		Time.timeScale = 1;
		
		pauseMenu.HideMenu();
		// Every result or countdown panel a run might have left open is hidden, whichever end path
		// led here.
		resultMenu.gameObject.SetActive(false);
		dailyLevelResultMenu.gameObject.SetActive(false);
		MenuSystem.Instance().storyModeResultMenu.gameObject.SetActive(false);
		
		countDownMenu.SetActive(false);
		
		Resources.UnloadUnusedAssets();
		cc.ResetLayers();
		
		em.Reset();
		em.alive = false;
		
		// Swaps the music to the menu clip; the in-game clip is not set in this code.
		bgm.clip = menuBGM;
		bgm.Play();
		
		sm.onGameOver();
		
		MissionManager.Instance().onGameEnd();
		
		Time.timeScale = 1;
		
		ProfileManager.Instance().LaunchSyncTask();
		
		MenuSystem.Instance().GameEnd();
	}
	
	private void MoveToReadyMenu(){
		// Slides out of the story menu only when its navigation is active; the ready menu is shown
		// either way.
		if(MenuSystem.Instance().storyModeMenu.navigate.activeInHierarchy)
			MenuSystem.Instance().storyModeMenu.SlideTo(MenuSystem.Instance().readyMenu);
		MenuSystem.Instance().readyMenu.ShowMenu();
		MenuSystem.Instance().readyMenu.ShowNav();
		CameraController.Instance().MoveToMenu(Menu.Base);
		CheckToShowRating();
        // Once activityPanelShown is set, the activity panel is not offered again for this
        // GameManager's lifetime.
        if (CheckShowActivityPanel())
        {
            ShowActivityPanel();
            activityPanelShown = true;
        }
	}
	
	private void MoveToStoryModeMenu(){
		MenuSystem.Instance().storyModeMenu.ShowMenu();
		MenuSystem.Instance().storyModeMenu.ShowNav();
		CameraController.Instance().MoveToMenu(Menu.StoryModeMenu);
		CheckToShowRating();
        if (CheckShowActivityPanel())
        {
            ShowActivityPanel();
            activityPanelShown = true;
        }
	}
	
	private void MoveToCatSlotMenu(){
		MenuSystem ui = MenuSystem.Instance();
		ui.catSlotMenu.ShowMenu();
		ui.catSlotMenu.ShowNav();
		// The on-screen back button and the back key both point at the same slide to the ready
		// menu.
		ui.catSlotMenu.backBtn.releaseFunc = ui.catSlotMenu.SlideToReadyMenu;
		CameraController.Instance().MoveToMenu(Menu.CatSlotMenu);
		InputManager.Instance().ClearBackFunction();	
		InputManager.Instance().AddBackFunction(ui.catSlotMenu.SlideToReadyMenu);
		CheckToShowRating();
		if(CheckShowActivityPanel()){
			ShowActivityPanel();
			activityPanelShown = true;
		}
	}
	
	/// <summary>
	/// Ends a failed run: the run is recorded as not succeeded and the pause back function is
	/// removed, so the back key no longer pauses.
	/// </summary>
	public virtual void GameOver(){		
		MenuSystem.Instance().inGameUI.OnGameOver();
		HidePauseButton();
		
		cc.Reset();

		Time.timeScale = 1;
	
		Dictionary<string,object> eventParams = new Dictionary<string, object>();
		ShipData ship = data.GetShipByID(GameManager.Instance().GetCurShipID());
		eventParams.Add("ShipName", ship.name);
		eventParams.Add("ShipLevel", ship.level.ToString());			
		// Coins and distance are passed to GetDataRange with a step of 100 instead of as raw
		// values.
		eventParams.Add("Coin", Stats.Analytics.GetDataRange(sm.GetTotalCoins(), 100));
		eventParams.Add("Distance", Stats.Analytics.GetDataRange(sm.GetDistance(), 100));
		eventParams.Add("Continue", player.continueCount.ToString());
		eventParams.Add("Difficulty", em.difficulty.ToString());
		Stats.Analytics.LogEvent("GameOver", eventParams);	
		
		InputManager.Instance().RemoveBackFunction(GamePause);	
		ScoreManager.Instance().onGameOver();

		MissionManager.Instance().onGameEnd();	
		
		this.RecordLevelInfo(false);
		// Endless runs always show the mission result; other modes log a level failure and either
		// slide back to base when a tutorial flag is 1 or show the fail menu.
		if(em.GetCurLevel().mode == GameMode.Endless){			
			DailyMissionManager.Instance().DailyMissionCheck_FinishOnceEndlessLevel();
			StartCoroutine(missionResultMenu.ShowResultMissionMenu());	
		}else{
			string levelName = EnemyManager.Instance().GetCurLevel().name;
			Stats.Analytics.FailLevel(levelName);
			if(data.tutorials[1] == 1 || data.tutorials[4] == 1 || data.tutorials[2] == 1)
				SlideToGotobase();
			else
				MenuSystem.Instance().storyModeFailMenu.ShowMenu();
		}
	}

	public virtual void QuitGame () {
		// The in-game UI is ended here, and the slide then calls GotoBase, which runs
		// GameFinished.
		MenuSystem.Instance().inGameUI.OnGameOver();
		SlideToGotobase();
	}

	public virtual void DailyLevelFinish () {
		// The result coroutine starts first, and the cleanup steps below run in the same frame.
		StartCoroutine(dailyLevelResultMenu.ShowResult());

		cc.Reset();
		Time.timeScale = 1;
		HidePauseButton();
		InputManager.Instance().RemoveBackFunction(GamePause);	

		ScoreManager.Instance().onGameOver();

		// Daily levels are recorded as succeeded and do not go through the mission checks that
		// LevelFinish runs.
		this.RecordLevelInfo(true);
		
	}

	public virtual void LevelFinish(){
		cc.Reset();
		
		Time.timeScale = 1;
		InputManager.Instance().RemoveBackFunction(GamePause);
		ScoreManager.Instance().CalculateResult();
		
		ScoreManager.Instance().onGameOver();
		HidePauseButton();
		
		String levelName = EnemyManager.Instance().GetCurLevel().name;
		
		// Read before the mission checks below run, so it reflects whether the first mission was
		// clear before this finish.
		if(!EnemyManager.Instance().GetCurLevel().missionList[0].IsClear()){
			levelFinishedFirstTime = true;
		}else{
			levelFinishedFirstTime = false;
		}
		MissionManager.Instance().CheckMissionFinished();
		MissionManager.Instance().ReportFinishLevel();
		MissionManager.Instance().ReportFinishLevelHealthPercentLeft(player.ship.HP / player.ship.maxHP);
			
		// On first clear of these five levels, an in-level present replaces the story result when
		// PresentManager allows the pop-up.
		if(levelName == "1-2" || levelName == "1-4" || levelName == "1-6" || levelName == "1-8" || levelName == "1-10"){
			if(levelFinishedFirstTime && PresentManager.Instance().PopUpInLevel){
				MenuSystem.Instance().singlePresentMenu.ShowMenuInLevel();
			}else{
				MenuSystem.Instance().storyModeResultMenu.ShowResult();
			}
		}else{
			MenuSystem.Instance().storyModeResultMenu.ShowResult();
		}
		
		this.RecordLevelInfo(true);
		if(levelName == "1-1"){
			Stats.Analytics.LogEvent("FinishLevelOne");
		}
		Stats.Analytics.FinishLevel(levelName);
	}
	
	public virtual void GamePause () {
        pauseMenu.ShowMenu ();
		// A time scale of 0 freezes scaled time; registering GameResume lets the back key close
		// the pause.
		Time.timeScale = 0;
		CameraController.Instance().StopShakeCamera();
		im.AddBackFunction(GameResume);
	}
	
	public virtual void GamePauseWithoutMenu(){
		Time.timeScale = 0;
		CameraController.Instance().StopShakeCamera();
	}
	
	public virtual void GameResume () {
        pauseMenu.HideMenu ();
		// Restores the enemy manager's time scale rather than 1, so any speed change it holds
		// survives a pause.
		Time.timeScale = EnemyManager.Instance().GetTimeScale();
		im.RemoveBackFunction(GameResume);
	}
	
	public virtual void GameResumeWithoutMenu(){
		Time.timeScale = EnemyManager.Instance().GetTimeScale();
	}

	public virtual void SetupTeam (CatTeam _team)
	{
		this.catTeam = _team;
	}
	public virtual void SlideToPlay () {
		// This is the same Hashtable object as the field, so the additions below change the shared
		// config.
		Hashtable catConfig = GameManager.Instance().catConfig;
		
		Database dataBase = Database.Instance();
		WeaponManager weaponManager = WeaponManager.Instance();
		ShipData curShip = dataBase.GetShipByID(GameManager.Instance().GetCurShipID());
		CatTeam curTeam = this.catTeam;
		
		int i=0;
		for(i=0;i<curTeam.weapons.Length;i++){
			if(!catConfig.ContainsKey(curTeam.weapons[i].ToString()) && curTeam.weapons[i] != WeaponType.None)
				catConfig.Add(curTeam.weapons[i].ToString(), weaponManager.weapons[(int)curTeam.weapons[i]].GetLevel());
		}
		// Saves before the team and stamina checks, so the save happens even when departure is
		// refused.
		dataBase.Save();
		
		weaponManager.equippedWeapons.Clear();
		for(i=0;i<curTeam.weapons.Length;i++){
			// Any empty slot aborts the launch with a tip. Weapons already added to equippedWeapons
			// in this loop stay there.
			if(curTeam.weapons[i] == WeaponType.None){
				am.PlaySound(am.errorClip);
				MessageManager.Instance().AddMessage(Language.Get("Message","Menu"),Language.Get("AssignCatTip","Tip"));
				return;
			}
			weaponManager.equippedWeapons.Add(curTeam.weapons[i]);
			
			// Launching clears the new-cat flag of each equipped weapon.
			if(weaponManager.weapons[(int)curTeam.weapons[i]].newGet == 1)
				weaponManager.weapons[(int)curTeam.weapons[i]].newGet = 0;
		}

		if(StaminaManager.Instance().StaminaCheck() == false){
			//display message
			MessageManager.Instance().AddMessage(Language.Get("Message","Menu"),Language.Get("Not enough Stamina !","Menu"),MenuSystem.Instance().staminaPanel.ShowMenu);
			MessageManager.Instance().SetYNDisplay(Language.Get("GET NOW","Menu"), Language.Get("I SEE","Menu"));
		}else{	
			foreach(WeaponType weapon in weaponManager.equippedWeapons)
				weaponManager.weapons[(int)weapon].AddUseTimes();
			curShip.AddUseTimes();
			Stats.Analytics.LogEvent("Departure");
			if(TutorialManager.Instance().InTutorial(TutorialStage.Departure)){
				Stats.Analytics.LogEvent("TapGameStartInTutorial");
				TutorialManager.Instance().curTutorial.SaveFinish();
				
				TutorialManager.Instance().curTutorial.FinishTutorial();
			}
			
			// The camera stays blocked until the slide reaches GameStarting, which removes the
			// block.
			CameraController.Instance().Block();
			// Normal players see the stamina display and spend stamina, and the slide starts after
			// WaitStart's delay; infinite stamina skips both and slides at once.
			if(!Database.Instance().player.infiniteStamina){
				staminaDisplay.Display();
				StaminaManager.Instance().DecreaseStamina();
				StartCoroutine(WaitStart());
			}else{
				CameraFade.Instance().SlideTo(this.gameObject, "GameStarting", 2.0f);
				Vector3 newPos = MenuSystem.Instance().readyPanel.missionBoard.transform.localPosition; 
				// Pushes the mission board to a fixed z of -150.1 during the departure slide;
				// WaitStart does the same.
				newPos.z = -150.1f;
				MenuSystem.Instance().readyPanel.missionBoard.transform.localPosition = newPos;
				am.PlaySound(am.depart);
			}
		}
	}
				
	public virtual void RequestStamina(){
		ShopManager.Instance().RestoreStamina();
	}
	
	public virtual IEnumerator WaitStart(){
		// WaitForSeconds uses scaled time, so this delay stretches while timeScale is 0.
		yield return new WaitForSeconds(1f);
		am.PlaySound(am.depart);
		CameraFade.Instance().SlideTo(this.gameObject, "GameStarting", 2.0f);
		Vector3 newPos = MenuSystem.Instance().readyPanel.missionBoard.transform.localPosition; 
		newPos.z = -150.1f;
		MenuSystem.Instance().readyPanel.missionBoard.transform.localPosition = newPos;
	}
	
	private void GameStarting(){
		// Reached by name from the departure slide; it lifts the block set in SlideToPlay before
		// GameStart.
		CameraController.Instance().RemoveBlock();
		GameStart();
	}
	
	private void RecordLevelInfo(bool _isSucceed){
		LevelRecord record = new LevelRecord();
		record.levelName = EnemyManager.Instance().GetCurLevel().name;
		record.levelMode = EnemyManager.Instance().GetCurGameMode().ToString();
		
		// The record holds references to the same Hashtables this manager uses, not copies.
		record.catConfig = catConfig;
		record.shipConfig = shipConfig;
		record.isSucceeded = _isSucceed;
		
		Stats.Analytics.LogLevelFinished(record);
	}
	
	private void CheckToShowRating(){
		Database dataBase = Database.Instance();
		int playTimes;
		int i = 0;
		if(!dataBase.player.rated){
			playTimes = dataBase.player.playTimes;
			// Thresholds grow as 5, 8, 13, 21, 34 and so on, each the sum of the two before. For
			// playTimes 13, checks 5 and 8 continue and 13 matches, so ShowRating runs; for 10, 13
			// is larger and the loop stops without showing.
			for(i=1;i<=20;i++){
				if(playTimes > GetShowRatingTimes(i))
					continue;
				else if(playTimes == GetShowRatingTimes(i)){
					ShowRating();
					break;			
				}else{
					break;
				}
			}
		}
	}
	
	private int GetShowRatingTimes(int _n){
		// Recomputes both earlier terms on every call, with no stored results.
		return _n ==1 ? 5 : ( _n == 2 ? 8 : GetShowRatingTimes(_n-1)+GetShowRatingTimes(_n-2));
	}
	
	private void ShowRating(){
		
		Database dataBase = Database.Instance();
		MessageManager mgr = MessageManager.Instance();
		// Only logs; the database and message manager fetched above are not used.
		Debug.Log("Show rating");
	}
	
	private bool CheckShowPresentMenu(){
		string levelName = EnemyManager.Instance().GetCurLevel().name;	
		// True only when no present is pending and the cat present is not taken, and either this
		// is the first finish of 1-6 or 2-1 or PresentShowTime holds.
		return 
		!PresentManager.Instance().CheckPresent()
		&& !PresentManager.Instance().GetCatPresentGot()
		&& (
			(
				(levelName == "1-6" || levelName == "2-1") 
				&& levelFinishedFirstTime 
			)
			|| PresentShowTime()
		);
	}
	
	private bool PresentShowTime(){
		int playTimes = Database.Instance().player.playTimes;
		// True from 20 plays on at each multiple of 10: 20 and 30 pass, while 25 and 10 fail.
		bool ret = playTimes >= 20;
		if(ret){
			ret = playTimes%10==0 ;//play times
		}
		return ret;
	}
	
	private void ShowPresentMenu(){		
		PresentManager.Instance().InitPresent();
		MenuSystem.Instance().globalPresentMenu.ShowMenu();
	}
	
    bool CheckShowActivityPanel(){
        // False during any tutorial stage or after the panel has been offered once.
        return !(TutorialManager.Instance().InTutorial()||activityPanelShown);
    }
    void ShowActivityPanel(){
        MenuSystem ms= MenuSystem.Instance();
        ActivityManager actMan = ActivityManager.Instance();
        // When offline, only the error is shown, but callers still set activityPanelShown, so the
        // panel is not offered again.
        if(Application.internetReachability == NetworkReachability.NotReachable){
            MessageManager.Instance().AddMessage(Language.Get("Error","Menu"),Language.Get("CannotConnectNetwork","Tip"));
        }else{
            StartCoroutine(actMan.RequestAvailableActivities());
            ms.waitingPanel.ShowMenu();
            ms.waitingPanel.ShowCloseBtn();
            StartCoroutine(AfterShowActivityPanel());
        }

    }
    IEnumerator AfterShowActivityPanel(){
        MenuSystem ms = MenuSystem.Instance();
        ActivityManager actMan= ActivityManager.Instance();
        // Waits frame by frame until the request finishes or the player closes the waiting panel.
        while(!actMan.GetRequestIsDone() && ms.waitingPanel.gameObject.activeInHierarchy)
            yield return null;
        // If the player closed the waiting panel, nothing more is shown; an empty error string
        // means success.
        if(ms.waitingPanel.gameObject.activeInHierarchy){
            ms.waitingPanel.HideMenu();
            if(actMan.GetError() == string.Empty)
                ms.activityPanel.ShowMenu();
            else{
                string error = actMan.GetError();
                // Known error codes map to specific tips, and any other code is reported as a
                // network failure.
                if(error == "JsonDecodeFailed")
                    MessageManager.Instance().AddMessage(Language.Get("Error","Menu"),Language.Get("DataReadError","Tip"));
                else if(error == "ResultIsNull"){
                    MessageManager.Instance().AddMessage(Language.Get("Error","Menu"), Language.Get("NoActivity","Tip"));
                }
                else
                    MessageManager.Instance().AddMessage(Language.Get("Error","Menu"),Language.Get("CannotConnectNetwork","Tip"));
            }
        }
    }
}
