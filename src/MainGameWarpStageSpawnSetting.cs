/*
 * Serializable warp-stage spawn settings: left-front and right-back positions plus a MaxObjects
 * cap.
 */
using System;
using UnityEngine;

[Serializable]
public struct MainGameWarpStageSpawnSetting
{
    public Vector3 spawnPositionLeftFront;
    public Vector3 spawnPositionRightBack;
    public int MaxObjects;
}
