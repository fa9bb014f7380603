/// <summary>
/// Names the string keys for messenger events about players, loading, user info, story mode,
/// components and map stops. Senders and listeners must use the same constant, because keys are
/// matched by their exact text.
/// </summary>
class MessengerMessageDefine
{
	public const string PLAYER_DEAD = "PlayerDead";

	public const string ALL_PLAYERS_LOADING_COMPLETED = "AllLoadingCompleted";
	public const string LOCAL_PLAYER_LIFE_CHANGE = "LocalPlayerLifesChange";
	public const string LOCAL_PLAYER_SCOREITEM_CHANGE = "LocalPlayerScoreItemChange";
	public const string USER_INFO_UPDATE = "UserInfoUpdate";

	/// <summary>
	/// Story-mode values carry a StoryMode_ prefix, which keeps them apart from the general keys
	/// above.
	/// </summary>
	public const string STORY_MODE_LOAD_MAP_COMPLETED = "StoryMode_LoadMapCompleted";
	public const string STORY_MODE_SPAWN_PLAYERS_COMPLETED = "StoryMode_SpawnPlayersCompleted";
	public const string STORY_MODE_ROBOT_FACTORY_PRE_SPAWN = "StoryMode_RobotFactoryPreSpawn";
	public const string STORY_MODE_ROBOT_FACTORY_SPAWN = "StoryMode_RobotFactorySpawn";
	public const string STORY_MODE_BCU_DESTROYED = "StoryMode_BCU_Destroyed";

	public const string COMPONENT_SELECTED = "ComponentSelected";
	public const string ALL_COMPONENT_RUN = "AllComponentRun";

	public const string MAP_STOP = "MapStop";
}
