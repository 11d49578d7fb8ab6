using UnityEngine;

// Asks the server's ad rules (kept by SessionDataManager) whether an ad is due at a place. This
// build has no ad service, so no ad is ever shown.
public class AdManager : MonoBehaviour
{
	public enum AdLocation
	{
		Map,
		LevelComplete,
		LevelQuit
	}

	static AdManager _instance;
	public static AdManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public bool ShouldShowAdInLocation(AdLocation location)
	{
		return SessionDataManager.Instance.ShouldShowAdInLocation(location.ToString());
	}

	public void ShowAdInLocation(AdLocation location)
	{
		Debug.Log("[AdManager] No ad service: nothing shown at " + location);
	}
}
