/*
 * Starts Steam at construction and maps the achievement calls onto Steam's achievement and overlay
 * functions. Every promise it returns is already resolved when returned. Steam is touched only
 * while SteamClient.IsValid holds, so after a failed start the object still answers. In that case
 * submits resolve false, completion reads false, and the store page opens in a browser.
 */
using System;
using com.dravevik.general.promises;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

namespace com.dravevik.general.apis
{
    public class SteamworksAPI : AbstractAPI
    {
        private uint _fullGameID;
        private uint _demoID;

        public SteamworksAPI(uint fullGameID, uint demoID = 0)
        {
            _fullGameID = fullGameID;
            _demoID = demoID;
            // A failure to start Steam is logged and swallowed, so the constructor does not throw;
            // later calls check SteamClient.IsValid instead.
            try
            {
                SteamClient.Init(_fullGameID);
                Debug.Log("Steam working");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message + " " + e.StackTrace);
            }
        }

        public override void OnSuspend(bool paused)
        {
        }

        public override bool IsLoggedIn()
        {
            // Reads Steam's own state rather than the base flag, so it is false whenever the
            // client failed to start.
            return SteamClient.IsValid && SteamClient.IsLoggedOn;
        }

        public override bool IsLoggingIn()
        {
            return false;
        }

        public override IPromise<bool> LogIn()
        {
            return Promise<bool>.Resolved(true);
        }

        public override IPromise<bool> LoadAchievements()
        {
            Debug.Log("Steam load achievements");
            // Only sets the base flag; completion is read from Steam on each call in
            // IsAchievementComplete, not from the base dictionary.
            _isReadyForAchievements = true;
            return Promise<bool>.Resolved(true);
        }

        public override IPromise<bool> SubmitAchievement(string id)
        {
            if (SteamClient.IsValid)
            {
                Achievement achievement = new Achievement(id);
                        
                // Trigger's boolean becomes the promise result.
                var result = achievement.Trigger();
                Debug.Log("Submitting achievement "+id+", result "+result);
        
                return Promise<bool>.Resolved(result);
            }
            return Promise<bool>.Resolved(false);
        }

        public override bool IsAchievementComplete(string id)
        {
            if (SteamClient.IsValid)
            {
                Achievement achievement = new Achievement(id);
                return achievement.State;
            }
            return false;
        }

        public override IPromise<bool> ShowAchievements()
        {
            if (SteamClient.IsValid)
            {
                SteamFriends.OpenOverlay("achievements");
            }
            return Promise<bool>.Resolved(true);
        }

        public override IPromise<bool> ClearAchievement(string id)
        {
            if (SteamClient.IsValid)
            {
                Achievement achievement = new Achievement(id);
                // Clear runs inside the log string, so its result is only logged and the promise
                // resolves true either way.
                Debug.Log("Clearing " + id + " - " + achievement.Clear());
            }
            return Promise<bool>.Resolved(true);
        }

        public override void ShowStorePage()
        {
            // With Steam not running or its overlay off, the app's store web page opens through
            // Application.OpenURL instead.
            if (SteamClient.IsValid &&
                SteamUtils.IsOverlayEnabled)
            {
                SteamFriends.OpenStoreOverlay(_fullGameID, OverlayToStoreFlag.None);
            }
            else
            {
                Application.OpenURL("https://store.steampowered.com/app/"+_fullGameID);
            }
        }
    }
}
