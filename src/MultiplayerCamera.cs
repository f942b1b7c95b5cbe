/*
 * Holds one player's id with an eye position and a look-at point, which InstanceOnEnemyMoved
 * stores on that player's Enemy.
 */
using UnityEngine;

public class MultiplayerCamera
{
	public int playerId;
	public Vector3 eye;
	public Vector3 at;
}
