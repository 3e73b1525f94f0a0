/*
 * Static pools of reusable SplitData, cutter output polygons and MeshBuilders. The builders are
 * grouped into ten size classes, from 2 to 1024 triangles. GetMeshBuilder takes from the smallest
 * class that fits the request. ReturnMeshBuilder chooses the class again from the builder's index
 * capacity, so a builder that grew goes back to a larger class. The builder pools start out null
 * until InitMeshBuilders runs. ClearPools replaces the SplitData and polygon pools with new
 * instances.
 */
using UnityEngine;

public class GlobalPools : MonoBehaviour {
	public static ManagedObjectPool<SplitData> splitDataPool = null;
	public static ManagedObjectPool<PhysicsCutter.OutputPoly> outputPolys;

	public static ManagedObjectPool<MeshBuilder> meshBuilder2;
	public static ManagedObjectPool<MeshBuilder> meshBuilder4;
	public static ManagedObjectPool<MeshBuilder> meshBuilder8;
	public static ManagedObjectPool<MeshBuilder> meshBuilder16;
	public static ManagedObjectPool<MeshBuilder> meshBuilder32;
	public static ManagedObjectPool<MeshBuilder> meshBuilder64;
	public static ManagedObjectPool<MeshBuilder> meshBuilder128;
	public static ManagedObjectPool<MeshBuilder> meshBuilder256;
	public static ManagedObjectPool<MeshBuilder> meshBuilder512;
	public static ManagedObjectPool<MeshBuilder> meshBuilder1024;

	private static bool initialized = false;

	public static void ClearPools() {
		splitDataPool = new ManagedObjectPool<SplitData>(3, null, true);
		outputPolys = new ManagedObjectPool<PhysicsCutter.OutputPoly>(32, null, true);
	}
	public static void InitMeshBuilders() {
		// The second argument is the capacity handed to each pool; the 8 and 16 classes get 100,
		// the most.
		meshBuilder2 = CreatePool(2, 20);
		meshBuilder4 = CreatePool(4, 20);
		meshBuilder8 = CreatePool(8, 100);
		meshBuilder16 = CreatePool(16, 100);
		meshBuilder32 = CreatePool(32, 25);
		meshBuilder64 = CreatePool(64, 10);
		meshBuilder128 = CreatePool(128, 10);
		meshBuilder256 = CreatePool(256, 5);
		meshBuilder512 = CreatePool(512, 2);
		meshBuilder1024 = CreatePool(1024, 1);

		initialized = true;
	}
	/// <summary>
	/// The factory captures numTriangles. For example, CreatePool(8, 100) makes builders with new
	/// MeshBuilder(24, 8).
	/// </summary>
	static ManagedObjectPool<MeshBuilder> CreatePool(int numTriangles, int capacity) {
		return new ManagedObjectPool<MeshBuilder>(capacity, () => {
			MeshBuilder meshBuilder = new MeshBuilder(numTriangles * 3, numTriangles);
			return meshBuilder;
		});
	}
	/// <summary>
	/// Fills an empty pool up front with capacity builders, where CreatePool gives the pool a
	/// factory instead.
	/// </summary>
	static ManagedObjectPool<MeshBuilder> InitMeshBuilder(int numTriangles, int capacity) {
		ManagedObjectPool<MeshBuilder> pool = new ManagedObjectPool<MeshBuilder>(0);
		for (int i = 0; i < capacity; i++) {
			pool.PutObject(new MeshBuilder(numTriangles * 3, numTriangles));
		}
		return pool;
	}
	public static MeshBuilder GetMeshBuilder(int numTriangles) {
		return GetPoolBySize(numTriangles).GetObject();
	}
	public static void ReturnMeshBuilder(MeshBuilder meshBuilder) {
		//just in case they increased the MB size...
		GetPoolBySize(meshBuilder.indices.Capacity / 3).PutObject(meshBuilder);
	}
	/// <summary>
	/// Each class is the smallest power of two at or above the count. For example, 33 maps to the
	/// 64 pool. Counts of zero or below map to 2, and anything above 512 maps to 1024, even counts
	/// past 1024.
	/// </summary>
	private static ManagedObjectPool<MeshBuilder> GetPoolBySize(int numTriangles) {
		ManagedObjectPool<MeshBuilder> pool;
		if (numTriangles <= 2) {
			pool = meshBuilder2;
		} else if (numTriangles <= 4) {
			pool = meshBuilder4;
		} else if (numTriangles <= 8) {
			pool = meshBuilder8;
		} else if (numTriangles <= 16) {
			pool = meshBuilder16;
		} else if (numTriangles <= 32) {
			pool = meshBuilder32;
		} else if (numTriangles <= 64) {
			pool = meshBuilder64;
		} else if (numTriangles <= 128) {
			pool = meshBuilder128;
		} else if (numTriangles <= 256) {
			pool = meshBuilder256;
		} else if (numTriangles <= 512) {
			pool = meshBuilder512;
		} else {
			pool = meshBuilder1024;
		}
		return pool;
	}

	public static void PrintDebugInfo() {
		// Lists numCreated and then Capacity for each class; the Capacity section is labelled
		// Usage.
		Debug.Log(
			"GlobalPools NumCreated:\n" +
			"2:  " + meshBuilder2.numCreated + "\n" + 
			"4:  " + meshBuilder4.numCreated + "\n" + 
			"8:  " + meshBuilder8.numCreated + "\n" + 
			"16:  " + meshBuilder16.numCreated + "\n" + 
			"32:  " + meshBuilder32.numCreated + "\n" + 
			"64:  " + meshBuilder64.numCreated + "\n" + 
			"128:  " + meshBuilder128.numCreated + "\n" + 
			"256:  " + meshBuilder256.numCreated + "\n" + 
			"512:  " + meshBuilder512.numCreated + "\n" + 
			"1024:  " + meshBuilder1024.numCreated + "\n" + 
			"GlobalPools Usage:\n" +
			"2:  " + meshBuilder2.Capacity + "\n" + 
			"4:  " + meshBuilder4.Capacity + "\n" + 
			"8:  " + meshBuilder8.Capacity + "\n" + 
			"16:  " + meshBuilder16.Capacity + "\n" + 
			"32:  " + meshBuilder32.Capacity + "\n" + 
			"64:  " + meshBuilder64.Capacity + "\n" + 
			"128:  " + meshBuilder128.Capacity + "\n" + 
			"256:  " + meshBuilder256.Capacity + "\n" + 
			"512:  " + meshBuilder512.Capacity + "\n" + 
			"1024:  " + meshBuilder1024.Capacity + "\n"
		);
	}
}
