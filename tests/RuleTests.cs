/*
 * Checks the rules the plug-in's behaviour rests on: how anyKey and anyKeyDown combine across two
 * wands, resolving the device from the Autofac container by its register key, the answers given
 * before any rig exists, and ChangePadModel inputs that leave the pad unchanged.
 */
using Autofac;
using SRInputDeviceLib;
using ThreeGlasses;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and error paths that the plug-in's work rests on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void AnyKeyHoldsWhileOneButtonIsHeldAndGoesDownWithAnother()
    {
        Host.Start(false);
        ISRDeviceKeyCode keys = Host.Keys;

        // The second frame releases a button that was never pressed: anyKey stays true from the
        // held left Menu, and anyKeyDown is false because nothing new went down.
        Host.Frame(InputType.LeftWand, InputKey.Menu, true);
        Host.Frame(InputType.RightWand, InputKey.TriggerWeak, false);
        Assert.True(keys.anyKey);
        Assert.False(keys.anyKeyDown);

        // A new press raises anyKeyDown even while another button is held, and the held SR_Btn_1
        // does not count as down again.
        Host.Frame(InputType.RightWand, InputKey.TriggerWeak, true);
        Assert.True(keys.anyKeyDown && keys.GetKeyDown(VLKeyCode.SR_Btn_11));
        Assert.False(keys.GetKeyDown(VLKeyCode.SR_Btn_1));

        // Releasing one of two held buttons leaves anyKey true and gives the up edge only for the
        // released one.
        Host.Frame(InputType.LeftWand, InputKey.Menu, false);
        Assert.True(keys.anyKey && keys.GetKeyUp(VLKeyCode.SR_Btn_1));
        Assert.False(keys.GetKeyUp(VLKeyCode.SR_Btn_11));
    }

    [Fact]
    public void InitFindsTheKeyCodePartByItsRegisterKey()
    {
        Host.Start(false);
        // Init on the device resolved straight from the container must complete without throwing.
        ISRDeviceInputBase device = DependencyInjection.Container.ResolveKeyed<ISRDeviceInputBase>("SRThreeGlassesInput");

        Assert.Null(Record.Exception(() => device.Init()));
    }

    [Fact]
    public void BeforeTheRigSettersAnswerFalseAndGettersZero()
    {
        Host.Start(false);
        ISRDeviceMainInput camera = Host.Camera;
        string name;

        // Before the rig exists, setters, LookAt, GetName and Show return false, and getters give
        // zero vectors or 0.
        Assert.False(camera.SetRootPosition(Vector3.one));
        Assert.False(camera.SetRotator(Vector3.one));
        Assert.False(camera.SetSlider(Vector3.one));
        Assert.False(camera.SetScaler(Vector3.one));
        Assert.False(camera.LookAt(Vector3.one));
        Assert.False(camera.GetName(out name));
        Assert.False(camera.Show());
        Host.Near(Vector3.zero, camera.GetRootPosition());
        Host.Near(Vector3.zero, camera.GetForwardDir());
        Assert.Equal(0f, camera.GetStereoSeparation());
    }

    [Fact]
    public void ChangePadModelIgnoresNoModelAndTheCurrentOne()
    {
        Host.Start();
        ISRDeviceGamePad pad = Host.Pad(1);
        GameObject wandModel = pad.GetGameObject("WandModel");
        bool called = false;
        // One Device.Update first, since the pad ignores calls before its first frame. A null
        // model only logs, and passing the current WandModel does nothing; neither calls back.
        Host.Device.Update();

        Assert.Contains("AB GameObject Can be Empty", Host.Console(() => pad.ChangePadModel(null, old => called = true)));
        pad.ChangePadModel(wandModel, old => called = true);

        Assert.False(called);
        Assert.True(wandModel.activeSelf);
    }
}
