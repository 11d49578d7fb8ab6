/*
 * Popup shown before a level that lets the player take one booster into it. Init loads the
 * boosters last used for this level set, mode and level, pads the row to three slots with empty
 * ones, and centres them. Tapping a stocked booster toggles its selection; tapping one with none
 * left opens a buy popup. Play hands the selection to GameController and closes the popup. While
 * enabled, inventory changes from EventManager update the matching badge.
 */
using System.Collections.Generic;
using Ixtefen;
using GameSparks.Core;
using I2.Loc;
using UnityEngine;

public class PreboosterContent : PopupContent
{
  [Header("Linked Objects")]
  public TMPro.TextMeshPro labelTitle;

  public StandardButton btnOk;

  public Transform boosterContainer;

  [Header("Prefabs")]
  public GameObject boosterBtnPrefab;

  private GameController gameController;
  private DataManager dataManager;
  private int level;
  private const int maxPreBoosterCount = 3;
  private List<PreBoosterButton> preBoosterButtons = new List<PreBoosterButton>();
  /// <summary>
  /// Passed to buy popups, and makes slots show a soft-coin badge when the item's special cost is
  /// in soft coins.
  /// </summary>
  private bool useSpecialOfferForPreBoosters = true;
  private BoosterType selectedBooster = BoosterType.None;

  public void Init(GameController controller)
  {
    gameController = controller;

    dataManager = DataManager.Instance;
    level = controller.level;

    popup.closeButtonVisible = false;
    labelTitle.text = "Select Your Boosters";

    btnOk.text = LocalizationManager.GetTermTranslation("BUTTON/OK");

    SetPreBoosters(controller.levelData);
  }

  private void SetPreBoosters(LevelData levelData)
  {
    // load from last inputs
    List<BoosterType> boosters = BoosterController.GetPreBoosters(gameController.levelSetName, gameController.levelMode, gameController.level);
    if (boosters != null)
    {
      // Stops after the third saved booster; any further entries are ignored.
      for (int i = 0; i < boosters.Count; i++)
      {
        AddPreBoosterButton(boosters[i]);

        if (i + 1 >= maxPreBoosterCount)
        {
          break;
        }
      }
    }

    // add default buttons
    for (int i = preBoosterButtons.Count; i<maxPreBoosterCount; i++)
    {
      AddPreBoosterButton(BoosterType.None);
    }

    // fitting
    Vector3 pos = new Vector3(0f, -1f, -0.2f);

    // Widths are summed with 0.4 gaps, and the row starts half that total left of 0, with each
    // button placed at its centre. For example, three buttons 1 unit wide give a total of 3.8 and
    // centres at -1.4, 0 and 1.4.
    int count = preBoosterButtons.Count;
    if (count == 1)
    {
      preBoosterButtons[0].transform.localPosition = pos;
    }
    else if (count > 1)
    {
      float gap = 0.4f;
      float totalWidth = 0f;
      float[] widths = new float[count];

      for (int i = 0; i<count; i++)
      {
        float width = preBoosterButtons[i].size.x;
        widths[i] = width;
        totalWidth += width;
      }

      totalWidth += (count - 1) * gap;

      pos.x = -totalWidth * 0.5f;

      for (int i = 0; i<count; i++)
      {
        float width = widths[i] * 0.5f;

        pos.x += width;
        if (i>0) pos.x += gap;

        preBoosterButtons[i].transform.localPosition = pos;
        pos.x += width;
      }
    }
  }

  private PreBoosterButton AddPreBoosterButton(BoosterType type)
  {
    GameObject boosterBtnInstance = GameObject.Instantiate(boosterBtnPrefab);
    boosterBtnInstance.transform.parent = boosterContainer;
    // Temporary position; SetPreBoosters overwrites it during layout.
    boosterBtnInstance.transform.localPosition = new Vector3(0f, -0.8f, -0.1f);
    PreBoosterButton booster = boosterBtnInstance.GetComponent<PreBoosterButton>();
    booster.SetBoosterType(type);
    // Empty slots get no count and no routing. Only booster slots send their up event to
    // OnPreBoosterButtonUp on this object.
    if (type != BoosterType.None)
    {
      InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));

      if (useSpecialOfferForPreBoosters && item.settings.specialCost.coinType == CoinType.Soft)
      {
        booster.UseSoftCoin(true);
      }
      booster.count = item.count;

      // for helping the tutorial
      booster.useBroadcast = true;
      booster.useSpecificMethod = true;
      booster.receiverGameObject = gameObject;
      booster.upMethodName = "OnPreBoosterButtonUp";
    }


    preBoosterButtons.Add(booster);

    return booster;
  }

  void OnInGameItemChanged(InGameItem item)
  {
    BoosterType boosterType = InGameItemKeys.GetBoosterType(item.settings.key);
    // Items that are not boosters, or have no slot in this row, are ignored.
    if (boosterType == BoosterType.None) return;

    PreBoosterButton button = GetPreBoosterButton(boosterType);
    if (button == null) return;

    button.SetCount(item.count);
  }

  PreBoosterButton GetPreBoosterButton(BoosterType type)
  {
    foreach (PreBoosterButton button in preBoosterButtons)
    {
      if (button.boosterType == type)
      {
        return button;
      }
    }

    return null;
  }

  //
  // EVENTS
  //

  void On_ButtonUp(Button button)
  {
    if (button == null) return;

    string buttonName = button.buttonName;

    if (buttonName == "Play")
    {
      // Passes None when nothing is selected.
      gameController.UsePreBooster(selectedBooster);
      popup.Close(true, true);

      LogUIEvents("Play");
    }
  }

  void OnPreBoosterButtonUp(PreBoosterButton button)
  {
    // A booster with zero stock opens the buy popup instead, so only stocked boosters can be
    // selected.
    if (button.count > 0)
    {
      // one booster is taken into the level: a tap chooses it, another tap leaves it
      selectedBooster = selectedBooster == button.boosterType ? BoosterType.None : button.boosterType;
      foreach (PreBoosterButton other in preBoosterButtons)
      {
        // Marks exactly the selected slot. When the selection returns to None, all marks clear.
        other.selected = selectedBooster != BoosterType.None && other.boosterType == selectedBooster;
      }
      return;
    }

    Popup boosterBuyPopup = PopupManager.CreateBoosterBuyPopup(button.boosterType, true, useSpecialOfferForPreBoosters);
    boosterBuyPopup.Show(true, true);
  }

  //
  // ANALYTICS
  //

  private void LogUIEvents(string eventName)
  {
    // Level numbers are zero-padded to four digits. For example, level 7 gives "Level0007".
    AnalyticsManager.LogEvent("UI:PreBooster:" + gameController.levelSetName + "_" + gameController.levelMode + ":Level" + level.ToString("d4") + ":" + eventName);
  }

  public override void OnButtonStatusChanged(bool enabled)
  {
    foreach (PreBoosterButton button in preBoosterButtons)
    {
      button.isActive = enabled;
    }

    btnOk.isActive = enabled;
  }

  public override void OnCloseButtonPressed()
  {
    base.OnCloseButtonPressed();

    LogUIEvents("Close");
  }

  //
  // EVENT
  //
  private void OnEnable()
  {
    EventManager.OnInGameItemChanged += OnInGameItemChanged;
  }

  private void OnDisable()
  {
    UnregisterEvents();
  }

  private void OnDestroy()
  {
    UnregisterEvents();
  }

  private void UnregisterEvents()
  {
    EventManager.OnInGameItemChanged -= OnInGameItemChanged;
  }
}
