/*
 * Creates a Steamworks-backed API on Awake and stores it in a static field shared with the static
 * ShowStorePage. Achievements are loaded at once if already logged in, otherwise after login.
 */
using com.dravevik.general.apis;
using UnityEngine;

namespace Code.com.dravevik.general.apis
{
    public class PlatformAPI : MonoBehaviour
    {
        public uint steamDemoID;
        public uint steamFullGameID;
        
        public string gameCoreStoreID;

        public static AbstractAPI api;
        
        public void Awake()
        {
            api = new SteamworksAPI(steamFullGameID, steamDemoID);
            if (api != null)
            {
                if (api.IsLoggedIn()) {
                    api.LoadAchievements();
                }
                else {
                    // LoadAchievements is chained with Then so it runs only after LogIn's result
                    // arrives.
                    api.LogIn().Then(o => api.LoadAchievements());
                }
            }
        }

        /// <summary>
        /// Does nothing until some PlatformAPI has run Awake and set api.
        /// </summary>
        public static void ShowStorePage()
        {
            if (api != null)
            {
                api.ShowStorePage();
            }
        }
    }
}
