/*
 * Fills {key} placeholders in a TMP_Text label. Each indexer set stores the value and re-renders
 * from the template captured at the first render, so a value can be changed many times.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TextPrerenderProcessor : MonoBehaviour
{
    readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();
    string m_Template;

    public bool isActive { get; private set; }

    public string this[string key]
    {
        get => m_Values.TryGetValue(key, out var value) ? value : null;
        set
        {
            m_Values[key] = value;
            Render();
        }
    }

    void Render()
    {
        var label = GetComponent<TMP_Text>();
        if (label == null)
        {
            return;
        }
        if (m_Template == null)
        {
            m_Template = label.text ?? "";
        }
        var text = m_Template;
        foreach (var pair in m_Values)
        {
            // Null values become empty text; for example, the template "Hi {name}" reads "Hi Ann",
            // then "Hi Bo" after a new set.
            text = text.Replace("{" + pair.Key + "}", pair.Value ?? "");
        }
        label.text = text;
    }

    public void Activate() => isActive = true;

    public void Deactivate() => isActive = false;
}
