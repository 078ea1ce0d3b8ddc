/*
 * Builds and drives a camera rig for a head-mounted display. It loads a prefab from an asset
 * bundle and creates a root object that survives scene loads. It then finds the prefab's Rotater,
 * Slider and Camera nodes and its wand nodes, and wires them to ThreeGlasses components. Init
 * starts the asynchronous load and fires its callback once the root exists. InitSDK must run after
 * that, because it walks m_root's hierarchy, stores the nodes in instance and static fields, and
 * turns on the raycasters. The getters and setters that follow read or move the root, Rotater,
 * Slider and camera transforms, and return defaults or false when the node they need is null.
 */
using Autofac;
using SRInputDeviceLib;
using SRInputDeviceLib.Implement;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using ThreeGlasses;

/// <summary>
/// The key string here is the same one Destroy passes to SRVLInputManager.RemoveDevice, so both
/// must stay equal for the device to be unregistered.
/// </summary>
[Register(typeof(ISRDeviceMainInput), "SRThreeGlassesInput")]
public class SRThreeGlassesCamera
    : ISRDeviceMainInput, ISRDevicePart
{
    /// <summary>
    /// Name given to the instantiated root in the asset callback; GetName returns it while the root
    /// exists.
    /// </summary>
    private const string ROOTNAME = "[SRCameraRoot]";

    private GameObject m_root;

    private GameObject m_Slider;

    private GameObject m_rotator;

    private GameObject m_Scaler;

    /// <summary>
    /// InitTGDevice and SetCamera set this from m_culCamera.gameObject, and Hide, Show and the
    /// direction getters act on it.
    /// </summary>
    private GameObject m_cameraObject;

    private Camera m_culCamera;

    /// <summary>
    /// 是否挂载到HMD上，与SteamVR保持一致
    /// </summary>
    private bool bHMDMount;

    private bool m_isInitFinish;

    private bool m_yAxisMoveIgnore;

    private ISRInputAssetLoader inputAssetLoader;

    /// <summary>
    /// These are static, so the nodes found by the most recent InitTGDevice call are shared by all
    /// instances and readable from outside the class.
    /// </summary>
    public static GameObject VRCameraObj;

    public static GameObject Wand;

    public static GameObject LeftWand;

    public static GameObject RightWand;

    public static GameObject LeftWand_3Wand;

    public static GameObject RightWand_3Wand;

    /// <summary>
    /// Resolved on first use from the dependency container, keyed by whatever loader key
    /// SRVLInputManager reports at that moment; once a non-null loader is cached, later changes to
    /// that key are not seen.
    /// </summary>
    private ISRInputAssetLoader InputAssetLoader
    {
        get
        {
            if (inputAssetLoader == null)
            {
                inputAssetLoader = DependencyInjection.Container.ResolveKeyed<ISRInputAssetLoader>(SRVLInputManager.GetcurrentAssetLoaderKey());
            }

            return inputAssetLoader;
        }
    }

    /// <summary>
    /// Holds raycasters by mode, filled on the first SetRaycasterEnable call; the factory callback
    /// removes an entry, and the next enable then creates that raycaster again.
    /// </summary>
    private Dictionary<SRRaycastMode, ISRRaycaster> dicraycast = new Dictionary<SRRaycastMode, ISRRaycaster>();

    public GameObject Root
    {
        get
        {
            return m_root;
        }
        set
        {
            m_root = value;
        }
    }

    public GameObject Slider
    {
        get
        {
            return m_Slider;
        }
        set
        {
            m_Slider = value;
        }
    }

    public GameObject Rotator
    {
        get
        {
            return m_rotator;
        }
        set
        {
            m_rotator = value;
        }
    }

    public GameObject Scaler
    {
        get
        {
            return m_Scaler;
        }
        set
        {
            m_Scaler = value;
        }
    }

    public GameObject CameraGameObject
    {
        get
        {
            return m_cameraObject;
        }
        set
        {
            m_cameraObject = value;
        }
    }

    public Camera CameraComponent
    {
        get
        {
            return m_culCamera;
        }
        set
        {
            m_culCamera = value;
        }
    }

    public bool YAxisMoveIgnore
    {
        get
        {
            return m_yAxisMoveIgnore;
        }
        set
        {
            m_yAxisMoveIgnore = value;
        }
    }

    public bool IsHMDMount { get { return true; } }

    public bool IsInitFinish
    {
        get
        {
            return m_isInitFinish;
        }
    }

    public GameObject PuppetCamera { get { return null; } }

    public bool IsVRDeviceCameraSupport { get { return true; } }

    /// <summary>
    /// Returns null for a mode that was never created, or whose entry the factory callback removed,
    /// so callers must check for null.
    /// </summary>
    public ISRRaycaster Raycaster(SRRaycastMode raycastType)
    {
        if (dicraycast.ContainsKey(raycastType)) {
            return dicraycast[raycastType];
        }
        return null;
    }

    private bool enableRaycaster;
    public bool EnableRaycaster
    {
        get { return enableRaycaster; }
        // Every set, even to the current value, runs SetRaycasterEnable, which creates both
        // raycasters on first use and needs m_culCamera to be set already.
        set { enableRaycaster = value; SetRaycasterEnable(value); }
    }

    /// <summary>
    /// Call this only after the root exists, through the Init callback or SetCamera, because
    /// InitTGDevice walks m_root. The order matters: InitTGDevice sets m_culCamera, EnableRaycaster
    /// then attaches raycasters to it, and only then is the callback told the device is ready.
    /// </summary>
    public void InitSDK(Action<ISRDeviceMainInput> OnDeviceInitFinish)
    {
        InitTGDevice();
        EnableRaycaster = true;
        if (OnDeviceInitFinish != null)
        {
            OnDeviceInitFinish(this);
        }
    }

    private void InitTGDevice()
    {
        // Expected prefab layout: root, then Rotater, then Slider, then Camera; under Camera sits
        // Wand, holding LeftWand and RightWand, and each of these holds its own Wand model.
        VRCameraObj = m_root.transform.Find("Rotater").Find("Slider").Find("Camera").gameObject;
        Wand = VRCameraObj.transform.Find("Wand").gameObject;
        LeftWand = Wand.transform.Find("LeftWand").gameObject;
        RightWand = Wand.transform.Find("RightWand").gameObject;
        LeftWand_3Wand = LeftWand.transform.Find("Wand").gameObject;
        RightWand_3Wand = RightWand.transform.Find("Wand").gameObject;
        if (VRCameraObj == null || Wand == null || LeftWand == null || RightWand == null
           || LeftWand_3Wand == null || RightWand_3Wand == null)
        {
            Debug.LogError("相机创建创建失败");
            return;
        }

        // Reuses a ThreeGlassesManager the prefab already carries, otherwise adds one;
        // cloneTargetCamera then points it at this camera.
        var ManagerScript = VRCameraObj.GetComponent<ThreeGlassesManager>();
        if (ManagerScript == null)
        {
            ManagerScript = VRCameraObj.AddComponent<ThreeGlassesManager>();
        }
        ManagerScript.cloneTargetCamera = VRCameraObj.GetComponent<Camera>();
        m_culCamera = VRCameraObj.GetComponent<Camera>();
        m_cameraObject = m_culCamera.gameObject;
        // Rotater serves as both Rotator and Scaler, so SetRotator and SetScaler act on the same
        // transform; Slider is its child, so that rotation and scale also apply to the slider and
        // camera.
        m_rotator = m_root.transform.Find("Rotater").gameObject;
        m_Scaler = m_rotator;
        m_Slider = m_rotator.transform.Find("Slider").gameObject;

        SRHelper.Reset(m_culCamera.gameObject);

        // Each hand gets a ThreeGlassesWandBind, reused if already present, and is tagged with
        // InputType.LeftWand or InputType.RightWand below.
        var LeftScript = LeftWand.GetComponent<ThreeGlassesWandBind>();
        var RightScript = RightWand.GetComponent<ThreeGlassesWandBind>();
        if (LeftScript == null)
        {
            LeftScript = LeftWand.AddComponent<ThreeGlassesWandBind>();
        }

        if (RightScript == null)
        {
            RightScript = RightWand.AddComponent<ThreeGlassesWandBind>();
        }

        LeftScript.type = InputType.LeftWand;
        RightScript.type = InputType.RightWand;

        // Resting layout in the camera's local space: the Wand group sits 2 units ahead, each hand
        // sits 0.1 to its side, and each inner model sits 0.1 back at 1.5 times scale. If Wand
        // itself has identity rotation and unit scale, the left model ends at (-0.1, 0, 1.9)
        // relative to the camera.
        Wand.transform.localPosition = Vector3.forward * 2f;

        LeftWand.transform.localPosition = -Vector3.right * 0.1f;
        LeftWand.transform.localRotation = Quaternion.identity;

        RightWand.transform.localPosition = Vector3.right * 0.1f;
        RightWand.transform.localRotation = Quaternion.identity;

        LeftWand_3Wand.transform.localPosition = -Vector3.forward * 0.1f;
        LeftWand_3Wand.transform.localEulerAngles = Vector3.zero;
        LeftWand_3Wand.transform.localScale = Vector3.one * 1.5f;

        RightWand_3Wand.transform.localPosition = -Vector3.forward * 0.1f;
        RightWand_3Wand.transform.localEulerAngles = Vector3.zero;
        RightWand_3Wand.transform.localScale = Vector3.one * 1.5f;
    }

    /// <summary>
    /// Asset loading may complete later: the return value is false when the camera asset is found
    /// missing at once, and IsInitFinish turns false when it is found missing later. Callers should
    /// wait for the callback before using the rig.
    /// </summary>
    public bool Init(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish)
    {
        // The flag is read again after Create instead of reusing InitTreeStructure's result, so a
        // load callback that runs synchronously can already have cleared it.
        m_isInitFinish = InitTreeStructure();
        Create(OnCreate3DInputModelFinish);
        return m_isInitFinish;
    }

    private bool InitTreeStructure()
    {
        return true;
    }

    public void Create(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish)
    {
        CreateCameraByAssetboundle(OnCreate3DInputModelFinish);
    }

    private void CreateCameraByAssetboundle(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish)
    {
        // Path.Combine joins the loader's folder and file name with the platform separator, e.g.
        // "Cameras" and "Rig" give "Cameras/Rig" on Unix-style platforms.
        string assetName = Path.Combine(InputAssetLoader.CameraAssetPath, InputAssetLoader.CameraAssetName);
        SRAssetBoundleLoader.Instance.LoadAssetBundle<GameObject>(assetName, (GameObject assetGo) =>
        {
            // A missing asset only logs an error and clears IsInitFinish; the creation callback is
            // not called in that case.
            if (assetGo == null)
            {
                Debug.LogError("Can not find the asset boundle of camera.");
                m_isInitFinish = false;
                return;
            }
            m_root = UnityEngine.Object.Instantiate(assetGo);
            m_root.name = ROOTNAME;
            // Kept across scene loads, so the root lives until Destroy removes it.
            UnityEngine.Object.DontDestroyOnLoad(m_root);
            if (OnCreate3DInputModelFinish != null)
            {
                OnCreate3DInputModelFinish(this);
            }
        });
    }

    /// <summary>
    /// The camera object is destroyed at once. The root is destroyed at once or at frame end
    /// depending on isImmediate. The cleared references make the null-guarded accessors return
    /// defaults, and the device is then removed from the input manager.
    /// </summary>
    public bool Destroy(bool isImmediate = false)
    {
        UnityEngine.Object.DestroyImmediate(CameraGameObject);

        if (m_root == null)
        {
            return false;
        }
        if (isImmediate)
        {
            UnityEngine.Object.DestroyImmediate(m_root);
        }
        else
        {
            UnityEngine.Object.Destroy(m_root);
        }


        m_root = null;
        m_Slider = null;
        m_rotator = null;
        m_Scaler = null;
        m_cameraObject = null;
        m_culCamera = null;

        SRVLInputManager.RemoveDevice("SRThreeGlassesInput");
        return true;
    }

    /// <summary>
    /// Returns a zero vector, not a unit axis, when no camera is set; callers that normalize or
    /// divide by the result must handle that, and the same holds for the up and right getters.
    /// </summary>
    public Vector3 GetForwardDir()
    {
        if (m_cameraObject != null)
        {
            return m_cameraObject.transform.forward;
        }
        return new Vector3();
    }

    public Vector3 GetUpDir()
    {
        if (m_cameraObject != null)
        {
            return m_cameraObject.transform.up;
        }
        return new Vector3();
    }

    public Vector3 GetRightDir()
    {
        if (m_cameraObject != null)
        {
            return m_cameraObject.transform.right;
        }
        return new Vector3();
    }

    public bool GetName(out string name)
    {
        name = null;
        if (m_root == null)
        {
            return false;
        }
        name = m_root.name;
        return true;
    }

    /// <summary>
    /// Like the other root, rotator and slider getters, a null node yields a zero vector instead of
    /// throwing.
    /// </summary>
    public Vector3 GetRootEulerAngles(bool isLocal = false)
    {
        if (m_root != null)
        {
            if (!isLocal)
            {
                return m_root.transform.eulerAngles;
            }
            return m_root.transform.localEulerAngles;
        }
        return new Vector3();
    }

    public Vector3 GetRootPosition(bool isLocal = false)
    {
        if (m_root != null)
        {
            if (!isLocal)
            {
                return m_root.transform.position;
            }
            return m_root.transform.localPosition;
        }
        return new Vector3();
    }

    /// <summary>
    /// new Quaternion() is (0,0,0,0), not the identity, so a value returned for a missing root
    /// should not be applied as a rotation.
    /// </summary>
    public Quaternion GetRootRotation(bool isLocal = false)
    {
        if (m_root != null)
        {
            if (!isLocal)
            {
                return m_root.transform.rotation;
            }
            return m_root.transform.localRotation;
        }
        return new Quaternion();
    }

    /// <summary>
    /// Only localScale is offered here; there is no world-space option.
    /// </summary>
    public Vector3 GetRootScale()
    {
        if (m_root != null)
        {
            return m_root.transform.localScale;
        }
        return new Vector3();
    }

    public Vector3 GetVector3Rotator(bool isLocal = false)
    {
        if (m_rotator != null)
        {
            if (!isLocal)
            {
                return m_rotator.transform.eulerAngles;
            }
            return m_rotator.transform.localEulerAngles;
        }
        return new Vector3();
    }

    public Vector3 GetSlider(bool isLocal = false)
    {
        if (m_Slider != null)
        {
            if (!isLocal)
            {
                return m_Slider.transform.position;
            }
            return m_Slider.transform.localPosition;
        }
        return new Vector3();
    }

    public Quaternion GetQuaternionRotator(bool isLocal = false)
    {
        if (m_rotator != null)
        {
            if (!isLocal)
            {
                return m_rotator.transform.rotation;
            }
            return m_rotator.transform.localRotation;
        }
        return new Quaternion();
    }

    public Vector3 GetScaler()
    {
        if (m_Scaler != null)
        {
            return m_Scaler.transform.localScale;
        }
        return new Vector3();
    }

    public void SetTransformNode(Transform node)
    {
    }

    /// <summary>
    /// Adopts an existing object as the root in place of the asset prefab. The Camera is taken from
    /// the object itself, or else from the first one GetComponentInChildren finds. The callback
    /// receives the same value as the return. Rotator, Slider and Scaler are left as they were.
    /// </summary>
    public bool SetCamera(GameObject cameraObject, Action<bool> callback = null, bool isTransformNode = true)
    {
        if (cameraObject == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            return false;
        }

        // The root is replaced before the Camera check, so a call that fails for lack of a Camera
        // still leaves m_root pointing at cameraObject.
        m_root = cameraObject;
        m_culCamera = cameraObject.GetComponent<Camera>();
        if (m_culCamera == null)
        {
            m_culCamera = cameraObject.GetComponentInChildren<Camera>();
        }
        if (m_culCamera == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            return false;
        }
        m_cameraObject = m_culCamera.gameObject;
        EnableRaycaster = true;
        if (callback != null)
        {
            callback(true);
        }
        return true;
    }

    /// <summary>
    /// Deactivates the camera object and everything parented under it, including the wand nodes
    /// after InitTGDevice; the root, Rotater and Slider stay active.
    /// </summary>
    public bool Hide()
    {
        if (m_cameraObject == null)
        {
            return false;
        }
        m_cameraObject.SetActive(false);
        return true;
    }

    public bool Show()
    {
        if (m_cameraObject == null)
        {
            return false;
        }
        m_cameraObject.SetActive(true);
        return true;
    }

    public bool SetRotator(Vector3 angle, bool isLocal = false)
    {
        if (m_rotator == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_rotator.transform.localEulerAngles = angle;
        }
        else
        {
            m_rotator.transform.eulerAngles = angle;
        }
        return true;
    }

    public bool SetSlider(Vector3 pos, bool isLocal = false)
    {
        if (m_Slider == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_Slider.transform.localPosition = pos;
        }
        else
        {
            m_Slider.transform.position = pos;
        }
        return true;
    }

    /// <summary>
    /// Adds to the current position instead of replacing it. With isLocal, (0,0,1) moves one unit
    /// along the slider's own forward axis; otherwise it moves one unit along world Z.
    /// </summary>
    public bool TranslateSlider(Vector3 pos, bool isLocal = false)
    {
        if (m_Slider == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_Slider.transform.Translate(pos, Space.Self);
        }
        else
        {
            m_Slider.transform.Translate(pos, Space.World);
        }
        return true;
    }

    public bool SetRotator(Quaternion rotation, bool isLocal = false)
    {
        if (m_rotator == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_rotator.transform.localRotation = rotation;
        }
        else
        {
            m_rotator.transform.rotation = rotation;
        }
        return true;
    }

    /// <summary>
    /// After InitTGDevice this scales the Rotater, which also scales the Slider and camera beneath
    /// it.
    /// </summary>
    public bool SetScaler(Vector3 scale)
    {
        if (m_Scaler == null)
        {
            return false;
        }
        m_Scaler.transform.localScale = scale;
        return true;
    }

    public bool SetRootPosition(Vector3 pos, bool isLocal = false)
    {
        if (m_root == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_root.transform.localPosition = pos;
        }
        else
        {
            m_root.transform.position = pos;
        }
        return true;
    }

    public bool TranslateRoot(Vector3 pos, bool isLocal = false)
    {
        if (m_root == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_root.transform.Translate(pos, Space.Self);
        }
        else
        {
            m_root.transform.Translate(pos, Space.World);
        }
        return true;
    }

    public bool SetRootRotation(Quaternion rotation, bool isLocal = false)
    {
        if (m_root == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_root.transform.localRotation = rotation;
        }
        else
        {
            m_root.transform.rotation = rotation;
        }
        return true;
    }

    public bool SetRootEulerAngles(Vector3 angle, bool isLocal = false)
    {
        if (m_root == null)
        {
            return false;
        }
        if (isLocal)
        {
            m_root.transform.localEulerAngles = angle;
        }
        else
        {
            m_root.transform.eulerAngles = angle;
        }
        return true;
    }

    public bool SetRootScale(Vector3 scale)
    {
        if (m_root == null)
        {
            return false;
        }
        m_root.transform.localScale = scale;
        return true;
    }

    /// <summary>
    /// Turns the Rotater, not the camera, so any local rotation the camera has under it adds to the
    /// new facing.
    /// </summary>
    public bool LookAt(Vector3 target)
    {
        if (m_rotator == null)
        {
            return false;
        }

        m_rotator.transform.LookAt(target);
        return true;
    }

    /// <summary>
    /// Fails when either the target or the rotator is missing; only the target's position is used,
    /// not its orientation.
    /// </summary>
    public bool LookAt(GameObject obj)
    {
        if (obj == null || m_rotator == null)
        {
            return false;
        }

        m_rotator.transform.LookAt(obj.transform.position);
        return true;
    }

    public void SetTrakerType(ETrakerType type)
    {
    }

    public void SetTrakerGameObject(GameObject obj)
    {
    }

    public void Update()
    {
    }

    #region ISTGRenderingSynthetisizer

    /// <summary>
    /// Camera-backed stereo queries: while no Camera is set they fall back to false, Mono, 0 or
    /// None, and the setters do nothing.
    /// </summary>
    public bool StereoEnabled
    {
        get
        {
            if (m_culCamera == null)
            {
                return false;
            }
            return m_culCamera.stereoEnabled;
        }
    }

    public Camera.MonoOrStereoscopicEye stereoActiveEye
    {
        get
        {
            if (m_culCamera == null)
            {
                return Camera.MonoOrStereoscopicEye.Mono;
            }
            return m_culCamera.stereoActiveEye;
        }
    }

    /// <summary>
    /// Reported as false no matter what the camera's stereo state is.
    /// </summary>
    public bool Is3DRenderingSupport { get { return false; } }

    public float GetStereoConvergence()
    {
        if (m_culCamera == null)
        {
            return 0;
        }
        return m_culCamera.stereoConvergence;
    }

    public float GetStereoSeparation()
    {
        if (m_culCamera == null)
        {
            return 0;
        }
        return m_culCamera.stereoSeparation;
    }

    public StereoTargetEyeMask GetStereoTargetEye()
    {
        if (m_culCamera == null)
        {
            return StereoTargetEyeMask.None;
        }
        return m_culCamera.stereoTargetEye;
    }

    public void SetStereoConvergence(float data)
    {
        if (m_culCamera == null)
        {
            return;
        }
        m_culCamera.stereoConvergence = data;
    }

    public void SetStereoSeparation(float data)
    {
        if (m_culCamera == null)
        {
            return;
        }
        m_culCamera.stereoSeparation = data;
    }

    public void SetStereoTargetEye(StereoTargetEyeMask eyeMask)
    {
        if (m_culCamera == null)
        {
            return;
        }
        m_culCamera.stereoTargetEye = eyeMask;
    }

    #endregion

    /// <summary>
    /// Binds both a Ray and a Plane raycaster to the camera object. The Ray one tests box colliders
    /// and mesh parts, and the Plane one tests planes. Creation, Init and method setup happen once
    /// per entry, while enabled is written on every call.
    /// </summary>
    private void SetRaycasterEnable(bool enable)
    {
        /// Add Raycast method
        if (!dicraycast.ContainsKey(SRRaycastMode.Ray))
        {
            // The removal callback deletes this entry, so a later call builds and initialises a
            // fresh Ray raycaster.
            dicraycast[SRRaycastMode.Ray] = SRRaycasterFactory.createRay(SRRaycastMode.Ray, m_culCamera.gameObject, () => {
                dicraycast.Remove(SRRaycastMode.Ray);
            });
            dicraycast[SRRaycastMode.Ray].Init();
            //collider detect
            dicraycast[SRRaycastMode.Ray].raycastMethodContainer.Add(SRRaycastMethodMode.BoxCollider);
            dicraycast[SRRaycastMode.Ray].raycastMethodContainer.Add(SRRaycastMethodMode.MeshPart);
        }
        dicraycast[SRRaycastMode.Ray].enabled = enable;

        if (!dicraycast.ContainsKey(SRRaycastMode.Plane))
        {
            // Same lifecycle as the Ray entry: removal through the callback makes the next call
            // rebuild it.
            dicraycast[SRRaycastMode.Plane] = SRRaycasterFactory.createRay(SRRaycastMode.Plane, m_culCamera.gameObject, () => {
                dicraycast.Remove(SRRaycastMode.Plane);
            });
            dicraycast[SRRaycastMode.Plane].Init();
            dicraycast[SRRaycastMode.Plane].raycastMethodContainer.Add(SRRaycastMethodMode.Plane);
        }
        dicraycast[SRRaycastMode.Plane].enabled = enable;
    }
}
