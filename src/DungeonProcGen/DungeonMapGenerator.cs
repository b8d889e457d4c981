/*
 * Builds an endless tiled dungeon out of fixed-size chunks around a player, generating each chunk
 * from a seed made of the base seed and the chunk's origin. StartDungeon creates the first chunk
 * and starts ExtendDungeon. Each frame, ExtendDungeon generates and connects the missing
 * neighbours of the chunk the player is in, stitches the 3×3 block into one tile mask for
 * DrawTiles, follows the player into adjacent chunks and drops far chunks through
 * CleanOldDungeons. Props and monsters are spawned per chunk as GameObjects that the chunk owns.
 * Ground positions and prop renderers are collected so InitDungeonFromSemantic can swap in images
 * fetched from SemanticDB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Mirror;
using DungeonProcGen.Generate;

namespace DungeonProcGen  
{
	public class DungeonMapGenerator : MonoBehaviour
	{
		/// <summary>
		/// One generator is reused for every chunk, and dungeonArgs is shared with it; its seed is
		/// overwritten before each Generate call, so the seed must be set immediately before
		/// generating.
		/// </summary>
		private DungeonGenerator dungeonGenerator = new DungeonGenerator();
		/// <summary>
		/// Chunks that are currently alive; FindNearDungeons links neighbours only from this list,
		/// and CleanOldDungeons removes from it.
		/// </summary>
		private List<Dungeon> dungeons = new List<Dungeon>();
		private DungeonArgs dungeonArgs = new DungeonArgs();
		/// <summary>
		/// Set once the player has been moved onto the first ladder prop, so props drawn in later
		/// chunks don't move the player again.
		/// </summary>
		private bool isSetPlayerPosition = false;

		[SerializeField] Tilemap groundTilemap;
		[SerializeField] Tilemap wallsTilemap;
		[SerializeField] GameObject propsGroup;
		[SerializeField] GameObject monstersGroup;
		[SerializeField] GameObject propSprite;
		[SerializeField] GameObject monsterSprite;

		/// <summary>
		/// Every ground position drawn so far, across all chunks; InitDungeonFromSemantic repaints
		/// the positions held here.
		/// </summary>
		private List<Vector3Int> groundTiles = new List<Vector3Int>();
		/// <summary>
		/// Renderers of spawned props, kept so that their sprites can be replaced once images
		/// arrive.
		/// </summary>
		private List<PropsObject> props = new List<PropsObject>();

		public DungeonData dungeonData;

		/// <summary>
		/// Distance in chunk units beyond which CleanOldDungeons discards a chunk.
		/// </summary>
		const int GarbageLevel = 4;
		List<RoomTemplate> rooms;
		Dungeon currentDungeon;
		GameObject player;

		public static DungeonMapGenerator Instance;

		void Awake() {
			// Other scripts reach this component through Instance; if several exist, the one that
			// awoke last is used.
			Instance = this;
		}

		void Start () {
			// The object stays inactive until StartDungeon activates it before StartCoroutine,
			// because Unity won't start a coroutine on an inactive GameObject.
			gameObject.SetActive(false);
		}

		// Start the dungeon around the local player: first chunk from the seed, then its neighbours, skin and editor items
		public void StartDungeon (GameObject player) {
			gameObject.SetActive(true);
			// Must be assigned before DrawProps runs, because DrawProps moves this player onto the
			// ladder prop.
			this.player = player;

			// The suffix uses the same "-x-y" format as the neighbour seeds, so the first chunk is
			// seeded as the chunk at origin (0, 0).
			dungeonArgs.seed = dungeonData.seed + "-0-0";
			currentDungeon = dungeonGenerator.Generate(dungeonArgs);
			dungeons.Add(currentDungeon);
			DrawProps(currentDungeon);
			DrawMonsters(currentDungeon);

			// The coroutine runs its first pass at once, up to its first yield, before the
			// semantic images are requested.
			StartCoroutine(ExtendDungeon());
			InitDungeonFromSemantic();
			EditingUI.Instance.InitEditItemObjects();
		}

		/// <summary>
		/// Requests images from SemanticDB: one ground image applied to every recorded ground
		/// position, and one random item image per spawned prop. The returned string has a prefix
		/// as long as ConstantVars.B64_STR, which is cut off before base64 decoding; an empty
		/// string leaves the existing art.
		/// </summary>
		void InitDungeonFromSemantic() {
			SemanticDB.Instance.GetImage("dungeon", "tile", (obj) => {
				string base64 = obj.image_data;

				if (!string.IsNullOrEmpty(base64)) {
					base64 = base64.Substring(ConstantVars.B64_STR.Length);

					byte[] bytes = Convert.FromBase64String(base64);

					// The 16×16 size is only a starting point: LoadImage resizes the texture to
					// the decoded image, and the sprite rect uses the resulting size with a
					// centred pivot.
					Texture2D texture = new Texture2D(16, 16);
					texture.LoadImage(bytes);
					Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					
					// One Tile instance is shared by every ground position, so all of them show
					// the same sprite.
					Tile tile = ScriptableObject.CreateInstance(typeof(Tile)) as Tile;
					tile.sprite = sprite;

					// Only positions recorded by the time the callback runs are repainted; chunks
					// drawn later keep the ground tile from dungeonData.
					for (int i = 0; i < groundTiles.Count; i++) {
						groundTilemap.SetTile(groundTiles[i], tile);
					}
				}
			});

			string[] items = new string[] {
				"chair",
				"gold",
				"shield",
				"sword",
			};

			for (int i = 0; i < props.Count; i++) {
				// Declared inside the loop, so each callback captures its own prop rather than the
				// last one.
				PropsObject prop = props[i];
				// Random.Range with int bounds excludes the upper bound, so each of the four names
				// can be picked and the index never runs past the array.
				string itemStr = items[UnityEngine.Random.Range(0, items.Length)];

				SemanticDB.Instance.GetImage("dungeon", itemStr, (obj) => {
					string base64 = obj.image_data;

					if (!string.IsNullOrEmpty(base64)) {
						base64 = base64.Substring(ConstantVars.B64_STR.Length);

						byte[] bytes = Convert.FromBase64String(base64);

						Texture2D texture = new Texture2D(16, 16);
						texture.LoadImage(bytes);
						Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
						prop.rend.sprite = sprite;
					}
				});
			}
		}

		// Main script
		IEnumerator ExtendDungeon () {
			// Loops forever, once per frame. While the player is inside currentDungeon, it fills
			// in the missing neighbours; otherwise it moves currentDungeon toward the player.
			// Cleanup runs on every pass.
			while (true) {
				// If player inside
				if (player.transform.position.x >= currentDungeon.startX * dungeonData.tileSize && player.transform.position.x <= (currentDungeon.startX + currentDungeon.width) * dungeonData.tileSize && player.transform.position.y >= (currentDungeon.startY - currentDungeon.height) * dungeonData.tileSize && player.transform.position.y <= (currentDungeon.startY) * dungeonData.tileSize) {
					// In tiles, the chunk spans startX to startX+width and startY-height up to
					// startY, scaled by tileSize into world units. For example, startX 0, startY
					// 40, width 50, height 40 and tileSize 1 give x 0..50 and y 0..40.
					if (currentDungeon.northDungeon == null) {
						int startX = currentDungeon.startX;
						// The north chunk's top edge is at startY + height, because tile rows run
						// downward from each chunk's startY.
						int startY = currentDungeon.startY + currentDungeon.height;

						// Each position gets its own seed string: base "abc" with origin (0, 40)
						// gives "abc-0-40".
						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.northDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.northDungeon.startX = startX;
						currentDungeon.northDungeon.startY = startY;
						dungeons.Add(currentDungeon.northDungeon);
						DrawProps(currentDungeon.northDungeon);
						DrawMonsters(currentDungeon.northDungeon);

						// A new side neighbour is connected at once. The else branch connects an
						// already linked neighbour that isn't marked connected yet, such as one
						// relinked by FindNearDungeons, and passes the same direction code.
						dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.northDungeon, 2);
					} else {
						if (!currentDungeon.isNorthConnected) {
							dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.northDungeon, 2);
						}
					}

					if (currentDungeon.southDungeon == null) {
						int startX = currentDungeon.startX;
						int startY = currentDungeon.startY - currentDungeon.height;

						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.southDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.southDungeon.startX = startX;
						currentDungeon.southDungeon.startY = startY;
						dungeons.Add(currentDungeon.southDungeon);
						DrawProps(currentDungeon.southDungeon);
						DrawMonsters(currentDungeon.southDungeon);

						dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.southDungeon, 64);
					} else {
						if (!currentDungeon.isSouthConnected) {
							dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.southDungeon, 64);
						}
					}

					if (currentDungeon.westDungeon == null) {
						int startX = currentDungeon.startX - currentDungeon.width;
						int startY = currentDungeon.startY;

						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.westDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.westDungeon.startX = startX;
						currentDungeon.westDungeon.startY = startY;
						dungeons.Add(currentDungeon.westDungeon);
						DrawProps(currentDungeon.westDungeon);
						DrawMonsters(currentDungeon.westDungeon);
						
						dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.westDungeon, 8);
					} else {
						if (!currentDungeon.isWestConnected) {
							dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.westDungeon, 8);
						}
					}

					if (currentDungeon.eastDungeon == null) {
						int startX = currentDungeon.startX + currentDungeon.width;
						int startY = currentDungeon.startY;

						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.eastDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.eastDungeon.startX = startX;
						currentDungeon.eastDungeon.startY = startY;
						dungeons.Add(currentDungeon.eastDungeon);
						DrawProps(currentDungeon.eastDungeon);
						DrawMonsters(currentDungeon.eastDungeon);

						dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.eastDungeon, 16);
					} else {
						if (!currentDungeon.isEastConnected) {
							dungeonGenerator.ConnectDungeons(currentDungeon, currentDungeon.eastDungeon, 16);
						}
					}
					
					// Diagonal chunks are only generated and drawn, never connected; they supply
					// the corner parts of the 3×3 tile mask.
					if (currentDungeon.northWestDungeon == null) {
						int startX = currentDungeon.startX - currentDungeon.width;
						int startY = currentDungeon.startY + currentDungeon.height;

						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.northWestDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.northWestDungeon.startX = startX;
						currentDungeon.northWestDungeon.startY = startY;
						dungeons.Add(currentDungeon.northWestDungeon);
						DrawProps(currentDungeon.northWestDungeon);
						DrawMonsters(currentDungeon.northWestDungeon);
					}

					if (currentDungeon.northEastDungeon == null) {
						int startX = currentDungeon.startX + currentDungeon.width;
						int startY = currentDungeon.startY + currentDungeon.height;

						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.northEastDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.northEastDungeon.startX = startX;
						currentDungeon.northEastDungeon.startY = startY;
						dungeons.Add(currentDungeon.northEastDungeon);
						DrawProps(currentDungeon.northEastDungeon);
						DrawMonsters(currentDungeon.northEastDungeon);
					}

					if (currentDungeon.southWestDungeon == null) {
						int startX = currentDungeon.startX - currentDungeon.width;
						int startY = currentDungeon.startY - currentDungeon.height;

						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.southWestDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.southWestDungeon.startX = startX;
						currentDungeon.southWestDungeon.startY = startY;
						dungeons.Add(currentDungeon.southWestDungeon);
						DrawProps(currentDungeon.southWestDungeon);
						DrawMonsters(currentDungeon.southWestDungeon);
					}

					if (currentDungeon.southEastDungeon == null) {
						int startX = currentDungeon.startX + currentDungeon.width;
						int startY = currentDungeon.startY - currentDungeon.height;

						dungeonArgs.seed = dungeonData.seed + "-" + startX.ToString() + "-" + startY.ToString();

						currentDungeon.southEastDungeon = dungeonGenerator.Generate(dungeonArgs);
						currentDungeon.southEastDungeon.startX = startX;
						currentDungeon.southEastDungeon.startY = startY;
						dungeons.Add(currentDungeon.southEastDungeon);
						DrawProps(currentDungeon.southEastDungeon);
						DrawMonsters(currentDungeon.southEastDungeon);
					}

					// The mask is built once per chunk, and only after all four side flags are
					// set.
					if (!currentDungeon.isComputedTileMask) {
						if (currentDungeon.isNorthConnected && currentDungeon.isSouthConnected && currentDungeon.isEastConnected && currentDungeon.isWestConnected) {
							int width = currentDungeon.width;
							int height = currentDungeon.height;
							
							// Stitches the nine chunks into one grid indexed [row, column], with
							// row 0 on the north side; each cell takes its value from the chunk
							// whose third its x and y fall in. With width 50 and height 40, x 120
							// and y 45 read the east chunk at [5, 20]. All eight neighbours must
							// be non-null and share one width and height.
							int[,] tiles = new int[currentDungeon.height * 3, currentDungeon.width * 3];

							for (int y = 0; y < tiles.GetLength(0); y++) {
								for (int x = 0; x < tiles.GetLength(1); x++) {
									if (x < width && y < height) {
										tiles[y, x] = currentDungeon.northWestDungeon.layers.tiles[y, x];
									} else if (x >= width && x < 2 * width && y < height) {
										tiles[y, x] = currentDungeon.northDungeon.layers.tiles[y, x - width];
									} else if (x >= 2 * width && x < 3 * width && y < height) {
										tiles[y, x] = currentDungeon.northEastDungeon.layers.tiles[y, x - 2 * width];
									} else if (x < width && y >= height && y < 2 * height) {
										tiles[y, x] = currentDungeon.westDungeon.layers.tiles[y - height, x];
									} else if (x >= width && x < 2 * width && y >= height && y < 2 * height) {
										tiles[y, x] = currentDungeon.layers.tiles[y - height, x - width];
									} else if (x >= 2 * width && x < 3 * width && y >= height && y < 2 * height) {
										tiles[y, x] = currentDungeon.eastDungeon.layers.tiles[y - height, x - 2 * width];
									} else if (x < width && y >= 2 * height && y < 3 * height) {
										tiles[y, x] = currentDungeon.southWestDungeon.layers.tiles[y - 2 * height, x];
									} else if (x >= width && x < 2 * width && y >= 2 * height && y < 3 * height) {
										tiles[y, x] = currentDungeon.southDungeon.layers.tiles[y - 2 * height, x - width];
									} else if (x >= 2 * width && x < 3 * width && y >= 2 * height && y < 3 * height) {
										tiles[y, x] = currentDungeon.southEastDungeon.layers.tiles[y - 2 * height, x - 2 * width];
									}
								}
							}

							// The mask is computed over the whole 3×3 grid rather than per chunk,
							// and its result replaces the grid.
							tiles = dungeonGenerator.ComputeTilesMask(tiles);

							// A temporary Dungeon anchored at the north-west chunk's origin lets
							// DrawTiles place the whole block, since that chunk's top-left corner
							// is the block's top-left corner.
							Dungeon dungeon = new Dungeon();
							dungeon.startX = currentDungeon.northWestDungeon.startX;
							dungeon.startY = currentDungeon.northWestDungeon.startY;
							
							dungeon.layers.tiles = tiles;

							// DrawTiles clears the area first, so tiles already placed there by
							// another chunk's block are replaced.
							DrawTiles(dungeon);

							currentDungeon.isComputedTileMask = true;
						}
					}
				} else {
					// x is tested before y, so a diagonal exit moves horizontally first and makes
					// the vertical step on a later frame. Neighbour links are refreshed before the
					// switch, so the new chunk points only at live chunks.
					if (player.transform.position.x < currentDungeon.startX * dungeonData.tileSize) {
						FindNearDungeons(currentDungeon.westDungeon);
						currentDungeon = currentDungeon.westDungeon;
					} else if (player.transform.position.x > (currentDungeon.startX + currentDungeon.width) * dungeonData.tileSize) {
						FindNearDungeons(currentDungeon.eastDungeon);
						currentDungeon = currentDungeon.eastDungeon;
					} else if (player.transform.position.y > (currentDungeon.startY) * dungeonData.tileSize) {
						FindNearDungeons(currentDungeon.northDungeon);
						currentDungeon = currentDungeon.northDungeon;
					} else if (player.transform.position.y < (currentDungeon.startY - currentDungeon.height) * dungeonData.tileSize) {
						FindNearDungeons(currentDungeon.southDungeon);
						currentDungeon = currentDungeon.southDungeon;
					}
				}

				// Runs after any switch, so distances are measured from the chunk the player is in
				// now.
				CleanOldDungeons();

				yield return null;
			}
		}

		/// <summary>
		/// Distance is measured between chunk grid positions (origin divided by size, in integer
		/// division). With current at startX 0, a chunk at startX 250 and width 50 is 5 away, over
		/// GarbageLevel 4, so its props, monsters and tiles are destroyed and it leaves the list.
		/// </summary>
		void CleanOldDungeons () {
			List<Dungeon> temp = new List<Dungeon>();

			foreach (Dungeon dungeon in dungeons) {
				float distance = Vector2.Distance(new Vector2(currentDungeon.startX / currentDungeon.width, currentDungeon.startY / currentDungeon.height), new Vector2(dungeon.startX / dungeon.width, dungeon.startY / dungeon.height));

				if (distance > GarbageLevel) {
					dungeon.propObjects.ForEach((prop) => {
						Destroy(prop);
					});
					dungeon.propObjects.Clear();

					dungeon.monsterObjects.ForEach((monster) => {
						Destroy(monster);
					});
					dungeon.monsterObjects.Clear();

					ClearTiles(dungeon);

					temp.Add(dungeon);
				}
			}

			// Removal waits for a second loop, because changing dungeons inside the foreach would
			// throw.
			foreach (Dungeon dungeon in temp) {
				dungeons.Remove(dungeon);
			}

			temp.Clear();
		}

		// Find near dungeons
		void FindNearDungeons (Dungeon dungeon) {
			// Relinks a chunk to neighbours from the live list by comparing origins, which assumes
			// every chunk has the same width and height.
			if (dungeon == null) {
				return;
			}

			// Neighbours cleaned up since are dropped, so they are generated and the tile mask drawn again
			if (!Array.TrueForAll(new[] { dungeon.northDungeon, dungeon.northEastDungeon, dungeon.northWestDungeon, dungeon.westDungeon, dungeon.eastDungeon, dungeon.southDungeon, dungeon.southEastDungeon, dungeon.southWestDungeon }, dungeons.Contains)) {
				// Clearing the flag makes ExtendDungeon regenerate the missing chunks and rebuild
				// this chunk's mask; the side connection flags keep their values.
				dungeon.northDungeon = dungeon.northEastDungeon = dungeon.northWestDungeon = dungeon.westDungeon = dungeon.eastDungeon = dungeon.southDungeon = dungeon.southEastDungeon = dungeon.southWestDungeon = null;
				dungeon.isComputedTileMask = false;
			}

			// Each test matches one direction; a chunk whose startY equals this startY plus its
			// height lies directly north. If several chunks match a direction, the last one in the
			// list wins.
			for (int i = 0; i < dungeons.Count; i++) {
				if (dungeon.startX == dungeons[i].startX && dungeon.startY == dungeons[i].startY - dungeons[i].height) {
					dungeon.northDungeon = dungeons[i];
				}

				if (dungeon.startX == dungeons[i].startX && dungeon.startY == dungeons[i].startY + dungeons[i].height) {
					dungeon.southDungeon = dungeons[i];
				}

				if (dungeon.startX == dungeons[i].startX + dungeons[i].width && dungeon.startY == dungeons[i].startY) {
					dungeon.westDungeon = dungeons[i];
				}

				if (dungeon.startX == dungeons[i].startX - dungeons[i].width && dungeon.startY == dungeons[i].startY) {
					dungeon.eastDungeon = dungeons[i];
				}

				if (dungeon.startX == dungeons[i].startX + dungeons[i].width && dungeon.startY == dungeons[i].startY - dungeons[i].height) {
					dungeon.northWestDungeon = dungeons[i];
				}

				if (dungeon.startX == dungeons[i].startX - dungeons[i].width && dungeon.startY == dungeons[i].startY - dungeons[i].height) {
					dungeon.northEastDungeon = dungeons[i];
				}

				if (dungeon.startX == dungeons[i].startX - dungeons[i].width && dungeon.startY == dungeons[i].startY + dungeons[i].height) {
					dungeon.southEastDungeon = dungeons[i];
				}

				if (dungeon.startX == dungeons[i].startX + dungeons[i].width && dungeon.startY == dungeons[i].startY + dungeons[i].height) {
					dungeon.southWestDungeon = dungeons[i];
				}
			}
		}
		
		// Clear tiles
		void ClearTiles (Dungeon dungeon) {
			// Clears both tilemaps over the chunk's rectangle, with rows going down from startY
			// and columns going right from startX.
			for (int row = 0; row < dungeon.layers.tiles.GetLength(0); row++) {
				for (int col = 0; col < dungeon.layers.tiles.GetLength(1); col++) {
					Vector3Int position = new Vector3Int(dungeon.startX, dungeon.startY, 0) + new Vector3Int(col, -row, 0);

					groundTilemap.SetTile(position, null);
					wallsTilemap.SetTile(position, null);
				}
			}
		}

		// Draw tiles in tilemaps and store ground positions
		void DrawTiles (Dungeon dungeon) {
			// Clearing first removes ground and walls left by earlier draws, so a cell that
			// changes tilemap doesn't keep both tiles.
			ClearTiles(dungeon);

			for (int row = 0; row < dungeon.layers.tiles.GetLength(0); row++) {
				for (int col = 0; col < dungeon.layers.tiles.GetLength(1); col++) {
					Vector3Int position = new Vector3Int(dungeon.startX, dungeon.startY, 0) + new Vector3Int(col, -row, 0);

					Tile tile = GetTileById(dungeon.layers.tiles[row, col]);

					// Positions are appended on every draw, so a cell drawn twice is listed twice.
					if (tile != null && tile.sprite.name == "ground") groundTiles.Add(position);

					if (tile != null) {
						// Ids 0 and 46 go on the ground tilemap and every other mapped id on the
						// walls tilemap; ids with no tile are skipped.
						if (dungeon.layers.tiles[row, col] == 0 || dungeon.layers.tiles[row, col] == 46) {
							groundTilemap.SetTile(position, tile);
						} else {
							wallsTilemap.SetTile(position, tile);
						}
					}
				}
			}
		}

		// Draw props and store items
		void DrawProps (Dungeon dungeon) {
			for (int row = 0; row < dungeon.layers.props.GetLength(0); row++) {
				for (int col = 0; col < dungeon.layers.props.GetLength(1); col++) {
					Sprite sprite = GetPropById(dungeon.layers.props[row, col]);

					// Centre of the cell in world units: tileSize 1, origin (0, 40), row 2 and
					// column 3 give (3.5, 38.5).
					Vector3 position = new Vector3(dungeon.startX * dungeonData.tileSize, dungeon.startY * dungeonData.tileSize, 0) + new Vector3(col * dungeonData.tileSize, -row * dungeonData.tileSize, 0) + new Vector3(dungeonData.tileSize / 2f, dungeonData.tileSize / 2f, 0);

					if (sprite != null) {
						GameObject prop = Instantiate(propSprite, propsGroup.transform);
						prop.GetComponent<SpriteRenderer>().sprite = sprite;
						props.Add(new PropsObject {
							name = sprite.name,
							rend = prop.GetComponent<SpriteRenderer>()
						});
						prop.transform.position = position;
						// Puts the prop and all its children on "Layer 1"; GetComponentsInChildren
						// includes the prop's own transform.
						prop.layer = LayerMask.NameToLayer("Layer 1");

						Transform[] children = prop.GetComponentsInChildren<Transform>();
						for (int i = 0; i < children.Length; i++) children[i].gameObject.layer = LayerMask.NameToLayer("Layer 1");

						dungeon.propObjects.Add(prop);

						// The first prop with id 21, in any chunk, places the player; while player
						// is null the flag stays false and a later prop is used.
						if (!isSetPlayerPosition) {
							if (dungeon.layers.props[row, col] == 21) {
								if (player) {
									player.transform.position = position;
									isSetPlayerPosition = true;
								}
							}
						}
					}
				}
			}
		}

		// Draw monsters
		void DrawMonsters (Dungeon dungeon) {
			// Uses the same cell-centre formula as props; the loop bounds come from the props
			// layer while ids are read from the monsters layer, so both layers need the same
			// dimensions.
			for (int row = 0; row < dungeon.layers.props.GetLength(0); row++) {
				for (int col = 0; col < dungeon.layers.props.GetLength(1); col++) {
					Sprite sprite = GetMonsterById(dungeon.layers.monsters[row, col]);

					Vector3 position = new Vector3(dungeon.startX * dungeonData.tileSize, dungeon.startY * dungeonData.tileSize, 0) + new Vector3(col * dungeonData.tileSize, -row * dungeonData.tileSize, 0) + new Vector3(dungeonData.tileSize / 2f, dungeonData.tileSize / 2f, 0);

					if (sprite != null) {
						GameObject monster = Instantiate(monsterSprite, monstersGroup.transform);
						monster.GetComponent<SpriteRenderer>().sprite = sprite;
						monster.transform.position = position;
						dungeon.monsterObjects.Add(monster);
						monster.layer = LayerMask.NameToLayer("Layer 1");

						Transform[] children = monster.GetComponentsInChildren<Transform>();
						for (int i = 0; i < children.Length; i++) children[i].gameObject.layer = LayerMask.NameToLayer("Layer 1");
					}
				}
			}
		}

		// Get tile object by tile ID
		Tile GetTileById (int tileId) {
			// Maps mask ids to tiles from dungeonData, with several ids sharing one tile; any
			// unlisted id returns null, and DrawTiles skips it.
			switch (tileId) {
				case 0:
					return dungeonData.groundTile;
				case -1:
					return dungeonData.edgeTile;
				case -2:
					return dungeonData.holeTile;
				case -5:
					return dungeonData.nDoorTile;
				case -67:
					return dungeonData.sDoorTile;
				case -19:
					return dungeonData.eDoorTile;
				case -11:
					return dungeonData.wDoorTile;
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
					return dungeonData.sTile;
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
					return dungeonData.weTile;
				case 26:
				case 27:
					return dungeonData.nneeTile;
				case 28:
					return dungeonData.eTile;
				case 29:
				case 30:
					return dungeonData.nneeTile;
				case 31:
					return dungeonData.eTile;
				case 32:
					return dungeonData.nneeTile;
				case 33:
					return dungeonData.eTile;
				case 34:
				case 35:
					return dungeonData.nnwwTile;
				case 36:
					return dungeonData.wTile;
				case 37:
					return dungeonData.nnwwTile;
				case 38:
				case 39:
					return dungeonData.nnwwTile;
				case 40:
				case 41:
					return dungeonData.wTile;
				case 42:
				case 43:
					return dungeonData.nTile;
				case 44:
					return dungeonData.neTile;
				case 45:
					return dungeonData.nwTile;
				case 46:
					return dungeonData.allTile;
				case 47:
					return dungeonData.sTile;
				default:
					return null;
			}
		}

		// Get prop object by tile ID
		Sprite GetPropById (int tileId) {
			// Unlisted ids, including 0, return null, so DrawProps spawns nothing in that cell.
			switch (tileId) {
				case 1:
					return dungeonData.peak;
				case 2:
					return dungeonData.bone;
				case 5:
					return dungeonData.flag;
				case 3:
					return dungeonData.crateSilver;
				case 4:
					return dungeonData.crateWood;
				case 6:
					return dungeonData.handcuff1;
				case 7:
					return dungeonData.handcuff2;
				case 8:
					return dungeonData.lamp;
				case 9:
					return dungeonData.skull;
				case 10:
					return dungeonData.stoneLarge;
				case 11:
					return dungeonData.stoneSmall;
				case 12:
					return dungeonData.torch;
				case 13:
					return dungeonData.webLeft;
				case 14:
					return dungeonData.webRight;
				case 15:
					return dungeonData.healthLarge;
				case 16:
					return dungeonData.healthSmall;
				case 17:
					return dungeonData.keyGold;
				case 18:
					return dungeonData.keySilver;
				case 19:
					return dungeonData.manaLarge;
				case 20:
					return dungeonData.manaSmall;
				case 21:
					return dungeonData.ladder;
				default:
					return null;
			}
		}

		// Get monster object by tile ID
		Sprite GetMonsterById (int tileId) {
			// Unlisted ids return null, so the cell gets no monster.
			switch (tileId) {
				case 1:
					return dungeonData.bandit;
				case 2:
					return dungeonData.centaurFemale;
				case 3:
					return dungeonData.centaurMale;
				case 4:
					return dungeonData.mushroomLarge;
				case 5:
					return dungeonData.mushroomSmall;
				case 6:
					return dungeonData.skeleton;
				case 7:
					return dungeonData.troll;
				case 8:
					return dungeonData.wolf;
				default:
					return null;
			}
		}

		/// <summary>
		/// Exposes only the ground tilemap; the walls tilemap isn't reachable through this
		/// property.
		/// </summary>
		public Tilemap getTilemap {
			get {
				return groundTilemap;
			}
		}

		public TileBase getTestTile {
			get {
				// Resolves to dungeonData.holeTile.
				return GetTileById(-2);
			}
		}

		/// <summary>
		/// Pairs a spawned prop's sprite name with its renderer, so InitDungeonFromSemantic can
		/// swap the sprite later.
		/// </summary>
		class PropsObject {
			public string name;
			public SpriteRenderer rend;
		}
	}
}
