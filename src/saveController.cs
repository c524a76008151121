/*
 * Checks the signed-in player's remote level scores against the local ones and, when the server is
 * ahead, adopts all 50 remote scores, recomputes stars, moves the player to the next level and
 * reloads the scene. A lazily created single instance holds the state. handleDownloadMeCompleted
 * posts the request, and successHandler or errorHandler handles the reply. tryDisabled acts as a
 * two-arrival gate: nothing finishes until it has been called twice, and a reload requested by
 * either call wins.
 */
using System.Collections.Generic;
using UnityEngine;
public class saveController {
    private static saveController _instance;
    private bool _turne;
    /// <summary>
    /// Counts tryDisabled calls since the last reset; the gate opens at 2, after which it is zeroed
    /// again.
    /// </summary>
    private int _counter;
    /// <summary>
    /// Once set by any call, the next completion reloads instead of finishing the map load.
    /// </summary>
    private bool _withReload;

    public static saveController Instance {
        get {
            if (_instance == null) {
                _instance = new saveController ();
            }
            return _instance;
        }
    }

    public saveController () {
    }

    public void init (){
    }
    public void turneOn () {
        _turne = true;
    }
    public bool isTurne () {
        return _turne;
    }

    public void logout () {
        _counter = 0;
        _turne = false;
    }

    public void handleDownloadMeCompleted () {
        JSONControll controller = JSONControll.creatJsonController ();
        string request = "{\"type\":\"get\",\"values\":[" + '"' + AvatarsStorage.Instance.me.id + '"' + "]}";
        
        controller.POST (request, successHandler, errorHandler);
    }
    void successHandler (string jsonString) {
        if(!GlobalDataKeeper.runtime.isSignedIn)return;
        Dictionary <string, int[]> result = JSONParsers.ParsingScore (jsonString);
        if (result.Count == 1) {
            // Scans from the last level down, so the highest level whose scores differ decides:
            // remote higher adopts everything, local higher stops and keeps local data.
            for (int i = 49; i >= 0; i--) {
                int localScore = GlobalDataKeeper.runtime.levels[i].playerHighScore;
                int remoteScore = result[AvatarsStorage.Instance.me.id][i];
                if(localScore < remoteScore){
                    for (int j=0; j<GlobalDataKeeper.qtyPossibleLevels; j++) {
                        LevelInfo curLevel = GlobalDataKeeper.runtime.levels[j];
                        GlobalDataKeeper.runtime.addPlayerHighscore(curLevel, result[AvatarsStorage.Instance.me.id][j]);
                        // The last star entry in list order whose threshold is met sets
                        // gainedStars.
                        for (int k = 0; k < curLevel.staticInfo.stars.Count; k++) {
                            XMLStarInfo starInfo = curLevel.staticInfo.stars[k];
                            if (starInfo.nedeedPoints <= curLevel.playerHighScore) {
                                curLevel.gainedStars = starInfo.starsNum;
                            }
                        }
                    }
                    // For example, i = 12 gives level index 13, while i = 49 stays at 49.
                    int nextLevel = i + 1 > 49? 49: i + 1;
                    GlobalDataKeeper.runtime.levelToPlay = GlobalDataKeeper.runtime.levels[nextLevel];
                    GlobalDataKeeper.runtime.lastPlayedLevel = GlobalDataKeeper.runtime.levels[nextLevel];
                    // Five levels per island, so level num 14 gives (13 / 5) + 1 = island 3.
                    int curIsland = (GlobalDataKeeper.runtime.levelToPlay.num - 1) / 5 + 1;
                    PlayerPrefs.SetInt("curIsland", curIsland);
                    PlayerPrefs.SetInt("lemur_head_animation_showed_" + curIsland, 1);
                    GlobalDataKeeper.runtime.Save();
                    tryDisabled(true);
                    return;
                } else if(localScore > remoteScore){
                    break;
                }
            }
        }
        tryDisabled(false);
        return;
    }
    void errorHandler () {
        // A failed request signs the player out rather than retrying.
        Singleton <FacebookHandler>.Instance.tryLogout ();
        DialogManager.Instance.ShowSubmitDialog ("No connection", handlerNoConnection);
    }

    void handlerNoConnection(bool res){

    }

    public void tryDisabled (bool withReload) {
        if(!GlobalDataKeeper.runtime.isSignedIn)return;
        _counter++;
        if (withReload) {
            _withReload = true;
        }
        // Only the second arrival completes; the first merely records its reload request.
        if (_counter == 2) {
            if (_withReload) {
                GlobalDataKeeper.runtime.loadLevel (Application.loadedLevelName, true, false);
            } else {
                WinMap.OnComplitedAvatarDownload ();
                WinMap.OnComplitedFriendsDownload ();
                GlobalDataKeeper.runtime.hideLoadingPanel ();
                Singleton <LeaderboardHandler>.Instance.uploadMeScore ();
            }
            _turne = false;
            _counter = 0;
            _withReload = false;
        }
    }

}
