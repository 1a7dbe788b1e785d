// Stand-in for the DataEye analytics SDK (DCAgent, DCEvent, DCReportMode): it accepts the calls and keeps nothing.
public enum DCReportMode { DC_DEFAULT, DC_AFTER_LOGIN, DC_AUTO_EXCEPTION_REPORT }

public class DCAgent
{
    static readonly DCAgent s_Inst = new DCAgent();
    public static DCAgent getInstance() { return s_Inst; }
    public static void setReportMode(DCReportMode mode) { }
    public void initWithAppIdAndChannelId(string appId, string channelId) { }
}

public static class DCEvent
{
    public static void onEvent(string eventId) { }
    public static void onEvent(string eventId, string label) { }
}
