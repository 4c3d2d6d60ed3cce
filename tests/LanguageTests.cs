/*
 * Exercises LocalizationManager. Each test registers XML language tables as TextAssets, sets the
 * device language, calls Init, and reads entries back through GetText, GetTexture and GetAudio.
 * The language is then changed through the Language setter, NewLanguage or ResetDefault. The tests
 * check that the choice is kept in PlayerPrefs and that Localized* components already in the scene
 * update. Further tests cover Arabic line reversal, a table downloaded from the folder named by
 * WWW_ROOT and saved under persistentDataPath, the StringHelper helpers, and FontStore's release
 * counting.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : GameTest
{
    /// <summary>
    /// The reference table. An s element is text with optional font and size, t is a texture
    /// location and a is an audio location, as the first test reads them back: "Hello World" with
    /// font F and size 3, "img/en" and "snd/en".
    /// </summary>
    const string English = "<?xml version=\"1.0\"?><strings><s id=\"hi\" font=\"F\" size=\"3\">Hello World</s>"
        + "<t id=\"logo\">img/en</t><a id=\"voice\">snd/en</a></strings>";

    /// <summary>
    /// LocalizationManager finds a table under "Language/" plus the bare language name, so
    /// Table("French", ...) is what SystemLanguage.French loads and what LanguageString reports as
    /// "French".
    /// </summary>
    static void Table(string lang, string xml) { Engine.RegisterAsset("Language/" + lang, new TextAsset(xml)); }

    /// <summary>
    /// The null-conditional turns a missing id into null instead of throwing, so tests can assert
    /// on absent entries through this helper.
    /// </summary>
    static string Text(string id) { return LocalizationManager.GetText(id)?.text; }

    /// <summary>Registers the English table, the font F, and loads the tables for the device language.</summary>
    static Font Start(SystemLanguage device = SystemLanguage.English)
    {
        var font = new Font("F");
        Engine.RegisterAsset("Fonts/F", font);
        Table("English", English);
        // Set before Init, which falls back to Application.systemLanguage only when PlayerPrefs
        // holds no saved choice; the first test shows a saved English beating a French device.
        Application.systemLanguage = device;
        LocalizationManager.Init();
        return font;
    }

    /// <summary>
    /// Creates a GameObject with T and writes its id field by reflection, public or not; if T has
    /// no field named id, GetField returns null and SetValue throws a NullReferenceException.
    /// </summary>
    static T Add<T>(string name, string id) where T : MonoBehaviour
    {
        var go = new GameObject(name);
        T c = go.AddComponent<T>();
        typeof(T).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(c, id);
        return c;
    }

    [Fact]
    public void TablesFollowSavedOrDeviceLanguageAndChange()
    {
        // The French entry has no size attribute, which GetText reports as -1. It has no t element
        // either, so GetTexture("logo") is null instead of coming from English.
        Table("French", "<s id=\"hi\">Bonjour</s>");
        Start(SystemLanguage.French);
        Assert.Equal("Bonjour", Text("hi"));
        Assert.Equal(-1, LocalizationManager.GetText("hi").size);
        Assert.Null(LocalizationManager.GetTexture("logo"));

        // The setter switches tables at once and stores the enum's int value under the PlayerPrefs
        // key "SL".
        LocalizationManager.Language = SystemLanguage.English;
        Assert.Equal((int)SystemLanguage.English, PlayerPrefs.GetInt("SL"));
        LocationText hi = LocalizationManager.GetText("hi");
        Assert.Equal(("Hello World", "F", 3), (hi.text, hi.font, hi.size));
        Assert.Equal("img/en", LocalizationManager.GetTexture("logo").location);
        Assert.Equal("snd/en", LocalizationManager.GetAudio("voice").location);

        // Init reads the saved "SL" value, so English stays even though the device language is
        // still French.
        LocalizationManager.Init();
        Assert.Equal("English", LocalizationManager.LanguageString);

        // ResetDefault goes back to the device language (French) at once and leaves no saved
        // English choice, so the next Init also picks French. NewLanguage then switches to English
        // without needing Init.
        LocalizationManager.ResetDefault();
        Assert.Equal("Bonjour", Text("hi"));
        LocalizationManager.Init();
        Assert.Equal("French", LocalizationManager.LanguageString);
        LocalizationManager.NewLanguage(SystemLanguage.English);
        Assert.Equal("Hello World", Text("hi"));
    }

    [Fact]
    public void MissingLanguageFallsBackToEnglishAndFirstDuplicateWins()
    {
        // One table, three rules. An s element with no id is dropped, so its attribute value "x"
        // finds nothing as an id. For a repeated id, in s or in t, the first entry is kept. Each
        // repeat logs one warning: two here, the second s "d" and the second t "d".
        Table("English", "<s id=\"d\">first</s><s font=\"x\">no id</s><s id=\"d\">second</s><t id=\"d\">a</t><t id=\"d\">b</t>");
        // No German table is registered, so Init logs a load warning and falls back to English.
        // The duplicate warnings still name German.xml.
        Application.systemLanguage = SystemLanguage.German;
        LocalizationManager.Init();
        Assert.Equal("first", Text("d"));
        Assert.Equal("a", LocalizationManager.GetTexture("d").location);
        Assert.Null(LocalizationManager.GetText("x"));
        Assert.Contains(Engine.logs, l => l.StartsWith("Warning: Error loading language. File German.xml"));
        Assert.Equal(2, Engine.logs.FindAll(l => l == "Warning: German.xml Already countais Key: d").Count);
    }

    [Fact]
    public void ArabicIsOrderedRightToLeftPerLine()
    {
        // Characters are reversed within each line while line order is kept: "ab cd" becomes "dc
        // ba" and "ef" becomes "fe".
        Table("Arabic", "<s id=\"a\">ab cd\nef</s>");
        Start(SystemLanguage.Arabic);
        Assert.Equal("dc ba\nfe", Text("a"));
    }

    [Fact]
    public void LocalizedComponentsShowTheTableAndRefreshOnChange()
    {
        Font font = Start();
        // The font gets a material so the test can check that LocalizedText hands it to its
        // renderer as sharedMaterial.
        font.material = new Material();
        Table("French", "<s id=\"hi\" size=\"2\">Salut tout le monde</s>");
        Sprite en = new Sprite(), fr = new Sprite();
        // Sprites are looked up under LocalizedImages/<language>/<id>, so switching to French
        // swaps in fr for both image kinds.
        Engine.RegisterAsset("LocalizedImages/English/flag", en);
        Engine.RegisterAsset("LocalizedImages/French/flag", fr);
        LocalizedText mesh = null;
        LocalizedUIText ui = null;
        LocalizedImage image = null;
        LocalizedUIImage uiImage = null;
        Engine.Build(() =>
        {
            mesh = Add<LocalizedText>("Mesh", "hi");
            // maxCharacters 6 makes the TextMesh break at spaces. "Hello World" (11 characters)
            // becomes two lines. "Salut tout le monde" becomes four lines, because "Salut tout",
            // "tout le" and "le monde" each exceed 6.
            mesh.maxCharacters = 6;
            ui = Add<LocalizedUIText>("UI", "hi");
            ui.gameObject.AddComponent<Text>();
            image = Add<LocalizedImage>("Image", "flag");
            image.gameObject.AddComponent<SpriteRenderer>();
            uiImage = Add<LocalizedUIImage>("UIImage", "flag");
            uiImage.gameObject.AddComponent<Image>();
        });
        // One frame lets every component apply the table. The UI Text keeps "Hello World" on one
        // line because maxCharacters is set only on the mesh.
        Engine.Step();
        TextMesh tm = mesh.GetComponent<TextMesh>();
        Assert.Equal(("Hello\nWorld", font, 3f), (tm.text, tm.font, tm.characterSize));
        Assert.Same(font.material, mesh.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(("Hello World", font), (ui.GetComponent<Text>().text, ui.GetComponent<Text>().font));
        Assert.Same(en, image.GetComponent<SpriteRenderer>().sprite);
        Assert.Same(en, uiImage.GetComponent<Image>().sprite);

        // The language change updates all four live components without another Step, including the
        // character size 2 from the French entry.
        LocalizationManager.Language = SystemLanguage.French;
        Assert.Equal(("Salut\ntout\nle\nmonde", 2f), (tm.text, tm.characterSize));
        Assert.Equal("Salut tout le monde", ui.GetComponent<Text>().text);
        Assert.Same(fr, image.GetComponent<SpriteRenderer>().sprite);
        Assert.Same(fr, uiImage.GetComponent<Image>().sprite);
    }

    [Fact]
    public void ArabicUITextFillsItsSecondLine()
    {
        // "t-2" is the id the main text gives its secondary line; the asserts read it back from
        // second.id and see "cd" reversed.
        Table("Arabic", "<s id=\"t\">ab</s><s id=\"t-2\">cd</s>");
        Start(SystemLanguage.Arabic);
        LocalizedUIText main = null, second = null;
        Engine.Build(() =>
        {
            // The secondary line starts inactive and with no id; in Arabic the main text activates
            // it and assigns it.
            second = Add<LocalizedUIText>("Second", null);
            second.gameObject.AddComponent<Text>();
            second.gameObject.SetActive(false);
            main = Add<LocalizedUIText>("Main", "t");
            main.gameObject.AddComponent<Text>();
            // The position is set so the test can check it comes back under another language. In
            // Arabic the main text is scaled to 0.75, and a second Init leaves it at 0.75 instead
            // of scaling again to 0.5625.
            main.GetComponent<RectTransform>().anchoredPosition = new Vector2(5, 5);
            main.secondaryText = second;
        });
        Assert.Equal("ba", main.GetComponent<Text>().text);
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal(("t-2", "dc"), (second.id, second.GetComponent<Text>().text));
        Assert.Equal(0.75f, main.transform.localScale.x, 4);
        LocalizationManager.Init();
        Assert.Equal(0.75f, main.transform.localScale.x, 4);

        // Another language takes back the scene's layout and hides the second line.
        Table("English", "<s id=\"t\">ab</s>");
        // English restores scale 1 and anchoredPosition (5, 5) and deactivates the secondary line.
        LocalizationManager.NewLanguage(SystemLanguage.English);
        Assert.Equal((1f, new Vector2(5, 5), false), (main.transform.localScale.x, main.GetComponent<RectTransform>().anchoredPosition, second.gameObject.activeSelf));
    }

    /// <summary>The player picks French in its first Update, after a download's Start has asked for its file.</summary>
    class FrenchPicker : MonoBehaviour
    {
        void Update()
        {
            // Runs in the first frame after the component is added. Destroy(this) removes only the
            // component, so the pick happens once.
            LocalizationManager.Language = SystemLanguage.French;
            Destroy(this);
        }
    }

    [Fact]
    public void DownloadedFileIsSavedAndLoadedAndAFailedFetchChangesNothing()
    {
        // A unique temp folder holds both the served files, under www by host and path, and
        // persistentDataPath, so saved tables land in data/Language/<name>.xml.
        string temp = Path.Combine(Path.GetTempPath(), "lang-test-" + Guid.NewGuid());
        string served = Path.Combine(temp, "www", "texts.example", "web", "api", "config", "texts");
        string saved = Path.Combine(temp, "data", "Language", "English.xml");
        string oldRoot = Environment.GetEnvironmentVariable("WWW_ROOT");
        Directory.CreateDirectory(served);
        // WWW_ROOT points downloads at the local www folder; finally restores the previous value
        // and deletes the folder even when an assert fails.
        Environment.SetEnvironmentVariable("WWW_ROOT", Path.Combine(temp, "www"));
        Application.persistentDataPath = Path.Combine(temp, "data");
        try
        {
            // Nothing is served yet, so the fetch fails, no file is saved and the registered
            // English table stays.
            Start();
            LocalizationManager.Language = SystemLanguage.English;
            Engine.Run(0.1f);
            Assert.False(File.Exists(saved));
            Assert.Equal("Hello World", Text("hi"));

            // The served file is named by the bare language name, without an extension.
            File.WriteAllText(Path.Combine(served, "English"), "<s id=\"hi\">Downloaded</s>");
            // French picked while the English file is fetched: the file is not saved as French.
            Table("French", "<s id=\"hi\">Bonjour</s>");
            LocalizationManager.Language = SystemLanguage.English;
            new GameObject("Menu").AddComponent<FrenchPicker>();
            Engine.Run(0.1f);
            // The English download finishes after French was picked, so its text is not shown and
            // nothing is written as French.xml.
            Assert.Equal("Bonjour", Text("hi"));
            Assert.False(File.Exists(Path.Combine(temp, "data", "Language", "French.xml")));
            // ResetDefault returns to the device language, English, which fetches again. This time
            // the file is saved and its text replaces the table.
            LocalizationManager.ResetDefault();
            Engine.Run(0.1f);
            Assert.True(File.Exists(saved));
            Assert.Equal("Downloaded", Text("hi"));

            // With the server folder gone, Init still shows "Downloaded": the saved file is loaded
            // over the registered table, and the failed fetch leaves it alone.
            Directory.Delete(Path.Combine(temp, "www"), true);
            LocalizationManager.Init();
            Assert.Equal("Downloaded", Text("hi"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("WWW_ROOT", oldRoot);
            Directory.Delete(temp, true);
        }
    }

    [Fact]
    public void StringHelperScansAndBreaksLines()
    {
        // findIndexChar returns the match index counted from the whole string, or -1 when the
        // character is absent after start, start is at or past the end, or start is negative.
        Assert.Equal(new[] { 1, -1, -1, -1 }, new[] {
            StringHelper.findIndexChar("a<b", '<', 0), StringHelper.findIndexChar("a<b", '<', 2),
            StringHelper.findIndexChar("a<b", '<', 3), StringHelper.findIndexChar("a<b", '<', -1) });
        // findIndexSubString behaves the same way for a substring, with an optional start; a start
        // past the length gives -1 instead of throwing.
        Assert.Equal(new[] { 1, -1, -1 }, new[] {
            StringHelper.findIndexSubString("a</s>", "</s>"), StringHelper.findIndexSubString("a</s>", "</s>", 2),
            StringHelper.findIndexSubString("a", "a", 2) });
        // StringToInt reads a signed integer around spaces and a trailing unit: " -12px" is -12,
        // and text with no digits is 0.
        Assert.Equal(new[] { -12, 7, 0 }, new[] {
            StringHelper.StringToInt(" -12px"), StringHelper.StringToInt("7"), StringHelper.StringToInt("px") });
        // Width 5 breaks "aa bb cc" after "aa bb", which fits exactly. A word longer than the
        // width ("abcdefg" at 3) stays whole on its own line, and an existing newline is kept.
        // With the last flag true, "3 2 1" at width 3 comes out as "2 1" over "3".
        Assert.Equal("aa bb\ncc", StringHelper.StringBreaker("aa bb cc", 5, false));
        Assert.Equal("abcdefg\nhi\nx y", StringHelper.StringBreaker("abcdefg hi\nx y", 3, false));
        Assert.Equal("2 1\n3", StringHelper.StringBreaker("3 2 1", 3, true));
    }

    [Fact]
    public void FontIsUnloadedOnlyWhenEveryHolderReleasedIt()
    {
        // Two LocalizedText components each take a hold on font F once the language is set. The
        // font is unloaded only when the second holder is destroyed, and a further ReleaseFont
        // does not unload it again.
        Font font = Start();
        LocalizedText a = null, b = null;
        Engine.Build(() =>
        {
            a = Add<LocalizedText>("A", "hi");
            b = Add<LocalizedText>("B", "hi");
        });
        LocalizationManager.Language = SystemLanguage.English;
        UnityEngine.Object.DestroyImmediate(a.gameObject);
        Assert.Empty(Engine.unloadedAssets);
        UnityEngine.Object.DestroyImmediate(b.gameObject);
        Assert.Equal(new UnityEngine.Object[] { font }, Engine.unloadedAssets);
        FontStore.ReleaseFont("F");
        Assert.Single(Engine.unloadedAssets);
    }
}
