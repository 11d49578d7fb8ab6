/*
 * Draws a score bar as a quad mesh whose right edge moves with the score, and places three star
 * icons along it where each star's score lies. InitWithStarScores must run first because it builds
 * the mesh that SetBarScore and Reset change. SetBarScore tweens _scoreAnim, and each step redraws
 * the bar and switches icons on or off as thresholds are crossed.
 */
using System;
using UnityEngine;

using Holoville.HOTween;

// StarBar
//
// Displays score and stars in game panel

public class StarBar : MonoBehaviour {

    // Linked Objects
	//
    [Header("Linked Objects")]
    public GameObject barBg;
    public GameObject bar;
    public Sprite starOnSprite;
    public Sprite starOffSprite;

	// Internal
    //
    private Vector2 bgSize;
    [NonSerialized] public float _scoreAnim = 0;

    // Adjustment
    private float adjustedBgWidth;
    private float adjustedBgRatio;
    private float starWidth;
    private float starOffsetX;

    private Mesh mesh;
    private float fullBarScore = 0f;

	private bool[] starStatuses = new bool[3];
	private float[] starRatios = new float[3];
	private float[] starScores = new float[3];

	public SpriteRenderer[] stars = new SpriteRenderer[3];

	// Methods

	public void InitWithStarScores(int oneStarScore, int twoStarScore, int threeStarScore) {
        Init();

		starScores[0] = oneStarScore;
		starScores[1] = twoStarScore;
		starScores[2] = threeStarScore;
        fullBarScore = starScores[2];
        
		// With a zero three-star score the stars are neither placed nor reset, and SetScore later
		// draws the bar full.
		if (fullBarScore != 0) {
			// Stars are placed from the third down, so each can be clamped against the position
			// already set for the next one.
			for (int i = 2; i >= 0; i--) {
				starRatios[i] = starScores[i] / fullBarScore;

                if (stars[i] != null) {
                    // Example: scores 100, 200 and 300 give ratios 1/3, 2/3 and 1, so the third
                    // star sits at the left edge plus the whole adjusted width plus starOffsetX.
                    float newX = (-bgSize.x * 0.5f) + starRatios[i] * adjustedBgWidth + starOffsetX;
                    if (i < 2) {
                        float nextStarX = stars[i + 1].transform.localPosition.x;
                        newX = Mathf.Min(newX, nextStarX - starWidth * 1.05f);     // 5 percent from each star's end
                    }
                    stars[i].transform.localPosition = new Vector3(newX, 0, 0);
                }

				SetStarStatus(i, false, false);
            }
        }

        SetBarRatio(0);
	}

    private void Init()
    {
        bgSize = barBg.GetComponent<SpriteRenderer>().sprite.bounds.size;
        adjustedBgWidth = bgSize.x;
        if (stars[0] != null) {
            starOffsetX = stars[0].bounds.size.x * 0.3f;
            starWidth = stars[0].bounds.size.x;
            adjustedBgWidth = bgSize.x * 0.9415584f - starOffsetX;  // Some magic numbers
        }
        adjustedBgRatio = adjustedBgWidth / bgSize.x;

        mesh = new Mesh();
        // Corners run bottom-left, top-left, top-right, bottom-right; SetBarRatio moves only the
        // right pair, indices 2 and 3.
        mesh.vertices = new Vector3[] {
            new Vector3(-bgSize.x * 0.5f, -bgSize.y * 0.5f, 0),
            new Vector3(-bgSize.x * 0.5f, bgSize.y * 0.5f, 0),
            new Vector3(bgSize.x * 0.5f, bgSize.y * 0.5f, 0),
            new Vector3(bgSize.x * 0.5f, -bgSize.y * 0.5f, 0)
        };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        bar.GetComponent<MeshFilter>().mesh = mesh;
    }

    public void SetBarScore(float score, bool withAnimation = true) {
        if (withAnimation) {
            HOTween.To(this, .25f, new TweenParms().Prop("_scoreAnim", score)
                                                   .OnUpdate(OnScoreUpdate));
        } else {
            _scoreAnim = score;
            HOTween.Kill(this);
            SetScore(score);
        }
    }

    private void OnScoreUpdate() {
        SetScore(_scoreAnim);
    }

	private void SetScore(float score) {
        SetBarRatio(fullBarScore != 0 ? score / fullBarScore : 1f);

		for (int i = 0; i < 3; i++)  {
			float starScore = starScores[i];
			// A star turns on once the score reaches its threshold and off if the score drops
			// below it; only turning on is animated, since SetStarStatus pops only when status is
			// true.
			bool status = starStatuses[i];

			if (score >= starScore && !status) {
                SetStarStatus(i, true, true);
			} else if (score < starScore && status) {
                SetStarStatus(i, false, true);
			}
		}
	}

    private void SetBarRatio(float ratio)
    {
        ratio = Mathf.Clamp01(ratio);
        // Below full, the fill is scaled into the adjusted width, so it reaches the background's
        // right edge only at the three-star score; e.g. 0.5 with an adjusted ratio of 0.9 puts the
        // edge at 0.45 of the width.
        if (ratio < 1) {
            ratio = ratio * adjustedBgRatio;
        }

        // Mesh.vertices and Mesh.uv return copies, so the edited arrays must be assigned back
        // below for the change to show.
        Vector3[] vertices = mesh.vertices;
        vertices[2] = new Vector3(bgSize.x * (ratio - 0.5f),  bgSize.y * 0.5f, 0);
        vertices[3] = new Vector3(bgSize.x * (ratio - 0.5f), -bgSize.y * 0.5f, 0);

        Vector2[] uv = mesh.uv;
        // Moving the UVs with the vertices crops the texture instead of stretching it.
        uv[2] = new Vector2(ratio, 1);
        uv[3] = new Vector2(ratio, 0);

        mesh.vertices = vertices;
        mesh.uv = uv;
    }

	private void SetStarStatus(int i, bool status, bool withAnimation = true)
	{
		starStatuses[i] = status;
        var star = stars[i];
        if (star != null) {
            star.sprite = status ? starOnSprite : starOffSprite;
        }

        if (withAnimation && status) {
    		if (star != null) {
    			Transform transform = star.transform;
                Tweener scaleUpTween = HOTween.To(transform, .2f,
                    new TweenParms().Prop("localScale", new Vector3(1.45f, 1.45f, 1)).Ease(EaseType.EaseOutSine));
                Tweener scaleDownTween = HOTween.To(transform, .2f,
                    new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutSine));
                Sequence seq = new Sequence();
                seq.Append(scaleUpTween);
                seq.Append(scaleDownTween);
                seq.Play();
    		}
        }
	}


    public void Reset()
    {
        // Before Init there is no bar mesh and nothing to reset.
        if (mesh == null) {
            return;
        }
        HOTween.Kill(this);
        SetBarScore(0f, false);

        foreach (var star in stars) {
            if (star == null) {
                continue;
            }
            Transform transform = star.transform;
            // Killing a scale tween mid-pop would leave the star enlarged, so its scale is set
            // back to 1.
            HOTween.Kill(transform);
            transform.localScale = Vector3.one;
        }
    }
}
