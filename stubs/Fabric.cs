// Stand-in for the Fabric SDK (namespace Fabric.Runtime): Initialize is written to the log.
using UnityEngine;

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize() => Debug.Log("Fabric: Initialize");
    }
}
