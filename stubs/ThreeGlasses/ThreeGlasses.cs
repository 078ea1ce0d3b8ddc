// Stand-in for the 3Glasses SDK and its headset and wands, not the SDK: nothing tracks or renders,
// and a wand's buttons are pressed and released by a caller (the example, the tests), as a hand
// on the wand would.
using UnityEngine;

namespace ThreeGlasses
{
    public enum InputType
    {
        LeftWand,
        RightWand
    }

    /// <summary>
    /// A wand's six buttons.
    /// </summary>
    public enum InputKey
    {
        Menu,
        Back,
        LeftSide,
        RightSide,
        TriggerWeak,
        TriggerStrong
    }

    public static class TGInput
    {
        private static readonly bool[,] pressed = new bool[2, 6];

        public static bool GetKey(InputType type, InputKey key)
        {
            return pressed[(int)type, (int)key];
        }

        /// <summary>
        /// Stand-in only: a hand presses or releases a wand button.
        /// </summary>
        public static void SetKey(InputType type, InputKey key, bool isPressed)
        {
            pressed[(int)type, (int)key] = isPressed;
        }
    }

    public class ThreeGlassesManager : MonoBehaviour
    {
        public Camera cloneTargetCamera;
    }

    public class ThreeGlassesWandBind : MonoBehaviour
    {
        public InputType type;
    }
}
