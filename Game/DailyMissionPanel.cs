/*
 * Shows the daily mission list, the activity-point progress bar and three reward chests, reading
 * all mission and reward state from DailyMissionManager. Update waits for ConfigHelper's
 * checkDateTimeDone flag, then opens the menu and builds the view one second later through
 * InitDailyMissionPanel, which may first reset the missions. SetRewardBtnEnable swaps each reward
 * button's releaseFunc between a claim delegate and a hint delegate. A claim goes through
 * OnClickChest and GetReward, which marks the reward cleared, saves the Database and redraws that
 * chest.
 */
using UnityEngine;
using System;


[Serializable]
public class DailyMissionPanel : BasePanel {
	
	/* 接口用成员变量
	 * 主要负责显示任务栏的一切东西
	 * 逻辑部分在dailyMissionManager，设计部分是这个class
	 *  
	 */
	
	public DailyMissionItem[] missionItems;
	public exSpriteBorder progressBar;
	
	public DailyMissionManager dmm; // 主要使用它的逻辑函数
	public exSpriteFont aPoint; // 活动点数
	
	// 奖励宝箱类
	public DailyMissionChest[] chests;
	
	public GameObject panel;
	
	
	/// <summary>
	/// Full bar width in pixels, set in Start; InitDailyMissionPanel scales it against 80 activity
	/// points.
	/// </summary>
	private int progressMaxWidth;
	
	public CustomButton[] RewardBtns; // 用来显示任务奖励

	
	public override void Start() {
		base.Start();
		progressMaxWidth = 1280;
		dmm = DailyMissionManager.Instance();
	}
	
	public override void Update() {
		// The flag is cleared at once so the panel is rebuilt once per time check, and Invoke
		// delays the build by one second after ShowMenu.
		if (ConfigHelper.Instance ().checkDateTimeDone) {
			ConfigHelper.Instance ().checkDateTimeDone = false;
			ShowMenu();
			Invoke("InitDailyMissionPanel",1);
		}
	}
	
	public override void ShowMenu() {
		base.ShowMenu();
	}
	
	// 退出
	public override void HideMenu() {
		panel.SetActive(false);
		base.HideMenu();
		// The ready menu buttons are refreshed after hiding so they show mission and reward
		// changes made here.
		MenuSystem.Instance().readyMenu.UpdateAllButtons(); // 更新每日任务显示
	}
	
	// 设置进度条锁定的文本
	public virtual void SetRewardBtnEnable(int index, bool enable) {
		exGUIBorder grayGui = Database.Instance().grayBorder.guiBorder;
		exAtlas grayAtlas = Database.Instance().grayBorder.atlas;
		int grayIndex = Database.Instance().grayBorder.index;
		
		exGUIBorder purpleGui = Database.Instance().purpleBorder.guiBorder;
		exAtlas purpleAtlas = Database.Instance().purpleBorder.atlas;
		int purpleIndex = Database.Instance().purpleBorder.index;

		// Only the button whose position equals index changes, and only for index 0 to 2; every
		// other button keeps its border and handler. Enabled gives the purple border and a claim
		// delegate, disabled gives the gray border and a hint delegate.
		for (int i = 0; i < RewardBtns.Length; i++) {
			exSpriteBorder spriteBorder = RewardBtns[i].GetComponent(typeof(exSpriteBorder)) as exSpriteBorder;
			BoxCollider boxCollider = RewardBtns[i].GetComponent(typeof(BoxCollider)) as BoxCollider;
			if(index < 3 && i == index){
				if(enable){
					spriteBorder.SetBorder(purpleGui,purpleAtlas,purpleIndex);
					RewardBtns[i].releaseFunc = GetChestReward(i);
				}else{
					spriteBorder.SetBorder(grayGui,grayAtlas,grayIndex);
					RewardBtns[i].releaseFunc = ShowRewardBtnText(i);
				}
			}
		}
	}

