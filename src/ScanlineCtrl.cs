/*
 * Moves a scan-line sprite and particle effect up the screen in proportion to a 0–1 ratio and
 * switches them on or off. The sleep flag makes repeated play or finish calls do nothing, and the
 * colour switches between normal and freeze.
 */
using UnityEngine;
using System;

public class ScanlineCtrl : MonoBehaviour {
    public Action onFinish;
    public ParticleSystem particle;
    public exSprite sprite;
    public Color colorNormal;
    public Color colorFreeze;

    /// <summary>
    /// Total travel in world units: ratio 0 places the line at y -480 and ratio 1 places it at y
    /// 264.
    /// </summary>
    float moveUpDistance = 320f + 424f;
    bool sleep = true;

    public void Init() {
        sleep = true;
        sprite.enabled = false;
        particle.loop = false;
        particle.Stop();
    }

    public void SetRatio(float _ratio) {
        float yOffset = -480f + moveUpDistance * _ratio;
        transform.position = new Vector3(0f, yOffset, transform.position.z);
    }

    public void PlayScanline() {
        if (sleep) {
            sleep = false;
            sprite.enabled = true;
            particle.loop = true;
            particle.Play();
        }
    }

    public void FinishScanline() {
        if (!sleep) {
            sleep = true;
            sprite.enabled = false;
            particle.loop = false;
            particle.Stop();
        }
    }

    public void UpdateScanlineColor(bool _freeze) {
        if (_freeze) {
            sprite.color = colorFreeze;
        } else {
            sprite.color = colorNormal;
        }
    }
}
