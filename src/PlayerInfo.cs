/*
 * Holds per-level tables of the experience needed and the maximum energy, plus a list of quest
 * ids.
 */
using UnityEngine;

public class PlayerInfo : ScriptableObject
{
    public int[] expNeededForLv;
    public int[] maxEnergyForLv;
    public int[] questID;
}
