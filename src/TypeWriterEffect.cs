/*
 * Reveals a message one character at a time: MakeMessage stores the text and starts a coroutine
 * that raises maxVisibleCharacters by one every delay seconds, so 20 characters at 0.1 take about
 * two seconds. It reads the TextMeshProUGUI on its own object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TypeWriterEffect : MonoBehaviour
{
    public float delay = 0.1f; // Time delay between each character

    private string fullText; // The full message text

    private IEnumerator ShowText()
    {
        TextMeshProUGUI textComponent = GetComponent<TextMeshProUGUI>();

        for (int i = 0; i <= fullText.Length + 1; i++)
        {
            textComponent.maxVisibleCharacters = i;

            yield return new WaitForSeconds(delay);
        }
    }

    public void MakeMessage(string text)
    {
        fullText = text;
        StartCoroutine(ShowText());
    }
}
