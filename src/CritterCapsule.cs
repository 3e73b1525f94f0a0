/*
 * Holds a critter in its prison state until power to the capsule is cut. It then frees the critter
 * once its prison mesh is whole and no split animation runs, making it wait and then walk, and
 * hides the capsule visuals. Restoring power cancels a pending release and shows the visuals
 * again.
 */
using UnityEngine;
using PathologicalGames;

public class CritterCapsule : MonoBehaviour, IPowerReceiver
{
    public WalkyDude critter;
    public GameObject visuals;
    public SplittableMesh visualsSplittableMesh;

    bool canFreeCritter;

    public void SetPower(bool val)
    {
        if (!val)
        {
            canFreeCritter = true;
        }
        else
        {
            canFreeCritter = false;

            if (!visualsSplittableMesh.IsVisible)
            {
                visualsSplittableMesh.IsVisible = true;
            }
        }
    }

    void Start()
    {
        if (critter != null)
        {
            critter.SetState(critter.prisonState);
            critter.skipBeginLevelStateChange = true;
        }
    }

    void Update()
    {
        if (canFreeCritter)
        {
            // canFreeCritter stays set, so a blocked release is tried again next frame.
            bool canDeactivate = true;

            if (critter != null)
                if (critter.prisonState.smesh.IsCut ||
                    GameController.instance.splitManager.animator.IsBusy)
                {
                    canDeactivate = false;
                }

            if (canDeactivate)
                Deactivate();
        }
    }

    public void Deactivate()
    {
        if (critter != null)
        {
            critter.Wait(1, critter.Walk);

            // Clearing the reference makes a later Deactivate only hide the visuals.
            critter = null;
        }

        visualsSplittableMesh.IsVisible = false;
        canFreeCritter = false;
    }
}
