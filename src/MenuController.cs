/*
 * Runs the "Menu" scene: the title screen (mainMenu) and the level map (mapMenu). A scene loaded
 * with SceneManager.LoadMap arguments ("show" = "map") opens the map at once with them; otherwise
 * the title screen shows, and its "Play" button opens the map on a game start. The map's Home
 * button comes back here through ShowMainMenu. The top bar shows with the map and hides with it.
 */
using System.Collections;
using UnityEngine;

public class MenuController : MonoBehaviour
{
    [Header("Linked Objects")]
    public MapMenu mapMenu;
    [Tooltip("The title screen; its Play button sends On_ButtonUp here")]
    public GameObject mainMenu;

    void Start()
    {
        // The map lays its buttons out by the screen, measured through the main camera.
        Device.InitDeviceData();

        Hashtable args = SceneManager.GetSceneArguments();

        if (args != null && (args["show"] as string) == "map")
        {
            ShowMap((int)args["level_to_show"], (bool)args["open_new_level"], (MapMenu.ShowReason)args["show_reason"]);
        }
        else
        {
            ShowMainMenu();
        }
    }

    public void ShowMainMenu()
    {
        mapMenu.dashboard.Hide(false);
        mapMenu.SetVisibility(false);
        mainMenu.SetActive(true);
    }

    /// <summary>
    /// openNewLevel lets the map open the level just reached with its unlock animation.
    /// </summary>
    void ShowMap(int levelToShow, bool openNewLevel, MapMenu.ShowReason showReason)
    {
        mainMenu.SetActive(false);
        mapMenu.SetVisibility(true);
        // The top bar slides in with the map and refreshes its counts as it does.
        mapMenu.dashboard.Show();
        mapMenu.ShowMap(levelToShow, openNewLevel, showReason);
    }

    void On_ButtonUp(Button button)
    {
        if (button.buttonName == "Play")
        {
            ShowMap(-1, true, MapMenu.ShowReason.PlayerStartsGame);
        }
    }
}
