/*
 * Holds one hero's art as a Unity asset: portrait, coin icon, victory and defeat poses, and face
 * animation clips.
 */
using UnityEngine;

public class HeroInfo : ScriptableObject
{
    public Hero type;
    public exTextureInfo portrait;
    public exTextureInfo coinIcon;

    public exTextureInfo victoryPose;
    public exTextureInfo defeatPose;

    public exSpriteAnimationClip[] faceAnim;
}
