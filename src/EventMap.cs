/*
 * The map of a special event's level set, made from a prefab for the event the player picked. Init
 * fails when the event has no levels. The event's asset bundle may bring a colour ramp ("map_ramp")
 * that the camera's gradient effect shows while this map is up; ClearCameraEffects turns it off.
 */
using UnityEngine;

public class EventMap : Map
{
    private CC_GradientRamp gradientRamp;

    public bool Init(SpecialEventData specialEventData, LevelMode levelMode, AssetManager assetManager, MapMenu mapMenu, CC_GradientRamp cameraGradientRamp)
    {
        var levels = DataManager.Instance.GetLevels(specialEventData.eventName);

        if (levels == null || levels.Length == 0)
            return false;

        var bundle = specialEventData.assetBundle;
        var ramp = bundle != null ? bundle.LoadAsset<Texture2D>("map_ramp") : null;

        if (cameraGradientRamp != null && ramp != null)
        {
            gradientRamp = cameraGradientRamp;
            gradientRamp.rampTexture = ramp;
            gradientRamp.enabled = true;
        }

        // Also shown at once, because MapMenu does not always call SetMap on a map it has just made.
        InitMap(specialEventData.eventName, levelMode, assetManager, mapMenu);
        SetMap(levelMode, -1, false);
        return true;
    }

    public override void ClearCameraEffects()
    {
        if (gradientRamp != null)
            gradientRamp.enabled = false;
    }
}
