/*
 * Exposes the head-mounted device's buttons as key queries. The registered keycode part lists the
 * device button codes and forwards each query to SRTGInput. SRTGInput reads press modes from the
 * SRThreeGlassesDevice singleton and falls back to Unity keyboard input mapped by SRVLKeyName.
 * Constructing the part runs Init, which also initialises that singleton.
 */
using Autofac;
using SRInputDeviceLib;
using SRInputDeviceLib.Implement;
using System.Collections.Generic;
using UnityEngine;

[Register(typeof(ISRDeviceKeyCode), "SRThreeGlassesInput")]
public class SRThreeGlassesKeyCode
    : ISRDeviceKeyCode, ISRDevicePart
{
    /// <summary>
    /// Holds the device button codes from SR_Btn_1 to SR_Btn_20 as collected by Init; GetVLKeyCode
    /// returns them as a new array.
    /// </summary>
    public List<VLKeyCode> keyCodes { get; } = new List<VLKeyCode>();

    public SRThreeGlassesKeyCode(IContainer container)
    {
        Init();
    }

    public void Init()
    {
        // Cleared first so that calling Init again does not add the codes twice; the range test
        // compares underlying enum values, so any member whose value lies between the two ends is
        // included.
        keyCodes.Clear();
        foreach (VLKeyCode item in System.Enum.GetValues(typeof(VLKeyCode)))
        {
            if (item <= VLKeyCode.SR_Btn_20 && item >= VLKeyCode.SR_Btn_1)
            {
                keyCodes.Add(item);
            }
        }

        SRThreeGlassesDevice.Instance.Init();
    }

    public virtual bool anyKey { get { return SRTGInput.anyKey; } }

    public virtual bool anyKeyDown { get { return SRTGInput.anyKeyDown; } }

    public virtual string compositionString { get { return null; } }

    public virtual Gyroscope gyro { get { return UnityEngine.Input.gyro; } }

    public virtual bool mousePresent { get { return false; } }

    public Vector2 mouseScrollDelta { get { return new Vector2(); } }

    public bool GetKey(string keyName)
    {
        return SRTGInput.GetKey(keyName);
    }

    public bool GetKey(VLKeyCode key)
    {
        return SRTGInput.GetKey(key);
    }

    public bool GetKeyDown(string keyName)
    {
        return SRTGInput.GetKeyDown(keyName);
    }

    public bool GetKeyDown(VLKeyCode key)
    {
        return SRTGInput.GetKeyDown(key);
    }

    public bool GetKeyUp(string keyName)
    {
        return SRTGInput.GetKeyUp(keyName);
    }

    public bool GetKeyUp(VLKeyCode key)
    {
        return SRTGInput.GetKeyUp(key);
    }

    public VLKeyCode[] GetVLKeyCode()
    {
        return keyCodes.ToArray();
    }
}

internal static class SRTGInput
{
    /// <summary>
    /// True for HOLDDOWN or DOWN on the device's combined AnyKey state; anyKeyDown below accepts
    /// DOWN only, so a held button counts for anyKey but not for anyKeyDown.
    /// </summary>
    public static bool anyKey
    {
        get
        {
            if (SRThreeGlassesDevice.AnyKey.mode == SRThreeGlassesDevice.PressMode.HOLDDOWN || SRThreeGlassesDevice.AnyKey.mode == SRThreeGlassesDevice.PressMode.DOWN)
            {
                return true;
            }
            return false;
        }
    }

