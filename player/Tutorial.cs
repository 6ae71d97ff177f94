using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>ManagerTut and the objects it indexes: the message panel (text at 0/0), hands 0..8, the
/// nine blocks under parentBlock, the next button and the scroll views it locks.</summary>
public static class Tutorial
{
    public static ManagerTut Menu(Transform canvas, ScrollRect map, ScrollRect pan1, ScrollRect pan3)
    {
        ManagerTut tut = Create(canvas);
        tut.tower1 = Build.Go("Tower1", null, false);
        tut.tower2 = Build.Go("Tower2", null, false);
        tut.map = map;
        tut.pan1 = pan1;
        tut.pan3 = pan3;
        tut.pause = Build.Ui("PauseStub", canvas, false);
        return tut;
    }

    /// <summary>Towers to build before each build task (curNum 0..8) of the tutorial is done, counted over the battle.</summary>
    public static readonly byte[] TowersForTask = { 5, 7, 9, 255, 3, 6, 7, 8, 9 };

    /// <summary>The level's ManagerTut. Level01 holds the tutorial's two MG towers on hexes 1 and 2, hidden until the tutorial shows them.</summary>
    public static ManagerTut Level(Transform canvas, int number, GameObject pause, Transform panelHex, GameObject mg)
    {
        ManagerTut tut = Create(canvas);
        tut.pause = pause;
        tut.map = tut.pan1 = tut.pan3 = Build.Ui("TutScroll", canvas).AddComponent<ScrollRect>();
        tut.hands.countTower = TowersForTask;
        if (number == 1)
        {
            tut.tower1 = Tower(panelHex.GetChild(0), mg);
            tut.tower2 = Tower(panelHex.GetChild(1), mg);
        }
        return tut;
    }

    static GameObject Tower(Transform hex, GameObject mg)
    {
        Transform launch = hex.GetChild(1);
        GameObject tower = Object.Instantiate(mg, launch.position, launch.rotation);
        tower.SetActive(false);
        tower.transform.SetParent(launch, true);
        CannonType cannon = tower.GetComponent<CannonType>();
        cannon.hex = hex.GetComponent<ClickHex>();
        tower.GetComponent<TowersHp>().mgTut = true;
        return tower;
    }

    static ManagerTut Create(Transform canvas)
    {
        GameObject holder = Build.Go("ManagerTut");
        ManagerTut tut = holder.AddComponent<ManagerTut>();
        tut.panelTutSms = Build.Anim("PanelTutSms", canvas, false);
        tut.panelTutSms.tag = "Panel";
        Build.Label("Text", Build.Ui("Window", tut.panelTutSms.transform).transform);
        Transform hands = Build.Ui("Hands", canvas).transform;
        GameObject block = Build.Ui("ParentBlock", canvas, false);
        tut.hands = new ManagerTut.Hand
        {
            hand = Enumerable.Range(0, 9).Select(i => Build.Img("Hand" + i, hands, false).gameObject).ToArray(),
            parentBlock = block,
            countTower = new byte[9]
        };
        for (int i = 0; i < 9; i++) Build.Img("Block" + i, block.transform);
        tut.nextBtn = Build.Btn("NextBtn", canvas, false).Click(tut, "NextTut").gameObject;
        tut.blueTriangle = Build.Img("BlueTriangle", canvas, false).gameObject;
        tut.tutBlock = Build.Img("TutBlock", canvas, false).gameObject;
        return tut;
    }
}
