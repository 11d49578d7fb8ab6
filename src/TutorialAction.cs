// One step of a tutorial, passed with EventManager's tutorial action events.
public class TutorialAction
{
	public string name;
}
