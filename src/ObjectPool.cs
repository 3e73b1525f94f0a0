/*
 * Recycles instances of one prefab so callers can reuse them instead of instantiating and
 * destroying each time. Awake pre-fills a first-in-first-out queue with initialPoolSize instances
 * through CreateNewObject and PutObject. GetObject dequeues from that queue, or instantiates a
 * fresh copy when it is empty. PutObject hands objects back, optionally sending a PoolReset
 * message and deactivating them first, and currentPoolSize tracks the queue length through these
 * calls. With disablePool set nothing is kept: GetObject always instantiates and PutObject
 * destroys.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {
	
	public bool deactivePooledObjects = true;
	public GameObject prefab;
	public int initialPoolSize;
	private Queue<GameObject> pooledObjects;
	public int currentPoolSize;
	
	public bool warnOnCreate;
	public bool disablePool;
	public bool debugDuplicates;
	public bool sendResetMessage;
	
	/// <summary>
	/// Running counter appended to each new instance's name, so instances made by this pool get the
	/// suffixes 1, 2, 3 and so on.
	/// </summary>
	private int objectIndex;
	
	[Tooltip("Spawned objects will be contained inside the pool object if true.")]
	public bool reparentInRuntime;
	[Tooltip("Spawned objects will be contained inside the pool object if true.")]
	public bool reparentInEditor = true;
	
	public Queue<GameObject> PooledObjects {
		get {
			return pooledObjects;
		}
	}
	
	public void Awake() {
		pooledObjects = new Queue<GameObject>( initialPoolSize );

		currentPoolSize = 0;
		if( !disablePool ) {
			for( int i = 0; i < initialPoolSize; i++ ) {
				GameObject poolObject = CreateNewObject();
				PutObject( poolObject );
			}
		}
	}
	
	public void PutObject( GameObject gameObject ) {
		if( disablePool ) {
			Destroy( gameObject );
			return;
		}
		
		// Returning an object that is already queued is ignored, so it can't be handed out twice;
		// the check scans the whole queue.
		if( pooledObjects.Contains( gameObject ) ) {
			return;
		}

		if( sendResetMessage ) {
			gameObject.SendMessage( "PoolReset", SendMessageOptions.DontRequireReceiver );
		}
		if( deactivePooledObjects ) {
			gameObject.SetActive( false );
		}
		pooledObjects.Enqueue( gameObject );
		currentPoolSize++;
	}
	
	public void PutObject( Component component ) {
		PutObject( component.gameObject );
	}
	
	public GameObject GetObject() {
		GameObject spawnedGameObject;
		
		// An empty queue grows the pool on demand instead of failing, and with warnOnCreate set
		// each such growth logs a warning naming this pool.
		if( pooledObjects.Count == 0 || disablePool ) {
			if( warnOnCreate ) {
				Debug.LogWarning( name + " Created new object." );
			}
			spawnedGameObject = CreateNewObject();
		} else {
			spawnedGameObject = pooledObjects.Dequeue();
			if( deactivePooledObjects ) {
				spawnedGameObject.SetActive( true );
			}
			currentPoolSize -= 1;

		}
		
		return spawnedGameObject;
	}
	
	/// <summary>
	/// When deactivePooledObjects is set, GetObject has already reactivated the object before it is
	/// placed here.
	/// </summary>
	public GameObject GetObject( Vector3 position, Quaternion rotation ) {
		GameObject gameObject = GetObject();
		Transform trans = gameObject.transform;
		trans.position = position;
		trans.rotation = rotation;
		return gameObject;
	}
	
	/// <summary>
	/// The object is taken from the pool even if the prefab has no T component, in which case
	/// GetComponent yields null.
	/// </summary>
	public T GetObject<T> () where T : Component {
		return GetObject().GetComponent<T>();
	}

	/// <summary>
	/// Gathers active children of the pool back into the queue, such as instances parented here by
	/// reparentInRuntime. Inactive children are skipped, and children already queued that stay
	/// active are caught by PutObject's duplicate check.
	/// </summary>
	public void Cleanup() {
		for( int i = 0; i < transform.childCount; i++ ) {
			Transform child = transform.GetChild( i );
			if( child.gameObject.activeSelf ) {
				PutObject( child.gameObject );
			}
		}
	}
	
	/// <summary>
	/// Example: with a prefab named Bullet, the third instance created here is named "Bullet(Clone)
	/// 3", because Unity appends "(Clone)" before the counter is added.
	/// </summary>
	private GameObject CreateNewObject() {
		// Interestingly, prefab.Instantiate doesn't seem to work even though the type says GameObject
		// Using Object.Instantiate instead.
		GameObject gameObject = (GameObject)Object.Instantiate( prefab );
		if( reparentInRuntime ) {
			gameObject.transform.parent = this.transform;
		}
		gameObject.name = gameObject.name + " " + ( objectIndex += 1 );
		return gameObject;
	}
}
