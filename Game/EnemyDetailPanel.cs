/*
 * Shows a detail card for an enemy that pauses the game. SetEnemy keeps the enemy's preview prefab
 * and type, then destroys the enemy object. ShowDetail stops time and places a copy of the preview
 * under anchor. HideMenu restores EnemyManager's time scale and sets and saves that enemy's status
 * as 1.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyDetailPanel : BasePanel {
	
	public GameObject preview;
	public exSpriteFont tName;
	public exSpriteFont tDescription;
	
	public GameObject previewPrefab;
	public EnemyType enemyType;
		
	// 因为menu会下滑过去, 所以只能设置关于menu的transform来摆放
	public Transform anchor;
	
	private int status = 0;
	
	public virtual void  SetEnemy(Enemy _enemy, int _status)
	{
		this.previewPrefab = _enemy.preview;
		this.enemyType = _enemy.type;
		Destroy(_enemy.gameObject);
	}
	
	public override void  HideMenu()
	{
		EnemyManager em = EnemyManager.Instance();
		
		base.HideMenu();	
		
		Time.timeScale = EnemyManager.Instance().GetTimeScale();
		
		// Indexing the dictionary needs enemyType to have an entry; the status is set to 1 and
		// then saved through ProfileManager.
		EnemyStatus enemyStatus = em.enemyStatusDict[enemyType];
		
		enemyStatus.status = 1;
		
		ProfileManager.Instance().SaveEnemyStatus();
		
		em.HideNewEnemy();
		
	}
	
	public virtual void  ShowDetail()
	{
		if (this.status != 0) return;
		
		// With no prefab the panel does not open, so the game is not paused.
		if (previewPrefab == null) return;

		Time.timeScale = 0;
		
		// Any previous preview is destroyed, so only one copy sits under anchor.
		if (preview != null) Destroy (preview);
		
		if (previewPrefab != null)
		{
			this.preview = (GameObject)Instantiate(previewPrefab, transform.position, Quaternion.identity);
			preview.transform.parent = anchor;

			// The copy is snapped to the anchor's local origin, with z set to -1.
			Vector3 posX = preview.transform.localPosition;
			posX.x = 0;
			preview.transform.localPosition = posX;
			
			Vector3 posY = preview.transform.localPosition;
			posY.y = 0;
			preview.transform.localPosition = posY;

			Vector3 posZ = preview.transform.localPosition;
			posZ.z = -1;
			preview.transform.localPosition = posZ;
		}
		
		base.ShowMenu();
		
		tName.text = Language.Get(enemyType.ToString(),"Enemy");
		tDescription.text = Language.Get(enemyType+"_Description","Enemy");
		(tDescription.GetComponent(typeof(WrapText)) as WrapText).Wrap();
	}
}
