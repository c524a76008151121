/*
 * Round-trips a user record through BinarySaver and a player record through XMLSaver, each via a
 * file in the test's Dir. It checks that loading a path with no file gives null. It also checks
 * that ParsingScore finds the score array after leading text, and that it gives an empty map when
 * the answer is an error page with no array.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using com.daltarix.madagascar.scores;

public class BuildTests : World
{
	[Fact]
	public void BinarySaverSavesAndLoadsThroughAFile()
	{
		string file = Path.Combine(Dir, "saved");
		UserInformation user = new UserInformation { id = "42", name = "Ann", currentLevel = 7 };

		BinarySaver.Save(user, file);
		UserInformation back = (UserInformation)BinarySaver.Load(file);

		Assert.Equal("42", back.id);
		Assert.Equal("Ann", back.name);
		Assert.Equal(7, back.currentLevel);
		Assert.Null(BinarySaver.Load(file + ".missing"));
	}

	[Fact]
	public void XmlSaverSavesAndLoadsThroughAFile()
	{
		string file = Path.Combine(Dir, "saved");
		PlayerDescription player = new PlayerDescription { id = "7", avatarUrl = "http://a/7.png", scorePoints = 300 };

		XMLSaver<PlayerDescription>.Save(player, file);
		PlayerDescription back = XMLSaver<PlayerDescription>.Load(file);

		Assert.Equal("7", back.id);
		Assert.Equal("http://a/7.png", back.avatarUrl);
		Assert.Equal(300, back.scorePoints);
		Assert.Null(XMLSaver<PlayerDescription>.Load(file + ".missing"));
	}

	[Fact]
	public void ParsingScoreSkipsTextBeforeTheArray()
	{
		Dictionary<string, int[]> scores = JSONParsers.ParsingScore("ok\n[{\"id\":\"5\",\"data\":[10,20,\"30\"]}]");

		int[] data = scores["5"];
		// The answer gave three values, yet the test expects an array of 50 for the id: the given
		// values fill the front, the string "30" is read as the number 30, and the entries after
		// them stay 0.
		Assert.Equal(50, data.Length);
		Assert.Equal(new[] { 10, 20, 30, 0 }, data[0..4]);
		Assert.Empty(JSONParsers.ParsingScore("<html>Service Unavailable</html>"));   // an error page: no scores
	}
}
