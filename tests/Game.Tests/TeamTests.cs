/*
 * Tests the story ready panel's cat team by driving the UI: helpers read and tap team slots by
 * index, open the first story level from the ready menu, and start a run. Each test begins from
 * the shared ready-menu setup, seeds an owned cat or ship, taps slots, and checks slot labels, the
 * saved team after an app restart, the block on an empty slot, and the new-cat badge clearing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The team on the story ready panel.</summary>
	public class TeamTests : PlayerTest
	{
		static string Slot(int i) => World.Text("StoryModeReadyPanel/catTeamBar/catTexts[" + i + "]");

		static void TapSlot(int i) => World.Tap("StoryModeReadyPanel/catTeamBar/slotBtns[" + i + "]");

		static void OpenLevel()
		{
			World.Tap("ReadyMenu/storyModeBtn");
			World.Tap("StoryModeMenu/levelBtns[0]");
		}

		static void Depart()
		{
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Engine.Wait(3.2f);
		}

		[Fact]
		public void ASlotTapPutsTheNextFreeOwnedCatThereSavedAndADepartedCatIsNoLongerNew()
		{
			// Marking Crown as newly got is what makes the ready menu show its new-cat badge.
			AtReadyMenu(setup: d => { d.CatUnlock(WeaponType.Crown); WeaponManager.Instance().weapons[(int)WeaponType.Crown].newGet = 1; });
			Assert.True(World.Shown("ReadyMenu/sNewCat"));
			OpenLevel();
			TapSlot(1);
			Assert.Equal("Crown", Slot(1));
			// Slot 1 now holds Crown, so slot 0 alternates between Persian and Calico.
			TapSlot(0);
			Assert.Equal("Persian", Slot(0));
			TapSlot(0);
			Assert.Equal("Calico", Slot(0));

			// Reopen drops every object but keeps saved files, so the slot check afterwards proves
			// the team was saved.
			Reopen();
			World.Tap("titleMenu/readyMenuBtn");
			OpenLevel();
			Assert.Equal("Crown", Slot(1));
			Depart();
			Assert.True(GameManager.Instance().isInGamePlay);
			Assert.Equal(0, WeaponManager.Instance().weapons[(int)WeaponType.Crown].newGet);
			Engine.Send("GameManager", "QuitGame", null);
			Engine.Wait(2.2f);
			World.Tap("StoryModeMenu/readyMenuBtn");
			Assert.False(World.Shown("ReadyMenu/sNewCat"));
			World.NoErrors();
		}

		[Fact]
		public void TheTeamHasASlotPerCatOfTheShipAndAnEmptySlotStopsTheDeparture()
		{
			AtReadyMenu(setup: d => { d.CatUnlock(WeaponType.Crown); d.ShipUnlock(100001); });
			// Selecting the unlocked ship gives a third slot, which starts empty.
			World.Tap("ReadyMenu/shipSelectBoard/rightBtn");
			OpenLevel();
			Assert.Equal(new[] { "Calico", "Persian", "" }, Enumerable.Range(0, 3).Select(Slot));
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Assert.Equal("Put a cat in every team slot first.", Message);
			Answer("okBtn");
			Assert.False(GameManager.Instance().isInGamePlay);
			TapSlot(2);
			Assert.Equal("Crown", Slot(2));
			Depart();
			Assert.True(GameManager.Instance().isInGamePlay);

			Engine.Send("GameManager", "QuitGame", null);
			Engine.Wait(2.2f);
			World.Tap("StoryModeMenu/readyMenuBtn");
			World.Tap("ReadyMenu/shipSelectBoard/leftBtn");
			OpenLevel();
			Assert.Equal(new[] { "Calico", "Persian", "" }, Enumerable.Range(0, 3).Select(Slot));
		}
	}
}
