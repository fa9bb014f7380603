/*
 * Empty component: its Start does nothing.
 */
using UnityEngine;

public class FrogsAnimationUI : MonoBehaviour
{
	void Start()
	{

	}
}
