/*
 * The sound manager of the game scene, with the named sounds the shape and the reward box ask
 * for: a slash sound chosen by number, and the swoosh of a cleared stage.
 */
public class GameSoundManager : SoundManager
{
	public void PlaySlashSound(int index)
	{
		Play("Slash " + index, 1f);
	}

	public void PlayStageClearSwoosh()
	{
		Play("Stage Clear Swoosh", 1f);
	}
}
