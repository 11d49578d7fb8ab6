using UnityEngine;
using TMPro;

// A power-up mark on the HUD that shows how many are left (the shields).
public class PowerUpHudCounter : PowerUpHudIcon
{
	public TextMeshPro countLabel;

	public void SetCount(int count)
	{
		countLabel.text = count.ToString();
	}
}
