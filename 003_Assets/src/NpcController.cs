/*
 * Keeps at most one NPC: spawning always destroys the current one first, and
 * OnStoryModeLoadMapComplete clears it. New NPCs come from the prefab repository, are marked as
 * Npc and are made non-interactive.
 */
using UnityEngine;

public class NpcController : MonoBehaviour
{
	// 单例
	public static NpcController instance{ get; private set; }

	// Use this for initialization
	void Awake ()
	{
		instance = this;
		Messenger.AddListener<bool> ("StoryMode_LoadMapCompleted", OnStoryModeLoadMapComplete);
	}

	void OnDestroy ()
	{
		Messenger.RemoveListener<bool> ("StoryMode_LoadMapCompleted", OnStoryModeLoadMapComplete);
	}

	void OnStoryModeLoadMapComplete (bool isLoadNextScene)
	{
		ClearNpc ();
	}

	/// <summary>
	/// 获取当前唯一的Npc
	/// </summary>
	/// <value>The current npc.</value>
	public PlayerAction CurrentNpc{ get; set; }


	public PlayerAction SpwanNpc (int modeId, Vector3 position)
	{
		return SpwanNpc (CharacterManager.instance.FindCharacterModelById (modeId), position);
	}

	public PlayerAction SpwanNpc (CharacterModel model, Vector3 position)
	{
		//一次只能存在一个Npc
		ClearNpc ();
		var playerPrefab = PrefabRepertory.instance.GetPlayerPrefabByID (model.ID);
		// The old NPC is already gone here, so a missing prefab leaves no NPC at all.
		if (playerPrefab == null) {
			return null;
		}
		var instance = Instantiate (playerPrefab, position, Quaternion.identity) as GameObject;
		var playerAtion = instance.GetComponent<PlayerAction> ();
		playerAtion.SetCharacterType (model.ID);
		playerAtion.transform.position = position;
		playerAtion.masterType = MasterType.Npc;
		playerAtion.SetNoInteractive ();
		CurrentNpc = playerAtion;
		return playerAtion;
	}

	public void ClearNpc ()
	{
		// Unity's object test is also false for an NPC that was already destroyed, so it isn't
		// destroyed twice.
		if (CurrentNpc) {
			Destroy (CurrentNpc.gameObject);
		}
		CurrentNpc = null;
	}
}
