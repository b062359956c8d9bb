/*
 * Asset holding an ordered list of titled links that can be created from the editor menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class HelpUrlList : ScriptableObject
{
    [System.Serializable]
    public class Item
    {
        public string Title;
        public string Url;
    }

    public List<Item> Items = new List<Item>();
}
