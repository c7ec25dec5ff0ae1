/*
 * Stores one inspector-set float, Distance, on the object it is attached to.
 */
using UnityEngine;

public class BackgroundBehaviour : MonoBehaviour
{
	public float Distance;
}
