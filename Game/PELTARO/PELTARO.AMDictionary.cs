/*
 * Stores typed values under keys tagged with their type and hands out copies for serialization;
 * the same name added as a string and as an int gives two separate entries.
 */
using System.Collections.Generic;

namespace PELTARO{
	public class AMDictionary
	{
		private Dictionary<string,object> _internal = new Dictionary<string, object>();
		
		public AMDictionary ()
		{
		}
		
		/// <summary>
		/// For key "IntTest" and type "int" this yields "IntTest[int]"; adding the same key and
		/// type again overwrites the earlier value.
		/// </summary>
		string GetRealKey(string key,string type){
			return string.Format("{0}[{1}]",key,type);
		}
		
		public void Add (string key, string value)
		{
			_internal[GetRealKey(key,"string")] = value;
		}
		
		public void Add (string key, int value)
		{
			_internal[GetRealKey(key,"int")] = value;
		}
		
		public void Add (string key, double value)
		{
			_internal[GetRealKey(key,"double")] = value;
		}

		public void Clear(){
			_internal.Clear();
		}

		public Dictionary<string,object> GetDicCopy(){
			return new Dictionary<string, object>(_internal);
		}

		public Dictionary<string,string> GetStringDicCopy()
		{
			var result = new Dictionary<string, string>();
			foreach(var key in _internal.Keys)
			{
				result.Add(key, _internal[key].ToString());
			}
			return result;
		}
	}
}
