/*
 * Object names without the "(Clone)" suffix that Instantiate adds; digits are kept.
 */
using UnityEngine;

public static class NameExtensions
{
    public static string GetCleanName(this GameObject gameObject)
    {
        return gameObject.name.GetCleanName();
    }

    public static string GetCleanName(this string name)
    {
        return name.Replace("(Clone)", "").Trim();
    }
}
