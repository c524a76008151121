using System;
using UnityEngine;

// The start: registers the views (scenes and prefabs) and runs the player from "preloader".
public static class Program
{
	public static void Main(string[] args)
	{
		Views.Register();
		Player.Run(Console.In, Console.Out, "preloader");
	}
}
