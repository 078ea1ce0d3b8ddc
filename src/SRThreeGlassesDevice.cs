using System.Collections.Generic;
using SRInputDeviceLib;

using ThreeGlasses;

/// <summary>
/// The 3Glasses wands' buttons as SR_Btn_1..SR_Btn_20: SR_Btn_1..6 are the left wand's six buttons
/// in the SDK's order, SR_Btn_7..12 the right wand's, SR_Btn_13..20 have no wand button. Update
/// polls them once a frame and keeps each button's press mode.
/// </summary>
public class SRThreeGlassesDevice
{
    private const int WANDBUTTONCOUNT = 6;

    public enum PressMode
    {
        NONE,
        DOWN,
        HOLDDOWN,
        UP
    }

    public class KeyData
    {
        public PressMode mode = PressMode.NONE;
    }

    /// <summary>
    /// One device key: the wand and the wand button it reads, or no button at all.
    /// </summary>
    public class DeviceTGInput
    {
        public InputType type;
        public InputKey? key;
        public KeyData data = new KeyData();

        public DeviceTGInput(InputType type, InputKey? key)
        {
            this.type = type;
            this.key = key;
        }

        public bool IsPressed()
        {
            return key.HasValue && TGInput.GetKey(type, key.Value);
        }
    }

    private List<ThreeGlassKeyCodeInfo> keyCodeInfos = new List<ThreeGlassKeyCodeInfo>();

    public static SRThreeGlassesDevice Instance { get; } = new SRThreeGlassesDevice();

    /// <summary>
    /// All buttons together: DOWN when one went down this frame, else HOLDDOWN when one is held,
    /// else UP when one was released this frame.
    /// </summary>
    public static KeyData AnyKey { get; } = new KeyData();

    /// <summary>
    /// Rebuilds the entries from scratch, so running it again does not double them.
    /// </summary>
    public void Init()
    {
        keyCodeInfos.Clear();
        AnyKey.mode = PressMode.NONE;
        for (VLKeyCode key = VLKeyCode.SR_Btn_1; key <= VLKeyCode.SR_Btn_20; key++)
        {
            int index = key - VLKeyCode.SR_Btn_1;
            InputType type = index < WANDBUTTONCOUNT ? InputType.LeftWand : InputType.RightWand;
            InputKey? button = null;
            if (index < 2 * WANDBUTTONCOUNT)
            {
                button = (InputKey)(index % WANDBUTTONCOUNT);
            }
            keyCodeInfos.Add(new ThreeGlassKeyCodeInfo(key, key.ToString(), new DeviceTGInput(type, button)));
        }
    }

    public void Update()
    {
        bool anyDown = false;
        bool anyHeld = false;
        bool anyUp = false;
        foreach (ThreeGlassKeyCodeInfo info in keyCodeInfos)
        {
            KeyData data = info.deviceInput.data;
            bool wasPressed = data.mode == PressMode.DOWN || data.mode == PressMode.HOLDDOWN;
            if (info.deviceInput.IsPressed())
            {
                data.mode = wasPressed ? PressMode.HOLDDOWN : PressMode.DOWN;
            }
            else
            {
                data.mode = wasPressed ? PressMode.UP : PressMode.NONE;
            }
            anyDown |= data.mode == PressMode.DOWN;
            anyHeld |= data.mode == PressMode.HOLDDOWN;
            anyUp |= data.mode == PressMode.UP;
        }

        if (anyDown)
        {
            AnyKey.mode = PressMode.DOWN;
        }
        else if (anyHeld)
        {
            AnyKey.mode = PressMode.HOLDDOWN;
        }
        else if (anyUp)
        {
            AnyKey.mode = PressMode.UP;
        }
        else
        {
            AnyKey.mode = PressMode.NONE;
        }
    }

    public ThreeGlassKeyCodeInfo GetKeyCodeInfo(VLKeyCode key)
    {
        return keyCodeInfos.Find(info => info.vkeycode == key);
    }

    /// <summary>
    /// Null when no device key has that name.
    /// </summary>
    public ThreeGlassKeyCodeInfo GetKeyCodeInfo(string keyName)
    {
        return keyCodeInfos.Find(info => info.skeycode == keyName);
    }

    /// <summary>
    /// The button's live state on the wand, read from the SDK.
    /// </summary>
    public static bool GetThreeGlassKey(VLKeyCode key)
    {
        return Instance.GetKeyCodeInfo(key).deviceInput.IsPressed();
    }
}
