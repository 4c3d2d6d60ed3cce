/*
 * Runs one gameplay scene as a single instance reached through GM.instance, and coordinates it
 * through static events that other scripts subscribe to or raise. Awake picks the starting
 * character from the level data, either the normal player or an alien loaded from Resources, and
 * places it at StartLevelPoint. It keeps the player, enemy and camera switched off. Start then
 * plays the intro comics and raises StartGame, whose handler switches them on and allows pausing.
 * Later events swap the alien back to the normal player, pause or resume with music fades, fade
 * music out on a loss and restore it on continue, and respawn characters. OnDestroy clears every
 * static event so handlers from a destroyed scene are not kept.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class GM : MonoBehaviour {
    /// <summary>
    /// Raised with true to pause and false to resume. PauseGM subscribes in Start, and
    /// OnApplicationPause raises it when the app goes to the background.
    /// </summary>
    public static System.Action<bool> Pause = null;

    /// <summary>
    /// Raised once the intro comics finish in Start. These delegates are static, so they outlive
    /// the scene unless OnDestroy clears them.
    /// </summary>
    public static System.Action StartGame;
    public static System.Action PlayerLose;
    public static System.Action ChangePlayer;
    public static System.Action<Vector3> GetCoin;
    public static System.Action OnContinue;

    public enum InitialPlayer {
        Ben10,
        Rook
    }

    public enum Enemy {
        Dog,
        Lizard
    }

    /// <summary>
    /// Level data that drives SetLevelFeatures and Start. When UserInfo.StarsFromUI is set, it is
    /// replaced by the entry for the loaded scene, and its StartWithAlien flag is forced off when
    /// no alien can be loaded.
    /// </summary>
    public UIMain.Level currentLevel;

    public GameObject savingIndicator;

    public GameObject omnitrix;
    public GameObject pauseButton;

    public ParticleSystem particlesContinue;
    public ParticleSystem particlesContinue1;

    [HideInInspector]
    public PlayerBase mainPlayer;
    public AlienTransformation Alien;
    public CharMove_CharacterCtrl playerController;
    public EnemyDog dogEnemy;
    public UIGameplay uiGameplay;
    public Tutorial uiTutorial;
    public Dfx_SlowMotion slowMotion;
    public CameraFollow cameraPivot;
    [HideInInspector]
    public Camera GameCamera;

    public Transform StartLevelPoint;

    Animator Comic;
    Animator AlienComic;

    /// <summary>
    /// False until OnStartGame runs, so an app pause before the intro ends does not raise Pause.
    /// </summary>
    public static bool canPause {
        get; set;
    }
    public static bool inPause {
        get; set;
    }

    public static bool inTutorial {
        get; set;
    }

    /// <summary>
    /// Set to true in Awake and again whenever OnContinue fires.
    /// </summary>
    public static bool AbysDead {
        get; set;
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other scripts read null before Awake or after the
    /// scene is torn down.
    /// </summary>
    public static GM instance {
        get; private set;
    }

    /// <summary>
    /// Derived from object names in SetLevelFeatures. A player whose name contains Rook gives Rook
    /// and any other gives Ben10; an enemy whose name contains Dog gives Dog and any other gives
    /// Lizard.
    /// </summary>
    public static InitialPlayer initialPlayer;
    public static Enemy MyEnemy;
    /// <summary>
    /// Original scale of the shine icon, kept because the icon is held at zero scale while hidden
    /// and tweened back to this when shown.
    /// </summary>
    Vector3 shineScale;
    GameObject IconShineTransform;

    /// <summary>
    /// Alien instance loaded from Resources for this level, or null when the level names no alien
    /// or the asset is missing.
    /// </summary>
    GameObject baseAlien;

    private void Awake() {
        instance = this;
        SetLevelFeatures();
        uiGameplay.Setup();

        // Handlers are added here and never removed one by one; OnDestroy drops them all by
        // nulling the events.
        StartGame += OnStartGame;
        StartGame += uiGameplay.StartAnim;
        ChangePlayer += OnChangePlayer;
        OnContinue += RestartDead;
        OnContinue += FadeInLevelMusic;
        PlayerLose += DisableCam;
        PlayerLose += FadeOutLevelMusic;


        canPause = false;
        inPause = false;
        AbysDead = true;

        // Converts the stored linear volume to decibels for the mixer: 0.5 gives about -6 dB and 1
        // gives 0 dB. A volume of 0 gives negative infinity, which the clamp turns into -80 dB.
        audioMixer.SetFloat("VolumeEffects", Mathf.Clamp(20 * Mathf.Log10(SoundEffectsStatic.Volume), -80, 20));
        audioMixer.SetFloat("VolumeMusic", Mathf.Clamp(20 * Mathf.Log10(MusicStatic.Volume), -80, 20));
        // The inspector volumes are kept as the targets for later fade-ins, since the fades change
        // the sources' volume directly.
        if(LoopMusic) {
            iniMusicVolume = LoopMusic.volume;
        }
        if(alienLoopMusic) {
            iniAlienMusicVolume = alienLoopMusic.volume;
        }
    }

    /// <summary>
    /// Subscribed to PlayerLose so the camera stops following; RestartDead turns it back on when
    /// OnContinue fires.
    /// </summary>
    public void DisableCam() {
        cameraPivot.enabled = false;
    }
    private void RestartDead() {
        AbysDead = true;
        cameraPivot.enabled = true;
    }

    /// <summary>
    /// Must run before anything uses mainPlayer or GameCamera, which Awake ensures by calling it
    /// first.
    /// </summary>
    void SetLevelFeatures() {
        if(UserInfo.StarsFromUI) {
            currentLevel = UserInfo.GetLevel(Application.loadedLevelName);
        }


        playerController = FindObjectOfType(typeof(CharMove_CharacterCtrl)) as CharMove_CharacterCtrl;
        playerController.transform.position = StartLevelPoint.position;

        initialPlayer = playerController.transform.name.Contains("Rook") ? InitialPlayer.Rook : InitialPlayer.Ben10;

        GameCamera = cameraPivot.transform.GetComponentInChildren<Camera>();



        MyEnemy = dogEnemy.name.Contains("Dog") ? Enemy.Dog : Enemy.Lizard;

        // The shine icon is parented to the camera and shrunk to zero so it stays out of sight
        // until OnChangePlayer scales it up.
        IconShineTransform = Instantiate(Resources.Load("Others/ShineTransform", typeof(GameObject))) as GameObject;
        shineScale = IconShineTransform.transform.localScale;
        IconShineTransform.transform.parent = GameCamera.transform;
        IconShineTransform.transform.localEulerAngles = Vector3.zero;
        IconShineTransform.transform.localScale = Vector3.zero;

        if(currentLevel.LevelMusic != null) {
            LoopMusic.clip = currentLevel.LevelMusic;
        }

        // The alien prefab path is the enum value's name under Aliens. If the level names no alien
        // or the asset is missing, StartWithAlien is switched off and the normal player is used.
        if(currentLevel.LevelAlien != UIMain.AlienTypeLevel.SinAlien) {
            Object toReplace = Resources.Load("Aliens/" + currentLevel.LevelAlien.ToString());
            if(toReplace != null) {
                baseAlien = Instantiate(Resources.Load("Aliens/" + currentLevel.LevelAlien.ToString(), typeof(GameObject)), StartLevelPoint.position, StartLevelPoint.rotation) as GameObject;
            } else {
                currentLevel.StartWithAlien = false;
            }
        } else {
            currentLevel.StartWithAlien = false;
        }


        // Starting as the alien makes it the main player and deactivates the enemy and the normal
        // player; OnChangePlayer later brings both back.
        if(currentLevel.StartWithAlien) {
            Alien = baseAlien.GetComponent<AlienTransformation>();
            mainPlayer = Alien.GetComponent<PlayerBase>();
            dogEnemy.gameObject.SetActive(false);
            playerController.gameObject.SetActive(false);
        } else {
            mainPlayer = playerController.GetComponent<PlayerBase>();
        }


        // Everything that should wait for the intro is hidden or disabled from here on and
        // switched back on in OnStartGame.
        cameraPivot.SetProperties(mainPlayer.GetComponent<CamFollowProperties>());

        if(mainPlayer != null)
            mainPlayer.gameObject.SetActive(false);

        if(dogEnemy != null)
            dogEnemy.enabled = false;

        GameCamera.GetComponent<AudioListener>().enabled = false;
        GameCamera.enabled = false;
    }

    /// <summary>
    /// Coroutine that plays up to two intro comics in turn before raising StartGame. Each comic
    /// lasts the length of the first clip in its animator controller and is destroyed afterwards.
    /// TransformationFirst decides whether the transformation comic plays before or after the level
    /// comic.
    /// </summary>
    IEnumerator Start() {
        Object trans = null;
        Object comic = null;

        Pause += PauseGM;

        if(LoopMusic != null) {
            if(LoopMusic.isPlaying) {
                LoopMusic.Stop();
            }
        }

        // The transformation comic is created inactive now and only shown when its turn comes.
        if(currentLevel.StartWithAlien) {
            trans = Resources.Load("Comics/ComicTransformation");
            GameObject g = Instantiate(trans) as GameObject;
            AlienComic = g.GetComponent<Animator>();
            AlienComic.gameObject.SetActive(false);
        }

        audioMixer.SetFloat("VolumeEffects", Mathf.Clamp(20 * Mathf.Log10(SoundEffectsStatic.Volume), -80, 20));
        audioMixer.SetFloat("VolumeMusic", Mathf.Clamp(20 * Mathf.Log10(MusicStatic.Volume), -80, 20));
        if(currentLevel.TransformationFirst == false) {
            if(!string.IsNullOrEmpty(currentLevel.ComicName)) {
                comic = Resources.Load("Comics/" + currentLevel.ComicName);
                if(comic != null) {
                    GameObject g = Instantiate(comic) as GameObject;

                    Comic = g.GetComponent<Animator>();
                    yield return new WaitForSeconds(Comic.runtimeAnimatorController.animationClips[0].length);

                    if(Comic != null) {
                        Destroy(Comic.gameObject);
                    }
                }
            }

            if(AlienComic != null) {
                AlienComic.gameObject.SetActive(true);
                yield return new WaitForSeconds(AlienComic.runtimeAnimatorController.animationClips[0].length);

                if(AlienComic != null) {
                    Destroy(AlienComic.gameObject);
                }
            }
        } else {
            if(AlienComic != null) {
                AlienComic.gameObject.SetActive(true);
                yield return new WaitForSeconds(AlienComic.runtimeAnimatorController.animationClips[0].length);

                if(AlienComic != null) {
                    Destroy(AlienComic.gameObject);
                }
            }

            if(!string.IsNullOrEmpty(currentLevel.ComicName)) {
                comic = Resources.Load("Comics/" + currentLevel.ComicName);
                if(comic != null) {
                    GameObject g = Instantiate(comic) as GameObject;

                    Comic = g.GetComponent<Animator>();
                    yield return new WaitForSeconds(Comic.runtimeAnimatorController.animationClips[0].length);

                    if(Comic != null) {
                        Destroy(Comic.gameObject);
                    }
                }
            }
        }

        // With no level comic, StartGame is still held back until the end of the current frame.
        if(comic == null)
            yield return new WaitForEndOfFrame();




        // Raising StartGame runs OnStartGame and uiGameplay.StartAnim, plus any handlers other
        // scripts added.
        if(StartGame != null) {
            StartGame.Invoke();
        }
    }
    /// <summary>
    /// Reverses what SetLevelFeatures switched off and starts the music that matches the starting
    /// character at its inspector volume. Pausing is only enabled as the last step.
    /// </summary>
    void OnStartGame() {
        StopCoroutine("Start");
        GameCamera.GetComponent<AudioListener>().enabled = true;
        uiGameplay.ContinuesCount.ShowOmnitrixQuantity();
        if(mainPlayer != null)
            mainPlayer.gameObject.SetActive(true);

        if(dogEnemy != null)
            dogEnemy.enabled = true;

        GameCamera.enabled = true;

        GameCamera.GetComponent<Animator>().SetTrigger("AnimStart");

        if(currentLevel.StartWithAlien) {
            if(alienLoopMusic != null) {
                alienLoopMusic.volume = iniAlienMusicVolume;
                alienLoopMusic.Play();
            }
        } else {
            if(LoopMusic != null) {
                LoopMusic.volume = iniMusicVolume;
                LoopMusic.Play();
            }
        }

        // Any comic still alive when StartGame fires is removed here as well.
        if(Comic != null) {
            Destroy(Comic.gameObject);
        }

        if(AlienComic != null) {
            Destroy(AlienComic.gameObject);
        }


        // Any tween on the saving indicator is cancelled before hiding it, so the tween cannot
        // change it afterwards.
        if(LeanTween.isTweening(savingIndicator)) {
            LeanTween.cancel(savingIndicator);
        }

        if(savingIndicator.activeInHierarchy) {
            savingIndicator.SetActive(false);
        }

        canPause = true;
    }

    /// <summary>
    /// Turns the alien back into the normal player. The alien's position is read before mainPlayer
    /// is reassigned, and the shine icon grows over 0.1 s at the alien. When that tween ends, the
    /// alien is hidden, the enemy reactivated and the normal player placed at the saved position,
    /// after which the icon shrinks back. The Transformed flag and music swap change at once,
    /// without waiting for the tween.
    /// </summary>
    void OnChangePlayer() {
        Vector3 oldPlayerPos = mainPlayer.transform.position;

        // The icon sits 1 unit above the character's origin with local z zeroed; its local x is
        // left as it was.
        IconShineTransform.transform.parent = mainPlayer.transform;
        Vector3 shineP = IconShineTransform.transform.localPosition;
        shineP.z = 0;
        shineP.y = 1.0f;
        IconShineTransform.transform.localPosition = shineP;

        mainPlayer = playerController.GetComponent<PlayerBase>();

        LeanTween.scale(IconShineTransform, shineScale, 0.1f).setOnComplete(() => {
            if(Alien != null) {
                Alien.gameObject.SetActive(false);
            }
            if(dogEnemy != null) {
                dogEnemy.enabled = true;
                dogEnemy.gameObject.SetActive(true);
            }

            mainPlayer.transform.position = oldPlayerPos;
            mainPlayer.gameObject.SetActive(true);

            IconShineTransform.transform.parent = mainPlayer.transform;
            shineP = IconShineTransform.transform.localPosition;
            shineP.z = 0;
            shineP.y = 1.0f;
            IconShineTransform.transform.localPosition = shineP;

            cameraPivot.SetProperties(mainPlayer.GetComponent<CamFollowProperties>());
            LeanTween.scale(IconShineTransform, Vector3.zero, 0.1f);
        });

        AlienTransformation.Transformed = false;
        ChangeAlienToNormalMusic();
        PlaySound.PlayRandomPitch(fxWorldAudioGroup, "SFX_AlienDetransform", 0.77f, 0.77f, 1f);
    }

    /// <summary>
    /// Static events keep their handlers across scene loads, so all six are cleared here along with
    /// instance.
    /// </summary>
    void OnDestroy() {
        Pause = null;
        StartGame = null;
        PlayerLose = null;
        GetCoin = null;
        ChangePlayer = null;
        OnContinue = null;

        instance = null;
    }

    /// <summary>
    /// Pausing fades the playing track to silence over 1 s and then pauses the source. The fade is
    /// stored in musicFade so resuming can stop it before it ends. Resuming goes through
    /// FadeInLevelMusic.
    /// </summary>
    void PauseGM(bool enabled) {
        if(enabled) {
            if(AlienTransformation.Transformed) {
                if(alienLoopMusic != null) {
                    musicFade = StartCoroutine(FadeVolume(alienLoopMusic, alienLoopMusic.volume, 0, 1, delegate {
                        alienLoopMusic.Pause();
                    }));
                }
            } else {
                if(LoopMusic != null) {
                    musicFade = StartCoroutine(FadeVolume(LoopMusic, LoopMusic.volume, 0, 1, delegate {
                        LoopMusic.Pause();
                    }));
                }
            }
        } else {
            FadeInLevelMusic();
        }
    }

    /// <summary>
    /// Target volumes for fade-ins, captured from the inspector in Awake; they stay at 1 when a
    /// source is not assigned.
    /// </summary>
    float iniMusicVolume = 1.0f;
    float iniAlienMusicVolume = 1.0f;
    /// <summary>
    /// The latest pause, lose or fade-in coroutine, kept so FadeInLevelMusic can stop it.
    /// </summary>
    Coroutine musicFade;

    /// <summary>
    /// Used when the alien turns back: the alien track fades to silence in 0.4 s while the level
    /// track is played and fades up to its initial volume. The alien fade is not stored in
    /// musicFade, so FadeInLevelMusic does not stop it.
    /// </summary>
    public void ChangeAlienToNormalMusic() {
        if(alienLoopMusic != null) {
            StartCoroutine(FadeVolume(alienLoopMusic, alienLoopMusic.volume, 0, 0.4f));
        }

        if(LoopMusic != null) {
            LoopMusic.Play();
            StartCoroutine(FadeVolume(LoopMusic, LoopMusic.volume, iniMusicVolume, 0.4f));
        }
    }

    /// <summary>
    /// Plays whichever track matches the current form and fades it from its present volume up to
    /// its initial one over 0.4 s, for example from 0 after a pause up to iniMusicVolume.
    /// </summary>
    public void FadeInLevelMusic() {
        // A fade-out still running would lower the music again, or pause it when it ends.
        if(musicFade != null) {
            StopCoroutine(musicFade);
        }
        if(AlienTransformation.Transformed) {
            if(alienLoopMusic != null) {
                alienLoopMusic.Play();
                musicFade = StartCoroutine(FadeVolume(alienLoopMusic, alienLoopMusic.volume, iniAlienMusicVolume, 0.4f));
            }
        } else {
            if(LoopMusic != null) {
                LoopMusic.Play();
                musicFade = StartCoroutine(FadeVolume(LoopMusic, LoopMusic.volume, iniMusicVolume, 0.4f));
            }
        }
    }

    /// <summary>
    /// Subscribed to PlayerLose: fades the current track to silence over 1 s without pausing it,
    /// and stores the fade so a continue can cancel it.
    /// </summary>
    public void FadeOutLevelMusic() {
        if(AlienTransformation.Transformed) {
            if(alienLoopMusic != null) {
                musicFade = StartCoroutine(FadeVolume(alienLoopMusic, alienLoopMusic.volume, 0, 1f));
            }
        } else {
            if(LoopMusic != null) {
                musicFade = StartCoroutine(FadeVolume(LoopMusic, LoopMusic.volume, 0, 1f));
            }
        }
    }



    /// <summary>
    /// Steps the volume once per frame using unscaled time, so it keeps running when the time scale
    /// is zero. With time 1 and steady 0.25 s frames, elapsed goes 0, 0.25 up to 1.25, and the
    /// clamped lerp reaches the target at 1. On the step after that, when elapsed passes 1.25,
    /// OnFinish runs once and the loop ends. A time of zero or less sets the volume at once and
    /// never calls OnFinish.
    /// </summary>
    IEnumerator FadeVolume(AudioSource audio, float from, float to, float time, System.Action OnFinish = null) {
        float elapsedTime = 0.0f;
        if(time <= 0) {
            audio.volume = to;
        } else {
            while(elapsedTime <= time + Time.unscaledDeltaTime) {
                audio.volume = Mathf.Lerp(from, to, elapsedTime / time);
                elapsedTime += Time.unscaledDeltaTime;

                if(elapsedTime > time + Time.unscaledDeltaTime) {
                    if(OnFinish != null) {
                        OnFinish.Invoke();
                    }
                }

                yield return null;
            }
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        if(Pause != null) {
            // Only going to the background pauses; coming back leaves the pause menu to resume.
            if(canPause && pauseStatus) {
                Pause(true);
            }
        }
    }


    [Header("Audio")]
    public AudioMixer audioMixer;
    public AudioMixerGroup musicAudioGroup;
    public AudioMixerGroup fxWorldAudioGroup;
    public AudioMixerGroup fxUIAudioGroup;
    public AudioSource LoopMusic;
    public AudioSource alienLoopMusic;
    public AudioSource audioGetItem;

    public ParticleSystem respawnEffect;

    Vector3 resetPosition;
    /// <summary>
    /// Stores the respawn position, then either resets now, cancelling any scheduled reset, or
    /// schedules one after delay seconds. Invoke by name reaches the parameterless overload, so the
    /// position travels through resetPosition. Several delayed calls all use the last position
    /// given.
    /// </summary>
    public void ResetCharacters(Vector3 newPosition, float delay) {
        resetPosition = newPosition;
        if(delay <= 0) {
            CancelInvoke("ResetCharacters");
            ResetCharacters();
        } else {
            Invoke("ResetCharacters", delay);
        }
    }
    /// <summary>
    /// An alien main player is reset on its own; otherwise the enemy and the normal player respawn
    /// at the same position. The camera resumes following 0.2 s later through a named Invoke on
    /// cameraPivot.
    /// </summary>
    void ResetCharacters() {
        if(mainPlayer.GetComponent<AlienTransformation>() != null) {
            Alien.ResetAlien(resetPosition);
        } else {
            dogEnemy.RespawnEnemy(resetPosition);
            playerController.ResetPlayer(resetPosition);
        }

        cameraPivot.Invoke("FollowActive", 0.2f);
    }
}
