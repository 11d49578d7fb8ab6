/*
 * Reads each child element of <basic> into the field that matches its tag name, and skips any tag
 * it does not list. A field whose tag is absent keeps its initial value, such as 3 failures per
 * level or an 1800-second session timeout. Values are not checked: int.Parse, long.Parse and
 * XmlConvert.ToSingle throw on malformed text, and a repeated tag overwrites the earlier one.
 */
using System;
using System.Xml;

// The game's basic numbers (<basic> in GameSettings.xml): level rewards and limits, sessions, the
// welcome social popup, the start purse and how a helper popup forces a purchase.
public class BasicGameSettings
{
	public enum ForcePurchaseType
	{
		BasicPurchase = 0,
		Timer,
		DontShowButton
	}

	public int maxFailedCountInLevel = 3;
	public int levelCompleteReward;
	public int ninjaModeReqLevelStars;
	public int levelStartEnergyCost = 1;
	public int startHardCoins;
	public int startSoftCoins;

	public long sessionTimeOutTimeInSeconds = 1800;
	public int maxSessionCountToKeep = 10;

	public int welcomeSocialPopupLaunchesUntilPrompt;
	public long welcomeSocialPopupSecondsBetweenPrompts;

	public ForcePurchaseType forceUserToPurchase = ForcePurchaseType.BasicPurchase;
	public float skipButtonAppearTimeInSeconds;

	public BasicGameSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			string text = node.InnerText;
			switch (node.Name)
			{
				case "maxFailedCountInLevel":
					maxFailedCountInLevel = int.Parse(text);
					break;
				case "levelCompleteReward":
					levelCompleteReward = int.Parse(text);
					break;
				case "ninjaModeReqLevelStars":
					ninjaModeReqLevelStars = int.Parse(text);
					break;
				case "levelStartEnergyCost":
					levelStartEnergyCost = int.Parse(text);
					break;
				case "startHardCoins":
					startHardCoins = int.Parse(text);
					break;
				case "startSoftCoins":
					startSoftCoins = int.Parse(text);
					break;
				// The tag name differs from the field name here.
				case "sessionTimeOut":
					sessionTimeOutTimeInSeconds = long.Parse(text);
					break;
				case "maxSessionCountToKeep":
					maxSessionCountToKeep = int.Parse(text);
					break;
				case "welcomeSocialPopupLaunchesUntilPrompt":
					welcomeSocialPopupLaunchesUntilPrompt = int.Parse(text);
					break;
				case "welcomeSocialPopupSecondsBetweenPrompts":
					welcomeSocialPopupSecondsBetweenPrompts = long.Parse(text);
					break;
				case "forceUserToPurchase":
					// The text is trimmed and matched ignoring case, so " timer " gives Timer;
					// Enum.Parse also takes a number, so "2" gives DontShowButton.
					forceUserToPurchase = (ForcePurchaseType)Enum.Parse(typeof(ForcePurchaseType), text.Trim(), true);
					break;
				case "skipButtonAppearTime":
					skipButtonAppearTimeInSeconds = XmlConvert.ToSingle(text);
					break;
			}
		}
	}
}
