/// <summary>
/// Where MeltaLor services write their log lines.
/// </summary>
public interface IMeltaLorLogService
{
    void LogWarning(string text);
    void LogError(string text);
    void LogInfo(string text);
}
