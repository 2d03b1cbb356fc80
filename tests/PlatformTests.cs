/*
 * Drives platform-facing code on the test host. This covers the PlatformAPI Steam wrapper, the
 * achievement scanner fed by a global trophy array, and PlayMaker actions for store page,
 * controller type, fullscreen, platform, PS5 and save waiting. It also covers ResolutionManager,
 * CombatControlMap and BuildFilter. Fresh clears the static PlatformAPI.api as well, since waking
 * the component sets it and some tests need no api at all. Actions run through Host.RunState,
 * which steps one frame, and Out captures console output so the tests can check what the fakes
 * log.
 */
using System;
using System.IO;
using System.Linq;
using Code.com.dravevik.general;
using Code.com.dravevik.general.apis;
using com.dravevik.crowcountry;
using com.dravevik.general.resolution;
using com.dravevik.playmaker;
using HutongGames.PlayMaker;
using Rewired;
using Steamworks;
using UnityEngine;
using Xunit;
using Res = UnityEngine.Resolution;

public class PlatformTests
{
    static void Fresh() { Host.Fresh(); PlatformAPI.api = null; }

    static string Out(Action run)
    {
        var w = new StringWriter();
        var old = Console.Out;
        Console.SetOut(w);
        // Console output is restored in finally, so a throwing run does not leave later tests
        // writing into this writer.
        try { run(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

    /// <summary>
    /// The component is added while its object is inactive, so fill sets its fields before it wakes
    /// on SetActive(true).
    /// </summary>
    static T Woken<T>(Action<T> fill) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        fill(c);
        go.SetActive(true);
        return c;
    }

    static void WakeApi(uint full = 480) => Woken<PlatformAPI>(p => { p.steamFullGameID = full; p.steamDemoID = 9; });

    /// <summary>
    /// Reads the value only if the promise has already resolved by the time ThenDo is attached;
    /// otherwise the result is false.
    /// </summary>
    static bool Result(com.dravevik.general.promises.IPromise<bool> p) { bool r = false; p.ThenDo(v => r = v); return r; }

    static string StorePage() => Out(() => Host.RunState(new GameObject("FSM"), new FsmStateAction[] { new PMShowSteamPage() }, "FINISHED"));

    static Res R(int w, int h) => new Res { width = w, height = h };

    [Fact]
    public void PlatformApiLogsInAndActsOnSteamAchievementsAndStorePage()
    {
        Fresh();
        WakeApi();
        var api = PlatformAPI.api;
        // steamFullGameID becomes the Steam app id.
        Assert.Equal(480u, SteamClient.AppId);
        Assert.True(api.IsLoggedIn() && api.IsReadyForAchievements());
        Assert.True(Result(api.SubmitAchievement("WIN")));
        Assert.True(api.IsAchievementComplete("WIN"));
        Assert.Contains("Steam overlay: achievements", Out(() => api.ShowAchievements()));
        api.ClearAchievement("WIN");
        Assert.False(api.IsAchievementComplete("WIN"));
        Assert.Contains("store page of app 480", StorePage());
        SteamUtils.IsOverlayEnabled = false;
        // With the overlay off, the store page opens in the browser at app 480's store address
        // instead.
        Assert.Contains("OpenURL: https://store.steampowered.com/app/480", StorePage());
    }

    [Fact]
    public void StorePageWithoutApiDoesNothingAndWithoutSteamOpensBrowser()
    {
        Fresh();
        // With no api, the store page action logs neither an overlay nor a browser call.
        Assert.DoesNotContain("Steam overlay", StorePage());
        Assert.DoesNotContain("OpenURL", StorePage());
        // With the Steam client not running, the api reports logged out but still ready for
        // achievements. Submissions resolve false, and the store page for app 7 opens in the
        // browser.
        SteamClient.ClientRunning = false;
        WakeApi(7);
        var api = PlatformAPI.api;
        Assert.False(api.IsLoggedIn());
        Assert.True(api.IsReadyForAchievements());
        Assert.False(Result(api.SubmitAchievement("WIN")));
        Assert.False(api.IsAchievementComplete("WIN"));
        Assert.Contains("OpenURL: https://store.steampowered.com/app/7", StorePage());
    }

    static void Trophies(params int[] on)
    {
        var values = new object[16];
        // Sixteen bools, true only at the given indices, in the global array TrophyArray.
        for (int i = 0; i < 16; i++) values[i] = on.Contains(i);
        PlayMakerGlobals.Instance.Variables.ArrayVariables = new[] { new FsmArray("TrophyArray") { ElementType = VariableType.Bool, Values = values } };
    }

    static void Achievements(string blank = null)
    {
        var go = new GameObject("Achievements");
        var a = go.AddComponent<CrowCountryAchievements>();
        a.steamIDs = Enumerable.Range(0, 16).Select(i => "ACH" + i).ToList();
        // Blanks the id at the given index so its submission goes out with an empty id.
        if (blank != null) a.steamIDs[int.Parse(blank)] = "";
    }

    /// <summary>
    /// Counts log lines for one id, with the comma keeping ACH1 from matching ACH10 to ACH15.
    /// </summary>
    static int Submits(string log, string id) => log.Split('\n').Count(l => l.StartsWith("Submitting achievement " + id + ","));

    [Fact]
    public void TrophyArrayUnlocksEachSetAchievementOnceOnTheThirtyFirstFrame()
    {
        Fresh();
        WakeApi();
        // ACH4 is already unlocked before the scan, so it is never submitted.
        new Steamworks.Data.Achievement("ACH4").Trigger();
        Trophies(2, 4, 5);
        Achievements();
        // Nothing is unlocked in the first 30 frames; the first scan comes on frame 31.
        Frames(30);
        Assert.False(new Steamworks.Data.Achievement("ACH2").State);
        var log = Out(() => Frames(700));
        Assert.True(new Steamworks.Data.Achievement("ACH2").State && new Steamworks.Data.Achievement("ACH5").State);
        Assert.False(new Steamworks.Data.Achievement("ACH3").State);
        // Each newly set trophy is submitted exactly once over 700 frames, across many scans.
        Assert.Equal(1, Submits(log, "ACH2"));
        Assert.Equal(1, Submits(log, "ACH5"));
        Assert.Equal(0, Submits(log, "ACH4"));
    }

    [Fact]
    public void FailedSubmitRetriesAfterTenScans()
    {
        Fresh();
        Trophies(3);
        Achievements("3");
        // No api has woken yet, so 100 frames log nothing.
        Assert.Equal("", Out(() => Frames(100)));
        WakeApi();
        // the first scan is on ready frame 31, then every 31 frames; a retry comes 10 scans later
        var log = Out(() => Frames(340));
        // The first retry falls 310 frames after the first attempt, at frame 341. So the 340-frame
        // window sees only the first attempt, and frames 341-650 see exactly one retry, whose log
        // reports result False.
        Assert.Equal(1, Submits(log, ""));
        log = Out(() => Frames(310));
        Assert.Equal(1, Submits(log, ""));
        Assert.Contains("result False", log);
    }

    [Theory]
    [InlineData(true, "PS4Controller", null, null, "isPlayStation")]
    [InlineData(true, "PS5Controller", null, null, "isPlayStation")]
    [InlineData(true, "PS3Controller", null, null, "isPlayStation")]
    [InlineData(true, "XBoxOneController", "Xbox One", null, "isOther")]
    [InlineData(true, "XBoxOneController", "Sony DualShock 4", null, "isPlayStation")]
    [InlineData(false, "PS4Controller", null, null, "isOther")]
    [InlineData(false, null, "DualSense Wireless Controller", null, "isPlayStation")]
    [InlineData(false, null, "", "wireless DUALSHOCK", "isPlayStation")]
    [InlineData(false, null, "Generic Gamepad", "Sony", "isOther")]
    [InlineData(false, null, null, null, "isOther")]
    public void ControllerTypeSendsPlayStationForSonyPads(bool steam, string steamPad, string joy0, string joy1, string sent)
    {
        // A Steam pad of a PlayStation type counts only when Steam is running. A Steam Xbox pad
        // still counts when a joystick reports a Sony pad, and joystick names match regardless of
        // case on either joystick. A maker of just Sony, or no pad at all, sends isOther.
        Fresh();
        if (steam) SteamClient.Init(1);
        if (steamPad != null) SteamInput.Plug(new Steamworks.Controller(Enum.Parse<InputType>(steamPad)));
        if (joy0 != null) ReInput.controllers.Plug(ControllerType.Joystick, joy0);
        if (joy1 != null) ReInput.controllers.Plug(ControllerType.Joystick, joy1);
        var fsm = Host.RunState(new PMControllerType { isPlayStation = new FsmEvent("isPlayStation"), isOther = new FsmEvent("isOther") });
        Assert.Equal(sent, fsm.Fsm.ActiveStateName);
    }

    [Fact]
    public void CombatControlMapAppliesRuleSetsTwoFrameEndsAfterAwakeThenOnChange()
    {
        Fresh();
        var setting = new FsmBool("SETTINGSCombatControls") { Value = true };
        PlayMakerGlobals.Instance.Variables.BoolVariables = new[] { setting };
        var layout = ReInput.players.GetPlayer(0).controllers.maps.layoutManager;
        layout.ruleSets.Add(new ControllerMapLayoutManager.RuleSet { id = 0 });
        layout.ruleSets.Add(new ControllerMapLayoutManager.RuleSet { id = 1, enabled = true });
        new GameObject("Combat").AddComponent<CombatControlMap>();
        Engine.Frame();
        Assert.Equal(0, layout.appliedCount);
        // The rule sets are applied on the second frame end after the component wakes, and the
        // setting true selects rule set id 0 alone.
        Engine.Frame();
        Assert.Equal(1, layout.appliedCount);
        Assert.Equal(0, Assert.Single(layout.appliedRuleSets).id);
        // Writing the same value triggers no reapply.
        setting.Value = true;
        Frames(3);
        Assert.Equal(1, layout.appliedCount);
        // Changing to false reapplies, leaving rule set id 1 alone.
        setting.Value = false;
        Engine.Frame();
        Assert.Equal(2, layout.appliedCount);
        Assert.Equal(1, Assert.Single(layout.appliedRuleSets).id);
    }

    /// <summary>
    /// Sixteen-by-nine sizes up to 5120x2880, plus one 16:10 size, for the wide monitor.
    /// </summary>
    static readonly Res[] Wide = { R(1280, 720), R(1600, 900), R(1920, 1080), R(1920, 1200), R(2560, 1440), R(3840, 2160), R(5120, 2880) };
    static readonly Res[] Square = { R(1024, 768), R(1280, 1024) };

    static PMFullscreen RunFullscreen(bool full)
    {
        var a = new PMFullscreen { fullscreen = full };
        Host.RunState(new GameObject("FSM"), new FsmStateAction[] { a }, "FINISHED");
        return a;
    }

    [Theory]
    [InlineData(true, true, 5120, 2880, 3840, 2160)]
    [InlineData(false, true, 2560, 1440, 1920, 1080)]
    [InlineData(true, false, 1280, 1024, 1280, 720)]
    [InlineData(false, false, 1280, 1024, 1180, 663)]
    public void FullscreenSetsBest16By9SizeSixFrameEndsLater(bool full, bool wide, int dw, int dh, int w, int h)
    {
        // In each row the resolution starts at 800x600 in the opposite mode. The expected size is
        // 16:9 and no larger than the desktop size given.
        Fresh();
        var mode = full ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        Screen.SetMonitor(wide ? Wide : Square, R(dw, dh));
        Screen.SetResolution(800, 600, full ? FullScreenMode.Windowed : FullScreenMode.FullScreenWindow);
        // The mode switches at once.
        RunFullscreen(full);
        Assert.Equal(mode, Screen.fullScreenMode);
        // The size stays 800 through four more frames and changes on the fifth, six frame ends
        // after the action, counting RunState's frame.
        Frames(4);
        Assert.Equal(800, Screen.width);
        Engine.Frame();
        Assert.Equal((w, h, mode), (Screen.width, Screen.height, Screen.fullScreenMode));
    }

    [Fact]
    public void FullscreenLeavesSizeWhenModeIsAlreadySet()
    {
        Fresh();
        Screen.SetResolution(800, 600, FullScreenMode.FullScreenWindow);
        // The first run switches to windowed and resizes after six frames. The second finds
        // windowed already set and leaves the 800x600 set by hand.
        RunFullscreen(false);
        Frames(6);
        Screen.SetResolution(800, 600, FullScreenMode.Windowed);
        RunFullscreen(false);
        Frames(10);
        Assert.Equal((800, 600), (Screen.width, Screen.height));
    }

    [Fact]
    public void GetResolutionsDropsRepeatsAndSizesFarFromKnownRatios()
    {
        Fresh();
        // The repeated 1920x1080 is listed once, and 2560x1080 is dropped.
        Screen.SetMonitor(new[] { R(1280, 1024), R(1920, 1080), R(1920, 1080), R(2560, 1080) }, R(1920, 1080));
        var list = ResolutionManager.GetResolutions();
        Assert.Equal(new[] { (1280, 1024, AspectRatio._5x4), (1920, 1080, AspectRatio._16X9) }, list.Select(r => (r.w, r.h, r.aspectRatio)));
    }

    [Fact]
    public void ResolutionManagerPicksAndAppliesAModeAfterLeavingFullscreen()
    {
        Fresh();
        Screen.SetResolution(1280, 720, FullScreenMode.FullScreenWindow);
        // Init leaves fullscreen at once; the new size, 1920x1080 fullscreen, is applied on the
        // third frame.
        new ResolutionManager().Init();
        Assert.False(Screen.fullScreen);
        Frames(2);
        Assert.Equal(1280, Screen.width);
        Engine.Frame();
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));

        // the first pick aims at the monitor: its ratio, within it and under maxHeight
        Fresh();
        Screen.SetMonitor(Wide, R(2560, 1440));
        Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
        new ResolutionManager { maxHeight = 1080 }.Init();
        // The 2560x1440 monitor is 16:9, and maxHeight 1080 caps the pick at 1920x1080.
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
    }

