/*
 * Gives each component type T one shared instance, found or created on the first read of instance
 * and again after the stored one is gone.
 */
using UnityEngine;

namespace FendeMex.Interfaces
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static object _lock = new object();
        private static T _instance;

        public static T instance
        {
            get
            {
                // Unity's null check also treats a destroyed object as null, so a destroyed
                // instance is looked up again. The second check inside the lock stops two callers
                // from both resolving it.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            // With no T in the scene, a new GameObject named after T receives one.
                            // Otherwise the first one found is kept and every other T component is
                            // destroyed, leaving its GameObject in place.
                            T[] instances = FindObjectsOfType<T>();
                            if (instances != null && instances.Length == 0)
                            {
                                GameObject singleton = new GameObject();
                                singleton.name = typeof(T).Name;
                                _instance = singleton.AddComponent<T>();
                            }
                            else
                            {
                                _instance = instances[0];
                                foreach (T instance in instances)
                                {
                                    if (instance != _instance)
                                    {
                                        Destroy(instance);
                                    }
                                }
                            }
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
