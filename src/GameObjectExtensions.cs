using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Puts the object's rigidbody at rest.
    /// </summary>
    public static void ResetRigidBodyState(this GameObject gameObject)
    {
        Rigidbody rb = gameObject.GetComponent<Rigidbody>();
        if (null != rb)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Plays every particle system on the object and its children from the start.
    /// </summary>
    public static void RestartParticleSystems(this GameObject gameObject)
    {
        foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Clear();
            ps.Play();
        }
    }
}
