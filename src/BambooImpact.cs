using UnityEngine;

/// <summary>
/// On each platform's bamboo: tells PandaMove when the falling bamboo's trigger meets the ground of
/// another platform, so that BambooFall can end.
/// </summary>
public class BambooImpact : MonoBehaviour {

    public LayerMask onlyGround;
    PandaMove pandaMove;

    void Awake()
    {
        pandaMove = GameObject.Find("Panda").GetComponent<PandaMove>();
    }

    void OnTriggerEnter(Collider col)
    {
        if (pandaMove.bambooFalling && ((1 << col.gameObject.layer) & onlyGround) != 0 && col.transform.root != transform.root)
            pandaMove.bambooImpactedOnGround = true;
    }
}
