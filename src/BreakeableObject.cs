using UnityEngine;

/// <summary>
/// An obstacle the aliens smash (tagged BreakableObject): once detonated its colliders let the
/// alien through, its renderers disappear and its particle systems burst.
/// </summary>
public class BreakeableObject : MonoBehaviour
{
    private bool broken;

    public void Detonate()
    {
        // Several hits in a row break it only once.
        if (broken)
            return;
        broken = true;

        foreach (Collider coll in GetComponentsInChildren<Collider>())
        {
            coll.enabled = false;
        }
        // Renderers of the particle systems stay on, or the burst would not be seen.
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            if (rend.GetComponent<ParticleSystem>() == null)
                rend.enabled = false;
        }
        // Inactive debris particles count too: they are switched on to play.
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
        {
            particles.gameObject.SetActive(true);
            particles.Play();
        }
    }
}
