/*
 * Draws a rectangular outline around the edge of the camera view and fades and blinks it to show a
 * warning level. The material's alpha is _alpha (the level, faded over 0.4 s) times _alphaFactor
 * (a blink multiplier). SetWarningType chooses the level and blink period. SetAlpha stops any
 * blink and fades to the new level; when the fade ends, the line is hidden at zero or starts
 * blinking. Reset jumps straight to hidden. Awake must run first, since it builds the line and
 * caches its material and color.
 */
using UnityEngine;
using Vectrosity;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class SlashCountWarning : MonoBehaviour
{
    /// <summary>
    /// HOTween animates this and _alphaFactor by field name through Prop, so the names must match
    /// the strings used below.
    /// </summary>
    [System.NonSerialized]
    public float _alpha = 1;
    [System.NonSerialized]
    public float _alphaFactor = 1;

    public enum WarningTypes {None, Low, Mid, High};

    private WarningTypes type = WarningTypes.None;

    private float blinkAnimTime = 1.0f;

    private VectorLine line;

    private Material lineMaterial;

    private Color lineColor;

    private Tweener alphaTweener = null;
    private Tweener blinkTweener = null;

    public Material material;

    void Awake(){
        line = InitLine();
        lineMaterial = line.vectorObject.GetComponent<Renderer>().material;
        lineColor = lineMaterial.color;
        // Starts fully transparent and hidden until a warning type raises the alpha.
        _alpha = 0;
        UpdateAlpha();
        LineVisible(false);
    }

    /// <summary>
    /// Corners sit at the orthographic half-height and the matching half-width from the screen
    /// aspect, e.g. size 5 on 1920x1080 gives 5 * 1.778 ≈ 8.89; the fifth point closes the loop.
    /// </summary>
    private VectorLine InitLine(){
        float height = GameController.cameraOrthographic.orthographicSize;
        // (float)Screen.width / Screen.height = width / height
        float width = (float)Screen.width / Screen.height * height;
        // ----------------------------------------------------------------------------------------
        var linePos = new Vector3[] {
            new Vector3(-width,  height, 0),
            new Vector3( width,  height, 0),
            new Vector3( width, -height, 0),
            new Vector3(-width, -height, 0),
            new Vector3(-width,  height, 0)
        };
        VectorLine.SetCamera(GameController.cameraPerspective);
        VectorLine result = new VectorLine("Line", linePos, material, Screen.width / 3f, LineType.Continuous, Joins.Weld);
        GameObject vectorObject = result.vectorObject;

        result.layer = gameObject.layer;
        vectorObject.transform.parent = transform;

        Renderer renderer = vectorObject.GetComponent<Renderer>();
        renderer.sortingLayerName = miraTo.Config.sortingLayerNameBackground;
        renderer.sortingOrder = 10;
        result.Draw3D();

        return result;
    }

    // ================================================================================================

    public void SetWarningType(WarningTypes aType, bool withAnimation=true){
        // Repeating the current type is ignored, so a running blink keeps going.
        if (type == aType)
            return;
        type = aType;
        // -------------------
        switch(aType){
        case WarningTypes.None:
            SetAlpha(0, withAnimation);
            break;
        case WarningTypes.Low:
            SetAlpha(0.5f, withAnimation);
            // The blink period is only read when the fade finishes in OnAlphaAnimDidFinish, so
            // setting it after SetAlpha still takes effect for animated changes.
            blinkAnimTime = 1.0f;
            break;
        case WarningTypes.Mid:
            SetAlpha(0.5f, withAnimation);
            blinkAnimTime = 0.6f;
            break;
        case WarningTypes.High:
            SetAlpha(0.75f, withAnimation);
            blinkAnimTime = 0.3f;
            break;
        }
    }

    private void SetAlpha(float alpha, bool withAnimation){
        // An unchanged level returns early and leaves any running blink alone.
        if (_alpha == alpha)
            return;
        // -------------------
        if (_alpha == 0 && alpha > _alpha)
            LineVisible(true);

        // Raising the level restores the multiplier to 1, so the fade lands on the full target.
        if (alpha > _alpha)
            _alphaFactor = 1;

        StopBlink();

        if (alphaTweener != null)
            HOTween.Kill(alphaTweener);

        if (withAnimation){
            TweenParms parms = new TweenParms();
            parms.Prop("_alpha", alpha);
            if (blinkTweener == null)
                parms.OnUpdate(UpdateAlpha);
            parms.OnComplete(OnAlphaAnimDidFinish);
            parms.UpdateType(UpdateType.Update);
            alphaTweener = HOTween.To(this, 0.4f, parms);
        }else{
            _alpha = alpha;
            OnAlphaAnimDidFinish();
        }
    }

    private void UpdateAlpha(){
        // For example, High at the bottom of a blink gives 0.75 * 0.6 = 0.45.
        lineColor.a = _alpha * _alphaFactor;
        lineMaterial.color = lineColor;
    }

    private void OnAlphaAnimDidFinish(){
        // Cleared first so a later SetAlpha does not kill a finished tween.
        alphaTweener = null;
        // -----------------------
        if (_alpha == 0){
            LineVisible(false);
        }else{
            StartBlink(blinkAnimTime);
        }
    }

    private void StartBlink(float time){
        if (blinkTweener != null)
            return;
        // After a 0.25 s delay, _alphaFactor swings between its current value and 0.6, forever (-1
        // loops, yoyo), each half cycle lasting the given time.
        blinkTweener = HOTween.To(this, time, new TweenParms()
                      .Delay(0.25f)
                      .Prop("_alphaFactor", 0.6f)
                      .OnUpdate(UpdateAlpha)
                      .Loops(-1, LoopType.Yoyo)
                      .UpdateType(UpdateType.Update));
    }

    private void StopBlink(){
        if (blinkTweener == null)
            return;
        HOTween.Kill(blinkTweener);
        blinkTweener = null;
    }

    private void LineVisible(bool visible){
        line.vectorObject.SetActive(visible);
    }

    public void Reset(){
        // Already at zero counts as reset, so the fields below are left as they are.
        if (_alpha == 0) return;
        _alpha = 0;
        _alphaFactor = 1;
        type = WarningTypes.None;
        LineVisible(false);
        if (alphaTweener != null){
            HOTween.Kill(alphaTweener);
            alphaTweener = null;
        }
        if (blinkTweener != null){
            HOTween.Kill(blinkTweener);
            blinkTweener = null;
        }
    }
}
