/*
 * Checks battle rules by playing level scenes through the Play and Host helpers, then reading the
 * game's singletons, scene objects, UI text and PlayerPrefs. Each test starts with Play.Level,
 * advances simulated time with Play.Wait, and drives input with Play.Tap, Play.Key and Host.Click.
 * Polling loops cap their waits so that a stalled game fails an assertion instead of hanging.
 * Stand pulls one enemy from the pool and pins it at a point. Field reads private EnemyScript
 * state, and Screen turns a ground point into the pixel a tap on TapField must hit.
 */
using System;
using Object = UnityEngine.Object;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Waves, control points, boosts, pause, the level's end and focus loss, played in the player's level scenes.</summary>
public class BattleTests
{
    static int Energy => SystemInLevel.instance.economy.energy;
    static int Lives => SystemInLevel.instance.economy.live;

    /// <summary>A pooled enemy of a spawner (0 the level's first kind, 1 its second), standing still at a point.</summary>
    static EnemyScript Stand(int spawner, Vector3 at)
    {
        // Enemies already present are recorded first, so the one CallObject brings in can be found
        // as the first enemy missing from this set.
        var before = Object.FindObjectsOfType<EnemyScript>().ToHashSet();
        PoolEnemies.instance.CallObject((byte)spawner, Play.Object("Hex01/Launch").transform, Play.Object("Path/Lane0"));
        EnemyScript e = Object.FindObjectsOfType<EnemyScript>().First(x => !before.Contains(x));
        // Speed 0 keeps the enemy on the given spot, overriding the launch position and lane that
        // CallObject assigned.
        e.speed = 0f;
        e.transform.position = at;
        Play.Wait(0.1f);
        return e;
    }

    /// <summary>
    /// GetField looks only at non-public instance fields declared on EnemyScript itself; a name it
    /// doesn't find gives null, and the GetValue call then throws.
    /// </summary>
    static T Field<T>(EnemyScript o, string name) =>
        (T)typeof(EnemyScript).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    /// <summary>Screen coordinates of a ground point under the level's camera, which looks straight down from 50 up.</summary>
    static (float x, float y) Screen(Vector3 world)
    {
        // tan(30°) is half of a 60° vertical view, so at 50 up the visible ground reaches about
        // 28.87 units above and below the centre; the 1280/720 ratio widens that to about 51.32
        // sideways.
        float half = 50f * (float)Math.Tan(30.0 * Math.PI / 180.0);
        // World x maps to screen x and world z to screen y, both about a 640×360 centre; for
        // example (1, 0, 1) gives roughly (652.5, 372.5).
        return (640f + world.x / (half * 1280f / 720f) * 640f, 360f + world.z / half * 360f);
    }

    [Fact]
    public void WaveEnemiesWalkTheirLaneTakeALifeAtItsEndAndAKillPaysAndReturnsToThePool()
    {
        Play.Level(2);
        // The first tap opens the PanelWave confirmation, and the second tap confirms the wave and
        // closes the panel.
        Play.Tap("WaveBtn");
        Assert.True(Play.Active("PanelWave"));
        Play.Tap("WaveBtn");
        Assert.False(Play.Active("PanelWave"));
        Play.Wait(1f);
        EnemyScript walker = Object.FindObjectsOfType<EnemyScript>().First();
        Vector3 start = walker.transform.position;
        Play.Wait(5f);
        // After 5 s the first enemy must have moved more than 10 units toward lower z along its
        // lane.
        Assert.True(walker.transform.position.z < start.z - 10f);
        Play.Wait(25f);
        // After 30 s in all, at least one enemy has reached the lane's end and taken a life; the
        // HUD must show the same count.
        Assert.True(Lives < 20);
        Assert.Equal((Lives).ToString(), Play.Text("HUD/Lives"));

        EnemyScript target = Object.FindObjectsOfType<EnemyScript>().First();
        int before = Energy;
        // An overkill hit pays the enemy's energy at once and deactivates it, and half a second
        // later it sits at FolderEnemies with full hp, ready for reuse.
        target.Damage(1000f, TypeDamage.bullet, true, null);
        Assert.Equal(before + target.energy, Energy);
        Assert.False(target.gameObject.activeSelf);
        Play.Wait(0.5f);
        Assert.Equal(Play.Object("FolderEnemies").transform.position, target.transform.position);
        Assert.Equal(target.maxHp, target.curHp);
    }

