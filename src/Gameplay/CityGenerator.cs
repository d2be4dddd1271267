/*
 * Builds each round's city on a rows-by-columns grid and scatters mask pickups across it.
 * GenerateCity first destroys the previous round's buildings and pickups. It then fills every cell
 * with a random one-cell building, lays multi-cell buildings over them, and picks or forces a
 * heist building. Pickups are placed last, because placement needs the heist building's optimal
 * mask and the pooled spawn points. The grid array, the flat list of mask spawn points and the set
 * of used spawn indices are shared state, kept in step as buildings are replaced. Other scripts
 * reach the generator through the static Instance and afterwards read the heist building's player
 * spawn and heist data.
 */
using System.Collections.Generic;
using System.Linq;
using MaskGame.Core;
using UnityEngine;

namespace MaskGame.Gameplay
{
    public class CityGenerator : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake. Later instances leave it unchanged and are not
        /// destroyed.
        /// </summary>
        public static CityGenerator Instance { get; private set; }

        [Header("Buildings")]
        [Header("Buildings Settings")]
        [SerializeField] private int _buildingRows;
        [SerializeField] private int _buildingColumns;
        /// <summary>
        /// World distance between neighbouring cell origins, used for both rows and columns.
        /// </summary>
        [SerializeField] private float _gridBaseUnit;
        [SerializeField] private Transform _gridStartPosition;
        [SerializeField] private int _largeBuildingsCount;
        /// <summary>
        /// Number of random origin cells tried for each large building before that building is
        /// dropped.
        /// </summary>
        [SerializeField] private int _maxLargeBuildingSpawnAttempts = 5;
        [Header("Buildings Prefabs")]
        [SerializeField] private Building[] _normalBuildingPrefabs;
        [SerializeField] private Building[] _largeBuildingPrefabs;

        [Header("Masks")]
        [Header("Masks Settings")]
        [SerializeField] private int _spawnedMasksCount;
        [SerializeField] private MaskData[] _masks;
        [Header("Masks Prefabs")]
        [SerializeField] private MaskPickup _maskPickupPrefab;

        [Header("Heists")]
        [SerializeField] private Heist _heistPrefab;

        /// <summary>
        /// Grid of live buildings indexed [row, col]. A multi-cell building is stored in every cell
        /// it covers, so the same object can appear several times.
        /// </summary>
        private Building[,] _buildings;
        private Building _heistBuilding;
        /// <summary>
        /// Spawn points of every live building, pooled into one list. Pickups are placed by index
        /// into it, so entries must be removed when their building is destroyed.
        /// </summary>
        private List<Transform> _maskSpawnPoints;
        private List<MaskPickup> _maskPickups;
        /// <summary>
        /// Indices into _maskSpawnPoints that already hold a pickup this round; cleared at the
        /// start of each SpawnMasks.
        /// </summary>
        private HashSet<int> _usedMaskSpawnpointIndices = new();

        private void Awake()
        {
            if (Instance == null) Instance = this;
            // The grid size is fixed here, so changing rows or columns after Awake does not resize
            // the array.
            _buildings = new Building[_buildingRows, _buildingColumns];
            _maskSpawnPoints = new List<Transform>();
            _maskPickups = new List<MaskPickup>();
        }

        public void GenerateCity()
        {
            CleanupOldCity();
            SpawnBuildings();
            SpawnMasks();
        }

        private void CleanupOldCity()
        {
            Debug.Log("Cleaning up City");
            foreach (var building in _buildings)
            {
                if (building != null) Destroy(building.gameObject);
            }
            foreach (var maskPickup in _maskPickups)
            {
                if (maskPickup != null) Destroy(maskPickup.gameObject);
            }
            // The spawn point list must be emptied because SpawnNormalBuildings appends to it;
            // leftover entries would point at destroyed transforms.
            _maskPickups.Clear();
            _maskSpawnPoints.Clear();
        }

        #region Spawn Buildings
        private void SpawnBuildings()
        {
            SpawnNormalBuildings();
            SpawnLargeBuildings();
            SelectHeistBuilding();
        }

        private void SpawnNormalBuildings()
        {
            Debug.Log("Spawning normal Buildings");
            for (int row = 0; row < _buildingRows; row++)
            {
                for (int col = 0; col < _buildingColumns; col++)
                {
                    // Random.Range with int arguments excludes the upper bound, so every prefab
                    // index from 0 to Length-1 can be drawn.
                    Building buildingPrefab = _normalBuildingPrefabs[Random.Range(0, _normalBuildingPrefabs.Length)];
                    Building building = Instantiate(buildingPrefab);
                    building.transform.position = GetWorldPositionFromGrid(row, col);
                    _buildings[row, col] = building;
                    _maskSpawnPoints.AddRange(building.MaskSpawnPoints);
                }
            }
        }

