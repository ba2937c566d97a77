using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The super bubble that stumbles into the board, popping what its path runs through; the aim
    /// preview hands it that list.
    /// </summary>
    public class BounceSuperBubble : BaseBubble
    {
        public List<GameObject> BubblesToPop { get; set; }

        /// <summary>
        /// The bubbles on the board that a bubble-sized circle touches as it moves from origin to
        /// end along direction, nearest first, each once.
        /// </summary>
        public static List<GameObject> GetListOfAffectedObjects(Vector2 origin, Vector2 end, Vector2 direction,
            IBoard board, RaycastHit2D[] results)
        {
            float radius = Vector3.Distance(board.GetWorldPosition(new VectorHex()), board.GetWorldPosition(VectorHex.Right)) / 2f;
            int count = Physics2D.CircleCastNonAlloc(origin, radius, direction, results, Vector2.Distance(origin, end));
            var affected = new List<GameObject>();
            for (int i = 0; i < count; i++)
            {
                var bubble = results[i].collider.GetComponent<IBubble>();
                if (bubble != null && board.GetCell(bubble.Position) == bubble && !affected.Contains(bubble.gameObject))
                    affected.Add(bubble.gameObject);
            }
            return affected;
        }
    }
}
