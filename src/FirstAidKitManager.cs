/*
 * Handles a pickup that heals the player who touches it and vanishes after
 * Constants.FirstAidKitDisappearTimeout seconds. In single player it heals and destroys itself
 * locally. In multiplayer only the master client runs the timeout and destroys the kit, while
 * other clients ask the master by RPC, and the master heals the collector.
 */
using UnityEngine;

public class FirstAidKitManager : MonoBehaviour
{
	float disappearTimer;
	bool collected;
	PhotonView photonView;

	void Awake ()
	{
		// Single player removes the PhotonView, leaving photonView unset for local-only play.
		if (LevelManager.instance.isSinglePlayer)
		{
			Destroy(GetComponent<PhotonView>());
		}
		else
		{
			photonView = GetComponent<PhotonView>();
		}
	}
	
	void Update ()
	{
		if (LevelManager.instance.isSinglePlayer || (!LevelManager.instance.isSinglePlayer && LevelManager.instance.IsMasterClient()))
		{
			disappearTimer += Time.deltaTime;
			if (disappearTimer > Constants.FirstAidKitDisappearTimeout)
			{
				if (LevelManager.instance.isSinglePlayer)
				{
					Destroy(gameObject);
				}
				else
				{
					PhotonNetwork.Destroy(gameObject);
				}
			}
		}
	}
	
	[PunRPC]
	void CollectFirstAidKit (int whoCollected)
	{
		// collected makes every request after the first one do nothing, even when several players
		// reach the kit at once.
		if (!collected)
		{
			collected = true;
			NetworkManager.CallRPCPlayer("IncreaseHealth", PhotonPlayer.Find(whoCollected));
			PhotonNetwork.Destroy(gameObject);
		}
	}
	
	void OnTriggerEnter (Collider c)
	{
		if (c.transform.CompareTag("Player") || c.transform.CompareTag("PlayerContainer"))
		{
			if (LevelManager.instance.isSinglePlayer)
			{
				LevelManager.instance.fpsPlayer.HealPlayer(20f, 40f);
				Destroy(gameObject);
			}
			else if (!LevelManager.instance.IsMasterClient())
			{
				if (!collected)
				{
					collected = true;
					photonView.RPC("CollectFirstAidKit", PhotonPlayer.Find(LevelManager.instance.master), PhotonNetwork.player.ID);
				}
			}
			else
			{
				CollectFirstAidKit(PhotonNetwork.player.ID);
			}
		}
	}

	void OnEnable ()
	{
		NetworkManager.me.MasterClientSwitched += OnMasterSwitched;
	}

	void OnDisable ()
	{
		NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
	}

	void OnDestroy ()
	{
		NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
	}

	/// <summary>
	/// The new master spawns a replacement it owns at the same spot and removes this copy; the
	/// replacement's timer starts again from zero.
	/// </summary>
	public void OnMasterSwitched (int oldMaster, int newMaster)
	{
		if (PhotonNetwork.player.ID == newMaster)
		{
			PhotonNetwork.Instantiate("FirstAidKit", transform.position, Quaternion.identity, 0);
			photonView.TransferOwnership(newMaster);
			PhotonNetwork.Destroy(gameObject);
		}
	}
}
