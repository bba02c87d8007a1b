/*
 * Stores one arrow as a serialized list of grid cells, each with a piece kind, a direction and a
 * board position.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowInfo : ScriptableObject
{
    public enum ArrowType
    {
        Head = 0,
        Line,
        TurnLeft,
        TurnRight,
        End,
        /// <summary>
        /// Counts the five kinds above and is not a piece kind itself.
        /// </summary>
        MAX_COUNT,
    }

    [System.Serializable]
    public class ArrowGrid
    {
        public ArrowType type;
        public int direction;
        public int2 pos;
    }

    public List<ArrowGrid> arrowList = new List<ArrowGrid>();
}
