/*
 * Turns entries of the PlayMaker global bool array TrophyArray into platform achievements for ids
 * 1 to 15. Once the platform API is ready, Update records which ids are already complete and then
 * checks the array every 31 frames, submitting each set entry that is not yet unlocked. After a
 * submit, the id waits out a short countdown before it can be submitted again. A successful submit
 * marks the id unlocked so that later checks skip it. steamIDs maps an id to its platform string
 * and needs at least 16 entries, because id 15 reads index 15.
 */
using System;
using System.Collections.Generic;
using Code.com.dravevik.general.apis;
using UnityEngine;
using HutongGames.PlayMaker;
using Random = UnityEngine.Random;

namespace com.dravevik.crowcountry
{
using Object = UnityEngine.Object;

public class CrowCountryAchievements : MonoBehaviour
{
    public List<string> steamIDs;
    public int testAchieve = 1;

    /// <summary>
    /// Per-id count of checks left before a retry is allowed. Index 0 is never used.
    /// </summary>
    private int[]          _attemptMade = new int[16];
    private bool[]           _alreadyUnlocked = new bool[16];
    private bool            _checkedUnlocked;
    private int                         _achieveCheckTick;

    void ClickTestAchieve()
    {
        if(PlatformAPI.api != null && PlatformAPI.api.IsReadyForAchievements())
        {
            UnlockIfNot(testAchieve);
        }
        else
        {
            Debug.Log("Steam not working");
        }
    }

    /// <summary>
    /// Clears only the achievement for testAchieve. Does nothing when the API is missing or not
    /// ready.
    /// </summary>
    void ResetAchievements()
    {
        if(PlatformAPI.api != null && PlatformAPI.api.IsReadyForAchievements())
        {
            var str = GetIDString(testAchieve);
            PlatformAPI.api.ClearAchievement(str);
        }

    }

    private string GetIDString(int id)
    {
        return steamIDs[id];
    }

    void Update()
    {
        var api = PlatformAPI.api;
        if(PlatformAPI.api != null && PlatformAPI.api.IsReadyForAchievements())
        {
            if(!_checkedUnlocked)
            {
                for(int i = 1; i <= 15; i++)
                {
                    _alreadyUnlocked[i] = PlatformAPI.api.IsAchievementComplete(GetIDString(i));
                }

                _checkedUnlocked = true;
            }

            _achieveCheckTick++;
            // The counter reaches 31 before it resets, so the trophy array is read once every 31
            // frames.
            if(_achieveCheckTick > 30)
            {
                _achieveCheckTick = 0;
                var array = PlayMakerGlobals.Instance.Variables.FindFsmArray("TrophyArray");
                array.SaveChanges();
                var arrayVars = array.boolValues;
                for(int i = 1; i <= 15; i++)
                {
                    if(arrayVars[i] && _attemptMade[i] == 0)
                    {
                        UnlockIfNot(i);
                    }
                    if(_attemptMade[i] > 0)
                    {
                        _attemptMade[i]--;
                    }
                }
            }
        }
        
    }

    private void UnlockIfNot(int id)
    {
        if(_alreadyUnlocked[id])
        {
            return;
        }

        var idStr = GetIDString(id);
        if(!PlatformAPI.api.IsAchievementComplete(idStr))
        {
            // The id is marked unlocked only on a true result. A false result leaves it to be
            // retried once the countdown runs out.
            PlatformAPI.api.SubmitAchievement(idStr).ThenDo((o) =>
                {
                    if(o)
                    {
                        _alreadyUnlocked[id] = true;
                    }
                });

            // Set as soon as the submit is made. Update lowers it to 9 in the same check, so the
            // id is skipped for the next nine checks and retried on the tenth, about 310 frames
            // later.
            _attemptMade[id] = 10;
        }
        
    }

}

}
