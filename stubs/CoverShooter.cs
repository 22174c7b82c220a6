// Stand-in for the CoverShooter package (not rebuilt): the camera's target, a character that lives until it dies, its health.
using UnityEngine;

namespace CoverShooter
{
    public class ThirdPersonCamera : MonoBehaviour
    {
        public CharacterMotor Target;
        public bool isKillCam;
    }

    public class CharacterMotor : MonoBehaviour
    {
        /// <summary>The local player's own character.</summary>
        public static Transform myPlayerT;
        public bool IsAlive = true;
        public PhotonView photonView => GetComponent<PhotonView>();

        void Awake()
        {
            if (IngameManager.instance) IngameManager.instance.CharacterMotors.Add(this);
            if (tag == "Player" && photonView.isMine) myPlayerT = transform;
        }
    }

    public class CharacterHealth : MonoBehaviour
    {
        public int killerID = -1;

        /// <summary>The local player's character shows the storm image while it stands in the storm.</summary>
        void Update()
        {
            if (IngameManager.isBattleRoyale && CharacterMotor.myPlayerT == transform)
                IngameManager.StormImageState(IngameManager.isOnStorm(transform.position));
        }

        /// <summary>The character is killed by the player with that ID, and told so, as the package reports a death.</summary>
        public void Die(int killer)
        {
            killerID = killer;
            GetComponent<CharacterMotor>().IsAlive = false;
            gameObject.SendMessage("OnDead");
        }
    }
}
