/*
 * Activates the one child matching the given transform and deactivates every other direct child.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentSwitcher : MonoBehaviour
{
    public void Show(Transform t)
    {
        foreach (Transform item in transform)
        {
            if(item == t)
            {
                item.gameObject.SetActive(true);
            } else
            {
                item.gameObject.SetActive(false);
            }
        }
    }

}
