/*
 * Connects a stereo-glasses device to the SR input framework. SRThreeGlassesInput registers its
 * parts under the key "SRThreeGlassesInput". InitDefault resolves a main input, a key-code part
 * and two gamepads with IDs 1 and 2 from the container, adds them to the active device part
 * manager, and passes the key codes to SRVLKeyName. CreateGamePad binds each pad to a wand and
 * sets up its raycasters, and each Update ticks the device singleton and calls Process on every
 * pad that has a GameObject. SRThreeGlassesPad holds the per-wand raycasters, cursor and swappable
 * model, and ThreeGlassKeyCodeInfo pairs a key code with its name and device input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Autofac;
using SRInputDeviceLib;

[RegisterAttribute(typeof(ISRDeviceInputBase), "SRThreeGlassesInput")]
public class SRThreeGlassesInput : SRDeviceInputBase
{
    private ISRDeviceMainInput m_vrDeviceCamera;
    private ISRDeviceKeyCode keyCode;
    private ISRDeviceMainInput m_HTCCamera;

    public override void Init()
    {
        base.Init();
        // Setting this to true runs the setter below, which looks up the key-code part and
        // registers its codes.
        unityKeyCodeSurpport = true;
    }

    public override void InitDefault()
    {
        base.InitDefault();
        SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart<ISRDeviceMainInput>(
            DependencyInjection.Container.ResolveKeyed<ISRDeviceMainInput>("SRThreeGlassesInput"));
        // The part is kept in the field, so the setter call at the end of this method uses it
        // directly and skips the attribute search.
        keyCode = DependencyInjection.Container.ResolveKeyed<ISRDeviceKeyCode>("SRThreeGlassesInput");
        SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(keyCode);

        // Pad IDs 1 and 2 stand for the left and right wands, the same numbering used by
        // GetControllerIndex and by the pad's gameobject getter.
        var leftPad = DependencyInjection.Container.ResolveKeyed<ISRDeviceGamePad>("SRThreeGlassesInput");
        leftPad.ID = 1;
        SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(leftPad);
        var rightPad = DependencyInjection.Container.ResolveKeyed<ISRDeviceGamePad>("SRThreeGlassesInput");
        rightPad.ID = 2;
        SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(rightPad);
        unityKeyCodeSurpport = true;
    }

    public ISRDeviceMainInput VRDeviceCamera
    {
        get
        {
            // A null lookup result is not cached, so a later read tries the manager again.
            if (m_vrDeviceCamera == null)
            {
                m_vrDeviceCamera =SRVLInputManager.GetActiveDevicePartManager()?.GetDevicePartByType<ISRDeviceMainInput>();
            }
            
            return m_vrDeviceCamera;
        }
    }
    
    public bool isPrimaryDevice { get; set; } = true;

    public bool IsSupportSplitScreenMode { get { return false; } }

    public override string VRSdkName
    {
        get { return "SRThreeGlassesInput"; }
    }

    public override ISRDeviceMainInput deviceMainInput
    {
        get
        {
            // Unlike VRDeviceCamera, this is not cached and queries the manager on every read.
            return SRVLInputManager.GetActiveDevicePartManager()?.GetDevicePartByType<ISRDeviceMainInput>();
        }
    }

    /// <summary>
    /// Only true has an effect. Assigning false leaves the registered key codes as they are.
    /// </summary>
    public override bool unityKeyCodeSurpport
    {
        set
        {
            if (value)
            {
                if (keyCode == null)
                {
                    // Picks the first key-code part whose RegisterAttribute key equals this type's
                    // name. Because the class has no namespace, that name is
                    // "SRThreeGlassesInput", the same key used in the attributes of this file.
                    var keyCodeParts = SRVLInputManager.GetActiveDevicePartManager()?.GetDevicePartsByType<ISRDeviceKeyCode>();
                    foreach (var item in keyCodeParts)
                    {
                        var att = item.GetType().GetCustomAttributes(typeof(RegisterAttribute), true) as
                            RegisterAttribute[];
                        if (att != null && att.Length > 0)
                        {
                            if (att[0].Key.Equals(this.GetType().ToString()))
                            {
                                keyCode = item;
                                break;
                            }
                        }
                    }
                }
                SRVLKeyName.Instance.AddPCKeyCode(keyCode.keyCodes);
            }
        }
    }

    public override void Update()
    {
        base.Update();

        SRThreeGlassesDevice.Instance.Update();

        var gamePads = SRVLInputManager.GetActiveDevicePartManager()?.GetDevicePartsByType<ISRDeviceGamePad>();

        // Pads without a GameObject are skipped. Process only does work on its first call for each
        // pad.
        foreach (var pad in gamePads)
        {
            if (pad.gameobject != null)
            {
                pad.Process();
            }
        }
    }

    public override int GetControllerIndex(Transform target)
    {
        // Compares against the _3Wand transforms, which are the objects the pad getter returns.
        // Any other transform gives -1.
        if (target == SRThreeGlassesCamera.LeftWand_3Wand.transform)
        {
            return 1;
        }
        else if (target == SRThreeGlassesCamera.RightWand_3Wand.transform)
        {
            return 2;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// The left pad (1) is set up completely before the right pad (2). Each pad's setup is
    /// bracketed by the pre and post callbacks, which receive that pad's ID.
    /// </summary>
    public override void CreateGamePad(Action<int> OnPreCreateGamePadFinish, Action<int> OnAfterCreateGamePadFinish)
    {
        OnPreCreateGamePadFinish?.Invoke(1);

        var padLeft = GetGamePad(1);
        // This value only reaches _handGameobject. For IDs 1 and 2, the getter replaces it with
        // the _3Wand object on its next read, so the raycasters created next attach to that
        // object.
        padLeft.gameobject = SRThreeGlassesCamera.LeftWand;
        padLeft.CheckRaycastExist();

        OnAfterCreateGamePadFinish?.Invoke(1);

        OnPreCreateGamePadFinish?.Invoke(2);

        var padRight = GetGamePad(2);
        padRight.gameobject = SRThreeGlassesCamera.RightWand;
        padRight.CheckRaycastExist();

        OnAfterCreateGamePadFinish?.Invoke(2);
    }
}

[RegisterAttribute(typeof(ISRDeviceGamePad), "SRThreeGlassesInput")]
class SRThreeGlassesPad : ISRDeviceGamePad, ISRDevicePart
{
    /// <summary>
    /// Holds at most one raycaster per mode. An entry is removed through the callback given to the
    /// factory in AddRaycaster.
    /// </summary>
    Dictionary<SRRaycastMode, ISRRaycaster> dicraycast = new Dictionary<SRRaycastMode, ISRRaycaster>();

    private GameObject _handGameobject;
    private GameObject _curModel;
    private GameObject _prevModel;
    private bool isHandmodelLoading = false;
    private bool isRayObjectLoading = false;

    private ISRInputAssetLoader inputAssetLoader;

    public int ID { get; set; }

    /// <summary>
    /// The getter also writes its result into _handGameobject. GetGameObject therefore sees the
    /// wand object only after this has been read or set once.
    /// </summary>
    public GameObject gameobject
    {
        get
        {
            if (ID == 1)
            {
                return _handGameobject = SRThreeGlassesCamera.LeftWand_3Wand;
            }
            else if (ID == 2)
            {
                return _handGameobject = SRThreeGlassesCamera.RightWand_3Wand;
            }
            else
            {
                return null;
            }
        }
        set { _handGameobject = value; }
    }

    private ISRInputAssetLoader InputAssetLoader
    {
        get
        {
            if (inputAssetLoader == null)
            {
                // Resolved once, with the loader key that is current at first use.
                inputAssetLoader =
                    DependencyInjection.Container.ResolveKeyed<ISRInputAssetLoader>(
                        SRVLInputManager.GetcurrentAssetLoaderKey());
            }

            return inputAssetLoader;
        }
    }

    public ISRRaycaster Raycaster(SRRaycastMode raycastType = SRRaycastMode.Default)
    {

        if (dicraycast.ContainsKey(raycastType))
        {
            return dicraycast[raycastType];
        }
        else
        {
            return null;
        }
    }

    public ISRRaycaster AddRaycaster(SRRaycastMode raycastType)
    {
        if (!dicraycast.ContainsKey(raycastType))
        {
            // When the factory invokes this callback, it removes the entry, so a new raycaster for
            // the same mode can be added afterwards.
            ISRRaycaster ray = SRRaycasterFactory.createRay(raycastType, gameobject, () =>
            {
                dicraycast.Remove(raycastType);
            });

            dicraycast.Add(raycastType, ray);

            return ray;
        }
        else
        {
            // Returns null when the mode already exists. AddGamePadRaycast therefore checks
            // Raycaster first.
            return null;
        }
    }

    public bool anyKeyDown
    {
        get
        {
            return SRTGInput.anyKeyDown;
        }
    }

    public void GetCursor(Action<GameObject> callBack)
    {
        // The cursor is loaded only once. If loading yields null, the callback receives null and
        // the next call loads again. SetParent with false keeps the cursor's local pose relative
        // to the wand.
        if (_cursor == null)
        {
            InputAssetLoader.LoadCursorResource((cursor) =>
            {
                if (cursor != null)
                {
                    _cursor = cursor;
                    _cursor.transform.SetParent(gameobject.transform, false);
                }

                callBack.Invoke(_cursor);
            });
        }
        else
        {
            callBack.Invoke(_cursor);
        }
    }

    public void PlayAnimation(string strAni)
    {
    }

    public void SetModelShow(bool bShow)
    {
        if (gameobject != null)
        {
            gameobject.SetActive(bShow);
        }
    }

    public int GetControlIndex(Transform target)
    {
        return 0;
    }

    private GameObject _cursor;
    private bool _loadingFirstGamePadModel = false;

    public void Process()
    {
        // The flag is set before the lookup, so only the first call ever looks for the "WandModel"
        // child.
        if (!_loadingFirstGamePadModel)
        {
            _loadingFirstGamePadModel = true;

            if (_curModel == null)
            {
                _curModel = gameobject.transform.Find("WandModel").gameObject;
            }
        }
    }

    public bool Is3DDevice()
    {
        return true;
    }

    public bool Shock(float time, int strength)
    {
        return false;
    }

    public GameObject GetGameObject(string path)
    {
        // Reads the cached field rather than the getter, so it returns null until gameobject has
        // been read or assigned.
        if (_handGameobject!=null)
        {
            var go = _handGameobject.transform.Find(path);
            return go?.gameObject;
        }
        return null;

    }

    public Vector3? GetGamePadPosition()
    {
        return Vector3.zero;
    }

    public Ray? GetGamePadRay()
    {
        if (gameobject != null)
        {
            return new Ray(gameobject.transform.position, gameobject.transform.forward);
        }

        return null;
    }

    public void ChangePadModel(GameObject abObject, Action<GameObject> callback)
    {
        // Passing the current model returns at once without invoking the callback. A null model
        // only logs a warning, and the callback is not invoked either.
        if (abObject == _curModel)
        {
            return;
        }

        if (abObject != null)
        {
            if (_curModel == null)
            {
                _curModel = gameobject.transform.Find("WandModel").gameObject;
            }

            // The old model is hidden, not destroyed, and is handed back through the callback so
            // the caller decides its fate.
            _prevModel = _curModel;

            if (_prevModel != null)
            {
                _prevModel.SetActive(false);
            }

            _curModel = abObject;
            _curModel.transform.SetParent(gameobject.transform, false);
            // Resets the new model to the wand's origin. The SetModelLocal methods can adjust it
            // afterwards.
            _curModel.transform.localPosition = Vector3.zero;
            _curModel.transform.localRotation = Quaternion.identity;

            if (!_curModel.activeSelf)
            {
                _curModel.SetActive(true);
            }

            callback.Invoke(_prevModel);

            return;
        }
        else
        {
            Debug.LogWarning("AB GameObject Can be Empty");
        }
    }

    public void SetModelLocalRotation(Vector3 rotation)
    {
        if (_curModel != null)
        {
            _curModel.transform.localEulerAngles = rotation;
        }
    }

    public void SetModelLocalScate(Vector3 scale)
    {
        if (_curModel != null)
        {
            _curModel.transform.localScale = scale;
        }
    }

    public void SetModelLocalPositon(Vector3 pos)
    {
        if (_curModel != null)
        {
            _curModel.transform.localPosition = pos;
        }
    }

    public void Destroy()
    {
    }

    public void CheckRaycastExist()
    {
        // The Default ray is ensured first, then the ObjectLocator ray. The ObjectLocator ray also
        // gets the Handle method, and the Contains check keeps it from being added twice.
        AddGamePadRaycast(this, SRRaycastMode.Default);
        ISRRaycaster ray = AddGamePadRaycast(this, SRRaycastMode.ObjectLocator);
        if (ray != null && !ray.raycastMethodContainer.Contains(SRRaycastMethodMode.Handle))
        {
            ray.raycastMethodContainer.Add(SRRaycastMethodMode.Handle);
        }
    }


    private ISRRaycaster AddGamePadRaycast(ISRDeviceGamePad pad, SRRaycastMode rayMode)
    {
        ISRRaycaster ray = pad.Raycaster(rayMode);
        if (ray == null)
        {
            ray = pad.AddRaycaster(rayMode);
        }

        // Init runs on every call, for an existing raycaster as well as a new one.
        ray.Init();

        return ray;
    }
}

/// <summary>
/// A plain holder that links a VLKeyCode to a string key name and the matching device input.
/// </summary>
public class ThreeGlassKeyCodeInfo
{
    public VLKeyCode vkeycode;
    public string skeycode;
    public SRThreeGlassesDevice.DeviceTGInput deviceInput;

    public ThreeGlassKeyCodeInfo(VLKeyCode vkeycode, string skeycode, SRThreeGlassesDevice.DeviceTGInput deviceInput)
    {
        this.vkeycode = vkeycode;
        this.skeycode = skeycode;
        this.deviceInput = deviceInput;
    }
}
