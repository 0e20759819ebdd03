using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A plain class, not a component. It holds two maps of the same items, one keyed by name and one
/// by identifier.
/// </summary>
public class LevelEditorInventory {

    //A struct that is used to handle an individual item
    public struct Item {
        public string identifier;
        public string path;
        public string name;
    }

    //This dictionary stores all the information
    Dictionary<string, Item> inventory;

    //This is a cheeky dictionary i made specifically for quicker access times
	Dictionary<string, Item> searchInventory;

	public LevelEditorInventory() {
        inventory = new Dictionary<string, Item>();

        // Identifiers must be unique, because GenerateLookup's Add throws ArgumentException on a
        // duplicate.
        inventory.Add("TeleportNorth", new Item() { identifier = "A", path = "Modules/TeleportNorth", name = "TeleportNorth" });
        inventory.Add("WireVertical", new Item() { identifier = "B", path = "Modules/WireVertical", name = "WireVertical" });

		//Add all the extra functionality using the list we just made.
		GenerateLookup();
	}

	void GenerateLookup () {
        //Because we are storing just all the information in a big list, we need to make a second, much speedier way to access the individual elements
        //This function does that

		searchInventory = new Dictionary<string, Item>();

		foreach(KeyValuePair<string, Item> pair in inventory) {
			// Identifiers become keys, so each item is reachable by its identifier as well as its
			// name.
			searchInventory.Add(inventory[pair.Key].identifier, inventory[pair.Key]);
		}
	}

    //We use this to quickly grab information from one of the identifier values. This utilises our super fast lookup dictionary
    public Item FindItem (string identifier) {
		if (searchInventory.ContainsKey(identifier)) {
            return searchInventory[identifier];
		}

        // An unknown identifier returns a default Item whose fields are all null.
        return new Item();
	}

    //We utilise this if we want to get the value that defines what an item is which we don't have stored anywhere
	public string GetIdentifier (string name) {
		if (inventory.ContainsKey(name)) {
			return inventory[name].identifier;
		}
		
		// An unknown name returns "0".
		return "0";
	}
}
