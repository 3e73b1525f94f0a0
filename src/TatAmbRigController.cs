using UnityEngine;

// The four corner transforms that ambience beds play on; the rig follows the listener.
public class TatAmbRigController : MonoBehaviour
{
	public Transform FL, FR, RL, RR;
	// Distance of each corner from the rig's centre along x and z.
	public float cornerDistance = 5f;

	private static TatAmbRigController _instance = null;
	public static TatAmbRigController Instance
	{
		get
		{
			return _instance;
		}
	}

	// Creates the rig once, from the config's prefab when one is set.
	public static void EnsureSetup()
	{
		if (_instance != null)
			return;

		if (TatManager.Instance.config._ambRigPrefab != null)
			Instantiate(TatManager.Instance.config._ambRigPrefab);
		if (_instance == null)
			new GameObject("TatAmbRig").AddComponent<TatAmbRigController>();

		TatManager.Instance._ambRig = _instance;
	}

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);

		FL = EnsureCorner(FL, "FL", -1f, 1f);
		FR = EnsureCorner(FR, "FR", 1f, 1f);
		RL = EnsureCorner(RL, "RL", -1f, -1f);
		RR = EnsureCorner(RR, "RR", 1f, -1f);
	}

	Transform EnsureCorner(Transform corner, string cornerName, float x, float z)
	{
		if (corner == null)
		{
			corner = new GameObject(cornerName).transform;
			corner.parent = transform;
			corner.localPosition = new Vector3(x, 0f, z) * cornerDistance;
		}
		return corner;
	}

	void LateUpdate()
	{
		if (TatListener.Transform != null)
			transform.position = TatListener.Transform.position;
	}
}
