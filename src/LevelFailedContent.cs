/*
 * Shows the level-failed popup with retry and cancel buttons and a mode-dependent picture. On
 * entering the screen it charges the level's energy once: through a broken-heart animation's
 * callback, or when the popup is destroyed if the charge has not happened by then. Retry checks
 * energy and either restarts the stage or opens the out-of-energy popup.
 */
using UnityEngine;

using Holoville.HOTween;

public class LevelFailedContent : PopupContent {
    [Header("Linked Objects")]
    public StandardButton buttonRestart;
    public StandardButton buttonCancel;
    public SpriteRenderer imageRenderer;
    
    [Header("Sprites")]
    public Sprite masterSprite;
    public Sprite ninjaSprite;
    
    [Header("Prefabs")]
    public GameObject brokenHeartPrefab;
    
    private DataManager dataManager;
    private GameController gameController;
    
    /// <summary>
    /// Cached in Init and later passed to the out-of-energy popup.
    /// </summary>
    private int levelStartEnergyCost;
    
    /// <summary>
    /// energyCountWillChange marks that a charge is owed; energyCountChanged marks that it has been
    /// made, so at most one charge happens.
    /// </summary>
    private bool energyCountWillChange = false;
    private bool energyCountChanged = false;
    
    private BrokenHeartAnimation brokenHeartAnim = null;
    
    public void Init(GameController controller) {
        dataManager = DataManager.Instance;
        gameController = controller;
        
        // Popup Content
        popup.closeButtonVisible = false;
        
        // Linked Objects
        popup.titleText = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_FAILED/TITLE");
        buttonRestart.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/RETRY").ToUpper();
        buttonRestart.SetAttractionAnimation(true, true);
        
        // Animal Sprite
        imageRenderer.sprite = (gameController.levelMode == LevelMode.Casual) ? masterSprite : ninjaSprite;
        
        // Energy Cost
        levelStartEnergyCost = dataManager.EnergyCountForStartLevel(controller.levelSetName, controller.level);
        
        LogUIEvents("Open");
    }
    
    /// <summary>
    /// The charge is owed only when the level was actually played. The animation is spawned only
    /// when the start cost is above zero; otherwise the charge waits for OnDestroy.
    /// </summary>
    private void GetEnergyFromUser() {
        if (gameController.hasLevelPlayed) {
            energyCountWillChange = true;
            
            if (dataManager.EnergyCountForStartLevel(gameController.levelSetName, gameController.level) > 0) {
                brokenHeartAnim = Instantiate(brokenHeartPrefab).GetComponent<BrokenHeartAnimation>();
                // Spawned at a random x around -1.5 to -1.75 and 2.5 units lower in z than the
                // popup, scaled to the popup content's world scale.
                brokenHeartAnim.transform.position = new Vector3(UnityEngine.Random.Range(-1.5f, -1.75f), 0f, popup.transform.position.z - 2.5f);
                brokenHeartAnim.transform.localScale = base.transform.lossyScale;
                
                // The first callback charges energy partway through the animation; the second only
                // clears the reference when it ends.
                brokenHeartAnim.Play(OnEnergyCountChanged, OnEnergyLoseAnimDidFinish);
            }
        }
    }
    
    private void OnEnergyCountChanged() {
        ChangeEnergyCount();
    }
    
    private void OnEnergyLoseAnimDidFinish() {
        brokenHeartAnim = null;
    }
    
    private void ChangeEnergyCount() {
        if (energyCountChanged) return;
        
        energyCountChanged = true;
        // Runs at most once, whichever of the heart callback or OnDestroy comes first.
        dataManager.GetLevelFailEnergyFromUser(gameController.levelSetName, gameController.level);
    }
    
#region ButtonEvents
    private void On_ButtonUp(Button button) {
        if (button == null) return;
        
        string buttonName = button.buttonName;
        
        if (buttonName == "Restart") {
            RestartGameButtonPressed();
        } else if (buttonName == "Cancel") {
            CancelButtonPressed();
        }
    }
    
    /// <summary>
    /// The event is logged whether the restart happened or the out-of-energy popup was shown.
    /// </summary>
    private void RestartGameButtonPressed() {
        if (dataManager.HasEnoughEnergyForStartLevel(gameController.levelSetName, gameController.level)) {
            RestartGame();
        } else {
            ShowOutOfEnergyPopup();
        }
        
        LogUIEvents("RestartGame");
    }
    
    private void RestartGame() {
        gameController.ResetLevel();
        popup.SetCloseCallBack(gameController.gameObject, "ReStartStage");
        popup.Close();
    }
    
    private void CancelButtonPressed() {
        gameController.GoBackToMap();
        LogUIEvents("Cancel");
    }
#endregion
    
    private void LogUIEvents(string eventName) {
        if (gameController.levelSetName == Level.mainLevelSetName) {
            // Logged only for the main level set; the level is padded to four digits, for example
            // "UI:LevelFailed:Casual_Level0007:Open".
            AnalyticsManager.LogEvent("UI:LevelFailed:" + gameController.levelMode + "_Level" + gameController.level.ToString("d4") + ":" + eventName);
        }
    }
    
    private void ShowOutOfEnergyPopup() {
        Popup popup = PopupManager.CreateOutOfEnergyPopup(levelStartEnergyCost, "LevelFailed");
        popup.Show();
    }
    
#region Overriding PopupContent Methods
    public override void OnEnterScreen () {
        base.OnEnterScreen();
        GetEnergyFromUser();
    }
    
    /// <summary>
    /// A heart animation still playing is destroyed with the popup, and the reference is cleared so
    /// OnExitScreen can run again safely.
    /// </summary>
    public override void OnExitScreen () {
        if (brokenHeartAnim != null) {
            brokenHeartAnim.Destroy();
            brokenHeartAnim = null;
        }
        
        base.OnExitScreen();
    }
    
    public override void OnButtonStatusChanged(bool enabled) {
        buttonRestart.isActive = buttonCancel.isActive = enabled;
    }
#endregion
    
    /// <summary>
    /// Charges energy on destruction if it was owed but the heart callback never ran, for example
    /// when the cost was zero or the popup closed early.
    /// </summary>
    private void OnDestroy() {
        if (energyCountWillChange) {
            ChangeEnergyCount();
        }
    }
}
