/*
 * Spins the assigned UI image forever with DOTween, one full -360 degree turn about z each second,
 * at linear speed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DOTweenTest : MonoBehaviour
{
    public Image image;
    public SpriteRenderer spriteRenderer;

    private void Start()
    {
        image.transform.DORotate(new Vector3(0, 0, -360), 1, RotateMode.WorldAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
    }

}
