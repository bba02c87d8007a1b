// Stand-in for the Umeng game analytics SDK (namespace Umeng): GA.
// It sends nothing anywhere; every call only logs what it was given.
using UnityEngine;

namespace Umeng
{
    public class GA : Analytics
    {
        public static void StartLevel(string _level)
        {
            Debug.Log("[Umeng] GA.StartLevel " + _level);
        }
    }
}
