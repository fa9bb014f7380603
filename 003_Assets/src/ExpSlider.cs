/*
 * A Slider subclass that adds no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExpSlider : Slider
{
	public ExpSlider()
	{
	}
}
