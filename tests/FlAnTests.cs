/*
 * Builds a small binary clip in memory, registers it with two sprites as resources, and drives
 * FlAnRenderer, FlAnController, FlAnCache and FlAnState through Engine.Frame steps. The tests
 * check the mesh vertices, colours, triangles and timeline frames that result. Each test starts
 * with Host.Fresh, so resources registered by one test do not reach the next. Register gives each
 * call its own location prefix from a static counter. ClipBytes writes fields in the order
 * FlAnFormat reads them, so changing it means rechecking every assertion that counts layers,
 * frames or quads.
 */
using System;
using System.IO;
using com.dravevik.general.animation.flan;
using com.dravevik.general.animation.flan.data;
using com.dravevik.general.animation.flan.nodes;
using com.dravevik.general.animation.flan.states;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FlAnTests
{
    /// <summary>
    /// Counter behind the default location prefix; nothing here resets it, so prefixes stay
    /// distinct across all tests run in one process.
    /// </summary>
    static int n;

    /// <summary>
    /// Six floats: the identity 1, 0, 0, 1 followed by the translation tx, ty, so every layer in
    /// the clip is only ever moved, never scaled or rotated.
    /// </summary>
    static void M(BinaryWriter w, float tx = 0, float ty = 0) { foreach (var f in new[] { 1f, 0, 0, 1, tx, ty }) w.Write(f); }
    /// <summary>
    /// One layer record: library id, type byte, path id, referencable flag as a byte, matrix, then
    /// three floats. The first test reads type 0 back as IMAGE and type 1 as TIMELINE, and reads
    /// the last float as alpha 1.
    /// </summary>
    static void L(BinaryWriter w, int lib, byte type, int path, bool r, float tx = 0, float ty = 0)
    {
        w.Write(lib); w.Write(type); w.Write(path); w.Write((byte)(r ? 1 : 0)); M(w, tx, ty); w.Write(0f); w.Write(0f); w.Write(1f);
    }

    // Paths root 0, body 1, inner 2, eye 3. Timeline 0 (root): 6 frames, labels start 1, hold 3, out 5; body and inner
    // play timeline 1, eye (sprite 0) shows on frames 1-4. Timeline 1: label hold 1; frame 1 sprite 1, frame 2 sprite 0.
    // eye 1 makes the eye play timeline 1; swap shows sprite 1 on odd frames.
    static byte[] ClipBytes(int maxRef = 4, byte eye = 0, bool swap = false)
    {
        var s = new MemoryStream(); var w = new BinaryWriter(s);
        // Header: maxRef, maxNonRef 1 and the clip matrix, then the four path names and the root
        // layer, a referencable timeline layer on path 0.
        w.Write(maxRef); w.Write(1); M(w);
        w.Write(4); foreach (var p in new[] { "root", "body", "inner", "eye" }) w.Write(p);
        L(w, 0, 1, 0, true);
        // Two timelines follow.
        w.Write(2);
        // Timeline 0: maxImages 3, then three labels, each written as frame number then name.
        w.Write(3); w.Write(3); w.Write(1); w.Write("start"); w.Write(3); w.Write("hold"); w.Write(5); w.Write("out");
        w.Write(6);
        // Frames 1-4 write three layers and frames 5-6 only two, so the eye is absent on 5-6. The
        // eye record's type byte is eye. Under swap its library id is i % 2, giving 1, 0, 1, 0 for
        // frames 1-4.
        for (int i = 1; i <= 6; i++) { w.Write(i < 5 ? 3 : 2); L(w, 1, 1, 1, true, 10); L(w, 1, 1, 2, true, 0, 100); if (i < 5) L(w, swap ? i % 2 : eye, eye, 3, true, 100, 50); }
        // Timeline 1: maxImages 1, one label hold on frame 1, two frames.
        w.Write(1); w.Write(1); w.Write(1); w.Write("hold"); w.Write(2);
        // Each frame holds one non-referencable image on path 0, library id 1 on frame 1 and 0 on
        // frame 2.
        w.Write(1); L(w, 1, 0, 0, false); w.Write(1); L(w, 0, 0, 0, false);
        return s.ToArray();
    }

    /// <summary>
    /// Wraps the bytes in a TextAsset, because FlAnClipFromTextAsset reads the clip from one.
    /// </summary>
    static FlAnClip Clip(int maxRef = 4, byte eye = 0, bool swap = false) => FlAnFormat.FlAnClipFromTextAsset(new TextAsset(ClipBytes(maxRef, eye, swap)));

    static string Register(string loc = null, int maxRef = 4, byte eye = 0, bool swap = false)
    {
        // A caller's location is kept as given, as the tester test needs for its fixed names.
        loc ??= "F" + ++n + "/";
        var a = ScriptableObject.CreateInstance<FlAnClipAsset>();
        a.flAnClip = Clip(maxRef, eye, swap);
        Resources.Register(loc + "Clip", a);
        var tex = new Texture2D(64, 32);
        var go = new GameObject("S");
        // The object list mixes two sprites with a texture and a null; the cache test expects only
        // the two sprites, 16 and 32 wide, to be cached.
        go.AddComponent<ObjectCache>().objects = new Object[] { Sprite.Create(tex, new Rect(0, 0, 16, 16), new Vector2(.5f, .5f)), tex, null, Sprite.Create(tex, new Rect(16, 0, 32, 16), Vector2.zero) };
        Resources.Register(loc + "Sprites", go);
        return loc;
    }

    static FlAnRenderer Renderer(string loc, Quaternion rot = default)
    {
        // Inactive, so flAnLocation and loadTest are set before the component wakes on
        // SetActive(true).
        var go = new GameObject("R"); go.SetActive(false);
        if (rot != default) go.transform.rotation = rot;
        var r = go.AddComponent<FlAnRenderer>(); r.flAnLocation = loc; r.loadTest = true; go.SetActive(true);
        // Up to six frames for the load, stopping once controller is set; if it never loads,
        // controller is left null.
        for (int i = 0; i < 6 && r.controller == null; i++) Engine.Frame(.05f);
        return r;
    }

    // 0.05 s a frame: a 30 fps clip moves on exactly one frame per step.
    static void Step(int k = 1) { for (int i = 0; i < k; i++) Engine.Frame(.05f); }
    static Mesh Mesh(FlAnRenderer r) => r.GetComponent<MeshFilter>().mesh;
    static Vector3[] V(FlAnRenderer r) => Mesh(r).vertices;
    /// <summary>
    /// Compares x and y to three decimal places.
    /// </summary>
    static void At(Vector3 v, float x, float y) { Assert.Equal(x, v.x, 3); Assert.Equal(y, v.y, 3); }
    static int Frame(FlAnController c, string p = "root") => c.GetCurrentFrame(p);

    [Fact]
    public void ReadsClipFromBytesAndFromClipAssetResource()
    {
        Host.Fresh();
        var c = Clip();
        Assert.Equal(new[] { "root", "body", "inner", "eye" }, c.pathLibrary);
        Assert.Equal((4, 1, 2, FlAnLayerType.TIMELINE), (c.maxRef, c.maxNonRef, c.timelineLibrary.Length, c.root.type));
        var t = c.timelineLibrary[0];
        Assert.Equal(new[] { "start", "hold", "out" }, t.frameLabelsNames);
        Assert.Equal(new[] { 1, 3, 5 }, t.frameLabelsFrames);
        // frames[4] is the fifth frame, the first written with only two layers.
        Assert.Equal((3, 6, 2), (t.maxImages, t.framesNum, t.frames[4].layersNum));
        var eye = t.frames[0].layers[2];
        Assert.Equal((FlAnLayerType.IMAGE, 0, 3, true, 100f, 50f, 1f), (eye.type, eye.libraryID, eye.pathID, eye.referencable, eye.matrix.tx, eye.matrix.ty, eye.alpha));
        Assert.False(c.timelineLibrary[1].frames[1].layers[0].referencable);

        var a = ScriptableObject.CreateInstance<FlAnClipAsset>();
        a.flAnClip = c;
        Resources.Register("Res/Clip", a);
        FlAnClip got = null;
        // The request settles over frames, so two steps run first; Assert.Same shows the
        // registered asset's clip instance is handed back.
        FlAnFormat.GetFromFlAnBinary("Res/Clip").Done(x => got = x);
        Step(2);
        Assert.Same(c, got);
    }

    [Fact]
    public void CachesClipAndOnlyTheSpritesOfTheObjectCache()
    {
        Host.Fresh();
        var loc = Register();
        bool done = false;
        FlAnCache.AddToCache(loc).Done(_ => done = true);
        Step(3);
        Assert.True(done);
        Assert.Equal(6, FlAnCache.GetCachedFlAnClip(loc).timelineLibrary[0].framesNum);
        var s = FlAnCache.GetCachedFlAnSprites(loc);
        Assert.Equal(new[] { 16f, 32f }, Array.ConvertAll(s, x => x.rect.width));
        // A second AddToCache for a location already cached returns null instead of a promise.
        Assert.Null(FlAnCache.AddToCache(loc));

        Exception err = null;
        // A location with nothing registered rejects and leaves no clip cached under it.
        FlAnCache.AddToCache("Missing/").Catch(e => err = e);
        Step(3);
        Assert.NotNull(err);
        Assert.Null(FlAnCache.GetCachedFlAnClip("Missing/"));
    }

    [Fact]
    public void RendererLoadsClipBuildsQuadsAdvancesAndBoils()
    {
        Host.Fresh();
        var rot = Quaternion.Euler(0, 0, 90);
        // The rotation is set while the object is inactive and is still there after loading.
        var r = Renderer(Register(), rot);
        Assert.True(rot == r.transform.rotation);
        var m = Mesh(r);
        // Three quads in layer order (body, inner, eye), each made of triangles 0-1-2 and 2-3-0
        // offset by four vertices per quad.
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4, 8, 9, 10, 10, 11, 8 }, m.triangles);
        var v = m.vertices;
        At(v[0], .2f, .32f); At(v[2], .84f, 0);
        At(v[4], 0, -1.68f); At(v[8], 1.84f, -.84f); At(v[10], 2.16f, -1.16f);
        Assert.Equal(new Vector2(.25f, .5f), m.uv[0]);
        Assert.Equal(new Vector2(.25f, 0), m.uv[10]);
        Assert.All(m.colors, c => Assert.Equal(Color.white, c));

        Step();
        // One step moves root and the timeline body plays from frame 1 to 2 together.
        Assert.Equal((2, 2), (Frame(r.controller), Frame(r.controller, "body")));
        At(V(r)[0], .04f, .16f);

        // StopAll freezes the timelines, so any later vertex change comes from boiling alone.
        r.controller.StopAll();
        r.BoilSize = 2;
        r.BoilFrameRate = 12;
        Step();
        var b1 = V(r);
        // With BoilSize 2, x of the first vertex lands within 0.04 of its still position .04, but
        // not on it.
        Assert.InRange(b1[0].x, 0, .08f);
        Assert.NotEqual(.04f, b1[0].x);
        // Two steps are 0.1 s, longer than one 12 fps boil frame, so the offsets change again;
        // BoilSize 0 then puts vertices back to .04.
        Step(2);
        Assert.NotEqual(b1, V(r));
        r.BoilSize = 0;
        Step();
        Assert.Equal(.04f, V(r)[0].x, 5);
    }

    [Fact]
    public void BoilSetBeforeTheClipLoadsBuildsTheMeshAndShiftsAtTheDefaultRate()
    {
        Host.Fresh();
        var go = new GameObject("R"); go.SetActive(false);
        // BoilSize is set before activation, and frames of 0.1 s give the load time to finish.
        var r = go.AddComponent<FlAnRenderer>(); r.flAnLocation = Register(); r.loadTest = true; r.BoilSize = 2;
        go.SetActive(true);
        for (int i = 0; i < 6; i++) Engine.Frame(.1f);
        Assert.NotNull(r.controller);
        r.controller.StopAll();
        var b = V(r);
        // No BoilFrameRate is set, so the shift seen within two steps comes at the renderer's
        // default rate.
        Step(2);
        Assert.NotEqual(b, V(r));
    }

    [Fact]
    public void ControllerGotoVisibilityAndTintChangeTheMesh()
    {
        Host.Fresh();
        var r = Renderer(Register());
        var c = r.controller;
        Assert.True(c.GotoAndStop("out", "root"));
        Step(2);
        Assert.Equal(5, Frame(c));
        // Frame 5 has no eye layer, so the third quad's vertices stay at zero.
        Assert.Equal(Vector3.zero, V(r)[8]);

        Assert.True(c.GotoAndPlay(1, "root"));
        c.GotoAndStop(1, "inner");
        // Hiding body drops its quad. Inner moves into slot 0, eye into slot 4, and slot 8 is left
        // zero, which is why the red tint shows at colour index 4.
        c.SetVisible(false, "body");
        c.SetColor(Color.red, "eye");
        Step();
        Assert.Equal(2, Frame(c));
        var v = V(r);
        At(v[0], 0, -1.68f); At(v[4], 1.84f, -.84f);
        Assert.Equal(Vector3.zero, v[8]);
        var col = Mesh(r).colors;
        Assert.Equal((Color.white, Color.red), (col[0], col[4]));

        // A root colour multiplies into its children: the red eye under a half-alpha white root
        // becomes (1, 0, 0, .5).
        c.SetColor(new Color(1, 1, 1, .5f), "root");
        Step();
        Assert.Equal(new Color(1, 0, 0, .5f), Mesh(r).colors[4]);
    }

    [Theory]
    [InlineData(LoopingType.Loop, 1, 2)]
    [InlineData(LoopingType.Reset, 1, 1)]
    [InlineData(LoopingType.None, 6, 6)]
    public void RootPastItsLastFrameFollowsLoopingType(LoopingType t, int next, int after)
    {
        Host.Fresh();
        var c = Renderer(Register()).controller;
        c.SetLoopingType(t, "root");
        // Five steps take root from 1 to 6. Past the end, Loop wraps to 1 then plays on to 2,
        // Reset returns to 1 and stays, and None stays on 6.
        Step(5);
        Assert.Equal(6, Frame(c));
        Step();
        Assert.Equal(next, Frame(c));
        Step();
        Assert.Equal(after, Frame(c));
    }

    [Fact]
    public void LabelAndPathMissesLeaveTimelinesAloneAndFramesClamp()
    {
        Host.Fresh();
        var c = Renderer(Register()).controller;
        c.StopAll();
        Assert.False(c.GotoAndStop("missing", "root"));
        Assert.False(c.GotoAndPlay("hold", "nope"));
        Assert.False(c.GotoAndStop(3, ""));
        // Misses give -1, and root is still on 1 because StopAll was called before any step.
        Assert.Equal((-1, -1, 1), (c.GetLabelledFrame("missing", "root"), Frame(c, "nope"), Frame(c)));
        // Frame 9 is clamped to the last frame, 6, and the call still returns true.
        Assert.True(c.GotoAndStop(9, "root"));
        Assert.Equal(6, Frame(c));
        // The same frame with the third argument true returns false.
        Assert.False(c.GotoAndStop(6, "root", true));
    }

    [Fact]
    public void ImageLeavingTheFrameIsDisposedAndReturnsAsAFreshNode()
    {
        Host.Fresh();
        var r = Renderer(Register());
        var c = r.controller;
        // Both settings go to the eye node that exists on frame 1.
        c.SetVisible(false, "eye");
        c.SetColor(Color.red, "eye");
        Step();
        Assert.Equal(Vector3.zero, V(r)[8]);
        Step(3);
        Assert.Equal(5, Frame(c));
        // On frame 5 the eye layer is gone, so its path disappears while inner's stays.
        Assert.False(c.HasPath("eye"));
        Assert.True(c.HasPath("inner"));
        Step(2);
        // After the wrap to frame 1 the eye is back, visible and white, so settings made before it
        // left did not carry over.
        Assert.Equal(1, Frame(c));
        At(V(r)[8], 1.84f, -.84f);
        Assert.Equal(Color.white, Mesh(r).colors[8]);
    }

    [Fact]
    public void PathAtTheHighestReferenceableIdIsReachedAndPlaysAgainWhenItReturns()
    {
        Host.Fresh();
        // maxRef 3 makes eye's path id 3 the highest referencable id, and hiding it still takes
        // effect.
        var r = Renderer(Register(null, 3));
        r.controller.SetVisible(false, "eye");
        Step();
        Assert.Equal(Vector3.zero, V(r)[8]);
        // Eye 1 makes the eye play timeline 1. Six steps take root through 6 back to 1; the eye is
        // absent on 5-6, then starts again at its frame 1 instead of resuming.
        var c = Renderer(Register(null, 3, 1)).controller;
        Assert.Equal(1, Frame(c, "eye"));
        Step(6);
        Assert.Equal((1, 1), (Frame(c), Frame(c, "eye")));
        Step();
        Assert.Equal(2, Frame(c, "eye"));
    }

    [Fact]
    public void ImagePathShowingAnotherSpriteTakesItsLibraryId()
    {
        Host.Fresh();
        var c = Renderer(Register(null, 4, 0, true)).controller;
        // Under swap the eye shows sprite 1 on frame 1 and sprite 0 on frame 2, and the node
        // reports that library id each time.
        Assert.Equal(1, c.GetImageNode("eye", true).libraryID);
        Step();
        Assert.Equal(0, c.GetImageNode("eye", true).libraryID);
    }

    [Fact]
    public void StateWalksInHoldAndOutOnEveryController()
    {
        Host.Fresh();
        var loc = Register();
        var a = Renderer(loc).controller;
        var b = Renderer(loc).controller;
        // One state drives both controllers, which must stay on the same frame.
        var s = new FlAnState("root", "s", new[] { a, b }) { holdTime = .12f };
        s.OnEnter();
        var seen = "";
        for (int i = 0; i < 7; i++)
        {
            Step();
            s.Update();
            seen += Frame(a);
            Assert.Equal(Frame(a), Frame(b));
        }
        // Each digit is root's frame after a step and update: through in (1-2) to hold at 3, kept
        // there for holdTime 0.12 s, then out 5-6, stopping on 6.
        Assert.Equal("2335666", seen);
        Assert.True(s.CanTransition());
        // Sections come from the labels: start 1 to before hold 3, hold 3 to before out 5, and out
        // from 5 to the last frame, 6.
        Assert.Equal("[FlAnState s - in: 1-2, hold: 3-4, out: 5-6]", s.ToString());
    }

    [Fact]
    public void StateFrameLabelStopsTheRootAndNoOutSectionFinishesAtOnce()
    {
        Host.Fresh();
        var c = Renderer(Register()).controller;
        // frameLabel sends root to hold on 3 and stops it; with holdTime -1, CanTransition stays
        // false.
        var s = new FlAnState("body", "b", new[] { c }) { frameLabel = "hold", holdTime = -1 };
        s.OnEnter();
        for (int i = 0; i < 4; i++) { Step(); s.Update(); }
        Assert.Equal(3, Frame(c));
        Assert.False(s.CanTransition());
        // Body plays timeline 1, whose only label is hold on frame 1 of two frames, so it has no
        // in or out section and both print 0-0.
        Assert.Equal("[FlAnState b - in: 0-0, hold: 1-2, out: 0-0]", s.ToString());
        // With no out section, TransitionToNewState lets CanTransition become true at once; body
        // ends on its last frame, 2.
        s.TransitionToNewState(null);
        Step(3);
        Assert.True(s.CanTransition());
        Assert.Equal(2, Frame(c, "body"));
    }

    [Fact]
    public void TesterLoadsBothClipsAndAppliesPathSettingsBeforeRender()
    {
        Host.Fresh();
        // FlAnTester loads these two fixed locations.
        Register("FlAn/PlayerFaceAnim0");
        Register("FlAn/PlayerFaceAnim1");
        var go = new GameObject("T"); go.SetActive(false);
        var t = go.AddComponent<FlAnTester>();
        var r = go.GetComponent<FlAnRenderer>();
        r.flAnLocation = "FlAn/PlayerFaceAnim1";
        // Sorting layer 1 << 4 is expected to come out as the layer named Water.
        t.sortingOrder = 4; t.sortingLayer = 1 << 4;
        t.pathFrames = new[] { new FlAnPathFrame { path = "root", frame = 1, frameLabel = "hold" } };
        t.pathVisibles = new[] { new FlAnPathVisible { path = "body", visible = false } };
        t.pathColors = new[] { new FlAnPathColor { path = "eye", color = Color.red } };
        t.pathLoopings = new[] { new FlAnPathLooping { path = "inner", looping = LoopingType.None } };
        go.SetActive(true);
        Step(9);
        var c = r.controller;
        // The hold label puts root on 3 even though frame 1 is given; inner, set to None, stops on
        // the last frame, 2, of timeline 1.
        Assert.Equal((3, 2), (Frame(c), Frame(c, "inner")));
        var v = V(r);
        // Body is hidden, so inner's quad sits in slot 0 and eye's in slot 4, with slot 8 zero and
        // the red tint at index 4.
        At(v[0], -.16f, -1.84f); At(v[4], 1.84f, -.84f);
        Assert.Equal(Vector3.zero, v[8]);
        Assert.Equal(Color.red, Mesh(r).colors[4]);
        var mr = go.GetComponent<MeshRenderer>();
        Assert.Equal((4, "Water"), (mr.sortingOrder, mr.sortingLayerName));
    }
}
