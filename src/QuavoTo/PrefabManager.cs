/*
 * Loads prefabs from the Resources folder by path, keeps each loaded asset, and spawns a copy
 * under a given parent. ConfigurePrefabs rewrites the shared path tables so their entries point at
 * same-named files under Custom/ or a per-language folder, using the XML resource list that
 * ResourcesList loads once. The cache lives on the singleton instance, so a PrefabManager must
 * exist in the scene before LoadPrefab runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using QuavoTo;

namespace QuavoTo
{
    public class PrefabManager : SingletonMonoBehaviour<PrefabManager>
    {
        /// <summary>
        /// Holds the loaded prefab assets, not spawned copies, keyed by load path. A failed load
        /// stores null, so later calls for that key skip Resources.Load and go straight to the
        /// error log.
        /// </summary>
        private Dictionary<string, GameObject> pooledPrefabs = new Dictionary<string, GameObject>();

        #region Resources List (property)
        static List<ResFile> resourcesList = null;
        public class ResFile { public string fileName; public string filePath; public string langCode; }
        public static List<ResFile> ResourcesList
        {
            get
            {
                if (resourcesList == null)
                {
                    TextAsset ta = Resources.Load("Custom/resList") as TextAsset;
                    // The list is read once and kept in the static field, so every later access
                    // returns the same list.
                    resourcesList = XmlUtil.DeserializeXml<List<ResFile>>(ta.text);
                    Debug.LogFormat("{0} assets loaded from the resourcesList", resourcesList.Count);
                }
                return resourcesList;
            }
        }
        #endregion

        #region Load prefab from Resources folder (ex. "Common/Button1")
        public static GameObject LoadPrefab(string prefabPath, Transform _parent, Action<GameObject> onInstantiate = null)
        {
            GameObject _prefab = null;
            GameObject _newGameObject = null;

            if (SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs.ContainsKey(prefabPath))
            {
                _prefab = SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs[prefabPath];
            }
            else
            {
                float _loadStartTime = Time.realtimeSinceStartup;

                // Only the first segment is checked. For example, "Common/Button1" has root
                // "Common" and becomes "Prefabs/Common/Button1", while "Custom/…" and "Prefabs/…"
                // paths are used as given.
                string prefabsRoot = prefabPath.Split('/').FirstOrDefault();
                if (prefabsRoot != "Custom" && prefabsRoot != "Prefabs")
                {
                    prefabPath = "Prefabs/" + prefabPath;
                }

                _prefab = Resources.Load(prefabPath) as GameObject;

                _loadStartTime = Time.realtimeSinceStartup - _loadStartTime;

                // The cache entry is stored under the possibly prefixed path. Removing an existing
                // key first keeps Add from throwing on a duplicate.
                if (SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs.ContainsKey(prefabPath))
                {
                    SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs.Remove(prefabPath);
                }
                SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs.Add(prefabPath, _prefab);
            }

            if (_prefab != null)
            {
                _newGameObject = Instantiate(_prefab);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the new parent.
                _newGameObject.transform.SetParent(_parent, false);

                if (onInstantiate != null)
                {
                    onInstantiate(_newGameObject);
                }
            }
            else
            {
                Debug.LogErrorFormat("Prefab not found: {0}", prefabPath);
            }

            return _newGameObject;
        }
        #endregion

        #region ConfigurePrefabs
        /// <summary>
        /// For non-resources bundle use override fields
        /// </summary>
        private static void RemapPrefabNamesFields(Dictionary<string, string> paths, string overrideSubFolder)
        {
            // prepare valid list
            var validList = ResourcesList.Where(r => r.filePath.Contains(overrideSubFolder)).ToList();
            // Keys are copied first so that values can be reassigned inside the loop. Each entry's
            // last segment, such as "Button1" from "Prefabs/Common/Button1", is matched by file
            // name within the filtered list. Entries with no match keep their current path.
            paths.Keys.ToList().ForEach(key =>
            {
                var prefabName = paths[key].ToString().Split('/').Last();
                var validResFile = validList.Find(res => res.fileName == prefabName);
                if (validResFile != null)
                {
                    paths[key] = validResFile.filePath;
                }
            });
        }

        public static void ConfigurePrefabs(string projectName = "", string langCode = "")
        {
            var prefabsRoot = "Custom/";

            // ADDED: localization support
            Debug.LogFormat("ConfigurePrefabs.prefabsRoot:{0}", prefabsRoot);
            RemapPrefabNamesFields(ENGINE_V1_COMPONENT.Map, prefabsRoot);
            RemapPrefabNamesFields(ModalName.Map, prefabsRoot);
            RemapPrefabNamesFields(GAME_COMPONENT.Map, prefabsRoot);
            RemapPrefabNamesFields(WindowName.Map, prefabsRoot);

            // The localized pass runs after the Custom/ pass, so a file in the language folder
            // overwrites the earlier mapping. Names without a localized copy keep it.
            if (!String.IsNullOrEmpty(langCode))
            {
                // sample: Custom/localized/{{langCode}}/
                prefabsRoot = "Custom/localized/" + langCode + "/";
                Debug.LogFormat("ConfigurePrefabs.prefabsRoot.localized:{0}", prefabsRoot);

                RemapPrefabNamesFields(ENGINE_V1_COMPONENT.Map, prefabsRoot);
                RemapPrefabNamesFields(ModalName.Map, prefabsRoot);
                RemapPrefabNamesFields(GAME_COMPONENT.Map, prefabsRoot);
                RemapPrefabNamesFields(WindowName.Map, prefabsRoot);
            }
        }
        #endregion
    }
}
