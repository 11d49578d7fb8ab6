// The two play modes of a level; (int) indexes per-mode arrays and is written to player files.
public enum LevelMode
{
    Casual = 0,
    Ninja = 1
}
