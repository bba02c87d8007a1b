// Stand-in for the MIX ad network adapter (MIXAdapter): no ads are shown; calls only log.
using UnityEngine;

public class MIXAdapter
{
    public static void DismissMIX()
    {
        Debug.Log("[MIXAdapter] DismissMIX");
    }
}