    [Fact]
    public void CancelWaveClosesTheConfirmationAnEarlyCallPaysByTheTimeLeftAndTheNextWaveStartsByItself()
    {
        Play.Level(2);
        // Setting the third entry of this spawner's countInWave to zero lets the preview for wave
        // 2 show an empty count for the second kind.
        Play.Object("Mission0/Spawner0Roach").GetComponent<CreateEnemy>().countInWave[2] = 0;
        Play.Tap("WaveBtn");
        Play.Tap("BtnCancelWave");
        Assert.False(Play.Active("PanelWave"));
        Play.Tap("WaveBtn");
        Play.Tap("WaveBtn");
        // Waits up to 20 s for the first wave to begin; after 3 s more, calling the next wave
        // early must pay the 35 energy that the bonus label shows.
        for (int i = 0; i < 200 && StaffEnemy.instance.numWave == 0; i++) Play.Wait(0.1f);
        Play.Wait(3f);
        int before = Energy;
        Play.Tap("WaveBtn");
        Play.Tap("WaveBtn");
        Assert.Equal(35, Energy - before);
        Assert.Equal("35", Play.Text("NextWaveBonus/Energy"));
        // Waits up to 30 s for the second wave to start without a tap; newWave stays false right
        // after the start and becomes true within 11 s.
        for (int i = 0; i < 300 && StaffEnemy.instance.numWave == 1; i++) Play.Wait(0.1f);
        Assert.Equal(2, StaffEnemy.instance.numWave);
        Assert.Equal("x3", Play.Text("Preview/Enemy0/Count"));
        Assert.Equal("", Play.Text("Preview/Enemy1/Count"));
        Assert.False(StaffEnemy.instance.newWave);
        Play.Wait(11f);
        Assert.True(StaffEnemy.instance.newWave);
    }

    [Fact]
    public void EnemyManagerSendsPacksOfItsTwoKindsAlongItsThreeWays()
    {
        Play.Level(3);
        int before = Object.FindObjectsOfType<EnemyScript>().Length;
        Play.Tap("BtnEnemyWave");
        // No enemy may appear within 1.9 s of the tap. Enemies counted later are those with no
        // parent transform, which the test treats as the ones sent onto a way.
        Play.Wait(1.9f);
        Assert.Equal(before, Object.FindObjectsOfType<EnemyScript>().Length);
        Play.Wait(6f);
        EnemyScript[] sent = Object.FindObjectsOfType<EnemyScript>().Where(e => e.transform.parent == null).ToArray();
        Assert.Contains(sent, e => e is Roach);
        Assert.Contains(sent, e => e is Impuls);
        Assert.True(sent.Select(e => e.wayPoint.name).Distinct().Count() >= 2);
        Assert.All(sent, e => Assert.Equal("Ways", e.wayPoint.transform.parent.name));
    }

    [Fact]
    public void CapturedPointTurnsRedAndAGreenRecapturePaysFiftyEnergy()
    {
        Play.Level(2, 1);
        Play.Wait(1f);
        // Mission 1 of level 2 starts with 3 control points held. An enemy standing on Point0 for
        // 1.5 s turns it to colour state 2 and drops the count to 2.
        Assert.Equal(3, SystemInLevel.instance.point);
        PointScore point = Play.Object("Points/Point0").GetComponent<PointScore>();
        EnemyScript enemy = Stand(0, point.transform.position);
        Play.Wait(1.5f);
        Assert.Equal(2, point.memoryCol);
        Assert.Equal(2, SystemInLevel.instance.point);
        enemy.Damage(1000f, TypeDamage.bullet, false, null);
        int before = Energy;
        Play.Summon(0, "Hex03");
        Play.Wait(1.5f);
        Assert.Equal(1, point.memoryCol);
        // The summoned tower costs 100 and the recapture pays 50, so the total energy change is
        // −50.
        Assert.Equal(before - 100 + 50, Energy);
        Assert.Equal(3, SystemInLevel.instance.point);
        Assert.Contains("up", Play.Object("Point0/Up").GetComponent<Animator>().triggers);
    }

