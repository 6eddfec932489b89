/*
 * Instance returns a cached T: an existing scene component if found, otherwise one added to a new
 * GameObject named after T.
 */
using UnityEngine;

namespace Summoner
{
	public class SingletonM<T> : MonoBehaviour where T : Component
	{
		private static T _instance = null;
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(T)) as T;
				}
				
				if (_instance == null)
				{
					GameObject obj = new GameObject (typeof(T).Name);
					_instance = (T)obj.AddComponent (typeof(T));
				}
				
				return _instance;
			}
		}
	}
}
