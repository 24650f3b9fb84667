/*
 * Runs scenes as a stack: a parent loads a child scene additively, attaches that scene's
 * SceneStackBase with an argument and callbacks, and tracks it. When the child exits, it calls
 * onExit with its userData and is unloaded by a coroutine on its parent. Once the unload is done,
 * it leaves the parent's list and calls onUnloaded once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneStackBase : MonoBehaviour
{
    public class UserData
    {
        public object sceneArg;
        public object sceneReturn;
    }

    public UserData userData = new UserData();
    protected SceneStackBase parentScene;

    readonly List<SceneStackBase> m_ChildScenes = new List<SceneStackBase>();
    Action<UserData> m_OnExit;
    Action m_OnUnloaded;
    bool m_Exiting;
    bool m_Unloaded;

    public int childSceneCount => m_ChildScenes.Count;

    public SceneStackBase GetChildScene(int index) => m_ChildScenes[index];

    public IEnumerator co_scene_stack(string name, object arg = null, Action<UserData> onExit = null, Action onUnloaded = null)
    {
        var op = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        // The child is attached in the load's completed callback, before the coroutine resumes, so
        // it is tracked as soon as the scene is ready.
        op.completed += _ => Attach(SceneManager.GetSceneByName(name), arg, onExit, onUnloaded);
        yield return op;
    }

    void Attach(Scene scene, object arg, Action<UserData> onExit, Action onUnloaded)
    {
        if (!scene.IsValid())
        {
            return;
        }
        // The first root object carrying a SceneStackBase becomes the child; a scene without one
        // is loaded but never tracked.
        SceneStackBase child = null;
        foreach (var go in scene.GetRootGameObjects())
        {
            child = go.GetComponent<SceneStackBase>();
            if (child != null)
            {
                break;
            }
        }
        if (child == null)
        {
            return;
        }
        // Each child starts with fresh userData holding the argument, and sets sceneReturn there
        // for onExit to read.
        child.userData = new UserData { sceneArg = arg };
        child.parentScene = this;
        child.m_OnExit = onExit;
        child.m_OnUnloaded = onUnloaded;
        m_ChildScenes.Add(child);
    }

    protected void AddSubScene(string name)
    {
        StartCoroutine(co_scene_stack(name));
    }

    public void Exit()
    {
        if (m_Exiting)
        {
            return;
        }
        m_Exiting = true;
        m_OnExit?.Invoke(userData);
        // The unload runs on the parent because this object is destroyed with its scene, which
        // would stop its own coroutine.
        var host = parentScene != null ? parentScene : this;
        host.StartCoroutine(CoUnload(gameObject.scene));
    }

    public IEnumerator CoExit()
    {
        Exit();
        // Waits until Unloaded has run, whether it was called by the unload coroutine or by
        // OnDestroy.
        while (!m_Unloaded)
        {
            yield return null;
        }
    }

    IEnumerator CoUnload(Scene scene)
    {
        if (scene.IsValid())
        {
            yield return SceneManager.UnloadSceneAsync(scene);
        }
        else
        {
            // Without a valid scene, only this object is destroyed; Unloaded then still runs.
            Destroy(gameObject);
        }
        Unloaded();
    }

    void Unloaded()
    {
        if (m_Unloaded)
        {
            return;
        }
        m_Unloaded = true;
        if (parentScene != null)
        {
            parentScene.m_ChildScenes.Remove(this);
        }
        // The callback is cleared before it is invoked, so it fires at most once.
        var onUnloaded = m_OnUnloaded;
        m_OnUnloaded = null;
        onUnloaded?.Invoke();
    }

    protected virtual void OnDestroy()
    {
        // A root scene or one destroyed without Exit has no parent coroutine to finish the work,
        // so destruction runs it; an exiting child waits for its parent.
        if (!m_Exiting || parentScene == null)
        {
            Unloaded();
        }
    }
}
