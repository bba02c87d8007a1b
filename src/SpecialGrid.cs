/*
 * Shows a cell's special-attribute sprite, visible only while the component is enabled; Init adds
 * it to an exLayer, and SetAttr loads the attribute's texture from the stage asset manager.
 */
using UnityEngine;

public class SpecialGrid : MonoBehaviour
{
    private exSprite sprite;

    protected void Awake()
    {
        sprite = GetComponent<exSprite>();
    }

    protected void OnEnable()
    {
        sprite.enabled = true;
    }

    protected void OnDisable()
    {
        sprite.enabled = false;
    }

    public void Init(exLayer _layer)
    {
        _layer.Add(gameObject);
    }

    public void SetAttr(GridAttr _attr)
    {
        GameStageAssetMng assetMng = GameStage.inst.assetMng;
        sprite.textureInfo = assetMng.GetSpecialGridTexture(_attr);
    }
}
