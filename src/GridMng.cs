/*
 * Builds and indexes the board's cells, with one border row below and one above the playable rows.
 * Callers use rows -1 to maxRow, which map to array rows 0 to maxRow + 1. Pixel positions map to
 * cells by dividing by gridSize.
 */
using UnityEngine;

public class GridMng 
{
	private Grid[,] grids;
	private int maxCol = 7;
	private int maxRow = 10;
	private int gridSize = 64;
	
	public GridMng()
	{
	}
	
	public void Init(int _row, int _col, int _gridSize)
	{
		// 包含上下边界
		maxRow = _row;
		maxCol = _col;
		gridSize = _gridSize;
		grids = new Grid[maxRow + 2, maxCol];
		for (int r = 0; r < maxRow + 2; ++r)
		{
			for (int c = 0; c < maxCol; ++c)
			{
				// Centers sit half a cell in and one row down. With gridSize 64, board row 0
				// centers at y = 32 and the bottom border row at y = -32.
				Vector2 pos = new Vector2((c+0.5f) * gridSize, (r - 1 + 0.5f) * gridSize);
				
				Grid.Type type = Grid.Type.Normal;
				if (r == 0)
				{
					type = Grid.Type.Bottom;
				}
				else if (r == (maxRow + 1))
				{
					type = Grid.Type.Top;
				}
				
				grids[r, c] = new Grid(type, r - 1, c, pos);
			}
		}
	}
	
	public void Reset()
	{
		for (int r = 0; r < maxRow + 2; ++r)
		{
			for (int c = 0; c < maxCol; ++c)
			{
				grids[r, c].Reset();
			}
		}
	}
	
	public Grid[,] GetGrids()
	{
		return grids;
	}
	
	public Grid GetGrid(int _r, int _c)
	{
        // Accepts both border rows; GetGridInBoard rejects them.
        if (_r + 1 >= 0 && _r + 1 < maxRow + 2 && _c >= 0 && _c < maxCol)
		{
            return grids[_r + 1, _c];
		}
		return null;
	}
	
	public Grid GetGridInBoard(int _r, int _c)
	{
		if (_r >= 0 && _r < maxRow && _c >= 0 && _c < maxCol)
		{
			return grids[_r + 1, _c];
		}
		return null;
	}
	
	public Grid GetGridNoExceed(int _r, int _c)
	{
		// Clamps to rows 0 through maxRow, so the top border row can be returned but the bottom
		// one never is.
		if (_r < 0)
		{
			_r = 0;
		}
		if (_r > maxRow)
		{
			_r = maxRow;
		}
		if (_c < 0)
		{
			_c = 0;
		}
		if (_c > maxCol - 1)
		{
			_c = maxCol - 1;
		}
		return grids[_r + 1, _c];
	}
	
	public Grid GetGrid_Down(Grid _grid)
	{
		return GetGrid(_grid.row - 1, _grid.col);
	}
	
	public Grid GetGrid_Up(Grid _grid)
	{
		return GetGrid(_grid.row + 1, _grid.col);
	}
	
	public Grid GetGrid_Left(Grid _grid)
	{
		return GetGrid(_grid.row, _grid.col - 1);
	}
	
	public Grid GetGrid_Right(Grid _grid)
	{
		return GetGrid(_grid.row, _grid.col + 1);
	}
	
	public void GetRowColAt(Vector2 _pos, out int _row, out int _col)
	{
		// FloorToInt maps y = -10 with size 64 to row -1, the bottom border.
		_col = Mathf.FloorToInt(_pos.x / gridSize);
		_row = Mathf.FloorToInt(_pos.y / gridSize);
	}
	
	public Grid GetGridAt(Vector2 _pos)
	{
		int r, c;
		GetRowColAt(_pos, out r, out c);
		return GetGrid(r, c);
	}
	
	public Grid GetGridAtNoExceed(Vector2 _pos)
	{
		int r, c;
		GetRowColAt(_pos, out r, out c);
		return GetGridNoExceed(r, c);
	}
}
