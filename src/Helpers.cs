using UnityEngine;

public static class Helpers
{
    /// <summary>
    /// An animation's time scaled by the launcher's multiplier.
    /// </summary>
    public static float GetConvertedTimeForAnimations(float time)
    {
        return time * AppLauncher.instance.TimeMultiplierForAnimations;
    }

    /// <summary>
    /// Whether a world point lies inside the collider's box, turned and scaled with its object.
    /// </summary>
    public static bool PointInOABB(Vector3 point, BoxCollider box)
    {
        Vector3 local = box.transform.InverseTransformPoint(point) - box.center;
        return Mathf.Abs(local.x) <= box.size.x / 2 && Mathf.Abs(local.y) <= box.size.y / 2 && Mathf.Abs(local.z) <= box.size.z / 2;
    }
}
