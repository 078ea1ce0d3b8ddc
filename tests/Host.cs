using System;
using System.IO;
using SRInputDeviceLib;
using ThreeGlasses;
using UnityEngine;
using Xunit;

// The plug-in and the stand-ins keep static state: one test at a time, each from a fresh host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host application's part, as the example does.
/// </summary>
internal static class Host
{
    public static ISRDeviceInputBase Device;

    public static ISRDeviceMainInput Camera { get { return Device.deviceMainInput; } }

    public static ISRDeviceKeyCode Keys { get { return SRVLInputManager.GetActiveDevicePartManager().GetDevicePartByType<ISRDeviceKeyCode>(); } }

    public static ISRDeviceGamePad Pad(int id)
    {
        return Device.GetGamePad(id);
    }

    /// <summary>
    /// Container, device, and unless told otherwise the camera rig, the SDK and the game pads;
    /// no wand button and no keyboard key held.
    /// </summary>
    public static void Start(bool withRig = true)
    {
        foreach (InputType type in Enum.GetValues(typeof(InputType)))
        {
            foreach (InputKey key in Enum.GetValues(typeof(InputKey)))
            {
                TGInput.SetKey(type, key, false);
            }
        }
        Input.SetHeldKeys();
        Input.SetHeldKeys();
        DependencyInjection.Build(typeof(SRThreeGlassesInput).Assembly, typeof(SRVLInputManager).Assembly);
        Device = SRVLInputManager.CreateDevice("SRThreeGlassesInput");
        if (withRig)
        {
            Camera.Init(camera => camera.InitSDK(null));
            Device.CreateGamePad(null, null);
        }
    }

    /// <summary>
    /// One frame in which the wand button is pressed or released.
    /// </summary>
    public static void Frame(InputType type, InputKey key, bool pressed)
    {
        TGInput.SetKey(type, key, pressed);
        Device.Update();
    }

    public static string Console(Action action)
    {
        TextWriter console = System.Console.Out;
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        return log.ToString();
    }

    public static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }
}
