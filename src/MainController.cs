using UnityEngine;
using UniRx;
using System.Collections.Generic;

/// <summary>
/// The game scene's hub: the player's state and inventory, the UI, and the bots it starts.
/// </summary>
public class MainController : MonoBehaviour
{
    public static MainController Instance;
    public BotController botController;
    public GameObject player;
    public FloatReactiveProperty hp;
    public FloatReactiveProperty xp;
    public UI ui;
    // Seconds left before the indicator hides.
    public FloatReactiveProperty timeShowIndicator;
    // Half the map's width and length around this object; y is the height random rays start from.
    public Vector3 mapSize;
    // Item name to count.
    public Dictionary<string, int> inventory;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        botController.Init();
    }

    void Update()
    {
        if (timeShowIndicator.Value <= 0) return;
        timeShowIndicator.Value -= Time.deltaTime;
        if (timeShowIndicator.Value <= 0) ui.isShowIndicator = false;
    }

    public Vector3 randPos()
    {
        return transform.position + new Vector3(UnityEngine.Random.Range(-mapSize.x, mapSize.x), mapSize.y, UnityEngine.Random.Range(-mapSize.z, mapSize.z));
    }
}
