using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An area that spawns its bots when the game starts and keeps the living ones.
/// </summary>
public class SpawnZone : MonoBehaviour
{
    public GameObject botPrefab;
    public int count;
    public float radius;
    public List<Bot> spawnList;

    public void Init()
    {
        for (int i = 0; i < count; i++)
        {
            Bot bot = MainController.Instance.botController.CreatBot(botPrefab, GetRndPointInZone(), botPrefab.name);
            bot.spawnZone = this;
            spawnList.Add(bot);
            bot.Init();
        }
    }

    public Vector3 GetRndPointInZone()
    {
        return transform.position + new Vector3(UnityEngine.Random.Range(-radius, radius), 0, UnityEngine.Random.Range(-radius, radius));
    }
}
