/*
 * Holds an inspector-set sprite array; RuinedBuildings reads one per snow level and indexes it by
 * type - 1.
 */
using UnityEngine;

public class SpriteList : MonoBehaviour {
	public Sprite[] sprites;
}
