/*
 * Gives each subclass a static Instance that finds the scene's component once and caches it.
 */
using UnityEngine;
using System;

namespace QuavoTo
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                }

                return instance;
            }
        }


        public static bool IsInstantiated()
        {
            // Equals(null) is Unity's check, which also reports a destroyed component as null.
            return instance != null && !instance.Equals(null);
        }
    }
}
