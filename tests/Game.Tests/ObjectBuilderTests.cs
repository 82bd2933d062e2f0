using Newtonsoft.Json;
using Xunit;

public class ObjectBuilderTests
{
    [Fact]
    public void UserReplyBecomesTheUser()
    {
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
        Assert.False(user.InMove);
        Assert.Equal(9, user.Progress.stars);
    }
}
