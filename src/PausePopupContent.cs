/*
 * Pause menu shown during a level. It sets a level or daily-challenge title, toggles sound and
 * music in DataManager, and offers resume, restart or give up. Init records the starting sound and
 * music settings and the energy cost of restarting. OnExitScreen compares the settings against
 * that baseline to log only real changes. RestartButtonPressed uses the stored cost to choose
 * between restarting and showing the out-of-energy popup.
 */
using UnityEngine;

using I2.Loc;
using Ixtefen;
using System;

public class PausePopupContent : PopupContent
{
  public CircleButton btnMusic;
  public CircleButton btnSound;
  public StandardButton btnRestart;
  public StandardButton btnResume;
  public StandardButton btnEndGame;

  GameController gameController;
  DataManager dataManager;

  bool firstSoundSet;
  bool firstMusicSet;

  int levelStartEnergyCost;

  public void Init (int level, GameController controller)
  {
    gameController = controller;

    dataManager = DataManager.Instance;

    if (!controller.isDailyChallengeLevel)
    {
      popup.titleText = String.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level);
    }
    else
    {
      popup.titleText = LocalizationManager.GetTermTranslation("LEVEL_MODE/DAILY_CHALLENGE/TITLE");
    }

    btnResume.text = LocalizationManager.GetTermTranslation("BUTTON/RESUME");
    btnEndGame.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");

    // Chained assignment: the button shows the saved setting, and the same value is kept as the
    // baseline for OnExitScreen.
    firstSoundSet = btnSound.isOn = dataManager.isSoundEnabled;
    firstMusicSet = btnMusic.isOn = dataManager.isMusicEnabled;

    bool hasLevelPlayed = controller.hasLevelPlayed;
    // The cost applies only once the level has been played. Otherwise it is 0, so a restart is
    // free and RestartGame deducts nothing.
    levelStartEnergyCost = hasLevelPlayed ? dataManager.EnergyCountForStartLevel(controller.levelSetName, controller.level) : 0;
  }

  void On_ButtonUp(Button button)
  {
    if (button == null)
    {
      return;
    }

    string buttonName = button.buttonName;

    if (buttonName == "Restart")
    {
      RestartButtonPressed();
    }
    else if (buttonName == "Resume")
    {
      ResumeButtonPressed();
    }
    else if (buttonName == "End Game")
    {
      EndGameButtonPressed();
    }
    else if (buttonName == "Sound")
    {
      // Flips the stored setting directly in DataManager.
      dataManager.isSoundEnabled = !dataManager.isSoundEnabled;
    }
    else if (buttonName == "Music")
    {
      dataManager.isMusicEnabled = !dataManager.isMusicEnabled;
    }
  }

  //
  // BUTTON COMMANDS
  //

  public override void OnButtonStatusChanged(bool enabled)
  {
    btnMusic.isActive = enabled;
    btnSound.isActive = enabled;
    btnRestart.isActive = enabled;
    btnResume.isActive = enabled;
    btnEndGame.isActive = enabled;
  }

  public override void OnExitScreen()
  {
    base.OnExitScreen();

    bool isSoundEnabled = dataManager.isSoundEnabled;
    // Logged only when the final value differs from the starting one, so toggling twice logs
    // nothing.
    if (firstSoundSet != isSoundEnabled)
    {
      LogEvent("Sound:" + Utils.ConvertToString(isSoundEnabled));
    }

    bool isMusicEnabled = dataManager.isMusicEnabled;
    if (firstMusicSet != isMusicEnabled)
    {
      LogEvent("Music:" + Utils.ConvertToString(isMusicEnabled));
    }
  }

  //
  // BUTTONS
  //

  void ResumeButtonPressed()
  {
    popup.Close(true, true);

    LogEvent("Resume");
  }

  void RestartButtonPressed()
  {
    if (!gameController.hasLevelPlayed)
    {
      RestartGame();
    }
    else
    {
      // For example, with a cost of 5 and 3 energy the out-of-energy popup opens; with 5 or more
      // energy the level restarts.
      if (levelStartEnergyCost==0 || levelStartEnergyCost<=dataManager.energyItem.count)
      {
        RestartGame();
      }
      else
      {
        ShowOutOfEnergyPopup();
      }
    }
  }

  void EndGameButtonPressed()
  {
    // Normal levels go through the level-failed popup, queued to follow this one. The daily
    // challenge returns straight to the map.
    if (!gameController.isDailyChallengeLevel)
    {
      Popup gameFailedPopup = PopupManager.CreateLevelFailedPopup(gameController);
      popup.SetNextPopup(gameFailedPopup, true);
      popup.Close(true, true);
    }
    else
    {
      gameController.GoBackToMap();
    }
  }

  void RestartGame()
  {
    // a level played and given up costs its energy
    if (levelStartEnergyCost > 0)
    {
      dataManager.GetLevelFailEnergyFromUser(gameController.levelSetName, gameController.level);
    }
    // The level is reset before the popup closes. The controller object and the name
    // "ReStartStage" are registered as the close callback.
    gameController.ResetLevel();

    popup.SetCloseCallBack(gameController.gameObject, "ReStartStage");
    popup.Close(true, true);

    LogEvent("Restart");
  }

  void ShowOutOfEnergyPopup()
  {
    // Passes the energy the restart needs along with the tag "LevelReStart".
    Popup energyPopup = PopupManager.CreateOutOfEnergyPopup(levelStartEnergyCost, "LevelReStart");
    energyPopup.Show(true, true);
  }

  public override void OnCloseButtonPressed()
  {
    base.OnCloseButtonPressed();

    LogEvent("Close");
  }

  //
  // ANALYTICS
  //
  private void LogEvent(string eventName)
  {
    AnalyticsManager.LogEvent("UI:Pause:" + eventName);
  }
}
