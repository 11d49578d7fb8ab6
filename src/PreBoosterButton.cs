/*
 * Button for one pre-level booster slot. It shows an icon sprite chosen by booster type, a count
 * badge, and a selection mark. An empty slot (None) uses a larger icon scale and always hides its
 * badge.
 */
using System.Collections.Generic;
using Ixtefen;
using UnityEngine;

public class PreBoosterButton: Button
{
  public SpriteRenderer icon;
  public BoosterButtonBadge badge;
  public GameObject selectedMark;

  public List<BoosterSpriteItem> sprites = new List<BoosterSpriteItem>();

  BoosterType _boosterType;
  /// <summary>
  /// Starts at -1 so the first SetCount reaches the badge, even with 0.
  /// </summary>
  int _count = -1;

  public BoosterType boosterType { get { return _boosterType; } }
  public int count { get { return _count; } set { SetCount(value); } }
  public bool selected { set { selectedMark.SetActive(value); } }

  public void SetBoosterType(BoosterType type)
  {
    // The icon, scale and badge reset happen only when the type changes. None hides the badge on
    // every call.
    if (_boosterType != type)
    {
      _boosterType = type;
      icon.sprite = BoosterSpriteItem.GetSprite(sprites, type);

      if (type == BoosterType.None)
      {
        icon.transform.localScale = new Vector3(0.93f, 0.93f, 1f);
      }
      else
      {
        icon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
      }

      badge.Reset();
    }

    if (type == BoosterType.None)
    {
      badge.Hide();
    }
  }

  public void UseSoftCoin(bool use)
  {
    badge.UseSoftCoin(use);
  }

  public void SetCount(int count)
  {
    if (count == _count) return;

    _count = count;
    badge.number = count;
  }

  /// <summary>
  /// Size comes from the icon's rendered bounds, which the popup's row layout reads.
  /// </summary>
  public override Vector3 size {
    get { return icon.bounds.size; }
  }
}
