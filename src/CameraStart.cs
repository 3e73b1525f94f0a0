/*
 * In play mode, Awake moves the game camera onto this marker, or onto restartTarget when the level
 * is retried, and registers the marker as the controller's camStart.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraStart : MonoBehaviour
{
    [Tooltip("On restart, use this transform instead.")]
    public Transform restartTarget;

    void Awake()
    {
        if (!GameController.instance)
        {
            return;
        }

        if (Application.isPlaying)
        {
            GameController.instance.gameCamera.transform.position = GetPosition(GameController.instance.gameCamera.gameObject);

            GameController.instance.camStart = this;
        }
    }

    public Vector3 GetPosition(GameObject camera)
    {
        Transform useTransform = transform;

        bool isRetry = GameController.instance != null ? GameController.instance.IsRetry : false;
        if (isRetry && restartTarget != null)
        {
            useTransform = restartTarget;
        }

        // Only x and y come from the marker; z stays the camera's own.
        return useTransform.position.SetZ(camera.transform.position.z);
    }
}
