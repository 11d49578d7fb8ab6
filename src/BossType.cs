// Boss kinds of a boss stage; (int) is stored in level XML (<t>), None must be 0.
public enum BossType
{
    None = 0,
    Dragon = 1,
    Demon = 2
}
