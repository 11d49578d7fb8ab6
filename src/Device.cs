/*
 * Detects the screen once and exposes the results as static properties. InitDeviceData matches the
 * height/width ratio to the nearest of three reference ratios to choose an image set and file
 * suffix. It also derives content scales from how far the ratio exceeds 1.775, and converts the
 * main camera's orthographic size into view width and height in world units. Until it runs, the
 * properties hold their defaults, including zero view sizes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Device
{
    public enum ImageSetType
    {
        IPhoneFour,
        IPhoneFive,
        IPad,
        IPadRetina
    }

    public struct ScreenMargin
    {
        public float top;
        public float bottom;
        public float left;
        public float right;

        public ScreenMargin(float top, float bottom, float left, float right)
        {
            this.top = top;
            this.bottom = bottom;
            this.left = left;
            this.right = right;
        }
    }

    private static bool didInitDeviceData = false;

    private static ImageSetType _imageSetType;
    public static ImageSetType imageSetType
    {
        get
        {
            return _imageSetType;
        }
    }

    private static string _imageSuffix = string.Empty;
    public static string imageSuffix
    {
        get
        {
            return _imageSuffix;
        }
    }

    private static float _orthoScreenWidth = 0f;
    public static float orthoScreenWidth
    {
        get
        {
            return _orthoScreenWidth;
        }
    }

    private static float _orthoScreenHeight = 0f;
    public static float orthoScreenHeight
    {
        get
        {
            return _orthoScreenHeight;
        }
    }

    private static float _contentScale = 1f;
    public static float contentScale
    {
        get
        {
            return _contentScale;
        }
    }

    private static float _contentScaleMax = 1f;
    public static float contentScaleMax
    {
        get
        {
            return _contentScaleMax;
        }
    }

    private static ScreenMargin _screenMargin = new ScreenMargin(0f, 0f, 0f, 0f);
    public static ScreenMargin screenMargin
    {
        get
        {
            return _screenMargin;
        }
    }

    public static void InitDeviceData()
    {
        // Runs only once, so later resolution or camera changes are not picked up.
        if (didInitDeviceData)
        {
            return;
        }
        didInitDeviceData = true;

        float width = Screen.width;
        float height = Screen.height;

        // Check screen
        float iPadRatio = 4 / 3f;
        float iPhone4Ratio = 3 / 2f;
        float iPhone5Ratio = 1.775f;
        float pixelCountHD = 2048 * 1536;

        float imageArea = width * height;
        float imageRatio = height / width;
        float iPhone5RatioToImageRatio = iPhone5Ratio / imageRatio;
        // For example, a 1080×2340 portrait screen gives a ratio of 2.167 and 1.775 / 2.167 =
        // 0.819, so contentScale is 0.819 and contentScaleMax is 0.9. Any ratio up to about 1.79
        // gives 1.
        _contentScale = (iPhone5RatioToImageRatio > 0.99f) ? 1 : iPhone5RatioToImageRatio;
        _contentScaleMax = (_contentScale < 0.9f) ? 0.9f : _contentScale;
        _screenMargin = new ScreenMargin(0, 0, 0, 0);

        // Compares the pixel area with 2048×1536: 1536×2048 gives 1 and 768×1024 gives 4, so only
        // the first counts as HD. This flag is checked only for the 4/3 match.
        bool isHD = pixelCountHD / imageArea < 1.25f;

        List<float> ratios = new List<float>(2);
        ratios.Add(iPhone4Ratio);
        ratios.Add(iPhone5Ratio);
        ratios.Add(iPadRatio);

        // The nearest of 1.5, 1.775 and 4/3 wins, and a tie keeps the earlier entry. A landscape
        // screen such as ratio 0.5625 (under 1) always lands on 4/3.
        int nearest = -1;
        float minDiff = 100;
        for (int i = 0; i < ratios.Count; ++ i)
        {
            float diff = Mathf.Abs(ratios[i] - imageRatio);
            if (diff < minDiff)
            {
                nearest = i;
                minDiff = diff;
            }
        }

        // Iphone 4
        if (nearest == 0)
        {
            _imageSuffix = string.Empty;
            _imageSetType = ImageSetType.IPhoneFour;
        }
        // Iphone 5
        else if (nearest == 1)
        {
            _imageSuffix = string.Empty;
            _imageSetType = ImageSetType.IPhoneFive;
        }
        // Ipad retina
        else if (nearest == 2)
        {
            if (isHD)
            {
                _imageSuffix = "-ipadhd";
                _imageSetType = ImageSetType.IPadRetina;
            }
            // Ipad
            else
            {
                _imageSuffix = "-ipad";
                _imageSetType = ImageSetType.IPad;
            }
        }

        // Needs Camera.main at this point. For example, orthographic size 5 on a 640×1136 screen
        // gives a 10 by 5.63 view.
        _orthoScreenHeight = Camera.main.orthographicSize * 2;
        _orthoScreenWidth = _orthoScreenHeight * (width / height);
    }

    /// <summary>
    /// Reads android.os.Build.VERSION.SDK_INT through Unity's Java bridge, so it is meant for
    /// Android players. The using block disposes the Java class reference.
    /// </summary>
    public static int GetAndroidSDKLevel()
    {
        using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            return version.GetStatic<int>("SDK_INT");
        }
    }
}
