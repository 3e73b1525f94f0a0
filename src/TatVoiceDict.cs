/*
 * Singleton dictionary from int arrays to game objects. Array keys compare by reference, so a
 * lookup needs the same array instance that was stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class TatVoiceDict : Dictionary<int[], GameObject>
{
    public static TatVoiceDict _instance = new TatVoiceDict();
    public static TatVoiceDict Instance
    {
        get
        {
            if (_instance == null)
                _instance = new TatVoiceDict();
            return _instance;
        }
    }

    private TatVoiceDict()
    {
        _instance = this;
    }
}
