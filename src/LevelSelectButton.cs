/*
 * A level-select button that shows a scene name with its "Level_" prefix removed, sizes a sliced
 * background around that text, and on click passes the stored scene name to the controller.
 */
using UnityEngine;

public class LevelSelectButton : MonoBehaviour
{
    public TempLevelSelectController controller;
    public tk2dSprite sprite;
    public tk2dSprite outline;
    public tk2dTextMesh label;
    public tk2dSlicedSprite labelBackground;
    public Vector2 labelBackgroundPadding;

    public string sceneName;
    public int levelIndex = -1;

    private void Start()
    {
    }

    public void SetData(int index, string sceneName)
    {
        this.levelIndex = index;
        this.label.text = sceneName.Replace("Level_", string.Empty);
        // Rebuilds the mesh before UpdateLabelBackground reads its renderer bounds.
        label.ForceBuild();
        UpdateLabelBackground();
        this.sceneName = sceneName;
    }

    [ContextMenu("Update Label BG")]
    private void UpdateLabelBackground()
    {
        var boxBounds = label.GetComponent<MeshRenderer>().bounds;
        float boxBottom = boxBounds.min.y;

        Vector2 dimensions = (Vector2)boxBounds.size * 100 + labelBackgroundPadding;
        // Height runs from the background's y down to the text's bottom edge, scaled by 100; e.g.
        // bottom 0.3 below with padding 10 gives 40.
        dimensions.y = -(boxBottom - labelBackground.transform.position.y) * 100 + labelBackgroundPadding.y;

        labelBackground.dimensions = dimensions;
    }

    private void OnPress()
    {
    }

    private void OnClick()
    {
        this.controller.SelectLevel(sceneName);
    }
}
