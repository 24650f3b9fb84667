/*
 * The constructor builds a root named from the id padded to three digits. It adds two child
 * models, each with an Animator and PlayerCharaEmote, and starts with hito shown. Activate
 * switches which child is active. ChangeLayer walks the whole tree. Dispose destroys the root with
 * its children and nulls both model references, which CharacterLoader checks before reuse.
 */
using System;
using ChaseGame;
using UnityEngine;
using Object = UnityEngine.Object;

// One character's pair of 3D models (hito and oni) under a common root; only the model of the
// current role is active.
public class CharacterModels : IDisposable
{
    private readonly GameObject m_root;
    private bool m_hitoRendererEnabled = true;
    private bool m_oniRendererEnabled = true;

    public GameObject HitoModel { get; private set; }
    public GameObject OniModel { get; private set; }

    public CharacterModels(int charaId)
    {
        // E.g. id 12 names the root chara_012.
        m_root = new GameObject($"chara_{charaId:D3}");
        HitoModel = CreateModel($"chara_{charaId:D3}_hito");
        OniModel = CreateModel($"chara_{charaId:D3}_oni");
        Activate(GameConstants.Role.Hito, false);
    }

    private GameObject CreateModel(string name)
    {
        var model = new GameObject(name);
        // false keeps the child's local position, rotation and scale as set.
        model.transform.SetParent(m_root.transform, false);
        model.AddComponent<Animator>();
        model.AddComponent<PlayerCharaEmote>();
        return model;
    }

    public void Activate(GameConstants.Role role, bool playEffect)
    {
        HitoModel.SetActive(role == GameConstants.Role.Hito);
        OniModel.SetActive(role == GameConstants.Role.Oni);
    }

    public void ChangeLayer(string layerName)
    {
        // An unknown name gives -1.
        int layer = LayerMask.NameToLayer(layerName);
        SetLayer(m_root.transform, layer);
    }

    private static void SetLayer(Transform t, int layer)
    {
        t.gameObject.layer = layer;
        foreach (Transform child in t)
        {
            SetLayer(child, layer);
        }
    }

    // Blank models carry no renderers; the flags keep what was asked.
    public void SetHitoRendererEnabled(bool enabled) => m_hitoRendererEnabled = enabled;
    public void SetOniRendererEnabled(bool enabled) => m_oniRendererEnabled = enabled;

    public void Dispose()
    {
        // Unity's null check skips a root that is already destroyed; Destroy takes effect at the
        // end of the frame.
        if (m_root != null)
        {
            Object.Destroy(m_root);
        }
        // Null models mark the set as disposed.
        HitoModel = null;
        OniModel = null;
    }
}
