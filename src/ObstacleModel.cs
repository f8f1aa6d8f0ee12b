/*
 * Keeps a fixed table of obstacle presets keyed by type id and a registry of spawned obstacle data
 * keyed by instance id. Spawning clones a preset, gives it the next instance id and stores it.
 * Lookups read the registry, and clearing empties it while the id counter keeps counting.
 */
using UnityEngine;
using System.Collections.Generic;
using thelab.mvc;

public class ObstacleModel : Model 
{	
	public static readonly Dictionary<int, Obstacle>	ObstaclePresets = new Dictionary<int, Obstacle>()
	{
		{ 1, new Obstacle( 1, Obstacle.Type.Common, 0, 30, 100, 0.3f, new ulong[][]
            { 
                new ulong[]{ 903010001, 903010003, 903010005},
                new ulong[]{ 903010002, 903010004, 903010006},
            }) 
        },
		{ 2, new Obstacle( 2, Obstacle.Type.Elite, 0, 300, 600, 0.6f, new ulong[][]
            {
                new ulong[] { 903020001},
                new ulong[] { 903020002},
                new ulong[] { 903020003},
            }) 
        },
		{ 3, new Obstacle( 3, Obstacle.Type.Named, 0, -1, 2000, 0.9f, new ulong[][]
            {
                new ulong[] { 903030001, 903030002, 903030010},
                new ulong[] { 903030003, 903030004, 903030011, 903030012},
                new ulong[] { 903030005, 903030006, 903030007, 903030008, 903030009},
            }) 
        },
	};

    /// <summary>
    /// Holds the last id handed out. It starts at 0, so the first spawn gets 1.
    /// </summary>
    public ulong LastInstanceId { get; set; }

    Dictionary<ulong, Obstacle> _obstacleContainer = new Dictionary<ulong, Obstacle>();
	
	public ObstacleModel() { }

    public Obstacle GetObstacleInstanceData(ulong obstacleInstanceId)
    {
        Obstacle result;
        // An unknown id leaves result null, and that null is returned.
        _obstacleContainer.TryGetValue(obstacleInstanceId, out result);

        return result;
    }

    public Obstacle SpawnObstacleData(int typeId)
    {
        if (ObstaclePresets.ContainsKey(typeId))
        {
            // Incremented only for known type ids, so a spawn with an unknown type id consumes no
            // id.
            ++LastInstanceId;

            Obstacle newObstacleData = (Obstacle)ObstaclePresets[typeId].Clone();
            newObstacleData.instanceId = LastInstanceId;

            _obstacleContainer.Add(LastInstanceId, newObstacleData);

            return newObstacleData;
        }

        return null;
    }

    public void ClearObstacles()
    {
        // LastInstanceId is not reset, so ids issued after a clear continue from the previous
        // value.
        _obstacleContainer.Clear();
    }
}
