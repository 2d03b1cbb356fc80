using System.IO;
using HutongGames.PlayMaker;
using I2.Loc;
using Rewired;
using Steamworks;
using UnityEngine;

/// <summary>
/// The test host's part of the engine: a fresh scene and libraries for each test, and an FSM
/// built the way the editor lays one out.
/// </summary>
public static class Host
{
    public static void Fresh()
    {
        Engine.Reset();
        PlayMakerGlobals.Reset();
        LocalizationManager.Reset();
        SteamClient.Shutdown();
        ReInput.Reset();
        DG.Tweening.DOTween.ClearCount = 0;
        Gizmos.Lines.Clear();
        StaticBatchingUtility.Combined.Clear();
        RenderTexture.active = null;
        if (Directory.Exists("Saves")) Directory.Delete("Saves", true);
    }

    /// <summary>
    /// A PlayMakerFSM whose start state runs the actions; each named event leads to a state of
    /// the same name. Steps one frame, so the FSM has started and entered its state.
    /// </summary>
    public static PlayMakerFSM RunState(GameObject owner, FsmStateAction[] actions, params string[] events)
    {
        var fsm = owner.AddComponent<PlayMakerFSM>();
        var state = fsm.Fsm.AddState("Run", actions);
        foreach (var e in events)
        {
            fsm.Fsm.AddState(e);
            state.AddTransition(e, e);
        }
        Engine.Frame();
        return fsm;
    }

    public static PlayMakerFSM RunState(params FsmStateAction[] actions) =>
        RunState(new GameObject("FSM"), actions, EventNames(actions));

    // The FsmEvent fields of the actions, so each gets a state of its own name.
    static string[] EventNames(FsmStateAction[] actions)
    {
        var names = new System.Collections.Generic.List<string>();
        foreach (var a in actions)
            foreach (var f in a.GetType().GetFields())
                if (f.FieldType == typeof(FsmEvent) && f.GetValue(a) is FsmEvent e && !names.Contains(e.Name))
                    names.Add(e.Name);
        return names.ToArray();
    }
}
