/*
 * Caches the signed-in player's and friends' profile data and avatar images, both on disk and in
 * memory. Each record is a binary file holding id, name and level, with a PNG avatar file beside
 * it, under a FacebookInfo folder. Friends go in a friends subfolder, named by id plus "Info" or
 * "Avatar". The update methods replace memory and disk together while signed in, and
 * downloadAvatarsOnFiles rebuilds memory from disk. init must run first so that the directories
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;


public class AvatarsStorage {

	/// <summary>
	/// Ends with a slash so file names can be appended directly; init creates this folder and its
	/// friends subfolder.
	/// </summary>
	string _prefixPath = Application.persistentDataPath + "/FacebookInfo/";
	private static AvatarsStorage _instance;
	public List<UserInformation> friends = new List<UserInformation>();
	public UserInformation me;


	public static AvatarsStorage Instance
    {
        get 
        {
            if(_instance == null)
            {
                _instance = new AvatarsStorage();
            }
            return _instance;
        }
    }
	
	public void init()
    {
    	if(!Directory.Exists(Application.persistentDataPath + "/FacebookInfo"))
    	{
    		Directory.CreateDirectory(Application.persistentDataPath + "/FacebookInfo");
    	}
    	if(!Directory.Exists(_prefixPath + "friends"))
    	{
    		Directory.CreateDirectory(_prefixPath + "friends");
    	}
    	
    }

	/// <summary>
	/// Loads the cache into memory but keeps the current values when the disk yields nothing. me is
	/// replaced only if both of its files read, and friends only if at least one friend has both an
	/// info file and an avatar file. Example: files AInfo, AAvatar and BInfo give one friend, A.
	/// </summary>
	public void downloadAvatarsOnFiles()
	{
		string filePath = _prefixPath + "meInfo";
		string filePathAvatar = _prefixPath + "meAvatar";
		
		UserInformation meInfo = null;
		
		if(File.Exists(filePath) && File.Exists(filePathAvatar))
		{
	 	    UserInformation newMe = readUserInformation(filePath);
	    	
	    	if(newMe != null)
	    	{
	    		meInfo = new UserInformation(newMe);
	    		// The 64x64 size is only a starting size; LoadImage resizes the texture to the
	    		// PNG's own dimensions.
	    		meInfo.avatar = new Texture2D(64, 64);
	    		meInfo.avatar.LoadImage(File.ReadAllBytes(filePathAvatar));
	    	}
		}
		

	    
	    List<UserInformation> friendsInfo = new List<UserInformation>();
	    
	    var filesFriend = Directory.GetFiles(_prefixPath + "friends/");
	    
	    foreach(var item in filesFriend)
	    {
	    	// Strips the folder prefix so the Info test sees only the file name.
	    	var tempName = item.Replace(_prefixPath + "friends/", string.Empty);
	    	
	        if(tempName.Contains("Info"))
	        {
     	    	UserInformation info = readUserInformation(item);
	    	
	    		if(info != null)
	    		{
	    			friendsInfo.Add(info);    
	    		}
	        }
	    }
	    
	    // A second pass is needed because avatars are matched to info records that must all be
	    // read first; the id is the file name with Avatar removed.
	    foreach(var item in filesFriend)
	    {
	    	var nameFile = item.Replace(_prefixPath + "friends/", string.Empty);
	    	
        	if(nameFile.Contains("Avatar"))
    		{
    			UserInformation info = friendsInfo.Find(x => x.id == nameFile.Replace("Avatar", string.Empty));
    			if(info != null)
    			{
					info.avatar = new Texture2D(64, 64);
	    			info.avatar.LoadImage(File.ReadAllBytes(item));
    			}
    			else
    			{
    				Debug.Log("Not found info for avatar");
    			}
    		}
	    }
	    
	    // Iterates a copy so entries can be removed while looping; friends without an avatar image
	    // are dropped.
	    foreach(var item in friendsInfo.ToArray())
	    {
	    	if(item.avatar == null)
	    	{
	    		friendsInfo.Remove(item);
	    		Debug.Log("Not found avatar for friend");
	    	}
	    }
	    
	    if(meInfo != null)
	    {
	    	me = new UserInformation(meInfo);
	    }
	    
	    if(friendsInfo.Count != 0)
        {
            friends = new List<UserInformation>(friendsInfo);
        }
	}
	
	/// <summary>
	/// Does nothing when signed out. Otherwise it copies newMe and writes its info and PNG avatar,
	/// overwriting earlier files. The avatar must be non-null, since EncodeToPNG is called on it.
	/// </summary>
	public void updateMeAvatars(UserInformation newMe)
	{
		if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
		me = new UserInformation(newMe);

		byte[] bytes = writeUserInformation(me);
		string filePath = _prefixPath + "meInfo";
		File.WriteAllBytes(filePath, bytes);
		
		
		byte[] avatarBytes = me.avatar.EncodeToPNG();
		string avatarFilePath = _prefixPath + "meAvatar";
		File.WriteAllBytes(avatarFilePath, avatarBytes);
		
	}
	
	/// <summary>
	/// Replaces the friend list and rewrites the whole friends folder. Old files are deleted first,
	/// so friends no longer present leave no stale files. Each friend needs an avatar, since
	/// EncodeToPNG is called on it.
	/// </summary>
	public void updateFrinedAvatars(List<UserInformation> newFriends)
	{
		if(!GlobalDataKeeper.runtime.isSignedIn)
        {
            return;
        }
        
		friends = new List<UserInformation>(newFriends);
		
		deleteFilesFriendInfo();
		
		foreach(var item in friends)
		{
			byte[] bytes = writeUserInformation(item);
			string filePath = _prefixPath + "friends/" + item.id + "Info";
			File.WriteAllBytes(filePath, bytes);
			
			byte[] avatarBytes = item.avatar.EncodeToPNG();
			string avatarFilePath = _prefixPath + "friends/" + item.id + "Avatar";
			File.WriteAllBytes(avatarFilePath, avatarBytes);
		}
	}
	
	/// <summary>
	/// Clears the friend files and in-memory data; the player's own meInfo and meAvatar files stay
	/// on disk.
	/// </summary>
	public void logoutFacebook()
	{
		deleteFilesFriendInfo();
		friends.Clear();
		me = null;
	}
	
	private void deleteFilesFriendInfo()
	{
		var filesFriend = Directory.GetFiles(_prefixPath + "friends/");
	    
	    foreach(var item in filesFriend)
	    {
	    	File.Delete(item);
	    }
	}
	
	/// <summary>
	/// Reads id, name and level in the order writeUserInformation writes them. Any failure, such as
	/// a missing or short file, gives null, which callers treat as no record.
	/// </summary>
	private UserInformation readUserInformation(string path)
	{
		try
		{
			using(FileStream file = new FileStream(path, FileMode.Open))
			using(BinaryReader reader = new BinaryReader(file))
			{
				UserInformation info = new UserInformation();
				info.id = reader.ReadString();
				info.name = reader.ReadString();
				info.currentLevel = reader.ReadInt32();
				return info;
			}
		}
		catch(Exception)
		{
			return null;
		}
	}
	
	/// <summary>
	/// BinaryWriter writes each string length-prefixed, so readUserInformation can read it back; a
	/// null id or name is stored as an empty string.
	/// </summary>
	private byte[] writeUserInformation(UserInformation info)
	{
		using(MemoryStream stream = new MemoryStream())
		using(BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write(info.id ?? string.Empty);
			writer.Write(info.name ?? string.Empty);
			writer.Write(info.currentLevel);
			writer.Flush();
			return stream.ToArray();
		}
	}
}
