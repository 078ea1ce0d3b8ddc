// Stand-in for the host application's input framework (SRInputDeviceLib), not the framework: the
// interfaces through which the host reaches a device plug-in's parts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SRInputDeviceLib
{
    public enum VLKeyCode
    {
        None = 0,
        SR_Btn_1,
        SR_Btn_2,
        SR_Btn_3,
        SR_Btn_4,
        SR_Btn_5,
        SR_Btn_6,
        SR_Btn_7,
        SR_Btn_8,
        SR_Btn_9,
        SR_Btn_10,
        SR_Btn_11,
        SR_Btn_12,
        SR_Btn_13,
        SR_Btn_14,
        SR_Btn_15,
        SR_Btn_16,
        SR_Btn_17,
        SR_Btn_18,
        SR_Btn_19,
        SR_Btn_20
    }

    public enum SRRaycastMode
    {
        Default,
        Ray,
        Plane,
        ObjectLocator
    }

    public enum SRRaycastMethodMode
    {
        BoxCollider,
        MeshPart,
        Plane,
        Handle
    }

    public enum ETrakerType
    {
        None
    }

    /// <summary>
    /// Marks a class as one part of a device.
    /// </summary>
    public interface ISRDevicePart
    {
    }

    public interface ISRRaycaster
    {
        List<SRRaycastMethodMode> raycastMethodContainer { get; }

        bool enabled { get; set; }

        void Init();
    }

    public interface ISRInputAssetLoader
    {
        string CameraAssetPath { get; }

        string CameraAssetName { get; }

        void LoadCursorResource(Action<GameObject> callback);
    }

    public interface ISRDeviceInputBase
    {
        string VRSdkName { get; }

        ISRDeviceMainInput deviceMainInput { get; }

        bool unityKeyCodeSurpport { set; }

        void Init();

        void InitDefault();

        void Update();

        int GetControllerIndex(Transform target);

        void CreateGamePad(Action<int> OnPreCreateGamePadFinish, Action<int> OnAfterCreateGamePadFinish);

        ISRDeviceGamePad GetGamePad(int id);
    }

    public interface ISRDeviceMainInput
    {
        GameObject Root { get; set; }

        GameObject Slider { get; set; }

        GameObject Rotator { get; set; }

        GameObject Scaler { get; set; }

        GameObject CameraGameObject { get; set; }

        Camera CameraComponent { get; set; }

        bool YAxisMoveIgnore { get; set; }

        bool IsHMDMount { get; }

        bool IsInitFinish { get; }

        GameObject PuppetCamera { get; }

        bool IsVRDeviceCameraSupport { get; }

        bool EnableRaycaster { get; set; }

        bool StereoEnabled { get; }

        Camera.MonoOrStereoscopicEye stereoActiveEye { get; }

        bool Is3DRenderingSupport { get; }

        ISRRaycaster Raycaster(SRRaycastMode raycastType);

        void InitSDK(Action<ISRDeviceMainInput> OnDeviceInitFinish);

        bool Init(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish);

        void Create(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish);

        bool Destroy(bool isImmediate = false);

        Vector3 GetForwardDir();

        Vector3 GetUpDir();

        Vector3 GetRightDir();

        bool GetName(out string name);

        Vector3 GetRootEulerAngles(bool isLocal = false);

        Vector3 GetRootPosition(bool isLocal = false);

        Quaternion GetRootRotation(bool isLocal = false);

        Vector3 GetRootScale();

        Vector3 GetVector3Rotator(bool isLocal = false);

        Vector3 GetSlider(bool isLocal = false);

        Quaternion GetQuaternionRotator(bool isLocal = false);

        Vector3 GetScaler();

        void SetTransformNode(Transform node);

        bool SetCamera(GameObject cameraObject, Action<bool> callback = null, bool isTransformNode = true);

        bool Hide();

        bool Show();

        bool SetRotator(Vector3 angle, bool isLocal = false);

        bool SetRotator(Quaternion rotation, bool isLocal = false);

        bool SetSlider(Vector3 pos, bool isLocal = false);

        bool TranslateSlider(Vector3 pos, bool isLocal = false);

        bool SetScaler(Vector3 scale);

        bool SetRootPosition(Vector3 pos, bool isLocal = false);

        bool TranslateRoot(Vector3 pos, bool isLocal = false);

        bool SetRootRotation(Quaternion rotation, bool isLocal = false);

        bool SetRootEulerAngles(Vector3 angle, bool isLocal = false);

        bool SetRootScale(Vector3 scale);

        bool LookAt(Vector3 target);

        bool LookAt(GameObject obj);

        void SetTrakerType(ETrakerType type);

        void SetTrakerGameObject(GameObject obj);

        void Update();

        float GetStereoConvergence();

        float GetStereoSeparation();

        StereoTargetEyeMask GetStereoTargetEye();

        void SetStereoConvergence(float data);

        void SetStereoSeparation(float data);

        void SetStereoTargetEye(StereoTargetEyeMask eyeMask);
    }

    public interface ISRDeviceKeyCode
    {
        List<VLKeyCode> keyCodes { get; }

        bool anyKey { get; }

        bool anyKeyDown { get; }

        string compositionString { get; }

        Gyroscope gyro { get; }

        bool mousePresent { get; }

        Vector2 mouseScrollDelta { get; }

        void Init();

        bool GetKey(string keyName);

        bool GetKey(VLKeyCode key);

        bool GetKeyDown(string keyName);

        bool GetKeyDown(VLKeyCode key);

        bool GetKeyUp(string keyName);

        bool GetKeyUp(VLKeyCode key);

        VLKeyCode[] GetVLKeyCode();
    }

    public interface ISRDeviceGamePad
    {
        int ID { get; set; }

        GameObject gameobject { get; set; }

        bool anyKeyDown { get; }

        ISRRaycaster Raycaster(SRRaycastMode raycastType = SRRaycastMode.Default);

        ISRRaycaster AddRaycaster(SRRaycastMode raycastType);

        void GetCursor(Action<GameObject> callBack);

        void PlayAnimation(string strAni);

        void SetModelShow(bool bShow);

        int GetControlIndex(Transform target);

        void Process();

        bool Is3DDevice();

        bool Shock(float time, int strength);

        GameObject GetGameObject(string path);

        Vector3? GetGamePadPosition();

        Ray? GetGamePadRay();

        void ChangePadModel(GameObject abObject, Action<GameObject> callback);

        void SetModelLocalRotation(Vector3 rotation);

        void SetModelLocalScate(Vector3 scale);

        void SetModelLocalPositon(Vector3 pos);

        void Destroy();

        void CheckRaycastExist();
    }
}
