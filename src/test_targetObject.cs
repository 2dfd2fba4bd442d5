/*
 * Caches its own transform on Awake, then on Start tweens it to a fixed world position over 2 s
 * after a 0.5 s delay.
 */
using DG.Tweening;
using UnityEngine;

public class test_targetObject : MonoBehaviour
{
    private Transform tr;

    private void Awake()
    {
        tr = transform;
    }

    private void Start()
    {
        tr.DOMove(new Vector3(0.4f, 1f, 0.3f), 2f).SetEase(Ease.InExpo).SetDelay(0.5f);
    }

    private void Update()
    {
    }
}
