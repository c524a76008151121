/*
 * Builds and runs the hexagonal bubble field of a level. init reads the selected level's integer
 * grid, creates one Bubble per non-empty cell and labels each with its breadth-first distance to
 * the top row or to a stone bubble. destroyBubbles pops matched bubbles in timed waves, then
 * checkBubblesConnections rebuilds those distances and drops bubbles that lost their anchor. Each
 * frame, Update trims empty bottom rows, recomputes the target height through checkScreenCenter
 * and lets move slide the grid toward it. The static runtime field holds the most recently
 * awakened instance, and static helpers convert between grid cells and local positions.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class CellGrid : MonoBehaviour
{
	//How many visible strings of bubbles
	public int visibleHeight = 8;
	//speed of moving
	public float movingSpeed = 3.0f;
	
	//link to static variable 
	public static CellGrid runtime;
	//for creating grid
	public GameObject prefab_Bubble;
	public UIAtlas bubbleAtlass;
	//parent of moving balls
	public Transform movingBuubleParent;
	[HideInInspector]
	public List<string> bubbleNameSprites;
	//parents of walls
	public Transform wallLeft;
	public Transform wallRight;
	public Transform roof;
	public Transform floor;
	//for fallingbubble object creation
	public GameObject prefab_fallingBubble;
	//for baby object creation
	public GameObject prefab_Baby;
	//for bubbles creation;
	public List <GameObject> prefabs_burstAnimations;
	//for bubbles creation;
	public List <GameObject> prefabs_idleAnimations;
	//for bubbles creation;
	public List <Color> bubbleMaterialsColors;
	//true if grid is in the middle of moving animation
	private bool movementInProgress;
	public int width;
	public int height;
	public Vector2 sizeInUnits;
	/// <summary>
	/// Rows are indexed [y][x] with row 0 at the top, and a null entry is an empty cell. height is
	/// kept equal to the number of rows, and addString and checkBottomString adjust both together.
	/// </summary>
	public List<List<Bubble>> bubbles;
	//Materials used in level
	public List<int> matsUsedInLevelIndexes;
	//x distance between rows, y distance
	private static Vector2 deltaBetweenBubbles;
	//direction of the current vertical movement
	private float deltaYSign;
	//position along y axis which grid should have at the scene
	private float targetY;
	//how many bubbles contains level
	//on beginning of level
	public int normalBubbleCount;
	public int prisonBubbleCount;
	public int batBubbleCount;
	public int stoneBubbleCount;
	
	public int waterBubbleCount;
	public int unbreakableBubbleCount;
	
	/// <summary>
	/// True only when the grid is not sliding, no FallingBubble exists anywhere in the scene and no
	/// destroyBubbles run is in progress.
	/// </summary>
	public bool checksCompleted 
	{
		get {return !movementInProgress && 
				(FindObjectOfType(typeof(FallingBubble)) == null)
				&& !destroyingBubbles;}
	}
	
	/// <summary>
	/// Raised for the duration of clearGrid, and left raised after quit or destruction.
	/// </summary>
	public bool destroyed = false;
	public bool destroyingBubbles = false;
	
	/// <summary>
	/// Coroutine that consumes the list in place; entries sharing a gen must be contiguous, because
	/// each pass pops the head and every following entry with the same gen, then waits 0.06 s. Gens
	/// 0,0,1,2 give three waves about 0.06 s apart. Entries with a null bubble are skipped, and a
	/// grid slot is cleared only while its position is still inside the current rows.
	/// </summary>
	public IEnumerator destroyBubbles (List<BubbleToDestroyInfo> bubblesToDestroy, int curEshrined = -1)
	{
		int minEnshrined = MathUtil.getMinDistance(bubblesToDestroy);
		// -1 means the caller gave no value; otherwise the smaller of the two distances is the
		// level from which connectivity is rebuilt.
		if (curEshrined != -1)
			minEnshrined = Mathf.Min(minEnshrined, curEshrined);

		// checksCompleted reads this, so callers wait until the falling-off checks below have also
		// run.
		destroyingBubbles = true;
		
		while (bubblesToDestroy.Count != 0)
		{
			int curGen = bubblesToDestroy[0].gen; 
			while (bubblesToDestroy.Count != 0 && 
				   bubblesToDestroy[0].gen == curGen)
			{
				if (bubblesToDestroy [0].bubble != null)
				{
					bubblesToDestroy [0].bubble.simularDestroy ();
					int x = bubblesToDestroy [0].bubble.posInGrid.x;
					int y = bubblesToDestroy [0].bubble.posInGrid.y;
					if (y < bubbles.Count && x < bubbles [y].Count)
						bubbles [y] [x] = null;
				}
				bubblesToDestroy.RemoveAt (0);
			}
			
			yield return new WaitForSeconds(0.06f);
		}

		// Runs once after all waves, so bubbles left hanging by every removal are found together;
		// checkBottomString then drops rows the removals emptied.
		checkBubblesConnections (minEnshrined);
		checkBottomString ();
		
		destroyingBubbles = false;
	}
	
	
	void Awake () {
		runtime = this;
		
		// x spacing is 1 unit; y is (2-√3)/2-1 ≈ -0.866, so rows are √3/2 apart going down, which
		// is the spacing of tightly packed unit circles.
		deltaBetweenBubbles =  new Vector2(1,(2-Mathf.Sqrt(3))/2 - 1);
		destroyed = false;
	}
	void Start()
	{
		// init fills the grid and sizeInUnits before checkCameraSize uses that width.
		init();
		
		checkCameraSize();
		checkScreenCenter(true);
		sizeInUnits = getSizeInUnits(width, height);
		// Lifts the grid to y = 5, then computes the target without snapping, so with
		// movementInProgress set the field slides down into place over the first frames.
		transform.position = new Vector3(transform.position.x, 5, transform.position.z);
		checkScreenCenter (false);
		
		movementInProgress = true;
	}
	
	void Update()
	{
		// Runs every frame, so rows emptied from any source are trimmed and the target height
		// follows the current row count and camera.
		checkBottomString ();
		checkScreenCenter(false);
		if (movementInProgress)
			move();
	}
	
	void checkCameraSize ()
	{
		// Viewport corners at depth 10; their x difference is the visible world width.
		Vector3 topLeft = Camera.main.ViewportToWorldPoint (new Vector3 (0, 1, 10));
		Vector3 bottomRight = Camera.main.ViewportToWorldPoint (new Vector3 (1, 0 , 10)); 
		int attempts = 0;
		// Grows the orthographic size in 0.1 steps until the view is at least as wide as the grid,
		// then the second loop shrinks it until it is no wider, leaving the width at or just under
		// sizeInUnits.x. Each loop gives up after 1500 steps.
		while ((bottomRight - topLeft).x < sizeInUnits.x)
		{
			Camera.main.orthographicSize += 0.1f;
			topLeft = Camera.main.ViewportToWorldPoint (new Vector3 (0, 1, 10));
			bottomRight = Camera.main.ViewportToWorldPoint (new Vector3 (1, 0 , 10)); 		
			attempts ++;
			if (attempts > 1500)
				return;
		}
		
		checkScreenCenter(false);
		
		attempts = 0;
		while ((bottomRight - topLeft).x > sizeInUnits.x)
		{
			Camera.main.orthographicSize -= 0.1f;
			topLeft = Camera.main.ViewportToWorldPoint (new Vector3 (0, 1, 10));
			bottomRight = Camera.main.ViewportToWorldPoint (new Vector3 (1, 0 , 10)); 
			attempts ++;
			if (attempts > 1500)
				return;
		}
		checkScreenCenter(false);
	}
	
	//smooth move field if went to the center
	void move()
	{
		// Steps toward targetY at movingSpeed units per second and stops once within 0.01.
		if (Mathf.Abs(targetY - transform.position.y) > 0.01f)
			transform.position += new Vector3(0, deltaYSign * Time.deltaTime * movingSpeed, 0);
		 else
			movementInProgress = false;
		
		// If the last step passed targetY, the sign toward it flips, so the grid is snapped onto
		// targetY instead of oscillating.
		if (Mathf.Sign(targetY - transform.position.y) != deltaYSign)
		{
			transform.position = new Vector3(transform.position.x, targetY, transform.position.z);
			movementInProgress = false;
		}
		
	}
	void init()
	{ 
		// bubbles gets a fresh list here because the overload below only appends rows to it.
		LevelInfo info = GlobalDataKeeper.runtime.selectedLevel;
		
		width = info.staticInfo.width;
		height = info.staticInfo.height;
		List<List<int>> initBubbles = info.staticInfo.bubblesField;
		matsUsedInLevelIndexes = new List<int>();
		bubbles = new List<List<Bubble>>();
		
		init (initBubbles);
		sizeInUnits = getSizeInUnits(width, height);
		checkScreenCenter (true);
	}
	/// <summary>
	/// Rows are appended to bubbles, so the list must be empty (new, or after clearGrid) and width
	/// and height must match initBubbles. -1 marks an empty cell, codes 7 to 15 are special types
	/// and any other code is a normal colour. callStartForBubbles lets a caller run Bubble.Start at
	/// once for bubbles created mid-scene.
	/// </summary>
	public void init (List<List<int>> initBubbles, bool callStartForBubbles = false)
	{
		normalBubbleCount = 0;
		prisonBubbleCount = 0;
		stoneBubbleCount = 0;
		waterBubbleCount = 0;
		
		batBubbleCount = 0;
		unbreakableBubbleCount = 0;
		for (int j = 0; j < height; ++j)
		{
			bubbles.Add(new List<Bubble>());
			for (int i = 0; i < width; ++i)
			{
				
				if (initBubbles[j][i] != -1)
				{
					GameObject newBubble = Instantiate(prefab_Bubble) as GameObject;
					BubblePos bubblePosInGrid = new BubblePos();
					bubblePosInGrid.x = i;
					
					bubblePosInGrid.y = j;
					newBubble.transform.parent = transform;
					newBubble.transform.localPosition = getLocalPosition(bubblePosInGrid);
					
					// Row 3, column 7 gives "Bubble_03_07".
					newBubble.name = "Bubble_" + j.ToString("D2") + "_" + i.ToString("D2");
					
					int material = initBubbles[j][i];
					
					Bubble bubble = newBubble.GetComponent<Bubble>();
					
					bubble.setSprite(material);
					
					if (material == 7)
						bubble.bubbleType = Bubble.Type.plus;
					else if (material == 8)
						bubble.bubbleType = Bubble.Type.star;
					else if (material == 9)
						bubble.bubbleType = Bubble.Type.ice;
					else if (material == 10)
						bubble.bubbleType = Bubble.Type.mud;
					else if (material == 11)
					{
						bubble.bubbleType = Bubble.Type.stone;
						stoneBubbleCount++;
					}
					else if (material == 12)
						bubble.bubbleType = Bubble.Type.lightning;
					
					else if (material == 13)
					{
						bubble.bubbleType = Bubble.Type.water;
						waterBubbleCount++;
					}	
					else if (material == 14)
					{
						bubble.bubbleType = Bubble.Type.bat;
						batBubbleCount++;
					}
					else if (material == 15)
					{
						bubble.bubbleType = Bubble.Type.unbreakable;
						unbreakableBubbleCount++;
					}
					else
					{
						bubble.bubbleType = Bubble.Type.normal;
						
						// Each distinct normal colour code is recorded once, in order of first
						// appearance.
						if (!matsUsedInLevelIndexes.Contains(material))
							matsUsedInLevelIndexes.Add(material);
					}
						
					
					bubble.posInGrid = bubblePosInGrid;
					
					if (callStartForBubbles)
						bubble.Start();
					bubbles[j].Add(bubble);
					bubble.bubbleTypeId = material;
				}
				else
				{
					bubbles[j].Add(null);
				}
			}
			
		}
		
		sizeInUnits = getSizeInUnits(width, height);
		checkScreenCenter (true);
		// Distances are computed only after every cell exists, because the search walks
		// neighbours.
		calculateDistanceToEnshrinedBubble();
	}
		
	//Remove all bubbles, fillingbubles, moving bubbles from scene
	public void clearGrid()
	{
		// Raised while objects are torn down and lowered again at the end.
		destroyed = true;

		
		UnityEngine.Object [] movingBubblesOnTheScene = FindObjectsOfType(typeof(MovingBubble));
		
		foreach (UnityEngine.Object obj in movingBubblesOnTheScene)
		{
			GameObject toDestroy = (obj as MovingBubble).gameObject;
			if (toDestroy != null)
			{
				// Only moving bubbles on the "MovingBubble" layer are removed.
				if (toDestroy.layer == LayerMask.NameToLayer("MovingBubble"))
					DestroyImmediate(toDestroy);
			}
		}
		
		// DestroyImmediate removes the object at once, so each FindObjectOfType finds the next
		// remaining one, and the loop ends when none remain.
		while (FindObjectOfType(typeof(ScorePopupLabel)) != null)
			DestroyImmediate((FindObjectOfType(typeof(ScorePopupLabel)) as ScorePopupLabel).gameObject);
		while (FindObjectOfType(typeof(FallingBubble)) != null)
			DestroyImmediate((FindObjectOfType(typeof(FallingBubble)) as FallingBubble).gameObject);
		
		while (bubbles.Count > 0)
		{
			while (bubbles[0].Count > 0)
			{
				if (bubbles[0][0] != null)
				{
					// Flagged before destruction so the bubble goes without its usual effects.
					bubbles[0][0].destroyedWithoutEffects = true;
					GameObject toDel = bubbles[0][0].gameObject;
					bubbles[0][0] = null;
					DestroyImmediate(toDel);
				}
				bubbles[0].RemoveAt(0);
			}
			bubbles[0] = null;
			bubbles.RemoveAt(0);
		}
		destroyed = false;
	}
	
	
	/// <summary>
	/// Removes trailing rows whose entries are all null (a row with no entries counts too). It
	/// shrinks height and sizeInUnits and starts a slide so the field settles at its new size.
	/// </summary>
	public void checkBottomString()
	{
		//remove empty strings from the bottom
		while (bubbles.Count > 0 &&
			   bubbles[bubbles.Count - 1].TrueForAll((Bubble a) => 
			   { return a == null;}))
		{
			bubbles.RemoveAt(bubbles.Count - 1);
			--height;
			sizeInUnits = getSizeInUnits(width, height);
			movementInProgress = true;
		}
	}
	
	/// <summary>
	/// Bubbles farther than minEnshrined may have hung on removed bubbles, so their distances are
	/// reset to -1 and rebuilt by a search seeded with every bubble at exactly minEnshrined.
	/// Bubbles still at -1 afterwards have no path to an anchor and are dropped. With minEnshrined
	/// 2, a bubble at 5 that is still reachable through bubbles at 3 and 4 gets 5 again, and one
	/// that is cut off falls.
	/// </summary>
	public void checkBubblesConnections(int minEnshrined)
	{
		if (bubbles.Count == 0)
			return;
		
		List<Bubble> actualBubbles = new List<Bubble>();
		bubbles.ForEach((List<Bubble>a) => 
			{
				// Union builds a distinct list of every non-null bubble across all rows.
				actualBubbles = Enumerable.ToList (actualBubbles.Union (a.Where((Bubble b) => {return b != null;})));
			});
		foreach (Bubble bubble in actualBubbles)
		{
			if (bubble.distanceToEnshrinedBubble > minEnshrined)
			{
				bubble.distanceToEnshrinedBubble = -1;
			}
		}
		
		recalculateDistanceToEnshrinedBubble(minEnshrined);
		foreach (Bubble bubble in actualBubbles)
		{
			if (bubble.distanceToEnshrinedBubble == -1)
			{
				bubble.isDropped = true;
				bubble.simularDestroy();
				bubbles[bubble.posInGrid.y][bubble.posInGrid.x] = null;
			}
		}
	}
	
	/// <summary>
	/// Invisible walls 1000 units tall sit just outside the grid's left edge (x = 0) and right edge
	/// (x = sizeInUnits.x), and the roof sits above the top. The floor is detached from its parent
	/// and placed 1.5 below Lemur's position.
	/// </summary>
	private void checkScreenCenter(bool moveImmediate = false)
	{
		wallRight.localScale = new Vector3(wallRight.localScale.x, 1000, 10); 
		Vector3 rPos = wallRight.localPosition;
		rPos.x = sizeInUnits.x + wallRight.localScale.x/2;
		
		rPos.y = -sizeInUnits.y/2;
		wallRight.localPosition = rPos;
		wallRight.renderer.enabled = false;
		
		wallLeft.localScale = new Vector3(wallLeft.localScale.x, 1000, 10);
		Vector3 lPos = wallLeft.localPosition;
		lPos.x =  - wallLeft.localScale.x/2;
		lPos.y = -sizeInUnits.y/2;
		wallLeft.localPosition = lPos;
		wallLeft.renderer.enabled = false;

		roof.localScale = new Vector3(100,1,1);
		roof.localPosition =  new Vector3(sizeInUnits.x/2,0.5f,0);
		roof.renderer.enabled = false;
		
		floor.parent = null;
		floor.position = Lemur.runtime.transform.position + new Vector3 (0 , -1.5f, 0);
		floor.rotation = Quaternion.identity;
		floor.localScale = new Vector3 (100, 0.5f, 100);
		
		float cameraHeightPercentageOffset = 1;
		// On 3:4 screens with 9, 10, or 11 or more rows, the reference point is raised above the
		// viewport top to 1.07, 1.125 or 1.185 of its height. On 2:3 screens with 9 or more rows,
		// 0.1 is added.
		if (CheckerAspectRatio.isThreeByFour() && bubbles.Count >= 9)
		{
			if (bubbles.Count == 9)
				cameraHeightPercentageOffset = 1.07f;
			if (bubbles.Count == 10)
				cameraHeightPercentageOffset = 1.125f;
			if (bubbles.Count >= 11)
				cameraHeightPercentageOffset = 1.185f;
		}
		if (CheckerAspectRatio.isTwoByThree() && bubbles.Count >= 9)
		{
			cameraHeightPercentageOffset += 0.1f;
		}
		
		Vector3 camCenter = Camera.main.ViewportToWorldPoint(new Vector3 (0.5f,cameraHeightPercentageOffset, 10));
		Vector3 targetPos = transform.position;
		targetPos.x = camCenter.x - sizeInUnits.x/2;

		// d is how far the grid exceeds visibleHeight rows; raising the grid by d pushes the extra
		// upper rows off screen so the bottom rows stay in view. With 10 rows and visibleHeight 8,
		// d = 0.866·2 ≈ 1.73.
		float d = sizeInUnits.y - getSizeInUnits(1, visibleHeight).y;
		if (d < 0 )
			d = 0;
		targetPos.y = camCenter.y + d;
		// Returns when already at the target, leaving targetY and deltaYSign as they were.
		if ((targetPos - transform.position).sqrMagnitude == 0)
			return;
		
		// moveImmediate snaps the grid; in either case targetY is set so move can finish the
		// slide.
		if (moveImmediate)
			transform.position = targetPos;
		
		targetY = targetPos.y;
		deltaYSign = Mathf.Sign(targetY - transform.position.y);
	}
	
	/// <summary>
	/// Adds an empty row at the bottom; indexing by height - 1 relies on height equalling
	/// bubbles.Count.
	/// </summary>
	public void addString()
	{
		height++;
		bubbles.Add(new List<Bubble>());
		for (int i = 0; i < width; ++i)
			bubbles[height - 1].Add(null);
		sizeInUnits = getSizeInUnits(width, height);
		movementInProgress = true;
	}
	
	/// <summary>
	/// Coordinates outside width and height give null, the same as an empty cell.
	/// </summary>
	public Bubble getBubbleAt(BubblePos pos)
	{
		if (pos.y >= height || pos.y < 0 || pos.x >= width || pos.x < 0)
			return null;
		
		return bubbles[pos.y][pos.x];
	}
	
	
	/// <summary>
	/// Odd rows shift half a bubble right, and 0.5 is added to x and taken from y so a bubble's
	/// centre sits half a unit inside the top-left origin. For x=2, y=1: (2+0.5+0.5, -0.866-0.5) =
	/// (3.0, -1.366).
	/// </summary>
	public static Vector3 getLocalPosition(BubblePos positionInGrid)
	{
		
		Vector2 localPos = Vector3.zero;
		localPos.x = positionInGrid.x * deltaBetweenBubbles.x + 
					(!Common.isOdd(positionInGrid.y)?0:deltaBetweenBubbles.x/2);
		
		localPos.y = deltaBetweenBubbles.y * positionInGrid.y;
		localPos.x += 0.5f;
		localPos.y -= 0.5f;
		
		return localPos;
	}
	
	/// <summary>
	/// Inverse of getLocalPosition, rounding to the nearest cell. The row is found first because
	/// the odd-row offset depends on it: (3.0, -1.366) gives row round(-0.866/-0.866) = 1, then
	/// column round((2.5-0.5)/1) = 2.
	/// </summary>
	public static  BubblePos getPosInGrid (Vector3 localPosition)
	{
		BubblePos pos = new BubblePos();
		localPosition.x = localPosition.x - 0.5f;
		localPosition.y = localPosition.y + 0.5f;
		
		pos.y = Mathf.RoundToInt(localPosition.y/deltaBetweenBubbles.y);
		pos.x = Mathf.RoundToInt((localPosition.x - (!Common.isOdd(
			pos.y)?0:deltaBetweenBubbles.x/2))/deltaBetweenBubbles.x);
		return pos;
		
	}
	
	/// <summary>
	/// Width includes an extra half bubble for the shifted odd rows, and height comes out positive:
	/// 10 wide and 8 rows give (10.5, ≈6.93).
	/// </summary>
	public static Vector2 getSizeInUnits (int width, int height)
	{
		Vector2 sizeInUnits = new Vector2();
		
		sizeInUnits.x = deltaBetweenBubbles.x * (width + 0.5f);
		sizeInUnits.y = deltaBetweenBubbles.y * height * -1;
		
		return sizeInUnits;
	}
	/// <summary>
	/// Picks a sprite name at random from the normal bubbles on the field, so colours with more
	/// bubbles are more likely. excludeMatName is removed only when at least two distinct colours
	/// exist, so the list never empties. With no normal bubbles, the first entry of
	/// bubbleNameSprites is returned.
	/// </summary>
	public string getRandomBubbles(string excludeMatName = "")
	{
		List<string> actualBubbles = getActualMaterials();
		
		if (actualBubbles.Count == 0)
			return bubbleNameSprites[0];
		
		if (actualBubbles.Distinct().Count() != 1)
		{
			if (!string.IsNullOrEmpty(excludeMatName))
				actualBubbles.RemoveAll(a => a == excludeMatName);
		}
		return actualBubbles[UnityEngine.Random.Range(0, actualBubbles.Count)];
	}
	//get sprite on field
	public List<string> getActualMaterials()
	{
		// Collects one name per normal bubble, duplicates included; stripping "prison_" counts an
		// imprisoned bubble as its base colour.
		List<string> res = new List<string>();
		
		foreach (List<Bubble> a in bubbles)
			foreach (Bubble b in a)
				if (b != null && b.bubbleType == Bubble.Type.normal)
					res.Add(b.sprite.spriteName.Replace ("prison_", string.Empty));
		
		return res;
	}
	
	/// <summary>
	/// Multi-source breadth-first search: every top-row bubble and every stone bubble is a source
	/// at distance 0, and each neighbour still at -1 gets its parent's distance plus one. It relies
	/// on unlabelled bubbles holding -1, and any bubble the search never reaches keeps -1.
	/// </summary>
	void calculateDistanceToEnshrinedBubble ()
	{
		if (bubbles.Count < 1)
		{
			Debug.LogError ("not found bubbles");
			return;
		}
		Queue<Bubble> bubbleQueue = new Queue<Bubble>();
		for (int i = 0; i < bubbles[0].Count; ++i)
		{
			if (bubbles[0][i] == null)
				continue;
			bubbles [0] [i].distanceToEnshrinedBubble = 0;
			bubbleQueue.Enqueue (bubbles [0] [i]);
		}
		for (int y = 0; y < bubbles.Count; ++y)
		{
			for (int x = 0; x < bubbles[y].Count; ++x)
			{
				if (bubbles [y] [x] == null)
					continue;
				if (bubbles [y] [x] .bubbleType == Bubble.Type.stone)
				{
					bubbles [y] [x] .distanceToEnshrinedBubble = 0;
					bubbleQueue.Enqueue (bubbles [y] [x]);
				}
			}
		}
		while (bubbleQueue.Count != 0)
		{
			Bubble actualBubble = bubbleQueue.Dequeue ();
			List<Bubble> neighbors = actualBubble.getNeighbors ();
			foreach (Bubble neighbor in neighbors)
			{
				if (neighbor == null)
					continue;
				int curDist = neighbor.distanceToEnshrinedBubble;
				int newDist = actualBubble.distanceToEnshrinedBubble;
				if (curDist == -1)
				{
					neighbor.distanceToEnshrinedBubble = newDist + 1;
					bubbleQueue.Enqueue (neighbor);
				}
			}
		}
	}
	
	/// <summary>
	/// Same search as calculateDistanceToEnshrinedBubble, but seeded with bubbles at exactly
	/// minEnshrined, so it fills only the distances that checkBubblesConnections reset.
	/// </summary>
	private void recalculateDistanceToEnshrinedBubble (int minEnshrined)
	{
		Queue<Bubble> bubbleQueue = new Queue<Bubble>();
		for (int y = 0; y < bubbles.Count; ++y)
		{
			for (int x = 0; x < bubbles[y].Count; ++x)
			{
				if (bubbles[y][x] == null)
					continue;
				if (bubbles [y] [x].distanceToEnshrinedBubble == minEnshrined)
				{
					bubbleQueue.Enqueue (bubbles [y] [x]);
				}
			}
		}
		while (bubbleQueue.Count != 0)
		{
			Bubble actualBubble = bubbleQueue.Dequeue ();
			List<Bubble> neighbors = actualBubble.getNeighbors ();
			foreach (Bubble neighbor in neighbors)
			{
				if (neighbor == null)
					continue;
				int curDist = neighbor.distanceToEnshrinedBubble;
				int newDist = actualBubble.distanceToEnshrinedBubble;
				if (curDist == -1)
				{
					neighbor.distanceToEnshrinedBubble = newDist + 1;
					bubbleQueue.Enqueue (neighbor);
				}
			}
		}
	}
	
	void OnApplicationQuit()
	{
		destroyed = true;
		prefab_fallingBubble = null;
	}
	
	/// <summary>
	/// Clears the prefab references and the static runtime so other code stops reaching this
	/// instance after destruction.
	/// </summary>
	void OnDestroy()
	{
		prefab_fallingBubble = null;
		prefab_Baby = null;
		if (GameController.runtime != null)
			GameController.runtime.prefab_popupScore = null;
		destroyed = true;
		runtime = null;
	}

}
