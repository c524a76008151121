using System.Collections.Generic;
using System.IO;
using Xunit;

public class BuildTests
{
	static string TempFile()
	{
		return Path.Combine(Path.GetTempPath(), "saver-" + System.Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void BinarySaverSavesAndLoadsThroughAFile()
	{
		string file = TempFile();
		UserInformation user = new UserInformation { id = "42", name = "Ann", currentLevel = 7 };

		BinarySaver.Save(user, file);
		UserInformation back = (UserInformation)BinarySaver.Load(file);

		Assert.Equal("42", back.id);
		Assert.Equal("Ann", back.name);
		Assert.Equal(7, back.currentLevel);
		Assert.Null(BinarySaver.Load(file + ".missing"));
		File.Delete(file);
	}

	[Fact]
	public void XmlSaverSavesAndLoadsThroughAFile()
	{
		string file = TempFile();
		UserInformation user = new UserInformation { id = "7", name = "Bo", currentLevel = 3 };

		XMLSaver<UserInformation>.Save(user, file);
		UserInformation back = XMLSaver<UserInformation>.Load(file);

		Assert.Equal("7", back.id);
		Assert.Equal("Bo", back.name);
		Assert.Equal(3, back.currentLevel);
		File.Delete(file);
	}

	[Fact]
	public void ParsingScoreSkipsTextBeforeTheArray()
	{
		Dictionary<string, int[]> scores = JSONParsers.ParsingScore("ok\n[{\"id\":\"5\",\"data\":[10,20,\"30\"]}]");

		int[] data = scores["5"];
		Assert.Equal(50, data.Length);
		Assert.Equal(new[] { 10, 20, 30, 0 }, data[0..4]);
	}
}
