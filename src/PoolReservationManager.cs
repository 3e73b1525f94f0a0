/*
 * Keeps split meshes already taken from the cutter's pool in buckets keyed by root mesh, so later
 * cuts on that root can claim them without fetching from the pool again. One ReservationPool holds
 * meshes whose splittable mesh has physics and another holds those without, and Init must run
 * first because it creates both. SetPoolObjectReserved files a mesh, GetReservedPoolObject hands
 * it back, and the Clear methods return unclaimed meshes through the cutter's ReturnSplitMesh.
 */
using System.Collections.Generic;

public class PoolReservationManager
{
    // Holds pool objects already taken for a root mesh, so multiple cuts can select pool objects
    //  for their cut without doing more GetObject calls sequentially.
    
    ReservationPool physicsReservations;
    ReservationPool normalReservations;

    public class ReservationPool
    {
        /// <summary>
        /// Maps each root mesh to its bucket of reserved meshes; _reservedPoolKeys mirrors the keys
        /// so the all-keys clear can walk them by index, and _reservationListPool holds spare empty
        /// buckets.
        /// </summary>
        Dictionary<SplittableMesh, FastList<SplitMesh>> _reservedPoolObjects = new Dictionary<SplittableMesh, FastList<SplitMesh>>();
        FastList<SplittableMesh> _reservedPoolKeys = new FastList<SplittableMesh>(8);
        FastList<FastList<SplitMesh>> _reservationListPool = new FastList<FastList<SplitMesh>>(10);

        readonly Cutter cutter;
        readonly string poolName;
        public ReservationPool(Cutter cutter, string poolName)
        {
            this.cutter = cutter;
            this.poolName = poolName;
            // Prefills the spare buckets up to the list's capacity, so early roots get a ready
            // list instead of a new allocation.
            for (int i = 0; i < _reservationListPool.Capacity; i++)
            {
                _reservationListPool.Add(new FastList<SplitMesh>(8));
            }
        }

        /// <summary>
        /// Keyed by root mesh, matching how SetPoolObjectReserved files entries; returns null when
        /// the root has no bucket or an empty one.
        /// </summary>
        public SplitMesh GetReservedPoolObject(SplittableMesh mesh)
        {
            if (_reservedPoolObjects.ContainsKey(mesh))
            {
                var reserved = _reservedPoolObjects[mesh];

                if (reserved.Count > 0)
                {
                    // Takes the oldest reservation and removes it so it cannot be handed out
                    // twice.
                    var index = 0;
                    var reservedMesh = reserved[index];
                    reserved.RemoveAt(index);

                    if (!reservedMesh.splittableMesh.enabled)
                    {
                        reservedMesh.splittableMesh.enabled = true;
                    }

                    return reservedMesh;
                }
            }
            
            return null;
        }
        
        public void SetPoolObjectReserved(SplitMesh mesh)
        {
            var bucket = GetReservationBucket(mesh.splittableMesh.rootSplittableMesh);
            bucket.Add(mesh);
        }

        /// <summary>
        /// Falls back in order: the root's existing bucket, then a spare taken from the end of the
        /// spare list, then a new list with a warning once spares run out; new buckets are
        /// registered in both the dictionary and the key list.
        /// </summary>
        FastList<SplitMesh> GetReservationBucket(SplittableMesh mesh)
        {
            if (_reservedPoolObjects.ContainsKey(mesh))
            {
                return _reservedPoolObjects[mesh];
            }
            else if (_reservationListPool.Count > 0)
            {
                int listIndex = _reservationListPool.Count - 1;
            
                FastList<SplitMesh> bucket = _reservationListPool[listIndex];
                _reservationListPool.RemoveAt(listIndex);
            
                _reservedPoolKeys.Add(mesh);
                _reservedPoolObjects[mesh] = bucket;

                return bucket;
            }
            else
            {
                UnityEngine.Debug.LogWarning("Created new reservation bucket for " + mesh.name, mesh);
                FastList<SplitMesh> bucket = new FastList<SplitMesh>(8);
            
                _reservedPoolKeys.Add(mesh);
                _reservedPoolObjects[mesh] = bucket;

                return bucket;
            }
        }

        public void ClearReservedPoolObjects(SplittableMesh mesh)
        {
            if (_reservedPoolObjects.ContainsKey(mesh))
            {
                // Returns the key's meshes to the cutter and its list to the spare lists.
                var reservedMeshList = _reservedPoolObjects[mesh];
                for (int j = 0; j < reservedMeshList.Count; j++)
                {
                    cutter.ReturnSplitMesh(reservedMeshList[j]);
                }
                reservedMeshList.Clear();
                _reservationListPool.Add(reservedMeshList);
                _reservedPoolObjects.Remove(mesh);
                _reservedPoolKeys.Remove(mesh);
            }
        }
        
        /// <summary>
        /// Returns every reserved mesh and empties each bucket, but keeps keys and buckets
        /// registered, so later reservations for those roots reuse the emptied lists.
        /// </summary>
        public void ClearReservedPoolObjects()
        {
            if (_reservedPoolKeys.Count > 0)
            {
                for (int i = 0; i < _reservedPoolKeys.Count; i++)
                {
                    var key = _reservedPoolKeys[i];
                    var reservedMeshList = _reservedPoolObjects[key];
                    
                    for (int j = 0; j < reservedMeshList.Count; j++)                    
                    {
                        cutter.ReturnSplitMesh(reservedMeshList[j]);
                    }
                    
                    reservedMeshList.Clear();
                }
            }
        }
    }
    
    public void Init(Cutter cutter)
    {
        physicsReservations = new ReservationPool(cutter, "physics");
        normalReservations = new ReservationPool(cutter, "normal");
    }
    
    /// <summary>
    /// The needsPhysics flag, not the mesh itself, picks which pool is searched.
    /// </summary>
    public SplitMesh GetReservedPoolObject(SplittableMesh mesh, bool needsPhysics)
    {
        SplitMesh splitMesh = null;
        
        if (needsPhysics)
        {
            splitMesh =  physicsReservations.GetReservedPoolObject(mesh.rootSplittableMesh);
        }
        else
        {
            splitMesh =  normalReservations.GetReservedPoolObject(mesh.rootSplittableMesh);
        }
        
        return splitMesh;
    }
    
    public void SetPoolObjectReserved(SplitMesh mesh)
    {
        // Picks the pool by whether the mesh's own splittable mesh has physics.
        if (mesh.splittableMesh.hasPhysics)
        {
            physicsReservations.SetPoolObjectReserved(mesh);
        }
        else
        {
            normalReservations.SetPoolObjectReserved(mesh);
        }
    }
    
    public void ClearReservedPoolObjects(bool physicsOnly = false)
    {
        // The physics pool is always cleared; the normal pool only when physicsOnly is false.
        physicsReservations.ClearReservedPoolObjects();
        if (!physicsOnly)
        {
            normalReservations.ClearReservedPoolObjects();
        }
    }

    public void ClearReservedPoolObjects(SplittableMesh mesh)
    {
        physicsReservations.ClearReservedPoolObjects(mesh);
        normalReservations.ClearReservedPoolObjects(mesh);
    }
    
    public static int reservationsMade = 0;
    public static int reservationsReturned = 0;
    public static int reservationsClaimed = 0;
    public static int bucketsCreated = 0;
    public static int activeReservationKeys = 0;
}
