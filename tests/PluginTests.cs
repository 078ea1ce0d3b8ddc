/*
 * Exercises each plug-in feature through Host, which clears wand and held keyboard keys, rebuilds
 * the container and creates the "SRThreeGlassesInput" device at the start of every test. Tests
 * that pass false to Host.Start build the camera rig, the SDK or the game pads themselves when
 * they need them. Objects such as SRThreeGlassesCamera.LeftWand_3Wand are only checked after
 * InitSDK has run. Button tests step frames with Host.Frame, which sets one wand key and then
 * calls Device.Update, and read the results through the key-code part. Vectors are compared to
 * three decimals with Host.Near.
 */
using System.Collections.Generic;
using System.Linq;
using SRInputDeviceLib;
using SRInputDeviceLib.Implement;
using ThreeGlasses;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the plug-in does, through the plug-in as the host joins it.
/// </summary>
public class PluginTests
{
    [Fact]
    public void DeviceStartAddsItsPartsAndRegistersItsKeys()
    {
        // Without the rig, only what creating the device adds is visible here.
        Host.Start(false);

        SRDevicePartManager parts = SRVLInputManager.GetActiveDevicePartManager();
        Assert.IsType<SRThreeGlassesCamera>(parts.GetDevicePartByType<ISRDeviceMainInput>());
        Assert.Same(parts.GetDevicePartByType<ISRDeviceMainInput>(), Host.Device.deviceMainInput);
        Assert.IsType<SRThreeGlassesKeyCode>(parts.GetDevicePartByType<ISRDeviceKeyCode>());
        // Two game pad parts, with IDs 1 and 2, are already registered before CreateGamePad is
        // called.
        Assert.Equal(new[] { 1, 2 }, parts.GetDevicePartsByType<ISRDeviceGamePad>().Select(pad => pad.ID));
        Assert.Equal("SRThreeGlassesInput", Host.Device.VRSdkName);
        // Each SR button maps one number lower onto a joystick button, so SR_Btn_20 gives
        // JoystickButton19, and later SR_Btn_13 follows JoystickButton12.
        Assert.Equal(KeyCode.JoystickButton19, SRVLKeyName.Instance.GetKeyCode(VLKeyCode.SR_Btn_20));
    }

    [Fact]
    public void CameraRigLoadsFromTheAssetOrLogsItsAbsence()
    {
        Host.Start(false);
        ISRDeviceMainInput created = null;

        // Init passes the main input it created to the callback and names the rig root
        // "[SRCameraRoot]".
        Assert.True(Host.Camera.Init(camera => created = camera));

        Assert.Same(Host.Camera, created);
        Assert.Equal("[SRCameraRoot]", created.Root.name);

        // With the rig asset removed from the shared static loader, Create logs its absence and
        // never calls back. The finally puts the asset back so that tests run afterwards still
        // find it.
        string path = System.IO.Path.Combine(SRDefaultAssetLoader.CameraPath, SRDefaultAssetLoader.CameraName);
        Object rig = SRAssetBoundleLoader.Instance.Assets[path];
        SRAssetBoundleLoader.Instance.Assets.Remove(path);
        created = null;
        try
        {
            Assert.Contains("Can not find the asset boundle of camera.", Host.Console(() => Host.Camera.Create(camera => created = camera)));
            Assert.Null(created);
        }
        finally
        {
            SRAssetBoundleLoader.Instance.Assets[path] = rig;
        }
    }

