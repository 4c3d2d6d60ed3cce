using UnityEngine;

/// <summary>
/// Tutorial tips: a tip zone shows its panel and slows time until the player does the action the
/// tip asks for.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public enum Tip
    {
        Jump,
        Slide,
        DownAir,
        DownPad
    }

    /// <summary>
    /// One panel per tip, indexed by (int)Tip.
    /// </summary>
    public GameObject[] panels;

    /// <summary>
    /// The level's tutorial, which the players' static ActionCallback calls reach.
    /// </summary>
    static Tutorial current;

    private Tip shownTip;

    void Awake()
    {
        current = this;
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (current == this)
            current = null;
    }

    /// <summary>
    /// Shows the tip's panel and slows time with the level's slow motion; Trigger_Tutorial's timers
    /// run in real time for that reason.
    /// </summary>
    public void Show(Tip tip)
    {
        current = this;
        panels[(int)shownTip].SetActive(false);
        shownTip = tip;
        panels[(int)tip].SetActive(true);
        GM.inTutorial = true;
        GM.instance.slowMotion.Play();
    }

    /// <summary>
    /// Called by the players when they act during a tutorial: the action the shown tip asks for
    /// ends it; any other action leaves it.
    /// </summary>
    public static void ActionCallback(Tip action)
    {
        if (current == null || !GM.inTutorial || action != current.shownTip)
            return;

        current.panels[(int)action].SetActive(false);
        GM.inTutorial = false;
        GM.instance.slowMotion.Stop();
    }
}
