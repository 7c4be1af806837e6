using UnityEngine;

/// <summary>
/// Picks the time of day for this load in Awake, before PlatformGenerator.Start reads it: 3 and 4
/// are the afternoon, 5 the night.
/// </summary>
public class BackgroundGenerator : MonoBehaviour {

    [HideInInspector] public int timeDayPublic;

    void Awake()
    {
        timeDayPublic = Random.Range(0, 6);
    }
}