    [Fact]
    public void ResolutionManagerKeepsListedTargetAndElseTakesClosestOnMonitorChange()
    {
        Fresh();
        Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
        new ResolutionManager().Init();
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        // The new monitor still lists 1920x1080, so the target is kept.
        Screen.SetMonitor(new[] { R(1280, 720), R(1920, 1080), R(2560, 1440) }, R(2560, 1440));
        Frames(3);
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        // This monitor lacks 1920x1080, so the closest listed size, 1600x900, is applied in a
        // window.
        Screen.SetMonitor(new[] { R(1280, 720), R(1366, 768), R(1600, 900) }, R(1600, 900));
        Frames(3);
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void GetPlatformGivesWinOnWindows()
    {
        Fresh();
        var p = new FsmString("p");
        var fsm = Host.RunState(new GameObject("FSM"), new FsmStateAction[] { new PMGetPlatform { platformString = p } }, "FINISHED");
        // On the host the action writes win and finishes.
        Assert.Equal(("win", "FINISHED"), (p.Value, fsm.Fsm.ActiveStateName));
    }

    static T F<T>(int type, bool exclude) where T : AbstractFilterSetup, new()
    {
        var f = new T { inBuild = exclude ? OnlyInExcludeFrom.EXCLUDE_FROM : OnlyInExcludeFrom.ONLY_IN };
        // Each filter class has its own enum for its type field, so the value is set by reflection
        // and converted from the int with Enum.ToObject.
        typeof(T).GetField("type").SetValue(f, Enum.ToObject(typeof(T).GetField("type").FieldType, type));
        return f;
    }

    // Each list is empty (-1) or holds one filter of that type value; ex puts it under EXCLUDE_FROM.
    [Theory]
    [InlineData(AndOr.AND, -1, -1, -1, -1, false, true)]
    [InlineData(AndOr.OR, -1, -1, -1, -1, false, false)]
    [InlineData(AndOr.AND, -1, 0, 0, 0, false, true)]
    [InlineData(AndOr.AND, -1, 0, 1, -1, false, false)]
    [InlineData(AndOr.AND, 0, -1, -1, -1, false, false)]
    [InlineData(AndOr.AND, 1, 1, -1, -1, true, true)]
    [InlineData(AndOr.AND, -1, 0, -1, -1, true, false)]
    [InlineData(AndOr.OR, 4, 2, 6, 0, false, true)]
    [InlineData(AndOr.OR, 4, 2, 6, 1, false, false)]
    public void BuildFilterKeepsOrRemovesItsObject(AndOr andOr, int game, int hw, int platform, int store, bool ex, bool kept)
    {
        // Each row runs twice. With destroyInPlayMode, an object that is not kept is destroyed
        // within one frame; without it, the object remains but is deactivated.
        foreach (bool destroy in new[] { true, false })
        {
            Fresh();
            var bf = Woken<BuildFilter>(b =>
            {
                b.andOr = andOr;
                b.destroyInPlayMode = destroy;
                b.gameTypeFilters = game < 0 ? new() : new() { F<GameFilterSetup>(game, ex) };
                b.hardwareTypeFilters = hw < 0 ? new() : new() { F<HardwareFilterSetup>(hw, ex) };
                b.platformTypeFilters = platform < 0 ? new() : new() { F<PlatformFilterSetup>(platform, ex) };
                b.storeTypeFilters = store < 0 ? new() : new() { F<StoreFilterSetup>(store, ex) };
            });
            var go = bf.gameObject;
            Engine.Frame();
            // With AND and every list empty the object is kept, while OR with every list empty
            // removes it.
            Assert.Equal(kept || !destroy, go != null);
            if (!destroy) Assert.Equal(kept, go.activeSelf);
        }
    }

    [Fact]
    public void Ps5AndSaveApiActionsFinishOrSendNoIntent()
    {
        Fresh();
        // The host has no PS5 intent, so the action sends noIntent.
        var intent = Host.RunState(new PMPS5Intent { isIntent = new FsmEvent("isIntent"), noIntent = new FsmEvent("noIntent") });
        Assert.Equal("noIntent", intent.Fsm.ActiveStateName);
        // The two activity actions and the save-API wait each just finish.
        foreach (var a in new FsmStateAction[] { new PMStartPS5Activity(), new PMSEndPS5Activity(), new PMWaitForSaveAPI() })
            Assert.Equal("FINISHED", Host.RunState(new GameObject("FSM"), new[] { a }, "FINISHED").Fsm.ActiveStateName);
    }
}
