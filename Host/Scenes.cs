using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The game's scenes, built as the Unity scene files would hold them, with the inspector values
	/// the components need.
	/// </summary>
	public static class Scenes
	{
		public static void RegisterAll()
		{
			Engine.RegisterScene("GATest", BuildGATest);
		}

		/// <summary>The PELTARO test scene: the test component, the manager and Stats.Analytics.</summary>
		static void BuildGATest()
		{
			var wiring = new Wiring();
			wiring.Root<GATest>();
			wiring.Root<PELTARO.AnalyticsManager>();
			SetUpAnalytics(wiring.Root<Stats.Analytics>());
		}

		static void SetUpAnalytics(Stats.Analytics analytics)
		{
			analytics.bundleVersion = "1.0.0";
			analytics.enableDebug = true;
			analytics.locationsToCache = new List<CBLocation> { new CBLocation { showRate = 3 } };
		}
	}
}
