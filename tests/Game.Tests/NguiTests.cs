// The interface kit stand-in as the game's scripts drive it: tweens, sprite animation, button messages.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the UI kit's tweens, sprite animation and the game's scripts on hand-built objects,
/// with no scene loaded. Make and Dormant build objects, often inactive, so that components can be
/// added and fields wired before SetActive runs their start-up code. Each test then advances time
/// with Player.Step or Player.Wait and checks positions, alpha, sprite names and the game's queues.
/// </summary>
public class NguiTests : World
{
	/// <summary>
	/// Deactivating before parenting means a child made under an active parent is off from the
	/// start.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (!active) go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	static Camera MainCamera()
	{
		var go = Make("Main Camera");
		go.tag = "MainCamera";
		// ViewportToWorldPoint later maps the viewport's right edge for this camera position.
		go.transform.position = new Vector3(0, 0, -10);
		return go.AddComponent<Camera>();
	}

	// A component that is never woken (its object stays inactive), for the scripts' static `runtime` fields.
	static T Dormant<T>() where T : Component
	{
		return Make(typeof(T).Name, null, false).AddComponent<T>();
	}

	[Fact]
	public void ScorePopupIsKeptOnScreenThenRisesFadesAndIsDestroyed()
	{
		Camera cam = MainCamera();
		float right = cam.ViewportToWorldPoint(new Vector3(1, 0, 0)).x;
		// Built inactive so the tweens can be disabled and the fade set up before ScorePopupLabel
		// starts on SetActive.
		GameObject popup = Make("popup", null, false);
		// Placed exactly on the view's right edge, so the script has to pull the label left.
		popup.transform.position = new Vector3(right, 1, 0);
		popup.transform.localScale = new Vector3(0.3f, 0.3f, 1);
		UILabel label = popup.AddComponent<UILabel>();
		label.text = "+50";
		popup.AddComponent<TweenPosition>().enabled = false;
		TweenAlpha fade = popup.AddComponent<TweenAlpha>();
		fade.from = 1;
		fade.to = 0;
		fade.enabled = false;
		popup.AddComponent<ScorePopupLabel>();
		popup.SetActive(true);

		Player.Step();
		Vector3 start = popup.transform.position;
		Assert.True(start.x + 3 * 0.5f * 0.3f / 2 <= right + 1e-4f, "the label is pulled back into the camera's view");
		Assert.Equal(1f, start.y, 3);

		// At 1.5 s the label has risen between 0.05 and 0.55 units and is partly faded.
		Player.Wait(1.5f);
		float y = popup.transform.position.y;
		Assert.InRange(y, 1.05f, 1.55f);
		Assert.InRange(label.alpha, 0.05f, 0.95f);
		Assert.Equal(UILabel.Effect.None, label.effectStyle);

		// At 2.6 s in all, both delays have passed. Unity's == reports a destroyed object as null.
		Player.Wait(1.1f);
		Assert.True(popup == null, "the pop-up is destroyed after its second delay");
	}

