/*
 * Lazily finds and caches one scene object of type T behind a static Instance, logging an error if
 * none exists.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;



	//静的なインスタンスへのアクセス用のプロパティ
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					Debug.LogError(typeof(T) + "is nothing");
				}
			}
			return instance;
		}
	}
}
