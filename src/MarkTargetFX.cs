/*
 * Shows a marker animation that follows a Transform: Mark stores the target, plays "markTarget"
 * and snaps to it, and LateUpdate keeps copying the target's position each frame. UnMark plays
 * "unmarkTarget", and OnFinish hands the instance back to GameStagePoolMng.inst.
 */
using UnityEngine;

public class MarkTargetFX : MonoBehaviour
{
    private exSprite sprite;
    private exSpriteAnimation spAnim;

    private Transform target;

    void Awake()
    {
        sprite = GetComponent<exSprite>();
        spAnim = GetComponent<exSpriteAnimation>();
    }

    public void Init(exLayer _layer)
    {
        _layer.Add(this.gameObject);
    }

    void OnEnable()
    {
        sprite.enabled = true;
    }

    void OnDisable()
    {
        // Clearing the target stops LateUpdate from following an old object after the instance is
        // reused from the pool.
        target = null;
        sprite.enabled = false;
        spAnim.Stop();
    }

    void OnFinish()
    {
        GameStagePoolMng.inst.Despawn(this);
    }

    public void Mark(Transform _target)
    {
        target = _target;
        spAnim.Play("markTarget");
        transform.position = target.position;
    }

    public void UnMark()
    {
        spAnim.Play("unmarkTarget");
    }

    public void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
