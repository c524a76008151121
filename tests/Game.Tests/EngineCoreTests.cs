// Engine part 1 (objects, life cycle, coroutines, Invoke, prefabs, scenes, PlayerPrefs, the player) as the
// game's scripts use it.
using System.IO;
using UnityEngine;
using Xunit;

public class EngineCoreTests : World
{
    [Fact]
    public void TimerCountsSimulatedSecondsAndItsInvokeSavesThem()
    {
        var timer = new GameObject("timers").AddComponent("Timer") as Timer;   // by name, as GlobalDataKeeper adds it
        Assert.NotNull(timer);
        timer.TimerStart();
        timer.SaveTimerInSecond();
        Assert.Equal(0, PlayerPrefs.GetInt("timebetweenlvl", -1));

        Player.Wait(12f);
        Assert.Equal(10, PlayerPrefs.GetInt("timebetweenlvl", -1));   // the Invoke 10 s later saved 10 s

        timer.TimerStop();
        timer.ReSaveTimerInSecond();
        PlayerPrefs.SetInt("timebetweenlvl", -1);
        Player.Wait(10f);
        Assert.Equal(10, timer.GetTimeInseconds());                     // stopped at 12 s (rounds to 10)
        Assert.Equal(-1, PlayerPrefs.GetInt("timebetweenlvl", 0));      // the cancelled Invoke did not run
    }

    [Fact]
    public void DelayedDestroyRemovesItsObjectAfterItsDelay()
    {
        var fx = new GameObject("fx");
        var child = new GameObject("spark");
        child.transform.parent = fx.transform;
        fx.AddComponent<DelayedDestroy>().delay = 1f;

        Player.Wait(0.5f);
        Assert.True(fx != null);
        Assert.Same(child, GameObject.Find("fx/spark"));

        Player.Wait(0.6f);
        Assert.True(fx == null);        // a destroyed object equals null
        Assert.False(child);            // and its children went with it
        Assert.Null(GameObject.Find("fx"));
    }

    // A WinEmpty window prefab with a close button, and a MenuController that opens it for every window.
    static (MenuController menu, GameObject prefab) Menu()
    {
        GameObject prefab = Player.Prefab("WinEmpty");
        prefab.AddComponent<WinEmpty>();
        var button = new GameObject("btnClose_empty");
        button.transform.parent = prefab.transform;
        button.AddComponent<BaseButton>();

        var menu = new GameObject("Menu").AddComponent<MenuController>();
        menu.parent = new GameObject("Windows").transform;
        menu.WindowTransform = new Transform[14];
        for (int i = 0; i < 14; i++) menu.WindowTransform[i] = prefab.transform;
        Player.Step();   // MenuController.Start opens the first window
        return (menu, prefab);
    }

    [Fact]
    public void OpenWindowOpensACloneWhoseEnabledButtonsCloseTheCloneOnly()
    {
        var (menu, prefab) = Menu();
        Assert.Null(GameObject.Find("WinEmpty"));                // templates are never found

        menu.OpenWindow(MenuController.Window.WinEmpty, true);
        Player.Step();                                            // BaseWindow.Start hooks its buttons
        Transform win = menu.openedWindows.Peek();
        Assert.Equal("WinEmpty", win.name);
        Assert.Same(menu.parent, win.parent);
        Assert.Equal(2, menu.parent.childCount);
        Assert.NotSame(prefab.GetComponent<WinEmpty>(), win.GetComponent<WinEmpty>());

        BaseButton close = win.GetComponentInChildren<BaseButton>();
        close.enabled = false;
        Player.Execute("click WinEmpty/btnClose_empty");
        Assert.True(win != null);                                  // a disabled button does nothing
        close.enabled = true;
        Player.Execute("click WinEmpty/btnClose_empty");
        Assert.True(win == null);
        Assert.Single(menu.openedWindows);
        Assert.Equal(1, menu.parent.childCount);
        Assert.True(prefab.transform.FindChild("btnClose_empty") != null);   // the template keeps its button
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void EscapeClosesOnlyTheTopWindow()
    {
        var (menu, _) = Menu();
        Transform first = menu.openedWindows.Peek();
        menu.OpenWindow(MenuController.Window.WinEmpty, true);
        Transform top = menu.openedWindows.Peek();
        Player.Step();

        Player.Execute("key escape");
        Assert.True(top == null);
        Assert.True(first != null);
        Assert.Same(first, menu.openedWindows.Peek());

        Player.Execute("key escape");
        Assert.True(first == null);
        Assert.Empty(menu.openedWindows);
    }

    [Fact]
    public void SavedProgressIsReadBackAfterARestartButUnsavedPrefsAreLost()
    {
        Views.Register();
        Player.Load("preloader");
        Player.Wait(1f);
        GlobalDataKeeper keeper = GlobalDataKeeper.runtime;
        Assert.NotEmpty(keeper.levels);
        keeper.bananas = 321;
        keeper.levels[2].gainedStars = 3;
        keeper.Save();
        PlayerPrefs.SetInt("bananas", 5);                           // never saved

        Restart();                                                  // the player stops without quitting
        Assert.True(GlobalDataKeeper.runtime == null);
        Player.Load("preloader");
        Player.Wait(1f);
        Assert.NotSame(keeper, GlobalDataKeeper.runtime);
        Assert.Equal(321, GlobalDataKeeper.runtime.bananas);
        Assert.Equal(3, GlobalDataKeeper.runtime.levels[2].gainedStars);
    }

    [Fact]
    public void TypedSessionShowsTheSceneAndQuitSavesThePrefs()
    {
        Views.Register();
        var output = new StringWriter();
        Player.Run(new StringReader("wait 1\nshow\nclick nothing_here\nquit\nshow\n"), output);

        string text = output.ToString();
        Assert.Contains("scene: " + Application.loadedLevelName, text);
        Assert.Contains("lbl_lvl [\"Level 1\"]", text);                 // the started level, as its label shows it
        Assert.Contains("no active object 'nothing_here'", text);
        Assert.Equal(2, text.Split("scene: ").Length);               // nothing ran after quit
        Player.Reset();
        Assert.True(PlayerPrefs.HasKey("levelToPlay"));             // GlobalDataKeeper.OnApplicationQuit saved
    }
}
