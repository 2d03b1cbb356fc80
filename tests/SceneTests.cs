/*
 * Tests scene components and maths helpers against a host in which Engine.Frame advances one frame
 * and Host.Fresh resets shared state. Components are usually added to inactive objects through
 * Inactive, so their fields are set before any enable-time work runs. GUI output is checked by
 * capturing Console text with Printed, and drawing is checked by reading Gizmos.Lines. The maths
 * tests trace concrete points through transforms, rects and zones, and the expected numbers are
 * worked out in the comments beside them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Code;
using com.dravevik.crowcountry;
using com.dravevik.general.extensions;
using com.dravevik.general.materials;
using com.dravevik.general.maths;
using com.dravevik.general.maths.zone2d;
using com.dravevik.general.utils;
using HutongGames.PlayMaker;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
    // A caller's property block: one colour per renderer.
    class Tint : AbstractPropertyBlockSettings
    {
        public Color tint;
        /// <summary>
        /// Writes tint into the block. GetProperties does the reverse and reads it from the
        /// material, which is the path GrabProps takes.
        /// </summary>
        public override void SetProperties(MaterialPropertyBlock b) => b.SetColor("_Color", tint);
        public override void GetProperties(Material m) => tint = m.GetColor("_Color");
    }

    /// <summary>
    /// Counts OnGUI calls. With done set, the action finishes on entry, so an FSM running it no
    /// longer treats it as active.
    /// </summary>
    class GuiCount : FsmStateAction
    {
        public int n;
        public bool done;
        public override void OnEnter() { if (done) Finish(); }
        public override void OnGUI() => n++;
    }

    /// <summary>
    /// Compares with a tolerance of 0.001 so float rounding in the derived values does not fail a
    /// test.
    /// </summary>
    static void Near(float want, float got) => Assert.True(Math.Abs(want - got) < 1e-3f, $"want {want}, got {got}");
    static void Near(Vector3 want, Vector3 got) { Near(want.x, got.x); Near(want.y, got.y); Near(want.z, got.z); }

    static string Printed(Action a)
    {
        var w = new StringWriter();
        var o = Console.Out;
        Console.SetOut(w);
        // Console.Out is restored in finally, so a throwing action does not leave later tests
        // writing into the capture.
        try { a(); } finally { Console.SetOut(o); }
        return w.ToString();
    }

    static Material Mat() => new Material(Shader.Find("Sprites/Default"));

    /// <summary>
    /// Reads back the renderer's current property block, which is where per-renderer values live.
    /// </summary>
    static Color Block(Renderer r, string name = "_Color")
    {
        var b = new MaterialPropertyBlock();
        r.GetPropertyBlock(b);
        return b.GetColor(name);
    }

    static T Inactive<T>(string name, out GameObject go) where T : Component
    {
        (go = new GameObject(name)).SetActive(false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void SetFramerateAppliesItsRateOnTheFirstUpdate()
    {
        Host.Fresh();
        new GameObject("Framerate").AddComponent<SetFramerate>().framerate = 30;
        // Adding the component alone does not change the rate. It is applied on the first frame.
        Assert.NotEqual(30, Application.targetFrameRate);
        Engine.Frame();
        Assert.Equal(30, Application.targetFrameRate);
    }

    [Fact]
    public void ShowFramerateLabelsTheAverageOfThirtyFramesAndWraps()
    {
        Host.Fresh();
        new GameObject("Fps").AddComponent<ShowFramerate>();
        string Last(int frames, float dt) => Printed(() => { for (int i = 0; i < frames; i++) Engine.Frame(dt); })
            .Split('\n').Last(l => l.StartsWith("GUI.Label: ")).Trim();
        // A single frame at 60 FPS fills one of 30 slots: 60 / 30 = 2.
        Assert.Equal($"GUI.Label: {2f:F2}FPS", Last(1, 1f / 60));
        // 15 of 30 slots at 60 FPS
        Assert.Equal($"GUI.Label: {30f:F2}FPS", Last(14, 1f / 60));
        Assert.Equal($"GUI.Label: {60f:F2}FPS", Last(15, 1f / 60));
        // slot 0 overwritten by 30 FPS: (29*60 + 30) / 30
        Assert.Equal($"GUI.Label: {59f:F2}FPS", Last(1, 1f / 30));

        Host.Fresh();
        new GameObject("Fps").AddComponent<ShowFramerate>().showInBuilds = false;
        // With showInBuilds off, no label is drawn at all.
        Assert.DoesNotContain("GUI.Label", Printed(() => Engine.Frame()));
    }

    [Fact]
    public void DebugKeysToggleTheirObjectsAndSkipEmptySlots()
    {
        Host.Fresh();
        var d = new GameObject("Debug").AddComponent<DebugEnableDisabler>();
        GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C"), hidden = new GameObject("H"), child = new GameObject("Child");
        b.SetActive(false);
        hidden.SetActive(false);
        child.transform.parent = hidden.transform;
        // object2 is never set, so pressing 2 must be skipped without error.
        d.object1 = a; d.object3 = b; d.object0 = c; d.object4 = child;
        foreach (var k in new[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 }) Input.Press(k);
        Engine.Frame();
        // the child flips only its own flag: its parent keeps it hidden
        Assert.Equal((false, true, true, false, false), (a.activeSelf, b.activeSelf, c.activeSelf, child.activeSelf, child.activeInHierarchy));
        Input.Press(KeyCode.Alpha0);
        // Two frames after a single press: c stays off, so one press toggles it only once.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal((false, true, false), (a.activeSelf, b.activeSelf, c.activeSelf));
    }

    [Fact]
    public void MeshRendererSettingsSortsEachRendererAndQueuesTheSharedMaterial()
    {
        Host.Fresh();
        var mat = Mat();
        MeshRenderer Sorted(int order, string layer)
        {
            // The sort values are set while inactive, so they are in place when activation runs
            // the component.
            var s = Inactive<MeshRendererSettings>("S", out var go);
            go.GetComponent<MeshRenderer>().sharedMaterial = mat;
            (s.sortingOrder, s.sortingLayerName) = (order, layer);
            go.SetActive(true);
            return go.GetComponent<MeshRenderer>();
        }
        MeshRenderer r1 = Sorted(5, "Front"), r2 = Sorted(-2, "Back"), plain = new GameObject("C").AddComponent<MeshRenderer>();
        plain.sharedMaterial = mat;
        Engine.Frame();
        Assert.Equal((5, "Front", -2, "Back"), (r1.sortingOrder, r1.sortingLayerName, r2.sortingOrder, r2.sortingLayerName));
        // The queue is set on the shared material, so the plain renderer sees 3000 even though its
        // own sort values stay at their defaults.
        Assert.Equal(3000, plain.sharedMaterial.renderQueue);
        Assert.Equal((0, "Default"), (plain.sortingOrder, plain.sortingLayerName));
    }

    [Fact]
    public void PropertyBlocksGiveRenderersSharingAMaterialTheirOwnValues()
    {
        Host.Fresh();
        var mat = Mat();
        var rs = new[] { Color.red, Color.blue }.Select(col =>
        {
            var t = Inactive<Tint>("T", out var go);
            go.AddComponent<MeshRenderer>().sharedMaterial = mat;
            t.tint = col;
            go.SetActive(true);
            return go.GetComponent<MeshRenderer>();
        }).ToArray();
        Engine.Frame();
        // Two renderers share one material yet show red and blue through their blocks, while the
        // material itself stays white.
        Assert.Equal(new[] { Color.red, Color.blue, Color.white }, new[] { Block(rs[0]), Block(rs[1]), mat.color });
    }

    [Fact]
    public void PropertyBlockKeepsOtherValuesFindsALateRendererAndGrabsFromTheMaterial()
    {
        Host.Fresh();
        var go = new GameObject("T");
        // The Tint component is added before any renderer exists, so it must find the renderer
        // that is added later.
        var t = go.AddComponent<Tint>();
        t.tint = Color.red;
        var r = go.AddComponent<MeshRenderer>();
        var mat = r.sharedMaterial = Mat();
        var other = new MaterialPropertyBlock();
        other.SetColor("_Glow", Color.yellow);
        r.SetPropertyBlock(other);
        Engine.Frame();
        // The existing _Glow value survives, so the component merges its colour into the block
        // instead of replacing it.
        Assert.Equal((Color.red, Color.yellow), (Block(r), Block(r, "_Glow")));
        mat.color = Color.green;
        // GrabProps copies the material's colour into tint, and Refresh then pushes it to the
        // block.
        t.GrabProps();
        Assert.Equal(Color.green, t.tint);
        t.Refresh();
        Assert.Equal(Color.green, Block(r));
    }

    static Image PixelImage(Image.Type type)
    {
        var img = Inactive<Image>("Img", out var go);
        // A 32 px sprite on an object at (150,100). The sliced case uses the sprite's size rather
        // than the rect's.
        img.sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), Vector2.zero);
        img.type = type;
        go.AddComponent<UIPixelate>();
        go.transform.position = new Vector3(150, 100, 0);
        go.SetActive(true);
        return img;
    }

    // Both axes scale alike here, so the low-res width and height are one size.
    static void Uv1(Image img, float x, float y, float size)
    {
        // Each quad has four vertices. uv1 carries the inset in x and y and the low-res size in z
        // and w.
        Assert.Equal(4, img.LastVertices.Length);
        foreach (var v in img.LastVertices) { Near(x, v.uv1.x); Near(y, v.uv1.y); Near(size, v.uv1.z); Near(size, v.uv1.w); }
    }

    [Fact]
    public void UIPixelateWritesInsetAndLowResSizeIntoUv1()
    {
        Host.Fresh();
        new GameObject("Cam").AddComponent<Camera>();
        // 100x100 rect centred at (150,100): bottom-left (100,50); 1920x1080 to 416x234 is 13/60 on both axes
        var simple = PixelImage(Image.Type.Simple);
        var sliced = PixelImage(Image.Type.Sliced);
        // plain-colour panels, no sprite: drawn as the full rect
        Image plain = PixelImage(Image.Type.Simple), bare = PixelImage(Image.Type.Sliced);
        plain.sprite = bare.sprite = null;
        Engine.Frame();
        // frac(100*13/60)=0.6667, frac(50*13/60)=0.8333, 100*13/60=21.667
        Uv1(simple, 2f / 3, 5f / 6, 65f / 3);
        // sliced: the 32 px sprite's size, 32*13/60
        Uv1(sliced, 2f / 3, 5f / 6, 6.9333f);
        Uv1(plain, 2f / 3, 5f / 6, 65f / 3);
        Uv1(bare, 2f / 3, 5f / 6, 65f / 3);
    }

    [Fact]
    public void UIPixelateWaitsForACameraAndRebuildsWhenItsSizeChanges()
    {
        Host.Fresh();
        var img = PixelImage(Image.Type.Simple);
        Engine.Frame();
        // Without a camera, nothing is written and uv1 stays at zero.
        Uv1(img, 0, 0, 0);

        new GameObject("Cam").AddComponent<Camera>();
        Engine.Frame();
        Uv1(img, 2f / 3, 5f / 6, 65f / 3);

        Screen.SetResolution(960, 540, false);
        Engine.Frame();
        // 416/960 = 13/30: frac(43.333), frac(21.667), 100*13/30
        Uv1(img, 1f / 3, 2f / 3, 130f / 3);

        img.transform.position = new Vector3(160, 100, 0);
        Engine.Frame();
        // bottom-left x 110: frac(47.667)
        Uv1(img, 2f / 3, 2f / 3, 130f / 3);
    }

    /// <summary>
    /// Includes inactive objects, so the disabled second copy is counted too.
    /// </summary>
    static KeepAlive[] Keepers() => UnityEngine.Object.FindObjectsByType<KeepAlive>(FindObjectsInactive.Include, FindObjectsSortMode.None);

    [Fact]
    public void KeepAliveKeepsTheFirstCopyAcrossSceneLoadsAndShutsLaterOnes()
    {
        Host.Fresh();
        SceneManager.Register("Level", () =>
        {
            var root = new GameObject("Root");
            // The root stays inactive while the contents are built, and they start hidden so the
            // test can see KeepAlive switch them on.
            root.SetActive(false);
            var music = new GameObject("Music");
            music.transform.parent = root.transform;
            var k = music.AddComponent<KeepAlive>();
            k.contents = new List<GameObject> { new GameObject("A"), new GameObject("B") };
            foreach (var c in k.contents) { c.SetActive(false); c.transform.parent = music.transform; }
            root.SetActive(true);
        });
        SceneManager.LoadSceneAsync("Level");
        Engine.Frame();
        var first = Keepers().Single();
        // The first copy is unparented and moved to DontDestroyOnLoad, and its contents are shown.
        Assert.Null(first.transform.parent);
        Assert.Equal("DontDestroyOnLoad", first.gameObject.scene.name);
        Assert.All(first.contents, c => Assert.True(c.activeInHierarchy));

        SceneManager.LoadSceneAsync("Level");
        Engine.Frame();
        // The second load builds a new copy. It is switched off under its own Root with its
        // contents hidden, while the first copy stays active.
        var second = Keepers().Single(k => k != first);
        Assert.True(first.gameObject.activeInHierarchy);
        Assert.False(second.gameObject.activeSelf);
        Assert.Equal("Root", second.transform.parent.name);
        Assert.All(second.contents, c => Assert.False(c.activeSelf));
    }

    [Fact]
    public void KeepAliveMatchesOnlyActiveCopiesOfTheSameName()
    {
        Host.Fresh();
        KeepAlive Make(string name, bool on)
        {
            var k = Inactive<KeepAlive>(name, out var go);
            k.contents = new List<GameObject>();
            go.SetActive(on);
            return k;
        }
        // An inactive Music copy and an active copy with another name are not matches, so the
        // active Music is kept and moved.
        Make("Music", false);
        var amb = Make("Ambience", true);
        var music = Make("Music", true);
        Assert.True(amb.gameObject.activeSelf && music.gameObject.activeSelf);
        Assert.Equal("DontDestroyOnLoad", music.gameObject.scene.name);
    }

    [Fact]
    public void ReparentStaticBatchAndHideMouseActOnTheirLifecycleSteps()
    {
        Host.Fresh();
        var p = new GameObject("P").transform;
        Inactive<RuntimeReparent>("R1", out var g1).newParent = p;
        Inactive<RuntimeReparent>("R2", out var g2);
        g2.transform.parent = new GameObject("Q").transform;
        g1.SetActive(true);
        g2.SetActive(true);
        Assert.Equal(p, g1.transform.parent);
        // With no newParent set, R2 is unparented.
        Assert.Null(g2.transform.parent);

        var batch = new GameObject("Batch");
        new GameObject("Rock").transform.parent = batch.transform;
        batch.AddComponent<RuntimeStatic>();
        var mouse = new GameObject("Mouse").AddComponent<HideMouse>();
        Assert.Empty(StaticBatchingUtility.Combined);
        Engine.Frame();
        // The batch is combined on the first frame, and the single entry after a second frame
        // shows it is combined only once.
        Assert.Equal(new[] { batch }, StaticBatchingUtility.Combined);
        Assert.False(Cursor.visible);

        Cursor.visible = true;
        // The cursor is hidden again every frame while HideMouse is enabled, and not once it is
        // disabled.
        Engine.Frame();
        Assert.Single(StaticBatchingUtility.Combined);
        Assert.False(Cursor.visible);

        mouse.enabled = false;
        Cursor.visible = true;
        Engine.Frame();
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void FullScreenColourRunsOnGUIOfActiveActionsInFsmsThatDoNotHandleIt()
    {
        Host.Fresh();
        new GameObject("Colour").AddComponent<FullScreenColour>();
        // An FSM with no states must not stop FullScreenColour from reaching the others.
        new GameObject("Empty").AddComponent<PlayMakerFSM>();
        GuiCount a = new GuiCount(), b = new GuiCount(), fin = new GuiCount { done = true }, own = new GuiCount(), off = new GuiCount();
        Host.RunState(new GameObject("F1"), new FsmStateAction[] { a, fin, b });
        // own still gets exactly one call because its FSM handles OnGUI itself, so
        // FullScreenColour must not add a second.
        Host.RunState(new GameObject("F2"), new FsmStateAction[] { own }).Fsm.HandleOnGUI = true;
        Host.RunState(new GameObject("F3"), new FsmStateAction[] { off }).enabled = false;
        int[] N() => new[] { a, b, fin, own, off }.Select(g => g.n).ToArray();
        // The counts are taken before the frame and subtracted afterwards, so only the calls from
        // this frame count.
        var before = N();
        Engine.Frame();
        Assert.Equal(new[] { 1, 1, 0, 1, 0 }, N().Zip(before, (x, y) => x - y));
    }

    static (List<Texture>, TMP_SpriteAsset) Buttons()
    {
        // One texture per control mode, indexed by the "Control Mode" global.
        var tex = Enumerable.Range(0, 3).Select(_ => (Texture)new Texture2D(8, 8)).ToList();
        var asset = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
        asset.material = Mat();
        var s = new GameObject("Buttons").AddComponent<SetTextButtons>();
        (s.buttonTextures, s.spriteAsset) = (tex, asset);
        return (tex, asset);
    }

    static FsmInt ControlMode(int v)
    {
        var m = new FsmInt("Control Mode") { Value = v };
        // Replaces all int globals, so "Control Mode" is the only one present.
        PlayMakerGlobals.Instance.Variables.IntVariables = new[] { m };
        return m;
    }

    [Fact]
    public void SetTextButtonsSwapsTheSheetWhenControlModeChanges()
    {
        Host.Fresh();
        var mode = ControlMode(2);
        var (tex, asset) = Buttons();
        Engine.Frame();
        Assert.Same(tex[2], asset.spriteSheet);
        Assert.Same(tex[2], asset.material.mainTexture);
        // After spriteSheet is cleared, an unchanged mode leaves it null, so the sheet is swapped
        // only when the mode changes.
        asset.spriteSheet = null;
        Engine.Frame();
        Assert.Null(asset.spriteSheet);

        mode.Value = 1;
        Engine.Frame();
        Assert.Same(tex[1], asset.spriteSheet);
        Assert.Same(tex[1], asset.material.mainTexture);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(3, 0)]
    [InlineData(-2, 0)]
    [InlineData(null, 0)]
    public void SetTextButtonsFallsBackToTheFirstSheet(int? mode, int sheet)
    {
        Host.Fresh();
        // A null mode creates no "Control Mode" global at all. Out-of-range values and a missing
        // global both fall back to the first texture.
        if (mode.HasValue) ControlMode(mode.Value);
        var (tex, asset) = Buttons();
        Engine.Frame();
        Assert.Same(tex[sheet], asset.spriteSheet);
    }

    [Fact]
    public void AffineTransformComposesInTheOrderFlAnUses()
    {
        // M: (x,y) -> (x+3y+5, 2x+4y+6); N: (x,y) -> (1-y, x)
        var m = new AffineTransform { a = 1, b = 2, c = 3, d = 4, tx = 5, ty = 6 };
        var n = new AffineTransform { a = 0, b = 1, c = -1, d = 0, tx = 1, ty = 0 };
        var t = new AffineTransform();
        t.CopyFrom(m);
        t.MultiplyBy(n);
        // M first: (1,1) -> (9,12) -> (-11,9)
        var v = new Vector3(0, 0, 7);
        // Only x and y are written, and z keeps its 7.
        t.SetToTransform(ref v, 1, 1);
        Assert.Equal(new Vector3(-11, 9, 7), v);

        var s = AffineTransform.Scale(2, 3);
        s.MultiplyBy(AffineTransform.Translate(5, -1));
        s.FlipY();
        // (1,1) -> (2,3) -> (7,2) -> (7,-2)
        s.SetToTransform(ref v, 1, 1);
        Assert.Equal(new Vector3(7, -2, 7), v);
    }

    [Fact]
    public void LimitRectConstrainsIntoTheRotatedRectItsGizmoDraws()
    {
        Host.Fresh();
        var lim = new LimitRect { rect = new Rect(0, 0, 2, 1) };
        // x is clamped to the max edge 2 and y to 0, while z passes through unchanged.
        Assert.Equal(new Vector3(2, 0, 7), lim.Constrain(new Vector3(5, -3, 7)));

        lim.angle = 90;
        // rect turned by -90: x in [0,1], y in [-2,0]
        Near(new Vector3(0, -2, 0), lim.Constrain(new Vector3(0, -3, 0)));
        Near(new Vector3(1, -0.5f, 0), lim.Constrain(new Vector3(4, -0.5f, 0)));
        // The gizmo draws the same turned rect, so its second line starts at corner (0,-2).
        lim.DrawGizmo(null);
        Near(new Vector3(0, -2, 0), Gizmos.Lines[1].from);

        var parent = new GameObject("P").transform;
        parent.position = new Vector3(100, 0, 0);
        lim.angle = 0;
        // The parent's x of 100 shifts the rect to x 100 to 102, so (115,5) clamps to (102,1).
        lim.SetTransform(parent);
        Near(new Vector3(102, 1, 0), lim.Constrain(new Vector3(115, 5, 0)));
    }

    [Fact]
    public void ZoneGroupContainsPointsOfItsRectsAndCircles()
    {
        Host.Fresh();
        var rect = new RectZone2D(new Rect(0, 0, 2, 2));
        var g = new SerializableZone2DGroup();
        g.AddZone(rect);
        g.AddZone(new CircleZone2D { radius = 1, offset = new Vector2(5, 0) });
        // Adding an empty group does not raise Count.
        g.AddZone(new SerializableZone2DGroup());
        Assert.Equal(2, g.Count);
        Assert.True(g.DoesContainPoint(new Vector2(1, 1)));
        // 0.6^2 + 0.8^2 = 1: on the edge
        Assert.True(g.DoesContainPoint(new Vector2(5.6f, 0.8f)));
        // the rect's max edge is outside
        Assert.False(g.DoesContainPoint(new Vector2(2, 1)));

        g.RemoveZone(rect);
        // Removing a zone that is not in the group leaves the count unchanged.
        g.RemoveZone(new RectZone2D(new Rect(0, 0, 9, 9)));
        Assert.Equal(1, g.Count);
        Assert.False(g.DoesContainPoint(new Vector2(1, 1)));
        g.ClearZones();
        Assert.Equal(0, g.Count);
        Assert.False(g.DoesContainPoint(new Vector2(5, 0)));

        var t = new GameObject("Z").transform;
        (t.position, t.localScale) = (new Vector3(10, 0, 0), new Vector3(2, 2, 1));
        // Scaled by 2 around x 10, so 11.5 lies inside and 12.5 lies outside.
        var unit = new CircleZone2D();
        Assert.True(unit.DoesContainPoint(new Vector2(11.5f, 0), t));
        Assert.False(unit.DoesContainPoint(new Vector2(12.5f, 0), t));
    }

    [Fact]
    public void MatrixToolsAppliesTheRightMatrixFirstAndRectsClampAndCoverTheGap()
    {
        var tr = Matrix4x4.Translate(new Vector3(1, 2, 3));
        var sc = Matrix4x4.Scale(new Vector3(2, 2, 2));
        // scale then move: 2+1, 2+2, 2+3; move then scale: 2*2, 2*3, 2*4
        Assert.Equal(new Vector3(3, 4, 5), MatrixTools.Multiply(tr, sc).MultiplyPoint(Vector3.one));
        Assert.Equal(new Vector3(4, 6, 8), MatrixTools.Multiply(sc, tr).MultiplyPoint(Vector3.one));
        Assert.Equal(new Vector2(10, 0), new Rect(0, 0, 10, 5).Constrain(new Vector2(12, -1)));
        // The union spans the gap between the two rects: from (0,0) to (4,5).
        var u = new Rect(0, 0, 1, 1).Union(new Rect(3, 4, 1, 1));
        Assert.Equal((0f, 0f, 4f, 5f), (u.xMin, u.yMin, u.xMax, u.yMax));
    }

    [Fact]
    public void GizmoDrawUtilsDrawsClosedRectsAndCircles()
    {
        Host.Fresh();
        GizmoDrawUtils.DrawRect(new Rect(1, 2, 3, 4));
        // The corners come in the order (1,2), (4,2), (4,6), (1,6), and the last line returns to
        // the start.
        Assert.Equal(new[] { (1f, 2f, 4f, 2f), (4, 2, 4, 6), (4, 6, 1, 6), (1, 6, 1, 2) },
            Gizmos.Lines.Select(l => (l.from.x, l.from.y, l.to.x, l.to.y)));

        Gizmos.Lines.Clear();
        var t = new GameObject("G").transform;
        t.position = new Vector3(10, 0, 0);
        GizmoDrawUtils.DrawRect(0, 0, -5, 2, t);
        // negative width collapses to a line at x 10
        Assert.All(Gizmos.Lines, l => { Near(10, l.from.x); Near(10, l.to.x); });

        Gizmos.Lines.Clear();
        GizmoDrawUtils.DrawCircle(new Vector2(1, 1), 2);
        // 36 segments of 10 degrees each. Segment 9 starts a quarter turn on, and the last segment
        // ends where the first began.
        Assert.Equal(36, Gizmos.Lines.Count);
        Near(new Vector3(1, 3, 0), Gizmos.Lines[0].from);
        // clockwise: 90 degrees on is (3,1)
        Near(new Vector3(3, 1, 0), Gizmos.Lines[9].from);
        Near(Gizmos.Lines[0].from, Gizmos.Lines[35].to);
    }
}