    [Fact]
    public void SdkInitBindsTheSdkLaysOutTheWandsAndEnablesRaycasters()
    {
        Host.Start(false);
        // The rig must exist before InitSDK. A null callback is accepted here.
        Host.Camera.Init(null);
        bool called = false;

        Host.Camera.InitSDK(camera => called = true);

        Assert.True(called);
        // The SDK manager's cloneTargetCamera is the rig's own camera component.
        Assert.Same(Host.Camera.CameraComponent, SRThreeGlassesCamera.VRCameraObj.GetComponent<ThreeGlassesManager>().cloneTargetCamera);
        Assert.Equal(InputType.LeftWand, SRThreeGlassesCamera.LeftWand.GetComponent<ThreeGlassesWandBind>().type);
        Assert.Equal(InputType.RightWand, SRThreeGlassesCamera.RightWand.GetComponent<ThreeGlassesWandBind>().type);
        // Expected layout: the Wand sits 2 ahead, the left and right wands sit 0.1 to either side,
        // the right _3Wand sits 0.1 behind, and the left _3Wand is scaled by 1.5.
        Host.Near(new Vector3(0, 0, 2), SRThreeGlassesCamera.Wand.transform.localPosition);
        Host.Near(new Vector3(-0.1f, 0, 0), SRThreeGlassesCamera.LeftWand.transform.localPosition);
        Host.Near(new Vector3(0.1f, 0, 0), SRThreeGlassesCamera.RightWand.transform.localPosition);
        Host.Near(new Vector3(0, 0, -0.1f), SRThreeGlassesCamera.RightWand_3Wand.transform.localPosition);
        Host.Near(Vector3.one * 1.5f, SRThreeGlassesCamera.LeftWand_3Wand.transform.localScale);
        Assert.True(Host.Camera.Raycaster(SRRaycastMode.Ray).enabled);
        // Assert.Equal compares sequences, so the Ray raycaster's methods must come in this order:
        // BoxCollider, then MeshPart.
        Assert.Equal(new[] { SRRaycastMethodMode.BoxCollider, SRRaycastMethodMode.MeshPart }, Host.Camera.Raycaster(SRRaycastMode.Ray).raycastMethodContainer);
        Assert.Equal(new[] { SRRaycastMethodMode.Plane }, Host.Camera.Raycaster(SRRaycastMode.Plane).raycastMethodContainer);
    }

    [Fact]
    public void RigTransformsMoveTurnAndScaleTheRig()
    {
        Host.Start();
        ISRDeviceMainInput camera = Host.Camera;

        // Worked numbers: the root goes to (1,2,3) with scale 2, and a 90 degree turn about y
        // makes forward +x and right -z. SetSlider's expected (3,2,3) is the root plus the unit
        // local forward, turned to +x and doubled by the scale. TranslateSlider then adds only one
        // unit to x.
        Assert.True(camera.SetRootPosition(new Vector3(1, 2, 3)));
        Assert.True(camera.SetRootScale(Vector3.one * 2));
        Assert.True(camera.SetRotator(new Vector3(0, 90, 0)));
        Assert.True(camera.SetSlider(new Vector3(0, 0, 1), true));

        Host.Near(new Vector3(1, 0, 0), camera.GetForwardDir());
        Host.Near(new Vector3(0, 1, 0), camera.GetUpDir());
        Host.Near(new Vector3(0, 0, -1), camera.GetRightDir());
        Host.Near(new Vector3(3, 2, 3), camera.GetSlider());
        Assert.True(camera.TranslateSlider(new Vector3(0, 0, 1), true));
        Host.Near(new Vector3(4, 2, 3), camera.GetSlider());
        // TranslateRoot adds the offset in world space: (1,2,3) plus (0,1,0) gives (1,3,3).
        Assert.True(camera.TranslateRoot(new Vector3(0, 1, 0)));
        Host.Near(new Vector3(1, 3, 3), camera.GetRootPosition());

        Assert.True(camera.SetRootEulerAngles(new Vector3(10, 20, 30)));
        Host.Near(new Vector3(10, 20, 30), camera.GetRootEulerAngles());
        Assert.True(camera.SetScaler(Vector3.one * 3));
        Host.Near(Vector3.one * 3, camera.GetScaler());

        // After rotation and scale are reset, looking from the root (1,3,3) at (4,7,3) gives the
        // offset (3,4,0). Its length is 5, so forward is (0.6,0.8,0).
        Assert.True(camera.SetRootEulerAngles(Vector3.zero));
        Assert.True(camera.SetRootScale(Vector3.one));
        Assert.True(camera.LookAt(new Vector3(4, 7, 3)));
        Host.Near(new Vector3(0.6f, 0.8f, 0), camera.GetForwardDir());

        string name;
        Assert.True(camera.GetName(out name));
        Assert.Equal("[SRCameraRoot]", name);
    }

    [Fact]
    public void ShowAndHideTheCamera()
    {
        Host.Start();

        // Once the rig exists, Hide and Show each return true and switch activeSelf on the
        // camera's GameObject.
        Assert.True(Host.Camera.Hide());
        Assert.False(Host.Camera.CameraGameObject.activeSelf);
        Assert.True(Host.Camera.Show());
        Assert.True(Host.Camera.CameraGameObject.activeSelf);
    }

