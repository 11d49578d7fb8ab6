/*
 * Counts down to a fixed end time given in seconds. StartTimer and StopTimer report the running
 * state through EventManager.TimerStatusChanged. While the timer runs, the owner must call Update
 * with the current time in seconds. Update recomputes the time left and fires OnTimeIsUp once when
 * it reaches zero. The time left can be read split into days, hours and minutes, or into hours,
 * minutes and seconds.
 */
using UnityEngine;
using Ixtefen;

public class Timer
{
	#region member variables
	protected string _name;
	protected bool _isRunning;
	protected bool _isTimeUp;

	private long _endTime;
	private long _remainingTime;
	#endregion

	public Timer(string name, long endTime)
	{
		_name = name;
        _endTime = endTime;
	}

	#region properties
	public string name
	{
		get { return _name; }
	}

	public bool isRunning 
	{
		get { return _isRunning; }
	}

	public bool isTimeUp
	{
		get { return _isTimeUp; }
	}

    public long endTime
    {
        get { return _endTime; }
    }
	#endregion

    public void SetEndTime(long time)
    {
        _endTime = time;
    }

    public void StartTimer()
    {
        _isRunning = true;
        _isTimeUp = false;

        // Gives a correct reading at once, before the first Update. A past end time is clamped to
        // 0 here, but the timer only reports time-up on the next Update.
        _remainingTime = _endTime - Utils.GetGMTInSeconds();
        if (_remainingTime < 0)
        {
            _remainingTime = 0;
        }

        EventManager.TimerStatusChanged(this, true);
    }

	public void StopTimer()
	{
		_isRunning = false;
        EventManager.TimerStatusChanged(this, false);
	}

	public void Update(long gtmInSeconds)
	{
		if (_isRunning)
		{
            // For example, an end time of 1000 and a current time of 940 leave 60 seconds. A
            // current time of 1005 gives -5, which is clamped to 0 and ends the timer.
            _remainingTime = _endTime - gtmInSeconds;
            if (_remainingTime <= 0)
            {
                _remainingTime = 0;
                OnTimeIsUp();
            }
		}
	}

    public void GetTimeWithDay(out int days, out int hours, out int minutes)
    {
        Utils.GetTimeWithDay(_remainingTime, out days, out hours, out minutes);
    }

    public void GetTime(out int hours, out int minutes, out int seconds)
    {
        Utils.GetTime(_remainingTime, out hours, out minutes, out seconds);
    }

    protected virtual void OnTimeIsUp()
    {
        // Sets the flag before StopTimer so that listeners of the status change already see
        // isTimeUp as true. Because StopTimer clears _isRunning, later Update calls do nothing and
        // time-up fires only once.
        _isTimeUp = true;
        StopTimer();
        EventManager.TimerIsUp(this);
    }
}
