// Stands in for the Unity host running the scene: it creates the scene's one object (Root), runs one
// frame per line of standard input (held KeyCode names, click:<label>) and at the end prints the game's log.
using System;
using UnityEngine;

static class Program
{
	static void Main()
	{
		new GameObject("Root").AddComponent<Root>();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Player.Frame(line);
		}
		Console.Write(MelbeFen.Debug.Logger.Text);
	}
}
