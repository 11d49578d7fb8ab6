/*
 * A player's profile picture. Init asks Facebook's graph for the picture of a Facebook id at a size
 * in pixels and clears the old one; without a Facebook sign-in no picture arrives and the avatar
 * stays cleared. Subclasses may react to the picture's arrival in SetProfilePicture.
 */
using UnityEngine;

public class PlayerAvatar : MonoBehaviour {

	[Header("Linked Objects")]
	public SpriteRenderer picRenderer;

	protected string facebookId;
	protected int pictureWidth;
	protected int pictureHeight;

	protected virtual void Awake() {
		if (picRenderer == null) {
			picRenderer = GetComponent<SpriteRenderer>();
		}
	}

	public void Init(string facebookId, int width, int height) {
		if (this.facebookId == facebookId && picRenderer.sprite != null) {
			return;
		}

		Clear();
		this.facebookId = facebookId;
		pictureWidth = width;
		pictureHeight = height;

		Facebook.Unity.FB.API(facebookId + "/picture?type=square&width=" + width + "&height=" + height, Facebook.Unity.HttpMethod.GET, result => {
			if (this != null && this.facebookId == facebookId && result.Texture != null) {
				SetProfilePicture(Sprite.Create(result.Texture, new Rect(0f, 0f, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f)));
			}
		});
	}

	/// <summary>
	/// Shows the picture at the size asked for in Init, at 100 pixels a unit.
	/// </summary>
	protected virtual void SetProfilePicture(Sprite sprite) {
		picRenderer.sprite = sprite;
		if (sprite != null && sprite.bounds.size.x > 0f && sprite.bounds.size.y > 0f) {
			picRenderer.transform.localScale = new Vector3(pictureWidth / 100f / sprite.bounds.size.x, pictureHeight / 100f / sprite.bounds.size.y, 1f);
		}
	}

	public void Clear() {
		facebookId = null;
		picRenderer.sprite = null;
	}
}
