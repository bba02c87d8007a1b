/*
 * Describes a fixed board layout as a flat array of cells, each holding item, armor, blocker, grid
 * attribute and ice settings. Cell (r, c) lives at index r * maxCol + c, so the default 7 columns
 * and 9 rows fill the 63 slots exactly.
 */
using UnityEngine;

public class BoardPattern : ScriptableObject
{
    public int maxCol = 7;
    public int maxRow = 9;

    [System.Serializable]
    public class GridInfo
    {
        public ItemType type;
        public int level;

        public ArmorType armorType;
        public int armorLevel;

        public BlockerType blockerType;
        public GridAttr gridAttr;

        public Item.IceState iceState;
        public int iceLevel;

        public void Reset()
        {
            level = 0;
            type = ItemType.None;
            armorType = ArmorType.None;
            armorLevel = 0;
            blockerType = BlockerType.None;
            gridAttr = GridAttr.None;

            iceState = Item.IceState.None;
            iceLevel = 0;
        }
    }

    /// <summary>
    /// The array length is fixed at 63 and does not follow maxCol or maxRow.
    /// </summary>
    public GridInfo[] grids = new GridInfo[63];

    public void Init()
    {
        // Replaces the array with 63 null slots.
        grids = new GridInfo[63];
    }

    public void Reset()
    {
        for(int r = 0; r < maxRow; ++r)
        {
            for(int c = 0; c < maxCol; ++c)
            {
                // Example: row 2, column 3 with 7 columns gives index 2 * 7 + 3 = 17.
                var idx = r * maxCol + c;
                grids[idx].Reset();
            }
        }
    }

    public GridInfo GetGridInfo(int _r, int _c)
    {
        // Out-of-range coordinates return null instead of throwing.
        if(_r < 0 || _r >= maxRow)
        {
            return null;
        }

        if(_c < 0 || _c >= maxCol)
        {
            return null;
        }

        return grids[_r * maxCol + _c];
    }
}