        private void DestroyBuilding(int row, int col)
        {
            // Drops this cell's spawn points from the pool before the object goes, so no pickup
            // can later be placed on a destroyed transform. The grid cell still references the
            // destroyed building until the caller overwrites it.
            _maskSpawnPoints.RemoveAll(t => _buildings[row, col].MaskSpawnPoints.Contains(t));
            Destroy(_buildings[row, col].gameObject);
        }

        private void SpawnLargeBuildings()
        {
            Debug.Log("Spawning Large Buildings");
            // Each large building gets its own placement. Failing one does not stop the others, so
            // fewer than _largeBuildingsCount may appear.
            for (int i = 0; i < _largeBuildingsCount; i++)
            {
                Building buildingPrefab = _largeBuildingPrefabs[Random.Range(0, _largeBuildingPrefabs.Length)];
                int row, col;
                int attempts = 0;
                // Draws origin cells until one passes IsValidLocationForLargeBuilding or the
                // attempt counter reaches the maximum; if the last drawn origin fails, this building
                // is skipped.
                do
                {
                    row = Random.Range(0, _buildingRows);
                    col = Random.Range(0, _buildingColumns);
                    attempts++;
                }
                while (attempts < _maxLargeBuildingSpawnAttempts && !IsValidLocationForLargeBuilding(row, col, buildingPrefab));
                if (!IsValidLocationForLargeBuilding(row, col, buildingPrefab)) continue;

                Building building = Instantiate(buildingPrefab);
                building.transform.position = GetWorldPositionFromGrid(row, col);
                // The footprint extends from the origin cell by BuildingDimensions.x rows and
                // BuildingDimensions.y columns. Example: dimensions (2, 3) at row 4, column 5
                // cover rows 4-5 and columns 5-7. All six one-cell buildings there are destroyed
                // and their cells pointed at the new building.
                for (int r = row; r < row + building.BuildingData.BuildingDimensions.x; r++)
                {
                    for (int c = col; c < col + building.BuildingData.BuildingDimensions.y; c++)
                    {
                        DestroyBuilding(r, c);
                        _buildings[r, c] = building;
                    }
                }
                // Only the large building's own spawn points join the pool; those of the buildings
                // it replaced were removed in DestroyBuilding.
                _maskSpawnPoints.AddRange(building.MaskSpawnPoints);
            }
        }

