/*
 * Persistent music player that keeps playing across scene loads. It switches between the gameplay
 * and menu loops by fading out over one second, swapping the clip, then fading to half volume.
 */
using UnityEngine;
using DG.Tweening;

public class AudioManager : MonoBehaviour
{
    public AudioClip backgroundloop;
    public AudioClip menuloop;
    public AudioSource audioSource;

    private void Awake()
    {
        // Only the instance that FindObjectOfType returns survives; duplicates brought in by a
        // reloaded scene destroy themselves.
        if (FindObjectOfType<AudioManager>() == this)
        {
            DontDestroyOnLoad(transform.gameObject);
        } else
        {
            Destroy(gameObject);
        }
    }

    public void playBackground()
    {
        audioSource.DOFade(0, 1).OnComplete(() =>
        {
            audioSource.clip = backgroundloop;
            audioSource.DOFade(0.5f, 1);
            audioSource.Play();
        });
    }

    public void playMenu()
    {
        audioSource.DOFade(0, 1).OnComplete(() =>
        {
            audioSource.clip = menuloop;
            audioSource.DOFade(0.5f, 1);
            audioSource.Play();
        });
    }
}
