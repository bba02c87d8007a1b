/*
 * Announcement banner for a cast spell. Init parks it off-world. Play fills in the icon, name and
 * level and runs the "spellAnnounce" clip; Hide runs "hideSpellAnnounce" and parks it again. Both
 * coroutines yield for their clip's length.
 */
using UnityEngine;
using System.Collections;

public class SpellAnnouncer : MonoBehaviour {

    public exSprite spellIcon;
    public exSpriteFont spellName;
    public exSpriteFont spellLv;

    public void Init()
    {
        transform.position = GameStagePoolMng.outOfWorld;

    }

    public IEnumerator Play( SpellInfo _info )
    {
        spellIcon.textureInfo = _info.spellIcon;
        spellName.text = _info.spellName;
        // Levels are zero-based, so spellLevel 2 shows "Lv.3".
        spellLv.text = "Lv." + (_info.spellLevel + 1).ToString();

        transform.position = Vector3.zero;
        animation.Play("spellAnnounce");

        yield return new WaitForSeconds(animation["spellAnnounce"].length);
    }

    public IEnumerator Hide()
    {
        animation.Play("hideSpellAnnounce");
        yield return new WaitForSeconds(animation["hideSpellAnnounce"].length);
        transform.position = GameStagePoolMng.outOfWorld;
    }

}
