// A stage's kind, XML tag <m>: "0" standard, "1" boss.
public enum GameMode
{
    Standard = 0,
    Boss = 1
}
