/*
 * Builds trigger volumes that approximate this object's shape and raises an event once enough of
 * them are touched. A generation run adds a temporary MeshCollider, divides its bounds into a grid
 * of cells, and marks each cell whose half-unit sphere overlaps any collider. It then repeatedly
 * takes the largest box of marked cells, clears it, and adds a trigger BoxColliderExtended of that
 * size to a child holder, starting a new holder every 31 boxes. Each box reports to Callback,
 * which counts matching touches against totalCallbacks. Once the percentToTrigger share is
 * reached, Callback invokes OnTrigger, removes the holders and destroys this component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

public class TriggerEventGenerator : MonoBehaviour
{
    /// <summary>
    /// Number of boxes touched by a collider matching expectedTrigger since the last generation.
    /// Callback compares it with totalCallbacks.
    /// </summary>
    private int callbacks = 0;
    /// <summary>
    /// Grows by one for every box created; each generation starts it again from zero.
    /// </summary>
    private int totalCallbacks;
    /// <summary>
    /// Raised by Callback once the share of touched boxes reaches percentToTrigger.
    /// </summary>
    public UnityEvent OnTrigger;

    /// <summary>
    /// Edge length of one grid cell in world units. It also sets the overlap radius (half of it)
    /// and every box size, so smaller values give more cells and finer boxes.
    /// </summary>
    [SerializeField]
    private float _divisionUnitLength = 1f;

    /// <summary>
    /// Substring that another collider's name must contain for its touch to count.
    /// </summary>
    public string expectedTrigger = "brush";

    /// <summary>
    /// Share of boxes that must be touched before OnTrigger fires. With 40 boxes and 0.1, the
    /// fourth counted touch fires it (4 &gt;= 4.0); at 0, the first counted touch fires it.
    /// </summary>
    [Range(0f, 1f)]
    public float percentToTrigger = 0.1f;

    /// <summary>
    /// Holders are named this prefix plus the object name, with _2, _3 and so on for later ones;
    /// RemoveOldColliders finds them by that pattern.
    /// </summary>
    private const string ColliderObjectPrefix = "TEG_";

    /// <summary>
    /// Ensures OnTrigger exists, so listeners can be added and Callback can invoke it.
    /// </summary>
    private void Awake()
    {
        if (OnTrigger == null)
        {
            OnTrigger = new UnityEvent();
        }
    }

    /// <summary>
    /// Uses the same box cover as GenerateThreadLocking but without the scale-up step, and runs as
    /// async void. It returns to the caller at the first await, so boxes keep appearing over later
    /// frames and the caller cannot wait for completion.
    /// </summary>
    public async void Generate()
    {
        var colliderObjectName = ColliderObjectPrefix + this.gameObject.name;
        // Drops holders from an earlier run and resets both counters, so the share in Callback is
        // measured against this run's boxes only.
        RemoveOldColliders(colliderObjectName);
        callbacks = 0;
        totalCallbacks = 0;

        // The temporary MeshCollider supplies the world-space bounds to divide and lets the
        // overlap spheres detect the mesh itself; it is destroyed at the end.
        var meshCollider = this.gameObject.AddComponent<MeshCollider>();

        // Divide fills gridPositions with one point per cell and reports the cell counts per axis.
        // The code below indexes gridPositions and the flag array with the same i.
        UniColliderInterpolator.BoundsDivider.Divide(
            meshCollider.bounds,
            _divisionUnitLength,
            out var gridPositions,
            out var xDivisionCount,
            out var yDivisionCount,
            out var zDivisionCount);

        // A one-slot buffer is enough because only whether anything overlaps matters, not which
        // collider; hitNum is then 0 or 1.
        var hitColliders = new Collider[1];
        var positionCount = gridPositions.Length;

        // Cell flags use the layout of the removal loop below: x * yCount * zCount + y * zCount +
        // z, so z varies fastest. With 4 y cells and 3 z cells, cell (1,2,0) is 12 + 6 + 0 = 18.
        var hasColliderPosition = new bool[xDivisionCount * yDivisionCount * zDivisionCount];

        for (int i = 0; i < positionCount; i++)
        {
            var hitNum = Physics.OverlapSphereNonAlloc(
                gridPositions[i],
                _divisionUnitLength / 2, // divisionUnitLengthはグリッドの一度のユニットのX方向の長さ
                hitColliders
            );

            // Any collider in range marks the cell, not only the added MeshCollider.
            if (hitNum != 0)
            {
                hasColliderPosition[i] = true;
            }
        }

        var colliderObject = new GameObject(colliderObjectName);
        colliderObject.transform.SetParent(this.transform);

        int numberofcollidersnow = 0;
        int newGoNum = 1;
        // Each pass clears at least one cell, because a marked start cell is itself a valid 1x1x1
        // box. The loop therefore ends once every marked cell is covered by some box.
        while (hasColliderPosition.Any(p => p))
        {
            // Yields about a millisecond before each box, so generation does not run as one
            // uninterrupted call.
            await Task.Delay(1);
            var startCollideIndex = 0;
            // Starting below any real volume makes the first marked cell win, so every pass
            // chooses a box.
            var maxVolume = int.MinValue;
            var maxX = 0;
            var maxY = 0;
            var maxZ = 0;
            for (var i = 0; i < positionCount; i++)
            {
                if (!hasColliderPosition[i])
                {
                    continue;
                }

                // From start cell i, measures how far marked cells run along each axis; these runs
                // bound the box sizes tried below.
                int x = i;
                var xEdgeCount = 0;
                while (x >= 0 && x < positionCount && hasColliderPosition[x])
                {
                    x += zDivisionCount * yDivisionCount;
                    ++xEdgeCount;
                    if (x % (zDivisionCount * yDivisionCount) == 0)
                    {
                        break;
                    }
                }

                var y = i;
                var yEdgeCount = 0;
                // Stops when a step wraps into the next x slab's first row, which is the end of
                // the y row.
                while (y >= 0 && y < positionCount && hasColliderPosition[y])
                {
                    y += zDivisionCount;
                    ++yEdgeCount;
                    if (y % (zDivisionCount * yDivisionCount) / zDivisionCount == 0)
                    {
                        break;
                    }
                }

                var z = i;
                var zEdgeCount = 0;
                // Stops when z % zDivisionCount reaches 0, which is the end of the z column.
                while (z >= 0 && z < positionCount && hasColliderPosition[z])
                {
                    z++;
                    ++zEdgeCount;
                    if (z % zDivisionCount == 0)
                    {
                        break;
                    }
                }

                var maxOverX = 0;
                var maxOverY = 0;
                var maxOverZ = 0;
                int maxOverVol = 0;
                //プレビュー全検索
                for (var xx = 1; xx <= xEdgeCount; xx++)
                {
                    for (var yy = 1; yy <= yEdgeCount; yy++)
                    {
                        for (var zz = 1; zz <= zEdgeCount; zz++)
                            {
                            // Tries every size up to the measured runs and keeps the largest one
                            // whose cells are all marked. The runs alone do not ensure a full box,
                            // since a neighbouring row can be shorter.
                            if (IsValidCubes(hasColliderPosition, i, xx, yy, zz, yDivisionCount, zDivisionCount))
                            {
                                var volume = xx * yy * zz;
                                // With >=, equal volumes go to the size tried last, the one with
                                // the larger x extent, so 2x1x1 beats 1x2x1.
                                if (volume >= maxOverVol)
                                {
                                    maxOverVol = volume;
                                    maxOverX = xx;
                                    maxOverY = yy;
                                    maxOverZ = zz;
                                }
                            }

                        }
                    }
                }

                //見つかった最大値保存してフェイクかませ
                xEdgeCount = maxOverX;
                yEdgeCount = maxOverY;
                zEdgeCount = maxOverZ;
                var edgeCountVolume = xEdgeCount * yEdgeCount * zEdgeCount;

                // Strict > keeps the earliest start index among equally large boxes.
                if (edgeCountVolume > maxVolume)
                {
                    startCollideIndex = i;
                    maxX = xEdgeCount;
                    maxY = yEdgeCount;
                    maxZ = zEdgeCount;
                    maxVolume = edgeCountVolume;
                }
            }

            // Clears every cell of the chosen box with the same index formula, so later passes
            // never cover those cells again.
            for (var x = 0; x < maxX; x++)
            {
                for (var y = 0; y < maxY; y++)
                {
                    for (var z = 0; z < maxZ; z++)
                    {
                        var index = startCollideIndex + zDivisionCount * yDivisionCount * x + zDivisionCount * y + z;
                        hasColliderPosition[index] = false;
                    }
                }
            }

            var boxCollider = colliderObject.AddComponent<BoxColliderExtended>();
            boxCollider.isTrigger = true;
            // Offsets the corner cell's point by half the box minus half a cell. With a unit of 1,
            // a 3x1x2 box starting at (0,0,0) gets center (1.5,0.5,1) - (0.5,0.5,0.5) = (1,0,0.5)
            // and size (3,1,2), spanning cells at x 0 to 2 and z 0 to 1.
            boxCollider.center = gridPositions[startCollideIndex] + new Vector3(maxX, maxY, maxZ) * _divisionUnitLength / 2f - Vector3.one * _divisionUnitLength / 2f;
            boxCollider.size = new Vector3(maxX, maxY, maxZ) * _divisionUnitLength;
            boxCollider.OnTriggered.AddListener(Callback);

            // Counts boxes as they are made; Callback's threshold is a share of this total.
            totalCallbacks += 1;

            //if over 31 colliders on one gameobject, stop working and cant play in device
            numberofcollidersnow++;
            if (numberofcollidersnow >= 31)
            {
                // newGoNum starts at 1, so extra holders are named _2, _3 and so on, the sequence
                // RemoveOldColliders walks. A holder made right after the last box stays empty.
                colliderObject = new GameObject(colliderObjectName + string.Format("_{0}", ++newGoNum));
                colliderObject.transform.SetParent(this.transform);
                numberofcollidersnow = 0;
            }
        }

        // Only the temporary collider goes; the boxes stay on their holders.
        Destroy(meshCollider);
    }

    /// <summary>
    /// Synchronous run, exposed as an inspector button. It blocks until every box exists, returns
    /// all holders, and scales the object up while sampling when its mesh is small.
    /// </summary>
    [Button(enabledMode: EButtonEnableMode.Always)]
    public GameObject[] GenerateThreadLocking()
    {
        var colliderObjectName = ColliderObjectPrefix + this.gameObject.name;
        RemoveOldColliders(colliderObjectName);
        callbacks = 0;
        totalCallbacks = 0;
        // Saved so the temporary scale-up below can be undone at the end.
        var initialScaleMemo = this.transform.localScale;

        var meshCollider = this.gameObject.AddComponent<MeshCollider>();
        meshCollider.convex = true;
        MeshCollider scalemeshCollider = null;
        Bounds colliderbounds = meshCollider.bounds;
        var smallestSide = Macro.SmallestAxis(colliderbounds.size);
        Debug.Log("smallestSide: " + smallestSide);

        // Scales up only when the smallest bounds side s is under 1.5, by a factor of 1.5 / s. For
        // example, s = 0.5 gives a factor of 3, bringing that side to 1.5 while cells keep
        // _divisionUnitLength.
        if (1.5f / smallestSide > 1f)
        {
            Debug.Log("scaling to: " + 1.5f / smallestSide);
            this.transform.localScale *= 1.5f / smallestSide;
            // A second convex MeshCollider is added after scaling, and its bounds drive the grid.
            // Both temporary colliders stay until the end.
            scalemeshCollider = this.gameObject.AddComponent<MeshCollider>();
            scalemeshCollider.convex = true;
            colliderbounds = scalemeshCollider.bounds;
        }
        UniColliderInterpolator.BoundsDivider.Divide(
            colliderbounds,
            _divisionUnitLength,
            out var gridPositions,
            out var xDivisionCount,
            out var yDivisionCount,
            out var zDivisionCount);

        var hitColliders = new Collider[1];
        var positionCount = gridPositions.Length;

        var hasColliderPosition = new bool[xDivisionCount * yDivisionCount * zDivisionCount];

        for (int i = 0; i < positionCount; i++)
        {
            var hitNum = Physics.OverlapSphereNonAlloc(
                gridPositions[i],
                _divisionUnitLength / 2,
                hitColliders
            );

            if (hitNum != 0)
            {
                hasColliderPosition[i] = true;
            }
        }

        var colliderObject = new GameObject(colliderObjectName);
        colliderObject.transform.SetParent(this.transform);

        int numberofcollidersnow = 0;
        int newGoNum = 1;
        List<GameObject> colliderObjects = new List<GameObject>();
        colliderObjects.Add(colliderObject);
        // Same greedy box cover as in Generate, but with no yield between boxes.
        while (hasColliderPosition.Any(p => p))
        {
            var startCollideIndex = 0;
            var maxVolume = int.MinValue;
            var maxX = 0;
            var maxY = 0;
            var maxZ = 0;
            for (var i = 0; i < positionCount; i++)
            {
                if (!hasColliderPosition[i])
                {
                    continue;
                }

                int x = i;
                var xEdgeCount = 0;
                while (x >= 0 && x < positionCount && hasColliderPosition[x])
                {
                    x += zDivisionCount * yDivisionCount;
                    ++xEdgeCount;
                    if (x % (zDivisionCount * yDivisionCount) == 0)
                    {
                        break;
                    }
                }

                var y = i;
                var yEdgeCount = 0;
                while (y >= 0 && y < positionCount && hasColliderPosition[y])
                {
                    y += zDivisionCount;
                    ++yEdgeCount;
                    if (y % (zDivisionCount * yDivisionCount) / zDivisionCount == 0)
                    {
                        break;
                    }
                }

                var z = i;
                var zEdgeCount = 0;
                while (z >= 0 && z < positionCount && hasColliderPosition[z])
                {
                    z++;
                    ++zEdgeCount;
                    if (z % zDivisionCount == 0)
                    {
                        break;
                    }
                }

                var maxOverX = 0;
                var maxOverY = 0;
                var maxOverZ = 0;
                int maxOverVol = 0;
                //プレビュー全検索
                for (var xx = 1; xx <= xEdgeCount; xx++)
                {
                    for (var yy = 1; yy <= yEdgeCount; yy++)
                    {
                        for (var zz = 1; zz <= zEdgeCount; zz++)
                            {
                            if (IsValidCubes(hasColliderPosition, i, xx, yy, zz, yDivisionCount, zDivisionCount))
                            {
                                var volume = xx * yy * zz;
                                if (volume >= maxOverVol)
                                {
                                    maxOverVol = volume;
                                    maxOverX = xx;
                                    maxOverY = yy;
                                    maxOverZ = zz;
                                }
                            }

                        }
                    }
                }

                //見つかった最大値保存してフェイクかませ
                xEdgeCount = maxOverX;
                yEdgeCount = maxOverY;
                zEdgeCount = maxOverZ;
                var edgeCountVolume = xEdgeCount * yEdgeCount * zEdgeCount;

                if (edgeCountVolume > maxVolume)
                {
                    startCollideIndex = i;
                    maxX = xEdgeCount;
                    maxY = yEdgeCount;
                    maxZ = zEdgeCount;
                    maxVolume = edgeCountVolume;
                }
            }

            for (var x = 0; x < maxX; x++)
            {
                for (var y = 0; y < maxY; y++)
                {
                    for (var z = 0; z < maxZ; z++)
                    {
                        var index = startCollideIndex + zDivisionCount * yDivisionCount * x + zDivisionCount * y + z;
                        hasColliderPosition[index] = false;
                    }
                }
            }

            var boxCollider = colliderObject.AddComponent<BoxColliderExtended>();
            boxCollider.isTrigger = true;
            boxCollider.center = gridPositions[startCollideIndex] + new Vector3(maxX, maxY, maxZ) * _divisionUnitLength / 2f - Vector3.one * _divisionUnitLength / 2f;
            boxCollider.size = new Vector3(maxX, maxY, maxZ) * _divisionUnitLength;
            boxCollider.OnTriggered.AddListener(Callback);

            totalCallbacks += 1;

            //max31個以上のコライダーが生成されるとマジでそこで処理とめて機能しない（PCテストだとgsコライダー10000個くっつけても平気）
            numberofcollidersnow++;
            if (numberofcollidersnow >= 31)
            {
                colliderObject = new GameObject(colliderObjectName + string.Format("_{0}", ++newGoNum));
                colliderObject.transform.SetParent(this.transform);
                numberofcollidersnow = 0;
                // Every holder, including a possibly empty last one, ends up in the returned
                // array.
                colliderObjects.Add(colliderObject);
            }
        }

        // Scale is restored before the temporary colliders are removed; the boxes, as children,
        // scale back with the object.
        this.transform.localScale = initialScaleMemo;
        // The editor button runs this in edit mode too, where only DestroyImmediate is allowed;
        // pb_ObjectUtility.Destroy picks the one the mode allows.
        GILES.pb_ObjectUtility.Destroy(meshCollider);
        if (scalemeshCollider != null)
        {
            GILES.pb_ObjectUtility.Destroy(scalemeshCollider);
        }

        return colliderObjects.ToArray();
    }

    /// <summary>
    /// Listener on every generated box. It counts a box when the reporting collider's name matches
    /// and this component is still enabled.
    /// </summary>
    public void Callback(Collider other, BoxColliderExtended sender)
    {
        // Matching is by substring of the other collider's name; once done, nothing more counts.
        if (other.name.Contains(expectedTrigger) && enabled)
        {
            Debug.Log("callback fired!");
            sender.enabled = false;
            callbacks += 1;
            // The threshold is a float product, so no rounding happens: 25 boxes at 0.1 gives 2.5,
            // which is met on the third counted touch.
            if (callbacks >= totalCallbacks * percentToTrigger)
            {
                Debug.Log("callback Finished!");

                // Other boxes the touch enters still report in this frame, and the removal below
                // only comes at the end of the frame, so the generator is turned off first to raise
                // the event once.
                enabled = false;
                OnTrigger?.Invoke();
                RemoveOldColliders(ColliderObjectPrefix + this.gameObject.name);
                // Destroys only this component; the event has already been raised and the holders
                // are queued for removal.
                Destroy(this);
            }
        }
    }

    /// <summary>
    /// Removes the base-named holder, then numbered ones from _2 upward, stopping at the first
    /// suffix not found. In play mode Destroy takes effect at the end of the frame.
    /// </summary>
    private void RemoveOldColliders(string colliderObjectName)
    {
        var holder = this.transform.Find(colliderObjectName);
        if (holder != null)
        {
            GILES.pb_ObjectUtility.Destroy(holder.gameObject);
        }

        var i = 2;
        while (true)
        {
            holder = this.transform.Find(colliderObjectName + "_" + i++);
            if (holder != null)
            {
                GILES.pb_ObjectUtility.Destroy(holder.gameObject);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Checks every cell of an xEdgeCount by yEdgeCount by zEdgeCount box whose lowest-index corner
    /// is index, using the x-major layout. It returns false at the first unmarked cell.
    /// </summary>
    private bool IsValidCubes(bool[] hasCollider, int index, int xEdgeCount, int yEdgeCount, int zEdgeCount, int yDivisionCount, int zDivisionCount)
    {
        for (var xx = 0; xx < xEdgeCount; xx++)
        {
            for (var yy = 0; yy < yEdgeCount; yy++)
            {
                for (var zz = 0; zz < zEdgeCount; zz++)
                {
                    var i = index + xx * yDivisionCount * zDivisionCount + yy * zDivisionCount + zz;
                    if (!hasCollider[i])
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }
}
