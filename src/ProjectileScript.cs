using UnityEngine;

/// <summary>
/// A skill's projectile: once it hits, its particles stop, so its FXController reports the effect
/// done.
/// </summary>
public class ProjectileScript : MonoBehaviour
{
    public CardController target;
    public bool hasCollided;
    public bool isArea;

    private void OnEnable()
    {
        hasCollided = false;
    }

    public void Collision()
    {
        hasCollided = true;
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
            particles.Stop();
    }
}
