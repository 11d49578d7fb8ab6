using UnityEngine;

/// <summary>
/// Adds an on/off state to a Button and flips it on each touch release by showing or hiding the
/// check icon. It can also switch both sprites to a stencil material taken from the scene's
/// AssetManager.
/// </summary>
public class Checkbox : Button
{
    [SerializeField]
    bool _isChecked;

    public bool isChecked
    {
        get { return _isChecked; }
        set { SetChecked(value); }
    }

    [SerializeField]
    bool _useStencilBuffer;

    public bool useStencilBuffer
    {
        get { return _useStencilBuffer; }
        set { SetUseStencilBuffer(value); }
    }

    [SerializeField]
    SpriteRenderer checkIconRenderer;

    [SerializeField]
    SpriteRenderer bgRenderer;

    void SetChecked(bool isChecked)
    {
        // Setting the current value again does nothing, so the icon's visibility at load comes
        // from the scene as saved.
        if (isChecked == _isChecked)
            return;

        _isChecked = isChecked;
        checkIconRenderer.gameObject.SetActive(isChecked);
    }

    void SetUseStencilBuffer(bool use)
    {
        if (_useStencilBuffer == use)
            return;

        _useStencilBuffer = use;
        
        // Finds the AssetManager by searching the scene on every change, so one must exist while
        // this setter is used.
        AssetManager assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
        Material material = !_useStencilBuffer ? assetManager.GetMaterial("SpriteDefault") : assetManager.GetMaterial("SpriteStencil");
         
        checkIconRenderer.material = bgRenderer.material = material;
    }

    protected override void OnButtonUp(bool byTouch)
    {
        base.OnButtonUp(byTouch);

        if (byTouch)
        {
            // Flips only on a real touch release. Releases forced through SetActive or Release
            // pass false and leave the state as it was.
            SetChecked(!_isChecked);
        }
    }
}