	// 显示按钮提示
	public virtual Action ShowRewardBtnText(int _index) {
		// 显示所需要的达到的活动度;
		return delegate {
			ShowSpecialText(_index);
		};
	}
	public virtual void ShowSpecialText(int _index) {
		// 弹出浮动文字窗口	
		int curActionPoint = dmm.GetActionPoint();   // 取得当前成就
		// diff is current points minus the points this reward needs, e.g. 20 current and 30 needed
		// gives -10, so the hint reports 10 missing; zero or more reports the reward as already
		// claimed.
		int diff = curActionPoint - dmm.dailyMissionRewardConfig.configData[_index].ap; // 计算需要完成的活动度
		string message=String.Empty;
		if(diff < 0){
			message = "还差" + Mathf.Abs(diff).ToString() + "点活跃度可以领取该奖励";
		}else{
			message = "该奖励已经领取";
		}
		
		MenuSystem.Instance().ShowFloatingWindow(message,RewardBtns[_index].transform,new Vector3(0,0,-50));
	}
	/// <summary>
	/// Unlike ShowSpecialText, this writes the chest's own text and uses IsClear to tell a
	/// reachable but unclaimed reward from a claimed one.
	/// </summary>
	public virtual void SetChestSpecialText(int _index) {
		int curActionPoint = dmm.GetActionPoint(); // 取得当前成就
		int diff = curActionPoint - dmm.dailyMissionRewardConfig.configData[_index].ap;
		if(diff < 0){
			chests[_index].text = "还差"+Mathf.Abs(diff).ToString() + "点活跃度可以领取该奖励";
		}else if(dmm.dailyMissionRewardConfig.configData[_index].IsClear() == false){
			chests[_index].text = "已经可以领取该奖励";
		}else{
			chests[_index].text = "该奖励已经领取";
		}
	}
	
	
	// 设置任务提示框;
	public virtual Action ShowMissionTips(int _index) {
		return delegate {
			SetMissionText(_index);
		};
	}
	public virtual void SetMissionText(int _index) {
		string message = string.Empty;
		message = "完成该任务可以获取" + dmm.missionList[_index].activePoint.ToString() + "点活跃度";
		MenuSystem.Instance().ShowFloatingWindow(message, missionItems[_index].transform, new Vector3(0, 0, -50));
	}
	
	// 设置进度条的领取时间
	public virtual Action GetChestReward(int _index) {
		return delegate {
			// The delegate passes a 1-based number, and OnClickChest and GetReward subtract one to
			// index configData and chests.
			OnClickChest(_index + 1);
		};
	}
	
	
	public virtual void OnClickChest(int index) {
		// A reward that is already cleared is ignored, so repeat clicks give nothing.
		if (dmm.dailyMissionRewardConfig.configData[index - 1].IsClear() == false) {
			GetReward(index);
		}
	}
	
	public virtual void GetReward(int index) {
	
		// 依照index返回需要奖励名字和奖励数量
		
		DailyMissionRewardItem rewardItem = dmm.dailyMissionRewardConfig.configData[index - 1].GetReward();
		string content = "你获得了 " + rewardItem.item.name + " x" + rewardItem.num.ToString();
		string title ="获得奖励";
		
		MessageManager.Instance().AddMessage(title, content);
		
		// The cleared flag is set and saved before the chest text is rebuilt, so
		// SetChestSpecialText reports the reward as claimed.
		dmm.dailyMissionRewardConfig.configData[index - 1].SetClear(true);
		Database.Instance().Save();

		// 控制箱子的开关、 控制UI的信息


		// 关闭按钮和UI上的事件;
		chests[index - 1].chestObj.SetActive(false);
		chests[index - 1].chestOpenObj.SetActive(true);

		Stats.Analytics.LogEvent("DailyMissionGetReward");
		SetRewardBtnEnable(index - 1, false);	
		SetChestSpecialText(index-1);
		
	}

