/*
 * Tests the character rig loader, the resetter components, the look-at action, the property
 * animator and its easings, the randomiser components, the angular spring and the render-to-sprite
 * component, all running on the engine stubs. Most tests start with Host.Fresh and build a small
 * object tree in code. They then drive it with Host.RunState or Engine.Frame and check transforms,
 * active flags or components afterwards. Near compares vectors by distance and rotations by angle,
 * so the assertions tolerate float error. The rig tests call RegisterRig before creating any
 * loader.
 */
using System;
using System.Collections.Generic;
using Code.com.dravevik.crowcountry;
using Code.com.dravevik.general.physics;
using com.dravevik.general.reset;
using com.dravevik.general.transform;
using com.dravevik.playmaker;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CharacterTests
{
    /// <summary>
    /// Passes when the two points are closer than tol, which is 1e-3 by default. The message prints
    /// both vectors with two decimals.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float tol = 1e-3f) =>
        Assert.True((want - got).magnitude < tol, "want " + want + " got " + got);
    /// <summary>
    /// Compares by the angle between the rotations, which must be under 0.1 degree. Angle takes the
    /// absolute dot product, so q and -q, which are the same rotation, both pass.
    /// </summary>
    static void Near(Quaternion want, Quaternion got) =>
        Assert.True(Quaternion.Angle(want, got) < 0.1f, "got " + got.eulerAngles);

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's fresh local values. Passing
    /// false for active leaves the child inactive under its parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Inactive rigs are included, so a rig that a destroyed loader turned off is still found.
    /// </summary>
    static CharacterAndCamera[] Rigs() => Object.FindObjectsByType<CharacterAndCamera>(FindObjectsInactive.Include, FindObjectsSortMode.None);

    // The rig prefab as the editor saves it: the resetter snapshots the tree when added (OnValidate).
    static void RegisterRig()
    {
        var root = new GameObject("Rig");
        var cc = root.AddComponent<CharacterAndCamera>();
        cc.character = Child(root, "Character");
        cc.camera = Child(root, "Camera");
        cc.cameraRotateMe = Child(cc.camera, "RotateMe");
        // The 10 degree pitch is what the load test expects to be cleared on activation and
        // brought back by the reset.
        cc.cameraRotateMe.transform.localRotation = Quaternion.Euler(10, 0, 0);
        cc.resetters = new List<AbstractResetter> { root.AddComponent<TransformResetter>() };
        Resources.Register("CharacterCameraPrefab", root);
    }

    /// <summary>
    /// The object stays inactive while the component is added, so loadMara is set before the
    /// activation that SetActive(true) triggers.
    /// </summary>
    static MaraLoader Loader(bool load = true)
    {
        var go = new GameObject("Loader");
        go.SetActive(false);
        go.AddComponent<MaraLoader>().loadMara = load;
        go.SetActive(true);
        return go.GetComponent<MaraLoader>();
    }

    [Fact]
    public void MaraLoaderLoadsRigPlacesItFromStateAndResetsWhenDestroyed()
    {
        Host.Fresh();
        RegisterRig();
        var loader = Loader();
        var rig = Assert.Single(Rigs());
        Assert.Equal("Rig(Clone)", rig.name);
        Assert.True(rig.gameObject.activeInHierarchy);
        Assert.Equal("DontDestroyOnLoad", rig.gameObject.scene.name);

        var start = new GameObject("Start");
        start.transform.position = new Vector3(1, 1, 2);
        // The editor's check copies the start point and yaws from the state's older, disabled actions.
        Host.RunState(
            new GetPosition { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = start }, Enabled = false },
            new SetRotation { yAngle = 90, Enabled = false },
            new SetRotation { yAngle = 45, Enabled = false },
            new PMActivateMara { startPoint = new FsmGameObject(), rotationCharacter = new FsmFloat(), rotationCamera = new FsmFloat() });
        // The start point is (1,1,2). The character is expected to keep x and z but sit at y
        // 0.799, while the camera sits exactly on the start point.
        Near(new Vector3(1, 0.799f, 2), rig.character.transform.localPosition);
        // The character gets yaw 90 and the camera yaw 45, matching the first and second disabled
        // SetRotation in the order they were passed.
        Near(Quaternion.Euler(0, 90, 0), rig.character.transform.localRotation);
        Near(new Vector3(1, 1, 2), rig.camera.transform.localPosition);
        Near(Quaternion.Euler(0, 45, 0), rig.camera.transform.localRotation);
        Near(Quaternion.identity, rig.cameraRotateMe.transform.localRotation);

        // Destroy is deferred, so a frame must run before the loader is gone and the rig's
        // teardown can be checked.
        Object.Destroy(loader.gameObject);
        Engine.Frame();
        Assert.False(rig.gameObject.activeSelf);
        // Exactly one DOTween clear is expected during the teardown.
        Assert.Equal(1, DG.Tweening.DOTween.ClearCount);
        // The character position and the RotateMe pitch are expected back at the prefab's values:
        // zero and 10 degrees.
        Near(Vector3.zero, rig.character.transform.localPosition);
        Near(Quaternion.Euler(10, 0, 0), rig.cameraRotateMe.transform.localRotation);
    }

    [Fact]
    public void NextLoaderReusesTheKeptRigAndATurnedOffLoaderLoadsNothing()
    {
        Host.Fresh();
        RegisterRig();
        Loader(false);
        Assert.Empty(Rigs());
        var first = Loader();
        var rig = Assert.Single(Rigs());
        // DestroyImmediate removes the loader at once, so the rig can be checked as turned off
        // without running a frame.
        Object.DestroyImmediate(first.gameObject);
        Assert.False(rig.gameObject.activeSelf);
        // A second loader that loads must reactivate the same kept rig rather than create a new
        // one.
        Loader();
        Assert.Same(rig, Assert.Single(Rigs()));
        Assert.True(rig.gameObject.activeSelf);
    }

    [Fact]
    public void ResettersRestoreTransformsActiveFlagsClonesAndBodies()
    {
        Host.Fresh();
        var root = new GameObject("Props");
        var a = Child(root, "A");
        a.transform.localPosition = new Vector3(1, 0, 0);
        var b = Child(root, "B", false);
        var body = Child(root, "C").AddComponent<Rigidbody>();
        body.isKinematic = true;
        root.AddComponent<TransformResetter>();
        root.AddComponent<ActiveResetter>();
        root.AddComponent<CloneRestter>();
        root.AddComponent<RigidbodyResetter>();

        // Each change departs from the values held when the resetters were added. The root moves,
        // A's transform changes, a copy of A appears, the active flags swap and the body wakes
        // with velocities.
        root.transform.position = new Vector3(0, 5, 0);
        (a.transform.localPosition, a.transform.localRotation, a.transform.localScale) = (Vector3.one, Quaternion.Euler(0, 30, 0), Vector3.one * 2);
        // The copy is named A(Clone), giving the root four children. The reset is expected to
        // remove it and leave three.
        Object.Instantiate(a, root.transform);
        a.SetActive(false);
        b.SetActive(true);
        (body.velocity, body.angularVelocity, body.isKinematic) = (Vector3.one, Vector3.one, false);

        foreach (var r in root.GetComponents<AbstractResetter>()) r.DoReset();
        // includeMyTransform is not set here, and the root's own position is expected back from
        // (0,5,0) to zero.
        Near(Vector3.zero, root.transform.position);
        Near(new Vector3(1, 0, 0), a.transform.localPosition);
        Near(Quaternion.identity, a.transform.localRotation);
        Near(Vector3.one, a.transform.localScale);
        Assert.True(a.activeSelf);
        Assert.False(b.activeSelf);
        Assert.Equal(3, root.transform.childCount);
        Assert.True(body.velocity == Vector3.zero && body.angularVelocity == Vector3.zero && body.isKinematic);
    }

    [Fact]
    public void ResetSkipsDestroyedObjectsAndTheResettersOwnObject()
    {
        Host.Fresh();
        var root = new GameObject("Props");
        // The root is inactive while the resetters are added and configured, and is activated only
        // afterwards.
        root.SetActive(false);
        var a = Child(root, "A");
        var gone = Child(root, "Gone", false);
        var tr = root.AddComponent<TransformResetter>();
        tr.includeMyTransform = false;
        var ar = root.AddComponent<ActiveResetter>();
        root.SetActive(true);
        root.transform.position = new Vector3(0, 5, 0);
        a.transform.localPosition = new Vector3(4, 0, 0);
        a.SetActive(false);
        // Gone is destroyed after the resetters were set up, so the reset must pass over it.
        Object.DestroyImmediate(gone);
        // The root is turned off before the reset and must stay off, because ActiveResetter leaves
        // its own object alone.
        root.SetActive(false);
        tr.DoReset();
        ar.DoReset();
        // With includeMyTransform false, the root keeps (0,5,0) while child A returns to zero.
        Near(new Vector3(0, 5, 0), root.transform.position);
        Near(Vector3.zero, a.transform.localPosition);
        Assert.True(a.activeSelf);
        Assert.False(root.activeSelf);
    }

    [Fact]
    public void CloneResetterRemovesOnlyChildrenNamedAsClones()
    {
        Host.Fresh();
        var root = new GameObject("Level(Clone)");
        // These are kept: "(Clone)" alone, a name without the suffix, and one with text after it.
        // The root is kept even though its own name ends in (Clone).
        var kept = new[] { Child(root, "(Clone)"), Child(root, "Tree"), Child(root, "Tree(Clone)x") };
        // Rock(Clone) sits under a kept child, so removal must reach nested children too.
        var cloneInKept = Child(kept[1], "Rock(Clone)");
        var clone = Child(root, "Bush(Clone)");
        // Leaf has no clone name but is expected to go with its destroyed parent.
        var inClone = Child(clone, "Leaf");
        root.AddComponent<CloneRestter>().DoReset();
        // A Unity object converts to false once destroyed. These checks run without a frame, so
        // the removal must be immediate.
        Assert.True(root);
        foreach (var k in kept) Assert.True(k);
        Assert.False(cloneInKept || clone || inClone);
    }

    static SmoothLookAtWithLimit Look(GameObject target, Vector3 min, Vector3 max, bool local = true)
    {
        var a = new SmoothLookAtWithLimit();
        // Reset fills defaults first. The tuple then gives a default owner, the target,
        // keepVertical off, the limits, and whether the limits are local.
        a.Reset();
        (a.gameObject, a.targetObject, a.keepVertical, a.angleLimitMin, a.angleLimitMax, a.limitIsLocal) = (new FsmOwnerDefault(), target, false, min, max, local);
        a.finishEvent = new FsmEvent("done");
        return a;
    }

    [Fact]
    public void SmoothLookAtTurnsTowardTargetAndSendsFinishWhenFacingIt()
    {
        Host.Fresh();
        var target = new GameObject("Target");
        target.transform.position = new Vector3(5, 0, 5);
        // Limits of ±90 on every axis leave the target, at yaw 45 from the origin, unrestricted.
        var fsm = Host.RunState(Look(target, new Vector3(-90, -90, -90), new Vector3(90, 90, 90)));
        // After the first update the object has turned only part way, to a yaw between 1 and 10
        // degrees.
        float yaw = fsm.transform.eulerAngles.y;
        Assert.InRange(yaw, 1f, 10f);
        Assert.Equal("Run", fsm.Fsm.ActiveStateName);
        // One second of frame time is enough to face yaw 45, and the FSM is then expected in the
        // state named done.
        Engine.Frame(1f);
        Near(Quaternion.Euler(0, 45, 0), fsm.transform.rotation);
        Assert.Equal("done", fsm.Fsm.ActiveStateName);
    }

    [Fact]
    public void SmoothLookAtWithoutTargetLeavesObjectAndWaits()
    {
        Host.Fresh();
        // With a null target nothing turns, and the state stays Run even after a second.
        var fsm = Host.RunState(Look(null, -Vector3.one, Vector3.one));
        Engine.Frame(1f);
        Near(Quaternion.identity, fsm.transform.rotation);
        Assert.Equal("Run", fsm.Fsm.ActiveStateName);
    }

    // Target one unit up and one out at world yaw 150 (pitch -45); limits: pitch >= -20, yaw <= 30.
    [Theory]
    [InlineData(0f, true, -20f, 30f)]
    [InlineData(90f, true, -20f, 120f)]
    [InlineData(90f, false, -20f, 30f)]
    public void SmoothLookAtClampsEachAxisWithinLimits(float parentYaw, bool local, float pitch, float yaw)
    {
        Host.Fresh();
        var parent = new GameObject("Parent");
        parent.transform.rotation = Quaternion.Euler(0, parentYaw, 0);
        var owner = Child(parent, "Head");
        var target = new GameObject("Target");
        // Forward turned 150 degrees about Y is (0.5, 0, -0.866). Adding up places the target one
        // unit up and one out.
        target.transform.position = Quaternion.Euler(0, 150, 0) * Vector3.forward + Vector3.up;
        var fsm = Host.RunState(owner, new FsmStateAction[] { Look(target, new Vector3(-20, -90, -90), new Vector3(90, 30, 90), local) }, "done");
        // Two one-second frames let the turn reach its clamped end. Because the clamped look never
        // faces the target, the state stays Run.
        Engine.Frame(1f);
        Engine.Frame(1f);
        // Pitch stops at -20 in every case. With parent yaw 90 and local limits, the yaw cap of 30
        // is measured from the parent, giving world yaw 120. With world limits it stays 30.
        Near(Quaternion.Euler(pitch, yaw, 0), owner.transform.rotation);
        Assert.Equal("Run", fsm.Fsm.ActiveStateName);
    }

    /// <summary>
    /// Sections are added in order, each holding its offset in prop.
    /// </summary>
    static PropAnim Anim(GameObject go, PropType type, int plays, params Vector3[] props)
    {
        var p = go.AddComponent<PropAnim>();
        (p.type, p.playsNum) = (type, plays);
        foreach (var v in props) p.sections.Add(new PropAnim.PropSection { prop = v });
        return p;
    }

    [Fact]
    public void PropAnimPlaysSectionsInTurnAndStopsAtTheLastWhenPlaysAreDone()
    {
        Host.Fresh();
        var go = new GameObject("Prop");
        go.transform.localPosition = new Vector3(1, 0, 0);
        // Each section's prop is an offset from the start value, and each takes one second. At 0.5
        // s the first is halfway, (1,1,0). At 1.5 s the second is halfway from (1,2,0) to (1,2,4).
        // After 2 s the single play is done and the position holds.
        Anim(go, PropType.POSITION, 1, new Vector3(0, 2, 0), new Vector3(0, 2, 4));
        var want = new[] { new Vector3(1, 1, 0), new Vector3(1, 2, 0), new Vector3(1, 2, 2), new Vector3(1, 2, 4), new Vector3(1, 2, 4), new Vector3(1, 2, 4) };
        foreach (var w in want)
        {
            Engine.Frame(0.5f);
            Near(w, go.transform.localPosition);
        }
    }

    [Fact]
    public void PropAnimLoopsWithoutPlayLimitResetsOnDeactivateAndFillsMissingSection()
    {
        Host.Fresh();
        var go = new GameObject("Prop");
        // playsNum 0 loops without a limit. 1.5 seconds into one-second sections puts the position
        // halfway, at (2,0,0).
        Anim(go, PropType.POSITION, 0, new Vector3(4, 0, 0)).bResetOnDeactivate = true;
        var still = new GameObject("Still");
        still.transform.localPosition = Vector3.one;
        // An animator with no sections is expected to gain exactly one and leave its object at
        // (1,1,1).
        var empty = Anim(still, PropType.POSITION, 1);
        Engine.Frame(1.5f);
        Near(new Vector3(2, 0, 0), go.transform.localPosition);
        // bResetOnDeactivate returns the position to its start as soon as the object is
        // deactivated, without a frame.
        go.SetActive(false);
        Near(Vector3.zero, go.transform.localPosition);
        Assert.Single(empty.sections);
        Near(Vector3.one, still.transform.localPosition);
    }

    [Theory]
    [InlineData(PropType.ROTATION, 60f, 60f)]
    [InlineData(PropType.SCALE, 1f, 2f)]
    [InlineData(PropType.SPRITE_ALPHA, -0.75f, 0.25f)]
    [InlineData(PropType.CANVAS_ALPHA, -0.5f, 0.5f)]
    public void PropAnimDrivesEachPropertyFromItsStartValue(PropType type, float x, float want)
    {
        Host.Fresh();
        var go = new GameObject("Prop");
        var sr = go.AddComponent<SpriteRenderer>();
        var cg = go.AddComponent<CanvasGroup>();
        Anim(go, type, 1, new Vector3(x, 0, 0));
        Engine.Frame(2f);
        var t = go.transform;
        // Two seconds is past the single section's end, so each property holds its start plus x.
        // Rotation goes from 0 to 60 and scale from 1 to 2. Both alphas start at 1 and end at 0.25
        // and 0.5.
        Assert.Equal(want, type switch { PropType.ROTATION => t.localEulerAngles.x, PropType.SCALE => t.localScale.x, PropType.SPRITE_ALPHA => sr.color.a, _ => cg.alpha }, 3);
    }

    [Fact]
    public void EveryEasingStartsAtZeroAndEndsAtOne()
    {
        // Host.Fresh runs inside the loop, so each easing gets its own scene. At(0, 0) checks the
        // start before any time passes, and At(1, 10) checks the end after one second.
        foreach (EasingFunction e in Enum.GetValues(typeof(EasingFunction)))
        {
            Host.Fresh();
            var go = new GameObject("Prop");
            Anim(go, PropType.POSITION, 1, new Vector3(0, 0, 10)).sections[0].ease = e;
            void At(float dt, float want)
            {
                Engine.Frame(dt);
                Assert.True(Mathf.Abs(go.transform.localPosition.z - want) < 1e-3f, e + " at " + want);
            }
            At(0, 0);
            At(1, 10);
        }
    }

    [Theory]
    [InlineData(EasingFunction.QuadraticEaseIn, 0.5f, 0.25f)]
    [InlineData(EasingFunction.CubicEaseOut, 0.5f, 0.875f)]
    [InlineData(EasingFunction.BackEaseIn, 0.5f, -0.375f)]
    [InlineData(EasingFunction.BounceEaseOut, 0.5f, 0.71875f)]
    [InlineData(EasingFunction.BounceEaseIn, 0.5f, 0.28125f)]
    public void EasingCurvesHaveTheirShapeBetweenTheEnds(EasingFunction e, float t, float want) =>
        Assert.Equal(want, Easings.Interpolate(t, e), 4);

    [Fact]
    public void RandomisersRollTransformsDeactivationVariantAndMaterialOnAwake()
    {
        Host.Fresh();
        // A fixed seed makes the rolls repeat between runs, though the asserts check only ranges.
        Random.InitState(7);
        var go = new GameObject("Thing");
        // All components are added and set while the object is inactive, so the rolls happen at
        // SetActive(true).
        go.SetActive(false);
        var pos = go.AddComponent<RandomPosition>();
        (pos.xMin, pos.xMax, pos.yMin, pos.yMax, pos.useZ) = (1, 2, -2, -1, false);
        // useZ is false, so the z of 9 set here must survive the position roll.
        go.transform.localPosition = new Vector3(0, 0, 9);
        var rot = go.AddComponent<RandomRotation>();
        (rot.useX, rot.useZ, rot.yMin, rot.yMax) = (false, false, 10, 20);
        var scale = go.AddComponent<RandomScale>();
        (scale.xMin, scale.xMax) = (2, 3);
        var flip = go.AddComponent<RandomFlip>();
        (flip.chanceOfFlipping, flip.flipAllSame, flip.flipY, flip.flipZ) = (1, true, false, false);
        var off = Child(go, "Off");
        off.AddComponent<RandomDeactivate>().chanceOfDeactivating = 1;
        // V1 starts inactive. Afterwards exactly one of the three variants must be active.
        var variants = new List<GameObject> { Child(go, "V0"), Child(go, "V1", false), Child(go, "V2") };
        go.AddComponent<RandomVariant>().variants = variants;
        go.AddComponent<MeshRenderer>();
        var shader = Shader.Find("S");
        var mats = new List<Material> { new Material(shader), new Material(shader), new Material(shader) };
        // No targets are given, and the MeshRenderer on the same object must receive one of the
        // three materials.
        go.AddComponent<RandomMaterial>().materials = mats;
        go.SetActive(true);

        Vector3 p = go.transform.localPosition, r = go.transform.localEulerAngles, s = go.transform.localScale;
        Assert.True(p.x >= 1 && p.x <= 2 && p.y >= -2 && p.y <= -1 && p.z == 9, "position " + p);
        Assert.True(r.x == 0 && r.y >= 10 && r.y <= 20 && r.z == 0, "rotation " + r);
        Assert.True(s.x >= -3 && s.x <= -2 && s.y == -s.x && s.z == s.y, "scale " + s);
        Assert.False(off.activeSelf);
        Assert.Single(variants.FindAll(v => v.activeSelf));
        Assert.Contains(go.GetComponent<MeshRenderer>().sharedMaterial, mats);
    }

    [Fact]
    public void RandomMaterialReplacesOnlyASlotThatEachTargetHas()
    {
        Host.Fresh();
        var go = new GameObject("Thing");
        go.SetActive(false);
        var shader = Shader.Find("S");
        Material m0 = new Material(shader), m1 = new Material(shader), pick = new Material(shader);
        var two = Child(go, "Two").AddComponent<MeshRenderer>();
        two.sharedMaterials = new[] { m0, m1 };
        var one = Child(go, "One").AddComponent<MeshRenderer>();
        one.sharedMaterial = m0;
        var rm = go.AddComponent<RandomMaterial>();
        (rm.materials, rm.materialIndex, rm.singleTarget, rm.targets) = (new List<Material> { pick }, 1, false, new List<Renderer> { two, one });
        go.SetActive(true);
        Assert.Equal(new[] { m0, pick }, two.sharedMaterials);
        Assert.Equal(new[] { m0 }, one.sharedMaterials);
    }

    /// <summary>
    /// parentZ turns the parent and z turns the spring locally. Frequency 20 and damping 2 are
    /// shared by every spring test.
    /// </summary>
    static GameObject Spring(float parentZ, float z, bool local, float centre)
    {
        var go = Child(new GameObject("Parent"), "Spring");
        go.transform.parent.rotation = Quaternion.Euler(0, 0, parentZ);
        go.transform.localRotation = Quaternion.Euler(0, 0, z);
        go.AddComponent<Rigidbody2D>();
        var s = go.AddComponent<AngularSpring>();
        (s.frequency, s.damping, s.isLocalAngle, s.centreAngle) = (20, 2, local, centre);
        return go;
    }

    /// <summary>
    /// Maps 0..360 to -180..180, so 350 reads as -10 and a swing past zero shows as negative.
    /// </summary>
    static float Signed(float a) => a > 180 ? a - 360 : a;

    [Fact]
    public void AngularSpringSwingsPastCentreAndSettles()
    {
        Host.Fresh();
        var go = Spring(0, 60, true, 0);
        float least = 60;
        // Runs 600 default frames. least keeps the most negative angle, which must go below -10
        // before the spring settles within half a degree of 0.
        for (int i = 0; i < 600; i++)
        {
            Engine.Frame();
            least = Math.Min(least, Signed(go.transform.eulerAngles.z));
        }
        Assert.True(least < -10, "never swung past: " + least);
        Assert.InRange(Signed(go.transform.eulerAngles.z), -0.5f, 0.5f);
    }

    [Theory]
    [InlineData(90f, 30f, true, 0f, 90f)]
    [InlineData(90f, 30f, false, 0f, 0f)]
    [InlineData(0f, 10f, true, -30f, -30f)]
    public void AngularSpringSettlesOnCentreInLocalOrWorldAngle(float parentZ, float z, bool local, float centre, float worldZ)
    {
        Host.Fresh();
        // Local centre 0 under a parent at 90 settles at world 90. World centre 0 settles at 0
        // whatever the parent does. Local centre -30 with no parent turn settles at -30.
        var go = Spring(parentZ, z, local, centre);
        for (int i = 0; i < 600; i++) Engine.Frame();
        Assert.InRange(Signed(go.transform.eulerAngles.z), worldZ - 0.5f, worldZ + 0.5f);
    }

    [Fact]
    public void RenderSpriteCopiesTheTextureAndRebuildsTheColliderEachFrame()
    {
        Host.Fresh();
        // The 4x4 render texture starts blank, so the first frame must leave one collider with no
        // paths.
        var rt = new RenderTexture(4, 4, 0);
        var go = new GameObject("Render");
        var sr = go.AddComponent<SpriteRenderer>();
        go.AddComponent<PolygonCollider2D>();
        var rs = go.AddComponent<RenderSprite>();
        (rs.renderTex, rs.rigidbody) = (rt, go.AddComponent<Rigidbody2D>());
        Engine.Frame();
        Assert.Equal(0, Assert.Single(go.GetComponents<PolygonCollider2D>()).pathCount);
        Assert.Equal(5, rs.rigidbody.mass);

        // After two white pixels at (1,1) and (2,2), the sprite texture must hold them and the
        // active render texture must be cleared. Exactly one collider must remain, now with a
        // path.
        rt.SetPixel(1, 1, Color.white);
        rt.SetPixel(2, 2, Color.white);
        Engine.Frame();
        Assert.Null(RenderTexture.active);
        Assert.Equal(Color.white, sr.sprite.texture.GetPixel(2, 2));
        var path = Assert.Single(go.GetComponents<PolygonCollider2D>()).points;
        // The first and third path points are expected at (-0.01,-0.01) and (0.01,0.01), either
        // side of the centre.
        Near(new Vector3(-0.01f, -0.01f), path[0]);
        Near(new Vector3(0.01f, 0.01f), path[2]);
    }
}
