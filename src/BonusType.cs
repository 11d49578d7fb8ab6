// In-level bonus kinds; (int) is stored in level XML, None is skipped everywhere.
public enum BonusType
{
    None = 0,
    Buddha = 1,
    Ice = 2,
    Shield = 3
}
