/*
 * Shows a short message that fades in, stays and fades out by animating the alpha of the
 * TextMeshPro text on the same GameObject, keeping its original colour. ShowToast can be called
 * again at any time, because it cancels the running animation and starts over.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ToastMessage : MonoBehaviour
{ 
    [SerializeField] TextMeshProUGUI messageText;
    [SerializeField] float displayTime = 2f; 
    [SerializeField] float fadeInTime = 0.5f; 
    [SerializeField] float fadeOutTime = 0.5f; 

    private TextMeshProUGUI textMesh; 
    private Color originalColor;
    
    private void Awake()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
        // The colour from the Inspector is the target of the fade-in and supplies the RGB
        // throughout.
        originalColor = textMesh.color;
    }

    public void ShowToast(string message)
    {
        StopAllCoroutines();
        // to avoid first frame flash
        textMesh.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);

        messageText.text = message;
        StartCoroutine(FadeIn(fadeInTime));
        // Both start together, so displayTime counts from the start of the fade-in. With the
        // defaults, the text is opaque from 0.5 s, starts fading at 2 s and is gone by 2.5 s.
        StartCoroutine(ShowToastForDuration(displayTime));
    }

    private IEnumerator FadeIn(float time)
    {
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            float alpha = Mathf.Lerp(0f, originalColor.a, elapsedTime / time);
            textMesh.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The loop's last Lerp stops short of the end value, so the final colour is set exactly
        // here.
        textMesh.color = originalColor;
    }

    private IEnumerator ShowToastForDuration(float duration)
    {
        yield return new WaitForSeconds(duration);
        StartCoroutine(FadeOut(fadeOutTime)); 
    }

    private IEnumerator FadeOut(float time)
    {
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            float alpha = Mathf.Lerp(originalColor.a, 0f, elapsedTime / time);
            textMesh.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        textMesh.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);
    }
    
}
