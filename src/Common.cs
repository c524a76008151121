/*
 * Shared helpers plus the plain data types used in level loading and game state.
 * getLevelInfoFromXML turns one level's XML into an XMLLevelInfo holding the grid of cell codes,
 * star thresholds, boosts and goal, and CellGrid.init later reads that grid. The XML comes from
 * the updates directory when downloads are enabled and the file exists, and otherwise from
 * Resources. getXMLLevelsCount counts consecutive levels across both sources, and LevelInfo adds
 * per-player stars and high score, which raise change events.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
 
public class Common
{
	/// <summary>
	/// Works for negatives too: -3 % 2 is -1, which is not 0.
	/// </summary>
	public static bool isOdd (int num)
	{
		return !(num % 2 == 0);
	}
	
	/// <summary>
	/// Truncates toward zero first, so 3.7 and -3.7 are tested as 3 and -3.
	/// </summary>
	public static bool isOdd (float num)
	{
		return isOdd ((int)num);
	}
	
	/// <summary>
	/// Counts up from Level_1 and stops at the first number missing from both Resources and the
	/// updates directory. With levels 1 to 5 present and 6 absent it returns 5, even if 7 exists.
	/// </summary>
	public static int getXMLLevelsCount ()
	{
		int count = 0;
		
		while (Resources.Load ("LevelsXml/" + "Level_"  + (count + 1)) != null || File.Exists(GlobalDataKeeper.runtime.updatesDirectory + "Level_" + (count + 1) + ".xml"))
			count ++;
		return count;
	}
	
	/// <summary>
	/// Returns null when neither source has the level. The "downloadLevels" preference defaults to
	/// 1, so a downloaded file is preferred unless the preference is set to 0.
	/// </summary>
	public static XMLLevelInfo getLevelInfoFromXML (int levelNum)
	{
		
		bool isUpdated = false;
		XMLLevelInfo info = null;
			
		bool downloadLevels = !(PlayerPrefs.GetInt ("downloadLevels", 1) == 0);
	
		string levelPath = "LevelsXml/" + "Level_" + levelNum;
		TextReader sr = null;
		if (downloadLevels && File.Exists (GlobalDataKeeper.runtime.updatesDirectory + "Level_" + levelNum + ".xml"))
		{
			sr = new StreamReader (GlobalDataKeeper.runtime.updatesDirectory + "Level_" + levelNum + ".xml");
			isUpdated = true;
		}
		else 
		{
			UnityEngine.Object levelResource = Resources.Load (levelPath, typeof (TextAsset));
			if (levelResource == null)
				return info;
			TextAsset textAsset = levelResource as TextAsset;
			sr = new StringReader(textAsset.text);
			isUpdated = false;
		}
		
		using XmlTextReader reader = new XmlTextReader(sr);
		reader.XmlResolver = null;
		info = new XMLLevelInfo ();
		info.isDownloaded = isUpdated;
		info.bubblesField = new List<List<int>>();
		info.boosts = new List<BoostInfo>();
		info.stars = new List<XMLStarInfo>();
		info.goal = new GoalInfo ();
		while(reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element)
			{
				// Level must come before BlocksList, because it sets width and fills every cell
				// with -1 (empty).
				if (reader.Name == "Level")
				{
					info.width = int.Parse(reader.GetAttribute("birdsInRow"));
					info.height = int.Parse(reader.GetAttribute("rowsCount"));
					for (int i = 0; i < info.height; ++i)
					{
						List<int> row = new List<int> ();
						info.bubblesField.Add (row);
						for (int j = 0; j < info.width; ++j)
							row.Add(-1);
					}
					info.bubblesCount = int.Parse(reader.GetAttribute("birdsCount"));
					// A count of 0 is replaced with 35 and logged.
					if (info.bubblesCount == 0)
					{
						info.bubblesCount = 35;
						Debug.LogWarning (string.Format ("Level: {0}, birdsCount = 0", levelNum));
					}
					info.backgroundImage = reader.GetAttribute("backgroundImage");
				}
				if (reader.Name == "BlocksList")
				{
					while(reader.MoveToNextAttribute())
					{
						// Each attribute name carries a 1-based cell number after its first
						// character. With width 10, number 23 becomes index 22, which is row 2,
						// column 2.
						int curBubbleNumFrom0 = int.Parse(reader.Name.Remove(0,1)) - 1;
						int lineNum = curBubbleNumFrom0 / info.width;
						int linePos = curBubbleNumFrom0 % info.width;
						int value = int.Parse(reader.Value);
						info.bubblesField[lineNum][linePos] = value;
					}
				}
				
				if (reader.Name == "Threshold")
				{
					XMLStarInfo starLevel = new XMLStarInfo();
					starLevel.starsNum = int.Parse(reader.GetAttribute ("star"));
					starLevel.nedeedPoints = int.Parse(reader.GetAttribute ("points"));
					starLevel.gainedBananas = int.Parse(reader.GetAttribute ("coins"));
					info.stars.Add (starLevel);
				}
				if (reader.Name == "Boost")
				{
					string id = "B_" + reader.GetAttribute ("id");
					
					// Entries whose id is RAINBOW_BUBBLE are skipped, while EXTRA_BBLS below is
					// loaded as B_RAINBOW_BUBBLE.
					if (id == "B_RAINBOW_BUBBLE") continue;
					
					BoostInfo resInfo = new BoostInfo();
					resInfo.count = int.Parse(reader.GetAttribute ("count"));
					resInfo.price = int.Parse(reader.GetAttribute ("price"));
					
					// Only "Coin" maps to Bananas; any other value, including a missing attribute,
					// means Gems.
					if (reader.GetAttribute ("currency") == "Coin")
						resInfo.currency = BoostInfo.CurrencyType.Bananas;
					else resInfo.currency = BoostInfo.CurrencyType.Gems;
					
					if (id == "B_EXTRA_BBLS")
						id = "B_RAINBOW_BUBBLE";
					
					// The id is matched against enum member names, and ids with no matching member
					// are logged and dropped.
					if (Enum.IsDefined(typeof (BoostInfo.Type), id))
					{
						resInfo.type = (BoostInfo.Type) Enum.Parse(typeof (BoostInfo.Type), id);
						info.boosts.Add (resInfo);
					}
					else
					{
						Debug.Log (
							string.Format ("level: {0}; can't find \"{1}\"", levelNum, id));
					}
				}
				
				if (reader.Name == "goal")
				{
					info.goal.type = (GoalInfo.Type) int.Parse(reader.GetAttribute ("gtype"));
					if (reader.GetAttribute ("tball") != null)
						info.goal.info = int.Parse (reader.GetAttribute ("tball"));
					// Reads the goal's text content, which also moves the reader past the element.
					info.goal.text = reader.ReadElementContentAsString();
				}
			}
		}
		
		// Thresholds are sorted by star count whatever their order in the file.
		info.stars = info.stars.OrderBy((XMLStarInfo a) => a.starsNum).ToList();
		reader.Close();
		return info;
	}
	
	/// <summary>
	/// Types not listed here, such as B_SNEAK_PEAK and EMPTY, return "#undef".
	/// </summary>
	public static string getBoostDescription (BoostInfo.Type boostType)
	{
		string res = "#undef";
		if (boostType == BoostInfo.Type.B_3_BUBBLE_SWAP)
			res = "3-bubble swap";
		if (boostType == BoostInfo.Type.B_ANTI_BATS)
			res = "Anti-Bats";
		if (boostType == BoostInfo.Type.B_BOMB_BUBBLE)
			res = "Bomb Bubbles";
		if (boostType == BoostInfo.Type.B_BREAK_STONE)
			res = "Break Stone Bubbles";
		if (boostType == BoostInfo.Type.B_DOUBLE_SCORE)
			res = "Double Score";
		if (boostType == BoostInfo.Type.B_LAVA_BUBBLE)
			res = "Lava Bubbles";
		if (boostType == BoostInfo.Type.B_LONG_LINE)
			res = "Long Aim line boost";
		if (boostType == BoostInfo.Type.B_MATCHING_BUBBLES)
			res = "Matching Bubbles";
		if (boostType == BoostInfo.Type.B_RAINBOW_BUBBLE)
			res = "Plus 8 bubbles";
		if (boostType == BoostInfo.Type.B_UNDO)
			res = "Undo Last Move";
		
		return res;
	}
	
	public static void printCallStack ()
	{ 
	}
}

/// <summary>
/// Plain data holding a snapshot of grid, controller and data-keeper values, with no behaviour of
/// its own.
/// </summary>
public class ActiveGameState
{
		
	//GridCell
	public int gridWidth;
	public int gridHeight;
	public Vector2 gridSizeInUnits;
	public Vector3 gridPosition;
	public List<List<int>> gridBubbles;
	
	//gamecontroller
	public int GCAvailableBubbles;
	public int GCScore;
	public List<BoostInfo> GCBoostQueue;
	public BoostInfo GCCurBoost;
	public int GCBubblesCountBeforeLaunch;
	public int GCPuppingSquence;
	public bool GCGGridContainsPrisonBubbles;
	public List<string> GCBallsSpriteNameQueue;
	public int GCActiveBabiesCount;
	
	//GlobalKeep 
	public int GDKBananasCount;
	public int GDKGemsCount;
}

public class LevelInfo
{
	public int num;
	private int _gainedStars;
	private int _playerHighScore;
	public List<HighscoreEntry> scoreBoard;

	public List<BoostInfo> buyedBoosts;
	public XMLLevelInfo staticInfo;
	
	public delegate void IntValueChanged (int newValue);

	public event IntValueChanged event_starsChanged;
	public event IntValueChanged event_playerHighScoreChanged;
	
	public int gainedStars
	{
		get {return this._gainedStars;}
		// The event fires only on a real change and before the field is stored, so a handler that
		// reads gainedStars still sees the old value.
		set 
		{
			if (this._gainedStars != value && this.event_starsChanged != null)
				event_starsChanged (value);
			this._gainedStars = value;
		}
	}
	public int playerHighScore
	{
		get {return this._playerHighScore;}
		set 
		{
			if (this._playerHighScore != value && this.event_playerHighScoreChanged != null)
				event_playerHighScoreChanged (value);
			this._playerHighScore = value;
		}
	}
}

public class HighscoreEntry
{
	public string playerName;
	public int score;
}

public class BoostInfo
{
	public enum Type
	{
		/// <summary>
		/// Member names matter because XML boost ids are parsed by name with Enum.Parse.
		/// </summary>
		B_LONG_LINE = 0, B_RAINBOW_BUBBLE  = 1, B_DOUBLE_SCORE  = 2, B_3_BUBBLE_SWAP  = 3, B_ANTI_BATS = 4
		,	B_MATCHING_BUBBLES = 5, B_BREAK_STONE = 6, B_BOMB_BUBBLE = 7, B_LAVA_BUBBLE = 8, B_SNEAK_PEAK = 9
		,B_UNDO = 10
		
		, EMPTY = 11
	}
	
	public enum CurrencyType
	{
		Bananas = 0,
		Gems = 1
	}
	
	public CurrencyType currency;
	public Type type;
	public int price;
	public int count;
}

public class XMLLevelInfo
{
	
	public string backgroundImage;
	public List<XMLStarInfo> stars;
	public List<BoostInfo> boosts;
	public List<List<int>> bubblesField;
	public GoalInfo goal;
	public int bubblesCount;
	public int width;
	public int height;
	public bool isDownloaded;
}

public class XMLStarInfo
{
	public int starsNum;
	public int nedeedPoints;
	public int gainedBananas;
}


public class GoalInfo
{
	/// <summary>
	/// Numeric values matter because the XML gtype attribute is cast straight from its integer.
	/// </summary>
	public enum Type
	{	
		None = 0,
		PopSequence = 1,
		DontPopBallColor = 2,
		OnlyBounceShots = 3,
		DontUseSwap = 4,
		PopAllBallColor = 5
	}
	public Type type;
	public int info;
	public string text;
	public bool isCompleted;
	
	/// <summary>
	/// info stays -1 when the XML has no tball attribute.
	/// </summary>
	public GoalInfo ()
	{
		this.type = Type.None;
		this.info = -1;
		this.isCompleted = false;
	}
}

public class BubbleToDestroyInfo
{
	/// <summary>
	/// Bubbles that share a gen are removed in the same wave of CellGrid.destroyBubbles.
	/// </summary>
	public int gen;
	public Bubble bubble;
	
	public BubbleToDestroyInfo(int gen, Bubble bubble)
	{
		this.gen = gen;
		this.bubble = bubble;
	}
}
