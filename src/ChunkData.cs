/*
 * Describes a block of grid cells that starts at row and col and spans rowNum rows and colNum
 * columns, and tests whether two such blocks share any cell.
 */
using UnityEngine;

public class ChunkData {
	//	VARIABLES
	public int	row;
	public int	col;
	public int	rowNum;
	public int	colNum;
	
	//	CONSTRUCTOR
	public ChunkData(int newRow, int newCol, int newRowNum, int newColNum) {
		row			= newRow;
		col			= newCol;
		rowNum		= newRowNum;
		colNum		= newColNum;
	}
	
	//	IS OVERLAP
	public bool IsOverlap(ChunkData other) {
		// Inclusive range test on both axes: a block at row 0 with rowNum 3 covers rows 0 to 2, so
		// it overlaps a block at row 2 but not one at row 3.
		return (row <= other.row + other.rowNum - 1) && (col <= other.col + other.colNum - 1) && (other.row <= row + rowNum - 1) && (other.col <= col + colNum - 1);
	}
}
