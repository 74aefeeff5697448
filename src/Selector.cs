/*
 * Holds the drag markers and the line MainScript draws between them.
 */
using UnityEngine;

public class Selector : MonoBehaviour
{
    public GameObject StartSelector;
    public GameObject EndSelector;

    public LineRenderer lineRenderer;
}
