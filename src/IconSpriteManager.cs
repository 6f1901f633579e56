/*
 * Loads a two-column CSV resource at construction into a map from trimmed name to trimmed sprite
 * name, and answers lookups, returning null for a null, empty or unknown name.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CsvHandler;

public class IconSpriteManager
{
#region Initialization

	private TextAsset spriteCsv;
	private Dictionary<string, string> spriteList;
	private CsvAssetReader csvReader;
	
	public IconSpriteManager()
	{
		spriteList = new Dictionary<string, string>();
		spriteCsv = Resources.Load("Input Files/Sprites") as TextAsset;
		csvReader = new CsvAssetReader(spriteCsv.text);
		ReadFile();		
	}
		
#endregion

	private void ReadFile()
	{
		CsvRow row = new CsvRow();
		while(csvReader.ReadRow(row))
		{
			// Every row, the first included, becomes an entry; a repeated name makes
			// Dictionary.Add throw ArgumentException.
			spriteList.Add(((string)row[0]).Trim(), ((string)row[1]).Trim());
		}
	}
	
	public string GetSprite(string name)
	{
		if(!String.IsNullOrEmpty(name) && spriteList.ContainsKey(name))
			return spriteList[name];

		return null;
	}

}
