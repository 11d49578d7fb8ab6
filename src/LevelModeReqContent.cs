/*
 * Fills a "locked" popup that tells the player how many more stars they need to open a level set.
 * Init picks one of three layouts by set name: the main set's ninja mode, the daily challenge
 * (with its own image prefab), or a special event looked up by name. Every branch counts stars
 * from the main set only, and the OK button just closes the popup.
 */
using UnityEngine;
using System;

public class LevelModeReqContent : PopupContent {
    [Header("Linked Objects")]
    public SpriteRenderer imageRenderer;
    public TMPro.TextMeshPro textLabel;
    public StandardButton buttonOk;
    
    [Header("Sprites")]
    public Sprite spriteNinjaMode;
    public Sprite spriteSpecialEvent;
    
    [Header("Prefabs")]
    public GameObject prefabDailyChallengeImage;
    
    public void Init(string levelSetName, LevelMode levelMode) {
        DataManager dataManager = DataManager.Instance;
        // The player's star total always comes from the main set, even when the locked set is the
        // daily challenge or a special event.
        int totalLevelStar = dataManager.GetBiggestLevelStarCountInSet(Level.mainLevelSetName);
        
        if (levelSetName == Level.mainLevelSetName) {
            // The shortfall is clamped at zero. With 60 stars required and 45 earned, the text
            // shows 15; with 70 earned it shows 0.
            int requiredLevelStar = dataManager.basicSettings.ninjaModeReqLevelStars - totalLevelStar;
            if (requiredLevelStar < 0) requiredLevelStar = 0;
            
            // The heading is wrapped in colour and size rich-text tags, and the translated body
            // must contain a {0} placeholder for the star count.
            textLabel.text = string.Format("<#ffd800><size=+1>" + I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE") + "</size></color>\n\n" + I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE_TO_UNLOCK_TEXT_WITH_STAR"), requiredLevelStar);
            buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
            popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/LOCKED_TITLE"));
            imageRenderer.sprite = spriteNinjaMode;
        } else if (levelSetName == DailyChallenge.generalSetName) {
            DailyChallengeSettings dcSettings = dataManager.dailyChallengeManager.settings;
            int requiredLevelStar = dcSettings.requiredLevelStars - totalLevelStar;
            if (requiredLevelStar < 0) requiredLevelStar = 0;
            
            // The daily-challenge layout moves the text right and tightens its line spacing to
            // leave room for the image spawned below.
            textLabel.transform.localPosition = new Vector3(1.16f, 0.524f, 0f);
            textLabel.lineSpacing = 10f;
            
            textLabel.text = string.Format(
                "<#ffd800><size=+1>" + I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/DAILY_CHALLENGE/TITLE").Replace(" ", "\n") + "</size></color>\n\n" +
                I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/DAILY_CHALLENGE/TO_UNLOCK_TEXT"),
                requiredLevelStar
            );
            
            buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
            popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/LOCKED_TITLE"));
            // The sprite is cleared because this branch shows an instantiated DailyChallengeImage,
            // parented to this content, set up for the given mode.
            imageRenderer.sprite = null;
            
            GameObject dcImageObject = Instantiate(prefabDailyChallengeImage);
            dcImageObject.transform.parent = this.transform;
            dcImageObject.transform.localPosition = new Vector3(-1.288f, 0.05f, 0f);
            DailyChallengeImage dcImage = dcImageObject.GetComponent<DailyChallengeImage>();
            dcImage.Init(levelMode);
        } else {
            // Any other set name is treated as a special event and looked up by name.
            SpecialEventData eventData = dataManager.GetSpecialEvent(levelSetName);
            int requiredLevelStar = eventData.requiredLevelStars - totalLevelStar;
            if (requiredLevelStar < 0) requiredLevelStar = 0;
            
            textLabel.text = string.Format(
                "<#ffd800><size=+1>" + I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/REQ_POPUP_SPECIAL_EVENT") + "</size></color>\n\n" +
                I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/REQ_POPUP_DESC_WITH_STAR"),
                requiredLevelStar
            );
            
            buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
            popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/REQ_POPUP_TITLE"));
            imageRenderer.sprite = spriteSpecialEvent;
        }
    }
    
#region ButtonEvents
    void On_ButtonUp(StandardButton button) {
        string buttonName = button.buttonName;
        
        // Only the "Ok" button is handled; it closes the popup and nothing else.
        if (buttonName == "Ok") {
            popup.Close();
        }
    }
#endregion
    
    public override void OnButtonStatusChanged(bool enabled) {
        buttonOk.isActive = enabled;
    }
}
