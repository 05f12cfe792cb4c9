using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Host
{
	/// <summary>
	/// The stand-in Parse server's data: its Activity collection is seeded from Activities.json (beside
	/// the host) when it is empty.
	/// </summary>
	public static class Server
	{
		public static void SeedActivities()
		{
			if(ParseServer.Collection("Activity").Count > 0) return;
			string file = Path.Combine(AppContext.BaseDirectory, "Activities.json");
			foreach(var activity in JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(File.ReadAllText(file)))
				ParseServer.Store("Activity", activity);
		}
	}
}
