/*
 * Generates the mine as a 10-column grid of tile ids, one row per unit of height, and reveals it
 * gradually. A build coroutine fills the grid and blacks out a visibility texture of the same
 * size; after that HandleDisabledTile and UpdateVisibility act as a flood fill, spawning a pooled
 * prefab for each hidden neighbour and carrying on through connected empty cells. Row height-1 is
 * the surface and row 0 the bottom. Tile ids index tilePrefabs, and negative ids are empty cells
 * that spawn nothing.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class Map : MonoBehaviour
	{
		/// <summary>
		/// Block constants
		/// </summary>
		[SerializeField]
		private int empty = -1;
		[SerializeField]
		private int stone = 1;
		[SerializeField]
		private int obsidian = 2;
		[SerializeField]
		private int coal = 3;
		[SerializeField]
		private int diamond = 4;
		[SerializeField]
		private int chest = 5;
		[SerializeField]
		private int explosiveChest = 6;
		[SerializeField]
		private int explosiveCrate = 7;
		[SerializeField]
		private int timeCrate = 8;
		[SerializeField]
		private int comboCrate = 9;
		[SerializeField]
		private int bombCrate = 10;
		[SerializeField]
		private int indestructible = 11;
		[SerializeField]
		private int explosiveChestEndGame = 12;
		[SerializeField]
		private int chestEndGame = 13;
	
		/// <value>The height.</value>
		public int Height
		{
			get
			{
				return height;
			}
		
			set
			{
				height = value;
			}
		}
		/// <summary>
		/// Height of the map
		/// </summary>
		[SerializeField]
		private int height = 250;
		[SerializeField] 
		private int emptyCellProb = 10;
	
		// force min-max rows
		[SerializeField]
		private int timeCrateMinRows;
		[SerializeField]
		private int timeCrateMaxRows = 3;
		[SerializeField]
		private int bombCrateMinRows;
		[SerializeField]
		private int bombCrateMaxRows = 3;
		[SerializeField]
		private int comboCrateMinRows;
		[SerializeField]
		private int comboCrateMaxRows = 2;
		[SerializeField]
		private int explosiveCrateMinRows;
		[SerializeField]
		private int explosiveCrateMaxRows = 2;
		[SerializeField]
		private int explosiveChestMinRows = 2;
		[SerializeField]
		private int explosiveChestMaxRows = 5;
		[SerializeField]
		private int chestMinRows = 1;
		[SerializeField]
		private int chestMaxRows = 5;
		[SerializeField]
		private int obsidianMinRows = 1;
		[SerializeField]
		private int obsidianMaxRows = 5;
		[SerializeField]
		private int coalMinRows;
		[SerializeField]
		private int coalMaxRows = 2;
		[SerializeField]
		private int diamondMinRows;
		[SerializeField]
		private int diamondMaxRows = 3;
		[SerializeField]
		private int emptyMinRows;    
		[SerializeField]
		private int emptyMaxRows = 1;    
	    
		private const int width = 10;
		private Vector3 tilePosition = Vector3.zero;
	
		[SerializeField]
		private int visibilityLayerID;
		[SerializeField]
		private int tileLayerID;
	
		/// <summary>
		/// Tile prefabs.
		/// </summary>
		[SerializeField]
		private GameObject[] tilePrefabs;
	
		/// <summary>
		/// Sprite renderer for visibility
		/// </summary>
		[SerializeField] 
		private SpriteRenderer visibilitySpriteRenderer;

		/// <summary>
		/// Texture for visibility
		/// </summary>
		private Texture2D visibilityTexture;
	
		// Tile types:
		// 0 - dirt
		// 1 - stone
		// 2 - Obsidian
		// 3 - Coal
		// 4 - Diamond
		// 5 - Chest
		// 6 - Explosive Chest
		// 7 - Explosive Crate
		// 8 - Time Crate
		// 9 - Combo Crate
		// 10 - Bomb Crate		
		private int[,] map;

		/// <summary>
		/// Dirt block constant
		/// </summary>
		[SerializeField]
		private int dirt;

		/// <summary>
		/// Builds the map
		/// </summary>
		public IEnumerator Build()
		{
			map = new int[width, height];
			GenerateVisibilityTexture();
			for(int i = 0; i < height; ++i)
			{
				for(int j = 0; j < width; ++j)
				{
					int randomTile = Random.Range(0, 56);
				
				
					// Each id gets the share of the 56 rolls its range covers: a roll of 12 falls
					// in 8–24 and gives id 0, which has 17 chances in 56.
					if(randomTile < 8)
						randomTile = -1;
					else if(randomTile < 25)
						randomTile = 0;
					else if(randomTile < 28)
						randomTile = 1;
					else if(randomTile < 30)
						randomTile = 2;
					else if(randomTile < 40)
						randomTile = 3;
					else if(randomTile < 46)
						randomTile = 4;
					else if(randomTile < 47)
						randomTile = 7;
					else if(randomTile < 48)
						randomTile = 6;
					else if(randomTile < 50)
						randomTile = 8;
					else if(randomTile < 52)
						randomTile = 9;
					else if(randomTile < 54)
						randomTile = width;
					else
						randomTile = 5;
				
					visibilityTexture.SetPixel(j, i, Color.black);
				
					map[j, i] = randomTile;
				}
			}
		
			// The surface row is set to id 0 and made transparent, so UpdateVisibility treats it
			// as revealed and never spawns it; SpawnPrefabsForTopRow handles that row.
			for(int i = 0; i < width; ++i)
			{
				map[i, (height - 1)] = 0;
				visibilityTexture.SetPixel(i, (height - 1), Color.clear);
			}

			visibilityTexture.Apply();
		
			yield break;
		}
	
		/// <summary>
		/// Builds in passes whose order matters, each later pass overwriting cells from earlier
		/// ones; like Build, it does all its work before the coroutine first yields.
		/// </summary>
		public IEnumerator BuildBetter()
		{
			map = new int[width, height];
			GenerateVisibilityTexture();
		
			// PASS 1: Fill everying with dirt and stone
			for(int i = 0; i < height; ++i)
			{
				for(int j = 0; j < width; ++j)
				{
					// Int Random.Range excludes its top, so this picks any id from dirt to stone;
					// the defaults give 0 or 1. emptyCellProb is a percentage, so 10 empties about
					// one cell in ten.
					int randomTile = Random.Range(dirt, stone + 1);
				
					if(Random.Range(0, 100) < emptyCellProb)
						randomTile = empty;
				
					visibilityTexture.SetPixel(j, i, Color.black);
					map[j, i] = randomTile;
				}
			
			}

			// PASS 2: Place blocks that needs at least one row
			PlaceBetweenMinAndMax(coal, coalMinRows, coalMaxRows);
			PlaceBetweenMinAndMax(diamond, diamondMinRows, diamondMaxRows);
			// Time crates pass force and replace whatever is there, including coal or diamonds
			// from the calls before; every other block only replaces dirt, stone, coal or empty.
			PlaceBetweenMinAndMax(timeCrate, timeCrateMinRows, timeCrateMaxRows, true);
			PlaceBetweenMinAndMax(bombCrate, bombCrateMinRows, bombCrateMaxRows);
			PlaceBetweenMinAndMax(comboCrate, comboCrateMinRows, comboCrateMaxRows);
			PlaceBetweenMinAndMax(explosiveCrate, explosiveCrateMinRows, explosiveCrateMaxRows);
			PlaceBetweenMinAndMax(explosiveChest, explosiveChestMinRows, explosiveChestMaxRows);
			PlaceBetweenMinAndMax(chest, chestMinRows, chestMaxRows);
			PlaceBetweenMinAndMax(obsidian, obsidianMinRows, obsidianMaxRows);
			PlaceBetweenMinAndMax(empty, emptyMinRows, emptyMaxRows);
		
			// PASS 3: Create the finish line
			BuildTreasureRoom();
	        
			// PASS 4: Fill empty cells below crates, chests and obsidian
			for(int i = 1; i < height - 1; ++i)
			{
				// Rows 1 to height-2: an empty cell directly below (row i-1) one of the listed
				// blocks becomes dirt or stone.
				for(int j = 0; j < width; ++j)
				{
					if(map[j, i] == bombCrate || map[j, i] == timeCrate || map[j, i] == comboCrate|| map[j, i] == explosiveChest || map[j, i] == chest || map[j, i] == explosiveCrate || map[j, i] == obsidian)
					{
						if(map[j, i - 1] == empty)
							map[j, i - 1] = Random.Range(dirt, stone + 1);
					}
				
				}
			}
		
			// Last row
			for(int i = 0; i < width; ++i)
			{
				map[i, (height - 1)] = 0;
				visibilityTexture.SetPixel(i, (height - 1), Color.clear);
			}
		
			visibilityTexture.Apply();
			
			yield break;
		}
		
		/// <summary>
		/// Steps up the rows by a random min to max, inclusive, and puts block in one random column
		/// of each row reached, e.g. min 1, max 5 might reach rows 3, 4, 9 and 12; a step of 0
		/// places again in the same row. Without force, a cell holding anything but dirt, stone,
		/// coal or empty is left alone and that row gets none.
		/// </summary>
		private void PlaceBetweenMinAndMax(int block, int min, int max, bool force = false)
		{		
			int j = 0;
			while(j < height)	
			{
				j += Random.Range(min, max + 1);
				
				if(j < height)
				{
					int col = Random.Range(0, width);
					
					if(map[col, j] == dirt || map[col, j] == stone || map[col, j] == coal || map[col, j] == empty || force)
						map[col, j] = block;
				}
			}
		}

		/// <summary>
		/// Generates the visibility texture.
		/// </summary>
		public void GenerateVisibilityTexture()
		{
			visibilityTexture = new Texture2D(width, height);
			visibilityTexture.filterMode = FilterMode.Point;
			// At one pixel per unit with the top-left pivot, pixel (x, y) covers the same square
			// as the tile centred at x + 0.5, y + 0.5 - height.
			Sprite sprite = Sprite.Create(visibilityTexture, new Rect(0f, 0f, width, height), new Vector2(0f, 1f), 1f);
			visibilitySpriteRenderer.sprite = sprite;
		}
	
		/// <summary>
		/// Spawns the prefabs for the top row.
		/// </summary>
		public void SpawnPrefabsForTopRow()
		{
			for(int i = 0; i < width; i++)
			{
				tilePosition.x = i + 0.5f;
				// (height - 1) + 0.5 - height is -0.5, the centre of the surface row.
				tilePosition.y = (height - 1) + 0.5f - height;
			
				GameObject obj = ObjectPoolController.Instantiate(tilePrefabs[dirt]);
				Tile tile = obj.GetComponent<Tile>();
				tile.enabled = false;
				tile.fadeIn = false;
				tile.map = this;
				tile.x = i;
				tile.y = height - 1;
				GameController.AddToContainer(tile.transform);
				tile.transform.localPosition = tilePosition;
			}
		}
	
		/// <summary>
		/// Spawns the prefab for tile.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		private void SpawnPrefabForTile(int x, int y)
		{
			// Non-negative ids spawn tilePrefabs[tileType] with a fade-in; a negative id opens its
			// own neighbours instead, which carries the reveal through connected empty cells.
			int tileType = map[x,y];
			if(tileType >= 0)
			{
				tilePosition.x = x + 0.5f;
				tilePosition.y = y + 0.5f - height;
				
				GameObject obj = ObjectPoolController.Instantiate(tilePrefabs[tileType]);
				Tile tile = obj.GetComponent<Tile>();
				tile.fadeIn = true;
				tile.map = this;
				tile.x = x;
				tile.y = y;
				GameController.AddToContainer(tile.transform);
				tile.transform.localPosition = tilePosition;
			}
			else
			{
				HandleDisabledTile(x, y);
			}
		}
		
		public void HandleDisabledTile(int x, int y)
		{
			UpdateVisibility(x, y + 1);
			UpdateVisibility(x, y - 1);
			UpdateVisibility(x + 1, y);
			UpdateVisibility(x - 1, y);
			
			visibilityTexture.Apply();
		}
		
		private void UpdateVisibility(int x, int y)
		{
			if(x >= 0 && x < width && y >= 0 && y < height)
			{
				// Clearing the pixel before spawning marks the cell revealed, so the recursion
				// never handles it twice.
				bool visible = visibilityTexture.GetPixel(x, y).a > 0;
				
				if(visible)
				{
					visibilityTexture.SetPixel(x, y, Color.clear);
					SpawnPrefabForTile(x, y);
				}
			}
		}
		
		/// <summary>
		/// Rows 0 and 1 become indestructible, rows 2 to 9 are emptied, and twelve end-game chests
		/// form a pyramid of 6, 4 and 2 across rows 2 to 4, centred in the 10 columns.
		/// </summary>
		private void BuildTreasureRoom()
		{
			for(int i = 0; i < width; ++i)
				map[i, 0] = indestructible;
			
			for(int i = 0; i < width; ++i)
				map[i, 1] = indestructible;
			
			for(int i = 2; i < width; ++i)
				for(int j = 0; j < width; ++j)			
					map[j, i] = empty;
				
			// c counts chests across the three rows, so exactly one of the twelve is explosive:
			// rand 7 hits c = 7, the second chest of row 3, at column 4.
			int rand = Random.Range(0, 12);
			int c = 0;
			for(int i = 2; i < 8; ++i)
			{
				if(c == rand)
					map[i, 2] = explosiveChestEndGame;
				else
					map[i, 2] = chestEndGame;
				c++;
			}
			
			for(int i = 3; i < 7; ++i)
			{								
				if(c == rand)
					map[i, 3] = explosiveChestEndGame;
				else
					map[i, 3] = chestEndGame;
				c++;				
			}
			
			for(int i = 4; i < 6; ++i)
			{
				if(c == rand)
					map[i, 4] = explosiveChestEndGame;
				else
					map[i, 4] = chestEndGame;
				c++;				
			}				
		}
	}
}
