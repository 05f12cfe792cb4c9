using UnityEngine;

namespace PELTARO{
	/// <summary>
	/// Global access to the one scene object of T. The first use finds it in the scene, or makes a
	/// new object for it when there is none, so callers need no null check.
	/// </summary>
	public class SingletonMonoBehaviourClass<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;
		
		public static T instance{
			get{
				if(_instance == null){
					_instance = (T)FindObjectOfType(typeof(T));
					if(_instance == null){
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return _instance;
			}
		}
	}
}
