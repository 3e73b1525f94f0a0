/*
 * On Awake, runs the manager and pool-host setup routines with the assigned pool-host prefab, or
 * logs an error if none is assigned.
 */
using UnityEngine;

public class TatEnsureSetup : MonoBehaviour
{
    public GameObject TatPoolHostPrefab;

    void Awake()
    {
        if (TatPoolHostPrefab != null)
        {
            //Setup logic! - already done when TAT-instance gets created
            TatManager.EnsureSetup(TatPoolHostPrefab);
            TatPoolHostController.EnsureSetup();
        }
        else
        {
            Debug.LogError("The TatSetup Script at (" + gameObject.name + ") does not have a Prefab assigned.");
        }
    }
}
