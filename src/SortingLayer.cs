using UnityEngine;

/// <summary>
/// Puts the renderers on its object and under it into the named sorting layer, on Awake and
/// whenever the name changes.
/// </summary>
public class SortingLayer : MonoBehaviour
{
    [SerializeField]
    private string m_sortingLayerName = "Default";

    public string sortingLayerName
    {
        get { return m_sortingLayerName; }
        set
        {
            m_sortingLayerName = value;
            Apply();
        }
    }

    void Awake()
    {
        Apply();
    }

    private void Apply()
    {
        foreach (var meshRenderer in GetComponentsInChildren<Renderer>(true))
            meshRenderer.sortingLayerName = m_sortingLayerName;
    }
}
