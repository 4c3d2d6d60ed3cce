/*
 * Xunit tests that drive the level's trigger zones and world components frame by frame and check
 * their visible effects. Most tests call Level to load the example level, add trigger boxes with
 * Zone, advance with RunTo or Engine.Run until the runner passes a depth, and then assert on
 * camera position, time scale, mixer snapshots, PlayerPrefs, spawned objects and GM events. The
 * rest build a bare object inside Engine.Build and call its methods directly, with no level
 * loaded. The gm field is shared state: Level assigns it and runner reads through it, so runner
 * and RunTo only work after Level has been called in the same test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>The world's zones, camera, slow motion, segments, item blocks and weapon.</summary>
public class WorldTests : GameTest
{
    /// <summary>
    /// Null until Level runs; a second Level call in one test replaces it with the newly loaded
    /// level's manager.
    /// </summary>
    GM gm;
    CharMove_CharacterCtrl runner { get { return gm.playerController; } }

    /// <summary>Loads the example level; the runner starts running after the ~1 s comic.</summary>
    GM Level()
    {
        UserInfo.StarsFromUI = false;
        Scenes.RegisterAll();
        Application.LoadLevel("Level1_City");
        // Read after the load, so gm refers to the manager of the level just loaded.
        return gm = GM.instance;
    }

    /// <summary>A trigger box across the floor at z with the zone's script, set up as the scene file would.</summary>
    static T Zone<T>(float z, System.Action<T> set = null, float depth = 1f) where T : Component
    {
        T zone = null;
        // The trigger collider is added before T, and set runs inside the same build block, so T's
        // fields are in place before the build ends.
        Engine.Build(() =>
        {
            var go = new GameObject(typeof(T).Name);
            // Centred at y 1 with height 2, the box spans y 0 to 2 and x −4 to 4; along z it
            // covers z ± depth/2, so Zone(3f, depth: 3f) spans z 1.5 to 4.5.
            go.transform.position = new Vector3(0f, 1f, z);
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(8f, 2f, depth);
            box.isTrigger = true;
            zone = go.AddComponent<T>();
            if (set != null) set(zone);
        });
        return zone;
    }

    /// <summary>Plays frames until the runner is past z (it waits for the start first).</summary>
    void RunTo(float z)
    {
        // The 900-step cap turns a runner that never arrives into a failed assert, with its
        // position in the message, instead of an endless loop.
        for (int i = 0; i < 900 && runner.transform.position.z < z; i++)
            Engine.Step();
        Assert.True(runner.transform.position.z >= z, "runner stuck at " + runner.transform.position);
    }

    [Fact]
    public void CameraFollowsTheRunnerAndAShakeZoneLiftsIt()
    {
        Level();
        Zone<Trigger_CamShake>(3f, s => { s.shakeDuration = 0.3f; s.shakeAmplitude = 1f; });
        Transform cam = gm.cameraPivot.transform;
        // Stops short of the zone at z 2.5 to 3.5, so y and z below are the camera's resting
        // height and depth before any shake.
        RunTo(1f);
        float y = cam.position.y, z = cam.position.z, top = y;
        while (runner.transform.position.z < 4f)
        {
            Engine.Step();
            top = Mathf.Max(top, cam.position.y);
        }
        // Amplitude 1 should lift the camera by about one unit at the peak, measured against the
        // height recorded before the zone.
        Assert.InRange(top - y, 0.9f, 1.1f);
        Engine.Run(0.5f);
        // Half a second is longer than the 0.3 s shake, so the height must be back at its resting
        // value to two decimals.
        Assert.Equal(y, cam.position.y, 2);
        Assert.True(cam.position.z > z + 0.1f, "camera stays behind");
        Assert.Null(cam.parent);

        // Without a camera pivot the zone does nothing.
        gm.cameraPivot = null;
        // Default fields and no pivot: the only check is that no exception is logged while the
        // runner passes.
        Zone<Trigger_CamShake>(6f);
        RunTo(6f);
        Assert.DoesNotContain(Engine.logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void CameraShakeCopesWithZeroDurationAnInactiveCameraAndNoTarget()
    {
        var target = new GameObject("Target").transform;
        CameraFollow cam = null;
        Engine.Build(() =>
        {
            // The pivot's offset from the target, which sits at the origin, puts the camera at
            // world height 3, the value asserted once no shake is active.
            cam = Scenes.Child(target.gameObject, "Pivot", new Vector3(0f, 3f, -6f)).AddComponent<CameraFollow>();
            cam.target = target;
            Scenes.Set(cam, "shakeCurve", Scenes.Linear(1f, 0f));
        });
        Engine.Step();
        // A zero-length shake still shows up once: right after the call the height is 3 + curve
        // start 1 × amplitude 1 = 4, and 0.05 s later it is back to 3.
        cam.Shake(0f, 1f);
        Assert.Equal(4f, cam.transform.position.y, 3);
        Engine.Run(0.05f);
        Assert.Equal(3f, cam.transform.position.y, 3);
        cam.gameObject.SetActive(false);
        // A shake requested while the object is inactive must leave no trace: after reactivation,
        // with no target, the height stays 3 and nothing is logged.
        cam.Shake(1f, 1f);
        cam.gameObject.SetActive(true);
        cam.target = null;
        Engine.Run(0.1f);
        Assert.Equal(3f, cam.transform.position.y, 3);
        Assert.Empty(Engine.logs);
    }

    [Fact]
    public void AlienCameraFollowsShakesOnBAndGoesWithAPlayerChange()
    {
        var target = new GameObject("Alien").transform;
        AlienCameraFollow cam = null;
        Engine.Build(() =>
        {
            cam = new GameObject("AlienCamera").AddComponent<AlienCameraFollow>();
            // The camera starts 6 behind the target at z 0; the range checks below fit a camera
            // closing in on the target's z minus 6 (10 − 6 = 4, later 20 − 6 = 14).
            cam.transform.position = new Vector3(0f, 3f, -6f);
            cam.target = target;
            cam.followSpeed = 5f;
            Scenes.Set(cam, "shakeCurve", Scenes.Linear(1f, 0f));
            Scenes.Set(cam, "shakeAmplitude", 1f);
        });
        Engine.Step();
        target.position = new Vector3(0f, 0f, 10f);
        Engine.Run(1f);
        Assert.InRange(cam.transform.position.z, 3.5f, 4f);
        float y = cam.transform.position.y;
        // Pressing B for one frame starts a shake; after that frame the lift is just under the
        // curve's start value 1 × amplitude 1.
        Engine.SetKey(KeyCode.B, true);
        Engine.Step();
        Engine.SetKey(KeyCode.B, false);
        Assert.InRange(cam.transform.position.y - y, 0.8f, 1f);
        Engine.Run(0.5f);
        Assert.Equal(y, cam.transform.position.y, 2);

        // A shake that ends while following is off leaves the camera free to follow again.
        Engine.SetKey(KeyCode.B, true);
        Engine.Step();
        Engine.SetKey(KeyCode.B, false);
        // Following is turned off while the shake runs out over the next 0.5 s, then back on, to
        // check that the ended shake no longer holds the camera.
        cam.SetFollowActive(false);
        Engine.Run(0.5f);
        cam.SetFollowActive(true);
        target.position = new Vector3(0f, 0f, 20f);
        Engine.Run(1f);
        Assert.InRange(cam.transform.position.z, 13.5f, 14f);
        GM.ChangePlayer();
        Engine.Step();
        // Unity's == reports a destroyed object as null, so this checks that changing the player
        // removes the alien camera.
        Assert.True(cam == null);
    }

    [Fact]
    public void SlowMotionZoneSlowsTimePhysicsAndSoundUntilLeft()
    {
        Level();
        // Depth 3 makes the zone span z 1.5 to 4.5, so z 3 is well inside and z 5.1 is past its
        // far edge.
        Zone<Trigger_SlowMotion>(3f, depth: 3f);
        AudioMixer mixer = gm.slowMotion.audioMixer;
        RunTo(3f);
        Assert.Equal(0.1f, Time.timeScale, 3);
        // The fixed step is scaled with time: 0.02 × 0.1 = 0.002.
        Assert.Equal(0.002f, Time.fixedDeltaTime, 4);
        Assert.Equal("SlowTime", mixer.currentSnapshot.name);
        RunTo(5.1f);
        Engine.Run(0.4f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 4);
        Assert.Equal("NormalTime", mixer.currentSnapshot.name);
        // Leaving the zone moves back to the normal snapshot with a 0.3 s transition.
        Assert.Equal(0.3f, mixer.lastTransitionTime);
    }

    /// <summary>
    /// Builds a bare slow-motion component with linear fades (0 to 1 in, 1 to 0 out); snapshots are
    /// only set when a mixer is given, so the theory covers both the mixer and no-mixer paths.
    /// </summary>
    static Dfx_SlowMotion SlowMotion(AudioMixer mixer)
    {
        Dfx_SlowMotion slow = new GameObject("SlowMotion").AddComponent<Dfx_SlowMotion>();
        slow.curveFadeIn = Scenes.Linear(0f, 1f);
        slow.curveFadeOut = Scenes.Linear(1f, 0f);
        slow.audioMixer = mixer;
        if (mixer != null)
        {
            slow.snapshotSlowTime = new AudioMixerSnapshot { name = "SlowTime" };
            slow.snapshotNormalTime = new AudioMixerSnapshot { name = "NormalTime" };
        }
        return slow;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SlowMotionPlaysAtOnceOrFadesReversesAndStopsItself(bool withMixer)
    {
        Dfx_SlowMotion slow = SlowMotion(withMixer ? new AudioMixer() : null);
        Engine.Step();
        // Play takes effect on the next frame, not at the call: the scale is still 1 here and 0.25
        // after one step, with the fixed step at 0.02 × 0.25 = 0.005.
        slow.Play(0.25f);
        Assert.Equal(1f, Time.timeScale);
        Engine.Step();
        Assert.Equal(0.25f, Time.timeScale);
        Assert.Equal(0.005f, Time.fixedDeltaTime, 4);
        slow.Stop();
        Engine.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 4);

        // With a duration it stops by itself: 0.3 s in, out from 0.5 s after the start.
        slow.PlayFade(0.5f);
        // At 0.45 s the 0.3 s fade-in is complete, so the scale sits at its full slow value of
        // 0.1.
        Engine.Run(0.45f);
        Assert.Equal(0.1f, Time.timeScale, 3);
        // 0.85 s after the start, the fade-out that began at 0.5 s is over and both the scale and
        // the fixed step are back to normal.
        Engine.Run(0.4f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 4);

        // A fade-in halfway, reversed into a fade-out: the scale goes on from where it was.
        slow.PlayFade();
        Engine.Run(0.15f);
        // 0.15 s into an open-ended fade-in the scale is partway between 1 and 0.1, hence the wide
        // 0.4 to 0.7 range.
        float mid = Time.timeScale;
        Assert.InRange(mid, 0.4f, 0.7f);
        slow.StopFade();
        Engine.Step();
        // Reversing must continue from the current scale: one frame later it may differ from mid
        // by at most 0.06, with no jump to 1 or to 0.1.
        Assert.InRange(Time.timeScale, mid - 0.06f, mid + 0.06f);
        float back = Time.timeScale;
        slow.PlayFade();
        Engine.Step();
        Assert.InRange(Time.timeScale, back - 0.06f, back + 0.06f);
        Engine.Run(0.3f);
        Assert.Equal(0.1f, Time.timeScale, 3);
        slow.StopFade();
        Engine.Run(0.35f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 4);
        // After the last fade-out ends, the component reports itself inactive.
        Assert.False(slow.isFocusActive);
    }

    [Fact]
    public void CheckpointMarksTheRespawnAndRespawnResetsThere()
    {
        Level();
        // The flag particle system is a child one unit below the zone's centre, so it sits at
        // floor level.
        RespawnPoint point = Zone<RespawnPoint>(3f, r => r.flagEffect = Scenes.Child(r.gameObject, "Flag", Vector3.down).AddComponent<ParticleSystem>());
        RunTo(3f);
        // The stored respawn position is the zone's x and z with a height of 0.01.
        Assert.Equal(new Vector3(0f, 0.01f, 3f), RespawnPoint.respawnPoint);
        // Passing the checkpoint spawns a one-shot sound object named after its clip.
        Assert.NotNull(GameObject.Find("PlaySound_SFX_Checkpoint"));
        Engine.Run(0.15f);
        Assert.True(point.flagEffect.isPlaying);
        RunTo(5f);

        // Respawn starts the effect and places the camera pivot at once; the runner reaches the
        // checkpoint and the dog ends up behind it within 0.75 s.
        RespawnPoint.Respawn();
        Assert.True(gm.respawnEffect.isPlaying);
        Assert.Equal(-5f, gm.cameraPivot.transform.position.z, 3);
        Engine.Run(0.75f);
        Assert.InRange(runner.transform.position.z, 3f, 3.3f);
        Assert.InRange(gm.dogEnemy.transform.position.z, -100f, 2f);
        // Continuing stops the checkpoint's flag and clears its particles.
        GM.OnContinue();
        Assert.False(point.flagEffect.isPlaying);
        Assert.True(point.flagEffect.cleared);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EndZoneLosesOrReloadsWithoutAHandler(bool handler)
    {
        Level();
        Zone<Trigger_EndGame>(3f);
        Engine.Step();
        int lost = 0;
        // Adding counts calls; assigning null removes every subscriber, so the zone sees no
        // handler at all.
        if (handler)
            GM.PlayerLose += () => lost++;
        else
            GM.PlayerLose = null;
        RunTo(1.9f);
        Engine.Run(0.1f);
        Assert.Equal(handler ? 1 : 0, lost);
        // With a handler the level stays loaded (same GM) and the camera pivot is disabled;
        // without one the level reloads, GM.instance differs, and the old pivot stays enabled.
        Assert.Equal(handler, GM.instance == gm);
        Assert.Equal(handler, !gm.cameraPivot.enabled);
    }

    [Fact]
    public void NextLevelZoneLoadsTheNextSceneAfterARealTimeDelay()
    {
        Level();
        // The win clip's AudioSource is attached to the zone object itself so the test can count
        // plays.
        Trigger_NextLevel next = Zone<Trigger_NextLevel>(3f, n => n.audioWin = n.gameObject.AddComponent<AudioSource>());
        RunTo(2f);
        Assert.Equal(1, next.audioWin.playCount);
        Assert.False(gm.cameraPivot.enabled);
        // A time scale of 0 checks that the delay runs on real time: the scene has not changed at
        // 0.9 s but has loaded level index 5 by 1.2 s.
        Time.timeScale = 0f;
        Engine.Run(0.9f);
        Assert.Equal("Level1_City", Application.loadedLevelName);
        Engine.Run(0.3f);
        Assert.Equal(5, Application.loadedLevel);
    }

    [Fact]
    public void InputLockZoneLocksAndKeepsInputsLockedWhileInside()
    {
        Level();
        // Depth 4 makes the first zone span z 2 to 6 and re-apply the lock every frame while
        // inside; the zone at z 8 turns inputs back on.
        Zone<Trigger_LockPlayerInputs>(4f, l => l.validateOnTriggerStay = true, 4f);
        Zone<Trigger_LockPlayerInputs>(8f, l => l.enableInputs = true);
        RunTo(3f);
        Assert.False(runner.inputsEnabled);
        // Inputs are forced back on by hand; the stay check must lock them again within one frame.
        runner.inputsEnabled = true;
        Engine.Step();
        Assert.False(runner.inputsEnabled);
        // The same swipe that completes the Jump tip in the tutorial test must not make the runner
        // jump while locked.
        Swipe(30f);
        Assert.False(runner.isJumping);
        RunTo(8f);
        Assert.True(runner.inputsEnabled);
    }

    [Fact]
    public void ObstacleZoneTogglesObstaclesWhileTheRunnerIsInside()
    {
        Level();
        GameObject a = new GameObject("A"), b = new GameObject("B");
        Transform anim = new GameObject("Anim").transform;
        // Depth 3 makes the zone span z 2.5 to 5.5; with a 0.2 s period the runner's time inside
        // should give 3 to 6 flips.
        Trigger_ObstacleToggle t = Zone<Trigger_ObstacleToggle>(4f, o =>
        {
            o.obstacle1 = a;
            o.obstacle2 = b;
            o.animObjct = anim;
            o.heightJump = 2f;
            o.periodTime = 0.2f;
        }, 3f);
        Engine.Step();
        // Before the runner arrives, toggle is on, obstacle A is shown and B is hidden.
        Assert.True(t.toggle && a.activeSelf && !b.activeSelf);
        int flips = 0;
        bool last = t.toggle;
        while (runner.transform.position.z < 6f)
        {
            Engine.Step();
            if (t.toggle != last) flips++;
            last = t.toggle;
            // Checked every frame: B is always shown exactly when toggle is off.
            Assert.Equal(!t.toggle, b.activeSelf);
        }
        Assert.InRange(flips, 3, 6);
        Engine.Run(0.1f);
        bool end = t.toggle;
        // After leaving, the animated object settles at the jump height 2 when toggle ended on,
        // and at 3 otherwise.
        Assert.Equal(end ? 2f : 3f, anim.position.y, 3);
        Engine.Run(0.5f);
        // Once the runner has left, the toggle stays frozen.
        Assert.Equal(end, t.toggle);
    }

    [Fact]
    public void AnimationZonesPlayStopAndResetOnContinue()
    {
        Level();
        Animator door = new GameObject("Door").AddComponent<Animator>();
        Animator lift = new GameObject("Lift").AddComponent<Animator>();
        // The play zone at z 3 drives the door at speed 2; the stop zone at z 6 drives a different
        // animator, the lift.
        Zone<Trigger_PlayAnim>(3f, p => { p.targetAnim = door; p.AnimationSpeed = 2f; });
        Zone<Trigger_StopAnim>(6f, s => s.targetAnim = lift);
        RunTo(2.5f);
        Assert.True(door.IsTriggerSet("Play"));
        Assert.Equal(2f, door.speed);
        // Setting the trigger does not by itself change the door's current state.
        Assert.Equal("Resting", door.currentStateName);
        Assert.False(door.IsTriggerSet("Stop"));
        // Moving the door here lets the test check below that continuing puts its local position
        // back to zero.
        door.transform.localPosition = Vector3.up;
        RunTo(4.5f);
        // Leaving the play zone sets the door's Stop trigger.
        Assert.True(door.IsTriggerSet("Stop"));
        RunTo(6f);
        Assert.True(lift.IsTriggerSet("Stop"));
        GM.OnContinue();
        // Continuing clears both triggers and restores the door's local position.
        Assert.False(door.IsTriggerSet("Play") || door.IsTriggerSet("Stop"));
        Assert.Equal(Vector3.zero, door.transform.localPosition);
    }

    [Fact]
    public void SplitPathZoneSwitchesOffTheOtherBranch()
    {
        Level();
        Trigger_EndGame end = Zone<Trigger_EndGame>(6f);
        // The split zone holds the end zone's collider and comes first, at z 3, so the end zone is
        // switched off before the runner reaches z 6.
        Zone<Trigger_SplitPath>(3f, s => s.otherTrigger = end.GetComponent<BoxCollider>());
        bool lost = false;
        GM.PlayerLose += () => lost = true;
        RunTo(4f);
        Assert.False(end.GetComponent<BoxCollider>().enabled);
        RunTo(7f);
        Assert.False(lost);
    }

    [Fact]
    public void SavedPassageHidesItsObjectsOnceItWasPassed()
    {
        Level();
        var wall = new GameObject("Wall");
        // The DataID is the PlayerPrefs key under which passing the zone is stored as 1.
        Zone<Trigger_ValidateObjects>(3f, v => { v.Objects = new[] { wall }; v.DataID = "Passage1"; });
        RunTo(3f);
        Assert.Equal(1, PlayerPrefs.GetInt("Passage1"));
        // The wall stays visible during the same run and is hidden only when GM.OnContinue is
        // called.
        Assert.True(wall.activeSelf);
        GM.OnContinue();
        Assert.False(wall.activeSelf);

        // A later visit starts with the objects hidden.
        Application.LoadLevel("Level1_City");
        wall = new GameObject("Wall");
        Zone<Trigger_ValidateObjects>(3f, v => { v.Objects = new[] { wall }; v.DataID = "Passage1"; });
        Engine.Step();
        Assert.False(wall.activeSelf);
    }

    [Theory]
    [InlineData(-30f, true)]
    [InlineData(30f, false)]
    public void TutorialZoneShowsItsTipInSlowMotionUntilTheActionIsDone(float swipe, bool stays)
    {
        Level();
        // Both zones sit at z 3: one locks the runner's inputs and the other shows the Jump tip.
        Zone<Trigger_LockPlayerInputs>(3f);
        Zone<Trigger_Tutorial>(3f, t => t.tip = Tutorial.Tip.Jump);
        // Tip panels are indexed by the Tip enum value.
        GameObject panel = gm.uiTutorial.panels[(int)Tutorial.Tip.Jump];
        RunTo(2f);
        Engine.Step();
        Assert.True(panel.activeSelf && GM.inTutorial);
        Assert.Equal(0.1f, Time.timeScale, 3);
        Assert.False(runner.inputsEnabled);
        // After 0.8 s the inputs are back on, so the player can answer the tip.
        Engine.Run(0.8f);
        Assert.True(runner.inputsEnabled);
        Swipe(swipe);
        // A swipe of 30 completes the Jump tip and restores normal time; −30 leaves the panel, the
        // tutorial flag and the 0.1 slow motion in place.
        Assert.Equal(stays, panel.activeSelf);
        Assert.Equal(stays, GM.inTutorial);
        Assert.Equal(stays ? 0.1f : 1f, Time.timeScale, 3);
    }

    [Fact]
    public void ParticleZonePlaysAndStopsItsParticlesAndClearsOnContinue()
    {
        Level();
        var fx = new GameObject("Sparks").AddComponent<ParticleSystem>();
        // The null first entry checks that an empty slot in the particle list is passed over.
        Zone<Fx_ParticleTrigger>(3f, p => { p.particles = new[] { null, fx }; p.stopAtExit = true; });
        RunTo(2.5f);
        Assert.True(fx.isPlaying);
        RunTo(4.5f);
        Assert.False(fx.isPlaying);
        // Played by hand so the continue step below has something to stop and clear.
        fx.Play();
        GM.OnContinue();
        Assert.False(fx.isPlaying);
        Assert.True(fx.cleared);
    }

    [Fact]
    public void SoundSequencesPlayTheirClipsOnTimeThroughTheirGroup()
    {
        Scenes.RegisterAssets();
        var group = new AudioMixerGroup();
        AudioClip a = new AudioClip { name = "A" }, b = new AudioClip { name = "B" };
        Audio_TriggerPlay seq = null;
        Audio_ToneBursts tones = null;
        Engine.Build(() =>
        {
            seq = new GameObject("Seq").AddComponent<Audio_TriggerPlay>();
            seq.audioGroup = group;
            // The second clip waits 0.3 s and plays at half volume and double pitch.
            seq.clips = new[] { new AudioEffect { clip = a }, new AudioEffect { clip = b, delay = 0.3f, volume = 0.5f, pitch = 2f } };
            tones = new GameObject("Tones").AddComponent<Audio_ToneBursts>();
            tones.audioGroup = group;
            tones.clip = a;
            // The asserted pitches fit 2^((semitone − 4)/12): a semitone of 0 gives 2^(−4/12) ≈
            // 0.794, and 16 gives 2^(12/12) = 2.
            tones.clips = new[] { new AudioToneEffect(), new AudioToneEffect { delay = 0.3f, semitone = 16f } };
        });
        AudioSource seqSource = seq.GetComponent<AudioSource>(), toneSource = tones.GetComponent<AudioSource>();
        Assert.Same(group, seqSource.outputAudioMixerGroup);
        Assert.Same(group, toneSource.outputAudioMixerGroup);
        // Pressing 6 for one frame starts both sequences at once.
        Engine.SetKey(KeyCode.Alpha6, true);
        Engine.Step();
        Engine.SetKey(KeyCode.Alpha6, false);
        Engine.Run(0.1f);
        // At 0.1 s only the first clip has played; the delayed one follows by 0.4 s.
        Assert.Equal(1, seqSource.oneShotCount);
        Assert.Same(a, seqSource.lastOneShot);
        Assert.Equal(Mathf.Pow(2f, -4f / 12f), toneSource.pitch, 3);
        Engine.Run(0.3f);
        Assert.Equal(2, seqSource.oneShotCount);
        Assert.Equal(0.5f, seqSource.lastOneShotVolume);
        Assert.Equal(2f, seqSource.pitch);
        Assert.Equal(2, toneSource.oneShotCount);
        Assert.Equal(2f, toneSource.pitch, 3);

        // One-shot objects: routed to the group, gone once the clip (0.5 s at pitch 1) has played.
        PlaySound.Play(group, "SFX_Checkpoint", 0.6f);
        // A missing clip name and a null clip each log one warning, which gives the count of 2
        // below.
        PlaySound.Play(group, "Missing", 1f);
        PlaySound.PlayRandomPitch(group, (AudioClip)null, 1f, 1f, 1f);
        AudioSource one = GameObject.Find("PlaySound_SFX_Checkpoint").GetComponent<AudioSource>();
        Assert.True(one.isPlaying);
        Assert.Same(group, one.outputAudioMixerGroup);
        Assert.Equal(0.6f, one.volume);
        Assert.Equal(2, Engine.logs.Count(l => l.StartsWith("Warning")));
        // The 0.5 s clip must still be playing at 0.45 s and its object removed by 0.55 s.
        Engine.Run(0.45f);
        Assert.NotNull(GameObject.Find("PlaySound_SFX_Checkpoint"));
        Engine.Run(0.1f);
        Assert.Null(GameObject.Find("PlaySound_SFX_Checkpoint"));

        // A zone plays the sequence once for the runner, whose untagged limbs and chest enter too.
        Level();
        Audio_TriggerPlay zone = Zone<Audio_TriggerPlay>(5f, z =>
        {
            z.playWithTrigger = true;
            // Only the Player tag counts, and the runner's other colliders entering must not start
            // the sequence a second time: exactly one one-shot is expected.
            z.affectableTag = "Player";
            z.clips = new[] { new AudioEffect { clip = a } };
        });
        RunTo(6f);
        Assert.Equal(1, zone.GetComponent<AudioSource>().oneShotCount);
    }

    [Fact]
    public void FallZoneReleasesTheRampsAtTheirPlace()
    {
        Level();
        Rigidbody ramp = new GameObject("Ramp").AddComponent<Rigidbody>();
        // Kinematic with a hinge, so the ramp holds still: after 1 s it is still at height 5.
        ramp.isKinematic = true;
        ramp.transform.position = new Vector3(20f, 5f, 6f);
        HingeJoint hinge = ramp.gameObject.AddComponent<HingeJoint>();
        // The null entry checks that an empty slot in the ramp list is skipped.
        Zone<Test_TriggerActiveFall>(3f, f => f.rampFall = new[] { null, ramp });
        Engine.Run(1f);
        Assert.Equal(5f, ramp.transform.position.y);
        RunTo(2.5f);
        Assert.False(ramp.isKinematic);
        // Released in place: the hinge anchor is moved to the ramp's current position, x 20 and y
        // near 5, before it falls.
        Assert.Equal(20f, hinge.connectedAnchor.x);
        Assert.InRange(hinge.connectedAnchor.y, 4.9f, 5f);
        Engine.Run(0.3f);
        Assert.True(ramp.transform.position.y < 4.9f);
    }

    [Fact]
    public void GenerationZonePlacesTheNextSegmentEndToStart()
    {
        Level();
        var segs = new LvlManager_Segment[2];
        Engine.Build(() =>
        {
            for (int i = 0; i < 2; i++)
            {
                var go = new GameObject("Segment");
                // Segments at z 0 and 10; each start pivot sits 1 before its root and each end
                // pivot 9 after it.
                go.transform.position = new Vector3(0f, 0f, i * 10f);
                segs[i] = go.AddComponent<LvlManager_Segment>();
                segs[i].startPivot = Scenes.Child(go, "Start", new Vector3(0f, 0f, -1f)).transform;
                segs[i].endPivot = Scenes.Child(go, "End", new Vector3(0f, 0f, 9f)).transform;
                // The generation zones land at world z 4 and 16, so RunTo(4f) crosses only the
                // first one.
                GameObject zone = Scenes.Child(go, "Generate", new Vector3(0f, 1f, 4f + i * 2f));
                var box = zone.AddComponent<BoxCollider>();
                box.size = new Vector3(8f, 2f, 1f);
                box.isTrigger = true;
                segs[i].generationTrigger = zone.AddComponent<LvlManager_GenerationTrigger>();
            }
            new GameObject("Generator").AddComponent<LvlManager_SegmGenerator>().segments = segs;
        });
        // The generation trigger is linked to the static modules generator during setup.
        Assert.Same(LvlManager_SegmGenerator.modules, segs[0].generationTrigger.generator);
        RunTo(4f);
        LvlManager_Segment[] all = Object.FindObjectsOfType<LvlManager_Segment>();
        Assert.Equal(3, all.Length);
        // A new segment's start pivot is placed on the last end pivot: the last segment's end is
        // at 10 + 9 = 19 and the start pivot sits at −1, so the new root is at 20.
        Assert.Equal(new Vector3(0f, 0f, 20f), all.Except(segs).Single().transform.position);

        // Any collider entering a detect zone adds one too, each after the last piece placed.
        Engine.Build(() =>
        {
            var detect = new GameObject("Detect");
            detect.transform.position = new Vector3(30f, 0f, 0f);
            detect.AddComponent<BoxCollider>().isTrigger = true;
            detect.AddComponent<DetectTrigger>();
        });
        // Two falling balls enter the detect zone one after the other, and each adds a segment
        // after the last one placed: first at 30, then at 40.
        foreach (float height in new[] { 3f, 6f })
        {
            var ball = new GameObject("Ball").AddComponent<Rigidbody>();
            ball.gameObject.AddComponent<SphereCollider>();
            ball.transform.position = new Vector3(30f, height, 0f);
        }
        Engine.Run(1.5f);
        Assert.Equal(new[] { 0f, 10f, 20f, 30f, 40f }, Object.FindObjectsOfType<LvlManager_Segment>().Select(s => s.transform.position.z).OrderBy(z => z));
    }

    [Fact]
    public void ItemBlockBurstsItsItemsThatFlyToTheRunnerAsCoins()
    {
        Level();
        GameObject item = Engine.NewPrefab("Coin");
        item.AddComponent<ItemRotate>();
        ItemBlock_Explosion block = null;
        Engine.Build(() =>
        {
            var go = new GameObject("Block");
            go.transform.position = new Vector3(0f, 1f, 5f);
            block = go.AddComponent<ItemBlock_Explosion>();
            // The block's sphere collider and rigidbody are fetched right after the script is
            // added, so they exist once it is attached.
            go.GetComponent<SphereCollider>().isTrigger = true;
            go.GetComponent<SphereCollider>().radius = 1.5f;
            go.GetComponent<Rigidbody>().isKinematic = true;
            Scenes.Set(block, "itemPrefab", item);
            Scenes.Set(block, "itemsAmount", 4);
        });
        // The block bursts as soon as it is built, which also spawns its big pickup sound.
        Assert.True(block.isExplode);
        Assert.NotNull(GameObject.Find("PlaySound_SFX_GetItemBig"));
        Engine.Step();
        ItemRotate[] spun = Object.FindObjectsOfType<ItemRotate>();
        Assert.Equal(4, spun.Length);
        // Spawned items do not rotate until they are reported visible.
        Assert.False(spun[0].enabled);
        spun[0].SendMessage("OnBecameVisible");
        Engine.Step();
        Assert.NotEqual(Quaternion.identity, spun[0].transform.rotation);

        int coins = 0;
        GM.GetCoin += p => coins++;
        RunTo(4f);
        Engine.Run(0.5f);
        // All four items reach the runner as coins within 0.5 s of it reaching z 4, and none are
        // left afterwards.
        Assert.Equal(4, coins);
        Assert.Empty(Object.FindObjectsOfType<ItemRotate>());
        Assert.True(runner.GetComponent<CharacterEffect>().particleOmnitrix.isPlaying);

        // Continuing resets the block; toggling it off and on then bursts another four items.
        GM.OnContinue();
        Assert.False(block.isExplode);
        block.gameObject.SetActive(false);
        block.gameObject.SetActive(true);
        Engine.Step();
        Assert.Equal(4, Object.FindObjectsOfType<ItemRotate>().Length);
    }

    [Fact]
    public void WeaponFiresPooledBulletsWhileOutAndSheathesAfterTheSlide()
    {
        GameObject bullet = Engine.NewPrefab("Bullet");
        // No gravity, so a bullet keeps flying at the height of the hand it was fired from.
        bullet.AddComponent<Rigidbody>().useGravity = false;
        bullet.AddComponent<SphereCollider>().radius = 0.1f;
        bullet.AddComponent<Bullet>();
        Ctrl_Weapon weapon = null;
        Animator anim = null;
        Engine.Build(() =>
        {
            var hero = new GameObject("Hero");
            anim = hero.AddComponent<Animator>();
            // The animator starts in SlideDown, the state in which the weapon stays out.
            anim.defaultState = "SlideDown";
            weapon = hero.AddComponent<Ctrl_Weapon>();
            weapon.holsterObj = Scenes.Child(hero, "Holster").transform;
            weapon.handPropBone = Scenes.Child(hero, "Hand", Vector3.up).transform;
            weapon.weapon = Scenes.Child(weapon.holsterObj.gameObject, "Gun").transform;
            Scenes.Set(weapon, "weaponCannon", Scenes.Child(weapon.weapon.gameObject, "Cannon").transform);
            Scenes.Set(weapon, "fireEffect", Scenes.Child(hero, "Flash").AddComponent<ParticleSystem>());
            Scenes.Set(weapon, "bulletPrefab", bullet);
            var wall = new GameObject("Wall");
            wall.transform.position = new Vector3(0f, 1f, 3f);
            wall.AddComponent<BoxCollider>().isTrigger = true;
        });
        Engine.Step();
        Assert.Empty(Object.FindObjectsOfType<Bullet>());

        weapon.UnsheatheWeapon();
        // Drawing the weapon moves the gun from the holster to the hand bone.
        Assert.Same(weapon.handPropBone, weapon.weapon.parent);
        Engine.Run(0.25f);
        Bullet first = Object.FindObjectsOfType<Bullet>().Single();
        // The first bullet flies straight ahead at 20 units per second along z, from the hand's
        // height of 1.
        Assert.Equal(20f, first.GetComponent<Rigidbody>().velocity.z, 3);
        Assert.Equal(1f, first.transform.position.y, 3);
        Engine.Run(0.2f);
        // Reaching the wall at z 3 deactivates the bullet and makes it kinematic; the single
        // active bullet found next is a different one.
        Assert.False(first.gameObject.activeSelf);
        Assert.True(first.GetComponent<Rigidbody>().isKinematic);
        Assert.NotSame(first, Object.FindObjectsOfType<Bullet>().Single());

        // Switching to Run ends the slide: within 0.1 s firing stops and the gun returns to the
        // holster.
        anim.Play("Run");
        Engine.Run(0.1f);
        Assert.False(weapon.isWeaponOut || weapon.isFire);
        Assert.Same(weapon.holsterObj, weapon.weapon.parent);
        Engine.Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<Bullet>());

        // A weapon without a muzzle flash fires too.
        Scenes.Set(weapon, "fireEffect", null);
        anim.Play("SlideDown");
        weapon.UnsheatheWeapon();
        Engine.Run(0.25f);
        Assert.Single(Object.FindObjectsOfType<Bullet>());
    }
}
