/*
 * A track piece: its box collider, and the end transform where the next piece continues.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
	public BoxCollider collider;
	public Transform end;
}
