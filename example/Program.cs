// The start: does the VR application's part for the plug-in, in the order the host runs it,
// through the host framework's stand-in, and presses a left-wand button on the 3Glasses stand-in.
using System;
using SRInputDeviceLib;
using ThreeGlasses;
using UnityEngine;

// Scans both assemblies so the plug-in's and the host's [Register] classes get keyed; it must run
// first, since CreateDevice resolves from the container set here.
DependencyInjection.Build(typeof(SRThreeGlassesInput).Assembly, typeof(SRVLInputManager).Assembly);
Console.WriteLine("Built the container from the plug-in and the host");

ISRDeviceInputBase device = SRVLInputManager.CreateDevice("SRThreeGlassesInput");
Console.WriteLine("Created the device " + device.VRSdkName);

ISRDeviceMainInput camera = device.deviceMainInput;
camera.Init(rig => rig.InitSDK(ready => Console.WriteLine("Loaded the camera rig " + ready.Root.name + " and initialised the SDK")));
device.CreateGamePad(null, id => Console.WriteLine("Created game pad " + id));

// Null if the device added no ISRDeviceKeyCode part, since the lookup returns the first match or
// default.
ISRDeviceKeyCode keys = SRVLInputManager.GetActiveDevicePartManager().GetDevicePartByType<ISRDeviceKeyCode>();
// Released, held two frames, then released. SR_Btn_6 is index 5 in SRThreeGlassesDevice's table:
// the left wand's TriggerStrong, the button set below.
bool[] triggerHeld = { false, true, true, false, false };
for (int frame = 0; frame < triggerHeld.Length; frame++)
{
    TGInput.SetKey(InputType.LeftWand, InputKey.TriggerStrong, triggerHeld[frame]);
    device.Update();
    Console.WriteLine("Frame " + frame + ", left trigger " + (triggerHeld[frame] ? "pressed" : "released")
        + ": SR_Btn_6 GetKeyDown " + keys.GetKeyDown(VLKeyCode.SR_Btn_6) + ", GetKey " + keys.GetKey(VLKeyCode.SR_Btn_6)
        + ", GetKeyUp " + keys.GetKeyUp(VLKeyCode.SR_Btn_6) + ", anyKey " + keys.anyKey);
}

camera.SetRootPosition(new Vector3(1, 0, 1));
// The target lies (3, 0, 4) away, length 5, so its unit direction is (0.60, 0.00, 0.80).
camera.LookAt(new Vector3(4, 0, 5));
Console.WriteLine("Moved the rig to (1, 0, 1), looking at (4, 0, 5): forward " + camera.GetForwardDir());

Console.WriteLine("Destroyed the rig: " + camera.Destroy());
