/*
 * Keeps a pool of inactive instances for each row of the prefab index and hands them out through
 * Get. A coroutine started in Init runs every frame. It moves each pool's queue toward its target
 * size, creating or destroying one instance per pool per frame. It lowers a target by one once
 * poolTimeout seconds pass without pool traffic, while Get raises the target whenever it has to
 * instantiate. The same coroutine counts down objects scheduled by DelayedFree and deactivates
 * them, and being deactivated is what makes a pooled object free again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PrefabsCache
{
	public class PrefabsCache : MonoBehaviour 
	{
		private static PrefabsCache _instance;
		/// <summary>
		/// Finds an existing component in the scene or creates a GameObject carrying one, and
		/// caches it until that object is destroyed.
		/// </summary>
		public static PrefabsCache Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = FindObjectOfType(typeof(PrefabsCache)) as PrefabsCache;
					if(_instance == null)
					{
						_instance = new GameObject("_PrefabsCache").AddComponent<PrefabsCache>();
					}
				}
				return _instance;
			}
			private set
			{
				_instance = value;
			}
		}

		[System.Serializable]
		public class Settings 
		{
			public float poolTimeout = 60;
		}

		public Settings settings = new Settings();

		/// <summary>
		/// Equality, hash and ordering all come from the wrapped GameObject, so DelayedFree can
		/// binary-search the list by object whatever the delay.
		/// </summary>
		private class DelayedFreeObject : System.IComparable
		{
			private GameObject gameObject;
			public GameObject GameObject {
				get {
					return gameObject;
				}
			}

			public float Delay{
				get;
				set;
			}

			public DelayedFreeObject(GameObject go, float seconds)
			{
				this.gameObject = go;
				this.Delay = seconds;
			}

			public override bool Equals (object obj)
			{
				return this.gameObject.Equals(((DelayedFreeObject)obj).gameObject);
			}

			public override int GetHashCode ()
			{
				return this.gameObject.GetHashCode ();
			}

			public int CompareTo (object obj)
			{
				return this.GetHashCode().CompareTo(((DelayedFreeObject)obj).GetHashCode());
			}

        }

        void Awake()
        {
            if ((PrefabsCache.Instance != this))
            {
                Destroy(this);
                return;
            }

            DontDestroyOnLoad(gameObject);

            Init();
        }

        /**
         * Changes the standard timeout. Normally the timeout is 60 seconds. 
         * Use this method to change the standard value.
         * @param seconds The new timeout in seconds.
         */
        public void SetPoolTimeout(float seconds)
        {
            if (seconds > 0)
            {
                settings.poolTimeout = seconds;
            }
        }


        [System.Serializable]
		public class PrefabsCacheDescriptor
		{
			public Prefab type;
			public int initialCacheSize;
			public int allocatedCacheSize;
			
			public float timer;
			Queue<GameObject> cache = new Queue<GameObject>();

			public int ActualCacheSize
			{
				get 
				{
					return cache.Count;
				}
			}

			public PrefabsCacheDescriptor(){}

			public PrefabsCacheDescriptor(Prefab type) 
			{
				this.type = type;
			}

			public void Init()
			{
				allocatedCacheSize = initialCacheSize;
			}

			/// <summary>
			/// Rotates through the queue looking for an inactive instance and returns it removed
			/// from the queue, putting active ones back at the tail. It returns null on an empty
			/// queue, on reaching a destroyed entry (which is dropped), or when every entry is
			/// active; for example, [A, B] with both active ends as [B, A].
			/// </summary>
			public GameObject Dequeue()
			{
				if(cache.Count == 0)
				{
					return null;
				}

				GameObject go = cache.Dequeue ();

				for(int i=0; i<=cache.Count; i++)
				{
					if (go == null) {
						Debug.Log ("nulldattayo");
						return null;
					}
					if(!go.activeSelf)
					{
						timer = 0;
						return go;
					}

					cache.Enqueue (go);
					go = cache.Dequeue ();
				}
				
				cache.Enqueue (go);

				return null;
			}

			public void Enqueue(GameObject obj)
			{
				cache.Enqueue (obj);
				timer = 0;
			}
			
			public void Increase()
			{
				allocatedCacheSize++;
			}

			public void Decrease()
			{
				allocatedCacheSize--;

				if(allocatedCacheSize < 1)
				{
					allocatedCacheSize = 1;
				}
			}
		}

		PrefabsCacheDescriptor[] caches;
        List<DelayedFreeObject> delayedFreeObjects = new List<DelayedFreeObject>();
		
		void Init()
		{
			caches = new PrefabsCacheDescriptor[PrefabsIndex.Instance.index.Count];

            for (int i = 0; i < PrefabsIndex.Instance.index.Count; i++)
            {
                caches[i] = new PrefabsCacheDescriptor(new Prefab(i));
            }

            for (int i = 0; i < caches.Length; i++)
            {
                caches[i].Init();
            }
            
            CacheUpdate();
            
            StartCoroutine (RegularCacheUpdate());
        }
		
		IEnumerator RegularCacheUpdate()
		{
			while(true)
			{
				CacheUpdate();
				DelayedFreeUpdate();
				yield return null;
			}
		}
		
		private void CacheUpdate()
		{		        
	        for(int i=0; i<caches.Length; i++)
	        {
				//-------------Decrease cache allocation
				caches[i].timer += Time.deltaTime;
				// Example with poolTimeout 60: a target of 3 that is idle for over 60 s becomes 2,
				// and a queue still holding 3 loses one instance in this same pass; this branch
				// never takes the target below 1.
				if(caches[i].allocatedCacheSize > 1 && caches[i].timer > settings.poolTimeout)
				{
					caches[i].Decrease();
					caches[i].timer = 0;
				}

				//-------------Update cache size
				int reallyAllocated = caches[i].ActualCacheSize;
				
				// At most one instance is created or destroyed per pool per call, so filling a
				// target of 5 from empty takes five calls, and a delete only removes an inactive
				// instance.
				if(reallyAllocated < caches[i].allocatedCacheSize)
				{
					CreateInstance(i);
					continue;
				}
				
				if(reallyAllocated > caches[i].allocatedCacheSize)
				{
					DeleteInstance(i);
					continue;
				}
				
			
			}
		}

	    private void DelayedFreeUpdate()
	    {
	        DelayedFreeObject sample;
	        // Entries whose object is already inactive are dropped, and the others are deactivated
	        // once their delay reaches zero. Stepping the index back after RemoveAt keeps the
	        // shifted next entry from being skipped.
	        for (int i = 0; i < delayedFreeObjects.Count; i++)
	        {
	            sample = delayedFreeObjects[i];
                sample.Delay -= Time.deltaTime;

	            GameObject gameObject = sample.GameObject;

	            if (!gameObject.activeSelf)
	            {
	                delayedFreeObjects.RemoveAt(i--);
	                continue;
	            }

	            if (sample.Delay <= 0)
                {
					gameObject.SetActive(false);
	                delayedFreeObjects.RemoveAt(i--);
	            }
	        }
	    }
		
		/// <summary>
		/// Deactivating marks the new object as free for Dequeue. increaseCache raises the target
		/// along with the queue, so CacheUpdate keeps the extra instance instead of destroying it.
		/// </summary>
		private GameObject CreateInstance(int prefabId, bool increaseCache = false)
		{
			GameObject go = Instantiate(caches[prefabId].type.Get(), transform.position, Quaternion.identity);
			go.transform.parent = this.transform;
			go.SetActive(false);

			caches[prefabId].Enqueue(go);
			
			if(increaseCache)
			{
				caches[prefabId].Increase();
			}
			
			return go;
		}
		
		private void DeleteInstance(int prefabId)
		{
			GameObject go = caches[prefabId].Dequeue();
			if(go != null)
			{
				DestroyImmediate(go);
			}
		}
		
		/// <summary>
		/// The returned object is still inactive. With create it always instantiates; otherwise it
		/// reuses a free pooled instance. A reused object is enqueued again, so in-use objects stay
		/// in the queue and become free once they are deactivated.
		/// </summary>
		public GameObject Get(Prefab prefab, bool create = false)
		{
			PrefabsCacheDescriptor cache = caches[prefab.Id];
			
			if(cache==null)
			{
				Debug.LogError(string.Format("[{0}] Trying to get an element that is not handled in a cache.", "Prefabs Cache"));
				return null;
			}

            GameObject o;
            if (create || (o = cache.Dequeue()) == null)
            {
                o = CreateInstance(prefab.Id, increaseCache: true);
            }
            else
            {
                cache.Enqueue(o);
            }

            // UndoMovement restores rotation and scale when the object is later deactivated.
            if (!o.GetComponent<UndoMovement>())
                o.AddComponent<UndoMovement>();

            return o;
        }

        /// <summary>
        /// If go is already scheduled, only a shorter delay replaces the current one: 5 then 2
        /// gives 2, but 5 then 8 stays 5. Sorting after each add keeps the hash ordering that
        /// BinarySearch relies on.
        /// </summary>
        public void DelayedFree(GameObject go, float seconds)
        {
	        DelayedFreeObject goDFO = new DelayedFreeObject(go, seconds);

	        int i = delayedFreeObjects.BinarySearch(goDFO);

            if (i >= 0)
            {
                if (delayedFreeObjects[i].Delay > seconds)
                {
                    delayedFreeObjects[i].Delay = seconds;
                }

                return;
            }

            delayedFreeObjects.Add(goDFO);
            delayedFreeObjects.Sort();

        }

        

    }
}
