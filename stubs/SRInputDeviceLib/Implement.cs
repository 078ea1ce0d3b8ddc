// Stand-in for the host application's input framework (SRInputDeviceLib), not the framework: the
// asset bundle store, the host's own asset loader and its camera rig, a blank placeholder (empty
// objects, no meshes) in the hierarchy the plug-in walks.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SRInputDeviceLib.Implement
{
    public class SRAssetBoundleLoader
    {
        public static SRAssetBoundleLoader Instance { get; } = new SRAssetBoundleLoader();

        /// <summary>
        /// The assets held by path; the host's camera rig is there from the start.
        /// </summary>
        public Dictionary<string, UnityEngine.Object> Assets { get; } = new Dictionary<string, UnityEngine.Object>
        {
            { Path.Combine(SRDefaultAssetLoader.CameraPath, SRDefaultAssetLoader.CameraName), SRDefaultAssetLoader.CreateCameraRig() }
        };

        public void LoadAssetBundle<T>(string path, Action<T> callback) where T : UnityEngine.Object
        {
            UnityEngine.Object asset;
            Assets.TryGetValue(path, out asset);
            callback(asset as T);
        }
    }

    public static class SRHelper
    {
        public static void Reset(GameObject gameObject)
        {
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
        }
    }

    [Register(typeof(ISRInputAssetLoader), "SRDefaultAssetLoader")]
    public class SRDefaultAssetLoader : ISRInputAssetLoader
    {
        public const string CameraPath = "Cameras";

        public const string CameraName = "SRCameraRig";

        public string CameraAssetPath { get { return CameraPath; } }

        public string CameraAssetName { get { return CameraName; } }

        public void LoadCursorResource(Action<GameObject> callback)
        {
            callback(new GameObject("Cursor"));
        }

        /// <summary>
        /// Rig / Rotater / Slider / Camera / Wand / LeftWand|RightWand / Wand / WandModel.
        /// </summary>
        public static GameObject CreateCameraRig()
        {
            GameObject rig = new GameObject(CameraName);
            GameObject camera = AddChild(AddChild(AddChild(rig, "Rotater"), "Slider"), "Camera");
            camera.AddComponent<Camera>();
            GameObject wand = AddChild(camera, "Wand");
            AddChild(AddChild(AddChild(wand, "LeftWand"), "Wand"), "WandModel");
            AddChild(AddChild(AddChild(wand, "RightWand"), "Wand"), "WandModel");
            return rig;
        }

        private static GameObject AddChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
