using UnityEngine;

/// <summary>
/// Keeps the start indicator's arrow at origin, bobbing gently up and down about it.
/// </summary>
public class StartIndicatorLogic : MonoBehaviour
{
    public Transform arrow;
    public Vector3 origin;

    private void Start()
    {
        origin = arrow.position;
    }

    private void Update()
    {
        arrow.position = origin + new Vector3(0, Mathf.Sin(Time.time * 4) * 0.01f, 0);
    }
}
