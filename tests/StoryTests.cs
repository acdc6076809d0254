/*
 * Covers story loading from CSV, device-language texts, the translation table, the item list, the
 * tree analyzer's walk over endings, the language lookup table and channel identifiers. Story
 * writes a small CSV into the test output's Resources and loads it by name. ItemTests.Catalog
 * supplies the item the story's checks use. Tests that change Application.systemLanguage set it
 * back to English in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Supported_Languages;

public class StoryTests {
    /// <summary>
    /// A tiny story in the test output's Resources: its header in its own order and casing.
    /// </summary>
    public static Story_Holder Story() {
        // The header puts German first and English last. Fields hold quoted commas and doubled
        // quotes. Node 2 adds the key that edge d1 checks for, edge a1 requires having no key, and
        // node 7 loops onto itself through f1.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Story", "test_story.csv"), """
            German,Type,Identifier,Parent,Next,Command,Ambient,English
            ,node,1,,,,,
            "Nimm ""es"", schnell",edge,a1,1,2,check hasnoitem key,,"Take ""it"", quickly"
            ,line,,a1,,,,"One, two"
            ,edge,a2,1,3,,,Leave
            Drei,line,,a2,,,,Three
            ,node,2,,,item add key,,
            ,edge,b1,2,4,,,
            ,node,3,,,,,
            ,edge,c1,3,4,,,
            ,node,4,,,,,
            ,edge,d1,4,5,check hasitem key,,Open
            ,line,,d1,,,,Six
            ,edge,d2,4,5,,,Go
            ,node,5,,,end,,
            ,node,6,,,,,
            ,edge,g1,6,7,,,Stay
            ,edge,g2,6,4,,,Go on
            ,node,7,,,item add key,,
            ,edge,f1,7,7,,,
            """);
        return Story_Holder.GetHolder("test_story");
    }

    /// <summary>
    /// Walks every line holder down to the ones with no next node and yields their edge identifiers
    /// in walk order.
    /// </summary>
    static IEnumerable<string> Endings(Story_TreeAnalyzer.LineHolder holder) {
        return holder.nextNode == null ? new[] { holder.edge.edgeIdentifier } : holder.nextNode.lineHolder.SelectMany(Endings);
    }

    [Theory]
    [InlineData(SystemLanguage.German, "Nimm \"es\", schnell", "Drei")]
    [InlineData(SystemLanguage.Dutch, "Take \"it\", quickly", "Three")]
    public void StoryTextsFollowTheDeviceLanguage(SystemLanguage language, string option, string line) {
        Story_Holder story = Story();
        Application.systemLanguage = language;
        try {
            // Dutch is not in the CSV, so English text is used. "One, two" has no German text and
            // comes out in English even for German.
            Assert.Equal(option, story.GetEdgeByIdentifier("a1").option.text.GetText());
            Assert.Equal(line, story.GetEdgeContentByIdentifier("a2")[0].text.GetText());
            Assert.Equal("One, two", story.GetEdgeContentByIdentifier("a1")[0].text.GetText());
        } finally {
            Application.systemLanguage = SystemLanguage.English;
        }
    }

    [Fact]
    public void TranslationsFollowTheDeviceLanguage() {
        Text_Localized info = GeneralTranslationHolder.I.GetText("military_channel_hanna_info");
        Assert.Equal("Hanna, field medic. Last signal: sector 3/7", info.GetText());
        Application.systemLanguage = SystemLanguage.German;
        try {
            Assert.Equal("Hanna, Sanitäterin. Letztes Signal: Sektor 3/7", info.GetText());
            // An unknown key returns the key itself as its text.
            Assert.Equal("no_such_text", GeneralTranslationHolder.I.GetText("no_such_text").GetText());
        } finally {
            Application.systemLanguage = SystemLanguage.English;
        }
    }

    [Fact]
    public void ItemsLoadWithStartFlagsAndQuotedNotes() {
        List<Story_Item> items = Story_Holder.LoadItems();
        // Items come back in file order, with start flags, and the note keeps its quoted comma.
        Assert.Equal(new[] { "radio", "map", "v108_1_die" }, items.Select(i => i.identifier));
        Assert.Equal(new[] { true, false, false }, items.Select(i => i.isStartItem));
        Assert.Equal("The map, marked by the scouts", items[1].note);
    }

    [Fact]
    public void TreeAnalyzerCountsEndingsWithItemsRestoredBetweenBranches() {
        ItemTests.Catalog("key");
        Story_TreeAnalyzer analyzer = new Story_TreeAnalyzer();
        // From the root, a1 needs no key and leads to 2, which adds it, then 4, where d1 and d2
        // are both open. Path a2 leads through 3 to 4 without the key, which allows only d2.
        // Because the key is removed again between branches, the result is d1, d2, d2.
        Assert.Equal(new[] { "d1", "d2", "d2" }, Endings(analyzer.Analyze(Story())));
        // 7 adds the key and loops; the branch beside it starts without the key.
        Assert.Equal(new[] { "g1", "d2" }, Endings(analyzer.Analyze(Story(), "6")));
        // An edge that leads nowhere analyses no node left over from the last walk (7 loops).
        analyzer.Analyze(Story(), "7");
        // An unknown start with the flag set yields a holder with no next node.
        Assert.Null(analyzer.Analyze(Story(), "none", true).nextNode);
    }

    [Fact]
    public void LanguagesAreFoundByNameIdentifierAndDeviceLanguage() {
        // Lookups accept a name, an identifier or a SystemLanguage. "fr" is not a name, and Dutch,
        // "nl" and Portuguese give MISSING.
        Assert.Equal("de", GetLanguageIdentifier("German"));
        Assert.Equal("russian", GetLanguageName("RU"));
        Assert.Equal("ja", GetLanguageIdentifier(SystemLanguage.Japanese));
        Assert.Equal("english", DEFAULTLANGUAGE);
        Assert.True(LanguageNameSupported("French"));
        Assert.False(LanguageNameSupported("fr"));
        Assert.Equal(MISSING, GetLanguageIdentifier("dutch"));
        Assert.Equal(MISSING, GetLanguageName("nl"));
        Assert.Equal(MISSING, GetLanguageName(SystemLanguage.Dutch));
        Assert.Equal(MISSING, GetLanguageIdentifier(SystemLanguage.Portuguese));
    }

    [Theory]
    [InlineData(ChannelNames.Channels.hanna, "channel_1")]
    [InlineData(ChannelNames.Channels.military, "channel_2")]
    [InlineData((ChannelNames.Channels)2, "error")]
    public void ChannelsNameTheirStories(ChannelNames.Channels channel, string identifier) {
        // A channel value with no defined name maps to "error".
        Assert.Equal(identifier, ChannelNames.GetIdentifierForChannel(channel));
    }
}
