using UnityEngine;

/// <summary>
/// Holds the weather and effect objects of the map; each is switched by its own SetActive.
/// </summary>
public class VideoEffectManager : DLSingleton<VideoEffectManager>
{
    public GameObject wind;
    public GameObject leaves;
    public GameObject snow;
    public GameObject rain;
    public GameObject fog;
    public GameObject motes;
    public GameObject portal;
    public GameObject lightning;
    public GameObject flamethrower;

    /// <summary>
    /// Turns every weather and effect object off.
    /// </summary>
    public void StopAllEffects()
    {
        GameObject[] effects = { wind, leaves, snow, rain, fog, motes, portal, lightning, flamethrower };
        foreach (GameObject effect in effects)
        {
            if (null != effect)
                effect.SetActive(false);
        }
    }
}
