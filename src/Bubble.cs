/*
 * Runs one ball's life in the hex grid: a flying ball that touches a grid ball (or is placed by a
 * caller) is frozen into the nearest free cell, then handleNewBubble gathers a same-colour group
 * and applies any special neighbours and the active boost. Matching groups go to
 * CellGrid.destroyBubbles ordered by generation, and each ball's destruction lands in OnDestroy,
 * which keeps the grid counters, goals, score and effects in step. The grid, the game controller
 * and the boost are reached through shared runtime singletons. Start must run (or be called)
 * before a ball's type changes or its destruction count toward the counters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Bubble : MonoBehaviour
{
	public bool destroyedWithoutEffects;
	public bool isDropped;
	/// <summary>
	/// Points for a freed caged ball; also shown in the "Baby saved" popup.
	/// </summary>
	public static int score_prisonBubble = 500;
	public static int score_pupped = 10;
	public static int score_dropped = 400;
	/// <summary>
	/// Must be set before deltas is first read, because the neighbour offsets are cached from the
	/// row parity at that moment.
	/// </summary>
	public BubblePos posInGrid;
	/// <summary>
	/// Enum values double as indexes into CellGrid's idle and burst prefab arrays.
	/// </summary>
	Type _bubbleType;
	public Type bubbleType
	{
		get
		{
			return _bubbleType;
		}
		// Leaving the ice state by any assignment spawns the ice burst effect; after Start the
		// idle effect is rebuilt for the new type, while before Start only the value changes and
		// Start builds the effect later.
		set
		{
			if (_bubbleType == Type.ice)
			{
				GameObject burstAnimIce = CellGrid.runtime.prefabs_burstAnimations[(int)_bubbleType];
				if (burstAnimIce != null)
				{
					burstAnimIce = Instantiate(burstAnimIce) as GameObject;
					burstAnimIce.transform.position = transform.position + new Vector3(0, 0, -5);
				}
			}
			_bubbleType = value;
			if (startWasCalled)
			{
				if (particleAnim != null)
				{
					Destroy(particleAnim);
				}
				particleAnim = CellGrid.runtime.prefabs_idleAnimations[(int)bubbleType];
				if (particleAnim != null)
				{
					particleAnim = Instantiate(particleAnim) as GameObject;
					particleAnim.transform.parent = transform;
					particleAnim.transform.position = transform.position + new Vector3(0, 0, -3);
				}
			}
		}
	}
	/// <summary>
	/// Stays -1 until handleNewBubble sets it to one more than the smallest value among the ball's
	/// neighbours, or 0 when it has none.
	/// </summary>
	public int _distanceToEnshrined;
	public int distanceToEnshrinedBubble
	{
		get
		{
			return _distanceToEnshrined;
		}
		set
		{
			_distanceToEnshrined = value;
		}
	}
	/// <summary>
	/// Guards Start against running twice and keeps the type setter from spawning effects before
	/// the ball is set up.
	/// </summary>
	private bool startWasCalled;
	public bool isPrison;
	/// <summary>
	/// -1 means the idle effect is chosen by bubbleType; otherwise it holds the index of the ball's
	/// sprite name in bubbleNameSprites.
	/// </summary>
	public int bubbleTypeId;
	public GameObject particleAnim;
	private CellGrid _grid;
	public CellGrid grid
	{
		get
		{
			if (_grid == null)
			{
				_grid = CellGrid.runtime;
			}
			return _grid;
		}
	}
	List<Vector2> _deltas;
	public List<Vector2> deltas
	{
		get
		{
			if (_deltas == null)
			{
				_deltas = getDeltas(posInGrid);
			}
			return _deltas;
		}
	}
	bool _alredyDestroyed;
	UISprite _sprite;
	#region Methods

	/// <summary>
	/// Builds the six hex neighbour offsets: four straight ones plus two diagonals whose side
	/// depends on row parity. Example: an odd row adds (1,-1) and (1,1), so from (3,5) the
	/// diagonals are (4,4) and (4,6); an even row adds them on the left, so from (3,4) they are
	/// (2,5) and (2,3).
	/// </summary>
	public static List<Vector2> getDeltas(BubblePos posInGrid)
	{
		List<Vector2> list = new List<Vector2>();
		list.Add(new Vector2(0, 1));
		list.Add(new Vector2(-1, 0));
		list.Add(new Vector2(0, -1));
		list.Add(new Vector2(1, 0));
		if (Common.isOdd(posInGrid.y))
		{
			list.Add(new Vector2(1, -1));
			list.Add(new Vector2(1, 1));
		}
		else
		{
			list.Add(new Vector2(-1, 1));
			list.Add(new Vector2(-1, -1));
		}
		return list;
	}

	/// <summary>
	/// Every ball needs a UISprite, since colour matching and type detection read its sprite name;
	/// without one the object is destroyed.
	/// </summary>
	void Awake()
	{
		_distanceToEnshrined = -1;
		bubbleTypeId = -1;
		_sprite = GetComponent<UISprite>();
		if (_sprite == null)
		{
			Debug.LogError("script should used together with UISprite");
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Public and guarded so it can be called directly and then again by Unity without counting the
	/// ball twice. Only normal and mud balls add to normalBubbleCount, and a "prison_" sprite name
	/// marks the ball as caged.
	/// </summary>
	public void Start()
	{
		if (!startWasCalled)
		{
			if (bubbleType == Type.normal || bubbleType == Type.mud)
			{
				grid.normalBubbleCount++;
				if (_sprite.spriteName.Contains("prison_"))
				{
					grid.prisonBubbleCount++;
					GameController.runtime.gridContainsPrisonBubbles = true;
					isPrison = true;
				}
			}
			if (bubbleTypeId != -1)
			{
				particleAnim = CellGrid.runtime.prefabs_idleAnimations[bubbleTypeId];
			}
			else
			{
				particleAnim = CellGrid.runtime.prefabs_idleAnimations[(int)bubbleType];
			}
			
			if (particleAnim != null)
			{
				particleAnim = Instantiate(particleAnim) as GameObject;
				particleAnim.transform.parent = transform;
				particleAnim.transform.position = transform.position + new Vector3(0, 0, -3);
			}
			startWasCalled = true;
		}
	}

	void Update()
	{
	}

	public void setSprite(int index)
	{
		_sprite.spriteName = CellGrid.runtime.bubbleNameSprites[index];
	}

	/// <summary>
	/// Returns only occupied cells inside the grid, read as bubbles[y][x]; out-of-range offsets are
	/// skipped.
	/// </summary>
	public List<Bubble> getNeighbors()
	{
		var result = new List<Bubble>();
		foreach (var delta in deltas)
		{
			var pos = new BubblePos(posInGrid.x + delta.x, posInGrid.y + delta.y);
			if (pos.x < 0 || pos.x >= grid.width || pos.y < 0 || pos.y >= grid.height )
				continue;
			if (grid.bubbles[pos.y][pos.x] == null)
				continue;
			result.Add(grid.bubbles[pos.y][pos.x]);
		}
		return result;
	}

	/// <summary>
	/// Lists empty cells around pos; a cell one row past the last (y == height) counts as free
	/// without indexing the grid, so a ball can attach below the bottom row. Negative rows and
	/// out-of-range columns are dropped.
	/// </summary>
	public static List<BubblePos> getFreeNeighborsPositions(BubblePos pos, bool includeCurPos = false)
	{
		var result = new List<BubblePos>();
		if (includeCurPos)
		{
			result.Add(pos);
		}
		foreach (var delta in getDeltas(pos))
		{
			var newPos = new BubblePos(pos.x + delta.x, pos.y + delta.y);
			if (newPos.x < 0 || newPos.x >= CellGrid.runtime.width || newPos.y < 0)
				continue;
			if (newPos.y == CellGrid.runtime.height || CellGrid.runtime.bubbles[newPos.y][newPos.x] == null)
				result.Add(newPos);
		}
		return result;
	}
	#region Hit
	/// <summary>
	/// Only the first grid ball hit handles a flying ball: collisionHandled is set during freezing,
	/// and when bubbleToBounce is set, only that ball may take the hit.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		var movingBubble = other.GetComponent<MovingBubble>();
		if (movingBubble != null)
		{
			if (movingBubble.collisionHandled)
				return;
			if (movingBubble.bubbleToBounce != null && movingBubble.bubbleToBounce != gameObject)
				return;
			if (!movingBubble.bounceShot)
				GameController.notBounceShotUsed = true;
			var newBubble = freezeMovingBubble(movingBubble, posInGrid);
			handleNewBubble(newBubble);
		}
	}
	/// <summary>
	/// Turns the flying ball into a grid ball: strips its motion components, sets it to the Bubble
	/// layer with a solid 0.5 collider, and places it in the free cell around callerPos closest to
	/// where it stopped.
	/// </summary>
	public static Bubble freezeMovingBubble(MovingBubble movingBubble, BubblePos callerPos, bool colideIsRoof = false)
	{
		var boost = GameController.runtime.curBoost;
		if (boost != null)
		{
			GameObject burstAnim = null;
			burstAnim = GameController.runtime.boostsBurstParticles[(int)boost.type];
			if (burstAnim != null)
			{
				burstAnim = Instantiate(burstAnim) as GameObject;
				burstAnim.transform.position = movingBubble.transform.position + new Vector3(0, 0, -3);
			}
		}      
		// Set first so further trigger hits on the same ball return early.
		movingBubble.collisionHandled = true;
		(movingBubble.collider as SphereCollider).radius = 0.5f;
		movingBubble.gameObject.layer = LayerMask.NameToLayer("Bubble");
		movingBubble.enabled = false;
		Destroy(movingBubble);
		Destroy(movingBubble.rigidbody);
		movingBubble.transform.parent = CellGrid.runtime.transform;
		movingBubble.collider.isTrigger = false;
		var newGridCell = getFreeNeighborsPositions(callerPos); //New cell --->
		// A roof hit may also use the caller's own cell, provided it lies inside the grid.
		if (colideIsRoof && callerPos.y >= 0) newGridCell.Add(callerPos);
		newGridCell = newGridCell.OrderBy(a => Vector3.Distance(CellGrid.getLocalPosition(a), movingBubble.transform.localPosition)).ToList();
		// When the chosen cell is the row past the last, addString runs before the cell is written
		// into bubbles.
		if (newGridCell[0].y == CellGrid.runtime.height)
		{
			CellGrid.runtime.addString();
		}
		movingBubble.transform.localPosition = CellGrid.getLocalPosition(newGridCell[0]);
		var newBubble = movingBubble.gameObject.AddComponent<Bubble>();
		newBubble.posInGrid = newGridCell[0];
		// The shot's type is decided after the component exists: a lightning sprite makes it
		// lightning, and any active boost overrides that with bat.
		if (movingBubble.GetComponent<UISprite>().spriteName.Contains("Lightning"))
		{
			newBubble.bubbleType = Type.lightning;
		}
		if (boost != null)
		{
			newBubble.bubbleType = Type.bat;
		}
		CellGrid.runtime.bubbles[newGridCell[0].y][newGridCell[0].x] = newBubble;
		return newBubble;
	}
	/// <summary>
	/// Resolves what a newly placed ball does. It pushes the nearby balls, gathers its same-colour
	/// group, applies special neighbours and the boost, and then either starts a group destruction
	/// or destroys just the new ball.
	/// </summary>
	public static void handleNewBubble(Bubble newBubble)
	{
		newBubble.GetComponent<UISprite>().depth = 0;
		// Records the sprite index so idle and thaw logic can reuse the colour.
		newBubble.bubbleTypeId = CellGrid.runtime.bubbleNameSprites.IndexOf(newBubble._sprite.spriteName);
		var boost = GameController.runtime.curBoost;
		var neighborsWithSameColor = new List<BubbleToDestroyInfo>();
		var visitedBubbles = new List<Bubble>();
		var newBubbleNeighbors = newBubble.getNeighbors();
		if (newBubbleNeighbors.Count == 0)
		{
			newBubble.distanceToEnshrinedBubble = 0;
		}
		else
		{
			newBubble.distanceToEnshrinedBubble = MathUtil.getMinDistance(newBubbleNeighbors) + 1;
		}
		// The bomb boost pushes neighbours 2.4 times as far.
		float impulsiveForce = boost != null && boost.type == BoostInfo.Type.B_BOMB_BUBBLE ? 2.4f : 1;
		repulsionNeighbors(newBubble, impulsiveForce);
		List<Bubble> visited = new List<Bubble>();
		visited.Add(newBubble);
		var waterNeighbors = newBubbleNeighbors.Where(a => a.bubbleType == Bubble.Type.water).ToList();
		// A shot touching water is removed from the grid; with the lava boost the water neighbours
		// are removed too.
		if (waterNeighbors.Count > 0){
			if (boost != null && boost.type == BoostInfo.Type.B_LAVA_BUBBLE){
				foreach (var bubble in waterNeighbors){
					Destroy(bubble.gameObject);
					CellGrid.runtime.bubbles[bubble.posInGrid.y][bubble.posInGrid.x] = null;
				}
			}
			Destroy(newBubble.gameObject);
			CellGrid.runtime.bubbles[newBubble.posInGrid.y][newBubble.posInGrid.x] = null;
		}
		newBubble.check(newBubble.GetComponent<UISprite>().spriteName, ref neighborsWithSameColor, ref visitedBubbles, 0);
		List<Bubble> mudBubbles = new List<Bubble>();
		// Set when a special effect fired, so that without a matching group the new ball is still
		// removed.
		bool destroyNotNeighbors = false;
		if (boost != null)
		{
			destroyNotNeighbors = true;
		}
		// Passed to destroyBubbles; the smallest distance of an adjacent bat, or 0 after a stone
		// is broken, otherwise -1.
		int batBubbleDistanceToShow = -1;
		foreach (var curBubble in newBubbleNeighbors)
		{
			// The bomb adds every non-water neighbour at generation 0, once each.
			if (boost != null && boost.type == BoostInfo.Type.B_BOMB_BUBBLE && curBubble.bubbleType != Type.water)
			{
				if (!neighborsWithSameColor.Any(a => a.bubble == curBubble))
					neighborsWithSameColor.Add(new BubbleToDestroyInfo(0, curBubble));
				destroyNotNeighbors = true;
			}
			if (curBubble.bubbleType == Type.bat)
			{
				// Without the anti-bat boost, a bat costs up to three shots. Example: 5 shots left
				// gives a cost of 3 and leaves 2; 3 left gives a cost of 2 and leaves 0, removing
				// the loaded ball.
				if (!GlobalDataKeeper.runtime.selectedLevel.buyedBoosts.Any(a => a.type == BoostInfo.Type.B_ANTI_BATS))
				{
					int lostBubbles;
					if (GameController.runtime.availableBubbles <= 3)
					{
						lostBubbles = GameController.runtime.availableBubbles - 1;
						GameController.runtime.availableBubbles = 0;
						Lemur.runtime.deleteMovingBubble();
                        Bird.runtime.bubble.SetActive(false);
                        Bird.runtime.mustShowingExtraBubbles = false;
					}
					else
					{
						lostBubbles = 3;
						GameController.runtime.availableBubbles -= lostBubbles;
						if (GameController.runtime.availableBubbles == 1)
							Bird.runtime.bubble.SetActive(false);
					}
					// A loss shows only when the cost is 2 or more; later losses add to the
					// existing label, whose text "-2" parses to 2.
					if (lostBubbles - 1 > 0)
					{
						if (Bird.runtime.ojLostedLabel == null)
						{
							GameObject scoreGo = Instantiate(GameController.runtime.prefab_popupScore) as GameObject;
							scoreGo.transform.parent = GameController.runtime.ojUIObjects.transform;
							scoreGo.transform.position = Bird.runtime.transform.position + new Vector3(0, 1.5f, -3);
							scoreGo.transform.localScale *= 1.4f;
							scoreGo.GetComponent<UILabel>().text = "-" + lostBubbles.ToString();
							Color effect = new Color(0.3254902f, 0.20784314f, 0.78431374f, 1);
							scoreGo.GetComponent<UILabel>().color = Color.red;
							scoreGo.GetComponent<UILabel>().effectColor = effect;
							Bird.runtime.ojLostedLabel = scoreGo;
						}
						else
						{
							int curLossed = -int.Parse(Bird.runtime.ojLostedLabel.GetComponent<UILabel>().text);
							Bird.runtime.ojLostedLabel.GetComponent<UILabel>().text = "-" + (curLossed + lostBubbles).ToString();
						}
					}
				}
				if (batBubbleDistanceToShow == -1)
				{
					batBubbleDistanceToShow = curBubble.distanceToEnshrinedBubble;
				}
				else
				{
					batBubbleDistanceToShow = Mathf.Min(curBubble.distanceToEnshrinedBubble, batBubbleDistanceToShow);
				}
				Destroy(curBubble.gameObject);
				CellGrid.runtime.bubbles[curBubble.posInGrid.y][curBubble.posInGrid.x] = null;
				destroyNotNeighbors = true;
			}
			else if (curBubble.bubbleType == Type.plus)
			{
				// A plus neighbour gives three more shots and is removed.
				GameController.runtime.availableBubbles += 3;
				destroyNotNeighbors = true;
				Destroy(curBubble.gameObject);
				CellGrid.runtime.bubbles[curBubble.posInGrid.y][curBubble.posInGrid.x] = null;
			}
			else if (curBubble.bubbleType == Type.lightning)
			{
				// Lightning queues its whole row, each ball's generation being its distance from
				// the lightning ball, so nearer ones go first after sorting.
				CellGrid.runtime.bubbles[curBubble.posInGrid.y]
					.Where(a => a != null)
					.ToList().ForEach(a => neighborsWithSameColor.Add(new BubbleToDestroyInfo(BubblePos.distance(a.posInGrid, curBubble.posInGrid), a)));
				neighborsWithSameColor.Add(new BubbleToDestroyInfo(0, curBubble));
			}
			else if (curBubble.bubbleType == Type.star)
			{
				// A star queues the current group plus every grid ball with the shot's exact
				// sprite name.
				List<Bubble> starBubbles = neighborsWithSameColor.Select(a => a.bubble).ToList();
				CellGrid.runtime.bubbles.ForEach(a => starBubbles = starBubbles.Union(a.Where(b =>
					b != null && b.sprite.spriteName == newBubble.sprite.spriteName)).ToList());
				starBubbles.ForEach(a => neighborsWithSameColor.Add(new BubbleToDestroyInfo(0, a)));
				neighborsWithSameColor.Add(new BubbleToDestroyInfo(0, curBubble));
			}
			else if (curBubble.bubbleType == Type.mud)
			{
				// Mud takes the shot's colour and becomes normal; its other neighbours are saved
				// and turned to mud after the loop.
				foreach (var neighbor in curBubble.getNeighbors())
				{
					if (neighbor == newBubble)
						continue;
					mudBubbles.Add(neighbor);
				}
				curBubble.bubbleType = Type.normal;
				curBubble.sprite.spriteName = newBubble.sprite.spriteName;
			}
			else if (curBubble.bubbleType == Type.stone && boost != null)
			{
				if (boost.type == BoostInfo.Type.B_BREAK_STONE)
				{
					Destroy(curBubble.gameObject);
					CellGrid.runtime.bubbles[curBubble.posInGrid.y][curBubble.posInGrid.x] = null;
					batBubbleDistanceToShow = 0;
				}
			}
			else if (boost != null && boost.type == BoostInfo.Type.B_MATCHING_BUBBLES 
			         && curBubble.bubbleType == Type.normal
			         )
			{
				// With the matching boost, a neighbouring normal group counts if its own flood
				// fill finds at least two balls.
				var tmpCheckList = new List<BubbleToDestroyInfo>();
				var tmpVisitedList = new List<Bubble>();
				curBubble.check(curBubble.GetComponent<UISprite>().spriteName, ref tmpCheckList, ref tmpVisitedList, 0);
				if (tmpCheckList.Count >= 2)
					neighborsWithSameColor.AddRange(tmpCheckList);
			}
		}
		// Only normal, uncaged balls turn to mud.
		foreach (var bubble in mudBubbles)
		{
			if (bubble.bubbleType == Type.normal && !bubble.isPrison)
			{
				bubble.bubbleType = Type.mud;
				bubble.sprite.spriteName = CellGrid.runtime.bubbleNameSprites[(int)Type.mud];
			}
		}
		// More than two entries means the shot plus at least two matching balls; the bomb always
		// triggers.
		if (neighborsWithSameColor.Count > 2 || ((boost != null) && boost.type == BoostInfo.Type.B_BOMB_BUBBLE))
		{
			var groupBubbles = neighborsWithSameColor.Select(a=>a.bubble).ToList();
			// Ice touching the group is skipped if its matching partner is the current moving
			// ball.
			var mainBubble = GameController.runtime.curMovingBubble.GetComponent<Bubble>();
			foreach (var groupBubble in groupBubbles)
			{
				foreach (var neighbor in groupBubble.getNeighbors())
				{
					if (neighbor.bubbleType == Type.ice)
					{
						if (boost == null || boost.type != BoostInfo.Type.B_BOMB_BUBBLE)
						{
							// An ice ball next to a queued normal ball thaws: it takes that ball's
							// colour, with "prison_" stripped for caged ones, becomes normal and
							// is counted as normal.
							Bubble normalNeighbor = neighbor.getNeighbors()
								.Intersect(groupBubbles.Where(a => a.bubbleType == Type.normal))
								.FirstOrDefault();
							if (normalNeighbor != null && normalNeighbor != mainBubble)
							{
								int spriteIndex;
								if (normalNeighbor.sprite.spriteName.Contains("prison_"))
								{
									spriteIndex = CellGrid.runtime.bubbleNameSprites
										.FindIndex(a => a == normalNeighbor.sprite.spriteName.Replace("prison_", string.Empty));
								}
								else
								{
									spriteIndex = normalNeighbor.bubbleTypeId;
								}
								neighbor.setSprite(spriteIndex);
								neighbor.bubbleType = Type.normal;
								neighbor.bubbleTypeId = spriteIndex;
								CellGrid.runtime.normalBubbleCount++;
							}
						}
					}
				}
			}
			// Sorting by generation makes destroyBubbles pop the group outward from the shot.
			neighborsWithSameColor = neighborsWithSameColor.OrderBy(a => a.gen).ToList();
			CellGrid.runtime.StartCoroutine(CellGrid.runtime.destroyBubbles(neighborsWithSameColor, batBubbleDistanceToShow));
		}
		else
		{
			if (destroyNotNeighbors)
			{
				// The new ball may already have been removed (for example by water), so it is
				// looked up again.
				if (CellGrid.runtime.getBubbleAt(newBubble.posInGrid) != null)
				{
					var bubblesToDestroy = new List<BubbleToDestroyInfo>();
					bubblesToDestroy.Add(new BubbleToDestroyInfo(0, newBubble));
					CellGrid.runtime.StartCoroutine(CellGrid.runtime.destroyBubbles(bubblesToDestroy, batBubbleDistanceToShow));
				}
			}
		}
	}
	/// <summary>
	/// Pushes the first ring of neighbours by force and the second ring by 0.35 times force, away
	/// from the new ball; movedBubbles keeps any ball from being pushed twice.
	/// </summary>
	static void repulsionNeighbors(Bubble springBubble, float force = 1)
	{
		List<Bubble> neighbors = springBubble.getNeighbors();
		List<Bubble> movedBubbles = new List<Bubble>();
		movedBubbles.Add(springBubble);
		foreach (Bubble bubble in neighbors)
		{
			bubble.getRepulsion(springBubble.gameObject.transform.localPosition, 1.0f * force);
			movedBubbles.Add(bubble);
		}
		foreach (Bubble bubble in neighbors)
		{
			List<Bubble> bubbleNeighbors = bubble.getNeighbors();
			foreach (Bubble nextBubble in bubbleNeighbors)
			{
				if (!movedBubbles.Contains(nextBubble))
				{
					nextBubble.getRepulsion(springBubble.gameObject.transform.localPosition, 0.35f * force);
					movedBubbles.Add(nextBubble);
				}
			}
		}
	}
	/// <summary>
	/// Adds a short tween moving the ball a tenth of its offset from spring, times force. Example:
	/// offset (60,0) with force 1 moves it 6 along x; with the bomb's 2.4 it moves 14.4.
	/// </summary>
	void getRepulsion(Vector3 spring, float force)
	{
		TweenPosition tp = gameObject.AddComponent<TweenPosition>();
		tp.from = transform.localPosition;
		tp.to = tp.from + (tp.from - spring) / 10.0f * force;
		tp.duration = 0.07f;
		tp.method = UITweener.Method.EaseOut;
		tp.onFinished = OnTPFinishedRepulsion;
	}

	/// <summary>
	/// Replays the tween backward with ease-in so the ball returns to its cell, then clears the
	/// callback so the bounce happens once.
	/// </summary>
	void OnTPFinishedRepulsion(UITweener tween)
	{
		TweenPosition tp = (TweenPosition)tween;
		Vector3 b = tp.from;
		tp.from = tp.to;
		tp.to = b;
		tp.method = UITweener.Method.EaseIn;
		tp.Reset();
		tp.enabled = true;
		tp.onFinished = null;
	}
	/// <summary>
	/// Depth-first flood fill over balls whose sprite names match once "prison_" is removed, so
	/// caged balls join groups of their colour. Each matching ball records itself at the current
	/// generation and its matching neighbours at generation + 1, first entry wins, and checkedList
	/// stops revisits. A non-matching start ball adds nothing.
	/// </summary>
	public void check(string spriteName, ref List<BubbleToDestroyInfo> lst, ref List<Bubble> checkedList, int generation)
	{
		spriteName = spriteName.Replace("prison_", string.Empty);
		if (GetComponent<UISprite>().spriteName.Replace("prison_", string.Empty) == spriteName)
		{
			checkedList.Add(this);
			if (GetComponent<UISprite>().spriteName.Replace("prison_", string.Empty) == spriteName && !lst.Any(a => a.bubble == this))
			{
				lst.Add(new BubbleToDestroyInfo(generation, this));
			}
			foreach (var curBubble in getNeighbors())
			{
				if (curBubble.GetComponent<UISprite>().spriteName.Replace("prison_", string.Empty) == spriteName 
				    && !lst.Any(a => a.bubble == curBubble))
				{
					lst.Add(new BubbleToDestroyInfo(generation + 1, curBubble));
				}
			}
			foreach (Bubble nextBubble in getNeighbors())
			{
				if (!checkedList.Contains(nextBubble))
					nextBubble.check(spriteName, ref lst, ref checkedList, generation + 1);
			}
		}
	}
	#endregion
	#endregion
	#region Destroy
	/// <summary>
	/// Gives a destroy effect without destroying the object: unless the ball is dropped, it is
	/// parked under trash and deactivated, then OnDestroy runs. The _alredyDestroyed flag keeps
	/// Unity's later OnDestroy from repeating it.
	/// </summary>
	public void simularDestroy()
	{
		if (_alredyDestroyed)
			return;
		if (!isDropped)
		{
			transform.parent = GameController.runtime.trash;
			gameObject.SetActive(false);
		}
		OnDestroy();
	}
	/// <summary>
	/// Runs once per ball. Balls flagged destroyedWithoutEffects and calls after the grid is gone
	/// change nothing.
	/// </summary>
	void OnDestroy()
	{
		if (_alredyDestroyed || destroyedWithoutEffects)
			return;
		_alredyDestroyed = true;
		if (CellGrid.runtime == null)
			return;
		int score = 0;
		FallingBubble fallingScript = null;
		if (startWasCalled)
		{
			if (particleAnim != null)
			{   
				Destroy(particleAnim);
				particleAnim = null;
			}
			// Goal flags: a popped ball of the forbidden colour, or a dropped ball of the target
			// colour, is reported to GameController.
			if (GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.type == GoalInfo.Type.DontPopBallColor
			    && sprite.spriteName == grid.bubbleNameSprites[GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.info]
			    && !isDropped)
			{
				GameController.goalBubbleWasPopped = true;
			}
			if (GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.type == GoalInfo.Type.PopAllBallColor
			    && sprite.spriteName == grid.bubbleNameSprites[GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.info]
			    && isDropped)
			{
				GameController.goalBubbleWasDropped = true;
			}
			SoundController.SoundPlay("bubble_pop", false);
			// Mirrors Start by removing normal and mud balls, and caged ones, from the counts;
			// other types reduce their own counters.
			if (bubbleType == Type.normal || bubbleType == Type.mud)
			{
				grid.normalBubbleCount--;
				if (isPrison)
				{
					grid.prisonBubbleCount--;
				}
			}
			else if (bubbleType == Type.bat)
			{
				grid.batBubbleCount--;
			}
			else if (bubbleType == Type.stone)
			{
				grid.stoneBubbleCount--;
			}
			else if (bubbleType == Type.unbreakable)
			{
				grid.unbreakableBubbleCount--;
			}
			else if (bubbleType == Type.water)
			{
				grid.waterBubbleCount--;
			}
			if (!isDropped && !CellGrid.runtime.destroyed)
			{                      
				// Popped balls play their type's burst, falling back to entry 0 when the type has
				// none.
				GameObject burstAnim = CellGrid.runtime.prefabs_burstAnimations[(int)bubbleType];
				if (burstAnim == null)
					burstAnim = CellGrid.runtime.prefabs_burstAnimations[0];
				if (burstAnim != null)
				{
					burstAnim = Instantiate(burstAnim) as GameObject;
					burstAnim.transform.position = transform.position + new Vector3(0, 0, -5);
					burstAnim.transform.parent = GameController.runtime.ojUIObjects.transform;
				}
			}
			// A dropped uncaged ball becomes a falling body carrying the drop score instead of
			// vanishing.
			if (!isPrison && isDropped && grid.prefab_fallingBubble != null)
			{
				gameObject.AddComponent<Rigidbody>();
				gameObject.GetComponent<SphereCollider>().isTrigger = true;
				fallingScript = gameObject.AddComponent<FallingBubble>();
				fallingScript.score = score_dropped;
				fallingScript.type = bubbleType;
				fallingScript.isGoingDownOnStart = true;
				enabled = false;
			}
		}
		// Only normal balls score: caged 500, dropped 400, popped 10. Popped and caged points are
		// added at once, popped ones with a popup in the ball's colour; dropped points are handed to
		// the falling ball.
		if (startWasCalled || bubbleType == Type.normal)
		{
			if (bubbleType == Type.normal)
			{
				
				if (isPrison)
				{
					score += score_prisonBubble;
				}
				else if (isDropped)
				{
					score += score_dropped;
				}
				else
				{
					score += score_pupped;
				}
				if (!isDropped || isPrison)
				{
					GameController.score += score;             
					if (GameController.runtime != null)
					{
						if (GameController.runtime.prefab_popupScore != null && !isPrison)
						{
							GameObject scoreGo = Instantiate(GameController.runtime.prefab_popupScore) as GameObject;
							scoreGo.transform.parent = GameController.runtime.ojUIObjects.transform;
							scoreGo.transform.position = transform.position - new Vector3(0, 0, 3);
							scoreGo.GetComponent<UILabel>().text = score.ToString();
							UnityEngine.Color effect = UnityEngine.Color.white;
							int index = CellGrid.runtime.bubbleNameSprites.FindIndex(a => a == sprite.spriteName);
							if (index != -1)
							{
								effect = CellGrid.runtime.bubbleMaterialsColors[index];
							}
							scoreGo.GetComponent<UILabel>().effectColor = effect;
						}
					}
				}
				else if (fallingScript != null){
					fallingScript.score = score;
				}
			}
		}
		// Freeing a caged ball cheers every baby and spawns a new one at its spot. Its transform
		// is still readable after Destroy because Unity removes the object at the end of the
		// frame.
		if (isPrison)
		{
			SoundController.SoundPlay("baby", false);
			if (grid.prefab_Baby != null)
			{
				Destroy(gameObject);
				FindObjectsOfType(typeof(Baby)).ToList().ForEach(a => (a as Baby).playJoy(false));
				GameObject newBaby = Instantiate(grid.prefab_Baby) as GameObject;
				newBaby.transform.parent = GameController.runtime.ojUIObjects.transform;
				newBaby.transform.position = new Vector3(transform.position.x, 
				                                         transform.position.y, -1);
				if (GameController.runtime.prefab_popupScore != null)
				{
					GameObject scoreGo = Instantiate(GameController.runtime.prefab_popupScore) as GameObject;
					scoreGo.transform.parent = GameController.runtime.ojUIObjects.transform;
					scoreGo.transform.position = transform.position - new Vector3(0, 0, 5);
					scoreGo.transform.localScale *= 1.1f;
					scoreGo.GetComponent<UILabel>().text = "Baby saved" + "\n" + score_prisonBubble.ToString();
					scoreGo.GetComponent<UILabel>().effectColor =
						CellGrid.runtime.bubbleMaterialsColors[CellGrid.runtime.bubbleNameSprites.FindIndex(a => a == GetComponent<UISprite>().spriteName)];
				}
			}
		}
	}
	#endregion
	#region Getters
	public UISprite sprite
	{
		get
		{
			return _sprite;
		}
	}
	#endregion

	#region Enums
	/// <summary>
	/// bat and boost share the value 14, so they compare equal.
	/// </summary>
	public enum Type
	{
		normal = 0,
		unbreakable = 15,
		ice = 9,
		bat = 14,
		stone = 11,
		mud = 10,
		lightning = 12,
		star = 8,
		plus = 7,
		water = 13,
		boost = 14
	}
	#endregion
}
