/*
 * Tests the message box's queue and buttons. Messages queued in one go show one at a time and stay
 * until OK. A logged error appears as an Ooops box. Each of the four buttons runs only the
 * callback given for it. Buttons compares all four buttons' visibility at once, so any extra
 * button fails a check.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The message box.</summary>
	public class MessageTests : PlayerTest
	{
		/// <summary>
		/// A path prefix shared by every box widget.
		/// </summary>
		const string Box = "MessageManager/box/";

		/// <summary>
		/// True only when each of the four buttons is shown or hidden exactly as asked.
		/// </summary>
		static bool Buttons(bool ok, bool yes, bool no, bool mid)
		{
			return World.Shown(Box + "okBtn") == ok && World.Shown(Box + "yesBtn") == yes && World.Shown(Box + "noBtn") == no && World.Shown(Box + "midBtn") == mid;
		}

		[Fact]
		public void QueuedMessagesShowOneAtATimeInOrderAndADebugErrorShowsAsOoops()
		{
			// Setup sets both tutorial stages to 1, so both empty buttons queue their unlock
			// message.
			AtReadyMenu(setup: db => db.tutorials[(int)TutorialStage.UpgradeCat] = db.tutorials[(int)TutorialStage.SlotCat] = 1);
			World.Tap("ReadyMenu/catsEmptyBtn");
			World.Tap("ReadyMenu/catSlotEmptyBtn");
			Assert.Equal("Clear 1 more missions to unlock this.", World.Text(Box + "message"));
			// After a second the first message is still shown: queued messages wait for the OK
			// tap, not for time.
			Engine.Wait(1);
			Assert.Equal("Clear 1 more missions to unlock this.", World.Text(Box + "message"));
			World.Tap(Box + "okBtn");
			Assert.Equal("Clear 3 more missions to unlock this.", World.Text(Box + "message"));
			World.Tap(Box + "okBtn");
			Assert.False(World.Shown(Box));

			DebugMgr.LogError("Save failed");
			// The logged error shows one step later.
			Engine.Step();
			Assert.Equal("Ooops", World.Text(Box + "title"));
			Assert.Equal("Save failed", World.Text(Box + "message"));
			Assert.True(Buttons(true, false, false, false));
		}

		[Fact]
		public void EachButtonCallsItsOwnCallbackUnderItsLabel()
		{
			World.StartGame();
			var mm = MessageManager.Instance();
			var called = new List<string>();

			mm.AddMessage("Message", "Not enough stamina", () => called.Add("yes"));
			// Called after AddMessage, this relabels the yes and no buttons of the message just
			// queued.
			mm.SetYNDisplay("GET NOW", "I SEE");
			Engine.Step();
			Assert.True(Buttons(false, true, true, false));
			Assert.Equal("GET NOW", World.Text(Box + "textYes"));
			Assert.Equal("I SEE", World.Text(Box + "textNo"));
			// The single callback is not run by the no button, so the called list stays empty.
			World.Tap(Box + "noBtn");
			Assert.Empty(called);
			Assert.False(World.Shown(Box));

			mm.AddYNMessage("Message", "Sure?", () => called.Add("yes"), () => called.Add("no"));
			Engine.Step();
			Assert.Equal("YES", World.Text(Box + "textYes"));
			Assert.Equal("NO", World.Text(Box + "textNo"));
			World.Tap(Box + "noBtn");

			// Three callbacks show yes, no and a third middle button. Tapping the middle one runs
			// only the third callback.
			mm.AddMessage("Message", "Which?", () => called.Add("no"), () => called.Add("yes"), () => called.Add("mid"));
			Engine.Step();
			Assert.True(Buttons(false, true, true, true));
			Assert.Equal("???", World.Text(Box + "textMid"));
			World.Tap(Box + "midBtn");

			mm.AddOKMessage("Message", "Done", () => called.Add("ok"));
			Engine.Step();
			Assert.True(Buttons(true, false, false, false));
			Assert.Equal("OK", World.Text(Box + "textOK"));
			World.Tap(Box + "okBtn");
			// The order no, mid, ok shows that each tap ran just the callback of its own button
			// and that no box ran more than one.
			Assert.Equal(new[] { "no", "mid", "ok" }, called);
			Assert.False(World.Shown(Box));
			World.NoErrors();
		}
	}
}
