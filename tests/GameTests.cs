/*
 * Each test rebuilds a scene with Load or Play and advances 0.02-second frames with Engine.Run or
 * Engine.Frame. It then checks bots, the player's hp and xp, the UI and the inventory. Load resets
 * the clock, the timers and the ads flag before loading, and loading kills whatever the previous
 * test left. Play also places the player and sets the bear zone before the first frame spawns the
 * bots.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx.Triggers;
using Xunit;

// One class: the tests share the engine's state and run one after another.
public class GameTests
{
    static MainController Load(int scene)
    {
        (Engine.time, AdsWrapper.initialized) = (0, false);
        // Otherwise delayed destroys and invokes from the previous test would fire in this one.
        Engine.timers.Clear();
        Scenes.Register();
        SceneManager.LoadScene(scene);
        return MainController.Instance;
    }

    // Scene 1 with the player placed before the first frame, which spawns the bots.
    static MainController Play(float x, float z, float seconds, bool bears = false)
    {
        MainController main = Load(1);
        main.player.transform.position = new Vector3(x, 1, z);
        main.botController.spawn_zones[2].gameObject.SetActive(bears);
        Engine.Run(seconds);
        return main;
    }

    /// <summary>
    /// A prefix match, because clones carry a suffix after the prefab name; an empty prefix takes
    /// every bot.
    /// </summary>
    static List<Bot> Bots(string name) => MainController.Instance.botController.botList.FindAll(b => b.name.StartsWith(name));

    [Fact]
    public void StartLoadsTheGameHalfASecondIn()
    {
        Load(0);
        // 0.42 s is 21 frames and 0.1 s five more, so the switch to the game must come between t =
        // 0.42 and 0.52.
        Engine.Run(0.42f);
        Assert.True(!AdsWrapper.initialized && Scenes.Find("Main") == null);
        Engine.Run(0.1f);
        Assert.True(AdsWrapper.initialized && Scenes.Find("Main") != null);
    }

    [Fact]
    public void ActiveZonesSpawnBotsOnTheGround()
    {
        Load(0);
        Engine.Run(0.6f);
        BotController bc = MainController.Instance.botController;
        // Three each for wolves and rabbits and none for the inactive bear zone; botList keeps
        // them zone by zone.
        Assert.Equal(new[] { 3, 3, 0 }, bc.spawn_zones.Select(z => z.spawnList.Count));
        Assert.Equal(bc.spawn_zones[0].spawnList.Concat(bc.spawn_zones[1].spawnList), bc.botList);
        Assert.All(bc.botList, b => Assert.True(b.name == b.spawnZone.botPrefab.name + "0.5" && b.transform.parent == bc.transformBotParent && b.transform.position.y == 1));
    }

    [Fact]
    public void NearBotsWakeFarOnesSleep()
    {
        MainController main = Play(0, 0, 1);
        Assert.All(main.botController.botList, b => Assert.True(b.anim.enabled));
        // Wolves stand about 45 from (75, 0) and rabbits about 105, either side of activeDistance
        // 50.
        main.player.transform.position = new Vector3(75, 1, 0);
        Engine.Run(10);
        Assert.All(Bots("Wolf"), b => Assert.True(b.anim.enabled));
        Assert.All(Bots("Rabbit"), b => Assert.False(b.anim.enabled));
    }

    [Fact]
    public void HuntersBiteOncePerPeriodThenGiveUp()
    {
        MainController main = Play(30, 0, 5.4f);
        // Three wolves, three bites each at 10 damage: 100 - 90 = 10 hp left.
        Assert.Equal(100 - 3 * 3 * 10, main.hp.Value);
        Assert.All(Bots("Wolf"), b => Assert.Equal(3, b.audioSorce.plays));
        // 48 away is beyond targetFindDistance 15, and 9.8 s outlasts missingTargetTime 5, so the
        // wolves are expected back in the normal state.
        main.player.transform.position = new Vector3(30, 1, 48);
        Engine.Run(9.8f);
        Assert.All(Bots("Wolf"), b => Assert.Equal(Bot.BotState.normal, b.state));
    }

    [Fact]
    public void HitBotChasesAndCowardFleesThenCalms()
    {
        MainController main = Play(0, 0, 0.1f, true);
        Bot bear = Bots("Bear")[0], rabbit = Bots("Rabbit")[0];
        // The bear is neither aggressive nor a coward, so only this hit should turn it on the
        // player, about 12 away at the origin.
        bear.attacable.HP.Value -= 5;
        Engine.Run(6);
        Assert.Equal(Bot.BotState.agressive, bear.state);
        Assert.True(main.hp.Value < 100);
        main.player.transform.position = rabbit.transform.position + new Vector3(1, 0, 0);
        rabbit.attacable.HP.Value -= 5;
        Engine.Run(1);
        Assert.True(rabbit.state == Bot.BotState.coward && rabbit.DistanceToPlayer() > 2);
        Engine.Run(5);
        Assert.True(rabbit.state == Bot.BotState.normal && rabbit.DistanceToPlayer() >= 15);
    }

    [Fact]
    public void KilledBotGivesXpAndGoesThreeSecondsLater()
    {
        MainController main = Play(0, 0, 1);
        Bot wolf = Bots("Wolf")[0];
        // HP 0 kills the wolf. One frame lets UI.Update show the queued message, and the wolf's 10
        // XP should reach main.xp.
        wolf.attacable.HP.Value = 0;
        Engine.Frame();
        Assert.True(main.xp.Value == 10 && main.ui.message == "Add 10 exp" && !wolf.agent.enabled && wolf.anim.asked.Contains("isDeath"));
        Assert.DoesNotContain(wolf, main.botController.botList.Concat(wolf.spawnZone.spawnList));
        Engine.Run(2.9f);
        // Null checks go through UnityEngine.Object's operator, so the wolf reads as null only
        // after its 3-second destroy timer has run.
        Assert.True(wolf != null);
        Engine.Run(0.2f);
        Assert.True(wolf == null);
    }

    [Fact]
    public async Task SpawnPointOffTheGroundStillLands()
    {
        SpawnZone zone = Play(0, 0, 0.1f).botController.spawn_zones[2];
        zone.transform.position = new Vector3(500, 10, 500);
        // (500, 10, 500) lies outside the ground's ±100, so no ray from the zone can hit it. Init
        // runs on a worker with a 5 s limit, so a spawn that never finishes fails the test instead
        // of hanging it.
        await Task.Run(zone.Init).WaitAsync(TimeSpan.FromSeconds(5));
        Assert.All(zone.spawnList, b => Assert.Equal(1, b.transform.position.y));
    }

    [Fact]
    public void BotNearThePlayerWandersOncePerTick()
    {
        Play(0, 0, 5.1f);
        Assert.All(Bots(""), b => Assert.Equal(2, b.anim.asked.Count(a => a.StartsWith("IdleType"))));
    }

    [Fact]
    public void HitObjectShowsIndicatorAndDropsOnceIntoInventory()
    {
        MainController main = Play(0, 0, 0.1f);
        Attackable tree = Scenes.Find("Tree").GetComponent<Attackable>();
        tree.HP.Value -= 20;
        // 50 hp less 20 leaves 30 of 50, shown with the lower-cased icon name.
        Assert.Equal(("tree_icon", "Tree", 30f, 50f), (main.ui.indicatorIcon.name, main.ui.indicatorName, main.ui.indicatorValue, main.ui.indicatorMax));
        Engine.Run(2.9f);
        // The indicator stays about 3 s: still shown at 2.9 s and hidden by 3.1 s.
        Assert.True(main.ui.isShowIndicator);
        Engine.Run(0.2f);
        Assert.False(main.ui.isShowIndicator);
        tree.HP.Value -= 30;
        // The previous hit brought HP to zero and this one takes it below, yet Wood must stay at
        // 3, because the drop is given only once.
        tree.HP.Value -= 10;
        Engine.Frame();
        Assert.True(main.inventory["Wood"] == 3 && tree.isDestroy.Value && tree == null);
    }

    [Fact]
    public void DismantledBlockReturnsToInventory()
    {
        MainController main = Play(0, 0, 0.1f);
        GameObject block = Scenes.Find("Block");
        block.GetComponent<Attackable>().HP.Value = 0;
        // No frame runs, so the inventory must change at once, and it holds the block itself
        // rather than its Stone drop.
        Assert.Equal(new Dictionary<string, int> { ["Block"] = 1 }, main.inventory);
    }

    [Fact]
    public void AdMessageReachesItsStreamWhichCompletesOnDestroy()
    {
        Load(1);
        Component tree = Scenes.Find("Tree").transform;
        var got = new List<string>();
        tree.OnShowRewAdsAsObservable().Subscribe(_ => got.Add("rew"), () => got.Add("done"));
        // OnShowAds feeds a different stream, so only the rewarded message and the completion on
        // destroy reach got.
        tree.gameObject.SendMessage("OnShowAds");
        tree.gameObject.SendMessage("OnShowRewAds");
        UnityEngine.Object.Destroy(tree.gameObject);
        Engine.Frame();
        Assert.Equal(new[] { "rew", "done" }, got);
    }

    [Fact]
    public void DestroyedComponentGetsEmptyStreamAndObjectKeepsOneTrigger()
    {
        Load(1);
        Component tree = Scenes.Find("Tree").transform;
        // Asking twice gives the same stream. After the object is destroyed, a new subscriber
        // completes at once.
        Assert.Same(tree.OnShowAdsAsObservable(), tree.OnShowAdsAsObservable());
        UnityEngine.Object.Destroy(tree.gameObject);
        Engine.Frame();
        bool completed = false;
        tree.OnShowAdsAsObservable().Subscribe(_ => { }, () => completed = true);
        Assert.True(completed);
    }
}
