// The Complex end room's slide down to the next level and the start room's landing, as their room prefabs hold them,
// built by the host from the real classes: the chute with its slide loader and slide pieces, the level's ComplexLoader
// and the triggers that start them; the start room's 1x1 slide doorway with the track from it into the room.
using System.Collections.Generic;
using UnityEngine;

public static class ComplexSlides
{
    static GameObject Go(string name, Transform parent, Vector3 at, Vector3 forward)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = at;
        g.transform.localRotation = Quaternion.LookRotation(forward);
        return g;
    }

    // A 1x1 slide doorway with its portal, facing into its piece, in its plug group (the side answering a link hides the group).
    static DoorWay1 Door(string name, Transform parent, Vector3 at, Vector3 forward)
    {
        var d = Go("DoorWay", Go(name, parent, at, forward).transform, Vector3.zero, Vector3.forward).AddComponent<DoorWay1>();
        d.Dimension = Vector2.one;
        d.gameObject.AddComponent<SECTR_Portal>();
        return d;
    }

    // A slide piece prefab (class E): a straight run dropping 2 over 6, its doorways at both ends, its track between them; a piece
    // that breaks the view holds a trigger at its top.
    static GameObject Piece(string name, bool breaksVision)
    {
        return LevelRooms.Prefab(name, p =>
        {
            p.AddComponent<SECTR_Sector>();   // its doorways' portals open onto it
            p.AddComponent<LevelNode1>().nodeClass = LevelNode1.NodeClass.E;   // not a room: the generator leaves class E nodes alone
            Door("Top", p.transform, Vector3.zero, Vector3.forward);
            Door("Bottom", p.transform, new Vector3(0f, -2f, 6f), Vector3.back);
            p.AddComponent<TrackData>().TrackPoints = new List<Vector3> { Vector3.zero, new Vector3(0f, -1f, 3f), new Vector3(0f, -2f, 6f) };
            if (!breaksVision) return;
            SetPieces.Trigger("Vis", p.transform, new Vector3(0f, -0.5f, 1.5f), new Vector3(3f, 3f, 3f)).DestroySelf = true;
        });
    }

    // The end room's chute (its mouth on the room's north side, its track down to the slide's start doorway under the
    // floor), the pieces it draws from, the trigger inside the room's door that starts the slide, and the loader whose
    // Unload the mouth calls (its one chute in every zone level's slot).
    public static ComplexLoader Exit(LevelNode1 room, GameObject player)
    {
        var slides = SetPieces.Chute(player, Vector3.zero, new Vector3(0f, 1.75f, 0f), new Vector3(0f, -1f, 3f), new Vector3(0f, -4f, 6f));
        slides.transform.SetParent(room.transform, false);
        slides.transform.localPosition = new Vector3(0f, 0f, 2f);
        slides.StartDoor = Door("StartDoor", slides.transform, new Vector3(0f, -4f, 6f), Vector3.back);
        slides.LowestSlide = slides.gameObject;
        player.GetComponentInChildren<StrafeManTrackRider>(true).AccelSpeed = 80f;   // the chute's rider gathers speed fast
        slides.SlidePool = new[] { Piece("Slide Drop", true), Piece("Slide Straight", false) };
        var loader = room.gameObject.AddComponent<ComplexLoader>();
        loader.slide = new[] { slides, slides, slides };
        UnityEditor.Events.UnityEventTools.AddPersistentListener(slides.GetComponentInChildren<PlayerTrigger>().OptionalEvent, loader.Unload);   // scene data: a copy of the room calls its own
        var approach = SetPieces.Trigger("SlideStart", room.transform, new Vector3(0f, 1f, -4f), new Vector3(4f, 2f, 2f));
        approach.OptionalEvent = new UnityEngine.Events.UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(approach.OptionalEvent, slides.Initialize);
        var mouth = slides.GetComponentInChildren<PlayerTrigger>().gameObject;   // the mouth lies past the approach: a later level's end room laid over the riding player's body opens none
        mouth.SetActive(false);
        UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(approach.OptionalEvent, mouth.SetActive, true);
        // Spent, the approach and the mouth go, so the room kept standing over the next level holds none by their names
        UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(approach.OptionalEvent, approach.gameObject.SetActive, false);
        UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(mouth.GetComponent<PlayerTrigger>().OptionalEvent, mouth.SetActive, false);
        return loader;
    }

    // The start room's landing: the slide's 1x1 doorway high on the south wall and the track from it onto the floor.
    public static TrackData Landing(LevelNode1 room)
    {
        var landing = Go("SlideLanding", room.transform, new Vector3(0f, 4f, -5f), Vector3.forward);
        Door("SlideDoor", landing.transform, Vector3.zero, Vector3.forward);
        var track = landing.AddComponent<TrackData>();
        track.TrackPoints = new List<Vector3> { Vector3.zero, new Vector3(0f, -1.5f, 2f), new Vector3(0f, -2.25f, 5f) };
        return track;
    }
}
