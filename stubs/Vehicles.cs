// Stand-in for the Standard Assets' AutoCam and the vehicle package's scene controller (not rebuilt).
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class AutoCam : MonoBehaviour
    {
        public Transform Target;
    }
}

public class MSSceneControllerFree : MonoBehaviour { }
