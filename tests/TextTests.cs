/*
 * Tests for the localisation components, the PlayMaker language and string-to-float actions, the
 * TextMeshPro typer and wiper effects, the SimpleJSON reader and writer, and CSV parsing. Each
 * test starts from a reset host, builds objects, and then drives them in one of three ways:
 * changing LocalizationManager.CurrentLanguage, running PlayMaker actions through Host.RunState,
 * or stepping time with Engine.Frame. The helpers Fresh, Terms, Add and Text set up the shared
 * language list, the term table and the components. Alphas reads back per-character vertex alpha
 * so that fade effects can be checked as byte arrays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using com.dravevik.general.localisation;
using com.dravevik.general.text;
using com.dravevik.general.utils;
using com.dravevik.playmaker;
using HutongGames.PlayMaker;
using I2.Loc;
using I2.Loc.SimpleJSON;
using TMPro;
using UnityEngine;
using Xunit;
using TA = TMPro.TextAlignmentOptions;
using TT = com.dravevik.general.localisation.TargetTextAlignment;

public class TextTests
{
    /// <summary>
    /// The order matters: the language ID is the index plus one, so ID 1 is English and ID 5 is
    /// Portuguese (Brazil), as the round-trip test checks through Langs[back - 1].
    /// </summary>
    static readonly string[] Langs = { "English", "French", "German", "Spanish", "Portuguese (Brazil)" };

    /// <summary>
    /// Extra languages are added after the five base ones; Japanese, for example, is then expected
    /// to have no language ID.
    /// </summary>
    static void Fresh(params string[] extra)
    {
        Host.Fresh();
        LocalizationManager.SetLanguages(Langs.Concat(extra).ToArray());
    }

    /// <summary>
    /// Both actions run in one state, set before get, so the result is the ID after the switch;
    /// other tests also call this just to change language, for example SetGet(2) for French.
    /// </summary>
    static int SetGet(int id)
    {
        var got = new FsmInt();
        Host.RunState(new PMSetLanguageFromID { languageID = id }, new PMGetLanguageID { languageID = got });
        return got.Value;
    }

    /// <summary>
    /// ID 0 is unknown and comes back as 1 with English active. German is set first, so the test
    /// shows the fallback goes to English rather than keeping the current language.
    /// </summary>
    [Theory]
    [InlineData(1, 1)]
    [InlineData(2, 2)]
    [InlineData(3, 3)]
    [InlineData(4, 4)]
    [InlineData(5, 5)]
    [InlineData(0, 1)]
    public void LanguageIdRoundTripsAndUnknownIdsFallToEnglish(int id, int back)
    {
        Fresh();
        LocalizationManager.CurrentLanguage = "German";
        Assert.Equal(back, SetGet(id));
        Assert.Equal(Langs[back - 1], LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void GetLanguageIdLeavesValueForLanguageWithoutId()
    {
        Fresh("Japanese");
        LocalizationManager.CurrentLanguage = "Japanese";
        // Presetting 7 shows the action leaves the variable untouched rather than writing 0 when
        // the language has no ID.
        var got = new FsmInt { Value = 7 };
        Host.RunState(new PMGetLanguageID { languageID = got });
        Assert.Equal(7, got.Value);
    }

    // Fills an inactive object's component, then activates it.
    static T Add<T>(GameObject go, Action<T> fill) where T : Component
    {
        // Adding the component to an active object would run its enable hooks at once with empty
        // arrays; deactivating first delays them until fill has set the data.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        fill(c);
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void LocalisersFollowLanguageChangesAndFallBackToFirstEntry()
    {
        Fresh("Japanese", "Arabic");
        Vector3 v1 = new Vector3(1, 2, 3), v2 = new Vector3(4, 5, 6), v3 = new Vector3(7, 8, 9);
        Vector2 s1 = new Vector2(1, 1), s2 = new Vector2(2, 3);
        var pos = Add<PosLocalise>(new GameObject("pos"), c => c.positions = new[] {
            new LanguagePosition { language = "English", pos = v1 },
            new LanguagePosition { language = "FR DE IT ES NL PR ", pos = v2 },
            new LanguagePosition { language = "Japanese", pos = v3 } }).transform;
        var ui = (RectTransform)Add<PosLocalise>(new GameObject("ui", typeof(RectTransform)), c => c.positions = new[] {
            new LanguagePosition { language = "EN", pos = v1 }, new LanguagePosition { language = "French", pos = v2 } }).transform;
        var scale = Add<ScaleLocalise>(new GameObject("scale"), c => c.scales = new[] {
            new LanguageScale { language = "EN", scale = v1 }, new LanguageScale { language = "JP KO CN TW", scale = v3 } }).transform;
        var textGo = new GameObject("size");
        var tx = new GameObject("t").AddComponent<TextMeshPro>();
        tx.transform.SetParent(textGo.transform);
        // The text is an inactive child of the object carrying SizeLocalise, yet it still gets
        // sized. Its own spacing of 1 is what must return for a language whose entry sets none.
        tx.gameObject.SetActive(false);
        tx.characterSpacing = 1;
        Add<SizeLocalise>(textGo, c => c.sizes = new[] {
            new LanguageTextSize { language = "English", size = 20 },
            new LanguageTextSize { language = "French", size = 12, useCharDist = true, charDist = 3, lineDist = 9 } });
        var spriteGo = new GameObject("sprite");
        var sr = spriteGo.AddComponent<SpriteRenderer>();
        Add<SpriteSizeLocalise>(spriteGo, c => c.sizes = new[] {
            new LanguageSpriteSize { language = "English", size = s1 }, new LanguageSpriteSize { language = "TR RU", size = s2 } });
        var box = (RectTransform)Add<UISizeLocalise>(new GameObject("box", typeof(RectTransform)), c => c.sizes = new[] {
            new LanguageUISize { language = "English", size = s1 }, new LanguageUISize { language = "French", size = s2 } }).transform;

        // Activation alone applies the English entries.
        Assert.Equal(v1, pos.position);
        Assert.Equal(20, tx.fontSize);
        SetGet(2);
        // French picks the multi-code entry for pos and the explicit French ones for ui, size and
        // box. Scale has no French entry, so it falls back to its first entry v1; useCharDist sets
        // spacing 3.
        Assert.Equal((v2, v2, v1, 12f, 3f, 0f, s2), (pos.position, ui.anchoredPosition3D, scale.localScale, tx.fontSize, tx.characterSpacing, tx.lineSpacing, box.sizeDelta));
        LocalizationManager.CurrentLanguage = "Japanese";
        // Japanese matches pos directly and scale through its "JP" code. ui has no match and
        // returns to its first entry v1.
        Assert.Equal((v3, v3, v1), (pos.position, scale.localScale, ui.anchoredPosition3D));
        // Russian is not in the registered list, yet setting it still selects the sprite's "TR RU"
        // entry.
        LocalizationManager.CurrentLanguage = "Russian";
        Assert.Equal(s2, sr.size);
        // Arabic matches no entry, so every localiser returns to its first one.
        LocalizationManager.CurrentLanguage = "Arabic";
        // English sets no spacing, so the text's own comes back
        Assert.Equal((v1, s1, s1, 20f, 1f), (pos.position, sr.size, box.sizeDelta, tx.fontSize, tx.characterSpacing));
    }

    [Fact]
    public void DisabledLocaliserIgnoresChangesAndCatchesUpOnEnable()
    {
        Fresh();
        var scale = Add<ScaleLocalise>(new GameObject("s"), c => c.scales = new[] {
            new LanguageScale { language = "English", scale = Vector3.one }, new LanguageScale { language = "German", scale = Vector3.zero } });
        // While disabled, the language change is not applied; re-enabling applies the language
        // that is current at that moment.
        scale.enabled = false;
        LocalizationManager.CurrentLanguage = "German";
        Assert.Equal(Vector3.one, scale.transform.localScale);
        scale.enabled = true;
        Assert.Equal(Vector3.zero, scale.transform.localScale);
    }

    /// <summary>
    /// Takes flat triples of term, language and text. TryAdd keeps the first inner dictionary for a
    /// repeated term, so later triples add languages to it; a repeated term and language pair
    /// overwrites the text.
    /// </summary>
    static void Terms(params string[] termLangText)
    {
        var t = new Dictionary<string, Dictionary<string, string>>();
        for (int i = 0; i < termLangText.Length; i += 3)
        {
            t.TryAdd(termLangText[i], new Dictionary<string, string>());
            t[termLangText[i]][termLangText[i + 1]] = termLangText[i + 2];
        }
        LocalizationManager.SetTerms(t);
    }

    /// <summary>
    /// The "old" text and the default TopLeft alignment let tests see whether Set changed either
    /// one.
    /// </summary>
    static TMP_Text Text(TA a = TA.TopLeft)
    {
        var t = new GameObject("text").AddComponent<TextMeshProUGUI>();
        t.alignment = a;
        t.text = "old";
        return t;
    }

    [Fact]
    public void ManualLocaliseShowsTranslationOfTheCurrentLanguage()
    {
        Fresh("Arabic");
        Terms("title", "English", "Crow Country", "title", "Arabic", "abc\ndef");
        var go = new GameObject("m");
        var text = go.AddComponent<TextMeshProUGUI>();
        text.alignment = TA.BottomLeft;
        // The component is set to upper-case its output, so the English term is shown as "CROW
        // COUNTRY".
        Add<ManualLocalise>(go, c => { c.locID = "title"; c.toUpper = true; });
        Assert.Equal("CROW COUNTRY", text.text);
        Assert.False(text.isRightToLeftText);
        LocalizationManager.CurrentLanguage = "Arabic";
        // Toggling the object re-applies the text for the newly current language.
        go.SetActive(false);
        go.SetActive(true);
        // Each line is reversed in place and keeps its position, then upper-cased: "abc\ndef"
        // becomes "CBA\nFED". The alignment is mirrored from BottomLeft to BottomRight.
        Assert.Equal("CBA\nFED", text.text);
        Assert.True(text.isRightToLeftText);
        Assert.Equal(TA.BottomRight, text.alignment);
    }

    [Theory]
    [InlineData("English", "missing", "dev", "dev")]
    [InlineData("English", "missing", null, null)]
    [InlineData("DevTest", "t", "dev", "dev")]
    [InlineData("DevTest", "t", null, null)]
    [InlineData("French", "t", "dev", "Bonjour\nici")]
    public void SetLocalisedTextFallsBackToDevText(string lang, string term, string dev, string shown)
    {
        // Cases: English has neither term, so the dev text shows, or null when dev is null.
        // DevTest shows the dev text even though it has an entry for t. French shows its
        // translation with the line break kept.
        Fresh("DevTest");
        Terms("t", "French", "Bonjour\nici", "t", "DevTest", "x");
        LocalizationManager.CurrentLanguage = lang;
        var t = Text();
        SetLocalisedText.Set(t, term, TT.CENTER, false, dev);
        Assert.Equal(shown, t.text);
        // When nothing is shown, the alignment stays TopLeft; otherwise CENTER turns TopLeft into
        // Top.
        Assert.Equal(string.IsNullOrEmpty(shown) ? TA.TopLeft : TA.Top, t.alignment);
    }

    /// <summary>
    /// The target sets the horizontal side while the vertical row of the old alignment is kept, as
    /// with BottomRight and CENTER giving Bottom. For right-to-left languages, LEFT and RIGHT swap
    /// and CENTER stays.
    /// </summary>
    [Theory]
    [InlineData("English", TA.Center, TT.LEFT, TA.Left, false)]
    [InlineData("English", TA.BottomRight, TT.CENTER, TA.Bottom, false)]
    [InlineData("English", TA.TopJustified, TT.RIGHT, TA.Right, false)]
    [InlineData("Arabic", TA.TopLeft, TT.LEFT, TA.TopRight, true)]
    [InlineData("Arabic", TA.Bottom, TT.RIGHT, TA.BottomLeft, true)]
    [InlineData("Hebrew", TA.Right, TT.CENTER, TA.Center, true)]
    public void AlignmentKeepsRowAndMirrorsForRightToLeft(string lang, TA from, TT target, TA to, bool rtl)
    {
        Fresh("Arabic", "Hebrew");
        Terms("t", lang, "ab");
        LocalizationManager.CurrentLanguage = lang;
        var t = Text(from);
        // The flag starts opposite to the expected value, so Set must write it in both directions.
        t.isRightToLeftText = !rtl;
        SetLocalisedText.Set(t, "t", target);
        Assert.Equal(to, t.alignment);
        Assert.Equal(rtl, t.isRightToLeftText);
        Assert.Equal(rtl ? "ba" : "ab", t.text);
    }

    [Fact]
    public void RightToLeftTextIsReversedThenUpperCasedWithoutLineBreaks()
    {
        Fresh("Arabic");
        Terms("t", "Arabic", "ab\ncd");
        LocalizationManager.CurrentLanguage = "Arabic";
        var t = Text();
        // With the last flag true, each line is reversed and the break dropped: "ab\ncd" gives
        // "ba" and "dc", joined as "badc", then upper-cased.
        SetLocalisedText.Set(t, "t", TT.LEFT, true, null, true);
        Assert.Equal("BADC", t.text);
    }

    /// <summary>
    /// Takes the first vertex colour's alpha of each visible character from mesh 0. Spaces are not
    /// visible, so "ab cd" yields four values.
    /// </summary>
    static byte[] Alphas(TMP_Text t)
    {
        var info = t.textInfo;
        var a = new List<byte>();
        foreach (var c in info.characterInfo)
            if (c.isVisible) a.Add(info.meshInfo[0].colors32[c.vertexIndex].a);
        return a.ToArray();
    }

    static TextMeshPro TyperText(string s, bool random, bool reset = false)
    {
        var go = new GameObject("typer");
        var t = go.AddComponent<TextMeshPro>();
        t.text = s;
        var ty = go.AddComponent<TextMeshProTyperScript>();
        ty.revealRate = 4;
        ty.alphaRate = 30; // a character fades in over 0.5 s
        ty.isRandomOrder = random;
        ty.resetOnEnable = reset;
        return t;
    }

    [Fact]
    public void TyperRevealsInOrderCompletesAndRestartsOnReenable()
    {
        Fresh();
        var t = TyperText("ab cd", false, true);
        Engine.Frame(0.25f);
        // After 0.25 s nothing has started fading in yet.
        Assert.Equal(new byte[] { 0, 0, 0, 0 }, Alphas(t));
        Engine.Frame(0.25f); Engine.Frame(0.25f);
        var a = Alphas(t);
        // By 0.75 s the first character is ahead of the second, the second has started, and the
        // third is still hidden.
        Assert.True(a[0] > a[1] && a[1] > 0 && a[2] == 0, string.Join(",", a));
        for (int i = 0; i < 3; i++) Engine.Frame(0.25f);
        Assert.Equal(new byte[] { 255, 255, 255, 255 }, Alphas(t));
        // Right after all characters reach 255, the text's own alpha is still 0; only after 300
        // more frames is it 1.
        Assert.Equal(0, t.alpha);
        for (int i = 0; i < 300; i++) Engine.Frame(0.25f);
        Assert.Equal(1, t.alpha);
        Assert.Equal(new byte[] { 255, 255, 255, 255 }, Alphas(t));
        t.gameObject.SetActive(false);
        // resetOnEnable was set, so re-enabling restarts the reveal from zero.
        t.gameObject.SetActive(true);
        Engine.Frame(0.25f);
        Assert.Equal(new byte[] { 0, 0, 0, 0 }, Alphas(t));
    }

    [Fact]
    public void TyperInRandomOrderRevealsOutOfOrder()
    {
        Fresh();
        // A fixed seed makes the random reveal order the same on every run.
        UnityEngine.Random.InitState(3);
        var t = TyperText("abcdefghij", true);
        bool outOfOrder = false;
        for (int i = 0; i < 320; i++)
        {
            Engine.Frame(0.25f);
            var a = Alphas(t);
            // Any frame where a later character is brighter than an earlier one counts as out of
            // order; 320 frames of 0.25 s is long enough to finish.
            for (int k = 1; k < a.Length; k++) outOfOrder |= a[k] > a[k - 1];
        }
        Assert.True(outOfOrder);
        Assert.Equal(1, t.alpha);
    }

    [Fact]
    public void WiperPassesAcrossALineOfText()
    {
        Fresh();
        var go = new GameObject("wipe");
        var t = new GameObject("line").AddComponent<TextMeshPro>();
        t.transform.SetParent(go.transform);
        t.fontSize = 10; // each character 6 wide, centres at 3, 9, 15
        t.text = "abc";
        var w = go.AddComponent<TextMeshProWiperScript>();
        w.startPoint = new Vector2(0, 0);
        w.wipeSpeed = 10;
        w.alphaFadeWidth = 2;
        Engine.Frame(0.1f);
        Assert.Equal(new byte[] { 0, 0, 0 }, Alphas(t));
        Engine.Frame(0.3f);
        Engine.Frame(0.5f); // edge at 4: 1 behind the first centre
        // The fade width is 2, so an edge 1 past the centre gives half of 255, truncated to 127.
        Assert.Equal(new byte[] { 127, 0, 0 }, Alphas(t));
        Engine.Frame(1f); // edge at 9
        // At edge 9 the first centre is 6 behind, beyond the fade width, so it is full; the second
        // centre sits exactly on the edge and is still 0.
        Assert.Equal(new byte[] { 255, 0, 0 }, Alphas(t));
        Engine.Frame(1f); // edge at 19
        Assert.Equal(new byte[] { 255, 255, 255 }, Alphas(t));
    }

    [Fact]
    public void JsonParsesNestedTextAndPrintsItBack()
    {
        Host.Fresh();
        var n = JSON.Parse(" {\"name\":\"Cr\\\"ow\\n\\u0041\", \"list\":[1, -2.5e1, {\"deep\":true}, [], null], \"o\":{} } ");
        Assert.Equal("Cr\"ow\nA", n["name"].Value);
        Assert.Equal(1, n["list"][0].AsInt);
        Assert.Equal(-25f, n["list"][1].AsFloat);
        Assert.True(n["list"][2]["deep"].AsBool);
        Assert.Equal(0, n["list"][3].Count);
        // The null literal is kept as the string "null", while a missing key compares equal to
        // null.
        Assert.Equal("null", n["list"][4].Value);
        Assert.True(n["missing"] == null);
        string flat = n.ToString();
        // Printing quotes every value, numbers and booleans included, and keeps number text as
        // written, such as "-2.5e1".
        Assert.Equal("{\"name\":\"Cr\\\"ow\\nA\", \"list\":[ \"1\", \"-2.5e1\", {\"deep\":\"true\"}, [  ], \"null\" ], \"o\":{}}", flat);
        Assert.Equal(flat, JSON.Parse(flat).ToString());
        // The indented form from ToString("") parses back to the same flat text.
        Assert.Equal(flat, JSON.Parse(n.ToString("")).ToString());
        // The indented form puts each nesting level three spaces deeper.
        Assert.Equal("{ \n   \"a\" : [ \n      \"1\"\n   ]\n}", JSON.Parse("{\"a\":[1]}").ToString(""));
    }

    [Fact]
    public void JsonSerializeWritesTagsCountsAndText()
    {
        Host.Fresh();
        var ms = new MemoryStream();
        JSON.Parse("{\"k\":[\"v\",{}]}").Serialize(new BinaryWriter(ms));
        var e = new MemoryStream();
        var w = new BinaryWriter(e);
        // Layout: a tag byte, then an int count for classes and arrays. Each class child writes
        // its key before itself, and values are length-prefixed BinaryWriter strings.
        w.Write((byte)JSONBinaryTag.Class); w.Write(1); w.Write("k");
        w.Write((byte)JSONBinaryTag.Array); w.Write(2);
        w.Write((byte)JSONBinaryTag.Value); w.Write("v");
        w.Write((byte)JSONBinaryTag.Class); w.Write(0);
        Assert.Equal(e.ToArray(), ms.ToArray());
    }

    [Fact]
    public void JsonMissingChildIsCreatedOnFirstWrite()
    {
        Host.Fresh();
        var n = JSON.Parse("{}");
        var lazy = n["a"]["b"];
        // Reading a missing chain does not add it to the parent.
        Assert.Equal(0, n.Count);
        lazy.Value = "x";
        // Writing index 5 of a missing array appends at position 0 rather than padding with empty
        // slots.
        n["list"][5] = "y";
        Assert.Equal("{\"a\":{\"b\":\"x\"}, \"list\":[ \"y\" ]}", n.ToString());
    }

    [Fact]
    public void JsonBlankTextIsNullAndMalformedTextThrows()
    {
        Host.Fresh();
        Assert.Null(JSON.Parse("  \n"));
        foreach (var s in new[] { "{\"a\" 1}", "[1 2]", "\"open", "[1]x", "\"\\u12\"" })
            Assert.Throws<FormatException>(() => JSON.Parse(s));
    }

    [Fact]
    public void ParseCsvSkipsHeaderAndBlankLinesAndStripsQuotes()
    {
        Host.Fresh();
        // Fields are split on tabs, so the quoted comma stays inside its field. A trailing tab
        // gives an empty last field, and the header line and blank lines are dropped.
        var rows = FileUtils.ParseCSV(new TextAsset("id\tname\n\n1\t\"Crow, big\"\n\n2\tMara\t\n"));
        Assert.Equal(2, rows.Length);
        Assert.Equal(new[] { "1", "Crow, big" }, rows[0]);
        Assert.Equal(new[] { "2", "Mara", "" }, rows[1]);
        // Passing 0 keeps the first line, so all three lines become rows.
        Assert.Equal(3, FileUtils.ParseCSV(new TextAsset("a\nb\nc"), 0).Length);
    }

    static void InCulture(string name, Action a)
    {
        // The old culture is restored in finally, so a failing action cannot leave later tests in
        // de-DE.
        var old = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try { a(); }
        finally { CultureInfo.CurrentCulture = old; }
    }

    [Theory]
    [InlineData("1,234.5", 1234.5f)]
    [InlineData(" -2e3 ", -2000f)]
    [InlineData("0,4", 4f)]
    [InlineData("abc", 7f)]
    public void ConvertStringToFloatIgnoresTheCurrentCulture(string s, float expected)
    {
        Host.Fresh();
        var f = new FsmFloat { Value = 7 };
        // In de-DE the comma would be the decimal separator, but here it is not: "1,234.5" reads
        // as 1234.5 and "0,4" as 4. Whitespace and exponents are accepted, and unparsable text
        // leaves the preset 7.
        InCulture("de-DE", () => Host.RunState(new ConvertStringToFloat { floatVariable = f, stringValue = s }));
        Assert.Equal(expected, f.Value);
    }

    [Fact]
    public void ConvertStringToFloatEveryFrameFollowsTheString()
    {
        Host.Fresh();
        var f = new FsmFloat();
        // The implicit conversion creates the variable, and changing its Value later is seen by
        // the action.
        FsmString s = "1.5";
        Host.RunState(new ConvertStringToFloat { floatVariable = f, stringValue = s, everyFrame = true });
        s.Value = "2.5";
        // With everyFrame set, the action reads the string again on each frame.
        Engine.Frame();
        Assert.Equal(2.5f, f.Value);
    }

    [Fact]
    public void CheckStringToFloatLogsTheCultureResults()
    {
        Host.Fresh();
        var w = new StringWriter();
        var old = Console.Out;
        Console.SetOut(w);
        // An empty culture name selects the invariant culture for the current result. Console.Out
        // is restored even if the test throws.
        try { InCulture("", () => new GameObject("c").AddComponent<CheckStringToFloat>().DoTest()); }
        finally { Console.SetOut(old); }
        Assert.Equal(new[] { "Result (current): 0.4", "Result (en): 0.4", "Result (fr): 0", "Result (es): 4" },
            w.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }
}
