/*
 * Drives a sprite effect. Enabling the component turns the sprite and its animation on, and
 * disabling it hides the sprite and stops the animation. Finish disables the component, sets the
 * anchor back to bottom center and deactivates the object. Awake expects both components on the
 * same object.
 */
using UnityEngine;

public class exSimpleFX : MonoBehaviour
{
    exSprite sprite;
    exSpriteAnimation spanim;

    void Awake()
    {
        sprite = GetComponent<exSprite>();
        spanim = GetComponent<exSpriteAnimation>();
    }

    void OnEnable()
    {
        sprite.enabled = true;
        spanim.enabled = true;
    }

    void OnDisable()
    {
        sprite.enabled = false;
        spanim.Stop();
    }

    public void SetDepth(float _depth)
    {
        sprite.depth = _depth;
    }

    public void SetAnchor(Anchor _anchor)
    {
        sprite.anchor = _anchor;
    }

    public void Finish()
    {
        enabled = false;
        sprite.anchor = Anchor.BotCenter;
        gameObject.SetActive(false);
    }

    public void Play(string _animName)
    {
        spanim.Play(_animName);
    }
}
