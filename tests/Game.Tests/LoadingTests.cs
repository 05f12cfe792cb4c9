/*
 * Loads the loading scene into a fresh world and steps it frame by frame. It checks that the game
 * does not load before two seconds, that the progress text reaches its end, that the ship moves,
 * and that the loader removes itself to show the title.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The loading screen.</summary>
	public class LoadingTests
	{
		[Fact]
		public void LoadingScreenLoadsTheGameAfterTwoSecondsAndRemovesItself()
		{
			World.New();
			World.Load("Loading");
			var ship = Engine.Find("LevelLoadManager/ship").transform;
			// The ship's start x is kept so the test can later check that the ship moved forward.
			float start = ship.position.x;
			Engine.Wait(1.9f);
			// At 1.9 seconds the menu system must not exist yet.
			Assert.Null(Engine.Find("MenuSystem"));
			var shown = new System.Collections.Generic.List<string>();
			// The 300-frame cap makes a loader that never finishes fail the asserts instead of
			// looping forever.
			while(Engine.Find("LevelLoadManager") != null && Engine.frameCount < 300)
			{
				// Spaces are removed so the text can be compared as a single token.
				shown.Add(World.Text("LevelLoadManager/tProgress").Replace(" ", ""));
				Engine.Step();
			}
			Assert.Contains("LoadGame", string.Join(" ", Umeng.Analytics.Calls));
			Assert.Contains("100%", shown);
			Assert.Contains("GAMELOADED", shown);
			Assert.True(ship.position.x > start);
			Assert.Null(Engine.Find("LevelLoadManager"));
			Assert.True(World.Shown("titleMenu"));
			World.NoErrors();
		}
	}
}
