using UnityEngine;

namespace RenlaDex.TrappyMine
{
    /// <summary>
    /// When EndGameChests are disabled, they let the GameController know.
    /// </summary>
    public class EndGameChest : MonoBehaviour
    {
        /// <summary>
        /// Each disabled chest lowers the count that GameWinCheck waits to reach zero, so chests
        /// must be disabled exactly once each.
        /// </summary>
        private void OnDisable()
        {
            GameController.Instance.EndGameChestDestroyed();
        }
    }
}
