/*
 * Fades a CanvasGroup's alpha in a coroutine over fadeTime seconds of scaled time, activating its
 * object first and deactivating it after a fade to 0, then calls onDone. SwichPanel calls onStart
 * at once, fades from out, and only when that ends fades to in.
 */
using System;
using System.Collections;
using UnityEngine;

public class FaderControl : MonoBehaviour
{
    public float fadeTime = 0.5f;

    public void FadeInPanel(CanvasGroup group, Action onDone)
    {
        StartCoroutine(FadeRoutine(group, 0f, 1f, onDone));
    }

    public void FadeOutPanel(CanvasGroup group, Action onDone)
    {
        StartCoroutine(FadeRoutine(group, 1f, 0f, onDone));
    }

    public void SwichPanel(CanvasGroup from, CanvasGroup to, Action onStart, Action onDone)
    {
        if (onStart != null)
        {
            onStart();
        }
        FadeOutPanel(from, () => FadeInPanel(to, onDone));
    }

    IEnumerator FadeRoutine(CanvasGroup group, float from, float to, Action onDone)
    {
        group.gameObject.SetActive(true);
        float t = 0f;
        // With fadeTime 0 the loop is skipped and the end alpha is set within the starting call.
        while (t < fadeTime)
        {
            group.alpha = Mathf.Lerp(from, to, t / fadeTime);
            t += Time.deltaTime;
            yield return null;
        }
        group.alpha = to;
        if (to == 0f)
        {
            group.gameObject.SetActive(false);
        }
        if (onDone != null)
        {
            onDone();
        }
    }
}
