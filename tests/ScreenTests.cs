/*
 * Plays the game's scenes through Engine in 1/60 s frames: the intro movie, logo and legal terms,
 * scene loading, a level's start with its comic, starting as an alien, pause, losing and
 * continuing, video ads, analytics calls, and the final comic with credits. Levels are tested as
 * Level9_Test, which Register builds with Scenes.BuildLevel plus an optional setup run on the new
 * scene's GM. Passing a UIMain.Level makes it the only menu level and marks the game as started
 * from the menu. Helpers wait on conditions, tap and press buttons, and Lose steers the dog onto
 * the runner until the continue popup is usable. Tests read shared statics such as GM.instance,
 * GM.canPause, GM.inPause, UserInfo and PlayerPrefs directly.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Scenes and screens: intro, logo and terms, loading, level start, pause, continue, ads, credits.</summary>
public class ScreenTests : GameTest
{
    /// <summary>
    /// Frame length the helpers pass to Engine.Step.
    /// </summary>
    const float F = 1f / 60f;
    /// <summary>A level of the example's kind, registered after the build list under its own name.</summary>
    const string Lvl = "Level9_Test";

    /// <summary>
    /// Name of the scene loaded last, checked after loads and waits.
    /// </summary>
    static string Scene { get { return Application.loadedLevelName; } }

    /// <summary>
    /// Returns the result for the caller to assert. A longer frame covers long waits in fewer
    /// steps, as the credits test does with 1/3 s frames.
    /// </summary>
    static bool Until(System.Func<bool> done, float seconds, float frame = F)
    {
        for (float t = 0f; t < seconds && !done(); t += frame) Engine.Step(frame);
        return done();
    }

    /// <summary>
    /// Press and release at one point over two frames, with no movement between them, so it is a
    /// tap and not a swipe.
    /// </summary>
    static void Tap()
    {
        Engine.SetMouse(new Vector3(200f, 300f, 0f), true);
        Engine.Step(F);
        Engine.SetMouse(new Vector3(200f, 300f, 0f), false);
        Engine.Step(F);
    }

    /// <summary>
    /// Throws a NullReferenceException if the child path does not exist, since Transform.Find then
    /// returns null.
    /// </summary>
    static bool On(Transform root, string child) { return root.Find(child).gameObject.activeSelf; }

    /// <summary>
    /// Invokes onClick directly on the first active object with that name, without going through
    /// the event system or the button's interactable state.
    /// </summary>
    static void Press(string button) { GameObject.Find(button).GetComponent<Button>().onClick.Invoke(); }

    /// <summary>Registers the build list and the test level; menu set means started from the menu.</summary>
    static void Register(UIMain.Level menu = null, System.Action<GM> setup = null)
    {
        AlienTransformation.Transformed = false;
        // StarsFromUI records whether the level was entered from the menu. The menu level is
        // pointed at this scene and becomes the only entry of UserInfo.levels, where the tests
        // supply a level's comic, music and alien.
        UserInfo.StarsFromUI = menu != null;
        if (menu != null) { menu.SceneName = Lvl; UserInfo.levels = new[] { menu }; }
        Scenes.RegisterAll();
        // The scene is rebuilt on every load, and setup runs on that build's GM, so it also
        // applies when the level restarts.
        Engine.RegisterScene(Lvl, () =>
        {
            Scenes.BuildLevel();
            if (setup != null) setup(Object.FindObjectOfType<GM>());
        });
    }

    static GM Level(UIMain.Level menu = null, System.Action<GM> setup = null)
    {
        Register(menu, setup);
        // LoadLevel returns with the scene built, so GM.instance is already the new level's GM.
        Application.LoadLevel(Lvl);
        return GM.instance;
    }

    static GM Started()
    {
        GM gm = Level();
        // canPause is what these tests take as the game having started; 2 s covers the start
        // comic.
        Assert.True(Until(() => GM.canPause, 2f));
        return gm;
    }

    /// <summary>The dog catches the runner; waits until the continue popup's Continue button can be pressed.</summary>
    static Button Lose(GM gm)
    {
        // After one frame, waits until the dog no longer passes, then puts the dog's Rigidbody 1.7
        // behind the runner so it catches it. Continue counts as ready once the button is enabled
        // and fully opaque.
        Engine.Step(F);
        Assert.True(Until(() => !gm.dogEnemy.passes, 2f));
        gm.dogEnemy.rigid.position = gm.playerController.transform.position - new Vector3(0f, 0f, 1.7f);
        Assert.True(Until(() => gm.uiGameplay.continuePopUp.gameObject.activeSelf, 5f));
        Button cont = gm.uiGameplay.continuePopUp.GetComponentInChildren<Button>();
        Assert.True(Until(() => cont.enabled && cont.GetComponent<Image>().color.a >= 1f, 3f));
        return cont;
    }

    // ---- 1. Intro movie ----

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void IntroPlaysTheMovieThenLoadsTheLogoSceneAfterTheWaitOrATap(bool tap)
    {
        Scenes.RegisterAll();
        Application.LoadLevel("IntroScene");
        // With a tap, MaxWait is raised to 30 s so only the tap can leave the intro; after 1 s it
        // is still showing.
        if (tap) Scenes.Set(Object.FindObjectOfType<IntroVideo>(), "MaxWait", 30f);
        Engine.Step(F);
        // The movie is asked for through Handheld on the first frame.
        Assert.Equal("CnLogoMov.mov", Handheld.lastMovie);
        if (tap)
        {
            Engine.Run(1f);
            Assert.Equal("IntroScene", Scene);
            Tap();
        }
        else Engine.Run(0.25f);
        Assert.Equal("CompanyScene", Scene);
    }

    // ---- 2. Logo and legal terms ----

    [Fact]
    public void FirstRunShowsTheTermsAndAcceptingLoadsTheMenuAfterTheFade()
    {
        Scenes.RegisterAll();
        Application.LoadLevel("CompanyScene");
        Image logo = GameObject.Find("Logo").GetComponent<Image>();
        Engine.Step(F);
        // The logo fades from alpha 0 to 1 within 1.2 s. The legal popup is then at full scale and
        // a CompanyScene:LegalTerms design event has been sent.
        Assert.Equal(0f, logo.color.a);
        Engine.Run(1.2f);
        Assert.Equal(1f, logo.color.a);
        Assert.Equal(Vector3.one, GameObject.Find("PopUpLegal").transform.localScale);
        Assert.Contains(GameAnalytics.designEvents, e => e.eventName == "CompanyScene:LegalTerms");
        // A tap does not leave the scene while the terms are open.
        Tap();
        Assert.Equal("CompanyScene", Scene);

        // Accepting saves AcceptedTerms = 1. The menu loads between 2.3 and 2.7 s later, after the
        // logo has faded back to 0.
        GameObject.Find("Accept").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, PlayerPrefs.GetInt("AcceptedTerms"));
        Engine.Run(2.3f);
        Assert.Equal("CompanyScene", Scene);
        Engine.Run(0.4f);
        Assert.Equal(0f, logo.color.a);
        Assert.Equal("MainScene", Scene);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LaterRunsGoOnByThemselvesOrAtATap(bool tap)
    {
        // With the terms already accepted no popup appears. The scene moves on by itself between
        // 3.2 and 3.7 s, or at a tap after 0.3 s.
        PlayerPrefs.SetInt("AcceptedTerms", 1);
        Scenes.RegisterAll();
        Application.LoadLevel("CompanyScene");
        Engine.Run(tap ? 0.3f : 3.2f);
        Assert.Equal("CompanyScene", Scene);
        Assert.Null(GameObject.Find("PopUpLegal"));
        if (tap) Tap();
        else Engine.Run(0.5f);
        Assert.Equal("MainScene", Scene);
    }

    [Theory]
    [InlineData(true, "http://www.publisher.example/legal/priv_tou.html#textBox_priv_a")]
    [InlineData(false, "file:///android_asset/PrivacyPolicy.html")]
    public void PrivacyLinkOpensTheOnlinePageOnlyWhenConnected(bool online, string url)
    {
        // Setting WWW_ROOT to a folder holding the page counts as being online. Without it, the
        // same button opens the copy bundled with the app, and either way the loader is gone
        // afterwards and the design event is sent.
        string saved = System.Environment.GetEnvironmentVariable("WWW_ROOT");
        string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "screen-tests-www");
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "www.publisher.example", "legal"));
        System.IO.File.WriteAllText(System.IO.Path.Combine(root, "www.publisher.example", "legal", "priv_tou.html"), "terms");
        System.Environment.SetEnvironmentVariable("WWW_ROOT", online ? root : null);
        try
        {
            Scenes.RegisterAll();
            Application.LoadLevel("CompanyScene");
            Engine.Step(F);
            Object.FindObjectOfType<Logos>().transform.Find("PopUpLegal/Privacy").GetComponent<Button>().onClick.Invoke();
            Engine.Run(0.1f);
            Assert.Equal(url, EtceteraAndroid.lastUrl);
            Assert.Null(GameObject.Find("Loader"));
            Assert.Contains(GameAnalytics.designEvents, e => e.eventName == "CompanyScene:LegalTerms:PrivacyPolicy");
        }
        finally { System.Environment.SetEnvironmentVariable("WWW_ROOT", saved); }
    }

    // ---- 3. Scene loading ----

    [Fact]
    public void LoadingGoesThroughTheCleanupSceneOrStraightToTheTarget()
    {
        Scenes.RegisterAll();
        // With true, loading goes through CleanMemoryScene, whose spinner turns -0.5 degrees in
        // its first frame (read as 359.5), and reaches the target within 1 s.
        Loader.Load("FinalScene", true);
        Assert.Equal("CleanMemoryScene", Scene);
        Transform spinner = GameObject.Find("Omnitrix").transform;
        Engine.Step(F);
        Assert.Equal(359.5f, spinner.localEulerAngles.z, 2);
        Assert.True(Until(() => Scene == "FinalScene", 1f));

        // A number is a build-list position: 3 reaches MainScene here and 1 CompanyScene.
        Loader.Load(3, true);
        Assert.NotNull(Object.FindObjectOfType<Loader>());
        Assert.True(Until(() => Scene == "MainScene", 1f));
        // With false the target loads at once, with no cleanup scene.
        Loader.Load("FinalScene", false);
        Assert.Equal("FinalScene", Scene);
        Loader.Load(1, false);
        Assert.Equal("CompanyScene", Scene);

        var anim = new GameObject("LoaderAnim");
        var rend = anim.AddComponent<MeshRenderer>();
        rend.sharedMaterial = new Material();
        anim.AddComponent<LoaderAnim>();
        // LoaderAnim steps mainTextureOffset.x by 0.25 and wraps after 0.75. The list keeps only
        // changes, so 60 frames read 0, 0.25, 0.5, 0.75, 0, 0.25.
        var offsets = new System.Collections.Generic.List<float> { 0f };
        for (int i = 0; i < 60; i++)
        {
            Engine.Step(F);
            float x = rend.material.mainTextureOffset.x;
            if (x != offsets.Last()) offsets.Add(x);
        }
        Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f, 0f, 0.25f }, offsets.Take(6));
    }

    // ---- 4. Level start ----

    [Fact]
    public void LevelStartPlacesTheRunnerPlaysTheComicThenStartsTheGame()
    {
        // The mixer takes decibels: 0.5 gives 20·log10(0.5) ≈ -6.02 dB, and 0 gives the floor of
        // -80 dB.
        MusicStatic.Volume = 0.5f;
        SoundEffectsStatic.Volume = 0f;
        var music = new AudioClip { name = "MenuMusic", length = 60f };
        // setup moves the start point and names the runner and dog; the level turns those names
        // into GM.initialPlayer and GM.MyEnemy.
        GM gm = Level(new UIMain.Level { ComicName = "ComicCity", LevelMusic = music }, g =>
        {
            g.StartLevelPoint.position = new Vector3(0f, 0f, 3f);
            g.playerController.name = "Rook";
            g.dogEnemy.name = "Lizard";
        });
        bool started = false;
        GM.StartGame += () => started = true;
        GameObject runner = gm.playerController.gameObject;
        Assert.Equal(new Vector3(0f, 0f, 3f), runner.transform.position);
        Assert.Equal(GM.InitialPlayer.Rook, GM.initialPlayer);
        Assert.Equal(GM.Enemy.Lizard, GM.MyEnemy);
        gm.audioMixer.GetFloat("VolumeMusic", out float musicDb);
        gm.audioMixer.GetFloat("VolumeEffects", out float effectsDb);
        Assert.Equal(-6.02f, musicDb, 2);
        Assert.Equal(-80f, effectsDb);

        // The comic shows between 0.9 and 1.1 s. Until it goes, StartGame is not raised and the
        // runner, dog, camera and pausing stay off. Afterwards the menu level's music loops in
        // LoopMusic, and by 1.5 s the HUD has scaled in.
        Engine.Run(0.9f);
        Assert.NotNull(GameObject.Find("ComicCity(Clone)"));
        Assert.False(started || runner.activeSelf || gm.dogEnemy.enabled || gm.GameCamera.enabled || GM.canPause);
        Engine.Run(0.2f);
        Assert.Null(GameObject.Find("ComicCity(Clone)"));
        Assert.True(started && runner.activeSelf && gm.dogEnemy.enabled && gm.GameCamera.enabled && GM.canPause);
        Assert.Same(music, gm.LoopMusic.clip);
        Assert.True(gm.LoopMusic.isPlaying);
        Engine.Run(0.4f);
        Assert.Equal(Vector3.one, gm.uiGameplay.hud.transform.localScale);
    }

    // ---- 5. Start as an alien ----

    static GameObject AlienPrefab()
    {
        // A prefab with the components the level needs for an alien; its camera follow targets its
        // own transform.
        GameObject alien = Engine.NewPrefab("Cannonbolt");
        alien.AddComponent<Rigidbody>();
        alien.AddComponent<SphereCollider>();
        alien.AddComponent<Animator>();
        alien.AddComponent<AlienTransformation>();
        alien.AddComponent<PlayerProperties>();
        alien.AddComponent<CamFollowProperties>().target = alien.transform;
        return alien;
    }

    [Fact]
    public void LevelStartsAsTheAlienAfterTheTransformationComic()
    {
        Engine.RegisterAsset("Aliens/Cannonbolt", AlienPrefab());
        // TransformationFirst shows ComicTransformation before the level comic: it is up at 0.5 s,
        // the city comic at 1.5 s, and play as the alien by 2.1 s. The alien has its own music
        // while the runner, dog and LoopMusic stay off.
        var level = new UIMain.Level { ComicName = "ComicCity", LevelAlien = UIMain.AlienTypeLevel.Cannonbolt, StartWithAlien = true, TransformationFirst = true };
        GM gm = Level(level, g => g.StartLevelPoint.position = new Vector3(0f, 0f, 3f));
        var marker = (RectTransform)gm.uiGameplay.hud.transform.Find("Distancer");
        GameObject alien = gm.Alien.gameObject;
        Assert.Equal(new Vector3(0f, 0f, 3f), alien.transform.position);
        Engine.Run(0.5f);
        Assert.NotNull(GameObject.Find("ComicTransformation(Clone)"));
        Assert.Null(GameObject.Find("ComicCity(Clone)"));
        Engine.Run(1f);
        Assert.Null(GameObject.Find("ComicTransformation(Clone)"));
        Assert.NotNull(GameObject.Find("ComicCity(Clone)"));
        Engine.Run(0.6f);
        Assert.True(GM.canPause && alien.activeSelf && gm.alienLoopMusic.isPlaying);
        Assert.False(gm.playerController.gameObject.activeSelf || gm.dogEnemy.gameObject.activeSelf || gm.LoopMusic.isPlaying);

        // The enemy marker waits off-screen until the runner comes back, then slides in.
        Assert.Equal(-100f, marker.anchoredPosition.x);
        // Switching back to the runner brings the enemy marker from x -100 to 0 within 0.6 s.
        GM.ChangePlayer();
        Engine.Run(0.6f);
        Assert.Equal(0f, marker.anchoredPosition.x);
    }

    [Fact]
    public void MissingAlienPrefabStartsAsTheRunner()
    {
        // No prefab is registered for this alien, so gm.Alien is null and the level starts
        // normally with the runner, the dog and LoopMusic.
        GM gm = Level(new UIMain.Level { LevelAlien = UIMain.AlienTypeLevel.ShockSquatch, StartWithAlien = true });
        Assert.Null(gm.Alien);
        Assert.True(Until(() => GM.canPause, 1f));
        Assert.True(gm.playerController.gameObject.activeSelf && gm.dogEnemy.gameObject.activeSelf && gm.LoopMusic.isPlaying);
    }

    // ---- 6. Pause ----

    [Fact]
    public void PauseStopsTheGameAndContinueResumesAfterTheCountdown()
    {
        GM gm = Started();
        UIGameplay ui = gm.uiGameplay;
        Transform runner = gm.playerController.transform;
        // Pausing sets timeScale to 0, freezes the runner, scales the menu's close button in, and
        // silences and stops the music.
        gm.pauseButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(GM.inPause);
        Assert.Equal(0f, Time.timeScale);
        Vector3 at = runner.position;
        Engine.Run(1.2f);
        Assert.Equal(at, runner.position);
        Assert.Equal(Vector3.one, GameObject.Find("btnClose").transform.localScale);
        Assert.Equal(0f, gm.LoopMusic.volume);
        Assert.False(gm.LoopMusic.isPlaying);

        // Continue runs a countdown: still paused at 3.2 s showing "1", and unpaused by 3.5 s with
        // timeScale back to 1. The music is back at full volume 0.5 s later and the runner has
        // moved on.
        Press("btnContinue");
        Engine.Run(3.2f);
        Assert.True(GM.inPause);
        Assert.Equal("1", ui.countdownText.text);
        Engine.Run(0.3f);
        Assert.False(GM.inPause);
        Assert.Equal(1f, Time.timeScale);
        // Refused while the menu is still hiding.
        gm.pauseButton.GetComponent<Button>().onClick.Invoke();
        Assert.False(GM.inPause);
        Engine.Run(0.5f);
        Assert.True(gm.LoopMusic.isPlaying);
        Assert.Equal(1f, gm.LoopMusic.volume);
        Assert.True(runner.position.z > at.z);

        // The app going to the background opens the menu again; its buttons load the scenes.
        Engine.SetApplicationPause(true);
        Assert.True(GM.inPause);
        Engine.Run(0.5f);
        Assert.Equal(Vector3.one, GameObject.Find("btnClose").transform.localScale);
        // Restart reloads the test level. OnClickRestart from there ends in Level1_City, and Close
        // from that level's pause menu loads MainScene with timeScale restored.
        Press("btnRestart");
        Assert.True(Until(() => Scene == Lvl, 1f));
        GM.instance.uiGameplay.pauseMenu.OnClickRestart();
        Assert.True(Until(() => Scene == "Level1_City", 1f));
        Assert.True(Until(() => GM.canPause, 2f));
        GM.instance.uiGameplay.OnClickPause();
        Press("btnClose");
        Assert.True(Until(() => Scene == "MainScene", 1f));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseIsRefusedBeforeTheStartAndOnTheContinueScreen()
    {
        // Before canPause, neither the button nor going to the background pauses. Once the
        // continue popup is up, both are refused again and the pause menu stays hidden.
        GM gm = Level();
        gm.pauseButton.GetComponent<Button>().onClick.Invoke();
        Engine.SetApplicationPause(true);
        Assert.False(GM.inPause);
        Assert.True(Until(() => GM.canPause, 2f));
        Lose(gm);
        gm.uiGameplay.OnClickPause();
        Engine.SetApplicationPause(true);
        Assert.False(GM.inPause);
        Assert.False(gm.uiGameplay.pauseMenu.gameObject.activeSelf);
    }

    // ---- 7. Lose and continue ----

    [Fact]
    public void ContinueAfterALossSpendsOneAndRespawnsAtTheCheckpoint()
    {
        GM gm = Started();
        bool continued = false;
        GM.OnContinue += () => continued = true;
        // The checkpoint the runner respawns at. timeScale 0.2 lets the test see the continue
        // restore it to 1.
        RespawnPoint.respawnPoint = new Vector3(0f, 0.01f, 10f);
        Time.timeScale = 0.2f;
        ContinueScript popUp = gm.uiGameplay.continuePopUp;
        Button cont = Lose(gm);
        // Three continues are shown before any is spent.
        Assert.Equal("3", popUp.transform.Find("Panel/CountPanel/Count").GetComponent<Text>().text);

        // Continue hides the popup panel and starts the countdown, during which pausing is refused
        // and the camera pivot sits at z 2. A continue is spent only when the countdown ends (3 to
        // 2): OnContinue is raised, the HUD count updates, a <level>:Continue event with value 2
        // is sent, and the dog runs again.
        cont.onClick.Invoke();
        Assert.True(Until(() => gm.uiGameplay.countdownText.gameObject.activeSelf, 2f));
        Assert.False(popUp.transform.Find("Panel").gameObject.activeSelf);
        // No pause during the countdown.
        Engine.SetApplicationPause(true);
        Assert.False(GM.inPause);
        Assert.Equal(2f, gm.cameraPivot.transform.position.z, 2);
        Assert.Equal(3, UserInfo.playerContinues);
        Engine.Run(3.05f);
        Assert.True(continued);
        Assert.Equal(2, UserInfo.playerContinues);
        Assert.Equal("2", gm.uiGameplay.hud.transform.Find("ContinuesPanel/Count").GetComponent<Text>().text);
        Assert.Contains(GameAnalytics.designEvents, e => e.eventName == Lvl + ":Continue" && e.eventValue == 2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(EnemyDog.EnemyState.running, gm.dogEnemy.DogState);
        Engine.Run(0.75f);
        // The runner restarts from the checkpoint at z 10 and is still within 0.5 of it 0.75 s
        // later.
        Assert.InRange(gm.playerController.transform.position.z, 10f, 10.5f);

        // A second loss continues the same way, and the runner runs on from the checkpoint.
        continued = false;
        // A second loss spends another continue; 1.5 s later the runner is 2 to 8 past the
        // checkpoint.
        Lose(gm).onClick.Invoke();
        Assert.True(Until(() => continued, 6f));
        Assert.Equal(1, UserInfo.playerContinues);
        Engine.Run(1.5f);
        Assert.InRange(gm.playerController.transform.position.z, 12f, 18f);

        Lose(gm);
        // Cancel on the third loss leaves the level and loads Level1_City.
        popUp.transform.Find("Panel/ButtonCancel").GetComponent<Button>().onClick.Invoke();
        Assert.True(Until(() => Scene == "Level1_City", 1f));
    }

    // ---- 8. Video ads ----

    [Fact]
    public void EveryThirdLossShowsAnAdBehindTheBlackOverlay()
    {
        // MainScene is loaded twice before the level so the test can check that only one
        // AdsManager exists afterwards.
        Register();
        Application.LoadLevel("MainScene");
        Engine.Step(F);
        Application.LoadLevel("MainScene");
        Engine.Step(F);
        Application.LoadLevel(Lvl);
        Assert.Single(Object.FindObjectsOfType<AdsManager>());
        GameObject black = GM.instance.uiGameplay.blackAlpha;

        // Calls are counted up to three until the overlay shows, since earlier calls may already
        // have advanced the countdown. The overlay stays while the slot loads (SLOT_LOADED logged)
        // and goes once the show ends.
        for (int i = 0; i < 3 && !black.activeSelf; i++) AdsManager.CoutdownToRequestAds();
        Assert.True(black.activeSelf);
        Engine.Run(2 * F);
        Assert.True(black.activeSelf);
        Assert.Contains("Log: FREEWHEEL MESSAGE: SLOT_LOADED", Engine.logs);
        Engine.Run(3 * F);
        Assert.False(black.activeSelf);
        Assert.Contains("Log: FREEWHEEL MESSAGE: SHOW_ENDED", Engine.logs);

        // After an ad, the next two calls show nothing and the third shows the overlay again; a
        // REQUEST_FAILED message hides it.
        AdsManager.CoutdownToRequestAds();
        AdsManager.CoutdownToRequestAds();
        Assert.False(black.activeSelf);
        AdsManager.CoutdownToRequestAds();
        Assert.True(black.activeSelf);
        Object.FindObjectOfType<AdsManager>().SendMessage("onFreewheelMessage", "REQUEST_FAILED");
        Assert.False(black.activeSelf);

        // In the editor, three calls only log the request and never show the overlay.
        Application.isEditor = true;
        for (int i = 0; i < 3; i++) AdsManager.CoutdownToRequestAds();
        Assert.False(black.activeSelf);
        Assert.Contains("Log: Show Video Ads with countdown", Engine.logs);
    }

    // ---- 9. Analytics and marketing ----

    [Fact]
    public void UpsightSessionOpensAtStartAndEventsReachAnalytics()
    {
        Scenes.RegisterAll();
        Application.LoadLevel("IntroScene");
        Engine.Step(F);
        // The intro's first frame opens the session: init, then an app-open request, then a
        // content request, in that order.
        Assert.Equal(new[] { "init(YOUR_UPSIGHT_APP_TOKEN, YOUR_UPSIGHT_APP_SECRET)", "requestAppOpen()", "sendContentRequest(game_moregames, True, True)" }, Upsight.calls);
        // SendGA passes its name and value through as a GameAnalytics design event.
        Analytics.SendGA("Screen:Event", 4f);
        Assert.Equal(4f, GameAnalytics.designEvents.Single(e => e.eventName == "Screen:Event").eventValue);
    }

    // ---- 10. Final comic and credits ----

    [Fact]
    public void FinalComicShowsItsPanelsThenTheCreditsScrollIntoTheMenu()
    {
        Scenes.RegisterAll();
        Application.LoadLevel("FinalScene");
        Transform root = GameObject.Find("FinalBattle").transform;
        // The panels come one at a time about a second apart, then TransitionIn. By 5.5 s the
        // credits sheet and TransitionOut show, Panel2 is gone and the music plays.
        Engine.Run(0.5f);
        Assert.True(On(root, "Panel0") && !On(root, "Panel1") && !On(root, "CloseButton"));
        Engine.Run(1f);
        Assert.True(!On(root, "Panel0") && On(root, "Panel1"));
        Engine.Run(1f);
        Assert.True(On(root, "Panel2"));
        Engine.Run(1f);
        Assert.True(On(root, "TransitionIn") && !On(root, "CreditsSheet"));
        Engine.Run(2f);
        Assert.True(On(root, "CreditsSheet") && On(root, "TransitionOut") && !On(root, "Panel2"));
        Assert.True(root.Find("Music").GetComponent<AudioSource>().isPlaying);

        Transform grid = root.Find("CreditsGrid");
        // The credits grid scrolls up to y 1800, checked in 1/3 s frames for up to 64 s. The scene
        // stays until then and loads the menu within 3 s after.
        Assert.True(Until(() => grid.localPosition.y >= 1800f, 64f, 1f / 3f));
        Assert.Equal("FinalScene", Scene);
        Assert.True(Until(() => Scene == "MainScene", 3f));
    }

    [Fact]
    public void ShowCreditsOpensTheCreditsOnceAndCloseGoesToTheMenu()
    {
        Scenes.RegisterAll();
        // ShowCredits loads FinalScene straight to the credits sheet with a close button and no
        // comic panels. Closing stops the grid's tween and returns to the menu within 1 s.
        FinalBattle.ShowCredits();
        Assert.Equal("FinalScene", Scene);
        Engine.Step(F);
        Transform root = GameObject.Find("FinalBattle").transform;
        Assert.True(On(root, "CreditsSheet") && On(root, "CloseButton") && !On(root, "Panel0"));
        GameObject grid = root.Find("CreditsGrid").gameObject;
        root.GetComponent<FinalBattle>().OnClickClose();
        Assert.False(LeanTween.isTweening(grid));
        Assert.True(Until(() => Scene == "MainScene", 1f));

        // A plain load afterwards shows the comic again, so credits-only mode applies to that one
        // load.
        Application.LoadLevel("FinalScene");
        Engine.Step(F);
        root = GameObject.Find("FinalBattle").transform;
        Assert.True(On(root, "Panel0") && !On(root, "CreditsSheet"));
    }
}