        /// <summary>
        /// Accepts an origin only if the whole footprint lies inside the grid and every covered
        /// cell still holds a one-cell building, so large buildings never overlap each other. It
        /// reads the prefab's BuildingData, so it can run before anything is instantiated.
        /// </summary>
        private bool IsValidLocationForLargeBuilding(int row, int col, Building building)
        {
            for (int r = row; r < row + building.BuildingData.BuildingDimensions.x; r++)
            {
                if (r >= _buildingRows) return false;
                for (int c = col; c < col + building.BuildingData.BuildingDimensions.y; c++)
                {
                    if (c >= _buildingColumns) return false;

                    Building otherBuilding = _buildings[r, c];
                    if (otherBuilding.BuildingData.BuildingDimensions.x > 1
                        || otherBuilding.BuildingData.BuildingDimensions.y > 1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private Vector3 GetWorldPositionFromGrid(int row, int col)
        {
            // Columns advance along world X and rows along world Z from the start transform.
            // Example: a base unit of 10 at row 2, column 3 gives the start position + (30, 0,
            // 20).
            return _gridStartPosition.position + _gridBaseUnit * col * Vector3.right + _gridBaseUnit * row * Vector3.forward;
        }

        /// <summary>
        /// Prefers a heist-capable building already on the grid. A large one is listed once per
        /// covered cell, so it is more likely to be drawn.
        /// </summary>
        private void SelectHeistBuilding()
        {
            List<Building> heistBuildingCandidates = new List<Building>();
            foreach (var building in _buildings) //After spawning all buildings search for buildings with IsHeistBuildings set to true
            {
                if (building.BuildingData.IsHeistLocation) heistBuildingCandidates.Add(building);
            }

            if (heistBuildingCandidates.Count == 0) //If no such building was spawned spawn one
            {
                // Every heist-capable normal prefab is placed, each in a random one-cell slot, and
                // _heistBuilding ends up as the last one placed.
                foreach (var building in _normalBuildingPrefabs)
                {
                    if (building.BuildingData.IsHeistLocation)
                    {
                        int row, col;
                        // Redraws until the cell holds a one-cell building, so the replacement
                        // never cuts into a large footprint; the loop relies on at least one such
                        // cell remaining.
                        do
                        {
                            row = Random.Range(0, _buildingRows);
                            col = Random.Range(0, _buildingColumns);
                        }
                        while (_buildings[row, col].BuildingData.BuildingDimensions.x > 1
                            || _buildings[row, col].BuildingData.BuildingDimensions.y > 1);
                        DestroyBuilding(row, col);
                        _heistBuilding = Instantiate(building);
                        _heistBuilding.transform.position = GetWorldPositionFromGrid(row, col);
                        _maskSpawnPoints.AddRange(_heistBuilding.MaskSpawnPoints);
                        _buildings[row, col] = _heistBuilding;
                    }
                }
            }
            else _heistBuilding = heistBuildingCandidates[Random.Range(0, heistBuildingCandidates.Count)];
            if (_heistBuilding == null)
            {
                Debug.LogError("Could not find a heist building!");
                return;
            }

            // The heist is parented to the building, so it is destroyed with it in the next
            // cleanup. It sits at the building's player spawn, where the player also starts.
            Heist heist = Instantiate(_heistPrefab, _heistBuilding.transform);
            heist.transform.position = _heistBuilding.PlayerSpawn.position;
            heist.HeistData = _heistBuilding.BuildingData.HeistData;
        }

        #endregion

        #region Spawn Masks

        private void SpawnMasks()
        {
            Debug.Log("Spawning Masks");
            _usedMaskSpawnpointIndices.Clear();
            HashSet<int> indicesOfMasksAlreadySpawned = new HashSet<int>();
            // The heist building's optimal mask is always spawned first, so every round has one
            // suitable mask on the map.
            SpawnMaskPickup(_heistBuilding.BuildingData.OptimalMask);
            // Marks the optimal mask's index so the random fill below cannot spawn it twice. If
            // OptimalMask is not in _masks, nothing is marked.
            for (int i = 0; i < _masks.Length; i++)
            {
                if (_masks[i] == _heistBuilding.BuildingData.OptimalMask)
                {
                    indicesOfMasksAlreadySpawned.Add(i);
                    break;
                }
            }

            // Counts the pickups already spawned, which is one after cleanup.
            int spawnedMaskNumber = _maskPickups.Count;
            // Draws distinct mask indices until the target count is reached. This needs _masks to
            // hold at least _spawnedMasksCount entries, counting the optimal one, or the loop
            // cannot finish.
            while (spawnedMaskNumber < _spawnedMasksCount)
            {
                int randomMaskIndex = Random.Range(0, _masks.Length);
                if (indicesOfMasksAlreadySpawned.Contains(randomMaskIndex)) continue;

                indicesOfMasksAlreadySpawned.Add(randomMaskIndex);
                SpawnMaskPickup(_masks[randomMaskIndex]);
                spawnedMaskNumber++;
            }
        }

        private void SpawnMaskPickup(MaskData mask)
        {
            int maskSpawnIndex;
            // Because this redraws until it finds an unused index, there must be at least as many
            // spawn points as pickups spawned in a round.
            do
            {
                maskSpawnIndex = Random.Range(0, _maskSpawnPoints.Count);
            } while (_usedMaskSpawnpointIndices.Contains(maskSpawnIndex)); //Prevent two masks from spawning at the same spawnpoint
            _usedMaskSpawnpointIndices.Add(maskSpawnIndex);

            MaskPickup maskPickup = Instantiate(_maskPickupPrefab);
            maskPickup.transform.position = _maskSpawnPoints[maskSpawnIndex].position;
            // Assigning through the property updates the pickup's stats view before the pickup's
            // own Start runs and builds its visual.
            maskPickup.Mask = mask;
            _maskPickups.Add(maskPickup);
        }

        #endregion

        /// <summary>
        /// Valid only after GenerateCity has selected a heist building.
        /// </summary>
        public Transform GetPlayerSpawnTransform()
        {
            return _heistBuilding.PlayerSpawn;
        }

        public HeistData GetHeistData()
        {
            return _heistBuilding.BuildingData.HeistData;
        }
    }
}
