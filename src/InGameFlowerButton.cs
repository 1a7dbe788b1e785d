/// <summary>
/// Flower button on the summary pages: while the match's free flowers last, a flower is sent free
/// and the summary's count goes down.
/// </summary>
public class InGameFlowerButton : FlowerButton
{
    protected override void SendFlower()
    {
        bool free = GameRuntimeMP.GameOverFreeFlowerCnt > 0;
        LocalPlayerDatabase.SendFlower(m_ID, free, () =>
        {
            var summary = GetComponentInParent<InGameSummaryUI>();
            if (free && summary != null)
                summary.OnSendFlowerSuccess();
            OnSendFlowerSuccess();
        });
    }
}
