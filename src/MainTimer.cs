using System.Collections.Generic;
using UnityEngine;

// Keeps the game's named timers (the energy refill timer, the starter pack timer) and ticks each
// one every frame with the GMT seconds. One timer a name: adding a timer under a name in use
// replaces the old one, which is stopped.
public class MainTimer : MonoBehaviour
{
	static MainTimer _instance;
	public static MainTimer Instance
	{
		get { return _instance; }
	}

	List<Timer> timers = new List<Timer>();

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

	void Update()
	{
		long now = Ixtefen.Utils.GetGMTInSeconds();
		// A copy, since a timer that ends may add or remove timers.
		foreach (Timer timer in timers.ToArray())
		{
			timer.Update(now);
		}
	}

	// Null when no timer has that name.
	public Timer GetTimer(string name)
	{
		return timers.Find(t => t.name == name);
	}

	public void Add(Timer timer)
	{
		if (timer == null || timers.Contains(timer))
			return;

		Timer old = GetTimer(timer.name);
		if (old != null)
			Remove(old);

		timers.Add(timer);
	}

	public void Remove(Timer timer)
	{
		if (timer == null || !timers.Remove(timer))
			return;

		if (timer.isRunning)
			timer.StopTimer();
	}
}
