/*
 * Parses one JSON text with SimpleJSON and reads back strings, numbers, a boolean, nested array
 * entries and escaped quotes.
 */
using SimpleJSON;
using Xunit;

public class JsonParseTests
{

    [Fact]
    public void ParsesObjectsArraysNumbersAndStrings()
    {
        JSONNode node = JSON.Parse("{\"name\":\"Skater\",\"score\":1250,\"speed\":2.5,\"alive\":true,"
            + "\"boards\":[\"Classic\",{\"level\":3}],\"note\":\"a \\\"quoted\\\" word\"}");

        Assert.Equal("Skater", node["name"].Value);
        Assert.Equal(1250, node["score"].AsInt);
        Assert.Equal(2.5f, node["speed"].AsFloat);
        Assert.True(node["alive"].AsBool);
        Assert.Equal(2, node["boards"].Count);
        Assert.Equal("Classic", node["boards"][0].Value);
        Assert.Equal(3, node["boards"][1]["level"].AsInt);
        // Escaped quotes come back unescaped.
        Assert.Equal("a \"quoted\" word", node["note"].Value);
    }
}
