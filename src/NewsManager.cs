using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Shows the news the server sends with its session data, each news item once for the player. The
// images come from a cache folder; nothing is downloaded.
public class NewsManager : MonoBehaviour
{
	const string shownNewsKey = "News_ShownIds";

	static NewsManager _instance;
	public static NewsManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		if (_instance == null)
			_instance = this;
		GSEventManager.OnNewsItemsChanged += OnNewsItemsChanged;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
		GSEventManager.OnNewsItemsChanged -= OnNewsItemsChanged;
	}

	void OnNewsItemsChanged()
	{
		EventManager.NewsDataUpdated();
	}

	public bool ShouldShowNews()
	{
		return GetCurrentNews() != null;
	}

	// Creates and shows the popup of the first news item not shown yet; null when there is none.
	public Popup ShowCurrentNews()
	{
		SessionDataManager.NewsItem item = GetCurrentNews();
		if (item == null)
			return null;

		PlayerPrefs.SetString(shownNewsKey, PlayerPrefs.GetString(shownNewsKey, "") + item.newsId + ",");
		PlayerPrefs.Save();

		Popup popup = PopupManager.CreateNewsPopup(item);
		if (popup)
			popup.Show();
		return popup;
	}

	public string GetCachePath(SessionDataManager.NewsItem item)
	{
		string name = !string.IsNullOrEmpty(item.imageId) ? item.imageId : item.newsId.ToString();
		return Path.Combine(Path.Combine(Application.persistentDataPath, "NewsCache"), name);
	}

	SessionDataManager.NewsItem GetCurrentNews()
	{
		var shown = new List<string>(PlayerPrefs.GetString(shownNewsKey, "").Split(','));
		foreach (SessionDataManager.NewsItem item in SessionDataManager.Instance.newsItems) {
			if (!shown.Contains(item.newsId.ToString()))
				return item;
		}
		return null;
	}
}
