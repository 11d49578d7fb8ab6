// A button on the game board's HUD (the sword counter, pause).
public class GameBoardButton : Button
{
}
