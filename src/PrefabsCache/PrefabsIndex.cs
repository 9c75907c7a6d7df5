/*
 * An asset loaded from Resources by name on first access, holding the ordered list of prefab rows.
 * A row's position in the list is the Id that Prefab values carry, and PrefabsCache builds one
 * pool per row. Rows load their GameObject lazily by relative path.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrefabsCache
{
    [System.Serializable]
    public class PrefabsIndex : UnityEngine.ScriptableObject
    {
        public static class Utils
        {
            public static string AbsolutePath { get { return "Assets/PrefabsCache/Resources/" + FileName + ".asset"; } }
            public static string FileName { get { return "PrefabsIndex"; } }
        }

        static PrefabsIndex _instance;
        public static PrefabsIndex Instance
        {
            get
            {
                if(_instance == null) 
                {
                    // If the load fails, Instance returns null and retries the load on every
                    // access.
                    _instance = UnityEngine.Resources.Load(Utils.FileName, typeof (PrefabsIndex)) as PrefabsIndex;
                }
                return _instance;
            }
        }


        /// <summary>
        /// Matches by substring of the path, not by name, so the first row in list order wins; for
        /// example, "Boss" matches a path "Units/BossArmor" listed before a "Boss" row. Reading
        /// Prefab loads each row it checks, rows that fail to load are skipped, and Prefab.None
        /// means no match.
        /// </summary>
        public Prefab Get(string prefabName)
        {
            for(int i=0; i< index.Count; i++)
            {
                if(index[i].Prefab != null && index[i].prefabRelativePath.Contains(prefabName))
                {
                    return new Prefab(i);
                }
            }

            return Prefab.None;
        }

        [System.Serializable]
        public class PrefabsIndexRow : System.IComparable<PrefabsIndexRow>, System.IEquatable<PrefabsIndexRow>
        {
            public string name;
            public string prefabRelativePath;

            public GameObject prefab;

            /// <summary>
            /// A failed load leaves the field null, so the load is retried on every access.
            /// </summary>
            public GameObject Prefab
            {
                get
                {
                    if(prefab == null)
                    {
                        prefab = Resources.Load(prefabRelativePath) as GameObject;
                    }
                    return prefab;
                }
            }

            public PrefabsIndexRow()
            {
                
            }

            public PrefabsIndexRow(string name, GameObject prefab, string path) 
            {
                this.name = name;
                this.prefab = prefab;
                this.prefabRelativePath = path;
            }

            public PrefabsIndexRow(string name, string prefabPath)
            {
                this.name = name;
                this.prefabRelativePath = prefabPath;

                ReloadPrefab();
            }

            public void ReloadPrefab()
            {
                prefab = Resources.Load (prefabRelativePath) as GameObject;
            }

            /// <summary>
            /// Ordering and equality use only the name, so rows with the same name but different
            /// paths compare as equal.
            /// </summary>
            public int CompareTo (PrefabsIndexRow other)
            {
                return name.CompareTo (other.name);
            }

            public bool Equals (PrefabsIndexRow other)
            {
                return name.Equals (other.name);
            }
        }
        
        public List<PrefabsIndexRow> index = new List<PrefabsIndexRow>();
    }
}
