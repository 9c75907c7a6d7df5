/*
 * Turns a Prefab into a live object through the shared PrefabsCache. Each GetInstance variant
 * takes a pooled instance, applies the given transform values while it is still inactive,
 * activates it and returns it, or returns null for Prefab.None.
 */
using UnityEngine;

namespace PrefabsCache
{
	public static class PrefabsCacheExtensions
	{

		public static GameObject GetInstance(this Prefab prefab)
		{
			if(prefab == Prefab.None) return null;

            GameObject go = PrefabsCache.Instance.Get(prefab);
			go.SetActive(true);

			return go;
		}
		
		/// <summary>
		/// Each Get with create adds one inactive instance and raises the pool's target, so the
		/// pool keeps them. Reparenting with false moves them out from under the cache object.
		/// </summary>
		public static void CreateInstance(this Prefab prefab, int count, Transform parent = null)
		{
			if(prefab == Prefab.None) return;

            for (int i=0; i<count; i++)
			{
				GameObject go = PrefabsCache.Instance.Get(prefab, create: true);
				if(parent)
				{
					go.transform.SetParent(parent.transform, false);
				}
			}
		}
		
		public static GameObject GetInstance(this Prefab prefab, Vector3 position)
		{
			if(prefab == Prefab.None) return null;

            GameObject go = PrefabsCache.Instance.Get(prefab);
			go.transform.position = position;
			go.SetActive(true);

			return go;
		}

        public static GameObject GetInstance(this Prefab prefab, Vector3 position, float del_time)
        {
            if (prefab == Prefab.None) return null;

            GameObject go = PrefabsCache.Instance.Get(prefab);
            go.transform.position = position;
            go.SetActive(true);

            Prefab.FreeInstance(go, del_time);

            return go;
        }

        /// <summary>
        /// Rotation and scale are set before activation, so UndoMovement's OnEnable records these
        /// as the values to restore.
        /// </summary>
        public static GameObject GetInstance(this Prefab prefab, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            if (prefab == Prefab.None) return null;

            GameObject go = PrefabsCache.Instance.Get(prefab);
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.transform.localScale = scale;
            go.SetActive(true);

            return go;
        }

		public static void FreeInstance(this GameObject go)
		{
			Prefab.FreeInstance(go);
		}

    }
}
