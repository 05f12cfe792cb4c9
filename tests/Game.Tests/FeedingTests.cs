/*
 * Checks feeding a cat from the cats menu: which food is used, the screen that shows it, the mood
 * gain and its timing, and that the mood is saved. A fixed random seed makes the chance food the
 * same on every run.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Feeding a cat from the cats menu.</summary>
	public class FeedingTests : PlayerTest
	{
		[Fact]
		public void FeedingUsesThePickedFoodShowsItsPointsAndCheersTheCatUpAfterTwoSecondsOrATap()
		{
			// Seed 1 makes the second feed land on Mag.
			UnityEngine.Random.seed = 1;
			var db = AtReadyMenu(setup: d =>
			{
				// One CPU in the bag, so the first feed uses it up and the second has to fall back
				// to a chance food.
				d.GetItemData("ITEM_101").item.num = 1;
				WeaponManager.Instance().weapons[(int)WeaponType.Calico].mood = 0.5f;
			});
			var calico = WeaponManager.Instance().weapons[(int)WeaponType.Calico];
			World.Tap("ReadyMenu/catsBtn");
			Assert.Equal("Calico", World.Text("CatsMenu/catName"));
			World.Tap("CatsMenu/selectFoodPanel/foodBtns[1]");
			World.Tap("CatsMenu/feedBtn");
			Assert.True(World.Shown("CatsMenu/foodSlotMenu/CPU"));
			// At 0.4 seconds the food is already taken from the bag and its points are shown.
			Engine.Wait(0.4f);
			Assert.Equal(0, Bag("ITEM_101"));
			Assert.Equal("+1000 PT.", World.Text("CatsMenu/foodSlotMenu/textExp/exfont"));
			Assert.Equal("CPU", World.Text("CatsMenu/foodSlotMenu/textName/exfont"));
			Engine.Wait(1.8f);
			// At 2.2 seconds after the tap the mood is still 0.5. By 2.6 seconds it has risen by
			// 0.1 and the screen has closed.
			Assert.Equal(0.5f, calico.mood);
			Engine.Wait(0.4f);
			// Compared to 4 decimals because the mood is a float sum.
			Assert.Equal(0.6f, calico.mood, 4);
			Assert.False(World.Shown("CatsMenu/foodSlotMenu"));

			// The bag holds no CPU now: a food of chance, its screen closed by a tap.
			World.Tap("CatsMenu/feedBtn");
			Engine.Wait(0.4f);
			Assert.Equal("Mag", World.Text("CatsMenu/foodSlotMenu/textName/exfont"));
			// A tap closes the screen at once, one step later, and adds 0.05 (0.6 to 0.65).
			World.Tap("CatsMenu/foodSlotMenu");
			Engine.Step();
			Assert.False(World.Shown("CatsMenu/foodSlotMenu"));
			Assert.Equal(0.65f, calico.mood, 4);
			Reopen();
			// Reads the cat again after Reopen to check that the mood was saved.
			Assert.Equal(0.65f, WeaponManager.Instance().weapons[(int)WeaponType.Calico].mood, 4);
			World.NoErrors();
		}
	}
}
