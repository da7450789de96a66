/*
 * For each listed entry, PushAllItemInInventar adds its count to MainController's inventory under
 * the item object's name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What an object gives the player's inventory when it is destroyed.
/// </summary>
public class DropInfo : MonoBehaviour
{
    [Serializable]
    public class DropInfoCount
    {
        public SceneObject so;
        public int count;

        public DropInfoCount(SceneObject so, int count)
        {
            this.so = so;
            this.count = count;
        }
    }

    public List<DropInfoCount> dropList;

    public void PushAllItemInInventar()
    {
        Dictionary<string, int> inventory = MainController.Instance.inventory;
        foreach (DropInfoCount drop in dropList)
        {
            // A missing key leaves count at 0, so the first drop creates the entry: 3 Wood into an
            // empty inventory gives Wood = 3.
            inventory.TryGetValue(drop.so.name, out int count);
            inventory[drop.so.name] = count + drop.count;
        }
    }
}
