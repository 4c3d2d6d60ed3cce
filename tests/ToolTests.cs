/*
 * Tests gameplay and editor components by building objects inside Engine.Build, advancing time
 * with Engine.Step and Engine.Run, and running editor passes with Engine.DrawGizmos. Results are
 * read back from component fields and from the recorders Gizmos.drawings, Engine.logs and
 * Engine.debugLines. Several tests share static state: Application.isEditor and isPlaying,
 * Time.timeScale, GM.OnContinue and the gizmo list. Each test therefore sets or clears what it
 * relies on before asserting.
 */
using System;
using System.Linq;
using System.Reflection;
using DGizmosUtilities;
using UnityEngine;
using Xunit;

/// <summary>Trigger invoker, path follower, effect helpers and the editor tools.</summary>
public class ToolTests : GameTest
{
    /// <summary>
    /// Compares by the distance between the vectors, so a small drift on any axis counts against
    /// the same tolerance.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
    }

    /// <summary>
    /// Compares only where each rotation points the forward axis, so a roll about that axis is not
    /// checked.
    /// </summary>
    static void Turned(Quaternion expected, Quaternion actual) { Near(expected * Vector3.forward, actual * Vector3.forward); }

    /// <summary>
    /// Puts the static Application flags into edit mode, where the editor tools below act during
    /// gizmo passes; the flags stay set for later code until something changes them.
    /// </summary>
    static void EditMode() { Application.isEditor = true; Application.isPlaying = false; }

    /// <summary>
    /// Counts recorded gizmo lines of one colour, for tests that assert how many guide lines a tool
    /// drew.
    /// </summary>
    static int Lines(Color color) { return Gizmos.drawings.Count(d => d.kind == "Line" && d.color == color); }

    // ---- Trigger invoker ----

    /// <summary>An entry as the inspector stores it: the target and the method's index.</summary>
    static DMethodInvoke Entry(GameObject target, Type type, string method, params Type[] args)
    {
        // GetMethod with explicit argument types picks one overload exactly, so the stored index
        // matches what the inspector would save for that signature.
        return new DMethodInvoke { objTarget = target, methodIndex = DMethodInvoke.GetMethodIndex(target, type.GetMethod(method, args)) };
    }

    [Fact]
    public void TriggerInvokerCallsTheTargetsMethodsForTaggedVisitors()
    {
        // Locals are filled inside the Build callback and read after it returns.
        DTriggerInvoker zone = null;
        GameObject rocks = null, player = null;
        Engine.Build(() =>
        {
            // The effect component gives the target a SetVisible(bool) method, which the enter and
            // exit entries call.
            rocks = new GameObject("Rocks", typeof(MeshRenderer), typeof(AudioSource), typeof(Fx_ChildrensHide));
            var box = new GameObject("Zone").AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2, 2, 2);
            zone = box.gameObject.AddComponent<DTriggerInvoker>();
            zone.EnterGroup.Add(Entry(rocks, typeof(Fx_ChildrensHide), "SetVisible", typeof(bool)));
            zone.ExitGroup.Add(Entry(rocks, typeof(Fx_ChildrensHide), "SetVisible", typeof(bool)));
            // Enter keeps the default false and hides the rocks, while exit passes true and shows
            // them again.
            zone.ExitGroup[0].boolValue = true;
            zone.StayGroup.Add(Entry(rocks, typeof(AudioSource), "Play"));
            // An entry with an index but no target sits among the stay entries; the play count
            // checks below still rise only through the AudioSource entry.
            zone.StayGroup.Add(new DMethodInvoke { methodIndex = 3 });
            // With a 0.5 s period, a 1.1 s stay fires at 0.5 s and 1.0 s, which gives the two
            // plays asserted below.
            zone.stayPeriod = 0.5f;
            zone.tagList.AddRange(new[] { "Enemy", "Player" });
            // The Enemy starts inside the zone, yet the first check expects nothing to fire; with
            // this mask only the Player's visit triggers the groups.
            zone.tagMask = 2;
            new GameObject("Enemy", typeof(SphereCollider)).tag = "Enemy";
            player = new GameObject("Player", typeof(SphereCollider)) { tag = "Player" };
            player.transform.position = new Vector3(0, 0, 10);
        });
        var rend = rocks.GetComponent<MeshRenderer>();
        var audio = rocks.GetComponent<AudioSource>();
        // Run this long while only the Enemy is inside, to show that a tag outside the mask fires
        // neither enter nor stay.
        Engine.Run(0.6f);
        Assert.True(rend.enabled && audio.playCount == 0);

        player.transform.position = Vector3.zero;
        Engine.Step(0.02f);
        Assert.False(rend.enabled);
        Engine.Run(1.1f);
        Assert.Equal(2, audio.playCount);
        player.transform.position = new Vector3(0, 0, 10);
        Engine.Step(0.02f);
        Assert.True(rend.enabled);

        // After disabling group 0, a fresh entry leaves the renderer on, so enter calls are
        // skipped.
        zone.SetDisable(0);
        player.transform.position = Vector3.zero;
        Engine.Step(0.02f);
        Assert.True(rend.enabled);
        // A cast value that names no group is expected to be logged rather than thrown.
        zone.Execute((DTriggerInvoker.TrigGroup)3);
        Assert.Contains("Log: Overflow", Engine.logs);

        // Entries that take their value from the visitor: no parameter, a text, an interface.
        int played = audio.playCount;
        zone.EnterGroup.Clear();
        // Each entry here sets the method directly instead of by index; only Play changes
        // something the test can count.
        zone.EnterGroup.Add(new DMethodInvoke { objTarget = rocks, TMethod = typeof(AudioSource).GetMethod("Play", Type.EmptyTypes), searchInFinger = true });
        zone.EnterGroup.Add(new DMethodInvoke { objTarget = rocks, TMethod = typeof(MonoBehaviour).GetMethod("CancelInvoke", new[] { typeof(string) }), searchInFinger = true });
        zone.EnterGroup.Add(new DMethodInvoke { objTarget = rocks, TMethod = typeof(MonoBehaviour).GetMethod("StopCoroutine", new[] { typeof(System.Collections.IEnumerator) }) });
        zone.Execute(DTriggerInvoker.TrigGroup.Enter, player);
        Assert.Equal(played + 1, audio.playCount);
    }

    /// <summary>
    /// Cases cover an empty mask, all bits set and only the sign bit; any set bit beyond the listed
    /// tags still admits an unlisted tag such as Untagged.
    /// </summary>
    [Theory]
    [InlineData(0, "Player", false)]
    [InlineData(-1, "Untagged", true)]
    [InlineData(2, "Untagged", false)]
    [InlineData(int.MinValue, "Untagged", true)]
    public void TriggerInvokerTagMask(int mask, string tag, bool included)
    {
        var zone = new GameObject("Zone").AddComponent<DTriggerInvoker>();
        zone.tagList.AddRange(new[] { "Enemy", "Player" });
        zone.tagMask = mask;
        Assert.Equal(included, zone.IsTagIncluded(tag));
    }

    // ---- Path follower ----

    static DFollowCtrlPath Path(DFollowCtrlPath.PathType type, bool forward, float start = 0)
    {
        DFollowCtrlPath f = null;
        Engine.Build(() =>
        {
            var path = new GameObject("Path").AddComponent<DBezierPath>();
            // Three nodes 10 units apart at speed 20 make a 20-unit path; initialPathPos counts in
            // nodes, so 2 starts on the last node at x 20.
            path.node = new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(20, 0, 0) };
            // Yaw rises by 90 per node, so a point halfway between nodes 1 and 2 faces 135
            // degrees.
            path.rotaNode = new[] { Vector3.zero, new Vector3(0, 90, 0), new Vector3(0, 180, 0) };
            f = new GameObject("Ctrl").AddComponent<DFollowCtrlPath>();
            f.pathObj = path;
            f.followerObj = new GameObject("Cart").transform;
            f.moveType = type;
            f.forward = forward;
            f.normalSpeed = 20;
            f.initialPathPos = start;
        });
        return f;
    }

    [Fact]
    public void PathFollowerMovesOnceToTheEndTurningWithTheRotationNodes()
    {
        var f = Path(DFollowCtrlPath.PathType.once, true);
        Transform cart = f.followerObj;
        f.Play();
        float last = 0;
        for (int i = 0; i < 120; i++)
        {
            Engine.Step();
            // A once run forward must never move back, so each frame's x is compared with the
            // previous one.
            Assert.True(cart.position.x >= last);
            last = cart.position.x;
        }
        Assert.False(f.IsPlaying);
        Near(new Vector3(20, 0, 0), cart.position);
        Turned(Quaternion.Euler(0, 180, 0), cart.rotation);
    }

    /// <summary>Once stops at the far end; loop and pingpong come back to the start and go on.</summary>
    [Theory]
    [InlineData(DFollowCtrlPath.PathType.once, false)]
    [InlineData(DFollowCtrlPath.PathType.loop, true)]
    [InlineData(DFollowCtrlPath.PathType.loop, false)]
    [InlineData(DFollowCtrlPath.PathType.pingpong, true)]
    [InlineData(DFollowCtrlPath.PathType.pingpong, false)]
    public void PathFollowerEnds(DFollowCtrlPath.PathType type, bool forward)
    {
        // Backward runs start on node 2 at x 20 and end at x 0; forward runs are the mirror image.
        float start = forward ? 0 : 20, end = 20 - start;
        var f = Path(type, forward, forward ? 0 : 2);
        Near(new Vector3(start, 0, 0), f.followerObj.position);
        f.Play();
        bool reachedEnd = false, back = false;
        for (int i = 0; i < 240; i++)
        {
            Engine.Step();
            float x = f.followerObj.position.x;
            reachedEnd |= Mathf.Abs(x - end) < 0.01f;
            // Within 1 unit rather than 0.01, since the cart may pass the start between frames;
            // this flag only counts after the end was reached.
            back |= reachedEnd && Mathf.Abs(x - start) < 1f;
        }
        Assert.True(reachedEnd);
        Assert.Equal(type != DFollowCtrlPath.PathType.once, back);
        Assert.Equal(type != DFollowCtrlPath.PathType.once, f.IsPlaying);
    }

    [Fact]
    public void PathFollowerGoesToNodesAndSmoothsTheFollower()
    {
        var f = Path(DFollowCtrlPath.PathType.loop, true);
        Transform cart = f.followerObj;
        f.GoToNodeInstant(1.5f);
        // The test expects node position 1.5 to land on sample 15 of the nodeAccuracy table.
        Near(f.pathObj.nodeAccuracy[15], cart.position);
        // The rotation is checked only after a step, so it follows the frame update, not the
        // instant jump.
        Engine.Step();
        Turned(Quaternion.Euler(0, 135, 0), cart.rotation);

        f.GoToNodeInstant(0);
        // Sends the cart to node 1 at speed 40; after it stops, speed is expected to be back at
        // normalSpeed 20.
        f.GoToNode(1, 40, true);
        Engine.Run(2f);
        Assert.False(f.IsPlaying);
        Assert.Equal(1, f.LastNode);
        Assert.Equal(20f, f.speed);
        Near(new Vector3(10, 0, 0), cart.position);

        f.smoothMove = f.smoothRot = 6;
        f.Play();
        Engine.Run(0.2f);
        // With smoothing 6, after 0.2 s the cart must have left x 10 yet lag at least 0.5 units
        // behind the path position it follows.
        Assert.InRange(cart.position.x, 10.1f, f.CurrPosition.x - 0.5f);
        // The rotation must also trail the path rotation by a visible amount.
        Assert.True((f.CurrRotation * Vector3.forward - cart.rotation * Vector3.forward).magnitude > 0.02f);
    }

    // ---- Effect helpers ----

    [Fact]
    public void EffectHelpersHideRenderersAndDriveParticles()
    {
        Fx_ChildrensHide fragments = null;
        MeshRenderer shard = null, kept = null;
        ParticleSystem culled = null, paused = null, glow = null, outline = null;
        Engine.Build(() =>
        {
            fragments = new GameObject("Wall").AddComponent<Fx_ChildrensHide>();
            shard = new GameObject("Shard").AddComponent<MeshRenderer>();
            kept = new GameObject("Kept", typeof(Fx_HideCanceller)).AddComponent<MeshRenderer>();
            shard.transform.parent = kept.transform.parent = fragments.transform;
            culled = new GameObject("Smoke").AddComponent<ParticleSystem>();
            culled.gameObject.AddComponent<Fx_OcclusionCulling>();
            paused = new GameObject("Sparks").AddComponent<ParticleSystem>();
            paused.gameObject.AddComponent<IgnoreTimeScaleParticles>();
            glow = new GameObject("Glow").AddComponent<ParticleSystem>();
            outline = new GameObject("Outline").AddComponent<ParticleSystem>();
            var fx = glow.gameObject.AddComponent<Fx_ParticleOutline>();
            fx.playOnStart = true;
            // The outline list is private, so reflection fills it before the first Start runs.
            typeof(Fx_ParticleOutline).GetField("outlineParticle", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(fx, new[] { outline });
        });
        // One step lets Start run, so the play-on-start check and seed sharing below have
        // happened.
        Engine.Step();

        fragments.HideFragments();
        Assert.False(shard.enabled);
        // A renderer with Fx_HideCanceller on its object keeps its state when the fragments are
        // hidden.
        Assert.True(kept.enabled);
        fragments.SetVisible(true);
        Assert.True(shard.enabled);

        culled.gameObject.SendMessage("OnBecameVisible");
        Assert.True(culled.isPlaying);
        culled.gameObject.SendMessage("OnBecameInvisible");
        Assert.False(culled.isPlaying);

        Time.timeScale = 0;
        Engine.Step(0.1f);
        // At time scale 0 the system still advances by the unscaled 0.1 s.
        Assert.Equal(0.1f, paused.simulatedTime, 4);
        Time.timeScale = 1;
        Engine.Step(0.1f);
        // At time scale 1 the simulated time is expected to stay put, since no manual advance is
        // made then.
        Assert.Equal(0.1f, paused.simulatedTime, 4);

        Assert.True(glow.isPlaying);
        // The seed is checked against a range only, then required to match on the outline system.
        Assert.InRange(glow.randomSeed, 2u, 99u);
        Assert.Equal(glow.randomSeed, outline.randomSeed);
    }

    [Fact]
    public void EffectHelpersRotateAndTriggerTheAnimatorUntilAContinue()
    {
        // GM.OnContinue is static, so it is cleared first to keep other tests' handlers out of the
        // checks.
        GM.OnContinue = null;
        Fx_AnimEffect anim = null;
        TestRotate wheel = null;
        Engine.Build(() =>
        {
            anim = new GameObject("Ape", typeof(Animator)).AddComponent<Fx_AnimEffect>();
            wheel = new GameObject("Wheel").AddComponent<TestRotate>();
            wheel.speedRot = 90;
        });
        Engine.Run(0.5f);
        // At 90 degrees per second, 0.5 s turns the wheel 45 degrees about X.
        Turned(Quaternion.Euler(45, 0, 0), wheel.transform.rotation);

        var animator = anim.GetComponent<Animator>();
        anim.Play();
        Assert.True(anim.isPlaying && animator.IsTriggerSet("Play"));
        anim.Stop();
        // The continue callback after Stop is what clears the playing flag and both animator
        // triggers.
        GM.OnContinue();
        Assert.False(anim.isPlaying || animator.IsTriggerSet("Play") || animator.IsTriggerSet("Stop"));

        // A destroyed effect gets no more continues.
        anim.Play();
        UnityEngine.Object.Destroy(anim.gameObject);
        Engine.Step();
        // Destroying the effect must remove its continue handler, leaving the delegate null.
        Assert.Null(GM.OnContinue);
        GM.OnContinue = null;
    }

    // ---- Editor tools ----

    [Fact]
    public void ObjectMatrixPlacesPrefabClonesInItsCells()
    {
        EditMode();
        GameObject crate = Engine.NewPrefab("Crate");
        DEH_ObjMatrix grid = null;
        Engine.Build(() =>
        {
            grid = new GameObject("Grid").AddComponent<DEH_ObjMatrix>();
            grid.transform.position = new Vector3(10, 0, 0);
            grid.boxSize = new Vector3(2, 2, 2);
            // A count of 0 on an axis is expected to be raised to 1, as the later objAmount check
            // shows.
            grid.objAmount = new Vector3(2, 0, 1);
            grid.anchor = new Vector3(-1, -1, -1);
            grid.prefab = crate;
            grid.instantiate = true;
        });
        Engine.DrawGizmos(true);
        Assert.Equal("DEH_ObjMatrix", grid.name);
        Assert.Equal(new Vector3(2, 1, 1), grid.objAmount);
        // The instantiate flag acts like a button: one gizmo pass builds the clones and resets it.
        Assert.False(grid.instantiate);
        Transform parent = GameObject.Find("ObjMatrix").transform;
        Near(new Vector3(10, 0, 0), parent.position);
        Assert.Equal(2, parent.childCount);
        // Two cells across a 2-unit box are 1 unit wide, so their centres sit 0.5 and 1.5 past x
        // 10; the single cell on y and z is centred at 1.
        Near(new Vector3(10.5f, 1, 1), GameObject.Find("Crate_0").transform.position);
        Near(new Vector3(11.5f, 1, 1), GameObject.Find("Crate_1").transform.position);

        Gizmos.drawings.Clear();
        Engine.DrawGizmos(false);
        Assert.Equal(2, Gizmos.drawings.Count(d => d.kind == "Sphere"));
        // An anchor of -1 puts the box corner on the grid position, so its centre is 10 + 1, 0 +
        // 1, 0 + 1.
        Near(new Vector3(11, 1, 1), Gizmos.drawings.Single(d => d.kind == "WireCube").a);

        // A new anchor alone moves the next batch's parent.
        grid.anchor = Vector3.one;
        grid.parentName = "Moved";
        grid.instantiate = true;
        Engine.DrawGizmos(true);
        // With anchor 1 the parent moves by one full box size, from 10, 0, 0 to 12, 2, 2.
        Near(new Vector3(12, 2, 2), GameObject.Find("Moved").transform.position);
    }

    [Fact]
    public void InvisibleManagerTogglesMarkedRenderersAndLayers()
    {
        EditMode();
        HE_InvisibleManager manager = null;
        MeshRenderer marked = null, wall = null, floor = null;
        Engine.Build(() =>
        {
            manager = new GameObject("Manager").AddComponent<HE_InvisibleManager>();
            // With this flag false the marked renderer is expected to turn off; with it true it
            // comes back on.
            manager.setInvisibleColliders = false;
            marked = new GameObject("Blocker", typeof(HE_InvisibleCollider)).AddComponent<MeshRenderer>();
            wall = new GameObject("Wall") { layer = 9 }.AddComponent<MeshRenderer>();
            floor = new GameObject("Floor").AddComponent<MeshRenderer>();
        });
        Engine.DrawGizmos(true);
        Assert.False(marked.enabled);
        Assert.True(wall.enabled);

        manager.setInvisibleColliders = true;
        // Layer mask bit 9 covers only the Wall, so the Floor on the default layer keeps
        // rendering.
        manager.invisibleLayer = 1 << 9;
        Engine.DrawGizmos(true);
        Assert.True(marked.enabled);
        Assert.False(wall.enabled);
        Assert.True(floor.enabled);

        // Entering play mode hides the marked renderer again whatever the editor flag was.
        Application.isPlaying = true;
        Engine.Step();
        Assert.False(marked.enabled);
    }

    [Fact]
    public void ObjectUpdaterFindsAGroupAndReplacesItWithThePrefab()
    {
        EditMode();
        GameObject lamp = Engine.NewPrefab("Lamp");
        HE_ObjectUpdater updater = null;
        ObjectID a = null, b = null, other = null;
        Transform street = null;
        Engine.Build(() =>
        {
            updater = new GameObject("U").AddComponent<HE_ObjectUpdater>();
            updater.prefab = lamp;
            updater.objectID = 3;
            updater.findObjectsWithID = true;
            street = new GameObject("Street").transform;
            street.position = new Vector3(0, 5, 0);
            a = new GameObject("OldLampA").AddComponent<ObjectID>();
            a.transform.parent = street;
            a.transform.position = new Vector3(1, 2, 3);
            b = new GameObject("OldLampB").AddComponent<ObjectID>();
            other = new GameObject("Bench").AddComponent<ObjectID>();
            a.objectID = b.objectID = 3;
            other.objectID = 4;
        });
        Engine.DrawGizmos(true);
        Assert.Equal("_HEObjectUpdater", updater.name);
        Assert.False(updater.findObjectsWithID);
        // Only objects whose ID is 3 are found, so the Bench with ID 4 is left out.
        Assert.Equal(new[] { a, b }, updater.targetObjects.OrderBy(o => o.name));
        // One magenta line is expected per found target.
        Assert.Equal(2, Lines(Color.magenta));
        Assert.Equal(5, Lines(Color.black));

        updater.replaceObjectsWithPrefab = true;
        Engine.DrawGizmos(true);
        // Replaced objects are destroyed while objects with other IDs survive.
        Assert.True(a == null && b == null && other != null);
        GameObject lampA = GameObject.Find("OldLampA");
        Assert.Same(street, lampA.transform.parent);
        Near(new Vector3(1, 2, 3), lampA.transform.position);
        // The replacement keeps the old parent, world position and ID.
        Assert.Equal(3, lampA.GetComponent<ObjectID>().objectID);

        // A second press, as the class note advises, skips the objects already replaced.
        updater.replaceObjectsWithPrefab = true;
        Engine.DrawGizmos(true);
        // Two objects still carry ID 3, so a repeat press makes no extra copies.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ObjectID>().Count(o => o.objectID == 3));
    }

    [Fact]
    public void GizmoHelpersDrawDiscsAroundTheNormal()
    {
        var centre = new Vector3(1, 2, 3);
        DGizmos.DrawWireDisc(centre, Vector3.forward, 2);
        DDebug.DrawWireDisc(centre, Vector3.forward, 2, Color.red);
        // Each helper draws the disc as 20 segments.
        Assert.Equal(20, Gizmos.drawings.Count);
        Assert.Equal(20, Engine.debugLines.Count);
        foreach (var p in Gizmos.drawings.SelectMany(d => new[] { d.a, d.b }).Concat(Engine.debugLines.Select(l => l.start)))
        {
            Assert.Equal(2f, (p - centre).magnitude, 3);
            // A forward normal lays the disc in the XY plane through the centre, so every point
            // keeps z 3 and lies 2 units away.
            Assert.Equal(3f, p.z, 3);
        }
    }

    [Fact]
    public void ZonesDrawTheirGizmosAndNameThemselvesInTheEditor()
    {
        EditMode();
        CharMove_Trigger zone = null;
        Trigger_EndGame end = null;
        Engine.Build(() =>
        {
            zone = new GameObject("Z", typeof(BoxCollider)).AddComponent<CharMove_Trigger>();
            zone.transform.position = new Vector3(5, 0, 0);
            zone.triggerType = TriggerTag.EdgeUp;
            zone.useIniPosForAnim = true;
            end = new GameObject("E", typeof(BoxCollider)).AddComponent<Trigger_EndGame>();
            var checkpoint = new GameObject("Checkpoint").AddComponent<RespawnPoint>();
            checkpoint.flagEffect = new GameObject("Flag").AddComponent<ParticleSystem>();
            checkpoint.flagEffect.transform.position = new Vector3(0, 2, 0);
        });
        Engine.DrawGizmos(true);
        // The editor pass renames the trigger after its type, sets a matching tag and turns its
        // collider into a trigger.
        Assert.Equal("Trigger_EdgeUp", zone.name);
        Assert.Equal("mtEdgeUp", zone.tag);
        Assert.Same(zone.transform, zone.iniPosForAnim.parent);
        Assert.Equal("Trigger_EndGame", end.name);
        Assert.True(zone.GetComponent<BoxCollider>().isTrigger && end.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal(3, Lines(Color.black));
        // The flag effect at y 2 is expected to get a short marker line from 2.21 down to 1.81.
        Assert.Contains(Gizmos.drawings, d => d.a == new Vector3(0, 2.21f, 0) && d.b == new Vector3(0, 1.81f, 0));

        Gizmos.drawings.Clear();
        Engine.DrawGizmos(false);
        Assert.Contains(Gizmos.drawings, d => d.kind == "Sphere" && d.a == new Vector3(5, 0, 0));
        // The cube's colour comes from the trigger's colour table, indexed by its type.
        Assert.Contains(Gizmos.drawings, d => d.kind == "Cube" && d.a == new Vector3(5, 0, 0) && d.color == CharMove_Trigger.color[(int)TriggerTag.EdgeUp]);
        Assert.Contains(Gizmos.drawings, d => d.kind == "Cube" && d.color == Color.red);
    }

    [Fact]
    public void MixerProbeConvertsTheVolumeToDecibels()
    {
        EditMode();
        Test_AudioMixer probe = null;
        Engine.Build(() => { probe = new GameObject("Probe").AddComponent<Test_AudioMixer>(); probe.volumeMusic = 0.5f; });
        Engine.Step();
        // Half volume is 20 × log10(0.5), about -6.02 dB.
        Assert.Equal(-6.0206f, probe.volumeReal, 3);
        probe.volumeMusic = 0.00001f;
        Engine.Step();
        // 20 × log10(0.00001) would be -100 dB; the probe is expected to floor it at -80.
        Assert.Equal(-80f, probe.volumeReal);
    }
}
