/*
 * Spawns pickups onto a list of free floor tiles, keeping per-type quotas and a total cap, and
 * refills slots as pickups are collected. MakeProduce sets the cap, computes each type's quota and
 * fills the field at once. It then tops the field up every RespawnTime seconds through a
 * self-rescheduling Invoke. Only pickups spawned by this refill path are counted and subscribed;
 * the Drop methods place extra pickups outside the quotas. RebuildGrid fills the tile list from
 * the navigation grid, leaving out cells that fall inside spawn point ranges.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

public class DroppedsBuilder : MonoSingleton<DroppedsBuilder> {

    /// <summary>
    /// Live count of counted pickups on the field, compared against TotalSpawnedUnits as the cap.
    /// </summary>
    protected int numberOfUnits;
    /// <summary>
    /// Running total of counted spawns; it is never decreased.
    /// </summary>
    protected int totalNumberOfUnits;

    [SerializeField]
    protected bool PlayOnStart = true;
    [SerializeField]
    protected float RespawnTime = 1f;
    [SerializeField]
    protected int RespawnCount = 5;
    /// <summary>
    /// -1 means use the number of tiles as the cap; MakeProduce replaces it on first use.
    /// </summary>
    [SerializeField]
    protected int TotalSpawnedUnits = -1;
    [SerializeField]
    protected Vector3 OffsetTile = Vector3.zero;

    [SerializeField]
    protected TDroppedElem[] DroppedElems;
    [SerializeField]
    protected TDroppedElem DroppedGEM;
    [SerializeField]
    protected List<Vector2> AllSpawnTiles;
    /// <summary>
    /// Next tile to use; it wraps around the tile list.
    /// </summary>
    protected int SpawnOffset;

    [System.Serializable]
    public class TDroppedElem {
        public GameObject PrefabObj;
        public int TotalUnits;
        public int NumberOfUnits;
        public float TotalChances = 0.4f;
    }

    private void Start() {
        if (PlayOnStart) {
            this.MakeProduce();
        }
    }

    /// <summary>
    /// A cap of -1 is set to the tile count and the tiles keep their order; any other cap shuffles
    /// the tiles first. After the first call the cap is no longer -1, so later calls always
    /// shuffle.
    /// </summary>
    public void MakeProduce() {
        SpawnOffset = 0;
        if (TotalSpawnedUnits == -1) {
            TotalSpawnedUnits = AllSpawnTiles.Count;
        }
        else {
            this.shuffleSpawnTiles();
        }
        this.fillDroppedElems();
        this.RespawnAll();
        this.invokRespawnOneUnit();
    }

    /// <summary>
    /// Drops at the x and z of the given position, at the builder's height. The drop is not
    /// counted, so quotas and the cap ignore it. Uses the first element, while DropHealth uses the
    /// second.
    /// </summary>
    public APickup DropExp(Vector3 newPos) {
        var aPickup = this.spawnOneUnit(DroppedElems[0], newPos.x, newPos.z, false);
        return aPickup;
    }

    public APickup DropHealth(Vector3 newPos) {
        var aPickup = this.spawnOneUnit(DroppedElems[1], newPos.x, newPos.z, false);
        return aPickup;
    }

    /// <summary>
    /// Returns null when no GEM prefab is assigned.
    /// </summary>
    public APickup DropGEM(Vector3 newPos) {
        if (null != DroppedGEM.PrefabObj) {
            var aPickup = this.spawnOneUnit(DroppedGEM, newPos.x, newPos.z, false);
            return aPickup;
        }
        return null;
    }

    /// Public methods

    public void RespawnAll() {
        this.respawnMultipleUnit(-1);
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle: walking from the end, each position swaps with a random one
    /// at or before it.
    /// </summary>
    private void shuffleSpawnTiles() {
        int nums = AllSpawnTiles.Count;
        for (int index = nums - 1; index > 0; index--) {
            int rndPos = UnityEngine.Random.Range(0, index + 1);
            Vector2 temp = AllSpawnTiles[index];
            AllSpawnTiles[index] = AllSpawnTiles[rndPos];
            AllSpawnTiles[rndPos] = temp;
        }
    }

    /// <summary>
    /// Each type's quota is the cap times its chance, rounded: 25 tiles at 0.4 gives 10. Live
    /// per-type counts reset to 0.
    /// </summary>
    private void fillDroppedElems() {
        for (int i = 0; i < DroppedElems.Length; i++) {
            DroppedElems[i].TotalUnits = Mathf.RoundToInt(TotalSpawnedUnits * DroppedElems[i].TotalChances);
            DroppedElems[i].NumberOfUnits = 0;
        }
    }

    /// <summary>
    /// Reschedules itself by name each time, so it repeats every RespawnTime seconds for as long as
    /// the component exists.
    /// </summary>
    private void invokRespawnOneUnit() {
        this.respawnMultipleUnit(RespawnCount);
        Invoke("invokRespawnOneUnit", RespawnTime);
    }

    /// <summary>
    /// -1 asks for all remaining room; otherwise the request is capped by the room left. For
    /// example, cap 10 with 7 live and nCount 5 gives 3. A round adds one unit per type still under
    /// quota, so the count may pass endVal. The loop also stops when a round adds nothing, which
    /// happens once every quota is full.
    /// </summary>
    private void respawnMultipleUnit(int nCount) {
        if (numberOfUnits >= TotalSpawnedUnits) {
            return;
        }

        int pickSize = (TotalSpawnedUnits - numberOfUnits);
        int pickCount = (-1 == nCount) ? pickSize : nCount;
        pickCount = Mathf.Min(pickCount, pickSize);
        int endVal = (numberOfUnits + pickCount);
        while (numberOfUnits < endVal) {
            int before = numberOfUnits;
            this.respawnOneUnit();
            if (before == numberOfUnits) {
                break;
            }
        }
    }

    /// <summary>
    /// Places one unit of each type that is below its quota, each on the next tile in order.
    /// </summary>
    private void respawnOneUnit() {
        if (numberOfUnits >= TotalSpawnedUnits) {
            return;
        }

        for (int index = 0; index < DroppedElems.Length; index++) {
            if (DroppedElems[index].NumberOfUnits < DroppedElems[index].TotalUnits) {
                var tile = AllSpawnTiles[SpawnOffset++];
                SpawnOffset %= AllSpawnTiles.Count;
                this.spawnOneUnit(DroppedElems[index], tile.x, tile.y);
            }
        }
        return;
    }

    /// <summary>
    /// The tile's second coordinate becomes world z, and the height comes from this builder. With
    /// isRecord set, the pickup is subscribed and counted against its type and the cap.
    /// </summary>
    private APickup spawnOneUnit(TDroppedElem droppedElem, float x, float y, bool isRecord = true) {
        APickup aPickup = null;
        if (null != droppedElem) {
            
            Vector3 vecPos = new Vector3(x, transform.position.y, y);

            aPickup = MonoSingleton<FactoryDroppedPickup>.Instance.DropByPrefab(droppedElem.PrefabObj, vecPos, Quaternion.identity);
            if ((null != aPickup) && isRecord) {
                aPickup.OnNotify_Pickup += this.OnNotify_Pickup;
                droppedElem.NumberOfUnits++;
                numberOfUnits++;
                totalNumberOfUnits++;
            }
        }
        return aPickup;
    }

    /// <summary>
    /// The pickup's Type is used as an index into DroppedElems, and only types 0 and 1 free a slot.
    /// The handler unsubscribes so it runs once per pickup.
    /// </summary>
    private void OnNotify_Pickup(AActor aActor, APickup aPickup) {
        int idx = aPickup.Type;
        aPickup.OnNotify_Pickup -= this.OnNotify_Pickup;
        if ((0 == idx) || (1 == idx)) {
            DroppedElems[idx].NumberOfUnits--;
            numberOfUnits--;
        }
    }

    /// <summary>
    /// True when any spawn point's InRange accepts the position.
    /// </summary>
    protected bool inAllSpawnPoss(SpawnPoint[] allSP, Vector3 pos) {
        bool ret = false;
        for (int i = 0, nums = allSP.Length; i < nums; i++) {
            if (allSP[i].InRange(pos)) {
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Rebuilds the tiles only when the navigation grid exists; otherwise the old list stays. Cell
    /// indices are shifted back by half the field size using integer division (width 21 gives 10),
    /// then moved by OffsetTile.
    /// </summary>
    public void RebuildGrid() {
        var allSP = GameObject.FindObjectsOfType<SpawnPoint>();
        if (null != MonoSingleton<NavigationBuilder>.Instance.CollideGrid) {

            AllSpawnTiles = new List<Vector2>();

            int FieldWidth = MonoSingleton<NavigationBuilder>.Instance.FieldWidth;
            int FieldHeight = MonoSingleton<NavigationBuilder>.Instance.FieldHeight;
            Vector3 curCR = new Vector3(FieldWidth / 2, 0, FieldHeight / 2);
            var OffsetCR = -curCR;

            for (int cr_Y = 0; cr_Y < FieldHeight; cr_Y++) {
                for (int cr_X = 0; cr_X < FieldWidth; cr_X++) {
                    bool canReached = (MonoSingleton<NavigationBuilder>.Instance.IsSquaredEmpty(cr_X, cr_Y));
                    if (canReached) {
                        Vector3 vecPos = new Vector3(cr_X, 0, cr_Y);
                        vecPos += OffsetCR + OffsetTile;
                        if (!inAllSpawnPoss(allSP, vecPos)) {
                            AllSpawnTiles.Add(vecPos.ToVector2());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Editor aid that marks each tile with a small red wire cube one unit above the ground.
    /// </summary>
    public void OnDrawGizmosSelected() {
        if (null != AllSpawnTiles) {
            var nums = AllSpawnTiles.Count;
            for (int index = 0; index < nums; index++) {
                Vector3 curPos = new Vector3(AllSpawnTiles[index].x, 1f, AllSpawnTiles[index].y);

                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(curPos, Vector3.one * 0.3f);
            }
        }
    }
}
