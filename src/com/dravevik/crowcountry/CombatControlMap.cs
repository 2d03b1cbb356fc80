/*
 * Keeps player 0's Rewired controller layout in step with the PlayMaker global bool
 * SETTINGSCombatControls. Awake reads the value and applies the layout two frames later. Update
 * applies it again whenever the global changes.
 */
using com.dravevik.general;
using com.dravevik.general.promises;
using Rewired;
using UnityEngine;
using HutongGames.PlayMaker;

namespace com.dravevik.crowcountry
{
public class CombatControlMap : MonoBehaviour
{
    private void Awake()
    {
        _settingCombatControls = PlayMakerGlobals.Instance.Variables.FindFsmBool("SETTINGSCombatControls");
        _classicMode = _settingCombatControls.Value;

        StaticCoroutinableObject.WaitForEndOfFrameAsPromise(2).ThenDo((o) =>
        {
            SetMap();
        });
    }

    private void Update()
    {
        if (_settingCombatControls.Value != _classicMode)
        {
            _classicMode = _settingCombatControls.Value;
            SetMap();
        }
    }

    private void SetMap()
    {
        ControllerMapLayoutManager layout = ReInput.players.GetPlayer(0).controllers.maps.layoutManager;
        // Rule set 0 is on in classic mode and rule set 1 otherwise, so exactly one of the first
        // two is enabled. The layout must have at least two rule sets.
        layout.ruleSets[0].enabled = _classicMode;
        layout.ruleSets[1].enabled = !_classicMode;
        // Apply conditional rules
        layout.Apply();
    }

    private bool _classicMode;
    private FsmBool _settingCombatControls;
}

}
