using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An interface that defines anything that can respond to text
/// </summary>
public interface ITalker
{
    /// <summary>
    /// Ask a question and get the answer back through the onResponse
    /// </summary>
    public void Ask(string text, UnityAction<string> onResponse);
    /// <returns>Whether or not this ITalker is waiting for a response
    /// to a previous Ask call</returns>
    public bool isRunning();
}
