/*
 * Keeps one copy of a named object across scene loads: in Awake, a KeepAlive whose GameObject name
 * matches another active KeepAlive switches itself off; otherwise it detaches to the scene root,
 * is marked DontDestroyOnLoad and activates its contents.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.dravevik.general.utils
{
	public class KeepAlive : MonoBehaviour 
	{
		public List<GameObject> contents;

        void Awake()
        {
            KeepAlive[] keepAlives = FindObjectsByType<KeepAlive>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
            var name = gameObject.name;
            for (int i = 0; i < keepAlives.Length; i++)
            {
                if(keepAlives[i] != this)
                {
                    if(keepAlives[i].gameObject.name == name)
                    {
                        ShutThisDown();
                        return;
                    }
                }
            }

            KeepThisAlive();
        }

        void KeepThisAlive()
        {
            // root has no parent, so this passes null and detaches the object, since
            // DontDestroyOnLoad acts only on root objects.
            gameObject.transform.SetParent(this.transform.root.parent);
            DontDestroyOnLoad(gameObject);
            for (int i = 0; i < contents.Count; i++)
            {
                contents[i].SetActive(true);
            }
        }

        void ShutThisDown()
        {
            gameObject.SetActive(false);
        }
    }
}