	// 初始化
	public virtual void InitDailyMissionPanel() {
		// 设置时间重置
		if (ConfigHelper.Instance().canResetDailyMission) {
			// Resetting first means every later step in this method reads the cleared mission and
			// reward state.
			ResetDailyMission();
		}
		
		//设置箱子的状态
		for (int i = 0; i < chests.Length; i++) {
			chests[i].boxCollider.enabled = true;
			chests[i].chestObj.SetActive(true);
			chests[i].chestOpenObj.SetActive(false);
			SetRewardBtnEnable(i, false);
			SetChestSpecialText(i);
			// Each chest starts closed with a gray button, then its button gets the claim
			// delegate. The progress section below sets handlers again through SetRewardBtnEnable
			// for the chests it reaches.
			RewardBtns[i].releaseFunc = GetChestReward(i);
		}
		
		// 遍历missionList 、 设置missionView、 设置他的Tips
		for (int i = 0; i < dmm.missionList.Length; i++) {
			missionItems[i].txt_actionPoint.text = dmm.missionList[i].activePoint.ToString();
			missionItems[i].desc.text = dmm.missionList[i].description;

			CustomButton missionButton = missionItems[i].GetComponent(typeof(CustomButton)) as CustomButton;
			missionButton.releaseFunc = ShowMissionTips(i);
			
			// 刷新每日任务是否完成		
			if (dmm.missionList[i].IsClear()) {
				missionItems[i].finishFlag.SetActive(true);
				missionItems[i].readyFlag.SetActive(false);
			} else {
				missionItems[i].finishFlag.SetActive(false);
				missionItems[i].readyFlag.SetActive(true);
			}
		}
		

		// 初始化进度条的状态和文本
		int progress = dmm.GetActionPoint();
		
		// With zero points the bar is hidden and the first three buttons stay gray.
		if (progress == 0) {
			
			progressBar.gameObject.SetActive(false);
			
			for (int i = 0; i < 3; i++) {	
				SetRewardBtnEnable(i, false);
			}
			
		} else {
			progressBar.gameObject.SetActive(true);
			// Width is (1280 / 80) * progress with integer division, so each point adds 16 pixels:
			// 40 points gives 640, and exactly 80 uses the full width directly.
			progressBar.width = progress != 80 ? (progressMaxWidth / 80) * progress : progressMaxWidth;
			
			for (int i = 0; i < dmm.dailyMissionRewardConfig.configData.Length; i++) {
				// A reward whose ap threshold is reached shows a closed chest and a purple claim
				// button if unclaimed, or an open chest and a gray button if claimed. Below the
				// threshold the reward text is hidden and the button stays gray.
				if(progress >= dmm.dailyMissionRewardConfig.configData[i].ap){
					if(dmm.dailyMissionRewardConfig.configData[i].IsClear() == false){ // 判断文件的保存状态
						
						chests[i].chestObj.SetActive(true);
						chests[i].boxCollider.enabled = true;
						chests[i].chestOpenObj.SetActive(false);
						chests[i].rewardText.SetActive(true);
						SetRewardBtnEnable(i,true);
						
					} else {
						chests[i].boxCollider.enabled = true;
						chests[i].chestObj.SetActive(false);
						chests[i].chestOpenObj.SetActive(true);
						chests[i].rewardText.SetActive(false);
						SetRewardBtnEnable(i, false);
					}
				}else{
					chests[i].rewardText.SetActive(false);
					SetRewardBtnEnable(i, false);
				}
			}
		}
		
		aPoint.text = progress.ToString();
		
		panel.SetActive(true);
	}
	
	/// <summary>
	/// Clears every mission's done flag and times counter and every reward's claim flag, then
	/// saves, so the next build shows a fresh day.
	/// </summary>
	public virtual void ResetDailyMission() {
		for (int i = 0; i < dmm.missionList.Length; i++) {
			dmm.missionList[i].SetClear(false);
			dmm.missionList[i].times = 0;
		}
		
		for (int j = 0; j < dmm.dailyMissionRewardConfig.configData.Length; j++) {
			dmm.dailyMissionRewardConfig.configData[j].SetClear(false);
		}

		Database.Instance().Save();
	}
	
	
}