    [Fact]
    public void SetCameraAdoptsItsOwnCameraElseAChildsElseRefuses()
    {
        // No rig is built here, so SetCamera alone supplies the main input's camera.
        Host.Start(false);
        ISRDeviceMainInput camera = Host.Camera;
        List<bool> answers = new List<bool>();
        GameObject parent = new GameObject("Parent");
        GameObject child = new GameObject("Child");
        child.transform.SetParent(parent.transform, false);
        Camera childCamera = child.AddComponent<Camera>();

        // The parent has no Camera of its own, so the child's camera is taken. The parent becomes
        // Root, the Ray raycaster is enabled and the callback receives true.
        Assert.True(camera.SetCamera(parent, answers.Add));
        Assert.Same(childCamera, camera.CameraComponent);
        Assert.Same(parent, camera.Root);
        Assert.True(camera.Raycaster(SRRaycastMode.Ray).enabled);

        // Once the parent carries its own Camera, that camera is preferred over the child's.
        Camera ownCamera = parent.AddComponent<Camera>();
        Assert.True(camera.SetCamera(parent));
        Assert.Same(ownCamera, camera.CameraComponent);

        // An object with no camera anywhere, and null, both return false and report false. The
        // call without a callback adds nothing, which leaves answers as true, false, false.
        Assert.False(camera.SetCamera(new GameObject("No camera"), answers.Add));
        Assert.False(camera.SetCamera(null, answers.Add));
        Assert.Equal(new[] { true, false, false }, answers);
    }

    [Fact]
    public void StereoSettingsAreSetAndRead()
    {
        Host.Start();

        Host.Camera.SetStereoConvergence(5);
        Host.Camera.SetStereoSeparation(0.06f);
        Host.Camera.SetStereoTargetEye(StereoTargetEyeMask.Left);

        Assert.Equal(5f, Host.Camera.GetStereoConvergence());
        Assert.Equal(0.06f, Host.Camera.GetStereoSeparation());
        Assert.Equal(StereoTargetEyeMask.Left, Host.Camera.GetStereoTargetEye());
    }

    [Fact]
    public void RaycasterToggleKeepsTheSameRaycasters()
    {
        Host.Start();
        ISRRaycaster ray = Host.Camera.Raycaster(SRRaycastMode.Ray);
        ISRRaycaster plane = Host.Camera.Raycaster(SRRaycastMode.Plane);

        // Switching raycasters off and on again must reuse the same two instances rather than
        // create new ones.
        Host.Camera.EnableRaycaster = false;
        Assert.False(ray.enabled || plane.enabled);

        Host.Camera.EnableRaycaster = true;
        Assert.True(ray.enabled && plane.enabled);
        Assert.Same(ray, Host.Camera.Raycaster(SRRaycastMode.Ray));
        Assert.Same(plane, Host.Camera.Raycaster(SRRaycastMode.Plane));
    }

    [Fact]
    public void DestroyRemovesTheRigAndTheDeviceWhichCanBeCreatedAgain()
    {
        // Both immediate and deferred destruction are tried. Each pass starts a fresh host, since
        // Destroy also takes the device away.
        foreach (bool isImmediate in new[] { true, false })
        {
            Host.Start();
            ISRDeviceMainInput camera = Host.Camera;
            GameObject root = camera.Root;

            Assert.True(camera.Destroy(isImmediate));

            // The check uses == rather than Assert.Null so that it goes through UnityEngine.Object
            // equality, under which a destroyed object equals null.
            Assert.True(root == null);
            Assert.Null(camera.Raycaster(SRRaycastMode.Ray));
            Assert.Null(camera.Raycaster(SRRaycastMode.Plane));
            // The active device part manager is gone after Destroy, and a second Destroy returns
            // false.
            Assert.Null(SRVLInputManager.GetActiveDevicePartManager());
            Assert.False(camera.Destroy());
        }

        // After destruction, a fresh start must give a working rig again: turning 90 degrees about
        // y still makes forward +x.
        Host.Start();
        Assert.True(Host.Camera.SetRotator(new Vector3(0, 90, 0)));
        Host.Near(new Vector3(1, 0, 0), Host.Camera.GetForwardDir());
    }

