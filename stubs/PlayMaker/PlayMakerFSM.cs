// Stand-in for the PlayMaker FSM runtime: the PlayMakerFSM component and PlayMakerGlobals (global namespace).
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public static List<PlayMakerFSM> FsmList { get; } = new List<PlayMakerFSM>();

    private Fsm fsm = new Fsm();

    public Fsm Fsm => fsm;
    public bool Active => enabled && gameObject.activeInHierarchy && fsm.Started && fsm.ActiveState != null;

    private void Awake()
    {
        fsm.Owner = this;
        FsmList.RemoveAll(f => f == null);
        if (!FsmList.Contains(this)) FsmList.Add(this);
    }

    private void Start()
    {
        fsm.Owner = this;
        fsm.Start();
    }

    // Re-entering the start state happens only for FSMs that already started (Start does the first time).
    private void OnEnable()
    {
        if (fsm.Started && fsm.RestartOnEnable) fsm.Start();
    }

    private void OnDisable()
    {
        if (fsm.RestartOnEnable) fsm.Stop();
    }

    private void OnDestroy() => FsmList.Remove(this);

    private void Update() => fsm.Update();
    private void LateUpdate() => fsm.LateUpdate();
    private void FixedUpdate() => fsm.FixedUpdate();

    private void OnGUI()
    {
        if (fsm.HandleOnGUI) fsm.OnGUI();
    }
}

public class PlayMakerGlobals
{
    private static PlayMakerGlobals instance;
    private FsmVariables variables = new FsmVariables();

    public static PlayMakerGlobals Instance => instance ??= new PlayMakerGlobals();

    public FsmVariables Variables { get => variables; set => variables = value ?? new FsmVariables(); }

    // Host call: empties the global variables in place and forgets destroyed FSMs.
    public static void Reset()
    {
        Instance.Variables.Clear();
        PlayMakerFSM.FsmList.RemoveAll(f => f == null);
    }
}
