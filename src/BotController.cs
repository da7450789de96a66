/*
 * Keeps the list of live bots: Init starts each active spawn zone, CreatBot instantiates a prefab
 * under a shared parent and records its Bot, and DestroyBot unregisters one and destroys it three
 * seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class BotController : MonoBehaviour {
	public Transform transformBotParent;
    public SpawnZone[] spawn_zones;
    public List<Bot> botList;

    public void Init() {
        foreach (SpawnZone zone in spawn_zones) {
            if (zone.gameObject.activeSelf) zone.Init();
        }
    }

    public Bot CreatBot(GameObject prefab, Vector3 position, string name_ob) {
        GameObject bot = Instantiate(prefab);
        bot.transform.parent = transformBotParent;
        bot.transform.position = position;
        // Appends unscaled time to one decimal, so 12.34 s gives suffix 12.3.
        bot.name = name_ob + Time.unscaledTime.ToString("F1");
        bot.SetActive(true);
        botList.Add(bot.GetComponent<Bot>());
        return bot.GetComponent<Bot>();
    }

    public void DestroyBot(Bot bot) {
        botList.Remove(bot);
        Destroy(bot.gameObject, 3);
    }
}
