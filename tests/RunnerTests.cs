/*
 * Drives CharMove_CharacterCtrl, the runner, frame by frame through Engine. A flat floor and the
 * runner come from Scenes.BuildRunner, zones are trigger boxes on layer 8 tagged "mt" plus their
 * TriggerTag, and swipes come from GameTest.Swipe. Results are read from the Animator's AnimState
 * integer, the Rigidbody's velocity, and the runner's public flags, with its mt<Tag> fields read
 * by reflection. The tests cover swipes and the tutorial, slopes, every zone type, hand and foot
 * climbing, animator state hooks, speed fades, defeat and reset, effects, and the rule that each
 * tag owns bit (value - 1) of triggerMask.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The runner: swipes, ground and slopes, zones, limbs, animator hooks, speed, defeat, effects.</summary>
public class RunnerTests : GameTest
{
    /// <summary>
    /// AnimState as the runner sets it. In these tests a swipe up gives 20, a swipe down 10, a
    /// forced landing 11, climbing 21 to 23, defeats -10 and -11, and a reset 0.
    /// </summary>
    static int State(CharMove_CharacterCtrl r) { return r.GetComponent<Animator>().GetInteger("AnimState"); }

    static float Vz(CharMove_CharacterCtrl r) { return r.GetComponent<Rigidbody>().velocity.z; }

    /// <summary>
    /// Reads the public field "mt" plus the tag name, such as mtLowJump, by reflection. This lets
    /// the same check read both the runner and Test_TriggerMaskChecker. A missing field makes
    /// GetField return null and GetValue throw.
    /// </summary>
    static bool Flag(object o, TriggerTag type) { return (bool)o.GetType().GetField("mt" + type).GetValue(o); }

    /// <summary>
    /// Distance check with a tolerance, since physics steps leave small errors; the message carries
    /// both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
    {
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
    }

    static void Near(float expected, float actual, float tolerance = 0.05f)
    {
        Assert.True(Math.Abs(expected - actual) < tolerance, "expected " + expected + " got " + actual);
    }

    /// <summary>The example's runner on a flat floor (top at y=0), built as a scene; setup runs before Awake.</summary>
    static CharMove_CharacterCtrl Runner(Vector3 position = default(Vector3), Action<CharMove_CharacterCtrl> setup = null)
    {
        CharMove_CharacterCtrl r = null;
        Engine.Build(() =>
        {
            // A solid box with its top at y=0 that spans x -4 to 4 and z -10 to 190, enough for
            // every forward run here.
            Box("Floor", new Vector3(0, -0.5f, 90), new Vector3(8, 1, 200), false);
            r = Scenes.BuildRunner(null);
            r.transform.position = position;
            // setup runs inside the same Build, so extra colliders and changed fields are part of
            // the scene the runner wakes in.
            if (setup != null) setup(r);
        });
        return r;
    }

    static BoxCollider Box(string name, Vector3 position, Vector3 size, bool trigger = true)
    {
        // Trigger by default, since zones need it; the floor and walls pass false.
        var box = new GameObject(name).AddComponent<BoxCollider>();
        box.transform.position = position;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>A movement zone across the floor, tagged by its type, with its animation start point.</summary>
    static CharMove_Trigger Zone(TriggerTag type, Vector3 position, float depth = 1f)
    {
        // 8 wide and 3 high, so it covers the floor's width and the runner's height. Layer 8 is
        // the only layer the runner reacts to (see the rule test), and the tag matches the
        // runner's mt flag names.
        GameObject go = Box("Zone", position, new Vector3(8, 3, depth)).gameObject;
        go.layer = 8;
        go.tag = "mt" + type;
        var zone = go.AddComponent<CharMove_Trigger>();
        zone.triggerType = type;
        zone.useIniPosForAnim = true;
        // CreateHelper makes iniPosForAnim, the start point that tests move and compare with the
        // runner's position.
        zone.CreateHelper();
        return zone;
    }

    /// <summary>A huge sphere whose surface lies 0.1 below the origin, sloping down by angle ahead (+z).</summary>
    static void Hill(float angle)
    {
        const float radius = 1000f;
        float a = angle * Mathf.Deg2Rad;
        var hill = new GameObject("Hill").AddComponent<SphereCollider>();
        hill.radius = radius;
        // The center sits radius·cos(a) below and radius·sin(a) behind. The surface point toward
        // the origin is therefore at (0, -0.1, 0), with its normal tilted by a, so the ground
        // there falls going forward. For 20 degrees the center is (0, -939.8, -342.0).
        hill.transform.position = new Vector3(0, -0.1f - radius * Mathf.Cos(a), -radius * Mathf.Sin(a));
    }


    static void Until(Func<bool> done, float seconds = 1.5f)
    {
        // Steps at 1/60 s until done or out of time, then asserts, so a condition that never comes
        // true fails here.
        for (float t = 0; t < seconds && !done(); t += 1 / 60f) Engine.Step();
        Assert.True(done());
    }

    /// <summary>One-shot sound objects (PlaySound) of that clip now playing.</summary>
    static int Sounds(string clip)
    {
        // One-shot sounds are told apart by the AudioSource name "PlaySound_" plus the clip; only
        // those still playing count.
        return UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(s => s.name == "PlaySound_" + clip && s.isPlaying);
    }

    // ---- jobs ----

    [Fact]
    public void SwipesJumpAndSlideInTheLevelAndAnswerTheTutorialTip()
    {
        // Loads Level1_City from the registered scenes, with stars not taken from the UI and the
        // tutorial off. After 1.2 s the level has started and GM.instance holds its runner.
        Scenes.RegisterAll();
        UserInfo.StarsFromUI = false;
        GM.inTutorial = false;
        Application.LoadLevel("Level1_City");
        Engine.Run(1.2f);
        CharMove_CharacterCtrl r = GM.instance.playerController;

        Swipe(30);
        Assert.True(r.isJumping);
        Assert.Equal(20, State(r));
        // Waits to land before swiping down, so the slide starts from the ground.
        Until(() => r.inGround && !r.isJumping);

        Swipe(-30);
        Assert.True(r.isSlidingDown && r.destroyer.enabled);
        Assert.Equal(10, State(r));
        // The slide lasts between 0.85 and 1.05 s here: still on after 0.85 s, and 0.2 s later
        // both the slide and the destroyer collider are off.
        Engine.Run(0.85f);
        Assert.True(r.isSlidingDown);
        Engine.Run(0.2f);
        Assert.False(r.isSlidingDown || r.destroyer.enabled);

        Tutorial tutorial = GM.instance.uiTutorial;
        // While the Jump tip shows, the game is in tutorial mode. A wrong swipe (down) keeps the
        // tip and the mode; only the swipe up closes both, and it also jumps.
        tutorial.Show(Tutorial.Tip.Jump);
        Swipe(-30);
        Assert.True(GM.inTutorial && tutorial.panels[0].activeSelf);
        Swipe(30);
        Assert.False(GM.inTutorial || tutorial.panels[0].activeSelf);
        Assert.True(r.isJumping);
    }

    [Theory]
    [InlineData(-10f, false)]
    [InlineData(5f, false)]
    [InlineData(20f, true)]
    public void LowContactsGroundTheRunnerAndTheSlopeUnderItSetsItsRun(float angle, bool ramp)
    {
        CharMove_CharacterCtrl r = Runner(new Vector3(0, 0.6f, 0), c =>
        {
            // The floor only holds the runner; the slope is read from the hill below it.
            GameObject.Find("Floor").layer = 9;
            // groundLayers is a layer mask, and 1 means layer 0 alone, where the hill lies; the
            // floor, moved to layer 9, is outside it.
            c.groundLayers = 1;
            // Speed factor against slope angle, linear from 0.5 at -20 to 1.5 at +20, that is 1 +
            // angle/40. At 20 degrees the runner runs 1.5 × 5 = 7.5.
            c.speedBySlope = AnimationCurve.Linear(-20, 0.5f, 20, 1.5f);
            Box("Wall", new Vector3(1, 1.85f, 0), new Vector3(1, 2.3f, 8), false);
            Hill(angle);
        });
        // The runner starts 0.6 above the floor, so it is still in the air after 0.15 s and must
        // land within 1 s more.
        Engine.Run(0.15f);
        Assert.False(r.inGround);
        Until(() => r.inGround, 1f);

        Near(angle, r.groundAngle.x, 0.1f);
        Assert.Equal(ramp, r.isSlidingRamp);
        // The velocity is the base speed 5 times the slope factor, turned along the slope. At -10
        // that is 5 × 0.75 = 3.75, pointing up the incline.
        Near(Quaternion.Euler(angle, 0, 0) * Vector3.forward * 5 * (1 + angle / 40), r.GetComponent<Rigidbody>().velocity);

        // Uphill steeper than 5 degrees blocks the slide; the finger held on does not stop the run.
        var finger = new Vector3(200, 300, 0);
        // The finger is pressed and moved 30 down but never lifted, so the swipe counts while the
        // touch is still held.
        Engine.SetMouse(finger, true);
        Engine.Step();
        Engine.SetMouse(finger + Vector3.down * 30, true);
        Engine.Step();
        // Base speed 2.5 with no fade, so the velocity check below is 2.5 times the same slope
        // factor.
        r.StartRunSpeedChange(2.5f, 0);
        Engine.Run(0.3f);
        // Of the three rows, only -10 is steeper uphill than 5 degrees, so only it does not slide.
        Assert.Equal(angle > -5, r.isSlidingDown);
        Near(Quaternion.Euler(angle, 0, 0) * Vector3.forward * 2.5f * (1 + angle / 40), r.GetComponent<Rigidbody>().velocity);
    }

    [Theory]
    [InlineData(TriggerTag.LowJump, 0, false)]
    [InlineData(TriggerTag.LowJump_Fail, 42, true)]
    [InlineData(TriggerTag.MediumJump_Fail, 40, false)]
    [InlineData(TriggerTag.EdgeFall, 1, false)]
    [InlineData(TriggerTag.Abyss, 2, false)]
    [InlineData(TriggerTag.Crash, 41, true)]
    [InlineData(TriggerTag.CrashSlide, 43, true)]
    [InlineData(TriggerTag.Climb, 23, false)]
    public void ZonesSetAndClearTheirFlagAndActAsTheCodeSays(TriggerTag type, int state, bool stopped)
    {
        // Authored in the editor: selecting the zone names and tags it and makes its start point.
        Application.isPlaying = false;
        // A 1-deep zone 2 ahead of the runner, 3 high from the floor up, on layer 8 but not yet
        // named or tagged.
        BoxCollider box = Box("Box", new Vector3(0, 1.5f, 2), new Vector3(8, 3, 1));
        box.gameObject.layer = 8;
        var zone = box.gameObject.AddComponent<CharMove_Trigger>();
        zone.triggerType = type;
        zone.useIniPosForAnim = true;
        Engine.DrawGizmos(true);
        // Play mode is restored right after the gizmo pass, so the runner built below runs
        // normally.
        Application.isPlaying = true;
        Assert.Equal("Trigger_" + type, zone.name);
        Assert.True(zone.CompareTag("mt" + type));
        // The start point goes 1.5 below the zone center, at floor level, and 1 further ahead; the
        // Crash row checks that the runner is moved onto it.
        zone.iniPosForAnim.localPosition = new Vector3(0, -1.5f, 1);

        CharMove_CharacterCtrl r = Runner();
        // The checker keeps its own mt flags, which are checked only for tags up to Abyss.
        var checker = r.gameObject.AddComponent<Test_TriggerMaskChecker>();
        Engine.Run(0.1f);
        // The Climb row swipes up before waiting for its zone to become active.
        if (type == TriggerTag.Climb) Swipe(30);
        Until(() => r.IsTriggerActive(type), 1f);
        Assert.True(Flag(r, type));
        // Exactly one bit is set, 1 << (tag value - 1), so no other zone's bit survives.
        Assert.Equal(1 << ((int)type - 1), r.triggerMask);
        Assert.Equal(state, State(r));
        Assert.Equal(stopped, r.GetComponent<Rigidbody>().isKinematic);
        if (type <= TriggerTag.Abyss) Assert.True(Flag(checker, type));
        if (type == TriggerTag.MediumJump_Fail) Assert.True(r.isBraking && !r.isInputAvailable);
        if (type == TriggerTag.EdgeFall) Assert.True(r.isFalling);
        if (type == TriggerTag.Abyss) Assert.False(r.isInputAvailable || r.footTrigger.GetComponent<Collider>().enabled);
        if (type == TriggerTag.Crash)
        {
            Engine.Run(0.5f);
            Near(zone.iniPosForAnim.position, r.transform.position);
        }

        // Lifting the zone 50 up takes it off the runner. Within 0.05 s the flag, IsTriggerActive
        // and the whole mask must all clear.
        zone.transform.position += Vector3.up * 50;
        Engine.Run(0.05f);
        Assert.False(Flag(r, type) || r.IsTriggerActive(type));
        Assert.Equal(0, r.triggerMask);
    }

    [Fact]
    public void AHandOnAZoneClimbsTheEdgeAndAFootOnAWallClimbsUp()
    {
        // A 0.3-high trigger tagged Wall lies 2 ahead at foot height; the foot touching it starts
        // the climb, AnimState 21 with the body kinematic.
        CharMove_CharacterCtrl r = Runner(default(Vector3), c => Box("Wall", new Vector3(0, 0.2f, 2), new Vector3(8, 0.3f, 0.4f)).tag = "Wall");
        Engine.Run(0.1f);
        Collider hand = r.handTrigger.GetComponent<Collider>(), foot = r.footTrigger.GetComponent<Collider>();
        Assert.False(hand.enabled || foot.enabled);
        // WakeupTrigger(0.1) turns the collider on after the delay: still off after one frame, on
        // after 0.1 s more.
        r.handTrigger.WakeupTrigger(0.1f);
        r.footTrigger.WakeupTrigger(0.1f);
        Engine.Step();
        Assert.False(hand.enabled);
        Engine.Run(0.1f);
        Assert.True(hand.enabled && foot.enabled);

        Until(() => r.isClimbing, 1f);
        Assert.Equal(21, State(r));
        Assert.True(r.GetComponent<Rigidbody>().isKinematic);

        // An untagged trigger put where the hand is. Touching it switches to state 22 and turns
        // the hand off, and within 0.3 s the runner stands on the edge's start point.
        CharMove_Trigger edge = Box("Edge", hand.transform.position, Vector3.one * 0.3f).gameObject.AddComponent<CharMove_Trigger>();
        edge.useIniPosForAnim = true;
        edge.CreateHelper();
        edge.iniPosForAnim.localPosition = new Vector3(0, 0.5f, 1);
        Engine.Run(0.05f);
        Assert.Equal(22, State(r));
        Assert.False(hand.enabled);
        Engine.Run(0.3f);
        Near(edge.iniPosForAnim.position, r.transform.position);

        // SleepTrigger(0.1) is the reverse: the collider stays on for the delay, then turns off.
        r.footTrigger.SleepTrigger(0.1f);
        Engine.Step();
        Assert.True(foot.enabled);
        Engine.Run(0.15f);
        Assert.False(foot.enabled);
    }

    static T Hook<T>(Animator anim, string state, Action<T> set) where T : StateMachineBehaviour, new()
    {
        // The caller's lambda sets the hook's fields before it is attached to the named state.
        T hook = ScriptableObject.CreateInstance<T>();
        set(hook);
        anim.AddStateBehaviour(state, hook);
        return hook;
    }

    [Fact]
    public void AnimatorStateHooksSetTheRunnerOnEnterAndExit()
    {
        CharMove_CharacterCtrl r = Runner();
        Engine.Run(0.1f);
        Animator anim = r.GetComponent<Animator>();
        var body = r.GetComponent<Rigidbody>();
        // Hooks on entering Hit: root motion (kinematic body), crashing on, inputs off, hands on,
        // AnimState 41 after 0.1 s, and a temporary stop with a 1 s recovery. The setAtExit hooks
        // undo these when the state is left and set AnimState to 7.
        Hook<AnimState_SetRootMotion>(anim, "Hit", h => { });
        Hook<AnimState_SetIsCrashing>(anim, "Hit", h => h.isCrashingValue = true);
        Hook<AnimState_SetEnabledInputs>(anim, "Hit", h => h.inputsEnabled = false);
        Hook<AnimState_SetCharacterTriggers>(anim, "Hit", h => h.enabledHands = true);
        Hook<AnimState_SetAnimState>(anim, "Hit", h => { h.newAnimStateValue = 41; h.setDelay = 0.1f; });
        Hook<AnimState_TemporaryStop>(anim, "Hit", h => h.recoverSpeedTime = 1);
        Hook<AnimState_SetPhysicMotion>(anim, "Hit", h => h.setAtExit = true);
        Hook<AnimState_SetIsCrashing>(anim, "Hit", h => h.setAtExit = true);
        Hook<AnimState_SetEnabledInputs>(anim, "Hit", h => { h.inputsEnabled = true; h.setAtExit = true; });
        Hook<AnimState_SetAnimState>(anim, "Hit", h => { h.newAnimStateValue = 7; h.setAtExit = true; });
        Hook<AnimState_TemporaryStop>(anim, "Hit", h => { h.executeMode = AnimState_TemporaryStop.RequestStopMode.AfterRequest; h.setAtExit = true; });
        Hook<AnimState_SetRunSpeed>(anim, "Slow", h => h.newSpeed = 3);

        // The foot is woken first to show that entering Hit turns the hands on but leaves the foot
        // off.
        r.footTrigger.WakeupTrigger();
        anim.Play("Hit");
        Assert.True(body.isKinematic && anim.applyRootMotion && r.isCrashing && !r.isInputAvailable);
        // Not 41 yet: the state change waits out its 0.1 s delay.
        Assert.NotEqual(41, State(r));
        Engine.Step();
        Assert.True(r.handTrigger.GetComponent<Collider>().enabled);
        Assert.False(r.footTrigger.GetComponent<Collider>().enabled);
        Engine.Run(0.1f);
        Assert.Equal(41, State(r));

        anim.Play("Idle");
        Assert.False(body.isKinematic || anim.applyRootMotion || r.isCrashing || !r.isInputAvailable);
        Assert.Equal(7, State(r));
        Engine.Run(0.1f);
        // 0.1 s after leaving Hit, forward speed is still between 0 and 1.5, recovering from the
        // stop.
        Assert.InRange(Vz(r), 0f, 1.5f);

        anim.Play("Slow");
        Engine.Step();
        // SetRunSpeed on entering Slow brings the speed to 3 within one frame.
        Near(3, Vz(r));
    }

    [Fact]
    public void RunSpeedChangesFadeAndTheRunAnimationFollows()
    {
        CharMove_CharacterCtrl r = Runner();
        Engine.Run(0.1f);
        Animator anim = r.GetComponent<Animator>();
        // Animation speed is run speed over 6: 5/6 at the base 5, 1/6 at 1 and 0.5 at 3.
        Near(5 / 6f, anim.speed);

        // A stop without a request does nothing, and a request alone only stores the stop (speed
        // still 5). The next StartTemporaryStop drops the speed to 1 at once and fades back to 5
        // over 0.5 s, reading 2 to 4.5 at 0.25 s.
        r.StartTemporaryStop();
        r.RequestTemporaryStop(1, 0.5f);
        Engine.Step();
        Near(5, Vz(r));
        r.StartTemporaryStop();
        Engine.Step();
        Near(1, Vz(r), 0.2f);
        Near(1 / 6f, anim.speed, 0.05f);
        Engine.Run(0.25f);
        Assert.InRange(Vz(r), 2f, 4.5f);
        Engine.Run(0.3f);
        Near(5, Vz(r));

        // A direct change drops a pending temporary stop.
        r.RequestTemporaryStop(0, 1);
        // A fade from 5 to 3 over 0.5 s. The StartTemporaryStop after it finds no request, so at
        // 0.25 s the speed is between 3.2 and 4.8, and at the end it is 3 with the animation at
        // 0.5.
        r.StartRunSpeedChange(3, 0.5f);
        r.StartTemporaryStop();
        Engine.Run(0.25f);
        Assert.InRange(Vz(r), 3.2f, 4.8f);
        Engine.Run(0.3f);
        Near(3, Vz(r));
        Near(0.5f, anim.speed);

        // A change during a brake's recovery stops that fade; a state request drops a delayed one.
        r.RequestTemporaryStop(1, 0.5f);
        r.StartTemporaryStop();
        Engine.Run(0.1f);
        // The change to 3 over 0.1 s replaces the recovery fade. SetAnimState(0) cancels the 45
        // requested with a 0.3 s delay, so AnimState stays 0 for all 36 frames (0.6 s) and the
        // speed ends at 3.
        r.StartRunSpeedChange(3, 0.1f);
        r.SetAnimState(45, 0.3f);
        r.SetAnimState(0);
        for (int i = 0; i < 36; i++)
        {
            Engine.Step();
            Assert.Equal(0, State(r));
        }
        Near(3, Vz(r));
    }

    [Fact]
    public void DefeatWaitsForItsViewAndResetPlayerRestoresTheRunner()
    {
        CharMove_CharacterCtrl r = Runner();
        Engine.Run(0.1f);
        // StartLose clears AbysDead at once but sets isDefeated only on the next frame. The
        // forward defeat shows AnimState -10 and stops the runner within 0.5 s.
        GM.AbysDead = true;
        r.LoseFordward();
        r.StartLose(false, true);
        Assert.False(r.isDefeated);
        Assert.False(GM.AbysDead);
        Engine.Step();
        Assert.True(r.isDefeated);
        Assert.Equal(-10, State(r));
        Engine.Run(0.5f);
        Near(0, Vz(r));

        // A LowJump zone far behind is entered by message, so the reset can be seen clearing its
        // flag and the mask.
        r.SendMessage("OnTriggerEnter", Zone(TriggerTag.LowJump, new Vector3(0, 0, -50)).GetComponent<Collider>());
        bool reset = false;
        // After OffPlayer deactivates it, ResetPlayer reactivates the runner and raises
        // OnResetCharacter. It sets AbysDead back to true, clears the defeat, zone flags and
        // AnimState, places the runner at the point given, and lets it run at 5 again.
        r.OnResetCharacter += () => reset = true;
        r.OffPlayer();
        Assert.False(r.gameObject.activeSelf);
        r.ResetPlayer(new Vector3(0, 0, 1));
        Assert.True(r.gameObject.activeSelf && reset && GM.AbysDead);
        Assert.False(r.isDefeated || r.mtLowJump);
        Assert.Equal(0, r.triggerMask);
        Assert.Equal(0, State(r));
        Near(new Vector3(0, 0, 1), r.transform.position);
        Engine.Run(0.1f);
        Near(5, Vz(r));

        // A backward defeat uses AnimState -11 and, unlike the forward one, keeps the runner at
        // speed 5.
        r.LoseBackward();
        Engine.Step();
        Assert.True(r.isDefeated);
        Assert.Equal(-11, State(r));
        Engine.Run(0.2f);
        Near(5, Vz(r));
    }

    [Fact]
    public void RunnerEffectsSoundAndShowItsEvents()
    {
        CharMove_CharacterCtrl r = Runner(default(Vector3), c =>
        {
            // CrashSlide at z 2 is met during the jump and Crash at z 16 is met later on the run.
            Zone(TriggerTag.CrashSlide, new Vector3(0, 1.5f, 2));
            Zone(TriggerTag.Crash, new Vector3(0, 1.5f, 16));
        });
        var fx = r.GetComponent<CharacterEffect>();
        Engine.Run(0.1f);
        // The first landing on the floor plays the landing sound once and starts the LandingDust
        // child.
        Assert.Equal(1, fx.audioLanding.playCount);
        Assert.True(r.GetComponentsInChildren<ParticleSystem>().Single(p => p.name == "LandingDust(Clone)").isPlaying);

        Swipe(30);
        Assert.Equal(1, fx.audioJump.playCount);
        Engine.Run(0.2f);
        // Jumping through CrashSlide sets its flag and plays a Hit one-shot without ending the
        // jump.
        Assert.True(r.mtCrashSlide && r.isJumping);
        Assert.True(Sounds("Hit") > 0);
        // A swipe down in the air plays the forced-landing sound. On the ground the slide sound
        // starts once and the slide particles start after being cleared, and both stop when the
        // slide ends.
        Swipe(-30);
        Assert.Equal(1, fx.audioForceLanding.playCount);

        Until(() => r.inGround);
        Engine.Run(0.2f);
        Assert.Equal(2, fx.audioLanding.playCount);
        Assert.True(fx.audioSlide.isPlaying && fx.prcleSlide.isPlaying && fx.prcleSlide.cleared);
        Assert.Equal(1, fx.audioSlide.playCount);
        Until(() => !r.isSlidingDown);
        Assert.False(fx.audioSlide.isPlaying || fx.prcleSlide.isPlaying);

        Swipe(-30);
        Assert.True(fx.prcleSlide.isPlaying && fx.audioSlide.isPlaying);
        // cleared is reset so the test can see ResetPlayer clear the slide particles again while
        // stopping them and the sound.
        fx.prcleSlide.cleared = false;
        r.ResetPlayer(r.transform.position);
        Assert.True(!fx.prcleSlide.isPlaying && fx.prcleSlide.cleared && !fx.audioSlide.isPlaying);

        // Crash plays Hit and one Thud, which has ended 0.3 s later. EdgeUp and then the
        // FootStepEvent message each play one new Thud.
        Until(() => r.mtCrash, 2f);
        Assert.True(Sounds("Hit") > 0 && Sounds("Thud") == 1);
        Engine.Run(0.3f);
        Assert.Equal(0, Sounds("Thud"));
        r.EdgeUp(r.transform);
        Assert.Equal(1, Sounds("Thud"));
        Engine.Run(0.3f);
        r.SendMessage("FootStepEvent");
        Assert.Equal(1, Sounds("Thud"));

        fx.OmnitrixShine();
        Assert.True(fx.particleOmnitrix.isPlaying);
    }

    // ---- rules ----

    [Fact]
    public void EachTagOwnsTheBitBelowItsValueAndAnUnmatchedExitLeavesItClear()
    {
        CharMove_CharacterCtrl r = Runner();
        Engine.Run(0.1f);
        foreach (TriggerTag type in Enum.GetValues(typeof(TriggerTag)))
        {
            // none has no bit of its own.
            if (type == TriggerTag.none) continue;
            Collider zone = Zone(type, new Vector3(0, 0, -50)).GetComponent<Collider>();
            // An exit for a zone never entered leaves the mask at 0.
            r.SendMessage("OnTriggerExit", zone);
            Assert.Equal(0, r.triggerMask);
            r.SendMessage("OnTriggerEnter", zone);
            Assert.Equal(1 << ((int)type - 1), r.triggerMask);
            Assert.True(r.IsTriggerActive(type));
            r.SendMessage("OnTriggerExit", zone);
            Assert.Equal(0, r.triggerMask);
        }

        // Only layer 8 counts.
        Collider other = Zone(TriggerTag.LowJump, new Vector3(0, 0, -50)).GetComponent<Collider>();
        // The same kind of zone on layer 0 is ignored and its flag stays off.
        other.gameObject.layer = 0;
        r.SendMessage("OnTriggerEnter", other);
        Assert.False(r.mtLowJump);
    }

    [Fact]
    public void SwipeDownInTheAirForcesTheLandingOnlyNearGroundAndLockedInputsBlockSwipes()
    {
        CharMove_CharacterCtrl r = Runner();
        Engine.Run(0.1f);
        // inputsEnabled false blocks a swipe up and isInputAvailable false blocks a swipe down;
        // each is restored before the next check.
        r.inputsEnabled = false;
        Swipe(30);
        Assert.False(r.isJumping);
        r.inputsEnabled = true;
        r.isInputAvailable = false;
        Swipe(-30);
        Assert.False(r.isSlidingDown);
        r.isInputAvailable = true;

        // A swipe down in the air forces the landing only within accelLandingHeight of the ground.
        // With 0.5 the swipe 0.2 s into the jump does nothing (still 20). With 8 it gives 11 while
        // still jumping, and the slide starts one frame after touchdown.
        r.accelLandingHeight = 0.5f;
        Swipe(30);
        Engine.Run(0.2f);
        Swipe(-30);
        Assert.Equal(20, State(r));
        r.accelLandingHeight = 8;
        Swipe(-30);
        Assert.Equal(11, State(r));
        Assert.True(r.isJumping);
        Until(() => r.inGround);
        Engine.Step();
        Assert.True(r.isSlidingDown && r.destroyer.enabled);
    }

    [Fact]
    public void AJumpQueuedInsideALowJumpFailZoneIsDropped()
    {
        CharMove_CharacterCtrl r = Runner();
        Engine.Run(0.1f);
        // As a crash state's hook leaves it: the zone does not crash the runner.
        r.isCrashing = true;
        // 3 deep, from z -0.5 to 2.5, so the runner at the origin is inside it.
        Zone(TriggerTag.LowJump_Fail, new Vector3(0, 1.5f, 1), 3);
        Engine.Run(0.05f);
        Assert.True(r.mtLowJump_Fail);
        // The swipe inside the zone does not jump. After 0.6 s at speed 5 the runner is past the
        // zone, no held-back jump fires, and AnimState is still 0.
        Swipe(30);
        Assert.False(r.isJumping);
        Engine.Run(0.6f);
        Assert.False(r.mtLowJump_Fail || r.isJumping);
        Assert.Equal(0, State(r));
    }
}
