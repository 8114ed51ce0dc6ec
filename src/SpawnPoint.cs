/*
 * A plain value holding an enemy type plus the position and rotation where it spawns.
 */
using UnityEngine;

public struct SpawnPoint 
{
	public SpawnPoint(EnemyType enemyType, Vector2 position, float rotation) : this()
	{
		EnemyType = enemyType;
		Position = position;
		Rotation = rotation;
	}


	public EnemyType EnemyType { get; set; }
	public Vector2 Position { get; set; }
	public float Rotation { get; set; }
}
