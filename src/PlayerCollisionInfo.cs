/*
 * Carries one shot's hit on another player from WeaponBehavior.Fire to
 * NetworkSWAT.ReceiveDamageFromPlayer.
 */
using UnityEngine;

public class PlayerCollisionInfo
{
	public float damage;
	public int playerID;
	public Team team;
	public string limb;
	public Vector3 direction;
	public int force;
	public Vector3 hitPoint;
	public Vector3 hitNormal;
	public string hitAreaName;
}
