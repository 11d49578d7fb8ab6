// Keeps which tutorial of the level is running and tells EventManager when one starts and ends.
public class TutorialManager
{
	private string _currentTutorialName;

	public bool hasActiveTutorial { get { return _currentTutorialName != null; } }
	public string currentTutorialName { get { return _currentTutorialName; } }

	public void StartTutorial(string tutorialName)
	{
		_currentTutorialName = tutorialName;
		EventManager.TutorialStart(tutorialName);
	}

	public void CompleteTutorial()
	{
		if (_currentTutorialName == null)
			return;

		string name = _currentTutorialName;
		_currentTutorialName = null;
		EventManager.TutorialComplete(name);
	}
}
