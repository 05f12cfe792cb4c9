using System;
using System.Linq;

/// <summary>
/// The level select: one button per story and endless level, in the order of the level table;
/// a button sets its level on the story ready panel and opens it.
/// </summary>
[Serializable]
public class StoryModeMenu : GameMenu
{
	public CustomButton[] levelBtns;

	public override void Start()
	{
		base.Start();
		Level[] levels = EnemyManager.Instance().levels.Where(l => l.mode == GameMode.Story || l.mode == GameMode.Endless).ToArray();
		for(int i = 0; i < levelBtns.Length; i++)
		{
			Level level = levels[i];
			levelBtns[i].releaseFunc = delegate
			{
				MenuSystem.Instance().readyPanel.SetLevel(level);
				MenuSystem.Instance().readyPanel.ShowMenu();
			};
		}
	}
}
