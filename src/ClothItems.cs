/*
 * An empty ScriptableObject type, whose assets have no fields of their own.
 */
using UnityEngine;

public class ClothItems : ScriptableObject
{
}