	[Fact]
	public void RepulsionPushesABallOutOfItsCellAndBringsItBack()
	{
		// The grid is dormant: it is assigned to CellGrid.runtime without its own code running.
		CellGrid.runtime = Dormant<CellGrid>();
		CellGrid.runtime.prefabs_idleAnimations = new List<GameObject> { null };
		GameObject ball = Make("ball", null, false);
		ball.transform.localPosition = new Vector3(60, 0, 0);
		ball.AddComponent<UISprite>().spriteName = "blue";
		Bubble bubble = ball.AddComponent<Bubble>();
		bubble.destroyedWithoutEffects = true;
		ball.SetActive(true);

		// getRepulsion is private, so it is called through reflection with Vector3.zero and 1f.
		typeof(Bubble).GetMethod("getRepulsion", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(bubble, new object[] { Vector3.zero, 1f });
		Player.Step();
		// One step in, the ball has moved out from x = 60 but has not passed its peak.
		Assert.InRange(ball.transform.localPosition.x, 60.5f, 66.01f);
		// Records the peak over 30 steps. From origin 0, a tenth of the offset 60 is 6, so x
		// should peak at 66 and settle back at 60.
		float furthest = 0;
		for (int i = 0; i < 30; i++)
		{
			Player.Step();
			furthest = Mathf.Max(furthest, ball.transform.localPosition.x);
		}
		Assert.Equal(66f, furthest, 3); // a tenth of its offset from the spring
		Assert.Equal(60f, ball.transform.localPosition.x, 3);
		TweenPosition tween = ball.GetComponent<TweenPosition>();
		// The tween ends switched off, with no finish callback left on it.
		Assert.False(tween.enabled);
		Assert.Null(tween.onFinished);
	}

	[Fact]
	public void LemurThrowsTheBallOnceAtFrameTwelveAndGoesBackToNormal()
	{
		MainCamera();
		GameController game = GameController.runtime = Dormant<GameController>();
		game.ojUIObjects = Make("UIObjects");
		game.ojUIObjects.AddComponent<UIPanel>();
		// Four balls are queued, and one throw must remove exactly one.
		game.ballsSpriteNameQueue = new List<string> { "red", "blue", "green", "red" };
		GameObject ballGo = Make("ball", null, false);
		ballGo.AddComponent<Rigidbody>();
		ballGo.AddComponent<UISprite>().spriteName = "red";
		game.curMovingBubble = ballGo.AddComponent<MovingBubble>();
		game.curMovingBubble.enabled = false;
		Bird.runtime = Dormant<Bird>();
		Bird.runtime.bubble = Make("birdBubble");
		Bird.runtime.bubble.AddComponent<UISprite>();

		UIAtlas atlas = Make("atlas").AddComponent<UIAtlas>();
		// Twenty frames, throw_00 to throw_19, give the animation its length; the last frame is
		// checked after the throw.
		for (int i = 0; i < 20; i++) atlas.spriteNames.Add("throw_" + i.ToString("D2"));
		atlas.spriteNames.Add("idle_00");
		GameObject lemurGo = Make("Lemur", null, false);
		Lemur lemur = lemurGo.AddComponent<Lemur>();
		lemur.bubblePoint = Make("bubblePoint", Make("hand", lemurGo.transform).transform);
		lemur.normalLemur = Make("normal", lemurGo.transform);
		lemur.sadLemur = Make("sad", lemurGo.transform, false);
		lemur.winLemur = Make("win", lemurGo.transform, false);
		lemur.throwLemur = Make("throw", lemurGo.transform, false);
		UISprite throwSprite = lemur.throwLemur.AddComponent<UISprite>();
		throwSprite.atlas = atlas;
		UISpriteAnimation anim = lemur.throwLemur.AddComponent<UISpriteAnimation>();
		anim.namePrefix = "throw_";
		anim.loop = false;
		lemurGo.SetActive(true);
		lemurGo.SetActive(true); // Awake switched it off; the game switches it on again
		lemur.forbidCreatingMovingBubble();
		Player.Step();

		// As GameController starts a throw:
		anim.Reset();
		lemur.throwLemur.SetActive(true);
		lemur.normalLemur.SetActive(false);
		// The waits assume 30 frames per second, so 11.5/30 s lands on frame 11, before the
		// release.
		Player.Wait(11.5f / 30);
		Assert.Equal(11, anim.mIndex);
		Assert.Equal("throw_11", throwSprite.spriteName);
		Assert.Equal(4, game.ballsSpriteNameQueue.Count);

		// At 13.5/30 s the frame is 12 or 13 and the ball has left: the queue goes from 4 to 3 and
		// the moving bubble is enabled.
		Player.Wait(2f / 30);
		Assert.InRange(anim.mIndex, 12, 13);
		Assert.Equal(3, game.ballsSpriteNameQueue.Count);
		Assert.True(game.curMovingBubble.enabled);

		// After the last frame the throw object is off and the normal one is back. The queue is
		// still 3, so the ball was thrown only once.
		Player.Wait(0.5f);
		Assert.Equal(3, game.ballsSpriteNameQueue.Count);
		Assert.Equal("throw_19", throwSprite.spriteName);
		Assert.False(lemur.throwLemur.activeSelf);
		Assert.True(lemur.normalLemur.activeSelf);
	}
}
