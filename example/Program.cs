// The start: does the engine's part over the stand-ins in stubs/ (builds a small scene the way a
// scene load would, steps frames) and prints what the project's own classes did.
using System;
using System.Collections.Generic;
using System.IO;
using Code.com.dravevik.general.apis;
using com.dravevik.general.animation.flan;
using com.dravevik.general.localisation;
using com.dravevik.playmaker;
using HutongGames.PlayMaker;
using I2.Loc;
using TMPro;
using UnityEngine;

// Saves go to Saves/ under this folder.
string runFolder = Path.Combine(Path.GetTempPath(), "game-example");
Directory.CreateDirectory(runFolder);
Directory.SetCurrentDirectory(runFolder);
if (Directory.Exists("Saves")) Directory.Delete("Saves", true);
Engine.Reset();
Console.WriteLine("Saves folder: " + Path.Combine(runFolder, "Saves"));

// Platform: the PlatformAPI logs in to Steam and loads achievements when it wakes.
var platform = new GameObject("Platform");
platform.SetActive(false);
platform.AddComponent<PlatformAPI>().steamFullGameID = 480;
platform.SetActive(true);
PlatformAPI.api.SubmitAchievement("ACH_1");
Console.WriteLine("Achievement ACH_1 complete: " + PlatformAPI.api.IsAchievementComplete("ACH_1"));

// Save and load: an FSM saves slot 1, changes a global, then loads the newest slot back.
var health = new FsmFloat("health") { Value = 3 };
PlayMakerGlobals.Instance.Variables.FloatVariables = new[] { health };
var scene = new FsmString("sceneToLoad");
var saver = new GameObject("SaveFSM").AddComponent<PlayMakerFSM>();
saver.Fsm.AddState("Save", new PMSaveGame { slotID = 1, savePointName = "Hall", savePointScene = "Mansion", isSuccess = new FsmEvent("saved"), isFailure = new FsmEvent("failed") })
    .AddTransition("saved", "Hurt").AddTransition("failed", "Done");
saver.Fsm.AddState("Hurt", new SetGlobalFloat { variable = health, value = 1 }).AddTransition(Fsm.FinishedEvent, "Load");
saver.Fsm.AddState("Load", new PMLoadLatestSlot { loadedData = new FsmEvent("loaded"), noData = new FsmEvent("none"), sceneToLoad = scene })
    .AddTransition("loaded", "Done").AddTransition("none", "Done");
saver.Fsm.AddState("Done");
Engine.Frame();
Console.WriteLine("After save, change and load: health " + health.Value + ", scene to load " + scene.Value + ", FSM in " + saver.Fsm.ActiveStateName);

// Language: PMSetLanguageFromID switches to French; the menu text follows when it opens again.
LocalizationManager.SetLanguages("English", "French", "German", "Spanish", "Portuguese (Brazil)");
LocalizationManager.SetTerms(new Dictionary<string, Dictionary<string, string>>
{
    ["MENU_START"] = new Dictionary<string, string> { ["English"] = "Start", ["French"] = "Commencer" },
});
var menu = new GameObject("MenuText");
menu.SetActive(false);
var label = menu.AddComponent<TextMeshProUGUI>();
menu.AddComponent<ManualLocalise>().locID = "MENU_START";
menu.SetActive(true);
Engine.Frame();
Console.WriteLine("Menu text: " + label.text);
new GameObject("LanguageFSM").AddComponent<PlayMakerFSM>().Fsm.AddState("Set", new PMSetLanguageFromID { languageID = 2 });
Engine.Frame();
menu.SetActive(false);
menu.SetActive(true);
Console.WriteLine("Language " + LocalizationManager.CurrentLanguage + ", menu text: " + label.text);

// Animation: a clip read from its binary bytes, cached with its sprites, played by a FlAnRenderer.
var clip = ScriptableObject.CreateInstance<FlAnClipAsset>();
clip.flAnClip = FlAnFormat.FlAnClipFromTextAsset(new TextAsset(ClipBytes()));
Resources.Register("Anim/Clip", clip);
var sprites = new GameObject("Sprites");
sprites.AddComponent<ObjectCache>().objects = new UnityEngine.Object[] { Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f)) };
Resources.Register("Anim/Sprites", sprites);
var animated = new GameObject("Animated");
animated.SetActive(false);
var flan = animated.AddComponent<FlAnRenderer>();
flan.flAnLocation = "Anim/";
flan.loadTest = true;
animated.SetActive(true);
for (int i = 0; i < 8; i++)
{
    Engine.Frame(0.05f);
    if (flan.controller != null)
        Console.WriteLine("FlAn frame " + flan.controller.GetCurrentFrame(FlAnController.ROOT_ID) + ", first vertex " + animated.GetComponent<MeshFilter>().mesh.vertices[0]);
}

Console.WriteLine("Example finished after " + Time.frameCount + " frames.");

// A clip in the binary layout FlAnFormat reads: a root and an image path, one timeline of three frames whose one
// image moves 10 pixels right each frame.
static byte[] ClipBytes()
{
    var stream = new MemoryStream();
    var w = new BinaryWriter(stream);
    void Matrix(float tx) { foreach (var f in new[] { 1f, 0, 0, 1, tx, 0 }) w.Write(f); }
    void Layer(int library, byte type, int path, float tx) { w.Write(library); w.Write(type); w.Write(path); w.Write((byte)1); Matrix(tx); w.Write(0f); w.Write(0f); w.Write(1f); }
    w.Write(2); w.Write(0); Matrix(0);
    w.Write(2); w.Write("root"); w.Write("image");
    Layer(0, 1, 0, 0);
    w.Write(1);
    w.Write(1); w.Write(0); w.Write(3);
    for (int f = 0; f < 3; f++) { w.Write(1); Layer(0, 0, 1, 10 * f); }
    return stream.ToArray();
}

// The host's own action for the example FSM: sets a global, as a game's FSM would.
class SetGlobalFloat : FsmStateAction
{
    public FsmFloat variable;
    public float value;
    public override void OnEnter() { variable.Value = value; Finish(); }
}
