// Booster kinds; ids in settings XML must stay below the member count (StarterPackSettings).
public enum BoosterType
{
    None = 0,
    ExtraSlash = 1,
    PowerSlash = 2,
    GetBackPiece = 3,
    DragonBreath = 4
}
