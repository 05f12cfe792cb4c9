// Stand-in for the game's Parse server and its REST client (UniParse's ParseClass and
// ParseInstance). Objects are kept in the stand-in server's collections, in memory and in
// ParseServer.json under persistentDataPath, so uploads can be read after a run. A request
// finishes on a later engine frame. RunCloudCode runs the game's cloud functions (GetDateTime,
// RequestAvailableActivities) on the stand-in server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class ParseServer
{
	static Dictionary<string, List<Dictionary<string, object>>> collections;
	static string loadedFrom;
	static readonly System.Random idRandom = new System.Random();

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "ParseServer.json"); } }

	/// <summary>The stored objects of a class, by class name.</summary>
	public static List<Dictionary<string, object>> Collection(string className)
	{
		if(collections == null || loadedFrom != FilePath)
		{
			loadedFrom = FilePath;
			collections = File.Exists(FilePath)
				? JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, object>>>>(File.ReadAllText(FilePath))
				: new Dictionary<string, List<Dictionary<string, object>>>();
		}
		if(!collections.TryGetValue(className, out var list))
		{
			list = new List<Dictionary<string, object>>();
			collections[className] = list;
		}
		return list;
	}

	/// <summary>Stores the object with a new objectId and its creation time; returns the id.</summary>
	public static string Store(string className, Dictionary<string, object> fields)
	{
		var obj = new Dictionary<string, object>(fields);
		var chars = new char[10];
		for(int i = 0; i < chars.Length; i++) chars[i] = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[idRandom.Next(62)];
		var id = new string(chars);
		obj["objectId"] = id;
		obj["createdAt"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
		Collection(className).Add(obj);
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(collections, Formatting.Indented));
		return id;
	}
}

public class ParseClass
{
	readonly string root;

	public ParseClass(string root)
	{
		this.root = root;
	}

	public ParseInstance New()
	{
		return new ParseInstance(root);
	}

	/// <summary>Runs the cloud function named by the root "/functions/name"; it finishes on a later
	/// frame with json["result"], or with error when offline or for an unknown function.</summary>
	public ParseInstance RunCloudCode(Hashtable parameters, Action<ParseInstance> onDone)
	{
		var pi = new ParseInstance(root);
		string name = root.Substring(root.LastIndexOf('/') + 1);
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			pi.error = "The Internet connection appears to be offline.";
		}
		else if(name == "GetDateTime")
		{
			pi.json = new Hashtable { { "result", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") } };
		}
		else if(name == "RequestAvailableActivities")
		{
			pi.json = new Hashtable { { "result", JsonConvert.SerializeObject(ParseServer.Collection("Activity").Select(Activity)) } };
		}
		else
		{
			pi.error = "invalid function: " + name;
		}
		pi.Finish(onDone);
		return pi;
	}

	/// <summary>A stored activity as the game reads it: Id, Type, Title, Description, StartTime and
	/// EndTime ({"iso": ...}) and Content, a JSON text (stored as text or as an object).</summary>
	static Dictionary<string, object> Activity(Dictionary<string, object> stored)
	{
		var activity = new Dictionary<string, object>(stored);
		if(activity.TryGetValue("Content", out var content) && !(content is string))
		{
			activity["Content"] = JsonConvert.SerializeObject(content);
		}
		return activity;
	}
}

public class ParseInstance
{
	readonly string root;
	readonly Dictionary<string, object> fields = new Dictionary<string, object>();
	int doneFrame = int.MaxValue;

	public string objectId;
	public string error;
	public Hashtable json;

	internal ParseInstance(string root)
	{
		this.root = root;
	}

	/// <summary>False until the request has been answered, on a later frame.</summary>
	public bool isDone { get { return Engine.frameCount > doneFrame; } }

	public void Set(string key, object value)
	{
		fields[key] = value;
	}

	/// <summary>Posts the object to its class; onDone runs when it is stored.</summary>
	public void Create(Action<ParseInstance> onDone)
	{
		objectId = ParseServer.Store(root.Substring(root.LastIndexOf('/') + 1), fields);
		json = new Hashtable { { "objectId", objectId } };
		Finish(onDone);
	}

	internal void Finish(Action<ParseInstance> onDone)
	{
		doneFrame = Engine.frameCount;
		if(onDone != null) onDone(this);
	}
}

public class ParseInstanceCollection
{
}
