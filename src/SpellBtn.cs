/*
 * Button for one spell in the hero display, tracking how many uses remain. On click, if the stage
 * allows casting and uses remain, it spends a use through Game and updates its count. It then has
 * the parent HeroDisplay disable spells and casts on the stage. EnableSpell greys the icon when
 * disabled.
 */
using UnityEngine;

public class SpellBtn : MonoBehaviour
{
    public exSpriteFont usage;
    public exSprite icon;

    private HeroDisplay parent;
    private SpellInfo spellInfo;
    private int curUsage;
    private bool casting = false;
    private bool coolingDown = false;
    
    public int GetCurUsage(){ return curUsage; }

    public void Init( SpellInfo _info, int _usage, HeroDisplay _parent)
    {
        // With null info the texts and icon are left as they are, but the fields are still stored.
        if (_info != null)
        {
         

            usage.text = _usage.ToString();
            usage.enabled = true;

            icon.textureInfo = _info.spellIcon;
        }

        spellInfo = _info;
        curUsage = _usage;
        parent = _parent;
        EnableSpell( true );

    }

    private void OnClick(exUIEvent _event)
    {

        if (!GameStage.inst.canCastSpell || curUsage <= 0) { return; }

        // The local count only goes down when Game accepts the spend, which is keyed by the
        // integer value of the spell type.
        if (Game.SpendSpellUsage((int)spellInfo.type))
        {

            curUsage--;
            usage.text = curUsage.ToString();

            // Disable others
            parent.DisableSpells();

            // Cast this
            GameStage.inst.CastSpell(spellInfo);

        }
    }

    public void EnableSpell( bool _enable)
    {
        // Asking to enable with no uses left still greys the icon to half brightness.
        if (_enable  && curUsage > 0)
        { icon.color = new Color(1, 1, 1, 1); }
        else
        { icon.color = new Color(0.5f, 0.5f, 0.5f, 1f); }
    }
    

}
