using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Puts the transform exactly on its parent: local position zero, rotation identity, scale one.
    /// </summary>
    public static void ResetLocal(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