    public static bool anyKeyDown
    {
        get
        {
            if (SRThreeGlassesDevice.AnyKey.mode == SRThreeGlassesDevice.PressMode.DOWN)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A device button needs both GetThreeGlassKey to be true and a HOLDDOWN or DOWN mode. If that
    /// fails, or the code lies outside the device range, the Unity key mapped by SRVLKeyName is
    /// checked, so either source can report the key.
    /// </summary>
    public static bool GetKey(VLKeyCode key)
    {
        if (key >= VLKeyCode.SR_Btn_1 && key <= VLKeyCode.SR_Btn_20)
        {
            SRThreeGlassesDevice.DeviceTGInput deviceTGinput = SRThreeGlassesDevice.Instance.GetKeyCodeInfo(key).deviceInput;
            if (SRThreeGlassesDevice.GetThreeGlassKey(key))
            {
                if (deviceTGinput.data.mode == SRThreeGlassesDevice.PressMode.HOLDDOWN || deviceTGinput.data.mode == SRThreeGlassesDevice.PressMode.DOWN)
                {
                    return true;
                }
            }
        }
        KeyCode keyCode = SRVLKeyName.Instance.GetKeyCode(key);
        if (keyCode != KeyCode.None && UnityEngine.Input.GetKey(keyCode))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike GetKey, only the DOWN mode is checked here, without consulting GetThreeGlassKey,
    /// before falling back to the mapped Unity key.
    /// </summary>
    public static bool GetKeyDown(VLKeyCode key)
    {
        if (key >= VLKeyCode.SR_Btn_1 && key <= VLKeyCode.SR_Btn_20)
        {
            SRThreeGlassesDevice.DeviceTGInput deviceTGinput = SRThreeGlassesDevice.Instance.GetKeyCodeInfo(key).deviceInput;
            if (deviceTGinput.data.mode == SRThreeGlassesDevice.PressMode.DOWN)
            {
                return true;
            }
        }
        KeyCode keyCode = SRVLKeyName.Instance.GetKeyCode(key);
        if (keyCode != KeyCode.None && UnityEngine.Input.GetKeyDown(keyCode))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports a release only when GetThreeGlassKey is false and the mode is UP, then falls back to
    /// the mapped Unity key like the other two.
    /// </summary>
    public static bool GetKeyUp(VLKeyCode key)
    {
        if (key >= VLKeyCode.SR_Btn_1 && key <= VLKeyCode.SR_Btn_20)
        {
            SRThreeGlassesDevice.DeviceTGInput deviceTGinput = SRThreeGlassesDevice.Instance.GetKeyCodeInfo(key).deviceInput;

            if (!SRThreeGlassesDevice.GetThreeGlassKey(key))
            {
                if (deviceTGinput.data.mode == SRThreeGlassesDevice.PressMode.UP)
                {
                    return true;
                }
            }
        }
        KeyCode keyCode = SRVLKeyName.Instance.GetKeyCode(key);
        if (keyCode != KeyCode.None && UnityEngine.Input.GetKeyUp(keyCode))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A name that resolves to a Unity KeyCode is read from Unity input alone. Otherwise the name
    /// is looked up in the device table; an unknown name becomes code 0, which then goes through
    /// GetKey(VLKeyCode) like any other code.
    /// </summary>
    public static bool GetKey(string keyName)
    {
        KeyCode key = SRVLKeyName.Instance.GetKeyCode(keyName);
        if (key != KeyCode.None)
        {
            return UnityEngine.Input.GetKey(key);
        }
        else
        {
            VLKeyCode vLKeyCode = (VLKeyCode)0;
            var threeInfo = SRThreeGlassesDevice.Instance.GetKeyCodeInfo(keyName);
            if (threeInfo != null)
            {
                vLKeyCode = threeInfo.vkeycode;
            }
            return GetKey(vLKeyCode);
        }
    }

    /// <summary>
    /// Same name resolution as GetKey(string), ending in GetKeyDown(VLKeyCode).
    /// </summary>
    public static bool GetKeyDown(string keyName)
    {
        KeyCode key = SRVLKeyName.Instance.GetKeyCode(keyName);
        if (key != KeyCode.None)
        {
            return UnityEngine.Input.GetKeyDown(key);
        }
        else
        {
            VLKeyCode vLKeyCode = (VLKeyCode)0;
            var threeInfo = SRThreeGlassesDevice.Instance.GetKeyCodeInfo(keyName);
            if (threeInfo != null)
            {
                vLKeyCode = threeInfo.vkeycode;
            }
            return GetKeyDown(vLKeyCode);
        }
    }

    /// <summary>
    /// Same name resolution as GetKey(string), ending in GetKeyUp(VLKeyCode).
    /// </summary>
    public static bool GetKeyUp(string keyName)
    {
        KeyCode key = SRVLKeyName.Instance.GetKeyCode(keyName);
        if (key != KeyCode.None)
        {
            return UnityEngine.Input.GetKeyUp(key);
        }
        else
        {
            VLKeyCode vLKeyCode = (VLKeyCode)0;
            var threeInfo = SRThreeGlassesDevice.Instance.GetKeyCodeInfo(keyName);
            if (threeInfo != null)
            {
                vLKeyCode = threeInfo.vkeycode;
            }
            return GetKeyUp(vLKeyCode);
        }
    }
}
