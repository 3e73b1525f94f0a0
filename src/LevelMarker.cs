/*
 * A node on the level-select map. For each outgoing link it builds a connector and registers it
 * twice: in its own lookup and in the target's backLinks. That way, moving either end can redraw
 * every line touching it. Status changes go to the visuals, and an instant change also snaps the
 * outgoing connectors' progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelMarker : MonoBehaviour
{
    public enum Status
    {
        Locked,
        Unlocked,
        Completed,
        Hidden
    }

    public string randomID;
    public string sceneGUID;
    public string sceneName;

    public List<LevelMarker> links;
    [System.NonSerialized]
    public Dictionary<LevelMarker, LevelMarkerConnector> linkLineLookup = new Dictionary<LevelMarker, LevelMarkerConnector>();
    [System.NonSerialized]
    public List<LevelMarkerConnector> backLinks = new List<LevelMarkerConnector>();
    public LevelSelectPlanet planet;

    public LevelMarkerVisuals visuals;
    public int index;
    public int bonusIndex;
    public int planetIndex;

    public string displayName;
    public bool alwaysUnlocked;
    public bool locked;
    public bool mainPath = true;
    public LevelMarker.Status status = Status.Locked;

    /// <summary>
    /// randomID serves as the level's ID for saved progress and level-data lookups.
    /// </summary>
    public string LevelID {
        get { return randomID; }
    }

    public bool IsCompleted {
        get { return GameModel.instance.HasCompletedLevel(LevelID); }
    }

    void Awake()
    {
        // Links to levels that have no level data are dropped. i is stepped back so the element
        // that slides into slot i is not skipped.
        for (int i = 0; i < links.Count; i++)
        {
            var link = links[i];
            var data = Globals.instance.GetLevelDataByID(link.LevelID);
            if (data == null) {
                links.RemoveAt(i);
                i--; 
                continue;
            }
            var lineComp = LevelSelectController.instance.MakeLink(this, link);
            link.backLinks.Add(lineComp);
            linkLineLookup[link] = lineComp;
        }
        SetIndex(index, bonusIndex, visuals.label.text);

        // Always-unlocked markers take their look from saved completion instead of the default
        // Locked.
        if (alwaysUnlocked)
        {
            visuals.SetStatus(IsCompleted ? Status.Completed : Status.Unlocked, 1f, GoEaseType.ExpoOut);
        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a marker that is not an outgoing
    /// link.
    /// </summary>
    public LevelMarkerConnector GetConnectorForLink(LevelMarker link)
    {
        return linkLineLookup[link];
    }

    public void UpdateLinkVisuals()
    {
        foreach (var link in linkLineLookup.Values)
        {
            link.UpdateLine();
        }
        foreach (var link in backLinks)
        {
            link.UpdateLine();
        }
    }

    /// <summary>
    /// Only a zero duration sets the outgoing connectors directly: full when Completed, empty
    /// otherwise. Tweened changes leave connector progress unchanged here.
    /// </summary>
    public void SetStatus(LevelMarker.Status status, float duration = 1f, GoEaseType easeType = GoEaseType.ExpoOut)
    {
        this.status = status;
        visuals.SetStatus(status, duration, easeType);
        if (duration == 0)
        {
            foreach(var link in linkLineLookup.Values)
            {
                link.Progress = status == Status.Completed ? 1 : 0;
            }
        }
    }

    public void SetIndex(int index, int bonusIndex, string displayName)
    {
        this.index = index;
        this.bonusIndex = bonusIndex;
        visuals.label.text = displayName;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        foreach (var link in links) {
            Gizmos.DrawLine(transform.position, link.transform.position);
        }
    }
}
