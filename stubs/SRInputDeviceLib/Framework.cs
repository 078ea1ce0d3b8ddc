// Stand-in for the host application's input framework (SRInputDeviceLib), not the framework: the
// container, the input manager that creates a device and keeps its parts, the key names and the
// raycasters (the physics raycast itself is the engine's and is not rebuilt).
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SRInputDeviceLib
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(Type type, string key)
        {
            Type = type;
            Key = key;
        }

        public Type Type { get; }

        public string Key { get; }
    }

    public static class DependencyInjection
    {
        public static IContainer Container { get; private set; }

        /// <summary>
        /// Registers every [Register] class of the given assemblies under its key as its type, a
        /// new instance per resolve; the container also resolves itself.
        /// </summary>
        public static IContainer Build(params Assembly[] assemblies)
        {
            ContainerBuilder builder = new ContainerBuilder();
            foreach (Type type in assemblies.SelectMany(assembly => assembly.GetTypes()))
            {
                foreach (RegisterAttribute att in type.GetCustomAttributes(typeof(RegisterAttribute), false))
                {
                    builder.RegisterType(type).Keyed(att.Key, att.Type);
                }
            }
            builder.Register(context => Container).As<IContainer>().ExternallyOwned();
            Container = builder.Build();
            return Container;
        }
    }

    public class SRDevicePartManager
    {
        private readonly List<object> parts = new List<object>();

        public void AddDevicePart<T>(T part)
        {
            parts.Add(part);
        }

        public T GetDevicePartByType<T>()
        {
            return parts.OfType<T>().FirstOrDefault();
        }

        public List<T> GetDevicePartsByType<T>()
        {
            return parts.OfType<T>().ToList();
        }
    }

    public static class SRVLInputManager
    {
        private static string activeKey;

        private static SRDevicePartManager activePartManager;

        /// <summary>
        /// Resolves the device under the key, gives it a new part manager that becomes the active
        /// one, then runs InitDefault and Init.
        /// </summary>
        public static ISRDeviceInputBase CreateDevice(string key)
        {
            ISRDeviceInputBase device = DependencyInjection.Container.ResolveKeyed<ISRDeviceInputBase>(key);
            activeKey = key;
            activePartManager = new SRDevicePartManager();
            device.InitDefault();
            device.Init();
            return device;
        }

        public static SRDevicePartManager GetActiveDevicePartManager()
        {
            return activePartManager;
        }

        public static void RemoveDevice(string key)
        {
            if (key == activeKey)
            {
                activeKey = null;
                activePartManager = null;
            }
        }

        public static string GetcurrentAssetLoaderKey()
        {
            return "SRDefaultAssetLoader";
        }
    }

    public abstract class SRDeviceInputBase : ISRDeviceInputBase
    {
        public abstract string VRSdkName { get; }

        public abstract ISRDeviceMainInput deviceMainInput { get; }

        public abstract bool unityKeyCodeSurpport { set; }

        public virtual void Init()
        {
        }

        public virtual void InitDefault()
        {
        }

        public virtual void Update()
        {
        }

        public abstract int GetControllerIndex(Transform target);

        public abstract void CreateGamePad(Action<int> OnPreCreateGamePadFinish, Action<int> OnAfterCreateGamePadFinish);

        public ISRDeviceGamePad GetGamePad(int id)
        {
            return SRVLInputManager.GetActiveDevicePartManager()?.GetDevicePartsByType<ISRDeviceGamePad>().Find(pad => pad.ID == id);
        }
    }

    /// <summary>
    /// The PC key behind each device key: SR_Btn_n is Unity's joystick button n-1.
    /// </summary>
    public class SRVLKeyName
    {
        private readonly Dictionary<VLKeyCode, KeyCode> pcKeyCodes = new Dictionary<VLKeyCode, KeyCode>();

        public static SRVLKeyName Instance { get; } = new SRVLKeyName();

        public void AddPCKeyCode(IEnumerable<VLKeyCode> keyCodes)
        {
            foreach (VLKeyCode key in keyCodes)
            {
                pcKeyCodes[key] = KeyCode.JoystickButton0 + (key - VLKeyCode.SR_Btn_1);
            }
        }

        public KeyCode GetKeyCode(VLKeyCode key)
        {
            KeyCode keyCode;
            return pcKeyCodes.TryGetValue(key, out keyCode) ? keyCode : KeyCode.None;
        }

        /// <summary>
        /// The Unity key of that name, case ignored, or None.
        /// </summary>
        public KeyCode GetKeyCode(string keyName)
        {
            KeyCode keyCode;
            return Enum.TryParse(keyName, true, out keyCode) && Enum.IsDefined(typeof(KeyCode), keyCode) ? keyCode : KeyCode.None;
        }
    }

    public static class SRRaycasterFactory
    {
        /// <summary>
        /// A raycaster on the object; onRemoved runs when it or its object is destroyed.
        /// </summary>
        public static ISRRaycaster createRay(SRRaycastMode mode, GameObject gameObject, Action onRemoved)
        {
            SRRaycaster ray = gameObject.AddComponent<SRRaycaster>();
            ray.onRemoved = onRemoved;
            return ray;
        }
    }

    public class SRRaycaster : MonoBehaviour, ISRRaycaster
    {
        public Action onRemoved;

        public List<SRRaycastMethodMode> raycastMethodContainer { get; } = new List<SRRaycastMethodMode>();

        /// <summary>
        /// Starts casting from this object.
        /// </summary>
        public void Init()
        {
            enabled = true;
        }

        protected override void OnDestroy()
        {
            onRemoved?.Invoke();
        }
    }
}
