/*
 * A component without members; the Lobby hands one to the canvas manager.
 */
using UnityEngine;

public class CurrentRoomCanvas : MonoBehaviour
{
}
