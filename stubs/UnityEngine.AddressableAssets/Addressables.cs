// Stand-in for Unity Addressables (UnityEngine.AddressableAssets): loads answer blank objects of the asked type; scenes load through the stand-in SceneManager.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static string KeyName(object key) => (key is AssetReference r ? r.RuntimeKey : key)?.ToString() ?? "";

        static AsyncOperationHandle<T> Done<T>(T value)
        {
            var op = new AsyncOp<T>();
            op.Complete(value, true);
            return new AsyncOperationHandle<T>(op);
        }

        /// <summary>
        /// Completes at once with a blank object named by the key, unlike Addressables, which loads
        /// the asset from its catalog and finishes on a later frame.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) => Done((TObject)(object)Resources.Blank(typeof(TObject), KeyName(key)));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            var go = new GameObject(KeyName(key)) { blank = true };
            if (parent != null) go.transform.SetParent(parent, instantiateInWorldSpace);
            return Done(go);
        }

        static AsyncOperationHandle<SceneInstance> Wrap(AsyncOperation ao, Func<SceneInstance> result)
        {
            var op = new AsyncOp<SceneInstance>();
            if (ao == null) op.Complete(default, false);
            else ao.completed += _ => op.Complete(result(), true);
            return new AsyncOperationHandle<SceneInstance>(op);
        }

        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            string name = KeyName(key);
            var ao = SceneManager.LoadSceneAsync(name, loadMode);
            if (ao != null) { ao.allowSceneActivation = activateOnLoad; ao.priority = priority; }
            var instance = new SceneInstance { Scene = SceneManager.GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(name)), operation = ao };
            return Wrap(ao, () => instance);
        }

        /// <summary>
        /// autoReleaseHandle is ignored here, while Addressables releases the handle after the
        /// unload when it is true.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
            => Wrap(SceneManager.UnloadSceneAsync(scene.Scene), () => scene);

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { if (handle.op != null) handle.op.released = true; }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public virtual object RuntimeKey => m_AssetGUID;
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        protected AssetReferenceT() { }
        public AssetReferenceT(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        AssetReferenceGameObject() { }
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }
}
