/*
 * Sends a question through the ITalker built in Start and shows the reply in an optional text
 * field; Ask does nothing until Start has run.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Newtonsoft.Json;

public class AITalker : MonoBehaviour
{
  private ITalker talker;
  [SerializeField] private TMP_Text output;

  void Start()
  {
    talker = new GPT3Talker("YOUR_OPENAI_API_KEY","text-davinci-003");
  }

  private void onResponse(string response)
  {
    if(output) output.text = response;
  }

  public void Ask(string text)
  {
    if(talker != null) talker.Ask(text, onResponse);
  }
}