    [Fact]
    public void ButtonsByCodeFollowTheWandsAndTheJoystickKeys()
    {
        Host.Start();
        ISRDeviceKeyCode keys = Host.Keys;

        // A press frame gives GetKeyDown, GetKey and anyKeyDown. The next frame with the button
        // still held keeps GetKey and anyKey but clears the down edge. A release frame gives
        // GetKeyUp, and a second release frame clears it, so each edge lasts exactly one frame.
        Host.Frame(InputType.LeftWand, InputKey.TriggerStrong, true);
        Assert.True(keys.GetKeyDown(VLKeyCode.SR_Btn_6) && keys.GetKey(VLKeyCode.SR_Btn_6) && keys.anyKeyDown);
        Host.Frame(InputType.LeftWand, InputKey.TriggerStrong, true);
        Assert.False(keys.GetKeyDown(VLKeyCode.SR_Btn_6) || keys.anyKeyDown);
        Assert.True(keys.GetKey(VLKeyCode.SR_Btn_6) && keys.anyKey);
        Host.Frame(InputType.LeftWand, InputKey.TriggerStrong, false);
        Assert.True(keys.GetKeyUp(VLKeyCode.SR_Btn_6));
        Assert.False(keys.GetKey(VLKeyCode.SR_Btn_6) || keys.anyKey);
        Host.Frame(InputType.LeftWand, InputKey.TriggerStrong, false);
        Assert.False(keys.GetKeyUp(VLKeyCode.SR_Btn_6));

        // The right wand's Menu is SR_Btn_7, while the left wand's Menu is SR_Btn_1, so the same
        // key on the two wands gives distinct codes.
        Host.Frame(InputType.RightWand, InputKey.Menu, true);
        Assert.True(keys.GetKeyDown(VLKeyCode.SR_Btn_7));
        Assert.False(keys.GetKey(VLKeyCode.SR_Btn_1));

        // A joystick key held through Input is seen without any Device.Update: JoystickButton12
        // shows as SR_Btn_13 going down, then up.
        Input.SetHeldKeys(KeyCode.JoystickButton12);
        Assert.True(keys.GetKeyDown(VLKeyCode.SR_Btn_13) && keys.GetKey(VLKeyCode.SR_Btn_13));
        Input.SetHeldKeys();
        Assert.True(keys.GetKeyUp(VLKeyCode.SR_Btn_13));
    }

    [Fact]
    public void ButtonsByNameReadTheKeyboardOrTheDevice()
    {
        Host.Start();
        ISRDeviceKeyCode keys = Host.Keys;

        Input.SetHeldKeys(KeyCode.Space);
        Host.Frame(InputType.LeftWand, InputKey.TriggerStrong, true);

        // Keyboard names match regardless of case ("space" and "Space"), and SR_Btn names read the
        // wands. "JoystickButton5" is false because no such key is held through Input, even though
        // SR_Btn_6 is down from the wand.
        Assert.True(keys.GetKeyDown("space") && keys.GetKey("Space"));
        Assert.True(keys.GetKeyDown("SR_Btn_6") && keys.GetKey("SR_Btn_6"));
        Assert.False(keys.GetKey("JoystickButton5"));
        // An unknown name gives false for GetKey and GetKeyUp rather than throwing.
        Assert.False(keys.GetKey("no such key"));

        Input.SetHeldKeys();
        Host.Frame(InputType.LeftWand, InputKey.TriggerStrong, false);
        Assert.True(keys.GetKeyUp("Space") && keys.GetKeyUp("SR_Btn_6"));
        Assert.False(keys.GetKeyUp("no such key"));
    }

    [Fact]
    public void KeyListIsTheTwentyDeviceButtons()
    {
        Host.Start(false);

        // The list holds exactly 20 codes, from SR_Btn_1 upward in enum order.
        Assert.Equal(Enumerable.Range((int)VLKeyCode.SR_Btn_1, 20).Cast<VLKeyCode>(), Host.Keys.GetVLKeyCode());
    }

    [Fact]
    public void GamePadsSitOnTheWandsWithTheirRaycasters()
    {
        Host.Start(false);
        Host.Camera.Init(camera => camera.InitSDK(null));
        List<string> calls = new List<string>();

        Host.Device.CreateGamePad(id => calls.Add("pre " + id), id => calls.Add("post " + id));

        // Each pad gets its pre callback and then its post callback, with pad 1 finished before
        // pad 2 starts.
        Assert.Equal(new[] { "pre 1", "post 1", "pre 2", "post 2" }, calls);
        // Pad 1 sits on the left _3Wand and pad 2 on the right one.
        Assert.Same(SRThreeGlassesCamera.LeftWand_3Wand, Host.Pad(1).gameobject);
        Assert.Same(SRThreeGlassesCamera.RightWand_3Wand, Host.Pad(2).gameobject);
        Assert.NotNull(Host.Pad(2).Raycaster());
        Host.Pad(2).CheckRaycastExist();
        // After CheckRaycastExist, the pad's ObjectLocator raycaster uses only the Handle method.
        Assert.Equal(new[] { SRRaycastMethodMode.Handle }, Host.Pad(2).Raycaster(SRRaycastMode.ObjectLocator).raycastMethodContainer);
        // GetControllerIndex returns the pad ID for a wand transform that carries a pad, and -1
        // for the Wand, which carries none.
        Assert.Equal(1, Host.Device.GetControllerIndex(SRThreeGlassesCamera.LeftWand_3Wand.transform));
        Assert.Equal(2, Host.Device.GetControllerIndex(SRThreeGlassesCamera.RightWand_3Wand.transform));
        Assert.Equal(-1, Host.Device.GetControllerIndex(SRThreeGlassesCamera.Wand.transform));
    }

