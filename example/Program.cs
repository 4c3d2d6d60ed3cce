using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the game's scripts. It registers the build list, loads
/// the first scene and plays scripted input frame by frame, printing what happens from the game's
/// own objects and events.
/// </summary>
public static class Program
{
    const float Frame = 1f / 60f;
    static string scene = "";
    static AudioSource alert;
    static bool alerting;

    public static void Main()
    {
        Scenes.RegisterAll();
        Application.LoadLevel(0);
        Until(() => false, 0f);

        // The intro movie hands over to the logo scene, where the legal terms are accepted.
        Until(() => Application.loadedLevelName == "CompanyScene", 5f);
        GameObject legal = GameObject.Find("PopUpLegal");
        Until(() => !legal.activeSelf, 1f);
        Until(() => legal.activeSelf && legal.transform.localScale.x >= 1f, 5f);
        Print("legal terms shown; accepting");
        GameObject.Find("Accept").GetComponent<Button>().onClick.Invoke();
        Until(() => Application.loadedLevelName == "MainScene", 10f);

        // The menu is not in the sources: start the first level as it would, through Loader.
        UserInfo.StarsFromUI = true;
        Loader.Load("Level1_City", true);
        Until(() => Application.loadedLevelName == "Level1_City", 10f);
        PlayLevel();
    }

    static void PlayLevel()
    {
        GM gm = GM.instance;
        CharMove_CharacterCtrl runner = gm.playerController;
        Animator anim = runner.GetComponent<Animator>();
        alert = gm.uiGameplay.hud.GetComponentInChildren<Distancer>().GetComponent<AudioSource>();
        bool started = false, lost = false;
        GM.StartGame += () => { started = true; Print("StartGame: runner at " + runner.transform.position); };
        GM.PlayerLose += () => { lost = true; Print("PlayerLose"); };
        runner.OnJump += () => Print("jump: anim state " + anim.GetInteger("AnimState") + " at " + runner.transform.position);

        Print("comic playing");
        Until(() => started, 5f);
        Until(() => runner.transform.position.z > 8f, 10f);
        Swipe(30f);
        Until(() => runner.inGround && !runner.isJumping, 5f);
        Print("landed: anim state " + anim.GetInteger("AnimState") + " at " + runner.transform.position);
        Until(() => runner.transform.position.z > 16f, 5f);
        Swipe(-30f);
        Print("slide: anim state " + anim.GetInteger("AnimState") + ", sliding " + runner.isSlidingDown);
        Until(() => !runner.isSlidingDown, 3f);
        Until(() => RespawnPoint.respawnPoint != Vector3.zero, 5f);
        Print("checkpoint at " + RespawnPoint.respawnPoint);

        gm.pauseButton.GetComponent<Button>().onClick.Invoke();
        float z = runner.transform.position.z;
        Until(() => false, 1f);
        Print("paused: " + GM.inPause + ", timeScale " + Time.timeScale + ", runner moved " + (runner.transform.position.z - z).ToString("0.00") + " m");
        GameObject.Find("btnContinue").GetComponent<Button>().onClick.Invoke();
        Until(() => !GM.inPause, 5f);
        Print("resumed: timeScale " + Time.timeScale);

        // Two losses at the crash obstacle, each continued from the checkpoint.
        for (int loss = 1; loss <= 2; loss++)
        {
            lost = false;
            Until(() => runner.mtCrash, 10f);
            Print("crash: anim state " + anim.GetInteger("AnimState") + " at " + runner.transform.position);
            Until(() => gm.dogEnemy.DogState == EnemyDog.EnemyState.kill || gm.dogEnemy.DogState == EnemyDog.EnemyState.catchBen, 15f);
            float gap = gm.dogEnemy.dist;
            Until(() => runner.isDefeated, 1f);
            Print("loss " + loss + ": the dog catches the runner " + gap.ToString("0.0") + " m ahead of it; defeated " + runner.isDefeated);
            Until(() => lost, 5f);
            Button continueButton = gm.uiGameplay.continuePopUp.GetComponentInChildren<Button>();
            Until(() => continueButton.enabled && continueButton.GetComponent<Image>().color.a >= 1f, 5f);
            Print("continue popup: " + UserInfo.playerContinues + " continues; pressing Continue");
            continueButton.onClick.Invoke();
            Until(() => !runner.isDefeated, 10f);
            Print("continues left " + UserInfo.playerContinues + "; respawned at " + runner.transform.position);
            Until(() => false, 1f);
            Print("the runner runs on from the checkpoint: at " + runner.transform.position + ", dog " + gm.dogEnemy.dist.ToString("0.0") + " m behind");
        }
    }

    /// <summary>A finger pressed, moved up (positive) or down, and lifted over four frames.</summary>
    static void Swipe(float dy)
    {
        Vector3 start = new Vector3(200f, 300f, 0f);
        Engine.SetMouse(start, true);
        Until(() => false, Frame);
        Engine.SetMouse(start + new Vector3(0f, dy, 0f), true);
        Until(() => false, Frame);
        Engine.SetMouse(start + new Vector3(0f, dy, 0f), false);
        Until(() => false, Frame);
    }

    /// <summary>Plays frames until the condition holds or the time runs out, printing scene loads.</summary>
    static void Until(Func<bool> done, float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f && !done(); t += Frame)
        {
            Engine.Step(Frame);
            if (alert != null && alert.isPlaying != alerting)
            {
                alerting = alert.isPlaying;
                if (alerting)
                    Print("enemy marker alert: the dog is " + EnemyDog.iADog.dist.ToString("0.0") + " m behind");
            }
            if (Application.loadedLevelName != scene)
                Print("scene loaded: " + (scene = Application.loadedLevelName));
        }
    }

    static void Print(string line) { Console.WriteLine("[" + Time.realtimeSinceStartup.ToString("00.00") + "s] " + line); }
}
