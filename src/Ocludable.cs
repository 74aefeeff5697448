/*
 * Sets every child material's render queue to 3002, after Transparent.
 */
using UnityEngine;

public class Ocludable : MonoBehaviour
{
    private void Start()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (var item in rs)
	    {
		    item.material.renderQueue = 3002;
	    }
    }
}
