// The STRAFE zone (daily zone) menu of the DOS terminal as the prefab holds it: the three board tabs, ten rows of board
// cells, the rank names and EXP bars, the first-visit popup and the entry header that starts the day's run.
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static FirstScene;

public static class DailyZone
{
    public static StrafeZoneMenuController Menu(StrafeZoneMenuController m)
    {
        var go = m.gameObject;
        m.boardTabHeaders = new[] { "Global", "Friends", "Personal" }.Select((n, i) => { var h = MenuPrefabs.Header(go, n, null); UnityEventTools.AddIntPersistentListener(h.OnSubmit, m.ChangeBoardTab, i); return h; }).ToArray();
        m.leaderboardCells = Enumerable.Range(0, 10).Select(i =>
        {
            Text Cell(string n) => Child(go, "Row" + i + n).AddComponent<Text>();
            return new StrafeZoneMenuController.BoardCells { rank = Cell("Rank"), killer = Cell("Killer"), weapon = Cell("Weapon"), level = Cell("Level"), credits = Cell("Credits"), time = Cell("Time") };
        }).ToArray();
        m.classNames = Enumerable.Range(1, 100).Select(i => "CLASS " + i).ToArray();
        m.classEXPBars = Enumerable.Range(0, 6).Select(i => Child(go, "ExpBar" + i)).ToArray();
        m.FirstSelected = MenuPrefabs.Header(go, "Enter", m.EnterStrafezone).gameObject;
        return m;
    }
}
