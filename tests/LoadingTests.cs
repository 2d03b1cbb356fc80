/*
 * Exercises LoadingManager and the promise library on the test host. Bundles, scenes, assets and
 * resources are registered with the fake engine, loaded through promises that settle over
 * Engine.Frame calls, and unloaded with shared usage counts deciding when they are freed. The
 * promise tests further down settle synchronously inside Resolve and Reject, so they assert
 * straight after those calls. Those pure promise tests skip Host.Fresh, while every test that
 * touches the engine calls it first.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using com.dravevik.general.loading;
using com.dravevik.general.promises;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class LoadingTests
{
    // Steps frames until the promise settles (or n frames pass); true when it resolved.
    static bool Step<T>(IPromise<T> p, out T value, int n = 10)
    {
        // Catch is attached to what Done returns, so a rejection ends the loop too. The method
        // then returns false with value left at default. With n 0 no frame runs, and the result
        // only says whether the promise had already resolved.
        bool done = false, failed = false;
        T got = default;
        p.Done(v => { got = v; done = true; }).Catch(e => failed = true);
        for (int i = 0; i < n && !done && !failed; i++) Engine.Frame();
        value = got;
        return done;
    }

    static LoadedCollection Load(IPromise<object> p)
    {
        Assert.True(Step(p, out var c));
        // Every load promise here resolves with a LoadedCollection boxed as object.
        return (LoadedCollection)c;
    }

    // An empty file where LoadingManager looks for the bundle, holding the given assets.
    static void Bundle(string name, params Object[] assets)
    {
        string dir = LoadingManager.GetCurrentAssetBundlePath();
        Directory.CreateDirectory(dir);
        // An empty file makes the bundle exist on disk, and registering the path tells the fake
        // AssetBundle which assets it holds.
        File.WriteAllBytes(dir + "/" + name, new byte[0]);
        AssetBundle.Register(dir + "/" + name, assets);
    }

    static TextAsset Asset(string name) => new TextAsset(name) { name = name };

    [Fact]
    public void LoadAllLoadsBundleThenSceneAssetAndResourceAndUnloadAllFreesThem()
    {
        Host.Fresh();
        var hero = Asset("Hero");
        var music = Asset("Music");
        Bundle("level", hero);
        SceneManager.Register("Forest", () => new GameObject("ForestRoot"));
        Resources.Register("Audio/Music", music);

        // LoadAll takes bundle names, scene paths, asset names from those bundles and resource
        // paths, in that order, and resolves with one collection for all.
        var c = Load(LoadingManager.LoadAll(new[] { "level" }, new[] { "Levels/Forest" }, new[] { "Hero" }, new[] { "Audio/Music" }));

        Assert.True(c.bundles[0].bundle != null);
        // The scene path Levels/Forest gives a scene named Forest, while lastSceneLoaded keeps the
        // full path as passed.
        Assert.Equal("Forest", c.scenes[0].scene.name);
        var root = c.scenes[0].root;
        Assert.Equal("ForestRoot", root.name);
        // The scene root arrives inactive and only Show activates it.
        Assert.False(root.activeSelf);
        Assert.Same(hero, c.assets[0].asset);
        Assert.Same(music, c.resources[0].resource);
        Assert.Equal("Levels/Forest", LoadingManager.lastSceneLoaded);

        c.scenes[0].Show();
        Assert.True(root.activeSelf);
        // UnloadAll settles without a frame (n 0). The extra frame lets the destruction of the
        // root object take effect before the null checks.
        Assert.True(Step(LoadingManager.UnloadAll(c), out _, 0));
        Engine.Frame();
        Assert.True(c.bundles[0].bundle == null);
        Assert.True(root == null);
        Assert.Null(c.assets[0].asset);
        Assert.Null(c.resources[0].resource);
    }

    [Fact]
    public void SharedBundleAndResourceAreFreedOnlyByTheLastUnload()
    {
        Host.Fresh();
        Bundle("shared");
        var music = Asset("Theme");
        Resources.Register("Theme", music);

        // Passing true on the first load marks the entry shared. The second load hands back the
        // same entry and counts two usages.
        var b1 = Load(LoadingManager.LoadBundles(new[] { "shared" }, true)).bundles[0];
        var b2 = Load(LoadingManager.LoadBundles(new[] { "shared" })).bundles[0];
        var r1 = Load(LoadingManager.LoadResources(new[] { "Theme" }, true)).resources[0];
        var r2 = Load(LoadingManager.LoadResources(new[] { "Theme" })).resources[0];
        Assert.Same(b1, b2);
        Assert.Same(r1, r2);
        Assert.Equal(2, r1.sharedUsages);

        // The first unload only lowers the count, so bundle and resource stay loaded.
        LoadingManager.UnloadBundles(b1);
        LoadingManager.UnloadResources(r1);
        Assert.True(b1.bundle != null);
        Assert.Same(music, r1.resource);

        LoadingManager.UnloadBundles(b2);
        LoadingManager.UnloadResources(r2);
        Assert.True(b1.bundle == null);
        Assert.Null(r1.resource);

        // Once freed, a later load builds a new entry around the same registered resource.
        var r3 = Load(LoadingManager.LoadResources(new[] { "Theme" })).resources[0];
        Assert.NotSame(r1, r3);
        Assert.Same(music, r3.resource);
    }

    [Fact]
    public void SharedSceneIsHiddenUntilTheLastUnloadDestroysIt()
    {
        Host.Fresh();
        SceneManager.Register("Cave", () => new GameObject("CaveRoot"));

        var s1 = Load(LoadingManager.LoadScenes(new[] { "Cave" }, null, true)).scenes[0];
        s1.Show();
        var s2 = Load(LoadingManager.LoadScenes(new[] { "Cave" })).scenes[0];
        Assert.Same(s1, s2);
        var root = s1.root;

        // Unloading while another user remains hides the root instead of destroying it.
        LoadingManager.UnloadScenes(s1);
        Engine.Frame();
        Assert.True(root != null);
        Assert.False(root.activeSelf);

        // The last unload destroys the root and leaves the scene invalid.
        LoadingManager.UnloadScenes(s2);
        Engine.Frame();
        Assert.True(root == null);
        Assert.False(s1.scene.IsValid());
    }

    [Fact]
    public void MissingResourceOrAssetResolvesWithNullButMissingBundleOrSceneRejects()
    {
        Host.Fresh();
        Bundle("props", Asset("Chair"));
        var bundle = Load(LoadingManager.LoadBundles(new[] { "props" })).bundles[0].bundle;

        // A missing resource or asset resolves with a null entry rather than rejecting.
        Assert.Null(Load(LoadingManager.LoadResources(new[] { "Nope" })).resources[0].resource);
        Assert.Null(Load(LoadingManager.LoadAssets(new[] { "Table" }, bundle)).assets[0].asset);
        // The path Art/Chair.png finds the asset named Chair, so lookup drops the folder and
        // extension.
        Assert.Equal("Chair", Load(LoadingManager.LoadAssets(new[] { "Art/Chair.png" }, bundle)).assets[0].asset.name);

        Exception bundleError = null, sceneError = null;
        LoadingManager.LoadBundles(new[] { "absent" }).Catch(e => bundleError = e);
        // LoadAll rejects when a scene is missing, even though its bundle loads.
        LoadingManager.LoadAll(new[] { "props" }, new[] { "Nowhere" }).Catch(e => sceneError = e);
        for (int i = 0; i < 20; i++) Engine.Frame();
        Assert.NotNull(bundleError);
        Assert.NotNull(sceneError);
    }

    [Fact]
    public void BundlesLoadFromTheFolderOfThePlatformThatRuns()
    {
        Host.Fresh();
        // With the platform set to Switch, the file exists only under AssetBundles/Switch in
        // streamingAssetsPath, so loading it shows that folder is used.
        Application.platform = RuntimePlatform.Switch;
        string path = Application.streamingAssetsPath + "/AssetBundles/Switch/cartridge";
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new byte[0]);
        Assert.True(Load(LoadingManager.LoadBundles(new[] { "cartridge" })).bundles[0].bundle != null);
    }

    [Fact]
    public void CoroutineYieldingOnAPromiseChainResumesWhenItResolves()
    {
        Host.Fresh();
        var art = Asset("Art");
        Resources.Register("Art", art);
        Object got = null;
        // Then maps the collection to its first resource path, and Transform loads the object at
        // that path.
        IPromise<Object> p = LoadingManager.LoadResources(new[] { "Art" })
            .Then(o => Promise<string>.Resolved(((LoadedCollection)o).resources[0].path))
            .Transform(path => Resources.Load<Object>(path));
        IEnumerator Wait()
        {
            yield return new YieldPromise(p);
            p.Done(o => got = o);
        }
        StaticCoroutinableObject.StartACoroutine(Wait());
        // The coroutine does not run to its end synchronously; it resumes within three frames once
        // the chain resolves.
        Assert.Null(got);
        for (int i = 0; i < 3; i++) Engine.Frame();
        Assert.Same(art, got);
    }

    [Fact]
    public void YieldPromiseOnARejectedPromiseWaitsForever()
    {
        Host.Fresh();
        bool resumed = false;
        var p = new Promise<Object>();
        IEnumerator Wait()
        {
            // YieldPromise only ends on resolution, so a rejection leaves the coroutine parked
            // here.
            yield return new YieldPromise(p);
            resumed = true;
        }
        StaticCoroutinableObject.StartACoroutine(Wait());
        p.Reject(new Exception("x"));
        for (int i = 0; i < 5; i++) Engine.Frame();
        Assert.False(resumed);
    }

    [Fact]
    public void RejectionSkipsLaterStepsAndReachesTheCatch()
    {
        var ex = new Exception("bad");
        Exception seen = null;
        bool ran = false;
        var p = new Promise<int>();
        // The rejection skips Then and Transform and reaches Catch. Resolving the already rejected
        // promise afterwards throws ApplicationException.
        p.Then(v => { ran = true; return Promise<int>.Resolved(v); }).Transform(v => v + 1).Catch(e => seen = e);
        p.Reject(ex);
        Assert.Same(ex, seen);
        Assert.False(ran);
        Assert.Throws<ApplicationException>(() => p.Resolve(1));

        seen = null;
        // An exception thrown inside Transform becomes a rejection of the chain.
        Promise<int>.Resolved(1).Transform<int>(v => throw ex).ThenDo(v => ran = true).Catch(e => seen = e);
        Assert.Same(ex, seen);
        Assert.False(ran);

        seen = null;
        var q = new Promise();
        // A Then callback that returns a rejected promise rejects the rest of the chain.
        q.Then(() => Promise.Rejected(ex)).ThenDo(() => ran = true).Catch(e => seen = e);
        q.Resolve();
        Assert.Same(ex, seen);
        Assert.False(ran);
    }

    [Fact]
    public void ThenIfRunsTheChainOnlyWhenTheCheckHolds()
    {
        string got = "none";
        // With the check true the chain runs synchronously. With it false, Done still fires but
        // with null, so got turns from none to null.
        Promise<int>.Resolved(3).ThenIf(true, v => Promise<string>.Resolved("ran " + v)).Done(s => got = s);
        Assert.Equal("ran 3", got);
        Promise<int>.Resolved(3).ThenIf(false, v => Promise<string>.Resolved("ran " + v)).Done(s => got = s);
        Assert.Null(got);
    }

    [Fact]
    public void AllKeepsInputOrderAndRejectsOnTheFirstFailure()
    {
        var a = new Promise<int>();
        var b = new Promise<int>();
        int[] got = null;
        // Results come in input order, 1 then 2, though b resolved first, and only once every
        // input has resolved.
        Promise<int>.All(a, b).Done(v => got = v.ToArray());
        b.Resolve(2);
        Assert.Null(got);
        a.Resolve(1);
        Assert.Equal(new[] { 1, 2 }, got);

        var c = new Promise();
        var d = new Promise();
        Exception seen = null;
        bool done = false;
        // The first rejection rejects All. The second is ignored, and Done never runs.
        Promise.All(c, d).Done(() => done = true).Catch(e => seen = e);
        c.Reject(new Exception("c"));
        d.Reject(new Exception("d"));
        Assert.Equal("c", seen.Message);
        Assert.False(done);
        // All with no inputs resolves at once with an empty sequence.
        Assert.True(Step(Promise<int>.All(), out var none, 0));
        Assert.Empty(none);
    }

    [Fact]
    public void RaceSettlesWithTheFirstInputToSettle()
    {
        var a = new Promise<string>();
        var b = new Promise<string>();
        string got = null;
        Promise<string>.Race(a, b).Done(v => got = v);
        // The first input to settle decides; a's later resolution changes nothing.
        b.Resolve("b");
        a.Resolve("a");
        Assert.Equal("b", got);

        var c = new Promise();
        var d = new Promise();
        Exception seen = null;
        // A rejection counts as settling too, so d's rejection wins over c's later resolve.
        Promise.Race(c, d).Catch(e => seen = e);
        d.Reject(new Exception("d"));
        c.Resolve();
        Assert.Equal("d", seen.Message);
        // Race with no inputs throws instead of returning a promise.
        Assert.Throws<ApplicationException>(() => Promise.Race());
    }

    [Fact]
    public void SequenceStartsEachStepAfterThePreviousResolvesAndStopsOnRejection()
    {
        var first = new Promise();
        var log = "";
        Exception seen = null;
        Promise.Resolved().ThenSequence(
            () => { log += "1"; return first; },
            () => { log += "2"; return Promise.Rejected(new Exception("2")); },
            () => { log += "3"; return Promise.Resolved(); }).Catch(e => seen = e);
        // The first step runs at once because the start is resolved. The second waits for first.
        // Its rejection goes to Catch, and the third step never runs.
        Assert.Equal("1", log);
        first.Resolve();
        Assert.Equal("12", log);
        Assert.Equal("2", seen.Message);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void WaitForEndOfFrameAsPromiseResolvesAfterThatManyFrameEnds(int frames)
    {
        Host.Fresh();
        bool done = false;
        // Zero frames resolves synchronously; two resolves only after exactly two frame ends.
        StaticCoroutinableObject.WaitForEndOfFrameAsPromise(frames).Done(() => done = true);
        for (int i = 0; i < frames; i++)
        {
            Assert.False(done);
            Engine.Frame();
        }
        Assert.True(done);
    }
}