    [Fact]
    public void FrameUpdateProcessesThePadsAfterTheDevice()
    {
        Host.Start();
        Transform model = SRThreeGlassesCamera.LeftWand_3Wand.transform.Find("WandModel");

        // Before the first Device.Update, the pad ignores the scale call and the model stays at 1.
        // After one frame the same call takes effect, and that frame's key press can already be
        // read.
        Host.Pad(1).SetModelLocalScate(Vector3.one * 2);
        Host.Near(Vector3.one, model.localScale);

        Host.Frame(InputType.LeftWand, InputKey.Back, true);
        Host.Pad(1).SetModelLocalScate(Vector3.one * 2);

        Host.Near(Vector3.one * 2, model.localScale);
        Assert.True(Host.Keys.GetKeyDown(VLKeyCode.SR_Btn_2));
    }

    [Fact]
    public void ChangePadModelSwapsTheModelOnTheWand()
    {
        Host.Start();
        ISRDeviceGamePad pad = Host.Pad(2);
        GameObject wandModel = pad.GetGameObject("WandModel");
        GameObject model = new GameObject("Model");
        model.SetActive(false);
        GameObject handedBack = null;

        // ChangePadModel hands the old WandModel to the callback and deactivates it. It then
        // activates the new model and parents it to the pad's object, and the later model setters
        // act on the new model.
        pad.ChangePadModel(model, old => handedBack = old);
        pad.SetModelLocalPositon(new Vector3(0, 0, 1));
        pad.SetModelLocalRotation(new Vector3(0, 90, 0));
        pad.SetModelLocalScate(Vector3.one * 2);

        Assert.Same(wandModel, handedBack);
        Assert.False(wandModel.activeSelf);
        Assert.True(model.activeSelf);
        Assert.Same(pad.gameobject.transform, model.transform.parent);
        Host.Near(new Vector3(0, 0, 1), model.transform.localPosition);
        Host.Near(new Vector3(0, 90, 0), model.transform.localEulerAngles);
        Host.Near(Vector3.one * 2, model.transform.localScale);

        // SetModelShow(false) deactivates the whole pad object, not only the model.
        pad.SetModelShow(false);
        Assert.False(pad.gameobject.activeSelf);
    }

    [Fact]
    public void CursorIsLoadedOnceOntoTheWand()
    {
        Host.Start();
        List<GameObject> cursors = new List<GameObject>();

        // A second GetCursor returns the cursor already loaded, parented under the left _3Wand.
        Host.Pad(1).GetCursor(cursors.Add);
        Host.Pad(1).GetCursor(cursors.Add);

        Assert.Same(cursors[0], cursors[1]);
        Assert.Same(SRThreeGlassesCamera.LeftWand_3Wand.transform, cursors[0].transform.parent);
    }

    [Fact]
    public void PadRayFollowsTheWandAndChildrenAreFoundByPath()
    {
        Host.Start();
        Host.Camera.SetRootPosition(new Vector3(0, 1, 0));
        ISRDeviceGamePad pad = Host.Pad(1);

        Ray ray = pad.GetGamePadRay().Value;

        // With the root raised to y 1, the origin (-0.1, 1, 1.9) fits the checked layout: x comes
        // from the left wand, y from the root, and z is the Wand's 2 less 0.1. GetGamePadRay
        // returns a nullable value, so .Value fails if no ray is given.
        Host.Near(new Vector3(-0.1f, 1, 1.9f), ray.origin);
        Host.Near(Vector3.forward, ray.direction);
        // GetGameObject finds children by path under the pad's object and returns null for a
        // missing path.
        Assert.Same(SRThreeGlassesCamera.LeftWand_3Wand.transform.Find("WandModel").gameObject, pad.GetGameObject("WandModel"));
        Assert.Null(pad.GetGameObject("Nothing"));
    }
}
