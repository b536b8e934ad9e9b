/*
 * Keeps a low-power flag that is saved in PlayerPrefs as 1 or 0 and sets Unity's target frame rate
 * from it: 40 when on and 60 when off. Setting the flag saves it and applies it at once.
 * Initialize restores it at startup, and a missing key reads as 0, which means normal mode.
 */
using UnityEngine;

public static class FrameRateManager
{
    static bool _lowPowerMode = false;
    public static bool LowPowerMode
    {
        get
        {
            return _lowPowerMode;
        }

        set
        {
            _lowPowerMode = value;
            if (_lowPowerMode)
            {
                PlayerPrefs.SetInt(ConstantValue.ApplicationLowPowerMode, 1);
            }
            else
            {
                PlayerPrefs.SetInt(ConstantValue.ApplicationLowPowerMode, 0);
            }
            UpdateFrameRate();
        }
    }

    public static void Initialize()
    {
        if (PlayerPrefs.GetInt(ConstantValue.ApplicationLowPowerMode) == 1)
        {
            _lowPowerMode = true;
        }
        else
        {
            _lowPowerMode = false;
        }
        UpdateFrameRate();
    }

    public static void UpdateFrameRate()
    {
        if (_lowPowerMode)
        {
			SetFrameRate(40);
        }
        else
        {
			SetFrameRate(60);
        }
    }

    public static void SetFrameRate(int frameRate)
    {
        // A frame rate of zero or less is ignored, so the current target stays in place.
        if (frameRate <= 0)
            return;

        Application.targetFrameRate = frameRate;
    }
}
