using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>ScrollingBlockList, as the present carousel uses it.</summary>
	public class ScrollingListTests : PlayerTest
	{
		[Fact]
		public void DragsSnapToABlockMoveOneBlockPastTheMarginAndStopAtTheLastBlockLeft()
		{
			AtReadyMenu();
			World.Tap("ReadyMenu/presentBtn");
			var target = Engine.Find("PresentMenu/scrollingList/target").transform;
			var steps = new[]
			{
				(-100f, 0f, "1/5"),      // short of the margin: back to block 0
				(-150f, -400f, "2/5"),   // past it: one block on
				(-650f, -1200f, "4/5"),  // a long drag: the block under it
				(-5000f, -1600f, "5/5"), // the sixth block was removed (five gifts on this carrier)
				(150f, -1200f, "4/5"),
				(5000f, 0f, "1/5"),
			};
			foreach(var (dx, x, page) in steps)
			{
				Assert.True(Engine.Drag("PresentMenu/scrollingList", dx, 0));
				Engine.Wait(0.2f);
				Assert.Equal(x, target.localPosition.x, 3);
				Assert.Equal(page, World.Text("PresentMenu/uiPage/pageText"));
			}

			World.Get<ScrollingBlockList>("PresentMenu/scrollingList").direction = ScrollingDirection.Vertical;
			World.Get<PresentMenu>("PresentMenu").SetIndex(2);
			Assert.True(Engine.Drag("PresentMenu/scrollingList", 0, 0));
			Engine.Wait(0.2f);
			Assert.Equal(800f, target.localPosition.y, 3);
			Assert.Equal("3/5", World.Text("PresentMenu/uiPage/pageText"));
			World.NoErrors();
		}
	}
}
