// Stand-in for Photon PUN's Photon.MonoBehaviour and PhotonView (network identity, ownership and RPCs of a GameObject).
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	public int ownerId;
	private int viewIdField;

	/// <summary>As PUN: the owner is viewID / 1000, so scene views (below 1000) have owner 0.</summary>
	public int viewID
	{
		get { return viewIdField; }
		set { ownerId = value / PhotonNetwork.MAX_VIEW_IDS; viewIdField = value; }
	}

	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }

	/// <summary>As PUN: owned by the local player, or the master's when its owner is not in the room.</summary>
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient); } }

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	public static PhotonView Find(int viewID)
	{
		foreach (PhotonView view in FindObjectsOfType<PhotonView>())
			if (view.viewID == viewID) return view;
		return null;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null)
			Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call.");
		else
			PhotonNetwork.RPC(this, methodName, null, targetPlayer, parameters);
	}

	public void TransferOwnership(int newOwnerId)
	{
		ownerId = newOwnerId;
	}
}
