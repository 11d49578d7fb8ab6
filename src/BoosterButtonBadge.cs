/*
 * The badge on a pre-level booster button: how many of the booster the player has, or a "+" when
 * none are left (a coin mark instead, when the booster is then sold for soft coins).
 */
using UnityEngine;

public class BoosterButtonBadge : MonoBehaviour
{
    [Header("Linked Objects")]
    public TMPro.TextMeshPro label;
    public GameObject softCoinIcon;

    private int _number;
    private bool useSoftCoin;

    public int number
    {
        set
        {
            _number = value;
            UpdateBadge();
        }
    }

    public void Reset()
    {
        _number = 0;
        useSoftCoin = false;
        gameObject.SetActive(true);
        UpdateBadge();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void UseSoftCoin(bool use)
    {
        useSoftCoin = use;
        UpdateBadge();
    }

    void UpdateBadge()
    {
        var showCoin = _number <= 0 && useSoftCoin;
        softCoinIcon.SetActive(showCoin);
        label.gameObject.SetActive(!showCoin);
        label.text = _number > 0 ? _number.ToString() : "+";
    }
}
