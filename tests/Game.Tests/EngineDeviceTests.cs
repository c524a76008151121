// Engine part 2 (camera, physics, web requests, textures) as the game's scripts use it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineDeviceTests : World
{
    [Fact]
    public void RoundingTextureCutsASquareFromADecodedPngAndClearsItsCorners()
    {
        // Red is x*12/255 and green y*15/255, so after the PNG round trip each pixel's colour
        // tells which source pixel it was (at most 228 and 225, within a byte).
        var source = new Texture2D(20, 16);
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 20; x++)
                source.SetPixel(x, y, new Color(x * 12 / 255f, y * 15 / 255f, 1f, 1f));
        var avatar = new Texture2D(64, 64);
        // Loading the PNG replaces the 64x64 size with the decoded 20x16. The test expects a
        // centred 14x14 square: (20-14)/2 = 3 and (16-14)/2 = 1.
        Assert.True(avatar.LoadImage(source.EncodeToPNG()));

        Texture2D round = CutterAvatars.roundingTexture(avatar);

        Assert.Equal(14, round.width);
        Assert.Equal(14, round.height);
        foreach (var corner in new[] { (0, 0), (0, 13), (13, 0), (13, 13) })
            Assert.Equal(0f, round.GetPixels(corner.Item1, corner.Item2, 1, 1)[0].a);
        Color middle = round.GetPixels(7, 7, 1, 1)[0];
        Assert.Equal(1f, middle.a);
        // Worked through: the middle pixel (7,7) comes from source (10,8), so red is 10*12 = 120
        // and green 8*15 = 120.
        Assert.Equal((7 + 3) * 12, (int)Math.Round(middle.r * 255));   // the square starts at x 3, y 1
        Assert.Equal((7 + 1) * 15, (int)Math.Round(middle.g * 255));
    }

    /// <summary>
    /// Posts a body with the given type and the single value "7", then waits through Until until
    /// either callback ran. It returns the success text, or null when the error callback ran
    /// instead.
    /// </summary>
    static string Post(string type)
    {
        string got = null;
        bool failed = false;
        JSONControll.creatJsonController().POST("{\"type\":\"" + type + "\",\"values\":[\"7\"]}", s => got = s, () => failed = true);
        Until(() => got != null || failed, "an answer");
        return got;
    }

    [Fact]
    public void JsonPostHandsTheAnswerToTheSuccessCallbackAndAFailedStatusOrNoListenerToTheErrorCallback()
    {
        Serve();
        // The stored stats {"7":[3]} come back from "get" as an array of id/data objects.
        OnServer("stats.json", "{\"7\":[3]}");
        Assert.Equal("[{\"id\":\"7\",\"data\":[3]}]", Post("get"));
        Assert.Null(Post("unknown"));                      // the server answers 400

        // With the server gone nothing listens, so the request fails, the error callback runs and
        // Post gives null.
        Server.Dispose();
        Assert.Null(Post("get"));
    }

    // A level of the game scene, played from the preloader with no level server, once the grid stopped and "Go" went.
    static void PlayLevel(int num)
    {
        // Waits 1 s so the preloader sets up GlobalDataKeeper, picks level num (1-based, so
        // levels[num-1]) and loads the game scene. It then steps up to 900 frames while the grid
        // is still moving in or the Go sprite still exists; the assert fails the test if Go never
        // went.
        Views.Register();
        Player.Load("preloader");
        Player.Wait(1f);
        GlobalDataKeeper.runtime.selectedLevel = GlobalDataKeeper.runtime.levels[num - 1];
        Player.Load("game");
        for (int i = 0; i < 900 && (GameController.runtime.initialGridMoveInProgress || WinGame.runtime.sprite_Go != null); i++) Player.Step();
        Assert.True(WinGame.runtime.sprite_Go == null, "the level did not start");
    }

    static IEnumerable<Bubble> GridBalls()
    {
        // bubbles is a list of rows with null in every empty cell; flattening and dropping the
        // nulls leaves only the balls that are there.
        return CellGrid.runtime.bubbles.SelectMany(row => row).Where(b => b != null);
    }

    // How far a 0.3 ball going from start along dir (unit, in the x-y plane) travels before it touches a 0.5 ball at centre.
    static float Entry(Vector3 centre, Vector3 start, Vector2 dir)
    {
        // The balls touch when their centres are 0.3+0.5 = 0.8 apart (0.64 squared). along is the
        // distance to the centre measured along dir, and across2 is the squared distance off the
        // line. A miss (across2 ≥ 0.64) or a ball behind the start gives MaxValue. Example: a
        // centre 2 ahead on the line gives 2 - 0.8 = 1.2.
        float mx = centre.x - start.x, my = centre.y - start.y, along = mx * dir.x + my * dir.y;
        float across2 = mx * mx + my * my - along * along;
        return across2 >= 0.64f || along <= 0 ? float.MaxValue : along - Mathf.Sqrt(0.64f - across2);
    }

    static void Tap(Vector3 world)
    {
        // The tap command takes screen pixels. The invariant culture writes the decimal point as a
        // dot whatever the machine's locale.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        Player.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", s.x, s.y));
    }

    [Fact]
    public void AimLineBouncesOffTheLeftWallAndStopsAtTheFirstBallOnItsWay()
    {
        PlayLevel(5);
        MovingBubble shot = GameController.runtime.curMovingBubble;
        Vector3 start = Lemur.runtime.bubblePoint_physics.transform.position;
        // Aiming 4 left for every 1 up makes the path strike the left wall before any ball.
        Vector3 aim = shot.transform.position + new Vector3(-4f, 1f, 0);

        Tap(aim);

        List<Vector3> path = shot.keyPositions;
        // One key position for the bounce on the wall and one for where the ball stops.
        Assert.Equal(2, path.Count);
        Transform wall = CellGrid.runtime.wallLeft;
        // The wall's right face: its centre x plus half its scaled width.
        float face = wall.position.x + wall.lossyScale.x / 2;
        Assert.Equal(face, path[0].x, 3);
        Vector2 dir = new Vector2(aim.x - start.x, aim.y - start.y).normalized;
        // The distance along dir until the ball's edge (radius 0.3) reaches that face: the
        // horizontal gap divided by -dir.x, which is positive because dir points left.
        float toWall = (start.x - face - 0.3f) / -dir.x;
        Assert.All(GridBalls(), b => Assert.True(Entry(b.transform.position, start, dir) > toWall));
        // A bounce off an upright wall flips only the x part of the direction.
        Vector2 back = new Vector2(-dir.x, dir.y);
        // After the bounce, the ball the path reaches first must be the one the shot bounces off,
        // and the stop point must lie 0.5 from its centre.
        Bubble first = GridBalls().OrderBy(b => Entry(b.transform.position, path[0], back)).First();
        Assert.Same(first.gameObject, shot.bubbleToBounce);
        Assert.Equal(0.5f, Vector3.Distance(first.transform.position, path[1]), 3);
    }

    [Fact]
    public void ShotIsFrozenIntoTheFreeCellNextToTheBallItFliesInto()
    {
        PlayLevel(5);
        MovingBubble shot = GameController.runtime.curMovingBubble;
        // The shot gets a colour no grid ball has, so it makes no match and stays in the grid
        // instead of popping.
        var used = new HashSet<string>(GridBalls().Select(b => b.GetComponent<UISprite>().spriteName));
        shot.GetComponent<UISprite>().spriteName = CellGrid.runtime.bubbleNameSprites.First(n => !used.Contains(n));

        Tap(shot.transform.position + new Vector3(0, 3, 0));
        Bubble target = shot.bubbleToBounce.GetComponent<Bubble>();
        Vector3 last = shot.transform.position;
        // Steps up to 90 frames until a Bubble component appears. last keeps the position from the
        // step before the freeze, which is used below to pick the nearest cell.
        for (int i = 0; i < 90 && shot.GetComponent<Bubble>() == null; i++) { last = shot.transform.position; Player.Step(); }

        Bubble frozen = shot.GetComponent<Bubble>();
        Assert.NotNull(frozen);
        Assert.True(shot.GetComponent<MovingBubble>() == null);
        Assert.Equal(LayerMask.NameToLayer("Bubble"), shot.gameObject.layer);
        Assert.Equal(1, BubblePos.distance(frozen.posInGrid, target.posInGrid));
        Assert.Same(frozen, CellGrid.runtime.bubbles[frozen.posInGrid.y][frozen.posInGrid.x]);
        Assert.Equal(CellGrid.getLocalPosition(frozen.posInGrid), shot.transform.localPosition);
        var grid = CellGrid.runtime;                             // of the free cells around, the nearest
        // The candidate cells are one step from the target and either empty or holding the frozen
        // ball itself, which now fills its own cell. The nearest one, in world space, to the last
        // flying position must be where the ball froze.
        var free = Enumerable.Range(0, grid.bubbles.Count).SelectMany(y => Enumerable.Range(0, grid.bubbles[y].Count).Select(x => new BubblePos(x, y)))
            .Where(c => BubblePos.distance(c, target.posInGrid) == 1 && (grid.bubbles[c.y][c.x] == null || grid.bubbles[c.y][c.x] == frozen));
        BubblePos near = free.OrderBy(c => Vector3.Distance(grid.transform.TransformPoint(CellGrid.getLocalPosition(c)), last)).First();
        Assert.Equal((near.x, near.y), (frozen.posInGrid.x, frozen.posInGrid.y));
    }

    [Fact]
    public void FlyingBallReversesItsSidewaysSpeedAtTheLeftWall()
    {
        PlayLevel(5);
        MovingBubble shot = GameController.runtime.curMovingBubble;
        // Sets the shot up by hand as a flying ball: on the MovingBubble layer, 2 units right of
        // the wall face, with no key positions and a speed of -20, 2. At 20 units a second it
        // reaches the wall in about 0.1 s, well within the 30 steps.
        shot.gameObject.layer = LayerMask.NameToLayer("MovingBubble");
        Transform wall = CellGrid.runtime.wallLeft;
        shot.rigidbody.position = new Vector3(wall.position.x + wall.lossyScale.x / 2 + 2f, shot.transform.position.y, 0);
        shot.keyPositions = new List<Vector3>();
        shot.speed = new Vector3(-20f, 2f, 0);
        shot.enabled = true;

        for (int i = 0; i < 30 && shot.speed.x < 0; i++) Player.Step();

        // The x speed is expected to flip to exactly +20, and the next step must move the ball
        // right.
        Assert.Equal(20f, shot.speed.x);
        float x = shot.transform.position.x;
        Player.Step();
        Assert.True(shot.transform.position.x > x, "the ball does not come back from the wall");
    }
}
