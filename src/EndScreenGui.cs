using UnityEngine;

/// <summary>
/// Sits beside the end screen's Animator.
/// </summary>
public class EndScreenGui : MonoBehaviour
{
}
