// The start: a console program doing the Unity player's part (see README). It registers the scene
// builders, loads the boot scene (or the one its first argument names, e.g. "sample"), runs frames
// and reads commands from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Engine.SceneLoaded = (name, built) => Console.WriteLine(built ? "scene " + name + " loaded" : "scene " + name + " is not built yet");
		HutongGames.PlayMaker.Fsm.EventGot = (fsm, name) => Console.WriteLine(fsm.Name + " got " + name);
		SceneManager.LoadScene(args.Length > 0 ? args[0] : Scenes.Boot);
		Engine.Frame();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			Commands.Run(line);
		}
		Engine.Quit();
		return 0;
	}
}
