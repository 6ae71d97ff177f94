/*
 * Each test reaches a level through Play.Level, which starts fresh, crosses the menu's map into
 * the level scene, and then drives the level with taps and timed waits. It reads results back from
 * singletons such as SystemInLevel, LevelData and OverallTechCannon. Building goes through
 * Play.Summon or through Unit and Hex taps, and the energy checks follow one budget: level 2
 * starts at 300 energy and unit 0 costs 100, so one build leaves 200. Hex names count from one
 * while LevelData.hex counts from zero, so Hex03 is hex[2]. Waits are needed wherever a vehicle
 * must land, an enemy must move or a destroyed object must go, because those changes happen over
 * frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level's vehicle jobs, played from the menu's map into the player's level scenes.</summary>
public class LevelTests
{
    /// <summary>
    /// Read live on each access, so each assertion sees the balance after the last tap or wait.
    /// </summary>
    static int Energy => SystemInLevel.instance.economy.energy;

    /// <summary>A pooled enemy of the first spawner, sent to stand at a hex.</summary>
    static EnemyScript EnemyAt(string hex)
    {
        // Calls from pool index 0 at the hex's Launch point, with the Mission0 lane as its path;
        // Play.Object also matches inactive objects, so the lane is found even in missions where
        // Mission0 is inactive.
        PoolEnemies.instance.CallObject(0, Play.Object(hex + "/Launch").transform, Play.Object("Mission0/Path/Lane0"));
        // One short wait lets the called enemy become active before the search.
        Play.Wait(0.1f);
        // Takes the first EnemyScript the search finds, so callers use this before any wave
        // starts, when the called enemy is the one meant.
        return Object.FindObjectsOfType<EnemyScript>().First();
    }

    [Fact]
    public void LevelStartSetsTheMissionsEnergyLivesCostsPoolsAndWavePanel()
    {
        // Level 7 at mission 1 saves numLvl6 as 3 (mission + 2) so the map opens that difficulty,
        // and StaffEnemy then reports mission 1.
        Play.Level(7, 1);
        Assert.Equal(1, StaffEnemy.instance.mission);
        Assert.Equal("400", Play.Text("HUD/Energy"));
        Assert.Equal("20", Play.Text("HUD/Lives"));
        Assert.Equal("150", Play.Text("Unit1/Cost/Text"));
        Assert.Equal("MG", Play.Object("Unit0/Icon").GetComponent<Image>().sprite.name);
        Assert.Equal("WAVE 1/3", Play.Text("WaveCount"));
        Assert.Equal("START", Play.Text("WaveBtn/Title"));
        Assert.Equal("x4", Play.Text("Preview/Enemy0/Count"));
        Assert.True(Play.Active("Mission1/Spawner0Bane"));
        Assert.False(Play.Active("Mission0"));
        Assert.True(Play.Active("Points"));
        // Pooled enemies already sit under FolderEnemies at start: six plus four objects, ten in
        // all.
        Assert.Equal(6 + 4, Play.Object("FolderEnemies").transform.childCount);
        Assert.False(Play.Active("Unit0/Selected"));
    }

    [Fact]
    public void BuildingSpendsEnergyShowsBlueprintsAndTheVehicleFallsOntoTheHex()
    {
        Play.Level();
        // Choosing a unit puts blueprints on the free hexes, here Hex05, and marks the unit as
        // selected.
        Play.Tap("Unit0");
        Play.Wait(0.1f);
        Assert.True(Play.Active("Hex05/Launch/Blueprint01(Clone)"));
        Assert.True(Play.Active("Unit0/Selected"));
        Play.Tap("Hex03");
        // 300 - 100 = 200: the cost is charged at the tap, before the vehicle lands, and the hex
        // closes at once so no second build can use it.
        Assert.Equal(200, Energy);
        Assert.True(LevelData.instance.hex[2].scrHex.close);
        Play.Wait(1.2f);
        Transform vehicle = Play.Object("Hex03/Launch/Veh01(Clone)").transform;
        // At 1.2 s the vehicle is still high above the hex, falling in.
        Assert.True(vehicle.position.y > 10f);
        Play.Wait(1.4f);
        // At 2.6 s it rests exactly on the hex, its animators show it down and opened, and the
        // landing has set the camera shaking.
        Assert.Equal(Level.HexPosition(2), vehicle.position);
        Assert.True(vehicle.GetComponent<Animator>().GetBool("down"));
        Assert.True(vehicle.GetChild(2).GetComponent<Animator>().GetBool("open"));
        Assert.NotEqual(EZCameraShake.CameraShakeState.Inactive, EZCameraShake.CameraShaker.Instance.State);
        // Once landed, Launch holds only the vehicle.
        Assert.Equal(1, Play.Object("Hex03/Launch").transform.childCount);
    }

    [Fact]
    public void LandingBlastDamagesTheEnemiesBesideTheHex()
    {
        Play.Level(2);
        EnemyScript enemy = EnemyAt("Hex03");
        Play.Tap("Unit2");
        Play.Wait(0.1f);
        Play.Tap("Hex03");
        // The enemy is moved 2 units from the hex centre and frozen after the build order, so the
        // blast alone decides whether it is hit.
        enemy.transform.position = Level.HexPosition(2) + new Vector3(2f, 0f, 0f);
        enemy.speed = 0f;
        enemy.NullData();
        // TimeCall[2] plus 1.6 s is the same landing wait that Summon uses.
        Play.Wait(Balance.TimeCall[2] + 1.6f);
        // A loss of at least 10 hp shows the blast reached a point 2 units away.
        Assert.True(enemy.curHp <= enemy.maxHp - 10f);
    }

    [Fact]
    public void ClosedHiddenHexesAndShortEnergyRefuseTheBuild()
    {
        Play.Level();
        // Hex03 is now closed and energy is 200.
        Play.Summon(0, "Hex03");
        Play.Tap("Unit0");
        Play.Wait(0.1f);
        Play.Tap("Hex03");
        // A tap on the closed Hex03 charges nothing.
        Assert.Equal(200, Energy);
        LevelData.instance.hex[4].scrHex.hidden = true;
        Play.Tap("Hex05");
        Assert.Equal(200, Energy);
        // A hidden hex refuses the build without closing.
        Assert.False(LevelData.instance.hex[4].scrHex.close);
        Play.Tap("BtnCancel");
        Play.Tap("Unit4");
        Assert.False(Play.Active("Unit4/Selected"));
        // Unit4 costs more than the 200 left, so it cannot be selected and its cost turns colRed.
        Assert.Equal(SystemInLevel.instance.economy.colRed, Play.Object("Unit4/Cost/Text").GetComponent<Text>().color);
        Assert.False(Play.Object("Hex07").GetComponent<Image>().raycastTarget);
        // Hex07 takes no raycasts, so the host's click finds nothing to press.
        Assert.False(Host.Click("Hex07"));
        Assert.Equal(200, Energy);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(4)]
    [InlineData(5)]
    public void EachArmedVehicleKillsEnemiesOfTheWave(int unit)
    {
        Play.Level(2);
        // Each listed unit is built at Hex03; unit 3 is left out of the data and is the one the
        // assist test uses.
        Play.Summon(unit, "Hex03");
        int before = Energy;
        Play.Tap("WaveBtn");
        Play.Tap("WaveBtn");
        // Thirty seconds lets the wave reach the hex; each kill pays the enemy's energy, so any
        // gain over the post-build balance means this unit killed something.
        Play.Wait(30f);
        Assert.True(Energy > before, "no enemy killed by unit " + unit);
    }

    [Fact]
    public void AssistVehicleLendsHpAndShieldToTowersInItsRadiusAndTakesThemBackWhenSold()
    {
        Play.Level(2);
        // 1000 energy covers the three builds in a row.
        SystemInLevel.instance.economy.energy = 1000;
        CannonType lost = Play.Summon(0, "Hex01");
        CannonType mg = Play.Summon(0, "Hex05");
        CannonType assist = Play.Summon(3, "Hex03");
        Play.Wait(1f);
        // The mg at Hex05 lies inside the assist's radius: 100 hp and 20 shield rise to 120 and
        // 30.
        Assert.Equal(120f, mg.hpScr.maxHp);
        Assert.Equal(30f, mg.hpScr.maxShield);
        // The first tap on a built vehicle opens its radius view, and a second tap sells it.
        Play.Tap("Hex03/Launch/Veh04(Clone)");
        lost.hpScr.Damage(1000f, TypeDamage.bullet);
        Play.Wait(0.04f);
        // UnityEngine.Object's bool conversion is false once destroyed, so this shows the tower is
        // gone one frame after a lethal hit while the assist still stands.
        Assert.False(lost);
        Play.Tap("Hex03/Launch/Veh04(Clone)");
        Play.Wait(0.1f);
        Assert.False(assist);
        // Selling the assist gives mg back exactly 100 and 20, even though one of the summoned
        // towers no longer exists.
        Assert.Equal(100f, mg.hpScr.maxHp);
        Assert.Equal(20f, mg.hpScr.maxShield);
    }

    [Fact]
    public void SellingAVehicleRefundsAFifthOfItsCostAndFreesTheHex()
    {
        Play.Level();
        Play.Summon(2, "Hex03");
        // Unit 2 costs 200 here: 300 - 200 = 100.
        Assert.Equal(100, Energy);
        Play.Tap("Hex03/Launch/Veh03(Clone)");
        Assert.True(Play.Object("Hex03/Launch/Veh03(Clone)/Radius").GetComponent<Animator>().GetBool("open"));
        // The first tap only opens the radius and refunds nothing.
        Assert.Equal(100, Energy);
        Play.Tap("Hex03/Launch/Veh03(Clone)");
        // The sale refunds a fifth of 200, so 100 + 40 = 140; it also clears the tower choice,
        // reopens the hex and empties Launch.
        Assert.Equal(140, Energy);
        Assert.False(LevelData.instance.btnTower);
        Assert.False(LevelData.instance.hex[2].scrHex.close);
        Assert.Equal(0, Play.Object("Hex03/Launch").transform.childCount);
    }

    [Fact]
    public void UpgradeInBattleSpendsEnergyWithinTheResearchCapAndSwapsTheWeaponModel()
    {
        Play.Level();
        CannonType mg = Play.Summon(0, "Hex03");
        // A fresh mg carries the first weapon model under its rotator.
        Assert.Equal("Mg1(Clone)", mg.rotator.GetChild(0).name);
        Play.Tap("BtnTech");
        Play.Tap("Unit0");
        Assert.True(Play.Active("TechPanel"));
        Assert.Equal("100", Play.Text("Upgrade0/Cost/Text"));
        Play.Tap("Upgrade0");
        Assert.Equal("Weapon", Play.Text("Info/Title"));
        // A first tap on an upgrade only shows its info, so energy stays at 200.
        Assert.Equal(200, Energy);
        Play.Tap("Upgrade0");
        Play.Wait(0.1f);
        // The second tap buys: 200 - 100 = 100, level 1, the model swaps to Mg2 and damage becomes
        // 3.
        Assert.Equal(100, Energy);
        Assert.Equal(1, OverallTechCannon.instance.vhUpgr[0].upgrade[0].lvl);
        Assert.Equal("Mg2(Clone)", mg.rotator.GetChild(0).name);
        Assert.Equal(3f, mg.damage);
        Play.Tap("Upgrade0");
        Play.Tap("Upgrade0");
        // With no saved research the weapon is capped at level 1, so further taps spend nothing.
        Assert.Equal(100, Energy);
        Assert.Equal(1, OverallTechCannon.instance.vhUpgr[0].upgrade[0].lvl);
        Play.Tap("Upgrade2");
        Play.Tap("Upgrade2");
        // Upgrade2 costs 80: 100 - 80 = 20.
        Assert.Equal(20, Energy);
        Play.Tap("BtnCloseTech");
        Assert.False(Play.Active("TechPanel"));

        // With numAccessUpgrCart0/0 saved as 2, three purchases reach level 3, one above the saved
        // value, and that level switches the damage type to laser.
        Play.Level(1, 0, ("numAccessUpgrCart0/0", 2));
        mg = Play.Summon(0, "Hex03");
        Play.Tap("BtnTech");
        Play.Tap("Unit0");
        // Each round is an info tap, a buying tap and a wait for the model swap.
        for (int i = 0; i < 3; i++)
        {
            Play.Tap("Upgrade0");
            Play.Tap("Upgrade0");
            Play.Wait(0.1f);
        }
        Assert.Equal(3, OverallTechCannon.instance.vhUpgr[0].upgrade[0].lvl);
        Assert.Equal(TypeDamage.laser, mg.typeDamage);
        Play.Tap("BtnCloseTech");
        // Closing and reopening the panel must still work after the top level is bought.
        Play.Tap("BtnTech");
        Play.Tap("Unit0");
        Assert.True(Play.Active("TechPanel"));
    }

    [Fact]
    public void FinishedResearchRaisesTheVehiclesStatsAndTheBoosts()
    {
        // Saved research levels are read at level start: the damage of 2.2, the cost and Unit0
        // label of 90, the mech's weapon1 level and the hp boost all reflect them.
        Play.Level(2, 0, ("numAccessUpgrCart0/1", 1), ("numAccessUpgrCart0/3", 1), ("numAccessUpgrCart0/0", 1), ("numAccessUpgrCart6/0", 1));
        Assert.Equal(2.2f, OverallTechCannon.instance.veh01[0].damage, 3);
        Assert.Equal(90f, OverallTechCannon.instance.veh01[0].cost, 3);
        Assert.Equal("90", Play.Text("Unit0/Cost/Text"));
        Assert.Equal(2, OverallTechCannon.instance.lvlUpgradeForMech[0].weapon1);
        Assert.Equal(0.6f, Boost.instance.boostHp.percentHp, 3);
        CannonType mg = Play.Summon(0, "Hex03");
        Assert.Equal(2.2f, mg.damage, 3);
        // 300 - 90 = 210 confirms the reduced cost is the one charged.
        Assert.Equal(210, Energy);
    }

    [Fact]
    public void DestroyedVehicleExplodesAndFlingsItsDebris()
    {
        Play.Level();
        CannonType mg = Play.Summon(0, "Hex03");
        // The rotator is kept because it becomes the debris and outlives the vehicle.
        Transform debris = mg.rotator;
        mg.hpScr.Damage(1000f, TypeDamage.bullet);
        // A lethal hit at once starts an explosion at the hex, drops the rotator under gravity,
        // reparents it to the hex and frees the hex.
        Assert.True(FxManagerPlaying(Level.HexPosition(2)));
        Assert.True(debris.GetComponent<Rigidbody>().useGravity);
        Assert.Equal(Play.Object("Hex03").transform, debris.parent);
        Assert.False(LevelData.instance.hex[2].scrHex.close);
        Play.Wait(0.1f);
        // The vehicle is gone after 0.1 s, the debris after 1.2 s, and the explosion has stopped
        // by 2.7 s.
        Assert.False(mg);
        Assert.True(debris);
        Play.Wait(1.1f);
        Assert.False(debris);
        Play.Wait(1.5f);
        Assert.False(FxManagerPlaying(Level.HexPosition(2)));
    }

    /// <summary>
    /// True while a playing Explosion(Clone) lies within 0.01 of the point, so only the blast at
    /// that hex counts.
    /// </summary>
    static bool FxManagerPlaying(Vector3 at) =>
        Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name == "Explosion(Clone)" && p.isPlaying && Vector3.Distance(p.transform.position, at) < 0.01f);

    [Fact]
    public void CameraShakesOnLandingUnlessShakeIsOffAndReportsDragDirections()
    {
        // Saving shake as no makes GameMenu.sh read 1 and keeps the landing from starting
        // EZCameraShake.
        Play.Level(2, 0, ("shake", "no"));
        Assert.Equal(1, GameMenu.instance.sh);
        Play.Summon(0, "Hex03");
        Assert.Equal(EZCameraShake.CameraShakeState.Inactive, EZCameraShake.CameraShaker.Instance.State);
        Transform camera = Object.FindObjectOfType<CameraCtrl>().transform;
        Vector3 rest = camera.localPosition;
        // Setting CameraCtrl.shake moves the camera's local position; within a second the
        // controller clears the flag and puts the camera back.
        CameraCtrl.shake = true;
        Play.Wait(0.1f);
        Assert.NotEqual(rest, camera.localPosition);
        Play.Wait(1f);
        Assert.False(CameraCtrl.shake);
        Assert.Equal(rest, camera.localPosition);
        Play.Tap("BtnPause");
        // The pause panel's Shake toggle flips the saved no to yes.
        Play.Tap("PanelPause/Shake");
        Assert.Equal("yes", PlayerPrefs.GetString("shake"));
        string output = Play.Output(() =>
        {
            // Each drag prints its direction: a horizontal move of -5 reports left, and a vertical
            // move of 3 reports up.
            Host.Drag(-5f, 1f);
            Host.Drag(0f, 3f);
        });
        Assert.Contains("left", output);
        Assert.Contains("up", output);
    }

    [Fact]
    public void DroneClimbsAndCirclesAboveItsVehicleWhenTheVehicleTurns()
    {
        Play.Level(2);
        CannonType vehicle = Play.Summon(1, "Hex03");
        // The drone follows when its vehicle turns half round.
        vehicle.rotator.Rotate(new Vector3(0f, 180f, 0f));
        Transform drone = Object.FindObjectOfType<Copter>().transform;
        float farthest = 0f;
        for (int i = 0; i < 30; i++)
        {
            Play.Wait(0.1f);
            Vector3 away = drone.position - vehicle.transform.position;
            // Only the horizontal distance is measured, so the climb does not count toward the
            // 10-unit limit.
            farthest = System.Math.Max(farthest, (float)System.Math.Sqrt(away.x * away.x + away.z * away.z));
        }
        // After 3 s the drone flies at least 4.5 above its parent.
        Assert.True(drone.localPosition.y >= 4.5f);
        Assert.True(farthest < 10f, "the drone flew " + farthest + " away");
    }

    [Fact]
    public void EnemyDamageIsDividedByItsResistanceAndRaisedByAFifthUnderSeveralTowers()
    {
        Play.Level(2);
        EnemyScript enemy = EnemyAt("Hex03");
        enemy.damOF = 3;
        enemy.Damage(6f, TypeDamage.shellOF, false, null);
        // damOF 3 divides shellOF damage: 6 / 3 = 2.
        Assert.Equal(enemy.maxHp - 2f, enemy.curHp, 3);
        enemy.amountTower = 2;
        enemy.Damage(5f, TypeDamage.bullet, false, null);
        // With two towers on the enemy, 5 bullet damage becomes 6, a fifth more, so the total loss
        // is 2 + 6 = 8.
        Assert.Equal(enemy.maxHp - 8f, enemy.curHp, 3);
        int before = Energy;
        enemy.Damage(100f, TypeDamage.drop, false, null);
        Assert.Equal(before + enemy.energy, Energy);
        // A lethal drop hit pays the enemy's energy into the economy and deactivates its object.
        Assert.False(enemy.gameObject.activeSelf);
    }

    [Fact]
    public void ShieldAbsorbsHitsButNotAcidAndArmourDividesAcid()
    {
        Play.Level();
        CannonType mg = Play.Summon(0, "Hex03");
        Play.Tap("BtnTech");
        Play.Tap("Unit0");
        Play.Tap("Upgrade2");
        // Buying Upgrade2, with an info tap first and then the buying tap, gives the mg a 20-point
        // shield.
        Play.Tap("Upgrade2");
        TowersHp hp = mg.hpScr;
        hp.Damage(15f, TypeDamage.bullet);
        Assert.Equal(100f, hp.curHp);
        // 15 from the 20 shield leaves 5 shield and hp 100.
        Assert.Equal(5f, hp.curShield);
        hp.Damage(15f, TypeDamage.bullet);
        // The next 15 takes the last 5 of shield and 10 of hp.
        Assert.Equal(90f, hp.curHp);
        Assert.Equal(0f, hp.curShield);
        hp.curShield = 20f;
        hp.Damage(10f, TypeDamage.acid);
        // Acid skips a full shield: 10 acid takes hp from 90 to 80.
        Assert.Equal(80f, hp.curHp);
        Play.Tap("Upgrade3");
        Play.Tap("Upgrade3");
        hp.Damage(10f, TypeDamage.acid);
        // After Upgrade3, acid is halved: 10 becomes 5, taking hp from 80 to 75.
        Assert.Equal(75f, hp.curHp);
    }
}
