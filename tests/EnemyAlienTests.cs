/*
 * Builds a level through the scene and asset registries, plays it until play can start, then
 * drives it with placed trigger zones, swipes and timed frames, checking positions, velocities,
 * tags, Animator AnimState codes and audio. Level and AlienLevel come first in every test: Level
 * clears the static alien flags and UserInfo data, and AlienLevel also registers a generated alien
 * prefab. DogAt, Zone, Breakable and AirSlam set up a situation and leave the next frames to the
 * game. Static GM delegates such as PlayerLose and ChangePlayer are invoked directly to start a
 * loss or a swap, and handlers are added with += to count calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The chasing dog, its catch collider and marker, the aliens and the swap back to the runner.</summary>
public class EnemyAlienTests : GameTest
{
    /// <summary>
    /// Loads the example level (index 4) or a copy at a later build index with its dog renamed,
    /// as the alien when a prefab is given, and plays until StartGame.
    /// </summary>
    static GM Level(int index = 4, string dog = "Dog", GameObject alien = null, UIMain.AlienTypeLevel kind = UIMain.AlienTypeLevel.SinAlien)
    {
        // Filler scenes take the build indices from 7 up to index - 1, so the copy registered next
        // comes after them. For index 9 this adds Filler7 and Filler8. For the default 4 or for 7
        // the loop adds nothing.
        Scenes.RegisterAll();
        for (int i = 7; i < index; i++)
            Engine.RegisterScene("Filler" + i, () => { });
        // The copy builds the same level and only renames the object called "Dog", for example to
        // "Lizard" for the marker test.
        Engine.RegisterScene("Level", () => { Scenes.BuildLevel(); GameObject.Find("Dog").name = dog; });
        // These are statics, so values left by an earlier test would carry over unless cleared
        // here.
        AlienTransformation.Transformed = false;
        AlienTransformation.Attacking = false;
        // The level list is replaced by one entry with the chosen alien kind and StartWithAlien
        // set, and StarsFromUI is true only when a prefab is passed.
        UserInfo.StarsFromUI = alien != null;
        UserInfo.levels = new[] { new UIMain.Level { SceneName = "Level1_City", LevelAlien = kind, StartWithAlien = true } };
        // The asset key matches AlienPrefab's object name, e.g. "Aliens/Cannonbolt", because both
        // come from kind.ToString().
        if (alien != null)
            Engine.RegisterAsset("Aliens/" + kind, alien);
        Application.LoadLevel(index);
        // Waits at most 200 frames for GM.canPause and then steps once more; if the flag never
        // turns true, the test carries on after 200 frames anyway.
        for (int i = 0; i < 200 && !GM.canPause; i++)
            Engine.Step();
        Engine.Step();
        return GM.instance;
    }

    /// <summary>A frame holding exactly one physics step.</summary>
    static void Fixed() { Engine.Step(0.02f); }

    /// <summary>Puts the dog this far behind (and below) the runner; a frame of one fixed step follows.</summary>
    static void DogAt(GM gm, float gap, float below = 0f)
    {
        // The gap is taken along z and the drop along y from the runner's position, so DogAt(gm,
        // 1.7f) puts the dog 1.7 behind at the same height.
        gm.dogEnemy.rigid.position = gm.playerController.transform.position - new Vector3(0f, below, gap);
        Fixed();
    }

    /// <summary>A trigger zone with that tag, as the level designer places them.</summary>
    static GameObject Zone(string tag, Vector3 position)
    {
        // The object initializer sets the tag, and the name is the same string.
        var zone = new GameObject(tag) { tag = tag };
        zone.transform.position = position;
        var box = zone.AddComponent<BoxCollider>();
        // The zone is 8 wide, 2 high and 1 deep, and as a trigger it reports entry without
        // blocking.
        box.size = new Vector3(8f, 2f, 1f);
        box.isTrigger = true;
        return zone;
    }

    /// <summary>
    /// Reads the Animator's "AnimState" integer; the tests compare it with codes such as 0, 11, 12,
    /// 16, 20, 21, 23, 30 and 40.
    /// </summary>
    static int AnimState(Component c) { return c.GetComponent<Animator>().GetInteger("AnimState"); }

    // ---- the dog ----

    [Fact]
    public void DogChasesAtTheLevelSpeedKeepsTheGapAndKillsTheRunnerItReaches()
    {
        GM gm = Level();
        EnemyDog dog = gm.dogEnemy;
        int lost = 0;
        GM.PlayerLose += () => lost++;
        // In the example level the dog starts 15 behind the runner along z, chasing at 3.5.
        Assert.Equal(15f, gm.playerController.transform.position.z - dog.transform.position.z, 1);
        Assert.Equal(3.5f, dog.fixedSpeed, 3);
        Engine.Run(2f);
        Assert.Equal(15f, dog.dist, 1);
        Assert.Equal(3.5f, dog.rigid.velocity.z, 1);

        // A gap of 1.7 gives the kill state (code 23) with the catch collider off, whereas 0.9 in
        // the catch test gives catchBen. The loss comes late: none at 0.3 s while time is slowed,
        // one by 2.8 s.
        DogAt(gm, 1.7f);
        Assert.Equal(EnemyDog.EnemyState.kill, dog.DogState);
        Assert.Equal(23, AnimState(dog));
        Assert.False(dog.killCollider.enabled);
        Engine.Run(0.3f);
        Assert.True(Time.timeScale < 1f);
        Assert.Equal(0, lost);
        Engine.Run(2.5f);
        Assert.Equal(1, lost);
        Assert.True(gm.playerController.isDefeated);
    }

    /// <summary>
    /// Index 9 gives 3.8 and index 13 gives 3.65, each through the filler scenes Level adds.
    /// </summary>
    [Theory]
    [InlineData(9, 3.8f)]
    [InlineData(13, 3.65f)]
    public void DogSpeedComesFromTheLevelIndexOrTheInspector(int index, float speed)
    {
        Assert.Equal(speed, Level(index).dogEnemy.fixedSpeed, 3);
    }

    [Theory]
    [InlineData("mtLowJump", false)]
    [InlineData("mtMediumJump", true)]
    public void DogJumpsAtJumpZonesWindingUpForTheBigOnes(string tag, bool windUp)
    {
        EnemyDog dog = Level().dogEnemy;
        // The zone is 1.5 ahead and 1 up on layer 8, and the dog gets up to 60 frames to reach
        // onJump.
        Zone(tag, dog.transform.position + new Vector3(0f, 1f, 1.5f)).layer = 8;
        for (int i = 0; i < 60 && dog.DogState != EnemyDog.EnemyState.onJump; i++)
            Engine.Step();
        // Only the medium jump crouches first (code 20, forward speed 0) and needs 0.32 s more
        // before the jump code 21.
        if (windUp)
        {
            Assert.Equal(20, AnimState(dog));
            Assert.Equal(0f, dog.rigid.velocity.z, 1);
            Engine.Run(0.32f);
        }
        Assert.Equal(21, AnimState(dog));
        Assert.True(dog.rigid.velocity.y > 5f);

        // One jump per zone, though the dog's kill collider enters it too: no second crouch or push.
        float peak = 0f;
        // For 90 frames the dog must never crouch again, and its highest y must stay between 1 and
        // 3.
        for (int i = 0; i < 90; i++)
        {
            Engine.Step();
            Assert.NotEqual(20, AnimState(dog));
            peak = Math.Max(peak, dog.transform.position.y);
        }
        Assert.InRange(peak, 1f, 3f);
    }

    [Fact]
    public void DogRespawnsBehindWhenTheRunnerIsFarAbove()
    {
        GM gm = Level();
        // After 15.2 behind and 7 below, one fixed step must bring the dog level with the runner
        // and at least 15 behind.
        DogAt(gm, 15.2f, 7f);
        Vector3 dog = gm.dogEnemy.transform.position, runner = gm.playerController.transform.position;
        Assert.Equal(runner.y, dog.y, 1);
        Assert.True(runner.z - dog.z >= 15f);
    }

    [Fact]
    public void StopZoneSlowsTheDogToAStopAndItFallsBack()
    {
        GM gm = Level();
        EnemyDog dog = gm.dogEnemy;
        // Trigger_StopDog's toStopTime is 1: at 0.5 s the dog is slowing, and by 1.4 s it has
        // stopped and fallen past the starting 15.
        Zone("Untagged", dog.transform.position + new Vector3(0f, 1f, 1.5f)).AddComponent<Trigger_StopDog>().toStopTime = 1f;
        Engine.Run(0.5f);
        Assert.Equal(EnemyDog.EnemyState.slowDown, dog.DogState);
        Engine.Run(0.9f);
        Assert.Equal(0f, dog.fixedSpeed);
        Assert.Equal(0f, dog.rigid.velocity.z, 2);
        Assert.True(dog.dist > 15.5f);
    }

    [Fact]
    public void ResetRespawnsTheDogCancelsAPendingKillAndRevivesIt()
    {
        GM gm = Level();
        EnemyDog dog = gm.dogEnemy;
        int lost = 0;
        GM.PlayerLose += () => lost++;
        DogAt(gm, 1.7f);
        // Reset at z 5 puts the dog at z -10, the usual 15 behind, in the running state with the
        // catch collider still off.
        gm.ResetCharacters(new Vector3(0f, 0f, 5f), 0f);
        Assert.Equal(new Vector3(0f, 0f, -10f), dog.transform.position);
        Assert.Equal(EnemyDog.EnemyState.running, dog.DogState);
        Assert.False(dog.killCollider.enabled);
        // Normal time is restored here, so 0.6 s is long enough for the collider to return and for
        // a cancelled kill to have fired if it had not been cancelled.
        gm.slowMotion.RestartTimeScale();
        Engine.Run(0.6f);
        Assert.Equal(0, lost);
        Assert.True(dog.killCollider.enabled);
        Assert.False(dog.passes || dog.deadPlayer);
    }

    [Theory]
    [InlineData(1.7f)]
    [InlineData(0.9f)]
    public void ALossWithoutAHandlerReloadsTheLevel(float gap)
    {
        GM gm = Level();
        // With no loss handler, both the kill gap 1.7 and the catch gap 0.9 must switch to
        // CleanMemoryScene within 300 frames.
        GM.PlayerLose = null;
        DogAt(gm, gap);
        for (int i = 0; i < 300 && Application.loadedLevelName == "Level1_City"; i++)
            Engine.Step();
        Assert.Equal("CleanMemoryScene", Application.loadedLevelName);
    }

    // ---- the catch collider ----

    [Fact]
    public void ChestInTheKillColliderStartsTheCatchAndSlideZonesPlayTheDogsSlide()
    {
        GM gm = Level();
        EnemyDog dog = gm.dogEnemy;
        // A slide zone 2 ahead plays code 40 by 0.2 s and returns to 0 by 0.6 s.
        Zone("mtSlideDog", dog.transform.position + new Vector3(0f, 1f, 2f));
        Engine.Run(0.2f);
        Assert.Equal(40, AnimState(dog));
        Engine.Run(0.4f);
        Assert.Equal(0, AnimState(dog));

        // A gap of 0.9 is close enough for the catch (state catchBen, code 30), and the runner is
        // defeated within 0.5 s.
        DogAt(gm, 0.9f);
        Assert.Equal(EnemyDog.EnemyState.catchBen, dog.DogState);
        Assert.Equal(30, AnimState(dog));
        Engine.Run(0.5f);
        Assert.True(gm.playerController.isDefeated);
    }

    // ---- the enemy marker ----

    static readonly Color Near = new Color(1f, 0f, 0f), Far = new Color(0f, 1f, 0f);

    /// <summary>The example HUD's enemy marker: its icon (in a frame image) and its alert sound.</summary>
    static void Marker(GM gm, out Image icon, out AudioSource alert)
    {
        // The marker is the HUD child "Distancer". Its icon Image is at "Frame/Icon", and the
        // alert AudioSource is on the marker itself.
        Transform marker = gm.uiGameplay.hud.transform.Find("Distancer");
        icon = marker.Find("Frame/Icon").GetComponent<Image>();
        alert = marker.GetComponent<AudioSource>();
    }

    /// <summary>
    /// The frame is the icon's parent, and its sprite name tells which enemy is chasing.
    /// </summary>
    static Image Frame(Image icon) { return icon.transform.parent.GetComponent<Image>(); }

    [Fact]
    public void MarkerColoursByDistanceAndAlertsWithTheMusicFadedWhileTheDogIsClose()
    {
        GM gm = Level();
        Marker(gm, out Image icon, out AudioSource alert);
        // Silent through the comic and the start, while the dog has measured no distance yet.
        Assert.False(alert.isPlaying);
        Assert.Equal("Dog", Frame(icon).sprite.name);
        Assert.True(icon.enabled);
        Assert.Equal(Far, icon.color);

        // At a gap of 3, after 1.1 s the icon and frame are hidden, the colour is Near, the alert
        // plays at full volume and the loop music is at 0.
        DogAt(gm, 3f);
        Engine.Run(1.1f);
        Assert.False(icon.enabled || Frame(icon).enabled);
        Assert.Equal(Near, icon.color);
        Assert.True(alert.isPlaying);
        Assert.Equal(1f, alert.volume, 2);
        Assert.Equal(0f, gm.LoopMusic.volume, 2);

        // At a gap of 10 the icon shows again. The music stays at 0 for 1.8 s and is back to 1 by
        // 2.5 s, while the alert has faded below 0.9.
        DogAt(gm, 10f);
        Engine.Run(1.8f);
        Assert.True(icon.enabled);
        Assert.Equal(0f, gm.LoopMusic.volume, 2);
        Engine.Run(0.7f);
        Assert.Equal(1f, gm.LoopMusic.volume, 2);
        Assert.True(alert.volume < 0.9f);

        // Back in range during the fade-out: the old fade neither lowers nor stops the new alert.
        DogAt(gm, 3f);
        Engine.Run(2.2f);
        Assert.True(alert.isPlaying);
        Assert.Equal(1f, alert.volume, 2);
    }

    [Fact]
    public void MarkerShowsTheLizardIconAndGoesSilentOnALoss()
    {
        // Index 7 adds no filler, and the dog is renamed Lizard, which the frame sprite follows.
        GM gm = Level(7, "Lizard");
        Marker(gm, out Image icon, out AudioSource alert);
        Assert.Equal("Lizard", Frame(icon).sprite.name);
        DogAt(gm, 3f);
        Engine.Run(0.2f);
        Assert.True(alert.isPlaying);
        // Calling the delegate directly starts a loss, and by 3.1 s the alert is stopped at volume
        // 0.
        GM.PlayerLose();
        Engine.Run(3.1f);
        Assert.False(alert.isPlaying);
        Assert.Equal(0f, alert.volume, 2);

        // A marker without an alert sound lets the loss handlers after it run.
        Scenes.Set(UnityEngine.Object.FindObjectOfType<Distancer>(), "audioAlert", null);
        int lost = 0;
        GM.PlayerLose += () => lost++;
        GM.PlayerLose();
        Assert.Equal(1, lost);
    }

    // ---- the aliens ----

    static readonly AudioClip Step = new AudioClip { name = "Step", length = 0.2f };

    /// <summary>
    /// An alien prefab as Resources holds it: body, sphere, animator, controls, camera properties and,
    /// unless bare, its form's script wired to its parts (destructor triggers off, effects, sounds).
    /// </summary>
    static GameObject AlienPrefab(UIMain.AlienTypeLevel kind, bool bare = false)
    {
        // The prefab is named from kind so that Level's "Aliens/" + kind key finds it, and the
        // "Player" tag marks it as the controlled character.
        GameObject a = Engine.NewPrefab(kind.ToString());
        a.tag = "Player";
        a.AddComponent<Rigidbody>();
        a.AddComponent<SphereCollider>().center = new Vector3(0f, 0.5f, 0f);
        a.AddComponent<Animator>();
        a.AddComponent<AlienTransformation>().beastJumpForce = 8f;
        a.AddComponent<PlayerBase>();
        CamFollowProperties cam = a.AddComponent<CamFollowProperties>();
        cam.target = a.transform;
        // The camera shake curve falls linearly from 1 to 0.
        cam.shakeCurve = Scenes.Linear(1f, 0f);
        // Bare prefabs have no form script; the movement, reset and swap tests use them.
        if (bare)
            return a;
        MonoBehaviour form;
        // Cannonbolt gets CannonballTrail with ball, trail, model, sparks, roll and trail parts.
        // Any other kind gets ApeDestructor with two 0.3 s effects and the footstep clip.
        if (kind == UIMain.AlienTypeLevel.Cannonbolt)
        {
            var ball = a.AddComponent<CannonballTrail>();
            ball.animBall = Scenes.Child(a, "Ball").AddComponent<Animator>();
            Scenes.Set(ball, "BallTrail", Scenes.Child(a, "BallTrail"));
            // The trail starts inactive, and the rolling test expects OnCannonballTransform to
            // switch it on.
            ball.transform.Find("BallTrail").gameObject.SetActive(false);
            Scenes.Set(ball, "cannonballRender", Scenes.Child(a, "Model").AddComponent<SkinnedMeshRenderer>());
            Scenes.Set(ball, "prcleGroundSparks", Scenes.Child(a, "Sparks").AddComponent<ParticleSystem>());
            Scenes.Set(ball, "audioRoll", Scenes.Child(a, "Roll").AddComponent<AudioSource>());
            Scenes.Set(ball, "trailSpeed", Scenes.Child(a, "Trail").AddComponent<TrailRenderer>());
            form = ball;
        }
        else
        {
            form = a.AddComponent<ApeDestructor>();
            foreach (string effect in new[] { "smashEffect", "dashEffect" })
            {
                GameObject fx = Scenes.Child(a, effect);
                fx.AddComponent<Animator>();
                Scenes.Set(form, effect, fx.AddComponent<Fx_AnimEffect>());
                fx.GetComponent<Fx_AnimEffect>().duration = 0.3f;
            }
            Scenes.Set(form, "audioFootStep", Step);
        }
        // Both forms get disabled dash and smash trigger boxes, and the tests read them through
        // Part to see when an attack is active.
        foreach (string part in new[] { "heavyDestructorSmash", "heavyDestructorDash" })
        {
            var box = Scenes.Child(a, part).AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.enabled = false;
            Scenes.Set(form, part, box);
        }
        // ApeDestructor's StepEvent plays the footstep clip as a one-shot on this source.
        Scenes.Set(form, "audioFx", Scenes.Child(a, "Fx").AddComponent<AudioSource>());
        return a;
    }

    static GM AlienLevel(UIMain.AlienTypeLevel kind, bool bare = false)
    {
        return Level(alien: AlienPrefab(kind, bare), kind: kind);
    }

    static Collider Part(AlienTransformation alien, string name) { return alien.transform.Find(name).GetComponent<Collider>(); }

    /// <summary>A breakable obstacle ahead of the alien: a box, its mesh and inactive debris particles.</summary>
    static GameObject Breakable(AlienTransformation alien)
    {
        // The obstacle is 2 ahead and 0.5 up. AssertBroken expects its collider and renderer off
        // and its debris active, playing and visible.
        GameObject rock = Zone("BreakableObject", alien.transform.position + new Vector3(0f, 0.5f, 2f));
        rock.AddComponent<MeshRenderer>();
        rock.AddComponent<BreakeableObject>();
        GameObject debris = Scenes.Child(rock, "Debris");
        debris.AddComponent<ParticleSystem>();
        debris.AddComponent<MeshRenderer>();
        debris.SetActive(false);
        return rock;
    }

    static void AssertBroken(GameObject rock)
    {
        Assert.False(rock.GetComponent<Collider>().enabled || rock.GetComponent<Renderer>().enabled);
        GameObject debris = rock.transform.Find("Debris").gameObject;
        Assert.True(debris.activeSelf && debris.GetComponent<ParticleSystem>().isPlaying && debris.GetComponent<Renderer>().enabled);
    }

    /// <summary>Jumps, slams down from the air and plays until the landing; returns the camera's rise then.</summary>
    static float AirSlam(GM gm, Func<bool> landed)
    {
        // Swipes up, waits 0.2 s and swipes down in the air, and the alien is then tagged
        // PlayerPower. Each loop pass records the camera height before a step, so the result is
        // the rise over the last step. If landed() is already true, y stays 0 and the camera's
        // full height is returned.
        Swipe(30f, false);
        Engine.Run(0.2f);
        Swipe(-30f, false);
        Assert.Equal("PlayerPower", gm.Alien.tag);
        Transform cam = gm.cameraPivot.transform;
        float y = 0f;
        for (int i = 0; i < 30 && !landed(); i++)
        {
            y = cam.position.y;
            Engine.Step();
        }
        return cam.position.y - y;
    }

    [Fact]
    public void AlienJumpsSlamsAndRunsOnTheGroundAndItsControlsFollowLossAndContinue()
    {
        // A bare Cannonbolt runs at z speed 5. A swipe up jumps (code 20, y speed above 7), and a
        // swipe down in the air drives it down faster than 20.
        AlienTransformation alien = AlienLevel(UIMain.AlienTypeLevel.Cannonbolt, true).Alien;
        int jumps = 0, downs = 0;
        alien.OnJump += () => jumps++;
        alien.OnSwipDown += () => downs++;
        Engine.Run(0.2f);
        Assert.Equal(5f, alien.myRigid.velocity.z, 1);

        Swipe(30f, false);
        Fixed();
        Assert.Equal(1, jumps);
        Assert.Equal(20, AnimState(alien));
        Assert.True(alien.myRigid.velocity.y > 7f);
        Engine.Run(0.2f);
        Swipe(-30f, false);
        Fixed();
        Assert.True(alien.myRigid.velocity.y < -20f);
        Engine.Run(0.3f);
        Assert.Equal(0, AnimState(alien));
        Assert.Equal(5f, alien.myRigid.velocity.z, 1);
        // A swipe down on the ground still counts as a down swipe (two in all) but leaves the y
        // speed at 0.
        Swipe(-30f, false);
        Fixed();
        Assert.Equal(2, downs);
        Assert.Equal(0f, alien.myRigid.velocity.y, 1);

        // After a loss the jump is ignored, and after OnContinue the next swipe counts again.
        GM.PlayerLose();
        Swipe(30f, false);
        Fixed();
        GM.OnContinue();
        Assert.Equal(1, jumps);
        Swipe(30f, false);
        Fixed();
        Assert.Equal(2, jumps);
    }

    [Fact]
    public void AlienResetHoldsItAtTheRespawnPointOrTheLevelStart()
    {
        GM gm = AlienLevel(UIMain.AlienTypeLevel.Cannonbolt, true);
        Transform alien = gm.Alien.transform;
        // After reset at z 20 the alien is held there for 0.4 s and has moved past 20.5 by 0.7 s.
        // A reset at Vector3.zero uses StartLevelPoint instead, z 3.
        gm.ResetCharacters(new Vector3(0f, 0f, 20f), 0f);
        Engine.Run(0.4f);
        Assert.Equal(20f, alien.position.z, 2);
        Engine.Run(0.3f);
        Assert.True(alien.position.z > 20.5f);
        gm.StartLevelPoint.position = new Vector3(0f, 0f, 3f);
        gm.ResetCharacters(Vector3.zero, 0f);
        Assert.Equal(3f, alien.position.z, 2);
    }

    [Fact]
    public void RollingAlienRollsDashesRebondsBreaksAndDetransforms()
    {
        GM gm = AlienLevel(UIMain.AlienTypeLevel.Cannonbolt);
        AlienTransformation alien = gm.Alien;
        // With the rolling form a swipe up does not play code 20. About 1.9 s later, plus at most
        // 12 frames, Attacking turns on with code 11.
        Swipe(30f, false);
        Fixed();
        Assert.NotEqual(20, AnimState(alien));
        Engine.Run(1.9f);
        for (int i = 0; i < 12 && !AlienTransformation.Attacking; i++)
            Engine.Step();
        Assert.Equal(11, AnimState(alien));
        // The message is sent directly to run OnCannonballTransform, which shows the trail and
        // hides the model.
        alien.SendMessage("OnCannonballTransform");
        Assert.True(alien.transform.Find("BallTrail").gameObject.activeSelf);
        Assert.False(alien.transform.Find("Model").GetComponent<Renderer>().enabled);

        Swipe(-30f, false);
        Fixed();
        // The dash passes a z speed of 50 with the dash box on, and 0.2 s later the speed is back
        // to 10.
        Assert.True(alien.myRigid.velocity.z > 50f && Part(alien, "heavyDestructorDash").enabled);
        Engine.Run(0.2f);
        Assert.Equal(10f, alien.myRigid.velocity.z, 1);
        GameObject rock = Breakable(alien);
        Engine.Run(0.3f);
        AssertBroken(rock);

        // Here the landing is the rebound (y speed above 5). The camera rises over 0.15, the z
        // speed is 6, the smash box is on, and the tag is Player again 0.25 s later.
        Assert.True(AirSlam(gm, () => alien.myRigid.velocity.y > 5f) > 0.15f);
        Assert.Equal(6f, alien.myRigid.velocity.z, 1);
        Assert.True(Part(alien, "heavyDestructorSmash").enabled);
        Engine.Run(0.25f);
        Assert.Equal("Player", alien.tag);

        int changes = 0;
        GM.ChangePlayer += () => changes++;
        // An Untransform zone ahead nulls the controls within 0.8 s, plays Cblt_Run with the model
        // shown, and raises ChangePlayer once by 2.8 s.
        Zone("Untransform", alien.transform.position + new Vector3(0f, 0.5f, 2f));
        Engine.Run(0.8f);
        Assert.True(alien.NullControls);
        Assert.Equal("Cblt_Run", alien.myAnim.currentStateName);
        Assert.True(alien.transform.Find("Model").GetComponent<Renderer>().enabled);
        Engine.Run(2f);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void ApeAlienDashesSmashesOnLandingBreaksStepsAndDetransforms()
    {
        GM gm = AlienLevel(UIMain.AlienTypeLevel.ShockSquatch);
        AlienTransformation alien = gm.Alien;
        ApeDestructor ape = alien.GetComponent<ApeDestructor>();
        // A ground swipe down tags PlayerPower with code 12 at once, and after a fixed step the
        // alien dashes at 15 with the dash box on.
        Swipe(-30f, false);
        Assert.Equal("PlayerPower", alien.tag);
        Assert.Equal(12, AnimState(alien));
        Fixed();
        Assert.Equal(15f, alien.myRigid.velocity.z, 1);
        Assert.True(Part(alien, "heavyDestructorDash").enabled);
        // Half a second later the dash is over: the tag is Player, the speed is 5 and the dash box
        // is off.
        Swipe(-30f, false);
        Engine.Run(0.5f);
        Assert.Equal("Player", alien.tag);
        Assert.Equal(5f, alien.myRigid.velocity.z, 1);
        Assert.False(Part(alien, "heavyDestructorDash").enabled);

        GameObject rock = Breakable(alien);
        Engine.Run(0.5f);
        AssertBroken(rock);

        // Landing shows as code 16. The camera rise is over 0.2, and the smash effect and box are
        // on, the box going off within 0.35 s.
        Assert.True(AirSlam(gm, () => AnimState(alien) == 16) > 0.2f);
        Assert.True(alien.transform.Find("smashEffect").GetComponent<Fx_AnimEffect>().isPlaying);
        Assert.True(Part(alien, "heavyDestructorSmash").enabled);
        Engine.Run(0.35f);
        Assert.False(Part(alien, "heavyDestructorSmash").enabled);
        Assert.Equal("Player", alien.tag);

        ape.StepEvent();
        // The one-shot is compared by reference with the shared Step clip.
        Assert.Same(Step, alien.transform.Find("Fx").GetComponent<AudioSource>().lastOneShot);

        int changes = 0;
        GM.ChangePlayer += () => changes++;
        // Controls are null by 1.5 s with no ChangePlayer yet, which fires once by 1.9 s.
        Zone("Untransform", alien.transform.position + new Vector3(0f, 0.5f, 2f));
        Engine.Run(1.5f);
        Assert.True(alien.NullControls);
        Assert.Equal(0, changes);
        Engine.Run(0.4f);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void BackToTheRunnerBehindTheShineWhereTheAlienWas()
    {
        GM gm = AlienLevel(UIMain.AlienTypeLevel.ShockSquatch, true);
        Transform alien = gm.Alien.transform, runner = gm.playerController.transform;
        AlienCameraFollow alienCamera = null;
        // The alien camera starts at z -6 following the alien and must have moved forward past
        // -5.9 after 0.5 s.
        Engine.Build(() =>
        {
            alienCamera = new GameObject("AlienCamera").AddComponent<AlienCameraFollow>();
            alienCamera.transform.position = new Vector3(0f, 3f, -6f);
            alienCamera.target = alien;
        });
        Engine.Run(0.5f);
        Assert.True(alienCamera.transform.position.z > -5.9f);
        Transform shine = GameObject.Find("ShineTransform(Clone)").transform;
        Vector3 where = alien.position;

        // At 0.05 s the shine is mid-scale, the runner is still inactive and the alien camera is
        // destroyed, which == null detects for a Unity object.
        GM.ChangePlayer();
        Engine.Run(0.05f);
        Assert.InRange(shine.localScale.x, 0.1f, 0.9f);
        Assert.False(runner.gameObject.activeSelf);
        Assert.True(alienCamera == null);
        // By 0.15 s the alien is gone, and the runner, dog and dog script are active, with the
        // runner at the alien's z rounded to whole units and followed by the camera pivot.
        Engine.Run(0.1f);
        Assert.False(alien.gameObject.activeSelf);
        Assert.True(runner.gameObject.activeSelf && gm.dogEnemy.gameObject.activeSelf && gm.dogEnemy.enabled);
        Assert.Equal(where.z, runner.position.z, 0);
        Assert.Same(runner, gm.cameraPivot.target);
        // By 0.55 s the shine has shrunk to zero, the dog is 15 behind, the alien flag is cleared,
        // and the loop music plays with the alien music silent.
        Engine.Run(0.4f);
        Assert.Equal(Vector3.zero, shine.localScale);
        Assert.Equal(15f, runner.position.z - gm.dogEnemy.transform.position.z, 0);
        Assert.False(AlienTransformation.Transformed);
        Assert.True(gm.LoopMusic.isPlaying);
        Assert.Equal(0f, gm.alienLoopMusic.volume, 2);
    }
}
