/*
 * Sets this object's Renderer sortingOrder from SortLayer once at Start, in edit mode too; without
 * a Renderer nothing changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RendererSortingLayer : MonoBehaviour
{
    public int SortLayer;

    #region Unity Methods

    void Start()
    {
        Renderer rend = gameObject.GetComponent<Renderer>();
        if (rend != null)
        {
            rend.sortingOrder = SortLayer;
        }
    }
    
    #endregion
}
