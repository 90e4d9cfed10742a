/*
 * Weapon catalog that is read from and written to XML with XmlSerializer. Each WeaponAttribute
 * holds three upgrade tracks, and each track is an array of levels (value and price) plus a
 * current index; its stat and price properties read through that index. On first run, Load copies
 * the bundled weapons resource to weapons.xml under the persistent data path and parses it. On
 * later runs Merge lays the saved ownership and levels over a fresh parse of the bundled file.
 * Load then records the highest top-level stats and builds Weapons, with primaries first and
 * secondaries after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class WeaponAttribute
{
	public string Name { get; set; }
	public int WeaponArrayIndex { get; set; }
	
	public bool IsOwned { get; set; }
	public int Price { get; set; }
	public int Force { get; set; }
	public int Texture { get; set; }	

	public float BaseAmmoPrice { get; set; }
	[XmlIgnore]
	public float AmmoClipPrice
	{
		get{ return BaseAmmoPrice; }		
	}
	
	/// <summary>
	/// Returns the value at the current level. A CurrentLevel outside the Level array throws
	/// IndexOutOfRangeException.
	/// </summary>
	[XmlIgnore]
	public float Damage
	{
		get
		{
			return DamageUpgradeInfo.Current;
		}
	}
	
	[XmlIgnore]
	public float DamageMax
	{
		get
		{
			return DamageUpgradeInfo.DamageUpgrades[DamageLevelMax].Value;
		}
	}
	
	[XmlIgnore]
	public int DamageLevel
	{
		get
		{
			return DamageUpgradeInfo.DamageLevel;
		}
		set
		{
			DamageUpgradeInfo.DamageLevel = value;
		}
	}
	
	/// <summary>
	/// This is the index of the last level. With no Level elements it is -1, and DamageMax then
	/// throws.
	/// </summary>
	[XmlIgnore]
	public int DamageLevelMax
	{
		get
		{
			return DamageUpgradeInfo.DamageUpgrades.Length - 1;
		}
	}
	
	[XmlIgnore]
	public bool IsDamageUpgradeable
	{
		get
		{
			return DamageLevel < DamageLevelMax;
		}
	}
	
	/// <summary>
	/// Returns the price of the next level, or -1 at the top. With three levels at level 1 it
	/// returns entry 2's price; at level 2 it returns -1.
	/// </summary>
	public float DamageUpgradePrice
	{
		get
		{
			if(IsDamageUpgradeable)
			{
				return DamageUpgradeInfo.DamageUpgrades[DamageLevel + 1].Price;
			}
			else return -1;
		}
	}
	
	/// <summary>
	/// Neither clip-size property reads ClipSizeUpgradeInfo; every weapon reports 9979. Load's
	/// MaxClipSize is therefore 9979 once any weapon exists.
	/// </summary>
	[XmlIgnore]
	public float ClipSize
	{
		get
		{
			return 9979;
		}
	}
	
	[XmlIgnore]
	public float ClipSizeMax
	{
		get
		{
			return 9979;
		}
	}
	
	[XmlIgnore]
	public int ClipSizeLevel
	{
		get
		{
			return ClipSizeUpgradeInfo.ClipSizeLevel;
		}
		set
		{
			ClipSizeUpgradeInfo.ClipSizeLevel = value;
		}
	}
	
	[XmlIgnore]
	public int ClipSizeLevelMax
	{
		get
		{
			return ClipSizeUpgradeInfo.ClipSizeUpgrades.Length - 1;
		}
	}
	
	[XmlIgnore]
	public bool IsClipSizeUpgradeable
	{
		get
		{
			return ClipSizeLevel < ClipSizeLevelMax;
		}
	}
	
	[XmlIgnore]
	public float ClipSizeUpgradePrice
	{
		get
		{
			if(IsClipSizeUpgradeable)
			{
				return ClipSizeUpgradeInfo.ClipSizeUpgrades[ClipSizeLevel + 1].Price;
			}
			else return -1;
		}
	}
	
	[XmlIgnore]
	public float Range
	{
		get
		{
			return RangeUpgradeInfo.Current;
		}
	}
	
	[XmlIgnore]
	public float RangeMax
	{
		get
		{
			return RangeUpgradeInfo.RangeUpgrades[RangeLevelMax].Value;
		}
	}
	
	[XmlIgnore]
	public int RangeLevel
	{
		get
		{
			return RangeUpgradeInfo.RangeLevel;
		}
		set
		{
			RangeUpgradeInfo.RangeLevel = value;
		}
	}
	
	[XmlIgnore]
	public int RangeLevelMax
	{
		get
		{
			return RangeUpgradeInfo.RangeUpgrades.Length - 1;
		}
	}
	
	[XmlIgnore]
	public bool IsRangeUpgradeable
	{
		get
		{
			return RangeLevel < RangeLevelMax;
		}
	}
	
	[XmlIgnore]
	public float RangeUpgradePrice
	{
		get
		{
			if(IsRangeUpgradeable)
			{
				return RangeUpgradeInfo.RangeUpgrades[RangeLevel + 1].Price;
			}
			else return -1;
		}
	}
	
	[XmlElement("Damage")]
	public DamageUpgradeInfo DamageUpgradeInfo { get; set; } 
	
	[XmlElement("ClipSize")]
	public ClipSizeUpgradeInfo ClipSizeUpgradeInfo { get; set; }
	
	[XmlElement("Range")]
	public RangeUpgradeInfo RangeUpgradeInfo { get; set; }
	
	/// <summary>
	/// Upgrade the specified weapon propert and returns the new value.
	/// </summary>
	/// <param name="upgradeType">
	/// A <see cref="UpgradeType"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	public float Upgrade(UpgradeType upgradeType)
	{
		// Each case raises one level, capped at the last index, and returns the new value; at the
		// top the level stays and the same value comes back. An unmatched value changes nothing
		// and returns 0. ClipSize always returns 9979.
		switch(upgradeType)
		{
		case UpgradeType.Damage:
			DamageLevel = Mathf.Min(DamageUpgradeInfo.DamageLevel + 1, DamageLevelMax);
			return Damage;
		case UpgradeType.Range:
			RangeLevel = Mathf.Min(RangeUpgradeInfo.RangeLevel + 1, RangeLevelMax);
			return Range;
		case UpgradeType.ClipSize:
			ClipSizeLevel = Mathf.Min(ClipSizeUpgradeInfo.ClipSizeLevel + 1, ClipSizeLevelMax);
			return ClipSize;
		}
		return 0;
	}
	
	public override string ToString()
	{
		return Name + ":: Texture: " + Texture + "; Price: " + Price + "; IsOwned: " + IsOwned + "; Damage: " + Damage +
			"; Clip Size: " + ClipSize + "; Range: " + Range + "\n";
	}
}

/// <summary>
/// One upgrade track: the Level elements in order, plus CurrentLevel as an index into them that
/// Current reads. The clip-size and range classes below have the same shape.
/// </summary>
public class DamageUpgradeInfo
{
	
	[XmlElement("Level")]
	public UpgradeLevel[] DamageUpgrades { get; set; }
	
	[XmlAttribute("CurrentLevel")]
	public int DamageLevel { get; set; }
	
	[XmlIgnore]
	public float Current
	{
		get
		{
			return DamageUpgrades[DamageLevel].Value;
		}
	}
	
}

public class ClipSizeUpgradeInfo
{
	
	[XmlElement("Level")]
	public UpgradeLevel[] ClipSizeUpgrades { get; set; }
	
	[XmlAttribute("CurrentLevel")]
	public int ClipSizeLevel { get; set; }
	
	[XmlIgnore]
	public float Current
	{
		get
		{
			return ClipSizeUpgrades[ClipSizeLevel].Value;
		}
	}
	
}

public class RangeUpgradeInfo
{
	
	[XmlElement("Level")]
	public UpgradeLevel[] RangeUpgrades { get; set; }
	
	[XmlAttribute("CurrentLevel")]
	public int RangeLevel { get; set; }
	
	[XmlIgnore]
	public float Current
	{
		get
		{
			return RangeUpgrades[RangeLevel].Value;
		}
	}
}

/// <summary>
/// One step of a track. Value is the stat at that step, and Price is what the upgrade-price
/// properties report for reaching it.
/// </summary>
public class UpgradeLevel
{
	[XmlAttribute("Value")]
	public float Value { get; set; }
	[XmlAttribute("Price")]
	public float Price { get; set; }
}

[XmlRoot("Weapons")]
public class WeaponAttributes
{
	[XmlArray("PrimaryWeapons"), XmlArrayItem("Weapon")]
	public List<WeaponAttribute> PrimaryWeapons { get; set; }
	[XmlArray("SecondaryWeapons"), XmlArrayItem("Weapon")]
	public List<WeaponAttribute> SecondaryWeapons { get; set; }
	
	[XmlIgnore]
	public List<WeaponAttribute> Weapons { get; private set; }
	
	[XmlIgnore]
	public float MaxDamage { get; private set; }
	[XmlIgnore]
	public float MaxClipSize { get; private set; }
	[XmlIgnore]
	public float MaxRange { get; private set; }
	
	/// <summary>
	/// XmlSerializer runs this constructor before filling properties, so a deserialized object
	/// starts with empty lists and zero maxima until Load sets them.
	/// </summary>
	public WeaponAttributes()
	{
		MaxDamage = 0f;
		MaxClipSize = 0f;
		MaxRange = 0f;
		
		PrimaryWeapons = new List<WeaponAttribute>();
		SecondaryWeapons = new List<WeaponAttribute>();
		Weapons = new List<WeaponAttribute>();
	}
	
	/// <summary>
	/// Load weapon attributes from xml file.
	/// </summary>
	/// <returns>
	/// A <see cref="WeaponAttributes"/>
	/// </returns>
	
	public static WeaponAttributes Load(bool merge = false, string mergeContents = "")
	{
		WeaponAttributes newWeapons = new WeaponAttributes();
		
		// With merge set, only mergeContents is parsed and no file is read. This keeps the two
		// calls from Merge from looping back into Merge.
		if(merge)
		{
			newWeapons = XMLOp.DeserializeFromString<WeaponAttributes>(mergeContents) as WeaponAttributes;
		}
		else
		{
			string persistentPath = Path.Combine(Application.persistentDataPath, "weapons.xml");		
			// On first run the resource is copied and then read back from disk. Later runs take
			// the Merge path, which also rewrites the file.
			if(!FileTools.Exists(persistentPath))
			{
				CopyToPersistentPath();
				
				string fileContents = FileTools.Read(Path.Combine(Application.persistentDataPath, "weapons.xml"));
				newWeapons = XMLOp.DeserializeFromString<WeaponAttributes>(fileContents) as WeaponAttributes;
			}
			else
			{
				newWeapons = Merge();
			}
		}
		
		// Finds the largest top-level value of each stat across both lists. The results start at
		// 0, so only positive values are ever recorded.
		for(int i = 0; i < newWeapons.PrimaryWeapons.Count; i++)
		{
			if(newWeapons.PrimaryWeapons[i].DamageMax > newWeapons.MaxDamage)
			{
				newWeapons.MaxDamage = newWeapons.PrimaryWeapons[i].DamageMax;
			}
			
			if(newWeapons.PrimaryWeapons[i].ClipSizeMax > newWeapons.MaxClipSize)
			{
				newWeapons.MaxClipSize = newWeapons.PrimaryWeapons[i].ClipSizeMax;
			}
			
			if(newWeapons.PrimaryWeapons[i].RangeMax > newWeapons.MaxRange)
			{
				newWeapons.MaxRange = newWeapons.PrimaryWeapons[i].RangeMax;
			}
		}
		
		for(int i = 0; i < newWeapons.SecondaryWeapons.Count; i++)
		{
			if(newWeapons.SecondaryWeapons[i].DamageMax > newWeapons.MaxDamage)
			{
				newWeapons.MaxDamage = newWeapons.SecondaryWeapons[i].DamageMax;
			}
			
			if(newWeapons.SecondaryWeapons[i].ClipSizeMax > newWeapons.MaxClipSize)
			{
				newWeapons.MaxClipSize = newWeapons.SecondaryWeapons[i].ClipSizeMax;
			}
			
			if(newWeapons.SecondaryWeapons[i].RangeMax > newWeapons.MaxRange)
			{
				newWeapons.MaxRange = newWeapons.SecondaryWeapons[i].RangeMax;
			}
		}
		
		// Weapons is a new list holding the same objects, primaries first. With 5 primaries,
		// secondary 2 sits at index 7, and a change to a weapon shows through both views.
		List<WeaponAttribute> al = new List<WeaponAttribute>(newWeapons.PrimaryWeapons.Count + newWeapons.SecondaryWeapons.Count);
		al.AddRange(newWeapons.PrimaryWeapons);
		al.AddRange(newWeapons.SecondaryWeapons);
		
		newWeapons.Weapons = al;
		
		return newWeapons;
	}
	
	/// <summary>
	/// Saves weapon attributes to file.
	/// </summary>
	public void Save()
	{	
		// Only serializable members are written, with levels going out as CurrentLevel attributes.
		// Any existing file is overwritten.
		XMLOp.Serialize(this, Path.Combine(Application.persistentDataPath, "weapons.xml"));
	}
	
	public override string ToString ()
	{
		string res = string.Empty;
		for(int i = 0; i < PrimaryWeapons.Count; i++)
		{
			res += PrimaryWeapons[i].ToString();
		}
		
		for(int i = 0; i < SecondaryWeapons.Count; i++)
		{
			res += SecondaryWeapons[i].ToString();
		}
		
		return res;
	}
	
	public static WeaponAttributes Merge()
	{
		string originalFileContents;
		string persistentFileContents;
		
		TextAsset taw = Resources.Load<TextAsset>("weapons");
		originalFileContents = taw.text;
		persistentFileContents = FileTools.Read(Path.Combine(Application.persistentDataPath, "weapons.xml"));
		
		WeaponAttributes ooriginalfile = Load(true, originalFileContents);
		WeaponAttributes opersistentfile = Load(true, persistentFileContents);
		
		// Weapons are matched by list position, not by Name. Saved ownership and levels are copied
		// onto the bundled entry at the same index, while prices and level values come from the
		// bundled file. Bundled entries past the saved count keep their defaults, and saved
		// entries past the bundled count are dropped.
		for(int i = 0; i < ooriginalfile.PrimaryWeapons.Count; i++)
		{
			if(opersistentfile.PrimaryWeapons.Count > i)
			{
				ooriginalfile.PrimaryWeapons[i].IsOwned = opersistentfile.PrimaryWeapons[i].IsOwned;
				ooriginalfile.PrimaryWeapons[i].DamageUpgradeInfo.DamageLevel = opersistentfile.PrimaryWeapons[i].DamageUpgradeInfo.DamageLevel;
				ooriginalfile.PrimaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel = opersistentfile.PrimaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel;
				ooriginalfile.PrimaryWeapons[i].RangeUpgradeInfo.RangeLevel = opersistentfile.PrimaryWeapons[i].RangeUpgradeInfo.RangeLevel;
			}			
		}
			
		for(int i = 0; i < ooriginalfile.SecondaryWeapons.Count; i++)
		{
			if(opersistentfile.SecondaryWeapons.Count > i)
			{
				ooriginalfile.SecondaryWeapons[i].IsOwned = opersistentfile.SecondaryWeapons[i].IsOwned;
				ooriginalfile.SecondaryWeapons[i].DamageUpgradeInfo.DamageLevel = opersistentfile.SecondaryWeapons[i].DamageUpgradeInfo.DamageLevel;
				ooriginalfile.SecondaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel = opersistentfile.SecondaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel;
				ooriginalfile.SecondaryWeapons[i].RangeUpgradeInfo.RangeLevel = opersistentfile.SecondaryWeapons[i].RangeUpgradeInfo.RangeLevel;
			}			
		}
		
		// Writing the result back brings the persistent file in line with the bundled catalog.
		ooriginalfile.Save();
		
		return ooriginalfile;
	}
	
	private static void CopyToPersistentPath()
	{
		string saveFile = Path.Combine(Application.persistentDataPath, "weapons.xml");
	
		// Writes only when no save exists, so calling this after the first run never overwrites
		// progress.
		if(!FileTools.Exists(saveFile))
		{
			TextAsset taw = Resources.Load<TextAsset>("weapons");
			string fc = taw.text;
			FileTools.Write(saveFile, fc);
		}
	}
}
