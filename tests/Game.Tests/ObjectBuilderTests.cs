/*
 * Feeds JSON replies written inline through ObjectBuilder and checks the resulting models. A user
 * reply is deserialized into JsonAbstractDataArray, and its first data item becomes a User. A
 * level template is filled with different kinds and image lists to show which combinations IsValid
 * accepts.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class ObjectBuilderTests
{
    [Fact]
    public void UserReplyBecomesTheUser()
    {
        // The reply carries no message field, so parsed.message stays null, and it has no field
        // for a move.
        string reply = "{\"status_code\":200,\"data\":[{\"name\":\"Ann\",\"energy\":4,\"softCoin\":120,\"hardCoin\":7," +
                       "\"tutorialStep\":5,\"isTutorialCompleted\":false,\"inCity\":true,\"progress\":{\"stars\":9,\"city\":2,\"steps\":31}}]}";

        JsonAbstractDataArray parsed = JsonConvert.DeserializeObject<JsonAbstractDataArray>(reply);
        User user = ObjectBuilder.BuildUser(parsed.data[0]);

        Assert.Null(parsed.message);
        Assert.Equal("Ann", user.Name);
        Assert.Equal(4, user.Energy);
        Assert.Equal(7, user.HardCoin);
        Assert.Equal(5, user.TutorialStep);
        Assert.True(user.InCity);
        // InMove comes out false when the reply says nothing about a move.
        Assert.False(user.InMove);
        Assert.Equal(9, user.Progress.stars);
    }

    [Fact]
    public void LevelIsPlayableOnlyWithAKnownKindAndBothImages()
    {
        string images = "[{\"type\":\"FULL_HD\",\"url\":\"u1\",\"hash\":\"h1\"},{\"type\":\"PREVIEW_HD\",\"url\":\"u2\",\"hash\":\"h2\"}]";
        // The doubled braces are literal braces for string.Format: {0} receives the level's kind
        // and {1} its image array.
        string level = "{{\"name\":\"L1\",\"type\":\"{0}\",\"complexity\":\"EASY\",\"maxSteps\":30,\"minSteps\":9," +
                       "\"ratio\":{{\"x\":3,\"y\":3}},\"images\":{1}}}";

        Level playable = ObjectBuilder.BuildLevel(JToken.Parse(string.Format(level, "SLIDE", images)));

        Assert.True(playable.IsValid());
        Assert.Equal(LevelType.SLIDE, playable.Type);
        // GetImage picks an image by its type, so PREVIEW_HD returns the second entry, whose url
        // is u2.
        Assert.Equal("u2", playable.GetImage(ImageEntityType.PREVIEW_HD).Url);
        // A kind other than SLIDE (here SPIRAL) and an empty image array each make the level
        // invalid.
        Assert.False(ObjectBuilder.BuildLevel(JToken.Parse(string.Format(level, "SPIRAL", images))).IsValid());
        Assert.False(ObjectBuilder.BuildLevel(JToken.Parse(string.Format(level, "SLIDE", "[]"))).IsValid());
    }
}
