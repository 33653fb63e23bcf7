/*
 * Counts distinct GameObjects reported through Interacted, using instance IDs, and unlocks an
 * achievement when the count reaches TotalInteractions.
 */
using UnityEngine;
using System.Collections.Generic;

public class BathroomInteractions : MonoBehaviour
{
    public int TotalInteractions = 40;
    private HashSet<int> countedInteractions = new HashSet<int>();

    public void Interacted(Component self)
    {
        GameObject gameObj = self.gameObject;

        int id = gameObj.GetInstanceID();
        // Repeat calls for an object already counted leave the count unchanged.
        if(!countedInteractions.Contains(id)){
            countedInteractions.Add(id);
        }
        Debug.Log("Interacted with " + countedInteractions.Count + " Objects in the bathroom");

        

        if(countedInteractions.Count == TotalInteractions){
            Debug.Log("All Bathroom Interactions completed");
            AchievementManager.UnlockAchievement(AchievementManager.AchievementId.DIRTY_HANDS);
        }
    }
}
