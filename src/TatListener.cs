/*
 * Publishes its own instance and Transform through statics on Start; the last one started wins.
 */
using UnityEngine;

public class TatListener : MonoBehaviour
{
    public static Transform Transform;

    public static TatListener _instance = null;
    public static TatListener Instance
    {
        get
        {
            return _instance;
        }
    }

    void Start()
    {
        _instance = this;
        Transform = gameObject.transform;
    }
}
