/// <summary>
/// 新手礼包面板：确认即领取，记为已领取并加上修车券，一起同步到服务器
/// </summary>
public class NovicePackPanel : FullScreenDialogBase
{
    public static NovicePackPanel instance { get; private set; }

    /// <summary>
    /// 新手礼包中的修车券数量
    /// </summary>
    public int repairTicketCount = 10;

    private void Awake()
    {
        instance = this;
    }

    public override void Confirm()
    {
        GameData data = GameDataManager.currentGameData;
        // The pack is granted only once. Missing game data, or a pack already received, skips
        // straight to the base confirm.
        if (data != null && !data.received_novice_pack)
        {
            // The copy is taken before the changes, so the server update receives the state from
            // before the grant.
            GameData oldData = (GameData)data.Clone();
            data.received_novice_pack = true;
            data.repair_ticket += repairTicketCount;
            GameDataManager.UpdateDataToServer(oldData);
            GamePackManager.instance.canShowNovicePack = false;
        }
        base.Confirm();
    }
}
