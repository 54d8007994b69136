/*
 * Runs a horn-sound picker. The static soundList maps horn names to CustomSounds entries. Start
 * adds the default horn, and Init adds one entry per shop horn item, with its clip loaded from
 * Resources under "Sound/Horn/". InitYourHorn rebuilds ownedHorns from stash items.
 * ClickButtonShow copies soundList's keys into listAllSounds and opens the canvas. NextClick and
 * BackClick then step currentIndex through that list, write the chosen name into the player's horn
 * setting, and switch between the use and shop buttons. lastIndex is set only in Init, so the
 * bounds used while stepping come from the last Init call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

[Serializable]
public class CustomDotGUI : MonoBehaviour
{
	private const string DEFAULT_HORN = "default";
	
	[HideInInspector]
	public static List<string> ownedHorns = new List<string> ();
	[HideInInspector]
	public static Dictionary<string, CustomSounds> soundList = new Dictionary<string, CustomSounds> ();

	[SerializeField]
	private GameObject canvasCustomGui;
	[SerializeField]
	private GameObject canvasNewGui;
	[SerializeField]
	private GameObject panelDot;
	[SerializeField]
	private GameObject panelSlither;
	[SerializeField]
	private GameObject buttonBack;
	[SerializeField]
	private Text soundsName;
	[SerializeField]
	private AudioSource hornAudio;
	[SerializeField]
	private GameObject usesButton;
	[SerializeField]
	private GameObject goToShopButton;
	[SerializeField]
	private DotPanel dotpanel;
	[SerializeField]
	private Navigation navigation;
	
	/// <summary>
	/// Rebuilt by ClickButtonShow and emptied by CloseButtonClick, so the picker can only step
	/// through it while the canvas is open.
	/// </summary>
	private List<string> listAllSounds;
	private Dictionary<string, string> knownHorns;

	private static int lastIndex;
	private int currentIndex;
	
	void Start()
	{
		canvasCustomGui.SetActive(false);
		panelSlither.SetActive(false);
		buttonBack.SetActive(false);
		panelDot.SetActive(true);
		
		// The guard keeps a second Start, or a soundList that is already filled, from throwing on
		// a duplicate key.
		if (!soundList.ContainsKey(DEFAULT_HORN))
		{
			soundList.Add(DEFAULT_HORN, InitDefaultHorn());
		}
		
		ownedHorns.Add(DEFAULT_HORN);
		
		// Indices here follow soundList's enumeration order, the same order listAllSounds is built
		// from, so currentIndex points at the same horn in both.
		List<CustomSounds> sounds = soundList.Values.ToList();
		
		for (int i = 0; i < sounds.Count; i++)
		{
			// Matches the saved horn setting by name; the return keeps currentIndex on the
			// matching horn.
			if (sounds[i].Name == GameManager.GM.playerSettings.horn)
			{
				soundsName.text = sounds[i].Name;    
				currentIndex = i;
				return;
			}
		}
		
		// ownedHorns[0] is the default horn when the list was empty before the Add above, or after
		// InitYourHorn rebuilt it, since both paths put it first.
		soundsName.text = (soundList[ownedHorns[0]]).Name;
		currentIndex = 0;
	}

	public void Init()
	{
		List<Item> hornItems = ProfilesManager.items.GetAllHorn();
		// splitList[i] is the horn name taken from hornItems[i].category, so the two lists stay
		// index-aligned.
		List<string> splitList = Split(hornItems);

		for (int i = 0, j = hornItems.Count; i < j; i++)
		{
			// Resources.Load returns null when no clip exists at this path, so an entry can hold a
			// null clip.
			var audio = Resources.Load<AudioClip>("Sound/Horn/" + splitList[i]);
			
			// With category "horn_x_coins", the name is "x" and SplitType gives "coins". With
			// "horn_x_money_y", the name is "x" and the type is "money_y".
			CustomSounds sound = new CustomSounds (i, splitList [i], audio, SplitType (hornItems[i].category));
			
			// If a name is already a key, for example after a repeated Init, the first entry is
			// kept and the new one is dropped.
			if (!soundList.ContainsKey(splitList[i]))
			{
				soundList.Add(splitList[i], sound);
			}
		}
		
		listAllSounds = ToList ();
		// Last valid index. With 5 sounds, lastIndex is 4 and the valid range is 0..4.
		lastIndex = listAllSounds.Count - 1;
	}

	public void InitYourHorn(StashItem[] item)
	{
		ownedHorns.Clear();
		ownedHorns.Add(DEFAULT_HORN);
		
		for (int i = 0; i < item.Length; i++)
		{
			bool hornCategory = item[i].category.Contains("horn");
			if (hornCategory)
			{
				// Takes the second "_"-separated part of the stash id as the horn name:
				// "horn_x_coins" gives "x". The id needs at least two parts.
				string[] itemHorn = item[i].id.Split(new string[] {"_"}, StringSplitOptions.None);
				ownedHorns.Add(itemHorn[1]);
			}
		}
		// knownHorns maps each soundList key to itself.
		knownHorns = ToDictionary();
	}
	
	public void ClickButtonShow()
	{
		knownHorns = ToDictionary();
		listAllSounds = new List<string>(soundList.Keys);
		
		canvasCustomGui.SetActive(true);
		canvasNewGui.SetActive(false);
		buttonBack.SetActive(true);	
		dotpanel.Init();
	}
		
	public void CloseButtonClick()
	{
		knownHorns.Clear();
		// After this, NextClick, BackClick and PlayCLick index an empty list until ClickButtonShow
		// runs again.
		listAllSounds.Clear();
		canvasCustomGui.SetActive(false);
		canvasNewGui.SetActive(true);
		buttonBack.SetActive(false);
	}
	
	 public void GoToShopClick()
    {
		CloseButtonClick();
        navigation.GoToTabAfterEnable(ShopTab.BEEPS_TAB);
        navigation.GoToShop();
    }
	
	public void UsesClick()
	{
		// The selection was already written to playerSettings.horn while stepping; this call only
		// persists it.
		GameManager.GM.playerSettings.Save();
	}
	
	public void NextClick()
	{		
		// Moving past the last index wraps to 0. With lastIndex 4, index 4 goes to 0.
		if (lastIndex == currentIndex)
		{
			currentIndex = 0;	
		}
		else if (lastIndex > currentIndex)		
		{
			currentIndex++;			
		}
		else
		{
			// Reached only when currentIndex is above lastIndex, for example after soundList
			// shrank; it restarts at 0.
			currentIndex = 0;
		}
		
		soundsName.text = listAllSounds[currentIndex];
		// The choice takes effect right away, even for a horn that isn't owned; only the use
		// button is gated.
		GameManager.GM.playerSettings.horn = listAllSounds[currentIndex];
		
		// The purchase key rebuilds the item category from name and type: "x" with type "coins"
		// gives "horn_x_coins". The default horn has an empty type, so its own check decides.
		usesButton.SetActive(ProfilesManager.items.IsPurchased("horn_" + soundsName.text + "_" + soundList[soundsName.text].Type) || listAllSounds[currentIndex] == DEFAULT_HORN);
		// The exact complement of the use button, so exactly one of the two is active.
		goToShopButton.SetActive(!ProfilesManager.items.IsPurchased("horn_" + soundsName.text + "_" + soundList[soundsName.text].Type) && !(listAllSounds[currentIndex] == DEFAULT_HORN));
	}
	
	public void BackClick()
	{
		// Moving back from 0 wraps to the last index. With lastIndex 4, index 0 goes to 4.
		if (currentIndex == 0)
		{
			currentIndex = lastIndex;	
		}
		else if (currentIndex <= lastIndex)		
		{
			currentIndex--;
		}
		
		soundsName.text = listAllSounds[currentIndex];		
		GameManager.GM.playerSettings.horn = listAllSounds[currentIndex];
		
		usesButton.SetActive(ProfilesManager.items.IsPurchased("horn_" + soundsName.text + "_" + soundList[soundsName.text].Type) || listAllSounds[currentIndex] == DEFAULT_HORN);
		goToShopButton.SetActive(!ProfilesManager.items.IsPurchased("horn_" + soundsName.text + "_" + soundList[soundsName.text].Type) && !(listAllSounds[currentIndex] == DEFAULT_HORN));
	}
	
	public void PlayCLick()
	{
		// The clip is found by name through listAllSounds, so this also relies on ClickButtonShow
		// having filled it.
		hornAudio.clip = soundList[listAllSounds[currentIndex]].sound;
		hornAudio.Play();
	}

	public void DotClick()
	{
		panelDot.SetActive(true);
		panelSlither.SetActive(false);
	}
	
	public void SlitherClick()
	{
		panelDot.SetActive(false);
		panelSlither.SetActive(true);
	}

	/// <summary>
	/// The default entry gets id 0 and an empty type, which matches no purchase key.
	/// </summary>
	CustomSounds InitDefaultHorn()
	{
		var clip = Resources.Load<AudioClip>("Sound/Horn/" + DEFAULT_HORN);
		
		CustomSounds sound = new CustomSounds(0, DEFAULT_HORN, clip, string.Empty);
		
		return sound;
	}

	/// <summary>
	/// Returns one name per item, in the same order, taken from the second "_"-separated part of
	/// its category.
	/// </summary>
	public static List<string> Split(List<Item> hornItem)
	{
		List<string> hornNames = new List<string>();
		for (int i = 0; i < hornItem.Count; i++)
		{
			string[] param = hornItem[i].category.Split(new string[] {"_"}, StringSplitOptions.None);
			hornNames.Add(param[1]);
		}
		return hornNames;
	}

	string SplitType(string type)
	{
		string[] parts = type.Split(new string[] {"_"}, StringSplitOptions.None);
		// Needs at least three parts, and four for "money": "horn_x_money_y" returns "money_y".
		// Any other third part returns a fixed fallback string.
		if (parts[2] == "coins")
		{
			return parts[2];
		}
		
		if (parts[2] == "money")
		{
			return parts[2] + "_" + parts[3];
		}
		
		return "dupa";
	}

	Dictionary<string, string> ToDictionary()
	{
		Dictionary<string, string> newDictionary = new Dictionary<string, string>();
		
		foreach(KeyValuePair<string, CustomSounds> entry in soundList)
		{
			newDictionary.Add(entry.Key, entry.Key);
		}
		
		return newDictionary;
	}

	List<string> ToList()
	{
		List<string> newList = new List<string>();
		
		foreach(KeyValuePair<string, CustomSounds> entry in soundList)
		{
			// Uses each entry's Name; since Name equals the key, this matches the key list that
			// ClickButtonShow builds.
			newList.Add(entry.Value.Name);
		}
		return newList;
	}
}

[Serializable]
public class CustomSoundData
{
    [SerializeField]
    public CustomJson[] sounds;
}

public class ExportJSON
{
    public CustomJson[] sounds;
}

[Serializable]
public class CustomJson
{
    public int id;
    public string name;
    public string path;
}



/// <summary>
/// Holds a horn's id, name, clip and purchase type. Only the clip can be changed after
/// construction.
/// </summary>
public class CustomSounds
{
	private int id;
    private string name;
	private string type;
    public AudioClip sound;

    public CustomSounds()
    {
        // With no arguments, the id is -1 and every other field is empty or null.
        id = -1;
        name = string.Empty;
        sound = null;
		type = string.Empty;
    }

    public CustomSounds(int id, string name, AudioClip sound, string type)
    {
        this.id = id;
        this.name = name;
        this.sound = sound;
		this.type = type;
    }

    public int Id
    {
        get { return this.id; }
      
    }

    public string Name
    {
        get { return this.name; }
    }

    public string Type
    {
        get { return this.type; }
    }
}
