// The start: Unity's part only. It registers the scenes, built in code, loads scene 0, runs frames
// and takes the player's typed commands.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;

// Register must run before LoadScene, which calls the registered builders by index: 0 is the
// Loader, 1 the game. A second call returns at once, so the tests can call it again.
Scenes.Register();
SceneManager.LoadScene(0);
Console.WriteLine("commands: wait SECONDS | move X Z | hit NAME DAMAGE | send NAME MESSAGE");
// Each typed line is handled, then exactly one frame runs and the state prints. Even a wrong
// command therefore advances time by 0.02 s. The loop ends when input closes and ReadLine gives
// null.
for (string line; (line = Console.ReadLine()) != null; Engine.Frame(), Scenes.Print())
{
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Words after the command become numbers, and a word that doesn't parse becomes NaN; for
    // example "hit Tree 20" gives n = [NaN, 20].
    float[] n = w.Skip(1).Select(a => float.TryParse(a, out float v) ? v : float.NaN).ToArray();
    // Only three-word commands look up a target, by exact name among active objects, so inactive
    // prefabs and item templates can't be hit or sent to.
    GameObject target = w.Length == 3 ? Scenes.Find(w[1]) : null;
    // Each pattern fixes the word count before n is indexed, so n[0] exists wherever it is read.
    // NaN >= 0 is false, which turns away "wait abc", and "wait 1" runs about 50 frames before the
    // loop's own one. A sum is NaN when either part is, so move needs both numbers. Hit and send
    // reach their own branches only after the missing-name check has ruled out a null target.
    if (w is ["wait", _] && n[0] >= 0) Engine.Run(n[0]);
    else if (w is ["move", _, _] && MainController.Instance != null && n[0] + n[1] is not float.NaN)
        MainController.Instance.player.transform.position = new Vector3(n[0], 1, n[1]);
    else if (w is ["hit" or "send", _, _] && target == null) Console.WriteLine("no object named " + w[1]);
    else if (w is ["hit", _, _] && target.GetComponent<Attackable>() != null && n[1] is not float.NaN)
        target.GetComponent<Attackable>().HP.Value -= n[1];
    else if (w is ["send", _, _]) target.SendMessage(w[2]);
    else Console.WriteLine("wrong command: " + line);
}

