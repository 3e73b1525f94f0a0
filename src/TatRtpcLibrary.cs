/*
 * Asset created from the Tat/TatRtpcLibrary menu that lists global parameter definitions and keeps
 * a name-to-integer hash map.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "TatRtpcLibrary", menuName = "Tat/TatRtpcLibrary", order = 3)]
public class TatRtpcLibrary : ScriptableObject
{
    public Dictionary<string, int> hashes = new Dictionary<string, int>();
    public List<TatGlobalParameter> rtpcs = new List<TatGlobalParameter>();

    public void SetRtpc(string parameter, float value)
    {

    }
}