    [Fact]
    public void LosingEveryPointLosesMissionOne()
    {
        Play.Level(2, 1);
        Play.Wait(4f);
        // One still enemy is placed on each control point; within 6 s, losing every point must
        // raise defeat and start the Defeat panel's move animation.
        foreach (PointScore p in Object.FindObjectsOfType<PointScore>()) Stand(0, p.transform.position);
        Play.Wait(6f);
        Assert.True(SystemInLevel.instance.defeat);
        Assert.True(Play.Object("Defeat").GetComponent<Animator>().GetBool("move"));
    }

    [Fact]
    public void HealBoostRestoresTowersInItsRadiusSavesTheCountAndCoolsDown()
    {
        Play.Level(1, 0, ("boostHp", 2));
        CannonType mg = Play.Summon(0, "Hex03");
        CannonType far = Play.Summon(0, "Hex11");
        // Both towers are of the same kind and take the same acid hit. far stays at 40 afterwards,
        // so both sat at 40, and the healed tower gains 50 to reach 90.
        mg.hpScr.Damage(60f, TypeDamage.acid);
        far.hpScr.Damage(60f, TypeDamage.acid);
        Assert.Equal("2", Play.Text("BoostHp/Count"));
        Play.Tap("BoostHp");
        Assert.True(Play.Active("TapField"));
        // The tap lands at Level.HexPosition(2), beside mg on Hex03, while far on Hex11 is outside
        // the heal radius.
        var (x, y) = Screen(Level.HexPosition(2));
        Assert.True(Host.Click("TapField", x, y));
        Assert.Equal(90f, mg.hpScr.curHp);
        Assert.Equal(40f, far.hpScr.curHp);
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "smallHp(Clone)" && p.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("boostHp"));
        Assert.Equal("1", Play.Text("BoostHp/Count"));
        Assert.False(Play.Active("TapField"));
        // A second tap straight after use doesn't open TapField, because the boost is cooling
        // down; once 10.5 s have passed, it opens again.
        Play.Tap("BoostHp");
        Assert.False(Play.Active("TapField"));
        Play.Wait(10.5f);
        Play.Tap("BoostHp");
        Assert.True(Play.Active("TapField"));
    }

    [Fact]
    public void LaserBoostBurnsEnemiesAtTheTapAndEnergyBoostAddsEnergy()
    {
        Play.Level(2, 0, ("boostLaser", 1), ("boostEnergy", 1));
        EnemyScript enemy = Stand(0, new Vector3(0f, 0f, 0f));
        Play.Tap("BoostLaser");
        // The tap at (1, 0, 1) is about 1.4 units from the enemy at the origin, close enough for
        // the laser to burn it.
        var (x, y) = Screen(new Vector3(1f, 0f, 1f));
        Host.Click("TapField", x, y);
        Assert.Equal(0, PlayerPrefs.GetInt("boostLaser"));
        Assert.False(enemy.gameObject.activeSelf);
        // With the last laser used, the saved count drops to 0 and the button turns grey.
        Assert.Equal(Color.grey, Play.Object("BoostLaser").GetComponent<Image>().color);
        int before = Energy;
        Play.Tap("BoostEnergy");
        Play.Wait(2.5f);
        // The energy boost adds 100, given within 2.5 s, and uses up its saved count.
        Assert.Equal(before + 100, Energy);
        Assert.Equal(0, PlayerPrefs.GetInt("boostEnergy"));
    }

    [Fact]
    public void PauseFreezesTimeContinueResumesAndQuitAsksFirst()
    {
        Play.Level(2);
        Play.Tap("BtnPause");
        Play.Tap("BtnContinue");
        Play.Wait(1f);
        Assert.Equal(1f, Time.timeScale);
        Play.Summon(1, "Hex03");
        Copter drone = Object.FindObjectOfType<Copter>();
        Play.Wait(2f);
        Play.Tap("BtnPause");
        Assert.True(Play.Object("PanelPause").GetComponent<Animator>().GetBool("move"));
        Play.Wait(1f);
        // Pausing raises the panel's move flag at once, but timeScale is checked only after 1 s of
        // waiting.
        Assert.Equal(0f, Time.timeScale);
        drone.enemy = Stand(0, new Vector3(0f, 0f, 0f));
        Play.Wait(2f);
        // While paused, the drone is given a fresh enemy as its target; after 2 s that enemy must
        // still have full hp.
        Assert.Equal(drone.enemy.maxHp, drone.enemy.curHp);
        Play.Tap("BtnContinue");
        Assert.Equal(1f, Time.timeScale);
        Play.Tap("PanelPause/quit");
        Assert.True(Play.Active("PanelAsk"));
        Assert.Equal("QUIT", Play.Text("PanelAsk/Ask"));
        Play.Tap("PanelAsk/No");
        Assert.False(Play.Active("PanelAsk"));
        // Quit and retry share PanelAsk, and only the question text changes; confirming retry
        // reloads Level02 with energy back at 300.
        Play.Tap("PanelPause/retry");
        Assert.Equal("RETRY", Play.Text("PanelAsk/Ask"));
        Play.Tap("PanelAsk/Yes");
        Play.Wait(1f);
        Assert.Equal("Level02", Play.Scene);
        Assert.Equal(300, Energy);
        Play.Tap("PanelPause/quit");
        Play.Tap("PanelAsk/Yes");
        // Confirming quit shows the loading screen, reaches MainMenu within 1 s, and hides the
        // loading screen within 7 more seconds.
        Assert.True(Play.Active("LoadingScreen/Loading"));
        Play.Wait(1f);
        Assert.Equal("MainMenu", Play.Scene);
        Play.Wait(7f);
        Assert.False(Play.Active("LoadingScreen/Loading"));
    }

    [Fact]
    public void AllEnemiesGoneGivesVictoryStarsCountedCoinsAndTheNextFlag()
    {
        Play.Level(2, 0, ("lastOpenFlag", 1));
        Play.Summon(0, "Hex03");
        Play.Summon(2, "Hex04");
        Play.Tap("WaveBtn");
        Play.Tap("WaveBtn");
        // Polls every 0.5 s for up to 120 s until the Victory panel starts moving.
        for (int i = 0; i < 240 && !Play.Object("Victory").GetComponent<Animator>().GetBool("move"); i++) Play.Wait(0.5f);
        Assert.True(Play.Object("Victory").GetComponent<Animator>().GetBool("move"));
        Play.Wait(10f);
        int lives = Lives;
        // The prize and stars depend on lives left: 20 gives 1000 and 3 stars, 10 to 19 gives 500
        // and 2, fewer gives 250 and 1. For example, 15 lives must leave 3500 coins and 2 stars.
        int price = lives == 20 ? 1000 : lives >= 10 ? 500 : 250;
        int stars = lives == 20 ? 3 : lives >= 10 ? 2 : 1;
        Assert.Equal(3000 + price, PlayerPrefs.GetInt("coins"));
        Assert.Equal((3000 + price).ToString(), Play.Text("Victory/GlobalMoney"));
        // Winning this level moves lastOpenFlag from 1 to 2.
        Assert.Equal(2, PlayerPrefs.GetInt("lastOpenFlag"));
        Assert.Equal(stars, PlayerPrefs.GetInt("numLvl1"));
        Assert.Equal(1, PlayerPrefs.GetInt("WasVictory"));
        Assert.Equal(SystemInLevel.instance.v.stGold, Play.Object("Victory/Star1").GetComponent<Image>().color);
        Assert.True(Play.Object("Victory/BtnMenu").GetComponent<Button>().interactable);
        Play.Tap("Victory/BtnMenu");
        Play.Wait(1f);
        Assert.Equal("MainMenu", Play.Scene);
    }

    [Fact]
    public void NoLivesLeftGivesDefeatPayingATenthAndTheDefeatButtonsRetry()
    {
        Play.Level(5, 2);
        Assert.Equal(10, Lives);
        // Twelve losses against 10 lives must leave the count at 0, not negative.
        for (int i = 0; i < 12; i++) SystemInLevel.instance.MinusLive();
        Assert.Equal(0, Lives);
        Play.Wait(0.1f);
        Assert.True(SystemInLevel.instance.defeat);
        Play.Wait(8f);
        // The defeat pays 200 over the 3000 coins that the test expects, and it keeps lastOpenFlag
        // at 0.
        Assert.Equal(3200, PlayerPrefs.GetInt("coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("lastOpenFlag"));
        Assert.True(Play.Object("BtnRetry").GetComponent<Button>().interactable);
        Play.Tap("BtnRetry");
        Play.Wait(1f);
        Assert.Equal("Level05", Play.Scene);
        Assert.False(SystemInLevel.instance.defeat);

        Play.Level(11);
        Play.Tap("WaveBtn");
        Play.Tap("WaveBtn");
        // Waits up to 120 s for defeat, then 20 s more. By then no enemy may remain, victory must
        // never have started, and only 100 coins are added.
        for (int i = 0; i < 240 && !SystemInLevel.instance.defeat; i++) Play.Wait(0.5f);
        Play.Wait(20f);
        Assert.Empty(Object.FindObjectsOfType<EnemyScript>());
        Assert.False(Play.Object("Victory").GetComponent<Animator>().GetBool("move"));
        Assert.Equal(3100, PlayerPrefs.GetInt("coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("WasVictory"));
    }

    [Fact]
    public void KeysBWinAndTheReplayOfAStarredLevelPaysLess()
    {
        Play.Level(2, 0, ("lastOpenFlag", 5), ("numLvl1", 2));
        Play.Key("B");
        Play.Wait(8f);
        // Key B wins at once. Replaying a level with 2 stars pays 500 and raises the stars to 3,
        // and lastOpenFlag stays at 5 because it is already past this level.
        Assert.Equal(3500, PlayerPrefs.GetInt("coins"));
        Assert.Equal(3, PlayerPrefs.GetInt("numLvl1"));
        Assert.Equal(5, PlayerPrefs.GetInt("lastOpenFlag"));

        Play.Level(2, 0, ("lastOpenFlag", 5), ("numLvl1", 3));
        Play.Key("B");
        Play.Wait(8f);
        // Replaying a level that already has 3 stars pays only 100.
        Assert.Equal(3100, PlayerPrefs.GetInt("coins"));

        Play.Level(2);
        // Raising priceVictoryLvl before the win shows that the paid prize is read from the
        // economy at victory time.
        SystemInLevel.instance.economy.priceVictoryLvl = 16000;
        Play.Key("B");
        Play.Wait(8f);
        Assert.Equal(3000 + 16000, PlayerPrefs.GetInt("coins"));
        Assert.True(Play.Object("Victory/BtnMenu").GetComponent<Button>().interactable);
    }

    [Fact]
    public void MissionsOneAndTwoCutReplaysByTheirSavedResult()
    {
        Play.Level(2, 1, ("starsMission_2_1", 2));
        Play.Key("B");
        Play.Wait(8f);
        // Mission 1, with a saved result of 2, pays 1500 less 375. It then sets numLvl1 to 4 and
        // resets its saved result to 0.
        Assert.Equal(3000 + 1500 - 375, PlayerPrefs.GetInt("coins"));
        Assert.Equal(4, PlayerPrefs.GetInt("numLvl1"));
        Assert.Equal(0, PlayerPrefs.GetInt("starsMission_2_1"));

        Play.Level(2, 2, ("starsMission_3_1", 0));
        Play.Key("B");
        Play.Wait(8f);
        // Mission 2, with a saved result of 0, pays 200 and sets numLvl1 to 5.
        Assert.Equal(3000 + 200, PlayerPrefs.GetInt("coins"));
        Assert.Equal(5, PlayerPrefs.GetInt("numLvl1"));
    }

    [Fact]
    public void KeyAStartsTheVictoryCheckAtOnce()
    {
        Play.Level(2);
        Play.Key("A");
        Play.Wait(1f);
        // Key A must start the HUD's move trigger within a second, without waiting for enemies to
        // be cleared.
        Assert.Contains("move", Play.Object("HUD").GetComponent<Animator>().triggers);
    }

    [Fact]
    public void FromTheFifthGameAnAdPlaysBeforeLeavingAndThenFinishesTheAction()
    {
        Play.Level(2, 0, ("amountGame", 4));
        // Loading the level has already counted it, turning the seeded 4 into 5.
        Assert.Equal(5, PlayerPrefs.GetInt("amountGame"));
        string output = Play.Output(() =>
        {
            Play.Tap("PanelPause/quit");
            Play.Tap("PanelAsk/Yes");
            Play.Wait(1f);
        });
        // At the fifth game the quit is routed through a rewarded ad; once it finishes, the menu
        // loads and the game count resets to 0.
        Assert.Contains("Ad shown: rewardedVideo (Finished)", output);
        Assert.Equal("MainMenu", Play.Scene);
        Assert.Equal(0, PlayerPrefs.GetInt("amountGame"));

        // With purchase set to yes and dataGame set to done, no ad text is logged and the retry
        // reloads the level directly.
        Play.Level(2, 0, ("amountGame", 4), ("purchase", "yes"), ("dataGame", "done"));
        output = Play.Output(() => { Play.Tap("PanelPause/retry"); Play.Tap("PanelAsk/Yes"); Play.Wait(1f); });
        Assert.DoesNotContain("Ad shown", output);
        Assert.Equal("Level02", Play.Scene);
    }

    [Fact]
    public void RetryWithEnergyThroughTheAdAddsAnEnergyBoostAndReloads()
    {
        Play.Level(5, 2);
        // Ten losses use up all 10 lives of mission 2, and the 8 s wait lets the defeat panel and
        // its buttons become ready.
        for (int i = 0; i < 10; i++) SystemInLevel.instance.MinusLive();
        Play.Wait(8f);
        Play.Tap("BtnRetryEnergy");
        Play.Wait(3f);
        // Retrying through the ad saves one energy boost, which the reloaded level shows on its
        // BoostEnergy counter.
        Assert.Equal(1, PlayerPrefs.GetInt("boostEnergy"));
        Assert.Equal("Level05", Play.Scene);
        Assert.Equal("1", Play.Text("BoostEnergy/Count"));
    }

    [Fact]
    public void AwayOverAMinuteInALevelReturnsToTheMenu()
    {
        Play.Level(2);
        Host.Execute("focus off");
        Play.Wait(1f);
        float deadline = PlayerPrefs.GetFloat("SysTime");
        // Counts seconds since the start of the year the same way the saved SysTime must be
        // counted, or the range check fails. The 55 to 61 s window allows for a deadline of about
        // a minute and the elapsed wait.
        float now = DateTime.Now.DayOfYear * 86400f + DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
        Assert.InRange(deadline - now, 55f, 61f);
        Host.Execute("focus on");
        Play.Wait(1f);
        // Coming back before the deadline keeps the level loaded.
        Assert.Equal("Level02", Play.Scene);
        // A deadline moved 10 s into the past makes the next focus return send the player to
        // MainMenu.
        PlayerPrefs.SetFloat("SysTime", now - 10f);
        Host.Execute("focus on");
        Play.Wait(2f);
        Assert.Equal("MainMenu", Play.Scene);
    }

    [Fact]
    public void RoachLocksATowerAndBaneBlastsTowersAndDies()
    {
        Play.Level(2);
        Play.Summon(0, "Hex03");
        // The roach is placed 3 units east of the tower's hex; within 1.5 s its private stop flag
        // must be set, locking it onto the tower.
        EnemyScript roach = Stand(0, Level.HexPosition(2) + new Vector3(3f, 0f, 0f));
        Assert.IsType<Roach>(roach);
        Play.Wait(1.5f);
        Assert.True(Field<bool>(roach, "stop"));

        Play.Level(7);
        CannonType tower = Play.Summon(0, "Hex03");
        EnemyScript bane = Stand(0, Level.HexPosition(2) + new Vector3(2f, 0f, 0f));
        Assert.IsType<Bane>(bane);
        int before = Energy;
        Play.Wait(2.5f);
        // The bane, placed 2 units away, must take exactly 15 hp off the tower and remove itself
        // within 2.5 s. Energy is checked with at least, since other income may arrive in that
        // time.
        Assert.Equal(tower.hpScr.maxHp - 15f, tower.hpScr.curHp, 3);
        Assert.False(bane.gameObject.activeSelf);
        Assert.True(Energy >= before + bane.energy);
    }

    [Fact]
    public void LarvaBurstsAcidOnTowersWhenItDiesAndDragonDrainsATowerAndHeals()
    {
        Play.Level(2);
        CannonType tower = Play.Summon(2, "Hex03");
        EnemyScript larva = Stand(1, Level.HexPosition(2) + new Vector3(2f, 0f, 0f));
        Assert.IsType<Larva>(larva);
        larva.Damage(1000f, TypeDamage.bullet, false, null);
        // The larva's burst hits the nearby tower as it dies, without any wait, taking exactly
        // larva.damage.
        Assert.Equal(tower.hpScr.maxHp - larva.damage, tower.hpScr.curHp, 3);

        Play.Level(5);
        tower = Play.Summon(2, "Hex03");
        EnemyScript dragon = Stand(1, Level.HexPosition(2) + new Vector3(3f, 0f, 0f));
        Assert.IsType<Dragon>(dragon);
        dragon.curHp = dragon.maxHp - 20f;
        Play.Wait(2f);
        Assert.True(tower.hpScr.curHp < tower.hpScr.maxHp);
        // Within 2 s the dragon, 20 hp down, must hurt the tower and either regain hp or have
        // died.
        Assert.True(dragon.curHp > dragon.maxHp - 20f || !dragon.gameObject.activeSelf);
    }

    [Fact]
    public void BrainBoostsTheNextShotsOfEnemiesAroundItAndABoostedShotHitsAQuarterHarder()
    {
        Play.Level(4);
        EnemyScript brain = Stand(1, new Vector3(0f, 0f, 0f));
        EnemyScript zerg = Stand(0, new Vector3(1f, 0f, 0f));
        // Checks the setup: the brain's 5-unit overlap query with its own mask must find the
        // zerg's collider first.
        Assert.Equal(zerg.GetComponent<Collider>(), Physics.OverlapSphere(brain.transform.position, 5f, brain.mask)[0]);
        Play.Wait(5f);
        // After 5 s the zerg holds boosted shots, and the brain gives none to itself.
        Assert.True(Field<byte>(zerg, "shot") > 0);
        Assert.Equal(0, Field<byte>(brain, "shot"));

        Play.Level(6);
        CannonType tower = Play.Summon(0, "Hex03");
        EnemyScript bul = Stand(1, Level.HexPosition(2) - new Vector3(0f, 0f, 3f));
        Assert.IsType<Bul>(bul);
        bul.IncreaseDamage();
        float before = tower.hpScr.curHp;
        Play.Wait(2.5f);
        // A boosted bul shot must hit 1.25 times its damage; for example, damage 8 would take 10
        // hp.
        Assert.Equal(before - bul.damage * 1.25f, tower.hpScr.curHp, 3);
    }

    [Fact]
    public void ImpulsWeakensTowersInRange()
    {
        Play.Level(3);
        CannonType mg = Play.Summon(0, "Hex03");
        Assert.Equal(2f, mg.damage);
        Stand(1, Level.HexPosition(2) + new Vector3(4f, 0f, 0f));
        Play.Wait(1.5f);
        // An impuls 4 units from the tower halves its damage from 2 to 1 and starts the lessDamage
        // effect.
        Assert.Equal(1f, mg.damage);
        Assert.True(mg.lessDamage.isPlaying);
    }

    [Fact]
    public void WaypointGraphIsBuiltFromTheHexesAndFollowPathReadsIt()
    {
        Play.Level(2);
        WPManager manager = Object.FindObjectOfType<WPManager>();
        // The graph holds two waypoints per hex, and the first waypoint is Hex01's Sprite.
        Assert.Equal(2 * Level.HexCount, manager.waypoints.Length);
        Assert.Equal(Play.Object("Hex01/Sprite"), manager.waypoints[0]);
        FollowPath walker = Object.FindObjectOfType<FollowPath>();
        // A walker starts aimed at the second waypoint and isn't yet moving.
        Assert.Equal(manager.waypoints[1], walker.currentNode);
        Assert.False(walker.moving);
    }
}
