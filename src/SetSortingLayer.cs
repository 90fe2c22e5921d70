/*
 * Copies a sorting layer name and order onto this object's Renderer at start, and onto the
 * renderer reached through a ParticleSystem on the same object, so it draws in the chosen 2D
 * layer.
 */
using UnityEngine;

public class SetSortingLayer : UnityEngine.MonoBehaviour {

    #region instance vars
    public string sortingLayerName;
    public int orderInLayer;
    #endregion
    
    #region unity methods
    // Use this for initialization
    void Start () {
        GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        GetComponent<Renderer>().sortingOrder = orderInLayer;
        
        ParticleSystem psys = GetComponent<ParticleSystem>();
        if (psys != null) {
            psys.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
            psys.GetComponent<Renderer>().sortingOrder = orderInLayer;
        }
    }
	#endregion
}
