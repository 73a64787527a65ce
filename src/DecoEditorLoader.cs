/*
 * Builds a decoration editor palette and records a per-texture origin point for each decoration.
 * Start calls LoadPallette, which reads saved origins from DecoOrigins.txt in StreamingAssets and
 * hooks the category buttons and Tab3 tiles to the click handlers. A category click restarts the
 * LoadOverlays coroutine, which rebuilds a four-column grid of sprites from the Decorations
 * resources whose names contain the category plus an underscore. Clicking a tile stores the mouse
 * position as that texture's origin and rewrites the whole file. The handlers share lastOverlay
 * and decorationOrigins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class DecoEditorLoader : MonoBehaviour {
	
	public GameObject Header;
	public GameObject Pallette;

	/// <summary>
	/// Selected category name, used both as the resource-name filter and as the header text. It
	/// stays empty until a category button or the Tab3BG tab is clicked.
	/// </summary>
	private string lastOverlay = string.Empty;

	/// <summary>
	/// Keyed by texture name, with values in sprite-local units divided by the sprite scale.
	/// </summary>
	private Dictionary<string, Vector2> decorationOrigins;
	
	// Use this for initialization
	void Start () {
		LoadPallette();
	}

	void LoadPallette(){

		decorationOrigins = new Dictionary<string, Vector2>();

		string pathName = Application.streamingAssetsPath + "/DecoOrigins.txt";
		if(File.Exists(pathName)){
			string[] lines = File.ReadAllLines(pathName);
			foreach(string l in lines){
				// Each line must read "name;x;y". A line with fewer parts or an unparsable number
				// throws, and so does a repeated name passed to Add.
				string[] parts = l.Split(";"[0]);
				decorationOrigins.Add(parts[0],new Vector2(float.Parse(parts[1]),float.Parse(parts[2])));
			}
			print("Loaded Saved Origins");
		}

		Pallette.SetActive(true);
		Pallette.transform.Find("Tab3").gameObject.SetActive(true);
		
		Pallette.transform.Find("Tab3").Find("Toxic").GetComponent<tk2dUIItem>().OnClickUIItem += HandleOverlayClick;
		Pallette.transform.Find("Tab3").Find("Candy").GetComponent<tk2dUIItem>().OnClickUIItem += HandleOverlayClick;
		Pallette.transform.Find("Tab3").Find("Flora").GetComponent<tk2dUIItem>().OnClickUIItem += HandleOverlayClick;
		Pallette.transform.Find("Tab3").Find("Toys").GetComponent<tk2dUIItem>().OnClickUIItem += HandleOverlayClick;
		
		// Only direct children of Tab3 that have a tk2dUIItem are hooked. The four category
		// buttons get both handlers, but HandlePalletteClick ignores their names.
		foreach(Transform contentTile in Pallette.transform.Find("Tab3")){
			if(contentTile.GetComponent<tk2dUIItem>()){
				contentTile.GetComponent<tk2dUIItem>().OnClickUIItem += HandlePalletteClick;
			}
		}
		
	}

	void SaveDecorationOrigin(GameObject obj){

		string texture = obj.GetComponent<tk2dSpriteFromTexture>().texture.name;

		Vector2 newOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);


		// A temporary child converts the world-space click into obj's local space. It is destroyed
		// once the value has been read.
		GameObject originTest = new GameObject("measure");
		originTest.transform.parent = obj.transform;
		originTest.transform.position = newOrigin;

		Vector2 origin = originTest.transform.localPosition - (Vector3)Vector2.zero;

		// Dividing by the scale stores the origin in unscaled sprite units. For example, a local
		// offset of (64,32) at scale 0.5 is stored as (128,64).
		origin /= obj.transform.GetComponent<tk2dSprite>().scale.x;

		if(decorationOrigins.ContainsKey(texture)){
			decorationOrigins[texture] = origin;
		}else{
			decorationOrigins.Add(texture,origin);
		}

		print("Added New Origin for " + texture);
		Destroy(originTest);
		string newFile = string.Empty;

		string pathName = Application.streamingAssetsPath + "/DecoOrigins.txt";

		// Every entry is written as a "key;x;y" line, matching the format LoadPallette parses.
		foreach(System.Collections.Generic.KeyValuePair<string, Vector2> entry in decorationOrigins)
		{


			newFile += entry.Key + ";" + entry.Value.x + ";" + entry.Value.y;
			newFile += Environment.NewLine;

		}

		File.WriteAllText(pathName,newFile);

		print("Saved DecoOrigins.txt");

	}

	
	IEnumerator LoadOverlays(){

		Pallette.transform.Find("Tab3").Find("Scrollable").GetComponent<tk2dUIScrollableArea>().Value = 0;

		//Clear Items
		foreach(Transform contentTile in Pallette.transform.Find("Tab3").Find("Scrollable").Find("Content")){
			// Destroy is deferred to the end of the frame, so the old tiles still exist while this
			// loop runs.
			Destroy(contentTile.gameObject);
		}


		bool setHeader = false;
		
		int col = 0;
		int row = 0;
		
		// This loads every asset under Decorations; filtering by category happens below.
		foreach(UnityEngine.Object o in Resources.LoadAll("Decorations")){

			string s = o.name;


			if(setHeader == false){
				setHeader = true;
				GameObject header = (GameObject)GameObject.Instantiate(Header);
				header.layer = 10;
				header.transform.parent = Pallette.transform.Find("Tab3").Find("Scrollable").Find("Content");
				// The header is added before the first asset whether or not it matches. Row is 0
				// here, so it sits at y = -100, one row above the first tiles.
				header.transform.localPosition = new Vector3(0,-356 - (256*row)+256,-1);
				header.GetComponent<tk2dTextMesh>().text = lastOverlay;
			}

			
			if(s.Contains(lastOverlay + "_")){

				GameObject newTile = new GameObject("Decoration");
				newTile.layer = 10;
				newTile.name = "Decoration";
				newTile.transform.parent = Pallette.transform.Find("Tab3").Find("Scrollable").Find("Content");
				// Cells are 256 apart. Columns 0 to 3 give x = -400, -144, 112 and 368, and row n
				// gives y = -356 - 256n.
				newTile.transform.localPosition = new Vector3(-400 + 256*col,-356 - (256*row),-1);

				tk2dSprite texSprite = newTile.AddComponent<tk2dSprite>();
				
				tk2dSpriteFromTexture tex = newTile.AddComponent<tk2dSpriteFromTexture>();
				tex.texture = Resources.Load("Decorations/" + s) as Texture;
				tex.spriteCollectionSize.pixelsPerMeter = 1;

				// With one pixel per unit, building here lets GetBounds return the texture size in
				// pixels.
				tex.ForceBuild();

				newTile.AddComponent<BoxCollider>();

				BoxCollider collide = newTile.GetComponent<BoxCollider>();

				tk2dUIItem ui = newTile.AddComponent<tk2dUIItem>();
				
				ui.OnClickUIItem += HandlePalletteClick;

				
				
				// The smaller factor fits the sprite inside a 256 by 256 cell. For a 512x256
				// texture the extents are 256 and 128, giving factors 0.5 and 1; 0.5 is chosen,
				// for a 256x128 collider.
				float autoScaleX = 128/texSprite.GetBounds().extents.x;
				float autoScaleY = 128/texSprite.GetBounds().extents.y;
				
				if(autoScaleX < autoScaleY){
					collide.size = new Vector3(texSprite.GetBounds().extents.x*2*autoScaleX,texSprite.GetBounds().extents.y*2*autoScaleX,256);
					texSprite.scale = new Vector3(autoScaleX,autoScaleX,1);
				}else{
					collide.size = new Vector3(texSprite.GetBounds().extents.x*2*autoScaleY,texSprite.GetBounds().extents.y*2*autoScaleY,256);
					texSprite.scale = new Vector3(autoScaleY,autoScaleY,1);
				}

				col++;

				if(col > 3){
					row++;
					col = 0;
				}
				
				// The coroutine waits one frame per created tile; assets that don't match do not
				// wait.
				yield return null;
			}
		}
	}
	
	void HandleOverlayClick(tk2dUIItem clickedItem){
		
		// Clicking the current category again does nothing. Otherwise the running load is stopped
		// before the grid is rebuilt.
		if(lastOverlay != clickedItem.name){
			lastOverlay = clickedItem.name;
			StopCoroutine("LoadOverlays");
			StartCoroutine("LoadOverlays");
		}
	}
	
	void HandlePalletteClick(tk2dUIItem clickedItem){
		
		switch(clickedItem.name){
		case "Tab3BG":
			Pallette.transform.Find("Tab1").gameObject.SetActive(false);
			Pallette.transform.Find("Tab2").gameObject.SetActive(false);
			Pallette.transform.Find("Tab3").gameObject.SetActive(true);
			
			// The first time the tab opens, the Toxic category is loaded by default.
			if(lastOverlay == string.Empty){
				lastOverlay = "Toxic";
				StopCoroutine("LoadOverlays");
				StartCoroutine("LoadOverlays");
			}
			break;
			
		case "Decoration":
			SaveDecorationOrigin(clickedItem.gameObject);
			break;

		}
		
	}
}