/// <summary>
/// Builds the scenes in code and gives the console its view of the game state.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        if (SceneManager.scenes.Count > 0) return;
        // "ground" goes after "Default", so NameToLayer("ground") returns 1.
        LayerMask.layers.Add("ground");
        SceneManager.scenes.Add(() => new GameObject("Loader").AddComponent<loadFirstScene>());
        SceneManager.scenes.Add(BuildGame);
    }

    // Each bot: name, HP, state, awake or asleep, distance to the player, last trigger.
    public static void Print()
    {
        MainController main = MainController.Instance;
        // Instance is set in Awake and never cleared, but a destroyed MainController compares
        // equal to null. Once the game scene is gone, this branch therefore still reports loading.
        if (main == null) { Console.WriteLine($"t={Engine.time:F2} loading, ads set up: {AdsWrapper.initialized}"); return; }
        Console.WriteLine($"t={Engine.time:F2} hp={main.hp.Value} xp={main.xp.Value} inventory: {string.Join(", ", main.inventory.Select(i => i.Key + " x" + i.Value))}");
        if (main.ui.isShowIndicator) Console.WriteLine($"indicator: {main.ui.indicatorIcon.name} {main.ui.indicatorName} {main.ui.indicatorValue}/{main.ui.indicatorMax}");
        if (main.ui.message != null) Console.WriteLine("message: " + main.ui.message);
        // The last entry in asked without '=' is the last trigger, since SetFloat records
        // name=value pairs. A disabled Animator shows as asleep.
        foreach (Bot b in main.botController.botList)
            Console.WriteLine($"  {b.name} HP {b.attacable.HP.Value} {b.state} {(b.anim.enabled ? "awake" : "asleep")} at {b.DistanceToPlayer():F1} {b.anim.asked.LastOrDefault(a => !a.Contains('='))}");
    }

    /// <summary>
    /// Takes the first match in creation order and skips inactive objects such as bot prefabs and
    /// drop templates.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.Find(g => g.name == name && g.activeInHierarchy);

    static void BuildGame()
    {
        // The ground box is 200 wide and 2 tall around the origin, so its top is y = 1, where
        // landed bots stand. It spans ±100, wider than mapSize's ±90.
        var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("ground") };
        ground.AddComponent<BoxCollider>().size = new Vector3(200, 2, 200);
        // While building, AddComponent wakes nothing, so all of Main's fields are set before its
        // Awake and Start run once LoadScene wakes the scene.
        var main = new GameObject("Main").AddComponent<MainController>();
        main.player = new GameObject("Player");
        main.player.transform.position = new Vector3(0, 1, 0);
        main.hp.Value = 100;
        main.mapSize = new Vector3(90, 50, 90);
        main.ui = main.gameObject.AddComponent<UI>();
        main.botController = main.gameObject.AddComponent<BotController>();
        main.botController.transformBotParent = new GameObject("Bots").transform;
        main.botController.spawn_zones = new[]
        {
            Zone("WolfZone", new Vector3(30, 10, 0), Bot("Wolf", true, false), 3),
            Zone("RabbitZone", new Vector3(-30, 10, 0), Bot("Rabbit", false, true), 3),
            Zone("BearZone", new Vector3(0, 10, 12), Bot("Bear", false, false), 2),
        };
        // The bear zone starts inactive and spawns nothing unless reactivated before the first
        // frame, as the tests do.
        main.botController.spawn_zones[2].gameObject.SetActive(false);
        Thing("Tree", new Vector3(10, 1, 10), 50, Thing("Wood", default, 0), 3);
        Thing("Block", new Vector3(-10, 1, 10), 20, Thing("Stone", default, 0), 2).gameObject.AddComponent<BuildItem>();
        var ads = new[] { ("OnShowAds", main.OnShowAdsAsObservable()), ("OnShowRewAds", main.OnShowRewAdsAsObservable()),
            ("OnShowInterstitial", main.OnShowInterstitialAsObservable()), ("OnShowPeriodicAds", main.OnShowPeriodicAdsAsObservable()) };
        foreach (var (message, stream) in ads) stream.Subscribe(_ => Console.WriteLine(message + " reached Main"));
    }

    static SpawnZone Zone(string name, Vector3 position, GameObject prefab, int count)
    {
        var zone = new GameObject(name).AddComponent<SpawnZone>();
        zone.transform.position = position;
        zone.botPrefab = prefab;
        zone.count = count;
        // Spawn points fall within ±1.5 of the zone's centre in x and z, at the zone's height of
        // 10.
        zone.radius = 1.5f;
        return zone;
    }

    // An item (no hp, inactive), or an object that can be hit and drops count of drop.
    static SceneObject Thing(string name, Vector3 position, float hp, SceneObject drop = null, int count = 0)
    {
        var so = new GameObject(name).AddComponent<SceneObject>();
        so.transform.position = position;
        // For example "Tree" gets the icon name "tree_icon".
        so.icon = new Sprite { name = name.ToLower() + "_icon" };
        // A template is only referenced from DropInfo entries, which use its name as the inventory
        // key.
        if (hp == 0) so.gameObject.SetActive(false);
        else
        {
            so.gameObject.AddComponent<Attackable>().HP.Value = hp;
            so.gameObject.AddComponent<DropInfo>().dropList.Add(new DropInfo.DropInfoCount(drop, count));
        }
        return so;
    }

    // Bot prefabs are inactive objects that BotController.CreatBot clones.
    static GameObject Bot(string name, bool agressive, bool coward)
    {
        // The prefab is a 40-hp Thing dropping one "<name>Skin" item, so each clone carries its
        // own Attackable and DropInfo.
        var bot = Thing(name, default, 40, Thing(name + "Skin", default, 0), 1).gameObject.AddComponent<Bot>();
        bot.gameObject.SetActive(false);
        var mouth = new GameObject("Mouth");
        mouth.transform.parent = bot.transform;
        mouth.transform.position = new Vector3(0, 0.5f, 0.8f);
        bot.so = bot.GetComponent<SceneObject>();
        bot.attacable = bot.GetComponent<Attackable>();
        bot.agent = bot.gameObject.AddComponent<NavMeshAgent>();
        bot.mouthTrans = mouth.transform;
        bot.anim = bot.gameObject.AddComponent<Animator>();
        bot.audioSorce = bot.gameObject.AddComponent<AudioSource>();
        (bot.atackDamage, bot.atackRange, bot.atackFrequencyTime, bot.timeAnimAtack) = (10, 1.5f, 2, 0.5f);
        (bot.speedMove, bot.speedMoveRun, bot.stepDistance, bot.kMobility, bot.notLeaveSelfZone) = (1, 3, 3, 0.3f, true);
        (bot.targetFindDistance, bot.missingTargetTime, bot.activeDistance) = (15, 5, 50);
        (bot.isAgressive, bot.isCoward, bot.XP) = (agressive, coward, 10);
        return bot.gameObject;
    }
}
