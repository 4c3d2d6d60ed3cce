/*
 * Fades in the logo, then fades it out and loads MainScene if the terms were accepted before;
 * otherwise it shows the legal pop-up until OnAcceptTerms records acceptance and starts the same
 * fade-out. The shared color c keeps the logo's scene color while the tweens change only its
 * alpha. The privacy and terms buttons open an online page when a connection check succeeds and a
 * copy bundled in the Android assets otherwise, showing the loader object during the check.
 */
using UnityEngine;
using UnityEngine.UI;

public class Logos : MonoBehaviour
{
    private Color c;

    [SerializeField]
    private UIPopUp popUpLegal;

    [SerializeField]
    private GameObject loader;

    [SerializeField]
    private Image bwLogo;

    void Start()
    {
        popUpLegal.Setup(0.0f);
        c = bwLogo.color;
        // Fully transparent, so the first tween fades in from nothing over 0.5 seconds after a 0.5
        // second wait.
        bwLogo.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        LeanTween.value(bwLogo.gameObject, (val) => { c.a = val; bwLogo.color = c; }, 0.0f, 1.0f, 0.5f).setDelay(0.5f).setOnComplete
        (delegate ()
        {
            if (PlayerPrefs.HasKey("AcceptedTerms"))
            {
                LeanTween.value(bwLogo.gameObject, (v) => { c.a = v; bwLogo.color = c; }, 1.0f, 0.0f, 0.5f).setDelay(2.0f).setOnComplete(OnLoadNext);
            }
            else
            {
                Analytics.SendGA("CompanyScene:LegalTerms");
                 
                popUpLegal.Show(0.0f);
            }         
        });
    }

    public void OnAcceptTerms()
    {
        PlayerPrefs.SetInt("AcceptedTerms", 1);
        popUpLegal.Hide(null);

        LeanTween.value(bwLogo.gameObject, (v) => { c.a = v; bwLogo.color = c; }, 1.0f, 0.0f, 0.5f).setDelay(2.0f).setOnComplete(OnLoadNext);
    }

    public void OnClickPrivacy()
    {
        string url = string.Empty;

        OnLoader(true);

        StartCoroutine(UIMain.CheckInternet(() =>
        {
            OnLoader(false);
            url = "http://www.publisher.example/legal/priv_tou.html#textBox_priv_a";
            EtceteraAndroid.showWebView(url);
        }, () =>
        {
            OnLoader(false);
            url = "file:///android_asset/PrivacyPolicy.html";
            EtceteraAndroid.showWebView(url);
        }));

        // Sent as soon as the check starts, not after either page opens.
        Analytics.SendGA("CompanyScene:LegalTerms:PrivacyPolicy");
    }

    public void OnClickTerms()
    {
        string url = string.Empty;

        OnLoader(true);

        StartCoroutine(UIMain.CheckInternet(() =>
        {
            OnLoader(false);
            url = "http://www.publisher.example/legal/priv_tou.html#textBox_tou_a";
            EtceteraAndroid.showWebView(url);
        }, () =>
        {
            OnLoader(false);
            url = "file:///android_asset/TermsOfUse.html";
            EtceteraAndroid.showWebView(url);
        }));

        Analytics.SendGA("CompanyScene:LegalTerms:TermsOfUse");
    }

    void Update()
    {
        // Only after the terms are accepted does a tap skip the fades; cancelling them keeps
        // OnLoadNext from running again when the fade-out ends.
        if (Input.GetMouseButtonDown(0) && PlayerPrefs.HasKey("AcceptedTerms"))
        {
            if (LeanTween.isTweening(bwLogo.gameObject))
                LeanTween.cancel(bwLogo.gameObject);

            OnLoadNext();
        }
    }

    void OnLoadNext()
    {
        Loader.Load("MainScene", false);
    }

    void OnLoader(bool enable)
    {
        if (loader == null)
            return;

        loader.SetActive(enable);
    }
}
