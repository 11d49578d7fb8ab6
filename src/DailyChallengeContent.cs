/*
 * The daily challenge popup: the strip of its three parts, the reward and a play button for the
 * current part. Opened after a part, it plays the part's completed or failed animation first; a
 * completed part moves the challenge on to the next one, the third credits the reward, and a
 * failed or left part starts the challenge over. Play switches to the daily challenge's level set
 * and loads the part's level; the map shows its own set again when it comes back.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class DailyChallengeContent : PopupContent {
	private DailyChallengeManager dcManager;
	private LevelMode levelMode;
	private int currentPart;
	private DailyChallengeParts parts;
	private List<DailyChallengeRewardIcon> rewardIcons = new List<DailyChallengeRewardIcon>();

	[Header("Linked Objects")]
	public Transform partsContainer;
	public Transform rewardContainer;
	public StandardButton buttonPlay;

	[Header("Sprites")]
	public Sprite spriteHardCoin;
	public Sprite spriteSoftCoin;
	public List<SpriteListItem> itemSprites = new List<SpriteListItem>();

	[Header("Sounds")]
	public AudioClip soundReward;

	[Header("Prefabs")]
	public GameObject partsPrefab;
	public GameObject rewardIconPrefab;

	public void Init(LevelMode mode) {
		popup.SetTitleText(LocalizationManager.GetTermTranslation("LEVEL_MODE/DAILY_CHALLENGE/TITLE"));
		buttonPlay.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY");

		dcManager = DataManager.Instance.dailyChallengeManager;
		levelMode = mode;
		currentPart = dcManager.GetCurrentPart(mode);

		parts = Instantiate(partsPrefab).GetComponent<DailyChallengeParts>();
		parts.transform.parent = partsContainer;
		parts.transform.localPosition = Vector3.zero;
		parts.Init(dcManager, popup, currentPart, mode);
		parts.onPartCompleteDidFinish = OnPartCompleteDidFinish;
		parts.onPartFailAnimDidFinish = OnPartFailAnimDidFinish;

		DailyChallengeReward reward = dcManager.currentDCReward;
		AddRewardIcon(spriteHardCoin, reward.hardCoinCount);
		AddRewardIcon(spriteSoftCoin, reward.softCoinCount);
		if (reward.vGoods != null) {
			foreach (KeyValuePair<string, int> vGood in reward.vGoods) {
				AddRewardIcon(SpriteListItem.GetSprite(itemSprites, vGood.Key), vGood.Value);
			}
		}
		for (int i = 0; i < rewardIcons.Count; i++) {
			rewardIcons[i].transform.localPosition = new Vector3((i - (rewardIcons.Count - 1) * 0.5f) * 1.3f, 0f, 0f);
		}

		// A part that has just ended plays its animation before the next one can be played.
		DailyChallengeManager.DCPartStatus status = dcManager.GetCurrentPartStatus(mode);
		buttonPlay.gameObject.SetActive(status != DailyChallengeManager.DCPartStatus.Completed
			&& status != DailyChallengeManager.DCPartStatus.Failed && status != DailyChallengeManager.DCPartStatus.UserLeft);
	}

	private void AddRewardIcon(Sprite sprite, int count) {
		if (count <= 0) {
			return;
		}
		DailyChallengeRewardIcon icon = Instantiate(rewardIconPrefab).GetComponent<DailyChallengeRewardIcon>();
		icon.transform.parent = rewardContainer;
		icon.Init(sprite, soundReward, 1f, count, 1f, popup);
		rewardIcons.Add(icon);
	}

	public override void OnEnterScreen() {
		parts.ShowAnimation();
	}

	private void OnPartCompleteDidFinish() {
		if (currentPart + 1 < DailyChallengeManager.totalPart) {
			dcManager.SetCurrentPart(currentPart + 1, levelMode);
			buttonPlay.gameObject.SetActive(true);
		} else {
			dcManager.DailyChallengeCompleted(levelMode);
			DataManager.Instance.userData.Save();
			foreach (DailyChallengeRewardIcon icon in rewardIcons) {
				icon.PlayCollectAnim(null);
			}
		}
	}

	private void OnPartFailAnimDidFinish() {
		dcManager.ClearCurrentPartData(levelMode);
		buttonPlay.gameObject.SetActive(true);
	}

	private void On_ButtonUp(StandardButton button) {
		if (button.buttonName == "Play") {
			Play();
		}
	}

	private void Play() {
		int part = Mathf.Max(dcManager.GetCurrentPart(levelMode), 0);
		dcManager.SetCurrentPart(part, levelMode);

		DataManager dataManager = DataManager.Instance;
		dcManager.mapLevelSetName = dataManager.currentLevelSetName;
		dataManager.currentLevelSetName = DailyChallenge.generalSetName;
		SceneManager.LoadGame(dcManager.GetLevelNumber(dcManager.levelsInCurrentDC[part]));
	}

	public override void OnButtonStatusChanged(bool enabled) {
		buttonPlay.isActive = enabled;
	}
}
