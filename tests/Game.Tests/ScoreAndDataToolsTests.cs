/*
 * Tests tools that work without a running game. NewScoreKeeper is checked for cut, combo, catch
 * and extra-move scores, rewinds through its history and stars from its thresholds. Segmentation
 * checks and trims per-segment XML, and UserStatsTools converts comma-separated stats to and from
 * dictionaries.
 */
using System.Collections.Generic;
using System.Xml;
using Xunit;

public class ScoreAndDataToolsTests
{
    [Fact]
    public void ScoreKeeperScoresCutsCombosAndCatchesOverTwoShapesAndRewindsACut()
    {
        // Collects every score the keeper passes to its last constructor argument.
        var updates = new List<NewScoreKeeper.NewScore>();
        var shapes = new[] { new NewScoreKeeper.ShapeScoreParameters(false, 3, 0.2f), new NewScoreKeeper.ShapeScoreParameters(false, 5, 0.2f) };
        // The first shape is given 3 as its count, yet the keeper reads back 5 and sets three star
        // thresholds.
        var keeper = new NewScoreKeeper(shapes, 1, null, null, s => updates.Add(s));
        Assert.Equal(5, shapes[0].targetSlashCount);
        Assert.Equal(new[] { 15500, 27900, 31000 }, keeper.starScores);
        // History is enabled before the first cut, so the rewinds below have steps to undo.
        keeper.EnableHistory();

        keeper.AddSliceScore(0.6f, 0.4f, 0);
        Assert.Equal(5800 + 7750, keeper.GetShapeScore(0).sliceScore);
        keeper.AddSliceScore(0.1f, 0.5f, 1);
        NewScoreKeeper.NewScore afterTwo = keeper.GetShapeScore(0);
        Assert.Equal(13550 + 7850 + 9687, afterTwo.sliceScore);
        Assert.Equal(785 + 1000, afterTwo.comboScore);
        Assert.Equal(4000, afterTwo.lastSliceScore);

        // Each rewind undoes one cut. The last reported slice score is the total halved and
        // rounded up by integer division: (13550 + 1) / 2 = 6775.
        Assert.True(keeper.RewindOneStepInHistory());
        Assert.Equal(13550, keeper.GetShapeScore(0).totalScore);
        Assert.Equal((13550 + 1) / 2, updates[updates.Count - 1].sliceScore);
        Assert.True(keeper.RewindOneStepInHistory());
        // Two cuts give two rewinds. A third rewind returns false and no stars remain.
        Assert.False(keeper.RewindOneStepInHistory());
        Assert.Equal(0, keeper.numStars);

        keeper.AddSliceScore(0.6f, 0.4f, 0);
        keeper.AddSliceScore(0.1f, 0.5f, 1);
        // Finishes shape 0, so the next cut, the catch and the extra moves count for shape 1.
        keeper.CurrentShapeFinished();
        keeper.AddSliceScore(0.15f, 0.85f, 2);
        keeper.AddBonusCaughtScore();
        keeper.AddNinjaScoreFromExtraMoves(10, 3);
        NewScoreKeeper.NewScore second = keeper.GetShapeScore(1);
        Assert.Equal(500, second.bonusCatchScore);
        Assert.Equal(3000, second.extraMoveScore);
        int total = (afterTwo.totalScore + second.totalScore);
        // The keeper's total is the mean of the two shape totals, within 3 for rounding.
        Assert.InRange(keeper.score.totalScore, total / 2 - 3, total / 2 + 3);
        // Stars follow the starScores thresholds 27900 and 31000, with at least one star below
        // them.
        Assert.Equal(keeper.score.totalScore >= 31000 ? 3 : keeper.score.totalScore >= 27900 ? 2 : 1, keeper.numStars);
        Assert.True(keeper.numStars >= 2);

        // Failing the current shape clears its score.
        keeper.CurrentShapeFailed();
        Assert.Equal(0, keeper.GetShapeScore(1).totalScore);
    }

    [Fact]
    public void ScoreKeeperLiftsAFinishingCutToTheGuaranteedScore()
    {
        // One shape, with 20000 as the third argument. A single small cut that finishes the shape
        // totals 20010 and earns one star.
        var keeper = new NewScoreKeeper(new[] { new NewScoreKeeper.ShapeScoreParameters(false, 6, 0.3f) }, 1, 20000, null, null);
        keeper.AddSliceScore(0.25f, 0.01f, 0);
        Assert.Equal(20010, keeper.GetShapeScore(0).totalScore);
        Assert.Equal(1, keeper.numStars);
    }

    static XmlDocument Xml(string s) { var d = new XmlDocument(); d.LoadXml(s); return d; }

    [Fact]
    public void SegmentationVerifiesAndKeepsTheUsersVariantOrTheDefault()
    {
        const string good = "<Root><Segment type=\"price\"><Default><Cost>10</Cost></Default><A><Cost>5</Cost></A></Segment>"
            + "<Segment type=\"news\"><Default><Item>plain</Item></Default><B><Item>b</Item></B></Segment></Root>";
        // Rejected are a segment without Default, a segment without a type, and a Default with two
        // children of the same name.
        Assert.True(Segmentation.VerifySegmentation(Xml(good)));
        Assert.False(Segmentation.VerifySegmentation(Xml("<Root><Segment type=\"price\"><A><Cost>5</Cost></A></Segment></Root>")));
        Assert.False(Segmentation.VerifySegmentation(Xml("<Root><Segment><Default><Cost>5</Cost></Default></Segment></Root>")));
        Assert.False(Segmentation.VerifySegmentation(Xml("<Root><Segment type=\"p\"><Default><C>1</C><C>2</C></Default></Segment></Root>")));

        XmlDocument doc = Xml(good);
        // Each segment is replaced by the children of the variant its type maps to, or by Default
        // when the type is not in the map. Here price takes A's Cost 5 and news keeps its default
        // Item.
        Segmentation.SegmentDocument(doc, new Dictionary<string, string> { { "price", "A" } });
        Assert.Equal("<Root><Cost>5</Cost><Item>plain</Item></Root>", doc.OuterXml);
    }

    [Fact]
    public void UserStatsStringsConvertToDictionariesAndBack()
    {
        // Alternating ids and counts. The com.game. part of each id is dropped, so
        // com.game.coins_small,2 gives coins_small 2.
        var iap = UserStatsTools.ConvertIAPStringToDictionary("com.game.coins_small,2,com.game.starter,1");
        Assert.Equal(new Dictionary<string, int> { { "coins_small", 2 }, { "starter", 1 } }, iap);
        // An odd number of parts gives an empty dictionary.
        Assert.Empty(UserStatsTools.ConvertIAPStringToDictionary("com.game.coins_small,2,odd"));
        Assert.Empty(UserStatsTools.ConvertStringToDictionary(null));
        string s = UserStatsTools.ConvertDictionaryToString(iap);
        Assert.Equal("coins_small,2,starter,1", s);
        Assert.Equal(iap, UserStatsTools.ConvertStringToDictionary(s));
        // An empty dictionary converts to null, not to an empty string.
        Assert.Null(UserStatsTools.ConvertDictionaryToString(new Dictionary<string, int>()));
    }
}
