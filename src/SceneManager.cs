/*
 * Scenes are switched through static state. LoadSceneWithLoader stores a target scene name and an
 * argument table, then loads the "Loader" scene, whose code can read them back through
 * GetSceneNameToLoad and GetSceneArguments. LoadGame and LoadMap wrap this with fixed argument
 * keys. Both load methods route through ChangeCurrentSceneName, which raises
 * EventManager.SceneChanged only when the name differs from the last one. The stored target and
 * arguments stay until the next LoadSceneWithLoader call.
 */
using UnityEngine;
using System.Collections;

public static class SceneManager {
	private static Hashtable sceneArguments;
	private static string sceneNameToLoad = null;
	private static string _currentSceneName;
	
	#region PUBLIC_PROPERTIES
	public static string currentSceneName {
		get {
			return _currentSceneName;
		}
	}
	
	#endregion
	
	#region PUBLIC_FUNCTIONS
	public static void LoadSceneWithLoader( string sceneName, Hashtable arguments ) {
		sceneNameToLoad = sceneName;
		sceneArguments = arguments;
		
		SceneManager.LoadScene("Loader");
	}
	
	/// <summary>
	/// The "boss_booster" key is always stored, holding -1 when no booster level is given.
	/// </summary>
	public static void LoadGame(int level, int bossBoosterLevel = -1) {
		SceneManager.LoadSceneWithLoader(
			// scene_name
			"Game",
			// arguments
			SceneManager.Hash(
				// key
				"level",
				// value
				level,
				"boss_booster",
				bossBoosterLevel
			)
		);
	}
	
	public static void LoadMap(int levelToShow, bool openNewLevel, MapMenu.ShowReason showReason) {
		SceneManager.LoadSceneWithLoader(
			// scene_name
			"Menu",
			// arguments
			SceneManager.Hash(
				// common args
				"show", "map", 
				"level_to_show", levelToShow,
				"open_new_level", openNewLevel,
				"show_reason", showReason
				)
			);
	}
	
	public static void LoadScene( string sceneName ) {
		ChangeCurrentSceneName(sceneName);
		Application.LoadLevel(sceneName);
	}
	
	public static void LoadSceneAsync( string sceneName ) {
		ChangeCurrentSceneName(sceneName);
		Application.LoadLevelAsync(sceneName);
	}
	
	public static Hashtable GetSceneArguments() {
		return SceneManager.sceneArguments;
	}
	
	public static string GetSceneNameToLoad() {
		return SceneManager.sceneNameToLoad;
	}
	
	/// <summary>
	/// Arguments alternate key, value, so Hash("level", 3, "boss_booster", -1) yields two entries.
	/// An odd count logs an error and returns null. A repeated or null key makes Hashtable.Add
	/// throw.
	/// </summary>
	public static Hashtable Hash (params object[] args) {
		Hashtable hash = new Hashtable(args.Length / 2);
								
		if (args.Length % 2 != 0) {
			Debug.LogError("Scene Manager Error: Hash requires an even number of arguments!");
			return null;
		} else {
			for (int i = 0; i < args.Length-1; i += 2) {
				hash.Add(args[i], args[i + 1]);
			}
		}
		return hash;
	}
	#endregion
	
	#region LOCAL_FUNCTIONS
	/// <summary>
	/// Loading the same scene name twice in a row raises no second event.
	/// </summary>
	private static void ChangeCurrentSceneName(string sceneName){
		
		// decide whether scene has been changed based on its name
		if (_currentSceneName == sceneName) {
			return;
		}
		
		// update scene name
		_currentSceneName = sceneName;
		
		// inform listeners about the scene change
		EventManager.SceneChanged(sceneName);
	}
	#endregion
}
