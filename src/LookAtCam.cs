using UnityEngine;

/// <summary>
/// Turns this object to face the camera about the vertical axis only.
/// </summary>
public class LookAtCam : MonoBehaviour
{
    Transform target;
    // Start is called before the first frame update
    void Start()
    {
        target = Camera.main.transform;
    }


    // Update is called once per frame
    void Update()
    {
        transform.LookAt(target);
        // Flips 180 degrees and drops pitch and roll so front-facing text reads upright instead of
        // mirrored.
        transform.rotation = Quaternion.Euler(new Vector3(0, transform.rotation.eulerAngles.y +180, 0));
    }
}
