/*
 * Base for a platform service that logs in and tracks achievements, with each operation answered
 * through a promise. The flag fields and the achievement dictionary hold state for subclasses to
 * set, and the virtual getters read them unless overridden. OnSuspend and ShowStorePage do nothing
 * here.
 */
using System.Collections.Generic;
using com.dravevik.general.promises;
using Steamworks;

namespace com.dravevik.general.apis
{
    public abstract class AbstractAPI
    {
        protected Dictionary<string, bool> _achievementsComplete = new Dictionary<string, bool>();
        protected bool _isLoggedIn;
        protected bool _isLoggingIn;
        protected bool _isReadyForAchievements;

        public abstract IPromise<bool> LogIn();
        public abstract IPromise<bool> LoadAchievements();

        public virtual bool IsLoggedIn()
        {
            return _isLoggedIn;
        }

        public virtual bool IsLoggingIn()
        {
            return _isLoggingIn;
        }

        public virtual bool IsReadyForAchievements()
        {
            return _isReadyForAchievements;
        }

        /// <summary>
        /// False when the dictionary is null, lacks the id, or stores false for it.
        /// </summary>
        public virtual bool IsAchievementComplete(string id)
        {
            return _achievementsComplete != null && _achievementsComplete.ContainsKey(id) &&
                   _achievementsComplete[id];
        }

        public abstract IPromise<bool> SubmitAchievement(string id);

        public abstract IPromise<bool> ShowAchievements();

        public abstract IPromise<bool> ClearAchievement(string id);

        public virtual void OnSuspend(bool suspended)
        {
        }

        public virtual void ShowStorePage()
        {
        }
    }
}
