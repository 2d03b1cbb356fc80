using System.Collections;
using UnityEngine;

namespace com.dravevik.general.promises {
	/// <summary>
	/// Runs coroutines for code that is not a MonoBehaviour, on one hidden object that survives
	/// scene loads. The object is made on first use and made again if something destroyed it.
	/// </summary>
	public class StaticCoroutinableObject : MonoBehaviour {

		private static StaticCoroutinableObject _instance;

		private static StaticCoroutinableObject Instance {
			get {
				// A destroyed instance compares equal to null, so it is replaced here.
				if (_instance == null) {
					GameObject host = new GameObject("StaticCoroutinableObject");
					host.hideFlags = HideFlags.HideInHierarchy;
					DontDestroyOnLoad(host);
					_instance = host.AddComponent<StaticCoroutinableObject>();
				}
				return _instance;
			}
		}

		public static Coroutine StartACoroutine(IEnumerator routine) {
			return Instance.StartCoroutine(routine);
		}

		/// <summary>
		/// Resolves with null after the given number of frame ends; 0 or less resolves at the first
		/// step of the coroutine, before returning.
		/// </summary>
		public static IPromise<object> WaitForEndOfFrameAsPromise(int frames) {
			Promise<object> promise = new Promise<object>();
			StartACoroutine(WaitForEndOfFrames(frames, promise));
			return promise;
		}

		private static IEnumerator WaitForEndOfFrames(int frames, Promise<object> promise) {
			for (int i = 0; i < frames; i++) {
				yield return new WaitForEndOfFrame();
			}
			promise.Resolve(null);
		}
	}
}
