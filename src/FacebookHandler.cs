/*
 * Runs the social network sign-in flow and the profile downloads that follow. Init and Login both
 * report to callbackLogin, which runs the session setup once when signed in. Setup merges saved
 * progress after an explicit login and loads the disk cache otherwise, then posts the one-time
 * feed entry, grants a bonus and starts the downloads. The player's avatar and the friends' levels
 * and avatars are fetched asynchronously, one friend at a time, and handed to AvatarsStorage and
 * the leaderboard when done. Every callback first checks sign-in, so after a logout late results
 * are dropped.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using Facebook.MiniJSON;
using com.daltarix.madagascar.flurry;

public class FacebookHandler : Singleton<FacebookHandler> 
{
    /// <summary>
    /// Position of the friend whose avatar is being fetched; the fetch chain advances it by one per
    /// image.
    /// </summary>
    private int _indexFriend;
    /// <summary>
    /// Set only by tryLogin, so a session opened through init restores cached data instead of
    /// merging saved progress.
    /// </summary>
    private bool _needMergeLevelProgress;
    /// <summary>
    /// Set once a friend download finishes, which lets tryReloadedScoreFriends refresh scores;
    /// cleared on logout.
    /// </summary>
    private bool _alredyfriends=false;
    /// <summary>
    /// Guards the once-only session setup; cleared on logout so the next sign-in runs the setup
    /// again.
    /// </summary>
    private bool _alredyoppened=false;
    
    /// <summary>
    /// Compared in parseScore with each score entry's application id to pick this game's score.
    /// </summary>
    protected string    m_appId                 = "YOUR_FACEBOOK_APP_ID";
    
    private string      _neededPermissions      = "publish_actions";

    private List<UserInformation> _friends = new List<UserInformation>();
    private UserInformation _meInfo = new UserInformation();
    
    public void init()
    {
        FB.Init(callbackLogin);
    }

	void OnHideUnity( bool isGameShown )
	{
		Debug.Log( "Is game showing? " + isGameShown );
	}
    
    // The Facebook SDK can fire this multiple times so make sure we only act once
    private void onSessionOpenedEvent()
    {
        if(_alredyoppened)
        {
            return;
        }
        _alredyoppened=true;

        
        // The directories must exist before the disk cache is read or the downloads below write
        // files.
        AvatarsStorage.Instance.init();
        // After an explicit login, the save controller is switched on behind a loading panel, and
        // its on state later decides whether failed downloads log out. Otherwise cached avatars
        // and scores are shown before fresh data arrives.
        if(_needMergeLevelProgress)
        {
            _needMergeLevelProgress = false;
            GlobalDataKeeper.runtime.showLoadingPanel();
            saveController.Instance.turneOn();
        }
        else
        {
            AvatarsStorage.Instance.downloadAvatarsOnFiles();
            LeaderboardStorage.Instance.downloadScoresOnFiles();
        }
        
        postMessageToFeed();
        bonusControll.addFirstFacebookBonus();
        
        FlurryHandler.Instance.ConnectFB();
        
        // Both downloads run side by side, and each reports through its own downloadedMe or
        // downloadedFrinds call.
        tryDonwloadMeInfo();
        tryDonwloadFriendsInfo();
    }

    public void tryDonwloadMeInfo()
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }        
        
        _meInfo.id = FB.UserId;
        FacebookUtilities.instance.fetchProfileImageForUserId(_meInfo.id, meAvatarHandler);
    }
    
    public void tryDonwloadFriendsInfo()
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        Dictionary<string, string> dict = new Dictionary<string, string>();
        // Asks for each friend's install flag, name and scores in one request, which parseFriends
        // then reads.
        dict.Add("fields", "installed, name, scores");

        FB.API("/me/friends", Facebook.HttpMethod.GET, onGraphRequestFriends, dict);
    }

    // Callback for tracking a GraphPath request
    void onGraphRequestFriends(FBResult result)
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
    
        // An error response and an unparsable body are both treated as a failed friend download.
        if(!string.IsNullOrEmpty(result.Error))
        {
            downloadedFrinds(false);
        }
        else
        {
            var parsedFriends = parseFriends(result.Text);

            if(parsedFriends != null)
            {
                // Replaces the list and starts the avatar chain at zero; an empty list finishes at
                // once as a success.
                _friends = parsedFriends;  
                _indexFriend = 0;
                getFriendsAvatar(_indexFriend);
            }
            else
            {
                downloadedFrinds(false);
            }
        }
    }
    
    /// <summary>
    /// Fetches one avatar per call. friendAvatarHandler advances the index and calls back here, so
    /// the chain ends with downloadedFrinds(true) once the index passes the last friend.
    /// </summary>
    public void getFriendsAvatar(int index)
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
        if(index < _friends.Count)
        {
            FacebookUtilities.instance.fetchProfileImageForUserId(_friends[_indexFriend].id, friendAvatarHandler);
        }
        else
        {
            downloadedFrinds(true);
        }
    }

    /// <summary>
    /// A single failed image aborts the whole chain as a failure, and the avatars already fetched
    /// are not stored.
    /// </summary>
    public void friendAvatarHandler(Texture2D texture)
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
        if(texture == null)
        {
            downloadedFrinds(false);
        }
        else
        {
            _friends[_indexFriend].avatar = CutterAvatars.roundingTexture(texture);
            getFriendsAvatar(++_indexFriend);
        }
    }
    
    public void meAvatarHandler(Texture2D texture)
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
        if(texture == null)
        {
            downloadedMe(false);
        }
        else
        {
            _meInfo.avatar = CutterAvatars.roundingTexture(texture);
            downloadedMe(true); 
        }
    }

    /// <summary>
    /// Returns the score of the entry whose application id matches m_appId, taking the last one if
    /// several match. It returns -1 when signed out, when the friend has no scores or when none
    /// matches. Example: two entries for other apps plus one for this app with score 12 give 12.
    /// </summary>
    private int parseScore(Dictionary<string, object> dataFriend)
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return -1;
        }
        
        if(!dataFriend.ContainsKey("scores"))
        {
            return -1;
        }
        
        var scores = dataFriend["scores"] as Dictionary<string, object>;
        
        var scoreEntries = (List<object>)scores["data"];
        
        int score = -1;
        
        foreach(var item in scoreEntries)
        {
            var scoreEntry = item as Dictionary<string, object>;
            
            if(scoreEntry!=null)
            {
                if(scoreEntry["application"] != null)
                {
                    var application = scoreEntry["application"] as Dictionary<string, object>;
                    
                    var appId = application["id"];
                    
                    if(appId.ToString() == m_appId)
                    {
                        score = int.Parse(scoreEntry["score"].ToString());
                    }
                }
            }

        }
        
        return score;
    }
    
    /// <summary>
    /// Keeps only friends marked installed who have a score for this app, and uses that score as
    /// their level. Returns null when the body is not an object with a data list, and an empty list
    /// when no friend qualifies.
    /// </summary>
    private List<UserInformation> parseFriends(string jsonString)
    {
        var dict = Facebook.MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;
        
        if(dict != null && dict.ContainsKey("data"))
        {
             var allFriedsList = dict["data"] as List<object>;
             
             if(allFriedsList != null)
             {
                List<UserInformation> resFriends = new List<UserInformation>();

                foreach(var item in allFriedsList)
                {
                    var dataFriend = item as Dictionary<string, object>;
                    if(dataFriend != null && dataFriend.ContainsKey("installed"))
                    {
                        var score = parseScore(dataFriend);
                        
                        if(score != -1)
                        {
                            var friend = new UserInformation();
                            friend.id = dataFriend["id"].ToString();
                            friend.name = dataFriend["name"].ToString();
                            friend.currentLevel = score;
                            
                            resFriends.Add(friend);
                        }
                        
                    }
                }
                
                return resFriends;
                
             }
             else
             {
                return null;
             }
        }
        else
        {
            return null;
        }
    }
    
    public void publishPlayerScore(int score)
    {
        FacebookUtilities.instance.postScore(score, handlerPostScore);
    }
    
    private void handlerPostScore(bool result)
    {
        if(result)
        {
        }
    }
    
    /// <summary>
    /// Posts at most once per install. The flag is set before posting, so a cancelled or failed
    /// post is not tried again. The store link is chosen by the AmazonChecker result.
    /// </summary>
    public void postMessageToFeed()
    {
        if(PlayerPrefs.GetInt("PostedMessage",0) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt("PostedMessage",1);
        string linkName = "Paradise Bubble Quest";
        string postPhotoLink = "http://old.apps4all.ru/upload/iblock/ea9/1.PNG";
        
        string appLink;
        
        AmazonChecker checker = AmazonChecker.getInstance();
        if(!checker.isAmazon())
        {
            appLink = "play.google.com/store/apps/details?id=" + GlobalConstants.BundleName;
        }
        else 
        {
            appLink = "amazon.com/gp/mas/dl/android/" + GlobalConstants.BundleName;
        }   
        FB.Feed(link: appLink, linkName: linkName, picture: postPhotoLink);
    }
    
    private void handlerPostMessage(string error, object result)
    {
        if(error != null)
        {
            Debug.LogError( error );
        }
        else
        {
            PlayerPrefs.SetInt("PostedMessage",1);
            Prime31.Utils.logObject(result);
        }
    }
    
    
    /// <summary>
    /// Marks this login as explicit so that the session setup merges saved progress; the outcome
    /// arrives in callbackLogin.
    /// </summary>
    public void tryLogin()
    {
        _needMergeLevelProgress = true;
        FB.Login(_neededPermissions, callbackLogin);
    }
    
    /// <summary>
    /// Runs the session setup whenever the state is signed in after init or login; the result
    /// object itself is not read.
    /// </summary>
    private void callbackLogin(FBResult result = null)
    {
        if(GlobalDataKeeper.runtime.isSignedIn)
        {
            onSessionOpenedEvent();
        }
    }
    
    /// <summary>
    /// Resets both once-only flags so the next sign-in repeats the setup and friend loading. It
    /// then clears the local friend cache and leaderboard scores and disables the map avatars.
    /// </summary>
    public void tryLogout()
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
        _alredyfriends = false;
        _alredyoppened = false;
        
        FB.Logout();
        AvatarsStorage.Instance.logoutFacebook();
        saveController.Instance.logout();
        
        LeaderboardStorage.Instance.clearScore();
        
        GlobalDataKeeper.runtime.hideLoadingPanel();
        
        WinMap.disableFacebookAvatars();
    }
    
    /// <summary>
    /// On success the avatar is cached, then either the save controller's flow continues or the
    /// player's score is uploaded. A failure matters only while the save controller is on: the
    /// player is then logged out and shown a no-connection dialog.
    /// </summary>
    private void downloadedMe(bool success)
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
        if(success)
        {
            AvatarsStorage.Instance.updateMeAvatars(_meInfo);
            if(saveController.Instance.isTurne())
            {
                saveController.Instance.handleDownloadMeCompleted();
            }
            else
            {
                LeaderboardHandler.Instance.uploadMeScore();
            }
        }
        else
        {
            if(saveController.Instance.isTurne())
            {
                 tryLogout();
                 DialogManager.Instance.ShowSubmitDialog("No connection",handlerNoConnection);
            }
        }
    }
    
    /// <summary>
    /// On success the friends are written to the cache first. The cache copies the list, so
    /// clearing _friends afterwards leaves the cached entries intact, and friend scores are
    /// requested next.
    /// </summary>
    private void downloadedFrinds(bool success)
    {
        if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
        if(success)
        {
            AvatarsStorage.Instance.updateFrinedAvatars(_friends);
            _friends.Clear();
            LeaderboardHandler.Instance.downloadFriendsScore();
            _alredyfriends = true;
        }
        else
        {
            if(saveController.Instance.isTurne())
            {
                 tryLogout();
                 DialogManager.Instance.ShowSubmitDialog("No connection",handlerNoConnection);
            }
        }
    }
    
    private void handlerNoConnection(bool res)
    {
        
    }
    
    /// <summary>
    /// Has effect only after a friend download has succeeded in the current session.
    /// </summary>
    public void tryReloadedScoreFriends()
    {
        if(_alredyfriends)
        {
            LeaderboardHandler.Instance.downloadFriendsScore();
        }
    }

}
