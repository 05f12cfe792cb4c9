/*
 * Plays the feeding animation. SlotFood picks one of the food slots, drops it in with iTween and
 * calls ShowFood when the move ends. ShowFood removes one matching item from the bag, shows the
 * experience and name texts and an explosion, and moves stage to 1. Update then waits two seconds
 * or for a mouse click. In stage 2 it hides the menu and passes the food's exp to CatsMenu as mood
 * points.
 */
using System;
using UnityEngine;

[Serializable]
public class FoodSlot
{
	public int exp;
	public GameObject food;
	public string foodName;
}

[Serializable]
public class FoodSlotMenu : MonoBehaviour {
	
	public FoodSlot[] food;
	
	public int stage = 0;
	
	public float toggle = 0;
	public float interval = 0;
	
	public GameObject boom;
	
	public int foodIndex;
	
	public AlphaChange textExp;
	public AlphaChange textName;
	
	public LightGlow lightGlow;
	
	public CatsMenu catMenu;
	
	public FoodSlotMenu(){
	}
	
	public virtual void  SlotFood()
	{
		AudioManager audioManager = AudioManager.Instance();
		this.gameObject.SetActive(true);
		
		audioManager.PlaySound(audioManager.switchClip);
		
		stage = 0;
		
		for (int i = 0; i < food.Length; i++)
		{
			food[i].food.SetActive(false);
		}
		
		//只有有食物的时候才能吃
		
		//首先判断有没有特定的食物，有的话就吃
		if (TutorialManager.Instance().InTutorial(TutorialStage.FeedCat))
		{
			foodIndex = 0;
		}
		else if (catMenu.hasFood)
		{
			foodIndex = catMenu.selectFoodPanel.selectIndex;
		}
		else
		{
			// Without the tutorial or a chosen food, the roll gives slot 0 with chance 0.7, slot 1
			// with 0.2 and slot 2 with 0.1; e.g. a roll of 0.85 gives slot 1.
			float roll = UnityEngine.Random.value;
			if (roll < 0.7f)
			{
				foodIndex = 0;
			}
			else if ((roll >= 0.7f) && (roll < 0.9f))
			{
				foodIndex = 1;
			}
			else
			{
				foodIndex = 2;
			}
		}
		
		food[foodIndex].food.SetActive(true);
		
		// The food starts at local (-70, 600) and drops to y -130 over 0.3 seconds.
		Vector3 posY = food[foodIndex].food.transform.localPosition;
		posY.y = 600;
		food[foodIndex].food.transform.localPosition = posY;
		
		Vector3 posX = food[foodIndex].food.transform.localPosition;
		posX.x = -70;
		food[foodIndex].food.transform.localPosition = posX;
		
		iTween.MoveTo(food[foodIndex].food, iTween.Hash(
			"islocal", true, 
			"y", (-130), 
			"time", 0.3f, 
			"oncompletetarget", this.gameObject, 
			"oncomplete", "ShowFood",
			"easetype", iTween.EaseType.easeInQuad));
		
		textExp.gameObject.SetActive(false);
		textName.gameObject.SetActive(false);
		
		toggle = 0;
		
		if (TutorialManager.Instance().InTutorial(TutorialStage.FeedCat))
		{
			TutorialManager.Instance().curTutorial.NextStage();
			TutorialManager.Instance().curTutorial.SaveFinish();
		}
	}
	
	public virtual void  ShowFood()
	{
		AudioManager audioManager = AudioManager.Instance();		
		
		stage = 1;
		
		// Slots 1 and 2 also show a small or big glow. Each slot deletes its item from the bag
		// only when the Database has data for that item.
		if (foodIndex == 1)
		{
			lightGlow.ShowSmall();
			
			ItemData itemData = Database.Instance().GetItemData("ITEM_101");
			if (itemData != null)
			{
				ItemManager.Instance().DeleteItemFromBag(itemData.item);
			}
		}
		else if (foodIndex == 2)
		{
			lightGlow.ShowBig();
			
			ItemData itemData = Database.Instance().GetItemData("ITEM_102");
			if (itemData != null)
			{
				ItemManager.Instance().DeleteItemFromBag(itemData.item);
			}
		}
		else if (foodIndex == 0)
		{
			ItemData itemData = Database.Instance().GetItemData("ITEM_100");
			if (itemData != null)
			{
				ItemManager.Instance().DeleteItemFromBag(itemData.item);
			}
		}
		
		audioManager.PlaySound(audioManager.explosion[0]);
		
		textExp.gameObject.SetActive(true);
		textName.gameObject.SetActive(true);
		
		textExp.exfont.text = "+"+food[foodIndex].exp+" PT.";
		textName.exfont.text = Language.Get(food[foodIndex].foodName,"Cats");
		
		textName.FadeIn(0.5f);
		textExp.FadeIn(0.5f);
		
		Vector3 namePos = textName.transform.localPosition;
		namePos.y = 0;
		textName.transform.localPosition = namePos;
		
		Vector3 expPos = textExp.transform.localPosition;
		expPos.y = 0;
		textExp.transform.localPosition = expPos;
		
		iTween.MoveTo(textName.gameObject, iTween.Hash("islocal", true, "y", (-250), "time", 0.5f));
		iTween.MoveTo(textExp.gameObject, iTween.Hash("islocal", true, "y", (-320), "time", 0.5f));
		
		Instantiate(boom, 
			food[foodIndex].food.transform.position+new Vector3(0, 0, -5), 
			Quaternion.identity);
		
		catMenu.CheckHasFood();
		
		// The two-second wait in Update starts here.
		toggle = 0;
		interval = 2f;
	}
	
	// Update is called once per frame
	public virtual void  Update()
	{
		if (stage == 0)
		{
			
		}
		else if (stage == 1)
		{
			if (toggle < interval)
			{
				toggle += TimerController.deltaTime;
			}
			else
			{
				stage = 2;
				toggle += TimerController.deltaTime;
				toggle -= interval;
			}
			
			// A click skips the rest of the wait.
			if (Input.GetMouseButtonDown(0))
			{
				stage = 2;
			}
		}
		else if (stage == 2)
		{
			if (Stats.Analytics.DEBUG)
				Debug.Log(food[foodIndex].exp);

			lightGlow.Hide();
			// Deactivating the object stops further Update calls, so stage 2 runs once per
			// feeding. The mood gain is exp divided by 10000, e.g. 500 exp adds 0.05.
			this.gameObject.SetActive(false);
			catMenu.AddMoodPoint((((float)food[foodIndex].exp)/10000));
			
			// During the FeedCat tutorial the stage advances here a second time, after the advance
			// in SlotFood.
			if (TutorialManager.Instance().InTutorial(TutorialStage.FeedCat))
				TutorialManager.Instance().curTutorial.NextStage();
		}
	}
}
