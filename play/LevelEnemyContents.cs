// What a level's enemies meet from the start, built from the real classes: the player brought before an enemy to shoot it.
using System.Linq;
using UnityEngine;

public static class LevelEnemyContents
{
    public static void Register()
    {
    }

    // A thing with health (an enemy, a barrel) is not stood in: the player stands 3 m from it, on its room's inner side,
    // looking at the middle of its body, so the gun's shot (`button Shoot`) meets it.
    public static void StandBefore(GameObject target)
    {
        var player = StrafeMan_Controller.playerComponent;
        var col = target.GetComponent<Collider>();
        var aim = col != null ? col.bounds.center : target.transform.position;
        var at = target.transform.position;
        var room = Object.FindObjectsOfType<LevelNode1>().Select(n => n.GetComponent<BoxCollider>()).FirstOrDefault(b => b != null && b.bounds.Contains(at + Vector3.up * 0.5f));
        var away = Vector3.ProjectOnPlane((room != null ? room.bounds.center : at) - at, Vector3.up);
        if (away.magnitude < 1f) away = Vector3.ProjectOnPlane(target.transform.forward, Vector3.up);
        var stand = at + away.normalized * 3f;
        var look = aim - stand - (player.myCamera.transform.position - player.transform.position);
        player.SetPosition(stand);
        player.myCamera.SetRotation(new Vector2(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude), Mathf.Atan2(look.x, look.z)) * Mathf.Rad2Deg);
    }
}
