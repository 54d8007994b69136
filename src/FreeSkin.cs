/*
 * Turns deserialised skin file entries into a list of names with every ".png" removed. IsAvailable
 * then checks names by exact match and returns false until MakeList has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FreeSkin {
    public string skinfile;
}

[Serializable]
public class FreeSkinData {

    public FreeSkin[] skins;

    private List<string> skinList;

    public void MakeList() {
        skinList = new List<string>();
        for (int i = 0; i < skins.Length; i++) {
            // Replace strips ".png" anywhere in the name, e.g. "red.png" becomes "red".
            var skin = skins[i].skinfile.Replace(".png", string.Empty);
            skinList.Add(skin);
        }
    }

    public bool IsAvailable(string skinName) {
        if (skinList == null) {
            return false;
        }
        return skinList.IndexOf(skinName) != -1;
    }
}
