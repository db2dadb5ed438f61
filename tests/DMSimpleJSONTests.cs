/*
 * Checks DMSimpleJSON from three sides: a parse, edit, serialize and reparse round trip; reads of
 * missing keys, which compare equal to null yet create their path once written to; and the static
 * ReplaceDic, which swaps string values while parsing.
 */
using System.Collections.Generic;
using DMSimpleJSON;
using Xunit;

public class DMSimpleJSONTests
{
	[Fact]
	public void ParseChangeWriteParseKeepsValuesAndNesting() {
		// 9007199254740993 is 2^53 + 1, which a double cannot hold exactly, so the AsLong check
		// below fails if the number passes through a double anywhere on the way.
		JSONNode root = JSON.Parse("{\"tables\":{\"user\":{\"gold\":\"100\",\"player\":{\"exp\":9007199254740993},"
			+ "\"fellowList\":[{\"prefab\":\"a\",\"combat\":\"1\"}]}},\"name\":\"Kim \\\"A\\\"\\n\",\"old\":true}");
		JSONNode user = root["tables"]["user"];
		// gold is saved as the string "100"; AsInt reads it as 100 and the write stores 250.
		user["gold"].AsInt = user["gold"].AsInt + 150;
		user["zenTime"].AsDouble = 0.1;
		JSONClass fellow = new JSONClass();
		fellow["prefab"] = "b";
		user["fellowList"].Add(fellow);
		root.Remove("old");

		// Reparsing the ToString output makes every check below cover the writer too, including
		// the escaped quotes and the newline in name.
		JSONNode back = JSONNode.Parse(root.ToString());

		Assert.Equal(250, back["tables"]["user"]["gold"].AsInt);
		Assert.Equal(9007199254740993L, back["tables"]["user"]["player"]["exp"].AsLong);
		Assert.Equal(0.1, back["tables"]["user"]["zenTime"].AsDouble);
		Assert.Equal(new[] { "a", "b" }, new[] { back["tables"]["user"]["fellowList"][0]["prefab"].Value, back["tables"]["user"]["fellowList"][1]["prefab"].Value });
		Assert.Equal("Kim \"A\"\n", back["name"].Value);
		Assert.False(back.AsObject.ContainsKey("old"));
	}

	[Fact]
	public void MissingKeysReadEmptyEqualNullAndAreCreatedOnWriteAtDepth() {
		JSONClass root = new JSONClass();
		JSONNode missing = root["tables"]["user"]["resultTime"];
		// The read gives a placeholder that equals null under the node's == operator yet is a real
		// object, so Value, AsInt and AsBool give "", 0 and false instead of throwing, and root
		// stays empty.
		Assert.True(missing == null);
		Assert.Equal("", missing.Value);
		Assert.Equal(0, missing.AsInt);
		Assert.False(missing.AsBool);
		Assert.Equal(0, root.Count);

		root["tables"]["user"]["resultTime"].AsInt = 600;
		JSONNode user = root["tables"]["user"];
		user["relic"].Add("cube");
		user["history"]["a"].AsBool = true;
		user["history"]["b"] = "2";

		// Numbers and booleans come out unquoted, while "2", set as a string, keeps its quotes;
		// keys follow the order they were first written.
		Assert.Equal("{\"tables\":{\"user\":{\"resultTime\":600,\"relic\":[\"cube\"],\"history\":{\"a\":true,\"b\":\"2\"}}}}", root.ToString());
		Assert.True(root["tables"]["user"]["resultTime"] != null);
	}

	[Fact]
	public void ParseAppliesReplaceDicToStringValuesAndGivesNullForNoText() {
		// ReplaceDic is static, so the finally clears it for every later parse in the run; the key
		// "hello" stays as it is and only the value is replaced.
		JSON.ReplaceDic = new Dictionary<string, string> { { "hello", "안녕" } };
		try {
			JSONNode node = JSON.Parse("{\"hello\":\"hello\",\"n\":\"x\"}");
			Assert.Equal("안녕", node["hello"].Value);
			Assert.Equal("x", node["n"].Value);
		} finally {
			JSON.ReplaceDic = null;
		}
		// Both null and empty text give a node that equals null.
		Assert.True(JSON.Parse(null) == null);
		Assert.True(JSON.Parse("") == null);
	}
}
