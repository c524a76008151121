/*
 * Grants one-time gem bonuses: each stored key defaults to its amount (20 at start, 40 for
 * Facebook) and is zeroed on the first grant, so later calls add nothing. GlobalDataKeeper.runtime
 * must exist.
 */
using UnityEngine;


public class bonusControll : MonoBehaviour {
	
	public static void addFirstStartingBonus(){
		int startGemsBonus = PlayerPrefs.GetInt("firstGemsBonus",20);
		
		if(startGemsBonus != 0){
			PlayerPrefs.SetInt("firstGemsBonus", 0);
			GlobalDataKeeper.runtime.gems += startGemsBonus;
			PlayerPrefs.SetInt("gems", GlobalDataKeeper.runtime.gems);
			PlayerPrefs.Save();
		}
	}

	public static void addFirstFacebookBonus(){
		int facebookGemsBonus = PlayerPrefs.GetInt("firstGemsFacebookBonus",40);
		
		if(facebookGemsBonus != 0){
			PlayerPrefs.SetInt("firstGemsFacebookBonus", 0);
			GlobalDataKeeper.runtime.gems += facebookGemsBonus;
			PlayerPrefs.SetInt("gems", GlobalDataKeeper.runtime.gems);
			PlayerPrefs.Save();
		}
	}
}
