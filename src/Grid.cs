/*
 * One board cell holding its row, column, center position, a Normal, Top or Bottom type and an
 * attribute. It also keeps a fixed list of up to five items standing in it and the one item that
 * owns it. Items are pushed, sorted by state with ItemComparer, and dropped with PopAll, which
 * only resets the count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///**
// * 格子
// */
public class Grid
{
	public enum Type
	{
		Normal,
		Top,
		Bottom
	}
	
	public static int MAX_COUNT = 5;
	public static ItemComparer comparer = new ItemComparer();
	
	private Type type_;
	private GridAttr attr_;
	public Type type
	{
		get { return type_; }
	}
	public GridAttr attr
	{
		get { return attr_; }
	}
	
	private int row_;
	public int row {
		get { return row_; }
	}
	private int col_;
	public int col {
		get { return col_; }
	}
	private Vector2 center_ = Vector2.zero;
	public Vector2 center {
		get { return center_; }
	}
	
	public bool isNormal
	{
		get { return type == Type.Normal; }
	}
	public bool isTop
	{
		get { return type == Type.Top; }
	}
	public bool isBottom
	{
		get { return type == Type.Bottom; }
	}
	public bool isNone
	{
		get { return attr == GridAttr.None; }
	}
	public bool isJail
	{
		get { return attr == GridAttr.Jail; }
	}
	public bool isStone
	{
		get { return attr == GridAttr.Stone; }
	}
	
	/// <summary>
	/// Only the first itemCount entries are live. PopAll leaves old references in place until Reset
	/// nulls them.
	/// </summary>
	public Item[] itemList = new Item[MAX_COUNT];
	public Item owner;
	public Item lastOwner;
	public int itemCount;
	public bool dirty;
	
	public bool isFree
	{
		get { return owner == null; }
	}
	
	public Grid(Type _type, int _row, int _col, Vector2 _center)
	{
		type_ = _type;
		row_ = _row;
		col_ = _col;
		center_ = _center;
	}
	
	public void SetAttr(GridAttr _attr)
	{
		attr_ = _attr;
	}

	public void Push(Item _item)
	{
		// A push beyond MAX_COUNT is not stored; it only logs an error.
		if (itemCount < MAX_COUNT)
		{
			itemList[itemCount] = _item;
			itemCount++;
		}
		else
		{
			Debug.LogError(string.Format("Item add to grid[{0}][{1}] out of range", row, col));
		}
	}
	
	public void PopAll()
	{
		itemCount = 0;
	}
	
	public void Sort()
	{
		System.Array.Sort(itemList, 0, itemCount, comparer);
	}
	
	public void Reset()
	{
		itemCount = 0;
		owner = null;
		lastOwner = null;
		for (int i = 0; i < MAX_COUNT; ++i)
		{
			itemList[i] = null;
		}
	}
	
	public void SetOwner(Item _item)
	{
		owner = _item;
		if (owner != null)
		{
			// Links the item back to this cell. Passing null frees the cell without touching the
			// old owner's grid.
			owner.grid = this;
		}
	}
	
	public void SetDirty()
	{
		dirty = true;
	}
	
	///// 比较器类
	public class ItemComparer : IComparer<Item>
	{
		public ItemComparer()
		{
		}

		public int Compare(Item _a, Item _b)
		{
			// Moveup sorts first (0), Drag sorts last (9999) and every other state sits between
			// them (999). For example, Drag against Moveup gives 9999 - 0, so Drag goes after.
			// Equal states return 0.
			if (_a.state != _b.state)
			{
				int iA = 999;
				int iB = 999;
				
				if (_a.state == Item.State.Moveup)
				{
					iA = 0;
				}
				else if (_a.state == Item.State.Drag)
				{
					iA = 9999;
				}
				
				if (_b.state == Item.State.Moveup)
				{
					iB = 0;
				}
				else if (_b.state == Item.State.Drag)
				{
					iB = 9999;
				}
				
				return iA - iB;
			}
	        return 0;
	    }
	}
}
