/*
 * Exercises the PlayMaker save, load, delete and count actions, along with the filter and display
 * types around them, by running each action as the single state of an FSM through Host.RunState.
 * Each test first reads or writes the static global variable set through G. PMSaveGame writes a
 * slot file at Saves/save{n}.sav, and the load actions read it back into those globals. A
 * PMGlobalVarFilter decides which globals take part. The helpers return either the FSM's active
 * state name or the value an action wrote into a variable, so each assertion can read which event
 * fired and which scene was chosen. Every test starts with Fresh because the globals and
 * CrystalCrows save count are shared static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Code.com.dravevik.crowcountry;
using com.dravevik.playmaker;
using HutongGames.PlayMaker;
using TMPro;
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// Every helper and assertion reads and writes globals through this one shared set, so a test
    /// that skips Fresh inherits whatever the previous test left behind.
    /// </summary>
    static FsmVariables G => PlayMakerGlobals.Instance.Variables;

    /// <summary>
    /// Rebuilds every typed global array with known values and zeroes the running save count.
    /// AssertOriginal checks against exactly these values. CrystalCrows keeps its default of 0.
    /// </summary>
    static void Fresh()
    {
        Host.Fresh();
        CrowCountrySave.currentSaveCount = 0;
        G.FloatVariables = new[] { new FsmFloat("Health") { Value = 10 }, new FsmFloat("Secret") { Value = 1 } };
        G.IntVariables = new[] { new FsmInt("Coins") { Value = 5 }, new FsmInt("CrystalCrows") };
        G.BoolVariables = new[] { new FsmBool("Door") { Value = true } };
        G.StringVariables = new[] { new FsmString("Name") { Value = "Mara" } };
        G.Vector3Variables = new[] { new FsmVector3("Pos") { Value = new Vector3(1, 2, 3) } };
        G.ColorVariables = new[] { new FsmColor("Tint") { Value = new Color(.1f, .2f, .3f, .4f) } };
        G.ArrayVariables = new[] { new FsmArray("Keys") { ElementType = VariableType.Int, Values = new object[] { 1, 2, 3 } } };
    }

    /// <summary>
    /// Overwrites every value Fresh set, apart from CrystalCrows, so a later load that restores
    /// them is visible. Keys is changed in place through Set, which keeps the same FsmArray object
    /// for the identity checks.
    /// </summary>
    static void Change()
    {
        G.FindFsmFloat("Health").Value = 0;
        G.FindFsmFloat("Secret").Value = 9;
        G.FindFsmInt("Coins").Value = 0;
        G.FindFsmBool("Door").Value = false;
        G.FindFsmString("Name").Value = "x";
        G.FindFsmVector3("Pos").Value = Vector3.zero;
        G.FindFsmColor("Tint").Value = Color.black;
        for (int i = 0; i < 3; i++) G.FindFsmArray("Keys").Set(i, 0);
    }

    /// <summary>
    /// Returns the FSM rather than a result, so callers read Fsm.ActiveStateName to see whether
    /// isSuccess or isFailure fired. play sets isGameplay, which the save count tests show is what
    /// advances the count.
    /// </summary>
    static PlayMakerFSM Save(int slot, PMGlobalVarFilter f = null, string scene = "Town", string point = "Bench", bool play = false) =>
        Host.RunState(new PMSaveGame { slotID = slot, savePointScene = scene, savePointName = point, filter = f, isGameplay = play,
            isSuccess = new FsmEvent("isSuccess"), isFailure = new FsmEvent("isFailure") });

    static string Load(int slot, PMGlobalVarFilter f = null, TextAsset bytes = null, bool play = true)
    {
        // Starts as "none" so a test can tell whether the action wrote a scene at all. It stays
        // "none" for an empty or unreadable slot.
        var scene = new FsmString("scene") { Value = "none" };
        Host.RunState(new PMLoadGame { slotID = slot, sceneToLoad = scene, filter = f, bytesToLoad = bytes, isGameplay = play });
        return scene.Value;
    }

    static (string state, string scene) Latest()
    {
        var scene = new FsmString("scene") { Value = "none" };
        // Returns both which event the action fired and the scene it wrote, so one assertion
        // covers both outcomes.
        var fsm = Host.RunState(new PMLoadLatestSlot { loadedData = new FsmEvent("loadedData"), noData = new FsmEvent("noData"), sceneToLoad = scene });
        return (fsm.Fsm.ActiveStateName, scene.Value);
    }

    static string Delete(int slot) =>
        Host.RunState(new PMDeleteSave { slotID = slot, isSuccess = new FsmEvent("isSuccess"), isFailure = new FsmEvent("isFailure") }).Fsm.ActiveStateName;

    static int Count()
    {
        // Starts at -1 so that an action that never writes can be told apart from a real count of
        // 0.
        var n = new FsmInt("n") { Value = -1 };
        Host.RunState(new PMGetSaveCount { saveCount = n });
        return n.Value;
    }

    /// <summary>
    /// Lists all current globals, then switches off only the named ones. With no names, every
    /// global stays on except GameObject globals, which GrabGlobals starts off.
    /// </summary>
    static PMGlobalVarFilter Filter(params string[] off)
    {
        var f = ScriptableObject.CreateInstance<PMGlobalVarFilter>();
        f.GrabGlobals(true);
        foreach (var s in f.globalVars) if (Array.IndexOf(off, s.name) >= 0) s.include = false;
        return f;
    }

    /// <summary>
    /// Secret and CrystalCrows are left out because some tests exclude or change them.
    /// </summary>
    static void AssertOriginal()
    {
        Assert.Equal(10, G.FindFsmFloat("Health").Value);
        Assert.Equal(5, G.FindFsmInt("Coins").Value);
        Assert.True(G.FindFsmBool("Door").Value);
        Assert.Equal("Mara", G.FindFsmString("Name").Value);
        Assert.Equal(new Vector3(1, 2, 3), G.FindFsmVector3("Pos").Value);
        Assert.Equal(new Color(.1f, .2f, .3f, .4f), G.FindFsmColor("Tint").Value);
        Assert.Equal(new object[] { 1, 2, 3 }, G.FindFsmArray("Keys").Values);
    }

    // Rewrites a saved slot's time, as a slot saved at that moment would hold.
    static void SlotAt(int id, long time)
    {
        Save(id, scene: "S" + id);
        // Reads the slot back, overwrites lastSaveTime and serializes it again with
        // BinaryFormatter, so PMLoadLatestSlot sees the chosen time. The scene "S" + id lets a
        // test tell from the scene alone which slot was picked.
        string path = "Saves/save" + id + ".sav";
        var slot = CrowCountrySave.BytesToSaveSlot(File.ReadAllBytes(path));
        slot.lastSaveTime = time;
        using var fs = File.Create(path);
        new BinaryFormatter().Serialize(fs, slot);
    }

    static SaveSlotDisplay Display(CrowCountrySaveSlotID id)
    {
        var go = new GameObject("Slot");
        // Stays inactive until every field is set, so the component's enable-time refresh sees all
        // of its targets when the object is activated at the end.
        go.SetActive(false);
        var d = go.AddComponent<SaveSlotDisplay>();
        d.slotID = id;
        d.emptyContainer = new GameObject("Empty");
        d.hasDataContainer = new GameObject("Data");
        d.saveNumber = new GameObject("N").AddComponent<TextMeshProUGUI>();
        d.saveDate = new GameObject("D").AddComponent<TextMeshProUGUI>();
        d.saveLocation = new GameObject("L").AddComponent<TextMeshProUGUI>();
        go.SetActive(true);
        return d;
    }

    [Fact]
    public void SaveGameWritesFilteredGlobalsAndLoadGameSetsThemBackInPlace()
    {
        Fresh();
        var health = G.FindFsmFloat("Health");
        var keys = G.FindFsmArray("Keys");
        // Secret is filtered out of the save, so after the load it keeps the 9 that Change wrote
        // while everything else returns to the Fresh values.
        Assert.Equal("isSuccess", Save(2, Filter("Secret")).Fsm.ActiveStateName);
        Assert.True(File.Exists("Saves/save2.sav"));
        Change();
        Assert.Equal("Town", Load(2));
        AssertOriginal();
        Assert.Equal(9, G.FindFsmFloat("Secret").Value);
        // The load writes values into the existing FsmFloat and FsmArray objects instead of
        // swapping in new ones, so references that FSMs already hold stay valid.
        Assert.Same(health, G.FindFsmFloat("Health"));
        Assert.Same(keys, G.FindFsmArray("Keys"));
    }

    [Fact]
    public void SaveGameSendsFailureWhenTheSlotFileCannotBeWritten()
    {
        Fresh();
        // A directory sitting at the slot's file path makes the write fail, and that failure must
        // surface as the isFailure event.
        Directory.CreateDirectory("Saves/save1.sav");
        Assert.Equal("isFailure", Save(1).Fsm.ActiveStateName);
    }

    [Fact]
    public void LoadFilterKeepsExcludedUnlistedAndUnsavedGlobals()
    {
        Fresh();
        Save(1);
        // Coins is listed but excluded, and Name is removed from the list entirely. Both keep
        // their changed values after the load.
        var f = Filter("Coins");
        f.globalVars.RemoveAll(s => s.name == "Name");
        Change();
        // The float globals are replaced after saving: Secret disappears and New appears. New is
        // not in the save, so it keeps 7, while Health, which is listed and included, is restored
        // to 10.
        G.FloatVariables = new[] { G.FindFsmFloat("Health"), new FsmFloat("New") { Value = 7 } };
        Load(1, f);
        Assert.Equal(10, G.FindFsmFloat("Health").Value);
        Assert.Equal(0, G.FindFsmInt("Coins").Value);
        Assert.Equal("x", G.FindFsmString("Name").Value);
        Assert.Equal(7, G.FindFsmFloat("New").Value);
        Assert.True(G.FindFsmBool("Door").Value);
    }

    [Fact]
    public void LoadGameFromTextAssetIgnoresSlotAndZeroesSaveCount()
    {
        Fresh();
        Save(1, play: true);
        // The file is copied into a TextAsset and then deleted, so the load can only succeed from
        // the bytes. The slot number 3 passed to Load is ignored.
        var asset = new TextAsset(File.ReadAllBytes("Saves/save1.sav"));
        File.Delete("Saves/save1.sav");
        Change();
        Assert.Equal("Town", Load(3, bytes: asset));
        AssertOriginal();
        // The save was a gameplay save, but loading from a TextAsset leaves the count at 0.
        Assert.Equal(0, Count());
    }

    [Fact]
    public void LoadGameOfEmptySlotLeavesGlobalsAndScene()
    {
        Fresh();
        Change();
        // An empty slot writes no scene and leaves Change's values in place.
        Assert.Equal("none", Load(2));
        Assert.Equal(0, G.FindFsmFloat("Health").Value);
    }

    [Fact]
    public void LoadLatestSlotLoadsTheLastSavedSlotAndItsCount()
    {
        Fresh();
        G.FindFsmFloat("Health").Value = 1;
        // Slots are saved in the order 1, 3, 2 with distinct Health values. The newest save
        // therefore shows up as scene B with Health 2, not as the highest slot number.
        Save(1, scene: "A", play: true);
        G.FindFsmFloat("Health").Value = 3;
        Save(3, scene: "C", play: true);
        G.FindFsmFloat("Health").Value = 2;
        Save(2, scene: "B", play: true);
        Change();
        // Count ends at 3, the value stored with the third gameplay save, not 10. The count comes
        // from the loaded slot rather than the running counter.
        CrowCountrySave.currentSaveCount = 10;
        Assert.Equal(("loadedData", "B"), Latest());
        Assert.Equal(2, G.FindFsmFloat("Health").Value);
        Assert.Equal(3, Count());
    }

    // Times 0 leave the slot empty.
    [Theory]
    [InlineData(5, 7, 7, "S2")]
    [InlineData(7, 5, 7, "S1")]
    [InlineData(7, 7, 5, "S1")]
    [InlineData(0, 0, 4, "S3")]
    [InlineData(0, 6, 6, "S2")]
    public void LoadLatestSlotPicksNewestAndLowerSlotOnTie(long t1, long t2, long t3, string scene)
    {
        Fresh();
        long[] times = { t1, t2, t3 };
        // Only slots with a positive time are written. (7,5,7): slots 1 and 3 tie at 7 and the
        // lower slot wins, giving S1. (0,0,4): only slot 3 exists, giving S3.
        for (int i = 0; i < 3; i++) if (times[i] > 0) SlotAt(i + 1, times[i]);
        Assert.Equal(("loadedData", scene), Latest());
    }

    [Fact]
    public void LoadLatestSlotSendsNoDataWithoutSaves()
    {
        Fresh();
        // With no slot files, noData fires and the scene is never written.
        Assert.Equal(("noData", "none"), Latest());
    }

    [Fact]
    public void EmptySavePointNamesFallBackToLoungeAndSaveScene()
    {
        Fresh();
        // Empty scene and point names are saved and then read back as the fallback scene path and
        // the "LOUNGE" label.
        Save(1, scene: "", point: "");
        Assert.Equal("Scenes/Prefab/areas/Corridors/Save", Latest().scene);
        Assert.Equal("LOUNGE", Display(CrowCountrySaveSlotID.SLOT_1).saveLocation.text);
    }

    [Serializable]
    class NotASave
    {
        /// <summary>
        /// Set only by the OnDeserializing callback, so it shows whether a deserializer ever
        /// constructed this type.
        /// </summary>
        public static bool built;
        [System.Runtime.Serialization.OnDeserializing] void Built(System.Runtime.Serialization.StreamingContext c) => built = true;
    }

    /// <summary>
    /// Serializes with BinaryFormatter, the same formatter SlotAt uses for slot files.
    /// </summary>
    static byte[] Bytes(object o)
    {
        using var ms = new MemoryStream();
        new BinaryFormatter().Serialize(ms, o);
        return ms.ToArray();
    }

    [Fact]
    public void LoadGameBuildsNoTypeThatASaveDoesNotHold()
    {
        Fresh();
        NotASave.built = false;
        Directory.CreateDirectory("Saves");
        // The file holds a foreign type at the top level. Loading must write no scene and never
        // construct it.
        File.WriteAllBytes("Saves/save1.sav", Bytes(new NotASave()));
        Assert.Equal("none", Load(1));
        Assert.False(NotASave.built);
        // Here the foreign type sits inside a real slot's globalVarsBytes, so the inner data must
        // be refused too.
        File.WriteAllBytes("Saves/save1.sav", Bytes(new CrowCountrySaveSlot { globalVarsBytes = Bytes(new NotASave()) }));
        Assert.Equal("none", Load(1));
        Assert.False(NotASave.built);
    }

    [Fact]
    public void DeleteSaveRemovesFileAndFailsWhereThereIsNone()
    {
        Fresh();
        // Deleting a slot that has no file fails, and deleting slot 2 while only slot 1 exists
        // fails as well.
        Assert.Equal("isFailure", Delete(1));
        Save(1);
        Assert.Equal("isFailure", Delete(2));
        Assert.Equal("isSuccess", Delete(1));
        Assert.False(File.Exists("Saves/save1.sav"));
    }

    [Fact]
    public void SlotDisplayShowsEmptyPanelThenSlotDataOnNextEnable()
    {
        Fresh();
        var d = Display(CrowCountrySaveSlotID.SLOT_2);
        Assert.True(d.emptyContainer.activeSelf);
        Assert.False(d.hasDataContainer.activeSelf);
        // Saving while the display is disabled and then enabling it shows that it reads slot data
        // on enable.
        d.gameObject.SetActive(false);
        Save(1, play: true);
        Save(2, play: true);
        d.gameObject.SetActive(true);
        Assert.False(d.emptyContainer.activeSelf);
        Assert.True(d.hasDataContainer.activeSelf);
        // Slot 2 holds the second gameplay save, so its number shows "2". The date is compared as
        // today's UTC short date.
        Assert.Equal("2", d.saveNumber.text);
        Assert.Equal(DateTime.UtcNow.ToShortDateString(), d.saveDate.text);
        Assert.Equal("Bench", d.saveLocation.text);
    }

    [Fact]
    public void SaveCountCountsGameplaySavesAndFollowsGameplayLoads()
    {
        Fresh();
        Save(1, play: true);
        Save(2, play: true);
        // A non-gameplay save does not advance the count, so three saves give 2.
        Save(3);
        Assert.Equal(2, Count());
        // A gameplay load sets the count to the loaded slot's stored value (slot 1 stored 1). A
        // non-gameplay load of slot 3 leaves it unchanged.
        Load(1);
        Assert.Equal(1, Count());
        Load(3, play: false);
        Assert.Equal(1, Count());
    }

    [Theory]
    [InlineData(41, false)]
    [InlineData(42, true)]
    public void CheckForCrystalCrowsNeeds42InAnySlotAndLeavesGlobals(int crows, bool found)
    {
        Fresh();
        // Slot 1 holds 0 crows and slot 3 holds the test value. Resetting the global to 0 before
        // the check shows the action reads the saves and leaves the global alone.
        Save(1);
        G.FindFsmInt("CrystalCrows").Value = crows;
        Save(3);
        G.FindFsmInt("CrystalCrows").Value = 0;
        var zap = new FsmBool("ZapgirlEver");
        Host.RunState(new PMCheckForCrystalCrows { zapgirlEverGlobal = zap });
        Assert.Equal(found, zap.Value);
        Assert.Equal(0, G.FindFsmInt("CrystalCrows").Value);
    }

    [Fact]
    public void GrabGlobalsOnEmptyListTakesEverySortedGlobalWithGameObjectsOff()
    {
        Fresh();
        G.GameObjectVariables = new[] { new FsmGameObject("cam") };
        var f = Filter();
        // The expected order ignores letter case: "cam" sorts before "Coins".
        Assert.Equal(new[] { "cam", "Coins", "CrystalCrows", "Door", "Health", "Keys", "Name", "Pos", "Secret", "Tint" },
            f.globalVars.ConvertAll(s => s.name));
        Assert.False(f.IsIncluded("cam"));
        Assert.True(f.IsIncluded("Coins"));
        // A name missing from the list counts as not included.
        Assert.False(f.IsIncluded("Missing"));
        f.globalVars.Clear();
        // On an empty list, passing false adds every global switched off.
        f.GrabGlobals(false);
        Assert.DoesNotContain(f.globalVars, s => s.include);
    }

    [Fact]
    public void GrabGlobalsOnPartialListAddsMissingAndKeepsFlags()
    {
        Fresh();
        var f = ScriptableObject.CreateInstance<PMGlobalVarFilter>();
        // Health is pre-listed with include left at its default false, which GrabGlobals keeps.
        // Only the missing globals are added, switched on.
        f.globalVars = new List<GlobalVarSetting> { new GlobalVarSetting { name = "Health", type = VariableType.Float } };
        f.GrabGlobals(true);
        Assert.Equal(G.Count, f.globalVars.Count);
        Assert.False(f.IsIncluded("Health"));
        Assert.True(f.IsIncluded("Coins"));
        // A second grab with false adds nothing new and does not reset existing flags.
        f.GrabGlobals(false);
        Assert.True(f.IsIncluded("Coins"));
    }

    [Fact]
    public void VarResetPutsFsmVariablesBackWhenTheRigDeactivates()
    {
        Fresh();
        var root = new GameObject("Root");
        // The root stays inactive while the FSM variables are set, so the resetter captures hp 3
        // and "calm" when the root is activated.
        root.SetActive(false);
        var child = new GameObject("Child");
        child.transform.SetParent(root.transform);
        var fsm = child.AddComponent<PlayMakerFSM>();
        fsm.Fsm.Variables.IntVariables = new[] { new FsmInt("hp") { Value = 3 } };
        fsm.Fsm.Variables.StringVariables = new[] { new FsmString("mood") { Value = "calm" } };
        var reset = root.AddComponent<PlayMakerVarReset>();
        root.SetActive(true);
        fsm.Fsm.Variables.FindFsmInt("hp").Value = 0;
        fsm.Fsm.Variables.FindFsmString("mood").Value = "angry";
        // The values are changed and the FSM is disabled, so Deactivate must restore both the
        // variables and the enabled flag.
        fsm.enabled = false;
        var rig = new GameObject("Rig").AddComponent<CharacterAndCamera>();
        rig.resetters = new List<com.dravevik.general.reset.AbstractResetter> { reset };
        // The rig runs each resetter in its list, and this one restores the captured values.
        rig.Deactivate();
        Assert.Equal(3, fsm.Fsm.Variables.FindFsmInt("hp").Value);
        Assert.Equal("calm", fsm.Fsm.Variables.FindFsmString("mood").Value);
        Assert.True(fsm.enabled);
    }

    [Fact]
    public void SaveKeepsVectorsAndColorsAndLoadsSceneObjectsAsNull()
    {
        Fresh();
        var cam = new GameObject("Cam");
        G.Vector2Variables = new[] { new FsmVector2("V2") { Value = new Vector2(4, 5) } };
        G.GameObjectVariables = new[] { new FsmGameObject("Cam") { Value = cam } };
        G.ObjectVariables = new[] { new FsmObject("Obj") { Value = new UnityEngine.Object { name = "o" } } };
        G.ArrayVariables = new[] { new FsmArray("Quads") { Values = new object[] { new Vector4(1, 2, 3, 4) } } };
        // V2, Pos, Tint and the Vector4 inside Quads round-trip through the save. The scene object
        // globals do not.
        Save(1);
        G.FindFsmVector2("V2").Value = Vector2.zero;
        G.FindFsmVector3("Pos").Value = Vector3.zero;
        G.FindFsmColor("Tint").Value = Color.black;
        G.FindFsmArray("Quads").Set(0, Vector4.zero);
        Load(1);
        Assert.Equal(new Vector2(4, 5), G.FindFsmVector2("V2").Value);
        Assert.Equal(new Vector3(1, 2, 3), G.FindFsmVector3("Pos").Value);
        Assert.Equal(new Color(.1f, .2f, .3f, .4f), G.FindFsmColor("Tint").Value);
        Assert.Equal(new Vector4(1, 2, 3, 4), G.FindFsmArray("Quads").Get(0));
        // Scene objects come back as null after the load, but the camera object itself still
        // exists.
        Assert.True(G.FindFsmGameObject("Cam").Value == null);
        Assert.True(G.FindFsmObject("Obj").Value == null);
        Assert.True(cam != null);
    }
}
