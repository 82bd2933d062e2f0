/*
 * Builds the jigsaw overlay for puzzle levels. It makes one ClassicCell per slot of the
 * CellGeneration grid, laid out row by row, and each cell shows the matching cellPack sprite
 * scaled across the whole board. The loops treat CellMask1 as top, 2 as right, 3 as bottom and 4
 * as left. Right and top edges get random shapes; left and bottom edges take the index-paired
 * counterpart of the neighbour's shape; outer edges get AngleBlock masks with BlockBorder
 * outlines. Each cell is then parented to the cellPack piece with the same row-major index, which
 * needs at least sizeX*sizeY pieces.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GenerationPuzzle : MonoBehaviour {
	//cells data
	public List<Sprite>    PackBlockF      = new List<Sprite>();
	/// <summary>
	/// PackBlockF and PackBlockM pair up by index, and the two border lists follow the same
	/// indices.
	/// </summary>
	public List<Sprite>    PackBlockM      = new List<Sprite>();
	public List<Sprite>    PackBlockBorderF= new List<Sprite>();
	public List<Sprite>    PackBlockBorderM= new List<Sprite>();
	[Space]
	public Sprite          BlockBorder     = new Sprite();
	public Sprite          AngleBlock;

	[Space]
	public List<GameObject> cells          = new List<GameObject>();
	public float shift;
	public int  sizeX;
	public int  sizeY;

	/// <summary>
	/// Indexed [row, column]. Row 0 is the lowest row, because y grows with the row.
	/// </summary>
	GameObject      [,] pieceGrid;

	[Space]
	public  float MaskSize                 = 0.1f;
	/// <summary>
	/// Counts the created cells; MaskCount - 1 is the row-major index of the current cell in
	/// cellPack.
	/// </summary>
	int     MaskCount                      = 0;

	//____PackBlockF = friend
	//_____PackBlockM = enemy

	public void Generation () {
		sizeX = GetComponent<CellGeneration> ().sizeX;
		sizeY = GetComponent<CellGeneration> ().sizeY;

		pieceGrid = new GameObject[sizeY, sizeX];

		// The spacing scales with MaskSize: with MaskSize 0.1 the factor is 1 and shift is
		// unchanged.
		shift = (MaskSize * 10.0f) * shift;

		// Integer halves centre the grid. With shift 1 and a 7 by 4 grid, x starts at -3 and
		// centres run from -2.5 to 3.5. y starts at -2.25, so row centres run from -1.75 to 1.25.
		float x = -(shift * (sizeX / 2));
		float y = -(shift * (sizeY / 2)) - (shift / 4);

		float xx = x;

		//масштабирование текстуры на весь основной холст, а не по отдельности
		Texture2D texture = GetComponent<CellGeneration>().sourceTex;

		// Sprite scale grows with the grid and shrinks with the texture size. For a 1920-wide
		// texture, x scale is 1 at 7 columns and 2 at 14.
		Vector2 vector = new Vector2 ((1920.0f / (float)texture.width) * (sizeX / 7.0f), (1080.0f / (float)texture.height) * (sizeY / 4.0f));
		for (int i = 0; i < sizeY; i++) {
			for (int z = 0; z < sizeX; z++) {
				GameObject cell   = Instantiate (Resources.Load ("Prefabs/Gameplay/ClassicCell")) as GameObject;
				cell.transform.position = Vector3.zero + new Vector3 (x + shift / 2.0f, y + shift / 2.0f, 1.0f);
				cells.Add (cell);

				pieceGrid [i, z] = cell;
				MaskCount++;

				GameObject child = cell.transform.Find ("CellSprite").gameObject;

				x += shift;

				// This sets AngleBlock on the outward masks before the edge loop runs. That loop
				// never writes an outer mask, because RIGHT and UP skip the last column and row,
				// and LEFT and DOWN skip the first.
				CheckBorders (cell, i, z);

				// Takes its picture from the cellPack piece with the same row-major index.
				child.GetComponent<SpriteRenderer>().sprite = GetComponent<CellGeneration>().cellPack[MaskCount - 1].GetComponent<SpriteRenderer>().sprite;
				child.transform.localScale = new Vector3 (child.transform.localScale.x * vector.x, child.transform.localScale.y * vector.y);

				cell.transform.Find ("CellMask1").gameObject.transform.localScale = new Vector3 (MaskSize, MaskSize, MaskSize);
				cell.transform.Find ("CellMask2").gameObject.transform.localScale = new Vector3 (MaskSize, MaskSize, MaskSize);
				cell.transform.Find ("CellMask3").gameObject.transform.localScale = new Vector3 (MaskSize, MaskSize, MaskSize);
				cell.transform.Find ("CellMask4").gameObject.transform.localScale = new Vector3 (MaskSize, MaskSize, MaskSize);
			}
			y += shift;
			x  = xx;
		}

		/*тут присваеваем значения, следим за крайностями, они отвечают за последнюю клетку в строке и за последнюю в рядку*/
		bool[] isBorderPiece = new bool[sizeY * sizeX];
		int pieceIndex    = 0;
		for (int s = 0; s < sizeY; s++) {
			for (int j = 0; j < sizeX; j++) {
				Sprite currentSprite;
				// Cells are filled left to right and bottom to top. A left or down lookup
				// therefore always reads a neighbour whose right or top edge is already set.
				if (j < sizeX - 1){ //RIGHT
					currentSprite = GetRandomSprite();
					pieceGrid[s,j].transform.Find("CellMask2").gameObject.GetComponent<SpriteMask>().sprite = currentSprite;

					pieceGrid[s,j].transform.Find ("CellMask2").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = GetBorderSprite(currentSprite);
				}

				if (j > 0) { //LEFT
					currentSprite = GetFriendSprite(s, j, "left");
					pieceGrid[s, j].transform.Find ("CellMask4").gameObject.GetComponent<SpriteMask>().sprite = currentSprite;

					pieceGrid [s, j].transform.Find ("CellMask4").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = GetBorderSprite(currentSprite);
				}

				if (s < sizeY - 1){ //UP
					currentSprite = GetRandomSprite();
					pieceGrid[s, j].transform.Find("CellMask1").gameObject.GetComponent<SpriteMask>().sprite = currentSprite;

					pieceGrid[s, j].transform.Find ("CellMask1").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = GetBorderSprite(currentSprite);
				}
				if (s > 0){ //DOWN
					currentSprite = GetFriendSprite(s, j, "down");
					pieceGrid[s,j].transform.Find ("CellMask3").gameObject.GetComponent<SpriteMask>().sprite = currentSprite;

					pieceGrid [s, j].transform.Find ("CellMask3").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = GetBorderSprite(currentSprite);
				}

				// Outer edges get BlockBorder outlines, and isBorderPiece marks these cells as border
				// pieces, indexed row-major like cells.
				if (s == 0) {
					pieceGrid [s, j].transform.Find ("CellMask3").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = BlockBorder;
					isBorderPiece [pieceIndex] = true;
				}

				if (j == 0) {
					pieceGrid [s, j].transform.Find ("CellMask4").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = BlockBorder;
					isBorderPiece [pieceIndex] = true;
				}

				if (s == sizeY - 1) {
					pieceGrid [s, j].transform.Find ("CellMask1").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = BlockBorder;
					isBorderPiece [pieceIndex] = true;
				}

				if (j == sizeX - 1) {
					pieceGrid [s, j].transform.Find ("CellMask2").transform.GetChild (0).gameObject.GetComponent<SpriteRenderer>().sprite = BlockBorder;
					isBorderPiece [pieceIndex] = true;
				}
				pieceIndex++;
			}
		}
		
		// cells, cellPack and isBorderPiece all share row-major order, so index k names the same
		// slot in all three.
		for (int k = 0; k < cells.Count; k++) {
			cells [k].transform.SetParent(gameObject.GetComponent<CellGeneration>().cellPack [k].transform);

			if (isBorderPiece [k] == true) {
				cells [k].transform.parent.gameObject.GetComponent<CellOptions> ().IsBorder = true;
				GetComponent<CellGeneration> ().CellPanelListBorder.Add (cells [k].transform.parent.gameObject);
			}

			cells [k].transform.localScale = new Vector3 (0.99f, 0.99f, 0.99f);
			cells [k].transform.position   = cells [k].transform.parent.transform.position;
			// The parent's own renderer is turned off, so only the overlay cell is drawn.
			cells [k].transform.parent.gameObject.GetComponent<SpriteRenderer> ().enabled = false;
			cells [k].transform.parent.GetComponent<CellOptions>().SetSortingOrder (1);
		}
	}

	/// <summary>
	/// Reads the facing mask of the already placed neighbour and returns the shape at the same
	/// index in the opposite pack. It returns null when the sprite is in neither pack.
	/// </summary>
	private Sprite GetFriendSprite(int row, int column, string side) {
		Sprite currentSprite = new Sprite ();
		if (side == "left") {
			currentSprite = pieceGrid [row, column - 1].transform.Find ("CellMask2").gameObject.GetComponent<SpriteMask> ().sprite;
		}
		else if (side == "down") {
			currentSprite = pieceGrid [row - 1, column].transform.Find ("CellMask1").gameObject.GetComponent<SpriteMask> ().sprite;
		}
		else if (side == "right") {
			currentSprite = pieceGrid [row - 1, column].transform.Find ("CellMask4").gameObject.GetComponent<SpriteMask> ().sprite;
		}
		else if (side == "up") {
			currentSprite = pieceGrid [row - 1, column].transform.Find ("CellMask3").gameObject.GetComponent<SpriteMask> ().sprite;
		}

		int counter = 0;
		if (PackBlockF.Contains (currentSprite)) {
			counter = PackBlockF.IndexOf (currentSprite);
			return PackBlockM [counter];
		} 
		else if (PackBlockM.Contains (currentSprite)) {
			counter = PackBlockM.IndexOf (currentSprite);
			return PackBlockF [counter];
		}

		return null;
	}

	/// <summary>
	/// Puts AngleBlock on every mask that faces outward; a corner cell gets two.
	/// </summary>
	private void CheckBorders (GameObject obj, int row, int column) {
		if (row == sizeY - 1) {
			if (obj.transform.Find ("CellMask1").gameObject.GetComponent<SpriteMask> ().sprite != AngleBlock) {
				obj.transform.Find ("CellMask1").gameObject.GetComponent<SpriteMask> ().sprite = AngleBlock;
			}
		}

		if (column == sizeX - 1) {
			if (obj.transform.Find ("CellMask2").gameObject.GetComponent<SpriteMask> ().sprite != AngleBlock) {
				obj.transform.Find ("CellMask2").gameObject.GetComponent<SpriteMask> ().sprite = AngleBlock;
			}
		}

		if (row == 0) {
			if (obj.transform.Find ("CellMask3").gameObject.GetComponent<SpriteMask> ().sprite != AngleBlock) {
				obj.transform.Find ("CellMask3").gameObject.GetComponent<SpriteMask> ().sprite = AngleBlock;
			}
		}

		if (column == 0) {
			if (obj.transform.Find ("CellMask4").gameObject.GetComponent<SpriteMask> ().sprite != AngleBlock) {
				obj.transform.Find ("CellMask4").gameObject.GetComponent<SpriteMask> ().sprite = AngleBlock;
			}
		}
	}

	/*получаем рандомный спрайт male/female*/
	private Sprite GetRandomSprite() {
		Sprite currentSprite = new Sprite();
		int r = Random.Range (0, 2);
		if (r == 0) {
			r = Random.Range (0, PackBlockF.Count);
			currentSprite = PackBlockF [r];
		} 
		else if (r == 1) {
			r = Random.Range (0, PackBlockM.Count);
			currentSprite = PackBlockM [r];
		}
		return currentSprite;
	}

	/*получаем спрайт бордера для каждого male/female*/
	private Sprite GetBorderSprite(Sprite myspr) {
		if (myspr == AngleBlock){
			return BlockBorder;
		}

		if (PackBlockF.Contains (myspr)) {
			return PackBlockBorderF [PackBlockF.IndexOf (myspr)];
		}
		if (PackBlockM.Contains (myspr)) {
			return PackBlockBorderM [PackBlockM.IndexOf (myspr)];
		}
		return null;
	}

	void OnValidate () {
	}
}
