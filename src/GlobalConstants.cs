/*
 * Picks BundleName once, on first use of the class, by whether AmazonChecker reports an Amazon
 * build.
 */
using UnityEngine;

public static class GlobalConstants{
	public static string BundleName;
	
	static GlobalConstants(){
		BundleName = string.Empty;
		AmazonChecker checker = AmazonChecker.getInstance();
		if (checker.isAmazon()) {
			BundleName = "com.dorsafen.madagaskar";
		} else {
			BundleName = "com.allarix.bubbleshooter";
		}
	}
}
